/*
 * Creates geometric surfaces bounded by chosen curves, both interactively and from recorded
 * scripts. DoExecute routes by parameter type: null starts the interactive session, a string
 * selects curves by typed ids, tuples built by TryParseScript go to processScript, and a polygonal
 * surface is added directly. While the user picks curves, ReactOnSelectionChange grows the
 * selection into closed loops, and Apply then builds one surface from the whole selection or one
 * surface per loop found. Each creation saves the boundary curves and adds surfaces under one
 * command stamp, writes a script line through ToScript, and reports success. The public settings
 * fields and the _newSurfacesCount counter live on the single shared instance and carry over
 * between runs.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Only one instance exists, built by the static constructor and reached through Instance.
    /// IScriptable lets each created surface be written as a script line and replayed through
    /// TryParseScript.
    /// </summary>
    public sealed class SurfacesByEdgesCreateCommand : CADCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// The constructor is private, so this field is the only instance. The settings fields
        /// below therefore keep their values from one use of the command to the next.
        /// </summary>
        private static readonly SurfacesByEdgesCreateCommand _instance;

        public static SurfacesByEdgesCreateCommand Instance
        {
            get { return _instance; }
        }

        static SurfacesByEdgesCreateCommand()
        {
            _instance = new SurfacesByEdgesCreateCommand();
        }

        /// <summary>
        /// The base class receives the undo/redo label. The two format strings are used later: the
        /// start one in startInteraction and the end one in Exit.
        /// </summary>
        private SurfacesByEdgesCreateCommand()
            : base(Localization.Commands.SurfacesByEdgesCreateUndoRedo)
        {
            _startInformation = Localization.Commands.SurfacesByEdgesCreateStartInformationFmt;
            _endInformation = Localization.Commands.SurfacesByEdgesCreateEndInformationFmt;
        }

        #endregion

        #region Fileds

        /// <summary>
        /// Shown when the session starts and again after Escape clears the current picks.
        /// </summary>
        private readonly string _selectCurvesPrompt = Localization.Commands.BoundaryCurvesSeparatedByComma;

        /// <summary>
        /// Reset to zero in startInteraction and formatted into the end message by Exit. Only Apply
        /// increments it, so surfaces created by processScript are not counted.
        /// </summary>
        private int _newSurfacesCount;

        #endregion

        /// <summary>
        /// A null name is passed through to GmSurface.Create as null. In the multi-surface paths a
        /// non-null name gets the suffix "_1", "_2" and so on. Apply resets it to null after a
        /// successful run.
        /// </summary>
        public string SurfaceName;
        /// <summary>
        /// Switches Apply and scripts between a single surface from all picked curves and one
        /// surface per shortest loop found.
        /// </summary>
        public bool MoreSurfacesAtOnce;
        /// <summary>
        /// Upper limit on loop length for automatic loop search. TryParseScript uses 4 instead when
        /// the script leaves this argument null.
        /// </summary>
        public int MaxEdgesCountOfAutoSurface = 5;
        /// <summary>
        /// Number of loops highlighted by the last automatic search. Apply in multi mode and Escape
        /// set it back to 0.
        /// </summary>
        public int NewAutoSurfacesCount = 0;
        /// <summary>
        /// When false, picking a curve clears all highlights instead of completing a loop around
        /// it.
        /// </summary>
        public bool ComplementCurves = true;
        public bool OnlyPlanarSurfaces = false;

        /// <summary>
        /// The checks compare exact runtime types. A two-item or five-item tuple with other item
        /// types, or any other object, falls through to NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
                return;
            }

            if (parameter is string)
            {
                processCommandLine(parameter.ToString());
                return;
            }

            // create surface
            if (parameter is Tuple<string, List<GmCurve>>)
            {
                processScript(parameter as Tuple<string, List<GmCurve>>);
                return;
            }

            if (parameter is Tuple<string, List<GmCurve>, bool, int, bool>)
            {
                processScript(parameter as Tuple<string, List<GmCurve>, bool, int, bool>);
                return;
            }

            if (parameter is GmPolygonalSurface)
            {
                addSurface(parameter as GmPolygonalSurface);
                return;
            }
            
            throw new NotImplementedException();
        }

        /// <summary>
        /// Acts only when the last selected entity is a curve. Picks of any other entity type leave
        /// highlights and the selection state unchanged.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Set by Escape while it unmarks everything, so that clearing the selection does not
            // start a new loop search.
            if (DontReactOnSelectionChange)
            {
                return;
            }

            if (SelectionManager.Instance.LastSelectedEntity is GmCurve)
            {
                if (!ComplementCurves)
                {
                    RaiseUnhighlightAll(null);
                    RaiseForceToRedraw(null);
                }
                else
                {
                    if (MoreSurfacesAtOnce)
                    {
                        using (new WaitCursor())
                        {
                            // Highlights every candidate loop with at most
                            // MaxEdgesCountOfAutoSurface edges and stores how many were found.
                            NewAutoSurfacesCount = TopologySelector.AutoHighlightCurveLoops(MaxEdgesCountOfAutoSurface, OnlyPlanarSurfaces).Count;
                        }
                    }
                    else
                    {

                        var curve = SelectionManager.Instance.LastSelectedEntity as GmCurve;
                        // IsSelected tells a new pick apart from a deselect click. A pick extends
                        // the selection to a loop; a deselect removes that curve's loop from the
                        // boundary list.
                        if (curve.IsSelected)
                        {
                            TopologySelector.SelectAndHighlightCurvesLoop(null, OnlyPlanarSurfaces);  // selected automatic curves to boundary list
                        }
                        else
                        {
                            TopologySelector.UnselectCurvesLoop(curve); // unselected all curves from the boundary list
                        }
                    }
                }
                // Raised in every curve case, including when ComplementCurves is false and
                // highlights were only cleared.
                RaiseGeometrySelectionWasChanged(null);
            }
        }

        /// <summary>
        /// Commits the current picks. The two branches differ in how curves are gathered, but both
        /// end with unmark, redraw and the WasApplied event unless the single-surface branch
        /// returns early.
        /// </summary>
        public override void Apply()
        {
            if (MoreSurfacesAtOnce)
            {
                // OfType keeps only simple curves from the selection before the loop search, so
                // other curve kinds never take part in multi-surface creation.
                using (new WaitCursor())
                {
                    // add to selected edge another connected edges
                    var loops = TopologyExplorer.FindShortestLoopsFromGivenCurves(DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>(),
                                                                                  MaxEdgesCountOfAutoSurface, OnlyPlanarSurfaces);

                    // One stamp covers the saved curves and every surface added in this run, so a
                    // single undo step reverts the whole batch.
                    NewStamp();

                    foreach (var loop in loops)
                    {
                        foreach (var curve in loop)
                        {
                            DataCenter.Instance.GmCurves.Save(curve, Stamp);
                        }
                    }

                    // Cleared before any creation so that errors left over from earlier runs are
                    // not reported here.
                    CcMessageLog.ErrorBOData.Clear();

                    int j = 1;
                    foreach (var simpleLoop in loops)
                    {
                        // Logging is switched on only around the creation call.
                        // TryToReportErrorsOfCcErrorLog then sees just this loop's errors, and
                        // when it reports some the loop is skipped.
                        CcMessageLog.Active = true;

                        var ccLoopCurves = simpleLoop.Select(c => c.CcCurve as CcSimpleCurve);

                        CcSurface ccSurface = CcSurfaceCreator.Create(ccLoopCurves);

                        CcMessageLog.Active = false;

                        if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                            continue;

                        // A NURBS result built from any non-NURBS curve needs the user's consent.
                        // Declining skips only this loop; the others are still processed.
                        if (ccSurface is CcNurbsSurface && simpleLoop.FirstOrDefault(c => c.CcCurveType != CcCurveType.NurbsCurve) != null)
                        {
                            // zoznam krivok sa nepodarilo previest na vhodny tvar pre tvorbu plochy - NURBS curve object
                            if (MessageBoxStd.Show(MessageType.Question, "Converting to nurbs curves", "Selected curves must be converted to nurbs curves to create a new surface.\n" +
                                "Do you want to convert them to nurbs curves?", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                                continue;
                        }

                        // j advances only after a valid surface is added, so numbering has no
                        // gaps. Example: name "Wall" with three loops where the second fails gives
                        // "Wall_1" and "Wall_2".
                        string surfaceName = SurfaceName != null ? SurfaceName + "_" + j.ToString() : null;
                        GmSurface surface = GmSurface.Create(ccSurface, surfaceName, Stamp);
                        
                        if (surface != null && surface.IsValid)
                        {
                            DataCenter.Instance.GmSurfaces.Add(surface, true, Stamp);
                            _newSurfacesCount++;
                            j++;
                        }
                    }

                    // Records the selection and settings rather than each surface. The 0 in the
                    // third slot is never written, because ToScript skips Item3 for this tuple
                    // shape.
                    var script = ToScript(new Tuple<IEnumerable<GmCurve>, string, int, bool, int, bool>(DataCenter.Instance.SelectedGmCurves, SurfaceName, 0, MoreSurfacesAtOnce, MaxEdgesCountOfAutoSurface, OnlyPlanarSurfaces));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Clears the auto-highlight count so the settings view starts fresh for the
                    // next pick.
                    NewAutoSurfacesCount = 0;

                    SendUndoAdded(this);
                    RegularMessages.SuccEntitiesWereAdded("surfaces", loops.Count);

                    SurfaceName = null;
                }
            }
            else
            {
                // Boundary is the explicit selection plus every curve currently highlighted by
                // loop completion.
                List<GmCurve> curves = DataCenter.Instance.SelectedGmCurves.ToList();
                var highlightCurves = DataCenter.Instance.GmCurves.Where(c => c.IsHighlighted);
                
                curves.AddRange(highlightCurves);

                // Checked before a stamp is taken, so declining here leaves nothing to undo.
                if (TopologyExplorer.ExistsSurfaceWithSameBoundary(curves))
                {
                    if (MessageBoxStd.Show(MessageType.Question, "Surface duplicity", "Do you want to create a duplicated surface?", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                NewStamp();

                // Curves are saved under the new stamp before the surface exists, so undo can
                // restore them.
                foreach (var curve in curves)
                {
                    DataCenter.Instance.GmCurves.Save(curve, Stamp);
                }

                CcMessageLog.ErrorBOData.Clear();

                CcSurface ccSurface;
                using (new WaitCursor())
                {
                    CcMessageLog.Active = true;

                    // The WaitCursor is shown only while the surface geometry is computed.
                    ccSurface = CcSurfaceCreator.Create(curves.Select(c => c.CcCurve as CcSimpleCurve));

                    CcMessageLog.Active = false;
                }

                // Returning here, or after the NURBS question below, skips the shared unmark and
                // redraw steps at the end of Apply.
                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                {
                    return;
                }

                if (ccSurface is CcNurbsSurface && curves.FirstOrDefault(c => c.CcCurveType != CcCurveType.NurbsCurve) != null)
                {
                    // zoznam krivok sa nepodarilo previest na vhodny tvar pre tvorbu plochy - NURBS curve object
                    if (MessageBoxStd.Show(MessageType.Question, "Converting to nurbs curves", "Selected curves must be converted to nurbs curves to create a new surface.\n" +
                        "Do you want to convert them to nurbs curves?", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                GmSurface newSurface = null;
                using (new WaitCursor())
                {
                    // In single mode the name is used as given, with no numeric suffix.
                    newSurface = GmSurface.Create(ccSurface, SurfaceName, Stamp);
                }
                
                if (newSurface != null && newSurface.IsValid)
                {
                    DataCenter.Instance.GmSurfaces.Add(newSurface, true, Stamp);
                    // This script line records the actual name and id of the new surface.
                    var script = ToScript(new Tuple<IEnumerable<GmCurve>, string, int>(curves, newSurface.Name, newSurface.Id));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    SendUndoAdded(this);
                    RegularMessages.SuccEntityWasAdded(newSurface.ToString());
                    SurfaceName = null;
                    _newSurfacesCount++;
                }
            }

            // Common tail of both branches: clear marks, redraw the view, then notify listeners
            // that the command was applied.
            RaiseUnmarkedAll();
            RaiseForceToRedraw(null);

            RaiseWasApplied(null);
        }

        /// <summary>
        /// Escape works in two stages. With no curves selected it leaves the command; otherwise it
        /// only discards the current picks and stays active.
        /// </summary>
        public override void Escape()
        {
            if (DataCenter.Instance.SelectedGmCurves.Count() == 0)
            {
                Exit();
                return;
            }

            // The flag brackets the unmark call so that ReactOnSelectionChange ignores the
            // selection changes it causes.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;
            NewAutoSurfacesCount = 0;
            ShowPrompt(_selectCurvesPrompt);

            RaiseGeometrySelectionWasChanged(null);
            RaiseForceToRedraw(null);
        }

        public override void Exit()
        {
            // The summary with _newSurfacesCount is printed only in interactive use, never while a
            // script runs.
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newSurfacesCount));
            }

            base.Exit();
        }

        /// <summary>
        /// Uses the stamp of the running script instead of calling NewStamp. A two-item tuple keeps
        /// the defaults, so it always creates a single surface.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var stamp = ActiveState.StampOfScriptExecuteCommand;

            IEnumerable<GmCurve> curves;
            string name;
            bool moreSurfacesAtOnce = false;
            int maxEdgesCount = 0;
            bool onlyPlanarSurfaces = false;

            if (parameter is Tuple<string, List<GmCurve>>)
            {
                var item = (parameter as Tuple<string, List<GmCurve>>);
                
                curves = item.Item2;
                name = item.Item1;
            }
            else if (parameter is Tuple<string, List<GmCurve>, bool, int, bool>)
            {
                var item = (parameter as Tuple<string, List<GmCurve>, bool, int, bool>);
                
                curves = item.Item2;
                name = item.Item1;
                moreSurfacesAtOnce = item.Item3;
                maxEdgesCount = item.Item4;
                onlyPlanarSurfaces = item.Item5;
            }
            else
            {
                // Any other parameter type stops in the debugger and returns without calling Exit.
                System.Diagnostics.Debugger.Break();
                return;
            }

            foreach (var curve in curves)
            {
                DataCenter.Instance.GmCurves.Save(curve, stamp);
            }

            if (!moreSurfacesAtOnce)
            {
                CcMessageLog.Active = true;
                // This overload builds the surface straight from the curves, so there is no NURBS
                // confirmation in script mode.
                GmSurface surface = GmSurface.Create(curves, name, stamp);
                CcMessageLog.Active = false;
                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                {
                    return;
                }

                // The second argument is true only when the script supplied a stamp.
                DataCenter.Instance.GmSurfaces.Add(surface, stamp != null, stamp);

                var script = ToScript(new Tuple<IEnumerable<GmCurve>, string, int>(curves, name, surface.Id));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
            {
                // add to selected edge another connected edges
                var loops = TopologyExplorer.FindShortestLoopsFromGivenCurves(curves.OfType<GmSimpleCurve>(), maxEdgesCount, onlyPlanarSurfaces);
                
                // Numbering follows the same rule as Apply: j moves only after a valid surface is
                // added.
                int j = 1;
                foreach (var simpleLoop in loops)
                {
                    string surfaceName = name != null ? name + "_" + j.ToString() : null;

                    CcMessageLog.Active = true;
                    GmSurface surface = GmSurface.Create(simpleLoop, surfaceName, stamp);
                    CcMessageLog.Active = false;
                    if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog()) continue;

                    if (surface != null && surface.IsValid)
                    {
                        DataCenter.Instance.GmSurfaces.Add(surface, true, stamp);
                        j++;
                    }
                }

                // Re-records the command with the same settings, so the script history gets one
                // line for the whole batch.
                var script = ToScript(new Tuple<IEnumerable<GmCurve>, string, int, bool, int, bool>(curves, name, 0, moreSurfacesAtOnce, maxEdgesCount, onlyPlanarSurfaces));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }

            // Each script call ends the command, unlike Apply, which keeps the interactive session
            // open.
            Exit();
        }

        /// <summary>
        /// Empty input acts like pressing Enter and commits through Apply. Otherwise the text is a
        /// comma-separated list of curve ids to select.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }

            // RemoveEmptyEntries drops gaps, so "12,,15" yields "12" and "15". Ids that do not
            // parse to a curve are silently ignored.
            string[] arr = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            
            foreach (var idString in arr)
            {
                if (ParserHelper.TryParseEntityFromId(idString, DataCenter.Instance.GmCurves, out GmCurve curve))
                {
                    curve.Select();
                }
            }

            bool onlyPlanar = OnlyPlanarSurfaces;
            // After the typed curves are selected, the same loop completion as a click extends
            // them to a boundary.
            TopologySelector.SelectAndHighlightCurvesLoop(null, onlyPlanar);  // selected automatic curves to boundary list
            
            RaiseGeometrySelectionWasChanged(null);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Prepares a session: curves become the only selectable entity type, the type is locked,
        /// the counter is reset and the command settings panel is shown.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            MessageCenter.Instance.StartEventMessageWithoutTime(String.Format(_startInformation,
                Localization.Commands.EnterToConfirm + ", " + Localization.Commands.EscapeToLeave));

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ShowPrompt(_selectCurvesPrompt);
            _newSurfacesCount = 0;
            // Limits which curves can be picked to those the surface-creation predicate accepts;
            // TryParseScript filters script curves the same way.
            ActiveState.SelectPredicate = GmObjectConstants.Curve_BrepSurfaceCreatePredicate;

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfacesByEdgesCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);

            RaiseUnmarkedAll();
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Reverts everything stored under the stamp across the point, curve, surface and layer
        /// collections, matching the curves saved and surfaces added above.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints,
                               DataCenter.Instance.GmCurves,
                               DataCenter.Instance.GmSurfaces,
                               DataCenter.Instance.Layers);

            RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, 
                               DataCenter.Instance.GmCurves,
                               DataCenter.Instance.GmSurfaces,
                               DataCenter.Instance.Layers);

            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Supports two shapes. A three-item tuple writes the edges plus a name if it is not empty;
        /// a six-item tuple writes the edges, the name and the three settings. Item3 is never
        /// written, and any other shape throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<IEnumerable<GmCurve>, string, int>)
            {
                var item = parameter as Tuple<IEnumerable<GmCurve>, string, int>;

                string curvesStr = ScriptHelper.CreateScriptBodyFromGeometryList<GmCurve>(item.Item1, "edges", false);
                string parameterStr;
                if (String.IsNullOrEmpty(item.Item2))
                {
                    parameterStr = curvesStr;
                }
                else
                {
                    parameterStr = curvesStr + ", " + ConvertHelper.ToStringSeparatedByComma<object>(new object[] { item.Item2 }, new string[] { "name" }, new bool[1], true, -1, null);
                }

                return ScriptManager.CreateScript(GetType().Name, parameterStr, "");
            }

            if (parameter is Tuple<IEnumerable<GmCurve>, string, int, bool, int, bool>)
            {
                var item = parameter as Tuple<IEnumerable<GmCurve>, string, int, bool, int, bool>;

                string curvesStr = ScriptHelper.CreateScriptBodyFromGeometryList<GmCurve>(item.Item1, "edges", false);
                // The order name, moreSurfacesAtOnce, maxEdgesCount, onlyPlanar matches the
                // argument positions 1 to 4 read by TryParseScript.
                string parameterStr = curvesStr + ", " + ConvertHelper.ToStringSeparatedByComma<object>(
                    new object[] { item.Item2, item.Item4, item.Item5, item.Item6 },
                    new string[] { "name", "moreSurfacesAtOnce", "maxEdgesCount", "onlyPlanar" },
                    new bool[4], true, -1, null);
                return ScriptManager.CreateScript(GetType().Name, parameterStr, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts exactly five arguments, in the order edges, name, moreSurfacesAtOnce,
        /// maxEdgesCount, onlyPlanar. Any other count, or a value that fails to parse, returns
        /// false with a null result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 5)
            {
                if (!ScriptHelper.TryConvertParameterToGeometryCollection<GmCurve>(args[0], out List<GmCurve> curves))
                    return false;

                // Drops curves that could not be picked interactively, so a replayed script uses
                // the same boundary rules as a live session.
                curves = curves.Where(c => GmObjectConstants.Curve_BrepSurfaceCreatePredicate(c)).ToList();

                string name = null;
                if (args[1] != null)
                {
                    name = args[1].ToString();
                }

                bool moreSurfacesAtOnce = false;
                // A null argument keeps the default; a non-null value that does not parse as bool
                // rejects the whole script line.
                if (args[2] != null && !ParserHelper.TryParse<bool>(args[2].ToString(), out moreSurfacesAtOnce))
                    return false;

                // Default loop length when the argument is null; note it differs from the field
                // default of 5.
                int maxEdgesCount = 4;
                if (args[3] != null && !ParserHelper.TryParse<int>(args[3].ToString(), out maxEdgesCount))
                    return false;

                bool onlyPlanarSurfaces = false;
                if (args[4] != null && !ParserHelper.TryParse<bool>(args[4].ToString(), out onlyPlanarSurfaces))
                    return false;

                // Name comes first in this tuple, which is the shape that DoExecute and
                // processScript test for.
                result = new Tuple<string, List<GmCurve>, bool, int, bool>(name, curves, moreSurfacesAtOnce, maxEdgesCount, onlyPlanarSurfaces);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds an already-built polygonal surface with a null stamp and records a script line from
        /// its outer boundary edges. No undo entry is sent and the counter is not changed.
        /// </summary>
        private void addSurface(GmPolygonalSurface surface)
        {
            DataCenter.Instance.GmSurfaces.Add(surface, true, null);
            var script = ToScript(new Tuple<IEnumerable<GmCurve>, string, int>(surface.OuterBoundary.Edges, surface.Name, surface.Id));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
