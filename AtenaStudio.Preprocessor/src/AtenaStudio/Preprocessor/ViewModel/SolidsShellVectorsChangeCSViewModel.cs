/*
 * Backs a dialog that changes two local axis vectors of shell solids: V1, listed beside each
 * element type's LocalAxisX, and V3, listed beside LocalAxisZ, where V3 can also be set through a
 * top-surface mode. Nearly every property reads and writes state held in the shared
 * SolidsShellVectorsChangeCommand instance, so the view model keeps few values of its own. Each
 * setter stores the new value in the command, asks it to rebuild the preview coordinate systems,
 * redraws all viewports and raises notifications for the bound properties that depend on it.
 * Selection, escape and apply events from InteractiveCommand go to one handler, which refreshes
 * the solid id text, the element-type vector groups and the solid/top-surface pairs. OK applies
 * and then exits the command, Apply only applies, Cancel only exits, and Dispose removes the event
 * handlers.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    #region Classes
    /// <summary>
    /// The dialog's bindings read through to the command, so anything that changes command state
    /// outside these setters stays invisible to the view until the matching property-changed
    /// notification is raised.
    /// </summary>
    public class SolidsShellVectorsChangeCSViewModel : PreDialogViewModel
    {
        #region Fields
        /// <summary>
        /// The command's singleton instance holds the real state: flags, modes, manual vectors and
        /// the selection mode. Getters read from it directly, so a value set elsewhere shows up
        /// after the next notification.
        /// </summary>
        private readonly SolidsShellVectorsChangeCommand _cadCommand;
        private RelayCommand _setVectorV1XCommand;
        private RelayCommand _setVectorV1YCommand;
        private RelayCommand _setVectorV1ZCommand;
        private RelayCommand _setVectorV3XCommand;
        private RelayCommand _setVectorV3YCommand;
        private RelayCommand _setVectorV3ZCommand;
        #endregion

        #region Constructor
        public SolidsShellVectorsChangeCSViewModel()
        {
            _cadCommand = SolidsShellVectorsChangeCommand.Instance;

            // Each command fixes one axis component: the V1 commands write ManualV1 and the V3
            // commands write ManualV3.
            _setVectorV1XCommand = new RelayCommand(setVectorV1XExecute);
            _setVectorV1YCommand = new RelayCommand(setVectorV1YExecute);
            _setVectorV1ZCommand = new RelayCommand(setVectorV1ZExecute);

            _setVectorV3XCommand = new RelayCommand(setVectorV3XExecute);
            _setVectorV3YCommand = new RelayCommand(setVectorV3YExecute);
            _setVectorV3ZCommand = new RelayCommand(setVectorV3ZExecute);

            // Both combo boxes offer the same two modes: take the vector from each solid's element
            // type, or enter it by hand.
            AvailableModesV1 = new CcVectorVxDef[]
            {
                CcVectorVxDef.ElementType,
                CcVectorVxDef.UserDefined
            };
            AvailableModesV3 = new CcVectorVxDef[]
            {
                CcVectorVxDef.ElementType,
                CcVectorVxDef.UserDefined
            };

            // The same handler serves all three events. Dispose removes exactly these three
            // subscriptions, so any event added here must also be removed there.
            InteractiveCommand.GeometrySelectionWasChanged += SolidsShellVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasEscaped += SolidsShellVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasApplied += SolidsShellVectorsChangeCommand_WasChanged;

            // Runs before the two collections are created because it does not touch them.
            // updateElementTypesVectors calls Clear on both collections, so it must run after they
            // are assigned.
            setupSurfaceSolidPairs();

            ElementTypesVectorsV1Items = new ObservableCollection<SolidsVectorItem>();
            ElementTypesVectorsV3Items = new ObservableCollection<SolidsVectorItem>();
            updateElementTypesVectors();
        }
        #endregion

        #region Properties
        public ObservableCollection<SolidsVectorItem> ElementTypesVectorsV1Items { get; private set; }

        /// <summary>
        /// Switching V1 editing on or off only changes whether the V1 panel is shown and what the
        /// preview draws. The manual vector and the mode keep their values.
        /// </summary>
        public bool IsChangingV1
        {
            get => _cadCommand.IsChangingV1;
            set
            {
                if (_cadCommand.IsChangingV1 != value)
                {
                    _cadCommand.IsChangingV1 = value;
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.ChangeVectorV1Visibility);
                    RaisePropertyChanged(() => this.IsChangingV1);
                }
            }
        }
        public Visibility ChangeVectorV1Visibility => _cadCommand.IsChangingV1 ? Visibility.Visible : Visibility.Collapsed;
        public CcVectorVxDef[] AvailableModesV1 { get; private set; }
        /// <summary>
        /// Changing the mode swaps which of the two V1 panels is visible. The next two
        /// notifications keep that panel choice in sync with the combo box.
        /// </summary>
        public CcVectorVxDef SelectedModeV1
        {
            get => _cadCommand.ModeV1;
            set
            {
                if (_cadCommand.ModeV1 != value)
                {
                    _cadCommand.ModeV1 = value;
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.ElementTypesVectorsV1Visibility);
                    RaisePropertyChanged(() => this.UserDefinedVectorV1Visibility);
                    RaisePropertyChanged(() => this.SelectedModeV1);
                }
            }
        }
        public Visibility ElementTypesVectorsV1Visibility => SelectedModeV1 == CcVectorVxDef.ElementType ? Visibility.Visible : Visibility.Collapsed;
        public Visibility UserDefinedVectorV1Visibility => SelectedModeV1 == CcVectorVxDef.UserDefined ? Visibility.Visible : Visibility.Collapsed;

        public RelayCommand SetVectorV1XCommand => _setVectorV1XCommand;
        public RelayCommand SetVectorV1YCommand => _setVectorV1YCommand;
        public RelayCommand SetVectorV1ZCommand => _setVectorV1ZCommand;

        /// <summary>
        /// CcVector3d is replaced as a whole, so each component setter rebuilds it and keeps the
        /// other two components. For example, with ManualV1 at (1,0,0), setting V1Y to 2 stores
        /// (1,2,0).
        /// </summary>
        public double V1X
        {
            get => _cadCommand.ManualV1.X;
            set
            {
                if (_cadCommand.ManualV1.X != value)
                {
                    _cadCommand.ManualV1 = new CcVector3d(value, _cadCommand.ManualV1.Y, _cadCommand.ManualV1.Z);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.V1X);
                }
            }
        }
        public double V1Y
        {
            get => _cadCommand.ManualV1.Y;
            set
            {
                if (_cadCommand.ManualV1.Y != value)
                {
                    _cadCommand.ManualV1 = new CcVector3d(_cadCommand.ManualV1.X, value, _cadCommand.ManualV1.Z);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.V1Y);
                }
            }
        }
        public double V1Z
        {
            get => _cadCommand.ManualV1.Z;
            set
            {
                if (_cadCommand.ManualV1.Z != value)
                {
                    _cadCommand.ManualV1 = new CcVector3d(_cadCommand.ManualV1.X, _cadCommand.ManualV1.Y, value);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.V1Z);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one runs every time it is assigned, even if the value has
        /// not changed. It resets the command's selection mode to top surfaces or none and rebuilds
        /// the surface pairs, because turning V3 editing on leaves the top-surface mode.
        /// </summary>
        public bool IsChangingV3
        {
            get => _cadCommand.IsChangingV3;
            set
            {
                _cadCommand.IsChangingV3 = value;
                _cadCommand.SwitchToSelectingTopSurfacesOrNone();
                setupSurfaceSolidPairs();
                _cadCommand.UpdatePreviewLCSs();
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                // Every visibility that depends on IsChangingV3 is re-raised here. Each of them
                // combines it with IsChangingV3OrTopSurface.
                RaisePropertyChanged(() => this.UserDefinedVectorV3Visibility);
                RaisePropertyChanged(() => this.TopSurfacesVisibility);
                RaisePropertyChanged(() => this.ChangeVectorV3Visibility);
                RaisePropertyChanged(() => this.SetVectorV3Visibility);
                RaisePropertyChanged(() => this.ElementTypesVectorsV3Visibility);
                RaisePropertyChanged(() => this.IsChangingV3);
            }
        }
        /// <summary>
        /// The V3 area has three states. When IsChangingV3OrTopSurface is false, nothing is shown.
        /// When it is true and IsChangingV3 is true, the vector editors are shown. When it is true
        /// and IsChangingV3 is false, the top-surface list is shown.
        /// </summary>
        public Visibility SetVectorV3Visibility => IsChangingV3OrTopSurface && IsChangingV3 ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// Master switch for the V3 area. Turning it on or off changes both the vector and the
        /// top-surface visibilities, which is why so many notifications follow.
        /// </summary>
        public bool IsChangingV3OrTopSurface
        {
            get => _cadCommand.IsChangingV3OrTopSurface;
            set
            {
                if (_cadCommand.IsChangingV3OrTopSurface != value)
                {
                    _cadCommand.IsChangingV3OrTopSurface = value;
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.ElementTypesVectorsV3Visibility);
                    RaisePropertyChanged(() => this.UserDefinedVectorV3Visibility);
                    RaisePropertyChanged(() => this.TopSurfacesVisibility);
                    RaisePropertyChanged(() => this.IsChangingV3OrTopSurface);
                    RaisePropertyChanged(() => this.IsChangingV3);
                    RaisePropertyChanged(() => this.ChangeVectorV3Visibility);
                    RaisePropertyChanged(() => this.SetVectorV3Visibility);
                }
            }
        }
        public ObservableCollection<SolidsVectorItem> ElementTypesVectorsV3Items { get; private set; }
        public Visibility ChangeVectorV3Visibility => _cadCommand.IsChangingV3OrTopSurface ? Visibility.Visible : Visibility.Collapsed;
        public CcVectorVxDef[] AvailableModesV3 { get; private set; }
        public CcVectorVxDef SelectedModeV3
        {
            get => _cadCommand.ModeV3;
            set
            {
                if (_cadCommand.ModeV3 != value)
                {
                    _cadCommand.ModeV3 = value;
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.ElementTypesVectorsV3Visibility);
                    RaisePropertyChanged(() => this.UserDefinedVectorV3Visibility);
                    RaisePropertyChanged(() => this.TopSurfacesVisibility);
                    RaisePropertyChanged(() => this.SelectedModeV3);
                }
            }
        }
        /// <summary>
        /// Both V3 mode panels need the master switch on, vector editing (not top surface) chosen,
        /// and the matching mode. With IsChangingV3 false, both panels stay collapsed whatever
        /// SelectedModeV3 is.
        /// </summary>
        public Visibility ElementTypesVectorsV3Visibility => IsChangingV3OrTopSurface && IsChangingV3 && SelectedModeV3 == CcVectorVxDef.ElementType ? Visibility.Visible : Visibility.Collapsed;
        public Visibility UserDefinedVectorV3Visibility => IsChangingV3OrTopSurface && IsChangingV3 && SelectedModeV3 == CcVectorVxDef.UserDefined ? Visibility.Visible : Visibility.Collapsed;

        public RelayCommand SetVectorV3XCommand => _setVectorV3XCommand;
        public RelayCommand SetVectorV3YCommand => _setVectorV3YCommand;
        public RelayCommand SetVectorV3ZCommand => _setVectorV3ZCommand;

        public double V3X
        {
            get => _cadCommand.ManualV3.X;
            set
            {
                if (_cadCommand.ManualV3.X != value)
                {
                    // Same whole-vector rebuild as for V1. For example, with ManualV3 at (0,0,1),
                    // setting V3X to 0.5 stores (0.5,0,1).
                    _cadCommand.ManualV3 = new CcVector3d(value, _cadCommand.ManualV3.Y, _cadCommand.ManualV3.Z);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.V3X);
                }
            }
        }
        public double V3Y
        {
            get => _cadCommand.ManualV3.Y;
            set
            {
                if (_cadCommand.ManualV3.Y != value)
                {
                    _cadCommand.ManualV3 = new CcVector3d(_cadCommand.ManualV3.X, value, _cadCommand.ManualV3.Z);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.V3Y);
                }
            }
        }
        public double V3Z
        {
            get => _cadCommand.ManualV3.Z;
            set
            {
                if (_cadCommand.ManualV3.Z != value)
                {
                    _cadCommand.ManualV3 = new CcVector3d(_cadCommand.ManualV3.X, _cadCommand.ManualV3.Y, value);
                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.V3Z);
                }
            }
        }
        /// <summary>
        /// Reads the flag from the command instead of the IsChangingV3OrTopSurface property; both
        /// return the same value.
        /// </summary>
        public Visibility TopSurfacesVisibility => !IsChangingV3 && _cadCommand.IsChangingV3OrTopSurface ? Visibility.Visible : Visibility.Collapsed;
        public List<SolidSurfacePair> SolidSurfacePairs { get; private set; }

        /// <summary>
        /// Changes what the viewport selects. When turned on, the command switches to picking top
        /// surfaces, or to no picking. When turned off, it goes back to picking solids.
        /// </summary>
        public bool IsChangingVectors
        {
            get => _cadCommand.IsChangingVectors;
            set
            {
                if (_cadCommand.IsChangingVectors != value)
                {
                    _cadCommand.IsChangingVectors = value;

                    if (_cadCommand.IsChangingVectors)
                    {
                        _cadCommand.SwitchToSelectingTopSurfacesOrNone();
                    }
                    else
                    {
                        _cadCommand.SwitchToSelectingSolids();
                    }

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);

                    RaisePropertyChanged(() => this.IsChangingVectors);
                }
            }
        }
        /// <summary>
        /// In top-surface mode (master switch on, vector changing on, V3 editing off), the label
        /// counts the highlighted solids instead of the selected ones. The getter of
        /// SelectedSolidIds uses the same condition.
        /// </summary>
        public string SelectedSolidsLabel => $"Solids ({(IsChangingV3OrTopSurface && IsChangingVectors && !IsChangingV3 ? DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids).Count()}):";
        public string SelectedSolidIds
        {
            get
            {
                // Ids are sorted ascending before they are joined with commas. For example, solids
                // 7, 3 and 5 appear as 3, 5, 7.
                return (IsChangingV3OrTopSurface && IsChangingVectors && !IsChangingV3 ? DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids).Select(s => s.Id)
                    .OrderBy(id => id)
                    .ToArray()
                    .ToStringSeparatedByComma();
            }
            set
            {
                // On invalid text, a message box is shown and the current selection stays as it
                // was.
                if (!ParserHelper.TryParseArraySeparatedByComma(
                        value,
                        out int[] ids,
                        errorDisplay: Messaging.MessageDisplayType.Box))
                {
                    return;
                }

                // Also returns early, with a message box, when FindHelper.TryFindEntities reports
                // failure for the given ids.
                if (!FindHelper.TryFindEntities(
                        ids,
                        DataCenter.Instance.GmSolids,
                        out List<GmSolid> solids,
                        errorDisplay: Messaging.MessageDisplayType.Box))
                {
                    return;
                }

                // Suppresses the command's reaction while the selection is rebuilt one solid at a
                // time. It is reset once the new selection is complete, and the preview is then
                // updated once.
                _cadCommand.DontReactOnSelectionChange = true;

                // ToArray takes a copy first, because unselecting a solid changes the
                // SelectedGmSolids sequence being walked.
                foreach (GmSolid solid in DataCenter.Instance.SelectedGmSolids.ToArray())
                {
                    solid.Unselect();
                }

                foreach (GmSolid solid in solids)
                {
                    // Only solids that pass the shell-3D predicate are selected. Other ids that
                    // were found are skipped without a message, so the text shown afterwards can
                    // list fewer ids than were typed.
                    if (GmObjectConstants.Solid_Shell3dPredicate(solid))
                    {
                        solid.Select();
                    }
                }

                _cadCommand.DontReactOnSelectionChange = false;

                _cadCommand.UpdatePreviewLCSs();
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(() => this.SelectedSolidIds);
                RaisePropertyChanged(() => this.SelectedSolidsLabel);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// After any selection change, escape or apply, refreshes the preview, the id text and all
        /// four mode flags, then rebuilds both element-type vector lists and the top-surface pairs
        /// from the current selection.
        /// </summary>
        private void SolidsShellVectorsChangeCommand_WasChanged(object sender, EventArgs e)
        {
            _cadCommand.UpdatePreviewLCSs();

            RaisePropertyChanged(() => this.SelectedSolidIds);
            RaisePropertyChanged(() => this.SelectedSolidsLabel);

            RaisePropertyChanged(() => this.IsChangingVectors);
            RaisePropertyChanged(() => this.IsChangingV1);
            RaisePropertyChanged(() => this.IsChangingV3);
            RaisePropertyChanged(() => this.IsChangingV3OrTopSurface);

            updateElementTypesVectors();
            setupSurfaceSolidPairs();
        }

        /// <summary>
        /// Apply comes before Exit so that changes are stored before the command leaves its
        /// interactive state. Only after that does the base class handle the dialog.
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
        /// <summary>
        /// Exits without applying, so manual vectors and modes that were set are not written to the
        /// solids.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// The command parameter must parse as an integer. A positive value gives +1 and zero or a
        /// negative value gives -1; for example, "1" stores (1,0,0) and "-1" stores (-1,0,0). Text
        /// that is not an integer does nothing.
        /// </summary>
        private void setVectorV1XExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int val))
            {
                double sign = val > 0 ? 1.0 : -1.0;
                _cadCommand.ManualV1 = new CcVector3d(sign, 0.0, 0.0);
                _cadCommand.UpdatePreviewLCSs();

                // All three components are re-raised because the whole vector is replaced, which
                // clears the other two components to 0.
                RaisePropertyChanged(() => this.V1X);
                RaisePropertyChanged(() => this.V1Y);
                RaisePropertyChanged(() => this.V1Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }
        /// <summary>
        /// Same sign rule as the X command, producing (0,±1,0) for ManualV1.
        /// </summary>
        private void setVectorV1YExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int val))
            {
                double sign = val > 0 ? 1.0 : -1.0;
                _cadCommand.ManualV1 = new CcVector3d(0.0, sign, 0.0);
                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => this.V1X);
                RaisePropertyChanged(() => this.V1Y);
                RaisePropertyChanged(() => this.V1Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }
        /// <summary>
        /// Same sign rule, producing (0,0,±1) for ManualV1.
        /// </summary>
        private void setVectorV1ZExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int val))
            {
                double sign = val > 0 ? 1.0 : -1.0;
                _cadCommand.ManualV1 = new CcVector3d(0.0, 0.0, sign);
                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => this.V1X);
                RaisePropertyChanged(() => this.V1Y);
                RaisePropertyChanged(() => this.V1Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }
        /// <summary>
        /// Same sign rule as the V1 commands, but writes ManualV3 and refreshes the V3 fields; "1"
        /// stores (1,0,0).
        /// </summary>
        private void setVectorV3XExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int val))
            {
                double sign = val > 0 ? 1.0 : -1.0;
                _cadCommand.ManualV3 = new CcVector3d(sign, 0.0, 0.0);
                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => this.V3X);
                RaisePropertyChanged(() => this.V3Y);
                RaisePropertyChanged(() => this.V3Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }
        /// <summary>
        /// Same sign rule, producing (0,±1,0) for ManualV3.
        /// </summary>
        private void setVectorV3YExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int val))
            {
                double sign = val > 0 ? 1.0 : -1.0;
                _cadCommand.ManualV3 = new CcVector3d(0.0, sign, 0.0);
                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => this.V3X);
                RaisePropertyChanged(() => this.V3Y);
                RaisePropertyChanged(() => this.V3Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }
        /// <summary>
        /// Same sign rule, producing (0,0,±1) for ManualV3.
        /// </summary>
        private void setVectorV3ZExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int val))
            {
                double sign = val > 0 ? 1.0 : -1.0;
                _cadCommand.ManualV3 = new CcVector3d(0.0, 0.0, sign);
                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => this.V3X);
                RaisePropertyChanged(() => this.V3Y);
                RaisePropertyChanged(() => this.V3Z);
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// Builds a new list on each call, so bindings receive a fresh reference. Outside
        /// top-surface mode, the list stays empty.
        /// </summary>
        private void setupSurfaceSolidPairs()
        {
            SolidSurfacePairs = new List<SolidSurfacePair>();

            if (IsChangingV3OrTopSurface && !IsChangingV3)
            {
                // Only highlighted solids are paired. For each one, a face that is already
                // selected or highlighted takes precedence over the recommended top surface.
                foreach (GmSolid solid in DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted))
                {
                    // FirstOrDefault takes the first matching face in Faces order, so if several
                    // faces of one solid are marked, only one is paired.
                    GmSurface selectedTopSurface = solid.OuterBoundary.Faces.FirstOrDefault(s => s.IsSelected || s.IsHighlighted);
                    if (selectedTopSurface != null)
                    {
                        SolidSurfacePairs.Add(new SolidSurfacePair(solid, selectedTopSurface));
                    }
                    else
                    {
                        // A solid with no marked face and no recommended surface gets no pair and
                        // does not appear in the list.
                        GmSurface recommendedTopSurface = solid.GetRecommendedShellTopSurface();
                        if (recommendedTopSurface != null)
                        {
                            SolidSurfacePairs.Add(new SolidSurfacePair(solid, recommendedTopSurface));
                            if (IsChangingV3OrTopSurface && !IsChangingV3)
                            {
                                // Selecting the recommended surface marks it, so on the next
                                // rebuild the check above finds it as the solid's chosen face.
                                recommendedTopSurface.Select();
                            }
                            else
                            {
                                recommendedTopSurface.Highlight();
                            }
                        }
                    }
                }
            }

            // Always raised, including when the list is empty, so the view clears entries left
            // from an earlier mode.
            RaisePropertyChanged(() => this.SolidSurfacePairs);
        }
        /// <summary>
        /// Groups solids by the vectors of their element type. Solids whose axes compare equal
        /// share one list entry showing the count, the sorted ids and the vector.
        /// </summary>
        private void updateElementTypesVectors()
        {
            ElementTypesVectorsV1Items.Clear();
            ElementTypesVectorsV3Items.Clear();

            var elementTypesVectorsV1Dict = new Dictionary<CcVector3d?, List<GmSolid>>();
            var elementTypesVectorsV3Dict = new Dictionary<CcVector3d?, List<GmSolid>>();

            // Reads highlighted solids while vectors are being changed and selected solids
            // otherwise. This test uses IsChangingVectors alone, unlike the label and id text
            // above.
            foreach (GmSolid solid in IsChangingVectors ? DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids)
            {
                // Solids without an element type, or whose element-type geometry is not
                // GeometryShell3D, are left out of both lists.
                if (solid.ElementType != null && solid.ElementType.Geometry is Data.ElementTypes.GeometryShell3D geomShell)
                {
                    CcVector3d lcsx = geomShell.LocalAxisX;
                    if (!elementTypesVectorsV1Dict.ContainsKey(lcsx))
                    {
                        elementTypesVectorsV1Dict[lcsx] = new List<GmSolid>();
                    }
                    elementTypesVectorsV1Dict[lcsx].Add(solid);

                    CcVector3d lcsz = geomShell.LocalAxisZ;
                    if (!elementTypesVectorsV3Dict.ContainsKey(lcsz))
                    {
                        elementTypesVectorsV3Dict[lcsz] = new List<GmSolid>();
                    }
                    elementTypesVectorsV3Dict[lcsz].Add(solid);
                }
            }

            foreach (KeyValuePair<CcVector3d?, List<GmSolid>> kvp in elementTypesVectorsV1Dict)
            {
                // "G4" keeps four significant digits, so 0.70710678 is shown as 0.7071 and 1 is
                // shown as 1.
                string vectorString = kvp.Key == null ? "Not defined" : new double[] { kvp.Key.Value.X, kvp.Key.Value.Y, kvp.Key.Value.Z }.ToStringSeparatedByComma(format: "G4");
                // Builds text such as "(2): 2,4" for two solids with ids 4 and 2 that share the
                // same axis.
                string separatedIdsString = $"({kvp.Value.Count}): {kvp.Value.Select(c => c.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma()}";
                ElementTypesVectorsV1Items.Add(new SolidsVectorItem(separatedIdsString, vectorString));
            }

            // Same formatting as the V1 loop, applied to the LocalAxisZ groups.
            foreach (KeyValuePair<CcVector3d?, List<GmSolid>> kvp in elementTypesVectorsV3Dict)
            {
                string vectorString = kvp.Key == null ? "Not defined" : new double[] { kvp.Key.Value.X, kvp.Key.Value.Y, kvp.Key.Value.Z }.ToStringSeparatedByComma(format: "G4");
                string separatedIdsString = $"({kvp.Value.Count}): {kvp.Value.Select(c => c.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma()}";
                ElementTypesVectorsV3Items.Add(new SolidsVectorItem(separatedIdsString, vectorString));
            }
        }

        /// <summary>
        /// Removes the three handlers added in the constructor before the base class disposes, so
        /// later events no longer call into this view model.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= SolidsShellVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasEscaped -= SolidsShellVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasApplied -= SolidsShellVectorsChangeCommand_WasChanged;
            base.Dispose(dispose);
        }
        #endregion
    }
    #endregion
}
