/*
 * Checks that fixed-contact boundary conditions come through the deserialization helper intact.
 * The test builds a small project document in a StringBuilder and sets the analysis type on the
 * shared ProjectSettings instance. It then hands the text to DeserializeHelper and inspects the
 * model left in the DataCenter.Instance singleton. Two AmFixedContact entries are checked field by
 * field: a Slave on the lower pair of arcs and a Master on the upper pair. The checks include the
 * links between each condition, its curves and its load case, which are verified from both sides.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        [TestMethod]
        public void DeserializeAmFixedContact()
        {
            // The Ids in this text are the keys the assertions below look up, so changing an Id
            // here means changing it there too.
            StringBuilder data = new StringBuilder();
            data.AppendLine(" <Data>");
            data.AppendLine("  <Geometry>");
            data.AppendLine("    <Points>");
            // Points 1 and 2 lie in the plane z = 0 and points 3 and 4 lie in z = 0.5. Each pair
            // shares x = 0.5 and sits at y = -1.8 and y = 1, and each point lists the two arcs
            // that meet at it.
            data.AppendLine("      <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0.5, -1.8, 0\" Curves=\"1, 2\" />");
            data.AppendLine("      <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.5, 1, 0\" Curves=\"1, 2\" />");
            data.AppendLine("      <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0.5, -1.8, 0.5\" Curves=\"3, 4\" />");
            data.AppendLine("      <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.5, 1, 0.5\" Curves=\"3, 4\" />");
            data.AppendLine("    </Points>");
            data.AppendLine("    <Curves>");
            // Each arc has radius 1.4 about origin y = -0.4, and both distances, -0.4 to -1.8 and
            // -0.4 to 1, are 1.4, so the end points lie on the circle. With a domain of 0 to pi
            // each arc is a half circle, and arcs 1 and 2 run from point 1 to 2 and back, closing
            // a full circle.
            data.AppendLine("      <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Conditions=\"1\" Radius=\"1.4\" Domain=\"0, 3.14159265358979\">");
            // The components near 1E-16 are floating-point residue of zero, so this XAxis is about
            // (0, -1, 0). Taking origin + r·cos t·XAxis + r·sin t·YAxis, t = 0 gives y = -0.4 -
            // 1.4 = -1.8, which is point 1 (S), and t = pi/2 gives x = 0.5 - 1.4 = -0.9.
            data.AppendLine("        <Plane Origin=\"0.5, -0.4, 0\" XAxis=\"-1.58603289232165E-16, -1, 0\" YAxis=\"-1, 9.73729715410463E-17, 0\" />");
            data.AppendLine("      </CircularArc>");
            data.AppendLine("      <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Conditions=\"1\" Radius=\"1.4\" Domain=\"0, 3.14159265358979\">");
            // This plane's axes are flipped, so t = 0 lands on y = 1 (point 2, S) and the midpoint
            // on x = 1.9, the opposite side from arc 1.
            data.AppendLine("        <Plane Origin=\"0.5, -0.4, 0\" XAxis=\"1.58603289232165E-16, 1, 0\" YAxis=\"1, -9.73729715410463E-17, 0\" />");
            data.AppendLine("      </CircularArc>");
            // Arcs 3 and 4 repeat arcs 1 and 2 lifted to z = 0.5, and they belong to surface 2 and
            // condition 2 instead.
            data.AppendLine("      <CircularArc Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2\" Conditions=\"2\" Radius=\"1.4\" Domain=\"0, 3.14159265358979\">");
            data.AppendLine("        <Plane Origin=\"0.5, -0.4, 0.5\" XAxis=\"-1.58603289232165E-16, -1, 0\" YAxis=\"-1, 9.73729715410463E-17, 0\" />");
            data.AppendLine("      </CircularArc>");
            data.AppendLine("      <CircularArc Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"3\" Surfaces=\"2\" Conditions=\"2\" Radius=\"1.4\" Domain=\"0, 3.14159265358979\">");
            data.AppendLine("        <Plane Origin=\"0.5, -0.4, 0.5\" XAxis=\"1.58603289232165E-16, 1, 0\" YAxis=\"1, -9.73729715410463E-17, 0\" />");
            data.AppendLine("      </CircularArc>");
            data.AppendLine("    </Curves>");
            data.AppendLine("    <Surfaces>");
            // Each planar surface is bounded by one closed pair of arcs: surface 1 by the loop at
            // z = 0 and surface 2 by the loop at z = 0.5.
            data.AppendLine("      <PlanarSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" />");
            data.AppendLine("      <PlanarSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 4\" />");
            data.AppendLine("    </Surfaces>");
            data.AppendLine("  </Geometry>");
            data.AppendLine("  <BoundaryConditions>");
            // The Name keeps three spaces before the slash, and the assertion compares the exact
            // string, so whitespace inside attribute values must come through unchanged.
            data.AppendLine("    <AmFixedContact Id=\"1\" Name=\"Contact#   / S\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Curve\" GeometryIds=\"1, 2\" CanAssignOnlyToSelection=\"False\" TypeOfCondition=\"Slave\" ContactName=\"Contact#\" ConnectX=\"False\" ConnectY=\"False\" ConnectZ=\"False\" UseCurrentCoordinates=\"True\" />");
            // The master side shares ContactName with the slave; only the name suffix,
            // TypeOfCondition, Id and curves 3 and 4 differ.
            data.AppendLine("    <AmFixedContact Id=\"2\" Name=\"Contact# M\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Curve\" GeometryIds=\"3, 4\" CanAssignOnlyToSelection=\"False\" TypeOfCondition=\"Master\" ContactName=\"Contact#\" ConnectX=\"False\" ConnectY=\"False\" ConnectZ=\"False\" UseCurrentCoordinates=\"True\" />");
            data.AppendLine("  </BoundaryConditions>");
            data.AppendLine("  <LoadCases>");
            // Three load cases are listed, matching the count assertion below, and only case 2
            // carries conditions.
            data.AppendLine("    <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFD3D3D3\" />");
            // Case 2 lists conditions 1 and 2, matching LoadCase="2" on each contact, so the link
            // is stated from both ends.
            data.AppendLine("    <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" Conditions=\"1, 2\" />");
            data.AppendLine("    <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFBDB76B\" />");
            data.AppendLine("  </LoadCases>");
            data.AppendLine("  <SolutionParameters>");
            // The two solver parameter sets differ only in Name and SolutionMethod, and no
            // assertion reads them.
            data.AppendLine("    <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"True\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            data.AppendLine("      <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            data.AppendLine("      <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            data.AppendLine("      <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            data.AppendLine("      <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            data.AppendLine("      <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationSearchRange=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            data.AppendLine("    </AmParameters>");
            data.AppendLine("    <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"True\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            data.AppendLine("      <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            data.AppendLine("      <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            data.AppendLine("      <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            data.AppendLine("      <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            data.AppendLine("      <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationSearchRange=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            data.AppendLine("    </AmParameters>");
            data.AppendLine("  </SolutionParameters>");
            data.AppendLine("  <Layers>");
            // This single layer is the one every point, curve and surface refers to through
            // Layer="1".
            data.AppendLine("    <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsExpanded=\"True\" IsTransparent=\"False\" Color=\"#FFBDB76B\" IsActive=\"True\" />");
            data.AppendLine("  </Layers>");
            data.AppendLine("</Data>");

            // The analysis type is set on the shared ProjectSettings instance before the helper
            // runs, and nothing here resets it afterwards.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Dynamic;

            // The checks that follow read DataCenter.Instance, so they see whatever model the
            // helper leaves in that singleton.
            DeserializeHelper.DeserializeSerializeDeserialize(data);
            DeserializeHelper.CheckGeometryValidity();

            // The counts show nothing was dropped or duplicated: three load cases, two conditions,
            // and both conditions of type AmFixedContact.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 2);
            Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmFixedContact>().Count(), 2);

            // Conditions are looked up by their XML Id; the as cast gives null for any other
            // condition type, which the type count above already rules out.
            var acond = DataCenter.Instance.AmConditions[1] as AmFixedContact;

            // The expected value is the XML name split after the contact name, with the three
            // spaces kept.
            Assert.AreEqual(acond.Name, "Contact#" + "   / S");
            Assert.AreEqual(acond.AutomaticName, true);
            // Equality with entry 2 of the model's load cases shows the LoadCase Id was resolved
            // to the load case itself.
            Assert.AreEqual(acond.LoadCase, DataCenter.Instance.AmLoadCases[2]);
            Assert.AreEqual(acond.SubjectType, ConditionSubject.Curve);
            // The curve link is checked both ways: the condition holds curves 1 and 2, and each
            // curve's first condition is this one. First() throws if a curve ended up with no
            // conditions.
            Assert.IsTrue(acond.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[1]));
            Assert.IsTrue(acond.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[2]));
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].AmConditions.First(), acond);
            Assert.AreEqual(DataCenter.Instance.GmCurves[2].AmConditions.First(), acond);
            // Slave comes from TypeOfCondition="Slave", and the connect flags and
            // UseCurrentCoordinates mirror the XML values.
            Assert.AreEqual(acond.TypeOfCondition, BcMasterSlave.Slave);
            Assert.AreEqual(acond.ContactName, "Contact#");
            Assert.AreEqual(acond.ConnectX, false);
            Assert.AreEqual(acond.ConnectY, false);
            Assert.AreEqual(acond.ConnectZ, false);
            Assert.AreEqual(acond.UseCurrentCoordinates, true);

            // The master condition goes through the same checks against curves 3 and 4.
            var bcond = DataCenter.Instance.AmConditions[2] as AmFixedContact;

            Assert.AreEqual(bcond.Name, "Contact#" + " M");
            Assert.AreEqual(bcond.AutomaticName, true);
            Assert.AreEqual(bcond.LoadCase, DataCenter.Instance.AmLoadCases[2]);
            Assert.AreEqual(bcond.SubjectType, ConditionSubject.Curve);
            Assert.IsTrue(bcond.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[3]));
            Assert.IsTrue(bcond.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[4]));
            Assert.AreEqual(DataCenter.Instance.GmCurves[3].AmConditions.First(), bcond);
            Assert.AreEqual(DataCenter.Instance.GmCurves[4].AmConditions.First(), bcond);
            // Master here against Slave above is the field that tells the two sides of the shared
            // contact name apart.
            Assert.AreEqual(bcond.TypeOfCondition, BcMasterSlave.Master);
            Assert.AreEqual(bcond.ContactName, "Contact#");
            Assert.AreEqual(bcond.ConnectX, false);
            Assert.AreEqual(bcond.ConnectY, false);
            Assert.AreEqual(bcond.ConnectZ, false);
            Assert.AreEqual(bcond.UseCurrentCoordinates, true);
        }

    }
}
