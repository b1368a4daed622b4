/*
 * View model for a dialog that cuts holes in a surface, reflecting the state of the shared
 * SurfacesHoleCommand as bindable properties and pushing typed ids back into it. The constructor
 * subscribes to static events of InteractiveCommand and SurfacesHoleCommand, and Dispose removes
 * them; each handler only raises change notifications, so bindings re-read getters that compute
 * everything live from the command and DataCenter. The three IsSelecting setters switch the
 * command's phase, while OK, Apply and Cancel map onto the command's Apply and Exit. The id
 * setters parse text, look up entities and change the selection, and the two list setters silence
 * the command's selection reaction while they do so.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class SurfacesHoleCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Shared singleton instance; this view model keeps no selection state of its own, so every
        /// getter reads through this field.
        /// </summary>
        private SurfacesHoleCommand _cadCommand;

        /// <summary>
        /// The events are static, so the handlers keep this instance reachable until Dispose
        /// unsubscribes them.
        /// </summary>
        public SurfacesHoleCSViewModel() : base()
        {
            _cadCommand = SurfacesHoleCommand.Instance;

            InteractiveCommand.GeometrySelectionWasChanged += SurfacesHoleCommand_GeometrySelectionWasChanged;
            SurfacesHoleCommand.SurfaceSelectingWasStarted += SurfacesHoleCommand_SurfaceSelectingWasStarted;
            SurfacesHoleCommand.CurvesSelectingWasStarted += SurfacesHoleCommand_CurvesSelectingWasStarted;
            SurfacesHoleCommand.HoleSurfacesSelectingWasStarted += SurfacesHoleCommand_HoleSurfacesSelectingWasStarted;
            InteractiveCommand.WasApplied += SurfacesHoleCommand_WasApplied;
            InteractiveCommand.WasEscaped += SurfacesHoleCommand_WasEscaped;
        }

        /// <summary>
        /// The selections may differ after an escape, so every selection-derived text is re-read.
        /// </summary>
        private void SurfacesHoleCommand_WasEscaped(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => SelectedSurface);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurveIds);
            RaisePropertyChanged(() => SelectedHoleSurfaceIds);
            RaisePropertyChanged(() => SelectedHoleSurfacesLabel);
        }

        /// <summary>
        /// Same refresh as after an escape, because applying may change the command's selections.
        /// </summary>
        private void SurfacesHoleCommand_WasApplied(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => SelectedSurface);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurveIds);
            RaisePropertyChanged(() => SelectedHoleSurfaceIds);
            RaisePropertyChanged(() => SelectedHoleSurfacesLabel);
        }

        /// <summary>
        /// CanSelectHoles is refreshed too, since a selection change can set or clear the subject
        /// surface.
        /// </summary>
        private void SurfacesHoleCommand_GeometrySelectionWasChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => CanSelectHoles);
            RaisePropertyChanged(() => SelectedSurface);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurvesLabel);
            RaisePropertyChanged(() => ComplementedCurveIds);
            RaisePropertyChanged(() => SelectedHoleSurfaceIds);
            RaisePropertyChanged(() => SelectedHoleSurfacesLabel);
        }

        /// <summary>
        /// Only the phase flags and the subject are refreshed here; the curve and hole-surface
        /// texts are left as they were.
        /// </summary>
        private void SurfacesHoleCommand_CurvesSelectingWasStarted()
        {
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
            RaisePropertyChanged(() => IsSelectingCurves);
            RaisePropertyChanged(() => IsSelectingSubjectSurface);
            RaisePropertyChanged(() => SelectedSurface);
        }

        /// <summary>
        /// Unlike the other phase handlers, this one also refreshes CanSelectHoles and the curve
        /// texts.
        /// </summary>
        private void SurfacesHoleCommand_SurfaceSelectingWasStarted()
        {
            RaisePropertyChanged(() => CanSelectHoles);
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
            RaisePropertyChanged(() => IsSelectingCurves);
            RaisePropertyChanged(() => IsSelectingSubjectSurface);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedSurface);
        }

        private void SurfacesHoleCommand_HoleSurfacesSelectingWasStarted()
        {
            RaisePropertyChanged(() => IsSelectingHoleSurfaces);
            RaisePropertyChanged(() => IsSelectingCurves);
            RaisePropertyChanged(() => IsSelectingSubjectSurface);
            RaisePropertyChanged(() => SelectedHoleSurfacesLabel);
            RaisePropertyChanged(() => SelectedHoleSurfaceIds);
            RaisePropertyChanged(() => SelectedSurface);
        }

        /// <summary>
        /// Apply runs before Exit so the operation uses the current selections before the command
        /// ends.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();

            base.OKExecute();
        }

        /// <summary>
        /// Exit is not called, so the command stays active for a further operation.
        /// </summary>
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

        public string SelectSurfaceLabel { get => "1. Surface to be holed"; }

        public string SelectCurvesLabel { get => "2. Hole curves"; }

        /// <summary>
        /// Hole curves or surfaces can be picked only after a subject surface is set.
        /// </summary>
        public bool CanSelectHoles { get => _cadCommand.SubjectSurface != null; }

        /// <summary>
        /// For all three phase flags, assigning false does nothing; true switches the shared phase,
        /// so all three flags are renotified and the other two read false.
        /// </summary>
        public bool IsSelectingSubjectSurface
        {
            get => (_cadCommand.Phase == Enums.SurfacesHolePhases.SelectingSubjectSurface);

            set { if (value) { _cadCommand.StartSelectingSubjectSurface(); RaisePropertyChanged(() => IsSelectingHoleSurfaces); RaisePropertyChanged(() => IsSelectingSubjectSurface); RaisePropertyChanged(() => IsSelectingCurves); } }
        }

        public bool IsSelectingCurves
        {
            get => (_cadCommand.Phase == Enums.SurfacesHolePhases.SelectingHoleCurves);

            set { if (value) { _cadCommand.StartSelectingCurves(); RaisePropertyChanged(() => IsSelectingHoleSurfaces); RaisePropertyChanged(() => IsSelectingSubjectSurface); RaisePropertyChanged(() => IsSelectingCurves); } }
        }

        public bool IsSelectingHoleSurfaces
        {
            get => (_cadCommand.Phase == Enums.SurfacesHolePhases.SelectingHoleSurfaces);

            set { if (value) { _cadCommand.StartSelectingHoleSurfaces(); RaisePropertyChanged(() => IsSelectingHoleSurfaces); RaisePropertyChanged(() => IsSelectingSubjectSurface); RaisePropertyChanged(() => IsSelectingCurves); } }
        }

        /// <summary>
        /// Shows the subject's id, or an empty string when none is set.
        /// </summary>
        public string SelectedSurface
        {
            get => _cadCommand.SubjectSurface == null ? string.Empty : _cadCommand.SubjectSurface.Id.ToString();

            set
            {
                // Text that is not an integer, or an id with no matching surface, returns silently
                // and leaves the selection unchanged.
                if (!ParserHelper.TryParse<int>(value, out int id))
                    return;

                if (!FindHelper.TryFindEntity(id, DataCenter.Instance.GmSurfaces, out GmSurface surface))
                    return;

                // Every surface is unselected first, so only the typed one stays selected; for
                // example, typing 7 when surface 7 exists selects just that surface and makes it
                // the subject.
                foreach (GmSurface existingSurface in DataCenter.Instance.GmSurfaces)
                    existingSurface.Unselect();

                surface.Select();

                _cadCommand.SubjectSurface = surface;
                // As after a pick, the command moves on from the subject to the hole curves or
                // surfaces.
                _cadCommand.ReactOnSelectionChange();

                RaisePropertyChanged(() => SelectedSurface);
            }
        }
       
        /// <summary>
        /// For example, three hole surfaces give "Hole surfaces (3):".
        /// </summary>
        public string SelectedHoleSurfacesLabel
        {
            get => $"Hole surfaces ({_cadCommand.HoleSurfaces.Count}):";
        }

        public string SelectedHoleSurfaceIds
        {
            // The ids of the hole surfaces, such as 4 and 9, are turned into comma-separated text.
            get => _cadCommand.HoleSurfaces.Select(h => h.Id).ToArray().ToStringSeparatedByComma();

            set
            {
                // Unparsable text, or a failed lookup passed MessageDisplayType.Box, returns and
                // keeps the old hole surfaces.
                if (!ParserHelper.TryParseArraySeparatedByComma(value, out int[] ids))
                    return;

                if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out System.Collections.Generic.List<GmSurface> holeSurfaces, MessageDisplayType.Box))
                    return;

                // Stops the Select and Unselect calls below from setting off the command's
                // selection reaction halfway through the update; it is reset once HoleSurfaces is
                // replaced.
                _cadCommand.DontReactOnSelectionChange = true;

                // The old holes are unselected first so that surfaces dropped from the list lose
                // their selection, while kept ones are selected again by the next loop.
                foreach (GmSurface existingSurface in _cadCommand.HoleSurfaces)
                    existingSurface.Unselect();

                foreach (GmSurface existingSurface in holeSurfaces)
                    existingSurface.Select();

                _cadCommand.HoleSurfaces = holeSurfaces;

                _cadCommand.DontReactOnSelectionChange = false;

                RaisePropertyChanged(() => SelectedHoleSurfacesLabel);
                RaisePropertyChanged(() => SelectedHoleSurfaceIds);
            }
        }

        public string SelectedCurvesLabel
        {
            // Counts every selected curve in DataCenter, not a list held by the command.
            get => $"Selected curves ({DataCenter.Instance.SelectedGmCurves.Count()}):";
        }

        public string SelectedCurveIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Curve);

            set
            {
                _cadCommand.DontReactOnSelectionChange = true;

                // A snapshot is taken so that unselecting does not change the sequence being
                // iterated.
                foreach (GmCurve selectedCurve in DataCenter.Instance.SelectedGmCurves.ToArray())
                    selectedCurve.Unselect();

                // The typed ids are handed to the shared helper, which selects the matching
                // curves.
                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Curve, value);

                _cadCommand.DontReactOnSelectionChange = false;

                // Runs after the flag is cleared; the curve-loop step selects and highlights
                // curves, and the Complemented properties count those highlighted curves.
                TopologySelector.SelectAndHighlightCurvesLoop();

                // The viewports are redrawn so the new selection and highlighting show at once.
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(() => SelectedCurveIds);
                RaisePropertyChanged(() => SelectedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurveIds);
            }
        }

        public string ComplementedCurvesLabel
        {
            // Counts every highlighted curve in the model, as left by the curve-loop step in
            // SelectedCurveIds.
            get => $"Complemented curves ({DataCenter.Instance.GmCurves.Where(s => s.IsHighlighted).Count()}):";
        }

        /// <summary>
        /// Read-only, because the highlighted curves come from the selection and are never typed
        /// in.
        /// </summary>
        public string ComplementedCurveIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromHighlightedEntitiesAsText(GmObjectType.Curve);
        }

        /// <summary>
        /// The same six handlers are removed; without this, the static events would keep this
        /// instance alive and send notifications to a closed dialog.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= SurfacesHoleCommand_GeometrySelectionWasChanged;
            SurfacesHoleCommand.SurfaceSelectingWasStarted -= SurfacesHoleCommand_SurfaceSelectingWasStarted;
            SurfacesHoleCommand.CurvesSelectingWasStarted -= SurfacesHoleCommand_CurvesSelectingWasStarted;
            SurfacesHoleCommand.HoleSurfacesSelectingWasStarted -= SurfacesHoleCommand_HoleSurfacesSelectingWasStarted;
            InteractiveCommand.WasApplied -= SurfacesHoleCommand_WasApplied;
            InteractiveCommand.WasEscaped -= SurfacesHoleCommand_WasEscaped;

            base.Dispose(dispose);
        }
    }
}
