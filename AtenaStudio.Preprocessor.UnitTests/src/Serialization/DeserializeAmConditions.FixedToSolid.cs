/*
 * Two MSTest cases each build an XML project document in a StringBuilder, pass it to
 * DeserializeHelper.DeserializeSerializeDeserialize, and then read the static DataCenter.Instance
 * to check that fixed connection conditions come through with their attributes and
 * cross-references resolved. The first case uses five point-based beam-to-solid conditions. The
 * second uses one surface-based shell-to-solid condition. Both set
 * ProjectSettings.Instance.AnalysisType before deserializing. The assertions read shared singleton
 * state rather than a returned object, so every expected count depends on the whole document fed
 * in, including load cases and elements the test never inspects.
 */
using System;
using System.Linq;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization;

public partial class DeserializeAmConditions
{
  /// <summary>
  /// Five AmFixed1dBeamToSolid conditions, one per point, share identical settings and differ only
  /// in Id, Name and GeometryIds. Only condition 3 is inspected in detail; the other four matter
  /// just for the counts.
  /// </summary>
  [TestMethod]
  public void DeserializeAmFixed1dBeamToSolid()
  {
    StringBuilder xml = new StringBuilder();
    xml.AppendLine(" <Data>");
    xml.AppendLine("    <Geometry>");
    xml.AppendLine("      <Points>");
    // A point's Conditions attribute names the condition attached to it, and it mirrors that
    // condition's GeometryIds. Point 1 lists condition 3, and condition 3 has GeometryIds="1". The
    // full pairing is point 1–3, 2–5, 3–4, 4–1 and 5–2. If the two sides disagreed, the
    // deserialized point and condition would point at different partners.
    xml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" XYZ=\"1.9, -1.3, 0\" />");
    xml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Conditions=\"5\" Layer=\"1\" XYZ=\"0.3, -2, 0\" />");
    xml.AppendLine("        <Point Id=\"3\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" XYZ=\"-0.9, 0.8, 0\" />");
    xml.AppendLine("        <Point Id=\"4\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" XYZ=\"0.4, 1.4, 0\" />");
    xml.AppendLine("        <Point Id=\"5\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" XYZ=\"0.8, 0, 0\" />");
    xml.AppendLine("      </Points>");
    xml.AppendLine("    </Geometry>");
    xml.AppendLine("    <BoundaryConditions>");
    // LoadCase="4" ties every condition to the General load case, whose own Conditions list below
    // names all five. The Names follow the automatic pattern: no suffix on the first, then "(2)"
    // to "(5)".
    xml.AppendLine("      <AmFixed1dBeamToSolid Id=\"1\" Name=\"Fixed 1d beam to solid\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"4\" SolidCondition=\"True\" ContactName=\"Contact#\" ConnectDisplacementX=\"False\" ConnectDisplacementY=\"False\" ConnectDisplacementZ=\"True\" ConnectRotationX=\"False\" ConnectRotationY=\"True\" ConnectRotationZ=\"False\" RotationArms=\"1\" FixRotationVertically=\"BottomMiddle\" FixRotationHorizontally=\"LeftMiddle\" />");
    xml.AppendLine("      <AmFixed1dBeamToSolid Id=\"2\" Name=\"Fixed 1d beam to solid (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"5\" SolidCondition=\"True\" ContactName=\"Contact#\" ConnectDisplacementX=\"False\" ConnectDisplacementY=\"False\" ConnectDisplacementZ=\"True\" ConnectRotationX=\"False\" ConnectRotationY=\"True\" ConnectRotationZ=\"False\" RotationArms=\"1\" FixRotationVertically=\"BottomMiddle\" FixRotationHorizontally=\"LeftMiddle\" />");
    xml.AppendLine("      <AmFixed1dBeamToSolid Id=\"3\" Name=\"Fixed 1d beam to solid (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"1\" SolidCondition=\"True\" ContactName=\"Contact#\" ConnectDisplacementX=\"False\" ConnectDisplacementY=\"False\" ConnectDisplacementZ=\"True\" ConnectRotationX=\"False\" ConnectRotationY=\"True\" ConnectRotationZ=\"False\" RotationArms=\"1\" FixRotationVertically=\"BottomMiddle\" FixRotationHorizontally=\"LeftMiddle\" />");
    xml.AppendLine("      <AmFixed1dBeamToSolid Id=\"4\" Name=\"Fixed 1d beam to solid (4)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"3\" SolidCondition=\"True\" ContactName=\"Contact#\" ConnectDisplacementX=\"False\" ConnectDisplacementY=\"False\" ConnectDisplacementZ=\"True\" ConnectRotationX=\"False\" ConnectRotationY=\"True\" ConnectRotationZ=\"False\" RotationArms=\"1\" FixRotationVertically=\"BottomMiddle\" FixRotationHorizontally=\"LeftMiddle\" />");
    xml.AppendLine("      <AmFixed1dBeamToSolid Id=\"5\" Name=\"Fixed 1d beam to solid (5)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"2\" SolidCondition=\"True\" ContactName=\"Contact#\" ConnectDisplacementX=\"False\" ConnectDisplacementY=\"False\" ConnectDisplacementZ=\"True\" ConnectRotationX=\"False\" ConnectRotationY=\"True\" ConnectRotationZ=\"False\" RotationArms=\"1\" FixRotationVertically=\"BottomMiddle\" FixRotationHorizontally=\"LeftMiddle\" />");
    xml.AppendLine("    </BoundaryConditions>");
    xml.AppendLine("    <LoadCases>");
    // Load cases 1 to 3 are not referenced by any condition. They are still needed because the
    // test expects exactly four load cases after the round trip.
    xml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
    xml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
    xml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
    xml.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2, 3, 4, 5\" />");
    xml.AppendLine("    </LoadCases>");
    xml.AppendLine("    <SolutionParameters>");
    // No assertion reads the solution parameters. They only make the document a complete project.
    xml.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
    xml.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
    xml.AppendLine("      </AmParameters>");
    xml.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
    xml.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
    xml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
    xml.AppendLine("      </AmParameters>");
    xml.AppendLine("    </SolutionParameters>");
    xml.AppendLine("    <Layers>");
    // The layer lists all five points, matching each point's Layer="1".
    xml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5\" Color=\"#FF008000\" />");
    xml.AppendLine("    </Layers>");
    xml.AppendLine(" </Data>");
    // The analysis type is a process-wide setting. It is assigned before deserialization so the
    // data is read under the Static setting, whatever an earlier test left there.
    ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
    // The helper receives the builder itself. Everything asserted afterwards comes from
    // DataCenter.Instance, not from a return value.
    DeserializeHelper.DeserializeSerializeDeserialize(xml);
    DeserializeHelper.CheckGeometryValidity();
    // Four load cases and five conditions are exactly what the XML declares. A lost or duplicated
    // element on either pass would change these counts.
    Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);
    Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 5);
    // The filtered count equals the total count. So every condition came back as
    // AmFixed1dBeamToSolid, and none was dropped or turned into another condition type.
    Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmFixed1dBeamToSolid>().Count(), 5);
    // AmConditions is keyed by the XML Id, so key 3 is the element with Id="3". If that entry had
    // another type, the as-cast would yield null and the next line would throw instead of failing
    // an assertion.
    AmFixed1dBeamToSolid condition = DataCenter.Instance.AmConditions[3] as AmFixed1dBeamToSolid;
    Assert.AreEqual(condition.Name, "Fixed 1d beam to solid (3)");
    Assert.AreEqual(condition.AutomaticName, true);
    // The expected value is the object stored under key 4. This passes only if LoadCase="4" was
    // resolved to that load case instance.
    Assert.AreEqual(condition.LoadCase, DataCenter.Instance.AmLoadCases[4]);
    Assert.AreEqual(condition.SubjectType, ConditionSubject.Point);
    // GeometryIds="1" must resolve to the point stored under key 1, the same point whose
    // Conditions attribute lists 3.
    Assert.AreEqual(condition.AssignedGeometry.First(), DataCenter.Instance.GmPoints[1]);
    Assert.AreEqual(condition.SolidCondition, true);
    Assert.AreEqual(condition.ContactName, "Contact#");
    Assert.AreEqual(condition.ConnectDisplacementX, false);
    Assert.AreEqual(condition.ConnectDisplacementY, false);
    // Among the six connect flags, only ConnectDisplacementZ and ConnectRotationY are true. A mix
    // of values catches attributes read into the wrong property, which all-false or all-true flags
    // would hide.
    Assert.AreEqual(condition.ConnectDisplacementZ, true);
    Assert.AreEqual(condition.ConnectRotationX, false);
    Assert.AreEqual(condition.ConnectRotationY, true);
    Assert.AreEqual(condition.ConnectRotationZ, false);
    Assert.AreEqual(condition.RotationArms, 1);
    // Both fix-rotation enums are parsed from their attribute strings. Test 1 supplies both, while
    // test 2 omits the horizontal one.
    Assert.AreEqual(condition.FixRotationVertically, FixRotationVertically.BottomMiddle);
    Assert.AreEqual(condition.FixRotationHorizontally, FixRotationHorizontally.LeftMiddle);
  }
  /// <summary>
  /// One AmFixed2dShellToSolid sits on a planar surface bounded by four circular arcs. Its settings
  /// are the opposite of test 1's: SolidCondition is False, all connect flags are False,
  /// RotationArms is 3, and ContactName is custom.
  /// </summary>
  [TestMethod]
  public void DeserializeAmFixed2dShellToSolid()
  {
    StringBuilder xml = new StringBuilder();
    xml.AppendLine(" <Data>");
    xml.AppendLine("  <Geometry>");
    xml.AppendLine("    <Points>");
    // Spaces around "=" in attributes are valid XML. Points carry no Conditions attribute here
    // because the condition is attached to the surface. Curves lists the arcs meeting at each
    // point: point 1 starts arc 1 and ends arc 4, hence "1, 4".
    xml.AppendLine("      <Point Id = \"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -0.7, 0\" Curves=\"1, 4\" />");
    xml.AppendLine("      <Point Id = \"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -1.6, 0\" Curves=\"1, 2\" />");
    xml.AppendLine("      <Point Id = \"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.3, -0.9, 0\" Curves=\"2, 3\" />");
    xml.AppendLine("      <Point Id = \"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.8, 0.1, 0\" Curves=\"3, 4\" />");
    xml.AppendLine("    </Points>");
    xml.AppendLine("    <Curves>");
    // The arcs chain end to start, 1→2, 2→3, 3→4 and 4→1, closing the loop that surface 1 uses as
    // its outer boundary. No assertion reads the Radius, Domain or Plane values.
    xml.AppendLine("      <CircularArc Id = \"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"0.674479551269206\" Domain=\"0, 2.99551152298355\">");
    xml.AppendLine("        <Plane Origin = \"0.867073170731707, -1.11341463414634, 0\" XAxis=\"0.790130446898582, 0.612938721964804, 0\" YAxis=\"0.612938721964804, -0.790130446898582, 0\" />");
    xml.AppendLine("      </CircularArc>");
    xml.AppendLine("      <CircularArc Id = \"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" Radius=\"0.49538688241142\" Domain=\"0, 3.22318001932552\">");
    xml.AppendLine("        <Plane Origin = \"0.0357142857142858, -1.26428571428571, 0\" XAxis=\"0.735355995928802, -0.677681015855956, 0\" YAxis=\"-0.677681015855956, -0.735355995928802, 0\" />");
    xml.AppendLine("      </CircularArc>");
    xml.AppendLine("      <CircularArc Id = \"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1\" Radius=\"0.746368619183899\" Domain=\"0, 3.32291242799128\">");
    xml.AppendLine("        <Plane Origin = \"0.204545454545455, -0.35, 0\" XAxis=\"-0.676000359041273, -0.736901292288235, 0\" YAxis=\"-0.736901292288235, 0.676000359041273, 0\" />");
    xml.AppendLine("      </CircularArc>");
    xml.AppendLine("      <CircularArc Id = \"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1\" Radius=\"0.618248659487975\" Domain=\"0, 4.39918522642066\">");
    xml.AppendLine("        <Plane Origin = \"1.39090909090909, -0.0818181818181817, 0\" XAxis=\"-0.95577900872195, 0.294085848837523, 0\" YAxis=\"0.294085848837523, 0.95577900872195, 0\" />");
    xml.AppendLine("      </CircularArc>");
    xml.AppendLine("    </Curves>");
    xml.AppendLine("    <Surfaces>");
    // Conditions="1" is the surface-side link to the single condition. OuterBoundaryEdges names
    // the four arcs, in the same order as their chain.
    xml.AppendLine("      <PlanarSurface Id = \"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" />");
    xml.AppendLine("    </Surfaces>");
    xml.AppendLine("  </Geometry>");
    xml.AppendLine("  <BoundaryConditions>");
    // FixRotationHorizontally is absent from this element. Correspondingly, nothing below asserts
    // on that property.
    xml.AppendLine("    <AmFixed2dShellToSolid Id = \"1\" Name=\"Fixed 2d shell to solid\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" SolidCondition=\"False\" ContactName=\"MyContact\" ConnectDisplacementX=\"False\" ConnectDisplacementY=\"False\" ConnectDisplacementZ=\"False\" ConnectRotationX=\"False\" ConnectRotationY=\"False\" ConnectRotationZ=\"False\" RotationArms=\"3\" FixRotationVertically=\"BottomMiddle\" />");
    xml.AppendLine("  </BoundaryConditions>");
    xml.AppendLine("  <LoadCases>");
    xml.AppendLine("    <AmLoadCase Id = \"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
    xml.AppendLine("    <AmLoadCase Id = \"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
    xml.AppendLine("    <AmLoadCase Id = \"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
    // The General load case lists the one condition, mirroring that condition's LoadCase="4".
    xml.AppendLine("    <AmLoadCase Id = \"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" />");
    xml.AppendLine("  </LoadCases>");
    xml.AppendLine("  <SolutionParameters>");
    xml.AppendLine("    <AmParameters Id = \"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
    xml.AppendLine("      <General SolutionMethod = \"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
    xml.AppendLine("    </AmParameters>");
    xml.AppendLine("    <AmParameters Id = \"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
    xml.AppendLine("      <General SolutionMethod = \"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
    xml.AppendLine("      <ArcLength ArcLengthType = \"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
    xml.AppendLine("    </AmParameters>");
    xml.AppendLine("  </SolutionParameters>");
    xml.AppendLine("  <Layers>");
    // The layer lists every point, curve and surface, each of which also declares Layer="1".
    xml.AppendLine("    <Layer Id = \"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3, 4\" Surfaces=\"1\" Color=\"#FF008000\" />");
    xml.AppendLine("  </Layers>");
    xml.AppendLine("</Data>");
    // The analysis type is set again because the previous test, or any other, may have changed the
    // shared setting.
    ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
    DeserializeHelper.DeserializeSerializeDeserialize(xml);
    DeserializeHelper.CheckGeometryValidity();
    Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);
    // A single condition is expected, matching the one element under BoundaryConditions.
    Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 1);
    Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmFixed2dShellToSolid>().Count(), 1);
    // Key 1 is the condition's XML Id. If the entry had another type, the as-cast would give null
    // and the following lines would throw.
    AmFixed2dShellToSolid condition = DataCenter.Instance.AmConditions[1] as AmFixed2dShellToSolid;
    Assert.AreEqual(condition.Name, "Fixed 2d shell to solid");
    Assert.AreEqual(condition.AutomaticName, true);
    Assert.AreEqual(condition.LoadCase, DataCenter.Instance.AmLoadCases[4]);
    Assert.AreEqual(condition.SubjectType, ConditionSubject.Surface);
    // The link is checked in both directions: condition to surface through AssignedGeometry, and
    // surface to condition through the surface's AmConditions on the next line. Test 1 checks only
    // the condition-to-geometry direction.
    Assert.AreEqual(condition.AssignedGeometry.First(), DataCenter.Instance.GmSurfaces[1]);
    Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].AmConditions.First(), condition);
    Assert.AreEqual(condition.SolidCondition, false);
    // A non-default ContactName shows the value is read from the attribute. The other test uses
    // "Contact#".
    Assert.AreEqual(condition.ContactName, "MyContact");
    Assert.AreEqual(condition.ConnectDisplacementX, false);
    Assert.AreEqual(condition.ConnectDisplacementY, false);
    Assert.AreEqual(condition.ConnectDisplacementZ, false);
    Assert.AreEqual(condition.ConnectRotationX, false);
    Assert.AreEqual(condition.ConnectRotationY, false);
    Assert.AreEqual(condition.ConnectRotationZ, false);
    // The value 3 differs from test 1's value of 1, so a RotationArms value that was left at a
    // fixed number would be caught by one of the two tests.
    Assert.AreEqual(condition.RotationArms, 3);
    // Only the vertical fix is asserted, since it is the only fix-rotation attribute present in
    // this element.
    Assert.AreEqual(condition.FixRotationVertically, FixRotationVertically.BottomMiddle);
  }
}
