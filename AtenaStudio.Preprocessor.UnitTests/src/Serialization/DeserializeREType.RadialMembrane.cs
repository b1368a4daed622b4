/*
 * Builds an XML project document around one reinforcing radial membrane element type, loads it
 * through DeserializeHelper, and checks that the element type's attributes and its links to curves
 * and material survive. The document also carries points, line segments, a reinforcement material,
 * load cases, solution parameters, a function and a layer, which give the element type the
 * references it needs. Global state is shared through the ProjectSettings.Instance and
 * DataCenter.Instance singletons. The settings are changed before the helper runs, the results are
 * read from DataCenter afterwards, and SpaceType is set back at the end.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeREType
    {
        /// <summary>
        /// Test of one reinforcing radial membrane element type, starting from XML text and ending
        /// with property and cross-reference checks.
        /// </summary>
        [TestMethod]
        public void DeserializeRERadialMembraneType()
        {
            // Arrange
            StringBuilder data = new StringBuilder();
            // The indentation inside the strings is only whitespace between elements, so it does
            // not affect how the XML is read.
            data.AppendLine( "<Data>" );
            data.AppendLine( "    <Geometry>" );
            data.AppendLine( "      <Points>" );
            // Each point's Curves attribute lists the segments that touch it: point 2 appears in
            // both, which joins the two segments into the chain 1-2-3.
            data.AppendLine( "        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XY=\"2.4, -0.9\" Curves=\"1\" />" );
            data.AppendLine( "        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XY=\"1.1, -0.3\" Curves=\"1, 2\" />" );
            data.AppendLine( "        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XY=\"2.2, 0.8\" Curves=\"2\" />" );
            data.AppendLine( "      </Points>" );
            data.AppendLine( "      <Curves>" );
            // S and E give the start and end point Ids, and ElementType="1" refers to the
            // ReinforcingRadialMembraneType with Id 1 below. The assert on GmCurves
            // [1].ElementType checks this link.
            data.AppendLine( "        <LineSegment Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" />" );
            data.AppendLine( "        <LineSegment Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" />" );
            data.AppendLine( "      </Curves>" );
            data.AppendLine( "    </Geometry>" );
            data.AppendLine( "    <ElementTypes>" );
            // Curves="1, 2" and Material="1" are Id references to the segments above and the
            // material below. The other attributes are the values the asserts compare against, for
            // example Linearity, ReBondType and UserDefinedSubtype="aass".
            data.AppendLine( "      <ReinforcingRadialMembraneType Id=\"1\" Name=\"My Radial membrane\" Flag=\"1\" AutomaticName=\"False\" Description=\"sss\" Color=\"#FFA52A2A\" Curves=\"1, 2\" Material=\"1\" Linearity=\"Seminonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" SubtypeInt=\"1\" UserDefinedSubtype=\"aass\" ReBondType=\"PerfectBond\" IsCalculator=\"True\">" );
            // The value is written in centimetres, and the assert expects it converted by
            // UnitsConverter, not the raw 0.12. Only the unit string "cm" is expected to stay as
            // written.
            data.AppendLine( "        <MinimumFESegmentLength Value=\"0.12\" Unit=\"cm\" />" );
            data.AppendLine( "        <IsEmbeddedReinforcement Value=\"False\" />" );
            data.AppendLine( "        <IsEmbedShortBars Value=\"False\" />" );
            // The nested Thickness is expected to come back through the element type's Geometry,
            // cast to Geometry2D.
            data.AppendLine( "        <Geometry2D>" );
            // Same pattern as the segment length: 1.5 in decimetres, compared after conversion,
            // with the "dm" unit string kept.
            data.AppendLine( "          <Thickness Value=\"1.5\" Unit=\"dm\" />" );
            data.AppendLine( "        </Geometry2D>" );
            data.AppendLine( "      </ReinforcingRadialMembraneType>" );
            data.AppendLine( "    </ElementTypes>" );
            data.AppendLine( "    <Materials>" );
            // ElementTypes="1" is the back-reference from the material to the element type, and
            // the assert on Materials [1].ElementTypes checks it.
            data.AppendLine( "      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">" );
            // The generator block and its parameters are not asserted here; they make the material
            // definition complete.
            data.AppendLine( "        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">" );
            data.AppendLine( "          <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />" );
            data.AppendLine( "          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />" );
            data.AppendLine( "          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />" );
            data.AppendLine( "          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />" );
            data.AppendLine( "          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />" );
            data.AppendLine( "          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />" );
            data.AppendLine( "          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />" );
            data.AppendLine( "        </Generator>" );
            data.AppendLine( "        <SubGenerators>" );
            // SubName "ReinfTempDep" is the name that the GeneratorParameter further down points
            // to.
            data.AppendLine( "          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">" );
            data.AppendLine( "            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />" );
            data.AppendLine( "          </SubGenerator>" );
            data.AppendLine( "        </SubGenerators>" );
            data.AppendLine( "        <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />" );
            data.AppendLine( "        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />" );
            data.AppendLine( "        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />" );
            // Function="1" refers to the AmFunction with Id 1 in the Functions section.
            data.AppendLine( "        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />" );
            data.AppendLine( "        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />" );
            data.AppendLine( "        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />" );
            data.AppendLine( "        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />" );
            // SubGenerator and GeneratorSubName both name the SubGenerator defined above, linking
            // the parameter to it by name, not by Id.
            data.AppendLine( "        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />" );
            // These two function parameters carry no Function attribute, so they reference no
            // function.
            data.AppendLine( "        <FunctionParameter Name=\"Function_for_F_Multiplier\" />" );
            data.AppendLine( "        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />" );
            data.AppendLine( "        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />" );
            data.AppendLine( "        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />" );
            data.AppendLine( "        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />" );
            data.AppendLine( "        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />" );
            data.AppendLine( "      </ReinforcementMaterial>" );
            data.AppendLine( "    </Materials>" );
            data.AppendLine( "    <LoadCases>" );
            // None of the three load cases is asserted; they only fill the LoadCases section of
            // the document.
            data.AppendLine( "      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />" );
            data.AppendLine( "      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />" );
            data.AppendLine( "      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />" );
            data.AppendLine( "    </LoadCases>" );
            data.AppendLine( "    <SolutionParameters>" );
            // The two parameter sets differ in their SolutionMethod values on the General lines:
            // NewtonRaphson here and ArcLength in the second set. Neither set is asserted.
            data.AppendLine( "      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">" );
            data.AppendLine( "        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />" );
            data.AppendLine( "        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />" );
            data.AppendLine( "        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />" );
            data.AppendLine( "        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />" );
            data.AppendLine( "        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />" );
            data.AppendLine( "      </AmParameters>" );
            data.AppendLine( "      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">" );
            data.AppendLine( "        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />" );
            data.AppendLine( "        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />" );
            data.AppendLine( "        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />" );
            data.AppendLine( "        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />" );
            data.AppendLine( "        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />" );
            data.AppendLine( "      </AmParameters>" );
            data.AppendLine( "    </SolutionParameters>" );
            data.AppendLine( "    <Functions>" );
            // This is the function that Reinf_function points to. IsDefinedByListOfCoords="True"
            // means it is given by the coordinate series below.
            data.AppendLine( "      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">" );
            // Values are separated by semicolons. MustBeMonotone="True" holds for these numbers: 0
            // < 0.00217391304347826 < 0.0225.
            data.AppendLine( "        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>" );
            // The stress series has the same number of entries, three, as the strain series,
            // pairing each Eps value with one Sigma value.
            data.AppendLine( "        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>" );
            data.AppendLine( "      </AmFunction>" );
            data.AppendLine( "    </Functions>" );
            data.AppendLine( "    <Layers>" );
            // The layer lists points 1, 2, 3 and curves 1, 2, matching the Layer="1" attribute on
            // each of them.
            data.AppendLine( "      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2\" />" );
            data.AppendLine( "    </Layers>" );
            data.AppendLine( "  </Data>" );

            // Both settings are global and are set before the helper reads the data.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;

            // Act
            // And back
            DeserializeHelper.DeserializeSerializeDeserialize( data );
            // Runs after the helper, on the geometry now held by the data center.
            DeserializeHelper.CheckGeometryValidity();

            // Assert
            //Element Type
            Assert.AreEqual( DataCenter.Instance.ElementTypes.RERadialMembraneTypes.Count, 1 );

            // The list is indexed by position, while GmCurves and Materials below are indexed with
            // the Id values used in the XML.
            RERadialMembraneType radial = DataCenter.Instance.ElementTypes.RERadialMembraneTypes [0];

            // Id and Name come from the Id and Name attributes of the element type.
            Assert.AreEqual( radial.Id, 1 );
            Assert.AreEqual( radial.Name, "My Radial membrane" );

            // The XML gives no IsVisible attribute; the expected true is checked against the
            // loaded object as is.
            Assert.AreEqual( radial.IsVisible, true );
            Assert.AreEqual( radial.AutomaticName, false );
            Assert.AreEqual( radial.Description, "sss" );
            // The expected color is made by parsing the same hex string that appears in the XML,
            // not by building a Color by hand.
            Color color = default( Color );
            ParserHelper.TryParse<Color>( "#FFA52A2A", out color );
            Assert.AreEqual( radial.Color, color );

            // Count() is the LINQ extension, so Curves only needs to be enumerable here.
            Assert.AreEqual( radial.Curves.Count() , 2 );
            Assert.IsTrue( radial.Curves.Contains ( DataCenter.Instance.GmCurves [1] ) );
            Assert.IsTrue( radial.Curves.Contains ( DataCenter.Instance.GmCurves [2] ) );
            // Only segment 1 is checked for the reverse link from curve to element type; segment 2
            // is checked only through radial.Curves.
            Assert.AreEqual( DataCenter.Instance.GmCurves [1].ElementType, radial );

            // Both directions of the material link are checked: the element type's Material, and
            // the material's ElementTypes list.
            Assert.AreEqual( radial.Material, DataCenter.Instance.Materials [1] );
            Assert.IsTrue( DataCenter.Instance.Materials [1].ElementTypes.Contains ( radial ) );
            // Enum values are expected to come from the attribute strings, for example
            // Linearity="Seminonlinear" gives GeometricalLinearity.Seminonlinear.
            Assert.AreEqual( radial.Linearity, GeometricalLinearity.Seminonlinear );
            Assert.AreEqual( radial.IgnoreNegativeJacobian, true );
            Assert.AreEqual( radial.IgnoreElementTypeException, true );
            Assert.AreEqual( radial.SubtypeInt, 1 );
            Assert.AreEqual( radial.UserDefinedSubtype, "aass" );
            Assert.AreEqual( radial.ReBondType, REBondType.PerfectBond );
            Assert.AreEqual( radial.IsCalculator, true );
            // The unit is asserted first because the next line uses this property to compute the
            // expected length.
            Assert.AreEqual( radial.MinimumFESegmentLengthUnit, "cm" );
            // The expected value goes through the same converter with the stored unit, so the test
            // does not depend on which unit is the default.
            Assert.AreEqual( radial.MinimumFESegmentLength, UnitsConverter.ConvertToDefaultUnits( radial.MinimumFESegmentLengthUnit, 0.12 ) );
            Assert.AreEqual( radial.IsEmbeddedReinforcement, false );
            Assert.AreEqual( radial.IsEmbedShortBars, false );
            // The cast uses as, so if Geometry is not a Geometry2D, geo is null and the next line
            // throws instead of failing an assert.
            Geometry2D geo = radial.Geometry as Geometry2D;
            Assert.AreEqual( geo.ThicknessUnit, "dm" );
            // Same conversion check as the segment length, using the stored "dm" unit and the
            // written value 1.5.
            Assert.AreEqual( geo.Thickness, UnitsConverter.ConvertToDefaultUnits( geo.ThicknessUnit, 1.5 ) );

            // SpaceType is set back to Atena3D only after every assert above has passed, because a
            // failing Assert throws before this line. AnalysisType is left at Transport.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
        }
    }
}
