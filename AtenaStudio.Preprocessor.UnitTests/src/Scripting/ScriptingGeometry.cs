/*
 * Drives the preprocessor through its script language and checks the model that results. Each test
 * builds script text, runs it through ScriptExecuteCommand and asserts on the collections of the
 * DataCenter singleton, which the asserts read by keys starting at 1. Several tests also take
 * lines from the ScriptManager history, reset the model with
 * CommonUnitTestsClass.TestInitialize(true) and replay those lines to check that the same geometry
 * comes back. Others step interactive commands, project save and load, and the BVH builder
 * directly. Model, history and commands are shared singletons, so the per-test initialize and
 * cleanup hooks run around every test.
 */
using System;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    public partial class ScriptingGeometry
    {
        /// <summary>
        /// Backing field for TestContext; MSTest sets it through the property before each test
        /// runs.
        /// </summary>
        private TestContext testContextInstance;

        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }

        #region Test Initialization and Cleanup

        /// <summary>
        /// Runs once, before any test in the class, and hands setup to the shared helper; the
        /// testContext argument is not used.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after each test, so a model built by one test does not leak into the next through
        /// the DataCenter singleton.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Runs before each test; the tests that replay history call the same method with true
        /// again to reset the model mid-test.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        #endregion

        [TestMethod]
        public void CreateCircularArcs_StartInteriorEnd()
        {
            var script = new StringBuilder();
            // Plain arc: only its start and end become model points, so it adds 2 points and 1
            // curve; the interior point only fixes the circle.
            script.AppendLine("circularArc(method = \"StartInteriorEnd\", startPoint = [3, -3, 0], interiorPoint = [0, -3, 0], endPoint = [1.2, -1.8, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 0");
            // With createCircle the arc becomes a full circle stored as two half arcs (curves 2
            // and 3) with 2 points, and createCircularSurface adds surface 1 bounded by them,
            // giving totals of 4 points, 3 curves and 1 surface.
            script.AppendLine("circularArc(method = \"StartInteriorEnd\", startPoint = [0, 0.5, 0], interiorPoint = [-1.5, 0.5, 0], endPoint = [-1.5, -0.5, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 1");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 4);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 3);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 1);

            // Curve 1 comes from the first script line, so its start and end must equal the typed
            // coordinates exactly.
            var arcCurve1 = DataCenter.Instance.GmCurves[1] as GmCircularArcCurve;
            Assert.AreEqual(arcCurve1.StartPoint.Location, new CcPoint3d(3, -3, 0));
            Assert.AreEqual(arcCurve1.EndPoint.Location, new CcPoint3d(1.2, -1.8, 0));
            Assert.AreEqual(arcCurve1.CcCircularArcCurve.AngleDegrees, 270);
            Assert.AreEqual(DataCenter.Instance.GmPoints[1].ParentCurves.First(), arcCurve1);
            Assert.AreEqual(DataCenter.Instance.GmPoints[2].ParentCurves.First(), arcCurve1);

            var surface2 = DataCenter.Instance.GmSurfaces[1];
            var arcCurve2 = DataCenter.Instance.GmCurves[2] as GmCircularArcCurve;
            Assert.AreEqual(arcCurve2.ParentSurfaces.First(), surface2);
            Assert.AreEqual(arcCurve2.CcCircularArcCurve.AngleDegrees, 180);
            var arcCurve3 = DataCenter.Instance.GmCurves[3] as GmCircularArcCurve;
            Assert.AreEqual(arcCurve3.ParentSurfaces.First(), surface2);
            // Rounded to 5 places because the second half of the circle is computed and may miss
            // 180 by a floating-point residue.
            Assert.AreEqual(Math.Round(arcCurve3.CcCircularArcCurve.AngleDegrees, 5), 180);
            Assert.IsTrue(surface2.OuterBoundary.Edges.Contains(arcCurve2));
            Assert.IsTrue(surface2.OuterBoundary.Edges.Contains(arcCurve3));

            // Each arc test ends with the shared undo helper called with true, after all model
            // checks.
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void CreateCircularArcs_StartEndInterior()
        {
            var script = new StringBuilder();
            // Worked example: the chord from (1.5,-0.5) to (0,-0.5) has length 1.5 and its
            // perpendicular bisector is x = 0.75. Equal distances to (0.3,-1.1) give centre y =
            // -0.5, on the chord itself, so the radius is 0.75 and the arc spans 180 degrees, as
            // asserted below.
            script.AppendLine("circularArc(method = \"StartEndInterior\", startPoint = [1.5, -0.5, 0], endPoint = [0, -0.5, 0], interiorPoint = [0.3, -1.1, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 0");
            // Worked example: the chord has length 1 and centre x = -1. Setting 0.25 + (y-0.5)^2
            // equal to (y+0.5)^2 for the interior point (-1,-0.5) gives y = 0.125, so the radius
            // is 0.5 + 0.125 = 0.625, an exact binary value the assert compares without rounding.
            script.AppendLine("circularArc(method = \"StartEndInterior\", startPoint = [-0.5, 0.5, 0], endPoint = [-1.5, 0.5, 0], interiorPoint = [-1, -0.5, 0], createCircle = \"False\", createCircularSurface = \"False\", name = \"my arc\") # id = 1");
            // The centre works out to (1,0.5) with radius 0.5, so (1,1) and (1,0) are
            // diametrically opposite. The full circle is therefore stored as curves 3 and 4, both
            // 180 degrees, sharing points 5 and 6.
            script.AppendLine("circularArc(method = \"StartEndInterior\", startPoint = [1, 1, 0], endPoint = [1, 0, 0], interiorPoint = [0.6, 0.2, 0], createCircle = \"True\", createCircularSurface = \"False\") # id = 2");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Totals: 2 points per script line gives 6 points, and curves 1 + 1 + 2 give 4. No
            // line asks for a surface.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 6);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 4);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 0);

            var arcCurve1 = DataCenter.Instance.GmCurves[1] as GmCircularArcCurve;
            Assert.AreEqual(arcCurve1.StartPoint.Location, new CcPoint3d(1.5, -0.5, 0));
            Assert.AreEqual(arcCurve1.EndPoint.Location, new CcPoint3d(0, -0.5, 0));
            // The chord length 1.5 is exactly twice the radius asserted below, which confirms the
            // half circle.
            Assert.AreEqual((arcCurve1.StartPoint.Location - arcCurve1.EndPoint.Location).Length, 1.5);
            Assert.AreEqual(Math.Round(arcCurve1.CcCircularArcCurve.AngleDegrees, 5), 180);
            Assert.AreEqual(Math.Round(arcCurve1.CcCircularArcCurve.Radius, 5), 0.75);

            var arcCurve2 = DataCenter.Instance.GmCurves[2] as GmCircularArcCurve;
            Assert.AreEqual(arcCurve2.StartPoint.Location, new CcPoint3d(-0.5, 0.5, 0));
            Assert.AreEqual(arcCurve2.EndPoint.Location, new CcPoint3d(-1.5, 0.5, 0));
            Assert.AreEqual(Math.Round((arcCurve2.StartPoint.Location - arcCurve2.EndPoint.Location).Length, 5), 1);
            Assert.AreEqual(arcCurve2.CcCircularArcCurve.Radius, 0.625);

            var arcCurve3 = DataCenter.Instance.GmCurves[3] as GmCircularArcCurve;
            var arcCurve4 = DataCenter.Instance.GmCurves[4] as GmCircularArcCurve;
            var point5 = DataCenter.Instance.GmPoints[5];
            var point6 = DataCenter.Instance.GmPoints[6];
            Assert.AreEqual(point5.Location, new CcPoint3d(1, 1, 0));
            // Both halves of the circle must list each of the two shared points as a parent, not
            // just one half.
            Assert.IsTrue(point5.ParentCurves.Contains(arcCurve3));
            Assert.IsTrue(point5.ParentCurves.Contains(arcCurve4));
            Assert.IsTrue(point6.ParentCurves.Contains(arcCurve3));
            Assert.IsTrue(point6.ParentCurves.Contains(arcCurve4));
            Assert.AreEqual(Math.Round(arcCurve3.CcCircularArcCurve.AngleDegrees, 5), 180);
            Assert.AreEqual(Math.Round(arcCurve4.CcCircularArcCurve.AngleDegrees, 5), 180);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void CreateCircularArcs_CenterStartAngle()
        {
            var script = new StringBuilder();
            // Radius is the distance from centre (1.5,0) to start (1.5,-1), which is 1. The sweep
            // is the typed 135 degrees.
            script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [1.5, 0, 0], startPoint = [1.5, -1, 0], angleInDegrees = 135, anglePoint = [-2.4, 3.6, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 0");
            // Defines a global parameter that the next line uses by name; its own key is 1 in
            // GlobalParameters, separate from the curve keys.
            script.AppendLine("globalParameter(equation = \"alpha = 125\") # id = 1");
            // The angle is given as the string "alpha" and resolved from the global parameter, so
            // it sweeps 125 degrees. The radius is |(0,1)-(0,-1)| = 2.
            script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0, 1, 0], startPoint = [0, -1, 0], angleInDegrees = \"alpha\", anglePoint = [-2.4, 3.3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
            // Radius is |(0,1.5)-(-1,0.5)| = sqrt(2). Only the 45-degree sweep is asserted.
            script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0, 1.5, 0], startPoint = [-1, 0.5, 0], angleInDegrees = 45, anglePoint = [-2.5, 3.3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 2");
            script.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0.5, 2, 0], startPoint = [-0.5, 1, 0], angleInDegrees = 45, anglePoint = [-0.7, 2, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 3");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Totals: 2 points for each of the four arc lines gives 8. Curves are 1 + 1 + 1 + 2,
            // because the last line is stored as two half circles, and that line also adds the
            // only surface.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 5);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 1);
            Assert.AreEqual(DataCenter.Instance.GlobalParameters.Count, 1);

            var arcCurve1 = DataCenter.Instance.GmCurves[1] as GmCircularArcCurve;
            Assert.AreEqual(arcCurve1.StartPoint.Location, new CcPoint3d(1.5, -1, 0));
            Assert.AreEqual(Math.Round(arcCurve1.CcCircularArcCurve.AngleDegrees, 5), 135);
            Assert.AreEqual(Math.Round(arcCurve1.CcCircularArcCurve.Radius, 5), 1);

            var param1 = DataCenter.Instance.GlobalParameters[1];
            Assert.AreEqual(param1.Name, "alpha");
            // The parameter keeps the evaluated number of its equation as well as the name on its
            // left side.
            Assert.AreEqual(param1.ExpressionResult, 125);

            var arcCurve2 = DataCenter.Instance.GmCurves[2] as GmCircularArcCurve;
            Assert.AreEqual(Math.Round(arcCurve2.CcCircularArcCurve.AngleDegrees, 5), 125);
            Assert.AreEqual(Math.Round(arcCurve2.CcCircularArcCurve.Radius, 5), 2);

            var arcCurve3 = DataCenter.Instance.GmCurves[3] as GmCircularArcCurve;
            Assert.AreEqual(Math.Round(arcCurve3.CcCircularArcCurve.AngleDegrees, 5), 45);

            var surface4 = DataCenter.Instance.GmSurfaces[1];
            var arcCurve5 = DataCenter.Instance.GmCurves[4] as GmCircularArcCurve;
            var arcCurve6 = DataCenter.Instance.GmCurves[5] as GmCircularArcCurve;
            Assert.IsTrue(surface4.OuterBoundary.Edges.Contains(arcCurve5));
            Assert.IsTrue(surface4.OuterBoundary.Edges.Contains(arcCurve6));
            Assert.AreEqual(arcCurve5.ParentSurfaces.First(), surface4);
            Assert.AreEqual(arcCurve6.ParentSurfaces.First(), surface4);
            Assert.AreEqual(Math.Round(arcCurve5.CcCircularArcCurve.AngleDegrees, 5), 180);
            Assert.AreEqual(Math.Round(arcCurve6.CcCircularArcCurve.AngleDegrees, 5), 180);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// A polyline through four existing points ends on the first and last of them.
        /// </summary>
        [TestMethod]
        public void CreatePolyline()
        {
            var lines = new StringBuilder();
            lines.AppendLine("point(location = [0, 0, 0]) # id = 1");
            lines.AppendLine("point(location = [1, 0, 0]) # id = 2");
            lines.AppendLine("point(location = [1, 1, 0]) # id = 3");
            lines.AppendLine("point(location = [2, 1, 0]) # id = 4");
            // The polyline refers to the four points by id, so it must reuse them; the point count
            // stays at 4 below.
            lines.AppendLine("polyline(points = [1, 2, 3, 4], name = \"P1\")");
            ScriptExecuteCommand.Instance.Execute(lines.ToString());

            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            var polyline = DataCenter.Instance.GmCurves[1] as GmPolylineCurve;
            Assert.IsNotNull(polyline);
            Assert.AreEqual("P1", polyline.Name);
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            // AreSame checks identity: the polyline's ends must be the stored point objects, not
            // copies at the same location.
            Assert.AreSame(DataCenter.Instance.GmPoints[1], polyline.StartPoint);
            Assert.AreSame(DataCenter.Instance.GmPoints[4], polyline.EndPoint);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// A ruled surface between two coplanar lines is built as a plain surface and keeps the
        /// name it was given.
        /// </summary>
        [TestMethod]
        public void CreateNamedPlanarRuledSurface()
        {
            var lines = new StringBuilder();
            lines.AppendLine("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0]) # id = 1");
            lines.AppendLine("line(startPoint = [0, 1, 0], endPoint = [1, 1, 0]) # id = 2");
            // curve1 and curve2 are the ids of the two lines made above.
            lines.AppendLine("ruledSurface(curve1 = 1, curve2 = 2, collapse = \"False\", name = \"R1\")");
            ScriptExecuteCommand.Instance.Execute(lines.ToString());

            // Unlike most tests here, this one makes no undo call and relies on TestCleanup.
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual("R1", DataCenter.Instance.GmSurfaces[1].Name);
            // Without collapse the two ruling lines join the model as its edges.
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
        }

        /// <summary>
        /// With collapse (the default) the two ruling lines are in the model as the surface's
        /// edges too, and the step undoes to an empty model.
        /// </summary>
        [TestMethod]
        public void CreateCollapsedRuledSurface()
        {
            var lines = new StringBuilder();
            lines.AppendLine("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0]) # id = 1");
            lines.AppendLine("line(startPoint = [0, 1, 0], endPoint = [1, 1, 0]) # id = 2");
            lines.AppendLine("ruledSurface(curve1 = 1, curve2 = 2, collapse = \"True\")");
            ScriptExecuteCommand.Instance.Execute(lines.ToString());

            // Same count as without collapse: the two input lines plus two more edges give 4
            // curves.
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// A circle profile created by script carries its parameters and is undone with the script.
        /// </summary>
        [TestMethod]
        public void CreateCircleProfile()
        {
            // A profile is built from script alone, with no geometry, so only the Profiles
            // collection changes.
            ScriptExecuteCommand.Instance.Execute("profile(type = \"Circle\", name = \"C1\", resultingType = \"Area\", radius = 0.25, originX = 0, originY = 0, angle = 0)");

            Assert.AreEqual(1, DataCenter.Instance.Profiles.Count);
            var profile = DataCenter.Instance.Profiles[1] as AtenaStudio.Preprocessor.Data.Profiles.CircleProfile;
            Assert.IsNotNull(profile);
            Assert.AreEqual("C1", profile.Name);
            // The radius is read through the geometry-library definition, not through the
            // data-layer profile class.
            Assert.AreEqual(0.25, (profile.ProfileDef as CcCircleProfile).Radius);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// A project holding a circle profile is saved and opened again as the save and open
        /// commands do it: the profile comes back with its radius, origin and angle.
        /// </summary>
        [TestMethod]
        public void SaveAndReopenCircleProfile()
        {
            ScriptExecuteCommand.Instance.Execute("profile(type = \"Circle\", name = \"C1\", resultingType = \"Area\", radius = 0.25, originX = 1, originY = 2, angle = 30)");

            var stream = new System.IO.MemoryStream();
            // The using block disposes the writer, which flushes it into the stream before the
            // stream is rewound and read.
            using (var writer = System.Xml.XmlWriter.Create(stream))
            {
                // Serializers are passed as delegates; the null slots are parts this test does not
                // write.
                PreProject.Instance.SaveToWriter(writer, DataCenter.Instance.Serialize, null,
                    T3dGlobalOptions.Instance.Serialize, null, ScriptManager.Instance.Serialize);
            }
            // Rewinds the stream so XDocument.Load reads from the first byte; without this it
            // would start at the end and find no document.
            stream.Position = 0;

            // Empties the model first, so any profile found afterwards can only have come from the
            // saved XML.
            DataCenter.Instance.Clear(false, true);
            // The flag is raised around the load and lowered right after, so later code in the
            // same test runs in normal mode.
            ActiveState.Deserializing = true;
            PreProject.Instance.LoadFromXDocument(System.Xml.Linq.XDocument.Load(stream), DataCenter.Instance.Deserialize,
                T3dGlobalOptions.Instance.DeserializeFrom, null, ScriptManager.Instance.DeserializeFrom, null);
            ActiveState.Deserializing = false;

            Assert.AreEqual(1, DataCenter.Instance.Profiles.Count);
            var profile = DataCenter.Instance.Profiles[1] as AtenaStudio.Preprocessor.Data.Profiles.CircleProfile;
            Assert.IsNotNull(profile);
            Assert.AreEqual("C1", profile.Name);
            var position = profile.ProfileDef.Position;
            Assert.AreEqual(0.25, (profile.ProfileDef as CcCircleProfile).Radius);
            Assert.AreEqual(1.0, position.OriginX, 1e-9);
            Assert.AreEqual(2.0, position.OriginY, 1e-9);
            // The angle is not stored as a number here; it is recovered from the direction of the
            // X axis. For 30 degrees the axis is about (0.866, 0.5), and Atan2 of that, times
            // 180/pi, gives 30.
            Assert.AreEqual(30.0, Math.Atan2(position.XAxis.Y, position.XAxis.X) * 180.0 / Math.PI, 1e-9);
        }

        /// <summary>
        /// The history a curve reversal leaves replays into an empty model: the line comes back
        /// reversed.
        /// </summary>
        [TestMethod]
        public void ReplayRecordedCurvesReverse()
        {
            // Creates point 1 at the origin and point 2 at (1,0,0). The reversal then swaps which
            // of them is the start.
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            DataCenter.Instance.GmCurves[1].Select();
            CurvesReverseCommand.Instance.Apply();
            // Joins every recorded history line into one multi-line script so it can be replayed
            // in a single Execute.
            var history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);

            // Resets the model so the assertions below see only what the replayed history creates.
            CommonUnitTestsClass.TestInitialize(true);
            ScriptExecuteCommand.Instance.Execute(history);

            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            // After replay the line starts at point 2 and ends at point 1, so the reversal was
            // recorded and replayed, not only the line.
            Assert.AreSame(DataCenter.Instance.GmPoints[2], DataCenter.Instance.GmCurves[1].StartPoint);
            Assert.AreSame(DataCenter.Instance.GmPoints[1], DataCenter.Instance.GmCurves[1].EndPoint);
        }

        /// <summary>
        /// Geometry information (hovering while the command runs) on a face of a box, a polygonal
        /// surface, shows the general surface lines.
        /// </summary>
        [TestMethod]
        public void GeometryInformationOnBoxFace()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            // Integer arguments refer to existing point ids: this line starts at point 2, the end
            // of the first line. The chain closes at point 1 on the fourth line, so the four lines
            // form a closed 2 by 0.4 rectangle.
            script.AppendLine("line(startPoint = 2, endPoint = [2, 0.4, 0])");
            script.AppendLine("line(startPoint = 3, endPoint = [0, 0.4, 0])");
            script.AppendLine("line(startPoint = 4, endPoint = 1)");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4])");
            // Extrudes surface 1 by 0.3 along z into a box. The face checked below is surface 1,
            // the original rectangle.
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.3], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var face = DataCenter.Instance.GmSurfaces[1];
            Assert.AreEqual(CcSurfaceType.Polygonal, face.CcSurface.SurfaceType);

            Assert.IsTrue(GeometryInformationGetCommand.Instance.Predicate(face));
            // Item2 of the cursor message holds the text the predicate produced; the area is 2
            // times 0.4, which is 0.8.
            StringAssert.Contains(ActiveState.CursorMessage.Item2, "Area: 0.8");
        }

        /// <summary>
        /// Coordinates typed on the command line while Points is active (the command line hands
        /// the text, spaces removed, to the active command) create the point and its line, which
        /// replays.
        /// </summary>
        [TestMethod]
        public void PointTypedOnCommandLine_IsCreatedWithItsLine()
        {
            // The typed point redraws the window manager's viewports (none here).
            if (PreWindowManager.Instance == null)
                new PreWindowManager(null, null);
            // The command receives the text as the command line would pass it, comma-separated and
            // without spaces.
            PointsCreateCommand.Instance.Execute("1,2,3");
            // Exits the command so the point is complete and its script line recorded before the
            // history is read.
            PointsCreateCommand.Instance.Exit();

            Assert.AreEqual(new CcPoint3d(1, 2, 3), DataCenter.Instance.GmPoints.Single().Location);

            // Only the last history line is replayed; the Single calls prove that it alone
            // recreates exactly one point at (1,2,3).
            string line = ScriptManager.Instance.ScriptHistory.History.Last();
            CommonUnitTestsClass.TestInitialize(true);
            ScriptExecuteCommand.Instance.Execute(line);
            Assert.AreEqual(new CcPoint3d(1, 2, 3), DataCenter.Instance.GmPoints.Single().Location);
        }

        /// <summary>
        /// Translate by start and end point: a click on an existing point while the start point is
        /// located (the model view selects the point under the cursor, unfocuses it and tells the
        /// command) takes that point and goes on to the end point.
        /// </summary>
        [TestMethod]
        public void TranslateByPoints_ClickedPoint_IsTheStartPoint()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            var command = EntitiesTranslateCommand.Instance;
            // The method is set before StartLocatingStartPoint so that the command enters the
            // start-point phase of this method.
            command.Method = Enums.EntitiesTranslateMethods.StartAndEndPoint;
            DataCenter.Instance.GmCurves[1].Select();
            command.StartLocatingStartPoint();

            GmPoint clicked = DataCenter.Instance.GmPoints[1];
            // The next three calls stand in for a click in the model view: focus the point, turn
            // the focus into a selection, then notify the command.
            clicked.Focus();
            DataCenter.Instance.ChangeSelectionStatusOfFocusedGeometryAndUnfocus(true);
            command.ReactOnSelectionChange();

            Assert.AreSame(clicked, command.StartDirectionVectorPoint.GmPoint);
            Assert.AreEqual(Enums.EntitiesTranslatePhases.LocatingEndPoint, command.TranslationPhase);
            // Leaves the command after the checks so it does not stay in the end-point phase.
            command.Exit();
        }

        /// <summary>
        /// A rotation with element types unticked writes the FE mesh parameters and the analysis
        /// items it keeps, each once, so its line replays with both.
        /// </summary>
        [TestMethod]
        public void RotateWithoutElementTypes_WritesItsAssignItems()
        {
            // The point is created and rotated in the same script; collapse False and the
            // assignItems list name what the rotation carries over.
            ScriptExecuteCommand.Instance.Execute("point(location = [1, 0, 0])\n" +
                "rotate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], angle = 90, collapse = \"False\", points = [1], assignItems = [\"Analysis\", \"FEMeshParams\"])");

            string rotate = ScriptManager.Instance.ScriptHistory.History.Last();
            StringAssert.StartsWith(rotate, "rotate(");
            StringAssert.Contains(rotate, "FEMeshParams");
            // Splitting on "Analysis" gives 2 parts only when the word occurs exactly once, so a
            // duplicated item would give 3 or more parts.
            Assert.AreEqual(2, rotate.Split(new[] { "Analysis" }, StringSplitOptions.None).Length);
            // Element types were left out of assignItems, so the recorded line must not name them.
            Assert.IsFalse(rotate.Contains("ElementTypes"));
        }

        /// <summary>
        /// A point extruded with a position offset (as each later copy of a translation is) gets
        /// its new end point where the preview segment ends: the moved point plus the translation.
        /// </summary>
        [TestMethod]
        public void ExtrudePointWithPositionOffset_EndsAtPreviewedSegmentEnd()
        {
            ScriptExecuteCommand.Instance.Execute("point(location = [0, 0, 0])");
            GmPoint point = DataCenter.Instance.GmPoints[1];

            // The original point sits at the origin; the two vectors passed here, (1,0,0) and
            // (0,2,0), add up to the expected new end (1,2,0).
            point.Translate(new TranslationParameters(null, false, new CcVector3d(1, 0, 0), new CcVector3d(0, 2, 0), true, false, false, false, AssignItemsEnum.All));

            // Single with the filter also proves that the extrusion made exactly one new point.
            CcPoint3d end = DataCenter.Instance.GmPoints.Single(p => p != point).Location;
            Assert.AreEqual(1.0, end.X, 1e-9);
            Assert.AreEqual(2.0, end.Y, 1e-9);
        }

        /// <summary>
        /// Every item centre lies below the midpoint of the BVH box (a long triangle and 29 short
        /// lines at its narrow end), yet the spatial median split gives two children with items.
        /// </summary>
        [TestMethod]
        public void BvhSpatialMedianWithAllCentresBelowMidpoint()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [0, 0, 0], endPoint = [10, 0, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0, 1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = 1) # id = 3");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3]) # id = 1");
            for (int i = 0; i < 29; i++)
                script.AppendLine(FormattableString.Invariant($"line(startPoint = [0, {2 + i / 10.0}, 0], endPoint = [0.1, {2 + i / 10.0}, 0])"));
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // The leaves are the triangle surface and the curves with id above 3, which skips the
            // triangle's three edges and leaves the 29 short lines, 30 leaves in all.
            var leafs = new[] { new GmBvhLeaf(DataCenter.Instance.GmSurfaces[1]) }
                .Concat(DataCenter.Instance.GmCurves.Where(c => c.Id > 3).Select(c => new GmBvhLeaf(c))).ToArray();
            // The cast requires the root to be an interior node; a leaf root would throw here.
            var root = (CcBvhInteriorNode)new GmBvh(leafs, CcBvhSplitType.SpatialMedian).Root;

            // Both children must hold items; if the split put every item on one side, one count
            // would be 0.
            Assert.IsTrue(root.Front.Count() > 0 && root.Back.Count() > 0);
        }

        /// <summary>
        /// Asking the selection for planar surfaces leaves a selected circular surface out.
        /// </summary>
        [TestMethod]
        public void SelectedPlanarSurfaces_LeaveOutACircularSurface()
        {
            // Creates one circle stored as two half arcs, plus one circular surface.
            ScriptExecuteCommand.Instance.Execute("circularArc(method = \"StartInteriorEnd\", startPoint = [0, 0.5, 0], interiorPoint = [-1.5, 0.5, 0], endPoint = [-1.5, -0.5, 0], createCircle = \"True\", createCircularSurface = \"True\")");
            // Selects every object, so the selection holds the circular surface along with its
            // curves and points.
            DataCenter.Instance.SelectAllGmObjects();

            // Single proves the selection holds exactly one surface, and that surface is the
            // circular one.
            Assert.IsInstanceOfType(DataCenter.Instance.SelectedGmSurfaces.Single(), typeof(GmCircularSurface));
            // The query filtered by the planar-surface type returns nothing, although a surface is
            // selected.
            Assert.AreEqual(0, DataCenter.Instance.GetSelectedObjects(EntityDataTypes.GmPlanarSurface).Count());
        }
    }
}
