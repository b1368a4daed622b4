/*
 * Checks that eight AmLoadForce conditions come back correctly after their project XML is loaded.
 * The test writes a small project document into a StringBuilder: one planar surface bounded by two
 * arcs, eight load-force conditions on that surface or on the arcs, the load cases they belong to,
 * solver parameters and a layer. After setting the analysis type, it passes the text to
 * DeserializeHelper, checks the geometry, and then reads each condition back from the DataCenter
 * singleton by Id. The assertions cover the link between each condition and its geometry in both
 * directions, the coordinate system, the active axes and the unit strings. They also require each
 * numeric value to equal its XML number passed through UnitsConverter.ConvertToDefaultUnits with
 * the stored unit.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Gid;
using AtenaStudio.Preprocessor.Ifc;
using AtenaStudio.Preprocessor.Iges;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
  public partial class DeserializeAmConditions
  {
    /// <summary>
    /// The eight conditions cover GlobalConstant, GlobalLinear with the calculator off and on,
    /// Local on a curve and on a surface, LocalLinear on a surface and on a curve, and Projection.
    /// </summary>
    [TestMethod]
    public void DeserializeAmLoadForces()
    {
      StringBuilder sb = new StringBuilder();
      // Entities refer to one another only by numeric Id, so each cross-reference below has to
      // agree from both sides: geometry lists its conditions, and each condition names its
      // geometry and load case.
      sb.AppendLine("<Data>");
      sb.AppendLine("    <Geometry>");
      sb.AppendLine("      <Points>");
      // Both points list curves 1 and 2 because each arc starts at one point and ends at the
      // other, as its S and E attributes show.
      sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.3, -0.7, 0\" Curves=\"1, 2\" />");
      sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, -0.4, 0\" Curves=\"1, 2\" />");
      sb.AppendLine("      </Points>");
      sb.AppendLine("      <Curves>");
      // Arc 1 runs from point 1 (S) to point 2 (E). Its Conditions list holds only 4, the single
      // load force whose SubjectType is Curve with GeometryIds 1.
      sb.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"0.961556985692837\" Domain=\"0, 4.44374609647875\">");
      sb.AppendLine("          <Plane Origin=\"0.435714285714286, -1.12142857142857, 0\" XAxis=\"0.898839826599528, 0.438277270821258, 0\" YAxis=\"0.438277270821258, -0.898839826599528, 0\" />");
      sb.AppendLine("        </CircularArc>");
      // Arc 2 runs back from point 2 to point 1, which closes the loop. It carries conditions 7
      // and 8, the two curve loads with GeometryIds 2.
      sb.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Conditions=\"7, 8\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"0.806225774829855\" Domain=\"0, 3.78509376238308\">");
      sb.AppendLine("          <Plane Origin=\"0.5, -0.8, 0\" XAxis=\"-0.868243142124459, 0.496138938356834, 0\" YAxis=\"-0.496138938356834, -0.868243142124459, 0\" />");
      sb.AppendLine("        </CircularArc>");
      sb.AppendLine("      </Curves>");
      sb.AppendLine("      <Surfaces>");
      // The surface is bounded by arcs 1 and 2 and lists conditions 1, 2, 3, 5 and 6, which are
      // exactly the surface loads with GeometryIds 1. Condition 4 is missing here because it sits
      // on arc 1 instead.
      sb.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Conditions=\"1, 2, 3, 5, 6\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" />");
      sb.AppendLine("      </Surfaces>");
      sb.AppendLine("    </Geometry>");
      sb.AppendLine("    <BoundaryConditions>");
      // Condition 1 uses constant global components. Each axis has its own F value and unit
      // string, and the three units differ here (Pa, N/m^2, kPa), so each component is converted
      // separately.
      sb.AppendLine("      <AmLoadForce Id=\"1\" Name=\"Load force\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"GlobalConstant\" ActivateX=\"True\" FX=\"100.1\" UnitX=\"Pa\" ActivateY=\"True\" FY=\"200.2\" UnitY=\"N/m^2\" ActivateZ=\"True\" FZ=\"300.3\" UnitZ=\"kPa\" />");
      // Condition 2 is GlobalLinear with the calculator off. Each axis carries three coefficients,
      // F1 to F3, plus F, all in that axis's unit, and CoordinateUnits names a length unit as
      // text.
      sb.AppendLine("      <AmLoadForce Id=\"2\" Name=\"Load force (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"GlobalLinear\" ActivateCalculator=\"False\" ActivateX=\"True\" F1X=\"0.001\" F2X=\"0.002\" F3X=\"0.003\" FX=\"0.004\" UnitX=\"MN/m^2\" ActivateY=\"True\" F1Y=\"0.011\" F2Y=\"0.022\" F3Y=\"0.033\" FY=\"0.044\" UnitY=\"MPa\" ActivateZ=\"True\" F1Z=\"0.000111\" F2Z=\"0.000222\" F3Z=\"0.000333\" FZ=\"0.000444\" UnitZ=\"GPa\" CoordinateUnits=\"dm\" />");
      // Condition 3 is GlobalLinear with the calculator on. Instead of coefficients it gives two
      // points, A and B, in PointUnit and a value at each point in ValueAtPointUnit. The per-axis
      // units are present, but no FX, FY or FZ numbers are.
      sb.AppendLine("      <AmLoadForce Id=\"3\" Name=\"Load force (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"GlobalLinear\" ActivateCalculator=\"True\" PointUnit=\"m\" ValueAtPointUnit=\"MN/m\" AXPoint=\"0.2\" AYPoint=\"0.3\" AZPoint=\"0.4\" BXPoint=\"1.2\" BYPoint=\"1.4\" BZPoint=\"1.6\" AXValue=\"0.1\" AYValue=\"0.2\" AZValue=\"0.3\" BXValue=\"0.24\" BYValue=\"0.25\" BZValue=\"0.26\" ActivateX=\"True\" UnitX=\"kN/m^2\" ActivateY=\"True\" UnitY=\"kN/m^2\" ActivateZ=\"True\" UnitZ=\"kN/m^2\" CoordinateUnits=\"cm\" />");
      // Condition 4 activates only Y, so X and Z have neither a value nor a unit attribute; this
      // shows that inactive axes may leave them out.
      sb.AppendLine("      <AmLoadForce Id=\"4\" Name=\"Load force (4)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Curve\" GeometryIds=\"1\" CoordinateSystem=\"Local\" ActivateX=\"False\" ActivateY=\"True\" FY=\"0.0011\" UnitY=\"MN/m\" ActivateZ=\"False\" />");
      // Condition 5 is the surface counterpart of condition 4, with only Z active.
      sb.AppendLine("      <AmLoadForce Id=\"5\" Name=\"Load force (5)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"Local\" ActivateX=\"False\" ActivateY=\"False\" ActivateZ=\"True\" FZ=\"0.001\" UnitZ=\"MPa\" />");
      // Condition 6 is LocalLinear with calculator input given in inches. Only Z is active, yet
      // all A and B points and values are still supplied for all three axes.
      sb.AppendLine("      <AmLoadForce Id=\"6\" Name=\"Load force (6)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"LocalLinear\" ActivateCalculator=\"True\" PointUnit=\"in\" ValueAtPointUnit=\"MN/m\" AXPoint=\"43.3070866141732\" AYPoint=\"43.3070866141732\" AZPoint=\"43.3070866141732\" BXPoint=\"3.93700787401575\" BYPoint=\"7.8740157480315\" BZPoint=\"11.8110236220472\" AXValue=\"39370.0787401575\" AYValue=\"39370.0787401575\" AZValue=\"39370.0787401575\" BXValue=\"78740.157480315\" BYValue=\"78740.157480315\" BZValue=\"86614.1732283465\" ActivateX=\"False\" ActivateY=\"False\" ActivateZ=\"True\" UnitZ=\"kN/m^2\" CoordinateUnits=\"cm\" />");
      // Condition 7 applies calculator input in millimetres to arc 2, with only Y active. Its A
      // and B values are large whole numbers in MN/m.
      sb.AppendLine("      <AmLoadForce Id=\"7\" Name=\"Load force (7)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Curve\" GeometryIds=\"2\" CoordinateSystem=\"LocalLinear\" ActivateCalculator=\"True\" PointUnit=\"mm\" ValueAtPointUnit=\"MN/m\" AXPoint=\"1000\" AYPoint=\"1000\" AZPoint=\"1000\" BXPoint=\"4000\" BYPoint=\"5000\" BZPoint=\"6000\" AXValue=\"1000000\" AYValue=\"1000000\" AZValue=\"1000000\" BXValue=\"2000000\" BYValue=\"4000000\" BZValue=\"2000000\" ActivateX=\"False\" ActivateY=\"True\" UnitY=\"kN/m\" ActivateZ=\"False\" CoordinateUnits=\"mm\" />");
      // Condition 8 writes FZ in exponent form, 3E-06, and the assertion later compares it against
      // 0.000003, which is the same double. The reader therefore has to parse exponent notation.
      sb.AppendLine("      <AmLoadForce Id=\"8\" Name=\"Load force (8)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"3\" SubjectType=\"Curve\" GeometryIds=\"2\" CoordinateSystem=\"Projection\" ActivateX=\"True\" FX=\"0.001\" UnitX=\"MN/m\" ActivateY=\"True\" FY=\"0.002\" UnitY=\"kN/mm\" ActivateZ=\"True\" FZ=\"3E-06\" UnitZ=\"MN/mm\" />");
      sb.AppendLine("    </BoundaryConditions>");
      sb.AppendLine("    <LoadCases>");
      // Every load force names LoadCase 3, and case 3 lists conditions 1 through 8 in return.
      // Cases 1 and 2 have no Conditions attribute because none of these loads belongs to them.
      sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
      sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
      sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" Conditions=\"1, 2, 3, 4, 5, 6, 7, 8\" />");
      sb.AppendLine("    </LoadCases>");
      sb.AppendLine("    <SolutionParameters>");
      // The two solver parameter sets, with their General and ArcLength children, are part of the
      // document, but no assertion below reads them.
      sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
      sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
      sb.AppendLine("      </AmParameters>");
      sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
      sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
      sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
      sb.AppendLine("      </AmParameters>");
      sb.AppendLine("    </SolutionParameters>");
      sb.AppendLine("    <Layers>");
      // The single layer lists the same points, curves and surface that carry Layer="1", so layer
      // membership matches from both sides.
      sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2\" Curves=\"1, 2\" Surfaces=\"1\" Color=\"#FF008000\" />");
      sb.AppendLine("    </Layers>");
      sb.AppendLine("  </Data>");

      // The analysis type is set on the shared settings object before the helper runs, so any
      // reading that depends on it sees Static.
      ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
      // The helper receives the whole builder. Everything asserted afterwards is read from
      // DataCenter.Instance, so the helper must leave the loaded model there, keyed by the Ids
      // used in the XML.
      DeserializeHelper.DeserializeSerializeDeserialize(sb);
      // Geometry is checked before any condition, so a broken surface or arc loop fails here
      // rather than inside a load assertion.
      DeserializeHelper.CheckGeometryValidity();

      // AmConditions is indexed by Id. If entry 1 were not an AmLoadForce, the as-cast would give
      // null and the next line would throw instead of failing an assertion.
      AmLoadForce loadForce = DataCenter.Instance.AmConditions[1] as AmLoadForce;
      Assert.AreEqual(ConditionSubject.Surface, loadForce.SubjectType);
      // The link is checked both ways: the condition's AssignedGeometry starts with surface 1, and
      // surface 1's own AmConditions contains the condition, matching the surface's Conditions
      // attribute in the XML.
      Assert.AreEqual(DataCenter.Instance.GmSurfaces[1], loadForce.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Contains(loadForce));
      Assert.AreEqual(BcCoordinateSystem.GlobalConstant, loadForce.CoordinateSystem);
      Assert.AreEqual(true, loadForce.ActivateForceX);
      Assert.AreEqual(true, loadForce.ActivateForceY);
      Assert.AreEqual(true, loadForce.ActivateForceZ);
      // Unit strings are kept exactly as written, so Pa and N/m^2 stay distinct spellings even
      // though both name pressures.
      Assert.AreEqual("Pa", loadForce.FXUnit);
      Assert.AreEqual("N/m^2", loadForce.FYUnit);
      Assert.AreEqual("kPa", loadForce.FZUnit);
      // Assert.AreEqual on doubles compares exactly, so the stored value must equal
      // ConvertToDefaultUnits applied to the XML number with the stored unit. For example, ForceX
      // must be exactly 100.1 converted from Pa, not merely close to it.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce.FXUnit, 100.1), loadForce.ForceX);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce.FYUnit, 200.2), loadForce.ForceY);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce.FZUnit, 300.3), loadForce.ForceZ);

      // From here on, each condition is cast with the fully qualified name. Because the
      // unqualified AmLoadForce above compiles with this namespace imported, both names refer to
      // the same type.
      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce2 = DataCenter.Instance.AmConditions[2] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      Assert.AreEqual(ConditionSubject.Surface, loadForce2.SubjectType);
      Assert.AreEqual(DataCenter.Instance.GmSurfaces[1], loadForce2.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Contains(loadForce2));
      Assert.AreEqual(BcCoordinateSystem.GlobalLinear, loadForce2.CoordinateSystem);
      Assert.AreEqual(false, loadForce2.ActivateCalculator);
      Assert.AreEqual(true, loadForce2.ActivateForceX);
      Assert.AreEqual(true, loadForce2.ActivateForceY);
      Assert.AreEqual(true, loadForce2.ActivateForceZ);
      Assert.AreEqual("MN/m^2", loadForce2.FXUnit);
      Assert.AreEqual("MPa", loadForce2.FYUnit);
      Assert.AreEqual("GPa", loadForce2.FZUnit);
      // All three coefficients of an axis are converted with that axis's unit, so F1X, F2X and F3X
      // use FXUnit (MN/m^2), just as ForceX does.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FXUnit, 0.004), loadForce2.ForceX);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FXUnit, 0.001), loadForce2.F1XCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FXUnit, 0.002), loadForce2.F2XCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FXUnit, 0.003), loadForce2.F3XCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FYUnit, 0.044), loadForce2.ForceY);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FYUnit, 0.011), loadForce2.F1YCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FYUnit, 0.022), loadForce2.F2YCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FYUnit, 0.033), loadForce2.F3YCoefficient);
      // Z uses GPa with very small raw numbers such as 0.000444, and the comparison still requires
      // exact equality after conversion.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FZUnit, 0.000444), loadForce2.ForceZ);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FZUnit, 0.000111), loadForce2.F1ZCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FZUnit, 0.000222), loadForce2.F2ZCoefficient);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce2.FZUnit, 0.000333), loadForce2.F3ZCoefficient);
      // CoordinateUnits is compared as the raw string "dm"; no conversion is applied to it.
      Assert.AreEqual(loadForce2.CoordinateUnits, "dm");

      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce3 = DataCenter.Instance.AmConditions[3] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      Assert.AreEqual(ConditionSubject.Surface, loadForce3.SubjectType);
      Assert.AreEqual(DataCenter.Instance.GmSurfaces[1], loadForce3.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Contains(loadForce3));
      Assert.AreEqual(BcCoordinateSystem.GlobalLinear, loadForce3.CoordinateSystem);
      // With the calculator on, the test checks points and values but not ForceX, ForceY or
      // ForceZ, since the XML gave none.
      Assert.AreEqual(true, loadForce3.ActivateCalculator);
      Assert.AreEqual(true, loadForce3.ActivateForceX);
      Assert.AreEqual(true, loadForce3.ActivateForceY);
      Assert.AreEqual(true, loadForce3.ActivateForceZ);
      // Point coordinates and point values each have their own unit, separate from the axis units
      // FXUnit to FZUnit.
      Assert.AreEqual(loadForce3.PointUnit, "m");
      Assert.AreEqual(loadForce3.ValueAtPointUnit, "MN/m");
      Assert.AreEqual("kN/m^2", loadForce3.FXUnit);
      Assert.AreEqual("kN/m^2", loadForce3.FYUnit);
      Assert.AreEqual("kN/m^2", loadForce3.FZUnit);
      // Each A and B coordinate is converted from PointUnit (m), and each value at a point from
      // ValueAtPointUnit (MN/m), not from the axis unit kN/m^2.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.PointUnit, 0.2), loadForce3.AXPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.PointUnit, 0.3), loadForce3.AYPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.PointUnit, 0.4), loadForce3.AZPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.PointUnit, 1.2), loadForce3.BXPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.PointUnit, 1.4), loadForce3.BYPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.PointUnit, 1.6), loadForce3.BZPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.ValueAtPointUnit, 0.1), loadForce3.AXValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.ValueAtPointUnit, 0.2), loadForce3.AYValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.ValueAtPointUnit, 0.3), loadForce3.AZValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.ValueAtPointUnit, 0.24), loadForce3.BXValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.ValueAtPointUnit, 0.25), loadForce3.BYValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce3.ValueAtPointUnit, 0.26), loadForce3.BZValue);
      Assert.AreEqual(loadForce3.CoordinateUnits, "cm");

      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce4 = DataCenter.Instance.AmConditions[4] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      // Condition 4 is on a curve, so the lookup switches from GmSurfaces to GmCurves; curve 1
      // lists it in its Conditions attribute.
      Assert.AreEqual(ConditionSubject.Curve, loadForce4.SubjectType);
      Assert.AreEqual(DataCenter.Instance.GmCurves[1], loadForce4.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmCurves[1].AmConditions.Contains(loadForce4));
      Assert.AreEqual(BcCoordinateSystem.Local, loadForce4.CoordinateSystem);
      // Only the active Y axis has a unit and a value to check. For X and Z the test asserts only
      // that they are inactive.
      Assert.AreEqual(false, loadForce4.ActivateForceX);
      Assert.AreEqual(true, loadForce4.ActivateForceY);
      Assert.AreEqual(false, loadForce4.ActivateForceZ);
      Assert.AreEqual("MN/m", loadForce4.FYUnit);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce4.FYUnit, 0.0011), loadForce4.ForceY);

      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce5 = DataCenter.Instance.AmConditions[5] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      Assert.AreEqual(ConditionSubject.Surface, loadForce5.SubjectType);
      Assert.AreEqual(DataCenter.Instance.GmSurfaces[1], loadForce5.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Contains(loadForce5));
      // This Local surface load has only Z active, and its value is converted from MPa.
      Assert.AreEqual(BcCoordinateSystem.Local, loadForce5.CoordinateSystem);
      Assert.AreEqual(false, loadForce5.ActivateForceX);
      Assert.AreEqual(false, loadForce5.ActivateForceY);
      Assert.AreEqual(true, loadForce5.ActivateForceZ);
      Assert.AreEqual("MPa", loadForce5.FZUnit);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce5.FZUnit, 0.001), loadForce5.ForceZ);

      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce6 = DataCenter.Instance.AmConditions[6] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      Assert.AreEqual(ConditionSubject.Surface, loadForce6.SubjectType);
      Assert.AreEqual(DataCenter.Instance.GmSurfaces[1], loadForce6.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Contains(loadForce6));
      // LocalLinear is checked with the same calculator fields as the GlobalLinear condition 3,
      // but its input is in inches.
      Assert.AreEqual(BcCoordinateSystem.LocalLinear, loadForce6.CoordinateSystem);
      Assert.AreEqual(true, loadForce6.ActivateCalculator);
      Assert.AreEqual(loadForce6.PointUnit, "in");
      Assert.AreEqual(loadForce6.ValueAtPointUnit, "MN/m");
      // The A coordinates share one raw value on all three axes, so their three conversions must
      // give equal results, while B differs per axis.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.PointUnit, 43.3070866141732), loadForce6.AXPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.PointUnit, 43.3070866141732), loadForce6.AYPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.PointUnit, 43.3070866141732), loadForce6.AZPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.PointUnit, 3.93700787401575), loadForce6.BXPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.PointUnit, 7.8740157480315), loadForce6.BYPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.PointUnit, 11.8110236220472), loadForce6.BZPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.ValueAtPointUnit, 39370.0787401575), loadForce6.AXValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.ValueAtPointUnit, 39370.0787401575), loadForce6.AYValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.ValueAtPointUnit, 39370.0787401575), loadForce6.AZValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.ValueAtPointUnit, 78740.157480315), loadForce6.BXValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.ValueAtPointUnit, 78740.157480315), loadForce6.BYValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce6.ValueAtPointUnit, 86614.1732283465), loadForce6.BZValue);
      // Here the axis flags are checked after the calculator data. Only FZUnit is asserted because
      // Z is the only active axis.
      Assert.AreEqual(false, loadForce6.ActivateForceX);
      Assert.AreEqual(false, loadForce6.ActivateForceY);
      Assert.AreEqual(true, loadForce6.ActivateForceZ);
      Assert.AreEqual("kN/m^2", loadForce6.FZUnit);
      Assert.AreEqual(loadForce6.CoordinateUnits, "cm");

      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce7 = DataCenter.Instance.AmConditions[7] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      Assert.AreEqual(ConditionSubject.Curve, loadForce7.SubjectType);
      // Conditions 7 and 8 both sit on curve 2, so its AmConditions must contain both of them.
      Assert.AreEqual(DataCenter.Instance.GmCurves[2], loadForce7.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmCurves[2].AmConditions.Contains(loadForce7));
      Assert.AreEqual(BcCoordinateSystem.LocalLinear, loadForce7.CoordinateSystem);
      Assert.AreEqual(true, loadForce7.ActivateCalculator);
      Assert.AreEqual(loadForce7.PointUnit, "mm");
      Assert.AreEqual(loadForce7.ValueAtPointUnit, "MN/m");
      // PointUnit and CoordinateUnits are separate fields that both happen to be mm here, so each
      // is asserted on its own.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.PointUnit, 1000), loadForce7.AXPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.PointUnit, 1000), loadForce7.AYPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.PointUnit, 1000), loadForce7.AZPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.PointUnit, 4000), loadForce7.BXPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.PointUnit, 5000), loadForce7.BYPoint);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.PointUnit, 6000), loadForce7.BZPoint);
      // Values such as 1000000 in MN/m pass through the same exact-equality conversion check as
      // the small ones.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.ValueAtPointUnit, 1000000), loadForce7.AXValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.ValueAtPointUnit, 1000000), loadForce7.AYValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.ValueAtPointUnit, 1000000), loadForce7.AZValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.ValueAtPointUnit, 2000000), loadForce7.BXValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.ValueAtPointUnit, 4000000), loadForce7.BYValue);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce7.ValueAtPointUnit, 2000000), loadForce7.BZValue);
      Assert.AreEqual(false, loadForce7.ActivateForceX);
      Assert.AreEqual(true, loadForce7.ActivateForceY);
      Assert.AreEqual(false, loadForce7.ActivateForceZ);
      // The axis unit kN/m differs from ValueAtPointUnit MN/m, which shows that the two are stored
      // separately.
      Assert.AreEqual("kN/m", loadForce7.FYUnit);
      Assert.AreEqual(loadForce7.CoordinateUnits, "mm");

      AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce loadForce8 = DataCenter.Instance.AmConditions[8] as AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadForce;
      Assert.AreEqual(ConditionSubject.Curve, loadForce8.SubjectType);
      // Projection is the last coordinate system covered. Its components use constant F values, as
      // in condition 1.
      Assert.AreEqual(DataCenter.Instance.GmCurves[2], loadForce8.AssignedGeometry.First());
      Assert.IsTrue(DataCenter.Instance.GmCurves[2].AmConditions.Contains(loadForce8));
      // Each CoordinateSystem string in the XML is read as the BcCoordinateSystem member of that name.
      Assert.AreEqual(BcCoordinateSystem.Projection, loadForce8.CoordinateSystem);
      Assert.AreEqual(true, loadForce8.ActivateForceX);
      Assert.AreEqual(true, loadForce8.ActivateForceY);
      Assert.AreEqual(true, loadForce8.ActivateForceZ);
      Assert.AreEqual("MN/m", loadForce8.FXUnit);
      Assert.AreEqual("kN/mm", loadForce8.FYUnit);
      // Each axis has a different force-per-length unit, including per-millimetre ones, so all
      // three conversions differ.
      Assert.AreEqual("MN/mm", loadForce8.FZUnit);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce8.FXUnit, 0.001), loadForce8.ForceX);
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce8.FYUnit, 0.002), loadForce8.ForceY);
      // 0.000003 is the same double as the 3E-06 written in the XML, so this passes only if the
      // exponent form was parsed into that value.
      Assert.AreEqual(UnitsConverter.ConvertToDefaultUnits(loadForce8.FZUnit, 0.000003), loadForce8.ForceZ);
    }
  }
}
