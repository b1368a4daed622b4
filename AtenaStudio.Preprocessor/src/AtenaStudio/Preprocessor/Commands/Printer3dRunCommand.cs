/*
 * Runs a 3D-printer preview analysis for a Printer3dSettings object and turns the node coordinates
 * it produces back into box-shaped macro-element solids in the geometric model. The singleton
 * command first records the existing solid tied to those settings, with its element types and the
 * analytical objects on its faces, curves and points. It then generates an INP preview, builds an
 * ATENA project from it and starts execution with finishAnalysis as the completion callback.
 * finishAnalysis reads node coordinates from the post-processor and hands them to a
 * BackgroundWorker, whose DoWork builds one bounding-box solid per coordinate set and whose
 * completion handler refreshes the views. When a saved solid exists, the new box replaces it under
 * the same ids and the saved types and analytical objects are reattached by hierarchy position.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using RennoVex;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Undoable, scriptable command reached only through Instance; its saved fields and _vertices
    /// carry state from the run call, through the analysis callback, into the background worker,
    /// and each new run resets them.
    /// </summary>
    public sealed class Printer3dRunCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Created once in the static constructor; the private constructor keeps any other instance
        /// from existing.
        /// </summary>
        private static readonly Printer3dRunCommand _instance;

        /// <summary>
        /// Worker that converts the analysed node coordinates into geometry off the UI thread; it
        /// is started by finishAnalysis.
        /// </summary>
        private BackgroundWorker _convertWorker;
        /// <summary>
        /// One list of node coordinates per selection name, filled by GetNodeCoordsFromSelections
        /// in finishAnalysis and read in DoWork; null or empty means DoWork cancels.
        /// </summary>
        private List<List<ASPoint>> _vertices;        private event Action _finishAnalysisListener;
        /// <summary>
        /// Settings of the current run; DoWork copies them onto each created solid.
        /// </summary>
        private Printer3dSettings _activePrinter3dSettings;
        /// <summary>
        /// Solid whose Printer3dSettings matched the run settings, or null when none did; a
        /// non-null value switches DoWork into replace mode.
        /// </summary>
        private GmMacroElementSolid _savedSolid;
        private BEType _savedBETypeOnSolid;
        private InterfaceType _savedInterfaceTypeOnSolid;
        /// <summary>
        /// Analytical objects keyed by position in GetCompleteHierarchy of the saved solid; only
        /// positions that carried at least one object get an entry.
        /// </summary>
        private Dictionary<int, List<AmObject>> _savedAmObjects;

        static Printer3dRunCommand()
        {
            // The command is built eagerly, so the worker and its handlers are wired before any
            // run.
            _instance = new Printer3dRunCommand();
        }

        private Printer3dRunCommand() : base("Printer 3d run")
        {
            // Marks the command as interruptible, which the cancel command refreshed during a run
            // can act on.
            _isBreakable = true;

            _convertWorker = new BackgroundWorker();
            _convertWorker.WorkerReportsProgress = true;
            _convertWorker.WorkerSupportsCancellation = true;
            // Progress reports from the worker are forwarded to the shared progress reporter, text
            // first, then percentage.
            _convertWorker.ProgressChanged += (s, e) =>
            {
                ProgressReporter.Text(e.UserState.ToString());
                ProgressReporter.Value(e.ProgressPercentage);
            };
            _convertWorker.DoWork += convertWorker_DoWork;
            _convertWorker.RunWorkerCompleted += _convertWorker_RunWorkerCompleted;

            // Kept in a field so the same delegate instance is handed to RunExecution on every
            // run.
            _finishAnalysisListener = () => finishAnalysis();
        }

        public static Printer3dRunCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Only Printer3dSettings are accepted; any other parameter, null included, throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Printer3dSettings settings)
                runPrinter3dProperties(settings);
            else
                throw new NotImplementedException();
        }

        #region Privates

        /// <summary>
        /// Clears the state of a previous run so that a run without a matching solid cannot reuse
        /// an old solid, types or analytical objects.
        /// </summary>
        private void resetAllSavedFields()
        {
            _savedSolid = null;
            _savedBETypeOnSolid = null;
            _savedInterfaceTypeOnSolid = null;
            _savedAmObjects = null;
        }

        /// <summary>
        /// Order matters: indices into this list key _savedAmObjects and are used to restore them,
        /// so the solid is index 0, then faces, curves and points of the outer boundary. For the
        /// six-face box built in DoWork, if each face, edge and corner is listed once, faces take
        /// indices 1 to 6, curves 7 to 18 and points 19 to 26.
        /// </summary>
        private List<GmObject> GetCompleteHierarchy(GmSolid solid)
        {
            List<GmObject> list = new List<GmObject>() { solid };
            list.AddRange(solid.OuterBoundary.Faces);
            list.AddRange(solid.GetAllCurves(CcBoundaryType.OuterBoundary));
            list.AddRange(solid.GetAllPoints(CcBoundaryType.OuterBoundary));

            return list;
        }

        private void runPrinter3dProperties(Printer3dSettings runSettings)
        {
            resetAllSavedFields();

            // The match is by equality of the settings object, so the first macro solid whose
            // settings equal the run settings becomes the solid to replace.
            var printerSolid = DataCenter.Instance.GmSolids.
                OfType<GmMacroElementSolid>().FirstOrDefault(
                                solid => solid.Printer3dSettings == runSettings);
            if (printerSolid != null)
            {
                _savedSolid = printerSolid;
                // A non-BE element type is stored as null, so only a BE type is reapplied later.
                _savedBETypeOnSolid = printerSolid.ElementType as BEType;
                _savedInterfaceTypeOnSolid = printerSolid.InterfaceType;
  
                _savedAmObjects = new Dictionary<int, List<AmObject>>();
                var hierarchy = GetCompleteHierarchy(printerSolid);
                // Every hierarchy position is scanned; an entry is created only when the position
                // has a condition, monitor, selection or construction process, and the adds below
                // use the same tests, so they never run on a missing key.
                for (int i = 0; i < hierarchy.Count; i++)
                {
                    var gmObj = hierarchy[i];
                    if (gmObj.AmConditions.Count() > 0
                        || gmObj.AmMonitors.Count() > 0
                        || gmObj.AmSelection != null
                        || gmObj.ConstructionProcess != null)
                        _savedAmObjects[i] = new List<AmObject>();
                    foreach (var amObj in gmObj.AmConditions)
                        _savedAmObjects[i].Add(amObj);
                    foreach (var amObj in gmObj.AmMonitors)
                        _savedAmObjects[i].Add(amObj);
                    if (gmObj.AmSelection != null) _savedAmObjects[i].Add(gmObj.AmSelection);
                    if (gmObj.ConstructionProcess != null) _savedAmObjects[i].Add(gmObj.ConstructionProcess);
                }
            }

            // Stored before execution starts because DoWork runs later and has no other access to
            // the run settings.
            _activePrinter3dSettings = runSettings;

            // The preview INP is built from the settings and the saved solid, which may be null
            // when nothing matched.
            InpGenerator.Instance.CreatePrinterPreviewInp(runSettings, _savedSolid);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.DebugView);
            // The generated INP text is shown in the debug view for inspection.
            PreWindowManager.Instance.DebugViewerVM.Text = InpGenerator.Instance.Output;

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ModelView);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.FEMeshSettings);

            string t3DFile = InpGenerator.Instance.T3dFileName;
            T3dManager.Instance.DebugEvents = false;
            // The ATENA module is chosen from the project analysis type; the project is created
            // from the t3d file named by the INP generator.
            T3dManager.Instance.CreateAtenaProjectFromINP(t3DFile, CmdHelperFunctions.GetAtenaModule(AtenaStudio.Preprocessor.Settings.ProjectSettings.Instance.AnalysisType), null);
            // Flags that a mesh preview is being built, then refreshes the cancel command so the
            // run can be interrupted.
            ActiveState.BuildingFEMeshPreview = true;
            ProgressReporterController.Instance.RefreshCancelCommand();

            // The run is recorded in the script history by settings name, the form TryParseScript
            // resolves.
            string script = ToScript(runSettings);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // Execution is started with finishAnalysis as the listener, so geometry conversion
            // happens only after the analysis ends.
            T3dManager.Instance.RunExecution(true, true, _finishAnalysisListener);
        }

        /// <summary>
        /// Returns the element and interface element property selection names whose nodes are read
        /// back, both built from one solid id.
        /// </summary>
        private List<string> GetSelectionNames()
        {
            // With a saved solid its id is used; otherwise the id is the count of macro solids
            // plus one, so with three macro solids the names are built for id 4.
            int id = _savedSolid != null ? _savedSolid.Id :
                DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Count() + 1;

            return new List<string>()
            {
                GmMacroElementSolid.GetElementPropName_AllNodes(id),
                GmMacroElementSolid.GetInterfaceElementPropName_AllNodes(id),
            };
        }

        /// <summary>
        /// Callback after execution: gathers node coordinates and starts the conversion worker.
        /// </summary>
        private void finishAnalysis()
        {
            ModelViewViewModel mvvm = PreWindowManager.Instance.GetReferencedModelViewVM();
            // Without a model view or a post-process object there are no results to read, so
            // nothing is converted and the worker never starts.
            if (mvvm == null || mvvm.PostProcessObject == null)
                return;

            // Selection names are written to the console before the lookup.
            List<string> selections = GetSelectionNames();
            foreach (var item in selections)
            {
                Console.WriteLine("Selection name: " + item);
            }

            // Fills _vertices with one coordinate list per selection; the list is passed by ref so
            // the called method may change it.
            mvvm.PostProcessObject.GetNodeCoordsFromSelections(ref selections, out _vertices);

            // Conversion runs asynchronously; its results are applied in
            // _convertWorker_RunWorkerCompleted.
            _convertWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after DoWork ends, whether it completed, was cancelled or threw, and finalizes the
        /// import before refreshing trees and views.
        /// </summary>
        private void _convertWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Finalizing comes first so the tree and mesh-settings updates below see the imported
            // geometry.
            DataCenter.Instance.FinalizeImportingOrDeserializing();

            // initialize tree and vm after import
            PreWindowManager.Instance.ElementsTreeVM?.GeometryTreeVM.UpdatePropertiesCount();

            PreWindowManager.Instance.ElementsTreeVM?.BETypesTreeVM.UpdateProperties();

            PreWindowManager.Instance.FEMeshSettingsVM?.UpdateAllProperties();

            // should be called after finalizing of xtrf project is done
            ProgressReporter.Stop();
            // An exception thrown in DoWork arrives here through e.Error and is shown as text in
            // the debug view.
            if (e.Error is object)
            {
                PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.DebugView);
                PreWindowManager.Instance.DebugViewerVM.Text = e.Error.ToString();
            }

            // Rendering properties are updated before all viewports are redrawn.
            PreWindowManager.Instance.UpdateAllRenderingProperties();
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Builds one axis-aligned box solid from the bounding box of each coordinate set and adds
        /// it to the model, replacing the saved solid when there is one.
        /// </summary>
        private void convertWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("Vertices: " + _vertices?.ToString()??"null"
                + "Vertices coount: " + _vertices.Count.ToString()??"null");

            // Nothing to convert: the run is marked cancelled and no state flags are set.
            if (_vertices == null || _vertices.Count == 0)
            {
                e.Cancel = true;
                return;
            }

            // Marks the model as importing a 3D-printer project while the geometry is added.
            ActiveState.Importing = true;
            ActiveState.IsPrinter3dProject = true;
            // A stamp from a running script command takes precedence, so the changes group with
            // that command's undo entry.
            CommandStamp stamp = ActiveState.StampOfScriptExecuteCommand ?? this.Stamp;
            var isPrinter = _savedSolid != null;

            // Each coordinate set becomes its own box; in replace mode the loop stops after the
            // first box that produces a solid.
            foreach (var set in _vertices)
            {
                // A set whose bounding box is invalid is skipped without creating geometry.
                CcBoundingBox boundingBox = new CcBoundingBox(set.Select(v => new CcPoint3d(v.X, v.Y, v.Z)));
                if (boundingBox.IsValid)
                {
                    var min = boundingBox.Min;
                    var max = boundingBox.Max;

                    // Corners 0 to 3 lie on the plane z = min and 4 to 7 on z = max. With min
                    // (0,0,0) and max (2,1,3), corner 1 is (2,0,0), 2 is (2,1,0), 3 is (0,1,0), 4
                    // is (0,0,3) and 6 is (2,1,3).
                    CcPoint pMin000 = new CcPoint(new CcPoint3d(min.X, min.Y, min.Z)); // 0 Index
                    CcPoint pMax000 = new CcPoint(new CcPoint3d(max.X, min.Y, min.Z)); // 1 Index
                    CcPoint pMax100 = new CcPoint(new CcPoint3d(max.X, max.Y, min.Z)); // 2 Index
                    CcPoint pMin010 = new CcPoint(new CcPoint3d(min.X, max.Y, min.Z)); // 3 Index
                    CcPoint pMin001 = new CcPoint(new CcPoint3d(min.X, min.Y, max.Z)); // 4 Index
                    CcPoint pMax001 = new CcPoint(new CcPoint3d(max.X, min.Y, max.Z)); // 5 Index
                    CcPoint pMax101 = new CcPoint(new CcPoint3d(max.X, max.Y, max.Z)); // 6 Index
                    CcPoint pMin011 = new CcPoint(new CcPoint3d(min.X, max.Y, max.Z)); // 7 Index

                    // Edges of the bottom face, corners 0-1-2-3.
                    CcLineCurve lineMin000Max001 = CcLineCurve.Create(pMin000, pMax000);
                    CcLineCurve lineMax001Max101 = CcLineCurve.Create(pMax000, pMax100);
                    CcLineCurve lineMax100Min010 = CcLineCurve.Create(pMax100, pMin010);
                    CcLineCurve lineMin010Min000 = CcLineCurve.Create(pMin010, pMin000);

                    // Edges of the top face, corners 4-5-6-7.
                    CcLineCurve lineMin001Max011 = CcLineCurve.Create(pMin001, pMax001);
                    CcLineCurve lineMax011Max111 = CcLineCurve.Create(pMax001, pMax101);
                    CcLineCurve lineMax111Min110 = CcLineCurve.Create(pMax101, pMin011);
                    CcLineCurve lineMin110Min010 = CcLineCurve.Create(pMin011, pMin001);

                    // Vertical edges joining corner k to corner k+4.
                    CcLineCurve lineMin000Min010 = CcLineCurve.Create(pMin000, pMin001);
                    CcLineCurve lineMax001Max011 = CcLineCurve.Create(pMax000, pMax001);
                    CcLineCurve lineMax100Max011 = CcLineCurve.Create(pMax100, pMax101);
                    CcLineCurve lineMin010Min110 = CcLineCurve.Create(pMin010, pMin011);

                    // The six faces are bottom, top, x = max, x = min, y = min and y = max; a face
                    // whose Create returns null is left out.
                    List<CcSurface> surfaces = new List<CcSurface>();
                    CcPolygonalSurface poly1 = CcPolygonalSurface.Create(new CcLineCurve[]
                        {lineMin000Max001, lineMax001Max101, lineMax100Min010, lineMin010Min000 });
                    if (poly1 != null)
                        surfaces.Add(poly1);

                    CcPolygonalSurface poly2 = CcPolygonalSurface.Create(new CcLineCurve[]
                        { lineMin001Max011, lineMax011Max111, lineMax111Min110, lineMin110Min010 });
                    if (poly2 != null)
                        surfaces.Add(poly2);

                    CcPolygonalSurface poly3 = CcPolygonalSurface.Create(new CcLineCurve[]
                        { lineMax001Max101, lineMax100Max011, lineMax011Max111, lineMax001Max011 });
                    if (poly3 != null)
                        surfaces.Add(poly3);

                    CcPolygonalSurface poly4 = CcPolygonalSurface.Create(new CcLineCurve[]
                        { lineMin010Min000, lineMin010Min110, lineMin110Min010, lineMin000Min010 });
                    if (poly4 != null)
                        surfaces.Add(poly4);

                    CcPolygonalSurface poly5 = CcPolygonalSurface.Create(new CcLineCurve[]
                        { lineMin000Max001, lineMax001Max011, lineMin001Max011, lineMin000Min010 });
                    if (poly5 != null)
                        surfaces.Add(poly5);

                    CcPolygonalSurface poly6 = CcPolygonalSurface.Create(new CcLineCurve[]
                        { lineMax100Min010, lineMin010Min110, lineMax111Min110, lineMax100Max011 });
                    if (poly6 != null)
                        surfaces.Add(poly6);

                    // Builds the solid from whichever faces were created; a null result adds
                    // nothing to the model for this set.
                    CcMacroElementSolid solid = CcMacroElementSolid.Create(surfaces);

                    GmMacroElementSolid gmMacSolid = null;
                    if (solid != null)
                    {
                        // Replace mode: the old hierarchy is deleted and new points, curves and
                        // surfaces are added under the old ids, matched by enumeration order.
                        if (isPrinter)
                        {
                            // Delete _savedSolid
                            EntitiesDeleteHelper_New.DeleteEntities(
                                                new EntitiesGroup(GetCompleteHierarchy(_savedSolid)), stamp);

                            // Necessary - copy faces
                            var solidPoints = solid.SolidBrep.GetAllPoints(CcBoundaryType.OuterBoundary);
                            // Position k of the new solid takes the id at position k of the saved
                            // solid, so both must list their points in the same order and with at
                            // least as many entries.
                            var savedPoints = _savedSolid.CcSolid.SolidBrep.GetAllPoints(CcBoundaryType.OuterBoundary);
                            int k = 0;
                            foreach (var pp in solidPoints)
                            {
                                DataCenter.Instance.GmPoints.Add(savedPoints.ElementAt(k).Id, new GmPoint(pp), false, stamp);
                                k++;
                            }

                            // Curves are matched by position in the same way; each is cast to a
                            // line curve.
                            var solidCurves = solid.SolidBrep.GetAllCurves(CcBoundaryType.OuterBoundary);
                            var savedCurves = _savedSolid.CcSolid.SolidBrep.GetAllCurves(CcBoundaryType.OuterBoundary);
                            k = 0;
                            foreach (var cc in solidCurves)
                            {
                                DataCenter.Instance.GmCurves.Add(
                                                savedCurves.ElementAt(k).Id, new GmLineCurve(cc as CcLineCurve, null, stamp), false, stamp);
                                k++;
                            }
                                                

                            // Surfaces are matched by position in the same way; each is cast to a
                            // polygonal surface.
                            var solidSurfaces = solid.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary);
                            var savedSurfaces = _savedSolid.CcSolid.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary);
                            k = 0;
                            foreach (var ss in solidSurfaces)
                            {
                                DataCenter.Instance.GmSurfaces.Add(
                                                savedSurfaces.ElementAt(k).Id, new GmPolygonalSurface(
                                                    ss as CcPolygonalSurface, null, stamp), false, stamp);
                                k++;
                            }

                            // The macro solid is added under the saved solid's id.
                            gmMacSolid = GmSolid.Create(solid, null) as GmMacroElementSolid;
                            if (gmMacSolid != null)
                            {
                                DataCenter.Instance.GmSolids.Add(_savedSolid.Id, gmMacSolid, stamp != null, stamp);
                            }
                        }
                        else
                        {
                            // New-solid mode: each face becomes a registered geometric surface
                            // under new ids.
                            List<GmSurface> gmSurfaces = new List<GmSurface>();

                            foreach (var surface in surfaces)
                            {
                                GmSurface gmSurface = GmSurface.Create(surface, stamp: stamp);
                                if (gmSurface != null)
                                {
                                    DataCenter.Instance.GmSurfaces.Add(gmSurface, stamp != null, stamp);
                                    gmSurfaces.Add(gmSurface);
                                }
                            }

                            // remove the circular parent link
                            foreach (GmSurface gmSurface in gmSurfaces)
                            {
                                // The parent link from the face to the intermediate solid is
                                // removed before the faces are reused in a new solid.
                                gmSurface.CcSurface.RemoveParent(solid);
                            }

                            gmMacSolid = GmMacroElementSolid.Create(gmSurfaces);
                            if (gmMacSolid != null)
                            {
                                DataCenter.Instance.GmSolids.Add(gmMacSolid, stamp != null, stamp);
                            }
                        }
                    }

                    // The settings are copied into a new object, so each created solid holds its
                    // own instance.
                    if (gmMacSolid != null)
                    {
                        gmMacSolid.Printer3dSettings = new Printer3dSettings(_activePrinter3dSettings);
                        // Element types and analytical objects are restored only in replace mode.
                        if (_savedSolid != null)
                        {
                            if (_savedBETypeOnSolid != null)
                                gmMacSolid.SetElementType(_savedBETypeOnSolid, false, true, stamp);
                            if (_savedInterfaceTypeOnSolid != null)
                                gmMacSolid.SetElementType(_savedInterfaceTypeOnSolid, false, true, stamp);

                            // The saved analytical objects are reattached by hierarchy position;
                            // an index at or beyond the new hierarchy's size is skipped.
                            var gmObjs = GetCompleteHierarchy(gmMacSolid);
                            int hierCount = gmObjs.Count;
                            foreach (var b in _savedAmObjects)
                            {
                                int j = b.Key;
                                if (j < hierCount)
                                {
                                    var gmObj = gmObjs.ElementAt(j);
                                    foreach (var amObj in b.Value)
                                    {
                                        // Each object goes to the setter for its type: conditions
                                        // and monitors are added, a selection or construction
                                        // process is set.
                                        if (amObj is AmCondition amCond)
                                            gmObj.AddCondition(amCond, true, stamp);

                                        if (amObj is AmMonitor amMonitor)
                                            gmObj.AddMonitor(amMonitor, true, stamp);

                                        if (amObj is AmSelection amSelection)
                                            gmObj.SetSelection(amSelection, false, true, stamp);

                                        if (amObj is AmConstructionProcess amProcess)
                                            gmObj.SetConstructionProcess(amProcess, true, true, stamp);
                                    }
                                }

                            }
                        }
                    }

                    // The saved solid is taken over by one set only.
                    if (isPrinter && solid != null)
                        break;
                }
            }
        }

        /// <summary>
        /// Serializes the run as a script call carrying only the settings name; any other parameter
        /// throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Printer3dSettings settings)
            {
                string args = ConvertHelper.ToStringSeparatedByComma(
                                new object[] { settings.Name },
                               new string[] { "name" });

                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Resolves a one-argument script call to Printer3dSettings by name; other argument counts
        /// return false without a message.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 1)
            {
                string name = args[0].ToString();
                Printer3dSettings settings = null;

                // The first macro solid whose settings name matches wins.
                foreach (var item in DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>())
                {
                    if (item.Printer3dSettings.Name == name)
                    {
                        settings = item.Printer3dSettings;
                        break;
                    }
                }

                // If no solid matches, the active settings are used when their name matches.
                if (settings == null && ActiveState.Printer3dSettings.Name == name)
                {
                    settings = ActiveState.Printer3dSettings;
                }

                // An unknown name shows a not-found error and fails the parse.
                if (settings == null)
                {
                    RegularMessages.ErrorNotFoundEntity(
                                    "Printer3dSettings", name, MessageDisplayType.MLCenter);
                    return false;
                }

                result = settings;
                return true;
            }

            return false;
        }

        #endregion Privates

        #region Undo-Redo

        /// <summary>
        /// Undoes every change recorded under the stamp across the geometric, element type and
        /// analytical collections touched during conversion.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections);
        }

        /// <summary>
        /// Redoes the same collections in the same order as Undo.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections);
        }
        #endregion Undo-Redo
    }
}
