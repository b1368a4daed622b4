/*
 * Builds a small project document as XML text and loads it through DeserializeHelper, then checks
 * the single column element type that ends up in DataCenter.Instance. The document holds two
 * points, two arcs and one surface, one ColumnType with an axisymmetric Geometry2D and a 1 m
 * thickness, a concrete material, three load cases, two solution parameter sets and one layer. The
 * static ProjectSettings.Instance is switched to static analysis and axisymmetric space before
 * loading and its SpaceType is set back to Atena2D at the end, so these settings are global state
 * shared with other tests. The asserts cover scalar attributes, the two-way links between column,
 * surface and material, and the thickness after unit conversion.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    [TestClass]
    public partial class DeserializeBEType
    {
        /// <summary>
        /// Checks that a ColumnType with an axisymmetric Geometry2D keeps its attributes, links and
        /// thickness when loaded in an axisymmetric project; any failed Assert throws and ends the
        /// method at that point.
        /// </summary>
        [TestMethod]
        public void DeserializeBEType_Axi_Thickness()
        {
            // The XML is built one line at a time with AppendLine; the spaces inside the strings
            // only indent the text, and each quote in an attribute value is escaped as \".
            StringBuilder s = new StringBuilder();
            s.AppendLine("<Data>");
            s.AppendLine("    <Geometry>");
            s.AppendLine("      <Points>");
            // Each point lists curves 1 and 2 as its users, which fits the arcs below, where each
            // arc starts at one point and ends at the other.
            s.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XY=\"0.6, -0.6\" Curves=\"1, 2\" />");
            s.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XY=\"1.7, 0.7\" Curves=\"1, 2\" />");
            s.AppendLine("      </Points>");
            s.AppendLine("      <Curves>");
            // Arc 1 runs from point 1 (S) to point 2 (E) and arc 2 runs back from point 2 to point
            // 1, so together they close one loop; Radius, Domain and the Plane's origin and axes
            // give the arc's size and local frame, and Surfaces="1" points back at the surface
            // they bound.
            s.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"0.851837521261982\" Domain=\"0, 3.08278607718178\">");
            s.AppendLine("          <Plane Origin=\"1.13088235294118, 0.0661764705882352, 0\" XAxis=\"-0.623220203020271, -0.782046404343996, 0\" YAxis=\"0.782046404343996, -0.623220203020271, 0\" />");
            s.AppendLine("        </CircularArc>");
            s.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"1.53500814330088\" Domain=\"0, 1.17600520709513\">");
            s.AppendLine("          <Plane Origin=\"2.125, -0.775, 0\" XAxis=\"-0.276871495343394, 0.960906954427073, 0\" YAxis=\"-0.960906954427073, -0.276871495343394, 0\" />");
            s.AppendLine("        </CircularArc>");
            s.AppendLine("      </Curves>");
            s.AppendLine("      <Surfaces>");
            // The surface uses edges 2 and 1 as its outer boundary, and ElementType="1" ties it to
            // the ColumnType with Id 1; the GmSurfaces assertion further down checks this link
            // from the surface side.
            s.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 1\" />");
            s.AppendLine("      </Surfaces>");
            s.AppendLine("    </Geometry>");
            s.AppendLine("    <ElementTypes>");
            // Every attribute on this ColumnType has a matching assertion further down: Name,
            // Description, Color, the flags, GammaRef, GammaCoef, the initial states, SubtypeInt 2
            // and TargetGmType Surface. Surfaces="1" and Material="1" are the forward links whose
            // other ends are also checked.
            s.AppendLine("      <ColumnType Id=\"1\" Name=\"Column 123\" Flag=\"1\" AutomaticName=\"False\" Description=\"dddd\" Color=\"#FF008000\" Surfaces=\"1\" Material=\"1\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"False\" FEMeshQuadratic=\"False\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"2\" TargetGmType=\"Surface\" >");
            // The Axisymmetric idealisation matches the SpaceType set before loading; the
            // thickness is given as the raw value 1 with the unit "m", and the test later expects
            // the stored value to be that pair converted by UnitsConverter.
            s.AppendLine("        <Geometry2D IdealisationType=\"Axisymmetric\">");
            s.AppendLine("          <Thickness Value=\"1\" Unit=\"m\" />");
            s.AppendLine("        </Geometry2D>");
            s.AppendLine("      </ColumnType>");
            s.AppendLine("    </ElementTypes>");
            s.AppendLine("    <Materials>");
            // The material has Id 1 and lists ElementTypes="1" as a back-reference to the column;
            // only its link to the column is asserted in this test, and none of its parameter
            // values are.
            s.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
            // Each GeneratorParameter further down names a SubGenerator by Name and by
            // GeneratorSubName, and these pairs match the Name and SubName of the two SubGenerator
            // elements (GFf/GFf and Generate_Parameters_for_aggregate_type/ConcreteTempDep).
            s.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            s.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            s.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            s.AppendLine("        </Generator>");
            s.AppendLine("        <SubGenerators>");
            s.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            s.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            s.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            s.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            s.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            s.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            s.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            s.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            s.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            s.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            s.AppendLine("          </SubGenerator>");
            s.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            s.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            s.AppendLine("          </SubGenerator>");
            s.AppendLine("        </SubGenerators>");
            // The plain parameters come in pairs, for example "Activate crack spacing" with
            // "Crack_Spacing"; the values are entered in the listed units (GPa, MPa, MN/m, m,
            // kton/m^3), which the loader has to read along with each value.
            s.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            s.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            s.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            s.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            s.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            s.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            s.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            s.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            s.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            s.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            s.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            s.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            s.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            s.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            s.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            s.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            s.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            s.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            s.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            s.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            s.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            s.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            s.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            s.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            s.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            s.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            // The function parameters carry only a name and no data.
            s.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            s.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            s.AppendLine("      </ConcreteMaterial>");
            s.AppendLine("    </Materials>");
            s.AppendLine("    <LoadCases>");
            // The three load cases are body force, supports and forces; they are part of the
            // document but nothing below asserts on them.
            s.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            s.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            s.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            s.AppendLine("    </LoadCases>");
            s.AppendLine("    <SolutionParameters>");
            // The two solution parameter sets differ only in Id, Name and the General
            // SolutionMethod (NewtonRaphson here, ArcLength in the second); every other nested
            // element carries the same values.
            s.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            s.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            s.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            s.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            s.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            s.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            s.AppendLine("      </AmParameters>");
            s.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            s.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            s.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            s.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            s.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            s.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            s.AppendLine("      </AmParameters>");
            s.AppendLine("    </SolutionParameters>");
            s.AppendLine("    <Layers>");
            // The layer lists the same two points, two curves and one surface that each declare
            // Layer="1" above.
            s.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2\" Curves=\"1, 2\" Surfaces=\"1\" />");
            s.AppendLine("    </Layers>");
            s.AppendLine("  </Data>");

            // The settings are set before loading, so the reader sees a static, axisymmetric
            // project while it builds the element types.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // Axisymmetric space is the setting that matches the Axisymmetric idealisation in the
            // ColumnType's Geometry2D.
            ProjectSettings.Instance.SpaceType = SpaceType.Axisymmetric;

            // The StringBuilder itself is passed in, not a string; the assertions below read the
            // result from DataCenter.Instance rather than from a return value.
            DeserializeHelper.DeserializeSerializeDeserialize(s);
            // The geometry check runs after loading, so the points, arcs and surface read from the
            // XML are what it inspects.
            DeserializeHelper.CheckGeometryValidity();

            // Exactly one BEColumnType is expected, coming from the single ColumnType element in
            // the XML.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.BEColumnTypes.Count, 1);

            // Indexing at 0 relies on the count of one checked just above.
            BEColumnType column = DataCenter.Instance.ElementTypes.BEColumnTypes[0];
            Assert.AreEqual(column.Id, 1);
            Assert.AreEqual(column.Name, "Column 123");
            Assert.AreEqual(column.IsVisible, true);
            Assert.AreEqual(column.AutomaticName, false);
            Assert.AreEqual(column.Description, "dddd");

            // The expected colour is parsed from the same "#FF008000" string that the XML uses, so
            // the comparison checks that loading gives the same result as ParserHelper.TryParse,
            // not a hand-written Color literal.
            System.Windows.Media.Color color = default;
            ParserHelper.TryParse("#FF008000", out color, MessageDisplayType.MLCenter, true);
            Assert.AreEqual(column.Color, color);
            // TargetGmType Surface comes from the TargetGmType="Surface" attribute on the
            // ColumnType.
            Assert.AreEqual(column.TargetGmType, GmObjectType.Surface);
            Assert.AreEqual(column.Surfaces.Count(), 1);
            // GmSurfaces and Materials are indexed with 1, the Id used in the XML, so these lines
            // also need the surface and material to be stored under those Ids.
            Assert.AreEqual(column.Surfaces.First(), DataCenter.Instance.GmSurfaces[1]);
            // This checks the surface-to-column direction of the link, which comes from
            // ElementType="1" on the PlanarSurface.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].ElementType, column);
            Assert.AreEqual(column.Material, DataCenter.Instance.Materials[1]);
            // This checks the material-to-column direction, which comes from ElementTypes="1" on
            // the ConcreteMaterial; with the line above, the link is verified both ways.
            Assert.IsTrue(DataCenter.Instance.Materials[1].ElementTypes.Contains(column));

            // The remaining scalar checks compare against the string and numeric attribute values
            // in the ColumnType element, read into enums, bools, doubles and an int.
            Assert.AreEqual(column.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(column.IgnoreNegativeJacobian, true);
            Assert.AreEqual(column.IgnoreElementTypeException, true);
            Assert.AreEqual(column.FEMeshStructured, false);
            Assert.AreEqual(column.FEMeshQuadratic, false);
            Assert.AreEqual(column.GammaRef, 0.0);
            Assert.AreEqual(column.GammaCoef, 0.0);
            Assert.AreEqual(column.PrepareCalculation, false);
            Assert.AreEqual(column.InitialStrain, InitialState.Default);
            Assert.AreEqual(column.InitialStress, InitialState.Default);
            // SubtypeInt is read from SubtypeInt="2" and compared as an int.
            Assert.AreEqual(column.SubtypeInt, 2);

            // If Geometry is not a Geometry2D, the as cast gives null and the next line throws a
            // NullReferenceException, which also fails the test.
            Geometry2D geometry = column.Geometry as Geometry2D;
            // The XML text "Axisymmetric" is expected to map to IdealisationType.AXISYMMETRIC.
            Assert.AreEqual(geometry.Idealisation, IdealisationType.AXISYMMETRIC);
            // The unit string is kept as written in the XML.
            Assert.AreEqual(geometry.ThicknessUnit, "m");
            // The expected value is built from the stored unit and the raw value 1 through
            // UnitsConverter.ConvertToDefaultUnits, so the test does not hard-code the default
            // unit; for example, if metres were the default, the expected thickness would stay 1.
            Assert.AreEqual(geometry.Thickness, UnitsConverter.ConvertToDefaultUnits(geometry.ThicknessUnit, 1, null));

            // SpaceType is set back to Atena2D so later tests do not run in axisymmetric space;
            // AnalysisType is left as Static. Because a failed Assert throws, this line only runs
            // when every check above has passed.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
        }
    }
}
