/*
 * Drives the preprocessor through its script interpreter and its dialog view models to check how
 * analytic-model boundary conditions are created, retyped, edited, moved between load cases,
 * assigned to geometry, deleted, shown and hidden, and saved and reopened. Most tests build a
 * script line by line, run it in one ScriptExecuteCommand call, then read the results back from
 * the shared DataCenter singleton by id and by name. Each script line refers to objects made by
 * earlier lines through their ids or names, so the order of the lines matters.
 * CommonUnitTestsClass supplies the setup and cleanup around every test. The first five script
 * tests end with ScriptingCommon.UndoLastAndAsserts.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
	[TestClass]
	public class ScriptingAmConditions
	{
		/// <summary>
		/// Backing field for TestContext, which MSTest sets on each test class instance; no test
		/// here reads it.
		/// </summary>
		private TestContext testContextInstance;

		/// <summary>
		/// Gets or sets the test context which provides
		/// information about and functionality for the current test run.
		/// </summary>
		public TestContext TestContext
		{
			get
			{
				return testContextInstance;
			}
			set
			{
				testContextInstance = value;
			}
		}

		/// <summary>
		/// Runs once before any test in the class; the framework's context argument is ignored and
		/// the shared class setup takes no arguments.
		/// </summary>
		[ClassInitialize()]
		public static void TestClassInitialize(TestContext testContext) => CommonUnitTestsClass.TestClassInitialize();

		/// <summary>
		/// Use TestInitialize to run code before running each test
		/// </summary>
		[TestInitialize()]
		public void TestInitialize() => CommonUnitTestsClass.TestInitialize(true);

		/// <summary>
		/// Use TestCleanup to run code after each test
		/// </summary>
		[TestCleanup()]
		public void TestCleanup() => CommonUnitTestsClass.TestCleanup();

		/// <summary>
		/// Test
		/// </summary>
		[TestMethod]
		public void AssignLoadForceOnPoints()
		{
			// Builds a tetrahedron. The first three lines make a triangle, reusing point ids 2, 3
			// and 1 as the start and end points of later lines. The apex is point 4, and three
			// more lines join it to the base. Four surfaces are made from those six curves, and
			// one solid is made from the four surfaces.
			StringBuilder scriptText = new StringBuilder();

			scriptText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1.5, 1, 0]) # id = 1");
			scriptText.AppendLine("line(startPoint = 2, endPoint = [-0.5, 1, 0]) # id = 2");
			scriptText.AppendLine("line(startPoint = 3, endPoint = 1) # id = 3");
			scriptText.AppendLine("point(location = [1.5, 1, 1]) # id = 4");
			scriptText.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
			scriptText.AppendLine("line(startPoint = 4, endPoint = 2) # id = 5");
			scriptText.AppendLine("line(startPoint = 4, endPoint = 3) # id = 6");
			scriptText.AppendLine("surfaceByEdges(edges = [3, 1, 2]) # id = 1");
			scriptText.AppendLine("surfaceByEdges(edges = [4, 5, 1]) # id = 2");
			scriptText.AppendLine("surfaceByEdges(edges = [5, 2, 6]) # id = 3");
			scriptText.AppendLine("surfaceByEdges(edges = [3, 4, 6]) # id = 4");
			scriptText.AppendLine("solidBrep(surfaces = [2, 3, 1, 4]) # id = 1");
			// The load case is created as a body-force dead load and then edited field by field.
			// Each edit after the rename must use the new name, "General - LC 1", or it would not
			// find the load case.
			scriptText.AppendLine("loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
			scriptText.AppendLine("loadCaseEdit(name = \"Body force - LC 1\", parameter = \"Name\", value = \"General - LC 1\")");
			scriptText.AppendLine("loadCaseEdit(name = \"General - LC 1\", parameter = \"LoadType\", value = \"General\")");
			scriptText.AppendLine("loadCaseEdit(name = \"General - LC 1\", parameter = \"LoadCategory\", value = \"Undefined\")");
			scriptText.AppendLine("condition(name = \"Constraint - BC 1\", subjectType = \"Point\", conditionType = \"Constraint\", loadCase = \"General - LC 1\")");
			// The type change replaces the Constraint with a LoadForce and renames it, so every
			// later conditionEdit must address "Load force - BC 1".
			scriptText.AppendLine("conditionTypeChange(name = \"Constraint - BC 1\", newType = \"LoadForce\", newName = \"Load force - BC 1\")");
			// Forces and their units are set in mixed order; the asserts below check that each
			// value and unit lands on its own axis and that ForceZ is stored exactly as written.
			scriptText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"ForceX\", value = 1)");
			scriptText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"FZUnit\", value = \"lbf\")");
			scriptText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"ForceZ\", value = 4.448221615E-06)");
			scriptText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"ForceY\", value = -1)");
			scriptText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"FYUnit\", value = \"kN\")");
			// The assignment is by point ids 2 and 3, the triangle's second and third corners.
			scriptText.AppendLine("conditionToGeometryAssign(name = \"Load force - BC 1\", points = [2, 3])");

			ScriptExecuteCommand.Instance.Execute(scriptText.ToString());
			Assert.IsTrue(DataCenter.Instance.GmSolids.Count == 1);
			Assert.IsTrue(DataCenter.Instance.AmLoadCases.Count == 1);
			Assert.IsTrue(DataCenter.Instance.AmConditions.Count == 1);

			var loadCase = DataCenter.Instance.AmLoadCases[1];
			Assert.IsTrue(loadCase.LoadType == LoadType.General);

			// The cast uses "as", so a type change that did not yield an AmLoadForce gives null,
			// and the IsNotNull check fails instead of a cast exception being thrown.
			var loadForceCondition = DataCenter.Instance.AmConditions[1] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
			Assert.IsNotNull(loadForceCondition);
			Assert.IsTrue(loadForceCondition.Name == "Load force - BC 1");
			Assert.IsTrue(loadForceCondition.LoadCase == loadCase);
			Assert.IsTrue(loadForceCondition.SubjectType == ConditionSubject.Point);
			Assert.IsTrue(loadForceCondition.ForceX == 1);
			Assert.IsTrue(loadForceCondition.FZUnit == "lbf");
			Assert.IsTrue(loadForceCondition.ForceZ == 0.0000044482216150000);
			Assert.IsTrue(loadForceCondition.ForceY == -1);
			Assert.IsTrue(loadForceCondition.FYUnit == "kN");

			// The assignment is checked from both sides: the condition lists each point, and each
			// point reports the condition.
			Assert.IsTrue(loadForceCondition.AssignedGeometry.Contains(DataCenter.Instance.GmPoints[2]));
			Assert.IsTrue(loadForceCondition.AssignedGeometry.Contains(DataCenter.Instance.GmPoints[3]));
			Assert.IsTrue(DataCenter.Instance.GmPoints[2].HasCondition(loadForceCondition));
			Assert.IsTrue(DataCenter.Instance.GmPoints[3].HasCondition(loadForceCondition));

			ScriptingCommon.UndoLastAndAsserts();
		}

		/// <summary>
		/// Test
		/// </summary>
		[TestMethod]
		public void ChangeLoadCaseOfCondition()
		{
			// Uses the same tetrahedron as the first test. Here the condition is moved to a second
			// load case before its type is changed twice, to show that the load case survives each
			// type change.
			StringBuilder scriptText = new StringBuilder();

			scriptText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1.5, 1, 0]) # id = 1");
			scriptText.AppendLine("line(startPoint = 2, endPoint = [-0.5, 1, 0]) # id = 2");
			scriptText.AppendLine("line(startPoint = 3, endPoint = 1) # id = 3");
			scriptText.AppendLine("point(location = [1.5, 1, 1]) # id = 4");
			scriptText.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
			scriptText.AppendLine("line(startPoint = 4, endPoint = 2) # id = 5");
			scriptText.AppendLine("line(startPoint = 4, endPoint = 3) # id = 6");
			scriptText.AppendLine("surfaceByEdges(edges = [3, 1, 2]) # id = 1");
			scriptText.AppendLine("surfaceByEdges(edges = [4, 5, 1]) # id = 2");
			scriptText.AppendLine("surfaceByEdges(edges = [5, 2, 6]) # id = 3");
			scriptText.AppendLine("surfaceByEdges(edges = [3, 4, 6]) # id = 4");
			scriptText.AppendLine("solidBrep(surfaces = [2, 3, 1, 4]) # id = 1");
			scriptText.AppendLine("loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
			scriptText.AppendLine("loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
			scriptText.AppendLine("condition(name = \"Weight - BC 1\", subjectType = \"Surface\", conditionType = \"Weight\", loadCase = \"Body force - LC 1\")");
			// The condition moves from the body-force case to the supports case while it is still
			// a Weight. The asserts below expect the final FixedContact to stay in "Supports - LC
			// 2".
			scriptText.AppendLine("conditionLoadCaseSet(name = \"Weight - BC 1\", loadCase = \"Supports - LC 2\")");
			scriptText.AppendLine("conditionTypeChange(name = \"Weight - BC 1\", newType = \"Constraint\", newName = \"Constraint - BC 1\")");
			// This edit applies to the intermediate Constraint and is not checked after the next
			// type change.
			scriptText.AppendLine("conditionEdit(name = \"Constraint - BC 1\", parameter = \"ActivateConstraintZ\", value = \"False\")");
			scriptText.AppendLine("conditionTypeChange(name = \"Constraint - BC 1\", newType = \"FixedContact\", newName = \"Fixed contact - BC 1\")");
			scriptText.AppendLine("conditionEdit(name = \"Fixed contact - BC 1\", parameter = \"UseCurrentCoordinates\", value = \"True\")");
			scriptText.AppendLine("conditionToGeometryAssign(name = \"Fixed contact - BC 1\", surfaces = [1, 2, 3])");

			ScriptExecuteCommand.Instance.Execute(scriptText.ToString());
			Assert.IsTrue(DataCenter.Instance.GmSolids.Count == 1);
			Assert.IsTrue(DataCenter.Instance.AmLoadCases.Count == 2);
			Assert.IsTrue(DataCenter.Instance.AmConditions.Count == 1);

			// Load case ids follow creation order here, so [1] is the body-force case and [2] is
			// the supports case.
			var loadCaseGravity = DataCenter.Instance.AmLoadCases[1];
			Assert.IsTrue(loadCaseGravity.LoadType == LoadType.BodyForce);
			Assert.IsTrue(loadCaseGravity.LoadCategory == LoadCategory.DeadLoad);

			var loadCaseSupports = DataCenter.Instance.AmLoadCases[2];
			Assert.IsTrue(loadCaseSupports.LoadType == LoadType.Supports);
			Assert.IsTrue(loadCaseSupports.LoadCategory == LoadCategory.Undefined);

			var fixedContactCondition = DataCenter.Instance.AmConditions[1] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmFixedContact;
			Assert.IsNotNull(fixedContactCondition);
			Assert.IsTrue(fixedContactCondition.LoadCase == loadCaseSupports);
			// The link is checked from the load case's side as well, because moving a condition
			// has to update both the condition and the case that now holds it.
			Assert.IsTrue(loadCaseSupports.HasCondition(fixedContactCondition));
			Assert.IsTrue(fixedContactCondition.SubjectType == ConditionSubject.Surface);
			Assert.IsTrue(fixedContactCondition.AssignedGeometry.Contains(DataCenter.Instance.GmSurfaces[1]));
			Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].HasCondition(fixedContactCondition));
			Assert.IsTrue(fixedContactCondition.UseCurrentCoordinates);
			Assert.IsTrue(fixedContactCondition.AssignedGeometry.Contains(DataCenter.Instance.GmSurfaces[2]));
			Assert.IsTrue(loadCaseSupports.HasCondition(fixedContactCondition));
			Assert.IsTrue(DataCenter.Instance.GmSurfaces[2].HasCondition(fixedContactCondition));
			Assert.IsTrue(fixedContactCondition.AssignedGeometry.Contains(DataCenter.Instance.GmSurfaces[3]));
			Assert.IsTrue(loadCaseSupports.HasCondition(fixedContactCondition));
			Assert.IsTrue(DataCenter.Instance.GmSurfaces[3].HasCondition(fixedContactCondition));

			ScriptingCommon.UndoLastAndAsserts();
		}

		/// <summary>
		/// Test
		/// </summary>
		[TestMethod]
		public void DeleteAmConditionsAssignedOnCurves()
		{
			StringBuilder scriptText = new StringBuilder();
			// A unit square in the z = 0 plane made of four curves and one surface. The translate
			// line below extrudes it by 1 in z, creating further curves, surfaces and a solid.
			// Curve ids 5, 8 and 9 used later are among the curves the extrusion adds.
			scriptText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
			scriptText.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
			scriptText.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
			scriptText.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
			scriptText.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
			scriptText.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
			scriptText.AppendLine("loadCase(name = \"Forces - LC 4\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 4");
			scriptText.AppendLine("loadCase(name = \"Forces - LC 5\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 5");
			// Renames the second case and retypes it to Supports. Nothing below checks it, but it
			// makes two load cases exist when the condition is created.
			scriptText.AppendLine("loadCaseEdit(name = \"Forces - LC 5\", parameter = \"Name\", value = \"Supports - LC 5\")");
			scriptText.AppendLine("loadCaseEdit(name = \"Supports - LC 5\", parameter = \"LoadType\", value = \"Supports\")");
			scriptText.AppendLine("loadCaseEdit(name = \"Supports - LC 5\", parameter = \"LoadCategory\", value = \"Undefined\")");
			scriptText.AppendLine("condition(name = \"Load force - BC 1\", subjectType = \"Curve\", conditionType = \"LoadForce\", loadCase = \"Forces - LC 4\")");
			scriptText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"ForceX\", value = 1)");
			scriptText.AppendLine("conditionToGeometryAssign(name = \"Load force - BC 1\", curves = [5, 8, 9])");
			// The monitor shares curves 5 and 9 with the condition, so the asserts can show that
			// deleting the condition leaves the monitor's links on the same curves untouched.
			scriptText.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Curve\") # id = 1");
			scriptText.AppendLine("monitorToGeometryAssign(name = \"Monitor 1\", curves = [5, 9])");
			// Deletes boundary condition 1 by id. After the script runs, no condition may remain
			// on any of the curves it touched, or on curve 1, which it never touched.
			scriptText.AppendLine("delete(boundaryConditions = [1])");

			ScriptExecuteCommand.Instance.Execute(scriptText.ToString());
			Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 0);
			Assert.AreEqual(DataCenter.Instance.AmMonitors.Count, 1);
			Assert.IsTrue(DataCenter.Instance.GmCurves[1].AmConditions.Count() == 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[5].AmConditions.Count() == 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[8].AmConditions.Count() == 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[9].AmConditions.Count() == 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[5].AmMonitors.Contains(DataCenter.Instance.AmMonitors[1]));
			Assert.IsTrue(DataCenter.Instance.GmCurves[9].AmMonitors.Contains(DataCenter.Instance.AmMonitors[1]));
			ScriptingCommon.UndoLastAndAsserts();
		}

		/// <summary>
		/// Test
		/// </summary>
		[TestMethod]
		public void TryRenameConditionByExistingName()
		{
			StringBuilder scriptText = new StringBuilder();

			// One load case and two Curve constraints whose names differ only in their number.
			scriptText.AppendLine("loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
			scriptText.AppendLine("condition(name = \"Constraint - BC 1\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = \"Supports - LC 2\")");
			scriptText.AppendLine("condition(name = \"Constraint - BC 2\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = \"Supports - LC 2\")");
			// AutomaticName is turned off before the Name edit, and the Name edit then gives the
			// second condition the first one's name.
			scriptText.AppendLine("conditionEdit(name = \"Constraint - BC 2\", parameter = \"AutomaticName\", value = \"False\")");
			scriptText.AppendLine("conditionEdit(name = \"Constraint - BC 2\", parameter = \"Name\", value = \"Constraint - BC 1\")");

			ScriptExecuteCommand.Instance.Execute(scriptText.ToString());
			Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 2);
			// The rename is not rejected: both conditions end up with the same name, and the
			// shared name marks both of them IsValid false, not only the one that was renamed.
			Assert.AreEqual(DataCenter.Instance.AmConditions[1].Name, "Constraint - BC 1");
			Assert.AreEqual(DataCenter.Instance.AmConditions[2].Name, "Constraint - BC 1");
			Assert.IsFalse(DataCenter.Instance.AmConditions[1].IsValid);
			Assert.IsFalse(DataCenter.Instance.AmConditions[2].IsValid);
			ScriptingCommon.UndoLastAndAsserts();
		}

		/// <summary>
		/// Test
		/// </summary>
		[TestMethod]
		public void TryCreateConditionWithSameName()
		{
			StringBuilder scriptText = new StringBuilder();

			// The second condition line repeats the first one's name exactly. The asserts expect
			// it to create nothing, leaving a single condition.
			scriptText.AppendLine("loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
			scriptText.AppendLine("condition(name = \"Constraint - BC 1\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = \"Supports - LC 2\")");
			scriptText.AppendLine("condition(name = \"Constraint - BC 1\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = \"Supports - LC 2\")");

			ScriptExecuteCommand.Instance.Execute(scriptText.ToString());
			Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 1);
			Assert.AreEqual(DataCenter.Instance.AmConditions[1].Name, "Constraint - BC 1");
			ScriptingCommon.UndoLastAndAsserts();
		}

		/// <summary>
		/// A box (a solid extruded from its base surface) on the default layer, a point on a
		/// second, active layer and a support on the base, saved and opened again as the program
		/// opens a project (clear without a default layer, then read): every object
		/// comes back under its id, of its kind and on its layer, with the support on its surface
		/// and the second layer active.
		/// </summary>
		[TestMethod]
		public void SurfaceSupportOnLayeredBox_SavedAndOpened_ComesBackWhole()
		{
			// The base is a 2 by 0.4 rectangle in z = 0 (surface 1). It is extruded by 0.3 with
			// collapse on, so solid 1 is a GmExtrudedSolid. The layer line then makes "Layer 2";
			// the doc comment above says it becomes active, so the loose point is placed on it.
			StringBuilder scriptText = new StringBuilder();
			scriptText.AppendLine("line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
			scriptText.AppendLine("line(startPoint = 2, endPoint = [2, 0.4, 0])");
			scriptText.AppendLine("line(startPoint = 3, endPoint = [0, 0.4, 0])");
			scriptText.AppendLine("line(startPoint = 4, endPoint = 1)");
			scriptText.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4])");
			scriptText.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.3], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
			scriptText.AppendLine("layer(name = \"Layer 2\")");
			scriptText.AppendLine("point(location = [3, 0, 0])");
			scriptText.AppendLine("loadCase(name = \"Supports - LC 1\", loadType = \"Supports\", loadCategory = \"Undefined\")");
			scriptText.AppendLine("condition(name = \"Base\", subjectType = \"Surface\", conditionType = \"Constraint\", loadCase = \"Supports - LC 1\")");
			scriptText.AppendLine("conditionToGeometryAssign(name = \"Base\", surfaces = [1])");
			ScriptExecuteCommand.Instance.Execute(scriptText.ToString());
			Assert.IsInstanceOfType(DataCenter.Instance.GmSolids[1], typeof(GmExtrudedSolid));
			Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].HasCondition(DataCenter.Instance.AmConditions[1]));

			// Prints the model as text: one line per layer with its id, name and active flag, one
			// per geometric object with its type, id and layer id, and one per condition with its
			// type, id, name, load case and assigned geometry. Cast<GmObject> lets the point,
			// curve, surface and solid collections be concatenated into one sequence. The
			// null-conditional operators print a blank instead of throwing when a layer or load
			// case is missing.
			Func<string> model = () => string.Join("\n",
				DataCenter.Instance.Layers.Select(l => $"{l.Id} {l.Name} {l.IsActive}")
				.Concat(DataCenter.Instance.GmPoints.Cast<GmObject>().Concat(DataCenter.Instance.GmCurves).Concat(DataCenter.Instance.GmSurfaces).Concat(DataCenter.Instance.GmSolids)
					.Select(g => $"{g.GetType().Name} {g.Id} layer {g.Layer?.Id}"))
				.Concat(DataCenter.Instance.AmConditions.Select(c => $"{c.GetType().Name} {c.Id} {c.Name} {c.LoadCase?.Name} on {string.Join(", ", c.AssignedGeometry.Select(g => g.GetType().Name + " " + g.Id))}")));
			// The snapshot is taken before saving. Comparing it with the text printed after
			// reloading checks ids, types, layers and links in one assert.
			string saved = model();

			StringBuilder file = new StringBuilder();
			// The using block disposes the XmlWriter, which flushes everything written into the
			// StringBuilder before file.ToString() reads it.
			using (XmlWriter writer = XmlWriter.Create(file))
			{
				writer.WriteStartDocument();
				DataCenter.Instance.Serialize(writer);
				writer.WriteEndDocument();
			}

			// Sets the Deserializing flag, clears the model with false, reads the saved root
			// element, then calls FinalizeImportingOrDeserializing, in that order.
			ActiveState.Deserializing = true;
			DataCenter.Instance.Clear(false);
			DataCenter.Instance.Deserialize(XDocument.Parse(file.ToString()).Root, null);
			DataCenter.Instance.FinalizeImportingOrDeserializing();

			Assert.AreEqual(saved, model());
			// The active layer must be the same object as layer 2 after reloading, not just an
			// equal name, so the active-layer reference is checked with AreSame.
			Assert.AreSame(DataCenter.Instance.Layers[2], ActiveState.Layer);
			Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].HasCondition(DataCenter.Instance.AmConditions[1]));
		}

		/// <summary>
		/// The condition dialog for a surface in a Supports load case offers a support.
		/// </summary>
		[TestMethod]
		public void SurfaceConditionDialog_InSupportsLoadCase_OffersConstraint()
		{
			// A single Supports load case is created; Single() below throws if the script produced
			// any other number of load cases.
			ScriptExecuteCommand.Instance.Execute("loadCase(name = \"Supports - LC 1\", loadType = \"Supports\", loadCategory = \"Undefined\")");

			var viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases.Single());

			// Each offered item carries its value in EnumItem, which is cast back to ConditionType
			// for the comparison.
			Assert.IsTrue(viewModel.ConditionTypes.Any(t => (ConditionType)t.EnumItem == ConditionType.Constraint));
		}

		/// <summary>
		/// With no load case to offer, the condition dialog still opens, without a condition.
		/// </summary>
		[TestMethod]
		public void ConditionDialog_WithoutLoadCase_OpensWithoutCondition()
		{
			// This constructor takes only the subject. No load case exists in the model, so the
			// dialog opens with a null Condition instead of failing.
			var viewModel = new AmConditionsViewModel(ConditionSubject.Point);

			Assert.IsNull(viewModel.Condition);
		}

		/// <summary>
		/// The conditions table's Show point conditions hides the others, the menu's Show curve
		/// conditions then shows those alone; Restore (Esc) brings back every condition that was
		/// visible.
		/// </summary>
		[TestMethod]
		public void TempShowPointConditions_ThenRestore_ShowsWhatWasVisible()
		{
			// Two visible conditions on different subjects, a Point "Pin" and a Curve "Edge", in
			// one Supports case.
			ScriptExecuteCommand.Instance.Execute(
				"loadCase(name = \"Supports\", loadType = \"Supports\", loadCategory = \"Undefined\")\n" +
				"condition(name = \"Pin\", subjectType = \"Point\", conditionType = \"Constraint\", loadCase = \"Supports\")\n" +
				"condition(name = \"Edge\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = \"Supports\")");
			// The command shows in the window manager's viewports (none here).
			if (PreWindowManager.Instance == null)
				new PreWindowManager(null, null);

			// The command takes either a (subject, flag) tuple, as the table sends it, or a bare
			// subject, as the menu sends it at the line after next; both forms are exercised.
			BoundaryConditionsTempShowCommand.Instance.Execute(new Tuple<ConditionSubject, bool>(ConditionSubject.Point, true));
			Assert.IsFalse(DataCenter.Instance.AmConditions.Single(c => c.Name == "Edge").IsVisible);
			// Switching to curve conditions hides the point condition shown a moment ago, so the
			// temporary show replaces what was visible and does not add to it.
			BoundaryConditionsTempShowCommand.Instance.Execute(ConditionSubject.Curve);
			Assert.IsFalse(DataCenter.Instance.AmConditions.Single(c => c.Name == "Pin").IsVisible);
			// Escape undoes both temporary shows together; the assert checks that every condition
			// is visible again.
			BoundaryConditionsTempShowCommand.Instance.Escape();

			Assert.IsTrue(DataCenter.Instance.AmConditions.All(c => c.IsVisible));
		}

		/// <summary>
		/// The condition dialog's history: a name edited and then another load case picked keep
		/// the one create line, the edit and a load case line, which replay into one condition of
		/// that name in that load case.
		/// </summary>
		[TestMethod]
		public void ConditionDialog_NameEditThenLoadCase_HistoryReplaysOneCondition()
		{
			// Two Supports load cases, so the dialog can be moved from the first to the second.
			ScriptExecuteCommand.Instance.Execute(
				"loadCase(name = \"Supports 1\", loadType = \"Supports\", loadCategory = \"Undefined\")\n" +
				"loadCase(name = \"Supports 2\", loadType = \"Supports\", loadCategory = \"Undefined\")");
			var viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[1]);
			// Only two dialog edits are made, a name and then a load case; the history string
			// captures whatever script lines these edits record.
			viewModel.Name = "Base";
			viewModel.LoadCase = DataCenter.Instance.AmLoadCases[2];
			// Joins the recorded history into one script with a line break between lines, ready to
			// run as a single text.
			string history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);

			// Runs the per-test setup again before the replay, so the replayed history alone has
			// to produce the condition checked below.
			CommonUnitTestsClass.TestInitialize(true);
			ScriptExecuteCommand.Instance.Execute(history);

			// Single() fails if the replay made more than one condition or none.
			var condition = DataCenter.Instance.AmConditions.Single();
			Assert.AreEqual("Base", condition.Name);
			Assert.AreEqual("Supports 2", condition.LoadCase.Name);
		}

		/// <summary>
		/// Shell-solid contact, offered for surfaces under a general load case, is made when picked;
		/// the next condition dialog opens on it again.
		/// </summary>
		[TestMethod]
		public void ConditionDialog_ShellSolidContact_IsMadeAndRemembered()
		{
			// A General load case with surface subject; the test relies on shell-solid contact
			// being offered for this combination.
			ScriptExecuteCommand.Instance.Execute("loadCase(name = \"General - LC 1\", loadType = \"General\", loadCategory = \"Undefined\")");
			AmLoadCase loadCase = DataCenter.Instance.AmLoadCases[1];
			var viewModel = new AmConditionsViewModel(ConditionSubject.Surface, loadCase);
			// Setting ConditionType replaces the dialog's Condition with an instance of the picked
			// type; the assert checks the new instance's class.
			viewModel.ConditionType = ConditionType.ShellSolidContact;
			Assert.IsInstanceOfType(viewModel.Condition, typeof(AmShellSolidContact));

			// Cancelled; the next dialog starts on the type picked last.
			viewModel = new AmConditionsViewModel(ConditionSubject.Surface, loadCase);
			// A fresh view model with the same subject and load case starts on the shell-solid
			// contact type picked in the previous dialog.
			Assert.IsInstanceOfType(viewModel.Condition, typeof(AmShellSolidContact));
		}

		/// <summary>
		/// A used contact name picked for a fixed contact becomes its name and stays picked.
		/// </summary>
		[TestMethod]
		public void FixedContactDialog_UsedContactNamePicked_StaysPicked()
		{
			ScriptExecuteCommand.Instance.Execute("loadCase(name = \"Supports - LC 1\", loadType = \"Supports\", loadCategory = \"Undefined\")");
			var viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases.Single());
			// Switching to FixedContact creates the FixedContact part of the view model, which is
			// used below.
			viewModel.ConditionType = ConditionType.FixedContact;

			// The picked used name is copied into ContactName, and the selection itself must not
			// be cleared by that copy.
			viewModel.FixedContact.SelectedUsedContactName = "Contact 2";

			Assert.AreEqual("Contact 2", viewModel.FixedContact.ContactName);
			Assert.AreEqual("Contact 2", viewModel.FixedContact.SelectedUsedContactName);
		}

		/// <summary>
		/// An insulating layer without a material gets the one picked; picking it again records no
		/// second step.
		/// </summary>
		[TestMethod]
		public void InsulatingLayer_MaterialPickedTwiceForLayerWithout_IsSetAndRecordedOnce()
		{
			// The layer is built around a new surface boundary and starts without a material.
			var layer = new InsulatingLayer(new AmMoistureTemperatureBoundary(ConditionSubject.Surface));
			// First() throws if the material library is empty, so the test needs at least one
			// library entry.
			string material = AmMoistureTemperatureBoundary.MaterialLibrary.Keys.First();
			var viewModel = new InsulatingLayerViewModel(layer);
			// The history length is recorded before any pick, so only steps added by the two
			// assignments below are counted.
			int steps = ScriptManager.Instance.ScriptHistory.History.Count;

			viewModel.Material = material;
			// The same material is assigned again; the assert below expects this repeat to add no
			// history step.
			viewModel.Material = material;

			Assert.AreEqual(material, layer.Material);
			Assert.AreEqual(steps + 1, ScriptManager.Instance.ScriptHistory.History.Count);
		}
	}
}
