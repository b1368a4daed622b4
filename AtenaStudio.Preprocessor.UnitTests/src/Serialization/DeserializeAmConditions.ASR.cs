/*
 * Checks that an AmASR boundary condition read from model XML has its attributes mapped onto the
 * right properties and linked to the right load case and function. The code builds the XML text in
 * a StringBuilder and sets the analysis type on the ProjectSettings singleton. It then hands the
 * text to DeserializeHelper and reads results only from the DataCenter singleton, so both
 * singletons are state shared between setup and assertions. Values that carry a unit are checked
 * against UnitsConverter's conversion of the XML number, not against a hard-coded converted
 * figure.
 */
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// One test covers the ASR attribute set. Nearly every attribute of the AmASR element has a
        /// matching assertion below; Flag is the one without. A new attribute added to the element
        /// gets no coverage unless an assertion is added with it.
        /// </summary>
        [TestMethod]
        public void DeserializeAmASR()
        {
            // The model is one unit cube on one layer, one static task and one ASR condition. Each
            // id the condition refers to (load case 4, function 4, solid 1) is defined somewhere
            // in the text.
            StringBuilder model = new StringBuilder();
            model.AppendLine(" <Data>");
            model.AppendLine("    <Geometry>");
            model.AppendLine("      <Points>");
            // Each point lists the three cube edges meeting at it, and each of those edges names
            // the point back through S or E. For example, point 1 at the origin names curves 1, 4
            // and 9, which run 1→2, 4→1 and 1→5.
            model.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 9\" />");
            model.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 0\" Curves=\"1, 2, 10\" />");
            model.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 1\" Curves=\"2, 3, 11\" />");
            model.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 1\" Curves=\"3, 4, 12\" />");
            model.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 0\" Curves=\"5, 8, 9\" />");
            model.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 0\" Curves=\"5, 6, 10\" />");
            model.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 1\" Curves=\"6, 7, 11\" />");
            model.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 1\" Curves=\"7, 8, 12\" />");
            model.AppendLine("      </Points>");
            model.AppendLine("      <Curves>");
            // Each edge names the two faces it borders, matching those faces' OuterBoundaryEdges
            // lists. Edge 1 (points 1 to 2) sits in surface 1 (edges 1, 2, 3, 4) and in surface 3
            // (edges 1, 10, 5, 9).
            model.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
            model.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
            model.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            model.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
            model.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
            model.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
            model.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            model.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
            model.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
            model.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4\" />");
            model.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
            model.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
            model.AppendLine("      </Curves>");
            model.AppendLine("      <Surfaces>");
            // Surfaces 1 and 2 are the y = 0 and y = 1 faces, built from edges 1–4 and 5–8.
            // Surfaces 3 to 6 are the side faces joining them, and solid 1 lists all six as its
            // outer surfaces.
            model.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" />");
            model.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
            model.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 5, 9\" Solids=\"1\" />");
            model.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 10\" Solids=\"1\" />");
            model.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"1\" />");
            model.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 9, 8, 12\" Solids=\"1\" />");
            model.AppendLine("      </Surfaces>");
            model.AppendLine("      <Solids>");
            // Conditions="1" names the ASR condition from the solid's side, mirroring the
            // condition's GeometryIds="1".
            model.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" />");
            model.AppendLine("      </Solids>");
            model.AppendLine("    </Geometry>");
            model.AppendLine("    <Tasks>");
            // The task holds one interval of five steps that activates all four load cases with
            // multiplier 1. Load case 4 is the one carrying the ASR condition.
            model.AppendLine("      <AmTaskStatic Id=\"1\" Name=\"Task\" AutomaticName=\"True\" StartTime=\"0\" StartTimeUnit=\"sec\" ImportTransportResults=\"False\" ApplyInCreepMaterial=\"False\" BaseTemperature=\"False\" BaseHumidity=\"False\" RestartAnalysis=\"False\" ShowPointsInCourseFunction=\"False\">");
            model.AppendLine("        <AmInterval Id=\"1\" Name=\"Interval 1\" AutomaticName=\"True\" SortOrder=\"0\" SolutionParameters=\"1\" IsActive=\"True\" StartStep=\"0\" StartTime=\"0\" ActivateTimeDefinition=\"False\" MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" SavingMode=\"SaveAll\" TransportImport=\"No\" FatigueInterval=\"No\" Eigenvalue=\"False\" ConstructionProcess=\"False\">");
            model.AppendLine("          <AmIntervalLoadCase Id=\"1\" Name=\"Body force\" AutomaticName=\"True\" LoadCase=\"1\" IsActive=\"True\" Multiplier=\"1\" />");
            model.AppendLine("          <AmIntervalLoadCase Id=\"2\" Name=\"Supports\" AutomaticName=\"True\" LoadCase=\"2\" IsActive=\"True\" Multiplier=\"1\" />");
            model.AppendLine("          <AmIntervalLoadCase Id=\"3\" Name=\"Forces\" AutomaticName=\"True\" LoadCase=\"3\" IsActive=\"True\" Multiplier=\"1\" />");
            model.AppendLine("          <AmIntervalLoadCase Id=\"4\" Name=\"General\" AutomaticName=\"True\" LoadCase=\"4\" IsActive=\"True\" Multiplier=\"1\" />");
            model.AppendLine("        </AmInterval>");
            model.AppendLine("      </AmTaskStatic>");
            model.AppendLine("    </Tasks>");
            model.AppendLine("    <BoundaryConditions>");
            // Units differ across attributes: week and hour for times, °C and K for temperatures,
            // negative values in Pa, and lb/in^3 beside ton/m^3. This takes the conversion through
            // several unit kinds.
            model.AppendLine("      <AmASR Id=\"1\" Name=\"MyASR\" Flag=\"1\" Description=\"ddd\" AutomaticName=\"False\" LoadCase=\"4\" SubjectType=\"Solid\" GeometryIds=\"1\" UC=\"100.3\" UCUnit=\"°C\" UL=\"200.2\" ULUnit=\"°C\" TauC0=\"14.4\" TauC0Unit=\"week\" TauL0=\"400.4\" TauL0Unit=\"hour\" Theta0=\"310.2\" Theta0Unit=\"K\" ActivateFunction=\"True\" Function=\"4\" SandMass=\"1.41\" SandMassUnit=\"ton/m^3\" ReqAlkaliPerReactiveSilica=\"0.2\" ProportionReactiveSilica=\"0.3\" ProportionReactiveParticlesInSand=\"0.4\" ASRMeassuredASRStrain=\"0.003\" ASRMeassuredASRStrainUnit=\"m^3/ton\" TresholdAlkaliInConcrete=\"0.004\" TresholdAlkaliInConcreteUnit=\"ton/m^3\" TotalAlkaliInMortar=\"0.0004\" TotalAlkaliInMortarUnit=\"lb/in^3\" StepTimeINCR=\"700\" StepTimeINCRUnit=\"hour\" MaxNumberOfIters=\"40\" BetaShapeFactor=\"2\" ASRMode=\"Define\" InitStrains=\"True\" InitStresses=\"True\" InitStressesDirect=\"True\" InitStressesIndirect=\"True\" ReductionE=\"True\" ReductionFT=\"True\" ReductionGF=\"True\" ReductionAll=\"True\" SL=\"-300.5\" SLUnit=\"Pa\" SU=\"-100.1\" SUUnit=\"Pa\" BetaE=\"0.3\" BetaFT=\"0.4\" BetaGF=\"0.5\" TAverOffset=\"300\" TAverOffsetUnit=\"K\" HMin=\"0.85\" HAver=\"0.95\" />");
            model.AppendLine("    </BoundaryConditions>");
            model.AppendLine("    <LoadCases>");
            // The condition above refers to load case 4 before this section defines it. The
            // assertions still expect the link, so the link cannot depend on load cases being read
            // first.
            model.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            model.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            model.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            // Conditions="1" is the reverse link from load case 4 to the ASR condition, and both
            // directions of this link are asserted below.
            model.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" />");
            model.AppendLine("    </LoadCases>");
            model.AppendLine("    <SolutionParameters>");
            // Only solution parameter set 1 is defined, and the interval refers to it through
            // SolutionParameters="1".
            model.AppendLine("      <AmParameters Id=\"1\" Name=\"Solution parameters\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            model.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            model.AppendLine("      </AmParameters>");
            model.AppendLine("    </SolutionParameters>");
            model.AppendLine("    <Functions>");
            model.AppendLine("      <AmFunction Id=\"1\" Name=\"4_F_of_Eps_diagram\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            model.AppendLine("        <HorizontalSeries Name=\"f\" MustBeMonotone=\"True\">-37; 0; 2.17</HorizontalSeries>");
            model.AppendLine("        <VerticalSeries Name=\"eps\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">-0.001; 0; 5.8E-05</VerticalSeries>");
            model.AppendLine("      </AmFunction>");
            model.AppendLine("      <AmFunction Id=\"2\" Name=\"5_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            model.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            model.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            model.AppendLine("      </AmFunction>");
            model.AppendLine("      <AmFunction Id=\"3\" Name=\"6_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            model.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            model.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            model.AppendLine("      </AmFunction>");
            // Function 4 is the one the condition names through Function="4"; the ASR element
            // references none of functions 1 to 3.
            model.AppendLine("      <AmFunction Id=\"4\" Name=\"1_Function_for_ASR\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            model.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            model.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            model.AppendLine("      </AmFunction>");
            model.AppendLine("    </Functions>");
            model.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid, matching the Layer="1"
            // attribute each of them carries.
            model.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" Color=\"#FF808080\" />");
            model.AppendLine("    </Layers>");
            model.AppendLine("  </Data>");

            // Set on the shared settings singleton before the helper runs, so the outcome does not
            // depend on whatever AnalysisType an earlier test left there. The XML defines only an
            // AmTaskStatic.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // load analytic model
            DeserializeHelper.DeserializeSerializeDeserialize(model);

            // Runs against whatever model the helper left in DataCenter, before any condition is
            // inspected.
            DeserializeHelper.CheckGeometryValidity();

            // conditions
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 1);
            // The first count shows nothing besides one condition was created. The second shows
            // that condition is an AmASR, so the as-cast on the next line has an AmASR to find.
            Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmASR>().Count(), 1);

            // Looked up by key 1, the Id given in the XML. If the entry were not an AmASR, the
            // cast would give null and the test would fail with an exception on the first property
            // access rather than on an assertion.
            var asr = DataCenter.Instance.AmConditions[1] as AmASR;
            Assert.AreEqual(asr.ConditionType, ConditionType.ASR);
            Assert.AreEqual(asr.Name, "MyASR");
            Assert.AreEqual(asr.Description, "ddd");
            Assert.IsFalse(asr.AutomaticName);
            // The link to load case 4 is checked both ways. The load case's AllConditions must
            // contain the condition, and the condition's LoadCase must be that same load case
            // object.
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[4].AllConditions.Contains(asr));
            Assert.AreEqual(asr.LoadCase, DataCenter.Instance.AmLoadCases[4]);
            Assert.AreEqual(asr.SubjectType, ConditionSubject.Solid);
            // The XML has GeometryIds="1" on the condition and Conditions="1" on solid 1, yet the
            // expected state is no assigned geometry and no conditions on the solid. These two
            // lines pin that outcome.
            Assert.IsTrue(asr.AssignedGeometry.Count == 0);
            Assert.IsTrue(DataCenter.Instance.GmSolids[1].AmConditions.Count() == 0);

            // Each unit-bearing value is checked in two steps: the unit string first, then the
            // number, which must equal the XML number converted from that unit to default units
            // (for UC, 100.3 converted from °C). The expected number is built from asr.UCUnit
            // itself, so without the unit check a wrongly read unit could still pass the second
            // assertion.
            Assert.AreEqual(asr.UCUnit, "°C");
            Assert.AreEqual(asr.UC, UnitsConverter.ConvertToDefaultUnits(asr.UCUnit, 100.3));

            Assert.AreEqual(asr.ULUnit, "°C");
            Assert.AreEqual(asr.UL, UnitsConverter.ConvertToDefaultUnits(asr.ULUnit, 200.2));

            Assert.AreEqual(asr.TauC0Unit, "week");
            Assert.AreEqual(asr.TauC0, UnitsConverter.ConvertToDefaultUnits(asr.TauC0Unit, 14.4));

            Assert.AreEqual(asr.TauL0Unit, "hour");
            Assert.AreEqual(asr.TauL0, UnitsConverter.ConvertToDefaultUnits(asr.TauL0Unit, 400.4));

            Assert.AreEqual(asr.Theta0Unit, "K");
            Assert.AreEqual(asr.Theta0, UnitsConverter.ConvertToDefaultUnits(asr.Theta0Unit, 310.2));

            // The XML attributes ActivateFunction and Function land in the properties
            // ActivateFunction1 and Function1. Function 4 must also list the condition among its
            // ParentAmConditions, which is the back link.
            Assert.IsTrue(asr.ActivateFunction1);
            Assert.AreEqual(asr.Function1, DataCenter.Instance.AmFunctions[4]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[4].ParentAmConditions.Contains(asr));

            Assert.AreEqual(asr.SandMassUnit, "ton/m^3");
            Assert.AreEqual(asr.SandMass, UnitsConverter.ConvertToDefaultUnits(asr.SandMassUnit, 1.41));

            // These three ratios carry no unit, so they are compared with the literal values from
            // the XML.
            Assert.AreEqual(asr.ReqAlkaliPerReactiveSilica, 0.2);
            Assert.AreEqual(asr.ProportionReactiveSilica, 0.3);
            Assert.AreEqual(asr.ProportionReactiveParticlesInSand, 0.4);

            Assert.AreEqual(asr.ASRMeassuredASRStrainUnit, "m^3/ton");
            Assert.AreEqual(asr.ASRMeassuredASRStrain, UnitsConverter.ConvertToDefaultUnits(asr.ASRMeassuredASRStrainUnit, 0.003));

            Assert.AreEqual(asr.TresholdAlkaliInConcreteUnit, "ton/m^3");
            Assert.AreEqual(asr.TresholdAlkaliInConcrete, UnitsConverter.ConvertToDefaultUnits(asr.TresholdAlkaliInConcreteUnit, 0.004));

            // This is the only imperial unit in the element. The assertion requires only whatever
            // UnitsConverter gives for 0.0004 in lb/in^3, not a specific stored number.
            Assert.AreEqual(asr.TotalAlkaliInMortarUnit, "lb/in^3");
            Assert.AreEqual(asr.TotalAlkaliInMortar, UnitsConverter.ConvertToDefaultUnits(asr.TotalAlkaliInMortarUnit, 0.0004));

            Assert.AreEqual(asr.StepTimeINCRUnit, "hour");
            Assert.AreEqual(asr.StepTimeINCR, UnitsConverter.ConvertToDefaultUnits(asr.StepTimeINCRUnit, 700));

            // Counts and factors without a unit are compared to the XML numbers directly.
            Assert.AreEqual(asr.MaxNumberOfIters, 40);

            Assert.AreEqual(asr.BetaShapeFactor, 2);
            // ASRMode="Define" must become the ASRMode.Define enum member, and each "True"
            // attribute below must become a true bool.
            Assert.AreEqual(asr.ASRMode, ASRMode.Define);
            Assert.AreEqual(asr.InitStrains, true);
            Assert.AreEqual(asr.InitStresses, true);
            Assert.AreEqual(asr.InitStressesDirect, true);
            Assert.AreEqual(asr.InitStressesIndirect, true);
            Assert.AreEqual(asr.ReductionE, true);
            Assert.AreEqual(asr.ReductionFT, true);
            Assert.AreEqual(asr.ReductionGF, true);
            Assert.AreEqual(asr.ReductionAll, true);

            // Negative values go into the conversion as written: -300.5 for SL and -100.1 for SU,
            // both from Pa.
            Assert.AreEqual(asr.SLUnit, "Pa");
            Assert.AreEqual(asr.SL, UnitsConverter.ConvertToDefaultUnits(asr.SLUnit, -300.5));

            Assert.AreEqual(asr.SUUnit, "Pa");
            Assert.AreEqual(asr.SU, UnitsConverter.ConvertToDefaultUnits(asr.SUUnit, -100.1));

            // The three beta factors carry no unit and are compared directly.
            Assert.AreEqual(asr.BetaE, 0.3);
            Assert.AreEqual(asr.BetaFT, 0.4);
            Assert.AreEqual(asr.BetaGF, 0.5);
            Assert.AreEqual(asr.TAverOffsetUnit, "K");
            // TAverOffset goes through the same two-step unit check as Theta0, converting 300 from
            // K.
            Assert.AreEqual(asr.TAverOffset, UnitsConverter.ConvertToDefaultUnits(asr.TAverOffsetUnit, 300d));

            // Humidity values 0.85 and 0.95 are unitless and compared directly. These are the last
            // attributes of the element that get assertions.
            Assert.AreEqual(asr.HMin, 0.85);
            Assert.AreEqual(asr.HAver, 0.95);
        }
    }
}
