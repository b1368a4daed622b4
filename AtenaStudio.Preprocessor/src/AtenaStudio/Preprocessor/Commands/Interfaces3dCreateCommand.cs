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
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Represents creating interface 3d according to the selected surfaces
    /// </summary>
    public sealed class Interfaces3dCreateCommand : CADCommand, IScriptable
    {
        #region Note: command singleton implementation
        /// <summary>
        /// Value of the command singleton
        /// </summary>
        private static readonly Interfaces3dCreateCommand _instance;

        /// <summary>
        /// Gets the value of the command singleton
        /// </summary>
        public static Interfaces3dCreateCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Static constructor of this command singleton
        /// </summary>
        static Interfaces3dCreateCommand()
        {
            _instance = new Interfaces3dCreateCommand();
        }
        #endregion

        #region Feature: GUI rectangle prompts

        /// <summary>
        /// Value of the prompt appearing during selecting surfaces of the interface 3d
        /// </summary>
        private readonly string _selectSurfacesPrompt = $"Select one shared surface or two close surface, between them will be created interface 3d. {RegularMessages.EnterToConfirmEscapeToCancel}";

        #endregion

        #region Public members

        /// <summary>
        /// Value of the name of the new interface 3d
        /// </summary>
        public string Interface3dName;

        /// <summary>
        /// Value whether is created only one interface surface as the shared surface of two volumes
        /// </summary>
        public bool IsOneSharedSurface;

        /// <summary>
        /// Value string of the shared surface ID
        /// </summary>
        public string SharedSurfaceId;

        /// <summary>
        /// Value string of the first surface ID
        /// </summary>
        public string Surface1Id;

        /// <summary>
        /// Value string of the second surface ID
        /// </summary>
        public string Surface2Id;

        #endregion

        #region Non-public constructors

        /// <summary>
        /// Constructor assigning values from the arguments and initializing names and prompts
        /// </summary>
        private Interfaces3dCreateCommand() : base("Interface 3d created")
        {
            _startInformation = "Start creating interface 3d...";

            Interface3dName = null;
            IsOneSharedSurface = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Command execution
        /// </summary>
        /// <param name="parameter">Executive parameter</param>
        protected override void DoExecute(Object parameter)
        {
            // interactive command execution
            if (parameter == null)
            {
                startInteraction();
            }
            // executions from the command lines
            else if (parameter is String)
            {
                processCommandLine(parameter as String);
            }
            // executions from the scripts
            else if (parameter is Tuple<String, List<GmSurface>>)
            {
                processScript(parameter);
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        /// <summary>
        /// Reaction on changes in the selected entities
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();
            if (DontReactOnSelectionChange) return;

            processSurfaces(DataCenter.Instance.SelectedGmSurfaces);
        }

        /// <summary>
        /// Create interface 3d from the selected surfaces
        /// </summary>
        /// <param name="name">Name of the created interface 3d</param>
        /// <returns>bool value whether command is successfully performed</returns>
        private Boolean createInterface3d(GmSurface surface1, GmSurface surface2, CommandStamp stamp, String name)
        {
            // log creating of interface 3d to ccMessages
            CALMENO.GeometryLibrary.CcMessageLog.Active = true;
            CALMENO.GeometryLibrary.CcInterface3d ccInterface3d = null;
            if (surface2 is null)
            {
                // Surfaces are saved under the stamp before the modeller changes them, so undo of
                // this stamp can restore their previous state.
                DataCenter.Instance.GmSurfaces.Save(surface1, stamp, true);
                ccInterface3d = CALMENO.GeometryLibrary.CcInterface3d.Create(surface1.CcSurface);
            }
            else
            {
                DataCenter.Instance.GmSurfaces.Save(surface1, stamp, true);
                DataCenter.Instance.GmSurfaces.Save(surface2, stamp, true);
                ccInterface3d = CALMENO.GeometryLibrary.CcInterface3d.Create(surface1.CcSurface, surface2.CcSurface);
            }
            CALMENO.GeometryLibrary.CcMessageLog.Active = false;
            // show errors got in geometrical modeler
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                return false;
            }

            // Creation reached here only when the geometric modeller logged no errors, so
            // ccInterface3d is taken as a valid result.
            GmInterface3d newInterface3d = new GmInterface3d(ccInterface3d, name, true, stamp, true);

            List<GmObject> modifications = null;
            List<GmObject> unmodifications;
            List<GmObject> deletions;
            String modificationResult;
            // MakeExtrudable runs on the new interface alone; any modification it reports means
            // the interface cannot be added as created, so creation is rejected rather than
            // letting the topology change.
            TopologyModifier.MakeExtrudable(null, new GmInterface3d[] { newInterface3d }, stamp,
                out deletions, out modifications, out unmodifications, out modificationResult);
            if (modifications.Count > 0)
            {
                MessageLoggingCenter.Instance.ErrorMessage("Unable to create an interface 3d.", modificationResult, !ActiveState.Scripting, null);
                // The interface constructor may already have linked the surfaces to it, so the
                // parent link is cleared on both surfaces before giving up; surface2 is null in
                // the shared-surface case.
                surface1.SetParentInterface(null, false, null);
                surface2?.SetParentInterface(null, false, null);
                return false;
            }

            // The collection records the addition for undo only when a stamp exists.
            DataCenter.Instance.GmInterfaces3d.Add(newInterface3d, stamp != null, stamp);

            // Surface order is kept as given, so the recorded script recreates the interface with
            // the same first and second surface.
            GmSurface[] selectedSurfaces = surface2 != null ? new GmSurface[] { surface1, surface2 } : new GmSurface[] { surface1 };
            // The script is recorded after a successful add only, so failed attempts never reach
            // the script history.
            String script = ToScript(new Tuple<String, GmSurface[]>(newInterface3d.Name, selectedSurfaces));
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // Success messages are suppressed while a script runs, so batch execution does not
            // flood the user.
            if (!ActiveState.Scripting)
                RegularMessages.SuccEntityWasAdded(newInterface3d.ToString());

            return true;
        }

        /// <summary>
        /// Apply command and set values
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            // A new stamp per apply keeps each created interface a separate undo step.
            NewStamp();

            GmSurface surface1;
            GmSurface surface2;
            if (IsOneSharedSurface)
            {
                // An id that does not parse or does not match an existing surface ends Apply
                // silently and leaves the entered values in place.
                if (ParserHelper.TryParse(SharedSurfaceId, out Int32 surfaceId1) &&
                    FindHelper.TryFindEntity(surfaceId1, DataCenter.Instance.GmSurfaces, out GmSurface tmpSurface1))
                {
                    surface1 = tmpSurface1;
                    surface2 = null;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (ParserHelper.TryParse(Surface1Id, out Int32 surfaceId1) &&
                    ParserHelper.TryParse(Surface2Id, out Int32 surfaceId2) &&
                    FindHelper.TryFindEntity(surfaceId1, DataCenter.Instance.GmSurfaces, out GmSurface tmpSurface1) &&
                    FindHelper.TryFindEntity(surfaceId2, DataCenter.Instance.GmSurfaces, out GmSurface tmpSurface2))
                {
                    surface1 = tmpSurface1;
                    surface2 = tmpSurface2;
                }
                else
                {
                    return;
                }
            }

            // Undo registration, reset and redraw happen only on success, so a failed creation
            // leaves no undo entry.
            if (createInterface3d(surface1, surface2, Stamp, Interface3dName))
            {
                SendUndoAdded(this);
                // Values are cleared after success, so the next selection starts empty instead of
                // reusing the previous ids.
                resetValues();
                RaiseWasApplied();
                RaiseUnmarkedAll();
                RaiseForceToRedraw();
            }
        }

        /// <summary>
        /// Escape from the command
        /// </summary>
        public override void Escape()
        {
            // With nothing selected, Escape leaves the command; otherwise the first Escape only
            // clears the selection.
            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
            {
                Exit();
                return;
            }

            // Unmarking would otherwise fire ReactOnSelectionChange and overwrite the ids with an
            // empty selection.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Exit from the command
        /// </summary>
        public override void Exit()
        {
            Interface3dName = null;

            base.Exit();
        }

        /// <summary>
        /// Command execution
        /// </summary>
        /// <param name="parameter">Executive parameter</param>
        protected override void processScript<T>(T parameter)
        {
            Tuple<String, List<GmSurface>> prs = parameter as Tuple<String, List<GmSurface>>;

            String name;
            GmSurface surface1;
            GmSurface surface2;
            // TryParseScript guarantees one or two surfaces; a single surface means the
            // shared-surface form.
            if (prs.Item2.Count == 1)
            {
                name = prs.Item1;
                surface1 = prs.Item2[0];
                surface2 = null;
            }
            else
            {
                name = prs.Item1;
                surface1 = prs.Item2[0];
                surface2 = prs.Item2[1];
            }

            // Any null surface comes from the script arguments themselves; both null means nothing
            // to create.
            if (surface1 is null && surface2 is null) return;
            // Script execution uses the stamp shared by the whole script, so the script is undone
            // as one unit.
            createInterface3d(surface1, surface2, ActiveState.StampOfScriptExecuteCommand, name);
            RaiseForceToRedraw();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Start interaction and show initial messages
        /// </summary>
        protected override void startInteraction()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            // start interactivity with specific selection entities
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            // The selection limit follows the mode: one surface for a shared interface, two for a
            // pair.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = IsOneSharedSurface ? 1 : 2;
            ActiveState.SelectPredicate = GmObjectConstants.Interface3d_CreatePredicate;
            ActiveState.CursorInteracting = true;

            // show info in geometry interaction prompt panel
            ShowPrompt(_selectSurfacesPrompt);

            // show anchorable window of command settings
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces3dCreate);

            // show created interfaces in collection panel
            PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmInterface3d);

            // initialize
            resetValues();
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Process command lines
        /// </summary>
        /// <param name="text">Content of the command line to process</param>
        protected override void processCommandLine(String text)
        {
            // Ids are resolved to existing surfaces first; unknown or malformed ids are reported
            // and nothing changes.
            if(ParserHelper.TryParseArraySeparatedByComma(text, out Int32[] surfaceIds, (MessageDisplayType.MLCenter | MessageDisplayType.Box)) &&
               FindHelper.TryFindEntities(surfaceIds, DataCenter.Instance.GmSurfaces, out List<GmSurface> surfaces, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
            {
                processSurfaces(surfaces);
            }
        }

        /// <summary>
        /// Performs the undo
        /// </summary>
        /// <param name="stamp">Undo stamp</param>
        public override void Undo(CommandStamp stamp)
        {
            // Points, curves, solids and layers are included besides surfaces and interfaces,
            // since creation and MakeExtrudable can touch any of them under the same stamp.
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Performs the redo
        /// </summary>
        /// <param name="stamp">Redo stamp</param>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<String, GmSurface[]>)
            {
                Tuple<String, GmSurface[]> prs = parameter as Tuple<String, GmSurface[]>;

                String name = prs.Item1;
                GmSurface[] surfaces = prs.Item2;

                String parametersString = null;
                // One surface is written as a plain id; two are written as a list, giving a form
                // like surfaces=[3,7], name.
                if (surfaces.Length == 1)
                {
                    parametersString = ConvertHelper.ToStringSeparatedByComma(new Object[] { surfaces[0].Id.ToString(), name },
                        new String[] { "surfaces", "name" });
                }
                else
                {
                    parametersString = ConvertHelper.ToStringSeparatedByComma(new Object[] { ConvertHelper.ToStringSeparatedByComma(surfaces.Select(s => s.Id).ToArray()), name },
                        new String[] { "surfaces", "name" }, new Boolean[] { true, false });
                }
                return ScriptManager.CreateScript(GetType().Name, parametersString);
            }
            throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
        }

        public Boolean TryParseScript(Object[] args, out object result)
        {
            result = null;

            // constraint for GmObjectType
            if (!GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Interface3d))
            {
                RegularMessages.ErrorNotSupportedTypeInSpace(GmObjectType.Interface3d, (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                return false;
            }

            // createInterface3d(IronPython.Runtime.List surfaceIds, String name)
            if (args.Length == 2)
            {
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out int[] surfaceIds, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    return false;
                if (!FindHelper.TryFindEntities(surfaceIds, DataCenter.Instance.GmSurfaces, out List<GmSurface> surfaces, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    return false;

                // Surface count is checked after resolving, so a one-element list selects the
                // shared-surface form and longer lists are refused.
                if (surfaces.Count < 1 || surfaces.Count > 2)
                {
                    RegularMessages.ErrorWrongNumberOfParameters(nameof(surfaces), surfaces.Count, 1, 2, (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                    return false;
                }

                // A null name argument stays null and is passed on as the interface name.
                String name = args[1]?.ToString();

                result = new Tuple<String, List<GmSurface>>(name, surfaces);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reset values and Data Context of the GUI
        /// </summary>
        private void resetValues()
        {
            SharedSurfaceId = null;
            Surface1Id = null;
            Surface2Id = null;
            Interface3dName = null;
        }

        /// <summary>
        /// Process selected surfaces for the creation of interface 3d
        /// </summary>
        /// <param name="surfaces">Collection of selected surfaces in preprocessor</param>
        private void processSurfaces(IEnumerable<GmSurface> surfaces)
        {
            // get the count of selected spline surfaces
            Int32 splineSurfacesCount = surfaces.Count();

            // In shared mode only the first selected surface is used; an empty selection clears
            // the id.
            if (IsOneSharedSurface)
            {
                SharedSurfaceId = splineSurfacesCount > 0 ? surfaces.ElementAt(0).Id.ToString() : null;
            }
            else
            {
                // With one surface selected it always becomes the first surface and the second is
                // cleared.
                if (splineSurfacesCount == 1)
                {
                    Surface1Id = surfaces.ElementAt(0).Id.ToString();
                    Surface2Id = null;
                }
                else if (splineSurfacesCount == 2)
                {
                    // ID surface1 or surface2 was set by a user, keep the value in the GUI element
                    GmSurface selectedSurface1 = null;
                    GmSurface selectedSurface2 = null;

                    if (!String.IsNullOrWhiteSpace(Surface1Id) &&
                        ParserHelper.TryParse(Surface1Id, out Int32 surfaceId1) &&
                        FindHelper.TryFindEntity(surfaceId1, DataCenter.Instance.GmSurfaces, out GmSurface s1) &&
                        s1.IsSelected)
                    {
                        selectedSurface1 = s1;
                    }

                    if (!String.IsNullOrWhiteSpace(Surface2Id) &&
                        ParserHelper.TryParse(Surface2Id, out Int32 surfaceId2) &&
                        FindHelper.TryFindEntity(surfaceId2, DataCenter.Instance.GmSurfaces, out GmSurface s2) &&
                        s2.IsSelected)
                    {
                        selectedSurface2 = s2;
                    }

                    // none of the ID surfaces was set by a user
                    // do not keep any value in the GUI
                    if (selectedSurface1 is null && selectedSurface2 is null)
                    {
                        // Neither id matched, so selection order decides: the first selected
                        // becomes surface 1, the second surface 2.
                        Surface1Id = surfaces.ElementAt(0).Id.ToString();
                        Surface2Id = surfaces.ElementAt(1).Id.ToString();
                    }
                    // ID surface1 wasn't set yet
                    // keep the value in the surface2 GUI element and bind the value to the surface1 element
                    else if (selectedSurface1 is null)
                    {
                        // Surface 2 was kept, so surface 1 takes the other selected surface; for a
                        // selection of 5 and 8 with Surface2Id 5, Surface1Id becomes 8.
                        Surface1Id = surfaces.First(c => c != selectedSurface2).Id.ToString();
                    }
                    // ID surface2 wasn't set yet
                    // keep the value in the surface1 GUI element and bind the value to the surface2 element
                    else if (selectedSurface2 is null)
                    {
                        // Surface 1 was kept, so surface 2 takes the other selected surface; when
                        // both were kept, neither id changes.
                        Surface2Id = surfaces.First(c => c != selectedSurface1).Id.ToString();
                    }
                }
                else
                {
                    // Zero or more than two selected surfaces cannot form a pair, so both ids are
                    // cleared.
                    Surface1Id = null;
                    Surface2Id = null;
                }
            }

            // The event is raised in every case so the settings panel reflects the updated ids.
            RaiseGeometrySelectionWasChanged();
        }
        #endregion
    }
}
