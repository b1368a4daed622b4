/*
 * Backs the dialog that creates or edits a reinforcement element type, exposing its bar, tendon,
 * mesh, bond, friction and segmentation settings as bindable properties. Most setters write
 * straight into the model (the type or its cable, truss or 2D geometry), append a script line to
 * ScriptManager's history and raise notifications for the property and those derived from it. The
 * create constructor leaves the type unset, so SetREMainType builds one and records its creation.
 * The edit constructor wraps an existing type, which a later main-type change replaces with a
 * converted copy. Static fields carry the last bond, region, material and strand choices into the
 * next new type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using Messages = AtenaStudio.Localization.Messages;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using ElementsPropertyIds = AtenaStudio.Localization.ElementTypes;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed partial class RETypeViewModel : ElementTypeViewModel
    {
        /// <summary>
        /// Command stamp handed in by the caller; it is read only when a main-type change converts
        /// an existing type through ElementTypeMainTypeChangeCommand.
        /// </summary>
        private CommandStamp _stamp;
        /// <summary>
        /// Commands that open the function editor for the bond-strength function and for each
        /// dependency function; they are built with an execute handler only, with no can-execute
        /// test.
        /// </summary>
        private RelayCommand _functionForBondStrengthCommand;
        private RelayCommand _functionForTemperatureCommand;
        private RelayCommand _functionForCorrosionCommand;
        private RelayCommand _functionForLocationCommand;
        private RelayCommand _functionForAgingCommand;
        private RelayCommand _functionForRadiationTimeCommand;
        private RelayCommand _functionForRadiationBondCommand;
        private RelayCommand _functionForRadiationSlipCommand;
        /// <summary>
        /// Runs the bond-law template generator; unlike the function commands it has a can-execute
        /// test, which requires a curve type.
        /// </summary>
        private RelayCommand _generateBondLawCommand;
        /// <summary>
        /// Backing value of SelectedREMainType; the visibility and width properties read it
        /// directly instead of the type's own main type.
        /// </summary>
        private REMainType _selectedREMainType;
        /// <summary>
        /// Material chosen in the dialog; the creation script in SetREMainType captures it, and the
        /// edit constructor seeds it from the existing type.
        /// </summary>
        private Material _material;

        #region CTOR
        /// <summary>
        /// Create-mode constructor. It does not assign _elementType. When the SelectedREMainType
        /// setter runs SetREMainType, that method finds no type and takes its creation branch,
        /// building a fresh type of mainType and recording its creation script.
        /// </summary>
        public RETypeViewModel(REMainType mainType, CommandStamp stamp)
        {
            DialogTitle = Messages.CreateREType;

            _stamp = stamp;
            // The commands are created before the main type is applied below, so they already
            // exist when SetREMainType refreshes and validates the view model.
            _functionForBondStrengthCommand = new RelayCommand(functionForBondStrengthExecute);
            _generateBondLawCommand = new RelayCommand(generateBondLawExecute, generateBondLawCanExecute);
            _functionForTemperatureCommand = new RelayCommand(functionForTemperatureExecute);
            _functionForCorrosionCommand = new RelayCommand(functionForCorrosionExecute);
            _functionForLocationCommand = new RelayCommand(functionForLocationExecute);
            _functionForAgingCommand = new RelayCommand(functionForAgingExecute);
            _functionForRadiationTimeCommand = new RelayCommand(functionForRadiationTimeExecute);
            _functionForRadiationBondCommand = new RelayCommand(functionForRadiationBondExecute);
            _functionForRadiationSlipCommand = new RelayCommand(functionForRadiationSlipExecute);
            // Zero marks a new type. CanAssignToGeometry allows assignment only while _idOld is 0,
            // and setupAutomaticName leaves out the RE type whose Id equals _idOld when it makes
            // the name unique.
            _idOld = 0;
            SelectedREMainType = mainType;
            InitializeProperties();
        }

        /// <summary>
        /// Edit-mode constructor. It wraps the existing type and keeps its Id in _idOld, so the
        /// type's own name is not counted as a clash when naming, and CanAssignToGeometry reports
        /// false.
        /// </summary>
        public RETypeViewModel(REType reType, CommandStamp stamp)
        {
            DialogTitle = Messages.EditREType;

            _elementType = reType;
            _stamp = stamp;
            _idOld = _elementType.Id;

            _functionForBondStrengthCommand = new RelayCommand(functionForBondStrengthExecute);
            _generateBondLawCommand = new RelayCommand(generateBondLawExecute, generateBondLawCanExecute);
            _functionForTemperatureCommand = new RelayCommand(functionForTemperatureExecute);
            _functionForCorrosionCommand = new RelayCommand(functionForCorrosionExecute);
            _functionForLocationCommand = new RelayCommand(functionForLocationExecute);
            _functionForAgingCommand = new RelayCommand(functionForAgingExecute);
            _functionForRadiationTimeCommand = new RelayCommand(functionForRadiationTimeExecute);
            _functionForRadiationBondCommand = new RelayCommand(functionForRadiationBondExecute);
            _functionForRadiationSlipCommand = new RelayCommand(functionForRadiationSlipExecute);
            // Material is taken from the type before the main type is applied. With _elementType
            // already set, SetREMainType takes its edit branch when run, and because the main type
            // is unchanged no conversion is scripted.
            Material = _elementType.Material;
            SelectedREMainType = REType.REMainType;
            InitializeProperties();
        }
        #endregion
        #region PROPERTIES

        /// <summary>
        /// Typed views of the type's geometry. Each is null when the geometry is of another kind,
        /// which the null-conditional fallbacks in the getters below rely on.
        /// </summary>
        public GeometryCable GeometryCable => _elementType.Geometry as GeometryCable;
        public GeometryTruss GeometryTruss => _elementType.Geometry as GeometryTruss;
        public Geometry2D Geometry2D => _elementType.Geometry as Geometry2D;

        public string DialogTitle { get; set; }

        /// <summary>
        /// Edited types (_idOld not 0) are never assignable here. A new type qualifies when the
        /// model has matching geometry: any point for an unbounded tendon; a compound curve, or a
        /// simple curve with no parent surfaces, for bar, tendon, embedded-beam or pre-cracked FRCM
        /// types; any solid for a mesh type. Example: a new bar type in a model whose only curves
        /// are simple curves bounding surfaces gets false.
        /// </summary>
        public override bool CanAssignToGeometry
        {
            get
            {
                if (_idOld != 0)
                    return false;

                if ((DataCenter.Instance.GmPoints.Count > 0 && REType.REMainType == REMainType.UnboundedTendon)
                    || DataCenter.Instance.GmCurves.Any(t => (t is GmCompoundCurve || (t is GmSimpleCurve && (t as GmSimpleCurve).ParentSurfaces.Count() == 0)) &&
                    (REType.REMainType == REMainType.BarType || REType.REMainType == REMainType.TendonType || REType.REMainType == REMainType.EmbeddedBeam || REType.REMainType == REMainType.PreCrackedFRCM)))
                    return true;
                if (DataCenter.Instance.GmSolids.Count > 0 && REType.REMainType == REMainType.MeshType)
                    return true;
                return false;
            }
        }

        public string[] AvailableLengthUnits { get; private set; }

        public string[] AvailableAreaUnits { get; private set; }

        public string[] AvailableStressUnits { get; private set; }

        public string[] AvailableLineForceUnits { get; private set; }

        /// <summary>
        /// Setters below share one pattern: skip when the type lacks the needed part or the value
        /// is unchanged, write the model, turn the edit into a script line with the matching
        /// command's ToScript, append it to the script history, then raise notifications. Perimeter
        /// and area are raised here too, so views re-read them from the model after the diameter
        /// changes.
        /// </summary>
        public double ProfileDiameter
        {
            // Types that are not curve types show 0 and ignore writes.
            get => RECurveType?.ProfileDiameter ?? 0;

            set
            {
                if (RECurveType != null && RECurveType.ProfileDiameter != value)
                {
                    RECurveType.ProfileDiameter = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "ProfileDiameter", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => ProfileDiameter);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                    RaisePropertyChanged(() => CrossSectionArea);
                }
            }
        }

        /// <summary>
        /// Same as ProfileDiameter, but on RETendonType, so bar and mesh types read 0 and ignore
        /// writes.
        /// </summary>
        public double TendonDiameter
        {
            get => RETendonType?.TendonDiameter ?? 0;

            set
            {
                if (RETendonType != null && RETendonType.TendonDiameter != value)
                {
                    RETendonType.TendonDiameter = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "TendonDiameter", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => TendonDiameter);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                    RaisePropertyChanged(() => CrossSectionArea);
                }
            }
        }

        /// <summary>
        /// Changing a unit also raises the value property, so a binding that shows the number
        /// beside its unit re-reads it.
        /// </summary>
        public string ProfileDiameterUnit
        {
            get => RECurveType?.ProfileDiameterUnit;

            set
            {
                if (RECurveType != null && RECurveType.ProfileDiameterUnit != value)
                {
                    RECurveType.ProfileDiameterUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "ProfileDiameterUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => ProfileDiameter);
                    RaisePropertyChanged(() => ProfileDiameterUnit);
                }
            }
        }

        /// <summary>
        /// Writes are accepted only when REType.IsCalculator is true; otherwise the model keeps its
        /// count and no script line is added. After a change the diameter, area and perimeter are
        /// raised so bound fields re-read them.
        /// </summary>
        public int NumProfiles
        {
            get => RECurveType?.NumProfiles ?? 0;

            set
            {
                if (RECurveType != null && RECurveType.NumProfiles != value && REType.IsCalculator)
                {
                    RECurveType.NumProfiles = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "NumProfiles", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => NumProfiles);
                    RaisePropertyChanged(() => TendonDiameter);
                    RaisePropertyChanged(() => CrossSectionArea);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                }
            }
        }

        /// <summary>
        /// The Range attribute sets the allowed range to zero up to double.MaxValue, with its own
        /// error message for values outside it, such as a negative area.
        /// </summary>
        [Display(Name = ElementsPropertyIds.CrossSectionAreaP)]
        [Range(0, double.MaxValue, ErrorMessage = ElementsPropertyIds.CrossSectionAreaRangeErrorMsg)]
        public double CrossSectionArea
        {
            // Area comes from cable geometry first, then truss geometry; any other geometry, for
            // example 2D, shows 0.
            get
            {
                if (_elementType.Geometry is GeometryCable)
                    return GeometryCable.CrossSectionArea;
                if (_elementType.Geometry is GeometryTruss)
                    return GeometryTruss.CrossSectionArea;
                return 0;
            }
            // With cable or truss geometry the value is stored and scripted through
            // ElementGeometryEditCommand against RECurveType; with other geometry only the
            // notification below is raised.
            set
            {
                if (_elementType.Geometry is GeometryCable)
                {
                    GeometryCable.CrossSectionArea = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(
                    new Tuple<ElementType, string, object>(RECurveType, "CrossSectionArea", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                }
                else
                if (_elementType.Geometry is GeometryTruss)
                {
                    GeometryTruss.CrossSectionArea = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(
                    new Tuple<ElementType, string, object>(RECurveType, "CrossSectionArea", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                }
                RaisePropertyChanged(() => CrossSectionArea);
            }
        }
        /// <summary>
        /// Reads the unit from whichever of cable or truss geometry the type has, null otherwise;
        /// the setter writes through RECurveType's geometry accessors and then raises both the area
        /// and its unit.
        /// </summary>
        public string CrossSectionAreaUnit
        {
            get
            {
                if (_elementType.Geometry is GeometryCable)
                    return GeometryCable.CrossSectionAreaUnit;
                if (_elementType.Geometry is GeometryTruss)
                    return GeometryTruss.CrossSectionAreaUnit;
                return null;
            }
            set
            {
                if (_elementType.Geometry is GeometryCable)
                {
                    RECurveType.GeometryCable.CrossSectionAreaUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(
                        new Tuple<ElementType, string, object>(RECurveType, "CrossSectionAreaUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                }
                else
                if (_elementType.Geometry is GeometryTruss)
                {
                    RECurveType.GeometryTruss.CrossSectionAreaUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(
                        new Tuple<ElementType, string, object>(RECurveType, "CrossSectionAreaUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                }
                RaisePropertyChanged(() => CrossSectionArea);
                RaisePropertyChanged(() => CrossSectionAreaUnit);
            }
        }
        /// <summary>
        /// Shows 0 without cable geometry. This setter and the other cable-geometry setters below
        /// use GeometryCable with no null test, so they need a type that has cable geometry.
        /// </summary>
        public double ReinforcementPerimeter
        {
            get => GeometryCable?.ReinforcementPerimeter ?? 0;
            set
            {
                if (GeometryCable.ReinforcementPerimeter != value)
                {
                    GeometryCable.ReinforcementPerimeter = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "ReinforcementPerimeter", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                }
            }
        }
        /// <summary>
        /// The perimeter unit follows the same unit rule: the perimeter value is raised along with
        /// it.
        /// </summary>
        public string ReinforcementPerimeterUnit
        {
            get => GeometryCable?.ReinforcementPerimeterUnit;
            set
            {
                if (GeometryCable.ReinforcementPerimeterUnit != value)
                {
                    GeometryCable.ReinforcementPerimeterUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "ReinforcementPerimeterUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                    RaisePropertyChanged(() => ReinforcementPerimeterUnit);
                }
            }
        }
        /// <summary>
        /// Also raised after the bond-strength function editor closes and after IsActiveRadiation
        /// changes, so the field is re-read from the geometry on both paths.
        /// </summary>
        public double MaxBondStrength
        {
            get => GeometryCable?.MaxBondStrength ?? 0;
            set
            {
                if (GeometryCable.MaxBondStrength != value)
                {
                    GeometryCable.MaxBondStrength = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "MaxBondStrength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MaxBondStrength);
                }
            }
        }
        /// <summary>
        /// Like the other unit setters, a change raises MaxBondStrength as well as this unit.
        /// </summary>
        public string MaxBondStrengthUnit
        {
            get => GeometryCable?.MaxBondStrengthUnit;
            set
            {
                if (GeometryCable.MaxBondStrengthUnit != value)
                {
                    GeometryCable.MaxBondStrengthUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                       (RECurveType, "MaxBondStrengthUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MaxBondStrength);
                    RaisePropertyChanged(() => MaxBondStrengthUnit);
                }
            }
        }

        /// <summary>
        /// Shown only while radiation is active (BondSlipStiffnessVisibility), but the value stays
        /// on the cable geometry whatever that flag is.
        /// </summary>
        public double BondSlipStiffness
        {
            get => GeometryCable?.BondSlipStiffness ?? 0;
            set
            {
                if (GeometryCable.BondSlipStiffness != value)
                {
                    GeometryCable.BondSlipStiffness = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "BondSlipStiffness", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => BondSlipStiffness);
                }
            }
        }
        public string BondSlipStiffnessUnit
        {
            get => GeometryCable?.BondSlipStiffnessUnit;
            set
            {
                if (GeometryCable.BondSlipStiffnessUnit != value)
                {
                    GeometryCable.BondSlipStiffnessUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "BondSlipStiffnessUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => BondSlipStiffness);
                    RaisePropertyChanged(() => BondSlipStiffnessUnit);
                }
            }
        }
        /// <summary>
        /// Filled by setupAvailableFunctions with the current function first; it keeps its previous
        /// content when the type has no bond-strength function.
        /// </summary>
        public AmFunction[] AvailableFunctionsForBondStrength { get; private set; }
        /// <summary>
        /// A null value is ignored, so selecting nothing in a list never clears the function.
        /// Function changes go through ElementTypeFunctionSetCommand, whose tuple carries the
        /// AmFunction itself instead of the object value used by the edit commands.
        /// </summary>
        public AmFunction FunctionForBondStrength
        {
            get => GeometryCable?.FunctionForBondStrength;
            set
            {
                if (GeometryCable.FunctionForBondStrength != value && value != null)
                {
                    GeometryCable.FunctionForBondStrength = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForBondStrength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForBondStrength);
                }
            }
        }
        /// <summary>
        /// Fixed English text, not taken from the localized Messages or ElementTypes resources used
        /// for the other labels.
        /// </summary>
        public string FunctionForBondStrengthToolTip
        {
            get 
            {
                return "All the coefficients are multiplied. If not specified, no multiplication occurs. " + "The functional argument is current (total) deviator slip";
            }
        }
        /// <summary>
        /// Master switch for the dependency-function panels. Each per-influence visibility below is
        /// ANDed with it, so all of them are raised here together with
        /// DependencyFunctionsVisibility; the per-influence flags keep their own values while it is
        /// off.
        /// </summary>
        public bool IsActiveDependencyFunctions                                    
        {
            get => GeometryCable?.IsActiveDependencyFunctions ?? false;
            set
            {
                if (GeometryCable.IsActiveDependencyFunctions != value)
                {
                    GeometryCable.IsActiveDependencyFunctions = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "IsActiveDependencyFunctions", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsActiveDependencyFunctions);
                    RaisePropertyChanged(() => DependencyFunctionsVisibility);
                    RaisePropertyChanged(() => TemperatureVisibility);
                    RaisePropertyChanged(() => CorrosionVisibility);
                    RaisePropertyChanged(() => LocationVisibility);
                    RaisePropertyChanged(() => AgingVisibility);
                    RaisePropertyChanged(() => RadiationVisibility);
                }
            }
        }

        public AmFunction[] AvailableFunctionsForTemperature { get; private set; }

        /// <summary>
        /// Turning this on shows the temperature panel only when the dependency functions are
        /// active too; TemperatureVisibility is raised to re-evaluate that pair.
        /// </summary>
        public bool IsActiveTemperature
        {
            get => GeometryCable?.IsActiveTemperature ?? false;
            set
            {
                if (GeometryCable.IsActiveTemperature != value)
                {
                    GeometryCable.IsActiveTemperature = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "IsActiveTemperature", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsActiveTemperature);
                    RaisePropertyChanged(() => TemperatureVisibility);
                }
            }
        }

        /// <summary>
        /// Follows the FunctionForBondStrength rule: null is ignored and the change is scripted
        /// through ElementTypeFunctionSetCommand.
        /// </summary>
        public AmFunction FunctionForTemperature
        {
            get => GeometryCable?.FunctionForTemperature;
            set
            {
                if (GeometryCable.FunctionForTemperature != value && value != null)
                {
                    GeometryCable.FunctionForTemperature = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForTemperature", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForTemperature);
                }
            }
        }

        public AmFunction[] AvailableFunctionsForCorrosion { get; private set; }

        /// <summary>
        /// Corrosion, location and aging flags repeat the temperature flag: each raises its own
        /// visibility, which also needs IsActiveDependencyFunctions.
        /// </summary>
        public bool IsActiveCorrosion
        {
            get => GeometryCable?.IsActiveCorrosion ?? false;
            set
            {
                if (GeometryCable.IsActiveCorrosion != value)
                {
                    GeometryCable.IsActiveCorrosion = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "IsActiveCorrosion", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsActiveCorrosion);
                    RaisePropertyChanged(() => CorrosionVisibility);
                }
            }
        }

        public AmFunction[] AvailableFunctionsForLocation { get; private set; }

        public AmFunction FunctionForCorrosion
        {
            get => GeometryCable?.FunctionForCorrosion;
            set
            {
                if (GeometryCable.FunctionForCorrosion != value && value != null)
                {
                    GeometryCable.FunctionForCorrosion = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForCorrosion", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForCorrosion);
                }
            }
        }

        public bool IsActiveLocation
        {
            get => GeometryCable?.IsActiveLocation ?? false;
            set
            {
                if (GeometryCable.IsActiveLocation != value)
                {
                    GeometryCable.IsActiveLocation = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "IsActiveLocation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsActiveLocation);
                    RaisePropertyChanged(() => LocationVisibility);
                }
            }
        }

        public AmFunction FunctionForLocation
        {
            get => GeometryCable?.FunctionForLocation;
            set
            {
                if (GeometryCable.FunctionForLocation != value && value != null)
                {
                    GeometryCable.FunctionForLocation = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForLocation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForLocation);
                }
            }
        }

        public AmFunction[] AvailableFunctionsForAging { get; private set; }

        public bool IsActiveAging
        {
            get => GeometryCable?.IsActiveAging ?? false;
            set
            {
                if (GeometryCable.IsActiveAging != value)
                {
                    GeometryCable.IsActiveAging = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "IsActiveAging", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsActiveAging);
                    RaisePropertyChanged(() => AgingVisibility);
                }
            }
        }

        public AmFunction FunctionForAging
        {
            get => GeometryCable?.FunctionForAging;
            set
            {
                if (GeometryCable.FunctionForAging != value && value != null)
                {
                    GeometryCable.FunctionForAging = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForAging", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForAging);
                }
            }
        }

        /// <summary>
        /// The flag is written to the geometry before the user is asked. Enabling it opens a
        /// Yes/No/Cancel question. Yes calls SetFunctionForBondStrengthRadiation on the geometry,
        /// and No keeps the current bond-strength function. Cancel puts the flag back to false and
        /// returns before any script line or notification. Disabling asks nothing. After Yes or No
        /// the change is scripted and MaxBondStrength is raised with the visibilities that depend
        /// on the flag.
        /// </summary>
        public bool IsActiveRadiation
        {
            get => GeometryCable?.IsActiveRadiation ?? false;
            set
            {
                if (GeometryCable.IsActiveRadiation != value)
                {
                    GeometryCable.IsActiveRadiation = value;

                    if (value == true)
                    {
                        var res = MessageBoxStd.Show(MessageType.Question, "Change function for bond strength?", "Radiation affects bond. Do you want to change the function for bond strength?", MessageBoxButton.YesNoCancel);
                        if (res == MessageBoxResult.Yes)
                        {
                            GeometryCable.SetFunctionForBondStrengthRadiation();
                        } else if (res == MessageBoxResult.Cancel)
                        {
                            // Reverting the model flag and returning here means the script history
                            // gets no line for this attempt.
                            GeometryCable.IsActiveRadiation = false;
                            return;
                        }
                    }

                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "IsActiveRadiation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsActiveRadiation);
                    RaisePropertyChanged(() => MaxBondStrength);
                    RaisePropertyChanged(() => RadiationVisibility);
                    RaisePropertyChanged(() => BondSlipStiffnessVisibility);
                }
            }
        }

        /// <summary>
        /// The three radiation function lists are rebuilt by setupAvailableFunctions like the
        /// others, each only when its function is set.
        /// </summary>
        public AmFunction[] AvailableFunctionsForRadiationTime { get; private set; }

        public AmFunction FunctionForRadiationTime
        {
            get => GeometryCable?.FunctionForRadiationTime;
            set
            {
                if (GeometryCable.FunctionForRadiationTime != value && value != null)
                {
                    GeometryCable.FunctionForRadiationTime = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForRadiationTime", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForRadiationTime);
                }
            }
        }

        public AmFunction[] AvailableFunctionsForRadiationBond { get; private set; }

        public AmFunction FunctionForRadiationBond
        {
            get => GeometryCable?.FunctionForRadiationBond;
            set
            {
                if (GeometryCable.FunctionForRadiationBond != value && value != null)
                {
                    GeometryCable.FunctionForRadiationBond = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForRadiationBond", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForRadiationBond);
                }
            }
        }

        public AmFunction[] AvailableFunctionsForRadiationSlip { get; private set; }

        public AmFunction FunctionForRadiationSlip
        {
            get => GeometryCable?.FunctionForRadiationSlip;
            set
            {
                if (GeometryCable.FunctionForRadiationSlip != value && value != null)
                {
                    GeometryCable.FunctionForRadiationSlip = value;
                    string scriptString = ElementTypeFunctionSetCommand.Instance.ToScript(new Tuple<ElementType, string, AmFunction>
                        (RECurveType, "FunctionForRadiationSlip", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FunctionForRadiationSlip);
                }
            }
        }

        /// <summary>
        /// Expose the relay commands built in the constructors as ICommand for binding.
        /// </summary>
        public ICommand FunctionForBondStrengthCommand => _functionForBondStrengthCommand;
        public ICommand FunctionForTemperatureCommand => _functionForTemperatureCommand;
        public ICommand FunctionForCorrosionCommand => _functionForCorrosionCommand;
        public ICommand FunctionForLocationCommand => _functionForLocationCommand;
        public ICommand FunctionForAgingCommand => _functionForAgingCommand;
        public ICommand FunctionForRadiationTimeCommand => _functionForRadiationTimeCommand;
        public ICommand FunctionForRadiationBondCommand => _functionForRadiationBondCommand;
        public ICommand FunctionForRadiationSlipCommand => _functionForRadiationSlipCommand;
        public ICommand GenerateBondLawCommand => _generateBondLawCommand;


        /// <summary>
        /// Segmentation settings sit on REType itself rather than on a geometry kind; these getters
        /// read REType with no null test, so _elementType must be an REType.
        /// </summary>
        public double MinimumFESegmentLength
        {
            get
            {
                return REType.MinimumFESegmentLength;
            }

            set
            {
                if (REType.MinimumFESegmentLength != value)
                {
                    REType.MinimumFESegmentLength = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "MinimumFESegmentLength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MinimumFESegmentLength);
                }
            }
        }


        /// <summary>
        /// Changing the segment-length unit raises the length as well, like the other unit setters.
        /// </summary>
        public string MinimumFESegmentLengthUnit
        {
            get => REType?.MinimumFESegmentLengthUnit;
            set
            {
                if (REType.MinimumFESegmentLengthUnit != value)
                {
                    REType.MinimumFESegmentLengthUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "MinimumFESegmentLengthUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MinimumFESegmentLength);
                    RaisePropertyChanged(() => MinimumFESegmentLengthUnit);
                }
            }
        }


        /// <summary>
        /// Raises IsUsedMaximumFESegmentLength as well, and that setter raises this one, so a view
        /// bound to both flags refreshes the pair whichever one is toggled.
        /// </summary>
        public bool IsUsedMaximumFESegmentsAngle
        {
            get
            {
                return REType.IsUsedMaximumFESegmentsAngle;

            }

            set
            {
                if (REType.IsUsedMaximumFESegmentsAngle != value)
                {
                    REType.IsUsedMaximumFESegmentsAngle = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "IsUsedMaximumFESegmentsAngle", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsUsedMaximumFESegmentsAngle);
                    RaisePropertyChanged(() => IsUsedMaximumFESegmentLength);
                }
            }
        }

        /// <summary>
        /// The angle and its unit are plain REType edits; they do not depend on
        /// IsUsedMaximumFESegmentsAngle here.
        /// </summary>
        public double MaximumFESegmentsAngle
        {
            get
            {
                return REType.MaximumFESegmentsAngle;
            }

            set
            {
                if (REType.MaximumFESegmentsAngle != value)
                {
                    REType.MaximumFESegmentsAngle = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "MaximumFESegmentsAngle", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MaximumFESegmentsAngle);
                }
            }
        }

        public string MaximumFESegmentsAngleUnit
        {
            get => REType?.MaximumFESegmentsAngleUnit;
            set
            {
                if (REType.MaximumFESegmentsAngleUnit != value)
                {
                    REType.MaximumFESegmentsAngleUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "MaximumFESegmentsAngleUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MaximumFESegmentsAngle);
                    RaisePropertyChanged(() => MaximumFESegmentsAngleUnit);
                }
            }
        }

        public bool IsUsedMaximumFESegmentLength
        {
            get
            {
                return REType.IsUsedMaximumFESegmentLength;

            }

            set
            {
                if (REType.IsUsedMaximumFESegmentLength != value)
                {
                    REType.IsUsedMaximumFESegmentLength = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "IsUsedMaximumFESegmentLength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsUsedMaximumFESegmentLength);
                    RaisePropertyChanged(() => IsUsedMaximumFESegmentsAngle);
                }
            }
        }

        /// <summary>
        /// Maximum segment length and its unit mirror the angle pair above, stored on REType and
        /// scripted through ElementTypeEditCommand.
        /// </summary>
        public double MaximumFESegmentLength
        {
            get
            {
                return REType.MaximumFESegmentLength;
            }

            set
            {
                if (REType.MaximumFESegmentLength != value)
                {
                    REType.MaximumFESegmentLength = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "MaximumFESegmentLength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MaximumFESegmentLength);
                }
            }
        }

        public string MaximumFESegmentLengthUnit
        {
            get => REType?.MaximumFESegmentLengthUnit;
            set
            {
                if (REType.MaximumFESegmentLengthUnit != value)
                {
                    REType.MaximumFESegmentLengthUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "MaximumFESegmentLengthUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => MaximumFESegmentLength);
                    RaisePropertyChanged(() => MaximumFESegmentLengthUnit);
                }
            }
        }

        /// <summary>
        /// Tendon friction values are stored on the cable geometry but scripted with RETendonType
        /// as the target element, whereas the bond values above use RECurveType.
        /// </summary>
        public double WobbleCoefficient
        {
            get => GeometryCable?.WobbleCoefficient ?? 0;
            set
            {
                if (GeometryCable.WobbleCoefficient != value)
                {
                    GeometryCable.WobbleCoefficient = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "WobbleCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => WobbleCoefficient);
                }
            }
        }

        public double FrictionCoefficient
        {
            get => GeometryCable?.FrictionCoefficient ?? 0;
            set
            {
                if (GeometryCable.FrictionCoefficient != value)
                {
                    GeometryCable.FrictionCoefficient = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "FrictionCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FrictionCoefficient);
                }
            }
        }
        public double FrictionConstant
        {
            get => GeometryCable?.FrictionConstant ?? 0;
            set
            {
                if (GeometryCable.FrictionConstant != value)
                {
                    GeometryCable.FrictionConstant = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "FrictionConstant", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FrictionConstant);
                }
            }
        }
        public string FrictionConstantUnit
        {
            get => GeometryCable?.FrictionConstantUnit;
            set
            {
                if (GeometryCable.FrictionConstantUnit != value)
                {
                    GeometryCable.FrictionConstantUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "FrictionConstantUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => FrictionConstant);
                    RaisePropertyChanged(() => FrictionConstantUnit);
                }
            }
        }
        /// <summary>
        /// Deviator radius and its unit follow the same rule: cable geometry in the model,
        /// RETendonType in the script.
        /// </summary>
        public double DeviatorRadius
        {
            get => GeometryCable?.DeviatorRadius ?? 0;
            set
            {
                if (GeometryCable.DeviatorRadius != value)
                {
                    GeometryCable.DeviatorRadius = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "DeviatorRadius", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => DeviatorRadius);
                }
            }
        }
        public string DeviatorRadiusUnit
        {
            get => GeometryCable?.DeviatorRadiusUnit;
            set
            {
                if (GeometryCable.DeviatorRadiusUnit != value)
                {
                    GeometryCable.DeviatorRadiusUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RETendonType, "DeviatorRadiusUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => DeviatorRadius);
                    RaisePropertyChanged(() => DeviatorRadiusUnit);
                }
            }
        }
        /// <summary>
        /// Shown only for cyclic bond (SlipUnloadCoefficientVisibility) and scripted against
        /// RECurveType.
        /// </summary>
        public double SlipUnloadCoefficient
        {
            get => GeometryCable?.SlipUnloadCoefficient ?? 0;
            set
            {
                if (GeometryCable.SlipUnloadCoefficient != value)
                {
                    GeometryCable.SlipUnloadCoefficient = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "SlipUnloadCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => SlipUnloadCoefficient);
                }
            }
        }
        public string SlipUnloadCoefficientUnit
        {
            get => GeometryCable?.SlipUnloadCoefficientUnit;
            set
            {
                if (GeometryCable.SlipUnloadCoefficientUnit != value)
                {
                    GeometryCable.SlipUnloadCoefficientUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "SlipUnloadCoefficientUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => SlipUnloadCoefficient);
                    RaisePropertyChanged(() => SlipUnloadCoefficientUnit);
                }
            }
        }
        /// <summary>
        /// Mesh values sit on REMeshType itself and use ElementTypeEditCommand rather than the
        /// geometry edit command; getters show 0 or null for other types, while the setters need a
        /// mesh type.
        /// </summary>
        public double BarSpacingLocalX
        {
            get => REMeshType?.BarSpacingLocalX ?? 0;
            set
            {
                if (REMeshType.BarSpacingLocalX != value)
                {
                    REMeshType.BarSpacingLocalX = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "BarSpacingLocalX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => BarSpacingLocalX);
                }
            }
        }
        public string BarSpacingLocalXUnit
        {
            get => REMeshType?.BarSpacingLocalXUnit;
            set
            {
                if (REMeshType.BarSpacingLocalXUnit != value)
                {
                    REMeshType.BarSpacingLocalXUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "BarSpacingLocalXUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => BarSpacingLocalX);
                    RaisePropertyChanged(() => BarSpacingLocalXUnit);
                }
            }
        }
        /// <summary>
        /// The local X and local Y groups are independent: each has its own spacing, area and
        /// units, and changing one never raises the other.
        /// </summary>
        public double CrossSectionAreaLocalX
        {
            get => REMeshType?.CrossSectionAreaLocalX ?? 0;
            set
            {
                if (REMeshType.CrossSectionAreaLocalX != value)
                {
                    REMeshType.CrossSectionAreaLocalX = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "CrossSectionAreaLocalX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => CrossSectionAreaLocalX);
                }
            }
        }
        public string CrossSectionAreaLocalXUnit
        {
            get => REMeshType?.CrossSectionAreaLocalXUnit;
            set
            {
                if (REMeshType.CrossSectionAreaLocalXUnit != value)
                {
                    REMeshType.CrossSectionAreaLocalXUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "CrossSectionAreaLocalXUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => CrossSectionAreaLocalX);
                    RaisePropertyChanged(() => CrossSectionAreaLocalXUnit);
                }
            }
        }
        public double BarSpacingLocalY
        {
            get => REMeshType?.BarSpacingLocalY ?? 0;
            set
            {
                if (REMeshType.BarSpacingLocalY != value)
                {
                    REMeshType.BarSpacingLocalY = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "BarSpacingLocalY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => BarSpacingLocalY);
                }
            }
        }
        public string BarSpacingLocalYUnit
        {
            get => REMeshType?.BarSpacingLocalYUnit;
            set
            {
                if (REMeshType.BarSpacingLocalYUnit != value)
                {
                    REMeshType.BarSpacingLocalYUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "BarSpacingLocalYUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => BarSpacingLocalY);
                    RaisePropertyChanged(() => BarSpacingLocalYUnit);
                }
            }
        }
        public double CrossSectionAreaLocalY
        {
            get => REMeshType?.CrossSectionAreaLocalY ?? 0;
            set
            {
                if (REMeshType.CrossSectionAreaLocalY != value)
                {
                    REMeshType.CrossSectionAreaLocalY = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "CrossSectionAreaLocalY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => CrossSectionAreaLocalY);
                }
            }
        }
        public string CrossSectionAreaLocalYUnit
        {
            get => REMeshType?.CrossSectionAreaLocalYUnit;
            set
            {
                if (REMeshType.CrossSectionAreaLocalYUnit != value)
                {
                    REMeshType.CrossSectionAreaLocalYUnit = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REMeshType, "CrossSectionAreaLocalYUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => CrossSectionAreaLocalY);
                    RaisePropertyChanged(() => CrossSectionAreaLocalYUnit);
                }
            }
        }
        public bool EditMode { get; private set; }

        /// <summary>
        /// True only when neither this view model nor the subtype view model reports true errors;
        /// it reads ReSubtypeViewModel, which SetREMainType creates.
        /// </summary>
        public bool IsValid => !HasTrueErrors && !ReSubtypeViewModel.HasTrueErrors;

        /// <summary>
        /// Typed casts of the wrapped element type; each is null when the type is not of that
        /// class, and the getters above use these nulls to fall back to 0, null or a default.
        /// </summary>
        public REType REType => _elementType as REType;
        public RECurveType RECurveType => _elementType as RECurveType;
        public RESolidType RESolidType => _elementType as RESolidType;
        public REBarType REBarType => _elementType as REBarType;
        public RETendonType RETendonType => _elementType as RETendonType;
        public REMeshType REMeshType => _elementType as REMeshType;

        /// <summary>
        /// Rebuilt with this view model as owner each time SetREMainType runs; OKExecute applies it
        /// and ValidateAll validates it.
        /// </summary>
        public ElementSubtypeViewModel ReSubtypeViewModel { get; set; }

        /// <summary>
        /// A fixed list set in SetAllAvailableTypes, not derived from the wrapped type.
        /// </summary>
        public REMainType[] AvailableREMainTypes { get; private set; }

        public RERegionType[] AvailableRegionTypes { get; private set; }

        /// <summary>
        /// Mesh types get a star-sized column that fills the remaining space; every other main type
        /// sizes to content.
        /// </summary>
        public GridLength AutoWidth => _selectedREMainType == REMainType.MeshType ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;

        /// <summary>
        /// Static, so shared by every instance: the last bond type, region type, material and
        /// strand diameter chosen are remembered across dialogs and offered again when
        /// SetREMainType creates the next new type, if they are still among the choices. They start
        /// as Isolated, None, null and null.
        /// </summary>
        private static REBondType _prevBondType = REBondType.Isolated;
        private static RERegionType _prevRegionType = RERegionType.None;
        private static Material _prevSelectedMaterial = null;
        private static RETendonDiameter _prevProfileDiameterType = null;

        /// <summary>
        /// Only a real change runs SetREMainType, but the notification is queued on the current
        /// dispatcher with BeginInvoke whether or not the value changed, so it is raised after the
        /// current call returns.
        /// </summary>
        public REMainType SelectedREMainType
        {
            get => _selectedREMainType;
            set
            {
                if (_selectedREMainType != value)
                {
                    _selectedREMainType = value;
                    SetREMainType(_selectedREMainType);
                }

                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        RaisePropertyChanged("SelectedREMainType", true);
                    })
                );
            }
        }

        /// <summary>
        /// Null when the main type offers no bond types; SetREMainType tests for that before
        /// choosing a default.
        /// </summary>
        public REBondType[] AvailableBondTypes { get; private set; }
        /// <summary>
        /// A bond change cascades: remember it for the next new type, script it, rebuild the
        /// function choice lists from the functions the type now holds, reset labels and rules,
        /// refresh every property and revalidate. The lists are built before the refresh so they
        /// are current when bindings re-read them.
        /// </summary>
        public REBondType SelectedBondType
        {
            get => REType.ReBondType;
            set
            {
                if (REType.ReBondType != value)
                {
                    REType.ReBondType = value;
                    _prevBondType = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "ReBondType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    setupAvailableFunctions();
                    SetLabels();
                    SetRules();
                    UpdateAllProperties();
                    ValidateAll();
                }
            }
        }

        public RERegionType SelectedRegionType
        {
            // Types without solid geometry report None.
            get => RESolidType?.ReRegionType ?? RERegionType.None;
            // Only solid types store a region type; for others writes are ignored and nothing is
            // remembered.
            set
            {
                if (RESolidType != null && RESolidType.ReRegionType != value)
                {
                    RESolidType.ReRegionType = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "ReRegionType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    _prevRegionType = value;
                    RaisePropertyChanged(() => SelectedRegionType);
                }
            }
        }

        /// <summary>
        /// CyclicBond and UnbondedTendon have their own header text; every other bond type,
        /// Isolated and Tendon included, gets the general bond header.
        /// </summary>
        public string BondHeader
        {
            get
            {
                if (SelectedBondType == REBondType.CyclicBond)
                    return ElementsPropertyIds.CyclicBondHdr;
                else if (SelectedBondType == REBondType.UnbondedTendon)
                    return ElementsPropertyIds.UnbondedTendonHdr;
                else
                    return ElementsPropertyIds.BondHdr;
            }
        }

        /// <summary>
        /// Bar ends and anchor types list every value of their enums.
        /// </summary>
        public REBarEnd[] AvailableBarEnds { get; private set; }

        public REBarEnd SelectedBarEnd
        {
            // Types without cable geometry report FixedBoth for bar ends and Both for the anchor type.
            get => GeometryCable?.BarEnd ?? REBarEnd.FixedBoth;

            // Writes need cable geometry and are scripted against RECurveType; the anchor type
            // below follows the same rule.
            set
            {
                if (GeometryCable.BarEnd != value)
                {
                    GeometryCable.BarEnd = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "BarEnd", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => SelectedBarEnd);
                }
            }
        }

        public REAnchorType[] AvailableAnchorTypes { get; private set; }

        public REAnchorType SelectedAnchorType
        {
            get => GeometryCable?.AnchorType ?? REAnchorType.Both;
            set
            {
                if (GeometryCable.AnchorType != value)
                {
                    GeometryCable.AnchorType = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (RECurveType, "AnchorType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => SelectedAnchorType);
                }
            }
        }

        /// <summary>
        /// Bond settings show for bar and tendon main types only; UnboundedTendon is added in
        /// BarTendonVisibility but not here.
        /// </summary>
        public Visibility BondVisibility =>
            _selectedREMainType == REMainType.BarType || _selectedREMainType == REMainType.TendonType ? Visibility.Visible : Visibility.Collapsed;

        public Visibility BarTendonVisibility => _selectedREMainType == REMainType.BarType || _selectedREMainType == REMainType.TendonType || _selectedREMainType == REMainType.UnboundedTendon ?
            Visibility.Visible : Visibility.Collapsed;

        public Visibility MeshVisibility => _selectedREMainType == REMainType.MeshType ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Mesh types never show the bond tab. Other types show it for Bond, CyclicBond and
        /// UnbondedTendon; Isolated, Tendon and any other bond type hide it, so a tendon type with
        /// Tendon bond shows the tendon tab instead.
        /// </summary>
        public Visibility TabBondVisibility
        {
            get
            {
                if (_selectedREMainType == REMainType.MeshType)
                    return Visibility.Collapsed;

                if (SelectedBondType == REBondType.Bond ||
                    SelectedBondType == REBondType.CyclicBond ||
                    SelectedBondType == REBondType.UnbondedTendon)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The slip-unload and unbonded panels depend only on the bond type, not on the main type.
        /// </summary>
        public Visibility SlipUnloadCoefficientVisibility => SelectedBondType == REBondType.CyclicBond ? Visibility.Visible : Visibility.Collapsed;

        public Visibility UnboundedVisibility => SelectedBondType == REBondType.UnbondedTendon ? Visibility.Visible : Visibility.Collapsed;

        public Visibility Geometry2DVisibility => _elementType.Geometry is Geometry2D ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// These visibilities raise no change of their own; the flag setters above raise them.
        /// </summary>
        public Visibility DependencyFunctionsVisibility => IsActiveDependencyFunctions ? Visibility.Visible : Visibility.Collapsed;

        public Visibility BondSlipStiffnessVisibility => IsActiveRadiation ? Visibility.Visible : Visibility.Collapsed;

        public Visibility TemperatureVisibility => IsActiveDependencyFunctions && IsActiveTemperature ? Visibility.Visible : Visibility.Collapsed;

        public Visibility CorrosionVisibility => IsActiveDependencyFunctions && IsActiveCorrosion ? Visibility.Visible : Visibility.Collapsed;

        public Visibility LocationVisibility => IsActiveDependencyFunctions && IsActiveLocation ? Visibility.Visible : Visibility.Collapsed;

        public Visibility AgingVisibility => IsActiveDependencyFunctions && IsActiveAging ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RadiationVisibility => IsActiveDependencyFunctions && IsActiveRadiation ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Complements TabBondVisibility: outside mesh types the tendon tab shows only for the
        /// Tendon bond type, so at most one of the two tabs is visible.
        /// </summary>
        public Visibility TabTendonVisibility
        {
            get
            {
                if (_selectedREMainType == REMainType.MeshType)
                    return Visibility.Collapsed;

                if (SelectedBondType == REBondType.Tendon)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only 2D geometry has a thickness; other geometry shows 0 and ignores writes, and the
        /// script target is the element type itself.
        /// </summary>
        public double Thickness
        {
            get
            {
                if (_elementType.Geometry is Geometry2D)
                    return Geometry2D.Thickness;
                return 0;
            }
            set
            {
                if (_elementType.Geometry is Geometry2D && Geometry2D.Thickness != value)
                {
                    Geometry2D.Thickness = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "Thickness", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => Thickness);
                }
            }
        }
        /// <summary>
        /// The thickness unit is null for geometry that is not 2D, and changing it raises Thickness
        /// too.
        /// </summary>
        public string ThicknessUnit
        {
            get => _elementType.Geometry is Geometry2D ? Geometry2D.ThicknessUnit : null;
            set
            {
                if (_elementType.Geometry is Geometry2D && Geometry2D.ThicknessUnit != value)
                {
                    Geometry2D.ThicknessUnit = value;
                    string scriptString = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "ThicknessUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => Thickness);
                    RaisePropertyChanged(() => ThicknessUnit);
                }
            }
        }
        /// <summary>
        /// Toggling calculator mode reapplies the strand diameter for tendon types, preferring the
        /// one remembered from an earlier dialog. SelectedStrandDiameter accepts values only while
        /// IsCalculator is true, so this can only take effect when the mode is switched on. The
        /// visibilities and computed sizes that depend on the flag are raised afterwards.
        /// </summary>
        public bool IsCalculator
        {
            get { return REType.IsCalculator; }

            set
            {
                if (REType.IsCalculator != value)
                {
                    REType.IsCalculator = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "IsCalculator", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    
                    if (_selectedREMainType == REMainType.TendonType)
                    {
                        if (_prevProfileDiameterType != null)
                            SelectedStrandDiameter = _prevProfileDiameterType;
                        else
                            SelectedStrandDiameter = RETendonType.SelectedProfileDiameter;
                    }
                    RaisePropertyChanged(() => BarDiameterVisibility);
                    RaisePropertyChanged(() => TendonDiameterVisibility);
                    RaisePropertyChanged(() => ReinforcementPerimeterVisibility);
                    RaisePropertyChanged(() => NumberOfProfilesVisibility);
                    RaisePropertyChanged(() => NumProfiles);
                    RaisePropertyChanged(() => CrossSectionArea);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                    RaisePropertyChanged(() => IsCalculator);
                }
            }
        }

        /// <summary>
        /// Embedding flags are plain REType edits with no dependent properties.
        /// </summary>
        public bool IsEmbeddedReinforcement
        {
            get
            {
                return REType.IsEmbeddedReinforcement;
            }

            set
            {
                if (REType.IsEmbeddedReinforcement != value)
                {
                    REType.IsEmbeddedReinforcement = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "IsEmbeddedReinforcement", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsEmbeddedReinforcement);
                }
            }
        }

        public bool IsEmbedShortBars
        {
            get
            {
                return REType.IsEmbedShortBars;
            }

            set
            {
                if (REType.IsEmbedShortBars != value)
                {
                    REType.IsEmbedShortBars = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (REType, "IsEmbedShortBars", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => IsEmbedShortBars);
                }
            }
        }

        /// <summary>
        /// The bar-diameter input shows for calculator bar types and unbounded tendons, while
        /// tendon types get the strand diameter from TendonDiameterVisibility; both read
        /// REType.REMainType, not _selectedREMainType.
        /// </summary>
        public Visibility BarDiameterVisibility => REType.IsCalculator && (REType.REMainType == REMainType.BarType || REType.REMainType == REMainType.UnboundedTendon) ?
            Visibility.Visible : Visibility.Collapsed;

        public Visibility TendonDiameterVisibility => REType.REMainType == REMainType.TendonType && REType.IsCalculator ?
            Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Hidden only for Isolated bond; every other bond type shows the perimeter.
        /// </summary>
        public Visibility ReinforcementPerimeterVisibility => SelectedBondType == REBondType.Isolated ? Visibility.Collapsed : Visibility.Visible;

        public Visibility NumberOfProfilesVisibility => REType.IsCalculator ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Turning automatic naming on immediately makes a unique name and assigns it through the
        /// Name setter, so the rename is validated and scripted after the flag change; turning it
        /// off keeps the current name.
        /// </summary>
        public bool AutomaticName
        {
            get => _elementType.AutomaticName;
            set
            {
                if (_elementType.AutomaticName != value)
                {
                    _elementType.AutomaticName = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "AutomaticName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    if (value)
                    {
                        setupAutomaticName(setProperty: true);
                    }
                    RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// Required, at most 64 characters, and checked by NamesValidator.ElementTypeName through
        /// the CustomValidation attribute.
        /// </summary>
        [Required(ErrorMessage = ElementsPropertyIds.NameRequiredErrorMsg)]
        [StringLength(64, ErrorMessage = ElementsPropertyIds.NameLengthErrorMsg)]
        [CustomValidation(typeof(NamesValidator), "ElementTypeName")]
        public string Name
        {
            get => _elementType.Name;

            // ValidateName runs against all element types first; a rejected name leaves the model
            // unchanged and returns without a notification. Here the script line is recorded
            // before the name is assigned, the reverse of the other setters.
            set
            {
                if (_elementType.Name != value)
                {
                    if (!ValidateName(value, DataCenter.Instance.ElementTypes))
                        return;

                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "Name", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);

                    _elementType.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public List<Material> AvailableMaterials { get; private set; }

        /// <summary>
        /// Setting the material remembers it for the next new type but records no script line; the
        /// material reaches the script only through the creation command in SetREMainType.
        /// </summary>
        public Material Material
        {
            get => _material;

            set
            {
                if (_material != value)
                {
                    _material = value;
                    _prevSelectedMaterial = value;
                    RaisePropertyChanged(() => Material);
                }
            }
        }

        public RETendonDiameter[] AvailableStrandDiameters { get; set; }

        /// <summary>
        /// Only tendon types in calculator mode accept a diameter. The script records
        /// SelectedProfileDiameterIndex, read after the assignment, so the index is stored instead
        /// of the object. Diameter, perimeter and area are raised so derived fields re-read the
        /// model.
        /// </summary>
        public RETendonDiameter SelectedStrandDiameter
        {
            get
            {
                return RETendonType?.SelectedProfileDiameter;
            }

            set
            {
                if (RETendonType != null && RETendonType.SelectedProfileDiameter != value && IsCalculator)
                {
                    RETendonType.SelectedProfileDiameter = value;
                    _prevProfileDiameterType = value;
                    string scriptString = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>
                        (_elementType, "SelectedProfileDiameterIndex", RETendonType.SelectedProfileDiameterIndex));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    RaisePropertyChanged(() => SelectedStrandDiameter);
                    RaisePropertyChanged(() => TendonDiameter);
                    RaisePropertyChanged(() => ProfileDiameter);
                    RaisePropertyChanged(() => ReinforcementPerimeter);
                    RaisePropertyChanged(() => CrossSectionArea);
                }
            }
        }

        public REBarType[] AvailableBars => null;


        /// <summary>
        /// Kept only in this view model; nothing here writes it to the element type or the script.
        /// </summary>
        private string _selectedBar;
        public string SelectedBar
        {
            get => _selectedBar;
            set
            {
                if (_selectedBar != value)
                {
                    _selectedBar = value;
                    RaisePropertyChanged(() => SelectedBar);
                }
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Applies _selectedREMainType in one of two ways. With no element type yet, it creates
        /// one, picks defaults and records a creation script. With an existing type of another main
        /// type, it converts the type through ElementTypeMainTypeChangeCommand and swaps it in.
        /// Both paths rebuild the subtype view model and choice lists, and both end by resetting
        /// rules and labels, refreshing all properties and validating.
        /// </summary>
        private void SetREMainType(REMainType mainType)
        {
            if (_elementType == null)
            {
                _elementType = RETypeHelper.CreateREType(mainType);
                ReSubtypeViewModel = new ReSubtypeViewModel(this);
                // The automatic name is written straight to the model here, not through Name, so
                // no edit script line is recorded ahead of the creation script below.
                if (AutomaticName)
                {
                    setupAutomaticName(setProperty: false);
                }
                // The lists must be filled before the material and bond defaults below, which test
                // them with Contains.
                SetAllAvailableTypes();

                // Reuses the last chosen material while it is still offered; otherwise takes the
                // first material with a positive Id, or null when none has one.
                if (_prevSelectedMaterial != null && AvailableMaterials.Contains(_prevSelectedMaterial))
                {
                    Material = _prevSelectedMaterial;
                }
                else
                {
                    Material = AvailableMaterials.FirstOrDefault(m => m.Id > 0);
                }

                // The creation script carries the type and the chosen material; the bond, region
                // and diameter defaults set below go through their setters and so record their
                // edit lines after it.
                string scriptString = ElementTypeCreateCommand.Instance.ToScript(new Tuple<ElementType, Material>(_elementType, Material));
                ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                // Bond default: the remembered type if it is not None and is offered; otherwise
                // Isolated for unbounded tendons, embedded beams and pre-cracked FRCM; otherwise
                // the first offered. Example: with CyclicBond remembered but not offered, an
                // embedded beam gets Isolated. Skipped when no bond types are offered.
                if (AvailableBondTypes != null)
                {
                    if (_prevBondType != REBondType.None && AvailableBondTypes.Contains(_prevBondType))
                        SelectedBondType = _prevBondType;
                    else if (_selectedREMainType == REMainType.UnboundedTendon || _selectedREMainType == REMainType.EmbeddedBeam ||
                      _selectedREMainType == REMainType.PreCrackedFRCM)
                        SelectedBondType = REBondType.Isolated;
                    else
                        SelectedBondType = AvailableBondTypes.FirstOrDefault();
                }
                // The region default follows the same remembered-or-first rule; the setter ignores
                // it for types without solid geometry.
                if (_prevRegionType != RERegionType.None && AvailableRegionTypes.Contains(_prevRegionType))
                    SelectedRegionType = _prevRegionType;
                else
                    SelectedRegionType = AvailableRegionTypes.FirstOrDefault();

                // Only a tendon type picks up the remembered strand diameter, and the setter
                // accepts it only in calculator mode.
                if (mainType == REMainType.TendonType && _prevProfileDiameterType != null)
                    SelectedStrandDiameter = _prevProfileDiameterType;
            }
            else
            {
                // Conversion happens only when the wrapped type's main type differs; the edit
                // constructor passes the same main type, so it goes straight to rebuilding the
                // lists.
                if (REType.REMainType != _selectedREMainType)
                {
                    // The converted type is built from the current one with the stamp, scripted as
                    // a main-type change, then put in _elementType, so every typed cast property
                    // now sees the new object.
                    REType newRE = ElementTypeMainTypeChangeCommand.Instance.CreateNewREType(REType, _selectedREMainType, _stamp);
                    string scriptString = ElementTypeMainTypeChangeCommand.Instance.ToScript(new Tuple<ElementType, ElementType>(_elementType, newRE));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptString);
                    _elementType = newRE;
                    if (AutomaticName)
                    {
                        // setProperty is true here because the type is already in the script, so
                        // the new name goes through Name and is recorded.
                        setupAutomaticName(setProperty: true);
                    }
                }
                ReSubtypeViewModel = new ReSubtypeViewModel(this);
                SetAllAvailableTypes();

                // Unbounded tendons and embedded beams are forced to Isolated bond. Other types
                // keep their bond unless the new main type does not offer it, in which case the
                // first offered type is taken.
                if (_selectedREMainType == REMainType.UnboundedTendon || _selectedREMainType == REMainType.EmbeddedBeam)
                {
                    SelectedBondType = REBondType.Isolated;
                }
                else if (AvailableBondTypes != null && !AvailableBondTypes.Contains(SelectedBondType))
                {
                    SelectedBondType = AvailableBondTypes.FirstOrDefault();
                }

                // Calculator-mode curve types recompute area and perimeter after the main type is
                // applied.
                if (RECurveType != null && RECurveType.IsCalculator)
                {
                    RECurveType.CalculateCrossSectionAreaAndPerimeter();
                }
            }
            // Rules and labels are reset before the refresh and validation, so both see the new
            // main type's setup.
            SetRules();
            SetLabels();
            UpdateAllProperties();
            ValidateAll();
        }

        /// <summary>
        /// Fills the choice lists for the current main type: the main types RETypeHelper can
        /// create, the bond types the main type offers (null when it offers none), and every
        /// region type, bar end and anchor type but None, and the reinforcing materials (tendon
        /// materials first for a tendon type).
        /// </summary>
        private void SetAllAvailableTypes()
        {
            AvailableREMainTypes = new[] { REMainType.BarType, REMainType.TendonType, REMainType.MeshType,
                REMainType.CircumferentialBar, REMainType.CircumferentialMembrane, REMainType.RadialMembrane };
            AvailableBondTypes = REType.GetAvailableBondTypes(_selectedREMainType);
            AvailableRegionTypes = new[] { RERegionType.DiscreteReinforcement, RERegionType.SmearedReinforcement };
            AvailableBarEnds = (REBarEnd[])Enum.GetValues(typeof(REBarEnd));
            AvailableAnchorTypes = (REAnchorType[])Enum.GetValues(typeof(REAnchorType));
            // The out value is discarded; the flag passed is false only for tendon types.
            AvailableMaterials = ElementType.GetAvailableReMaterials(out _, _selectedREMainType != REMainType.TendonType);
        }

        /// <summary>
        /// For each function slot that holds a function, lists that function first, then every
        /// other function in DataCenter with the same horizontal quantity and a single vertical
        /// series whose quantity matches the current function's first. The current one is excluded
        /// by Id and inserted at index 0, so it appears once. Example: current 5, candidates 7
        /// (matching) and 9 (two vertical series) give [5, 7]. Slots with no function keep their
        /// previous list.
        /// </summary>
        void setupAvailableFunctions()
        {
            //Functions for bond strength
            if (FunctionForBondStrength != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForBondStrength.Id &&
                  f.HorizontalSeries.Quantity == FunctionForBondStrength.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForBondStrength.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForBondStrength);
                AvailableFunctionsForBondStrength = availableFunctions.ToArray();
            }

            //Function for temparture influence 
            if (FunctionForTemperature != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForTemperature.Id &&
                  f.HorizontalSeries.Quantity == FunctionForTemperature.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForTemperature.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForTemperature);
                AvailableFunctionsForTemperature = availableFunctions.ToArray();
            }

            //Function for corroosion influence 
            if (FunctionForCorrosion != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForCorrosion.Id &&
                  f.HorizontalSeries.Quantity == FunctionForCorrosion.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForCorrosion.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForCorrosion);
                AvailableFunctionsForCorrosion = availableFunctions.ToArray();
            }

            //Function for location influence 
            if (FunctionForLocation != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForLocation.Id &&
                  f.HorizontalSeries.Quantity == FunctionForLocation.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForLocation.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForLocation);
                AvailableFunctionsForLocation = availableFunctions.ToArray();
            }

            //Function for aging influence 
            if (FunctionForAging != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForAging.Id &&
                  f.HorizontalSeries.Quantity == FunctionForAging.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForAging.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForAging);
                AvailableFunctionsForAging = availableFunctions.ToArray();
            }
            //Function for radiation time
            if (FunctionForRadiationTime != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForRadiationTime.Id &&
                  f.HorizontalSeries.Quantity == FunctionForRadiationTime.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForRadiationTime.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForRadiationTime);
                AvailableFunctionsForRadiationTime = availableFunctions.ToArray();
            }
            //Function for radiation bond
            if (FunctionForRadiationBond != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForRadiationBond.Id &&
                  f.HorizontalSeries.Quantity == FunctionForRadiationBond.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForRadiationBond.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForRadiationBond);
                AvailableFunctionsForRadiationBond = availableFunctions.ToArray();
            }
            //Function for slip after irradiation
            if (FunctionForRadiationSlip != null)
            {
                var availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != FunctionForRadiationSlip.Id &&
                  f.HorizontalSeries.Quantity == FunctionForRadiationSlip.HorizontalSeries.Quantity &&
                  f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == FunctionForRadiationSlip.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, FunctionForRadiationSlip);
                AvailableFunctionsForRadiationSlip = availableFunctions.ToArray();
            }
        }

        /// <summary>
        /// Applies the subtype view model's edits before the base OK handling runs.
        /// </summary>
        protected override void OKExecute()
        {
            ReSubtypeViewModel.Apply();
            base.OKExecute();
        }

        /// <summary>
        /// Opens the function editor for the bond-strength function with the curve type, an integer
        /// argument (1 here, 2 to 8 in the handlers below) and false. MaxBondStrength and its unit
        /// are raised afterwards so their values are re-read.
        /// </summary>
        void functionForBondStrengthExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForBondStrength, RECurveType, 1, false));
            RaisePropertyChanged(() => MaxBondStrength);
            RaisePropertyChanged(() => MaxBondStrengthUnit);
        }

        void functionForTemperatureExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForTemperature, RECurveType, 2, false));
        }

        void functionForCorrosionExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForCorrosion, RECurveType, 3, false));
        }

        void functionForLocationExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForLocation, RECurveType, 4, false));
        }

        void functionForAgingExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForAging, RECurveType, 5, false));
        }
        void functionForRadiationTimeExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForRadiationTime, RECurveType, 6, false));
        }
        void functionForRadiationBondExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForRadiationBond, RECurveType, 7, false));
        }
        void functionForRadiationSlipExecute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, RECurveType, int, bool>(FunctionForRadiationSlip, RECurveType, 8, false));
        }

        /// <summary>
        /// Generating a bond law needs a curve type, whose GenerateBondLawParameter feeds the
        /// generator window.
        /// </summary>
        private bool generateBondLawCanExecute(object param)
        {
            return RECurveType != null;
        }

        /// <summary>
        /// Sets ActiveState.TemplatedObject to the curve type and clears it on each exit path.
        /// Before showing the window it saves the available sub-generators and runs the on-change
        /// functions of the previously selected one. It then begins an inner batch script, which is
        /// ended after a successful run and cancelled otherwise.
        /// </summary>
        private void generateBondLawExecute(object param)
        {
            ActiveState.TemplatedObject = RECurveType;
            TemplateSubGenerateViewModel<ElementType> window_ViewModel = new TemplateSubGenerateViewModel<ElementType>(RECurveType.GenerateBondLawParameter);

            // The using block disposes the window after the dialog closes, on both the
            // early-return and normal paths.
            using (TemplateSubGenerateWindow<ElementType> window = new TemplateSubGenerateWindow<ElementType>(window_ViewModel))
            {
                window_ViewModel.SaveAvailableSubGenerators();
                string key = TemplatesManager.GetGenOrSubGenKey(window_ViewModel.Prototype, window_ViewModel.SelectedSubGenerator);
                var prevSelectedGenerator = window_ViewModel.ParentObjectWithSubGenerators.SubGenerators[key];
                prevSelectedGenerator.ExecuteOnChangeFunctions();

                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

                // On OK the generator for the now-selected sub-generator is looked up by key. If
                // none is found, the batch is cancelled, the saved sub-generators are restored and
                // the method returns early, clearing the templated object itself.
                if (window.ShowDialog().GetValueOrDefault())
                {
                    key = TemplatesManager.GetGenOrSubGenKey(window_ViewModel.ParentObject.Prototype, window_ViewModel.SelectedSubGenerator);
                    if (!FindHelper.TryFindEntity(key, window_ViewModel.ParentObjectWithSubGenerators.SubGenerators, out TemplateGenerator<ElementType> gen))
                    {
                        ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        window_ViewModel.RestoreAvailableSubGenerators();
                        ActiveState.TemplatedObject = null;
                        return;
                    }

                    // The chosen generator's name is stored on the bond-law parameter before it
                    // runs, and every property is refreshed before the batch is ended.
                    RECurveType.GenerateBondLawParameter.GeneratorName = gen.Name;

                    ElementTypeSubGeneratorRunCommand.Instance.Execute(new Tuple<ElementType, TemplateGenerator<ElementType>>
                        (window_ViewModel.ParentObject, gen));

                    UpdateAllProperties();
                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();                    
                }
                else
                {
                    // Closing without OK cancels the batch and restores the saved sub-generator
                    // list.
                    ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                    window_ViewModel.RestoreAvailableSubGenerators();
                }
            }
            ActiveState.TemplatedObject = null;
        }

        /// <summary>
        /// Makes a name from the display string of the main type, unique among the names of all RE
        /// types except the one with Id _idOld. With setProperty the name goes through Name, so it
        /// is validated and scripted; otherwise it is written straight to the model.
        /// </summary>
        private void setupAutomaticName(bool setProperty = false)
        {
            string name = NamesHelper.GetSuitableName(EnumToStringConverter.ConvertValue(_selectedREMainType), DataCenter.Instance.ElementTypes.RETypes.Where(r => r.Id != _idOld).Select(n => n.Name));
            if (setProperty)
            {
                Name = name;
                return;
            }
            this._elementType.Name = name;
        }

        /// <summary>
        /// The base result is kept first, and the subtype call stands before the &amp;&amp;
        /// operator, so it runs every time and both sets of errors are produced even when the base
        /// validation fails.
        /// </summary>
        public override bool ValidateAll()
        {
            bool result = base.ValidateAll();

            return ReSubtypeViewModel.ValidateAll() && result;
        }

        #endregion
    }
}
