/*
 * Two MSTest methods each build an XML project document in a StringBuilder, with geometry,
 * boundary conditions, load cases, solution parameters and layers. Each passes it to
 * DeserializeHelper.DeserializeSerializeDeserialize and then reads the resulting model from the
 * DataCenter.Instance singleton. The elements refer to each other only by Id, in both directions.
 * The assertions check that these Ids come back as links between the same object instances, and
 * that the type-specific attributes keep their values. Because ProjectSettings.Instance and
 * DataCenter.Instance are shared singletons, each test sets the analysis type itself before
 * deserializing and reads the model only after the round trip.
 */
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
	[TestClass]
	public partial class DeserializeAmConditions
	{
		/// <summary>
		/// Checks that three AmForcesForNATM conditions on curves, and the link from their load
		/// case to a connected load case, survive the round trip.
		/// </summary>
		[TestMethod]
		public void DeserializeAmForcesForNATM()
		{
			// The document is built line by line, so every Id cross-reference below must agree by
			// hand with the entity it names.
			StringBuilder text = new StringBuilder();
			// geometry
			text.AppendLine(" <Data>");
			text.AppendLine("    <Geometry>");
			text.AppendLine("      <Points>");
			// A point's Curves list names the curves that use it as S or E. For example, point 1
			// is E of curve 3 and S of curve 1, so it lists "1, 3".
			text.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -1.3, 0\" Curves=\"1, 3\" />");
			text.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.6, 0, 0\" Curves=\"2, 3\" />");
			text.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 1.4, 0\" Curves=\"1, 2\" />");
			// Point 4 lies on no curve, so it has no Curves attribute and is referenced only by
			// the layer.
			text.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, 1, 0\" />");
			text.AppendLine("      </Points>");
			text.AppendLine("      <Curves>");
			// Each arc is given by a nested Plane element plus Radius and Domain, with S and E
			// naming its start and end point Ids. The Conditions attribute is the curve's side of
			// the link to the boundary condition with that Id.
			text.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" S=\"1\" E=\"3\" Surfaces=\"1\" Radius=\"1.56057562824766\" Domain=\"0, 2.85288799654997\">");
			text.AppendLine("          <Plane Origin=\"0.45375939849624, -0.0590225563909777, 0\" XAxis=\"0.606340752973487, -0.795204936656925, 0\" YAxis=\"0.795204936656925, 0.606340752973487, 0\" />");
			text.AppendLine("        </CircularArc>");
			text.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" S=\"3\" E=\"2\" Surfaces=\"1\" Radius=\"1.05351832303416\" Domain=\"0, 2.68275021425971\">");
			text.AppendLine("          <Plane Origin=\"-1.01347305389222, 0.875149700598802, 0\" XAxis=\"0.867068976324393, 0.49818810734076, 0\" YAxis=\"0.49818810734076, -0.867068976324393, 0\" />");
			text.AppendLine("        </CircularArc>");
			text.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"2.06248901736362\" Domain=\"0, 1.83020140110672\">");
			text.AppendLine("          <Plane Origin=\"0.4, 0.503846153846154, 0\" XAxis=\"-0.969702133278024, -0.244290345114271, 0\" YAxis=\"0.244290345114271, -0.969702133278024, 0\" />");
			text.AppendLine("        </CircularArc>");
			text.AppendLine("      </Curves>");
			text.AppendLine("      <Surfaces>");
			// The boundary order "3, 1, 2" forms a closed chain through the S/E values: curve 3
			// runs 2→1, curve 1 runs 1→3 and curve 2 runs 3→2, which returns to point 2.
			text.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 1, 2\" />");
			text.AppendLine("      </Surfaces>");
			text.AppendLine("    </Geometry>");
			// AmObjects
			text.AppendLine("    <BoundaryConditions>");
			// Each condition's GeometryIds is paired with a curve whose Conditions names it back:
			// condition 1 with curve 1, condition 2 with curve 3, and condition 3 with curve 2.
			// All three point to load case 4.
			text.AppendLine("      <AmForcesForNATM Id=\"1\" Name=\"Forces for NATM\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"1\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
			text.AppendLine("      <AmForcesForNATM Id=\"2\" Name=\"Forces for NATM (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"3\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
			text.AppendLine("      <AmForcesForNATM Id=\"3\" Name=\"Forces for NATM (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"2\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
			text.AppendLine("    </BoundaryConditions>");
			// AmLoadCases
			text.AppendLine("    <LoadCases>");
			text.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
			text.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
			text.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
			// Load case 4 lists all three conditions, matching their LoadCase="4", and names load
			// case 5 through ConnectedLoadCase. The test asserts that this reference comes back as
			// the object itself.
			text.AppendLine("      <AmLoadCase Id=\"4\" Name=\"NATM support\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"NATMSupport\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2, 3\" ConnectedLoadCase=\"5\" />");
			text.AppendLine("      <AmLoadCase Id=\"5\" Name=\"NATM support forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"NATMSupportForces\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF808080\" />");
			text.AppendLine("    </LoadCases>");
			// AmParameters
			text.AppendLine("    <SolutionParameters>");
			// The solution parameters are not asserted in this test; they complete the document's
			// sections.
			text.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			text.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			text.AppendLine("      </AmParameters>");
			text.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			text.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			text.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
			text.AppendLine("      </AmParameters>");
			text.AppendLine("    </SolutionParameters>");
			// layers
			text.AppendLine("    <Layers>");
			// The layer lists every point, curve and surface Id, matching the Layer="1" carried by
			// each geometric entity.
			text.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3\" Surfaces=\"1\" Color=\"#FF008000\" />");
			text.AppendLine("    </Layers>");
			text.AppendLine(" </Data>");

			// This is set before the round trip so that this test, not whichever test ran earlier,
			// decides the shared analysis type used during deserialization.
			ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

			{
				// Everything asserted below is read from DataCenter.Instance after this call
				// returns; the test holds no model of its own.
				DeserializeHelper.DeserializeSerializeDeserialize(text);

				// Runs on the geometry that is now in DataCenter, before any condition is
				// inspected.
				DeserializeHelper.CheckGeometryValidity();

				// Count checks
				Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 5);
				// The total matches the three BoundaryConditions elements. The next line also
				// requires every entry to be reconstructed as AmForcesForNATM, not merely as some
				// condition.
				Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 3);
				Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmForcesForNATM>().Count(), 3);
			}

			// Data checks
			AmLoadCase lc4 = DataCenter.Instance.AmLoadCases[4], lc5 = DataCenter.Instance.AmLoadCases[5];
			{
				// links
				Assert.AreEqual(lc4.ConnectedLoadCase, lc5);
			}

			// Despite its name, fconditions3 holds the condition stored under key 2. The Name
			// assertion below confirms this key is its Id, and its GeometryIds is "3".
			AmForcesForNATM fconditions3 = DataCenter.Instance.AmConditions[2] as AmForcesForNATM;
			{
				// checks
				Assert.AreEqual(fconditions3.Name, "Forces for NATM (2)");
				// AutomaticName="True" must be restored together with the explicit Name, not
				// dropped in favour of it.
				Assert.AreEqual(fconditions3.AutomaticName, true);
				// The comparison is against the instance held in AmLoadCases, so the LoadCase Id
				// must be resolved to that object.
				Assert.AreEqual(fconditions3.LoadCase, DataCenter.Instance.AmLoadCases[4]);
				Assert.AreEqual(fconditions3.SubjectType, ConditionSubject.Curve);
				// Condition 2 names curve 3, and curve 3 names condition 2. These two lines check
				// each side of that pair after the round trip.
				Assert.AreEqual(fconditions3.AssignedGeometry.First(), DataCenter.Instance.GmCurves[3]);
				Assert.AreEqual(DataCenter.Instance.GmCurves[3].AmConditions.First(), fconditions3);
			}

			// checks
			Assert.AreEqual(fconditions3.ActivateForceX, true);
			// The XML attributes ActivateX, ActivateY and ActivateZ appear here as the properties
			// ActivateForceX, ActivateForceY and ActivateForceZ.
			Assert.AreEqual(fconditions3.ActivateForceY, true);
			Assert.AreEqual(fconditions3.ActivateForceZ, true);
		}

		/// <summary>
		/// Checks that four AmHumidity conditions on the curves of a revolved surface keep their
		/// links, coefficients and unit strings through the round trip.
		/// </summary>
		[TestMethod]
		public void DeserializeAmHumidity()
		{
			// This document writes attributes as Id = "1", with spaces. XML allows whitespace
			// around '=', so these parse as the same Id attributes used in the first test.
			StringBuilder text = new StringBuilder();
			// geometry
			text.AppendLine(" <Data>");
			text.AppendLine("    <Geometry>");
			text.AppendLine("      <Points>");
			text.AppendLine("        <Point Id = \"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, -1.2, 0\" Curves=\"1, 4\" />");
			text.AppendLine("        <Point Id = \"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.8, -2, 0\" Curves=\"1, 2\" />");
			text.AppendLine("        <Point Id = \"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0.0356713733481744, -2.51649502930732, 0\" Curves=\"2, 3\" />");
			text.AppendLine("        <Point Id = \"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1.22078503119812, -2.30317457089433, 0\" Curves=\"3, 4\" />");
			text.AppendLine("      </Points>");
			text.AppendLine("      <Curves>");
			// Curves 1 and 3 are line segments, described by S and E alone, while curves 2 and 4
			// are arcs with a Plane.
			text.AppendLine("        <LineSegment Id = \"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" />");
			text.AppendLine("        <CircularArc Id = \"2\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" Radius=\"1.70293863659264\" Domain=\"0, 0.548549402450528\">");
			text.AppendLine("          <Plane Origin = \"-0.5, -0.9, 0\" XAxis=\"0.763386285369115, -0.645942241466174, 0\" YAxis=\"-0.645942241466174, -0.763386285369115, 0\" />");
			text.AppendLine("        </CircularArc>");
			text.AppendLine("        <LineSegment Id = \"3\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" S=\"4\" E=\"3\" Surfaces=\"1\" />");
			// Both arcs share the plane origin "-0.5, -0.9, 0" and the same Domain, and differ
			// only in Radius and axes.
			text.AppendLine("        <CircularArc Id = \"4\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" S=\"1\" E=\"4\" Surfaces=\"1\" Radius=\"2.22036033111745\" Domain=\"0, 0.548549402450528\">");
			text.AppendLine("          <Plane Origin = \"-0.5, -0.9, 0\" XAxis=\"0.990830168044299, -0.135113204733313, 0\" YAxis=\"-0.135113204733313, -0.990830168044299, 0\" />");
			text.AppendLine("        </CircularArc>");
			text.AppendLine("      </Curves>");
			text.AppendLine("      <Surfaces>");
			// The boundary order 1, 2, 3, 4 chains as 1→2 on curve 1 and 2→3 on curve 2, then 3→4
			// on curve 3 and 4→1 on curve 4. Curves 3 and 4 are walked against their S/E
			// direction. The axis position equals the arcs' plane origin, and Angle equals the end
			// of their Domain.
			text.AppendLine("        <RevolvedSurface Id = \"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" BaseCurve=\"1\" AxisOfRevolution_Position=\"-0.5, -0.9, 0\" AxisOfRevolution_Direction=\"0, 0, -1\" Angle=\"0.548549402450528\" />");
			text.AppendLine("      </Surfaces>");
			text.AppendLine("    </Geometry>");
			// AmObjects
			text.AppendLine("    <BoundaryConditions>");
			// All four conditions carry identical coefficients and units and differ only in
			// GeometryIds. Condition 1 is paired with curve 1, condition 2 with curve 4, condition
			// 3 with curve 3 and condition 4 with curve 2, and each curve's Conditions names its
			// condition back.
			text.AppendLine("      <AmHumidity Id = \"1\" Name=\"Humidity\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"1\" ActivateLinearArray=\"True\" CoefficientX=\"1.2\" CoefficientY=\"1.3\" CoefficientZ=\"1.4\" Constant=\"3.5\" HumidityUnit=\"%\" CoordinateUnits=\"mm\" />");
			text.AppendLine("      <AmHumidity Id = \"2\" Name=\"Humidity (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"4\" ActivateLinearArray=\"True\" CoefficientX=\"1.2\" CoefficientY=\"1.3\" CoefficientZ=\"1.4\" Constant=\"3.5\" HumidityUnit=\"%\" CoordinateUnits=\"mm\" />");
			text.AppendLine("      <AmHumidity Id = \"3\" Name=\"Humidity (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"3\" ActivateLinearArray=\"True\" CoefficientX=\"1.2\" CoefficientY=\"1.3\" CoefficientZ=\"1.4\" Constant=\"3.5\" HumidityUnit=\"%\" CoordinateUnits=\"mm\" />");
			text.AppendLine("      <AmHumidity Id = \"4\" Name=\"Humidity (4)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"2\" ActivateLinearArray=\"True\" CoefficientX=\"1.2\" CoefficientY=\"1.3\" CoefficientZ=\"1.4\" Constant=\"3.5\" HumidityUnit=\"%\" CoordinateUnits=\"mm\" />");
			text.AppendLine("    </BoundaryConditions>");
			// AmLoadCases
			text.AppendLine("    <LoadCases>");
			text.AppendLine("      <AmLoadCase Id = \"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
			text.AppendLine("      <AmLoadCase Id = \"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
			text.AppendLine("      <AmLoadCase Id = \"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
			// Here load case 4 is of type General, lists all four conditions and has no
			// ConnectedLoadCase, so only four load cases exist.
			text.AppendLine("      <AmLoadCase Id = \"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2, 3, 4\" />");
			text.AppendLine("    </LoadCases>");
			// AmParameters
			text.AppendLine("    <SolutionParameters>");
			text.AppendLine("      <AmParameters Id = \"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			text.AppendLine("        <General SolutionMethod = \"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			text.AppendLine("      </AmParameters>");
			text.AppendLine("      <AmParameters Id = \"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			text.AppendLine("        <General SolutionMethod = \"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			text.AppendLine("        <ArcLength ArcLengthType = \"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
			text.AppendLine("      </AmParameters>");
			text.AppendLine("    </SolutionParameters>");
			// layers
			text.AppendLine("    <Layers>");
			text.AppendLine("      <Layer Id = \"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3, 4\" Surfaces=\"1\" Color=\"#FF008000\" />");
			text.AppendLine("    </Layers>");
			text.AppendLine(" </Data>");

			// The analysis type is reset here as well, because the first test may have run first
			// and changed the shared setting.
			ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

			{
				// The steps match the first test. Only the expected counts and the condition type
				// differ.
				DeserializeHelper.DeserializeSerializeDeserialize(text);

				DeserializeHelper.CheckGeometryValidity();

				// Count checks
				Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);
				// Four conditions are expected, matching the four AmHumidity elements, and the
				// next line requires all of them to be AmHumidity.
				Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 4);
				Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmHumidity>().Count(), 4);
			}

			// humidities3 is the condition stored under key 3, whose Name "Humidity (3)" and
			// GeometryIds "3" come from the third BoundaryConditions element.
			AmHumidity humidities3 = DataCenter.Instance.AmConditions[3] as AmHumidity;
			{
				// checks
				Assert.AreEqual(humidities3.Name, "Humidity (3)");
				// As in the first test, both the flag and the explicit Name must come back.
				Assert.AreEqual(humidities3.AutomaticName, true);
				// The expected value is the load case instance itself, so equality means the Id
				// was resolved, not merely copied as a number.
				Assert.AreEqual(humidities3.LoadCase, DataCenter.Instance.AmLoadCases[4]);
				Assert.AreEqual(humidities3.SubjectType, ConditionSubject.Curve);
				// The input gives condition 3 GeometryIds="3", and curve 3 lists Conditions="3".
				// This assertion and the next one check that the link survives the round trip on
				// both sides and points to the same instances.
				Assert.AreEqual(humidities3.AssignedGeometry.First(), DataCenter.Instance.GmCurves[3]);
				// Curve 3 lists exactly one condition, so First() on its collection must be this
				// same humidity instance.
				Assert.AreEqual(DataCenter.Instance.GmCurves[3].AmConditions.First(), humidities3);
			}

			// checks
			Assert.AreEqual(humidities3.ActivateLinearArray, true);
			// The expected value is the raw input coefficient passed through ConvertToDefaultUnits
			// with the stored HumidityUnit. The stored coefficient is thus compared in default
			// units, whatever that conversion returns for "%".
			Assert.AreEqual(humidities3.CoefficientX, UnitsConverter.ConvertToDefaultUnits(humidities3.HumidityUnit, 1.2));
			Assert.AreEqual(humidities3.CoefficientY, UnitsConverter.ConvertToDefaultUnits(humidities3.HumidityUnit, 1.3));
			Assert.AreEqual(humidities3.CoefficientZ, UnitsConverter.ConvertToDefaultUnits(humidities3.HumidityUnit, 1.4));
			// Constant follows the same rule as the three coefficients: the input 3.5 is converted
			// with the same unit before comparison.
			Assert.AreEqual(humidities3.Constant, UnitsConverter.ConvertToDefaultUnits(humidities3.HumidityUnit, 3.5));
			// The unit itself stays as the text given in the input; only the numeric values above
			// pass through conversion.
			Assert.AreEqual(humidities3.HumidityUnit, "%");
			// CoordinateUnits is checked only as a string. No coordinate value in this test is
			// compared after conversion to millimetres.
			Assert.AreEqual(humidities3.CoordinateUnits, "mm");
		}
	}
}
