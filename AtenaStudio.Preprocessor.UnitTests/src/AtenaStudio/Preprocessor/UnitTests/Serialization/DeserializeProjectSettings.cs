/*
 * Loads a complete 2D project from XML text held in a StringBuilder, then checks what the loader
 * left in the global singletons DataCenter.Instance and ProjectSettings.Instance. Class setup runs
 * once. Before each test, the deserializing flag is turned on and the common per-test setup runs;
 * after each test, common cleanup runs. The first test depends on that order: setup, then load,
 * then read the singletons. The second test builds the project and application settings page view
 * models directly and checks that every offered analysis type gives a units system found in that
 * page's own list.
 */
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Tests deserialization of project settings.
    /// </summary>
    [TestClass]
    public class DeserializeProjectSettings
    {
        #region Atrtributes
        /// <summary>
        /// Gets or sets the test context.
        /// </summary>
        /// <value>
        /// The test context.
        /// </value>
        public TestContext TestContext
        {
            // MSTest assigns this property before each test. Neither test in this class reads it.
            get;
            set;
        }
        #endregion

        #region Initialization methods
        /// <summary>
        /// Setups all tests within these class.
        /// </summary>
        /// <param name="testContext"></param>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Shared one-time setup for every test in this class. It runs once before the first
            // test.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Cleanups all tests within these class.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            // Runs after each test, so state left in the shared singletons by one load does not
            // leak into the next test.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Setups one test.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            // The deserializing flag is set before the common initialization. The setup that
            // follows, and the load itself, then run in deserializing mode.
            ActiveState.Deserializing = true;
            // Nothing in this class resets the flag, so SettingsAnalysisTypes_HaveUnitsBaseSystem
            // also runs with ActiveState.Deserializing set to true, even though it loads no
            // document.
            CommonUnitTestsClass.TestInitialize(false);
        }
        #endregion

        /// <summary>
        /// Loads a 2D project and checks that user settings, contact definitions, geometry counts
        /// and the condition-to-contact links are all restored.
        /// </summary>
        [TestMethod]
        public void DeserializeProjectSettings_2d()
        {
            // The whole project document is built in memory rather than read from a file.
            // Materials, load cases, solution parameters, functions, scenes, mesh settings and
            // layout are included so the loader handles a complete project, although only
            // settings, geometry and conditions are asserted.
            StringBuilder sb = new StringBuilder(); 
            // Each AppendLine adds a line break, so the builder ends up holding a multi-line XML
            // document. The indentation and line breaks between elements do not change how XML is
            // parsed.
            sb.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            // The root holds five top-level parts: UserSettings, Data, Scenes, MeshGenerator and
            // Layout. Only UserSettings and Data feed the assertions below.
            sb.AppendLine(@"<Project Version=""0.1"">");
            // UserSettings is the source of everything later read from ProjectSettings.Instance,
            // including the contact name lists.
            sb.AppendLine(@"  <UserSettings>");
            // AnalysisType="Dynamic" and SaveScriptHistory="False" are checked later as
            // AnalysisType.Dynamic and false. SpaceType and UnitsBaseSystem are checked as the
            // values held after loading.
            sb.AppendLine(@"    <Project SpaceType=""Dralaren2D"" UnitsBaseSystem=""SI_MN_m_day"" AnalysisType=""Dynamic"" SaveScriptHistory=""False"" />");
            // Minutes, seconds and snapshot count hold different values (1, 2 and 31). An
            // attribute read into the wrong property therefore makes one of the AutoSave
            // assertions fail instead of passing by coincidence.
            sb.AppendLine(@"    <AutoSave IsEnabled=""True"" IntervalMinutes=""1"" IntervalSeconds=""2"" SnapshotsCount=""31"" SendReport=""False"" />");
            // All eight Modelling attributes have a matching assertion below. Decimal values use a
            // dot separator, for example 0.03 and 0.2.
            sb.AppendLine(@"    <Modelling CollapsingPointDiameter=""0.03"" IsZoomInByForwardMouseWheeling=""True"" SmoothingQuality=""Raw"" PointSizeUnderCursor=""3"" SelectionSizeUnderCursor=""14"" OutlineMode=""Offset"" OutlineOffset=""0.2"" OutlineRatio=""0.1"" />");
            // Two tolerances are written in exponent form and two in plain decimal form, so the
            // loader has to read both number formats.
            sb.AppendLine(@"    <Tolerances AngleTolerance=""2E-05"" CoordinateTolerance=""0.0004"" PlanarityTolerance=""0.003"" ZeroTolerance=""2E-12"" />");
            // Read into UndoRedoMaxItemsCount and compared with 40 below.
            sb.AppendLine(@"    <UndoRedo MaxItemsCount=""40"" />");
            // Distances inside this element are interpreted in the units given by its two unit
            // attributes, one per contact group.
            sb.AppendLine(@"    <BoundaryConditions FixedContactsDistance=""2.1"" FixedContactsDistanceUnit=""mm"" Fixed1d2dContactsDistance=""2"" Fixed1d2dContactsDistanceUnit=""cm"">");
            // First fixed contact definition. Its Distance of 200 is taken in the group unit mm.
            // Its name "Contact#" is the one that conditions 2 and 5 refer to in the Data section.
            sb.AppendLine(@"      <FixedContact Name=""Contact#"" OnlyNearestNode=""True"" Distance=""200"" />");
            // Second fixed contact, with OnlyNearestNode set to False. Condition 6 refers to its
            // name "ssdf", and the last assertions check that link.
            sb.AppendLine(@"      <FixedContact Name=""ssdf"" OnlyNearestNode=""False"" Distance=""100"" />");
            // First 1d-2d contact, reusing the name "Contact#". Beam-to-solid conditions 1 and 4
            // refer to this name. Its Distance of 1 is taken in cm.
            sb.AppendLine(@"      <Fixed1d2dContact Name=""Contact#"" Distance=""1"" />");
            // Second 1d-2d contact. Only condition 3 refers to "MyCo", which makes it the one the
            // final assertion picks out.
            sb.AppendLine(@"      <Fixed1d2dContact Name=""MyCo"" Distance=""1.1"" />");
            sb.AppendLine(@"    </BoundaryConditions>");
            sb.AppendLine(@"  </UserSettings>");
            // Everything inside Data ends up in DataCenter.Instance: geometry, materials,
            // conditions, load cases, solution parameters, functions and layers.
            sb.AppendLine(@"  <Data>");
            sb.AppendLine(@"    <Geometry>");
            sb.AppendLine(@"      <Points>");
            // Each Point gives its Id, its Layer, an "x, y" coordinate pair and the Ids of the
            // curves that use it. This point and point 2 are the two ends of curve 1.
            sb.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XY=""-2.59808, -0.52229"" Curves=""1"" />");
            sb.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XY=""-0.38837, 0.20981"" Curves=""1"" />");
            sb.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XY=""-3, 0.1"" Curves=""2"" />");
            // Point 4 lists curves 2 and 3 because it is the end of curve 2 and the start of curve
            // 3. These five points make three segments, with one point shared.
            sb.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XY=""-1.1, 0.9"" Curves=""2, 3"" />");
            sb.AppendLine(@"        <Point Id=""5"" Flag=""1"" Layer=""1"" XY=""0.9, 0.8"" Curves=""3"" />");
            sb.AppendLine(@"      </Points>");
            sb.AppendLine(@"      <Curves>");
            // S and E are point Ids. Conditions lists the Ids of the conditions attached to this
            // curve. Curve 1 carries condition 1 (beam to solid) and condition 2 (fixed contact),
            // and both of those name GeometryId 1 in return.
            sb.AppendLine(@"        <LineSegment Id=""1"" Flag=""1"" Conditions=""1, 2"" Layer=""1"" S=""1"" E=""2"" />");
            // Curve 2 carries conditions 3 and 5, and curve 3 carries conditions 4 and 6. So each
            // curve has exactly one beam-to-solid condition and one fixed contact, and each of
            // those conditions points back to the curve by GeometryId.
            sb.AppendLine(@"        <LineSegment Id=""2"" Flag=""1"" Conditions=""3, 5"" Layer=""1"" S=""3"" E=""4"" />");
            sb.AppendLine(@"        <LineSegment Id=""3"" Flag=""1"" Conditions=""4, 6"" Layer=""1"" S=""4"" E=""5"" />");
            sb.AppendLine(@"      </Curves>");
            sb.AppendLine(@"    </Geometry>");
            // Four materials with Ids 1 to 4: concrete, reinforcement, interface and spring. None
            // of them is asserted. They are here so the loader reads a full project.
            sb.AppendLine(@"    <Materials>");
            // The concrete material combines a Generator, named SubGenerators and a flat list of
            // typed parameters. GeneratorParameter elements further down refer to the
            // SubGenerators by their Name and SubName.
            sb.AppendLine(@"      <ConcreteMaterial Id=""1"" Name=""Concrete"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF008000"">");
            sb.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">");
            sb.AppendLine(@"          <EnumParameter Name=""StrengthClass"" Value=""12/15"" />");
            sb.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            sb.AppendLine(@"        </Generator>");
            sb.AppendLine(@"        <SubGenerators>");
            // The SubGenerator named "GFf" is the target of the GeneratorParameter "Generate GFf"
            // further down in this material.
            sb.AppendLine(@"          <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">");
            sb.AppendLine(@"            <EnumParameter Name=""Type"" Value=""BC48"" />");
            sb.AppendLine(@"            <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />");
            sb.AppendLine(@"            <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />");
            sb.AppendLine(@"            <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />");
            sb.AppendLine(@"            <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />");
            sb.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />");
            sb.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />");
            sb.AppendLine(@"            <RealParameter Name=""Calculated_GFF"" Value=""1.69"" Unit=""N/mm"" />");
            sb.AppendLine(@"            <RealParameter Name=""Calculated_WFF"" Value=""3.5"" Unit=""mm"" />");
            sb.AppendLine(@"          </SubGenerator>");
            // The GeneratorParameter "Generate parameters" further down refers to this
            // SubGenerator by the name Generate_Parameters_for_aggregate_type and the sub-name
            // ConcreteTempDep.
            sb.AppendLine(@"          <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">");
            sb.AppendLine(@"            <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />");
            sb.AppendLine(@"          </SubGenerator>");
            sb.AppendLine(@"        </SubGenerators>");
            sb.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />");
            sb.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />");
            sb.AppendLine(@"        <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />");
            sb.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />");
            sb.AppendLine(@"        <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />");
            sb.AppendLine(@"        <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />");
            sb.AppendLine(@"        <RealParameter Name=""G_Ff"" Value=""1.7"" Unit=""N/mm"" />");
            sb.AppendLine(@"        <RealParameter Name=""w_f"" Value=""3.5"" Unit=""mm"" />");
            // This connects the parameter to the "GFf" SubGenerator by both SubGenerator and
            // GeneratorSubName. The two values match the Name and SubName declared above.
            sb.AppendLine(@"        <GeneratorParameter Name=""Generate GFf"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />");
            sb.AppendLine(@"        <RealParameter Name=""Fixed crack"" Value=""1"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Crack spacing"" Value=""0.05"" Unit=""m"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />");
            sb.AppendLine(@"        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate shear factor"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Shear factor"" Value=""20"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Unloading factor"" Value=""0"" />");
            sb.AppendLine(@"        <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />");
            sb.AppendLine(@"        <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />");
            sb.AppendLine(@"        <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />");
            sb.AppendLine(@"        <RealParameter Name=""Fc reduction"" Value=""0.5"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate crush band min"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />");
            sb.AppendLine(@"        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />");
            sb.AppendLine(@"        <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />");
            sb.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />");
            sb.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Activate substepping"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Substeps per Ft"" Value=""3"" />");
            sb.AppendLine(@"        <RealParameter Name=""Max substeps"" Value=""20"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Limit tau crack"" Value=""False"" />");
            sb.AppendLine(@"        <RealParameter Name=""Radial cracks"" Value=""10"" />");
            sb.AppendLine(@"        <RealParameter Name=""Beta fatigue"" Value=""0.06"" />");
            sb.AppendLine(@"        <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />");
            sb.AppendLine(@"        <GeneratorParameter Name=""Generate parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />");
            // These FunctionParameter elements have no Function attribute, so no function is
            // assigned to them. The reinforcement and spring materials show the form that does
            // assign one.
            sb.AppendLine(@"        <FunctionParameter Name=""Function for E"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for FT"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for FC"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for FC0"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for WD"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for EPS CP"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for GF"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function for EPS T"" />");
            sb.AppendLine(@"      </ConcreteMaterial>");
            // The reinforcement material has the same layout as the concrete one: a Generator with
            // its own parameters, one SubGenerator, and then the material parameters.
            sb.AppendLine(@"      <ReinforcementMaterial Id=""2"" Name=""Reinforcement"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FFFFFF00"">");
            sb.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            sb.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            sb.AppendLine(@"          <RealParameter Name=""Young's modulus E_s"" Value=""200"" Unit=""GPa"" />");
            sb.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            sb.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            sb.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            sb.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            sb.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            sb.AppendLine(@"        </Generator>");
            sb.AppendLine(@"        <SubGenerators>");
            sb.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            sb.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            sb.AppendLine(@"          </SubGenerator>");
            sb.AppendLine(@"        </SubGenerators>");
            sb.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            sb.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            sb.AppendLine(@"        <RealParameter Name=""Young's modulus E_s"" Value=""200"" Unit=""GPa"" />");
            // Function="1" refers to AmFunction Id 1 in the Functions section further down. This
            // reference therefore points forward in the document.
            sb.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""1"" />");
            sb.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            sb.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            sb.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            sb.AppendLine(@"        <GeneratorParameter Name=""Generate parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            sb.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            sb.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Active in compresion"" Value=""True"" />");
            sb.AppendLine(@"        <EnumParameter Name=""Geometrical non-linearity"" Value=""Linear"" />");
            sb.AppendLine(@"      </ReinforcementMaterial>");
            // The interface material has only a Generator with no parameters of its own and no
            // SubGenerators.
            sb.AppendLine(@"      <InterfaceMaterial Id=""3"" Name=""Interface"" Flag=""1"" Prototype=""Interface"" IsModified=""False"" Color=""#FFFF0000"">");
            sb.AppendLine(@"        <Generator Name=""Main"" Prototype=""Interface"" IsModified=""False"" />");
            sb.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCInterface"" />");
            sb.AppendLine(@"        <RealParameter Name=""Normal stiffness K NN"" Value=""200000000"" Unit=""MN/m^2/m"" />");
            sb.AppendLine(@"        <RealParameter Name=""Tangential stiffness K TT"" Value=""200000000"" Unit=""MN/m^2/m"" />");
            sb.AppendLine(@"        <RealParameter Name=""Cohesion"" Value=""1"" Unit=""MPa"" />");
            sb.AppendLine(@"        <RealParameter Name=""Friction coeficient"" Value=""0.1"" />");
            sb.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.3"" Unit=""MPa"" />");
            sb.AppendLine(@"        <BoolParameter Name=""Elipse in tension"" Value=""True"" />");
            sb.AppendLine(@"        <BoolParameter Name=""User defined softening hardening"" Value=""False"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Tension soft hard function"" />");
            sb.AppendLine(@"        <FunctionParameter Name=""Cohesion soft hard function"" />");
            sb.AppendLine(@"        <RealParameter Name=""Min norm stiff K NN MIN"" Value=""200000"" Unit=""MN/m^2/m"" />");
            sb.AppendLine(@"        <RealParameter Name=""Min tang stiff K TT MIN"" Value=""200000"" Unit=""MN/m^2/m"" />");
            sb.AppendLine(@"        <EnumParameter Name=""Moving interface"" Value=""No"" />");
            sb.AppendLine(@"      </InterfaceMaterial>");
            // The spring material's stress-strain diagram refers to AmFunction Id 2, which is also
            // defined further down.
            sb.AppendLine(@"      <SpringMaterial Id=""4"" Name=""Spring"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFA52A2A"">");
            sb.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            sb.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            sb.AppendLine(@"        <EnumParameter Name=""Spring non-linearity"" Value=""NONLINEAR"" />");
            sb.AppendLine(@"        <RealParameter Name=""Initial stiffness K"" Value=""1000"" Unit=""MPa"" />");
            // Function 2 is the table "4_F_of_Eps_diagram" under Functions.
            sb.AppendLine(@"        <FunctionParameter Name=""Stress-strain diagram"" Function=""2"" />");
            sb.AppendLine(@"      </SpringMaterial>");
            sb.AppendLine(@"    </Materials>");
            // This BoundaryConditions element is not the one under UserSettings. That one defines
            // contact names and distances; this one holds the condition objects that end up in
            // DataCenter.Instance.AmConditions.
            sb.AppendLine(@"    <BoundaryConditions>");
            // Condition Id 1 is a beam-to-solid condition on curve 1 that names the 1d-2d contact
            // "Contact#". It belongs to load case 4, which also lists it.
            sb.AppendLine(@"      <AmFixed1dBeamToSolid Id=""1"" Name=""Fixed 1d beam to solid"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryId=""1"" SolidCondition=""False"" ContactName=""Contact#"" ConnectDisplacementX=""True"" ConnectDisplacementY=""True"" ConnectDisplacementZ=""True"" ConnectRotationX=""True"" ConnectRotationY=""True"" ConnectRotationZ=""True"" RotationArms=""1"" FixRotationVertically=""BottomTop"" FixRotationHorizontally=""LeftRight"" />");
            // Condition Id 2 is a fixed contact on curve 1 that names the fixed contact
            // "Contact#". The same name appears in both contact lists, and the condition's type
            // decides which list it refers to.
            sb.AppendLine(@"      <AmFixedContact Id=""2"" Name=""Fixed contact"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryId=""1"" TypeOfCondition=""Master"" ContactName=""Contact#"" ConnectX=""True"" ConnectY=""True"" ConnectZ=""True"" UseCurrentCoordinates=""False"" />");
            // Condition Id 3 is the only one that names "MyCo". The final assertion reads it back.
            sb.AppendLine(@"      <AmFixed1dBeamToSolid Id=""3"" Name=""Fixed 1d beam to solid (2)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryId=""2"" SolidCondition=""False"" ContactName=""MyCo"" ConnectDisplacementX=""True"" ConnectDisplacementY=""True"" ConnectDisplacementZ=""True"" ConnectRotationX=""True"" ConnectRotationY=""True"" ConnectRotationZ=""True"" RotationArms=""1"" FixRotationVertically=""BottomTop"" FixRotationHorizontally=""LeftRight"" />");
            sb.AppendLine(@"      <AmFixed1dBeamToSolid Id=""4"" Name=""Fixed 1d beam to solid (3)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryId=""3"" SolidCondition=""False"" ContactName=""Contact#"" ConnectDisplacementX=""True"" ConnectDisplacementY=""True"" ConnectDisplacementZ=""True"" ConnectRotationX=""True"" ConnectRotationY=""True"" ConnectRotationZ=""True"" RotationArms=""1"" FixRotationVertically=""BottomTop"" FixRotationHorizontally=""LeftRight"" />");
            sb.AppendLine(@"      <AmFixedContact Id=""5"" Name=""Fixed contact (2)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryId=""2"" TypeOfCondition=""Master"" ContactName=""Contact#"" ConnectX=""True"" ConnectY=""True"" ConnectZ=""True"" UseCurrentCoordinates=""False"" />");
            // Condition Id 6 is the only one that names "ssdf". It sits on curve 3, and the
            // assertion on AmConditions[6] reads it back.
            sb.AppendLine(@"      <AmFixedContact Id=""6"" Name=""Fixed contact (3)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Curve"" GeometryId=""3"" TypeOfCondition=""Master"" ContactName=""ssdf"" ConnectX=""True"" ConnectY=""True"" ConnectZ=""True"" UseCurrentCoordinates=""False"" />");
            sb.AppendLine(@"    </BoundaryConditions>");
            // Load cases 1 to 3 have no Conditions attribute, so load case 4 holds all six
            // conditions.
            sb.AppendLine(@"    <LoadCases>");
            sb.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            sb.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            sb.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            // Load case 4 lists all six conditions. Each condition also names LoadCase 4, so the
            // link is stored from both sides.
            sb.AppendLine(@"      <AmLoadCase Id=""4"" Name=""General"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""General"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""True"" Color=""#FFFFA500"" Conditions=""1, 2, 3, 4, 5, 6"" />");
            sb.AppendLine(@"    </LoadCases>");
            // The two solution parameter sets differ only in Id, Name and the SolutionMethod
            // attribute of General. All other child elements are identical.
            sb.AppendLine(@"    <SolutionParameters>");
            sb.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            sb.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            sb.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            sb.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            sb.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            sb.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            sb.AppendLine(@"      </AmParameters>");
            sb.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            sb.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            sb.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            sb.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            sb.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            sb.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            sb.AppendLine(@"      </AmParameters>");
            sb.AppendLine(@"    </SolutionParameters>");
            // Each function is a table. The semicolon-separated horizontal and vertical series are
            // paired by position, so both series in a function hold the same number of values,
            // three here.
            sb.AppendLine(@"    <Functions>");
            sb.AppendLine(@"      <AmFunction Id=""1"" Name=""2_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            // MustBeMonotone is True for this series, and its values rise: 0, then 0.00217…, then
            // 0.0225.
            sb.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine(@"      </AmFunction>");
            sb.AppendLine(@"      <AmFunction Id=""2"" Name=""4_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            // This horizontal series also rises (-37, 0, 2.17), which matches
            // MustBeMonotone="True". The vertical series has no Unit attribute, unlike the one in
            // function 1.
            sb.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            sb.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            sb.AppendLine(@"      </AmFunction>");
            sb.AppendLine(@"    </Functions>");
            // The layer lists only points 1 and 2 and curve 1. Points 3 to 5 and curves 2 and 3
            // also give Layer="1" themselves. Nothing here asserts layer membership.
            sb.AppendLine(@"    <Layers>");
            sb.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2"" Curves=""1"" />");
            sb.AppendLine(@"    </Layers>");
            sb.AppendLine(@"  </Data>");
            // The single scene's camera and viewport settings are read along with the rest of the
            // project but are not asserted.
            sb.AppendLine(@"  <Scenes>");
            sb.AppendLine(@"    <Scene Id=""1"">");
            // Both matrices have 16 entries, that is 4×4. RotationMatrix is written with no spaces
            // after the separators and ZoomInFrameMatrix with them.
            sb.AppendLine(@"      <Camera RotationMatrix=""1;0;0;0;0;-1;0;0;0;0;-1;0;0;0;0;1"" ZoomInFrameMatrix=""1; 0; 0; 0; 0; 1; 0; 0; 0; 0; 1; 0; 0; 0; 0; 1"" ZoomInFrameScale=""1"" HorizontalScrollPosition=""50"" VerticalScrollPosition=""50"" />");
            sb.AppendLine(@"      <ViewportSettings>");
            sb.AppendLine(@"        <Basic DisplayStyle=""Wireframe"" PredefinedProjection=""Top"" ShowAxes=""False"" ShowAxisCross=""True"" ShowLayers=""False"" ShowMonitors=""True"" ShowConditions=""True"" ShowBoundingBoxes=""False"" ShowShellBeamLCSs=""True"" ShowGrid=""True"" ShowGridAxes=""False"" LightsOn=""True"" LightPosition=""0, 0, 10, 0"" SelectedEntityColor=""#FFFF0000"" HighlightedEntityColor=""#FFFFCC00"" FrozenColor=""#FFC8C8C8"" FontSize=""7"" BackgroundColor=""#FFFFFFFF"" />");
            sb.AppendLine(@"        <Points Show=""True"" Size=""6"" Color=""#FF008B8B"" />");
            sb.AppendLine(@"        <Curves Show=""True"" Color=""#FF0094FF"" LineWidth=""1"" ShowDirections=""False"" ShowControlPolygons=""False"" ControlPolygonColor=""#FF808080"" />");
            sb.AppendLine(@"        <Surfaces Show=""True"" Color=""#FFADD8E6"" MeshColor=""#FF000000"" SelectionLineColor=""#FFA400E8"" SelectionLineWidth=""1"" ShowNormals=""False"" />");
            sb.AppendLine(@"        <Solids Show=""True"" Color=""#FF7FFFD4"" SelectionLineColor=""#FF36D1D1"" SelectionLineWidth=""1"" />");
            sb.AppendLine(@"        <Interfaces2d Show=""True"" Color=""#FF008000"" SelectionLineColor=""#FF008000"" SelectionLineWidth=""1"" />");
            sb.AppendLine(@"        <Interfaces3d Show=""True"" Color=""#FF008000"" SelectionLineColor=""#FF008000"" SelectionLineWidth=""1"" />");
            sb.AppendLine(@"        <ElementTypes Show=""True"" LineWidth=""2"" PointSize=""7"" BeamFrontSurfaceColor=""#FFD67FFF"" BeamTopSurfaceColor=""#FFA5FF7F"" />");
            sb.AppendLine(@"        <Materials LineWidth=""2"" PointSize=""7"" />");
            sb.AppendLine(@"        <FEMeshParams LineWidth=""2"" PointSize=""7"" />");
            sb.AppendLine(@"        <WorkingPlane OriginX=""0"" OriginY=""0"" OriginZ=""0"" NormalX=""0"" NormalY=""0"" NormalZ=""1"" LinesDistance=""0.1"" MajorLinesEveryMinorCount=""5"" LinesCount=""200"" />");
            sb.AppendLine(@"      </ViewportSettings>");
            sb.AppendLine(@"    </Scene>");
            sb.AppendLine(@"  </Scenes>");
            // The mesh generator options are part of the project document but are not asserted.
            sb.AppendLine(@"  <MeshGenerator SilentMode=""False"" SuppressWarnings=""False"" IncludeVirtualEntities=""False"" EnableCurvatureViolation=""False"" BoundaryConforming=""False"" DisableDefaultDesignation=""False"" DisableNodalSmoothing=""False"" DisableQuadAndHexa=""False"" EnableConvexityCheck=""False"" DefaultMeshSize=""0.05"" Weighting=""0"" MeshQualityReport=""1"" OnlyVisibleGeometry=""False"" />");
            // The layout places docked panes by ContentId. No assertion depends on it.
            sb.AppendLine(@"  <Layout>");
            sb.AppendLine(@"    <LayoutRoot>");
            sb.AppendLine(@"      <RootPanel Orientation=""Horizontal"">");
            sb.AppendLine(@"        <LayoutAnchorablePaneGroup Orientation=""Vertical"" DockWidth=""230"">");
            sb.AppendLine(@"          <LayoutAnchorablePane Name=""LeftPane"" DockWidth=""230"">");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Input data"" IsSelected=""True"" ContentId=""Elements"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 11:07:45"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh generator"" ContentId=""T3dGlobalOptions"" CanClose=""False"" />");
            sb.AppendLine(@"          </LayoutAnchorablePane>");
            sb.AppendLine(@"        </LayoutAnchorablePaneGroup>");
            sb.AppendLine(@"        <LayoutPanel Orientation=""Vertical"">");
            sb.AppendLine(@"          <LayoutDocumentPane>");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""View 1"" IsSelected=""True"" IsLastFocusedDocument=""True"" ContentId=""ModelView_1"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 11:11:17"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Debug"" ContentId=""DebugView"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 10:23:54"" />");
            sb.AppendLine(@"          </LayoutDocumentPane>");            
            sb.AppendLine(@"          <LayoutAnchorablePane Name=""BottomPane"" DockHeight=""250"">");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Boundary conditions table"" IsSelected=""True"" ContentId=""Collection"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 11:09:39"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh out"" ContentId=""T3dOut"" CanClose=""False"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh msg"" ContentId=""T3dMsg"" CanClose=""False"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh err"" ContentId=""T3dErr"" CanClose=""False"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Script history"" ContentId=""ScriptHistory"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 09:13:47"" />");
            sb.AppendLine(@"          </LayoutAnchorablePane>");
            sb.AppendLine(@"        </LayoutPanel>");
            sb.AppendLine(@"        <LayoutAnchorablePaneGroup Orientation=""Vertical"" DockWidth=""275"">");
            sb.AppendLine(@"          <LayoutAnchorablePane Name=""RightTopPane"" DockWidth=""275"" DockHeight=""3*"">");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Layers"" IsSelected=""True"" ContentId=""Layers"" FloatingLeft=""1753"" FloatingTop=""511"" FloatingWidth=""310"" FloatingHeight=""883"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 11:07:43"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Command Settings"" ContentId=""ActiveCommandSettings"" FloatingLeft=""1753"" FloatingTop=""511"" FloatingWidth=""310"" FloatingHeight=""883"" CanClose=""False"" LastActivationTimeStamp=""01/27/2022 11:07:43"" />");
            sb.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh settings"" ContentId=""FEMeshSettings"" FloatingLeft=""1755"" FloatingTop=""521"" FloatingWidth=""310"" FloatingHeight=""883"" CanClose=""False"" />");
            sb.AppendLine(@"          </LayoutAnchorablePane>");
            sb.AppendLine(@"        </LayoutAnchorablePaneGroup>");
            sb.AppendLine(@"      </RootPanel>");
            sb.AppendLine(@"      <TopSide />");
            sb.AppendLine(@"      <RightSide />");
            sb.AppendLine(@"      <LeftSide />");
            sb.AppendLine(@"      <BottomSide />");
            sb.AppendLine(@"      <FloatingWindows />");
            sb.AppendLine(@"      <Hidden />");
            sb.AppendLine(@"    </LayoutRoot>");
            sb.AppendLine(@"  </Layout>");
            // At this point the builder holds the whole document, which is passed unchanged to the
            // loader.
            sb.AppendLine(@"</Project>");

            // Loads the document into the global singletons DataCenter.Instance and
            // ProjectSettings.Instance. The assertions below read those singletons rather than a
            // returned object.
            DeserializeHelper.ProjectSettingsDSDeserialize(sb);

            // Five points are expected even though the layer lists only points 1 and 2. The count
            // comes from the Points section, not from layer membership.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 5);
            // Three LineSegment elements, so three curves.
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 3);
            // There are three fixed contacts (Ids 2, 5, 6) and three beam-to-solid conditions (Ids
            // 1, 3, 4), interleaved in the document. Counting by type checks that each element
            // name maps to its own condition class.
            Assert.AreEqual(DataCenter.Instance.AmConditions.OfType<AmFixedContact>().Count(), 3);
            Assert.AreEqual(DataCenter.Instance.AmConditions.OfType<AmFixed1dBeamToSolid>().Count(), 3);

            // The singleton holds the settings from the document just loaded, so it must be read
            // after the deserialize call.
            ProjectSettings projectSettings = ProjectSettings.Instance;

            // Like the other values in this block, this is read from the Project element inside
            // UserSettings and compared as an enum value held after loading.
            Assert.AreEqual(projectSettings.SpaceType, SpaceType.Atena2D);
            // The expected units system is not the literal UnitsBaseSystem text in the document
            // ("SI_MN_m_day"). This asserts the value the settings hold after loading, not the raw
            // attribute text.
            Assert.AreEqual(projectSettings.UnitsBaseSystem, "SI_MN_m_kton_day_°C");
            // Written fully qualified because AtenaStudio.Common is not among the using
            // directives. The imported AtenaStudio.Preprocessor.Common is a different namespace.
            Assert.AreEqual(projectSettings.AnalysisType, AtenaStudio.Common.AnalysisType.Dynamic);
            Assert.AreEqual(projectSettings.SaveScriptHistory, false);

            // These five assertions match the AutoSave attributes one by one: True, 1, 2, 31 and
            // False.
            Assert.AreEqual(projectSettings.AutoSaveEnabled, true);
            Assert.AreEqual(projectSettings.AutoSaveIntervalMinutes, 1);
            Assert.AreEqual(projectSettings.AutoSaveIntervalSeconds, 2);
            Assert.AreEqual(projectSettings.AutoSaveSnapshotsCount, 31);
            Assert.AreEqual(projectSettings.AutoSaveSendReport, false);

            // The exact comparison holds because the attribute text "0.03" and the literal 0.03
            // parse to the same double.
            Assert.AreEqual(projectSettings.CollapsingPointDiameter, 0.03);
            Assert.AreEqual(projectSettings.IsZoomInByForwardMouseWheeling, true);
            // The document stores SmoothingQuality="Raw".
            Assert.AreEqual(projectSettings.SmoothingQuality, SmoothingQuality.Raw);
            Assert.AreEqual(projectSettings.PointSizeUnderCursor, 3);
            Assert.AreEqual(projectSettings.SelectionSizeUnderCursor, 14);
            // OutlineMode="Offset" maps to CcOutlineMode.Offset. OutlineOffset and OutlineRatio
            // below are the numeric attributes from the same element.
            Assert.AreEqual(projectSettings.OutlineMode, CcOutlineMode.Offset);
            Assert.AreEqual(projectSettings.OutlineOffset, 0.2);
            Assert.AreEqual(projectSettings.OutlineRatio, 0.1);

            // The document writes "2E-05" while this compares against 0.00002 with exact equality.
            // That works because both texts denote the same nearest double. An expected value
            // computed by arithmetic would need a tolerance instead.
            Assert.AreEqual(projectSettings.AngleTolerance, 0.00002);
            Assert.AreEqual(projectSettings.CoordinateTolerance, 0.0004);
            Assert.AreEqual(projectSettings.PlanarityTolerance, 0.003);
            // Exact comparison again, based on "2E-12" and 0.000000000002 parsing to the same
            // double.
            Assert.AreEqual(projectSettings.ZeroTolerance, 0.000000000002);

            // Matches MaxItemsCount="40" from the UndoRedo element.
            Assert.AreEqual(projectSettings.UndoRedoMaxItemsCount, 40);

            // The unit attributes are kept as the literal strings "mm" and "cm". The distance
            // assertions below pass them back to the converter.
            Assert.AreEqual(projectSettings.AmFixedContactsUnit, "mm");
            Assert.AreEqual(projectSettings.AmFixed1d2dContactsUnit, "cm");

            // The expected distances go through the same converter with the unit that was loaded.
            // A change in the default unit therefore does not break the test, but a wrong unit
            // attribute does. If the default length unit is metres, 2 cm becomes 0.02 and 2.1 mm
            // becomes 0.0021.
            Assert.AreEqual(projectSettings.AmFixed1d2dContactsDistance, UnitsConverter.ConvertToDefaultUnits(projectSettings.AmFixed1d2dContactsUnit, 2.0));
            Assert.AreEqual(projectSettings.AmFixedContactsDistance, UnitsConverter.ConvertToDefaultUnits(projectSettings.AmFixedContactsUnit, 2.1));

            // The order of the list follows the element order in the document. Index 0 is the
            // first FixedContact element, index 1 the second.
            Assert.AreEqual(projectSettings.AmFixedContactNames.Count, 2);
            // "Contact#" appears in both the fixed-contact list and the 1d-2d list. The two lists
            // are kept apart, so the same name may exist once in each without clashing.
            Assert.AreEqual(projectSettings.AmFixedContactNames[0].Name, $"Contact#");
            // True here and False for "ssdf" below. If the loader read the same value for both
            // entries, one of the two assertions would fail.
            Assert.AreEqual(projectSettings.AmFixedContactNames[0].OnlyNearestNode, true);
            // Each FixedContact Distance is read in the group unit FixedContactsDistanceUnit
            // ("mm"), not in its own unit. For example, 200 is taken as 200 mm before conversion.
            Assert.AreEqual(projectSettings.AmFixedContactNames[0].Distance, UnitsConverter.ConvertToDefaultUnits(projectSettings.AmFixedContactsUnit, 200));
            Assert.AreEqual(projectSettings.AmFixedContactNames[1].Name, $"ssdf");
            // Matches OnlyNearestNode="False" on the second FixedContact element.
            Assert.AreEqual(projectSettings.AmFixedContactNames[1].OnlyNearestNode, false);
            Assert.AreEqual(projectSettings.AmFixedContactNames[1].Distance, UnitsConverter.ConvertToDefaultUnits(projectSettings.AmFixedContactsUnit, 100));

            // The 1d-2d list is filled only from Fixed1d2dContact elements. The two FixedContact
            // elements do not add to it, so the count is 2.
            Assert.AreEqual(projectSettings.AmFixed1d2dContactNames.Count, 2);
            Assert.AreEqual(projectSettings.AmFixed1d2dContactNames[0].Name, $"Contact#");
            // 1d-2d contact distances use the separate Fixed1d2dContactsDistanceUnit ("cm"). The
            // value 1 means 1 cm, so the two contact groups must not share a unit.
            Assert.AreEqual(projectSettings.AmFixed1d2dContactNames[0].Distance, UnitsConverter.ConvertToDefaultUnits(projectSettings.AmFixed1d2dContactsUnit, 1.0));
            Assert.AreEqual(projectSettings.AmFixed1d2dContactNames[1].Name, $"MyCo");
            // 1.1 is taken as 1.1 cm before conversion. With metres as the default unit, for
            // example, this would be 0.011.
            Assert.AreEqual(projectSettings.AmFixed1d2dContactNames[1].Distance, UnitsConverter.ConvertToDefaultUnits(projectSettings.AmFixed1d2dContactsUnit, 1.1));

            // AmConditions is indexed here with the condition Id from the document. Id 6 is "Fixed
            // contact (3)", whose ContactName is "ssdf". There are only six conditions, so a
            // zero-based position 6 could not exist, which means the lookup is by Id. Renumbering
            // the conditions in the XML changes which entry this reads.
            Assert.AreEqual((DataCenter.Instance.AmConditions[6] as AmFixedContact).ContactName, $"ssdf");
            // Id 3 is "Fixed 1d beam to solid (2)", the only beam-to-solid condition that names
            // the 1d-2d contact "MyCo". Together with the line above, this checks that conditions
            // keep their link to contact names defined in the settings section.
            Assert.AreEqual((DataCenter.Instance.AmConditions[3] as AmFixed1dBeamToSolid).ContactName, $"MyCo");
        }

        /// <summary>
        /// Each analysis type the project and application settings pages offer can be chosen: its
        /// units list is built and holds the default units that choice sets.
        /// </summary>
        [TestMethod]
        public void SettingsAnalysisTypes_HaveUnitsBaseSystem()
        {
            // The view model is created directly, without loading a project. The constructor
            // argument is false here and true for the application page below.
            var projectPage = new ProjectGeneralUSViewModel(false);
            // The loop covers only the types this page offers. If AvailableAnalysisTypes were
            // empty, no assertion would run.
            foreach (var analysisType in projectPage.AvailableAnalysisTypes)
            {
                // Setting the analysis type must leave UnitsBaseSystem set to a value found in
                // AvailableUnitsBaseSystems. The next line checks that pairing right after each
                // change.
                projectPage.AnalysisType = analysisType;
                // The analysis type's name is the failure message, so a failing run shows which
                // type gave a units system missing from the list.
                CollectionAssert.Contains(projectPage.AvailableUnitsBaseSystems, projectPage.UnitsBaseSystem, analysisType.ToString());
            }

            // The application-wide settings page goes through the same check. Its list of analysis
            // types and units systems may differ from the project page's.
            var applicationPage = new ApplicationGeneralUSViewModel(true);
            foreach (var analysisType in applicationPage.AvailableAnalysisTypes)
            {
                // The previous iteration's units choice is still on the page when the type
                // changes. The assertion therefore also covers switching from one analysis type to
                // the next.
                applicationPage.AnalysisType = analysisType;
                // The same membership check as for the project page, again labelled with the
                // analysis type's name.
                CollectionAssert.Contains(applicationPage.AvailableUnitsBaseSystems, applicationPage.UnitsBaseSystem, analysisType.ToString());
            }
        }
    }
}
