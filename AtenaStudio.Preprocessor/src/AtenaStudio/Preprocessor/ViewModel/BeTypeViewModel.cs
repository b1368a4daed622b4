/*
 * Drives a dialog that creates a new building element type or edits an existing one. The
 * constructors either build a fresh record from a main type or wrap a given one, and commonInit
 * then fills the choice lists, restores remembered choices for new types and logs a creation
 * script. Most property setters write straight into the wrapped record, add a script for the
 * change to the shared script history, and raise notifications for the properties that depend on
 * it. Picking a geometry rebuilds the beam or shell tab view model through SetMeshParameters, and
 * picking a main type swaps in a new record. SaveState copies the current choices into static
 * fields, which are shared by all instances, so the next create dialog starts from them.
 */
namespace AtenaStudio.Preprocessor.ViewModel
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using Commands;
    using Data;
    using Data.ElementTypes;
    using Data.GeometricModel;
    using Data.Materials;
    using Data.Scripting;
    using Data.Storage;
    using Data.T3d;
    using Helpers;
    using Settings;
    using UserInterface;
    using Utils;

    #endregion // Using Directives

    /// <summary>
    /// _elementType and _idOld come from the base class. _idOld is 0 while a type is being created
    /// and holds the edited type's Id otherwise, and commonInit, CanAssignToGeometry and
    /// setupAutomaticName branch on it.
    /// </summary>
    public class BETypeViewModel : ElementTypeViewModel
    {
        #region Fields

        /// <summary>
        /// These static fields are shared by every instance. _savedState stays false until some
        /// dialog calls SaveState, and from then on each new-type dialog restores the four stored
        /// choices in commonInit.
        /// </summary>
        private static bool _savedState = false;
        private static GmObjectType _previousTargetGmType;
        private static ElementGeometryType _previousSelectedGeometry;
        private static bool _previousFEMeshQuadratic;
        private static Material _previousSelectedMaterial;

        /// <summary>
        /// The stamp is handed to ElementTypeMainTypeChangeCommand when the main type changes.
        /// </summary>
        private CommandStamp _stamp;
        /// <summary>
        /// Setting one of these flags to true clears the other two directly in their fields, so no
        /// notifications are raised for the cleared flags.
        /// </summary>
        private bool _curveButton;
        private bool _surfaceButton;
        private bool _solidButton;
        /// <summary>
        /// This is kept apart from the record so that setupAutomaticName and the main-type setter
        /// can compare against it and build names from it.
        /// </summary>
        private BEMainType _selectedBEType;
        /// <summary>
        /// The material is not stored on the record. It only feeds the creation script and
        /// SaveState.
        /// </summary>
        private Material _selectedMaterial;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Builds a fresh record for the main type. The subtype view model is created before
        /// commonInit, so it already exists when commonInit's setters and helpers run.
        /// </summary>
        public BETypeViewModel(BEMainType mainType, CommandStamp stamp)
        {
            _elementType = BETypeHelper.CreateBEType(mainType);
            _stamp = stamp;
            DialogTitle = "Create new building element type";
            _idOld = 0;
            this.ElementSubtypeViewModel = new BeSubtypeViewModel(this);
            commonInit(mainType);
            HorizontalScrollBar = ScrollBarVisibility.Auto;
        }

        /// <summary>
        /// Wraps the given record itself, so every setter edits it in place. Because _idOld is the
        /// record's Id, commonInit skips the creation script and takes the material from the type's
        /// own materials.
        /// </summary>
        public BETypeViewModel(BEType beType, CommandStamp stamp)
        {
            _elementType = beType;
            _stamp = stamp;
            DialogTitle = "Edit building element type";
            _idOld = _elementType.Id;
            this.ElementSubtypeViewModel = new BeSubtypeViewModel(this);
            commonInit(beType.BEMainType);
            // For beam geometries an extra notification is raised after commonInit, so the beam
            // tab shows when an existing beam type is opened.
            if (_elementType.Geometry is GeometryBeam1D || _elementType.Geometry is GeometryBeam3D)
                this.RaisePropertyChanged(() => TabBeamVisibility);
        }

        /// <summary>
        /// Shared setup for both constructors. It must run after _elementType, _idOld and the
        /// subtype view model are set.
        /// </summary>
        private void commonInit(BEMainType mainType)
        {
            // The unknown main type and the kinds BETypeHelper makes no record for are excluded
            // from the selectable main types.
            AvailableMainTypes = HelperFunctions.GetValuesOfEnum<BEMainType>(BEMainType.None).Where(t => BETypeHelper.CreateBEType(t) != null).ToArray();
            // The field is written directly because the SelectedBEType setter would build a
            // replacement record.
            _selectedBEType = mainType;

            SetEnabledButton();
            AvailableGeometry = GetGeometryTypes(_elementType.TargetGmType);

            Material defaultMaterial;
            // The available materials are returned, and the out value is the fallback used for new
            // types.
            AvailableMaterials = ElementType.GetAvailableBeMaterials(out defaultMaterial);

            if (_idOld == 0)
            {
                // Passing false writes the generated name straight into the record, bypassing the
                // Name setter's validation and script. This way the name is already on the record
                // when the creation script is built below.
                setupAutomaticName(false);

                if (_savedState)
                {
                    // A remembered material is reused only if it is still offered. For example, if
                    // that material is no longer in the list, the default is used instead.
                    if (_previousSelectedMaterial != null && AvailableMaterials.Contains(_previousSelectedMaterial))
                        SelectedMaterial = _previousSelectedMaterial;
                    else
                        SelectedMaterial = defaultMaterial;

                    // The creation script is logged before the remembered values are applied, so
                    // the edit scripts those setters add come after it in the history.
                    string script = ElementTypeCreateCommand.Instance.ToScript(new Tuple<ElementType, Material>
                        (_elementType, SelectedMaterial));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The order matters. The TargetGmType setter resets SelectedGeometry to the
                    // first available entry, so the remembered geometry has to be applied after
                    // it. The geometry setter then forces FEMeshQuadratic to true for beams and
                    // shells, so the remembered mesh flag is applied last.
                    TargetGmType = _previousTargetGmType;
                    SelectedGeometry = _previousSelectedGeometry;
                    FEMeshQuadratic = _previousFEMeshQuadratic;
                }
                else
                {
                    SelectedMaterial = defaultMaterial;

                    string script = ElementTypeCreateCommand.Instance.ToScript(new Tuple<ElementType, Material>
                        (_elementType, SelectedMaterial));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }
            }
            else
                SelectedMaterial = _elementType.AllMaterials.FirstOrDefault();

            InitializeProperties();
            // This runs even when no setter changed the geometry. That covers the case where the
            // geometry already matched, so the tabs are still built.
            SetMeshParameters(SelectedGeometry);
        }

        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Returns null when the geometry is not 2D, which is why the members below test the
        /// geometry with is first.
        /// </summary>
        public Geometry2D Geometry2D
        {
            get { return _elementType.Geometry as Geometry2D; }
        }

        public string DialogTitle { get; set; }

        /// <summary>
        /// Errors of the subtype view model count here, although they are not part of Errors below.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !HasTrueErrors && !this.ElementSubtypeViewModel.HasTrueErrors;
            }
        }

        /// <summary>
        /// Assigning is offered only while creating a type, and only if at least one object of the
        /// target kind exists. For example, a Surface target with zero GmSurfaces gives false. Any
        /// other target kind always gives false.
        /// </summary>
        public override bool CanAssignToGeometry
        {
            get
            {
                return _idOld == 0 &&
                    (TargetGmType == GmObjectType.Curve && DataCenter.Instance.GmCurves.Count > 0 ||
                    TargetGmType == GmObjectType.Surface && DataCenter.Instance.GmSurfaces.Count > 0 ||
                    TargetGmType == GmObjectType.Solid && DataCenter.Instance.GmSolids.Count > 0);
            }
        }

        public ElementSubtypeViewModel ElementSubtypeViewModel { get; set; }

        public TabBeamViewModel TabBeamViewModel { get; set; }

        public TabShellViewModel TabShellViewModel { get; set; }

        /// <summary>
        /// A real change is logged, and then the geometry choices are reset to those valid for the
        /// new target kind.
        /// </summary>
        public GmObjectType TargetGmType
        {
            get
            {
                return _elementType.TargetGmType;
            }
            set
            {
                if (_elementType.TargetGmType != value)
                {
                    _elementType.TargetGmType = value;
                    string script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType, "TargetGmType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    AvailableGeometry = GetGeometryTypes(value);
                    // Assigning the geometry here runs the SelectedGeometry setter. That setter
                    // logs its own script after the target-kind script and rebuilds the tabs.
                    SelectedGeometry = AvailableGeometry.FirstOrDefault();

                    this.RaisePropertyChanged(() => OkCommandLabel);
                    this.RaisePropertyChanged(() => UsedFETypes);
                    this.RaisePropertyChanged(() => AvailableGeometry);
                    this.RaisePropertyChanged(() => TargetGmType);
                }
            }
        }

        /// <summary>
        /// Only a change to true acts. Setting it to false leaves the target kind and the other
        /// flags as they are.
        /// </summary>
        public bool CurveButton
        {
            get
            {
                return _curveButton;
            }
            set
            {
                if (_curveButton != value)
                {
                    _curveButton = value;

                    if (value)
                    {
                        // The target kind is set before the other flags are cleared. Both steps
                        // happen before the getter is read again.
                        TargetGmType = GmObjectType.Curve;
                        _surfaceButton = _solidButton = false;
                    }
                }
            }
        }

        public bool SurfaceButton
        {
            get
            {
                return _surfaceButton;
            }
            set
            {
                if (_surfaceButton != value)
                {
                    _surfaceButton = value;

                    if (value)
                    {
                        TargetGmType = GmObjectType.Surface;
                        _curveButton = _solidButton = false;
                    }
                }
            }
        }

        public bool SolidButton
        {
            get
            {
                return _solidButton;
            }
            set
            {
                if (_solidButton != value)
                {
                    _solidButton = value;

                    if (value)
                    {
                        TargetGmType = GmObjectType.Solid;
                        _curveButton = _surfaceButton = false;
                    }
                }
            }
        }

        public ElementGeometryType[] AvailableGeometry { get; private set; }
        /// <summary>
        /// The value is read from the record's geometry object. A different kind replaces that
        /// whole object with one made by ElementGeometryHelper.
        /// </summary>
        public ElementGeometryType SelectedGeometry
        {
            get
            {
                return _elementType.Geometry.GeometryType;
            }
            set
            {
                if (_elementType.Geometry.GeometryType != value)
                {
                    _elementType.Geometry = ElementGeometryHelper.CreateGeometry(value, _elementType);
                    // The rules and labels are refreshed for the new geometry before its script is
                    // logged and the tabs are rebuilt.
                    SetRules();
                    SetLabels();

                    // The script records the geometry type of the object that was actually
                    // created.
                    string script = ElementGeometryChangeCommand.Instance.ToScript(new Tuple<ElementType, ElementGeometryType>(_elementType, _elementType.Geometry.GeometryType));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    SetMeshParameters(value);
                    this.RaisePropertyChanged(() => UsedFETypes);
                    this.RaisePropertyChanged(() => SelectedGeometry);
                    this.RaisePropertyChanged(() => ElementGeometry);
                    this.RaisePropertyChanged(() => Geometry2DVisibility);
                    this.RaisePropertyChanged(() => Thickness);
                    this.RaisePropertyChanged(() => ThicknessUnit);
                    this.RaisePropertyChanged(() => OkCommandLabel);
                }
            }
        }

        /// <summary>
        /// These two flags are written only by SetMeshParameters, and no setter logs them.
        /// </summary>
        public bool FEMeshQuadraticEnabled { get; set; }

        public bool FEMeshLinearEnabled { get; set; }

        /// <summary>
        /// Geometries that are not 2D report PLANE_STRESS and ignore writes, so StressIdealisation
        /// reads true for them.
        /// </summary>
        private IdealisationType Idealisation
        {
            get
            {
                if (_elementType.Geometry is Geometry2D)
                    return Geometry2D.Idealisation;
                else
                    return IdealisationType.PLANE_STRESS;
            }
            set
            {
                if (_elementType.Geometry is Geometry2D && Geometry2D.Idealisation != value)
                {
                    Geometry2D.Idealisation = value;
                    string script = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "Idealisation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged(() => Idealisation);
                }
            }
        }

        /// <summary>
        /// This and StrainIdealisation act as a radio pair. A false value is ignored, because the
        /// sibling being set to true does the work. Both notifications are raised even if the
        /// idealisation was already the requested value.
        /// </summary>
        public bool StressIdealisation
        {
            get
            {
                return Idealisation == IdealisationType.PLANE_STRESS;
            }
            set
            {
                if (value)
                {
                    Idealisation = IdealisationType.PLANE_STRESS;
                    this.RaisePropertyChanged(() => StressIdealisation);
                    this.RaisePropertyChanged(() => StrainIdealisation);
                }
            }
        }

        public bool StrainIdealisation
        {
            get
            {
                return Idealisation == IdealisationType.PLANE_STRAIN;
            }
            set
            {
                if (value)
                {
                    Idealisation = IdealisationType.PLANE_STRAIN;
                    this.RaisePropertyChanged(() => StrainIdealisation);
                    this.RaisePropertyChanged(() => StressIdealisation);
                }
            }
        }

        /// <summary>
        /// Changing the mesh order also refreshes UsedFETypes. SetMeshParameters writes through
        /// this setter, so its forced value gets logged too.
        /// </summary>
        public bool FEMeshQuadratic
        {
            get
            {
                return _elementType.FEMeshQuadratic;
            }
            set
            {
                if (_elementType.FEMeshQuadratic != value)
                {
                    _elementType.FEMeshQuadratic = value;
                    string script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType, "FEMeshQuadratic", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => UsedFETypes);
                    this.RaisePropertyChanged(() => FEMeshQuadratic);
                }
            }
        }

        public bool CurveButtonEnabled { get; private set; }

        public bool SurfaceButtonEnabled { get; private set; }

        public bool SolidButtonEnabled { get; private set; }

        /// <summary>
        /// Reads 0 for geometries that are not 2D, and writes to such geometries are ignored.
        /// </summary>
        public double Thickness
        {
            get
            {
                if (_elementType.Geometry is Geometry2D)
                    return Geometry2D.Thickness;
                else
                    return 0;
            }
            set
            {
                if (_elementType.Geometry is Geometry2D && Geometry2D.Thickness != value)
                {
                    Geometry2D.Thickness = value;
                    string script = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "Thickness", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    this.RaisePropertyChanged(() => Thickness);
                }
            }
        }

        /// <summary>
        /// Reads null for geometries that are not 2D. A change also re-notifies Thickness.
        /// </summary>
        public string ThicknessUnit
        {
            get
            {
                return _elementType.Geometry is Geometry2D ? Geometry2D.ThicknessUnit : null;
            }
            set
            {
                if (_elementType.Geometry is Geometry2D && Geometry2D.ThicknessUnit != value)
                {
                    Geometry2D.ThicknessUnit = value;
                    string script = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "ThicknessUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => Thickness);
                    this.RaisePropertyChanged(() => ThicknessUnit);
                }
            }
        }

        public BEMainType[] AvailableMainTypes { get; private set; }
        /// <summary>
        /// A change builds a replacement BEType from the old record, the chosen main type, the
        /// current geometry and the stamp. The script records both the old and the new record
        /// before the swap.
        /// </summary>
        public BEMainType SelectedBEType
        {
            get
            {
                return _selectedBEType;
            }
            set
            {
                if (_selectedBEType != value)
                {
                    _selectedBEType = value;
                    BEType beTypeNew = ElementTypeMainTypeChangeCommand.Instance.CreateNewBEType(_elementType as BEType,
                        _selectedBEType, SelectedGeometry, _stamp);
                    string script = ElementTypeMainTypeChangeCommand.Instance.ToScript(new Tuple<ElementType, ElementType>
                        (_elementType, beTypeNew));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // From here on, every setter edits the new record.
                    _elementType = beTypeNew;
                    // The name is regenerated only when automatic naming is on. It goes through
                    // the Name setter, so it is validated and logged.
                    if (_elementType.AutomaticName)
                        setupAutomaticName(true);
                    // The subtype view model is rebuilt so that it works on the new record rather
                    // than the old one.
                    this.ElementSubtypeViewModel = new BeSubtypeViewModel(this);
                    // The new type's geometry holds copies of the rows: the tabs edit those.
                    TabBeamViewModel?.ReloadRows();
                    TabShellViewModel?.ReloadRows();
                    UpdateAllProperties();
                }
            }
        }

        /// <summary>
        /// Turning this on or off both regenerate the name through the Name setter.
        /// </summary>
        public bool AutomaticName
        {
            get
            {
                return _elementType.AutomaticName;
            }
            set
            {
                if (_elementType.AutomaticName != value)
                {
                    _elementType.AutomaticName = value;
                    string script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "AutomaticName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    setupAutomaticName(true);
                    this.RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// A name that fails ValidateName against all element types is dropped without logging,
        /// storing or notifying. Unlike the other setters, the script here is logged before the
        /// value is stored.
        /// </summary>
        public string Name
        {
            get
            {
                return _elementType.Name;
            }
            set
            {
                if (_elementType.Name != value)
                {
                    if (!ValidateName(value, DataCenter.Instance.ElementTypes))
                        return;

                    string script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "Name", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    _elementType.Name = value;
                    this.RaisePropertyChanged(() => Name);
                }
            }
        }

        public List<Material> AvailableMaterials { get; private set; }
        /// <summary>
        /// Unlike the other setters, changing the material logs no script.
        /// </summary>
        public Material SelectedMaterial
        {
            get
            {
                return _selectedMaterial;
            }
            set
            {
                if (_selectedMaterial != value)
                {
                    _selectedMaterial = value;
                    this.RaisePropertyChanged(() => SelectedMaterial);
                }
            }
        }

        /// <summary>
        /// Each call rebuilds the full list through Errors, and the same holds for warnings.
        /// </summary>
        public override bool HasTrueErrors { get { return Errors.Count() > 0; } }
        public override bool HasWarnings { get { return Warnings.Count() > 0; } }

        /// <summary>
        /// Collects the base errors plus those of whichever tab view model exists. At most one tab
        /// exists after SetMeshParameters.
        /// </summary>
        public override IEnumerable<string> Errors
        {
            get
            {
                List<string> errors = new List<string>();
                errors.AddRange(base.Errors);

                if (TabBeamViewModel != null)
                    errors.AddRange(TabBeamViewModel.Errors);
                if (TabShellViewModel != null)
                    errors.AddRange(TabShellViewModel.Errors);

                return errors;
            }
        }
        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> warnings = new List<string>();
                warnings.AddRange(base.Warnings);

                if (TabBeamViewModel != null)
                    warnings.AddRange(TabBeamViewModel.Warnings);
                if (TabShellViewModel != null)
                    warnings.AddRange(TabShellViewModel.Warnings);

                return warnings;
            }
        }

        public ScrollBarVisibility HorizontalScrollBar { get; set; }

        /// <summary>
        /// Returns false when any solid mesh parameter set that is assigned to geometry carries
        /// this type's Id.
        /// </summary>
        public bool GeometryEnabled
        {
            get
            {
                return !(DataCenter.Instance.FEMeshTypeParams.FEMeshTypeSolidParams.Where(g => g.IsAssignedToGeometry).Any(k => k.Id == _elementType.Id));
            }
        }

        /// <summary>
        /// The material choice is hidden whenever the beam or shell tab is shown.
        /// </summary>
        public Visibility MaterialVisibility
        {
            get
            {
                return (TabBeamVisibility != Visibility.Visible && TabShellVisibility != Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shown only in an Atena2D space, and never for a BlockFall analysis.
        /// </summary>
        public Visibility CurveButtonVisibility
        {
            get { return PreProject.Instance.SpaceType != SpaceType.Atena2D || PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.BlockFall ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility SolidButtonVisibility
        {
            get { return GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Shown only for a 2D geometry outside an Atena3D space and outside a BlockFall analysis.
        /// </summary>
        public Visibility Geometry2DVisibility
        {
            get
            {
                return _elementType.Geometry is Geometry2D && (PreProject.Instance.SpaceType != SpaceType.Atena3D
                    && PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.BlockFall) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility TabBeamVisibility { get; private set; }

        public Visibility TabShellVisibility { get; private set; }

        #endregion // Properties

        #region Methods
        /// <summary>
        /// Copies the choices into the static fields and saves the tab view models' state. The flag
        /// is set last, which enables the restore path in commonInit for later create dialogs.
        /// </summary>
        public override void SaveState()
        {
            base.SaveState();
            _previousTargetGmType = TargetGmType;
            _previousSelectedGeometry = SelectedGeometry;
            _previousFEMeshQuadratic = FEMeshQuadratic;
            _previousSelectedMaterial = SelectedMaterial;

            if (TabBeamViewModel != null)
                TabBeamViewModel.SaveState();
            if (TabShellViewModel != null)
                TabShellViewModel.SaveState();
            _savedState = true;
        }

        /// <summary>
        /// Each call is written as validator &amp;&amp; isValid, so every validator still runs
        /// after an earlier one has failed. Putting isValid first would short-circuit and skip the
        /// rest.
        /// </summary>
        public override bool ValidateAll()
        {
            bool isValid = true;

            isValid = base.ValidateAll() && isValid;
            isValid = this.ElementSubtypeViewModel.ValidateAll() && isValid;

            if (TabBeamViewModel != null)
                isValid = TabBeamViewModel.ValidateAll() && isValid;

            if (TabShellViewModel != null)
                isValid = TabShellViewModel.ValidateAll() && isValid;

            return isValid;
        }
        #endregion // Methods

        #region Private methods
        /// <summary>
        /// The geometries a building element can take on the given target kind: a 1D beam on
        /// curves, a plate or a layered shell on surfaces (in 3D only the layered shell, whose
        /// shell elements a 3D model is meshed with), and a solid, a 3D beam or a 3D shell on
        /// solids. Other kinds offer none.
        /// </summary>
        private static ElementGeometryType[] GetGeometryTypes(GmObjectType targetGmType)
        {
            switch (targetGmType)
            {
                case GmObjectType.Curve:
                    return new[] { ElementGeometryType.GeometryBeam1D };
                // The first entry is what the TargetGmType setter picks. For example, a Surface
                // target gives Geometry2D in a 2D space and GeometryShell2D in an Atena3D space.
                case GmObjectType.Surface:
                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        return new[] { ElementGeometryType.GeometryShell2D };
                    return new[] { ElementGeometryType.Geometry2D, ElementGeometryType.GeometryShell2D };
                case GmObjectType.Solid:
                    return new[] { ElementGeometryType.Geometry3D, ElementGeometryType.GeometryBeam3D, ElementGeometryType.GeometryShell3D };
                default:
                    return new ElementGeometryType[0];
            }
        }

        /// <summary>
        /// Beams and shells force quadratic meshing, disable the linear option and get a freshly
        /// built tab view model. Every other geometry allows both orders, keeps the current mesh
        /// flag and has no tab.
        /// </summary>
        private void SetMeshParameters(ElementGeometryType geometry)
        {
            switch (geometry)
            {
                case ElementGeometryType.GeometryBeam1D: //BEAM
                case ElementGeometryType.GeometryBeam3D:
                    // This goes through the FEMeshQuadratic setter, so it logs a script if the
                    // value changes.
                    FEMeshQuadratic = true;
                    FEMeshLinearEnabled = false;
                    FEMeshQuadraticEnabled = true;
                    TabBeamVisibility = Visibility.Visible;
                    TabShellVisibility = Visibility.Collapsed;

                    // The old beam tab is disposed and then replaced. The shell tab is disposed
                    // and also nulled, so Errors, Warnings, SaveState and ValidateAll skip it.
                    if (this.TabBeamViewModel != null)
                        this.TabBeamViewModel.Dispose();
                    if (this.TabShellViewModel != null)
                    {
                        TabShellViewModel.Dispose();
                        this.TabShellViewModel = null;
                    }

                    this.TabBeamViewModel = new TabBeamViewModel(this);
                    // The new tab is rendered before the view is told it changed.
                    this.TabBeamViewModel.Render();
                    this.RaisePropertyChanged(() => this.TabBeamViewModel);

                    break;
                case ElementGeometryType.GeometryShell2D: // SHELL
                case ElementGeometryType.GeometryShell3D:
                    FEMeshQuadratic = true;
                    FEMeshLinearEnabled = false;
                    FEMeshQuadraticEnabled = true;
                    TabBeamVisibility = Visibility.Collapsed;
                    TabShellVisibility = Visibility.Visible;

                    if (this.TabShellViewModel != null)
                        TabShellViewModel.Dispose();
                    if (this.TabBeamViewModel != null)
                    {
                        this.TabBeamViewModel.Dispose();
                        this.TabBeamViewModel = null;
                    }

                    this.TabShellViewModel = new TabShellViewModel(this);
                    this.TabShellViewModel.Render();
                    this.RaisePropertyChanged(() => this.TabShellViewModel);

                    break;
                // Here both tab references are dropped, and FEMeshQuadratic keeps whatever value
                // it had.
                default:
                    FEMeshLinearEnabled = true;
                    FEMeshQuadraticEnabled = true;
                    this.TabBeamViewModel = null;
                    this.TabShellViewModel = null;
                    TabBeamVisibility = Visibility.Collapsed;
                    TabShellVisibility = Visibility.Collapsed;
                    break;
            }
            // These notifications are raised after every branch, including the default one.
            this.RaisePropertyChanged(() => FEMeshQuadratic);
            this.RaisePropertyChanged(() => FEMeshLinearEnabled);
            this.RaisePropertyChanged(() => FEMeshQuadraticEnabled);
            this.RaisePropertyChanged(() => MaterialVisibility);
            this.RaisePropertyChanged(() => TabBeamVisibility);
            this.RaisePropertyChanged(() => TabShellVisibility);
        }

        /// <summary>
        /// A type already assigned to curves, surfaces or solids can only keep that target kind. An
        /// unassigned type gets the curve and surface buttons enabled, and the solid button where
        /// the space has solids (where the button is shown).
        /// </summary>
        private void SetEnabledButton()
        {
            // The checks run in the order curves, surfaces, solids, so the first kind with
            // assigned objects decides which button stays enabled.
            if (_elementType.Curves.Count() > 0)
            {
                CurveButtonEnabled = true;
                SurfaceButtonEnabled = SolidButtonEnabled = false;

            }
            else if (_elementType.Surfaces.Count() > 0)
            {
                CurveButtonEnabled = SolidButtonEnabled = false;
                SurfaceButtonEnabled = true;

            }
            else if (_elementType.Solids.Count() > 0)
            {
                CurveButtonEnabled = SurfaceButtonEnabled = false;
                SolidButtonEnabled = true;
            }
            else
            {
                CurveButtonEnabled = SurfaceButtonEnabled = true;
                SolidButtonEnabled = SolidButtonVisibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds a name from the display text of _selectedBEType that avoids the names of all
        /// other BE types. The record with Id _idOld is left out of that list, so an edited type
        /// does not clash with its own name. When setProperty is true the name goes through the
        /// Name setter, and when it is false it is written straight into the record.
        /// </summary>
        private void setupAutomaticName(bool setProperty)
        {
            string newName = NamesHelper.GetSuitableName(
                        EnumToStringConverter.ConvertValue(_selectedBEType),
                        from b in DataCenter.Instance.ElementTypes.BETypes
                        where (b.Id != _idOld)
                        let n = b.Name
                        select n);

            if (setProperty)
                this.Name = newName;
            else
                _elementType.Name = newName;
        }
        #endregion // Private methods

        #region Command methods
        /// <summary>
        /// Subtype edits are applied to the record before the base OK handling runs.
        /// </summary>
        protected override void OKExecute()
        {
            if (_elementType is BEType)
                this.ElementSubtypeViewModel.Apply();

            base.OKExecute();
        }
        #endregion // Command methodss

        #region IDisposable Members
        /// <summary>
        /// Both tab view models are disposed before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.TabBeamViewModel != null)
                TabBeamViewModel.Dispose();
            if (this.TabShellViewModel != null)
                TabShellViewModel.Dispose();
            base.Dispose(disposing);
        }
        #endregion // IDisposable Members
    }
}
