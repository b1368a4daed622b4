/*
 * A dialog view model that edits the local beam axes V1 and V3 of 3D beam solids. It holds almost
 * no state of its own: every flag, mode and manual vector is read from and written to the shared
 * SolidsBeamVectorsChangeCommand instance. Each setter pushes the change to that command,
 * refreshes its preview coordinate systems when the axes change, redraws all viewports and raises
 * change notifications for the dependent properties. Three static events route selection changes,
 * escape and apply into one handler, which rebuilds the per-axis summary lists and the front/top
 * surface pairs. Dispose removes those handlers.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class SolidsBeamVectorsChangeCSViewModel : PreDialogViewModel
    {
        #region Constructors

        /// <summary>
        /// The relay commands and axis lists must exist before updateElementTypesVectors runs,
        /// because it calls Clear on both collections. Both axes offer the same two modes: take the
        /// vector from the element type, or enter it by hand.
        /// </summary>
        public SolidsBeamVectorsChangeCSViewModel()
        {
            _cadCommand = SolidsBeamVectorsChangeCommand.Instance;

            _setVectorV1XCommand = new RelayCommand(setVectorV1XExecute);
            _setVectorV1YCommand = new RelayCommand(setVectorV1YExecute);
            _setVectorV1ZCommand = new RelayCommand(setVectorV1ZExecute);

            _setVectorV3XCommand = new RelayCommand(setVectorV3XExecute);
            _setVectorV3YCommand = new RelayCommand(setVectorV3YExecute);
            _setVectorV3ZCommand = new RelayCommand(setVectorV3ZExecute);

            AvailableModesV1 = new CcVectorVxDef[] { CcVectorVxDef.ElementType, CcVectorVxDef.UserDefined };
            AvailableModesV3 = new CcVectorVxDef[] { CcVectorVxDef.ElementType, CcVectorVxDef.UserDefined };

            // All three events are static, so this instance stays referenced by them until Dispose
            // unsubscribes it.
            SolidsBeamVectorsChangeCommand.GeometrySelectionWasChanged += SolidsBeamVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasEscaped += SolidsBeamVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasApplied += SolidsBeamVectorsChangeCommand_WasChanged;

            ElementTypesVectorsV1Items = new ObservableCollection<SolidsVectorItem>();
            ElementTypesVectorsV3Items = new ObservableCollection<SolidsVectorItem>();

            setupSolidFrontTopSurfacePairs();
            updateElementTypesVectors();
        }

        #endregion


        #region Properties

        /// <summary>
        /// Only a real change does anything. True switches the command to vector editing, and false
        /// returns it to front surface picking. The redraw comes before the notification.
        /// </summary>
        public bool IsChangingBeamVectors
        {
            get => _cadCommand.IsChangingBeamVectors;

            set
            {
                if (_cadCommand.IsChangingBeamVectors != value)
                {
                    _cadCommand.IsChangingBeamVectors = value;

                    if (value)
                        _cadCommand.SwitchToChangingVectors();

                    else
                        _cadCommand.SwitchToSelectingFrontSurfaces();

                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => IsChangingBeamVectors);
                }
            }
        }

        /// <summary>
        /// After the flag is stored, the mode is chosen by priority. Solid selection wins, then
        /// vector editing if that flag is on, otherwise front surface picking. Example: with
        /// IsChangingBeamVectors true, clearing this flag resumes vector editing, not surface
        /// picking.
        /// </summary>
        public bool IsSelectingSolids
        {
            get => _cadCommand.IsSelectingSolids;

            set
            {
                if (_cadCommand.IsSelectingSolids != value)
                {
                    _cadCommand.IsSelectingSolids = value;

                    if (_cadCommand.IsSelectingSolids)
                        _cadCommand.SwitchToSelectingSolids();

                    else if (IsChangingBeamVectors)
                        _cadCommand.SwitchToChangingVectors();

                    else
                        _cadCommand.SwitchToSelectingFrontSurfaces();

                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => IsSelectingSolids);
                }
            }
        }

        /// <summary>
        /// This setter has no equality guard, so even assigning the current value switches mode and
        /// redraws again. False means top surface picking. IsSelectingSolids is also re-raised so
        /// its binding reads the command's state after the switch.
        /// </summary>
        public bool IsSelectingFrontSurfaces
        {
            get => _cadCommand.IsSelectingFrontSurfaces;

            set
            {
                _cadCommand.IsSelectingFrontSurfaces = value;

                if (value)
                    _cadCommand.SwitchToSelectingFrontSurfaces();

                else
                    _cadCommand.SwitchToSelectingTopSurfaces();

                PreWindowManager.Instance.RedrawAllViewports();

                RaisePropertyChanged(() => IsSelectingFrontSurfaces);
                RaisePropertyChanged(() => IsSelectingSolids);
            }
        }

        public ObservableCollection<SolidsVectorItem> ElementTypesVectorsV1Items { get; private set; }

        /// <summary>
        /// The preview coordinate systems are recomputed before the redraw so the viewports show
        /// the new state. ChangeVectorV1Visibility is raised because it is derived from this flag.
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
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => ChangeVectorV1Visibility);
                    RaisePropertyChanged(() => IsChangingV1);
                }
            }
        }

        /// <summary>
        /// Visible exactly when the command is changing V1.
        /// </summary>
        public Visibility ChangeVectorV1Visibility
        {
            get
            {
                if (!_cadCommand.IsChangingV1)
                    return Visibility.Collapsed;

                else
                    return Visibility.Visible;
            }
        }

        public CcVectorVxDef[] AvailableModesV1 { get; private set; }

        /// <summary>
        /// A mode change is written to the command, the preview is rebuilt, and both V1 panel
        /// visibilities are re-raised because they depend on this value.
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
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => ElementTypesVectorsV1Visibility);
                    RaisePropertyChanged(() => UserDefinedVectorV1Visibility);
                    RaisePropertyChanged(() => SelectedModeV1);
                }
            }
        }

        /// <summary>
        /// It depends only on the V1 mode, not on IsChangingV1, unlike the matching V3 property.
        /// </summary>
        public Visibility ElementTypesVectorsV1Visibility
        {
            get
            {
                if (SelectedModeV1 != CcVectorVxDef.ElementType)
                    return Visibility.Collapsed;

                else
                    return Visibility.Visible;
            }
        }

        public Visibility UserDefinedVectorV1Visibility
        {
            get
            {
                if (SelectedModeV1 != CcVectorVxDef.UserDefined)
                    return Visibility.Collapsed;

                else
                    return Visibility.Visible;
            }
        }

        public RelayCommand SetVectorV1XCommand => _setVectorV1XCommand;

        public RelayCommand SetVectorV1YCommand => _setVectorV1YCommand;

        public RelayCommand SetVectorV1ZCommand
        {
            get { return _setVectorV1ZCommand; }
        }

        /// <summary>
        /// CcVector3d is rebuilt with only X replaced, and Y and Z are kept. Example: ManualV1 (1,
        /// 0, 0) with V1X = 0.5 gives (0.5, 0, 0). The vector is not normalised here. The guard
        /// compares doubles exactly.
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
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => V1X);
                }
            }
        }

        /// <summary>
        /// Same pattern as V1X, replacing only Y. Example: (1, 0, 0) with V1Y = 2 gives (1, 2, 0).
        /// </summary>
        public double V1Y
        {
            get => _cadCommand.ManualV1.Y;

            set
            {
                if (_cadCommand.ManualV1.Y != value)
                {
                    _cadCommand.ManualV1 = new CcVector3d(_cadCommand.ManualV1.X, value, _cadCommand.ManualV1.Z);

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => V1Y);
                }
            }
        }

        /// <summary>
        /// Same pattern, replacing only Z of ManualV1.
        /// </summary>
        public double V1Z
        {
            get => _cadCommand.ManualV1.Z;

            set
            {
                if (_cadCommand.ManualV1.Z != value)
                {
                    _cadCommand.ManualV1 = new CcVector3d(_cadCommand.ManualV1.X, _cadCommand.ManualV1.Y, value);

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => V1Z);
                }
            }
        }

        /// <summary>
        /// Beyond its own flag, this raises both V3 panel visibilities, because unlike the V1 ones
        /// they also require IsChangingV3 to be true.
        /// </summary>
        public bool IsChangingV3
        {
            get => _cadCommand.IsChangingV3;

            set
            {
                if (_cadCommand.IsChangingV3 != value)
                {
                    _cadCommand.IsChangingV3 = value;

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => ElementTypesVectorsV3Visibility);
                    RaisePropertyChanged(() => UserDefinedVectorV3Visibility);
                    RaisePropertyChanged(() => ChangeVectorV3Visibility);
                    RaisePropertyChanged(() => IsChangingV3);
                }
            }
        }

        public ObservableCollection<SolidsVectorItem> ElementTypesVectorsV3Items { get; private set; }

        public Visibility ChangeVectorV3Visibility
        {
            get
            {
                if (!_cadCommand.IsChangingV3)
                    return Visibility.Collapsed;

                else
                    return Visibility.Visible;
            }
        }

        public CcVectorVxDef[] AvailableModesV3 { get; private set; }

        /// <summary>
        /// Mirrors SelectedModeV1 for the third axis, written to ModeV3 on the command.
        /// </summary>
        public CcVectorVxDef SelectedModeV3
        {
            get => _cadCommand.ModeV3;

            set
            {
                if (_cadCommand.ModeV3 != value)
                {
                    _cadCommand.ModeV3 = value;

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => ElementTypesVectorsV3Visibility);
                    RaisePropertyChanged(() => UserDefinedVectorV3Visibility);
                    RaisePropertyChanged(() => SelectedModeV3);
                }
            }
        }

        /// <summary>
        /// Visible only when V3 is being changed and its mode is ElementType. Either condition
        /// false collapses it.
        /// </summary>
        public Visibility ElementTypesVectorsV3Visibility
        {
            get
            {
                if (!IsChangingV3 || SelectedModeV3 != CcVectorVxDef.ElementType)
                    return Visibility.Collapsed;

                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only when V3 is being changed and its mode is UserDefined.
        /// </summary>
        public Visibility UserDefinedVectorV3Visibility
        {
            get
            {
                if (!IsChangingV3 || SelectedModeV3 != CcVectorVxDef.UserDefined)
                    return Visibility.Collapsed;

                else
                    return Visibility.Visible;
            }
        }

        public RelayCommand SetVectorV3XCommand => _setVectorV3XCommand;

        public RelayCommand SetVectorV3YCommand => _setVectorV3YCommand;

        public RelayCommand SetVectorV3ZCommand
        {
            get { return _setVectorV3ZCommand; }
        }

        /// <summary>
        /// Rebuilds ManualV3 with only X replaced, then refreshes the preview and viewports.
        /// </summary>
        public double V3X
        {
            get => _cadCommand.ManualV3.X;

            set
            {
                if (_cadCommand.ManualV3.X != value)
                {
                    _cadCommand.ManualV3 = new CcVector3d(value, _cadCommand.ManualV3.Y, _cadCommand.ManualV3.Z);

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => V3X);
                }
            }
        }

        /// <summary>
        /// Rebuilds ManualV3 with only Y replaced.
        /// </summary>
        public double V3Y
        {
            get => _cadCommand.ManualV3.Y;

            set
            {
                if (_cadCommand.ManualV3.Y != value)
                {
                    _cadCommand.ManualV3 = new CcVector3d(_cadCommand.ManualV3.X, value, _cadCommand.ManualV3.Z);

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => V3Y);
                }
            }
        }

        /// <summary>
        /// Rebuilds ManualV3 with only Z replaced.
        /// </summary>
        public double V3Z
        {
            get => _cadCommand.ManualV3.Z;

            set
            {
                if (_cadCommand.ManualV3.Z != value)
                {
                    _cadCommand.ManualV3 = new CcVector3d(_cadCommand.ManualV3.X, _cadCommand.ManualV3.Y, value);

                    _cadCommand.UpdatePreviewLCSs();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => V3Z);
                }
            }
        }

        /// <summary>
        /// The counted set depends on mode. While solids are being selected or vectors changed, it
        /// is the selected solids; otherwise it is the highlighted ones. Example: three such solids
        /// give "Solids (3):".
        /// </summary>
        public string SelectedSolidsLabel
        {
            get
            {
                var solids = (IsSelectingSolids || IsChangingBeamVectors ? DataCenter.Instance.SelectedGmSolids : DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted));

                return String.Format("Solids ({0}):", solids.Count());
            }
        }

        /// <summary>
        /// The getter uses the same source rule as SelectedSolidsLabel and lists the ids in
        /// ascending order, comma separated.
        /// </summary>
        public string SelectedSolidIds
        {
            get
            {
                return (IsSelectingSolids || IsChangingBeamVectors ? DataCenter.Instance.SelectedGmSolids : DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted))
                    .Select(s => s.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma();
            }

            // If parsing or lookup fails, the setter returns with the selection unchanged; both
            // helpers are given MessageDisplayType.MLCenter.
            set
            {
                if (!ParserHelper.TryParseArraySeparatedByComma<int>(value, out int[] selectedIdsString, MessageDisplayType.MLCenter))
                    return;

                if (!FindHelper.TryFindEntities<GmSolid>(selectedIdsString, DataCenter.Instance.GmSolids, out List<GmSolid> foundSolids, MessageDisplayType.MLCenter))
                    return;

                // This flag is set on the command before the selection is rewritten. The preview
                // and viewports are then refreshed explicitly below.
                _cadCommand.DontReactOnSelectionChange = true;

                // ToArray takes a snapshot, so unselecting does not enumerate the live selection
                // while it may be changing.
                foreach (var s in DataCenter.Instance.SelectedGmSolids.ToArray())
                    s.Unselect();

                foreach (var s in foundSolids)
                {
                    // Found solids that fail the beam predicate are skipped without a message. So
                    // typing "1,2,5" where solid 2 is not a beam leaves the getter reporting only
                    // 1 and 5.
                    if (GmObjectConstants.Solid_Beam3dPredicate(s))
                        s.Select();
                }

                _cadCommand.UpdatePreviewLCSs();
                PreWindowManager.Instance.RedrawAllViewports();

                RaisePropertyChanged(() => SelectedSolidIds);
                RaisePropertyChanged(() => SelectedSolidsLabel);
            }
        }

        #endregion

        //  Podaci o solidima potrebni u user interface-u:
        
        public List<SolidSurfacesPair> SolidFrontTopSurfacePairs { get; private set; }


        #region Public method for this DialogView

        /// <summary>
        /// OK applies, then exits the command, so the changes are kept. Cancel only exits, and
        /// Apply keeps the command running for further edits.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();

            base.OKExecute();
        }

        /// <summary>
        /// The command stays active, so the dialog can go on editing after the changes are applied.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();

            base.ApplyExecute();
        }

        /// <summary>
        /// Exits without calling Apply.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();

            base.CancelExecute();
        }

        #endregion


        #region Private methods

        /// <summary>
        /// One handler serves all three events. It refreshes the preview, re-raises the selection
        /// text and every mode flag, then rebuilds the axis summary lists and the surface pairs
        /// from the current selection.
        /// </summary>
        private void SolidsBeamVectorsChangeCommand_WasChanged(object sender, EventArgs e)
        {
            _cadCommand.UpdatePreviewLCSs();

            RaisePropertyChanged(() => SelectedSolidIds);
            RaisePropertyChanged(() => SelectedSolidsLabel);

            RaisePropertyChanged(() => IsSelectingSolids);
            RaisePropertyChanged(() => IsSelectingFrontSurfaces);
            RaisePropertyChanged(() => IsChangingBeamVectors);
            RaisePropertyChanged(() => IsChangingV1);
            RaisePropertyChanged(() => IsChangingV3);

            updateElementTypesVectors();
            setupSolidFrontTopSurfacePairs();
        }

        /// <summary>
        /// The command parameter is parsed as an integer. Only its sign matters: a positive value
        /// gives +1 and zero or negative gives -1. Example: "-1" sets ManualV1 to (-1, 0, 0). A
        /// non-integer parameter does nothing. All three components are raised because all of them
        /// may change.
        /// </summary>
        private void setVectorV1XExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int id))
            {
                double sign = (id > 0 ? 1.0 : -1.0);

                _cadCommand.ManualV1 = new CcVector3d(sign, 0, 0);

                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => V1X);
                RaisePropertyChanged(() => V1Y);
                RaisePropertyChanged(() => V1Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }

        /// <summary>
        /// Same as setVectorV1XExecute but on the Y axis, giving (0, ±1, 0).
        /// </summary>
        private void setVectorV1YExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int id))
            {
                double sign = (id > 0 ? 1.0 : -1.0);

                _cadCommand.ManualV1 = new CcVector3d(0, sign, 0);

                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => V1X);
                RaisePropertyChanged(() => V1Y);
                RaisePropertyChanged(() => V1Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }

        /// <summary>
        /// Same scheme on the Z axis, giving (0, 0, ±1) for ManualV1.
        /// </summary>
        private void setVectorV1ZExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int id))
            {
                double sign = (id > 0 ? 1.0 : -1.0);

                _cadCommand.ManualV1 = new CcVector3d(0, 0, sign);

                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => V1X);
                RaisePropertyChanged(() => V1Y);
                RaisePropertyChanged(() => V1Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }

        /// <summary>
        /// Same sign rule, setting ManualV3 to (±1, 0, 0) and raising V3X, V3Y and V3Z.
        /// </summary>
        private void setVectorV3XExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int id))
            {
                double sign = (id > 0 ? 1.0 : -1.0);

                _cadCommand.ManualV3 = new CcVector3d(sign, 0, 0);

                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => V3X);
                RaisePropertyChanged(() => V3Y);
                RaisePropertyChanged(() => V3Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }

        /// <summary>
        /// Sets ManualV3 to (0, ±1, 0) from the parameter's sign.
        /// </summary>
        private void setVectorV3YExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int id))
            {
                double sign = (id > 0 ? 1.0 : -1.0);

                _cadCommand.ManualV3 = new CcVector3d(0, sign, 0);

                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => V3X);
                RaisePropertyChanged(() => V3Y);
                RaisePropertyChanged(() => V3Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }

        /// <summary>
        /// Sets ManualV3 to (0, 0, ±1) from the parameter's sign.
        /// </summary>
        private void setVectorV3ZExecute(object param)
        {
            if (int.TryParse(param.ToString(), out int id))
            {
                double sign = (id > 0 ? 1.0 : -1.0);

                _cadCommand.ManualV3 = new CcVector3d(0, 0, sign);

                _cadCommand.UpdatePreviewLCSs();

                RaisePropertyChanged(() => V3X);
                RaisePropertyChanged(() => V3Y);
                RaisePropertyChanged(() => V3Z);

                PreWindowManager.Instance.RedrawAllViewports();
            }
        }

        /// <summary>
        /// The lists are cleared and refilled in place, not replaced, so existing bindings to the
        /// ObservableCollections keep working.
        /// </summary>
        private void updateElementTypesVectors()
        {
            ElementTypesVectorsV1Items.Clear();
            ElementTypesVectorsV3Items.Clear();

            // Solids are grouped by their current axis so the list shows one row per distinct
            // direction. A separate list collects the solids whose axis is unset, shown as "Not
            // defined".
            Dictionary<CcVector3d?, List<GmSolid>> dictionaryV1 = new Dictionary<CcVector3d?, List<GmSolid>>();
            // V1 is grouped by LocalAxisX and V3 by LocalAxisZ of the beam geometry.
            Dictionary<CcVector3d?, List<GmSolid>> dictionaryV3 = new Dictionary<CcVector3d?, List<GmSolid>>();
            List<GmSolid> undefinedV1 = new List<GmSolid>();
            List<GmSolid> undefinedV3 = new List<GmSolid>();

            // Unlike SelectedSolidsLabel, this choice ignores IsChangingBeamVectors. Only active
            // solid selection uses SelectedGmSolids; otherwise highlighted solids are used.
            IEnumerable<GmSolid> selectedSolids = (!IsSelectingSolids ? DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted) : DataCenter.Instance.SelectedGmSolids);

            foreach (GmSolid solid in selectedSolids)
            {
                // Solids without an element type, or whose geometry is not GeometryBeam3D, add no
                // row to either list.
                if (solid.ElementType is not null && solid.ElementType.Geometry is GeometryBeam3D geom3D)
                {
                    // A solid joins an existing row only when its axis compares equal to that
                    // row's key. A null axis goes to the undefined list and not into the
                    // dictionary.
                    CcVector3d? key1 = geom3D.LocalAxisX;

                    if (key1.HasValue && !dictionaryV1.ContainsKey(key1))
                        dictionaryV1[key1] = new List<GmSolid>();

                    (key1.HasValue ? dictionaryV1[key1] : undefinedV1).Add(solid);

                    // The Z axis is bucketed independently, so a solid can fall in a defined V1
                    // row and the undefined V3 row.
                    CcVector3d? key2 = geom3D.LocalAxisZ;

                    if (key2.HasValue && !dictionaryV3.ContainsKey(key2))
                        dictionaryV3[key2] = new List<GmSolid>();

                    (key2.HasValue ? dictionaryV3[key2] : undefinedV3).Add(solid);
                }
            }

            //  Popunam Pick lokalne ose 1:

            foreach (KeyValuePair<CcVector3d?, List<GmSolid>> item in dictionaryV1.Concat(new[] { new KeyValuePair<CcVector3d?, List<GmSolid>>(null, undefinedV1) }).Where(i => i.Value.Count > 0))
            {
                // The undefined group is appended after the dictionary rows as a null-keyed pair
                // and is dropped when empty. Defined keys print each component with G4, keeping at
                // most four significant digits.
                string data = !item.Key.HasValue ? "Not defined" : new double[] { item.Key.Value.X, item.Key.Value.Y, item.Key.Value.Z }.ToStringSeparatedByComma(format: "G4");
                // Example: solids 7 and 3 sharing an axis give "(2): " followed by their ids in
                // ascending order, 3 then 7.
                string count = String.Format("({0}): {1}", item.Value.Count, item.Value.Select(c => c.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());

                ElementTypesVectorsV1Items.Add(new SolidsVectorItem(count, data));
            }

            //  Popunam Pick lokalne ose 3:

            foreach (KeyValuePair<CcVector3d?, List<GmSolid>> item in dictionaryV3.Concat(new[] { new KeyValuePair<CcVector3d?, List<GmSolid>>(null, undefinedV3) }).Where(i => i.Value.Count > 0))
            {
                // The same formatting as for V1, applied to the LocalAxisZ groups.
                string data = !item.Key.HasValue ? "Not defined" : new double[] { item.Key.Value.X, item.Key.Value.Y, item.Key.Value.Z }.ToStringSeparatedByComma(format: "G4");
                string count = String.Format("({0}): {1}", item.Value.Count, item.Value.Select(c => c.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());

                ElementTypesVectorsV3Items.Add(new SolidsVectorItem(count, data));
            }
        }

        //  Metoda koja samo služi tome da za svaki solid u SelectedGmSolids data list napravi po par { Solid, FrontSurface, TopSUrface } na osnovu koje se onda vizuelno pomaže da se prepoznaju 
        //  bočne ravni koje pripadaju solidima koje se trenutno menja ili sve bočne ravni.

        private void setupSolidFrontTopSurfacePairs()
        {
            // A new list is assigned rather than the old one being cleared, and the property is
            // raised at the end, so bindings pick up the new reference.
            SolidFrontTopSurfacePairs = new List<SolidSurfacesPair>();

            // The source here is the selected solids while selecting solids, and the highlighted
            // solids otherwise.
            IEnumerable<GmSolid> solids = (IsSelectingSolids ? DataCenter.Instance.SelectedGmSolids : DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted));

            foreach (GmSolid solid in solids)
            {
                GmSurface frontSurface = null;
                GmSurface topSurface = null;

                // Only the first face flagged as the selected front surface and the first flagged
                // as the selected top surface are kept. Later flagged faces are ignored.
                foreach (GmSurface surface in solid.OuterBoundary.Faces)
                {
                    if (frontSurface is null && surface.IsSelectedBeamFrontSurface)
                        frontSurface = surface;

                    if (topSurface is null && surface.IsSelectedBeamTopSurface)
                        topSurface = surface;
                }

                // Every solid gets a pair, even when neither face was found; the missing surfaces
                // stay null.
                SolidFrontTopSurfacePairs.Add(new SolidSurfacesPair(solid, frontSurface, topSurface));
            }

            RaisePropertyChanged(() => SolidFrontTopSurfacePairs);
        }

        /// <summary>
        /// The three static handlers are removed before the base dispose. Otherwise the events
        /// would keep this instance alive and keep driving its handler after the dialog closes.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            SolidsBeamVectorsChangeCommand.GeometrySelectionWasChanged -= SolidsBeamVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasEscaped -= SolidsBeamVectorsChangeCommand_WasChanged;
            InteractiveCommand.WasApplied -= SolidsBeamVectorsChangeCommand_WasChanged;

            base.Dispose(dispose);
        }

        #endregion


        /// <summary>
        /// Set to the shared command instance in the constructor. Every bound property reads and
        /// writes its state here.
        /// </summary>
        private SolidsBeamVectorsChangeCommand _cadCommand;

        /// <summary>
        /// Backing fields for the three V1 axis buttons, exposed by the SetVectorV1 command
        /// properties.
        /// </summary>
        RelayCommand _setVectorV1XCommand;
        RelayCommand _setVectorV1YCommand;
        RelayCommand _setVectorV1ZCommand;

        /// <summary>
        /// Backing fields for the matching V3 axis buttons.
        /// </summary>
        RelayCommand _setVectorV3XCommand;
        RelayCommand _setVectorV3YCommand;
        RelayCommand _setVectorV3ZCommand;
    }
}
