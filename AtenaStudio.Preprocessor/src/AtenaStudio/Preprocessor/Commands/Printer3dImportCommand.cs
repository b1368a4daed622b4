/*
 * Imports a 3D-printer preview as geometry. A settings dialog starts a preview run. When that run
 * ends, the node coordinates of the head and body selections are read back. A background worker
 * then turns them into convex-hull points, lines and surfaces that form a new macro-element solid.
 * Control passes from DoExecute to the dialog, then through the run's finish callback to
 * finishAnalysis, the worker's DoWork and its completion handler. _vertices and
 * _activePrinter3dSettings carry state between these steps, so the dialog must be confirmed before
 * the callback can fire.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.INP;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor.T3d;
    using AtenaStudio.Preprocessor.UserInterface;
    using AtenaStudio.Preprocessor.ViewModel;
    using RennoVex;
    using MIConvexHull;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public sealed class Printer3dImportCommand : BaseCommand
    {
        #region Fields (5)

        /// <summary>
        /// Single shared instance, created once by the static constructor; the private constructor
        /// keeps other code from making more.
        /// </summary>
        private static readonly Printer3dImportCommand _instance;

        /// <summary>
        /// Runs the hull-to-solid conversion off the calling thread, reports progress, and is
        /// checked for cancellation after each point and each segment.
        /// </summary>
        private BackgroundWorker _convertWorker;

        private event Action _finishAnalysisListener;

        /// <summary>
        /// One list of node coordinates per selection, filled by finishAnalysis; index 0 pairs with
        /// the head selection name and index 1 with the body selection name from GetSelectionNames.
        /// </summary>
        private List<List<ASPoint>> _vertices;

        /// <summary>
        /// Settings confirmed in the dialog; read when naming selections and when attaching
        /// settings to the new solid.
        /// </summary>
        private Printer3dSettings _activePrinter3dSettings;

        #endregion Fields

        #region Constructors (2)

        static Printer3dImportCommand()
        {
            _instance = new Printer3dImportCommand();
        }

        private Printer3dImportCommand()
        {
            _isBreakable = true;
            _convertWorker = new BackgroundWorker();
            _convertWorker.WorkerReportsProgress = true;
            _convertWorker.WorkerSupportsCancellation = true;
            // Every ReportProgress call in this class passes a message string as user state, so
            // UserState is not null here.
            _convertWorker.ProgressChanged += (sender, e) =>
            {
                ProgressReporter.Text(e.UserState.ToString());
                ProgressReporter.Value(e.ProgressPercentage);
            };
            _convertWorker.DoWork += new DoWorkEventHandler(convertWorker_DoWork);
            _convertWorker.RunWorkerCompleted += _convertWorker_RunWorkerCompleted;
            // Held in a field so one delegate instance is handed to T3dManager.RunExecution as the
            // callback for the end of the preview run.
            _finishAnalysisListener = () => { finishAnalysis(); };
        }

        #endregion Constructors

        #region Properties (1)

        public static Printer3dImportCommand Instance
        {
            get { return Printer3dImportCommand._instance; }
        }

        #endregion Properties

        #region Methods (7)

        // Protected Methods (1)

        protected override void DoExecute(object parameter)
        {
            // Only a call without a parameter is supported; any non-null parameter throws
            // NotSupportedException.
            if (parameter is object)
            {
                // For now, we don't have a parametric solution but can be a topic in future.
                throw new NotSupportedException();
            }

            showPrinter3dProperties();
        }

        // Private Methods (6)

        private void _convertWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork returns, whether it finished, was cancelled or threw, so the
            // import state is finalized and the progress display stopped in every case.
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            PreWindowManager.Instance.ElementsTreeVM?.GeometryTreeVM.UpdatePropertiesCount();
            PreWindowManager.Instance.ElementsTreeVM?.BETypesTreeVM.UpdateProperties();
            ProgressReporter.Stop();
            // An exception thrown in DoWork arrives here in e.Error and is shown in the debug view
            // rather than rethrown.
            if (e.Error is object)
            {
                PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.DebugView);
                PreWindowManager.Instance.DebugViewerVM.Text = e.Error.ToString();
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Turns each layer of node coordinates into a convex-hull surface and joins those surfaces
        /// into one macro-element solid; a null coordinate list or any failed layer cancels the
        /// whole run before the solid is made.
        /// </summary>
        private void convertWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (_vertices is null)
            {
                e.Cancel = true;
                return;
            }

            // This fixes an error we got when the anchorables were deleted 
            // Error : OldVM.Dispose()!!! ModelViewViewModel ,CommandStack are being unloaded.
            ActiveState.Importing = true;

            var createdSurfacesFromPoints = new List<GmSurface>();

            // (1) Create GM geometries for each vertex group for each layer
            for (int i = 0; i < _vertices.Count; i++)
            {
                // This is an exception for GM part to create a temporary structure to create solid only.
                if (!createSelectionSurface(i, out GmSurface layerSurface))
                {
                    e.Cancel = true;
                    return;
                }

                if (layerSurface is object)
                {
                    createdSurfacesFromPoints.Add(layerSurface);
                }
            }

            // SOLID
            // Create solid object
            GmMacroElementSolid solid = GmMacroElementSolid.Create(createdSurfacesFromPoints);
            // Adding the solid only at the end keeps the solid count, and so the names from
            // GetSelectionNames, the same for every layer in the loop above.
            if (solid is object)
            {
                solid.Printer3dSettings = new Printer3dSettings(_activePrinter3dSettings);
                DataCenter.Instance.GmSolids.Add(solid, true);
            }
        }

        /// <summary>
        /// Callback for the end of the preview run: reads node coordinates for the head and body
        /// selections into _vertices, then starts the worker; with no referenced model view or no
        /// post-process object it returns and the worker is not started.
        /// </summary>
        private void finishAnalysis()
        {
            var reference = PreWindowManager.Instance.GetReferencedModelViewVM();
            if (reference is null || reference.PostProcessObject is null)
            {
                return;
            }

            var selectionNames = GetSelectionNames();
            reference.PostProcessObject.GetNodeCoordsFromSelections(ref selectionNames, out _vertices);
            _convertWorker.RunWorkerAsync();
        }

        private List<string> GetSelectionNames()
        {
            // Names target the solid about to be created: with two solids already present,
            // solidCount is 3.
            int solidCount = DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Count() + 1; // Start counting from 1.
            Printer3dSettings activeGCodeModel = _activePrinter3dSettings;

            // Head joins selection parts 5 to 8 and ends with $1; body joins parts 1 to 4 and ends
            // with $ plus the split level count, e.g. $4 when SplitNumberOfLevels is 4.
            string headSelections = $"{GmMacroElementSolid.GetSelectionName(solidCount, 5)}" +
                                    $"{GmMacroElementSolid.GetSelectionName(solidCount, 6)}" +
                                    $"{GmMacroElementSolid.GetSelectionName(solidCount, 7)}" +
                                    $"{GmMacroElementSolid.GetSelectionName(solidCount, 8)}$1";

            string bodySelections = $"{GmMacroElementSolid.GetSelectionName(solidCount, 1)}" +
                                    $"{GmMacroElementSolid.GetSelectionName(solidCount, 2)}" +
                                    $"{GmMacroElementSolid.GetSelectionName(solidCount, 3)}" +
                                    $"{GmMacroElementSolid.GetSelectionName(solidCount, 4)}${activeGCodeModel.SplitNumberOfLevels}";

            // Index 0 is head and index 1 is body; this order matches both the coordinate groups
            // returned for these names and the surfaceIndex used in createSelectionSurface.
            return new List<string> { headSelections, bodySelections };
        }

        /// <summary>
        /// Builds one planar surface from the XY convex hull of one layer's points, placed at the
        /// first point's Z; returns false on an empty layer, a failed hull, a cancellation or a
        /// null surface, and true only with a non-null surface stored in DataCenter.
        /// </summary>
        private bool createSelectionSurface(int surfaceIndex, out GmSurface layerSurface)
        {
            layerSurface = null;

            var selectionPoints = _vertices[surfaceIndex];
            if (selectionPoints.Count == 0)
            {
                return false;
            }

            string message = "Creating convex hull from selection points";
            _convertWorker.ReportProgress(0, message);

            // Only X and Y go into the hull; every hull point is later placed at this single
            // height.
            var vertices = selectionPoints.Select(p => new double[] { p.X, p.Y }).ToList();
            double height = selectionPoints[0].Z;

            // Apply convex hull algorithm
            var result = ConvexHull.Create2D(vertices, 1e-10);

            _convertWorker.ReportProgress(100, message);

            if (result.Result is null)
            {
                return false;
            }

            // (1.3.2) Create Point Geometries from all the points created
            message = "Adding convex hull points to database";
            _convertWorker.ReportProgress(0, message);

            var createdPoints = new List<GmPoint>();
            int convertIndex = 0;
            int numberOfPoints = result.Result.Count;
            foreach (var v in result.Result)
            {
                var point = new GmPoint(v.X, v.Y, height);
                createdPoints.Add(point);
                DataCenter.Instance.GmPoints.Add(point, true);

                // The percentage is computed before the increment: with 4 points it reports 0, 25,
                // 50 and 75, then 100 after the loop.
                _convertWorker.ReportProgress((int)(100 * ((double)convertIndex / numberOfPoints)), message);

                convertIndex++;

                if (_convertWorker.CancellationPending)
                {
                    return false;
                }
            }

            _convertWorker.ReportProgress(100, message);

            // (1.3.3) Segments
            message = "Creating line segments between convex hull points";
            _convertWorker.ReportProgress(0, message);

            convertIndex = 0;
            numberOfPoints = createdPoints.Count;

            List<GmCurve> curvesOfConvexHull = new List<GmCurve>();
            // Links consecutive hull points, giving n-1 lines for n points; the closing line is
            // added after the loop.
            for (int i = 0; i < createdPoints.Count - 1; i++)
            {
                var point1 = createdPoints[i];
                var point2 = createdPoints[i + 1];

                var line = new GmLineCurve(point1, point2);
                curvesOfConvexHull.Add(line);

                DataCenter.Instance.GmCurves.Add(line, true);

                _convertWorker.ReportProgress((int)(100 * ((double)convertIndex / numberOfPoints)), message);

                convertIndex++;

                if (_convertWorker.CancellationPending)
                {
                    return false;
                }
            }

            var pointFirst = createdPoints[0];
            var pointLast = createdPoints.Last();

            // The edge between the first and last points closes the loop, so n hull points give n
            // curves for GmSurface.Create.
            var lineCurveLast = new GmLineCurve(pointFirst, pointLast);
            curvesOfConvexHull.Add(lineCurveLast);
            DataCenter.Instance.GmCurves.Add(lineCurveLast, true);

            _convertWorker.ReportProgress(100, message);

            // (1.4) Surface
            message = "Creating polygonal surface from convex hull";
            _convertWorker.ReportProgress(0, message);

            layerSurface = GmSurface.Create(curvesOfConvexHull);
            _convertWorker.ReportProgress(100, message);

            // Another check point! to not get new null exceptions.
            if (layerSurface is null)
            {
                return false;
            }

            // Tags the surface with the head or body selection name matching its layer index.
            layerSurface.MacroElementSelectionName = GetSelectionNames()[surfaceIndex];
            DataCenter.Instance.GmSurfaces.Add(layerSurface, true); // This will help getting the surface when necessary

            return true;
        }

        /// <summary>
        /// Shows the settings dialog on a settings object built from the user preferences. Only on
        /// OK does it store the chosen settings, write the preview INP, and build the project from
        /// its T3d file. It then starts the run whose end calls finishAnalysis.
        /// </summary>
        private void showPrinter3dProperties()
        {
            var selectionWindow = new Printer3dSettingsDialog();
            var selectionWindowVM = new Printer3dSettingsViewModel(new Printer3dSettings(UserPreferences.Instance.Printer3dSettings), false);
            selectionWindow.DataContext = selectionWindowVM;

            selectionWindow.ShowDialog();
            if (selectionWindowVM.DialogResult == true)
            {
                _activePrinter3dSettings = selectionWindowVM.Printer3dGeneralUSViewModel.Model;

                InpGenerator.Instance.CreatePrinterPreviewInp(_activePrinter3dSettings);

                // We show Model View Window, FEMeshSettings View Window and Debug View Window together
                PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.DebugView);
                PreWindowManager.Instance.DebugViewerVM.Text = InpGenerator.Instance.Output;

                PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ModelView);
                PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.FEMeshSettings);

                string t3dFile = InpGenerator.Instance.T3dFileName;

                T3dManager.Instance.DebugEvents = false;
                T3dManager.Instance.CreateAtenaProjectFromINP(t3dFile, CmdHelperFunctions.GetAtenaModule(AtenaStudio.Preprocessor.Settings.ProjectSettings.Instance.AnalysisType), null);

                // Marks that an FE mesh preview is being built before the asynchronous run is
                // started.
                ActiveState.BuildingFEMeshPreview = true;
                ProgressReporterController.Instance.RefreshCancelCommand();
                T3dManager.Instance.RunExecution(true, true, _finishAnalysisListener);
            }
        }

        #endregion Methods
    }
}
