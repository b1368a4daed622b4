/*
 * Backs the dialog for building solids from surfaces, and every setting it exposes is read from
 * and written to the shared SolidsBySurfacesCreateCommand instance, so the settings live in the
 * command and not in the view model. Setters that change how solids are found store the value in
 * the command, ask it to recompute, redraw all viewports and raise notifications for the lists and
 * labels that depend on it. Selected surfaces are read from DataCenter's selection and shown as id
 * text, and complemented surfaces are read from its highlighted surfaces. Handlers on
 * InteractiveCommand events refresh the bound properties after picks, applies and escapes; they
 * are attached in the constructor and removed in Dispose.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UserInterface;
using System.Windows.Forms;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class SolidsBySurfacesCreateCSViewModel : PreDialogViewModel
    {
        #region Constructors

        /// <summary>
        /// Takes the command's single instance, so view models created one after another see the
        /// same settings. The three subscriptions made here are undone only in Dispose.
        /// </summary>
        public SolidsBySurfacesCreateCSViewModel()
        {
            _cadCommand = SolidsBySurfacesCreateCommand.Instance;
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            InteractiveCommand.WasEscaped += CADCommand_WasEscaped;
        }
        /// <summary>
        /// A change of selection in the viewports means the id lists, their count labels and the
        /// number of solids the command would create must be re-read.
        /// </summary>
        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedSurfaceIds", true);
            RaisePropertyChanged("ComplementedSurfaceIds", true);
            RaisePropertyChanged("ComplementedSurfacesLabel", true);
            RaisePropertyChanged("SelectedSurfacesLabel", true);
            RaisePropertyChanged("NewAutoSolidsCount", true);
        }
        /// <summary>
        /// After Apply the command's name may differ, so SolidName is refreshed along with the same
        /// selection-dependent properties as on a pick.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            RaisePropertyChanged("SolidName", true);
            RaisePropertyChanged("SelectedSurfaceIds", true);
            RaisePropertyChanged("ComplementedSurfaceIds", true);
            RaisePropertyChanged("ComplementedSurfacesLabel", true);
            RaisePropertyChanged("SelectedSurfacesLabel", true);
            RaisePropertyChanged("NewAutoSolidsCount", true);
        }
        /// <summary>
        /// Refreshes the same selection-dependent properties as a pick and leaves SolidName alone.
        /// </summary>
        private void CADCommand_WasEscaped(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedSurfaceIds", true);
            RaisePropertyChanged("ComplementedSurfaceIds", true);
            RaisePropertyChanged("ComplementedSurfacesLabel", true);
            RaisePropertyChanged("SelectedSurfacesLabel", true);
            RaisePropertyChanged("NewAutoSolidsCount", true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting the current value again does nothing, which skips the recompute and the redraw.
        /// A new value is stored first so that ReactOnSelectionChange works with it.
        /// </summary>
        public int MaxFacesCountOfAutoSolid
        {
            get
            {
                return _cadCommand.MaxFacesCountOfAutoSolid;
            }
            set
            {
                if (_cadCommand.MaxFacesCountOfAutoSolid != value)
                {
                    _cadCommand.MaxFacesCountOfAutoSolid = value;
                    _cadCommand.ReactOnSelectionChange();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => MaxFacesCountOfAutoSolid);
                }
            }
        }

        /// <summary>
        /// After the command recomputes, the selected and complemented lists and labels are
        /// re-raised so the panel reads them again.
        /// </summary>
        public bool MoreSolidsAtOnce
        {
            get
            {
                return _cadCommand.MoreSolidsAtOnce;
            }
            set
            {
                if (_cadCommand.MoreSolidsAtOnce != value)
                {
                    _cadCommand.MoreSolidsAtOnce = value;
                    _cadCommand.ReactOnSelectionChange();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => SelectedSurfaceIds);
                    RaisePropertyChanged(() => SelectedSurfacesLabel);
                    RaisePropertyChanged(() => ComplementedSurfaceIds);
                    RaisePropertyChanged(() => ComplementedSurfacesLabel);
                    RaisePropertyChanged(() => MoreSolidsAtOnce);
                }
            }
        }
        /// <summary>
        /// Read-only. It is refreshed by the event handlers, and no setter here raises it.
        /// </summary>
        public int NewAutoSolidsCount
        {
            get
            {
                return _cadCommand.NewAutoSolidsCount;
            }
        }

        /// <summary>
        /// Unlike the other setters, this one only stores the name; no recompute or redraw follows.
        /// </summary>
        public string SolidName
        {
            get
            {
                return _cadCommand.SolidName;
            }
            set
            {
                if (_cadCommand.SolidName != value)
                {
                    _cadCommand.SolidName = value;
                    RaisePropertyChanged(() => SolidName);
                }
            }
        }

        /// <summary>
        /// The getter formats the ids of the surfaces selected in DataCenter. The setter replaces
        /// the whole selection with the surfaces named in the typed text.
        /// </summary>
        public string SelectedSurfaceIds
        {
            get
            {
                return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Surface);
            }
            set
            {
                // The flag is set for the unselect and reselect steps and cleared right after
                // them, so the command is told to hold off while the selection passes through
                // intermediate states.
                _cadCommand.DontReactOnSelectionChange = true;
                // ToArray copies the selected surfaces first, so the sequence is not changed by
                // Unselect while it is being enumerated.
                foreach (GmSurface gmSurface in DataCenter.Instance.SelectedGmSurfaces.ToArray())
                {
                    gmSurface.Unselect();
                }
                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Surface, value);
                _cadCommand.DontReactOnSelectionChange = false;
                // Only the complement is recalculated here, whereas the curves dialog makes the
                // command react to the whole selection.
                _cadCommand.UpdateComplementedSurfaces();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
                RaisePropertyChanged(() => SelectedSurfacesLabel);
                RaisePropertyChanged(() => SelectedSurfaceIds);
                RaisePropertyChanged(() => ComplementedSurfaceIds);
                RaisePropertyChanged(() => ComplementedSurfacesLabel);
            }
        }

        /// <summary>
        /// Counts on every read; for example, three selected surfaces give "Selected surfaces
        /// (3):".
        /// </summary>
        public string SelectedSurfacesLabel
        {
            get
            {
                return string.Format("Selected surfaces ({0}):", DataCenter.Instance.SelectedGmSurfaces.Count());
            }
        }

        /// <summary>
        /// Complemented surfaces are the highlighted ones, so the count comes from
        /// HighlightedGmSurfaces.
        /// </summary>
        public string ComplementedSurfacesLabel
        {
            get
            {
                return string.Format("Complemented surfaces ({0}):", DataCenter.Instance.HighlightedGmSurfaces.Count());
            }
        }

        public string ComplementedSurfaceIds
        {
            get
            {
                return ActiveCommandSettingsViewModel.GetIdsFromHighlightedEntitiesAsText(GmObjectType.Surface);
            }
        }

        /// <summary>
        /// Switching complementing makes the command recalculate the highlighted surfaces before
        /// their label and id list are re-raised.
        /// </summary>
        public bool ComplementSurfaces
        {
            set
            {
                if (_cadCommand.ComplementSurfaces != value)
                {
                    _cadCommand.ComplementSurfaces = value;
                    _cadCommand.UpdateComplementedSurfaces();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => ComplementedSurfacesLabel);
                    RaisePropertyChanged(() => ComplementedSurfaceIds);
                    RaisePropertyChanged(() => ComplementSurfaces);
                }
            }
            get
            {
                return _cadCommand.ComplementSurfaces;
            }
        }
        #endregion


        #region Protected methods

        /// <summary>
        /// Apply comes before Exit so that the solids are created before the command ends, and
        /// base.OKExecute runs last.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }
        /// <summary>
        /// Creates solids but does not call Exit, so the command stays active for further use.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }
        /// <summary>
        /// Ends the command without calling Apply, so nothing is created.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// The handlers are removed before base disposal; otherwise the events would keep calling
        /// into a disposed view model.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            InteractiveCommand.WasEscaped -= CADCommand_WasEscaped;
            base.Dispose(dispose);
        }

        #endregion


        #region Private fields

        /// <summary>
        /// The shared command assigned in the constructor, which every property below reads and
        /// writes.
        /// </summary>
        private SolidsBySurfacesCreateCommand _cadCommand;

        #endregion
    }
}
