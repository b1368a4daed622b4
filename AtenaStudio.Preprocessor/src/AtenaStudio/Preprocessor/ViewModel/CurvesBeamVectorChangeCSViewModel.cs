/*
 * Lets the user pick curves and choose how each curve's V3 vector is defined, either per element
 * type or as one user-defined vector, with an option to reverse V1 instead. All settings live on
 * the shared CurvesBeamVectorChangeCommand instance, and each property reads and writes through
 * it. Each edit follows the same order: store the value on the command, call UpdatePreviewLCSs,
 * redraw all viewports, then raise property changes. In element-type mode, the command's preview
 * list is grouped by V3 vector into display rows, and these rows are rebuilt on every geometry
 * selection change. OK applies and exits the command, Apply only applies, and Cancel only exits.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// One display row: the curve count and ids as text, plus the V3 vector text those curves
    /// share. Both values are set once in the constructor, because the setters are private.
    /// </summary>
    public struct CurvesVector3Item
    {
        public CurvesVector3Item(String curvesText, String vectorV3Text)
        {
            CurvesText = curvesText;
            VectorV3Text = vectorV3Text;
        }
        public String CurvesText { get; private set; }
        public String VectorV3Text { get; private set; }
    }
    public class CurvesBeamVectorChangeCSViewModel : PreDialogViewModel
    {
        #region | Variables and constructors |

        /// <summary>
        /// Shared singleton command that holds all the dialog's state, so the getters below always
        /// show the command's current values rather than a copy.
        /// </summary>
        private CurvesBeamVectorChangeCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
        private RelayCommand _setVectorXCommand;
        private RelayCommand _setVectorYCommand;
        private RelayCommand _setVectorZCommand;

        public CurvesBeamVectorChangeCSViewModel()
        {
            _cadCommand = CurvesBeamVectorChangeCommand.Instance;

            // Only the curves selector is shown; both selection events are removed in Dispose.
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);
            _geometrySelectTemplateViewModel.SelectPointsVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectCurvesVisibility = Visibility.Visible;
            _geometrySelectTemplateViewModel.SelectSurfacesVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectSolidsVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectInterfaces2dVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged += CurvesBeamVectorChangeCommand_GeometrySelectionWasChanged;
            // The same handler is attached to both selection sources, so a change reported by
            // either one rebuilds the V3 rows.
            InteractiveCommand.GeometrySelectionWasChanged += CurvesBeamVectorChangeCommand_GeometrySelectionWasChanged;

            _setVectorXCommand = new RelayCommand(setVectorXExecute);
            _setVectorYCommand = new RelayCommand(setVectorYExecute);
            _setVectorZCommand = new RelayCommand(setVectorZExecute);

            // These arrays are the choices offered in the dialog: two vector-definition modes and
            // three V1 directions.
            AvailableModes = new CcVectorVxDef[] { CcVectorVxDef.ElementType, CcVectorVxDef.UserDefined };
            AvailableReverseVectorV1Directions = new CcDirection[] { CcDirection.Identical, CcDirection.Opposite, CcDirection.Reversed };
            // The collection must exist before updateVectorV3Items runs, because that method
            // starts by clearing it.
            ElementTypesVectorsV3Items = new ObservableCollection<CurvesVector3Item>();
            updateVectorV3Items();
        }

        /// <summary>
        /// Receives selection changes from both the template and InteractiveCommand, and recomputes
        /// the rows from the command's current preview.
        /// </summary>
        private void CurvesBeamVectorChangeCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            updateVectorV3Items();
        }

        #endregion


        #region | Methods |

        /// <summary>
        /// Apply runs before Exit, so the change is committed before the command ends and the base
        /// handling runs.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();

            base.OKExecute();
        }

        /// <summary>
        /// Commits the change but keeps the command running, so the user can select more curves and
        /// apply again.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();

            base.ApplyExecute();
        }

        /// <summary>
        /// Ends the command without calling Apply.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();

            base.CancelExecute();
        }
        /// <summary>
        /// Sets the user-defined V3 vector to the X axis, with the sign taken from the command
        /// parameter. For example, "1" or "5" gives (1,0,0), while "0" or "-3" gives (-1,0,0). A
        /// parameter that does not parse as an integer changes nothing. All three components are
        /// notified because Y and Z are reset to zero.
        /// </summary>
        private void setVectorXExecute(Object param)
        {
            Int32 v;
            if (Int32.TryParse(param.ToString(), out v))
            {
                var setValue = v > 0 ? 1 : -1;
                _cadCommand.UserDefinedVectorV3 = new CcVector3d(setValue, 0, 0);
                _cadCommand.UpdatePreviewLCSs();

                this.RaisePropertyChanged(() => X);
                this.RaisePropertyChanged(() => Y);
                this.RaisePropertyChanged(() => Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }
        /// <summary>
        /// Same as setVectorXExecute, but for the Y axis. A positive integer gives (0,1,0), any
        /// other integer gives (0,-1,0), and non-integer input does nothing.
        /// </summary>
        private void setVectorYExecute(Object param)
        {
            Int32 v;
            if (Int32.TryParse(param.ToString(), out v))
            {
                var setValue = v > 0 ? 1 : -1;
                _cadCommand.UserDefinedVectorV3 = new CcVector3d(0, setValue, 0);
                _cadCommand.UpdatePreviewLCSs();

                this.RaisePropertyChanged(() => X);
                this.RaisePropertyChanged(() => Y);
                this.RaisePropertyChanged(() => Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }
        /// <summary>
        /// Same as setVectorXExecute, but for the Z axis. A positive integer gives (0,0,1), any
        /// other integer gives (0,0,-1), and non-integer input does nothing.
        /// </summary>
        private void setVectorZExecute(Object param)
        {
            Int32 v;
            if (Int32.TryParse(param.ToString(), out v))
            {
                var setValue = v > 0 ? 1 : -1;
                _cadCommand.UserDefinedVectorV3 = new CcVector3d(0, 0, setValue);
                _cadCommand.UpdatePreviewLCSs();

                this.RaisePropertyChanged(() => X);
                this.RaisePropertyChanged(() => Y);
                this.RaisePropertyChanged(() => Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }
        /// <summary>
        /// Rebuilds the read-only rows shown in element-type mode. In user-defined mode the list
        /// stays empty. Otherwise each preview entry is a curve (Item1) paired with an optional
        /// vector (Item2). Entries without a vector are skipped, and the rest are grouped by vector
        /// equality.
        /// </summary>
        private void updateVectorV3Items()
        {
            ElementTypesVectorsV3Items.Clear();
            if (SelectedMode == CcVectorVxDef.UserDefined)
            {
                return;
            }

            // The dictionary key is the vector itself, so curves whose vectors compare equal end
            // up in the same row.
            var ccGroups = new Dictionary<CcVector3d?, List<GmCurve>>();
            foreach (var entry in _cadCommand.PreviewLCSs)
            {
                if (!entry.Item2.HasValue)
                {
                    continue;
                }

                if (!ccGroups.ContainsKey(entry.Item2))
                {
                    ccGroups[entry.Item2] = new List<GmCurve>();
                }
                ccGroups[entry.Item2].Add(entry.Item1);
            }

            // Produces one row per distinct vector. For example, curves 7 and 2 that share (0,0,1)
            // give a row whose text starts with "(2): " followed by ids 2 then 7, since the ids
            // are sorted.
            foreach (var ccGroup in ccGroups)
            {
                // Each vector component is formatted with the "G4" numeric format string.
                var vectorText = ccGroup.Key == null ? "Not defined" : ConvertHelper.ToStringSeparatedByComma(new Double[] { ccGroup.Key.Value.X, ccGroup.Key.Value.Y, ccGroup.Key.Value.Z }, null, null, true, -1, "G4");
                var curvesText = $"({ccGroup.Value.Count}): {ConvertHelper.ToStringSeparatedByComma(ccGroup.Value.Select(c => c.Id).OrderBy(id => id).ToArray(), null, null, true, -1, null)}";

                if (SelectedMode == CcVectorVxDef.ElementType)
                {
                    ElementTypesVectorsV3Items.Add(new CurvesVector3Item(curvesText, vectorText));
                }
            }
        }

        #endregion


        #region | Properties |

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
        {
            get => _geometrySelectTemplateViewModel;
        }
        public ObservableCollection<CurvesVector3Item> ElementTypesVectorsV3Items { get; private set; }
        public CcVectorVxDef[] AvailableModes { get; private set; }
        /// <summary>
        /// The mode is stored first because both UpdatePreviewLCSs and updateVectorV3Items depend
        /// on it. The two visibility properties are notified because they are computed from the
        /// mode.
        /// </summary>
        public CcVectorVxDef SelectedMode
        {
            get => _cadCommand.Mode;
            set
            {
                if (_cadCommand.Mode != value)
                {
                    _cadCommand.Mode = value;
                    _cadCommand.UpdatePreviewLCSs();
                    updateVectorV3Items();

                    PreWindowManager.Instance.RedrawAllViewports();

                    this.RaisePropertyChanged(() => ElementTypesVectorsV3Visibility);
                    this.RaisePropertyChanged(() => UserDefinedVectorV3Visibility);
                    this.RaisePropertyChanged(() => SelectedMode);
                }
            }
        }
        /// <summary>
        /// Changing the V1 direction refreshes the preview and viewports only. The V3 rows are not
        /// rebuilt here.
        /// </summary>
        public CcDirection ReverseVectorV1Direction
        {
            get => _cadCommand.ReverseVectorV1Direction;
            set
            {
                if (_cadCommand.ReverseVectorV1Direction != value)
                {
                    _cadCommand.ReverseVectorV1Direction = value;
                    _cadCommand.UpdatePreviewLCSs();

                    PreWindowManager.Instance.RedrawAllViewports();

                    this.RaisePropertyChanged(() => ReverseVectorV1Direction);
                }
            }
        }
        /// <summary>
        /// Toggling V1 reversal rebuilds the rows and notifies all three visibility properties,
        /// because each one is computed from this flag.
        /// </summary>
        public Boolean IsReversingVectorV1
        {
            get => _cadCommand.IsReversingVectorV1;
            set
            {
                if (_cadCommand.IsReversingVectorV1 != value)
                {
                    _cadCommand.IsReversingVectorV1 = value;
                    _cadCommand.UpdatePreviewLCSs();
                    updateVectorV3Items();

                    PreWindowManager.Instance.RedrawAllViewports();

                    this.RaisePropertyChanged(() => ElementTypesVectorsV3Visibility);
                    this.RaisePropertyChanged(() => UserDefinedVectorV3Visibility);
                    this.RaisePropertyChanged(() => ChangeVectorV3Visibility);
                    this.RaisePropertyChanged(() => IsReversingVectorV1);
                }
            }
        }
        public CcDirection[] AvailableReverseVectorV1Directions { get; private set; }
        /// <summary>
        /// Visible only when the mode is ElementType and V1 reversal is off. For example,
        /// ElementType with reversal on gives Collapsed.
        /// </summary>
        public Visibility ElementTypesVectorsV3Visibility
        {
            get => (SelectedMode == CcVectorVxDef.ElementType && IsReversingVectorV1 == false) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Visible only when the mode is UserDefined and V1 reversal is off.
        /// </summary>
        public Visibility UserDefinedVectorV3Visibility
        {
            get => (SelectedMode == CcVectorVxDef.UserDefined && IsReversingVectorV1 == false) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// The vector-change section is hidden whenever V1 reversal is on, whatever the mode.
        /// </summary>
        public Visibility ChangeVectorV3Visibility
        {
            get => (IsReversingVectorV1 == true) ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// Builds a new vector from the edited X and the command's current Y and Z, so the other
        /// components keep their values. Only X is notified, and the rows are not rebuilt.
        /// </summary>
        public Double X
        {
            get => _cadCommand.UserDefinedVectorV3.X;
            set
            {
                if (_cadCommand.UserDefinedVectorV3.X != value)
                {
                    _cadCommand.UserDefinedVectorV3 = new CcVector3d(value, _cadCommand.UserDefinedVectorV3.Y, _cadCommand.UserDefinedVectorV3.Z);
                    _cadCommand.UpdatePreviewLCSs();

                    PreWindowManager.Instance.RedrawAllViewports();

                    this.RaisePropertyChanged(() => X);
                }
            }
        }
        /// <summary>
        /// Same as X, but replaces only the Y component.
        /// </summary>
        public Double Y
        {
            get => _cadCommand.UserDefinedVectorV3.Y;
            set
            {
                if (_cadCommand.UserDefinedVectorV3.Y != value)
                {
                    _cadCommand.UserDefinedVectorV3 = new CcVector3d(_cadCommand.UserDefinedVectorV3.X, value, _cadCommand.UserDefinedVectorV3.Z);
                    _cadCommand.UpdatePreviewLCSs();

                    PreWindowManager.Instance.RedrawAllViewports();

                    this.RaisePropertyChanged(() => Y);
                }
            }
        }
        /// <summary>
        /// Same as X, but replaces only the Z component.
        /// </summary>
        public Double Z
        {
            get => _cadCommand.UserDefinedVectorV3.Z;
            set
            {
                if (_cadCommand.UserDefinedVectorV3.Z != value)
                {
                    _cadCommand.UserDefinedVectorV3 = new CcVector3d(_cadCommand.UserDefinedVectorV3.X, _cadCommand.UserDefinedVectorV3.Y, value);
                    _cadCommand.UpdatePreviewLCSs();

                    PreWindowManager.Instance.RedrawAllViewports();

                    this.RaisePropertyChanged(() => Z);
                }
            }
        }
        public RelayCommand SetVectorXCommand { get => _setVectorXCommand; }
        public RelayCommand SetVectorYCommand { get => _setVectorYCommand; }
        public RelayCommand SetVectorZCommand { get => _setVectorZCommand; }
        #endregion

        /// <summary>
        /// Detaches both selection handlers and disposes the template, so this instance no longer
        /// reacts to selection changes after the dialog goes away.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged -= CurvesBeamVectorChangeCommand_GeometrySelectionWasChanged;
            _geometrySelectTemplateViewModel.Dispose();

            InteractiveCommand.GeometrySelectionWasChanged -= CurvesBeamVectorChangeCommand_GeometrySelectionWasChanged;

            base.Dispose(dispose);
        }
    }
}
