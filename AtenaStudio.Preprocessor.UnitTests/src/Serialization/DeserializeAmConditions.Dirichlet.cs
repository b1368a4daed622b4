/*
 * Tests that Dirichlet humidity and temperature boundary conditions survive a deserialize,
 * serialize and deserialize round trip of a small transport-analysis project written as XML. Each
 * test builds the whole XML document in a StringBuilder and sets the global analysis type. It then
 * hands the text to DeserializeHelper, checks geometry validity, and inspects the
 * DataCenter.Instance singleton. The checks cover collection counts, the scalar properties of one
 * condition, and its links to the load case and time function, which are resolved by Id.
 * ProjectSettings.Instance and DataCenter.Instance are shared singletons, so each test's
 * assertions depend on the state the round trip leaves in them.
 */
namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
	using Microsoft.VisualStudio.TestTools.UnitTesting;
	using System.Linq;
	using System.Text;
	using AtenaStudio.Common;
	using AtenaStudio.Preprocessor.Common;
	using AtenaStudio.Preprocessor.Data.AnalyticModel;
	using AtenaStudio.Preprocessor.Data.Storage;
	using AtenaStudio.Preprocessor.Settings;

	public partial class DeserializeAmConditions
	{
		/// <summary>
		/// Test method to check deserialization of AmDirichletHumidity.
		/// </summary>
		[TestMethod]
		public void DeserializeAmDirichletHumidity()
		{
			// The XML is a complete Data document with geometry, conditions, load cases, solver
			// parameters, functions and layers, so every cross-reference by Id (curve Conditions,
			// load case Conditions, condition Function) has a target inside the same text.
			var sb = new StringBuilder();
			sb.AppendLine("  <Data>");
			sb.AppendLine("   <Geometry>");
			sb.AppendLine("     <Points>");
			sb.AppendLine(@"       <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""2.3, -0.2, 0"" Curves=""1, 2"" />");
			sb.AppendLine(@"       <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""0.4, -1.3, 0"" Curves=""1, 2"" />");
			sb.AppendLine("     </Points>");
			sb.AppendLine("     <Curves>");
			// Each arc names the condition that lists it. Arc 1 carries condition 2 and arc 2
			// carries condition 1, matching GeometryIds on the two AmDirichletHumidity elements
			// below, so both sides must be kept in step when Ids are edited.
			sb.AppendLine(@"       <CircularArc Id=""1"" Flag=""1"" Conditions=""2"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1"" Radius=""1.10378974472225"" Domain=""0, 3.35134653105026"">");
			sb.AppendLine(@"         <Plane Origin=""1.40789473684211, -0.85, 0"" XAxis=""0.808220285995115, 0.588880267376972, 0"" YAxis=""0.588880267376972, -0.808220285995115, 0"" />");
			sb.AppendLine("       </CircularArc>");
			sb.AppendLine(@"       <CircularArc Id=""2"" Flag=""1"" Conditions=""1"" Layer=""1"" S=""2"" E=""1"" Surfaces=""1"" Radius=""1.10617969623518"" Domain=""0, 3.38902713265216"">");
			sb.AppendLine(@"         <Plane Origin=""1.28160621761658, -0.631865284974094, 0"" XAxis=""-0.796982823511473, -0.604001969390564, 0"" YAxis=""-0.604001969390564, 0.796982823511473, 0"" />");
			sb.AppendLine("       </CircularArc>");
			sb.AppendLine("     </Curves>");
			sb.AppendLine("     <Surfaces>");
			sb.AppendLine(@"       <PlanarSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2"" />");
			sb.AppendLine("     </Surfaces>");
			sb.AppendLine("   </Geometry>");
			sb.AppendLine("   <BoundaryConditions>");             
			// The two conditions differ only in Id, Name and GeometryIds. Both use load case 4 and
			// function 1, and the value 30 is given in % so the assertions can compare it with the
			// converted default-unit value.
			sb.AppendLine(@"     <AmDirichletHumidity Id=""1"" Name=""Humidity"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryIds=""2"" DirichletHumidity=""30"" Unit=""%"" ActivateFunction=""True"" Function=""1"" />");             
			sb.AppendLine(@"     <AmDirichletHumidity Id=""2"" Name=""Humidity (2)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryIds=""1"" DirichletHumidity=""30"" Unit=""%"" ActivateFunction=""True"" Function=""1"" />");
			sb.AppendLine("   </BoundaryConditions>");
			sb.AppendLine("   <LoadCases>");
			// The load case lists conditions 1 and 2, which must match the Ids in
			// BoundaryConditions. This is the only load case in the XML, yet the test expects
			// AmLoadCases to hold two entries, so the other one does not come from this text.
			sb.AppendLine(@"     <AmLoadCase Id=""4"" Name=""General"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""General"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FFFFA500"" Conditions=""1, 2"" />");
			sb.AppendLine("   </LoadCases>");
			sb.AppendLine("   <SolutionParameters>");
			// Solver parameters make the document complete, but no assertion reads them.
			sb.AppendLine(@"     <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"">");
			sb.AppendLine(@"       <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
			sb.AppendLine("     </AmParameters>");
			sb.AppendLine(@"     <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"">");
			sb.AppendLine(@"       <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
			sb.AppendLine(@"       <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
			sb.AppendLine("     </AmParameters>");
			sb.AppendLine("   </SolutionParameters>");
			sb.AppendLine("   <Functions>");
			// Function 1 is the target of both conditions' Function attribute; its series are
			// two-point lists separated by semicolons.
			sb.AppendLine(@"     <AmFunction Id=""1"" Name=""1_Function_for_Humidity"" FunctionType=""Incremental"" CanChangeFunctionType=""True"" IsDefinedByListOfCoords=""True"">");
			sb.AppendLine(@"       <HorizontalSeries Name=""Time"" MustBeMonotone=""True"">0; 1</HorizontalSeries>");
			sb.AppendLine(@"       <VerticalSeries Name=""Multiplier"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">0; 1</VerticalSeries>");
			sb.AppendLine("     </AmFunction>");
			sb.AppendLine("   </Functions>");
			sb.AppendLine("   <Layers>");
			// The layer lists every point, curve and surface Id declared above.
			sb.AppendLine(@"     <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" IsActive=""True"" Points=""1, 2"" Curves=""1, 2"" Surfaces=""1"" Color=""#FF008000"" />");
			sb.AppendLine("   </Layers>");
			sb.AppendLine(" </Data>");

			// Set before the round trip because ProjectSettings.Instance is shared state; setting
			// it afterwards would let the round trip run under whatever analysis type an earlier
			// test left.
			ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
			DeserializeHelper.DeserializeSerializeDeserialize(sb);
			DeserializeHelper.CheckGeometryValidity();

			// Load Cases
			Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 2);

			// Boundary Conditions
			Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 2);
			// OfType filters by runtime type, so this confirms both entries came back as
			// AmDirichletHumidity and not as some other condition class stored in the same
			// dictionary.
			Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmDirichletHumidity>().Count(), 2);

			// Functions
			Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);

			// Conditions are looked up by their XML Id. The as cast yields null for a wrong type,
			// so a type mismatch shows up as a NullReferenceException in the next assertion rather
			// than as an assertion failure.
			var dd = DataCenter.Instance.AmConditions[2] as AmDirichletHumidity;
			Assert.AreEqual(dd.Name, "Humidity (2)");
			Assert.AreEqual(dd.AutomaticName, true);
			// Compares against the load case object stored under Id 4, so the condition must hold
			// the resolved load case and not just its Id.
			Assert.AreEqual(dd.LoadCase, DataCenter.Instance.AmLoadCases[4]);
			Assert.AreEqual(dd.SubjectType, ConditionSubject.Curve);

			// The expected value is computed with the same converter from the condition's own
			// unit, so the test holds whatever default unit % maps to. The separate unit assertion
			// that follows keeps a wrong unit from converting both sides alike and passing.
			Assert.AreEqual(dd.DirichletHumidity, UnitsConverter.ConvertToDefaultUnits(dd.DirichletHumidityUnit, 30));
			Assert.AreEqual(dd.DirichletHumidityUnit, "%");
			Assert.AreEqual(dd.ActivateFunction1, true);
			Assert.AreEqual(dd.Function1, DataCenter.Instance.AmFunctions[1]);
			// Checks the back-reference: the function must also list this condition among its
			// parents, so the link has to be restored in both directions after loading.
			Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(dd));
		}

		/// <summary>
		/// Test method to check deserialization of AmDirichletTemperature.
		/// </summary>
		[TestMethod]
		public void DeserializeAmDirichletTemperature()
		{
			var sb = new StringBuilder();
			sb.AppendLine("   <Data>");
			sb.AppendLine("    <Geometry>");
			sb.AppendLine("      <Points>");
			sb.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.7, -1.1, 0"" Curves=""1, 2"" />");
			sb.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""-0.2, -1.3, 0"" Curves=""1, 2"" />");
			sb.AppendLine("      </Points>");
			sb.AppendLine("      <Curves>");
			sb.AppendLine(@"        <CircularArc Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1"" Radius=""0.966645175982761"" Domain=""0, 2.83417759547283"">");
			sb.AppendLine(@"          <Plane Origin=""0.734507042253521, -1.05281690140845, 0"" XAxis=""0.998808023600686, -0.0488111871489759, 0"" YAxis=""-0.0488111871489759, -0.998808023600686, 0"" />");
			sb.AppendLine("        </CircularArc>");
			sb.AppendLine(@"        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1"" />");
			sb.AppendLine("      </Curves>");
			sb.AppendLine("      <Surfaces>");
			// An arc and a straight segment enclose surface 1. The condition is attached to the
			// surface rather than to a curve, through Conditions on the PlanarSurface and
			// GeometryIds on the condition.
			sb.AppendLine(@"        <PlanarSurface Id=""1"" Flag=""1"" Conditions=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2"" />");
			sb.AppendLine("      </Surfaces>");
			sb.AppendLine("    </Geometry>");
			sb.AppendLine("    <BoundaryConditions>");
			// The value 3.5 is written with the unit ΔK, and SubjectType Surface matches the
			// surface that lists this condition.
			sb.AppendLine(@"      <AmDirichletTemperature Id=""1"" Name=""Temperature"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""1"" DirichletTemperature=""3.5"" Unit=""ΔK"" ActivateFunction=""True"" Function=""1"" />");
			sb.AppendLine("    </BoundaryConditions>");
			sb.AppendLine("    <LoadCases>");
			// Load type and category are Temperature here, unlike the General load case in the
			// humidity test.
			sb.AppendLine(@"      <AmLoadCase Id=""4"" Name=""Temperature"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Temperature"" LoadCategory=""Temperature"" ApplyInSubincrement=""False"" Color=""#FFFFA500"" Conditions=""1"" />");
			sb.AppendLine("    </LoadCases>");
			sb.AppendLine("    <SolutionParameters>");
			sb.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"">");
			sb.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
			sb.AppendLine("      </AmParameters>");
			sb.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"">");
			sb.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
			sb.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
			sb.AppendLine("      </AmParameters>");
			sb.AppendLine("    </SolutionParameters>");
			sb.AppendLine("    <Functions>");
			sb.AppendLine(@"      <AmFunction Id=""1"" Name=""1_Function_for_Temperature"" FunctionType=""Incremental"" CanChangeFunctionType=""True"" IsDefinedByListOfCoords=""True"">");
			sb.AppendLine(@"        <HorizontalSeries Name=""Time"" MustBeMonotone=""True"">0; 1</HorizontalSeries>");
			sb.AppendLine(@"        <VerticalSeries Name=""Multiplier"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">0; 1</VerticalSeries>");
			sb.AppendLine("      </AmFunction>");
			sb.AppendLine("    </Functions>");
			sb.AppendLine("    <Layers>");
			sb.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" IsActive=""True"" Points=""1, 2"" Curves=""1, 2"" Surfaces=""1"" Color=""#FF008000"" />");
			sb.AppendLine("    </Layers>");
			sb.AppendLine("  </Data>");

			ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
			DeserializeHelper.DeserializeSerializeDeserialize(sb);
			DeserializeHelper.CheckGeometryValidity();

			// Load Cases
			Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 2);

			// Boundary Conditions
			Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 1);
			Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmDirichletTemperature>().Count(), 1);

			// Functions
			Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);

			// Only one condition exists, so Id 1 is the one under test.
			var dd = DataCenter.Instance.AmConditions[1] as AmDirichletTemperature;
			Assert.AreEqual(dd.Name, "Temperature");
			Assert.AreEqual(dd.AutomaticName, true);
			Assert.AreEqual(dd.LoadCase, DataCenter.Instance.AmLoadCases[4]);
			// The test sets SubjectType="Surface" and expects ConditionSubject.Surface (singular),
			// while the humidity test expects ConditionSubject.Curve for SubjectType="Curve"; the
			// enum members differ in number, so each assertion must name the exact member.
			Assert.AreEqual(dd.SubjectType, ConditionSubject.Surface);

			// Although the XML writes ΔK, the stored unit is expected to be plain K.
			Assert.AreEqual(dd.DirichletTemperatureUnit, "K");
			// Unlike the humidity check, the conversion passes DELTA_UNIT_TEMPERATURE. The
			// expected value therefore depends on how the converter handles that argument together
			// with unit K, not on K alone.
			Assert.AreEqual(dd.DirichletTemperature, UnitsConverter.ConvertToDefaultUnits(dd.DirichletTemperatureUnit, 3.5, "DELTA_UNIT_TEMPERATURE"));
			Assert.AreEqual(dd.ActivateFunction1, true);
			Assert.AreEqual(dd.Function1, DataCenter.Instance.AmFunctions[1]);

			// Same two-way link check as for humidity, here for a condition attached to a surface.
			Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(dd));
		}
	}
}
