/*
 * Checks that spring element types attached to points, curves and surfaces survive reading a model
 * from XML, writing it back and reading it again. Each test builds the same small extruded solid
 * as XML text, sets the shared ProjectSettings singleton to a 3D static project, and passes the
 * text to DeserializeHelper for the round trip and a geometry check. It then reads the result back
 * from the DataCenter singleton. The asserts cover the type's plain values, its links to geometry
 * and materials checked from both sides, and the per-spring settings, with lengths converted from
 * their file units. MSTest runs the class initializer once, then TestInitialize before each test
 * and TestCleanup after it.
 */
namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows.Media;
    using AtenaStudio.Preprocessor.UnitTests.Common;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.Materials;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Settings;
    using CALMENO.GeometryLibrary;
    using AtenaStudio.Preprocessor.Data.GeometricModel;

    /// <summary>
    /// Summary description for DeserializeSpringType
    /// </summary>
    [TestClass]
    public class DeserializeSpringType
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeserializeSpringType()
        {
            // constructor
        }

        /// <summary>
        /// Test Context
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        /// Test Context
        /// </summary>
        public TestContext TestContext
        {
            // MSTest assigns this property on the test class instance before a test runs. No test
            // here reads it, but the framework needs a public settable TestContext property to
            // hand the context in.
            get
            {
                return this.testContextInstance;
            }
            // Only stores the framework-supplied context. Nothing in the class checks it for null
            // or replaces it.
            set
            {
                this.testContextInstance = value;
            }
        }

        /// <summary>
        /// Test class initialize
        /// </summary>
        /// <param name="testContext"> Test context </param>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // MSTest requires a ClassInitialize method to be public and static and to take a
            // TestContext. It runs once before the first test in the class. The context argument
            // is not passed on; the shared helper takes no parameters.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Cleanup test
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            // Runs after every test method, whether it passed or failed. The three tests fill the
            // same DataCenter and ProjectSettings singletons, so this shared cleanup is the only
            // step between one test's model and the next.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Test initialize
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            // The static flag is set before the shared initializer runs, so that code already sees
            // the deserializing state. Every test sets it again here, so a later test does not
            // depend on an earlier one having left it set.
            ActiveState.Deserializing = true;
            // The false argument is passed straight to the shared helper. Its meaning is defined
            // there, not in this class.
            CommonUnitTestsClass.TestInitialize(false);
        }

        /// <summary>
        /// Test for spring point type
        /// </summary>
        [TestMethod]
        public void DeserializeSpringPointType()
        {
            // The model is held in memory as one XML string. AppendLine ends each fragment with a
            // newline, so the text has one element per line, and nothing is read from disk.
            var data = new StringBuilder();
            // The root Data element holds seven sections in this order: Geometry, ElementTypes,
            // Materials, LoadCases, SolutionParameters, Functions, Layers. The three tests share
            // every section except the spring element type and the SpringType attributes on
            // geometry.
            data.AppendLine(@"<Data>");
            // The geometry is four points, four arcs, two line segments, two planar and two ruled
            // surfaces, and one extruded solid. Every reference between them is written on both
            // ends, for example a curve's S and E points and each point's Curves list.
            data.AppendLine(@"    <Geometry>");
            data.AppendLine(@"      <Points>");
            // SpringType holds an element type Id: the asserts below expect this point's
            // SpringType to be the point spring with Id 1. Curves "1, 2, 6" lists every curve that
            // starts or ends here, since arcs 1 and 2 and segment 6 all touch point 1.
            data.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.6, -1, 0"" Curves=""1, 2, 6"" SpringType=""1"" />");
            data.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.7, 0"" Curves=""1, 2, 5"" SpringType=""1"" />");
            // Points 3 and 4 have no SpringType. The spring's point count must therefore stay at 2
            // after the round trip, which shows that no point without a spring gets attached.
            data.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1.6, -1, 1.2"" Curves=""3, 4, 6"" />");
            data.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.7, 1.2"" Curves=""3, 4, 5"" />");
            data.AppendLine(@"      </Points>");
            data.AppendLine(@"      <Curves>");
            // Arc 1 runs from point 1 to point 2 and arc 2 runs back, so the two arcs close the
            // bottom loop at z = 0. Surfaces "1, 3" matches the edge lists of planar surface 1 and
            // ruled surface 3.
            data.AppendLine(@"        <CircularArc Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" Radius=""0.747386953068977"" Domain=""0, 3.45479640755382"">");
            // Origin is at the Radius from both end points. For point 1, dx = 0.5947 and dy =
            // 0.4526, so sqrt(0.3537 + 0.2049) = 0.7474. XAxis is that offset divided by the
            // radius, so it points at the start point; YAxis is perpendicular to it.
            data.AppendLine(@"          <Plane Origin=""1.00526315789474, -1.45263157894737, 0"" XAxis=""0.795754916062034, 0.605618785675531, 0"" YAxis=""0.605618785675531, -0.795754916062034, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            // Arc 2 has its own origin and a slightly smaller radius, 0.7451. Its XAxis (-0.9365,
            // -0.3508) is the unit offset from that origin toward its start, point 2, so each arc
            // is fixed by its own plane and not by arc 1's.
            data.AppendLine(@"        <CircularArc Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""1"" Surfaces=""1, 4"" Radius=""0.745073350429782"" Domain=""0, 2.87053722561879"">");
            data.AppendLine(@"          <Plane Origin=""0.997727272727273, -1.43863636363636, 0"" XAxis=""-0.936454474347796, -0.350789135342008, 0"" YAxis=""-0.350789135342008, 0.936454474347796, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            // Arcs 3 and 4 repeat arcs 1 and 2 with every z raised to 1.2, the height of the
            // extrusion vector, so they bound the top face through points 3 and 4.
            data.AppendLine(@"        <CircularArc Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""2, 3"" Radius=""0.747386953068977"" Domain=""0, 3.45479640755382"">");
            data.AppendLine(@"          <Plane Origin=""1.00526315789474, -1.45263157894737, 1.2"" XAxis=""0.795754916062034, 0.605618785675531, 0"" YAxis=""0.605618785675531, -0.795754916062034, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""3"" Surfaces=""2, 4"" Radius=""0.745073350429782"" Domain=""0, 2.87053722561879"">");
            data.AppendLine(@"          <Plane Origin=""0.997727272727273, -1.43863636363636, 1.2"" XAxis=""-0.936454474347796, -0.350789135342008, 0"" YAxis=""-0.350789135342008, 0.936454474347796, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            // The two segments are the vertical edges, from point 2 up to point 4 and from point 1
            // up to point 3. Each bounds both ruled side walls, so both list Surfaces "3, 4".
            data.AppendLine(@"        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""2"" E=""4"" Surfaces=""3, 4"" />");
            data.AppendLine(@"        <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""1"" E=""3"" Surfaces=""3, 4"" />");
            data.AppendLine(@"      </Curves>");
            data.AppendLine(@"      <Surfaces>");
            // The planar surfaces are the bottom face, bounded by arcs 1 and 2, and the top face,
            // bounded by arcs 3 and 4. Every surface names solid 1 as its owner.
            data.AppendLine(@"        <PlanarSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2"" Solids=""1"" />");
            data.AppendLine(@"        <PlanarSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 4"" Solids=""1"" />");
            // Each ruled side wall is bounded by one bottom arc, one vertical segment, one top arc
            // and the other vertical segment. Together the two walls join the bottom and top
            // loops.
            data.AppendLine(@"        <RuledSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 5, 3, 6"" Solids=""1"" />");
            data.AppendLine(@"        <RuledSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 6, 4, 5"" Solids=""1"" />");
            data.AppendLine(@"      </Surfaces>");
            data.AppendLine(@"      <Solids>");
            // BaseSurface 1 swept along (0, 0, 1.2) gives exactly the top points at z = 1.2, so
            // the solid agrees with the points and curves that the geometry validity check
            // inspects.
            data.AppendLine(@"        <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""1, 2, 3, 4"" BaseSurface=""1"" ExtrusionVector=""0, 0, 1.2"" />");
            data.AppendLine(@"      </Solids>");
            data.AppendLine(@"    </Geometry>");
            data.AppendLine(@"    <ElementTypes>");
            // The Points list is written as "2, 1", in reverse Id order. The test checks
            // membership only, so the order is not asserted. No PreferredFeType is written here,
            // so the later check for CCSpring checks the value the point type gets
            // without this attribute.
            data.AppendLine(@"      <SpringPointType Id=""1"" Name=""My spring"" Flag=""1"" AutomaticName=""False"" Color=""#FFFF00FF"" Points=""2, 1"" Linearity=""Nonlinear"" IgnoreNegativeJacobian=""True"" IgnoreElementTypeException=""True"">");
            // The point spring has three spring slots. Each slot gives an activation flag, a
            // material Id, a direction and a length, plus a cross-section area. The two unit
            // attributes set how the lengths and areas in the slots are read.
            data.AppendLine(@"        <GeometryPointSpring VectorLengthUnit=""dm"" CrossSectionAreaUnit=""dm^2"">");
            // Slots 1 to 3 use materials 4, 3 and 2, the reverse of Id order. Reading them by Id,
            // not by position in the material list, is what the Material asserts below check.
            data.AppendLine(@"          <Spring1 Activate=""True"" Material=""4"" DirectionVector=""0.3, 0.4, 1.3"" VectorLength=""13.2"" CrossSectionArea=""1.4"" />");
            data.AppendLine(@"          <Spring2 Activate=""True"" Material=""3"" DirectionVector=""0.2, 1.2, 0.3"" VectorLength=""12.2"" CrossSectionArea=""2.5"" />");
            data.AppendLine(@"          <Spring3 Activate=""True"" Material=""2"" DirectionVector=""0.1, 0.2, 1.1"" VectorLength=""10.2"" CrossSectionArea=""22.2"" />");
            data.AppendLine(@"        </GeometryPointSpring>");
            data.AppendLine(@"      </SpringPointType>");
            data.AppendLine(@"    </ElementTypes>");
            // The four spring materials differ only in Id, name, colour and referenced function.
            // Material 1 has no ElementTypes attribute because no spring slot uses it.
            data.AppendLine(@"    <Materials>");
            data.AppendLine(@"      <SpringMaterial Id=""1"" Name=""Spring"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FF808080"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            // Material settings are stored as named generic parameters (enum, real, function) and
            // not as dedicated attributes. The spring tests only need these materials to exist and
            // to be linked.
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            // Function "1" points to AmFunction Id 1 in the Functions section. Each material
            // points to the function with its own Id, so all four function references resolve
            // within this document.
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""1"" />");
            data.AppendLine(@"      </SpringMaterial>");
            // ElementTypes "1" is the material's back link to the point spring with Id 1. The
            // asserts check this side of the link as well as the spring's Material values.
            data.AppendLine(@"      <SpringMaterial Id=""2"" Name=""Spring (2)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FF008000"" ElementTypes=""1"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""2"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"      <SpringMaterial Id=""3"" Name=""Spring (3)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFFFF00"" ElementTypes=""1"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""3"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"      <SpringMaterial Id=""4"" Name=""Spring (4)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFF0000"" ElementTypes=""1"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""4"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"    </Materials>");
            // The load cases and, below, the solution parameters and functions are not asserted.
            // They are written so that the document is a complete model for the serialize step of
            // the round trip.
            data.AppendLine(@"    <LoadCases>");
            data.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            data.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            data.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            data.AppendLine(@"    </LoadCases>");
            data.AppendLine(@"    <SolutionParameters>");
            // The two solver presets differ in SolutionMethod, and only the arc-length preset has
            // an ArcLength child element. These tests only need them present.
            data.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            data.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            data.AppendLine(@"      </AmParameters>");
            data.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            data.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            data.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
            data.AppendLine(@"      </AmParameters>");
            data.AppendLine(@"    </SolutionParameters>");
            data.AppendLine(@"    <Functions>");
            // The four functions are identical apart from Id and Name, and each is referenced by
            // exactly one material's F_of_Eps_diagram parameter.
            data.AppendLine(@"      <AmFunction Id=""1"" Name=""1_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            // The series values are separated by semicolons. MustBeMonotone is true for this
            // series, and -37, 0, 2.17 is strictly increasing, so it meets that rule.
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            // This series has three values, one for each value of the horizontal series. Monotonic
            // order is not required here, although -0.001, 0, 5.8E-05 also increases.
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""2"" Name=""2_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""3"" Name=""3_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""4"" Name=""4_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"    </Functions>");
            data.AppendLine(@"    <Layers>");
            // The single layer lists all four points, six curves, four surfaces and the solid.
            // Each of those entities also names Layer 1, so the membership is written from both
            // sides.
            data.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2, 3, 4"" Curves=""1, 2, 3, 4, 5, 6"" Surfaces=""1, 2, 3, 4"" Solids=""1"" />");
            data.AppendLine(@"    </Layers>");
            data.AppendLine(@"  </Data>");

            // The project settings are assigned after the text is built and before the round trip,
            // so the model is read and written under a 3D static project instead of whatever
            // values the singleton already held.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // deserialize, serialize with model builder, deserialize to compare
            DeserializeHelper.DeserializeSerializeDeserialize(data);

            // check geometry validity
            DeserializeHelper.CheckGeometryValidity();

            // Check values and references
            Assert.AreEqual(DataCenter.Instance.ElementTypes.SpringPointTypes.Count, 1);

            // Index 0 here is a position in the list: the spring is the first and only one. The
            // GmPoints and Materials lookups below use index values that match the Ids written in
            // the XML.
            SpringPointType springPointType = DataCenter.Instance.ElementTypes.SpringPointTypes[0];

            // Id 1 must be kept exactly, because each point's SpringType attribute and each
            // material's ElementTypes attribute refer to the spring by this number.
            Assert.AreEqual(springPointType.Id, 1);
            Assert.AreEqual(springPointType.Name, "My spring");
            // IsVisible must read true after the round trip. The spring's XML has Flag 1 and no
            // other attribute that names visibility.
            Assert.AreEqual(springPointType.IsVisible, true);
            // AutomaticName was written as False, so the user-given name "My spring" checked above
            // must not be replaced by a generated one.
            Assert.AreEqual(springPointType.AutomaticName, false);

            // The expected colour comes from parsing the same hex string that the XML uses, so the
            // test does not have to spell out the ARGB bytes. Byte-for-byte equality with the
            // spring's Color is then compared.
            ParserHelper.TryParse("#FFFF00FF", out Color color, MessageDisplayType.MLCenter, true);
            Assert.AreEqual(springPointType.Color, color);

            // Check links
            Assert.AreEqual(springPointType.Points.Count(), 2);
            // GeometryEntities gives the same count as Points, 2. This means the general geometry
            // view of the spring contains nothing beyond the two points.
            Assert.AreEqual(springPointType.GeometryEntities.Count(), 2);

            // Contains ignores order, so the list written as "2, 1" passes whether or not it comes
            // back sorted.
            Assert.IsTrue(springPointType.Points.Contains(DataCenter.Instance.GmPoints[2]));
            Assert.IsTrue(springPointType.Points.Contains(DataCenter.Instance.GmPoints[1]));

            // The point-to-spring link is checked separately from the spring-to-point list. Both
            // must name the same object, not just equal Ids, for AreEqual to pass with a reference
            // type.
            Assert.AreEqual(DataCenter.Instance.GmPoints[2].SpringType, springPointType);
            Assert.AreEqual(DataCenter.Instance.GmPoints[1].SpringType, springPointType);

            // Check extended properties
            Assert.AreEqual(springPointType.PreferredFeType, FeType.CCSpring);
            // The string Nonlinear in the XML must come back as the matching GeometricalLinearity
            // value. The curve and surface tests use Seminonlinear and Linear, so together the
            // three tests cover all three of those names.
            Assert.AreEqual(springPointType.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(springPointType.IgnoreNegativeJacobian, true);
            Assert.AreEqual(springPointType.IgnoreElementTypeException, true);

            // The as-cast gives null if Geometry is some other class. In that case every following
            // geometry assert would throw instead of comparing values.
            var geometry = springPointType.Geometry as GeometryPointSpring;

            // The unit strings are kept exactly as written, "dm" and "dm^2". The length and area
            // checks below pass these stored strings back into the converter.
            Assert.AreEqual(geometry.VectorLengthUnit, "dm");
            Assert.AreEqual(geometry.CrossSectionAreaUnit, "dm^2");
            // All three slots are active in every test, so each slot's material, vector and size
            // must be read. None is skipped as inactive.
            Assert.AreEqual(geometry.ActivateSpring1, true);
            Assert.AreEqual(geometry.ActivateSpring2, true);
            Assert.AreEqual(geometry.ActivateSpring3, true);
            // The slot materials are checked against the material objects with Ids 4, 3 and 2. A
            // reader that filled slots in material-list order would give 2, 3, 4 and fail.
            Assert.AreEqual(geometry.Material1, DataCenter.Instance.Materials[4]);
            Assert.AreEqual(geometry.Material2, DataCenter.Instance.Materials[3]);
            Assert.AreEqual(geometry.Material3, DataCenter.Instance.Materials[2]);

            // Each used material's ElementTypes must include the spring after the round trip.
            // Material 1 is not checked, because it is linked to no spring.
            Assert.IsTrue(DataCenter.Instance.Materials[4].ElementTypes.Contains(springPointType));
            Assert.IsTrue(DataCenter.Instance.Materials[3].ElementTypes.Contains(springPointType));
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(springPointType));

            // The direction is expected exactly as written and not scaled to unit length. Its
            // length is sqrt(0.09 + 0.16 + 1.69) = sqrt(1.94) ≈ 1.393, so normalizing it on read
            // would fail this check.
            Assert.IsTrue(geometry.DirectionVector1 == new CcVector3d(0.3, 0.4, 1.3));
            Assert.IsTrue(geometry.DirectionVector2 == new CcVector3d(0.2, 1.2, 0.3));
            Assert.IsTrue(geometry.DirectionVector3 == new CcVector3d(0.1, 0.2, 1.1));

            // The stored length is the file value converted from the file unit to the default
            // unit. The expected value is worked out with the same converter and unit string, so
            // the test does not depend on which unit is the default.
            Assert.AreEqual(geometry.VectorLength1, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 13.2));
            Assert.AreEqual(geometry.VectorLength2, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 12.2));
            Assert.AreEqual(geometry.VectorLength3, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 10.2));

            // Areas use their own unit string, "dm^2", so a squared unit is converted separately
            // from the "dm" lengths.
            Assert.AreEqual(geometry.CrossSectionArea1, UnitsConverter.ConvertToDefaultUnits(geometry.CrossSectionAreaUnit, 1.4));
            Assert.AreEqual(geometry.CrossSectionArea2, UnitsConverter.ConvertToDefaultUnits(geometry.CrossSectionAreaUnit, 2.5));
            Assert.AreEqual(geometry.CrossSectionArea3, UnitsConverter.ConvertToDefaultUnits(geometry.CrossSectionAreaUnit, 22.2));
        }

        /// <summary>
        /// Test for spring curve type
        /// </summary>
        [TestMethod]
        public void DeserializeSpringCurveType()
        {
            // The document repeats the first test's model, but the springs are moved from points
            // to curves: arcs 1 and 2 and segment 5 carry the curve spring's Id.
            var data = new StringBuilder();
            data.AppendLine(@"<Data>");
            data.AppendLine(@"    <Geometry>");
            data.AppendLine(@"      <Points>");
            // No point carries a SpringType in this test, so the only spring links in the model
            // are on curves.
            data.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.6, -1, 0"" Curves=""1, 2, 6"" />");
            data.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.7, 0"" Curves=""1, 2, 5"" />");
            data.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1.6, -1, 1.2"" Curves=""3, 4, 6"" />");
            data.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.7, 1.2"" Curves=""3, 4, 5"" />");
            data.AppendLine(@"      </Points>");
            data.AppendLine(@"      <Curves>");
            // SpringType "2" names the curve spring's Id. The Id differs from the point test's 1,
            // so a lookup that assumed Id 1 would not find the spring.
            data.AppendLine(@"        <CircularArc Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" SpringType=""2"" Radius=""0.747386953068977"" Domain=""0, 3.45479640755382"">");
            data.AppendLine(@"          <Plane Origin=""1.00526315789474, -1.45263157894737, 0"" XAxis=""0.795754916062034, 0.605618785675531, 0"" YAxis=""0.605618785675531, -0.795754916062034, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""1"" Surfaces=""1, 4"" SpringType=""2"" Radius=""0.745073350429782"" Domain=""0, 2.87053722561879"">");
            data.AppendLine(@"          <Plane Origin=""0.997727272727273, -1.43863636363636, 0"" XAxis=""-0.936454474347796, -0.350789135342008, 0"" YAxis=""-0.350789135342008, 0.936454474347796, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""2, 3"" Radius=""0.747386953068977"" Domain=""0, 3.45479640755382"">");
            data.AppendLine(@"          <Plane Origin=""1.00526315789474, -1.45263157894737, 1.2"" XAxis=""0.795754916062034, 0.605618785675531, 0"" YAxis=""0.605618785675531, -0.795754916062034, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""3"" Surfaces=""2, 4"" Radius=""0.745073350429782"" Domain=""0, 2.87053722561879"">");
            data.AppendLine(@"          <Plane Origin=""0.997727272727273, -1.43863636363636, 1.2"" XAxis=""-0.936454474347796, -0.350789135342008, 0"" YAxis=""-0.350789135342008, 0.936454474347796, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            // The spring covers both curve kinds: two circular arcs and this line segment share
            // the same curve spring.
            data.AppendLine(@"        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""2"" E=""4"" Surfaces=""3, 4"" SpringType=""2"" />");
            // Segment 6 and arcs 3 and 4 have no spring, which is why the curve count must come
            // back as 3.
            data.AppendLine(@"        <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""1"" E=""3"" Surfaces=""3, 4"" />");
            data.AppendLine(@"      </Curves>");
            data.AppendLine(@"      <Surfaces>");
            data.AppendLine(@"        <PlanarSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2"" Solids=""1"" />");
            data.AppendLine(@"        <PlanarSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 4"" Solids=""1"" />");
            data.AppendLine(@"        <RuledSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 5, 3, 6"" Solids=""1"" />");
            data.AppendLine(@"        <RuledSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 6, 4, 5"" Solids=""1"" />");
            data.AppendLine(@"      </Surfaces>");
            data.AppendLine(@"      <Solids>");
            data.AppendLine(@"        <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""1, 2, 3, 4"" BaseSurface=""1"" ExtrusionVector=""0, 0, 1.2"" />");
            data.AppendLine(@"      </Solids>");
            data.AppendLine(@"    </Geometry>");
            data.AppendLine(@"    <ElementTypes>");
            // The Curves list "1, 5, 2" is in neither Id nor file order. No PreferredFeType is
            // written and none is asserted, and Linearity Seminonlinear covers the third enum
            // name.
            data.AppendLine(@"      <SpringCurveType Id=""2"" Name=""MyCurveSpring"" Flag=""1"" AutomaticName=""False"" Color=""#FF008000"" Curves=""1, 5, 2"" Linearity=""Seminonlinear"" IgnoreNegativeJacobian=""True"" IgnoreElementTypeException=""True"">");
            // Curve springs carry Thickness and IsVectorLocal in each slot instead of a
            // cross-section area. Both lengths and thicknesses are given in cm.
            data.AppendLine(@"        <GeometryCurveSpring VectorLengthUnit=""cm"" ThicknessUnit=""cm"">");
            // Here the materials run 2, 3, 4 in slot order, the opposite of the point test.
            // Between the two tests, filling slots in either material-list order would fail one of
            // them.
            data.AppendLine(@"          <Spring1 Activate=""True"" Material=""2"" IsVectorLocal=""True"" Thickness=""100.1"" DirectionVector=""0.1, 0.2, 0.3"" VectorLength=""10.1"" />");
            data.AppendLine(@"          <Spring2 Activate=""True"" Material=""3"" IsVectorLocal=""True"" Thickness=""200.2"" DirectionVector=""0.4, 0.5, 0.6"" VectorLength=""20.2"" />");
            data.AppendLine(@"          <Spring3 Activate=""True"" Material=""4"" IsVectorLocal=""True"" Thickness=""300.3"" DirectionVector=""0.7, 0.8, 0.9"" VectorLength=""30.3"" />");
            data.AppendLine(@"        </GeometryCurveSpring>");
            data.AppendLine(@"      </SpringCurveType>");
            data.AppendLine(@"    </ElementTypes>");
            data.AppendLine(@"    <Materials>");
            data.AppendLine(@"      <SpringMaterial Id=""1"" Name=""Spring"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FF808080"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""1"" />");
            data.AppendLine(@"      </SpringMaterial>");
            // Each used material points back to element type 2, the curve spring. Material 1 again
            // has no ElementTypes link.
            data.AppendLine(@"      <SpringMaterial Id=""2"" Name=""Spring (2)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FF008000"" ElementTypes=""2"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""2"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"      <SpringMaterial Id=""3"" Name=""Spring (3)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFFFF00"" ElementTypes=""2"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""3"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"      <SpringMaterial Id=""4"" Name=""Spring (4)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFF0000"" ElementTypes=""2"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""4"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"    </Materials>");
            data.AppendLine(@"    <LoadCases>");
            data.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            data.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            data.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            data.AppendLine(@"    </LoadCases>");
            data.AppendLine(@"    <SolutionParameters>");
            data.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            data.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            data.AppendLine(@"      </AmParameters>");
            data.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            data.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            data.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
            data.AppendLine(@"      </AmParameters>");
            data.AppendLine(@"    </SolutionParameters>");
            data.AppendLine(@"    <Functions>");
            data.AppendLine(@"      <AmFunction Id=""1"" Name=""1_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""2"" Name=""2_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""3"" Name=""3_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""4"" Name=""4_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"    </Functions>");
            data.AppendLine(@"    <Layers>");
            data.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2, 3, 4"" Curves=""1, 2, 3, 4, 5, 6"" Surfaces=""1, 2, 3, 4"" Solids=""1"" />");
            data.AppendLine(@"    </Layers>");
            data.AppendLine(@"  </Data>");

            // The same 3D static settings are assigned before the round trip, so each test sets
            // its own project settings.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // deserialize, serialize with model builder, deserialize to compare
            DeserializeHelper.DeserializeSerializeDeserialize(data);

            // check geometry validity
            DeserializeHelper.CheckGeometryValidity();

            // Check values and references
            Assert.AreEqual(DataCenter.Instance.ElementTypes.SpringCurveTypes.Count, 1);

            // Index 0 is again the first and only curve spring. Its Id is 2, which shows that list
            // position and Id are separate.
            SpringCurveType springCurveType = DataCenter.Instance.ElementTypes.SpringCurveTypes[0];

            // The curve spring must keep Id 2, not be renumbered to 1, even though it is the only
            // element type in the document.
            Assert.AreEqual(springCurveType.Id, 2);
            Assert.AreEqual(springCurveType.Name, "MyCurveSpring");
            Assert.AreEqual(springCurveType.IsVisible, true);
            Assert.AreEqual(springCurveType.AutomaticName, false);

            // The colour #FF008000 is parsed the same way as in the point test, through the same
            // helper and message-display options.
            ParserHelper.TryParse("#FF008000", out Color color, MessageDisplayType.MLCenter, true);
            Assert.AreEqual(springCurveType.Color, color);

            // Check links
            Assert.AreEqual(springCurveType.Curves.Count(), 3);
            // The general geometry view must hold the same three curves as Curves, mixing arcs and
            // a segment.
            Assert.AreEqual(springCurveType.GeometryEntities.Count(), 3);

            // The GmCurves lookups use the curve Ids from the XML: 1, 5 and 2.
            Assert.IsTrue(springCurveType.Curves.Contains(DataCenter.Instance.GmCurves[1]));
            Assert.IsTrue(springCurveType.Curves.Contains(DataCenter.Instance.GmCurves[5]));
            Assert.IsTrue(springCurveType.Curves.Contains(DataCenter.Instance.GmCurves[2]));

            // SpringType is read through a cast to GmSimpleCurve, for an arc and a segment alike.
            // If the lookup returned another class, the as-cast would give null and the property
            // read would throw.
            Assert.AreEqual((DataCenter.Instance.GmCurves[1] as GmSimpleCurve).SpringType, springCurveType);
            Assert.AreEqual((DataCenter.Instance.GmCurves[5] as GmSimpleCurve).SpringType, springCurveType);
            Assert.AreEqual((DataCenter.Instance.GmCurves[2] as GmSimpleCurve).SpringType, springCurveType);

            // Check extended properties
            Assert.AreEqual(springCurveType.Linearity, GeometricalLinearity.Seminonlinear);
            // Both ignore flags were written as True and must stay true after the round trip.
            Assert.AreEqual(springCurveType.IgnoreNegativeJacobian, true);
            Assert.AreEqual(springCurveType.IgnoreElementTypeException, true);

            // Same as-cast pattern as in the point test: if Geometry is not a GeometryCurveSpring,
            // every later read fails with a null reference.
            var geometry = springCurveType.Geometry as GeometryCurveSpring;

            // Lengths and thicknesses share the unit "cm" here, but each is stored and checked
            // under its own property.
            Assert.AreEqual(geometry.VectorLengthUnit, "cm");
            Assert.AreEqual(geometry.ThicknessUnit, "cm");
            Assert.AreEqual(geometry.ActivateSpring1, true);
            Assert.AreEqual(geometry.ActivateSpring2, true);
            Assert.AreEqual(geometry.ActivateSpring3, true);
            // IsVectorLocal is read for each slot. All three are True, so the slots are not told
            // apart by this flag.
            Assert.AreEqual(geometry.IsVectorLocal1, true);
            Assert.AreEqual(geometry.IsVectorLocal2, true);
            Assert.AreEqual(geometry.IsVectorLocal3, true);
            // The slot materials must be the material objects with Ids 2, 3 and 4, in that slot
            // order.
            Assert.AreEqual(geometry.Material1, DataCenter.Instance.Materials[2]);
            Assert.AreEqual(geometry.Material2, DataCenter.Instance.Materials[3]);
            Assert.AreEqual(geometry.Material3, DataCenter.Instance.Materials[4]);

            // The reverse links from materials 2, 3 and 4 to the curve spring are checked with
            // Contains, so any order in ElementTypes is accepted.
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(springCurveType));
            Assert.IsTrue(DataCenter.Instance.Materials[3].ElementTypes.Contains(springCurveType));
            Assert.IsTrue(DataCenter.Instance.Materials[4].ElementTypes.Contains(springCurveType));

            // The direction vectors are expected exactly as written, not normalized. For example,
            // (0.1, 0.2, 0.3) has length sqrt(0.14) ≈ 0.374.
            Assert.IsTrue(geometry.DirectionVector1 == new CcVector3d(0.1, 0.2, 0.3));
            Assert.IsTrue(geometry.DirectionVector2 == new CcVector3d(0.4, 0.5, 0.6));
            Assert.IsTrue(geometry.DirectionVector3 == new CcVector3d(0.7, 0.8, 0.9));

            // The expected values go through the same cm-to-default conversion as the stored
            // values, so any change in the default unit affects both sides alike.
            Assert.AreEqual(geometry.VectorLength1, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 10.1));
            Assert.AreEqual(geometry.VectorLength2, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 20.2));
            Assert.AreEqual(geometry.VectorLength3, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 30.3));

            // Thickness is converted with ThicknessUnit, not VectorLengthUnit. Keeping the units
            // separate means the two properties could differ without changing this check.
            Assert.AreEqual(geometry.Thickness1, UnitsConverter.ConvertToDefaultUnits(geometry.ThicknessUnit, 100.1));
            Assert.AreEqual(geometry.Thickness2, UnitsConverter.ConvertToDefaultUnits(geometry.ThicknessUnit, 200.2));
            Assert.AreEqual(geometry.Thickness3, UnitsConverter.ConvertToDefaultUnits(geometry.ThicknessUnit, 300.3));
        }

        /// <summary>
        /// Test for spring surface type
        /// </summary>
        [TestMethod]
        public void DeserializeSpringSurfaceType()
        {
            // The third document is the same model again, with the spring on surfaces 1, 3 and 4.
            var data = new StringBuilder();
            data.AppendLine(@"<Data>");
            data.AppendLine(@"    <Geometry>");
            data.AppendLine(@"      <Points>");
            data.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.6, -1, 0"" Curves=""1, 2, 6"" />");
            data.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.7, 0"" Curves=""1, 2, 5"" />");
            data.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1.6, -1, 1.2"" Curves=""3, 4, 6"" />");
            data.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.7, 1.2"" Curves=""3, 4, 5"" />");
            data.AppendLine(@"      </Points>");
            data.AppendLine(@"      <Curves>");
            data.AppendLine(@"        <CircularArc Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" Radius=""0.747386953068977"" Domain=""0, 3.45479640755382"">");
            data.AppendLine(@"          <Plane Origin=""1.00526315789474, -1.45263157894737, 0"" XAxis=""0.795754916062034, 0.605618785675531, 0"" YAxis=""0.605618785675531, -0.795754916062034, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""1"" Surfaces=""1, 4"" Radius=""0.745073350429782"" Domain=""0, 2.87053722561879"">");
            data.AppendLine(@"          <Plane Origin=""0.997727272727273, -1.43863636363636, 0"" XAxis=""-0.936454474347796, -0.350789135342008, 0"" YAxis=""-0.350789135342008, 0.936454474347796, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""2, 3"" Radius=""0.747386953068977"" Domain=""0, 3.45479640755382"">");
            data.AppendLine(@"          <Plane Origin=""1.00526315789474, -1.45263157894737, 1.2"" XAxis=""0.795754916062034, 0.605618785675531, 0"" YAxis=""0.605618785675531, -0.795754916062034, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <CircularArc Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""3"" Surfaces=""2, 4"" Radius=""0.745073350429782"" Domain=""0, 2.87053722561879"">");
            data.AppendLine(@"          <Plane Origin=""0.997727272727273, -1.43863636363636, 1.2"" XAxis=""-0.936454474347796, -0.350789135342008, 0"" YAxis=""-0.350789135342008, 0.936454474347796, 0"" />");
            data.AppendLine(@"        </CircularArc>");
            data.AppendLine(@"        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""2"" E=""4"" Surfaces=""3, 4"" />");
            data.AppendLine(@"        <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""1"" E=""3"" Surfaces=""3, 4"" />");
            data.AppendLine(@"      </Curves>");
            data.AppendLine(@"      <Surfaces>");
            // Bottom face 1 carries the surface spring's Id 3. A planar and two ruled surfaces
            // share the spring below.
            data.AppendLine(@"        <PlanarSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2"" Solids=""1"" SpringType=""3"" />");
            // Top face 2 has no SpringType, which is why the surface count must come back as 3
            // rather than 4.
            data.AppendLine(@"        <PlanarSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 4"" Solids=""1"" />");
            // Both ruled side walls carry the spring, so the spring mixes a planar surface with
            // ruled ones.
            data.AppendLine(@"        <RuledSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 5, 3, 6"" Solids=""1"" SpringType=""3"" />");
            data.AppendLine(@"        <RuledSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 6, 4, 5"" Solids=""1"" SpringType=""3"" />");
            data.AppendLine(@"      </Surfaces>");
            data.AppendLine(@"      <Solids>");
            data.AppendLine(@"        <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""1, 2, 3, 4"" BaseSurface=""1"" ExtrusionVector=""0, 0, 1.2"" />");
            data.AppendLine(@"      </Solids>");
            data.AppendLine(@"    </Geometry>");
            data.AppendLine(@"    <ElementTypes>");
            // Surfaces "3, 4, 1" puts the planar face last. This spring writes PreferredFeType
            // explicitly, and Linearity Linear is the third enum name across the tests.
            data.AppendLine(@"      <SpringSurfaceType Id=""3"" Name=""SurfSpring"" Flag=""1"" AutomaticName=""False"" Color=""#FF0000FF"" Surfaces=""3, 4, 1"" PreferredFeType=""CCPlaneSpring"" Linearity=""Linear"" IgnoreNegativeJacobian=""True"" IgnoreElementTypeException=""True"">");
            // Surface springs have one unit attribute, for vector length, and no area or thickness
            // field in each slot.
            data.AppendLine(@"        <GeometrySurfaceSpring VectorLengthUnit=""dm"">");
            // The materials run 3, 2, 4, neither ascending nor descending. Only a lookup by Id can
            // fill the slots the way the asserts expect.
            data.AppendLine(@"          <Spring1 Activate=""True"" Material=""3"" IsVectorLocal=""True"" DirectionVector=""2.2, 3.3, 4.4"" VectorLength=""10.1"" />");
            data.AppendLine(@"          <Spring2 Activate=""True"" Material=""2"" IsVectorLocal=""True"" DirectionVector=""5.5, 6.6, 7.7"" VectorLength=""20.2"" />");
            // The third slot's direction has a last value, 10.1, that does not follow the pattern
            // of the first two values. The vector is still compared exactly as written.
            data.AppendLine(@"          <Spring3 Activate=""True"" Material=""4"" IsVectorLocal=""True"" DirectionVector=""8.8, 9.9, 10.1"" VectorLength=""30.3"" />");
            data.AppendLine(@"        </GeometrySurfaceSpring>");
            data.AppendLine(@"      </SpringSurfaceType>");
            data.AppendLine(@"    </ElementTypes>");
            data.AppendLine(@"    <Materials>");
            data.AppendLine(@"      <SpringMaterial Id=""1"" Name=""Spring"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FF808080"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""1"" />");
            data.AppendLine(@"      </SpringMaterial>");
            // Materials 2, 3 and 4 point back to element type 3, the surface spring.
            data.AppendLine(@"      <SpringMaterial Id=""2"" Name=""Spring (2)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FF008000"" ElementTypes=""3"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""2"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"      <SpringMaterial Id=""3"" Name=""Spring (3)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFFFF00"" ElementTypes=""3"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""3"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"      <SpringMaterial Id=""4"" Name=""Spring (4)"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFF0000"" ElementTypes=""3"">");
            data.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            data.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            data.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            data.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            data.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""4"" />");
            data.AppendLine(@"      </SpringMaterial>");
            data.AppendLine(@"    </Materials>");
            data.AppendLine(@"    <LoadCases>");
            data.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            data.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            data.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            data.AppendLine(@"    </LoadCases>");
            data.AppendLine(@"    <SolutionParameters>");
            data.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            data.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            data.AppendLine(@"      </AmParameters>");
            data.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            data.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            data.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
            data.AppendLine(@"      </AmParameters>");
            data.AppendLine(@"    </SolutionParameters>");
            data.AppendLine(@"    <Functions>");
            data.AppendLine(@"      <AmFunction Id=""1"" Name=""1_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""2"" Name=""2_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""3"" Name=""3_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"      <AmFunction Id=""4"" Name=""4_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"">");
            data.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            data.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            data.AppendLine(@"      </AmFunction>");
            data.AppendLine(@"    </Functions>");
            data.AppendLine(@"    <Layers>");
            data.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2, 3, 4"" Curves=""1, 2, 3, 4, 5, 6"" Surfaces=""1, 2, 3, 4"" Solids=""1"" />");
            data.AppendLine(@"    </Layers>");
            data.AppendLine(@"  </Data>");

            // The surface test also sets its own project settings before the round trip instead of
            // relying on an earlier test.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // deserialize, serialize with model builder, deserialize to compare
            DeserializeHelper.DeserializeSerializeDeserialize(data);

            // check geometry validity
            DeserializeHelper.CheckGeometryValidity();

            // Check values and references
            Assert.AreEqual(DataCenter.Instance.ElementTypes.SpringSurfaceTypes.Count, 1);

            // Index 0 is the only surface spring, and its Id is 3.
            SpringSurfaceType springSurfaceType = DataCenter.Instance.ElementTypes.SpringSurfaceTypes[0];

            // Id 3 must be kept, because three surfaces and three materials refer to the spring by
            // it.
            Assert.AreEqual(springSurfaceType.Id, 3);
            Assert.AreEqual(springSurfaceType.Name, "SurfSpring");
            Assert.AreEqual(springSurfaceType.IsVisible, true);
            Assert.AreEqual(springSurfaceType.AutomaticName, false);

            // Expected blue, parsed from the same string as in the XML.
            ParserHelper.TryParse("#FF0000FF", out Color color, MessageDisplayType.MLCenter, true);
            Assert.AreEqual(springSurfaceType.Color, color);

            // Check links
            Assert.AreEqual(springSurfaceType.Surfaces.Count(), 3);
            // The general geometry view must hold exactly the three linked surfaces.
            Assert.AreEqual(springSurfaceType.GeometryEntities.Count(), 3);

            // GmSurfaces is looked up with the surface Ids 3, 4 and 1 taken from the XML.
            Assert.IsTrue(springSurfaceType.Surfaces.Contains(DataCenter.Instance.GmSurfaces[3]));
            Assert.IsTrue(springSurfaceType.Surfaces.Contains(DataCenter.Instance.GmSurfaces[4]));
            Assert.IsTrue(springSurfaceType.Surfaces.Contains(DataCenter.Instance.GmSurfaces[1]));

            // Unlike the curve test, SpringType is read straight from the GmSurfaces entry with no
            // cast.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[3].SpringType, springSurfaceType);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[4].SpringType, springSurfaceType);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].SpringType, springSurfaceType);

            // Check extended properties
            Assert.AreEqual(springSurfaceType.Linearity, GeometricalLinearity.Linear);
            // The ignore flags were written as True for every spring kind, and each test checks
            // both of them.
            Assert.AreEqual(springSurfaceType.IgnoreNegativeJacobian, true);
            Assert.AreEqual(springSurfaceType.IgnoreElementTypeException, true);

            // Same as-cast: a Geometry of another class would make every following read throw.
            var geometry = springSurfaceType.Geometry as GeometrySurfaceSpring;

            // Only VectorLengthUnit exists for surface springs, so it is the only unit string
            // checked.
            Assert.AreEqual(geometry.VectorLengthUnit, "dm");
            Assert.AreEqual(geometry.ActivateSpring1, true);
            Assert.AreEqual(geometry.ActivateSpring2, true);
            Assert.AreEqual(geometry.ActivateSpring3, true);
            // Each slot's local-vector flag must come back True.
            Assert.AreEqual(geometry.IsVectorLocal1, true);
            Assert.AreEqual(geometry.IsVectorLocal2, true);
            Assert.AreEqual(geometry.IsVectorLocal3, true);
            // The slot materials must be the objects with Ids 3, 2 and 4, in the shuffled order of
            // the XML.
            Assert.AreEqual(geometry.Material1, DataCenter.Instance.Materials[3]);
            Assert.AreEqual(geometry.Material2, DataCenter.Instance.Materials[2]);
            Assert.AreEqual(geometry.Material3, DataCenter.Instance.Materials[4]);

            // The reverse links are checked in Id order 2, 3, 4 instead of slot order. Contains
            // ignores order, so the two orders can differ.
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(springSurfaceType));
            Assert.IsTrue(DataCenter.Instance.Materials[3].ElementTypes.Contains(springSurfaceType));
            Assert.IsTrue(DataCenter.Instance.Materials[4].ElementTypes.Contains(springSurfaceType));

            // The directions must match the written values exactly. For example, (2.2, 3.3, 4.4)
            // is far from unit length and must not be rescaled.
            Assert.IsTrue(geometry.DirectionVector1 == new CcVector3d(2.2, 3.3, 4.4));
            Assert.IsTrue(geometry.DirectionVector2 == new CcVector3d(5.5, 6.6, 7.7));
            Assert.IsTrue(geometry.DirectionVector3 == new CcVector3d(8.8, 9.9, 10.1));

            // Expected lengths come from converting the dm values with the spring's own stored
            // unit string, the same way as in the other two tests.
            Assert.AreEqual(geometry.VectorLength1, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 10.1));
            Assert.AreEqual(geometry.VectorLength2, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 20.2));
            Assert.AreEqual(geometry.VectorLength3, UnitsConverter.ConvertToDefaultUnits(geometry.VectorLengthUnit, 30.3));
        }
    }
}
