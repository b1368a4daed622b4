/*
 * Runs a dialog that edits how a shell's V1 vector and normal are set on selected surfaces. It
 * keeps no state of its own: every property reads from and writes to the shared
 * SurfacesShellVectorChangeCommand instance. Most setters follow one order: store the value on the
 * command, call UpdatePreviewLCSs, rebuild the grouped vector list where it depends on the
 * preview, redraw the viewports, then raise change notifications. Selection events from the
 * template selector and from InteractiveCommand also rebuild that list. OK and Apply commit
 * through Apply, OK and Cancel end the command through Exit, and Dispose removes both selection
 * handlers.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// One row of the element-type list: a text of surface count and ids, and the text of the V1
    /// vector those surfaces share in the preview.
    /// </summary>
    public struct SurfacesVectorV1Item
    {
        public SurfacesVectorV1Item(string surfacesText, string vectorV1Text)
        {
            SurfacesText = surfacesText;
            VectorV1Text = vectorV1Text;
        }

        public String SurfacesText { get; private set; }

        public String VectorV1Text { get; private set; }
    }

    public class SurfacesShellVectorChangeCSViewModel : PreDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Set from the command's Instance, so whatever the command already holds when the dialog
        /// opens (mode, flags, user vector) is what the properties show first.
        /// </summary>
        private SurfacesShellVectorChangeCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;

        private RelayCommand _setVectorXCommand;
        private RelayCommand _setVectorYCommand;
        private RelayCommand _setVectorZCommand;

        #endregion

        public SurfacesShellVectorChangeCSViewModel()
        {
            _cadCommand = SurfacesShellVectorChangeCommand.Instance;

            // Only the surfaces selector is shown; both selection events are removed in Dispose.
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);
            _geometrySelectTemplateViewModel.SelectPointsVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectCurvesVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectSurfacesVisibility = Visibility.Visible;
            _geometrySelectTemplateViewModel.SelectSolidsVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectInterfaces2dVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged += SurfacesShellVectorChangeCommand_GeometrySelectionWasChanged;
            InteractiveCommand.GeometrySelectionWasChanged += SurfacesShellVectorChangeCommand_GeometrySelectionWasChanged;

            // The three relay commands share one pattern: the parameter's sign selects a unit
            // vector along a single axis.
            _setVectorXCommand = new RelayCommand(setVectorXExecute);
            _setVectorYCommand = new RelayCommand(setVectorYExecute);
            _setVectorZCommand = new RelayCommand(setVectorZExecute);

            // Only these two modes are offered in the mode list, though the command itself may
            // hold other values.
            AvailableModes = new CcVectorVxDef[] { CcVectorVxDef.ElementType, CcVectorVxDef.UserDefined };
            AvailableReverseNormalDirections = new CcDirection[] { CcDirection.Identical, CcDirection.Opposite, CcDirection.Reversed };
            // The collection must exist before updateVectorV1Items runs, because that method
            // starts by clearing it.
            ElementTypesVectorsV1Items = new ObservableCollection<SurfacesVectorV1Item>();
            // Fills the list at once from the command's current preview, so an opening selection
            // shows without waiting for a selection event.
            updateVectorV1Items();
        }

        #region Events

        private void SurfacesShellVectorChangeCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            updateVectorV1Items();
        }

        protected override void OKExecute()
        {
            // Apply runs before Exit so the settings are committed while the command is still
            // active.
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
            // Exit is called without Apply, so settings not yet applied are not committed by this
            // path.
            _cadCommand.Exit();

            base.CancelExecute();
        }

        /// <summary>
        /// The parameter is parsed as an int and only its sign is used: "2" gives (1, 0, 0), and
        /// "0" or "-3" give (-1, 0, 0). A parameter that does not parse leaves the vector
        /// unchanged. All of X, Y and Z are raised because the whole vector is replaced, not just
        /// the X component.
        /// </summary>
        private void setVectorXExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int value))
            {
                double newValue = value > 0 ? 1 : -1;
                _cadCommand.UserDefinedVectorV1 = new CcVector3d(newValue, 0.0, 0.0);
                _cadCommand.UpdatePreviewLCSs();
                this.RaisePropertyChanged(() => X);
                this.RaisePropertyChanged(() => Y);
                this.RaisePropertyChanged(() => Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// Same as setVectorXExecute but along Y: a positive parameter gives (0, 1, 0), anything
        /// else that parses gives (0, -1, 0).
        /// </summary>
        private void setVectorYExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int value))
            {
                double newValue = value > 0 ? 1 : -1;
                _cadCommand.UserDefinedVectorV1 = new CcVector3d(0.0, newValue, 0.0);
                _cadCommand.UpdatePreviewLCSs();
                this.RaisePropertyChanged(() => X);
                this.RaisePropertyChanged(() => Y);
                this.RaisePropertyChanged(() => Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// Same as setVectorXExecute but along Z: a positive parameter gives (0, 0, 1), anything
        /// else that parses gives (0, 0, -1).
        /// </summary>
        private void setVectorZExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int value))
            {
                double newValue = value > 0 ? 1 : -1;
                _cadCommand.UserDefinedVectorV1 = new CcVector3d(0.0, 0.0, newValue);
                _cadCommand.UpdatePreviewLCSs();
                this.RaisePropertyChanged(() => X);
                this.RaisePropertyChanged(() => Y);
                this.RaisePropertyChanged(() => Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// Rebuilds the grouped list from the command's PreviewLCSs, which must already be
        /// refreshed. In UserDefined mode the list is left empty. Otherwise surfaces are grouped by
        /// their preview vector (Item2), and entries with no vector are skipped.
        /// </summary>
        private void updateVectorV1Items()
        {
            ElementTypesVectorsV1Items.Clear();

            if (SelectedMode == CcVectorVxDef.UserDefined)
                return;

            // Keys are compared with the vector's own equality, so two surfaces land in one row
            // only when their preview vectors compare equal.
            var dic = new Dictionary<CcVector3d?, List<GmSurface>>();

            foreach (var item in _cadCommand.PreviewLCSs)
            {
                if (item.Item2 != null)
                {
                    if (!dic.ContainsKey(item.Item2))
                        dic[item.Item2] = new List<GmSurface>();

                    dic[item.Item2].Add(item.Item1);
                }
            }

            foreach (var item in dic)
            {
                // Each component of the vector is formatted with "G4", so a long value such as
                // 0.70710678 becomes 0.7071.
                var vectorText = item.Key == null ? "Not defined" : ConvertHelper.ToStringSeparatedByComma(new double[] { item.Key.Value.X, item.Key.Value.Y, item.Key.Value.Z }, null, null, true, -1, "G4");
                // The text is the count, then the ids in ascending order. For example, surfaces 7
                // and 3 sharing one vector give a count of 2 and the ids 3 then 7.
                var surfaceText = $"({item.Value.Count}): {ConvertHelper.ToStringSeparatedByComma(item.Value.Select(c => c.Id).OrderBy(id => id).ToArray(), null, null, true, -1, null)}";
                if (SelectedMode == CcVectorVxDef.ElementType)
                {
                    ElementTypesVectorsV1Items.Add(new SurfacesVectorV1Item(surfaceText, vectorText));
                }
            }

            this.RaisePropertyChanged(() => ElementTypesVectorsV1Items);
        }

        #endregion

        #region Pps

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
        {
            get { return _geometrySelectTemplateViewModel; }
        }

        public ObservableCollection<SurfacesVectorV1Item> ElementTypesVectorsV1Items { get; private set; }

        public CcVectorVxDef[] AvailableModes { get; private set; }

        /// <summary>
        /// A mode change needs a fresh preview before the list is rebuilt, because the list reads
        /// PreviewLCSs. Both panel visibilities depend on the mode, so they are raised here as
        /// well.
        /// </summary>
        public CcVectorVxDef SelectedMode
        {
            get { return _cadCommand.Mode; }
            set
            {
                if (_cadCommand.Mode != value)
                {
                    _cadCommand.Mode = value;
                    _cadCommand.UpdatePreviewLCSs();
                    updateVectorV1Items();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    this.RaisePropertyChanged(() => ElementTypesVectorsV1Visibility);
                    this.RaisePropertyChanged(() => UserDefinedVectorV1Visibility);
                    this.RaisePropertyChanged(() => SelectedMode);
                }
            }
        }

        /// <summary>
        /// The element-type list is shown only in ElementType mode while ReverseNormal is off.
        /// </summary>
        public Visibility ElementTypesVectorsV1Visibility
        {
            get
            {
                if (SelectedMode != CcVectorVxDef.ElementType ||
                    ReverseNormal == true)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The user-defined vector inputs are shown only in UserDefined mode while ReverseNormal is
        /// off.
        /// </summary>
        public Visibility UserDefinedVectorV1Visibility
        {
            get
            {
                if (SelectedMode != CcVectorVxDef.UserDefined ||
                    ReverseNormal == true)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Toggling this re-runs the preview and rebuilds the list, since the listed vectors come
        /// from that preview.
        /// </summary>
        public bool ChangeVectorV1
        {
            get { return _cadCommand.ChangeVectorV1; }
            set
            {
                if (_cadCommand.ChangeVectorV1 != value)
                {
                    _cadCommand.ChangeVectorV1 = value;
                    _cadCommand.UpdatePreviewLCSs();
                    updateVectorV1Items();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => ChangeVectorV1);
                }
            }
        }

        /// <summary>
        /// Turning ReverseNormal on hides the element-type list, the user-defined inputs and the
        /// ChangeVectorV1 control. All three visibilities are therefore raised together with the
        /// value.
        /// </summary>
        public bool ReverseNormal
        {
            get { return _cadCommand.ReverseNormal; }
            set
            {
                if (_cadCommand.ReverseNormal != value)
                {
                    _cadCommand.ReverseNormal = value;
                    _cadCommand.UpdatePreviewLCSs();
                    updateVectorV1Items();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    this.RaisePropertyChanged(() => ElementTypesVectorsV1Visibility);
                    this.RaisePropertyChanged(() => UserDefinedVectorV1Visibility);
                    this.RaisePropertyChanged(() => ChangeVectorV1Visibility);
                    this.RaisePropertyChanged(() => ReverseNormal);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this does not rebuild the list; it only refreshes the preview
        /// and redraws.
        /// </summary>
        public CcDirection ReverseNormalDirection
        {
            get { return _cadCommand.ReverseNormalDirection; }
            set
            {
                if (_cadCommand.ReverseNormalDirection != value)
                {
                    _cadCommand.ReverseNormalDirection = value;
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => ReverseNormalDirection);
                }
            }
        }

        public CcDirection[] AvailableReverseNormalDirections { get; private set; }

        public Visibility ChangeVectorV1Visibility
        {
            get
            {
                return ReverseNormal ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Changes only the X component: a new vector is built from the new X and the stored Y and
        /// Z. Because the comparison is exact, setting the same value again does nothing.
        /// </summary>
        public double X
        {
            get { return _cadCommand.UserDefinedVectorV1.X; }
            set
            {
                if (_cadCommand.UserDefinedVectorV1.X != value)
                {
                    _cadCommand.UserDefinedVectorV1 = new CcVector3d(value, _cadCommand.UserDefinedVectorV1.Y, _cadCommand.UserDefinedVectorV1.Z);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => X);
                }
            }
        }

        /// <summary>
        /// Changes only Y. X and Z are copied from the stored vector, and an unchanged value causes
        /// no preview refresh.
        /// </summary>
        public double Y
        {
            get { return _cadCommand.UserDefinedVectorV1.Y; }
            set
            {
                if (_cadCommand.UserDefinedVectorV1.Y != value)
                {
                    _cadCommand.UserDefinedVectorV1 = new CcVector3d(_cadCommand.UserDefinedVectorV1.X, value, _cadCommand.UserDefinedVectorV1.Z);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => Y);
                }
            }
        }

        /// <summary>
        /// Changes only Z. X and Y are copied from the stored vector, and an unchanged value causes
        /// no preview refresh.
        /// </summary>
        public double Z
        {
            get { return _cadCommand.UserDefinedVectorV1.Z; }
            set
            {
                if (_cadCommand.UserDefinedVectorV1.Z != value)
                {
                    _cadCommand.UserDefinedVectorV1 = new CcVector3d(_cadCommand.UserDefinedVectorV1.X, _cadCommand.UserDefinedVectorV1.Y, value);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged(() => Z);
                }
            }
        }

        public RelayCommand SetVectorXCommand { get { return _setVectorXCommand; } }

        public RelayCommand SetVectorYCommand { get { return _setVectorYCommand; } }

        public RelayCommand SetVectorZCommand { get { return _setVectorZCommand; } }

        #endregion

        #region Other

        /// <summary>
        /// Removes both handlers added in the constructor and disposes the selector. Without this,
        /// events raised later could still reach this view model and touch its list.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged -= SurfacesShellVectorChangeCommand_GeometrySelectionWasChanged;
            _geometrySelectTemplateViewModel.Dispose();
            InteractiveCommand.GeometrySelectionWasChanged -= SurfacesShellVectorChangeCommand_GeometrySelectionWasChanged;
            base.Dispose(dispose);
        }

        #endregion
    }
}
