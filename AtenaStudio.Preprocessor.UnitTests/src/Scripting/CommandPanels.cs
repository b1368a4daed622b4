using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    /// <summary>
    /// Fields and picks of the geometry command panels reach the model as their history lines do.
    /// </summary>
    [TestClass]
    public class CommandPanels
    {
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
            new PreWindowManager(null, null);
        }

        private static bool endsAt(CcPoint3d location) =>
            DataCenter.Instance.GmCurves.Any(c => (c.EndPoint.Location - location).Length < 1e-9);

        /// <summary>
        /// Scale: a click on an existing point while the centre is located (the model view selects
        /// it and tells the command) makes it the centre and applies; the line replays alike.
        /// Apply shows the wait cursor, which needs an STA thread.
        /// </summary>
        [STATestMethod]
        public void ScaleCentreClickedOnAPoint_ScalesAboutIt()
        {
            // The scale line (point 3 about itself, unchanged) makes the command's preview
            // buffers, which Apply clears, as starting the command does.
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])\npoint(location = [4, 0, 0])\nscale(center = 3, factor = [1, 1, 1], points = [3])");
            var command = EntitiesScaleCommand.Instance;
            command.CanCopy = false;
            command.ScaleFactor.SetLocation(new CcPoint3d(0.5, 0.5, 0.5));
            command.ScaleCenter.UnlockAll();
            DataCenter.Instance.GmCurves[1].Select();
            command.StartLocatingScaleCenter();

            DataCenter.Instance.GmPoints[3].Focus();
            DataCenter.Instance.ChangeSelectionStatusOfFocusedGeometryAndUnfocus(true);
            command.ReactOnSelectionChange();
            command.Exit();
            Assert.AreEqual(2.0, DataCenter.Instance.GmPoints[1].Location.X, 1e-9);

            string history = string.Join("\n", ScriptManager.Instance.ScriptHistory.History);
            CommonUnitTestsClass.TestInitialize(true);
            ScriptExecuteCommand.Instance.Execute(history);
            Assert.AreEqual(2.0, DataCenter.Instance.GmPoints[1].Location.X, 1e-9);
        }

        /// <summary>
        /// Lines, "Start, vector", end placed: a point clicked with the start's pick toggle pressed
        /// fills the start, not the vector, and releases that toggle.
        /// </summary>
        [STATestMethod]
        public void LineStartToggledWhileTheEndIsPlaced_FillsTheStart()
        {
            ScriptExecuteCommand.Instance.Execute("point(location = [5, 0, 0])");
            var command = LinesCreateCommand.Instance;
            command.StartPoint.SetLocation(new CcPoint3d(1, 1, 0));
            command.EndVectorDirectionPoint.SetLocation(new CcPoint3d(1, 0, 0));
            command.StartPoint.UnlockAll();
            command.EndVectorDirectionPoint.UnlockAll();
            var viewModel = new LinesCreateCSViewModel();
            viewModel.Method = LinesCreateMethods.StartAndVector;
            viewModel.IsPlacingEndPoint = true;

            viewModel.SelectStartPointCommand.IsChecked = true;
            viewModel.SelectStartPointCommand.Execute(null);
            DataCenter.Instance.GmPoints[1].Focus();
            DataCenter.Instance.ChangeSelectionStatusOfFocusedGeometryAndUnfocus(true);
            command.ReactOnSelectionChange();
            viewModel.Dispose();
            command.Exit();
            // One command instance serves every test; UndoRedoGeometry applies lines by end point.
            command.Method = LinesCreateMethods.StartAndEndPoint;

            Assert.AreEqual(5.0, command.StartPoint.Location.X, 1e-9);
            Assert.AreEqual(1.0, command.EndVectorDirectionPoint.Location.X, 1e-9);
            Assert.IsFalse(viewModel.SelectStartPointCommand.IsChecked);
        }

        /// <summary>
        /// Lines: the start's pick toggle pressed twice, as the button does it (checked state
        /// flipped first, the command run only where it can execute), leaves no pick running and
        /// the end's toggle can be pressed again.
        /// </summary>
        [STATestMethod]
        public void LineStartToggledTwice_EndsThePick()
        {
            var command = LinesCreateCommand.Instance;
            var viewModel = new LinesCreateCSViewModel();
            void press(AtenaStudio.UserInterface.RichCommand toggle)
            {
                toggle.IsChecked = !toggle.IsChecked;
                if (toggle.CanExecute(null)) toggle.Execute(null);
            }

            press(viewModel.SelectStartPointCommand);
            press(viewModel.SelectStartPointCommand);
            bool picking = command.IsSelectingCoordinates;
            bool endCanBePressed = viewModel.SelectEndPointCommand.CanExecute(null);
            viewModel.Dispose();
            command.Exit();

            Assert.IsFalse(picking);
            Assert.IsTrue(endCanBePressed);
        }

        /// <summary>
        /// Translate by start and end point, end located: a point clicked with the start's pick
        /// toggle pressed fills the start, not the end, and releases that toggle.
        /// </summary>
        [STATestMethod]
        public void TranslateStartToggledWhileTheEndIsLocated_FillsTheStart()
        {
            ScriptExecuteCommand.Instance.Execute("point(location = [5, 0, 0])");
            var command = EntitiesTranslateCommand.Instance;
            command.Method = EntitiesTranslateMethods.StartAndEndPoint;
            command.StartDirectionVectorPoint.SetLocation(new CcPoint3d(1, 1, 0));
            command.EndPoint.SetLocation(new CcPoint3d(2, 0, 0));
            command.StartDirectionVectorPoint.UnlockAll();
            command.EndPoint.UnlockAll();
            var viewModel = new EntitiesTranslateCSViewModel();
            viewModel.IsSelectingEndPoint = true;

            viewModel.SelectStartPointCommand.IsChecked = true;
            viewModel.SelectStartPointCommand.Execute(null);
            DataCenter.Instance.GmPoints[1].Focus();
            DataCenter.Instance.ChangeSelectionStatusOfFocusedGeometryAndUnfocus(true);
            command.ReactOnSelectionChange();
            viewModel.Dispose();
            command.Exit();
            command.StartDirectionVectorPoint.UnlockAll();

            Assert.AreEqual(5.0, command.StartDirectionVectorPoint.Location.X, 1e-9);
            Assert.AreEqual(2.0, command.EndPoint.Location.X, 1e-9);
            Assert.IsFalse(viewModel.SelectStartPointCommand.IsChecked);
        }

        /// <summary>
        /// Hole in solid with "Select hole solids": only the selected solids, not every other
        /// solid, become the hole solids that Apply cuts and writes.
        /// </summary>
        [TestMethod]
        public void HoleSolids_AreTheSelectedSolids()
        {
            ScriptExecuteCommand.Instance.Execute(string.Join("\n",
                "line(startPoint = [0, 0, 0], endPoint = [4, 0, 0])",
                "line(startPoint = 2, endPoint = [4, 4, 0])",
                "line(startPoint = 3, endPoint = [0, 4, 0])",
                "line(startPoint = 4, endPoint = 1)",
                "surfaceByEdges(edges = [1, 2, 3, 4])",
                "translate(startPoint = [0, 0, 0], endPoint = [0, 0, 4], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])",
                "scale(center = [2, 2, 2], factor = [0.5, 0.5, 0.5], copies = 2, collapse = \"True\", solids = [1])"));
            Assert.AreEqual(3, DataCenter.Instance.GmSolids.Count);
            var command = HoleInSolidCreateCommand.Instance;
            command.SubjectSolid = DataCenter.Instance.GmSolids[1];
            command.Phase = HoleInSolidPhases.SelectingHoleSolids;

            DataCenter.Instance.GmSolids[1].Select();
            DataCenter.Instance.GmSolids[2].Select();
            command.ReactOnSelectionChange();

            CollectionAssert.AreEqual(new[] { DataCenter.Instance.GmSolids[2] }, command.HoleSolids);
        }

        /// <summary>
        /// Curves subdivide by near point: a point typed in the panel, not where the cursor last
        /// was, is where Apply splits, as its history line records.
        /// </summary>
        [STATestMethod]
        public void NearPointTypedInThePanel_IsWhereTheCurveSplits()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [4, 0, 0])");
            var command = CurvesSubdivideCommand.Instance;
            command.Parameters.Method = CcSubdivisionMethod_Curves.NearPoint;
            command.Parameters.NearPoint = new CcPoint3d(3, 0, 0);
            command.NearPoint.SetLocation(new CcPoint3d(1, 0, 0));
            DataCenter.Instance.GmCurves[1].Select();

            command.Apply();

            Assert.AreEqual(2, DataCenter.Instance.GmCurves.Count);
            Assert.IsTrue(endsAt(new CcPoint3d(1, 0, 0)));
        }

        /// <summary>
        /// Intersect curve by curve: the first curve's id typed in the panel stays when the second
        /// is picked, and Apply splits both.
        /// </summary>
        [STATestMethod]
        public void GeometryIntersect_TypedFirstIdSurvivesThePickOfTheSecond()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])\nline(startPoint = [1, -1, 0], endPoint = [1, 1, 0])");
            var command = GeometryByGeometrySubdivideCommand.Instance;
            command.SubdividePair = GeometryByGeometrySubdividePairs.CurveVsCurve;
            command.CreateOnlyIntersection = false;
            command.FirstGeometry = command.SecondGeometry = null;
            command.UpdateSelectionMode();
            var viewModel = new GeometryByGeometrySubdivideCSViewModel();

            viewModel.FirstGeometryId = "1";
            DataCenter.Instance.GmCurves[2].Select();
            command.ReactOnSelectionChange();
            command.Apply();
            viewModel.Dispose();
            command.Exit();

            Assert.AreEqual(4, DataCenter.Instance.GmCurves.Count);
        }

        /// <summary>
        /// Surfaces hole: a subject surface typed in the panel moves on to the hole curves, whose
        /// typed ids then make the hole on Apply. The data table is shown as the command asks.
        /// </summary>
        [STATestMethod]
        public void SurfacesHole_TypedSubjectAndCurves_MakeTheHole()
        {
            ScriptExecuteCommand.Instance.Execute(string.Join("\n",
                "line(startPoint = [0, 0, 0], endPoint = [4, 0, 0])",
                "line(startPoint = 2, endPoint = [4, 4, 0])",
                "line(startPoint = 3, endPoint = [0, 4, 0])",
                "line(startPoint = 4, endPoint = 1)",
                "surfaceByEdges(edges = [1, 2, 3, 4])",
                "line(startPoint = [1, 1, 0], endPoint = [3, 1, 0])",
                "line(startPoint = 6, endPoint = [3, 3, 0])",
                "line(startPoint = 7, endPoint = [1, 3, 0])",
                "line(startPoint = 8, endPoint = 5)"));
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.Collection);
            var command = SurfacesHoleCommand.Instance;
            command.NextPhase = SurfacesHolePhases.SelectingHoleCurves;
            command.StartSelectingSubjectSurface();
            var viewModel = new SurfacesHoleCSViewModel();

            viewModel.SelectedSurface = "1";
            Assert.AreEqual(SurfacesHolePhases.SelectingHoleCurves, command.Phase);
            viewModel.SelectedCurveIds = "5,6,7,8";
            command.Apply();
            viewModel.Dispose();
            command.Exit();

            Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].HasHoleSurfaces);
        }

        /// <summary>
        /// Surfaces by edges: curve ids typed with Complement curves unticked complete nothing, as
        /// picking them does.
        /// </summary>
        [STATestMethod]
        public void SurfacesByEdges_TypedCurves_FollowComplementCurves()
        {
            ScriptExecuteCommand.Instance.Execute(string.Join("\n",
                "line(startPoint = [0, 0, 0], endPoint = [4, 0, 0])",
                "line(startPoint = 2, endPoint = [4, 4, 0])",
                "line(startPoint = 3, endPoint = [0, 4, 0])",
                "line(startPoint = 4, endPoint = 1)"));
            var command = SurfacesByEdgesCreateCommand.Instance;
            command.MoreSurfacesAtOnce = false;
            command.ComplementCurves = false;
            var viewModel = new SurfacesByEdgesCreateCSViewModel();

            viewModel.SelectedCurveIds = "1,2";
            viewModel.Dispose();

            Assert.AreEqual(2, DataCenter.Instance.SelectedGmCurves.Count());
            Assert.AreEqual(0, DataCenter.Instance.GmCurves.Count(c => c.IsHighlighted));
        }

        /// <summary>
        /// Points to curve mesh: point ids typed in the panel are the points Apply fixes.
        /// </summary>
        [TestMethod]
        public void MeshForce_TypedPointIds_AreTheGeometryToFix()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])\npoint(location = [1, 0.001, 0])");
            var command = EntitiesToMeshForceCommand.Instance;
            command.ForceMode = ForceMeshMode.PointsToCurveMesh;
            command.IsSelectingGeometryToFix = true;
            var viewModel = new EntitiesToMeshForceCSViewModel();

            viewModel.GeometrySelectTemplateViewModel.SelectedPointIds = "3";
            viewModel.Dispose();
            command.Exit();

            CollectionAssert.AreEqual(new[] { DataCenter.Instance.GmPoints[3] }, command.GeometryToFix);
        }
    }
}
