/*
 * Cuts holes into a chosen subject surface, either along one loop of selected curves or with other
 * selected surfaces, interactively or from a script. A single static instance steps through phases
 * (subject surface first, then hole curves or hole surfaces), and ReactOnSelectionChange moves
 * between them whether the selection came from a pick or from ids typed on the command line. Apply
 * collects the chosen curves and calls HoleSurface. HoleSurface saves the involved geometry under
 * a command stamp, records a script line, runs the geometry library's hole operation and links the
 * resulting trim and hole surfaces back into the DataCenter. ToScript and TryParseScript turn the
 * same surface/curves/surfaces tuple into script text and back, DoExecute routes a parsed tuple to
 * processScript, and Undo and Redo act on everything recorded under the stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    #region Public Classes

    /// <summary>
    /// Only one instance exists, created by the static constructor, so Phase, SubjectSurface,
    /// HoleSurfaces and NextPhase persist between uses of the command; startInteraction resets
    /// them.
    /// </summary>
    public sealed class SurfacesHoleCommand : CADCommand, IScriptable
    {

        #region Public Delegates, Events

        /// <summary>
        /// Each event is raised at the end of its Start* method, after the selection filter and
        /// prompt are already set; the null-conditional invoke makes having no subscribers
        /// harmless.
        /// </summary>
        public static event Action SurfaceSelectingWasStarted;
        public static event Action CurvesSelectingWasStarted;
        public static event Action HoleSurfacesSelectingWasStarted;

        #endregion Public Delegates, Events

        #region Public Constructors, Destructor, Finalizer

        /// <summary>
        /// The constructor is private so Instance is the only way to reach the command; the stored
        /// format strings are filled with the key hints at start and with the created-hole count at
        /// exit.
        /// </summary>
        private SurfacesHoleCommand()
            : base(Commands.SurfacesHoleUndoRedo)
        {
            _startInformation = Commands.SurfacesHoleStartInformationFmt;
            _endInformation = Commands.SurfacesHoleEndInformationFmt;
        }

        static SurfacesHoleCommand()
        {
            _instance = new SurfacesHoleCommand();
        }

        #endregion Public Constructors, Destructor, Finalizer

        #region Public Properties

        public static SurfacesHoleCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Public Properties

        #region Fields

        private static readonly SurfacesHoleCommand _instance;

        /// <summary>
        /// Current interaction step; ReactOnSelectionChange, processCommandLine and Escape branch
        /// on it, and within this class only the Start* methods assign it.
        /// </summary>
        public SurfacesHolePhases Phase;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Dispatches by parameter type: null starts interactive use, a string is command-line
        /// input for the current phase, and the three-item tuple built by TryParseScript runs the
        /// hole directly; any other type throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter as string);
            }
            else if (parameter is Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>)
            {
                processScript((parameter as Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>));
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Bulk selection code sets DontReactOnSelectionChange, changes several entities and then
        /// calls this once, so the phase logic runs on the final selection instead of on each step.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            if (DontReactOnSelectionChange) 
                return;

            if (Phase == SurfacesHolePhases.SelectingSubjectSurface)
            {
                // Only the first selected surface is taken; StartSelectingSubjectSurface limits
                // the selection to one entity. NextPhase then decides between curves and surfaces,
                // so the mode last used for holes is reused after a new subject is picked.
                SubjectSurface =
                    DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();

                if (SubjectSurface != null)
                {
                    if (NextPhase == SurfacesHolePhases.SelectingHoleCurves)
                        StartSelectingCurves();
                    else
                    {
                        StartSelectingHoleSurfaces();
                    }
                }
            }
            else if (Phase == SurfacesHolePhases.SelectingHoleCurves)
            {
                // Only the most recently picked curve is considered. Selecting it selects and
                // highlights its whole loop, and unselecting it drops the loop it belongs to;
                // Apply later collects both the selected and the highlighted curves.
                var curve = SelectionManager.Instance.LastSelectedEntity as GmCurve;
                
                if (curve != null)
                {
                    if (curve.IsSelected)
                        TopologySelector.SelectAndHighlightCurvesLoop(null, false);
                    else
                        TopologySelector.UnselectCurvesLoop(curve);
                }

                RaiseForceToRedraw();
            }
            else
            {
                // Any phase other than the two above is treated as hole-surface selection. The
                // subject is filtered out so it cannot act as its own hole: with subject 5 and
                // surfaces 5, 8 and 9 selected, HoleSurfaces becomes 8 and 9.
                HoleSurfaces =
                    DataCenter
                        .Instance
                        .SelectedGmSurfaces
                        .Where(s => s != SubjectSurface).ToList();

                RaiseForceToRedraw();
            }

            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// base.Apply and NewStamp come first so that every save, add and remove done by
        /// HoleSurface is recorded under the new Stamp that Undo and Redo use later.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            NewStamp();

            // The curves are read before RaiseUnmarkedAll is raised. Selected and highlighted
            // lists are combined, and OfType drops every curve that is not a simple curve.
            List<GmSimpleCurve> holeCurves = DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>().ToList();
            holeCurves.AddRange(DataCenter.Instance.HighlightedGmCurves.OfType<GmSimpleCurve>());

            RaiseUnmarkedAll();
            
            // On success the command resets and returns to subject selection, ready for another
            // hole. On failure it only redraws, keeping Phase and the chosen subject so the user
            // can adjust and apply again.
            if (HoleSurface(SubjectSurface, holeCurves, HoleSurfaces, Stamp))
            {
                SendUndoSaved(this);
                RaiseUnmarkedAll();
                RaiseWasApplied();
                SubjectSurface = null;
                HoleSurfaces.Clear();
                StartSelectingSubjectSurface();
            }
            else
            {
                RaiseForceToRedraw();
            }
        }

        /// <summary>
        /// Returns false with no side effects when surface is null or when both lists are non-null
        /// and empty; a null list does not count as empty in that check. If curves are given, the
        /// surface list is ignored. Returns the library's result once linking is done.
        /// </summary>
        public bool HoleSurface(
            GmSurface surface, 
            List<GmSimpleCurve> holeCurves, 
            List<GmSurface> holeSurfaces, 
            CommandStamp stamp)
        {
            if (surface == null || ((holeCurves?.Count == 0) && (holeSurfaces?.Count == 0)))
                return false;
            
            // Library message logging is on only from here until the hole call returns, so the
            // error check afterwards sees this operation's messages.
            CcMessageLog.Active = true;

            bool res = false;
            CcTrimSurface trimSurface = null;
            Dictionary<CcSurface, CcHoleSurface> swappedSurfaces = null;

            #region Saving To DataCenter

            // The subject is saved under the stamp before it is changed, and the script line is
            // added in advance; it is withdrawn again if the library reports errors.
            surface.SaveToDataCenter(stamp);
                  
            string body = ToScript(new Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>(surface, holeCurves, holeSurfaces));
            ScriptManager.Instance.ScriptHistory.AddScript(body);

            #endregion

            #region Holing

            // Every curve goes into one inner list, so the library receives them as a single loop;
            // several separate loops are not split here.
            if (holeCurves != null && holeCurves.Count > 0)
            {
                #region Save Geometries To DataCenter

                foreach (GmSimpleCurve c in holeCurves)
                {
                    c.SaveToDataCenter(stamp);
                }

                #endregion

                res = surface.Hole(
                    new List<List<CcSimpleCurve>>() { holeCurves.Select(c => c.CcSimpleCurve).ToList() }, 
                    true, CcSurfaceMeshLevel.All, 
                    out trimSurface, 
                    stamp);
            }
            else if (holeSurfaces != null)
            {
                #region Save Geometries To DataCenter

                // The surface overload also fills swappedSurfaces, which maps existing library
                // surfaces to the hole surfaces that take their place; those existing surfaces are
                // removed during linking below.
                foreach (GmSurface h in holeSurfaces)
                {
                    h.SaveToDataCenter(stamp);
                }

                #endregion

                res = surface.Hole(
                    holeSurfaces.Select(h => h.CcSurface).ToList(), true, CcSurfaceMeshLevel.All,
                    out trimSurface,
                    out swappedSurfaces,
                    stamp);
            }

            #endregion

            CcMessageLog.Active = false;
            // When errors are reported, the script line is withdrawn and false returned before any
            // linking; the saves already made under the stamp are not reverted here.
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                ScriptManager.Instance.ScriptHistory.RemoveLastScript();
                return false;
            }                

            #region Link New Geometries

            // Without a trim surface the original surface owns the holes. With one, the new trim
            // surface takes over the original's non-geometry links and becomes the owner.
            GmSurface surfaceToAddHoleSurfaces = surface;
            
            if (trimSurface != null)
            {
                // The trim surface is looked up by the library's id in the DataCenter, and the
                // cast result is used without a null check.
                var trimSurf = DataCenter.Instance.GmSurfaces[trimSurface.Id] as GmTrimSurface;
                trimSurf.TakeAllNonGeometryLinks(surface, stamp);
                surface.LoadLinksFromCcGeometry(stamp);

                surfaceToAddHoleSurfaces = trimSurf;
            }

            // Linking runs only on success when the owner reports hole surfaces. HoleSurfaces is
            // rebuilt from the owner's holes, replacing the list the user picked.
            if (res && surfaceToAddHoleSurfaces.CcSurface.HasHoleSurfaces)
            {
                HoleSurfaces = new List<GmSurface>();

                #region Link New Geometries

                foreach (CcSurface h in surfaceToAddHoleSurfaces.CcSurface.HoleSurfaces)
                {
                    GmSurface holeSurface;

                    // A negative id is treated as a surface not yet in the DataCenter, so a
                    // GmSurface is created and added, recorded for undo when a stamp exists; an
                    // existing surface only reloads its links.
                    if (h.Id < 0)
                    {
                        holeSurface = GmSurface.Create(h, stamp: stamp);
                        DataCenter.Instance.GmSurfaces.Add(holeSurface, stamp != null, stamp);
                    }
                    else
                    {
                        holeSurface = DataCenter.Instance.GmSurfaces[h.Id];
                        holeSurface.LoadLinksFromCcGeometry(stamp);
                    }

                    // When this hole appears as a value in swappedSurfaces, the key surface it
                    // replaces loses its links and is removed from the DataCenter under the same
                    // stamp.
                    bool swapped = false;
                    if (swappedSurfaces != null)
                    {
                        foreach (var s in swappedSurfaces)
                        {
                            if (s.Value == h)
                            {
                                #region Remove Swapped Surface

                                GmSurface swappedSurface =
                                        DataCenter.Instance.GmSurfaces[s.Key.Id];

                                swappedSurface.ClearAllNonGeometryLinks(stamp);
                                DataCenter.Instance.GmSurfaces.Remove(swappedSurface.Id, stamp != null, stamp);

                                swapped = true;

                                break;

                                #endregion
                            }
                        }
                    }

                    // Only holes that did not replace an existing surface raise the count shown by
                    // Exit: three resulting holes of which one was swapped add two.
                    if (!swapped)
                        _holeSurfacesCount++;

                    // The Contains check keeps a hole already linked to the owner, such as one
                    // reloaded from the DataCenter, from being added twice.
                    if (!surfaceToAddHoleSurfaces.HasHoleSurfaces || !surfaceToAddHoleSurfaces.HoleSurfaces.Contains(holeSurface))
                        surfaceToAddHoleSurfaces.AddHoleSurface(holeSurface, false);

                    HoleSurfaces.Add(holeSurface);

                    // Patch-type holes, together with their outer boundary edges and vertices, are
                    // fixed onto the owner's geometry mesh; other face types are left as they are.
                    if (holeSurface.CcSurface.T3dFaceType == T3dFaceType.Patch)
                    {
                        holeSurface.FixOnGeometryMesh(surfaceToAddHoleSurfaces, true, true, stamp);

                        foreach (GmSimpleCurve e in holeSurface.OuterBoundary.Edges)
                        {
                            e.FixOnGeometryMesh(surfaceToAddHoleSurfaces, true, true, stamp);
                        }
                        foreach (GmPoint v in holeSurface.OuterBoundary.Vertices)
                        {
                            v.FixOnGeometryMesh(surfaceToAddHoleSurfaces, true, true, stamp);
                        }
                    }                   
                }
                #endregion
            }
            #endregion

            return res;
        }

        /// <summary>
        /// Steps back one level per press. In a hole phase, the first Escape drops the chosen hole
        /// surfaces and selected curves; with none chosen, it releases the subject and returns to
        /// subject selection. In subject selection it releases a chosen subject, and it exits only
        /// when no subject is chosen.
        /// </summary>
        public override void Escape()
        {
            if (Phase == SurfacesHolePhases.SelectingHoleCurves ||
                Phase == SurfacesHolePhases.SelectingHoleSurfaces)
            {
                if (HoleSurfaces.Count > 0 || DataCenter.Instance.SelectedGmCurves.Count() > 0)
                {
                    foreach (var c in DataCenter.Instance.SelectedGmCurves.ToArray())
                    {
                        c.Unselect();
                    }
                    foreach (var s in HoleSurfaces.ToArray())
                    {
                        s.Unselect();
                    }
                    HoleSurfaces.Clear();
                }
                else
                {
                    if (SubjectSurface != null)
                    {
                        // The flag stops the selection changes from RaiseUnmarkedAll from
                        // re-entering ReactOnSelectionChange, which could pick a new phase while
                        // the state is being reset.
                        DontReactOnSelectionChange = true;
                        RaiseUnmarkedAll();
                        DontReactOnSelectionChange = false;

                        SubjectSurface = null;
                    }

                    StartSelectingSubjectSurface();
                }

                RaiseWasEscaped();
            }
            else
            {
                if (SubjectSurface != null)
                {
                    DontReactOnSelectionChange = true;
                    RaiseUnmarkedAll();
                    DontReactOnSelectionChange = false;

                    SubjectSurface = null;

                    RaiseWasEscaped();
                    RaiseForceToRedraw();
                }
                else
                    Exit();
            }
        }

        /// <summary>
        /// The closing message with the created-hole count is skipped during script execution,
        /// because processScript calls Exit after every scripted run.
        /// </summary>
        public override void Exit()
        {
            if (ActiveState.Scripting == false)
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _holeSurfacesCount), null, false);

            base.Exit();
        }

        /// <summary>
        /// Resets the counter and state, then reuses an existing selection. Qualifying surfaces are
        /// captured before all surfaces are unselected, so the first one that passes the subject
        /// predicate can be reselected alone as subject and curve selection starts at once.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(_startInformation,
                string.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave)), null, false);

            _holeSurfacesCount = 0;

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfacesHole);

            SubjectSurface = null;
            HoleSurfaces.Clear();

            GmSurface[] selectedSurfaces =
                DataCenter
                .Instance
                .SelectedGmSurfaces
                .Where(s => GmObjectConstants.Surface_HoleSubjectSurfacePredicate(s))
                .ToArray();

            foreach (var s in DataCenter.Instance.GmSurfaces)
            {
                s.Unselect();
            }

            GmSurface surfaceToSubject = selectedSurfaces.FirstOrDefault();

            if (surfaceToSubject != null)
            {
                surfaceToSubject.Select();
                SubjectSurface = surfaceToSubject;
                StartSelectingCurves();
            }
            else
                StartSelectingSubjectSurface();
        }

        /// <summary>
        /// Reads typed text by phase: one surface id for the subject, or comma-separated ids for
        /// curves or hole surfaces. A parse or lookup failure returns without changing the
        /// selection.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (Phase == SurfacesHolePhases.SelectingSubjectSurface)
            {
                int id;
                if (!ParserHelper.TryParse<int>(text, out id))
                    return;

                GmSurface s;
                if (!FindHelper.TryFindEntity(
                    id,
                    DataCenter.Instance.GmSurfaces,
                    out s))
                    return;

                // The error text is taken from the second item of ActiveState.CursorMessage, which
                // is then cleared.
                if (!GmObjectConstants.Surface_HoleSubjectSurfacePredicate(s))
                {
                    MessageBoxStd.Error(ActiveState.CursorMessage.Item2);
                    ActiveState.CursorMessage = null;
                    return;
                }

                // Selecting the surface and reacting on it, as after a pick, advances the phase.
                s.Select();
                ReactOnSelectionChange();
            }

            else if (Phase == SurfacesHolePhases.SelectingHoleCurves)
            {
                int[] ids;
                if (!ParserHelper.TryParseArraySeparatedByComma<int>(text, out ids))
                    return;

                List<GmCurve> curves;
                if (!FindHelper.TryFindEntities(
                    ids,
                    DataCenter.Instance.GmCurves,
                    out curves))
                    return;

                // Curves are selected with reactions suppressed, and one reaction follows; it acts
                // on whichever curve the selection manager reports as last selected.
                DontReactOnSelectionChange = true;

                foreach (GmCurve c in curves)
                {
                    c.Select();
                }

                DontReactOnSelectionChange = false;

                ReactOnSelectionChange();
            }

            else if (Phase == SurfacesHolePhases.SelectingHoleSurfaces)
            {
                int[] ids;
                if (!ParserHelper.TryParseArraySeparatedByComma<int>(text, out ids))
                    return;

                List<GmSurface> surfaces;
                if (!FindHelper.TryFindEntities(
                    ids,
                    DataCenter.Instance.GmSurfaces,
                    out surfaces))
                    return;

                // Every surface is checked before any is selected, so a single failing id leaves
                // the selection unchanged.
                foreach (GmSurface s in surfaces)
                {
                    if (!GmObjectConstants.Surface_HoleSurfacesPredicate(s))
                    {
                        MessageBoxStd.Error(ActiveState.CursorMessage.Item2);
                        ActiveState.CursorMessage = null;
                        return;
                    }
                }

                DontReactOnSelectionChange = true;

                foreach (GmSurface s in surfaces)
                {
                    s.Select();
                }

                DontReactOnSelectionChange = false;

                ReactOnSelectionChange();
            }
        }

        /// <summary>
        /// The tuple comes from TryParseScript through DoExecute. The script execution stamp from
        /// ActiveState is used instead of a new stamp, and Exit follows whether or not the hole
        /// succeeded.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>> param = parameter as Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>;

            if (HoleSurface(param.Item1, param.Item2, param.Item3, ActiveState.StampOfScriptExecuteCommand))
            {
                RaiseForceToRedraw();
            }

            Exit();
        }

        /// <summary>
        /// All these DataCenter collections are passed so that entries recorded under this stamp in
        /// any of them are undone and relinked together.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmSelections,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.Layers
                );
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Mirrors Undo with the same collections, so a redo restores exactly what the undo
        /// reverted.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmSelections,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.Layers
                );
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Writes the surface id, then the curve list or, only when there are no curves, the
        /// surface list. This matches HoleSurface's precedence, so a replayed script takes the same
        /// path. Other parameter types throw.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>)
            {
                var p = parameter as Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>;

                GmSurface surface = p.Item1;
                List<GmSimpleCurve> holeCurves = p.Item2;
                List<GmSurface> holeSurfaces = p.Item3;

                string body = ConvertHelper.ToStringSeparatedByComma
                    (new object[] {surface.Id }, new string[] { "surface" }, new bool[] { false }, true, -1, null);

                if(holeCurves != null && holeCurves.Count > 0)
                {
                    body += ScriptHelper.CreateScriptBodyFromGeometryList<GmSimpleCurve>(holeCurves, "holeCurves");
                }
                else if (holeSurfaces != null && holeSurfaces.Count > 0)
                {
                    body += ScriptHelper.CreateScriptBodyFromGeometryList<GmSurface>(holeSurfaces, "holeSurfaces");
                }

                return ScriptManager.CreateScript(GetType().Name, body, string.Empty);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects exactly three arguments: a surface id, then a curve collection or null, then a
        /// surface collection or null. Parsing fails when the surface is not found, a conversion
        /// fails, or both collections are null. The resulting tuple matches DoExecute's script
        /// branch.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 3)
            {
                int i = 0;

                #region Parse Surface

                int surfId;
                if (!ParserHelper.TryParse(args[i].ToString(), out surfId))
                    return false;

                GmSurface surface;
                if (!FindHelper.TryFindEntity(
                    surfId,
                    DataCenter.Instance.GmSurfaces,
                    out surface))
                    return false;

                i++;

                #endregion

                #region Parse Hole Curves

                List<GmSimpleCurve> holeCurves = null;
                List<GmSurface> holeSurfaces = null;
                if (args[i] != null)
                {
                    List<GmCurve> curves;
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(
                        args[i],
                        out curves))
                        return false;
             
                    // Non-simple curves are dropped. A curve argument with no simple curves fails
                    // parsing instead of producing an empty hole list.
                    holeCurves = curves.OfType<GmSimpleCurve>().ToList();

                    if (holeCurves.Count == 0)
                        return false;
                }

                #endregion

                i++;

                #region Parse Hole Surfaces

                if (args[i] != null)
                {
                    if(!ScriptHelper.TryConvertParameterToGeometryCollection(
                        args[i],
                        out holeSurfaces))
                        return false;
                }

                if (holeCurves == null && holeSurfaces == null)
                    return false;

                #endregion

                result = new Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>
                    (surface, holeCurves, holeSurfaces);

                return true;
            }
            return false;
        }

        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// Prompts shown by the three Start* methods, one for each phase.
        /// </summary>
        private readonly string _selectSubjectSurfacePrompt = Commands.SurfaceId;
        private readonly string _selectCurvesLoopPrompt = Commands.HoleCurvesSeparatedByComma;
        private readonly string _selectHoleSurfacesPrompt = Commands.HoleSurfacesSeparatedByComma;

        /// <summary>
        /// Counts holes created since startInteraction set it to zero; Exit reports it.
        /// </summary>
        private int _holeSurfacesCount;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Remembers the hole mode last started, curves by default; ReactOnSelectionChange uses it
        /// to choose the phase after a subject is picked.
        /// </summary>
        public SurfacesHolePhases NextPhase = SurfacesHolePhases.SelectingHoleCurves;
        public GmSurface SubjectSurface;
        /// <summary>
        /// Shared by selection handling, Apply, Escape and HoleSurface; on success HoleSurface
        /// replaces it with the resulting hole surfaces.
        /// </summary>
        public List<GmSurface> HoleSurfaces = new List<GmSurface>();

        #endregion Public Fields

        #region Phase Methods

        /// <summary>
        /// Limits selection to a single surface that passes the subject predicate and locks the
        /// entity type, so the first selected surface in ReactOnSelectionChange is the user's only
        /// pick.
        /// </summary>
        public void StartSelectingSubjectSurface()
        {
            Phase = SurfacesHolePhases.SelectingSubjectSurface;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
            ActiveState.SelectPredicate = GmObjectConstants.Surface_HoleSubjectSurfacePredicate;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);
            
            ShowPrompt(_selectSubjectSurfacePrompt);

            RaiseForceToRedraw();

            SurfaceSelectingWasStarted?.Invoke();
        }

        /// <summary>
        /// Allows any number of surfaces (-1) and records this mode in NextPhase. Selected curves
        /// are unselected with reactions suppressed, so their removal does not run the phase logic.
        /// </summary>
        public void StartSelectingHoleSurfaces()
        {
            Phase = SurfacesHolePhases.SelectingHoleSurfaces;
            NextPhase = SurfacesHolePhases.SelectingHoleSurfaces;

            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ActiveState.SelectPredicate = GmObjectConstants.Surface_HoleSurfacesPredicate;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);
            
            DontReactOnSelectionChange = true;

            foreach (var c in DataCenter.Instance.SelectedGmCurves.ToArray())
            {
                c.Unselect();
            }

            DontReactOnSelectionChange = false;

            ShowPrompt(_selectHoleSurfacesPrompt);

            RaiseForceToRedraw();

            HoleSurfacesSelectingWasStarted?.Invoke();
        }

        /// <summary>
        /// Phase is set first, so selection reactions fired while the hole surfaces are unselected
        /// take the curve branch instead of rebuilding HoleSurfaces. ToArray iterates a copy while
        /// the surfaces are unselected.
        /// </summary>
        public void StartSelectingCurves()
        {
            Phase = SurfacesHolePhases.SelectingHoleCurves;
            NextPhase = SurfacesHolePhases.SelectingHoleCurves;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            ActiveState.SelectPredicate = GmObjectConstants.Curve_HoleCurvePredicate;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);

            if (HoleSurfaces.Count > 0)
            {
                foreach (GmSurface s in HoleSurfaces.ToArray())
                    s.Unselect();

                HoleSurfaces.Clear();
            }

            ShowPrompt(_selectCurvesLoopPrompt);

            RaiseForceToRedraw();

            CurvesSelectingWasStarted?.Invoke();
        }

        #endregion Phase Methods

    }

    #endregion
}
