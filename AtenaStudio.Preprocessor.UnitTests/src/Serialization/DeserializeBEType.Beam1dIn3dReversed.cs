/*
 * Builds a project XML document in memory with one circular arc between two points, a beam element
 * type with a fiber cross-section, one concrete material, three load cases, two solver parameter
 * sets and one layer. It then sets the global analysis type, hands the XML to DeserializeHelper
 * and checks geometry validity. Finally it reads the singleton DataCenter to confirm that the arc
 * is linked to the single beam type and keeps its reversed orientation and its beam vector
 * definition. Each step depends on the one before, because the assertions read only the state the
 * helper calls leave in DataCenter.Instance.
 */
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeBEType
    {
        /// <summary>
        /// Checks that a curve's beam orientation settings come through deserialization: the
        /// ElementType-based V3 definition, the V3 vector (0, 0, 1) and OrientationReversed set to
        /// True.
        /// </summary>
        [TestMethod()]
        public void DeserializeBEType_3d_Beam1d_Reversed()
        {
            // The XML is built line by line with verbatim strings, so every attribute quote is
            // doubled (""1"" becomes "1") and the text handed on is ordinary XML.
            var XmlContent = new StringBuilder();
            XmlContent.AppendLine(@"<Data>");
            XmlContent.AppendLine(@"    <Geometry>");
            XmlContent.AppendLine(@"      <Points>");
            // Both points sit on layer 1 and list curve 1 in Curves, matching the arc's S="1"
            // E="2" and the layer's Points="1, 2". These cross-references are written out on both
            // sides in this document.
            XmlContent.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.5, -1.8, 0"" Curves=""1"" />");
            XmlContent.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""-1.2, 1, 0"" Curves=""1"" />");
            XmlContent.AppendLine(@"      </Points>");
            XmlContent.AppendLine(@"      <Curves>");
            // The arc data agree with each other. The distance from the plane origin to point 1 is
            // sqrt(0.6989² + 3.3758²) ≈ 3.4473, and to point 2 it is sqrt(3.3989² + 0.5758²) ≈
            // 3.4473, both equal to Radius. The Domain end of 1.1988 rad gives an arc length of
            // about 3.4473 × 1.1988 ≈ 4.13. OrientationReversed="True" and BeamV3Def="ElementType"
            // are the values the final assertions look for.
            XmlContent.AppendLine(@"        <CircularArc Id=""1"" Flag=""1"" ElementType=""1"" Layer=""1"" S=""1"" E=""2"" BeamV3Def=""ElementType"" BeamV3=""0, 0, 1"" OrientationReversed=""True"" Radius=""3.44734598088489"" Domain=""0, 1.19883833189321"">");
            // XAxis equals (point 1 − Origin) / Radius, so angle 0 of the domain falls on point 1.
            // Evaluating at 1.1988 rad gives Origin + R(cos·X + sin·Y) ≈ (−1.199, 0.996), which is
            // point 2. The z component of XAxis × YAxis is −0.0411 − 0.9589 = −1, so the plane's
            // normal points along −Z, while BeamV3 is +Z.
            XmlContent.AppendLine(@"          <Plane Origin=""2.19892703862661, 1.57575107296138, 0"" XAxis=""-0.202743514141625, -0.979231876254804, 0"" YAxis=""-0.979231876254804, 0.202743514141625, 0"" />");
            XmlContent.AppendLine(@"        </CircularArc>");
            XmlContent.AppendLine(@"      </Curves>");
            XmlContent.AppendLine(@"    </Geometry>");
            XmlContent.AppendLine(@"    <ElementTypes>");
            // Beam type 1 lists Curves="1", and the arc refers back to it through ElementType="1".
            // TargetGmType="Curve" matches the kind of object it is assigned to. The type's Name
            // is "Beam", while the assertions later look it up by position in BEBeamTypes rather
            // than by name.
            XmlContent.AppendLine(@"      <BeamType Id=""1"" Name=""Beam"" Flag=""1"" AutomaticName=""True"" Color=""#FF0000FF"" Curves=""1"" Linearity=""Linear"" IgnoreNegativeJacobian=""False"" IgnoreElementTypeException=""False"" FEMeshStructured=""True"" FEMeshQuadratic=""True"" GammaRef=""0"" GammaCoef=""0"" PrepareCalculation=""False"" InitialStrain=""Default"" InitialStress=""Default"" SubtypeInt=""0"" TargetGmType=""Curve"" >");
            XmlContent.AppendLine(@"        <GeometryBeam1D>");
            // The fiber raster block below goes with IsFiberRaster="True". The sizes line up with
            // the reference section: 6 widths × 0.05 = 0.3 = ReferenceWidth and 8 heights × 0.05 =
            // 0.4 = ReferenceHeight.
            XmlContent.AppendLine(@"          <IsFiberRaster Value=""True"" />");
            XmlContent.AppendLine(@"          <ReferenceWidth Value=""0.3"" />");
            XmlContent.AppendLine(@"          <ReferenceHeight Value=""0.4"" />");
            XmlContent.AppendLine(@"          <ReferenceUnit Value=""m"" />");
            XmlContent.AppendLine(@"          <NumberOfIPsInR Value=""4"" />");
            XmlContent.AppendLine(@"          <ReduceTau_XY Value=""False"" />");
            XmlContent.AppendLine(@"          <ReduceTau_XZ Value=""False"" />");
            // LocalAxisZ on the type has the same value (0, 0, 1) as the arc's BeamV3, so both
            // sources of the beam's third axis agree in this data.
            XmlContent.AppendLine(@"          <LocalAxisZ Value=""0, 0, 1"" />");
            XmlContent.AppendLine(@"          <FiberRaster>");
            // The 6 width entries and the 8 height entries below define a 6 × 8 raster of 48
            // cells. Every entry of SolidMaterialIds refers to material 1, the only material in
            // the document.
            XmlContent.AppendLine(@"            <SolidWidths Value=""0.05-0, 0.05-0, 0.05-0, 0.05-0, 0.05-0, 0.05-0"" />");
            XmlContent.AppendLine(@"            <SolidHeights Value=""0.05-0, 0.05-0, 0.05-0, 0.05-0, 0.05-0, 0.05-0, 0.05-0, 0.05-0"" />");
            XmlContent.AppendLine(@"            <SolidMaterialIds Value=""1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1"" />");
            XmlContent.AppendLine(@"          </FiberRaster>");
            XmlContent.AppendLine(@"          <FiberCoords>");
            // A single fiber cell at local coordinates (0, 0) with AreaST 0.01 also refers to
            // material 1. No reinforcement bars are defined for the section.
            XmlContent.AppendLine(@"            <BeamCell Id=""1"" MaterialId=""1"" CoordS=""0"" CoordT=""0"" AreaST=""0.01"" Enabled=""True"" />");
            XmlContent.AppendLine(@"          </FiberCoords>");
            XmlContent.AppendLine(@"          <ReinforcementBars />");
            XmlContent.AppendLine(@"        </GeometryBeam1D>");
            XmlContent.AppendLine(@"      </BeamType>");
            XmlContent.AppendLine(@"    </ElementTypes>");
            XmlContent.AppendLine(@"    <Materials>");
            // The material's ElementTypes="1" points back to the beam type, closing the link
            // between the element type and its material. Its Id matches the MaterialId values used
            // in the fiber raster and the BeamCell.
            XmlContent.AppendLine(@"      <ConcreteMaterial Id=""1"" Name=""Concrete"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF808080"" ElementTypes=""1"">");
            // Generator and sub-generator blocks store the settings used to produce the
            // parameters. Their enum values are carried as plain strings in the XML.
            XmlContent.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">");
            XmlContent.AppendLine(@"          <EnumParameter Name=""StrengthClass"" Value=""12/15"" />");
            XmlContent.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            XmlContent.AppendLine(@"        </Generator>");
            XmlContent.AppendLine(@"        <SubGenerators>");
            XmlContent.AppendLine(@"          <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">");
            XmlContent.AppendLine(@"            <EnumParameter Name=""Type"" Value=""BC48"" />");
            XmlContent.AppendLine(@"            <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />");
            XmlContent.AppendLine(@"            <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />");
            XmlContent.AppendLine(@"            <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />");
            XmlContent.AppendLine(@"            <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />");
            XmlContent.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />");
            XmlContent.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />");
            XmlContent.AppendLine(@"            <RealParameter Name=""Calculated_GFF"" Value=""0"" Unit=""N/mm"" />");
            XmlContent.AppendLine(@"            <RealParameter Name=""Calculated_WFF"" Value=""0"" Unit=""mm"" />");
            XmlContent.AppendLine(@"          </SubGenerator>");
            XmlContent.AppendLine(@"          <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">");
            XmlContent.AppendLine(@"            <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />");
            XmlContent.AppendLine(@"          </SubGenerator>");
            XmlContent.AppendLine(@"        </SubGenerators>");
            // The parameters below are given as Name/Value pairs with optional units. The test
            // makes no assertions on them, but they are part of the document the helper processes.
            XmlContent.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />");
            // For a consistency check of units, 1.83333333333333E-05 MN/m is 0.0183 N/mm, which is
            // much smaller than the GFF value of 1.7 N/mm given a few lines below.
            XmlContent.AppendLine(@"        <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""GFF"" Value=""1.7"" Unit=""N/mm"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""WFF"" Value=""3.5"" Unit=""mm"" />");
            XmlContent.AppendLine(@"        <GeneratorParameter Name=""Generate_GFf"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Fixed crack"" Value=""1"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Crack_Spacing"" Value=""0.05"" Unit=""m"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate shear factor"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Shear factor"" Value=""20"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Unloading factor"" Value=""0"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Fc reduction"" Value=""0.5"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate crush band min"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Activate substepping"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Substeps per Ft"" Value=""3"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Max substeps"" Value=""20"" />");
            XmlContent.AppendLine(@"        <BoolParameter Name=""Limit tau crack"" Value=""False"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Radial cracks"" Value=""10"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Beta fatigue"" Value=""0.06"" />");
            XmlContent.AppendLine(@"        <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />");
            // This GeneratorParameter names the second sub-generator through SubGenerator and
            // GeneratorSubName. Those two values must match that sub-generator's Name and SubName
            // attributes ("Generate_Parameters_for_aggregate_type" and "ConcreteTempDep").
            XmlContent.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_E"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_FT"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_FC"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_FC0"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_WD"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function for EPS CP"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_GF"" />");
            XmlContent.AppendLine(@"        <FunctionParameter Name=""Function_for_EPS_T"" />");
            XmlContent.AppendLine(@"      </ConcreteMaterial>");
            XmlContent.AppendLine(@"    </Materials>");
            XmlContent.AppendLine(@"    <LoadCases>");
            // Three load cases with ids 1 to 3 cover body force, supports and forces. Nothing in
            // the geometry references them, so they only make the document complete.
            XmlContent.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            XmlContent.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            XmlContent.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            XmlContent.AppendLine(@"    </LoadCases>");
            XmlContent.AppendLine(@"    <SolutionParameters>");
            // Two solver parameter sets with ids 1 and 2 are identical except for Name and
            // General.SolutionMethod (NewtonRaphson versus ArcLength).
            XmlContent.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            XmlContent.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            XmlContent.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            XmlContent.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            XmlContent.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            XmlContent.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            XmlContent.AppendLine(@"      </AmParameters>");
            XmlContent.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            XmlContent.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            XmlContent.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            XmlContent.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            XmlContent.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            XmlContent.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            XmlContent.AppendLine(@"      </AmParameters>");
            XmlContent.AppendLine(@"    </SolutionParameters>");
            XmlContent.AppendLine(@"    <Layers>");
            // Layer 1 lists Points="1, 2" and Curves="1", matching the Layer="1" attribute on
            // every geometric object above.
            XmlContent.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2"" Curves=""1"" />");
            XmlContent.AppendLine(@"    </Layers>");
            // The closing tag has different leading whitespace from the opening <Data>. This does
            // not matter, since XML ignores indentation between elements.
            XmlContent.AppendLine(@"  </Data>");


            // ProjectSettings.Instance is a shared singleton. Setting AnalysisType to Static
            // before the helper runs makes this test independent of any value another test left
            // there.
            Settings.ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // The StringBuilder itself is passed, not a string. Everything asserted below is read
            // from DataCenter.Instance, so these checks depend on this call having filled it.
            DeserializeHelper.DeserializeSerializeDeserialize(XmlContent);
            // The geometry validity check runs on the loaded model before any field-level
            // assertion, so an invalid model is reported before the more specific checks.
            DeserializeHelper.CheckGeometryValidity();


            // Exactly one beam type is expected, matching the single BeamType element. A duplicate
            // created while loading would make this count 2.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.BEBeamTypes.Count, 1);
            // Index 0 is safe here only because the assertion above has already confirmed the
            // count is 1.
            var betype = DataCenter.Instance.ElementTypes.BEBeamTypes[0];

            // The "as" cast gives null if entry 1 is not a GmSimpleCurve, in which case the next
            // line throws a NullReferenceException instead of failing an assertion.
            GmSimpleCurve curve = DataCenter.Instance.GmCurves[1] as GmSimpleCurve;
            // Checks that the curve's ElementType="1" attribute was resolved to the same beam type
            // object found in BEBeamTypes.
            Assert.AreEqual(curve.ElementType, betype);
            // Checks that BeamV3Def="ElementType" was read into the CcVectorVxDef.ElementType enum
            // value.
            Assert.AreEqual(curve.BeamVectorV3Def, CALMENO.GeometryLibrary.CcVectorVxDef.ElementType);
            // The reversed flag is read through CcSimpleCurve.BeamProperties, not from the
            // GmSimpleCurve itself. It must still be true after the helper call, matching
            // OrientationReversed="True" on the arc.
            Assert.AreEqual(curve.CcSimpleCurve.BeamProperties.OrientationReversed, true);
            // Uses the CcVector3d == operator instead of Assert.AreEqual and compares against the
            // BeamV3 value (0, 0, 1) from the arc element. A mismatch here fails only with
            // IsTrue's generic message, without showing the two vectors.
            Assert.IsTrue(curve.BeamVectorV3 == new CALMENO.GeometryLibrary.CcVector3d(0, 0, 1));
        }
    }
}
