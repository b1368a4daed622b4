/*
 * Connects the hole-in-solid dialog to the single shared HoleInSolidCreateCommand. The view model
 * keeps no selection of its own: its phase toggles and id text boxes read from and write to the
 * command, and command and selection events tell the view to read those properties again. The
 * three IsSelecting flags all come from one Phase value, so changing the phase changes all three
 * at once. Id setters parse the text, look the entities up in DataCenter, swap which geometry is
 * selected and redraw the viewports, with DontReactOnSelectionChange raised during the swap. The
 * constructor subscribes to static events and Dispose removes those subscriptions.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class HoleInSolidCreateCSViewModel : PreDialogViewModel
    {
		#region Fields
		/// <summary>
		/// Taken from HoleInSolidCreateCommand.Instance, so every dialog instance works on the same
		/// command object and its Phase, SubjectSolid and HoleSolids.
		/// </summary>
		private HoleInSolidCreateCommand _cadCommand;
        #endregion

        #region Constructors
        public HoleInSolidCreateCSViewModel() : base()
        {
            _cadCommand = HoleInSolidCreateCommand.Instance;

            // These events are static, so each subscription keeps this instance referenced until
            // Dispose removes it.
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            HoleInSolidCreateCommand.SelectingSolidStarted += HoleInSolidCreateCommand_SelectingSolidStarted;
            HoleInSolidCreateCommand.SelectingSurfacesStarted += HoleInSolidCreateCommand_SelectingSurfacesStarted;
            HoleInSolidCreateCommand.SelectingHoleSolidsStarted += HoleInSolidCreateCommand_SelectingHoleSolidsStarted;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// A selection change can affect any of the id texts, so all four are read again; the phase
        /// flags are left alone here.
        /// </summary>
        private void CADCommand_GeometrySelectionWasChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => SelectedSolidId);
            RaisePropertyChanged(() => SelectedHoleSolidIds);
            RaisePropertyChanged(() => SelectedSurfaceIds);
            RaisePropertyChanged(() => ComplementedSurfaceIds);
        }
        /// <summary>
        /// After Apply the ids, the complemented surfaces and all three phase flags are read again
        /// from the command.
        /// </summary>
        private void CADCommand_WasApplied(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => SelectedSolidId);
            RaisePropertyChanged(() => SelectedSurfaceIds);
            RaisePropertyChanged(() => ComplementedSurfaceIds);
            RaisePropertyChanged(() => IsSelectingSolid);
            RaisePropertyChanged(() => IsSelectingHoleSolids);
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
        }
        /// <summary>
        /// The three phase-start handlers are identical, because moving to any phase changes the
        /// value of all three flags.
        /// </summary>
        private void HoleInSolidCreateCommand_SelectingSurfacesStarted()
        {
            RaisePropertyChanged(() => IsSelectingSolid);
            RaisePropertyChanged(() => IsSelectingHoleSolids);
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
        }
        private void HoleInSolidCreateCommand_SelectingSolidStarted()
        {
            RaisePropertyChanged(() => IsSelectingSolid);
            RaisePropertyChanged(() => IsSelectingHoleSolids);
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
        }
        private void HoleInSolidCreateCommand_SelectingHoleSolidsStarted()
        {
            RaisePropertyChanged(() => IsSelectingSolid);
            RaisePropertyChanged(() => IsSelectingHoleSolids);
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
        }
        #endregion

        #region Command Executes
        /// <summary>
        /// Apply runs while the command still holds the current selection, then Exit ends the
        /// command, and the base handler runs last.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }
        #endregion

        #region Properties
        /// <summary>
        /// True only in the SelectingSubjectSolid phase. Writing false does nothing, so clearing a
        /// toggle never changes phase; the phase moves only when some flag is set to true.
        /// </summary>
        public bool IsSelectingSolid
        {
            get { return _cadCommand.Phase == HoleInSolidPhases.SelectingSubjectSolid; }
            set
            {
                if (value == true) {
                    _cadCommand.StartSelectingSubjectSolid();

                    // One Phase change alters all three getters, so all three are raised no matter
                    // which flag was set.
                    RaisePropertyChanged(() => IsSelectingHoleSolids);
                    RaisePropertyChanged(() => IsSelectingSolid);
                    RaisePropertyChanged(() => IsSelectingHoleSurfaces);
                }
            }
        }
        public bool IsSelectingHoleSolids
        {
            get { return _cadCommand.Phase == HoleInSolidPhases.SelectingHoleSolids; }
            set
            {
                if (value == true) {
                    _cadCommand.StartSelectingHoleSolids();

                    RaisePropertyChanged(() => IsSelectingHoleSolids);
                    RaisePropertyChanged(() => IsSelectingSolid);
                    RaisePropertyChanged(() => IsSelectingHoleSurfaces);
                }
            }
        }
        public bool IsSelectingHoleSurfaces
        {
            get { return _cadCommand.Phase == HoleInSolidPhases.SelectingHoleSurfaces; }
            set
            {
                if (value == true) {
                    _cadCommand.StartSelectingHoleSurfaces();

                    RaisePropertyChanged(() => IsSelectingHoleSolids);
                    RaisePropertyChanged(() => IsSelectingSolid);
                    RaisePropertyChanged(() => IsSelectingHoleSurfaces);
                }
            }
        }
        /// <summary>
        /// Empty when no subject solid is stored. Otherwise the setter replaces the subject solid
        /// with the solid whose id was typed.
        /// </summary>
        public string SelectedSolidId
        {
            get { return _cadCommand.SubjectSolid == null ? string.Empty : _cadCommand.SubjectSolid.Id.ToString(); }
            set
            {
                // The flag is set before any Select or Unselect call, so the command ignores the
                // selection events those calls raise. Every early return clears it first, because
                // otherwise the command would stay deaf to later selection changes.
                _cadCommand.DontReactOnSelectionChange = true;
                // Text that is not an integer shows a message box and leaves the current subject
                // solid in place.
                if (!ParserHelper.TryParse(value, out int idToSelect, MessageDisplayType.Box, true)) {
                    _cadCommand.DontReactOnSelectionChange = false;
                    return;
                }

                // An id that is not among DataCenter's solids also returns without touching the
                // selection.
                if (!FindHelper.TryFindEntity(idToSelect, DataCenter.Instance.GmSolids, out GmSolid solidToSelect, MessageDisplayType.MLCenter, false)) {
                    _cadCommand.DontReactOnSelectionChange = false;
                    return;
                }

                // The old subject is unselected first; the null-conditional skips this step when
                // there is none.
                _cadCommand.SubjectSolid?.Unselect();
                solidToSelect.Select();
                _cadCommand.SubjectSolid = solidToSelect;
                _cadCommand.DontReactOnSelectionChange = false;
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(() => SelectedSolidId);
            }
        }
        /// <summary>
        /// The getter joins the hole solid ids with commas and returns empty for an empty list. The
        /// setter is all-or-nothing: a parse failure or any id that is not found leaves the old
        /// hole solids selected.
        /// </summary>
        public string SelectedHoleSolidIds
        {
            get { return _cadCommand.HoleSolids.Count > 0 ? _cadCommand.HoleSolids.Select(h => h.Id).ToArray().ToStringSeparatedByComma() : string.Empty; }
            set
            {
                _cadCommand.DontReactOnSelectionChange = true;
                if (!ParserHelper.TryParseArraySeparatedByComma(value, out int[] idsToSelect, MessageDisplayType.Box)) {
                    _cadCommand.DontReactOnSelectionChange = false;
                    return;
                }

                if (!FindHelper.TryFindEntities(idsToSelect, DataCenter.Instance.GmSolids, out List<GmSolid> solidsToSelect, MessageDisplayType.MLCenter)) {
                    _cadCommand.DontReactOnSelectionChange = false;
                    return;
                }

                // The old list is unselected before it is replaced, so solids dropped from the
                // list lose their selection. Solids kept in both lists are unselected and then
                // selected again.
                foreach (GmSolid solid in _cadCommand.HoleSolids)
                    solid.Unselect();
                _cadCommand.HoleSolids = solidsToSelect;
                foreach (GmSolid solid in _cadCommand.HoleSolids)
                    solid.Select();

                _cadCommand.DontReactOnSelectionChange = false;
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(() => SelectedHoleSolidIds);
            }
        }
        /// <summary>
        /// Read from the global surface selection rather than from a command field. The setter
        /// clears every selected surface and then selects the ids in the text.
        /// </summary>
        public string SelectedSurfaceIds
        {
            get { return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Surface); }
            set
            {
                _cadCommand.DontReactOnSelectionChange = true;
                // The loop runs over an array copy, so Unselect can change the live selection
                // without disturbing the loop.
                foreach (var prevSurface in DataCenter.Instance.SelectedGmSurfaces.ToArray())
                    prevSurface.Unselect();

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Surface, value);

                // The flag is cleared before UpdateComplementedSurfaces, and
                // ComplementedSurfaceIds is raised after it, so the complemented text reflects the
                // new surface selection.
                _cadCommand.DontReactOnSelectionChange = false;
                _cadCommand.UpdateComplementedSurfaces();
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(() => SelectedSurfaceIds);
                RaisePropertyChanged(() => ComplementedSurfaceIds);
            }
        }
        /// <summary>
        /// Read-only: the ids of the highlighted surfaces. It is refreshed after surface edits and
        /// after selection changes.
        /// </summary>
        public string ComplementedSurfaceIds
        {
            get { return ActiveCommandSettingsViewModel.GetIdsFromHighlightedEntitiesAsText(GmObjectType.Surface); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Removes exactly the five handlers added in the constructor before calling the base
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            HoleInSolidCreateCommand.SelectingSolidStarted -= HoleInSolidCreateCommand_SelectingSolidStarted;
            HoleInSolidCreateCommand.SelectingSurfacesStarted -= HoleInSolidCreateCommand_SelectingSurfacesStarted;
            HoleInSolidCreateCommand.SelectingHoleSolidsStarted -= HoleInSolidCreateCommand_SelectingHoleSolidsStarted;

            base.Dispose(dispose);
        }
        #endregion
    }
}
