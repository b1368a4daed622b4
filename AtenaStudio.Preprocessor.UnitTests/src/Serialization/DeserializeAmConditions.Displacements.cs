/*
 * Tests that an analytic-model XML document with two curve displacements loads into the DataCenter
 * singleton with its cross-references resolved. The test first builds the XML line by line, then
 * sets the analysis type, then hands the text to DeserializeHelper.DeserializeSerializeDeserialize
 * and runs its geometry check. The assertions read DataCenter.Instance, so they check whatever
 * state the helper leaves there. Every id used in the XML appears in matching lists on both sides
 * (a condition names its curve and load case, and each of those lists the condition back), so the
 * test expects links in both directions.
 */
using global::System.Linq;
using global::System.Text;
using global::AtenaStudio.Preprocessor;
using global::AtenaStudio.Preprocessor.Common;
using global::AtenaStudio.Preprocessor.Collections;
using global::AtenaStudio.Preprocessor.Data.AnalyticModel;
using global::AtenaStudio.Preprocessor.Data.Storage;
using global::AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Only the second displacement is checked field by field. The first differs from it only
        /// in Id, Name and GeometryIds, so it mainly adds to the counts and to the load case's
        /// Conditions list.
        /// </summary>
        [TestMethod]
        public void DeserializeAmDisplacements()
        {
            // Arrange
            var builder = new StringBuilder();
            builder.AppendLine( " <Data>" );
            builder.AppendLine( "    <Geometry>" );
            builder.AppendLine( "      <Points>" );
            // Points 1 to 5 lie at z = 0 and form a pentagon, and point 6 at z = 2 is the apex.
            // Each Curves list holds exactly the segments that start or end at the point. For
            // example, point 1 lists curves 1, 5 and 9, matching S=1 on curve 1, E=1 on curve 5
            // and S=1 on curve 9.
            builder.AppendLine( "        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.3, -1.3, 0\" Curves=\"1, 5, 9\" />" );
            builder.AppendLine( "        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0, -1.4, 0\" Curves=\"1, 2, 6\" />" );
            builder.AppendLine( "        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0, -0.4, 0\" Curves=\"2, 3, 8\" />" );
            builder.AppendLine( "        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -0.3, 0\" Curves=\"3, 4, 7\" />" );
            builder.AppendLine( "        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"2.4, -0.6, 0\" Curves=\"4, 5, 10\" />" );
            builder.AppendLine( "        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, -0.8, 2\" Curves=\"6, 7, 8, 9, 10\" />" );
            builder.AppendLine( "      </Points>" );
            builder.AppendLine( "      <Curves>" );
            // S and E are point ids. Surfaces lists the faces that use the segment as an edge:
            // curve 1 appears in the edge lists of surfaces 4 and 6, and nowhere else.
            builder.AppendLine( "        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"4, 6\" />" );
            builder.AppendLine( "        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"3, 6\" />" );
            // Conditions here mirrors the conditions' GeometryIds. Curve 3 carries displacement 2
            // (GeometryIds="3"), and curve 4 below carries displacement 1 (GeometryIds="4").
            builder.AppendLine( "        <LineSegment Id=\"3\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2, 6\" />" );
            builder.AppendLine( "        <LineSegment Id=\"4\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1, 6\" />" );
            builder.AppendLine( "        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"1\" Surfaces=\"5, 6\" />" );
            builder.AppendLine( "        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"2\" Surfaces=\"3, 4\" />" );
            builder.AppendLine( "        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"4\" Surfaces=\"1, 2\" />" );
            builder.AppendLine( "        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"6\" Surfaces=\"2, 3\" />" );
            builder.AppendLine( "        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"6\" Surfaces=\"4, 5\" />" );
            builder.AppendLine( "        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1, 5\" />" );
            builder.AppendLine( "      </Curves>" );
            builder.AppendLine( "      <Surfaces>" );
            // Surfaces 1 to 5 are the triangular sides, each with two apex edges and one base
            // edge. Surface 6 is the pentagonal base, whose edges 4, 5, 1, 2, 3 run around points
            // 4, 5, 1, 2, 3 in order.
            builder.AppendLine( "        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"10, 7, 4\" Solids=\"1\" />" );
            builder.AppendLine( "        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 3, 8\" Solids=\"1\" />" );
            builder.AppendLine( "        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"8, 6, 2\" Solids=\"1\" />" );
            builder.AppendLine( "        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 6, 9\" Solids=\"1\" />" );
            builder.AppendLine( "        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 9, 10\" Solids=\"1\" />" );
            builder.AppendLine( "        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 5, 1, 2, 3\" Solids=\"1\" />" );
            builder.AppendLine( "      </Surfaces>" );
            builder.AppendLine( "      <Solids>" );
            // A single faceted solid bounded by all six surfaces, which is why every surface above
            // has Solids="1".
            builder.AppendLine( "        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"6, 1, 5, 4, 3, 2\" />" );
            builder.AppendLine( "      </Solids>" );
            builder.AppendLine( "    </Geometry>" );
            builder.AppendLine( "    <BoundaryConditions>" );
            // X and Z are active with functions 1 and 2. Y is active with
            // ActivateFunctionY="False" and carries no FunctionY attribute at all. LoadCase="4"
            // points to the General load case, whose Conditions list names both displacements.
            builder.AppendLine( "      <AmDisplacement Id=\"1\" Name=\"Displacement\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"4\" ActivateX=\"True\" X=\"0.2\" UnitX=\"dm\" ActivateFunctionX=\"True\" FunctionX=\"1\" ActivateY=\"True\" Y=\"2\" UnitY=\"in\" ActivateFunctionY=\"False\" ActivateZ=\"True\" Z=\"4\" UnitZ=\"ft\" ActivateFunctionZ=\"True\" FunctionZ=\"2\" />" );
            builder.AppendLine( "      <AmDisplacement Id=\"2\" Name=\"Displacement (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"3\" ActivateX=\"True\" X=\"0.2\" UnitX=\"dm\" ActivateFunctionX=\"True\" FunctionX=\"1\" ActivateY=\"True\" Y=\"2\" UnitY=\"in\" ActivateFunctionY=\"False\" ActivateZ=\"True\" Z=\"4\" UnitZ=\"ft\" ActivateFunctionZ=\"True\" FunctionZ=\"2\" />" );
            builder.AppendLine( "    </BoundaryConditions>" );
            builder.AppendLine( "    <LoadCases>" );
            builder.AppendLine( "      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />" );
            builder.AppendLine( "      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />" );
            builder.AppendLine( "      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />" );
            // Conditions="1, 2" is the back-reference from the load case to the two displacements
            // that name LoadCase="4". The other three load cases hold no conditions.
            builder.AppendLine( "      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />" );
            builder.AppendLine( "    </LoadCases>" );
            builder.AppendLine( "    <SolutionParameters>" );
            // Neither parameter set is asserted below; they are only part of the data that goes
            // through the helper.
            builder.AppendLine( "      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">" );
            builder.AppendLine( "        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />" );
            builder.AppendLine( "      </AmParameters>" );
            builder.AppendLine( "      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">" );
            builder.AppendLine( "        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />" );
            builder.AppendLine( "        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />" );
            builder.AppendLine( "      </AmParameters>" );
            builder.AppendLine( "    </SolutionParameters>" );
            builder.AppendLine( "    <Functions>" );
            // Both functions use steps 0, 10, 20 with multipliers 0, 0.002, 0.003. Function 1 is
            // referenced by FunctionX of both displacements and function 2 by FunctionZ; the Name
            // text is only a label.
            builder.AppendLine( "      <AmFunction Id=\"1\" Name=\"1_Function_for_Displacement_X\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">" );
            builder.AppendLine( "        <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>" );
            builder.AppendLine( "        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>" );
            builder.AppendLine( "      </AmFunction>" );
            builder.AppendLine( "      <AmFunction Id=\"2\" Name=\"1_Function_for_Displacement_Z\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">" );
            builder.AppendLine( "        <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>" );
            builder.AppendLine( "        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>" );
            builder.AppendLine( "      </AmFunction>" );
            builder.AppendLine( "    </Functions>" );
            builder.AppendLine( "    <Layers>" );
            // The single layer lists every point, curve, surface and solid id, matching the
            // Layer="1" attribute on each entity.
            builder.AppendLine( "      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" Color=\"#FF008000\" />" );
            builder.AppendLine( "    </Layers>" );
            builder.AppendLine( "  </Data>" );
            // This is set before the Act step, so any reading of the setting during
            // deserialization sees a static analysis. Because it is a singleton, the value stays
            // for whatever runs afterwards.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // Act
            DeserializeHelper.DeserializeSerializeDeserialize( builder );
            // The geometry check runs on the state left by the helper, so it covers the topology
            // after the full helper call, not just after the first read.
            DeserializeHelper.CheckGeometryValidity();

            // Assert

            Assert.AreEqual
            (
                DataCenter.Instance.AmLoadCases.Count,
                4
            );

            // Two conditions are expected, one per AmDisplacement element.
            Assert.AreEqual
            (
                DataCenter.Instance.AmConditions.Count,
                2
            );

            // Together with the total above, this shows that every stored condition is a
            // displacement.
            Assert.AreEqual
            (
                DataCenter.Instance.AmConditions.Values.OfType<AmDisplacement>().Count(),
                2
            );

            // Both functions must survive even though they are reachable only through condition
            // references.
            Assert.AreEqual
            (
                DataCenter.Instance.AmFunctions.Count,
                2
            );
            
            // The type count above guarantees that entry 2 is an AmDisplacement, so the cast does
            // not yield null. Keys follow the XML Id attributes, not list positions.
            var displ2 = DataCenter.Instance.AmConditions[2] as AmDisplacement;

            Assert.AreEqual
            (
                displ2.Name, "Displacement (2)"
            );

            Assert.AreEqual
            (
                displ2.AutomaticName, true
            );

            // The displacement must hold the load case stored under key 4, which shows that the
            // numeric LoadCase attribute was resolved to an entry.
            Assert.AreEqual
            (
                displ2.LoadCase, DataCenter.Instance.AmLoadCases[4]
            );

            Assert.AreEqual
            (
                displ2.SubjectType, ConditionSubject.Curve
            );

            // The stored value is the XML number converted from its unit, compared through the
            // same UnitsConverter call. For example, X="0.2" with UnitX="dm" must equal
            // ConvertToDefaultUnits("dm", 0.2), so the test does not fix what the default unit is.
            Assert.AreEqual
            (
                displ2.DisplacementX,
                UnitsConverter.ConvertToDefaultUnits( displ2.DisplacementXUnit, 0.2 )
            );

            // The unit is kept as its original text, separate from the converted value, so the
            // converted number and the source unit can both be read back.
            Assert.AreEqual
            (
                displ2.DisplacementXUnit, "dm"
            );

            // Function slots 1, 2 and 3 correspond to the X, Y and Z attribute groups of the XML,
            // so slot 1 carries ActivateFunctionX and FunctionX.
            Assert.AreEqual
            (
                displ2.ActivateFunction1, true
            ); 

            Assert.AreEqual
            (
                displ2.Function1, DataCenter.Instance.AmFunctions[1]
            );


            // Y="2" in inches goes through the same conversion, which shows that each axis reads
            // its own unit rather than a shared one.
            Assert.AreEqual
            (
                displ2.DisplacementY,
                UnitsConverter.ConvertToDefaultUnits( displ2.DisplacementYUnit, 2 )
            );

            Assert.AreEqual
            (
                displ2.DisplacementYUnit, "in"
            );

            // Y has no function in the XML, so only the flag is checked here, and nothing is
            // asserted about Function2.
            Assert.AreEqual
            (
                displ2.ActivateFunction2, false
            );

            Assert.AreEqual
            (
                displ2.DisplacementZ,
                UnitsConverter.ConvertToDefaultUnits( displ2.DisplacementZUnit, 4 )
            );

            // "ft" is kept as written, as with the other two axes.
            Assert.AreEqual
            (
                displ2.DisplacementZUnit, "ft"
            );

            Assert.AreEqual
            (
                displ2.ActivateFunction3, true
            );

            // Z uses function 2, so the two function references must not be swapped or merged,
            // even though the two functions hold identical series.
            Assert.AreEqual
            (
                displ2.Function3, DataCenter.Instance.AmFunctions[2]
            );

            // The function keeps a list of the conditions that use it, and resolving FunctionX
            // must add the displacement there as well as set Function1.
            Assert.IsTrue
            ( 
                DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains( displ2 )
            );

            // The same back-link is required for the Z function. Between them, these two checks
            // cover both functions the displacement uses.
            Assert.IsTrue
            (
                DataCenter.Instance.AmFunctions[2].ParentAmConditions.Contains( displ2 )
            );
        }
    }
}
