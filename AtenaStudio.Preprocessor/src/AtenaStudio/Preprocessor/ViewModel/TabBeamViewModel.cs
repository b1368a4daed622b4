/*
 * Backs the beam cross-section tab of an element type editor by exposing the GeometryBeam of the
 * parent BETypeViewModel's element type for binding. Most edits write to Geometry, record a script
 * entry in ScriptManager's history, raise change notifications and fire NeedToRenderFiberRaster or
 * NeedToRenderFiberCoords so the drawings refresh. Solid fibers and reinforcement bars are
 * mirrored as BeamCellViewModel collections rebuilt from Geometry, and validation combines the
 * tab's own rules with those of every cell. IsFiberRaster selects between a raster layout and a
 * coordinate-list layout. Static fields carry the last saved reference size from one instance to
 * the next, and Dispose detaches the instance from a static cell event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Depends on the parent view model for its element type, rules, labels, string format and
    /// horizontal scroll bar; Geometry is read anew from the parent on each access, so it follows
    /// whatever geometry the element type currently holds.
    /// </summary>
    public class TabBeamViewModel : ValidatedObject
    {
        /// <summary>
        /// Static, so every instance shares these three values. SaveState writes them, and the
        /// constructor reads them only for a new element type (Id 0).
        /// </summary>
        private static bool _savedState;
        private static double _previousReferenceWidth;
        private static double _previousReferenceHeight;

        /// <summary>
        /// True only while the constructor runs. It is public so that other code can tell set-up
        /// from user edits.
        /// </summary>
        public bool Initializing;

        private BETypeViewModel _beTypeViewModel;

        private RelayCommand _deleteOneSolidRowCommand;
        private RelayCommand _deleteOneBarRowCommand;
        private RelayCommand _insertOneSolidRowCommand;
        private RelayCommand _insertOneBarRowCommand;

        /// <summary>
        /// A single selection serves both the solid table and the bar table. Add, insert and delete
        /// act on whichever row was selected last.
        /// </summary>
        private BeamCellViewModel _selectedFiberCoords;
        private Material _selectedMaterial;

        private Material _firstReMaterial;

        private bool _expandReinforcement;

        private RelayCommand _generateShapeCommand;

        /// <summary>
        /// Working copies of the local axes, taken in the constructor. Each component setter
        /// compares against and changes these copies, then assigns the whole vector back to
        /// Geometry.
        /// </summary>
        private CcVector3d _localAxisX;
        private CcVector3d _localAxisZ;

        /// <summary>
        /// Raised whenever the coordinate drawing or the raster drawing must be redrawn. A missing
        /// subscriber is tolerated because every call site uses the null-conditional form.
        /// </summary>
        public event Action NeedToRenderFiberCoords;
        public event Action NeedToRenderFiberRaster;

        /// <summary>
        /// The order matters here. Rows must be wrapped before the layout is set and before
        /// ValidateAll, because both read SolidCell and ReinforcementBars. Rules and labels must
        /// exist before validation.
        /// </summary>
        public TabBeamViewModel(BETypeViewModel viewModel)
        {
            Initializing = true;
            _beTypeViewModel = viewModel;
            // The out value for the first beam material is discarded. The selected material comes
            // from the parent view model instead.
            AvailableMaterials =
                ElementType.GetAvailableBeMaterials(out Material firstBeMaterials);
            _selectedMaterial = _beTypeViewModel.SelectedMaterial;

            ReinforcementMaterials =
                ElementType.GetAvailableReMaterials(out Material firstReMaterials, true);
            // Assigned through the property, so its change notifications fire before any handler
            // is attached.
            FirstReMaterial = firstReMaterials;

            // LocalAxisX exists only on GeometryBeam3D. For other beam geometries _localAxisX
            // keeps its default value.
            if (Geometry is GeometryBeam3D beam3D) _localAxisX = beam3D.LocalAxisX;

            _localAxisZ = Geometry.LocalAxisZ;

            // A new type (Id 0), or a geometry with no solid material, receives a raster filled
            // with the selected material and a first solid coordinate row, so neither table starts
            // out empty.
            if (Geometry.ElementType.Id == 0 || Geometry.SolidMaterialIds.Count == 0)
            {
                Geometry.FillRasterByMaterial(SelectedMaterial);
                ElementGeometryIsFiberRasterSetCommand.Instance.AddFirstSolidCoords(Geometry, SelectedMaterial);
            }

            setupAvailableSolidAndRebarCells();

            if (IsFiberRaster)
                SetFiberRaster();
            else
                SetFiberCoords();
            SetRules();
            SetLabels();
            ValidateAll();

            // The saved size seeds a new type only (Id 0) and goes through the ReferenceWidth and
            // ReferenceHeight setters. When it differs from the current size, that writes to
            // Geometry and adds a script entry, and PropertyChanged has no handler attached yet.
            if (_savedState && ElementType.Id == 0)
            {
                ReferenceWidth = _previousReferenceWidth;
                ReferenceHeight = _previousReferenceHeight;
            }

            // Subscriptions are made only after the seeding above, so the initial writes are not
            // validated through OnPropertyChanged. The static NeedToRender subscription keeps this
            // instance reachable until Dispose removes it.
            PropertyChanged += OnPropertyChanged;
            BeamCellViewModel.NeedToRender += BeamCellViewModel_NeedToRender;

            _deleteOneSolidRowCommand = new RelayCommand(DeleteSolidFromFiberCoords);
            _insertOneSolidRowCommand = new RelayCommand(InsertSolidInFiberCoords);

            _deleteOneBarRowCommand = new RelayCommand(DeleteRebar);
            _insertOneBarRowCommand = new RelayCommand(InsertRebar);

            _generateShapeCommand = new RelayCommand(generateShapeExecute);
            Initializing = false;
        }

        public BETypeViewModel BETypeViewModel
        {
            get => _beTypeViewModel;
        }

        public ElementType ElementType
        {
            get => _beTypeViewModel.ElementType;
        }

        public GeometryBeam Geometry
        {
            // Is null when the element type's geometry is not a GeometryBeam. Almost every member
            // below dereferences it without a check.
            get => _beTypeViewModel.ElementType.Geometry as GeometryBeam;
        }

        public bool IsFiberRaster
        {
            get => Geometry.IsFiberRaster;
            // Switching layout records an ElementGeometryIsFiberRasterSetCommand script that
            // carries both the solid and reinforcement materials. It then rebuilds the visible
            // layout through SetFiberRaster or SetFiberCoords.
            set
            {
                if (Geometry.IsFiberRaster != value)
                {
                    Geometry.IsFiberRaster = value;

                    var script = ElementGeometryIsFiberRasterSetCommand.Instance
                        .ToScript(new Tuple<GeometryBeam, bool, Material, Material>(
                            Geometry,
                            value,
                            SelectedMaterial,
                            FirstReMaterial));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    if (value)
                        SetFiberRaster();
                    else
                        SetFiberCoords();

                    RaisePropertyChanged(() => IsFiberRaster);
                }
            }
        }

        public List<int> SolidMaterialIds
        {
            get => Geometry.SolidMaterialIds;
        }

        public ObservableCollection<BeamCellViewModel> SolidCell { get; private set; }

        public ObservableCollection<BeamCellViewModel> ReinforcementBars { get; private set; }

        public RelayCommand DeleteOneSolidRowCommand
        {
            get => _deleteOneSolidRowCommand;
        }

        public RelayCommand DeleteOneBarRowCommand
        {
            get => _deleteOneBarRowCommand;
        }

        public RelayCommand InsertOneSolidRowCommand
        {
            get => _insertOneSolidRowCommand;
        }

        public RelayCommand InsertOneBarRowCommand
        {
            get => _insertOneBarRowCommand;
        }

        public string StringFormat
        {
            get { return _beTypeViewModel.StringFormat; }
        }

        /// <summary>
        /// These lists are returned from Geometry itself, not copied, so bindings and code that
        /// change them change the geometry directly.
        /// </summary>
        public List<double> SolidWidths
        {
            get => Geometry.SolidWidths;
        }

        public List<double> SolidHeights
        {
            get => Geometry.SolidHeights;
        }

        public List<bool> SolidHeightsUserEdited
        {
            get => Geometry.SolidHeightsUserEdited;
        }

        public List<bool> SolidWidthsUserEdited
        {
            get => Geometry.SolidWidthsUserEdited;
        }

        public BeamCellViewModel SelectedFiberCoords
        {
            get => _selectedFiberCoords;
            set
            {
                if (_selectedFiberCoords != value)
                {
                    _selectedFiberCoords = value;
                    RaisePropertyChanged(() => SelectedFiberCoords);
                }
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification. Render sets both to true.
        /// </summary>
        public bool WidthEnabled { get; set; }

        public bool HeightEnabled { get; set; }

        /// <summary>
        /// Set only by SetFiberRaster (80 and 65 pixels) and SetFiberCoords (Auto). Each of those
        /// raises its own notification.
        /// </summary>
        public GridLength FiberRasterHeight { get; private set; }

        public GridLength FiberRasterWidth { get; private set; }

        public List<Material> AvailableMaterials { get; private set; }

        public Material SelectedMaterial
        {
            get => _selectedMaterial;
            set
            {
                if (_selectedMaterial != value)
                {
                    _selectedMaterial = value;
                    RaisePropertyChanged(() => SelectedMaterial);
                }
            }
        }

        /// <summary>
        /// Raising ReinforcementBars here makes bindings re-read the bar rows when the
        /// reinforcement material used for new bars changes.
        /// </summary>
        public Material FirstReMaterial
        {
            get => _firstReMaterial;
            set
            {
                if (_firstReMaterial != value)
                {
                    _firstReMaterial = value;
                    RaisePropertyChanged(() => FirstReMaterial);
                    RaisePropertyChanged(() => ReinforcementBars);
                }
            }
        }

        public List<Material> ReinforcementMaterials { get; private set; }

        public double ReferenceWidth
        {
            get => Geometry.ReferenceWidth;
            // The write happens only when the value differs and the shared rule for ReferenceWidth
            // accepts it. A rejected value leaves Geometry unchanged and records no script. In
            // raster mode the raster is redrawn, and the coordinate drawing is redrawn as well
            // only when reinforcement is expanded. SolidWidths is raised too because the
            // geometry's column widths follow the reference width.
            set
            {
                if (Geometry.ReferenceWidth != value &&
                    Rules.IsValid(nameof(ReferenceWidth), value))
                {
                    Geometry.ReferenceWidth = value;

                    var script = ElementGeometryEditCommand.Instance
                        .ToScript(new Tuple<ElementType, string, object>(Geometry.ElementType,
                            nameof(ReferenceWidth),
                            value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    if (IsFiberRaster)
                    {
                        NeedToRenderFiberRaster?.Invoke();
                        if (ExpandReinforcement)
                            NeedToRenderFiberCoords?.Invoke();
                    }
                    else NeedToRenderFiberCoords?.Invoke();

                    RaisePropertyChanged(() => SolidWidths);
                    RaisePropertyChanged(() => ReferenceWidth);
                }
            }
        }

        public double ReferenceHeight
        {
            get => Geometry.ReferenceHeight;
            // Mirrors the ReferenceWidth setter for height: it is gated by the shared rule,
            // records an ElementGeometryEditCommand script, redraws the same way and raises
            // SolidHeights with the value.
            set
            {
                if (Geometry.ReferenceHeight != value &&
                    Rules.IsValid(nameof(ReferenceHeight), value))
                {
                    Geometry.ReferenceHeight = value;

                    var script = ElementGeometryEditCommand.Instance
                        .ToScript(new Tuple<ElementType, string, object>(Geometry.ElementType,
                            nameof(ReferenceHeight),
                            value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    if (IsFiberRaster)
                    {
                        NeedToRenderFiberRaster?.Invoke();
                        if (ExpandReinforcement)
                            NeedToRenderFiberCoords?.Invoke();
                    }
                    else NeedToRenderFiberCoords?.Invoke();

                    RaisePropertyChanged(() => SolidHeights);
                    RaisePropertyChanged(() => ReferenceHeight);
                }
            }
        }

        public string BeamUnit
        {
            get => Geometry.ReferenceUnit;
            // Changing the unit records a script under GeometryBeam.ReferenceUnit and refreshes
            // every display that shows the unit. These are the reference sizes, both headers and
            // the area unit, since each header text is built from BeamAreaUnit.
            set
            {
                if (Geometry.ReferenceUnit != value)
                {
                    Geometry.ReferenceUnit = value;

                    var script = ElementGeometryEditCommand.Instance
                        .ToScript(new Tuple<ElementType, string, object>(Geometry.ElementType,
                            nameof(GeometryBeam.ReferenceUnit),
                            value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ReferenceHeight);
                    RaisePropertyChanged(() => ReferenceWidth);
                    RaisePropertyChanged(() => BeamUnit);
                    RaisePropertyChanged(() => BeamAreaUnit);
                    RaisePropertyChanged(() => SolidsHeader);
                    RaisePropertyChanged(() => ReinforcementBarsHeader);
                }
            }
        }

        public string BeamAreaUnit
        {
            // Appends "^2" to the length unit, so "m" gives "m^2". The headers turn it into a
            // superscript form through ConvertHelper.
            get => Geometry.ReferenceUnit + "^2";
        }

        public string ReferenceWidthUnit
        {
            get => BeamUnit;
        }

        public string ReferenceHeightUnit
        {
            get => BeamUnit;
        }

        public int SolidHeightsNumber
        {
            get => Geometry.SolidHeightsNumber;
            // Unlike the size setters, this one runs ElementGeometryRasterSizeSetCommand directly
            // rather than only scripting it. The false flag selects rows (heights) and the new
            // cells take SelectedMaterial. ReferenceHeight is raised because changing the row
            // count can change the stored height.
            set
            {
                if (Geometry.SolidHeightsNumber != value &&
                    Rules.IsValid(nameof(SolidHeightsNumber), value))
                {
                    ElementGeometryRasterSizeSetCommand.Instance.Execute(
                        new Tuple<GeometryBeam, bool, int, Material>(
                            Geometry,
                            false,
                            value,
                            SelectedMaterial));

                    NeedToRenderFiberRaster?.Invoke();

                    RaisePropertyChanged(() => ReferenceHeight);
                    RaisePropertyChanged(() => SolidHeightsNumber);
                }
            }
        }

        public int SolidWidthsNumber
        {
            get => Geometry.SolidWidthsNumber;
            // The same as SolidHeightsNumber, but the true flag selects columns (widths), and
            // ReferenceWidth is refreshed afterwards.
            set
            {
                if (Geometry.SolidWidthsNumber != value &&
                    Rules.IsValid(nameof(SolidWidthsNumber), value))
                {
                    ElementGeometryRasterSizeSetCommand.Instance.Execute(
                        new Tuple<GeometryBeam, bool, int, Material>(
                            Geometry,
                            true,
                            value,
                            SelectedMaterial));

                    NeedToRenderFiberRaster?.Invoke();

                    RaisePropertyChanged(() => ReferenceWidth);
                    RaisePropertyChanged(() => SolidWidthsNumber);
                }
            }
        }

        public string ReinforcementBarsHeader
        {
            // An empty list gives the fixed text with (0). Otherwise the bars' AreaST values are
            // summed, converted into the area unit and formatted with the project's view format.
            // Three bars produce "Reinforcement bars <area> <unit> (3)".
            get
            {
                if (ReinforcementBars.Count() == 0)
                {
                    return "Reinforcement bars (0)";
                }

                // Convert total area from base units to user units
                var totalArea = ReinforcementBars.Sum(a => a.AreaST);
                var convertedArea = UnitsConverter.ConvertToUserUnits(BeamAreaUnit, totalArea);
                var areaText = convertedArea.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);

                // Get formatted units with special characters
                var unitsWithSpecialChars = ConvertHelper.ReplacePowerOfBySpecialChar(BeamAreaUnit);

                return string.Format("Reinforcement bars {0} {1} ({2})",
                    areaText,
                    unitsWithSpecialChars,
                    ReinforcementBars.Count);
            }
        }

        public bool ExpandReinforcement
        {
            // Reports false whenever no reinforcement material has an Id above 0, even when the
            // stored flag is true. The setter, however, compares against the stored flag.
            get
            {
                var nReal = ReinforcementMaterials.Count(m => m.Id > 0);
                if (nReal == 0)
                {
                    return false;
                }

                return _expandReinforcement;
            }
            set
            {
                // The else branch shows the error box both when FirstReMaterial is null and when
                // the value equals the stored flag. On success the raster panel's visibility is
                // refreshed and the coordinate drawing is redrawn.
                if (_expandReinforcement != value && FirstReMaterial != null)
                {
                    _expandReinforcement = value;
                    RaisePropertyChanged(() => ExpandReinforcement);
                    RaisePropertyChanged(() => FiberRasterVisibility);
                    NeedToRenderFiberCoords?.Invoke();
                }
                else
                {
                    MessageBoxExt.Error("Cannot open reinforcement bars",
                        "There must be at least one reinforcement (bar or tendon) or steel or elastic material.");
                }
            }
        }

        public string SolidsHeader
        {
            // Built the same way as ReinforcementBarsHeader, but over the solid rows. An empty
            // collection gives "Fiber solids (0)".
            get
            {
                if (SolidCell.Count() == 0)
                {
                    return "Fiber solids (0)";
                }

                // Convert total area from base units to user units
                var totalArea = SolidCell.Sum(a => a.AreaST);
                var convertedArea = UnitsConverter.ConvertToUserUnits(BeamAreaUnit, totalArea);
                var areaText = convertedArea.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);

                // Get formatted units with special characters
                var unitsWithSpecialChars = ConvertHelper.ReplacePowerOfBySpecialChar(BeamAreaUnit);

                return string.Format("Fiber solids {0} {1} ({2})",
                    areaText,
                    unitsWithSpecialChars,
                    SolidCell.Count);
            }
        }

        public Visibility FiberRasterVisibility
        {
            get
            {
                // The raster panel is shown only when both conditions hold. In coordinate mode, or
                // with reinforcement collapsed, it is Collapsed.
                if (IsFiberRaster && ExpandReinforcement)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set by SetFiberRaster and SetFiberCoords, which raise its notification. The public
        /// setter raises none.
        /// </summary>
        public Visibility FiberCoordsVisibility { get; set; }
        public Visibility AddSolidButtonVisibility
        {
            // Hidden, not Collapsed, when rows exist, so the button keeps its layout space. A null
            // collection also yields Hidden, because a null Count does not compare equal to 0.
            get => (SolidCell?.Count == 0) ? Visibility.Visible : Visibility.Hidden;
        }

        public Visibility AddBarButtonVisibility
        {
            get => (ReinforcementBars?.Count == 0) ? Visibility.Visible : Visibility.Hidden;
        }

        public RelayCommand GenerateShapeCommand
        {
            get => _generateShapeCommand;
        }

        /// <summary>
        /// V1 is the local X axis. It is edited only for geometry types other than GeometryBeam1D.
        /// </summary>
        public Visibility VectorV1Visibility
        {
            get
            {
                return _beTypeViewModel.SelectedGeometry != ElementGeometryType.GeometryBeam1D ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads 0 for any geometry that is not a GeometryBeam3D. The setter casts with as and
        /// assumes a GeometryBeam3D, so it must only be reachable when VectorV1Visibility is
        /// Visible.
        /// </summary>
        public double LocalAxisX_X
        {
            get
            {
                return Geometry is not GeometryBeam3D ? 0 : (Geometry as GeometryBeam3D).LocalAxisX.X;
            }
            set
            {
                // Records a vector script naming the axis and the single component "x". All three
                // components are raised because Geometry receives the whole vector.
                if (_localAxisX.X != value)
                {
                    _localAxisX.X = value;
                    (Geometry as GeometryBeam3D).LocalAxisX = _localAxisX;

                    var script = ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(ElementType,
                                                                                     nameof(GeometryBeam3D.LocalAxisX),
                                                                                     "x",
                                                                                     value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => LocalAxisX_X);
                    RaisePropertyChanged(() => LocalAxisX_Y);
                    RaisePropertyChanged(() => LocalAxisX_Z);
                }
            }
        }

        public double LocalAxisX_Y
        {
            get
            {
                return Geometry is not GeometryBeam3D ? 0 : (Geometry as GeometryBeam3D).LocalAxisX.Y;
            }
            set
            {
                // The same as LocalAxisX_X, for the "y" component of the local X axis.
                if (_localAxisX.Y != value)
                {
                    _localAxisX.Y = value;
                    (Geometry as GeometryBeam3D).LocalAxisX = _localAxisX;

                    var script = ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(ElementType,
                                                                                     nameof(GeometryBeam3D.LocalAxisX),
                                                                                     "y",
                                                                                     value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => LocalAxisX_X);
                    RaisePropertyChanged(() => LocalAxisX_Y);
                    RaisePropertyChanged(() => LocalAxisX_Z);
                }
            }
        }

        public double LocalAxisX_Z
        {
            get
            {
                return Geometry is not GeometryBeam3D ? 0 : (Geometry as GeometryBeam3D).LocalAxisX.Z;
            }
            set
            {
                // The same as LocalAxisX_X, for the "z" component of the local X axis.
                if (_localAxisX.Z != value)
                {
                    _localAxisX.Z = value;
                    (Geometry as GeometryBeam3D).LocalAxisX = _localAxisX;

                    var script = ElementGeometryVectorSetCommand.Instance
                           .ToScript(new Tuple<ElementType, string, string, double>(ElementType,
                                                                                    nameof(GeometryBeam3D.LocalAxisX),
                                                                                    "z",
                                                                                    value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => LocalAxisX_X);
                    RaisePropertyChanged(() => LocalAxisX_Y);
                    RaisePropertyChanged(() => LocalAxisX_Z);
                }
            }
        }

        /// <summary>
        /// Available for every beam geometry. The setter changes the cached _localAxisZ and writes
        /// it back whole, so components set elsewhere on Geometry after construction are not
        /// reflected in the cache.
        /// </summary>
        public double LocalAxisZ_X
        {
            get => Geometry.LocalAxisZ.X;
            set
            {
                if (_localAxisZ.X != value)
                {
                    _localAxisZ.X = value;
                    Geometry.LocalAxisZ = _localAxisZ;

                    var script = ElementGeometryVectorSetCommand.Instance
                           .ToScript(new Tuple<ElementType, string, string, double>(ElementType,
                                                                                    nameof(Geometry.LocalAxisZ),
                                                                                    "x",
                                                                                    value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => LocalAxisZ_X);
                    RaisePropertyChanged(() => LocalAxisZ_Y);
                    RaisePropertyChanged(() => LocalAxisZ_Z);
                }
            }
        }

        public double LocalAxisZ_Y
        {
            get => Geometry.LocalAxisZ.Y;
            set
            {
                // The same as LocalAxisZ_X, for the "y" component.
                if (_localAxisZ.Y != value)
                {
                    _localAxisZ.Y = value;
                    Geometry.LocalAxisZ = _localAxisZ;

                    var script = ElementGeometryVectorSetCommand.Instance
                           .ToScript(new Tuple<ElementType, string, string, double>(ElementType,
                                                                                    nameof(Geometry.LocalAxisZ),
                                                                                    "y",
                                                                                    value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => LocalAxisZ_X);
                    RaisePropertyChanged(() => LocalAxisZ_Y);
                    RaisePropertyChanged(() => LocalAxisZ_Z);
                }
            }
        }

        public double LocalAxisZ_Z
        {
            get => Geometry.LocalAxisZ.Z;
            set
            {
                // The same as LocalAxisZ_X, for the "z" component.
                if (_localAxisZ.Z != value)
                {
                    _localAxisZ.Z = value;
                    Geometry.LocalAxisZ = _localAxisZ;

                    var script = ElementGeometryVectorSetCommand.Instance
                           .ToScript(new Tuple<ElementType, string, string, double>(ElementType,
                                                                                    nameof(Geometry.LocalAxisZ),
                                                                                    "z",
                                                                                    value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => LocalAxisZ_X);
                    RaisePropertyChanged(() => LocalAxisZ_Y);
                    RaisePropertyChanged(() => LocalAxisZ_Z);
                }
            }
        }

        /// <summary>
        /// A simple flag edit: write to Geometry, record an ElementGeometryEditCommand script under
        /// the GeometryBeam property name, and notify. No redraw follows.
        /// </summary>
        public bool ReduceTau_XY
        {
            get
            {
                return Geometry.ReduceTau_XY;
            }
            set
            {
                if (Geometry.ReduceTau_XY != value)
                {
                    Geometry.ReduceTau_XY = value;

                    var script = ElementGeometryEditCommand.Instance
                            .ToScript(new Tuple<ElementType, string, object>(Geometry.ElementType,
                                                                             nameof(GeometryBeam.ReduceTau_XY),
                                                                             value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ReduceTau_XY);
                }
            }
        }

        public bool ReduceTau_XZ
        {
            get
            {
                return Geometry.ReduceTau_XZ;
            }
            set
            {
                if (Geometry.ReduceTau_XZ != value)
                {
                    Geometry.ReduceTau_XZ = value;

                    var script = ElementGeometryEditCommand.Instance
                            .ToScript(new Tuple<ElementType, string, object>(Geometry.ElementType,
                                                                             nameof(GeometryBeam.ReduceTau_XZ),
                                                                             value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ReduceTau_XZ);
                }
            }
        }

        /// <summary>
        /// Follows the same edit-and-script pattern as the ReduceTau flags. The value is not
        /// checked against Rules before it is written.
        /// </summary>
        public int NumberOfIPsInR
        {
            get
            {
                return Geometry.NumberOfIPsInR;
            }
            set
            {
                if (Geometry.NumberOfIPsInR != value)
                {
                    Geometry.NumberOfIPsInR = value;

                    var script = ElementGeometryEditCommand.Instance
                            .ToScript(new Tuple<ElementType, string, object>(Geometry.ElementType,
                                                                             nameof(GeometryBeam.NumberOfIPsInR),
                                                                             value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => NumberOfIPsInR);
                }
            }
        }

        /// <summary>
        /// Both are computed from the aggregated lists below, so an error in any solid or bar row
        /// counts as an error of the tab.
        /// </summary>
        public override bool HasTrueErrors => Errors.Count() > 0;
        public override bool HasWarnings => Warnings.Count() > 0;

        /// <summary>
        /// Collects the tab's own messages first, then those of each solid row and each bar row, in
        /// table order. A new list is built on every read.
        /// </summary>
        public override IEnumerable<string> Errors
        {
            get
            {
                var allErrors = new List<string>();
                allErrors.AddRange(base.Errors);
                foreach (var solid in SolidCell)
                {
                    allErrors.AddRange(solid.Errors);
                }
                foreach (var bar in ReinforcementBars)
                {
                    allErrors.AddRange(bar.Errors);
                }

                return allErrors;
            }
        }

        public override IEnumerable<string> Warnings
        {
            get
            {
                var allWarnings = new List<string>();
                allWarnings.AddRange(base.Warnings);
                foreach (var solid in SolidCell)
                {
                    allWarnings.AddRange(solid.Warnings);
                }
                foreach (var bar in ReinforcementBars)
                {
                    allWarnings.AddRange(bar.Warnings);
                }

                return allWarnings;
            }
        }

        /// <summary>
        /// Stores the current size in the static fields, so the next instance created for a new
        /// element type starts at this width and height.
        /// </summary>
        public override void SaveState()
        {
            base.SaveState();
            _previousReferenceWidth = ReferenceWidth;
            _previousReferenceHeight = ReferenceHeight;
            _savedState = true;
        }

        /// <summary>
        /// Re-applies the layout for the current mode and enables both size inputs. No notification
        /// is raised for WidthEnabled or HeightEnabled.
        /// </summary>
        public void Render()
        {
            if (Geometry.IsFiberRaster)
                SetFiberRaster();
            else
                SetFiberCoords();

            WidthEnabled = HeightEnabled = true;
        }

        /// <summary>
        /// Lets Geometry redistribute its rows for the given height. No script is recorded and no
        /// redraw event fires here; only the bound values are refreshed.
        /// </summary>
        public void UpdateRows(double height)
        {
            Geometry.UpdateRows(height);
            RaisePropertyChanged(() => SolidHeights);
            RaisePropertyChanged(() => ReferenceHeight);
        }

        /// <summary>
        /// The column counterpart of UpdateRows, refreshing SolidWidths and ReferenceWidth.
        /// </summary>
        public void UpdateColumns(double width)
        {
            Geometry.UpdateColumns(width);
            RaisePropertyChanged(() => SolidWidths);
            RaisePropertyChanged(() => ReferenceWidth);
        }

        /// <summary>
        /// Validates each changed property with ElementType set as ActiveState.ValidatedObject,
        /// then clears it. Notifications named HasErrors are not validated.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors")
                return;
            ActiveState.ValidatedObject = ElementType;
            Validate(e.PropertyName);
            ActiveState.ValidatedObject = null;
        }

        protected override void SetRules()
        {
            // Shares the parent's rule set rather than copying it. That is why ReferenceWidth and
            // the count setters can call Rules.IsValid with their own names.
            _rules = _beTypeViewModel.Rules;
        }

        protected override void SetLabels()
        {
            // Copies the parent's labels into a new dictionary and adds names for the six axis
            // components, so the parent's dictionary is left unchanged.
            _propertyLabels = new Dictionary<string, string>(_beTypeViewModel.PropertyLabels)
            {
                [nameof(LocalAxisX_X)] = "Vector V1-X",
                [nameof(LocalAxisX_Y)] = "Vector V1-Y",
                [nameof(LocalAxisX_Z)] = "Vector V1-Z",
                [nameof(LocalAxisZ_X)] = "Vector V3-X",
                [nameof(LocalAxisZ_Y)] = "Vector V3-Y",
                [nameof(LocalAxisZ_Z)] = "Vector V3-Z"
            };
        }

        public override bool ValidateAll()
        {
            // Uses the non-short-circuit & so every solid and bar is validated even after an
            // earlier false. The result is true only if the base check and all cell checks return
            // true.
            ActiveState.ValidatedObject = ElementType;
            var anyErrors = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            foreach (var solid in SolidCell)
            {
                anyErrors = solid.ValidateAll() & anyErrors;
            }
            foreach (var bar in ReinforcementBars)
            {
                anyErrors = bar.ValidateAll() & anyErrors;
            }

            return anyErrors;
        }

        /// <summary>
        /// An empty table gets a first row from ElementGeometryIsFiberRasterSetCommand. Otherwise a
        /// new row copies the selected row's area, coordinates and enabled state with
        /// SelectedMaterial, which requires SelectedFiberCoords to be set. Either way the new
        /// geometry cell is the last one and is wrapped here. No script is recorded in this method.
        /// </summary>
        public void AddSolidRow()
        {
            if (SolidCell.Count == 0)
            {
                ElementGeometryIsFiberRasterSetCommand.Instance.AddFirstSolidCoords(Geometry, SelectedMaterial);
            }
            else
            {
                ElementGeometrySolidCoordsAddCommand.Instance.AddSolidCoord(
                    Geometry, SelectedMaterial, SelectedFiberCoords.AreaST,
                    SelectedFiberCoords.CoordS, SelectedFiberCoords.CoordT,
                    SelectedFiberCoords.Enabled);
            }
            SolidCell.Add(new BeamCellViewModel(Geometry.SolidCell.Last(), false));
            RaisePropertyChanged(() => SolidCell);
            RaisePropertyChanged(() => SolidsHeader);
        }

        /// <summary>
        /// The bar counterpart of AddSolidRow. New bars use FirstReMaterial, and their values are
        /// copied from the shared selection, which may be a solid row.
        /// </summary>
        public void AddRebarRow()
        {
            if (ReinforcementBars.Count == 0)
            {
                ElementGeometryIsFiberRasterSetCommand.Instance.AddFirstRebarCoords(Geometry, FirstReMaterial);
            }
            else
            {
                ElementGeometryRebarCoordsAddCommand.Instance.AddRebarCoords(
                    Geometry, FirstReMaterial, SelectedFiberCoords.AreaST,
                    SelectedFiberCoords.CoordS, SelectedFiberCoords.CoordT,
                    SelectedFiberCoords.Enabled);
            }
            ReinforcementBars.Add(new BeamCellViewModel(Geometry.ReinforcementBars.Last(), true));
            RaisePropertyChanged(() => ReinforcementBars);
            RaisePropertyChanged(() => ReinforcementBarsHeader);
        }

        /// <summary>
        /// After adding, the new row becomes the selection, so the recorded script carries the new
        /// row's values. The add button's visibility is refreshed only when the first row has just
        /// appeared.
        /// </summary>
        private void InsertSolidInFiberCoords(object obj)
        {
            // A table row's button passes its row, which then is the selected one.
            if (obj is BeamCellViewModel row) SelectedFiberCoords = row;
            AddSolidRow();
            SelectedFiberCoords = SolidCell.Last();
            var script = ElementGeometrySolidCoordsAddCommand.Instance.ToScript(
                new Tuple<GeometryBeam, Material, double, double, double, bool>(
                    Geometry, SelectedMaterial, SelectedFiberCoords.AreaST,
                    SelectedFiberCoords.CoordS, SelectedFiberCoords.CoordT,
                    SelectedFiberCoords.Enabled));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
            RaisePropertyChanged(() => SolidCell);
            if (SolidCell.Count == 1)
                RaisePropertyChanged(() => AddSolidButtonVisibility);

            NeedToRenderFiberCoords?.Invoke();
        }

        /// <summary>
        /// The same flow as InsertSolidInFiberCoords, for bars. The raster is also redrawn in
        /// raster mode, since bars are drawn on it.
        /// </summary>
        private void InsertRebar(object obj)
        {
            // A table row's button passes its row, which then is the selected one.
            if (obj is BeamCellViewModel row) SelectedFiberCoords = row;
            AddRebarRow();
            SelectedFiberCoords = ReinforcementBars.Last();
            var script = ElementGeometryRebarCoordsAddCommand.Instance.ToScript(
                new Tuple<GeometryBeam, Material, double, double, double, bool>(
                    Geometry, FirstReMaterial, SelectedFiberCoords.AreaST,
                    SelectedFiberCoords.CoordS, SelectedFiberCoords.CoordT,
                    SelectedFiberCoords.Enabled));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
            RaisePropertyChanged(() => ReinforcementBars);
            if (ReinforcementBars.Count == 1)
                RaisePropertyChanged(() => AddBarButtonVisibility);

            if (IsFiberRaster)
                NeedToRenderFiberRaster?.Invoke();

            NeedToRenderFiberCoords?.Invoke();
        }

        /// <summary>
        /// The view row is removed before the geometry is asked to delete the id. A script is
        /// recorded only when DeleteSolid reports success, but the view row stays removed either
        /// way. SelectedFiberCoords must be set.
        /// </summary>
        private void DeleteSolidFromFiberCoords(object obj)
        {
            // A table row's button passes its row, which then is the selected one.
            if (obj is BeamCellViewModel row) SelectedFiberCoords = row;
            var id = SelectedFiberCoords.Id;
            SolidCell.Remove(SelectedFiberCoords);
            if (ElementGeometrySolidCoordsDeleteCommand.Instance.DeleteSolid(Geometry, id))
            {
                var script = ElementGeometrySolidCoordsDeleteCommand.Instance.ToScript(
                new Tuple<GeometryBeam, int>(
                    Geometry, id));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            RaisePropertyChanged(() => SolidCell);
            RaisePropertyChanged(() => SolidsHeader);
            if (SolidCell.Count == 0)
                RaisePropertyChanged(() => AddSolidButtonVisibility);

            NeedToRenderFiberCoords?.Invoke();
        }

        /// <summary>
        /// The bar counterpart of DeleteSolidFromFiberCoords. The raster is also redrawn in raster
        /// mode.
        /// </summary>
        private void DeleteRebar(object obj)
        {
            // A table row's button passes its row, which then is the selected one.
            if (obj is BeamCellViewModel row) SelectedFiberCoords = row;
            var id = SelectedFiberCoords.Id;
            ReinforcementBars.Remove(SelectedFiberCoords);
            if (ElementGeometryRebarCoordsDeleteCommand.Instance.DeleteRebar(Geometry, id))
            {
                var script = ElementGeometryRebarCoordsDeleteCommand.Instance.ToScript(
                new Tuple<GeometryBeam, int>(
                    Geometry, id));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            RaisePropertyChanged(() => ReinforcementBars);
            RaisePropertyChanged(() => ReinforcementBarsHeader);
            if (ReinforcementBars.Count == 0)
                RaisePropertyChanged(() => AddBarButtonVisibility);

            if (IsFiberRaster)
                NeedToRenderFiberRaster?.Invoke();

            NeedToRenderFiberCoords?.Invoke();
        }

        /// <summary>
        /// Raster mode uses fixed 80 by 65 pixel cells and lets the parent scroll horizontally.
        /// Both drawings are redrawn, because bars can be shown over the raster.
        /// </summary>
        private void SetFiberRaster()
        {
            FiberCoordsVisibility = Visibility.Collapsed;
            FiberRasterWidth = new GridLength(80, GridUnitType.Pixel);
            FiberRasterHeight = new GridLength(65, GridUnitType.Pixel);
            _beTypeViewModel.HorizontalScrollBar = ScrollBarVisibility.Auto;
            RaisePropertyChanged(() => ReferenceWidth);
            RaisePropertyChanged(() => ReferenceHeight);
            RaisePropertyChanged(() => FiberRasterWidth);
            RaisePropertyChanged(() => FiberRasterHeight);
            RaisePropertyChanged(() => FiberRasterVisibility);
            RaisePropertyChanged(() => FiberCoordsVisibility);
            _beTypeViewModel.RaisePropertyChanged(() => _beTypeViewModel.HorizontalScrollBar);

            NeedToRenderFiberRaster?.Invoke();
            NeedToRenderFiberCoords?.Invoke();
        }

        /// <summary>
        /// Coordinate mode sizes its grid automatically and disables horizontal scrolling on the
        /// parent. Only the coordinate drawing is redrawn, and that happens before the
        /// notifications.
        /// </summary>
        private void SetFiberCoords()
        {
            FiberCoordsVisibility = Visibility.Visible;
            FiberRasterHeight = FiberRasterWidth = GridLength.Auto;
            _beTypeViewModel.HorizontalScrollBar = ScrollBarVisibility.Disabled;
            NeedToRenderFiberCoords?.Invoke();

            RaisePropertyChanged(() => ReferenceWidth);
            RaisePropertyChanged(() => ReferenceHeight);
            RaisePropertyChanged(() => FiberRasterVisibility);
            RaisePropertyChanged(() => FiberCoordsVisibility);
            RaisePropertyChanged(() => FiberRasterWidth);
            RaisePropertyChanged(() => FiberRasterHeight);
            _beTypeViewModel.RaisePropertyChanged(() => _beTypeViewModel.HorizontalScrollBar);
        }

        /// <summary>
        /// A param whose text is "1" always selects the bar-coordinate generator. Any other value
        /// selects the shape generator for the current mode, raster or coordinates. param must not
        /// be null because ToString is called on it.
        /// </summary>
        private void generateShapeExecute(object param)
        {
            var beamElementType = _beTypeViewModel.ElementType as BEType;
            ActiveState.TemplatedObject = beamElementType;

            GeneratorTemplateParameter<ElementType> generateFunction = null;
            if(IsFiberRaster)
            {
                generateFunction = param.ToString() == "1" ?
                                        beamElementType.GenerateRebarCoordsParameter :
                                        beamElementType.GenerateShapeRasterParameter;
            }
            else
            {
                generateFunction = param.ToString() == "1" ?
                                        beamElementType.GenerateRebarCoordsParameter :
                                        beamElementType.GenerateShapeCoordsParameter;
            }

            var generateVM = new TemplateSubGenerateViewModel<ElementType>(generateFunction);
            using (var generateVMW = new TemplateSubGenerateWindow<ElementType>(generateVM))
            {
                // The available sub-generators are saved so they can be restored if the dialog is
                // cancelled. The currently selected generator's on-change functions run before the
                // dialog opens. Everything done while the dialog is open is collected in an inner
                // script batch.
                generateVM.SaveAvailableSubGenerators();
                var subgeneratorCode = TemplatesManager.GetGenOrSubGenKey(generateVM.Prototype,
                                                                          generateVM.SelectedSubGenerator);
                var generator = generateVM.ParentObjectWithSubGenerators.SubGenerators[subgeneratorCode];
                generator.ExecuteOnChangeFunctions();
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();
                if (generateVMW.ShowDialog() == true)
                {
                    // The key is looked up again after the dialog, because the user may have
                    // picked another sub-generator.
                    subgeneratorCode = TemplatesManager.GetGenOrSubGenKey(generateVM.ParentObject.Prototype,
                                                                              generateVM.SelectedSubGenerator);
                    // If the selected generator cannot be found, the batch is cancelled, the
                    // generators are restored and ActiveState.TemplatedObject is cleared.
                    if (!FindHelper.TryFindEntity<TemplateGenerator<ElementType>>(
                                                    subgeneratorCode,
                                                    generateVM.ParentObjectWithSubGenerators.SubGenerators,
                                                    out generator))
                    {
                        ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        generateVM.RestoreAvailableSubGenerators();
                        ActiveState.TemplatedObject = null;
                        return;
                    }
                    generateFunction.GeneratorName = generator.Name;
                    // Runs the chosen generator on the element type. The rows are then rewrapped
                    // from the regenerated geometry, the active drawing is redrawn and everything
                    // is revalidated before the batch is closed as one script entry.
                    ElementTypeSubGeneratorRunCommand.Instance.Execute(
                        new Tuple<ElementType, TemplateGenerator<ElementType>>(
                            generateVM.ParentObject, generator));
                    setupAvailableSolidAndRebarCells();
                    if (IsFiberRaster)
                        NeedToRenderFiberRaster?.Invoke();
                    else
                        NeedToRenderFiberCoords?.Invoke();
                    UpdateAllProperties();
                    ValidateAll();

                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                }
                else
                {
                    ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                    generateVM.RestoreAvailableSubGenerators();
                }
            }

            // Cleared on both the OK and cancel paths. The not-found path clears it itself before
            // returning.
            ActiveState.TemplatedObject = null;
        }

        /// <summary>
        /// Wraps the rows of the element type's present geometry, e.g. after its main type changed.
        /// </summary>
        public void ReloadRows()
        {
            setupAvailableSolidAndRebarCells();
            Render();
        }


        /// <summary>
        /// Replaces both collections with new instances rather than clearing them, so the
        /// notifications at the end are what make bindings pick up the new rows. The flag passed to
        /// BeamCellViewModel is false for solids and true for bars.
        /// </summary>
        private void setupAvailableSolidAndRebarCells()
        {
            SolidCell = new ObservableCollection<BeamCellViewModel>();
            foreach (var item in Geometry.SolidCell)
            {
                SolidCell.Add(new BeamCellViewModel(item, false));
            }

            ReinforcementBars = new ObservableCollection<BeamCellViewModel>();
            foreach (var item in Geometry.ReinforcementBars)
            {
                ReinforcementBars.Add(new BeamCellViewModel(item, true));
            }

            RaisePropertyChanged(() => SolidCell);
            RaisePropertyChanged(() => ReinforcementBars);
        }

        /// <summary>
        /// Handles the static event, so a render request from any BeamCellViewModel reaches every
        /// subscribed tab. Both headers are refreshed because a cell's area may have changed.
        /// </summary>
        private void BeamCellViewModel_NeedToRender()
        {
            if (IsFiberRaster)
                NeedToRenderFiberRaster?.Invoke();
            NeedToRenderFiberCoords?.Invoke();
            RaisePropertyChanged(() => SolidsHeader);
            RaisePropertyChanged(() => ReinforcementBarsHeader);
        }

        protected override void Dispose(bool disposing)
        {
            // Both handlers must be detached. The static NeedToRender event would otherwise keep
            // this instance alive and keep calling it.
            PropertyChanged -= OnPropertyChanged;
            BeamCellViewModel.NeedToRender -= BeamCellViewModel_NeedToRender;
            base.Dispose(disposing);
        }
    }
}
