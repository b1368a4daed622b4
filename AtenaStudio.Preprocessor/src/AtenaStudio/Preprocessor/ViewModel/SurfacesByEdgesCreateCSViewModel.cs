/*
 * Backs the dialog for building surfaces from edge curves, and the shared
 * SurfacesByEdgesCreateCommand instance serves as the store for every setting. Setters for the
 * search options store the value, let the command react to the current selection, redraw all
 * viewports and raise notifications for the dependent lists and labels. Selected curves come from
 * DataCenter's selection and complemented curves from its highlighted curves, and both are shown
 * as id text; the selected ids can also be typed back in. InteractiveCommand events subscribed in
 * the constructor refresh these properties after picks, applies and escapes, and Dispose detaches
 * them. OK applies and then exits, Apply only applies, and Cancel only exits.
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
    public class SurfacesByEdgesCreateCSViewModel : PreDialogViewModel
    {
        #region Constructors

        /// <summary>
        /// Uses the command's single instance, so settings carry over between dialogs. Dispose must
        /// run to remove the three subscriptions.
        /// </summary>
        public SurfacesByEdgesCreateCSViewModel()
        {
            _cadCommand = SurfacesByEdgesCreateCommand.Instance;
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            InteractiveCommand.WasEscaped += CADCommand_WasEscaped;
        }
        /// <summary>
        /// After a pick, the curve lists, their counts and the number of surfaces the command would
        /// create are raised so the panel re-reads them.
        /// </summary>
        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedCurveIds", true);
            RaisePropertyChanged("ComplementedCurveIds", true);
            RaisePropertyChanged("SelectedCurvesLabel", true);
            RaisePropertyChanged("ComplementedCurvesLabel", true);
            RaisePropertyChanged("NewAutoSurfacesCount", true);
        }
        /// <summary>
        /// SurfaceName is refreshed as well because the command's name may change when it applies.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            RaisePropertyChanged("SurfaceName", true);
            RaisePropertyChanged("SelectedCurveIds", true);
            RaisePropertyChanged("ComplementedCurveIds", true);
            RaisePropertyChanged("SelectedCurvesLabel", true);
            RaisePropertyChanged("ComplementedCurvesLabel", true);
            RaisePropertyChanged("NewAutoSurfacesCount", true);
        }
        /// <summary>
        /// Refreshes the selection-dependent properties as a pick does, without touching
        /// SurfaceName.
        /// </summary>
        private void CADCommand_WasEscaped(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedCurveIds", true);
            RaisePropertyChanged("ComplementedCurveIds", true);
            RaisePropertyChanged("SelectedCurvesLabel", true);
            RaisePropertyChanged("ComplementedCurvesLabel", true);
            RaisePropertyChanged("NewAutoSurfacesCount", true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// An equal value is ignored. A new limit is stored before ReactOnSelectionChange so that
        /// the reaction uses it, and then the viewports are redrawn.
        /// </summary>
        public int MaxEdgesCountOfAutoSurface
        {
            get
            {
                return _cadCommand.MaxEdgesCountOfAutoSurface;
            }
            set
            {
                if (_cadCommand.MaxEdgesCountOfAutoSurface != value)
                {
                    _cadCommand.MaxEdgesCountOfAutoSurface = value;
                    _cadCommand.ReactOnSelectionChange();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => MaxEdgesCountOfAutoSurface);
                }
            }
        }

        /// <summary>
        /// Backed by the command's OnlyPlanarSurfaces. Changing it makes the command react to the
        /// current selection again before the redraw.
        /// </summary>
        public bool OnlyPlanar
        {
            get
            {
                return _cadCommand.OnlyPlanarSurfaces;
            }
            set
            {
                if (_cadCommand.OnlyPlanarSurfaces != value)
                {
                    _cadCommand.OnlyPlanarSurfaces = value;
                    _cadCommand.ReactOnSelectionChange();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => OnlyPlanar);
                }
            }
        }


        /// <summary>
        /// The wording follows MoreSurfacesAtOnce: true gives "Only planar surfaces" and false
        /// gives "Only planar surface". For that reason, the MoreSurfacesAtOnce setter raises this
        /// label.
        /// </summary>
        public string OnlyPlanarLabel
        {
            get
            {
                return MoreSurfacesAtOnce ? "Only planar surfaces" : "Only planar surface";
            }
        }

        /// <summary>
        /// Stores the name only; no reaction or redraw follows.
        /// </summary>
        public string SurfaceName
        {
            get
            {
                return _cadCommand.SurfaceName;
            }
            set
            {
                if (_cadCommand.SurfaceName != value)
                {
                    _cadCommand.SurfaceName = value;
                    RaisePropertyChanged(() => SurfaceName);
                }
            }
        }

        /// <summary>
        /// Counted on each read; for example, five selected curves give "Selected curves (5):".
        /// </summary>
        public string SelectedCurvesLabel
        {
            get
            {
                return string.Format("Selected curves ({0}):", DataCenter.Instance.SelectedGmCurves.Count());
            }
        }

        /// <summary>
        /// The getter lists the ids of the selected curves. The setter clears the selection and
        /// selects the curves named in the typed text.
        /// </summary>
        public string SelectedCurveIds
        {
            get
            {
                return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Curve);
            }
            set
            {
                // The flag stays set only while curves are unselected and reselected, and it is
                // cleared before the single ReactOnSelectionChange call below.
                _cadCommand.DontReactOnSelectionChange = true;
                // The selection is copied with ToArray before the loop, so unselecting does not
                // change the sequence being enumerated.
                foreach (GmCurve gmCurve in DataCenter.Instance.SelectedGmCurves.ToArray())
                {
                    gmCurve.Unselect();
                }
                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Curve, value);
                _cadCommand.DontReactOnSelectionChange = false;
                // After the typed selection is in place, the command reacts once as after a pick,
                // so the panel's Complement curves and Only planar settings complete the loop.
                _cadCommand.ReactOnSelectionChange();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
                RaisePropertyChanged(() => SelectedCurveIds);
                RaisePropertyChanged(() => SelectedCurvesLabel);
                RaisePropertyChanged(() => ComplementedCurveIds);
                RaisePropertyChanged(() => ComplementedCurvesLabel);
            }
        }

        /// <summary>
        /// Complemented curves are the highlighted ones. They are counted through the general
        /// GetHighlightedGmObjects query filtered to curves.
        /// </summary>
        public string ComplementedCurvesLabel
        {
            get
            {
                return string.Format("Complemented curves ({0}):", DataCenter.Instance.GetHighlightedGmObjects(GmObjectType.Curve).Count());
            }
        }

        public string ComplementedCurveIds
        {
            get
            {
                return ActiveCommandSettingsViewModel.GetIdsFromHighlightedEntitiesAsText(GmObjectType.Curve);
            }
        }

        /// <summary>
        /// Unlike the other setters, this one drives the highlighting itself instead of asking the
        /// command to react.
        /// </summary>
        public bool ComplementCurves
        {
            set
            {
                if (_cadCommand.ComplementCurves != value)
                {
                    _cadCommand.ComplementCurves = value;
                    if (value)
                    {
                        // Turning complementing on runs the loop selection that highlights
                        // complementing curves.
                        TopologySelector.SelectAndHighlightCurvesLoop(null, false);
                    }
                    else
                    {
                        // Turning it off removes every highlight, so the complemented list becomes
                        // empty and its label shows 0.
                        DataCenter.Instance.UnhighlightAll();
                    }
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => ComplementedCurvesLabel);
                    RaisePropertyChanged(() => ComplementedCurveIds);
                    RaisePropertyChanged(() => ComplementCurves);
                }
            }
            get
            {
                return _cadCommand.ComplementCurves;
            }
        }

        /// <summary>
        /// After the command reacts, the lists, labels and OnlyPlanarLabel are re-raised because
        /// the label's wording depends on this value.
        /// </summary>
        public bool MoreSurfacesAtOnce
        {
            get
            {
                return _cadCommand.MoreSurfacesAtOnce;
            }
            set
            {
                if (_cadCommand.MoreSurfacesAtOnce != value)
                {
                    _cadCommand.MoreSurfacesAtOnce = value;
                    _cadCommand.ReactOnSelectionChange();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => SelectedCurveIds);
                    RaisePropertyChanged(() => SelectedCurvesLabel);
                    RaisePropertyChanged(() => ComplementedCurveIds);
                    RaisePropertyChanged(() => ComplementedCurvesLabel);
                    RaisePropertyChanged(() => OnlyPlanarLabel);
                    RaisePropertyChanged(() => MoreSurfacesAtOnce);
                }
            }
        }
        /// <summary>
        /// Read-only; it changes only through the event handlers.
        /// </summary>
        public int NewAutoSurfacesCount
        {
            get
            {
                return _cadCommand.NewAutoSurfacesCount;
            }
        }
        #endregion


        #region Protected methods

        /// <summary>
        /// Applies before exiting so that the surfaces exist before the command ends.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }
        /// <summary>
        /// Applies without calling Exit, so the command remains active.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }
        /// <summary>
        /// Exits without applying, so no surface is created.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// Detaches the handlers before base disposal so that the events stop reaching this view
        /// model.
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
        /// The shared command set in the constructor, which backs every property above.
        /// </summary>
        private SurfacesByEdgesCreateCommand _cadCommand;

        #endregion
    }
}
