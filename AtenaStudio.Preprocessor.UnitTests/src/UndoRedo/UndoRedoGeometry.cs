/*
 * Tests that undo, redo, undo all, redo all and undo to a mark put the geometric model, the layers
 * and the script history back in step with each other. Each test drives singleton commands through
 * their Instance property: it sets their inputs, calls Apply or Execute, and then reads the shared
 * DataCenter.Instance collections and ScriptManager.Instance.ScriptHistory. After almost every
 * step, DeserializeHelper.CheckGeometryTopology checks the links between points, curves, surfaces
 * and solids, and the asserts check the entity counts. The command singletons keep their settings
 * between calls, so within a test a later Apply reuses any value that was not set again. Setup and
 * cleanup are handed to CommonUnitTestsClass before and after each test.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Interfaces;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Utilities;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Collections;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.UnitTests.Serialization;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.UndoRedo
{
    /// <summary>
    /// Summary description for UndoRedo
    /// </summary>
    [TestClass]
    public class UndoRedoGeometry
    {
        /// <summary>
        /// Geeft of stelt de testcontext in die informatie geeft over
        /// en functionaliteit voor de huidige testuitvoering biedt.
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
        /// Backing field for TestContext, which MSTest assigns before each test of this class runs.
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        /// Runs once before the first test of the class; all class-wide setup is left to the shared
        /// helper.
        /// </summary>
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test method and hands the teardown to the shared helper.
        /// </summary>
        [TestCleanup()]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }
        /// <summary>
        /// Runs before every test method, so each test starts from the state the shared helper
        /// prepares.
        /// </summary>
        [TestInitialize()]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        #region Unit Tests for the creation of geometry
        /// <summary>
        /// Test the creation of points.
        /// </summary>
        [TestMethod]
        public void CreatePoints()
        {
            // Point 1
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(0.5, 0.0, 0.0));
            // Apply adds one model point at CurrentPoint's location. The same CurrentPoint object
            // is reused, so each SetLocation replaces the location the previous Apply used.
            PointsCreateCommand.Instance.Apply();

            // Point 2
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(0.5, 0.1, 0.0));
            PointsCreateCommand.Instance.Apply();

            // Point 3
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(0.5, 0.0, 0.1));
            PointsCreateCommand.Instance.Apply();

            // Point 4
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(1.0, 0.0, 0.0));
            PointsCreateCommand.Instance.Apply();

            // Point 5
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(1.5, 0.0, 0.0));
            PointsCreateCommand.Instance.Apply();

            // Point 6
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(2.5, 0.0, 0.0));
            PointsCreateCommand.Instance.Apply();

            // Six Applies give six points. The undo steps below take them away one at a time,
            // which shows that each Apply is a separate undo step.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 6);
            DeserializeHelper.CheckGeometryTopology();

            // Undo removes only the most recent point: 6 becomes 5, then 4, 3, 2 and 1 with the
            // following undos.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 5);
            DeserializeHelper.CheckGeometryTopology();

            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 4);
            DeserializeHelper.CheckGeometryTopology();

            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 3);
            DeserializeHelper.CheckGeometryTopology();

            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 2);
            DeserializeHelper.CheckGeometryTopology();

            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.GmPoints.Count);
            DeserializeHelper.CheckGeometryTopology();

            // Redo brings steps back in the order they were undone, so the count goes from 1 to 2
            // and then to 3.
            RedoCommand.Instance.Execute(null);
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            DeserializeHelper.CheckGeometryTopology();

            RedoCommand.Instance.Execute(null);
            Assert.AreEqual(3, DataCenter.Instance.GmPoints.Count);
            DeserializeHelper.CheckGeometryTopology();

            // An Undo straight after Redos takes back the step just redone, which leaves 2 points.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);

            // The redo stack now holds the four steps for points 3 to 6, so Redo all goes from 2
            // back to 6 points.
            RedoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 6);

            // Undo all also removes the first point, which the single undos above left in place,
            // so the model ends empty.
            UndoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 0);
        }

        /// <summary>
        /// Test the creation of line segments.
        /// </summary>
        [TestMethod]
        public void CreateLineSegments()
        {
            // LineSegment 1
            LinesCreateCommand.Instance.StartPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            // With two free locations, the first line creates both of its end points, which become
            // model points 1 and 2, and curve 1.
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(1.0, 0.0, 0.0));
            LinesCreateCommand.Instance.Apply();

            // LineSegment 2
            LinesCreateCommand.Instance.StartPoint.SetGmPoint(DataCenter.Instance.GmPoints[2]);
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(2.0, 0.0, 0.0));
            LinesCreateCommand.Instance.Apply();

            // LineSegment 3
            LinesCreateCommand.Instance.StartPoint.SetGmPoint(DataCenter.Instance.GmPoints[3]);
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(3.0, 0.0, 0.0));
            LinesCreateCommand.Instance.Apply();

            // LineSegment 4
            LinesCreateCommand.Instance.StartPoint.SetGmPoint(DataCenter.Instance.GmPoints[4]);
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(3.0, 3.0, 0.0));
            LinesCreateCommand.Instance.Apply();

            // LineSegment 5 - Joined
            LinesCreateCommand.Instance.StartPoint.SetGmPoint(DataCenter.Instance.GmPoints[5]);
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetGmPoint(DataCenter.Instance.GmPoints[1]);
            LinesCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 5);

            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 5);

            // Undoing the closing line removes its curve only. It created no point, so the point
            // count stays at 5.
            UndoCommand.Instance.Execute(null);
            
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 5);

            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 4);

            RedoCommand.Instance.Execute(null);

            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 5);

            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 5);

            UndoCommand.Instance.Execute(null);

            DeserializeHelper.CheckGeometryTopology();
           
            UndoCommand.Instance.Execute(null);
            
            DeserializeHelper.CheckGeometryTopology();

            UndoCommand.Instance.Execute(null);

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 3);

            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);

            // Redo all replays the three undone lines and brings back all 5 points and 5 curves.
            RedoAllCommand.Instance.Execute(null);

            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 5);

            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 5);

            // Undo all takes back all five line steps, including the first line's two end points.
            UndoAllCommand.Instance.Execute(null);

            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 0);

            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 0);

        }

        /// <summary>
        /// Test the creation of circular arcs.
        /// </summary>
        [TestMethod]
        public void CreateCircularArcs()
        {
            // CircularArc 1 3 point
            CircularArcsCreateCommand.Instance.FirstPoint.SetLocation(new CcPoint3d(1.3, -0.7, 0.0));
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(0.9, -2.5, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(-0.2, -1.3, 0.0));
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartInteriorEnd;
            // With StartInteriorEnd, only the first and third locations become model points. This
            // arc adds points 1 and 2 and curve 1, as the counts after the undos below confirm.
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 2 3 point - joined
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[2]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(1.7, -3.7, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(2.6, -2.7, 0.0));
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartInteriorEnd;
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 3
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[3]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(4.1, -4.9, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(2.8, -5.9, 0.0));
            // With StartDirectionAtStartEnd the three locations are read as a start point, a direction
            // point and an end point. Only the start and end points become model points.
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartDirectionAtStartEnd;
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 4 first point, second point, third point start vector
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[4]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(4.7, -1.9, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetGmPoint(DataCenter.Instance.GmPoints[1]);
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartEndDirectionAtStart;
            CircularArcsCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();
            // Points 2 + 1 + 1 + 0 = 4 and one curve per arc = 4, so the four arcs form a closed
            // chain.
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);

            // Each undo removes one arc. The counts go 4/3, 3/2 and 2/1, and then 0/0 after the
            // undo of the first arc.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(3, DataCenter.Instance.GmCurves.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(3, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);

            DeserializeHelper.CheckGeometryTopology();
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);

            // Two redos bring back arcs 1 and 2 (2/1, then 3/2), and the undo after them drops arc
            // 2 again.
            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(3, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);

            // The redo stack now holds arcs 2, 3 and 4, so Redo all goes from 2/1 to 4/4.
            RedoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);

            UndoAllCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
        }

        /// <summary>
        /// Create two joined NURBS curves.
        /// </summary>
        private void createTwoJoinedNurbsCurve()
        {
            // NurbsCurve through sample points - 1
            ValueOrExpressionCmdData xIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(2.0, null));
            // Each sample point is built from three coordinate values wrapped as
            // ValueOrExpressionCmdData. The y and z variables are reused for each later point, and
            // each point gets new objects.
            ValueOrExpressionCmdData yIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            ValueOrExpressionCmdData zIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            PointExpressionsCmdData point1 = new PointExpressionsCmdData(xIntval1, yIntval1, zIntval1);
            // The singleton keeps the sample points of its previous Apply, so the list is cleared
            // before a new curve is described.
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Clear();
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point1);

            // Point 2
            ValueOrExpressionCmdData xIntval2 = new ValueOrExpressionCmdData(new ValueOrExpression(1.9, null));
            yIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(-2.0, null));
            zIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            PointExpressionsCmdData point2 = new PointExpressionsCmdData(xIntval2, yIntval1, zIntval1);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point2);

            // Point 3
            ValueOrExpressionCmdData xIntval3 = new ValueOrExpressionCmdData(new ValueOrExpression(0.6, null));
            yIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(-2.5, null));
            zIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            PointExpressionsCmdData point3 = new PointExpressionsCmdData(xIntval3, yIntval1, zIntval1);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point3);

            // Point 4
            ValueOrExpressionCmdData xIntval4 = new ValueOrExpressionCmdData(new ValueOrExpression(-0.3, null));
            yIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(-2.1, null));
            zIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            PointExpressionsCmdData point4 = new PointExpressionsCmdData(xIntval4, yIntval1, zIntval1);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point4);
            // A degree-3 curve through four sample points. The tests that use this helper show
            // that it adds two model points, its ends, and that the inner sample points do not
            // become model points.
            NurbsCurvesThroughSPsCreateCommand.Instance.Degree = 3;
            NurbsCurvesThroughSPsCreateCommand.Instance.Apply();

            // NurbsCurve through sample points - 2 - joined
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Clear();
            // The second curve starts at model point 2 and ends at model point 1, the two points
            // made by the first curve. It is therefore joined to the first curve at both ends and
            // adds no point.
            PointExpressionsCmdData point5 = new PointExpressionsCmdData(DataCenter.Instance.GmPoints[2]);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point5);

            // Point 6
            ValueOrExpressionCmdData xIntval6 = new ValueOrExpressionCmdData(new ValueOrExpression(-0.5, null));
            yIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(-0.6, null));
            zIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            PointExpressionsCmdData point6 = new PointExpressionsCmdData(xIntval6, yIntval1, zIntval1);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point6);

            // Point 7
            ValueOrExpressionCmdData xIntval7 = new ValueOrExpressionCmdData(new ValueOrExpression(0.5, null));
            yIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.5, null));
            zIntval1 = new ValueOrExpressionCmdData(new ValueOrExpression(0.0, null));
            PointExpressionsCmdData point7 = new PointExpressionsCmdData(xIntval7, yIntval1, zIntval1);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point7);

            // The last sample point reuses model point 1, which closes the two curves into one
            // loop.
            PointExpressionsCmdData point8 = new PointExpressionsCmdData(DataCenter.Instance.GmPoints[1]);
            NurbsCurvesThroughSPsCreateCommand.Instance.SamplePoints.Add(point8);

            NurbsCurvesThroughSPsCreateCommand.Instance.Degree = 3;
            NurbsCurvesThroughSPsCreateCommand.Instance.Apply();
        }

        /// <summary>
        /// Test the creation of a planar surface from two NURBS curves.
        /// </summary>
        [TestMethod]
        public void CreatePlanarSurfaceFromTwoNurbsCurves()
        {
            // Leaves 2 points and 2 curves, which are two undo steps, one per curve.
            this.createTwoJoinedNurbsCurve();

            // select all curves
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                // SurfacesByEdgesCreateCommand is given no edges directly. It builds the surface
                // from the curves selected here.
                curve.Select();
            }
            SurfacesByEdgesCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);
            // The surface made from these edges is reported as a NURBS surface. It is read as
            // GmSurfaces[1] while the collection holds one surface, so entity numbers start at 1.
            Assert.AreEqual(CcSurfaceType.Nurbs, DataCenter.Instance.GmSurfaces[1].CcSurfaceType);

            // Undoing the surface leaves both curves and their points untouched.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // Undoing the second curve keeps both points because they belong to the first curve.
            // Undoing the first curve then removes everything.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // Redos replay the curves in order (2/1, then 2/2), and the undo after them takes the
            // second curve away again.
            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // The redo stack holds the second curve and the surface, so Redo all restores 2
            // points, 2 curves and 1 surface.
            RedoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            UndoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
        }

        /// <summary>
        /// Test the creation of a planar surface from circular arcs.
        /// </summary>
        [TestMethod]
        public void CreatePlanarSurfaceFromCircularArcs()
        {
            // CircularArc 1 3 point
            CircularArcsCreateCommand.Instance.FirstPoint.SetLocation(new CcPoint3d(1.3, -0.7, 0.0));
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(0.9, -2.5, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(-0.2, -1.3, 0.0));
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartInteriorEnd;
            // The same four joined arcs as in CreateCircularArcs, giving 4 points and 4 curves.
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 2 3 point - joined
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[2]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(1.7, -3.7, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(2.6, -2.7, 0.0));
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartInteriorEnd;
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 3
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[3]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(4.1, -4.9, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(2.8, -5.9, 0.0));
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartDirectionAtStartEnd;
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 4 first point, second point, third point start vector
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[4]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(4.7, -1.9, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetGmPoint(DataCenter.Instance.GmPoints[1]);
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartEndDirectionAtStart;
            CircularArcsCreateCommand.Instance.Apply();

            // select all curves
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                curve.Select();
            }
            // All four arcs are selected and form the closed boundary of the new surface.
            SurfacesByEdgesCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual(CcSurfaceType.Nurbs, DataCenter.Instance.GmSurfaces[1].CcSurfaceType);

            // Undoing the surface leaves all four arcs and their points.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // Two undos remove the surface and then arc 4. Arc 4 added no point, so 4 points
            // remain with 3 curves.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(3, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // Redo all replays arc 4 and then the surface.
            RedoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            UndoAllCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
        }

        /// <summary>
        /// Test the creation of planar ruled surfaces.
        /// </summary>
        [TestMethod]
        public void CreatePlanarRuledSurfaces()
        {
            // LineSegment 0-1
            LinesCreateCommand.Instance.StartPoint.SetLocation(new CcPoint3d(1.2, -2.0, 0.0));
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(2.3, -1.4, 0.0));
            // The three lines use only free locations, so they do not share points. Each creates
            // two points and one curve, which gives points 1 to 6 and curves 1 to 3.
            LinesCreateCommand.Instance.Apply();

            // LineSegment CounterClockwise 1-2
            LinesCreateCommand.Instance.StartPoint.SetLocation(new CcPoint3d(0.3, -1.6, 0.0));
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(1.2, -0.6, 0.0));
            LinesCreateCommand.Instance.Apply();

            // LineSegment 2-3
            LinesCreateCommand.Instance.StartPoint.SetLocation(new CcPoint3d(-0.9, -0.7, 0.0));
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(0.4, 0.8, 0.0));
            LinesCreateCommand.Instance.Apply();

            // CircularArc 4 3 point 3-4
            CircularArcsCreateCommand.Instance.FirstPoint.SetLocation(new CcPoint3d(-1.6, 1.5, 0.0));
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(-0.6, 1.8, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(-2.0, 0.3, 0.0));
            // With the CenterStartAngle method an explicit angle value is used. This arc creates points 7 and
            // 8 and curve 4.
            CircularArcsCreateCommand.Instance.Angle.Value = 125.13;
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.CenterStartAngle;
            CircularArcsCreateCommand.Instance.Apply();

            // CircularArc 4 3 point 3-0
            CircularArcsCreateCommand.Instance.FirstPoint.SetGmPoint(DataCenter.Instance.GmPoints[7]);
            CircularArcsCreateCommand.Instance.SecondPoint.SetLocation(new CcPoint3d(0.0, 2.2, 0.0));
            CircularArcsCreateCommand.Instance.ThirdPoint.SetLocation(new CcPoint3d(0.7, 2.0, 0.0));
            CircularArcsCreateCommand.Instance.Method = CircularArcsCreateMethods.StartEndDirectionAtStart;
            CircularArcsCreateCommand.Instance.Apply();

            // Curve 0-1 and Curve 1-2
            RuledSurfacesCreateCommand.Instance.Curve1 = DataCenter.Instance.GmCurves[1] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Curve2 = DataCenter.Instance.GmCurves[2] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Apply();

            // Curve 1-2 and Curve 2-3
            RuledSurfacesCreateCommand.Instance.Curve1 = DataCenter.Instance.GmCurves[2] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Curve2 = DataCenter.Instance.GmCurves[3] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Apply();

            // Curve 2-3 and Curve 3-4
            RuledSurfacesCreateCommand.Instance.Curve1 = DataCenter.Instance.GmCurves[3] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Curve2 = DataCenter.Instance.GmCurves[4] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Apply();

            // Curve 3-4 and Curve 3-0
            RuledSurfacesCreateCommand.Instance.Curve1 = DataCenter.Instance.GmCurves[5] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Curve2 = DataCenter.Instance.GmCurves[10] as GmSimpleCurve;
            RuledSurfacesCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(13, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmSurfaces.Count);

            // Undoing one ruled surface removes its surface and its two curves (13/4 becomes
            // 11/3). The 9 points stay because ruled surfaces added none.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(11, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(3, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(13, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmSurfaces.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(11, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(3, DataCenter.Instance.GmSurfaces.Count);

            // Each further undo removes two more curves and one surface: 9/2, 7/1 and then 5/0.
            // This leaves only the drawn curves and all 9 points.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(9, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmSurfaces.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(7, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(5, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // The redos add back two curves and one surface each, in the order the surfaces were
            // made.
            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(7, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(9, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmSurfaces.Count);

            // Redo all replays the last two ruled surfaces and brings back 13 curves and 4
            // surfaces.
            RedoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            Assert.AreEqual(9, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(13, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmSurfaces.Count);

            // Undo all also takes back the lines and arcs, which empties points, curves and
            // surfaces.
            UndoAllCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
        }

        #endregion

        #region Tests with creation of solids

        /// <summary>
        /// Test the extruding of two joined NURBS curves.
        /// </summary>
        [TestMethod]
        public void ExtrudeTwoJoinedNurbsCurves()
        {
            // Starts from the two joined NURBS curves: 2 points, 2 curves, no surface.
            this.createTwoJoinedNurbsCurve();

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // select all curves
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                curve.Select();
            }

            // The move runs from the origin to (0, 0, 1), one unit along z.
            EntitiesTranslateCommand.Instance.StartDirectionVectorPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            EntitiesTranslateCommand.Instance.EndPoint.SetLocation(new CcPoint3d(0.0, 0.0, 1.0));
            // With extruding and the creation of surfaces both on, the selected curves are swept
            // along the move instead of only being moved. CopiesCount 1 asks for a single step.
            EntitiesTranslateCommand.Instance.IsExtruding = true;
            EntitiesTranslateCommand.Instance.IsCreatingSurfacesAfterExtruding = true;
            EntitiesTranslateCommand.Instance.CopiesCount = 1;
            EntitiesTranslateCommand.Instance.Method = EntitiesTranslateMethods.StartAndEndPoint;
            // The command is made the active interactive command only for its Apply and is cleared
            // afterwards, so later steps see no active command.
            ActiveState.ActiveInteractiveCommand = EntitiesTranslateCommand.Instance;
            EntitiesTranslateCommand.Instance.Apply();
            ActiveState.ActiveInteractiveCommand = null;

            DeserializeHelper.CheckGeometryTopology();
            // The extrusion adds 2 points, 4 curves and 2 surfaces (2/2/0 becomes 4/6/2).
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(6, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmSurfaces.Count);

            // A single Undo removes everything the extrusion added, so the whole extrusion is one
            // undo step.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(6, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmSurfaces.Count);

            // Undo all also takes back the two NURBS curves.
            UndoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
        }

        /// <summary>
        /// Test the extruding of a planar Surface that was created from two joined NURBS curves.
        /// </summary>
        [TestMethod]
        public void ExtrudePlanarSurfaceFromTwoJoinedNurbsCurves()
        {
            // The two joined curves and the surface between them: 2 points, 2 curves, 1 surface.
            this.createTwoJoinedNurbsCurve();

            // select all curves
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                curve.Select();
            }
            SurfacesByEdgesCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // The surface is selected as the entity to extrude.
            DataCenter.Instance.GmSurfaces[1].Select();

            EntitiesTranslateCommand.Instance.StartDirectionVectorPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            EntitiesTranslateCommand.Instance.EndPoint.SetLocation(new CcPoint3d(0.0, 0.0, 1.0));
            EntitiesTranslateCommand.Instance.IsExtruding = true;
            EntitiesTranslateCommand.Instance.Method = EntitiesTranslateMethods.StartAndEndPoint;
            EntitiesTranslateCommand.Instance.IsCreatingSurfacesAfterExtruding = true;
            // The creation of solids is switched on as well, so the extrusion closes the swept
            // volume into a solid.
            EntitiesTranslateCommand.Instance.IsCreatingSolidsAfterExtruding = true;
            ActiveState.ActiveInteractiveCommand = EntitiesTranslateCommand.Instance;
            EntitiesTranslateCommand.Instance.Apply();
            ActiveState.ActiveInteractiveCommand = null;

            DeserializeHelper.CheckGeometryTopology();
            // The extrusion adds 2 points, 4 curves, 3 surfaces and 1 solid (2/2/1/0 becomes
            // 4/6/4/1).
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(6, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSolids.Count);

            // One Undo takes back the extrusion along with its surfaces and its solid, and leaves
            // the original surface.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSolids.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(6, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSolids.Count);

            UndoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSolids.Count);
        }

        /// <summary>
        /// Test the multiply copying of a planar Surface that was created from two joined NURBS curves.
        /// </summary>
        [TestMethod]
        public void MultiplyCopyPlanarSurfaceFromTwoJoinedNurbsCurves()
        {
            this.createTwoJoinedNurbsCurve();

            // select all curves
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                curve.Select();
            }
            SurfacesByEdgesCreateCommand.Instance.Apply();

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            DataCenter.Instance.GmSurfaces[1].Select();

            EntitiesTranslateCommand.Instance.StartDirectionVectorPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            EntitiesTranslateCommand.Instance.EndPoint.SetLocation(new CcPoint3d(0.0, 0.0, 1.0));
            // Extruding and the creation of surfaces and solids are switched off explicitly,
            // because the shared command instance may still hold values from an earlier Apply.
            EntitiesTranslateCommand.Instance.IsExtruding = false;
            EntitiesTranslateCommand.Instance.IsCreatingSurfacesAfterExtruding = false;
            EntitiesTranslateCommand.Instance.IsCreatingSolidsAfterExtruding = false;
            // Copying with CopiesCount 2 leaves the selected surface where it is and adds two
            // translated copies.
            EntitiesTranslateCommand.Instance.IsCopying = true;
            EntitiesTranslateCommand.Instance.CopiesCount = 2;
            EntitiesTranslateCommand.Instance.Method = EntitiesTranslateMethods.StartAndEndPoint;
            ActiveState.ActiveInteractiveCommand = EntitiesTranslateCommand.Instance;
            EntitiesTranslateCommand.Instance.Apply();
            ActiveState.ActiveInteractiveCommand = null;

            DeserializeHelper.CheckGeometryTopology();
            // Each copy brings 2 points, 2 curves and 1 surface, so 2/2/1 becomes 2 + 4 = 6
            // points, 6 curves and 3 surfaces.
            Assert.AreEqual(6, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(6, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(3, DataCenter.Instance.GmSurfaces.Count);

            // Both copies come from one Apply and are undone together in one step.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(6, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(6, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(3, DataCenter.Instance.GmSurfaces.Count);

            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // Undo all also removes the surface and the curves, so all four collections, solids
            // included, end empty.
            UndoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSolids.Count);
        }

        /// <summary>
        /// Separate and collapse part of a surface edge.
        /// </summary>
        [TestMethod]
        public void SeparateAndCollapsePartOfSurfaceEdge()
        {
            // LineSegment 1
            LinesCreateCommand.Instance.StartPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            LinesCreateCommand.Instance.EndVectorDirectionPoint.SetLocation(new CcPoint3d(1.0, 0.0, 0.0));
            // A single free line: 2 points and curve 1.
            LinesCreateCommand.Instance.Apply();

            // Separate surface edge
            DataCenter.Instance.GmCurves[1].Select();

            EntitiesTranslateCommand.Instance.StartDirectionVectorPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            EntitiesTranslateCommand.Instance.EndPoint.SetLocation(new CcPoint3d(0.0, 0.0, 1.0));
            EntitiesTranslateCommand.Instance.Method = EntitiesTranslateMethods.StartAndEndPoint;
            EntitiesTranslateCommand.Instance.IsExtruding = true;
            EntitiesTranslateCommand.Instance.IsCreatingSurfacesAfterExtruding = true;
            EntitiesTranslateCommand.Instance.CopiesCount = 1;
            ActiveState.ActiveInteractiveCommand = EntitiesTranslateCommand.Instance;
            EntitiesTranslateCommand.Instance.Apply();
            ActiveState.ActiveInteractiveCommand = null;

            // Collapse part of a surface edge - 1
            DataCenter.Instance.GmCurves[3].Select();

            EntitiesTranslateCommand.Instance.StartDirectionVectorPoint.SetLocation(new CcPoint3d(0.0, 0.0, 0.0));
            EntitiesTranslateCommand.Instance.EndPoint.SetLocation(new CcPoint3d(0.0, 0.0, 1.0));
            // The move is applied with collapsing on and with extruding, surface creation and
            // copying off. The undo counts show that this step adds 2 points and 1 curve (6/5/1).
            EntitiesTranslateCommand.Instance.IsCollapsing = true;
            EntitiesTranslateCommand.Instance.IsExtruding = false;
            EntitiesTranslateCommand.Instance.IsCreatingSurfacesAfterExtruding = false;
            EntitiesTranslateCommand.Instance.IsCopying = false;
            ActiveState.ActiveInteractiveCommand = EntitiesTranslateCommand.Instance;
            EntitiesTranslateCommand.Instance.Apply();
            ActiveState.ActiveInteractiveCommand = null;

            DeserializeHelper.CheckGeometryTopology();

            // Collapse part of a surface edge - 2
            DataCenter.Instance.GmCurves[5].Select();

            // The second collapse moves curve 5 from (1, 0, 2) to (0, 0, 1), a move of (-1, 0,
            // -1). This step removes one point and leaves 5/5/1.
            EntitiesTranslateCommand.Instance.StartDirectionVectorPoint.SetLocation(new CcPoint3d(1.0, 0.0, 2.0));
            EntitiesTranslateCommand.Instance.EndPoint.SetLocation(new CcPoint3d(0.0, 0.0, 1.0));
            EntitiesTranslateCommand.Instance.IsCollapsing = true;
            EntitiesTranslateCommand.Instance.IsExtruding = false;
            EntitiesTranslateCommand.Instance.IsCreatingSurfacesAfterExtruding = false;
            EntitiesTranslateCommand.Instance.IsCopying = false;
            ActiveState.ActiveInteractiveCommand = EntitiesTranslateCommand.Instance;
            EntitiesTranslateCommand.Instance.Apply();
            ActiveState.ActiveInteractiveCommand = null;

            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(5, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(5, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // Undoing the second collapse brings its point back: 6 points, with curves and
            // surfaces unchanged.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(6, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(5, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(5, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(5, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // Two undos take back both collapses and return to the extrusion's 4/4/1.
            UndoCommand.Instance.Execute(null);
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // Undoing the extrusion leaves the plain line with 2 points and 1 curve.
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(2, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);

            // Two redos replay the extrusion and the first collapse, which gives 6/5/1 again.
            RedoCommand.Instance.Execute(null);
            RedoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            Assert.AreEqual(6, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(5, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmSurfaces.Count);

            // A full round trip of undo all and redo all must rebuild a model whose topology still
            // checks.
            UndoAllCommand.Instance.Execute(null);
            RedoAllCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();

            UndoAllCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(0, DataCenter.Instance.GmSurfaces.Count);
        }
        #endregion

        /// <summary>
        /// Converting a curve to a NURBS curve is its own undo step and history group, which
        /// replays to the NURBS curve, and the curve created before it can still be undone.
        /// </summary>
        [TestMethod]
        public void ConvertCurveToNurbsCurveIsUndoable()
        {
            // The script creates one circular arc as curve 1, not as a full circle and without a
            // surface.
            ScriptExecuteCommand.Instance.Execute("circularArc(method = \"CenterStartAngle\", centerPoint = [0, 0, 0], startPoint = [1.5, 0, 0], angleInDegrees = 77.005, anglePoint = [0.3, 1.3, 0], createCircle = \"False\", createCircularSurface = \"False\")");
            DataCenter.Instance.GmCurves[1].Select();
            // The conversion works on the selected curve and adds a NURBS curve as curve 2, so the
            // curve count becomes 2.
            CurveToNurbsCurveConvertCommand.Instance.Apply();
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.IsInstanceOfType(DataCenter.Instance.GmCurves[2], typeof(GmNurbsCurve));
            // The history is kept as one script text, one entry per line, so it can be run again
            // below.
            string history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);

            // Undo removes only the NURBS curve and its history entry, and leaves the arc and one
            // history entry.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, ScriptManager.Instance.ScriptHistory.History.Count);
            DeserializeHelper.CheckGeometryTopology();

            // After the arc is undone too, running the saved history again rebuilds both curves,
            // with curve 2 once more a NURBS curve.
            UndoCommand.Instance.Execute(null);
            ScriptExecuteCommand.Instance.Execute(history);
            Assert.IsInstanceOfType(DataCenter.Instance.GmCurves[2], typeof(GmNurbsCurve));
            Scripting.ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// The copy of a NURBS surface kept for undo has its control points, so the surface that
        /// Undo puts back can be edited: a 3 by 3 grid has one inner control point.
        /// </summary>
        [TestMethod]
        public void NurbsSurfaceUndoCopyHasControlPoints()
        {
            // Nine control points on a 3 by 3 grid: i % 3 gives x and i / 3 gives y. For example,
            // i = 5 gives (2, 1, 0). Only i = 4, the centre at (1, 1), is raised to z = 1.
            var points = Enumerable.Range(0, 9).Select(i => new CcControlPoint(new CcPoint3d(i % 3, i / 3, i == 4 ? 1 : 0), 1));
            var surface = new GmNurbsSurface(CcNurbsSurface.Create(false, 3, 3, 3, 3, points), null, null, true, true);
            // The clone is made with CloneTypes.WithLinkIds, the copy the summary describes. The
            // cast throws if CreateClone returns any other type.
            var copy = (GmNurbsSurface)surface.CreateClone(Base.CloneTypes.WithLinkIds);
            Assert.AreEqual(1, copy.InteractiveParts.Count());
        }

        #region Layers
        /// <summary>
        /// Activating a layer in the Layers pane saves it and the active layer; its Undo restores
        /// both, and only the one that was active becomes the current layer again.
        /// </summary>
        [TestMethod]
        public void LayerActivationUndoKeepsActiveLayer()
        {
            // Creating "Layer 2" by script makes it the active layer, which is the state Undo has
            // to bring back.
            ScriptExecuteCommand.Instance.Execute("layer(name = \"Layer 2\")");
            // The layer commands refresh the window manager's layers pane (none here).
            new PreWindowManager(null, null);
            // Wrapping layer 1 in a pane node and setting IsActive performs the pane's activation.
            // ActiveState.Layer follows it.
            new LayerNode(DataCenter.Instance.Layers[1]).IsActive = true;
            Assert.AreSame(DataCenter.Instance.Layers[1], ActiveState.Layer);

            // Undo of the activation: Single throws unless exactly one layer is active, so the
            // assert also checks that only one layer is active.
            UndoCommand.Instance.Execute(null);
            var active = DataCenter.Instance.Layers.Single(l => l.IsActive);
            Assert.AreEqual("Layer 2", active.Name);
            Assert.AreSame(active, ActiveState.Layer);
        }

        /// <summary>
        /// Deleting the active layer from the Layers pane and closing the question (Cancel) leaves
        /// the layers as they were and records nothing; Undo of a confirmed delete restores the
        /// deleted layer as the only active one, and the layer's creation is undone after it.
        /// </summary>
        [STATestMethod]
        public void LayerDeleteCancelAndUndoKeepOneActiveLayer()
        {
            ScriptExecuteCommand.Instance.Execute("layer(name = \"Layer 2\")");
            // The layer just created is layer 2 and is the active layer.
            var layer2 = DataCenter.Instance.Layers[2];
            new PreWindowManager(null, null);

            // Runs inside the question's dialog loop, once it is shown.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                PresentationSource.CurrentSources.OfType<HwndSource>().Select(s => s.RootVisual).OfType<MessageBoxStd>().Single().Close()));
            // Closing the question cancels the delete, so layer 2 stays the only active layer.
            LayersDeleteCommand.Instance.Execute(new[] { layer2 });
            Assert.IsTrue(layer2.IsActive && !DataCenter.Instance.Layers[1].IsActive);
            Assert.AreSame(layer2, ActiveState.Layer);

            // The script form of the delete is confirmed and removes layer 2, which leaves one
            // layer.
            ScriptExecuteCommand.Instance.Execute("layersDelete(layers = [\"Layer 2\"])");
            Assert.AreEqual(1, DataCenter.Instance.Layers.Count);
            // Undo restores the deleted layer, and it is again the single active layer and
            // ActiveState.Layer.
            UndoCommand.Instance.Execute(null);
            var active = DataCenter.Instance.Layers.Single(l => l.IsActive);
            Assert.AreEqual("Layer 2", active.Name);
            Assert.AreSame(active, ActiveState.Layer);

            // The next Undo takes back the creation of layer 2. The remaining layer must be the
            // single active layer and match ActiveState.Layer.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.Layers.Count);
            Assert.AreSame(DataCenter.Instance.Layers.Single(l => l.IsActive), ActiveState.Layer);
        }
        #endregion

        /// <summary>
        /// Undo all then Redo redoes the oldest step, in the model and in the history alike, and
        /// Redo all brings back the rest in their order.
        /// </summary>
        [TestMethod]
        public void UndoAllThenRedo_HistoryKeepsTheModelsOrder()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 1, 0], endPoint = [1, 1, 0])");
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 2, 0], endPoint = [1, 2, 0])");
            // ToList takes a copy of the three history entries before the undos change the live
            // history.
            var lines = ScriptManager.Instance.ScriptHistory.History.ToList();

            // After undo all, one Redo replays only the oldest line. The model and the history
            // then both hold just that first step.
            UndoAllCommand.Instance.Execute(null);
            RedoCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            CollectionAssert.AreEqual(lines.Take(1).ToList(), ScriptManager.Instance.ScriptHistory.History.ToList());

            // Redo all replays the remaining two lines, and the history matches the copy entry by
            // entry and in order.
            RedoAllCommand.Instance.Execute(null);
            Assert.AreEqual(3, DataCenter.Instance.GmCurves.Count);
            CollectionAssert.AreEqual(lines, ScriptManager.Instance.ScriptHistory.History.ToList());
        }

        /// <summary>
        /// Undo to mark undoes one history group per step it undoes.
        /// </summary>
        [TestMethod]
        public void UndoToMark_UndoesTheHistoryGroupsOfItsSteps()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            // The mark is set after the first line, so the next two lines lie between the mark and
            // the current state.
            UndoRedoSetMarkCommand.Instance.Execute(null);
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 1, 0], endPoint = [1, 1, 0])");
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 2, 0], endPoint = [1, 2, 0])");

            // Undo to mark takes back both later lines and their two history entries, which leaves
            // 1 curve and 1 entry.
            UndoToMarkCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, ScriptManager.Instance.ScriptHistory.History.Count);
        }

        /// <summary>
        /// Undo to a mark set after the last step undoes nothing, with an empty redo stack.
        /// </summary>
        [TestMethod]
        public void UndoToMark_RightAfterTheMark_UndoesNothing()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            UndoRedoSetMarkCommand.Instance.Execute(null);

            // No step lies after the mark, so the curve from before it stays.
            UndoToMarkCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
        }

        /// <summary>
        /// Two Applies of the Delete panel are two undo steps, each undone with its history line.
        /// Apply shows the wait cursor, which needs an STA thread.
        /// </summary>
        [STATestMethod]
        public void TwoDeleteApplies_AreUndoneOneAtATime()
        {
            // One script run with two lines separated by a newline creates curves 1 and 2. The
            // history counts below show that it records two entries, one per line.
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])\nline(startPoint = [0, 1, 0], endPoint = [1, 1, 0])");
            // Each curve is deleted by its own Apply. This gives two steps and brings the history
            // to 4 entries.
            foreach (int id in new[] { 1, 2 })
            {
                // The panel's list of entities to delete, as it follows the selection.
                EntitiesDeleteCommand.Instance.Group = new EntitiesGroup(new IProjectEntity[] { DataCenter.Instance.GmCurves[id] });
                EntitiesDeleteCommand.Instance.Apply();
            }
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count);

            // Undo restores the second deleted curve and drops its delete entry: history 4 becomes
            // 3.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(1, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(3, ScriptManager.Instance.ScriptHistory.History.Count);

            // The next Undo restores the first curve and its delete entry goes as well, which
            // leaves the two entries from the script.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(2, ScriptManager.Instance.ScriptHistory.History.Count);
        }
    }
}
