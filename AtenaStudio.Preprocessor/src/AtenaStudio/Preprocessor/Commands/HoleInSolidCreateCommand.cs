/*
 * Cuts holes into a chosen solid, either interactively, from typed entity ids or from a script
 * call. DoExecute routes a null parameter into the interactive steps, a string into command-line
 * parsing and a (solid, surfaces, solids) tuple into script replay. Every route ends in
 * createHolesInSolid. In the surface route, createHolesInSolid first builds a hole solid from the
 * surfaces, then asks the subject solid to cut every hole solid, registers any new solids,
 * refreshes links and records a script line. The shared state is the single instance's Phase,
 * SubjectSolid and HoleSolids, and the DontReactOnSelectionChange flag set around selection
 * changes the command makes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Commands
{
    public class HoleInSolidCreateCommand : CADCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance behind a private constructor, so Phase, SubjectSolid and
        /// HoleSolids persist between runs until StartSelectingSubjectSolid or Escape resets them.
        /// </summary>
        private static readonly HoleInSolidCreateCommand _instance = new HoleInSolidCreateCommand();

        /// <summary>
        /// Escape, processCommandLine, ReactOnSelectionChange and Apply all branch on this; any
        /// value other than SelectingSubjectSolid or SelectingHoleSolids is handled as surface
        /// selection.
        /// </summary>
        public HoleInSolidPhases Phase;
        /// <summary>
        /// Stays null until a solid is picked or typed; Apply shows a message and does nothing
        /// while it is null.
        /// </summary>
        public GmSolid SubjectSolid;

        private readonly string _selectSolidToHolePrompt =
            $"Select solid in which you want to create a hole {RegularMessages.EnterToConfirmEscapeToCancel}";

        private readonly string _selectSurfacesCompletePrompt =
            $"Select surfaces which form a hole of the solid {RegularMessages.EnterToConfirmEscapeToCancel}";

        private readonly string _selectSurfacesNonCompletePrompt =
            $"Select surfaces which form a hole of the solid {RegularMessages.EscapeToLeave}";

        private readonly string _selectHoleSolidPrompt =
            $"Select solids which represent a hole in the solid {RegularMessages.EscapeToLeave}";

        /// <summary>
        /// Read only when Phase is SelectingHoleSolids: rebuilt from the selection on every change
        /// in that phase, appended to by typed ids, emptied by Escape.
        /// </summary>
        public List<GmSolid> HoleSolids = new List<GmSolid>();
        public static HoleInSolidCreateCommand Instance => _instance;

        /// <summary>
        /// Each event is raised at the end of its matching Start... method, just before the redraw.
        /// </summary>
        public static event Action SelectingSolidStarted;
        public static event Action SelectingSurfacesStarted;
        public static event Action SelectingHoleSolidsStarted;

        /// <inheritdoc />
        private HoleInSolidCreateCommand() : base("Hole in solid created")
        {
            _startInformation = "Start creating hole in solid...";
        }


        /// <inheritdoc />
        protected override void DoExecute(object parameter)
        {
            // A parameter of any other type falls through all branches and is ignored.
            if (parameter == null)
                startInteraction();
            else if (parameter is string)
                processCommandLine(parameter.ToString()); //e.g. 1
            else if (parameter is Tuple<GmSolid, List<GmSurface>, List<GmSolid>>)
                processScript(parameter as Tuple<GmSolid, List<GmSurface>, List<GmSolid>>);
        }


        /// <inheritdoc />
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();
            // Methods of this command set this flag while they unselect entities, so their own
            // changes do not re-enter the phase logic below.
            if (DontReactOnSelectionChange)
                return;

            if (Phase == HoleInSolidPhases.SelectingSubjectSolid)
            {
                // Checking IsSelected keeps a deselect click from becoming the subject; a valid
                // pick moves straight to the surface phase.
                if (SelectionManager.Instance.LastSelectedEntity is GmSolid solidTmp && solidTmp.IsSelected)
                {
                    SubjectSolid = solidTmp;
                    StartSelectingHoleSurfaces();
                }
            }
            else if (Phase == HoleInSolidPhases.SelectingHoleSolids)
            {
                // The selected solids other than the subject are the hole solids, so this list
                // follows the current selection.
                HoleSolids = DataCenter.Instance.SelectedGmSolids.Where(s => s != SubjectSolid).ToList();
            }
            else
            {
                // Surface phase: only a newly selected surface triggers recomputing the
                // complemented loop and the prompt.
                if (SelectionManager.Instance.LastSelectedEntity is GmSurface)
                    updateSurfaces();
            }

            RaiseGeometrySelectionWasChanged();
        }


        /// <inheritdoc /> 
        public override void Apply()
        {
            base.Apply();

            if (SubjectSolid == null)
            {
                MessageBoxStd.Show("Unselected subject solid",
                    "It is not a selected solid where can be created a hole.");
                return;
            }

            // The new stamp is taken before any entity is created, so everything made by this
            // Apply shares it for Undo and Redo.
            NewStamp();

            // Highlighted surfaces are the complement found by UpdateComplementedSurfaces, so a
            // partial selection is completed to the whole loop; the selected surfaces come first
            // in the list.
            var holeSurfaces = DataCenter.Instance.SelectedGmSurfaces.ToList();
            holeSurfaces.AddRange(DataCenter.Instance.HighlightedGmSurfaces);

            // The current Phase picks the input: SelectingHoleSolids uses HoleSolids, any other
            // phase uses holeSurfaces.
            createHolesInSolid(Phase, SubjectSolid, HoleSolids, holeSurfaces, Stamp);

            SendUndoSaved(this);

            RaiseUnmarkedAll();
            RaiseWasApplied();

            // The command stays active and goes back to asking for a subject solid, ready for the
            // next hole.
            StartSelectingSubjectSolid();
        }


        /// <inheritdoc />
        public override void Escape()
        {
            // Escape steps back one level: in the surface phase a first press clears the selected
            // surfaces, and a press with none selected returns to the subject phase.
            if (Phase == HoleInSolidPhases.SelectingHoleSurfaces)
            {
                if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
                {
                    StartSelectingSubjectSolid();
                    return;
                }

                DontReactOnSelectionChange = true;
                // Iterates over a copied array, as unselecting may change the selected set being
                // read.
                foreach (var surface in DataCenter.Instance.SelectedGmSurfaces.ToArray())
                    surface.Unselect();

                DontReactOnSelectionChange = false;
                ShowPrompt(_selectSurfacesNonCompletePrompt);
                RaiseForceToRedraw();
            }
            else if (Phase == HoleInSolidPhases.SelectingHoleSolids)
            {
                // In the hole-solid phase, Escape unselects and forgets every collected solid but
                // keeps the phase.
                DontReactOnSelectionChange = true;
                foreach (var solid in HoleSolids)
                    solid.Unselect();
                HoleSolids.Clear();

                DontReactOnSelectionChange = false;
                RaiseForceToRedraw();
            }
            else
            {
                // In the subject phase a first press drops the chosen subject and a second press,
                // with no subject, leaves the command.
                if (SubjectSolid != null)
                {
                    DontReactOnSelectionChange = true;
                    SubjectSolid.Unselect();
                    SubjectSolid = null;
                    DontReactOnSelectionChange = false;

                    RaiseForceToRedraw();
                }
                else
                    Exit();
            }
        }


        /// <inheritdoc />
        public override void Exit()
        {
            base.Exit();
        }


        /// <inheritdoc />
        protected override void processScript<T>(T parameter)
        {
            // Item3 being null means surface mode; when both lists are present the solids phase is
            // chosen, so the surfaces are ignored.
            var par = parameter as Tuple<GmSolid, List<GmSurface>, List<GmSolid>>;

            var subjectSolid = par.Item1;
            var holeSurfaces = par.Item2;
            var holeSolids = par.Item3;

            var holeInSolidPhase =
                holeSolids == null ? HoleInSolidPhases.SelectingHoleSurfaces : HoleInSolidPhases.SelectingHoleSolids;
            // Script replay uses the stamp of the running script instead of creating its own with
            // NewStamp.
            createHolesInSolid(holeInSolidPhase, subjectSolid, holeSolids, holeSurfaces,
                ActiveState.StampOfScriptExecuteCommand);
            // A script call performs one hole operation and then ends the command.
            Exit();
        }


        /// <inheritdoc />
        protected override void startInteraction()
        {
            // Prepares the settings panel and clears old marks before entering the first phase.
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes
                .HoleInSolidCreate);

            RaiseUnmarkedAll();
            StartSelectingSubjectSolid();
        }


        /// <inheritdoc />
        protected override void processCommandLine(string text)
        {
            // Typed text is read as entity ids whose meaning depends on Phase: one solid id, a
            // comma list of solid ids, or a comma list of surface ids.
            if (Phase == HoleInSolidPhases.SelectingSubjectSolid)
            {
                // A typed subject replaces any current solid selection, is selected and then leads
                // to the surface phase as a picked one would.
                if (ParserHelper.TryParseEntityFromId(text, DataCenter.Instance.GmSolids, out GmSolid curSolid))
                {
                    foreach (var solid in DataCenter.Instance.SelectedGmSolids.ToArray())
                        solid.Unselect();

                    curSolid.Select();
                    SubjectSolid = curSolid;
                    StartSelectingHoleSurfaces();
                }
            }
            else if (Phase == HoleInSolidPhases.SelectingHoleSolids)
            {
                // Example: "4,,7" splits into "4" and "7"; each id that resolves to a solid is
                // selected and appended to HoleSolids, and others are skipped.
                var args = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 0)
                    return;

                foreach (string arg in args)
                {
                    if (ParserHelper.TryParseEntityFromId(arg, DataCenter.Instance.GmSolids,
                            out GmSolid curSolid))
                    {
                        curSolid.Select();
                        HoleSolids.Add(curSolid);
                    }
                }
            }
            else
            {
                var args = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 0)
                    return;

                foreach (string arg in args)
                {
                    if (ParserHelper.TryParseEntityFromId(arg, DataCenter.Instance.GmSurfaces,
                            out GmSurface curSurf))
                    {
                        // The complement and prompt are recomputed only when Select returns true
                        // for that surface.
                        if (curSurf.Select())
                            updateSurfaces();
                    }
                }
            }
        }


        /// <inheritdoc />
        public override void Undo(CommandStamp stamp)
        {
            // Restores surfaces, solids and layers recorded under the stamp, then redraws.
            UndoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }


        /// <inheritdoc />
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        #region IScriptable

        /// <inheritdoc />
        public string ToScript(object parameter)
        {
            // Only the script tuple can be written; any other parameter throws
            // NotSupportedException.
            if (parameter is Tuple<GmSolid, List<GmSurface>, List<GmSolid>>)
            {
                var par = parameter as Tuple<GmSolid, List<GmSurface>, List<GmSolid>>;
                var subjectSolid = par.Item1;
                var holeSurfaces = par.Item2;
                var holeSolids = par.Item3;

                // The line always starts with the subject solid id. A non-empty surface list is
                // written next, otherwise the hole solid ids, so a tuple holding both writes only
                // the surfaces.
                var parameters = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { subjectSolid.Id }, new[] { "solid" }, new bool[1]);
                if (holeSurfaces != null && holeSurfaces.Count > 0)
                    parameters += ", " + ConvertHelper.ToStringSeparatedByComma(
                                     new object[] { ConvertHelper.ToStringSeparatedByComma(holeSurfaces.Select(s => s.Id).ToArray()) },
                                     new[] { "holeSurfaces" }, new[] { true });
                else
                    parameters += ", " + ConvertHelper.ToStringSeparatedByComma(
                                     new object[] { ConvertHelper.ToStringSeparatedByComma(holeSolids.Select(s => s.Id).ToArray()) },
                                     new[] { "holeSolids" }, new[] { true });


                // The class name serves as the command name in the generated script line.
                return ScriptManager.CreateScript(GetType().Name, parameters);
            }

            throw new NotSupportedException();
        }


        /// <inheritdoc />
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Fails with an error message when solids are not available in the project's current
            // space type.
            if (!GmObjectConstants
                    .GetAvailableGmObjectTypes(PreProject.Instance.SpaceType)
                    .Contains(GmObjectType.Solid))
            {
                RegularMessages.ErrorNotSupportedTypeInSpace(GmObjectType.Solid);
                return false;
            }

            // Exactly three arguments: subject solid id, then a surface id list or null, then a
            // solid id list or null; any other count fails.
            if (args.Length == 3)
            {
                if (!ParserHelper.TryParse(args[0].ToString(), out int subjectSolidId))
                    return false;
                if (!FindHelper.TryFindEntity(subjectSolidId, DataCenter.Instance.GmSolids,
                        out GmSolid subjectSolid))
                    return false;

                int[] holeSurfacesIds = null;
                List<GmSurface> holeSurfaces = null;
                if (args[1] != null) //in case of hole formed by surfaces
                {
                    if (!ConvertHelper.TryIronPythonListToStandardArray(args[1], out holeSurfacesIds))
                        return false;
                    if (!FindHelper.TryFindEntities(holeSurfacesIds, DataCenter.Instance.GmSurfaces,
                            out holeSurfaces))
                        return false;
                }

                int[] holeSolidsIds = null;
                List<GmSolid> holeSolids = null;
                if (args[2] != null) //in case of holes formed by 3D solids
                {
                    if (!ConvertHelper.TryIronPythonListToStandardArray(args[2], out holeSolidsIds))
                        return false;
                    if (!FindHelper.TryFindEntities(holeSolidsIds, DataCenter.Instance.GmSolids,
                            out holeSolids))
                        return false;
                }

                // At least one of the two lists must be given; an id that does not resolve makes
                // the whole parse fail.
                if (holeSolids == null && holeSurfaces == null)
                    return false;

                // The tuple produced here is what processScript expects, with a null list marking
                // the unused mode.
                result = new Tuple<GmSolid, List<GmSurface>, List<GmSolid>>(subjectSolid, holeSurfaces, holeSolids);
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Finds shortest closed loop around selected surfaces and highlights complemented surfaces.
        /// (Kontroluje vybrane plochy, jestli uz netvori kompletni hranici otvoru. Pokud ano, najde tuto hranici a zvyrazni doplnujici plochy.)
        /// </summary>
        public void UpdateComplementedSurfaces()
        {
            // Clearing all highlights first removes stale complements when the selection shrinks
            // or becomes empty.
            RaiseUnhighlightAll();

            if (DataCenter.Instance.SelectedGmSurfaces.Count() > 0)
            {
                // Example: selecting surfaces 3 and 5 of a loop {3,5,7,9} highlights 7 and 9;
                // Except leaves already selected surfaces unhighlighted, and a null result
                // highlights nothing.
                var boundary = TopologyExplorer.FindShortestLoop(DataCenter.Instance.SelectedGmSurfaces);
                if (boundary != null)
                {
                    foreach (var surface in boundary.Except(DataCenter.Instance.SelectedGmSurfaces))
                        surface.SetHighlighted(true);
                }
            }
        }


        /// <summary>
        /// Starts selecting subject solid.
        /// (zacne vybirat solid, pro ktery se vytvari otvor)
        /// </summary>
        public void StartSelectingSubjectSolid()
        {
            Phase = HoleInSolidPhases.SelectingSubjectSolid;

            // Limits selection to a single solid with the type locked, so the next selected solid
            // becomes the subject.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);
            ShowPrompt(_selectSolidToHolePrompt);

            SelectingSolidStarted?.Invoke();
            RaiseForceToRedraw();
        }


        /// <summary>
        /// Starts selecting solids which represents holes in subject solid.
        /// </summary>
        public void StartSelectingHoleSolids()
        {
            Phase = HoleInSolidPhases.SelectingHoleSolids;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            // Set to -1 here rather than the 1 of the subject phase, as several hole solids are
            // collected.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);
            ShowPrompt(_selectHoleSolidPrompt);

            SelectingHoleSolidsStarted?.Invoke();
            RaiseForceToRedraw();
        }


        /// <summary>
        /// Starts selecting surfaces which form a hole in subject solid.
        /// </summary>
        public void StartSelectingHoleSurfaces()
        {
            Phase = HoleInSolidPhases.SelectingHoleSurfaces;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            // Starts with the prompt without Enter to confirm; updateSurfaces switches to the
            // confirming prompt once any surface is selected.
            ShowPrompt(_selectSurfacesNonCompletePrompt);

            SelectingSurfacesStarted?.Invoke();
            RaiseForceToRedraw();
        }


        /// <summary>
        /// Called after each surface selection change: recomputes the highlighted complement and
        /// offers Enter to confirm only when at least one surface is selected.
        /// </summary>
        private void updateSurfaces()
        {
            UpdateComplementedSurfaces();
            if (DataCenter.Instance.SelectedGmSurfaces.Count() > 0)
                PreWindowManager.Instance.CommandLineVM.CommandPrompt = _selectSurfacesCompletePrompt;
            else
                PreWindowManager.Instance.CommandLineVM.CommandPrompt = _selectSurfacesNonCompletePrompt;

            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Rejects the whole set if any surface has an element type whose geometry is
        /// GeometryShell2D; the last argument is true only when no script stamp is active.
        /// </summary>
        private bool checkHoleSurfaces(List<GmSurface> holeSurfaces)
        {
            if (holeSurfaces.Any(s => s.ElementType != null && s.ElementType.Geometry is GeometryShell2D))
            {
                MessageLoggingCenter.Instance.ErrorMessage("Cannot create hole",
                    "Some surface forming a hole has assigned a shell 2D and thus a hole cannot be created.",
                    ActiveState.StampOfScriptExecuteCommand == null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the outer boundary faces of each hole solid with the surface rule, stopping at
        /// the first failure.
        /// </summary>
        private bool checkHoleSolids(List<GmSolid> holeSolids)
        {
            foreach (var holeSolid in holeSolids)
            {
                if (!checkHoleSurfaces(holeSolid.OuterBoundary.Faces))
                    return false;
            }

            return true;
        }

        private void createHolesInSolid(HoleInSolidPhases phase, GmSolid subjectSolid, List<GmSolid> holeSolids,
            List<GmSurface> holeSurfaces, CommandStamp stamp)
        {
            // Both paths end with holeSolids filled; the surface path turns the surfaces into one
            // new solid first.
            if (phase == HoleInSolidPhases.SelectingHoleSolids)
            {
                if (!checkHoleSolids(holeSolids))
                    return;
            }
            else //create solid by surfaces
            {
                if (!checkHoleSurfaces(holeSurfaces))
                    return;

                // The message log is switched on only around the geometry call, so errors it
                // reports are collected and then shown; any error stops before the subject is
                // touched.
                CcMessageLog.Active = true;
                var holeSolid = GmSolid.Create(holeSurfaces, null, stamp);
                CcMessageLog.Active = false;

                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                    return;

                holeSolids = new List<GmSolid> { holeSolid };
            }

            // Error data is cleared before the hole operation so the following report reflects
            // only that operation.
            CcMessageLog.ErrorBOData.Clear();

            // Shows a wait cursor while the subject solid tries to cut all hole solids under the
            // given stamp.
            using (new WaitCursor())
            {
                CcMessageLog.Active = true;
                subjectSolid.TryCreateHole(holeSolids, stamp);
                CcMessageLog.Active = false;
            }

            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                return;

            // Solids whose Id is below 1 are added to GmSolids under the same stamp, so Undo
            // removes them too; solids with an Id of 1 or more are not added again.
            foreach (var holeSolid in holeSolids)
            {
                if (holeSolid.Id < 1)
                    DataCenter.Instance.GmSolids.Add(holeSolid, commandStamp: stamp);
            }


            subjectSolid.LoadLinksFromCcGeometry(); //update positions of faces (they are changed after making hole in solid)
            subjectSolid.CreateRBO(true); //must be after other objects added, because in other case links of other objects are broken

            // A script line is recorded only after a successful cut; in the surface path the
            // surface list is non-empty, so the line lists surfaces rather than the built solid.
            var holeSurfacesJson = ToScript(new Tuple<GmSolid, List<GmSurface>, List<GmSolid>>(subjectSolid, holeSurfaces, holeSolids));

            ScriptManager.Instance.ScriptHistory.AddScript(holeSurfacesJson);
            RaiseForceToRedraw();
        }
    }
}
