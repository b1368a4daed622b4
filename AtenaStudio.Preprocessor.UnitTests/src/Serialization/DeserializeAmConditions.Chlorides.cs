/*
 * Builds an XML project of two planar surfaces, each bounded by two circular arcs, with one
 * AmChlorides condition per surface, and passes it to
 * DeserializeHelper.DeserializeSerializeDeserialize. It then reads the resulting model from the
 * shared DataCenter.Instance. The XML sections cross-reference one another by Id: points, curves,
 * surfaces, conditions, load cases, functions and layers. The assertions check the scalar and unit
 * fields of the condition with Id 2 and its links in both directions.
 * ProjectSettings.Instance.AnalysisType is set before the helper runs, so loading happens under
 * the transport analysis type.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        #region Public methods

        [TestMethod]
        public void DeserializeAmChlorides()
        {
            // The document is assembled line by line. Every Id used in a reference attribute
            // (Curves, S, E, Surfaces, Conditions, GeometryIds, LoadCase, Function) must match an
            // element defined elsewhere in the same text, or the links asserted below cannot form.
            StringBuilder sbXML = new StringBuilder();

            sbXML.AppendLine("<Data>");
            sbXML.AppendLine("    <Geometry>");
            // A point's Curves attribute lists the arcs that meet there. Point 1 is shared by all
            // four arcs, while points 2 and 3 each touch only the two arcs of one surface.
            sbXML.AppendLine("      <Points>");
            sbXML.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, -1.5, 0\" Curves=\"1, 2, 3, 4\" />");
            sbXML.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.4, -1.7, 0\" Curves=\"1, 2\" />");
            sbXML.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"3.3, -0.6, 0\" Curves=\"3, 4\" />");
            sbXML.AppendLine("      </Points>");
            sbXML.AppendLine("      <Curves>");
            // S and E are start and end point Ids, and Surfaces names the surface the arc bounds.
            // Arcs 1 and 2 run 1→2 and 2→1 to close the loop of surface 1. Arcs 3 and 4 close the
            // loop of surface 2 through point 3.
            sbXML.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"1.07610913213197\" Domain=\"0, 2.41038799017586\">");
            sbXML.AppendLine("          <Plane Origin=\"0.56171875, -1.2171875, 0\" XAxis=\"0.96484754101378, -0.26281024066741, 0\" YAxis=\"-0.26281024066741, -0.96484754101378, 0\" />");
            sbXML.AppendLine("        </CircularArc>");
            sbXML.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"1.05546372540774\" Domain=\"0, 2.52056250931243\">");
            sbXML.AppendLine("          <Plane Origin=\"0.632089552238806, -1.92089552238806, 0\" XAxis=\"-0.977854119846793, 0.209287649656291, 0\" YAxis=\"0.209287649656291, 0.977854119846793, 0\" />");
            sbXML.AppendLine("        </CircularArc>");
            sbXML.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"3\" Surfaces=\"2\" Radius=\"1.13808222624113\" Domain=\"0, 2.01342521149048\">");
            sbXML.AppendLine("          <Plane Origin=\"2.16530612244898, -0.512244897959184, 0\" XAxis=\"-0.496718171512158, -0.867911895349763, 0\" YAxis=\"0.867911895349763, -0.496718171512158, 0\" />");
            sbXML.AppendLine("        </CircularArc>");
            sbXML.AppendLine("        <CircularArc Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"1\" Surfaces=\"2\" Radius=\"0.961996437393432\" Domain=\"0, 3.18506406727338\">");
            sbXML.AppendLine("          <Plane Origin=\"2.44021739130435, -1.03152173913043, 0\" XAxis=\"0.893748225331548, 0.44856895759371, 0\" YAxis=\"-0.44856895759371, 0.893748225331548, 0\" />");
            sbXML.AppendLine("        </CircularArc>");
            sbXML.AppendLine("      </Curves>");
            sbXML.AppendLine("      <Surfaces>");
            // The Conditions attributes are crossed: surface 1 carries condition 2 and surface 2
            // carries condition 1. Pairing conditions with surfaces by position rather than by Id
            // would therefore fail the surface 1 assertions below.
            sbXML.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" />");
            sbXML.AppendLine("        <PlanarSurface Id=\"2\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 4\" />");
            sbXML.AppendLine("      </Surfaces>");
            sbXML.AppendLine("    </Geometry>");

            sbXML.AppendLine("    <BoundaryConditions>");
            // The two AmChlorides elements differ only in Id, Name and GeometryIds, and each
            // GeometryIds mirrors the Conditions attribute of the matching surface. Every value
            // with a companion ...Unit attribute is written in that unit. Values without one
            // (MCoeff, CS, CLCrit, RCorr, ParameterB, Psi) are plain numbers.
            sbXML.AppendLine("      <AmChlorides Id=\"1\" Name=\"Chlorides\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"2\" DRef=\"2.1E-06\" DRefUnit=\"mm^2/sec\" TimeDRef=\"120.2\" TimeDRefUnit=\"month\" MCoeff=\"0.77\" TimeMCoeff=\"385.2\" TimeMCoeffUnit=\"year\" CS=\"0.2\" CLCrit=\"0.02\" ConcreteCover=\"0.4\" ConcreteCoverUnit=\"dm\" MaxReinfDepth=\"1\" MaxReinfDepthUnit=\"dm\" FTCh=\"4.5\" FTChUnit=\"Pa\" DxCorrDtSpalling=\"0.2999999996337\" DxCorrDtSpallingUnit=\"in/day\" RCorr=\"4\" ActivateFunction=\"True\" Function=\"1\" CementMass=\"0.5\" CementMassUnit=\"ton/m^3\" TAverOffset=\"300.1\" TAverOffsetUnit=\"K\" ActivateAdvancedParameters=\"True\" ParameterA1=\"0.084\" ParameterA1Unit=\"mm\" ParameterA2=\"7.4E-05\" ParameterA2Unit=\"dm\" ParameterA3=\"-0.019\" ParameterA3Unit=\"m/kPa\" WD=\"1.1\" WDUnit=\"m\" ParameterB=\"9.6\" MaxCorrDt=\"960\" MaxCorrDtUnit=\"hour\" Psi=\"2\" />");
            sbXML.AppendLine("      <AmChlorides Id=\"2\" Name=\"Chlorides (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" DRef=\"2.1E-06\" DRefUnit=\"mm^2/sec\" TimeDRef=\"120.2\" TimeDRefUnit=\"month\" MCoeff=\"0.77\" TimeMCoeff=\"385.2\" TimeMCoeffUnit=\"year\" CS=\"0.2\" CLCrit=\"0.02\" ConcreteCover=\"0.4\" ConcreteCoverUnit=\"dm\" MaxReinfDepth=\"1\" MaxReinfDepthUnit=\"dm\" FTCh=\"4.5\" FTChUnit=\"Pa\" DxCorrDtSpalling=\"0.2999999996337\" DxCorrDtSpallingUnit=\"in/day\" RCorr=\"4\" ActivateFunction=\"True\" Function=\"1\" CementMass=\"0.5\" CementMassUnit=\"ton/m^3\" TAverOffset=\"300.1\" TAverOffsetUnit=\"K\" ActivateAdvancedParameters=\"True\" ParameterA1=\"0.084\" ParameterA1Unit=\"mm\" ParameterA2=\"7.4E-05\" ParameterA2Unit=\"dm\" ParameterA3=\"-0.019\" ParameterA3Unit=\"m/kPa\" WD=\"1.1\" WDUnit=\"m\" ParameterB=\"9.6\" MaxCorrDt=\"960\" MaxCorrDtUnit=\"hour\" Psi=\"2\" />");
            sbXML.AppendLine("    </BoundaryConditions>");

            sbXML.AppendLine("    <LoadCases>");
            // Four load cases are defined, matching the count asserted later. Only load case 4,
            // referenced by both conditions' LoadCase attribute, lists conditions 1 and 2.
            sbXML.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            sbXML.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            sbXML.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            sbXML.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            sbXML.AppendLine("    </LoadCases>");

            // The solution parameter sets are not asserted here, but they form part of the
            // document that goes through the round trip.
            sbXML.AppendLine("    <SolutionParameters>");
            sbXML.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbXML.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbXML.AppendLine("      </AmParameters>");
            sbXML.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbXML.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbXML.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sbXML.AppendLine("      </AmParameters>");
            sbXML.AppendLine("    </SolutionParameters>");

            sbXML.AppendLine("    <Functions>");
            // Function 1 is referenced by both conditions through their Function attribute. After
            // loading, its ParentAmConditions is expected to contain condition 2.
            sbXML.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Chloride\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sbXML.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sbXML.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sbXML.AppendLine("      </AmFunction>");
            sbXML.AppendLine("    </Functions>");

            sbXML.AppendLine("    <Layers>");
            // The single layer lists every point, curve and surface defined above.
            sbXML.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2, 3, 4\" Surfaces=\"1, 2\" Color=\"#FF008000\" />");
            sbXML.AppendLine("    </Layers>");

            sbXML.AppendLine("  </Data>");

            // The analysis type lives on the shared ProjectSettings.Instance, so it is assigned
            // before the XML is handed to the helper.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;


            // Test
            DeserializeHelper.DeserializeSerializeDeserialize(sbXML);
            // The geometry check runs only after the round trip, so it applies to the model as it
            // stands after the final load.
            DeserializeHelper.CheckGeometryValidity();

            // Check model contents
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);
            // Both conditions must survive as AmChlorides, not merely as some condition type.
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 2);
            Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmChlorides>().Count(), 2);
            // The condition is looked up by its Id key, 2, not by position. If the entry were of
            // another type, the cast would yield null and the next assertion would throw.
            AmChlorides amChlorides2 = DataCenter.Instance.AmConditions[2] as AmChlorides;
            Assert.AreEqual(amChlorides2.Name, "Chlorides (2)");
            Assert.AreEqual(amChlorides2.AutomaticName, true);
            // The load case is compared with the entry stored under key 4 in AmLoadCases, the
            // General case that lists both conditions.
            Assert.AreEqual(amChlorides2.LoadCase, DataCenter.Instance.AmLoadCases[4]);
            Assert.AreEqual(amChlorides2.SubjectType, ConditionSubject.Surface);
            // Both directions of the link are checked. The condition's first assigned geometry is
            // surface 1, and surface 1's first condition is this condition.
            Assert.AreEqual(amChlorides2.AssignedGeometry.First(), DataCenter.Instance.GmSurfaces[1]);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].AmConditions.First(), amChlorides2);
            // For each unit-bearing field, the unit string is kept exactly as written. The stored
            // number is expected to equal the raw XML value passed through
            // UnitsConverter.ConvertToDefaultUnits with that unit. For example, DRef 2.1E-06 with
            // "mm^2/sec" is compared against ConvertToDefaultUnits("mm^2/sec", 0.0000021, null).
            // Because the expected value comes from the same converter, the test does not depend
            // on the conversion factor itself.
            Assert.AreEqual(amChlorides2.DRefUnit, "mm^2/sec");
            Assert.AreEqual(amChlorides2.DRef, UnitsConverter.ConvertToDefaultUnits(amChlorides2.DRefUnit, 0.0000021, null));
            Assert.AreEqual(amChlorides2.TimeDRefUnit, "month");
            Assert.AreEqual(amChlorides2.TimeDRef, UnitsConverter.ConvertToDefaultUnits(amChlorides2.TimeDRefUnit, 120.2, null));
            // MCoeff has no unit attribute, so it is compared directly with the number written in
            // the XML.
            Assert.AreEqual(amChlorides2.MCoeff, 0.77);
            Assert.AreEqual(amChlorides2.TimeMCoeffUnit, "year");
            Assert.AreEqual(amChlorides2.TimeMCoeff, UnitsConverter.ConvertToDefaultUnits(amChlorides2.TimeMCoeffUnit, 385.2, null));
            Assert.AreEqual(amChlorides2.CS, 0.2);
            Assert.AreEqual(amChlorides2.CLCrit, 0.02);
            Assert.AreEqual(amChlorides2.ConcreteCoverUnit, "dm");
            // ConcreteCover and MaxReinfDepth are both written in "dm", so each is compared with
            // its own raw value converted from decimetres.
            Assert.AreEqual(amChlorides2.ConcreteCover, UnitsConverter.ConvertToDefaultUnits(amChlorides2.ConcreteCoverUnit, 0.4, null));
            Assert.AreEqual(amChlorides2.MaxReinfDepthUnit, "dm");
            Assert.AreEqual(amChlorides2.MaxReinfDepth, UnitsConverter.ConvertToDefaultUnits(amChlorides2.MaxReinfDepthUnit, 1, null));
            Assert.AreEqual(amChlorides2.FTChUnit, "Pa");
            Assert.AreEqual(amChlorides2.FTCh, UnitsConverter.ConvertToDefaultUnits(amChlorides2.FTChUnit, 4.5, null));
            Assert.AreEqual(amChlorides2.DxCorrDtSpallingUnit, "in/day");
            // The comparison is exact, so a value with this many digits must survive serialization
            // and re-reading without any change in its double representation.
            Assert.AreEqual(amChlorides2.DxCorrDtSpalling, UnitsConverter.ConvertToDefaultUnits(amChlorides2.DxCorrDtSpallingUnit, 0.2999999996337, null));
            Assert.AreEqual(amChlorides2.RCorr, 4);
            // The XML attributes ActivateFunction and Function are read into the properties
            // ActivateFunction1 and Function1.
            Assert.AreEqual(amChlorides2.ActivateFunction1, true);
            // Function1 must be the AmFunctions entry under key 1, the function defined in the
            // Functions section.
            Assert.AreEqual(amChlorides2.Function1, DataCenter.Instance.AmFunctions[1]);
            // This is the reverse side of the function link: the function records the conditions
            // that use it.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(amChlorides2));
            Assert.AreEqual(amChlorides2.CementMassUnit, "ton/m^3");
            Assert.AreEqual(amChlorides2.CementMass, UnitsConverter.ConvertToDefaultUnits(amChlorides2.CementMassUnit, 0.5, null));
            Assert.AreEqual(amChlorides2.TAverOffsetUnit, "K");
            // TAverOffset goes through the same unit conversion path as the other fields, with "K"
            // as its unit.
            Assert.AreEqual(amChlorides2.TAverOffset, UnitsConverter.ConvertToDefaultUnits(amChlorides2.TAverOffsetUnit, 300.1, null));
            // The advanced parameters below are written because ActivateAdvancedParameters is True
            // in the XML. This assertion confirms that the flag was carried through.
            Assert.AreEqual(amChlorides2.ActivateAdvancedParameters, true);
            Assert.AreEqual(amChlorides2.ParameterA1Unit, "mm");
            Assert.AreEqual(amChlorides2.ParameterA1, UnitsConverter.ConvertToDefaultUnits(amChlorides2.ParameterA1Unit, 0.084, null));
            Assert.AreEqual(amChlorides2.ParameterA2Unit, "dm");
            Assert.AreEqual(amChlorides2.ParameterA2, UnitsConverter.ConvertToDefaultUnits(amChlorides2.ParameterA2Unit, 0.000074, null));
            Assert.AreEqual(amChlorides2.ParameterA3Unit, "m/kPa");
            // A negative raw value, -0.019, is converted with a compound unit, "m/kPa", like any
            // other field.
            Assert.AreEqual(amChlorides2.ParameterA3, UnitsConverter.ConvertToDefaultUnits(amChlorides2.ParameterA3Unit, -0.019, null));
            Assert.AreEqual(amChlorides2.WDUnit, "m");
            Assert.AreEqual(amChlorides2.WD, UnitsConverter.ConvertToDefaultUnits(amChlorides2.WDUnit, 1.1, null));
            // ParameterB has no unit attribute, so 9.6 is compared directly.
            Assert.AreEqual(amChlorides2.ParameterB, 9.6);
            Assert.AreEqual(amChlorides2.MaxCorrDtUnit, "hour");
            Assert.AreEqual(amChlorides2.MaxCorrDt, UnitsConverter.ConvertToDefaultUnits(amChlorides2.MaxCorrDtUnit, 960, null));
            // Psi has no unit attribute and is compared directly with the value 2 from the XML.
            Assert.AreEqual(amChlorides2.Psi, 2);
        }
        #endregion
    }
}
