/*
 * Loads a small 2D project from XML text and checks that one UnspecifiedType element type, whose
 * Geometry2D has a thickness in decimetres, comes back with its attributes and links intact. The
 * test builds the document in memory, switches the shared ProjectSettings singleton to a static 2D
 * project, and passes the text to DeserializeHelper. It then reads the loaded objects from the
 * DataCenter.Instance singleton. It checks the element type's scalar fields, its links in both
 * directions with surface 1 and material 2, and its thickness against the units converter. At the
 * end it switches SpaceType back to Atena3D.
 */
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeBEType
    {
        /// <summary>
        /// The document has one quadrilateral surface that uses element type 1. Element type 1
        /// points at material 2, and material 2 lists element type 1 back. Because references run
        /// both ways, the test can check the links from the element type's side and from the linked
        /// objects' side.
        /// </summary>
        [TestMethod]
        public void DeserializeBEType_2d_Thickness()
        {
            // The StringBuilder is passed as is to the helper, so the XML is never written to
            // disk. Each AppendLine ends its fragment with a line break, and XML treats those
            // breaks between elements as ignorable whitespace.
            System.Text.StringBuilder xmlString = new System.Text.StringBuilder();
            // Every section below (Geometry, ElementTypes, Materials, LoadCases,
            // SolutionParameters, Layers) sits under one Data root. Ids inside each section are
            // 1-based, and the DataCenter collections are indexed by these same ids further down.
            xmlString.AppendLine("<Data>");
            xmlString.AppendLine("    <Geometry>");
            xmlString.AppendLine("      <Points>");
            // Each point lists the two curves that meet at it. For example, point 1 lists curves 1
            // and 4 because segment 1 starts there and segment 4 ends there. XY is a single
            // comma-separated pair, because this is a 2D model.
            xmlString.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XY=\"2.1, -0.5\" Curves=\"1, 4\" />");
            xmlString.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XY=\"1.1, -1.9\" Curves=\"1, 2\" />");
            xmlString.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XY=\"-1.5, 0.4\" Curves=\"2, 3\" />");
            xmlString.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XY=\"0, 1.5\" Curves=\"3, 4\" />");
            xmlString.AppendLine("      </Points>");
            xmlString.AppendLine("      <Curves>");
            // The four segments chain 1→2→3→4→1 into a closed loop. Each one names surface 1 as
            // its owner, which matches the surface's boundary list.
            xmlString.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" />");
            xmlString.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" />");
            xmlString.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1\" />");
            xmlString.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1\" />");
            xmlString.AppendLine("      </Curves>");
            xmlString.AppendLine("      <Surfaces>");
            // OuterBoundaryEdges lists the same four segments starting from segment 2, so the
            // boundary does not have to start at segment 1. ElementType 1 ties this surface to the
            // UnspecifiedType below, and the test later checks that link from the surface's side.
            xmlString.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 3, 4, 1\" />");
            xmlString.AppendLine("      </Surfaces>");
            xmlString.AppendLine("    </Geometry>");
            xmlString.AppendLine("    <ElementTypes>");
            // This is the object under test. Most attributes get a matching assert later. Flag 1
            // is expected back as IsVisible true, Surfaces 1 and Material 2 are expected to
            // resolve to the loaded objects, and Linearity and TargetGmType are expected to map to
            // their enum members.
            xmlString.AppendLine("      <UnspecifiedType Id=\"1\" Name=\"MyUnspecified\" Flag=\"1\" AutomaticName=\"False\" Description=\"My complex description!\" Color=\"#FFA52A2A\" Surfaces=\"1\" Material=\"2\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"False\" FEMeshQuadratic=\"True\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"2\" UserDefinedSubtype=\"\" TargetGmType=\"Surface\" >");
            // The XML spells the idealisation PlaneStrain, while the test expects the enum member
            // IdealisationType.PLANE_STRAIN. So the test relies on the reader mapping between the
            // two spellings, not on a direct name match.
            xmlString.AppendLine("        <Geometry2D IdealisationType=\"PlaneStrain\">");
            // The thickness is given in decimetres, not the default unit. This lets the final
            // asserts show that the reader keeps the unit text and converts the value.
            xmlString.AppendLine("          <Thickness Value=\"10.5\" Unit=\"dm\" />");
            xmlString.AppendLine("        </Geometry2D>");
            xmlString.AppendLine("      </UnspecifiedType>");
            xmlString.AppendLine("    </ElementTypes>");
            // Two materials are needed so that Material="2" points at the second one and not
            // simply the first in the list. Apart from Id, Name, Color and the ElementTypes
            // attribute, both carry the same generator, sub-generator and parameter entries. No
            // assert reads those parameters.
            xmlString.AppendLine("    <Materials>");
            // This first material has no ElementTypes attribute. Only material 2 claims element
            // type 1, which the test checks from the material's side.
            xmlString.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\">");
            xmlString.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            xmlString.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            xmlString.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xmlString.AppendLine("        </Generator>");
            xmlString.AppendLine("        <SubGenerators>");
            xmlString.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            xmlString.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            xmlString.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            xmlString.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            xmlString.AppendLine("          </SubGenerator>");
            xmlString.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            xmlString.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            xmlString.AppendLine("          </SubGenerator>");
            xmlString.AppendLine("        </SubGenerators>");
            xmlString.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            xmlString.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            xmlString.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            xmlString.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            xmlString.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            xmlString.AppendLine("      </ConcreteMaterial>");
            // ElementTypes="1" is the back reference that the Materials[2].ElementTypes.Contains
            // assert relies on.
            xmlString.AppendLine("      <ConcreteMaterial Id=\"2\" Name=\"Concrete (2)\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
            xmlString.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            xmlString.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            xmlString.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xmlString.AppendLine("        </Generator>");
            xmlString.AppendLine("        <SubGenerators>");
            xmlString.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            xmlString.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            xmlString.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            xmlString.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            xmlString.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            xmlString.AppendLine("          </SubGenerator>");
            xmlString.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            xmlString.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            xmlString.AppendLine("          </SubGenerator>");
            xmlString.AppendLine("        </SubGenerators>");
            xmlString.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            xmlString.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            xmlString.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            xmlString.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            xmlString.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            xmlString.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            xmlString.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            xmlString.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            xmlString.AppendLine("      </ConcreteMaterial>");
            xmlString.AppendLine("    </Materials>");
            // The load cases are not asserted on. They fill out the project document next to the
            // element type being tested.
            xmlString.AppendLine("    <LoadCases>");
            xmlString.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            xmlString.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            xmlString.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            xmlString.AppendLine("    </LoadCases>");
            // These two solution parameter sets are also not asserted on. Their General,
            // ArcLength, LineSearch, ConditionalBreakCriteria and Others children match line for
            // line.
            xmlString.AppendLine("    <SolutionParameters>");
            xmlString.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xmlString.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlString.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            xmlString.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            xmlString.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            xmlString.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            xmlString.AppendLine("      </AmParameters>");
            xmlString.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            // The only difference from set 1 is SolutionMethod ArcLength instead of NewtonRaphson,
            // apart from Id and Name.
            xmlString.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlString.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            xmlString.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            xmlString.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            xmlString.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            xmlString.AppendLine("      </AmParameters>");
            xmlString.AppendLine("    </SolutionParameters>");
            xmlString.AppendLine("    <Layers>");
            // Layer 1 lists every point, curve and surface above, so each geometry object's
            // Layer="1" attribute has a matching layer.
            xmlString.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3, 4\" Surfaces=\"1\" />");           
            xmlString.AppendLine("    </Layers>");
            xmlString.AppendLine("  </Data>");

            // ProjectSettings.Instance is shared state, and these values are set before the helper
            // runs so that the document is loaded as a static 2D project. The 2D space type
            // matches the XY coordinate pairs and the Geometry2D element.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;
            ProjectSettings.Instance.SpaceType = Settings.SpaceType.Atena2D;

            // The helper gets the builder itself. All the asserts below read DataCenter.Instance,
            // so they depend on this call leaving the loaded project there.
            DeserializeHelper.DeserializeSerializeDeserialize(xmlString);
            // The geometry check runs after loading and before any element-type assert.
            DeserializeHelper.CheckGeometryValidity();

            // The UnspecifiedType element is expected to end up in the BEProxyTypes list, and to
            // be the only entry there. The next line reads index 0 on that basis.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.BEProxyTypes.Count, 1);

            var beType = DataCenter.Instance.ElementTypes.BEProxyTypes[0];
            Assert.AreEqual(beType.Id, 1);
            Assert.AreEqual(beType.Name, "MyUnspecified");
            // No attribute in the XML is named IsVisible. The test expects it to be true from
            // Flag="1".
            Assert.AreEqual(beType.IsVisible, true);
            Assert.AreEqual(beType.AutomaticName, false);
            Assert.AreEqual(beType.Description, "My complex description!");
            // The expected color is parsed from the same hex string used in the XML attribute, so
            // the assert compares the result of parsing the same text rather than a hand-written
            // color value.
            Color color = default(Color);
            var parserResult = ParserHelper.TryParse<Color>("#FFA52A2A", out color);
            Assert.AreEqual(beType.Color, color);
            // TargetGmType="Surface" in the XML is expected as GmObjectType.Surface.
            Assert.AreEqual(beType.TargetGmType, Data.GeometricModel.GmObjectType.Surface);
            // Surfaces="1" should give exactly one surface. The next assert checks that it is the
            // same object stored under id 1 in GmSurfaces, not just one with an equal id.
            Assert.AreEqual(beType.Surfaces.Count(), 1);
            Assert.AreEqual(beType.Surfaces.First(), DataCenter.Instance.GmSurfaces[1]);
            // This checks the reverse direction: the surface's own ElementType must be this
            // element type, set from the surface's ElementType="1".
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].ElementType, beType);
            // Material="2" should resolve to the second material by id. The following line checks
            // that material 2's ElementTypes collection contains this element type.
            Assert.AreEqual(beType.Material, DataCenter.Instance.Materials[2]);
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(beType));
            // The Linearity text "Nonlinear" is expected as GeometricalLinearity.Nonlinear. The
            // boolean attributes below are written as "True"/"False" in the XML.
            Assert.AreEqual(beType.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(beType.IgnoreNegativeJacobian, true);
            Assert.AreEqual(beType.IgnoreElementTypeException, true);
            Assert.AreEqual(beType.FEMeshStructured, false);
            Assert.AreEqual(beType.FEMeshQuadratic, true);
            // GammaRef and GammaCoef are both 0 in the XML, and AreEqual compares them to the
            // literal 0.
            Assert.AreEqual(beType.GammaRef, 0);
            Assert.AreEqual(beType.GammaCoef, 0);
            Assert.AreEqual(beType.PrepareCalculation, false);
            // InitialStrain and InitialStress are both "Default" in the XML, so both should come
            // back as InitialState.Default.
            Assert.AreEqual(beType.InitialStrain, InitialState.Default);
            Assert.AreEqual(beType.InitialStress, InitialState.Default);
            // SubtypeInt="2" should load as the integer 2.
            Assert.AreEqual(beType.SubtypeInt, 2);

            // The `as` cast gives null if Geometry is not a Geometry2D. In that case the next line
            // throws a NullReferenceException instead of failing an assert.
            var geometry = beType.Geometry as Geometry2D;
            Assert.AreEqual(geometry.Idealisation, IdealisationType.PLANE_STRAIN);
            // The unit text "dm" is expected to be kept exactly as written, separately from the
            // numeric value.
            Assert.AreEqual(geometry.ThicknessUnit, "dm");
            // The expected value is computed with the same ConvertToDefaultUnits call on the
            // stored unit and the raw 10.5. So the exact double comparison only needs Thickness to
            // hold 10.5 decimetres converted to default units, and does not depend on what the
            // default unit is.
            Assert.AreEqual(geometry.Thickness, AtenaStudio.Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(geometry.ThicknessUnit, 10.5));

            // Only SpaceType is switched back, to Atena3D. This line runs only when every assert
            // above has passed.
            ProjectSettings.Instance.SpaceType = Settings.SpaceType.Atena3D;
        }
    }
}
