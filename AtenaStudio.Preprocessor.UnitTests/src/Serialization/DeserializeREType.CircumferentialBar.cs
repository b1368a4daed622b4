/*
 * Builds a small project as XML text, loads it through
 * DeserializeHelper.DeserializeSerializeDeserialize, and checks that its one circumferential
 * reinforcement bar element type comes back with every attribute and cross-reference intact. The
 * XML holds two points joined by one circular arc, the bar type that owns both points, two
 * reinforcement materials, their stress–strain functions, load cases, solution parameters and one
 * layer. Project settings are assigned before loading. The shared singletons DataCenter.Instance
 * and ProjectSettings.Instance carry the loaded model and the settings between the steps. The test
 * ends by setting SpaceType back to Atena2D.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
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
        /// Each value asserted below is written literally in the XML of this method. A change to an
        /// attribute in the XML must be matched by the assertion that reads it.
        /// </summary>
        [TestMethod]
        public void DeserializeReinforcingCircumferentialBarType()
        {
            // The XML is built one line at a time with verbatim strings. Inside these strings a
            // doubled quote stands for a single quote character, and AppendLine ends each line
            // with a newline, so the builder ends up holding an ordinary multi-line XML document.
            StringBuilder xmlFileContent = new StringBuilder();
            xmlFileContent.AppendLine(@"<Data>");
            xmlFileContent.AppendLine(@"    <Geometry>");
            xmlFileContent.AppendLine(@"      <Points>");
            // Both points carry ElementType="1" and Layer="1", which link them to the bar type and
            // the layer with Id 1. Curves="1" links them to the arc. The bar type's Points="1, 2"
            // lists the same two points, and the assertions check both directions of this link.
            xmlFileContent.AppendLine(@"        <Point Id=""1"" Flag=""1"" ElementType=""1"" Layer=""1"" XY=""2.8, -1.6"" Curves=""1"" />");
            xmlFileContent.AppendLine(@"        <Point Id=""2"" Flag=""1"" ElementType=""1"" Layer=""1"" XY=""1.5, 0"" Curves=""1"" />");
            xmlFileContent.AppendLine(@"      </Points>");
            xmlFileContent.AppendLine(@"      <Curves>");
            // The arc runs from point 1 (S) to point 2 (E). Its numbers fit together: point 1
            // minus the plane origin is about (0.814, -0.667), whose length is about 1.0522. That
            // matches Radius, and dividing by it gives the plane's XAxis, about (0.7735, -0.6338).
            // Point 2 minus the origin is about (-0.486, 0.933), also about 1.0522 long.
            xmlFileContent.AppendLine(@"        <CircularArc Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Radius=""1.05217530373623"" Domain=""0, 3.54564296639698"">");
            xmlFileContent.AppendLine(@"          <Plane Origin=""1.98614457831325, -0.933132530120482, 0"" XAxis=""0.773497932138098, -0.63379882374306, 0"" YAxis=""-0.63379882374306, -0.773497932138098, 0"" />");
            xmlFileContent.AppendLine(@"        </CircularArc>");
            xmlFileContent.AppendLine(@"      </Curves>");
            xmlFileContent.AppendLine(@"    </Geometry>");
            xmlFileContent.AppendLine(@"    <ElementTypes>");
            // Every attribute here has a matching assertion below, except Flag, whose loaded
            // counterpart is checked as IsVisible. Linearity, ReBondType and SubtypeInt are
            // strings in the XML that must be parsed into an enum or an int. Material="1" points
            // at the first ReinforcementMaterial.
            xmlFileContent.AppendLine(@"      <ReinforcingCircumferentialBarType Id=""1"" Name=""My Circumferential bar"" Flag=""1"" AutomaticName=""False"" Description=""ddd"" Color=""#FFF0E68C"" Points=""1, 2"" Material=""1"" Linearity=""Nonlinear"" IgnoreNegativeJacobian=""True"" IgnoreElementTypeException=""True"" SubtypeInt=""1"" UserDefinedSubtype=""fff"" ReBondType=""PerfectBond"" IsCalculator=""False"">");
            // MinimumFESegmentLength is part of the input, but no assertion in this test reads it
            // back.
            xmlFileContent.AppendLine(@"        <MinimumFESegmentLength Value=""0.2"" Unit=""cm"" />");
            xmlFileContent.AppendLine(@"        <GeometryTruss>");
            // The cross-section area sits inside a nested GeometryTruss element, not on the bar
            // type itself. It is read back through elementType.Geometry after casting to
            // GeometryTruss.
            xmlFileContent.AppendLine(@"          <CrossSectionArea Value=""0.11"" Unit=""cm^2"" />");
            xmlFileContent.AppendLine(@"        </GeometryTruss>");
            // These child elements carry their value in a Value attribute, with an optional Unit.
            // The loaded NumProfiles, ProfileDiameter and embedding flags are compared with these
            // values.
            xmlFileContent.AppendLine(@"        <NumProfiles Value=""1"" />");
            xmlFileContent.AppendLine(@"        <ProfileDiameter Value=""12"" Unit=""mm"" />");
            xmlFileContent.AppendLine(@"        <IsEmbeddedReinforcement Value=""False"" />");
            xmlFileContent.AppendLine(@"        <IsEmbedShortBars Value=""False"" />");
            xmlFileContent.AppendLine(@"      </ReinforcingCircumferentialBarType>");
            xmlFileContent.AppendLine(@"    </ElementTypes>");
            xmlFileContent.AppendLine(@"    <Materials>");
            // ElementTypes="1" is the reverse of the bar type's Material="1". Assertions later
            // check the link from both the material side and the element type side.
            xmlFileContent.AppendLine(@"      <ReinforcementMaterial Id=""1"" Name=""Reinforcement"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FF808080"" ElementTypes=""1"">");
            xmlFileContent.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            xmlFileContent.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            xmlFileContent.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            xmlFileContent.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xmlFileContent.AppendLine(@"        </Generator>");
            xmlFileContent.AppendLine(@"        <SubGenerators>");
            xmlFileContent.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            xmlFileContent.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            xmlFileContent.AppendLine(@"          </SubGenerator>");
            xmlFileContent.AppendLine(@"        </SubGenerators>");
            xmlFileContent.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            xmlFileContent.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            // Function="1" refers to the AmFunction with Id 1 further down. The second material
            // refers to Function="2" in the same way.
            xmlFileContent.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""1"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            // SubGenerator="ReinfTempDep" refers by name to the SubGenerator element declared in
            // this material's SubGenerators block.
            xmlFileContent.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            xmlFileContent.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            xmlFileContent.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xmlFileContent.AppendLine(@"        <BoolParameter Name=""Active_in_Compresion"" Value=""True"" />");
            xmlFileContent.AppendLine(@"        <EnumParameter Name=""Geometrical_Non-Linearity"" Value=""Linear"" />");
            xmlFileContent.AppendLine(@"      </ReinforcementMaterial>");
            // This second material has no ElementTypes attribute and a Tendon reinforcement type.
            // The bar type does not reference it, and no assertion reads it.
            xmlFileContent.AppendLine(@"      <ReinforcementMaterial Id=""2"" Name=""Reinforcement (2)"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FF008000"">");
            xmlFileContent.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            xmlFileContent.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Tendon"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            xmlFileContent.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            xmlFileContent.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            xmlFileContent.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xmlFileContent.AppendLine(@"        </Generator>");
            xmlFileContent.AppendLine(@"        <SubGenerators>");
            xmlFileContent.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            xmlFileContent.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            xmlFileContent.AppendLine(@"          </SubGenerator>");
            xmlFileContent.AppendLine(@"        </SubGenerators>");
            xmlFileContent.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Tendon"" />");
            xmlFileContent.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlFileContent.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""2"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            xmlFileContent.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            xmlFileContent.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            xmlFileContent.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            xmlFileContent.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xmlFileContent.AppendLine(@"        <BoolParameter Name=""Active_in_Compresion"" Value=""True"" />");
            xmlFileContent.AppendLine(@"        <EnumParameter Name=""Geometrical_Non-Linearity"" Value=""Linear"" />");
            xmlFileContent.AppendLine(@"      </ReinforcementMaterial>");
            xmlFileContent.AppendLine(@"    </Materials>");
            xmlFileContent.AppendLine(@"    <LoadCases>");
            // Load cases, solution parameters and functions are part of the input given to the Act
            // step. None of them is asserted in this test.
            xmlFileContent.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            xmlFileContent.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            xmlFileContent.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            xmlFileContent.AppendLine(@"    </LoadCases>");
            xmlFileContent.AppendLine(@"    <SolutionParameters>");
            // The two AmParameters entries differ only in Id, Name and SolutionMethod. All child
            // elements are identical.
            xmlFileContent.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            xmlFileContent.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            xmlFileContent.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            xmlFileContent.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            xmlFileContent.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            xmlFileContent.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            xmlFileContent.AppendLine(@"      </AmParameters>");
            xmlFileContent.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            xmlFileContent.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            xmlFileContent.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            xmlFileContent.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            xmlFileContent.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            xmlFileContent.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            xmlFileContent.AppendLine(@"      </AmParameters>");
            xmlFileContent.AppendLine(@"    </SolutionParameters>");
            xmlFileContent.AppendLine(@"    <Functions>");
            // Both functions hold the same three-point curve. Each series is a semicolon-separated
            // list, and the two series must have the same number of entries, here three.
            xmlFileContent.AppendLine(@"      <AmFunction Id=""1"" Name=""1_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            // The first segment's slope is 434.782608695652 / 0.00217391304347826 ≈ 200000 MPa,
            // which is 200 GPa. That agrees with the material's Young's modulus. The strain series
            // is flagged MustBeMonotone, and its values do increase: 0, 0.0022, 0.0225.
            xmlFileContent.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xmlFileContent.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xmlFileContent.AppendLine(@"      </AmFunction>");
            xmlFileContent.AppendLine(@"      <AmFunction Id=""2"" Name=""2_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            xmlFileContent.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xmlFileContent.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xmlFileContent.AppendLine(@"      </AmFunction>");
            xmlFileContent.AppendLine(@"    </Functions>");
            xmlFileContent.AppendLine(@"    <Layers>");
            // The layer lists the same points 1 and 2 and curve 1 that name Layer="1" in the
            // geometry section. The two sides of that reference agree.
            xmlFileContent.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2"" Curves=""1"" />");
            xmlFileContent.AppendLine(@"    </Layers>");
            xmlFileContent.AppendLine(@"  </Data>");

            // Arrange
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // Both settings are assigned before the Act step, so any reading of them during
            // deserialization sees a static analysis in 3D space.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;

            // Act
            DeserializeHelper.DeserializeSerializeDeserialize(xmlFileContent);

            // Assert
            DeserializeHelper.CheckGeometryValidity();

            // Indexing element [0] on the next line depends on this count having passed. If the
            // count were 0, this assertion fails first and the index is never reached.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.RECircumferentialBarTypes.Count, 1);

            // Only one bar type exists, so index 0 is the element declared with Id="1" in the XML.
            RECircumferentialBarType elementType = DataCenter.Instance.ElementTypes.RECircumferentialBarTypes[0];

            Assert.AreEqual(elementType.Id, 1);
            Assert.AreEqual(elementType.Name, "My Circumferential bar");
            // The XML has no IsVisible attribute. The bar type was declared with Flag="1", and the
            // test expects it to be visible after loading.
            Assert.AreEqual(elementType.IsVisible, true);
            Assert.AreEqual(elementType.AutomaticName, false);
            Assert.AreEqual(elementType.Description, "ddd");

            // The expected color is produced by parsing the same hex string through ParserHelper.
            // The comparison therefore checks that the loaded value matches the parser's result
            // for "#FFF0E68C", not a hand-built Color.
            Color color = new Color();
            // The result of TryParse is not checked. If parsing failed, the out variable would
            // hold whatever TryParse assigned, and the color assertion would compare against that
            // value.
            ParserHelper.TryParse("#FFF0E68C", out color, MessageDisplayType.Box, true);
            Assert.AreEqual(elementType.Color, color);

            // Count() comes from System.Linq, so Points only needs to be enumerable. The two
            // entries correspond to Points="1, 2".
            Assert.AreEqual(elementType.Points.Count(), 2);
            // The indexers on GmPoints are given the point Ids 1 and 2 used in the XML.
            Assert.IsTrue(elementType.Points.Contains(DataCenter.Instance.GmPoints[1]));
            Assert.IsTrue(elementType.Points.Contains(DataCenter.Instance.GmPoints[2]));

            // These check the reverse link: each point's ElementType must be the very bar type
            // that lists it.
            Assert.AreEqual(DataCenter.Instance.GmPoints[1].ElementType, elementType);
            Assert.AreEqual(DataCenter.Instance.GmPoints[2].ElementType, elementType);

            // Together with the next line, this checks both ends of the link between the bar type
            // and material Id 1, matching Material="1" and ElementTypes="1" in the XML.
            Assert.AreEqual(elementType.Material, DataCenter.Instance.Materials[1]);
            Assert.IsTrue(DataCenter.Instance.Materials[1].ElementTypes.Contains(elementType));

            // The XML value "Nonlinear" is read as GeometricalLinearity.Nonlinear.
            Assert.AreEqual(elementType.Linearity, GeometricalLinearity.Nonlinear);
            // The strings "True" in the XML must arrive as bool true.
            Assert.AreEqual(elementType.IgnoreNegativeJacobian, true);
            Assert.AreEqual(elementType.IgnoreElementTypeException, true);
            // SubtypeInt is "1" in the XML and must be read as the integer 1.
            Assert.AreEqual(elementType.SubtypeInt, 1);
            Assert.AreEqual(elementType.UserDefinedSubtype, "fff");

            // The XML attribute is spelled ReBondType, and its value "PerfectBond" maps to the
            // REBondType enum member of the same name.
            Assert.AreEqual(elementType.ReBondType, REBondType.PerfectBond);
            Assert.AreEqual(elementType.IsCalculator, false);

            // NumProfiles comes from the Value attribute of the NumProfiles child element, not
            // from an attribute of the bar type.
            Assert.AreEqual(elementType.NumProfiles, 1);


            // The unit is checked first. The next assertion builds its expected value from this
            // stored unit, so a wrongly read unit would otherwise go unnoticed.
            Assert.AreEqual(elementType.ProfileDiameterUnit, "mm");
            // The expected diameter is 12 passed through ConvertToDefaultUnits with "mm". The
            // stored diameter is thus expected in the default unit, whatever that unit is, while
            // ProfileDiameterUnit keeps the unit written in the file.
            Assert.AreEqual(elementType.ProfileDiameter, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(elementType.ProfileDiameterUnit, 12));

            Assert.AreEqual(elementType.IsEmbeddedReinforcement, false);
            Assert.AreEqual(elementType.IsEmbedShortBars, false);


            Assert.AreEqual(elementType.NumProfiles, 1);


            // With as, a Geometry that is not a GeometryTruss gives null. The next line would then
            // throw a NullReferenceException, so the test still fails, but as an error rather than
            // an assertion message.
            GeometryTruss geometryTruss = elementType.Geometry as GeometryTruss;
            Assert.AreEqual(geometryTruss.CrossSectionAreaUnit, "cm^2");
            // As with the diameter, the expected area is 0.11 converted from "cm^2" by the same
            // converter. The assertion holds only if the loaded value was converted the same way.
            Assert.AreEqual(geometryTruss.CrossSectionArea, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(geometryTruss.CrossSectionAreaUnit, 0.11));

            // SpaceType is set back to Atena2D because ProjectSettings.Instance is shared with
            // other tests that run later. This line runs only if every assertion above passed,
            // since a failing MSTest Assert throws.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
        }
    }
}
