/*
 * An MSTest test that builds a small 2D project as XML text, hands it to a shared deserialization
 * helper, and then checks that the one 2D interface element type it defines is read back with its
 * attributes and links intact. Shared setup goes through CommonUnitTestsClass: once per class,
 * then before and after each test. ActiveState.Deserializing is raised before each per-test
 * initialization. The XML links points, curves, surfaces, the interface, the element type, the
 * materials and the layer only by numeric Id. The assertions therefore fetch objects from
 * DataCenter by those Ids and compare references in both directions.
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
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
  [TestClass]
  public class DeserializeInterfaceType
  {
    /// <summary>
    /// Backing field for TestContext, which the MSTest runner assigns before each test runs.
    /// </summary>
    private TestContext testContextInstance;

    /// <summary>
    /// MSTest builds a fresh instance through this parameterless constructor for every test method,
    /// so instance fields never carry state from one test to the next.
    /// </summary>
    public DeserializeInterfaceType()
    {
    }

    /// <summary>
    /// Exposed so MSTest can inject the per-test context; nothing in this class reads it.
    /// </summary>
    public TestContext TestContext
    {
      get
      {
        return testContextInstance;
      }
      set
      {
        testContextInstance = value;
      }
    }

    /// <summary>
    /// MSTest requires a ClassInitialize method to be static and to take a TestContext; it runs
    /// once before the first test of the class.
    /// </summary>
    [ClassInitialize]
    public static void TestClassInitialize(TestContext testContext)
    {
      // The TestContext argument is not passed on; only the shared class-level setup runs.
      CommonUnitTestsClass.TestClassInitialize();
    }

    /// <summary>
    /// Runs after every test method, including one whose assertions failed, as long as
    /// TestInitialize completed.
    /// </summary>
    [TestCleanup()]
    public void TestCleanup()
    {
      CommonUnitTestsClass.TestCleanup();
    }

    [TestInitialize()]
    public void TestInitialize()
    {
      // Set before the common initialization so that initialization already sees the deserializing
      // state; nothing in this class clears it again.
      ActiveState.Deserializing = true;
      CommonUnitTestsClass.TestInitialize(false);
    }

    [TestMethod]
    public void DeserializeInterface2dType()
    {
      // The XML mirrors a saved project: geometry first, then element types, materials, load
      // cases, solution parameters and layers, all cross-linked by Id.
      StringBuilder dataString = new StringBuilder();
      dataString.AppendLine("<Data>");
      dataString.AppendLine("    <Geometry>");
      dataString.AppendLine("      <Points>");
      // Each point lists the Ids of the curves that use it: points 1 and 2 end arcs 1 and 2, and
      // points 3 and 4 end arcs 3 and 4; Z is 0 throughout.
      dataString.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -2.9, 0\" Curves=\"1, 2\" />");
      dataString.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, -0.3, 0\" Curves=\"1, 2\" />");
      dataString.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.3, -2.1, 0\" Curves=\"3, 4\" />");
      dataString.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"-1, -0.2, 0\" Curves=\"3, 4\" />");
      dataString.AppendLine("      </Points>");
      dataString.AppendLine("      <Curves>");
      // S and E are point Ids, so arc 1 runs from point 1 to point 2 and arc 2 back from 2 to 1,
      // closing a loop. The plane's XAxis points from Origin to the start point: (1.2-1.92,
      // -2.9+1.68) = (-0.72, -1.22), whose length √2.0068 ≈ 1.4166 is Radius, and dividing by it
      // gives (-0.508, -0.861).
      dataString.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"1.41661568535718\" Domain=\"0, 2.38057989936506\">");
      dataString.AppendLine("          <Plane Origin=\"1.92, -1.68, 0\" XAxis=\"-0.508253584541146, -0.861207462694719, 0\" YAxis=\"-0.861207462694719, 0.508253584541146, 0\" />");
      dataString.AppendLine("        </CircularArc>");
      dataString.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"1.4346679292657\" Domain=\"0, 3.96323199244102\">");
      dataString.AppendLine("          <Plane Origin=\"1.96628787878788, -1.68712121212121, 0\" XAxis=\"-0.255311958479028, 0.966858730041573, 0\" YAxis=\"0.966858730041573, 0.255311958479028, 0\" />");
      dataString.AppendLine("        </CircularArc>");
      dataString.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2\" Radius=\"1.21678081656293\" Domain=\"0, 1.96558744649466\">");
      dataString.AppendLine("          <Plane Origin=\"-1.28333333333333, -1.38333333333333, 0\" XAxis=\"0.808143356591516, -0.588985836159918, 0\" YAxis=\"0.588985836159918, 0.808143356591516, 0\" />");
      dataString.AppendLine("        </CircularArc>");
      dataString.AppendLine("        <CircularArc Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"3\" Surfaces=\"2\" Radius=\"1.28990325819903\" Domain=\"0, 4.47817149125096\">");
      dataString.AppendLine("          <Plane Origin=\"-1.4, -1.42631578947368, 0\" XAxis=\"0.310100774967018, 0.950703691675201, 0\" YAxis=\"-0.950703691675201, 0.310100774967018, 0\" />");
      dataString.AppendLine("        </CircularArc>");
      dataString.AppendLine("      </Curves>");
      dataString.AppendLine("      <Surfaces>");
      // Each surface's OuterBoundaryEdges names the two arcs that close its loop, matching the
      // Surfaces back-reference on those arcs.
      dataString.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" />");
      dataString.AppendLine("        <PlanarSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 4\" />");
      dataString.AppendLine("      </Surfaces>");
      dataString.AppendLine("      <Interfaces2d>");
      // ElementType="1" ties this interface to the Interface2DType below, whose Interfaces2d="1"
      // points back; the test asserts both directions.
      dataString.AppendLine("        <Interface2d Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" Curves=\"1-1, 3-1\" />");
      dataString.AppendLine("      </Interfaces2d>");
      dataString.AppendLine("    </Geometry>");
      dataString.AppendLine("    <ElementTypes>");
      // Material="2" selects the second InterfaceMaterial, which lists ElementTypes="1" in return.
      // Color, Linearity and the four boolean flags are each checked one by one after loading.
      dataString.AppendLine("      <Interface2DType Id=\"1\" Name=\"MyInterface\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FF808080\" Interfaces2d=\"1\" Material=\"2\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"False\" FEMeshQuadratic=\"True\">");
      dataString.AppendLine("        <Geometry2D>");
      // The thickness is given in cm. The assertion at the end converts 10.2 with the same unit
      // converter instead of comparing it to 10.2 directly.
      dataString.AppendLine("          <Thickness Value=\"10.2\" Unit=\"cm\" />");
      dataString.AppendLine("        </Geometry2D>");
      dataString.AppendLine("      </Interface2DType>");
      dataString.AppendLine("    </ElementTypes>");
      dataString.AppendLine("    <Materials>");
      // Material 1 has the same parameters as material 2 but a different color and no
      // ElementTypes. The element type can therefore only reach the expected object through a
      // lookup of Id 2.
      dataString.AppendLine("      <InterfaceMaterial Id=\"1\" Name=\"Interface\" Flag=\"1\" Prototype=\"Interface\" IsModified=\"False\" Color=\"#FF808080\">");
      dataString.AppendLine("        <Generator Name=\"Main\" Prototype=\"Interface\" IsModified=\"False\" />");
      dataString.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCInterface\" />");
      dataString.AppendLine("        <RealParameter Name=\"Normal_Stiffness-K_NN\" Value=\"200000000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <RealParameter Name=\"Tangential_Stiffness-K_TT\" Value=\"200000000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <RealParameter Name=\"Cohesion\" Value=\"1\" Unit=\"MPa\" />");
      dataString.AppendLine("        <RealParameter Name=\"Friction_Coeficient\" Value=\"0.1\" />");
      dataString.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.3\" Unit=\"MPa\" />");
      dataString.AppendLine("        <BoolParameter Name=\"Elipse_in_tension\" Value=\"True\" />");
      dataString.AppendLine("        <BoolParameter Name=\"User_Defined_Softening_Hardening\" Value=\"False\" />");
      dataString.AppendLine("        <FunctionParameter Name=\"Tension_Soft_Hard_Function\" />");
      dataString.AppendLine("        <FunctionParameter Name=\"Cohesion_Soft_Hard_Function\" />");
      dataString.AppendLine("        <RealParameter Name=\"Min_Norm_Stiff-K_NN_MIN\" Value=\"200000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <RealParameter Name=\"Min_Tang_Stiff-K_TT_MIN\" Value=\"200000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <EnumParameter Name=\"Moving_interface\" Value=\"No\" />");
      dataString.AppendLine("      </InterfaceMaterial>");
      // The only material that back-references element type 1; checked through
      // Materials[2].ElementTypes.
      dataString.AppendLine("      <InterfaceMaterial Id=\"2\" Name=\"Interface (2)\" Flag=\"1\" Prototype=\"Interface\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
      dataString.AppendLine("        <Generator Name=\"Main\" Prototype=\"Interface\" IsModified=\"False\" />");
      dataString.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCInterface\" />");
      dataString.AppendLine("        <RealParameter Name=\"Normal_Stiffness-K_NN\" Value=\"200000000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <RealParameter Name=\"Tangential_Stiffness-K_TT\" Value=\"200000000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <RealParameter Name=\"Cohesion\" Value=\"1\" Unit=\"MPa\" />");
      dataString.AppendLine("        <RealParameter Name=\"Friction_Coeficient\" Value=\"0.1\" />");
      dataString.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.3\" Unit=\"MPa\" />");
      dataString.AppendLine("        <BoolParameter Name=\"Elipse_in_tension\" Value=\"True\" />");
      dataString.AppendLine("        <BoolParameter Name=\"User_Defined_Softening_Hardening\" Value=\"False\" />");
      dataString.AppendLine("        <FunctionParameter Name=\"Tension_Soft_Hard_Function\" />");
      dataString.AppendLine("        <FunctionParameter Name=\"Cohesion_Soft_Hard_Function\" />");
      dataString.AppendLine("        <RealParameter Name=\"Min_Norm_Stiff-K_NN_MIN\" Value=\"200000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <RealParameter Name=\"Min_Tang_Stiff-K_TT_MIN\" Value=\"200000\" Unit=\"MN/m^2/m\" />");
      dataString.AppendLine("        <EnumParameter Name=\"Moving_interface\" Value=\"No\" />");
      dataString.AppendLine("      </InterfaceMaterial>");

      dataString.AppendLine("    </Materials>");
      dataString.AppendLine("    <LoadCases>");
      // The load cases and solution parameters are not asserted on, but they are part of the
      // document that goes through the helper.
      dataString.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
      dataString.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
      dataString.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
      dataString.AppendLine("    </LoadCases>");
      dataString.AppendLine("    <SolutionParameters>");
      dataString.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
      dataString.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
      dataString.AppendLine("      </AmParameters>");
      dataString.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
      dataString.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
      dataString.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
      dataString.AppendLine("      </AmParameters>");
      dataString.AppendLine("    </SolutionParameters>");
      dataString.AppendLine("    <Layers>");
      // The layer lists every point, curve, surface and interface by Id, matching the Layer="1"
      // each of those objects carries.
      dataString.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3, 4\" Surfaces=\"1, 2\" Interfaces2d=\"1\" />");
      dataString.AppendLine("    </Layers>");
      dataString.AppendLine("  </Data>");
      // Set before the helper is called, so the data is read with a static 2D project configured.
      ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
      ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
      // The assertions inspect whatever state DataCenter holds once this helper and the geometry
      // check return.
      DeserializeHelper.DeserializeSerializeDeserialize(dataString);
      DeserializeHelper.CheckGeometryValidity();

      // The count must be exactly 1 for the [0] access on the next line to pick the type defined
      // above.
      Assert.AreEqual(DataCenter.Instance.ElementTypes.Interface2DTypes.Count, 1);
      Interface2DType interface2DType = DataCenter.Instance.ElementTypes.Interface2DTypes[0];
      Assert.AreEqual(interface2DType.Name, "MyInterface");
      Assert.AreEqual(interface2DType.IsVisible, true);
      Assert.AreEqual(interface2DType.AutomaticName, false);
      // The expected color is parsed with the same ParserHelper call and the same string as in the
      // XML, so the comparison runs on one parse path.
      Color color;
      ParserHelper.TryParse("#FF808080", out color, MessageDisplayType.Box);
      Assert.AreEqual(interface2DType.Color, color);
      Assert.AreEqual(interface2DType.Interfaces2d.Count(), 1);
      // Interface2DTypes is read by list position [0], whereas GmInterfaces2d[1] and Materials[2]
      // are indexed with the XML Id values.
      Assert.AreEqual(interface2DType.Interfaces2d.ElementAt(0), DataCenter.Instance.GmInterfaces2d[1]);
      // Checks the reverse link, from the geometric interface back to its element type, so
      // one-sided wiring fails the test.
      Assert.AreEqual(DataCenter.Instance.GmInterfaces2d[1].ElementType, interface2DType);
      Assert.AreEqual(interface2DType.Material, DataCenter.Instance.Materials[2]);
      // First() throws if the material's ElementTypes is empty, which also fails the test when the
      // back-link is missing.
      Assert.AreEqual(DataCenter.Instance.Materials[2].ElementTypes.First(), interface2DType);
      Assert.AreEqual(interface2DType.Linearity, GeometricalLinearity.Nonlinear);
      Assert.AreEqual(interface2DType.IgnoreNegativeJacobian, true);
      Assert.AreEqual(interface2DType.IgnoreElementTypeException, true);
      Assert.AreEqual(interface2DType.FEMeshStructured, false);
      Assert.AreEqual(interface2DType.FEMeshQuadratic, true);
      // With the as cast, a geometry of another type yields null, and the next line then throws
      // NullReferenceException instead of failing an assertion.
      Geometry2D geometry2D = interface2DType.Geometry as Geometry2D;
      Assert.AreEqual(geometry2D.GeometryType, ElementGeometryType.Geometry2D);
      Assert.AreEqual(geometry2D.ThicknessUnit, "cm");
      // Thickness is stored after conversion from ThicknessUnit, so the expected value is 10.2
      // passed through ConvertToDefaultUnits with "cm".
      Assert.AreEqual(geometry2D.Thickness, UnitsConverter.ConvertToDefaultUnits(geometry2D.ThicknessUnit, 10.2));
    }
  }
}
