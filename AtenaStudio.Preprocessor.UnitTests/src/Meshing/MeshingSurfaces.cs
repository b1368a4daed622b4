/*
 * Sets up the application objects once, then for each test clears the project and fixes a default
 * mesh size before building a triangular surface with a triangular hole from a script. It assigns
 * a concrete surface element type and queues an FE mesh preview on the current dispatcher. The
 * thread then pumps its dispatcher until the analysis created by that preview finishes, fails or
 * is interrupted. The result is judged only by the message center: no error whose short message
 * mentions t3d.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Graphics;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.UnitTests.Meshing
{
    [TestClass]
    public class MeshingSurfaces
    {
        public MeshingSurfaces()
        {
        }

        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }

        #region Additional test attributes
        // Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Built once for the whole class so that the scripting and preview commands below have
            // an application, main window and model view to work against.
            new App();
            new MainWindow();
            new ModelViewControl();
        }

        // Use TestCleanup to run code after each test has run
        [TestCleanup()]
        public void TestCleanup() {
        }

        // Use TestInitialize to run code before running each test 
        [TestInitialize()]
        public void TestInitialize()
        {
            // Each test starts from a cleared project, so the point, line and surface ids in the
            // script below count up from 1.
            ProjectHelper.ClearAll(false, true);
            // Sets the global default mesh size to 0.3 before each test, so the mesh density of
            // every preview does not depend on what an earlier test left behind.
            T3dGlobalOptions.Instance.DefaultMeshSize.Value = 0.3;
        }

        #endregion

        public void MeshPolygonalSurfaceWithPolygonalHole()
        {
            var cmdBuilder = new System.Text.StringBuilder();
            cmdBuilder.AppendLine("line(startPoint = [-0.2, -1.5, 0], endPoint = [3.6, -1.3, 0]) # id = 1");
            cmdBuilder.AppendLine("line(startPoint = 2, endPoint = [-0.4, 2.3, 0]) # id = 2");
            cmdBuilder.AppendLine("line(startPoint = 3, endPoint = 1) # id = 3");

            cmdBuilder.AppendLine("line(startPoint = [1.4, -0.9, 0], endPoint = [1.9, -0.7, 0]) # id = 4");
            cmdBuilder.AppendLine("line(startPoint = 5, endPoint = [0.4, 0.5, 0]) # id = 5");
            cmdBuilder.AppendLine("line(startPoint = 6, endPoint = 4) # id = 6");

            cmdBuilder.AppendLine("surfaceByEdges(edges = [1, 2, 3]) # id = 1");
            cmdBuilder.AppendLine("surfaceTrimOrHole(surface = 1, isTrim = \"False\", curves = [5, 4, 6])");

            cmdBuilder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            cmdBuilder.AppendLine("materialGeneratorRun(material = \"Concrete\")");

            cmdBuilder.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
            cmdBuilder.AppendLine("elementTypeEdit(name = \"Unspecified\", parameter = \"TargetGmType\", value = \"Surface\")");
            cmdBuilder.AppendLine("elementGeometryChange(name = \"Unspecified\", geometryType = \"Geometry2D\")");
            cmdBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", surfaces = [1])");

            ScriptExecuteCommand.Instance.Execute(cmdBuilder.ToString());

            // The INP and the run report back on this thread's dispatcher, so it is pumped until the
            // run ends in any of its three ways.
            var frame = new DispatcherFrame();
            Action end = () => frame.Continue = false;
            // The Analysis object exists only once the preview starts, so its end events are
            // hooked when a new instance is announced, not here.
            EventHandler created = (s, e) => { Analysis.Current.Finished += end; Analysis.Current.FinishedThroughError += end; Analysis.Current.InterruptedByUser += end; };
            Analysis.NewInstanceCreated += created;
            // Queued rather than called, so the preview starts only after PushFrame below is
            // pumping and the handler above is already attached.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                T3dPreviewCommand.Instance.Execute(new Tuple<T3dMeshModes, T3dGeometryFilter>(T3dMeshModes.FEMesh, T3dGeometryFilter.All))));
            Dispatcher.PushFrame(frame);
            // Detached so that analyses started by later tests do not add handlers aimed at this
            // finished frame.
            Analysis.NewInstanceCreated -= created;

            // ToLower makes the match on t3d case-insensitive; error messages that do not mention
            // it do not fail the test.
            Assert.IsFalse(MessageCenter.Instance.Messages.Any(c => c.MessageType == MessageType.Error && c.ShortMessage.ToLower().Contains("t3d")));
        }
    }
}
