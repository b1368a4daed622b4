/*
 * Builds solids from boundary surfaces in three ways: interactively, from typed surface ids, or
 * from a script. It can make one solid from the selected surfaces plus highlighted ones, or
 * several solids from the shortest surface loops found in the selection. DoExecute picks the route
 * by parameter type: null starts interaction, a string is parsed as ids (or means Enter when
 * blank), the List-based tuple from TryParseScript goes to processScript, and a faceted brep solid
 * is added directly. Apply and processScript follow the same steps: save the surfaces under a
 * stamp, turn on the message log around solid creation, report logged errors, add valid solids and
 * record a script line through ToScript. The single static instance keeps the created-solid
 * counter and the user name between calls.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Localization;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Graphics;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Logging;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor.UserInterface;
    using AtenaStudio.Utils;
    using CALMENO.GeometryLibrary;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Tuple = System.Tuple<System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>, string, bool, int>;
    using ScriptTuple = System.Tuple<System.Collections.Generic.IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>, string, bool, int>;

    /// <summary>
    /// Part of SolidsBySurfaces class, manages creating of solids.
    /// </summary>
    public class SolidsBySurfacesCreateCommand
        : CADCommand, IScriptable
    {
        /// <summary>
        /// Created once in the static constructor; the private constructor leaves Instance as the
        /// only access, so every field below is state shared by all callers.
        /// </summary>
        private static readonly SolidsBySurfacesCreateCommand _instance;

        /// <summary>
        /// Number of new solids created.
        /// </summary>
        private int _newSolidsCount;

        /// <summary>
        /// Surfaces are complemented if this flag is true.
        /// </summary>
        public bool ComplementSurfaces = true;

        /// <summary>
        /// Maximum number of faces in solid.
        /// </summary>
        public int MaxFacesCountOfAutoSolid = 6;

        /// <summary>
        /// Sets prompt message of this command.
        /// </summary>
        private readonly string _selectSurfacesPrompt = Commands.BoundarySurfacesSeparatedByComma;

        /// <summary>
        /// User defined name of solid.
        /// </summary>
        public string SolidName;

        /// <summary>
        /// More solids created at once flag.
        /// </summary>
        public bool MoreSolidsAtOnce;

        /// <summary>
        /// Number of new auto solids.
        /// </summary>
        public int NewAutoSolidsCount;

        /// <summary>
        /// Initializes static members of the <see cref="SolidsBySurfacesCreateCommand"/> class.
        /// </summary>
        static SolidsBySurfacesCreateCommand()
        {
            _instance = new SolidsBySurfacesCreateCommand();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="SolidsBySurfacesCreateCommand"/> class from being created.
        /// </summary>
        private SolidsBySurfacesCreateCommand()
            : base(Commands.SolidsBySurfacesCreateUndoRedo)
        {
            // Both texts are format strings: startInteraction fills the start text with the
            // confirm/escape hint, and Exit fills the end text with _newSolidsCount.
            _startInformation = Commands.SolidsBySurfacesCreateStartInformationFmt;
            _endInformation = Commands.SolidsBySurfacesCreateEndInformationFmt;
        }

        /// <summary>
        /// Singleton instance of SolidsBySurfacesCreateCommand class.
        /// </summary>
        public static SolidsBySurfacesCreateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Performs appropriate actions on parameter. Call this in inherited classes.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            #region function body

            // A null parameter means the command is being launched, so interactive surface
            // selection begins and nothing is created yet.
            if (parameter == null)
            {
                startInteraction();
                return;
            }

            // Typed text is either a comma-separated list of surface ids or, when blank, a request
            // to apply.
            if (parameter is string)
            {
                processCommandLine(parameter.ToString());
                return;
            }

            // Only the List-based tuple built by TryParseScript matches here; the
            // IEnumerable-based ScriptTuple used for script output is a different closed generic
            // type and does not match.
            if (parameter is Tuple)
            {
                processScript(parameter);
                return;
            }

            // A ready-made faceted brep solid is stored directly, without any surface selection or
            // loop search.
            if (parameter is GmFacetedBrepSolid)
            {
                addSolid(parameter as GmFacetedBrepSolid);
                return;
            }

            // Any other parameter type is unsupported.
            throw new NotImplementedException();

            #endregion function body
        }

        /// <summary>
        /// Reaction on change of selection.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Validate status
            #region base validation

            base.ReactOnSelectionChange();
            // Escape sets this flag while it unmarks everything, so the selection events raised
            // then do not start a new loop search or highlighting.
            if (DontReactOnSelectionChange)
            {
                return;
            }

            #endregion base validation

            // Only a surface as the last selected entity triggers recomputation; selecting other
            // entity types leaves the highlights as they are.
            if (SelectionManager.Instance.LastSelectedEntity is GmSurface)
            {
                // Go for auto solids

                if (MoreSolidsAtOnce)
                {
                    using (new WaitCursor())
                    {
                        // In multi-solid mode, the number of highlighted loops (each limited to
                        // MaxFacesCountOfAutoSolid faces) is kept in NewAutoSolidsCount, and Apply
                        // resets it to zero after creating.
                        NewAutoSolidsCount = TopologySelector.AutoHighlightSurfaceLoops(
                            MaxFacesCountOfAutoSolid)
                            .Count;
                    }
                }
                else
                {
                    // In single-solid mode, the surfaces needed to close a loop around the
                    // selection are highlighted, and Apply then includes them in the solid.
                    UpdateComplementedSurfaces();
                }

                RaiseGeometrySelectionWasChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Method executed when +ENTER or SPACE is pressed.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            if (MoreSolidsAtOnce)
            {
                // Prepare surfaces
                using (new WaitCursor())
                {
                    // Each collection is one loop of surfaces with no more than
                    // MaxFacesCountOfAutoSolid faces, and each loop is a candidate solid.
                    List<IEnumerable<GmSurface>> surfaceCollections =
                        TopologyExplorer.FindShortestLoopsFromGivenSurfaces(
                            DataCenter.Instance.SelectedGmSurfaces,
                            MaxFacesCountOfAutoSolid);

                    // All loop surfaces are saved under one new stamp before any solid is created,
                    // so Undo and Redo with this stamp cover the surfaces and the solids added
                    // below.
                    NewStamp();
                    foreach (IEnumerable<GmSurface> surfaces in surfaceCollections)
                    {
                        foreach (GmSurface surface in surfaces)
                        {
                            DataCenter.Instance.GmSurfaces.Save(
                                surface, Stamp, true);
                        }
                    }

                    // Create solids
                    CcMessageLog.ErrorBOData.Clear();
                    // The index advances only after a valid solid is added, so names stay
                    // consecutive. With SolidName "S" and three loops where the second fails, the
                    // solids are named S_1 and S_2.
                    var solidIndex = 1;
                    foreach (IEnumerable<GmSurface> surfaces in surfaceCollections)
                    {
                        // Temporary begin message block
                        CcMessageLog.Active = true;

                        // The message log is active only while CcSolidCreator runs, so only
                        // messages from this one creation are collected for the error check that
                        // follows.
                        CcSolid ccSolid = CcSolidCreator.CreateSolid(surfaces.Select(c => c.CcSurface));

                        CcMessageLog.Active = false;

                        // A loop whose creation logged errors is reported and skipped, and the
                        // remaining loops are still processed.
                        if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                        {
                            continue;
                        }

                        // Without a user name, null is passed on; with one, each solid gets the
                        // base name, an underscore and its index.
                        var solidName = SolidName != null ? SolidName + "_" + solidIndex : null;
                        var solid = GmSolid.Create(ccSolid, solidName, Stamp);
                        // A null or invalid result is dropped without an error message and does
                        // not count as created.
                        if (solid != null && solid.IsValid)
                        {
                            DataCenter.Instance.GmSolids.Add(solid, true, Stamp);
                            _newSolidsCount++;
                            solidIndex++;
                        }
                    }

                    // Script
                    var script = ToScript(
                        new ScriptTuple(
                            DataCenter.Instance.SelectedGmSurfaces,
                            SolidName,
                            MoreSolidsAtOnce,
                            MaxFacesCountOfAutoSolid));
                    // The script line holds the selected surfaces, the name, the mode flag and the
                    // face limit, the same four values that TryParseScript reads back.
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    NewAutoSolidsCount = 0;
                    SendUndoAdded(this);
                    // The message receives the number of loops found in the selection.
                    RegularMessages.SuccEntitiesWereAdded("solids", surfaceCollections.Count);
                    // The user name applies to one Apply only, so the next creation starts unnamed
                    // unless a new name is entered.
                    SolidName = null;
                }
            }
            else
            {
                // Go for comformed set of surfaces mode

                #region check the solid duplication

                // Add highlighted
                var surfaces = DataCenter.Instance.SelectedGmSurfaces.ToList();
                // The highlighted surfaces are the complement found by UpdateComplementedSurfaces,
                // so the solid is built from the user's selection plus the surfaces that close the
                // loop.
                var highlightedSurfaces = DataCenter.Instance.HighlightedGmSurfaces;
                surfaces.AddRange(highlightedSurfaces);

                // check the existance of solid with same set of surfaces
                if (TopologyExplorer.ExistsSolidWithSameSurfaces(surfaces))
                {
                    // ask for continuing
                    var messageBoxResult = MessageBoxStd.Show(
                        MessageType.Warning,
                        "Solid duplicity",
                        "Do you want to create a duplicated solid?",
                        MessageBoxButton.YesNo);

                    // Any answer other than Yes cancels before a stamp is made or anything is
                    // saved, so nothing needs undoing.
                    if (messageBoxResult != MessageBoxResult.Yes)
                    {
                        // break this action
                        return;
                    }
                }

                #endregion check the solid duplication

                // Prepare surfaces
                NewStamp();
                // Saving each surface under the fresh stamp links it to this command step for Undo
                // and Redo.
                foreach (GmSurface surface in surfaces)
                {
                    DataCenter.Instance.GmSurfaces.Save(surface, Stamp, true);
                }

                // Create a solid
                CcMessageLog.ErrorBOData.Clear();
                GmSolid newGmSolid = null;
                // GmSolid.Create receives the full combined list; the wait cursor covers only the
                // creation.
                using (new WaitCursor())
                {
                    // Temporary begin message block
                    CcMessageLog.Active = true;
                    newGmSolid = GmSolid.Create(surfaces, SolidName, Stamp);
                    CcMessageLog.Active = false;
                }

                // When errors were logged, no solid, script line or undo entry follows, although
                // the surfaces were already saved under the stamp.
                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                {
                    return;
                }

                // A null result with no logged errors still produces its own error message,
                // passing a flag that depends on whether a script is running.
                if (newGmSolid == null)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(
                        "Unable to create a solid from given surfaces",
                        null,
                        !ActiveState.Scripting,
                        default(Log));
                    return;
                }

                DataCenter.Instance.GmSolids.Add(newGmSolid, true, Stamp);
                // The counter adds up across Apply calls and is shown by Exit.
                _newSolidsCount++;

                // Script
                var script = ToScript(newGmSolid);
                // For a single solid, the script lists the faces of its outer boundary rather than
                // the selection.
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                SendUndoAdded(this);
                RegularMessages.SuccEntityWasAdded(newGmSolid.ToString());
                SolidName = null;
            }

            // Both modes end by clearing marks, redrawing and raising WasApplied; the early
            // returns above skip all three.
            RaiseUnmarkedAll();
            RaiseForceToRedraw(System.EventArgs.Empty);
            RaiseWasApplied(System.EventArgs.Empty);
        }

        /// <summary>
        /// Unmarks the selection, or leaves the command if nothing is selected.
        /// </summary>
        public override void Escape()
        {
            // If there is no instered surface any more, leave command
            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
            {
                // Escape with an empty selection leaves the command; with a selection it only
                // clears it, so a second Escape leaves.
                Exit();
                return;
            }

            // Escape from surfaces selecting.
            DontReactOnSelectionChange = true;
            // The flag is raised only around the unmarking, so ReactOnSelectionChange returns
            // early and no loop search or highlighting runs.
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        /// <summary>
        /// Shows summary information about number of solids created.
        /// </summary>
        public override void Exit()
        {
            // Write end information even if no solids were added
            // e.g. for cancellation with ESC, for toolbar exit

            // End information
            if (!ActiveState.Scripting)
            {
                // The total created since startInteraction reset the counter is reported even when
                // it is zero, and only outside scripting.
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newSolidsCount));
            }

            // End command
            base.Exit();
        }

        /// <summary>
        /// Creates solids from general script.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            // The cast holds because DoExecute only routes the List-based tuple here.
            var tuple = parameter as Tuple;

            List<GmSurface> surfacesList = tuple.Item1;
            var name = tuple.Item2;
            var moreSolidsAtOnce = tuple.Item3;
            var maxFacesCount = tuple.Item4;

            // Set stamp
            var stamp = ActiveState.StampOfScriptExecuteCommand;
            // Without an execute-command stamp, the surfaces are not saved, and in single mode Add
            // receives false for its second argument.
            if (stamp != null)
            {
                foreach (GmSurface surface in surfacesList)
                {
                    DataCenter.Instance.GmSurfaces.Save(surface, stamp, true);
                }
            }

            // Create solid(s)
            if (!moreSolidsAtOnce)
            {
                // Create a solid
                CcMessageLog.Active = true;
                // Single mode uses exactly the parsed surfaces; no complement surfaces are added
                // as in interactive Apply.
                GmSolid solid = GmSolid.Create(surfacesList, name, stamp);
                CcMessageLog.Active = false;

                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                {
                    return;
                }

                if (solid == null)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(
                        "Unable to create a solid from given surfaces",
                        null,
                        !ActiveState.Scripting,
                        default(Log));
                    return;
                }

                DataCenter.Instance.GmSolids.Add(solid, stamp != null, stamp);

                // Create script
                var s = ToScript(solid);
                ScriptManager.Instance.ScriptHistory.AddScript(s);
            }
            else
            {
                // The same loop search as in Apply, using the face limit taken from the script.
                List<IEnumerable<GmSurface>> surfaceCollections =
                    TopologyExplorer.FindShortestLoopsFromGivenSurfaces(
                        surfacesList,
                        maxFacesCount);

                var solidIndex = 1;
                foreach (IEnumerable<GmSurface> surfaces in surfaceCollections)
                {
                    // Naming follows Apply: base name, underscore and the index of successful
                    // solids, or null without a name.
                    var solidName = name != null ? name + "_" + solidIndex : null;

                    // Create a solid
                    CcMessageLog.Active = true;
                    GmSolid solid = GmSolid.Create(surfaces, solidName, stamp);
                    CcMessageLog.Active = false;

                    // Logged errors, null results and invalid results each skip the loop without
                    // stopping the script; the index advances only on success.
                    if (!CmdHelperFunctions.TryToReportErrorsOfCcErrorLog() && solid != null && solid.IsValid)
                    {
                        DataCenter.Instance.GmSolids.Add(solid, true, stamp);
                        solidIndex++;
                    }
                }

                // Create script
                var s = ToScript(new ScriptTuple(surfacesList, name, moreSolidsAtOnce, maxFacesCount));
                // The recorded line repeats the original script parameters, not the individual
                // solids.
                ScriptManager.Instance.ScriptHistory.AddScript(s);
            }

            // Only the successful single path and the multi path reach Exit; the early returns in
            // single mode skip it, and processScript never increments _newSolidsCount.
            Exit();
        }

        /// <summary>
        /// Method that control the beginning of interactive command.
        /// </summary>
        protected override void startInteraction()
        {
            // Adjust common parameters
            base.startInteraction();

            // Warns if the active layer is hidden before the user starts selecting.
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            // User information
            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(
                    _startInformation,
                    string.Format(
                        "{0}, {1}",
                        Commands.EnterToConfirm,
                        Commands.EscapeToLeave)));

            // Selection is restricted to surfaces, and the user cannot switch to another entity
            // type.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            // Prompt for surfaces
            ShowPrompt(_selectSurfacesPrompt);

            // Set semi-standard mode
            ActiveState.SelectPredicate = GmObjectConstants.Surface_BrepSolidCreatePredicate;
            // Both counters restart for each interactive session; Exit reports _newSolidsCount and
            // multi mode refills NewAutoSolidsCount.
            _newSolidsCount = 0;
            NewAutoSolidsCount = 0;

            // GUI
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            // Shows this command's settings panel, where the mode, name and face limit fields can
            // be edited, together with the solid collection view.
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SolidsBySurfacesCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);

            // Starts from a clean view with no marks left from earlier work.
            RaiseUnmarkedAll();
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        /// <summary>
        /// Interpretes user text.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            // Check empty text - enter purpose
            if (string.IsNullOrWhiteSpace(text))
            {
                // Blank text is the Enter key, so it confirms the current selection.
                Apply();
                return;
            }

            // Otherwiser add surfaces to selection
            foreach (var id in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each id is parsed against the stored surfaces. Ids that fail parsing are
                // reported and skipped, and surfaces rejected by the predicate are ignored without
                // a message. For example, "3,x,5" selects surfaces 3 and 5 if they exist and pass
                // the predicate.
                if (ParserHelper.TryParseEntityFromId(
                        id, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.MLCenter)
                    && GmObjectConstants.Surface_BrepSolidCreatePredicate(surface))
                {
                    surface.Select();
                }
            }
            // Highlights are recomputed once, after all ids are handled, instead of once per
            // surface.
            UpdateComplementedSurfaces();
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        /// <summary>
        /// Undo changes after end of <see cref="Apply"/> realization.
        /// </summary>
        /// <param name="stamp">
        /// Stamp to command which will be undone.
        /// </param>
        public override void Undo(CommandStamp stamp)
        {

            // Base undo and link
            UndoAndLink(
                stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.Layers);

            // The stamp covers both saved surfaces and added solids, so their collections are
            // passed together with points, curves and layers; the redraw makes the change visible.
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        /// <summary>
        /// Redoes changes after the last Undo() ended.
        /// </summary>
        /// <param name="stamp">
        /// Stamp to command which will be redone.
        /// </param>
        public override void Redo(CommandStamp stamp)
        {
            // Base redo and link
            RedoAndLink(
               stamp,
               DataCenter.Instance.GmPoints,
               DataCenter.Instance.GmCurves,
               DataCenter.Instance.GmSurfaces,
               DataCenter.Instance.GmSolids,
               DataCenter.Instance.Layers);

            // Mirrors Undo with the same collections, so a redone step restores the surfaces and
            // solids together.
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        /// <summary>
        /// Converts the command to script command.
        /// </summary>
        /// <param name="parameter">temp holder for additional parameters</param>
        /// <returns>script command</returns>
        public string ToScript(object parameter)
        {
            if (parameter is GmSolid)
            {
                // A single solid is written as the faces of its outer boundary, with a name
                // argument appended only when the name is non-empty.
                var solid = parameter as GmSolid;

                var parametersScript = ScriptHelper.CreateScriptBodyFromGeometryList(
                    solid.OuterBoundary.Faces, "surfaces");


                var additionalParametersScript = string.IsNullOrEmpty(solid.Name) ? parametersScript :
                    parametersScript + ", " + ConvertHelper.ToStringSeparatedByComma(
                        new object[] { solid.Name },
                        new[] { "name" },
                        new bool[1],
                        true,
                        -1,
                        null);

                // The script line is keyed by the class name of this command.
                return ScriptManager.CreateScript(GetType().Name, additionalParametersScript);
            }
            else if (parameter is ScriptTuple)
            {
                var tuple = parameter as ScriptTuple;

                // Multi mode writes the surfaces followed by the name, the mode flag and the face
                // limit, giving the four positions TryParseScript checks for.
                var parametersScript = ScriptHelper.CreateScriptBodyFromGeometryList(
                    tuple.Item1, "surfaces") +
                    ", " +
                    ConvertHelper.ToStringSeparatedByComma(
                       new object[] { tuple.Item2, tuple.Item3, tuple.Item4 },
                       new[] { "name", "moreSolidsAtOnce", "maxFacesCount" },
                       new bool[3],
                       true,
                       -1,
                       null);

                return ScriptManager.CreateScript(GetType().Name, parametersScript);
            }
            else
            {
                // Only a solid or a ScriptTuple can be turned into a script.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Try to parse text to entitiy of this class.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Check space restrictions
            var availableTypes = GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType);
            // Solids are rejected, with a message, when the project's space type does not list
            // them among the available object types.
            if (!availableTypes.Contains(GmObjectType.Solid))
            {
                RegularMessages.ErrorNotSupportedTypeInSpace(GmObjectType.Solid, MessageDisplayType.MLCenter);
                return false;
            }

            // Exactly four arguments are accepted (surfaces, name, mode flag, face limit); any
            // other count returns false without a message.
            if (args.Length == 4)
            {
                // A failed conversion returns false. After conversion, hole surfaces and surfaces
                // failing the create predicate are removed, so processScript only sees eligible
                // ones.
                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[0], out List<GmSurface> surfacess))
                {
                    return false;
                }

                // Obtain not-hole-surfaces only
                surfacess = surfacess.Where(s => !s.IsHoleSurface &&
                    GmObjectConstants.Surface_BrepSolidCreatePredicate(s)).ToList();

                // Obtain name
                string name = null;
                if (args[1] != null)
                {
                    name = args[1].ToString();
                }

                // Obtain moreSolidsAtOnce
                var moreSolidsAtOnce = false;
                // A null argument keeps the default of false; text that cannot be parsed fails the
                // whole parse.
                if (args[2] != null &&
                    !ParserHelper.TryParse(args[2].ToString(), out moreSolidsAtOnce, MessageDisplayType.MLCenter))
                {
                    return false;
                }

                // Obtain maxFaces
                var maxFaces = 8;
                // A null face limit falls back to 8, while interactive use starts from the
                // MaxFacesCountOfAutoSolid value of 6.
                if (args[3] != null &&
                    !ParserHelper.TryParse(args[3].ToString(), out maxFaces, MessageDisplayType.MLCenter))
                {
                    return false;
                }

                // Builds the List-based tuple that DoExecute recognises and hands to
                // processScript.
                result = new Tuple(surfacess, name, moreSolidsAtOnce, maxFaces);
                return true;
            }

            return false;
        }

        #region private methods
        /// <summary>
        /// Update complemented segments in view.
        /// </summary>
        public void UpdateComplementedSurfaces()
        {
            // All highlights are cleared first, so with complementing off or an empty selection
            // the view ends with nothing highlighted.
            RaiseUnhighlightAll(System.EventArgs.Empty);

            if (ComplementSurfaces && DataCenter.Instance.SelectedGmSurfaces.Count() > 0)
            {
                // Find surface loop from primary set
                IEnumerable<GmSurface> loop = TopologyExplorer.FindShortestLoop(
                    DataCenter.Instance.SelectedGmSurfaces);

                // When no loop is found, nothing is highlighted. When a loop is found, every
                // surface in it must pass the create predicate before any complement is shown.
                if (loop != null)
                {
                    // Only closed loop may be completed with secondary surfaces
                    if (loop.All(s => GmObjectConstants.Surface_BrepSolidCreatePredicate(s)))
                    {
                        // Take whole loop and subract primary surfaces
                        // The rest of the loop is made from secondary surfaces
                        foreach (GmSurface surface in loop.Except(DataCenter.Instance.SelectedGmSurfaces))
                        {
                            // Example: with surfaces 1, 2 and 3 selected and a shortest loop of 1
                            // to 6, surfaces 4, 5 and 6 are highlighted, and Apply then builds the
                            // solid from all six.
                            surface.SetHighlighted(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new solid based on given veritces of given solid - used for copy purposes.
        /// </summary>
        /// <param name="solid">
        /// Pattern solid
        /// </param>
        private void addSolid(GmFacetedBrepSolid solid)
        {
            // The solid is added with a null stamp and no undo entry is sent, but a script line is
            // still recorded from its boundary faces.
            DataCenter.Instance.GmSolids.Add(solid, true, null);

            var script = ToScript(solid);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
        #endregion
    }
}
