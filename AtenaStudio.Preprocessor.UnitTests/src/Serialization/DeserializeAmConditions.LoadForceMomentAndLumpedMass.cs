/*
 * Three MSTest cases check that boundary conditions in a project XML document (a surface force
 * load, a point moment and a point lumped mass) keep their flags, units and values after loading.
 * Each test builds the whole document line by line in a StringBuilder and sets the analysis type
 * on the ProjectSettings.Instance singleton. It then passes the builder to
 * DeserializeHelper.DeserializeSerializeDeserialize and calls
 * DeserializeHelper.CheckGeometryValidity. Finally it reads condition 1 back from the
 * DataCenter.Instance singleton. The singleton state is shared across tests, so the analysis type
 * is set before the helper runs and DataCenter is only read after it.
 */
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
  public partial class DeserializeAmConditions
  {
    /// <summary>
    /// Covers a universal force load on a planar surface, with the force activated on all three
    /// axes and given in kPa and a distance given in cm.
    /// </summary>
    [TestMethod]
    public void DeserializeAmLoadForceUniversally()
    {
      // The XML cross-references itself both ways. Condition 1 names LoadCase 4 and GeometryIds 1,
      // and surface 1 and load case 4 each list Conditions="1" back. Points list the curves they
      // bound, and curves list their surfaces. Editing one side without the other leaves the model
      // inconsistent.
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(@"<Data>");
      stringBuilder.AppendLine(@"    <Geometry>");
      stringBuilder.AppendLine(@"      <Points>");
      stringBuilder.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.1, -0.7, 0"" Curves=""1, 4"" />");
      stringBuilder.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""0.7, -2.3, 0"" Curves=""1, 2"" />");
      stringBuilder.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""-0.1, -1.7, 0"" Curves=""2, 3"" />");
      stringBuilder.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""-0.2, 0.6, 0"" Curves=""3, 4"" />");
      stringBuilder.AppendLine(@"      </Points>");
      stringBuilder.AppendLine(@"      <Curves>");
      stringBuilder.AppendLine(@"        <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1"" />");
      stringBuilder.AppendLine(@"        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1"" />");
      stringBuilder.AppendLine(@"        <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1"" />");
      // Radius and plane agree with the endpoints. From Origin (0.55, 0.05), point 1 is offset
      // (0.55, -0.75) and point 4 is offset (-0.75, 0.55), both at sqrt(0.865) ≈ 0.930. XAxis is
      // the unit vector toward point 1, so the Domain starts at 0 on the arc's S point.
      stringBuilder.AppendLine(@"        <CircularArc Id=""4"" Flag=""1"" Layer=""1"" S=""1"" E=""4"" Surfaces=""1"" Radius=""0.930053761886914"" Domain=""0, 3.44689131038032"">");
      stringBuilder.AppendLine(@"          <Plane Origin=""0.55, 0.05, 0"" XAxis=""0.591363663627517, -0.806404995855706, 0"" YAxis=""0.806404995855706, 0.591363663627517, 0"" />");
      stringBuilder.AppendLine(@"        </CircularArc>");
      stringBuilder.AppendLine(@"      </Curves>");
      stringBuilder.AppendLine(@"      <Surfaces>");
      // The outer boundary closes as a loop: curve 2 runs 2→3, curve 3 runs 3→4, arc 4 runs from 4
      // back to 1 (opposite to its S/E order), and curve 1 runs 1→2.
      stringBuilder.AppendLine(@"        <PlanarSurface Id=""1"" Flag=""1"" Conditions=""1"" Layer=""1"" OuterBoundaryEdges=""2, 3, 4, 1"" />");
      stringBuilder.AppendLine(@"      </Surfaces>");
      stringBuilder.AppendLine(@"    </Geometry>");
      stringBuilder.AppendLine(@"    <BoundaryConditions>");
      // The XML attribute names differ from the model properties they load into: ActivateX/Y/Z
      // become ActivateForceX/Y/Z. Force 0.122 kPa and Distance 0.02 cm are raw input values, and
      // the asserts below expect them converted. ADivision 2 and BDivision 3 are kept as given.
      stringBuilder.AppendLine(@"      <AmLoadUniversally Id=""1"" Name=""Load force universally"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""1"" ActivateX=""True"" ActivateY=""True"" ActivateZ=""True"" Force=""0.122"" ForceUnit=""kPa"" ADivision=""2"" BDivision=""3"" Distance=""0.02"" DistanceUnit=""cm"" />");
      stringBuilder.AppendLine(@"    </BoundaryConditions>");
      stringBuilder.AppendLine(@"    <LoadCases>");
      // Load cases 1–3 carry no conditions. Only case 4, referenced by the condition's LoadCase
      // attribute, lists Conditions="1".
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInSubincrement=""False"" Color=""#FF008000"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FF0000FF"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInSubincrement=""False"" Color=""#FFFF0000"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""4"" Name=""Snow"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Snow"" LoadCategory=""Snow"" ApplyInSubincrement=""False"" Color=""#FFFFA500"" Conditions=""1"" />");
      stringBuilder.AppendLine(@"    </LoadCases>");
      stringBuilder.AppendLine(@"    <SolutionParameters>");
      // Both solution parameter sets are included in the document, but no assert in this file
      // reads them.
      stringBuilder.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
      stringBuilder.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
      stringBuilder.AppendLine(@"      </AmParameters>");
      stringBuilder.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
      stringBuilder.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
      stringBuilder.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
      stringBuilder.AppendLine(@"      </AmParameters>");
      stringBuilder.AppendLine(@"    </SolutionParameters>");
      stringBuilder.AppendLine(@"    <Layers>");
      // The layer lists every point, curve and surface defined above, matching their Layer="1"
      // attributes.
      stringBuilder.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" IsActive=""True"" Points=""1, 2, 3, 4"" Curves=""1, 2, 3, 4"" Surfaces=""1"" Color=""#FF008000"" />");
      stringBuilder.AppendLine(@"    </Layers>");
      stringBuilder.AppendLine(@"  </Data>");

      // Set before the helper runs so that the analysis type is in effect while the document is
      // read. The lumped mass test sets Dynamic instead.
      ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
      // Everything asserted below comes from DataCenter.Instance after this call, not from the
      // StringBuilder.
      DeserializeHelper.DeserializeSerializeDeserialize(stringBuilder);
      DeserializeHelper.CheckGeometryValidity();

      // Entry 1 matches the condition's Id="1". If that entry is missing or of another condition
      // type, the as-cast yields null and the first property access throws, which fails the test.
      AmLoadForceUniversally amCondition = DataCenter.Instance.AmConditions[1] as AmLoadForceUniversally;
      Assert.AreEqual(amCondition.ActivateForceX, true);
      Assert.AreEqual(amCondition.ActivateForceY, true);
      Assert.AreEqual(amCondition.ActivateForceZ, true);
      // The unit is checked first because the expected values below are computed from the stored
      // unit.
      Assert.AreEqual(amCondition.ForceUnit, "kPa");
      // The expected value is not a literal: it comes from the same UnitsConverter call on the
      // stored unit and the raw 0.122. AreEqual on doubles compares exactly, so this passes only
      // when the stored Force equals that conversion.
      Assert.AreEqual(amCondition.Force, UnitsConverter.ConvertToDefaultUnits(amCondition.ForceUnit, 0.122));
      // The division counts are plain integers and are expected unchanged, with no unit
      // conversion.
      Assert.AreEqual(amCondition.ADivision, 2);
      Assert.AreEqual(amCondition.BDivision, 3);
      Assert.AreEqual(amCondition.DistanceUnit, "cm");
      // The same pattern holds for the distance: 0.02 in "cm" is converted to default units and
      // compared with the stored Distance.
      Assert.AreEqual(amCondition.Distance, UnitsConverter.ConvertToDefaultUnits(amCondition.DistanceUnit, 0.02));
    }

    /// <summary>
    /// Covers a moment applied at a single point. Each axis carries its own value and its own unit,
    /// unlike the single unit shared by the force test.
    /// </summary>
    [TestMethod]
    public void DeserializeAmLoadMoment()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(@"<Data>");
      stringBuilder.AppendLine(@"    <Geometry>");
      stringBuilder.AppendLine(@"      <Points>");
      // Only point 1 lists Conditions="1", matching GeometryIds="1" and SubjectType="Point" on the
      // moment.
      stringBuilder.AppendLine(@"        <Point Id=""1"" Flag=""1"" Conditions=""1"" Layer=""1"" XYZ=""1.5, -1.3, 0"" Curves=""1"" />");
      stringBuilder.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""-2, 1.3, 0"" Curves=""1"" />");
      stringBuilder.AppendLine(@"      </Points>");
      stringBuilder.AppendLine(@"      <Curves>");
      // A degree 3 NURBS curve from point 1 to point 2, shaped by three sample points. No surface
      // is defined in this test.
      stringBuilder.AppendLine(@"        <NurbsCurve Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Degree=""3"" TangentRelativeLength=""0.15"">");
      stringBuilder.AppendLine(@"          <SamplePoints>");
      stringBuilder.AppendLine(@"            <SamplePoint XYZ=""0.6, -2, 0"" />");
      stringBuilder.AppendLine(@"            <SamplePoint XYZ=""0.8, 0.3, 0"" />");
      stringBuilder.AppendLine(@"            <SamplePoint XYZ=""-0.6, 0.1, 0"" />");
      stringBuilder.AppendLine(@"          </SamplePoints>");
      stringBuilder.AppendLine(@"        </NurbsCurve>");
      stringBuilder.AppendLine(@"      </Curves>");
      stringBuilder.AppendLine(@"    </Geometry>");
      stringBuilder.AppendLine(@"    <BoundaryConditions>");
      // X/Y/Z with UnitX/UnitY/UnitZ load into MomentX/Y/Z and MomentXUnit/YUnit/ZUnit. The three
      // axes use different units (Nm, MNm, Nmm).
      stringBuilder.AppendLine(@"      <AmLoadMoment Id=""1"" Name=""Load moment"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Point"" GeometryIds=""1"" ActivateX=""True"" X=""1.1"" UnitX=""Nm"" ActivateY=""True"" Y=""0.001"" UnitY=""MNm"" ActivateZ=""True"" Z=""0.021"" UnitZ=""Nmm"" />");
      stringBuilder.AppendLine(@"    </BoundaryConditions>");
      stringBuilder.AppendLine(@"    <LoadCases>");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInSubincrement=""False"" Color=""#FF008000"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FF0000FF"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInSubincrement=""False"" Color=""#FFFF0000"" />");
      // Here load case 4 is of type General, and it is the one that lists the moment condition.
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""4"" Name=""General"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""General"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FFFFA500"" Conditions=""1"" />");
      stringBuilder.AppendLine(@"    </LoadCases>");
      stringBuilder.AppendLine(@"    <SolutionParameters>");
      stringBuilder.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
      stringBuilder.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
      stringBuilder.AppendLine(@"      </AmParameters>");
      stringBuilder.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
      stringBuilder.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
      stringBuilder.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
      stringBuilder.AppendLine(@"      </AmParameters>");
      stringBuilder.AppendLine(@"    </SolutionParameters>");
      stringBuilder.AppendLine(@"    <Layers>");
      // The layer has no Surfaces attribute because this geometry defines none.
      stringBuilder.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" IsActive=""True"" Points=""1, 2"" Curves=""1"" Color=""#FF008000"" />");
      stringBuilder.AppendLine(@"    </Layers>");
      stringBuilder.AppendLine(@"  </Data>");

      // Static analysis, as in the force test.
      ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
      DeserializeHelper.DeserializeSerializeDeserialize(stringBuilder);
      DeserializeHelper.CheckGeometryValidity();

      // Cast to AmLoadMoment. A null from the cast fails the test on the next line.
      AmLoadMoment amCondition = DataCenter.Instance.AmConditions[1] as AmLoadMoment;
      Assert.AreEqual(amCondition.ActivateMomentX, true);
      Assert.AreEqual(amCondition.ActivateMomentY, true);
      Assert.AreEqual(amCondition.ActivateMomentZ, true);
      // The three unit asserts use distinct strings, so a swap between axes on reading shows up
      // here.
      Assert.AreEqual(amCondition.MomentXUnit, "Nm");
      Assert.AreEqual(amCondition.MomentYUnit, "MNm");
      Assert.AreEqual(amCondition.MomentZUnit, "Nmm");
      // Each axis is converted with its own stored unit. If units were swapped between axes, both
      // the unit and value asserts would fail.
      Assert.AreEqual(amCondition.MomentX, UnitsConverter.ConvertToDefaultUnits(amCondition.MomentXUnit, 1.1));
      Assert.AreEqual(amCondition.MomentY, UnitsConverter.ConvertToDefaultUnits(amCondition.MomentYUnit, 0.001));
      Assert.AreEqual(amCondition.MomentZ, UnitsConverter.ConvertToDefaultUnits(amCondition.MomentZUnit, 0.021));
    }

    /// <summary>
    /// Covers a lumped mass on point 2, the point shared by both line segments, with per-axis
    /// masses in kg, ton and lb.
    /// </summary>
    [TestMethod]
    public void DeserializeAmLumpedMass()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(@"<Data>");
      stringBuilder.AppendLine(@"    <Geometry>");
      stringBuilder.AppendLine(@"      <Points>");
      stringBuilder.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.1, -0.9, 0"" Curves=""1"" />");
      // Point 2 is the end of segment 1 and the start of segment 2, hence Curves="1, 2", and it
      // alone carries Conditions="1".
      stringBuilder.AppendLine(@"        <Point Id=""2"" Flag=""1"" Conditions=""1"" Layer=""1"" XYZ=""0.2, -1, 0"" Curves=""1, 2"" />");
      stringBuilder.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""-0.1, 1.1, 0"" Curves=""2"" />");
      stringBuilder.AppendLine(@"      </Points>");
      stringBuilder.AppendLine(@"      <Curves>");
      // These segments carry no Surfaces attribute because no surface is built on them.
      stringBuilder.AppendLine(@"        <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" />");
      stringBuilder.AppendLine(@"        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" />");
      stringBuilder.AppendLine(@"      </Curves>");
      stringBuilder.AppendLine(@"    </Geometry>");
      stringBuilder.AppendLine(@"    <BoundaryConditions>");
      // ActivateX/Y/Z, X/Y/Z and UnitX/Y/Z load into the ActivateLumpedMass, LumpedMass and
      // LumpedMassUnit properties for each axis.
      stringBuilder.AppendLine(@"      <AmLumpedMass Id=""1"" Name=""Lumped mass"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Point"" GeometryIds=""2"" ActivateX=""True"" X=""0.11"" UnitX=""kg"" ActivateY=""True"" Y=""0.22"" UnitY=""ton"" ActivateZ=""True"" Z=""0.33"" UnitZ=""lb"" />");
      stringBuilder.AppendLine(@"    </BoundaryConditions>");
      stringBuilder.AppendLine(@"    <LoadCases>");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInSubincrement=""False"" Color=""#FF008000"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FF0000FF"" />");
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInSubincrement=""False"" Color=""#FFFF0000"" />");
      // Load case 4 again lists condition 1, matching LoadCase="4" on the lumped mass.
      stringBuilder.AppendLine(@"      <AmLoadCase Id=""4"" Name=""General"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""General"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FFFFA500"" Conditions=""1"" />");
      stringBuilder.AppendLine(@"    </LoadCases>");
      stringBuilder.AppendLine(@"    <SolutionParameters>");
      stringBuilder.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
      stringBuilder.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
      stringBuilder.AppendLine(@"      </AmParameters>");
      stringBuilder.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
      stringBuilder.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
      stringBuilder.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
      stringBuilder.AppendLine(@"      </AmParameters>");
      stringBuilder.AppendLine(@"    </SolutionParameters>");
      stringBuilder.AppendLine(@"    <Layers>");
      // The layer lists the three points and two curves, with no surfaces.
      stringBuilder.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" IsActive=""True"" Points=""1, 2, 3"" Curves=""1, 2"" Color=""#FF008000"" />");
      stringBuilder.AppendLine(@"    </Layers>");
      stringBuilder.AppendLine(@"  </Data>");

      // Unlike the other two tests, this one sets Dynamic before the helper runs, and the setting
      // persists on the shared ProjectSettings singleton.
      ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;
      DeserializeHelper.DeserializeSerializeDeserialize(stringBuilder);
      DeserializeHelper.CheckGeometryValidity();

      // Cast to AmLumpedMass. If the entry is another condition type, the cast gives null and the
      // test fails on the next access.
      AmLumpedMass amCondition = DataCenter.Instance.AmConditions[1] as AmLumpedMass;
      Assert.AreEqual(amCondition.ActivateLumpedMassX, true);
      Assert.AreEqual(amCondition.ActivateLumpedMassY, true);
      Assert.AreEqual(amCondition.ActivateLumpedMassZ, true);
      // The units are kept as the raw strings "kg", "ton" and "lb". Conversion applies only to the
      // numeric values.
      Assert.AreEqual(amCondition.LumpedMassXUnit, "kg");
      Assert.AreEqual(amCondition.LumpedMassYUnit, "ton");
      Assert.AreEqual(amCondition.LumpedMassZUnit, "lb");
      // Each mass is compared with UnitsConverter applied to its own axis unit and raw input
      // (0.11, 0.22, 0.33), using exact double equality.
      Assert.AreEqual(amCondition.LumpedMassX, UnitsConverter.ConvertToDefaultUnits(amCondition.LumpedMassXUnit, 0.11));
      Assert.AreEqual(amCondition.LumpedMassY, UnitsConverter.ConvertToDefaultUnits(amCondition.LumpedMassYUnit, 0.22));
      Assert.AreEqual(amCondition.LumpedMassZ, UnitsConverter.ConvertToDefaultUnits(amCondition.LumpedMassZUnit, 0.33));
    }
  }
}
