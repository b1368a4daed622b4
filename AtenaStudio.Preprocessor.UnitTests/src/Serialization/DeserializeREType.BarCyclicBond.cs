/*
 * Tests that a reinforcing bar element type with the CyclicBond bond type comes back with all its
 * settings after loading. The test builds a small XML project with two arcs, two reinforcement
 * materials, load cases, solver settings, three functions and one layer. It sets the shared
 * project settings, hands the XML to DeserializeHelper and then reads the loaded model from the
 * DataCenter.Instance singleton. It checks the bar type's own fields, its GeometryCable block and
 * the links in both directions to its curves, its material and its bond strength function.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeREType
    {
        /// <summary>
        /// One test covers the whole element: the scalar attributes, the unit-tagged values, the
        /// enum values and the cross-references by Id. The objects are resolved through DataCenter,
        /// so any reference the loader fails to rebuild shows up as a failed Contains or equality
        /// check rather than as a missing value.
        /// </summary>
        [TestMethod]
        public void DeserializeREBarType_CyclicBond()
        {
            // The XML is built line by line so each element can be read and edited on its own
            // line. The leading spaces only serve readability and do not change the parsed tree.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Each point's Curves attribute lists the arcs that use it. Points 1 and 2 belong to
            // arc 1, and points 3 and 4 belong to arc 2. These must agree with the S and E
            // attributes of the arcs below.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -1.5, 0\" Curves=\"1\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.4, 1, 0\" Curves=\"1\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-1, 0.2, 0\" Curves=\"2\" />");
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -1.9, 0\" Curves=\"2\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // S and E name the start and end point Ids. ElementType="1" points back at the
            // ReinforcingBarType with Id 1, and the asserts at the end check that link on both
            // arcs.
            sb.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Radius=\"2.63382675381536\" Domain=\"0, 1.43603133510814\">");
            // The plane's origin and axes place the arc. Here both axes have a zero third
            // coordinate, so the arc lies in the XY plane, which matches the 2D space type set
            // before loading.
            sb.AppendLine("          <Plane Origin=\"2.23092105263158, 1.12368421052631, 0\" XAxis=\"-0.0876751108618159, -0.996149122840234, 0\" YAxis=\"-0.996149122840234, 0.0876751108618158, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Radius=\"3.44494825582867\" Domain=\"0, 0.987377304440773\">");
            sb.AppendLine("          <Plane Origin=\"2.20118110236221, 1.47283464566929, 0\" XAxis=\"-0.929239240951146, -0.369478596236018, 0\" YAxis=\"0.369478596236018, -0.929239240951146, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <ElementTypes>");
            // Every attribute here has a matching assert below. Curves="1, 2" and Material="2" are
            // resolved by Id into references to existing objects, and ReBondType="CyclicBond" is
            // the case this test exists for. If one of these attributes is renamed, both the XML
            // and its assert must change.
            sb.AppendLine("      <ReinforcingBarType Id=\"1\" Name=\"MyBar\" Flag=\"1\" AutomaticName=\"False\" Description=\"desc\" Color=\"#FFA52A2A\" Curves=\"1, 2\" Material=\"2\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" SubtypeInt=\"1\" UserDefinedSubtype=\"asdf\" ReBondType=\"CyclicBond\" IsCalculator=\"True\">");
            // Values with a Unit attribute are checked twice below. The unit string must be kept,
            // and the stored number must equal UnitsConverter.ConvertToDefaultUnits applied to the
            // raw XML value.
            sb.AppendLine("        <MinimumFESegmentLength Value=\"0.2\" Unit=\"cm\" />");
            // The cable parameters are nested here, not set on the bar type directly. The test
            // reaches them by casting RE1.Geometry to GeometryCable.
            sb.AppendLine("        <GeometryCable>");
            sb.AppendLine("          <CrossSectionArea Value=\"1.5707963267949\" Unit=\"cm^2\" />");
            sb.AppendLine("          <SlipUnloadCoefficient Value=\"0.00213\" Unit=\"GPa\" />");
            sb.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            sb.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            sb.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            sb.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            sb.AppendLine("          <AnchorType Value=\"Both\" />");
            sb.AppendLine("          <BarEnd Value=\"FixedEnd\" />");
            sb.AppendLine("          <MaxBondStrength Value=\"10456\" Unit=\"kPa\" />");
            // This is a function Id, not a plain number. The loader must turn it into a reference
            // to AmFunction 3 and must also record the bar type on that function's ParentRETypes.
            sb.AppendLine("          <FunctionForBondStrength Value=\"3\" />");
            sb.AppendLine("          <ReinforcementPerimeter Value=\"6.28318530717959\" Unit=\"cm\" />");
            sb.AppendLine("        </GeometryCable>");
            // NumProfiles has no unit and is compared as the integer 2. ProfileDiameter is given
            // in dm to check that a unit other than the default is converted.
            sb.AppendLine("        <NumProfiles Value=\"2\" />");
            sb.AppendLine("        <ProfileDiameter Value=\"0.1\" Unit=\"dm\" />");
            sb.AppendLine("        <IsEmbeddedReinforcement Value=\"False\" />");
            sb.AppendLine("        <IsEmbedShortBars Value=\"False\" />");
            sb.AppendLine("      </ReinforcingBarType>");
            sb.AppendLine("    </ElementTypes>");
            sb.AppendLine("    <Materials>");
            // Material 1 is not used by the bar type, but it is still loaded. It uses function 1,
            // so the material and function lists hold more than one entry and the Id lookups below
            // must pick the right one.
            sb.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            sb.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            sb.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            sb.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            sb.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sb.AppendLine("        </Generator>");
            sb.AppendLine("        <SubGenerators>");
            sb.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            sb.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            sb.AppendLine("          </SubGenerator>");
            sb.AppendLine("        </SubGenerators>");
            sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            sb.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sb.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            sb.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            sb.AppendLine("      </ReinforcementMaterial>");
            // ElementTypes="1" is the reverse link from this material to bar type 1. The assert on
            // Materials[2].ElementTypes checks that this link exists after loading.
            sb.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            sb.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            sb.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            sb.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            sb.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sb.AppendLine("        </Generator>");
            sb.AppendLine("        <SubGenerators>");
            sb.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            sb.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            sb.AppendLine("          </SubGenerator>");
            sb.AppendLine("        </SubGenerators>");
            sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // Each material refers to its own stress-strain function: material 1 to function 1 and
            // material 2 to function 2. The two functions have identical data and differ only in
            // Id and name.
            sb.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"2\" />");
            sb.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sb.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            sb.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            sb.AppendLine("      </ReinforcementMaterial>");
            sb.AppendLine("    </Materials>");
            sb.AppendLine("    <LoadCases>");
            // The load cases and solution parameters are not asserted. They fill out the project
            // so it has the sections a full saved file would carry.
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            // The two AmParameters entries differ only in Id, Name and SolutionMethod. Nothing in
            // this test reads them.
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // The horizontal and vertical series are semicolon-separated lists of the same length,
            // here three points each. HorizontalSeries is marked MustBeMonotone, so its values
            // have to increase.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // Function 3 is the one the bar's FunctionForBondStrength refers to. It has six
            // points, and its horizontal series carries a unit of m while its vertical series has
            // none.
            sb.AppendLine("      <AmFunction Id=\"3\" Name=\"1_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            // The layer lists every point and curve Id, and each point and arc above names
            // Layer="1". Membership is declared on both sides, like the other links in this file.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // These are set on the shared ProjectSettings singleton before the helper runs, so
            // anything that reads them during loading sees a 2D static project. The values stay
            // set for any later test in the same process that does not set its own.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // All the assertions that follow read from DataCenter.Instance, so this call must
            // leave the loaded model there.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // This runs before any field asserts, so a broken geometry model fails here first and
            // is not reported as a wrong bar type value.
            DeserializeHelper.CheckGeometryValidity();
            // Only one ReinforcingBarType is in the XML, so exactly one REBarType is expected. A
            // duplicate created during loading would make the count 2.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.REBarTypes.Count, 1);
            // REBarTypes is read by list position (0). GmCurves, Materials and AmFunctions below
            // are indexed with the XML Id values 1, 2 and 3, and an index of 3 with only three
            // functions means those collections are not zero-based lists.
            REBarType RE1 = DataCenter.Instance.ElementTypes.REBarTypes[0];
            Assert.AreEqual(RE1.Id, 1);
            Assert.AreEqual(RE1.Name, "MyBar");
            Assert.AreEqual(RE1.IsVisible, true);
            Assert.AreEqual(RE1.AutomaticName, false);
            Assert.AreEqual(RE1.Description, "desc");
            // The expected color is parsed from the same string the XML uses, so no channel values
            // are written twice. MessageDisplayType.None keeps the parse silent.
            System.Windows.Media.Color color = default(System.Windows.Media.Color);
            ParserHelper.TryParse("#FFA52A2A", out color, MessageDisplayType.None);
            Assert.AreEqual(RE1.Color, color);
            // Both the count and the membership are checked, so an extra curve and a wrong curve
            // are both caught. Two Contains checks alone would pass with a third curve present.
            Assert.AreEqual(RE1.Curves.Count(), 2);
            Assert.IsTrue(RE1.Curves.Contains(DataCenter.Instance.GmCurves[1]));
            Assert.IsTrue(RE1.Curves.Contains(DataCenter.Instance.GmCurves[2]));
            // This checks the reverse direction: each arc must hold the same REBarType instance as
            // its ElementType, not just a type with Id 1.
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].ElementType, RE1);
            Assert.AreEqual(DataCenter.Instance.GmCurves[2].ElementType, RE1);

            // Material="2" must resolve to the second material, not the first. The reverse list on
            // that material must then contain the bar type.
            Assert.AreEqual(RE1.Material, DataCenter.Instance.Materials[2]);
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(RE1));

            Assert.AreEqual(RE1.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(RE1.IgnoreNegativeJacobian, true);
            Assert.AreEqual(RE1.IgnoreElementTypeException, true);
            Assert.AreEqual(RE1.SubtypeInt, 1);
            Assert.AreEqual(RE1.UserDefinedSubtype, "asdf");
            // This is the assert specific to this test: the bond type must come back as
            // CyclicBond.
            Assert.AreEqual(RE1.ReBondType, REBondType.CyclicBond);
            Assert.AreEqual(RE1.IsCalculator, true);
            // The unit string is asserted on its own first. The next line then uses that stored
            // unit to compute the expected value, so a wrong unit would fail here and not only as
            // a numeric mismatch.
            Assert.AreEqual(RE1.MinimumFESegmentLengthUnit, "cm");
            // The expected value is the raw 0.2 in cm converted to default units, so the stored
            // field holds the converted number. The exact compare relies on the loader using the
            // same conversion.
            Assert.AreEqual(RE1.MinimumFESegmentLength, UnitsConverter.ConvertToDefaultUnits(RE1.MinimumFESegmentLengthUnit, 0.2));
            Assert.AreEqual(RE1.NumProfiles, 2);
            Assert.AreEqual(RE1.ProfileDiameterUnit, "dm");
            Assert.AreEqual(RE1.ProfileDiameter, UnitsConverter.ConvertToDefaultUnits(RE1.ProfileDiameterUnit, 0.1));
            Assert.AreEqual(RE1.IsEmbeddedReinforcement, false);
            Assert.AreEqual(RE1.IsEmbedShortBars, false);

            // The cast uses as, so if Geometry is some other type GC1 is null. Every later line
            // would then fail with a NullReferenceException instead of an assertion message.
            GeometryCable GC1 = (RE1.Geometry as GeometryCable);

            Assert.AreEqual(GC1.CrossSectionAreaUnit, "cm^2");
            // The long decimal values for area and perimeter are compared within
            // CcSettings.ZeroTolerance, not exactly, so a small rounding difference from
            // conversion does not fail the test.
            Assert.AreEqual(GC1.CrossSectionArea, UnitsConverter.ConvertToDefaultUnits(GC1.CrossSectionAreaUnit, 1.5707963267949), CcSettings.ZeroTolerance);
            Assert.AreEqual(GC1.SlipUnloadCoefficientUnit, "GPa");
            // This value has its own unit (GPa) and is checked the same way: unit string first,
            // then the converted number.
            Assert.AreEqual(GC1.SlipUnloadCoefficient, UnitsConverter.ConvertToDefaultUnits(GC1.SlipUnloadCoefficientUnit, 0.00213));
            // WobbleCoefficient and FrictionCoefficient have no Unit attribute in the XML, so they
            // are compared directly with the raw values 1.0E-4 and 0.1 without conversion.
            Assert.AreEqual(GC1.WobbleCoefficient, 1.0E-4);
            Assert.AreEqual(GC1.FrictionCoefficient, 0.1);
            Assert.AreEqual(GC1.FrictionConstantUnit, "MN/m");
            Assert.AreEqual(GC1.FrictionConstant, UnitsConverter.ConvertToDefaultUnits(GC1.FrictionConstantUnit, 0.01));
            Assert.AreEqual(GC1.DeviatorRadiusUnit, "m");
            Assert.AreEqual(GC1.DeviatorRadius, UnitsConverter.ConvertToDefaultUnits(GC1.DeviatorRadiusUnit, 0.1));
            // AnchorType and BarEnd are parsed from their enum names, Both and FixedEnd.
            Assert.AreEqual(GC1.AnchorType, REAnchorType.Both);
            Assert.AreEqual(GC1.BarEnd, REBarEnd.FixedEnd);
            Assert.AreEqual(GC1.MaxBondStrengthUnit, "kPa");
            Assert.AreEqual(GC1.MaxBondStrength, UnitsConverter.ConvertToDefaultUnits(GC1.MaxBondStrengthUnit, 10456.0));
            // The function is compared as the object taken from AmFunctions by Id 3, so the test
            // checks that the reference was resolved, not that an equal copy was built.
            Assert.AreEqual(GC1.FunctionForBondStrength, DataCenter.Instance.AmFunctions[3]);
            // This is the back-reference from the function to the bar type. It must be registered
            // when the bond strength function is assigned.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentRETypes.Contains(RE1));
            Assert.AreEqual(GC1.ReinforcementPerimeterUnit, "cm");
            // The perimeter is given in cm and is compared within tolerance after conversion, the
            // same way as the cross-section area above.
            Assert.AreEqual(GC1.ReinforcementPerimeter, UnitsConverter.ConvertToDefaultUnits(GC1.ReinforcementPerimeterUnit, 6.28318530717959), CcSettings.ZeroTolerance);
        }
    }
}
