/*
 * Exposes one moisture and temperature boundary condition to a WPF view, writing every edit into
 * the model, recording it in the shared script history, and raising notifications for the
 * Visibility properties that depend on it. A collection of layer view models mirrors the model's
 * insulating layers, and its CollectionChanged and per-layer PropertyChanged handlers make the
 * view re-read the convection coefficient when layers change. For each function slot that already
 * holds a function, a list of compatible functions is built to feed its selector, and the edit
 * commands rebuild these lists after their dialog closes. The generate command runs a modal
 * sub-generator dialog inside an inner script batch, which is ended on OK and cancelled otherwise.
 * The constructor fills the function lists first, then creates the commands, then builds the layer
 * collection.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model for one moisture and temperature boundary condition. Every property setter
    /// follows the same order: write the model, append one replayable script line, then raise
    /// change notifications for the property and for everything derived from it.
    /// </summary>
    public sealed class AmMoistureTemperatureBoundaryViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Model is not cached in a field, so every property read after construction goes back
        /// through Condition and the cast.
        /// </summary>
        public AmMoistureTemperatureBoundaryViewModel(AmMoistureTemperatureBoundary boundary, AmConditionsViewModel parentViewModel) : base(boundary, parentViewModel)
        {
            // The function lists are built from the model's current functions before any binding
            // reads AvailableFunctions1 to 3. A slot whose function is null keeps a null list.
            SetAvailableFunctions();
            // Each command wraps one private handler, and the handlers read Model and the current
            // function when they run, not when the command is created.
            _function1Command = new RelayCommand(Function1Execute);
            _function2Command = new RelayCommand(Function2Execute);
            _function3Command = new RelayCommand(Function3Execute);
            // The handler opens a modal dialog, so executing this command blocks until that dialog
            // closes.
            _generateMoistureTemperatureCommand = new RelayCommand(GenerateMoistureTemperatureExecute);
            // Both layer handlers edit InsulatingLayers, which is created only by
            // setupAvailableInsulatingLayers below; the commands cannot run before the constructor
            // returns, so the collection exists by then.
            _insertOneInsulatingLayerCommand = new RelayCommand(InsertOneInsulatingLayer);
            _deleteOneInsulatingLayerCommand = new RelayCommand(DeleteOneInsulatingLayer);
            // This runs last, so the layer view models wrap the layers the model holds at
            // construction time.
            setupAvailableInsulatingLayers();
        }

        /// <summary>
        /// Is null when the condition passed to the base is not an AmMoistureTemperatureBoundary,
        /// and every property below reads through it.
        /// </summary>
        public AmMoistureTemperatureBoundary Model => Condition as AmMoistureTemperatureBoundary;

        /// <summary>
        /// Holds one view model per model layer. It is null until setupAvailableInsulatingLayers
        /// runs and is replaced only there, while the insert and delete handlers edit it in place,
        /// so the CollectionChanged subscription stays attached to the one instance.
        /// </summary>
        public ObservableCollection<InsulatingLayerViewModel> InsulatingLayers { get; private set; }
        /// <summary>
        /// Backing field for the layer that the delete command removes. Null means nothing is
        /// selected, and delete then does nothing.
        /// </summary>
        private InsulatingLayerViewModel _selectedLayer;
        public InsulatingLayerViewModel SelectedLayer
        {
            get
            {
                return _selectedLayer;
            }
            set
            {
                // Reference comparison, so selecting the same view model again raises no
                // notification.
                if (_selectedLayer != value)
                {
                    _selectedLayer = value;
                    RaisePropertyChanged(() => SelectedLayer);
                }
            }
        }
        /// <summary>
        /// Filled once from the keys of the shared material library. Materials added to the library
        /// later do not appear here.
        /// </summary>
        public string[] AvailableMaterials { get; set; }


        /// <summary>
        /// The equality check keeps a re-bind of the same value from appending a duplicate script
        /// line. The same guard is used in every setter below, and doubles are compared exactly.
        /// </summary>
        public bool ActivateHeat
        {
            get
            {
                // Getters read straight from the model. A value changed on the model by other code
                // appears in the view only after a notification for this property is raised.
                return Model.ActivateHeat;
            }
            set
            {
                if (Model.ActivateHeat != value)
                {
                    Model.ActivateHeat = value;
                    // The property name is passed as a string literal, and the compiler does not
                    // tie it to the property, so renaming the property means updating this literal
                    // by hand to keep the script line naming it.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateHeat", value));
                    // The script line is appended only after the model already holds the new
                    // value, so the history records a change that has taken effect.
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateHeat);
                    // The moisture flag is re-raised along with the heat sections, so the view
                    // re-reads both activation flags after either one changes.
                    RaisePropertyChanged(() => ActivateMoisture);
                    // All three heat sections test ActivateHeat first, so each must be re-read
                    // when the heat flag flips.
                    RaisePropertyChanged(() => HeatVisibility);
                    RaisePropertyChanged(() => HeatConvectionRadiationVisibility);
                    RaisePropertyChanged(() => HeatAdvancedParamsVisibility);
                }
            }
        }
        /// <summary>
        /// No derived property reads this value, so only its own name is raised. The same holds for
        /// Emissivity, HeatEvaporation, Humidity, AirPressure, AirVelocity and the moisture
        /// coefficients below.
        /// </summary>
        public double AmbienceTemperature
        {
            get
            {
                return Model.AmbienceTemperature;
            }
            set
            {
                if (Model.AmbienceTemperature != value)
                {
                    Model.AmbienceTemperature = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AmbienceTemperature", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => AmbienceTemperature);
                }
            }
        }
        /// <summary>
        /// The value property is raised as well on a unit change, so anything bound to the value
        /// re-reads it under the new unit. The same pairing is used for every unit property below.
        /// </summary>
        public string AmbienceTemperatureUnit
        {
            get
            {
                return Model.AmbienceTemperatureUnit;
            }
            set
            {
                if (Model.AmbienceTemperatureUnit != value)
                {
                    // Only the unit string is stored here, and this class converts no number, so
                    // the re-raised AmbienceTemperature shows whatever value the model holds after
                    // the unit change.
                    Model.AmbienceTemperatureUnit = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AmbienceTemperatureUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => AmbienceTemperature);
                    RaisePropertyChanged(() => AmbienceTemperatureUnit);
                }
            }
        }
        /// <summary>
        /// Gates the convection and radiation section, which HeatConvectionRadiationVisibility
        /// shows only while ActivateHeat is also on.
        /// </summary>
        public bool ActivateHeatConvectionRadiation
        {
            get
            {
                return Model.ActivateHeatConvectionRadiation;
            }
            set
            {
                if (Model.ActivateHeatConvectionRadiation != value)
                {
                    Model.ActivateHeatConvectionRadiation = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateHeatConvectionRadiation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateHeatConvectionRadiation);
                    RaisePropertyChanged(() => HeatConvectionRadiationVisibility);
                }
            }
        }
        /// <summary>
        /// Turning the calculator on recomputes the heat transfer coefficient from the model before
        /// the change is scripted. Turning it off keeps the last coefficient.
        /// </summary>
        public bool IsCalculator
        {
            get
            {
                return Model.IsCalculator;
            }
            set
            {
                if (Model.IsCalculator != value)
                {
                    Model.IsCalculator = value;
                    // The coefficient is recomputed only on the false-to-true transition.
                    if (value)
                    {
                        // The model already has IsCalculator set to true at this point, so the
                        // recomputation runs in calculator mode, and the coefficient is raised
                        // right after so the view shows the new value.
                        Model.UpdateHeatTransferCoefficient();
                        RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
                    }
                    // The script line carries only the flag. The coefficient recomputed above is
                    // not written to the history as a separate line.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "IsCalculator", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => IsCalculator);
                    RaisePropertyChanged(() => IsCalculatorVisibility);
                    // The insulating layers can be edited only while the calculator is off, so
                    // their enabled state must follow this flag.
                    RaisePropertyChanged(() => InsulatingLayersEnabled);
                    // Both resistance rows test IsCalculator, so switching the calculator shows or
                    // hides them.
                    RaisePropertyChanged(() => ResistanceInsideVisibility);
                    RaisePropertyChanged(() => ResistanceOutsideVisibility);
                }
            }
        }
        /// <summary>
        /// Selects which of the two resistances applies, so both resistance rows and the
        /// coefficient have to be refreshed.
        /// </summary>
        public bool IsResistanceInside
        {
            get
            {
                return Model.IsResistanceInside;
            }
            set
            {
                if (Model.IsResistanceInside != value)
                {
                    Model.IsResistanceInside = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "IsResistanceInside", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => IsResistanceInside);
                    // This only makes the view re-read Model.ConvectionHeatTransferCoefficient.
                    // Unlike the IsCalculator setter, no recomputation is called here.
                    RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
                    // With heat, convection/radiation and the calculator all on, exactly one of
                    // the two rows is visible, and flipping this flag swaps them.
                    RaisePropertyChanged(() => ResistanceInsideVisibility);
                    RaisePropertyChanged(() => ResistanceOutsideVisibility);
                }
            }
        }
        /// <summary>
        /// Both resistances feed the displayed convection coefficient, so a change to either one
        /// re-raises it.
        /// </summary>
        public double ResistanceInside
        {
            get
            {
                return Model.ResistanceInside;
            }
            set
            {
                if (Model.ResistanceInside != value)
                {
                    // The setter stores the value only. The coefficient the view re-reads
                    // afterwards comes from the model as it stands, and
                    // UpdateHeatTransferCoefficient is not called here.
                    Model.ResistanceInside = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ResistanceInside", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ResistanceInside);
                    RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
                }
            }
        }
        public double ResistanceOutside
        {
            get
            {
                return Model.ResistanceOutside;
            }
            set
            {
                if (Model.ResistanceOutside != value)
                {
                    Model.ResistanceOutside = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ResistanceOutside", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ResistanceOutside);
                    RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
                }
            }
        }
        /// <summary>
        /// A direct edit goes to the model field and is scripted like any other value. When the
        /// calculator is next switched on, UpdateHeatTransferCoefficient recomputes it from the
        /// model.
        /// </summary>
        public double ConvectionHeatTransferCoefficient
        {
            get
            {
                return Model.ConvectionHeatTransferCoefficient;
            }
            set
            {
                if (Model.ConvectionHeatTransferCoefficient != value)
                {
                    Model.ConvectionHeatTransferCoefficient = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConvectionHeatTransferCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    // The layer handlers, the resistance setters and IsResistanceInside raise this
                    // same name. Those are notifications only and go through no setter, so they
                    // append no script line.
                    RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
                }
            }
        }
        public string ConvectionHeatTransferCoefficientUnit
        {
            get
            {
                return Model.ConvectionHeatTransferCoefficientUnit;
            }
            set
            {
                if (Model.ConvectionHeatTransferCoefficientUnit != value)
                {
                    Model.ConvectionHeatTransferCoefficientUnit = value;
                    // Like the other unit setters, this raises the coefficient value as well as
                    // the unit, so both are re-read after the unit string changes.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConvectionHeatTransferCoefficientUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
                    RaisePropertyChanged(() => ConvectionHeatTransferCoefficientUnit);
                }
            }
        }
        /// <summary>
        /// Stored as given. This class applies no range check, so any double reaches the model and
        /// the script line.
        /// </summary>
        public double Emissivity
        {
            get
            {
                return Model.Emissivity;
            }
            set
            {
                if (Model.Emissivity != value)
                {
                    Model.Emissivity = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "Emissivity", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => Emissivity);
                }
            }
        }
        /// <summary>
        /// HeatAdvancedParamsVisibility needs both this flag and ActivateHeat, so turning this on
        /// while heat is off changes nothing in the view.
        /// </summary>
        public bool ActivateHeatAdvancedParameters
        {
            get
            {
                return Model.ActivateHeatAdvancedParameters;
            }
            set
            {
                if (Model.ActivateHeatAdvancedParameters != value)
                {
                    Model.ActivateHeatAdvancedParameters = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateHeatAdvancedParameters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateHeatAdvancedParameters);
                    RaisePropertyChanged(() => HeatAdvancedParamsVisibility);
                }
            }
        }
        public double HeatEvaporation
        {
            get
            {
                return Model.HeatEvaporation;
            }
            set
            {
                if (Model.HeatEvaporation != value)
                {
                    // Stored as given. The unit that goes with it is kept in HeatEvaporationUnit
                    // and is not applied to the number here.
                    Model.HeatEvaporation = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HeatEvaporation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => HeatEvaporation);
                }
            }
        }
        public string HeatEvaporationUnit
        {
            get
            {
                return Model.HeatEvaporationUnit;
            }
            set
            {
                if (Model.HeatEvaporationUnit != value)
                {
                    Model.HeatEvaporationUnit = value;
                    // Changing only the unit leaves the number in the model untouched by this
                    // class, and both are re-raised.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HeatEvaporationUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => HeatEvaporation);
                    RaisePropertyChanged(() => HeatEvaporationUnit);
                }
            }
        }
        /// <summary>
        /// Mirror of ActivateHeat: the heat flag is re-raised so both activation flags stay in step
        /// in the view.
        /// </summary>
        public bool ActivateMoisture
        {
            get
            {
                return Model.ActivateMoisture;
            }
            set
            {
                if (Model.ActivateMoisture != value)
                {
                    Model.ActivateMoisture = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMoisture", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateMoisture);
                    RaisePropertyChanged(() => ActivateHeat);
                    // These three are the moisture sections that test ActivateMoisture directly.
                    // MoistureEvaporationVisibility and MoistureCemstoneVisibility also test it.
                    RaisePropertyChanged(() => MoistureVisibility);
                    RaisePropertyChanged(() => MoistureConvectionVisibility);
                    RaisePropertyChanged(() => MoistureAdvancedParamsVisibility);
                }
            }
        }
        public double Humidity
        {
            get
            {
                return Model.Humidity;
            }
            set
            {
                if (Model.Humidity != value)
                {
                    // Stored as given, with no range check or unit conversion in this class.
                    Model.Humidity = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "Humidity", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => Humidity);
                }
            }
        }
        public string HumidityUnit
        {
            get
            {
                return Model.HumidityUnit;
            }
            set
            {
                if (Model.HumidityUnit != value)
                {
                    Model.HumidityUnit = value;
                    // The value and its unit are both re-raised, so the view never shows the old
                    // unit next to the value or the reverse.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HumidityUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => Humidity);
                    RaisePropertyChanged(() => HumidityUnit);
                }
            }
        }
        public bool ActivateMoistureAdvancedParameters
        {
            get
            {
                return Model.ActivateMoistureAdvancedParameters;
            }
            set
            {
                if (Model.ActivateMoistureAdvancedParameters != value)
                {
                    Model.ActivateMoistureAdvancedParameters = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMoistureAdvancedParameters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateMoistureAdvancedParameters);
                    RaisePropertyChanged(() => MoistureAdvancedParamsVisibility);
                    // MoistureEvaporationVisibility needs this flag as well as the evaporation
                    // flag, so it is re-raised here along with the advanced section.
                    RaisePropertyChanged(() => MoistureEvaporationVisibility);
                }
            }
        }
        /// <summary>
        /// Only MoistureConvectionVisibility reads this flag, and it also needs ActivateMoisture to
        /// be on.
        /// </summary>
        public bool ActivateMoistureConvection
        {
            get
            {
                return Model.ActivateMoistureConvection;
            }
            set
            {
                if (Model.ActivateMoistureConvection != value)
                {
                    Model.ActivateMoistureConvection = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMoistureConvection", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateMoistureConvection);
                    RaisePropertyChanged(() => MoistureConvectionVisibility);
                }
            }
        }
        /// <summary>
        /// Evaporation and cemstone toggles refresh the convection, evaporation and cemstone rows
        /// together, because those rows are shown and hidden as a group.
        /// </summary>
        public bool ActivateMoistureEvaporation
        {
            get
            {
                return Model.ActivateMoistureEvaporation;
            }
            set
            {
                if (Model.ActivateMoistureEvaporation != value)
                {
                    Model.ActivateMoistureEvaporation = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMoistureEvaporation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateMoistureEvaporation);
                    RaisePropertyChanged(() => MoistureConvectionVisibility);
                    RaisePropertyChanged(() => MoistureEvaporationVisibility);
                    RaisePropertyChanged(() => MoistureCemstoneVisibility);
                }
            }
        }
        /// <summary>
        /// Only MoistureCemstoneVisibility reads this flag. The convection and evaporation rows are
        /// re-raised with it as a group.
        /// </summary>
        public bool ActivateMoistureCemstoneCalc
        {
            get
            {
                return Model.ActivateMoistureCemstoneCalc;
            }
            set
            {
                if (Model.ActivateMoistureCemstoneCalc != value)
                {
                    Model.ActivateMoistureCemstoneCalc = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMoistureCemstoneCalc", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateMoistureCemstoneCalc);
                    RaisePropertyChanged(() => MoistureConvectionVisibility);
                    RaisePropertyChanged(() => MoistureEvaporationVisibility);
                    RaisePropertyChanged(() => MoistureCemstoneVisibility);
                }
            }
        }

        /// <summary>
        /// Unlike the heat coefficient, no calculator in this class recomputes this value. It
        /// changes only through this setter or through the model.
        /// </summary>
        public double ConvectionMoistureTransferCoefficient
        {
            get
            {
                return Model.ConvectionMoistureTransferCoefficient;
            }
            set
            {
                if (Model.ConvectionMoistureTransferCoefficient != value)
                {
                    Model.ConvectionMoistureTransferCoefficient = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConvectionMoistureTransferCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ConvectionMoistureTransferCoefficient);
                }
            }
        }
        public string ConvectionMoistureTransferCoefficientUnit
        {
            get
            {
                return Model.ConvectionMoistureTransferCoefficientUnit;
            }
            set
            {
                if (Model.ConvectionMoistureTransferCoefficientUnit != value)
                {
                    Model.ConvectionMoistureTransferCoefficientUnit = value;
                    // A unit change re-raises the coefficient value first and then the unit
                    // string.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConvectionMoistureTransferCoefficientUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ConvectionMoistureTransferCoefficient);
                    RaisePropertyChanged(() => ConvectionMoistureTransferCoefficientUnit);
                }
            }
        }
        public double EvaporationMoistureTransferCoefficient
        {
            get
            {
                return Model.EvaporationMoistureTransferCoefficient;
            }
            set
            {
                if (Model.EvaporationMoistureTransferCoefficient != value)
                {
                    // Stored as given. MoistureEvaporationVisibility decides whether the view
                    // shows it.
                    Model.EvaporationMoistureTransferCoefficient = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "EvaporationMoistureTransferCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => EvaporationMoistureTransferCoefficient);
                }
            }
        }
        public string EvaporationMoistureTransferCoefficientUnit
        {
            get
            {
                return Model.EvaporationMoistureTransferCoefficientUnit;
            }
            set
            {
                if (Model.EvaporationMoistureTransferCoefficientUnit != value)
                {
                    Model.EvaporationMoistureTransferCoefficientUnit = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "EvaporationMoistureTransferCoefficientUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => EvaporationMoistureTransferCoefficient);
                    RaisePropertyChanged(() => EvaporationMoistureTransferCoefficientUnit);
                }
            }
        }

        /// <summary>
        /// Stored as given, with the unit kept apart in AirPressureUnit.
        /// </summary>
        public double AirPressure
        {
            get
            {
                return Model.AirPressure;
            }
            set
            {
                if (Model.AirPressure != value)
                {
                    Model.AirPressure = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AirPressure", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => AirPressure);
                }
            }
        }
        public string AirPressureUnit
        {
            get
            {
                return Model.AirPressureUnit;
            }
            set
            {
                if (Model.AirPressureUnit != value)
                {
                    Model.AirPressureUnit = value;
                    // Unit strings are compared with string !=, which is ordinal and
                    // case-sensitive, so a change of letter case alone counts as a change and is
                    // scripted.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AirPressureUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => AirPressure);
                    RaisePropertyChanged(() => AirPressureUnit);
                }
            }
        }
        public double AirVelocity
        {
            get
            {
                return Model.AirVelocity;
            }
            set
            {
                if (Model.AirVelocity != value)
                {
                    // Stored as given. No other property in this class reads it, so only its own
                    // name is raised.
                    Model.AirVelocity = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AirVelocity", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => AirVelocity);
                }
            }
        }
        public string AirVelocityUnit
        {
            get
            {
                return Model.AirVelocityUnit;
            }
            set
            {
                if (Model.AirVelocityUnit != value)
                {
                    Model.AirVelocityUnit = value;
                    // The value and its unit are re-raised together, as in the other unit setters.
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AirVelocityUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => AirVelocity);
                    RaisePropertyChanged(() => AirVelocityUnit);
                }
            }
        }

        /// <summary>
        /// Toggling any of the three function flags re-raises all three, so the view re-reads every
        /// flag after one of them changes.
        /// </summary>
        public bool ActivateFunction1
        {
            get
            {
                return Model.ActivateFunction1;
            }
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    // Each flag is stored on its own. Re-raising the other two does not change
                    // them, so any number of the three can be on at once.
                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }
        /// <summary>
        /// Null until the slot holds a function. It is assigned only in SetAvailableFunctions, with
        /// the slot's current function at index 0.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// A null value is ignored, so a selector that clears its selection cannot remove the
        /// assigned function. A function assignment is scripted with its own command, not the
        /// generic edit command.
        /// </summary>
        public AmFunction Function1
        {
            get
            {
                return Model.Function1;
            }
            set
            {
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;
                    // The tuple's third item is typed AmFunction rather than boxed object, which
                    // matches the function-set command instead of the generic edit command.
                    string command = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    // AvailableFunctions1 is not rebuilt here, so the list still reflects the
                    // function the slot held when SetAvailableFunctions last ran.
                    RaisePropertyChanged(() => Function1);
                }
            }
        }
        private RelayCommand _function1Command;
        /// <summary>
        /// Bound as ICommand. Its handler opens the function edit dialog for slot 1 and then
        /// refreshes the lists.
        /// </summary>
        public ICommand Function1Command => _function1Command;

        public bool ActivateFunction2
        {
            get
            {
                return Model.ActivateFunction2;
            }
            set
            {
                if (Model.ActivateFunction2 != value)
                {
                    // Same pattern as ActivateFunction1: one script line for this flag, then all
                    // three flags re-raised.
                    Model.ActivateFunction2 = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }
        /// <summary>
        /// Null until slot 2 holds a function, and otherwise led by Function2.
        /// </summary>
        public AmFunction[] AvailableFunctions2 { get; private set; }

        public AmFunction Function2
        {
            get
            {
                return Model.Function2;
            }
            set
            {
                // A null value is ignored, as for Function1, so clearing the slot 2 selector
                // leaves the model's function in place.
                if (Model.Function2 != value && value != null)
                {
                    Model.Function2 = value;
                    string command = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => Function2);
                }
            }
        }
        private RelayCommand _function2Command;
        /// <summary>
        /// The handler opens the edit dialog for slot 2.
        /// </summary>
        public ICommand Function2Command => _function2Command;

        public bool ActivateFunction3
        {
            get
            {
                return Model.ActivateFunction3;
            }
            set
            {
                if (Model.ActivateFunction3 != value)
                {
                    Model.ActivateFunction3 = value;
                    string command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }
        /// <summary>
        /// Null until slot 3 holds a function, and otherwise led by Function3.
        /// </summary>
        public AmFunction[] AvailableFunctions3 { get; private set; }

        public AmFunction Function3
        {
            get
            {
                return Model.Function3;
            }
            set
            {
                // A null value is ignored, as in the other two function setters.
                if (Model.Function3 != value && value != null)
                {
                    Model.Function3 = value;
                    string command = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command);
                    RaisePropertyChanged(() => Function3);
                }
            }
        }
        private RelayCommand _function3Command;
        /// <summary>
        /// The handler opens the edit dialog for slot 3.
        /// </summary>
        public ICommand Function3Command => _function3Command;

        /// <summary>
        /// Collapsed removes the section from layout entirely, unlike the Hidden used by
        /// AddLayerButtonVisibility, which keeps its space.
        /// </summary>
        public Visibility HeatVisibility
        {
            get
            {
                if (!ActivateHeat)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public Visibility HeatConvectionRadiationVisibility
        {
            get
            {
                // Both flags must be on. For example, heat on with convection off gives Collapsed,
                // even though the heat section itself is visible.
                if (!ActivateHeat || !ActivateHeatConvectionRadiation)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Calculator inputs appear only when heat, convection/radiation and the calculator are all
        /// on.
        /// </summary>
        public Visibility IsCalculatorVisibility
        {
            get
            {
                // Because || short-circuits, ActivateHeat is read first, and with heat off the
                // other two flags are not read at all.
                if (!ActivateHeat
                    || !ActivateHeatConvectionRadiation
                    || !IsCalculator)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The inside and outside resistance rows differ only in the last test, so at most one of
        /// them is ever visible.
        /// </summary>
        public Visibility ResistanceInsideVisibility
        {
            get
            {
                if (!ActivateHeat
                    || !ActivateHeatConvectionRadiation
                    || !IsCalculator
                    || !IsResistanceInside)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// For example, heat on, convection on, calculator on and IsResistanceInside false give
        /// Visible here and Collapsed for the inside row.
        /// </summary>
        public Visibility ResistanceOutsideVisibility
        {
            get
            {
                if (!ActivateHeat
                    || !ActivateHeatConvectionRadiation
                    || !IsCalculator
                    || IsResistanceInside)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public Visibility HeatAdvancedParamsVisibility
        {
            get
            {
                // Both flags must be on, so switching heat off collapses this section whatever the
                // advanced flag holds.
                if (!ActivateHeat || !ActivateHeatAdvancedParameters)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public Visibility MoistureAdvancedParamsVisibility
        {
            get
            {
                // Mirrors the heat advanced test for the moisture side.
                if (!ActivateMoisture || !ActivateMoistureAdvancedParameters)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// This is the top gate for the moisture rows. Every other moisture visibility also returns
        /// Collapsed when ActivateMoisture is false.
        /// </summary>
        public Visibility MoistureVisibility
        {
            get
            {
                if (!ActivateMoisture)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public Visibility MoistureConvectionVisibility
        {
            get
            {
                // Needs only moisture and convection. The advanced flag is not tested here.
                if (!ActivateMoisture || !ActivateMoistureConvection)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Evaporation needs the advanced moisture parameters to be switched on, unlike the
        /// convection row.
        /// </summary>
        public Visibility MoistureEvaporationVisibility
        {
            get
            {
                if (!ActivateMoisture || !ActivateMoistureAdvancedParameters || !ActivateMoistureEvaporation)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Depends only on moisture and the cemstone flag, not on the advanced parameters or
        /// evaporation.
        /// </summary>
        public Visibility MoistureCemstoneVisibility
        {
            get
            {
                if (!ActivateMoisture || !ActivateMoistureCemstoneCalc)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Created in the constructor and exposed read-only as ICommand.
        /// </summary>
        private RelayCommand _generateMoistureTemperatureCommand;
        public ICommand GenerateMoistureTemperatureCommand => _generateMoistureTemperatureCommand;

        /// <summary>
        /// The add button shows only while the list is empty. Hidden, not Collapsed, keeps its
        /// layout space, and a list that is still null also gives Hidden.
        /// </summary>
        public Visibility AddLayerButtonVisibility
        {
            get
            {
                // ?.Count yields int?, and null == 0 is false. For example, Count 0 gives Visible,
                // while Count 2 or a null list gives Hidden.
                if (InsulatingLayers?.Count == 0)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Derived with no backing field. The IsCalculator setter raises it, and nothing else in
        /// this class does.
        /// </summary>
        public bool InsulatingLayersEnabled
        {
            get
            {
                return !IsCalculator;
            }
        }

        /// <summary>
        /// Typed as RelayCommand rather than ICommand like the function commands. Bindings get the
        /// same object either way.
        /// </summary>
        public RelayCommand InsertOneInsulatingLayerCommand
        {
            get
            {
                return _insertOneInsulatingLayerCommand;
            }
        }
        public RelayCommand DeleteOneInsulatingLayerCommand
        {
            get
            {
                return _deleteOneInsulatingLayerCommand;
            }
        }


        /// <summary>
        /// Assigned once in the constructor and never replaced, so the command properties always
        /// return the same instances.
        /// </summary>
        private RelayCommand _insertOneInsulatingLayerCommand;
        private RelayCommand _deleteOneInsulatingLayerCommand;




        #region Private implementation
        /// <summary>
        /// Runs the sub-generator dialog for the moisture/temperature parameter. While the dialog
        /// is open, the model is published as ActiveState.TemplatedObject.
        /// </summary>
        private void GenerateMoistureTemperatureExecute(object param)
        {
            // Set before the dialog view model and window are created, so it is already in place
            // while they are built and while the dialog runs.
            ActiveState.TemplatedObject = Model;

            // The dialog view model is built around the model's
            // GenerateMoistureTemperatureParameter, the same object whose GeneratorName is set on
            // the OK path.
            TemplateSubGenerateViewModel<AmCondition> subGenViewModel = new TemplateSubGenerateViewModel<AmCondition>(Model.GenerateMoistureTemperatureParameter);
            // The using block disposes the window whenever the block exits, including the early
            // return after a failed lookup.
            using (var subGenWindow = new TemplateSubGenerateWindow<AmCondition>(subGenViewModel))
            {
                // Save the available subtemplates
                subGenViewModel.SaveAvailableSubGenerators();

                // Save the changes to the template generator
                string subGenKey = TemplatesManager.GetGenOrSubGenKey(subGenViewModel.Prototype, subGenViewModel.SelectedSubGenerator);
                // The on-change functions of the sub-generator that is selected now run before the
                // dialog opens, so it starts from their results.
                TemplateGenerator<AmCondition> subGenerator = subGenViewModel.ParentObjectWithSubGenerators.SubGenerators[subGenKey];
                // Any script lines these functions add are recorded before the inner batch begins,
                // so cancelling the dialog does not take them back.
                subGenerator.ExecuteOnChangeFunctions();

                // Begin inner script batch
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

                // Exec window
                var result = subGenWindow.ShowDialog();
                // ShowDialog returns bool?, and GetValueOrDefault turns null into false, so only
                // an explicit true takes the OK path.
                if(result.GetValueOrDefault())
                {
                    // Get the actually selected sub template
                    subGenKey = TemplatesManager.GetGenOrSubGenKey(subGenViewModel.ParentObject.Prototype, subGenViewModel.SelectedSubGenerator);
                    // The lookup receives a message display type along with the key. If the key is
                    // not found, the branch below undoes what this method started.
                    if(!FindHelper.TryFindEntity(subGenKey, subGenViewModel.ParentObjectWithSubGenerators.SubGenerators,
                       out subGenerator, MessageDisplayType.MLCenter))
                    {
                        // The same cancel, restore and clearing steps as the cancel path are
                        // repeated here, because the return skips the clearing at the end of the
                        // method.
                        ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        subGenViewModel.RestoreAvailableSubGenerators();
                        ActiveState.TemplatedObject = null;
                        return;
                    }

                    // Generate the moisture/temperature
                    Model.GenerateMoistureTemperatureParameter.GeneratorName = subGenerator.Name;
                    // Runs while the inner batch is still open, between the Begin above and the
                    // End below.
                    BoundaryConditionSubGeneratorRunCommand.Instance.Execute(new Tuple<AmCondition, TemplateGenerator<AmCondition>>(subGenViewModel.ParentObject, subGenerator));

                    // Update the properties
                    UpdateAllProperties();

                    // End inner batch
                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                }
                else
                {
                    // Dispose inner batch
                    ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                    
                    // Restore the available subtemplates
                    subGenViewModel.RestoreAvailableSubGenerators();
                }
            }

            // Cleared after the dialog closes, whether it ended in OK or cancel.
            ActiveState.TemplatedObject = null;
        }

        /// <summary>
        /// The model layer is added first, because the new view model wraps
        /// Model.InsulatingLayers.Last(), and that must be the layer just added. The new layer
        /// becomes the selection.
        /// </summary>
        private void InsertOneInsulatingLayer(object obj)
        {
            // The literal names the model's layer collection, and the same string goes into the
            // add script line below.
            Model.AddLayer("InsulatingLayers");
            InsulatingLayers.Add(new InsulatingLayerViewModel(Model.InsulatingLayers.Last()));
            // Going through the SelectedLayer setter raises its notification, so the view
            // highlights the new layer.
            SelectedLayer = InsulatingLayers.Last();
            // Recomputed after the layer exists, so the coefficient includes it. The script line
            // is appended only after the model change.
            Model.UpdateHeatTransferCoefficient();

            string command = BoundaryConditionsLayerAddCommand.Instance.ToScript(new Tuple<AmCondition, string>(Model, "InsulatingLayers"));
            ScriptManager.Instance.ScriptHistory.AddScript(command);

            // The collection instance is the same, so this only makes bindings re-read it. The Add
            // above has already raised CollectionChanged.
            RaisePropertyChanged(() => InsulatingLayers);
            RaisePropertyChanged(() => AddLayerButtonVisibility);
            // Adding a layer changes the coefficient and can hide the add button, so both are
            // re-raised.
            RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
        }

        /// <summary>
        /// Deletes the selected layer. Does nothing when no layer is selected.
        /// </summary>
        private void DeleteOneInsulatingLayer(object obj)
        {
            if (SelectedLayer == null)
                return;

            // The id is read before the view model leaves the collection, so the model deletion
            // and the script line use the layer that was selected.
            int id = SelectedLayer.Id;
            // Remove raises CollectionChanged, which unsubscribes this layer's PropertyChanged and
            // re-raises the coefficient.
            InsulatingLayers.Remove(SelectedLayer);
            Model.UpdateHeatTransferCoefficient();
 
            // A script line is recorded only when the model reports that the layer was actually
            // deleted.
            bool res = BoundaryConditionsLayerDeleteCommand.Instance.DeleteLayer(Model, id);
            if (res)
            {
                // The tuple holds the id read before removal, not the view model, which is no
                // longer in the collection.
                string command = BoundaryConditionsLayerDeleteCommand.Instance.ToScript(new Tuple<AmCondition, int>(Model, id));
                ScriptManager.Instance.ScriptHistory.AddScript(command);
            }
            
            RaisePropertyChanged(() => InsulatingLayers);
            RaisePropertyChanged(() => AddLayerButtonVisibility);
            // The add button can reappear once the last layer is gone, and the coefficient may
            // have changed, so both are re-raised.
            RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
        }

        /// <summary>
        /// The handler is attached before the existing layers are added, so each initial layer view
        /// model is subscribed through the same path as later additions.
        /// </summary>
        private void setupAvailableInsulatingLayers()
        {
            AvailableMaterials = AmMoistureTemperatureBoundary.MaterialLibrary.Keys.ToArray();
            // A new collection is created on each call, and the handler is attached to this
            // instance only.
            InsulatingLayers = new ObservableCollection<InsulatingLayerViewModel>();
            InsulatingLayers.CollectionChanged += InsulatingLayers_CollectionChanged;
            // The order follows Model.InsulatingLayers, so at construction the view index i wraps
            // the model layer at index i.
            foreach (var item in Model.InsulatingLayers)
            {
                InsulatingLayers.Add(new InsulatingLayerViewModel(item));
            }

            // Raised while the constructor is still running, so it only reaches handlers that are
            // already attached.
            RaisePropertyChanged(() => InsulatingLayers);
            RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
        }

        /// <summary>
        /// Keeps the PropertyChanged subscriptions matched to the collection: added layers are
        /// subscribed, removed ones unsubscribed. Any change re-raises the coefficient.
        /// </summary>
        private void InsulatingLayers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Either list may be null: Add fills only NewItems, Remove only OldItems, Replace
            // both, and Reset neither.
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    // The type test skips anything that is not a layer view model, so a foreign
                    // item causes no cast failure.
                    if (item is InsulatingLayerViewModel)
                    {
                        (item as InsulatingLayerViewModel).PropertyChanged += Layer_PropertyChanged;
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    if (item is InsulatingLayerViewModel)
                    {
                        (item as InsulatingLayerViewModel).PropertyChanged -= Layer_PropertyChanged;
                    }
                }
            }
            // Raised for every action, including a Reset that carries no items.
            RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
        }

        /// <summary>
        /// Only thickness or conductivity edits on a layer re-raise the coefficient. Other layer
        /// properties do not.
        /// </summary>
        private void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are compared as plain strings, so the layer view model must raise
            // exactly these names for the coefficient to be re-read.
            if (e.PropertyName == "Thickness" || e.PropertyName == "Thickness" || e.PropertyName == "Conductivity")
            {
                RaisePropertyChanged(() => ConvectionHeatTransferCoefficient);
            }
        }

        /// <summary>
        /// For each slot that already has a function, offers the other functions that have the same
        /// horizontal quantity, a first horizontal value of at least zero, and exactly one vertical
        /// series with the same quantity. Functions that fail any of these tests are not offered.
        /// The current function goes first, so the selector always contains its own selection.
        /// </summary>
        private void SetAvailableFunctions()
        {
            List<AmFunction> availableFunctions;
            // A slot holding null is skipped, and its list keeps its old value, which is null on
            // the first run.
            if (Function1 != null)
            {
                // Example with placeholder quantities: Function1 has horizontal quantity A and one
                // vertical series of quantity B. A function with horizontal A, Values[0] equal to
                // 0 and one B series is offered, while one starting at -1 or with two vertical
                // series is not. Values[0] is read for each candidate that has the same horizontal
                // quantity, so those candidates need at least one horizontal value.
                availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function1.Id 
                    && f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity
                    && f.HorizontalSeries.Values[0] >= 0
                    && f.VerticalSeries.Count == 1
                    && f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();
                // Inserted at index 0, because the filter excluded it by id.
                availableFunctions.Insert(0, Function1);
                // ToArray copies the list, so later changes to DataCenter's functions do not reach
                // the selector until this method runs again.
                AvailableFunctions1 = availableFunctions.ToArray();
                RaisePropertyChanged(() => AvailableFunctions1);
                // Raised after the list, so the selector finds the selected function already
                // present in the new items.
                RaisePropertyChanged(() => Function1);
            }
            // Same filter as slot 1, applied against Function2's quantities.
            if (Function2 != null)
            {
                availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function2.Id
                       && f.HorizontalSeries.Quantity == Function2.HorizontalSeries.Quantity
                       && f.HorizontalSeries.Values[0] >= 0
                       && f.VerticalSeries.Count == 1
                    && f.VerticalSeries[0].Quantity == Function2.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, Function2);
                AvailableFunctions2 = availableFunctions.ToArray();
                RaisePropertyChanged(() => AvailableFunctions2);
                RaisePropertyChanged(() => Function2);
            }
            // Same filter again, applied against Function3's quantities.
            if (Function3 != null)
            {
                availableFunctions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function3.Id
                       && f.HorizontalSeries.Quantity == Function3.HorizontalSeries.Quantity
                       && f.HorizontalSeries.Values[0] >= 0
                       && f.VerticalSeries.Count == 1
                    && f.VerticalSeries[0].Quantity == Function3.VerticalSeries[0].Quantity).ToList();
                availableFunctions.Insert(0, Function3);
                AvailableFunctions3 = availableFunctions.ToArray();
                RaisePropertyChanged(() => AvailableFunctions3);
                RaisePropertyChanged(() => Function3);
            }
        }

        /// <summary>
        /// The edit dialog may change or replace function 1 (slot index 1). The property is then
        /// re-raised, and the lists are rebuilt against the possibly new function.
        /// </summary>
        private void Function1Execute(object param)
        {
            // The slot number 1 ties the dialog to Function1. The function passed is the one the
            // slot held before the dialog opened.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
            // Re-read from the model after the modal dialog returns, whether or not the dialog
            // changed anything.
            RaisePropertyChanged(() => Function1);
            // This rebuilds all three lists, not only slot 1, because SetAvailableFunctions has no
            // per-slot form.
            SetAvailableFunctions();
        }

        private void Function2Execute(object param)
        {
            // Same as Function1Execute, for slot 2.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function2, Model, 2, false));
            RaisePropertyChanged(() => Function2);
            // As in slot 1, every list is rebuilt after the dialog, not only slot 2's.
            SetAvailableFunctions();
        }

        private void Function3Execute(object param)
        {
            // Same as Function1Execute, for slot 3.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function3, Model, 3, false));
            RaisePropertyChanged(() => Function3);
            // As in slot 1, every list is rebuilt after the dialog, not only slot 3's.
            SetAvailableFunctions();
        }
        #endregion
    }
}
