/*
 * Connects the surface-trim dialog to the single shared SurfacesTrimCommand, which works in two
 * phases: first pick the one surface to trim, then pick the trim curves. The phase flags are read
 * from the command's Phase. The surface id is the first globally selected surface, and it is
 * stored on the command as SubjectSurface. Curve texts come from the global curve selection, with
 * highlighted curves listed as complemented. The event handlers refresh only the texts that apply
 * to the current phase. OK, Apply and Cancel follow the same Apply/Exit pattern as the other
 * command dialogs, and Dispose unsubscribes the static events.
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
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class SurfacesTrimCSViewModel : PreDialogViewModel
    {
		#region Fields
		/// <summary>
		/// Taken from SurfacesTrimCommand.Instance; the subject surface and Phase live on that
		/// shared object.
		/// </summary>
		private SurfacesTrimCommand _cadCommand;
        #endregion

        #region Constructors
        public SurfacesTrimCSViewModel() : base()
        {
            _cadCommand = SurfacesTrimCommand.Instance;

            InteractiveCommand.GeometrySelectionWasChanged += SurfacesTrimCommand_GeometrySelectionWasChanged;
            SurfacesTrimCommand.SurfaceSelectingWasStarted += SurfacesTrimCommand_SurfaceSelectingWasStarted;
            SurfacesTrimCommand.CurvesSelectingWasStarted += SurfacesTrimCommand_CurvesSelectingWasStarted;
            InteractiveCommand.WasEscaped += SurfacesTrimCommand_WasEscaped;
            InteractiveCommand.WasApplied += SurfacesTrimCommand_WasApplied;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Escape and Apply refresh the same set of properties: the surface id and every curve text
        /// and count.
        /// </summary>
        private void SurfacesTrimCommand_WasEscaped(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => SelectedSurface);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurveIds);
        }
        private void SurfacesTrimCommand_WasApplied(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => SelectedSurface);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurveIds);
        }
        /// <summary>
        /// CanSelectTrimCurves is always re-read. In the surface phase only the surface id can
        /// change; otherwise the four curve properties are refreshed.
        /// </summary>
        private void SurfacesTrimCommand_GeometrySelectionWasChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => CanSelectTrimCurves);
            if (IsSelectingSubjectSurface)
                RaisePropertyChanged(() => SelectedSurface);
            else {
                RaisePropertyChanged(() => SelectedCurveIds);
                RaisePropertyChanged(() => SelectedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurveIds);
            }
        }
        /// <summary>
        /// Entering the curve phase flips both flags and refreshes the surface text.
        /// </summary>
        private void SurfacesTrimCommand_CurvesSelectingWasStarted()
        {
            RaisePropertyChanged(() => IsSelectingCurves);
            RaisePropertyChanged(() => IsSelectingSubjectSurface);
            RaisePropertyChanged(() => SelectedSurface);
        }
        /// <summary>
        /// Entering the surface phase flips both flags and refreshes the selected-curve texts.
        /// </summary>
        private void SurfacesTrimCommand_SurfaceSelectingWasStarted()
        {
            RaisePropertyChanged(() => IsSelectingCurves);
            RaisePropertyChanged(() => IsSelectingSubjectSurface);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => SelectedCurveIds);
        }
        #endregion

        #region Command Executes
        /// <summary>
        /// Apply runs before Exit, and the base handler runs last.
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
        /// Fixed, numbered captions for the two steps.
        /// </summary>
        public string SelectSurfaceLabel
        {
            get { return "1. Surface to be trimmed"; }
        }
        public string SelectCurvesLabel
        {
            get { return "2. Trim curves"; }
        }
        /// <summary>
        /// Writing false is ignored; only setting one flag to true moves the phase, and then both
        /// flags are raised.
        /// </summary>
        public bool IsSelectingSubjectSurface
        {
            get { return _cadCommand.Phase == SurfacesTrimPhases.SelectingSubjectSurface; }
            set
            {
                if (value == true) {
                    _cadCommand.StartSelectingSubjectSurface();

                    RaisePropertyChanged(() => IsSelectingSubjectSurface);
                    RaisePropertyChanged(() => IsSelectingCurves);
                }
            }
        }
        public bool IsSelectingCurves
        {
            get { return _cadCommand.Phase == SurfacesTrimPhases.SelectingTrimCurves; }
            set
            {
                if (value == true) {
                    _cadCommand.StartSelectingCurves();

                    RaisePropertyChanged(() => IsSelectingSubjectSurface);
                    RaisePropertyChanged(() => IsSelectingCurves);
                }
            }
        }
        /// <summary>
        /// Null when no surface is selected, because of FirstOrDefault and the null-conditional.
        /// The setter parses the id and looks it up among all surfaces, showing a message box when
        /// either step fails.
        /// </summary>
        public string SelectedSurface
        {
            get { return DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault()?.Id.ToString(); }
            set
            {
                if (!ParserHelper.TryParse(value, out int idToSelect, MessageDisplayType.Box, true))
                    return;

                if (!FindHelper.TryFindEntity(idToSelect, DataCenter.Instance.GmSurfaces, out GmSurface surfaceToSelect, MessageDisplayType.Box, false))
                    return;

                // Every surface in the model is unselected, not only the selected ones, so exactly
                // one surface ends up selected. For example, with surfaces 4 and 9 selected,
                // typing "4" leaves only 4 selected.
                foreach (GmSurface surface in DataCenter.Instance.GmSurfaces)
                    surface.Unselect();
                surfaceToSelect.Select();
                _cadCommand.SubjectSurface = surfaceToSelect;

                // Storing a subject surface makes CanSelectTrimCurves true, so it is raised here.
                RaisePropertyChanged(() => CanSelectTrimCurves);
                RaisePropertyChanged(() => SelectedSurface);
            }
        }
        /// <summary>
        /// Counts the current curve selection; with three curves selected it reads "Selected curves
        /// (3):".
        /// </summary>
        public string SelectedCurvesLabel
        {
            get { return $"Selected curves ({DataCenter.Instance.SelectedGmCurves.Count()}):"; }
        }
        public string SelectedCurveIds
        {
            get { return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Curve); }
            set
            {
                // The flag is held while the old curves are unselected and the typed ids are
                // selected, so the command ignores those changes.
                _cadCommand.DontReactOnSelectionChange = true;
                foreach (var prevCurve in DataCenter.Instance.SelectedGmCurves.ToArray())
                    prevCurve.Unselect();

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Curve, value);

                _cadCommand.DontReactOnSelectionChange = false;
                // Runs after the flag is cleared and before the redraw, so the complemented texts
                // raised below are read after it has run.
                TopologySelector.SelectAndHighlightCurvesLoop(null, false);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(() => SelectedCurveIds);
                RaisePropertyChanged(() => SelectedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurveIds);
            }
        }
        /// <summary>
        /// Counts highlighted curves across all model curves, which is the same set that
        /// ComplementedCurveIds lists.
        /// </summary>
        public string ComplementedCurvesLabel
        {
            get { return $"Complemented curves ({DataCenter.Instance.GmCurves.Where(s => s.IsHighlighted).Count()}):"; }
        }
        public string ComplementedCurveIds
        {
            get { return ActiveCommandSettingsViewModel.GetIdsFromHighlightedEntitiesAsText(GmObjectType.Curve); }
        }
        /// <summary>
        /// True once a subject surface is stored; this gates the second step.
        /// </summary>
        public bool CanSelectTrimCurves
        {
            get { return _cadCommand.SubjectSurface != null; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Removes the five handlers added in the constructor before calling the base Dispose.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= SurfacesTrimCommand_GeometrySelectionWasChanged;
            SurfacesTrimCommand.SurfaceSelectingWasStarted -= SurfacesTrimCommand_SurfaceSelectingWasStarted;
            SurfacesTrimCommand.CurvesSelectingWasStarted -= SurfacesTrimCommand_CurvesSelectingWasStarted;
            InteractiveCommand.WasApplied -= SurfacesTrimCommand_WasApplied;
            InteractiveCommand.WasEscaped -= SurfacesTrimCommand_WasEscaped;

            base.Dispose(dispose);
        }
        #endregion
    }
}
