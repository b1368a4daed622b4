/*
 * Exposes the fields of an AmCarbonation condition to WPF data binding and turns each user edit
 * into a recorded script. Every setter follows one sequence: skip an unchanged value, write the
 * model, build an edit script from the model, the property name and the new value, append it to
 * the shared ScriptManager history, then raise change notification. Unit setters also re-notify
 * their paired value, and the advanced-parameters switch also re-notifies the visibility it
 * drives. Two commands open dialogs: one edits the current time function, the other runs a
 * template sub-generator inside an inner script batch that is ended on OK and cancelled on
 * dismissal.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Condition and UpdateAllProperties, used below but not declared here, come from the
    /// AmConditionSubViewModel base, which also receives the carbonation and the parent conditions
    /// view model.
    /// </summary>
    public sealed class AmCarbonationViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Backing field for Function1Command, created once in the constructor and reachable from
        /// bindings only through the ICommand property.
        /// </summary>
        private RelayCommand _function1Command;
        /// <summary>
        /// Backing field for GenerateCarbonationCommand, created once in the constructor alongside
        /// the function command.
        /// </summary>
        private RelayCommand _generateCarbonationCommand;


        /// <summary>
        /// SetAvailableFunctions runs only after the base constructor, and it reads Function1
        /// through Model, which needs Condition to already hold this carbonation.
        /// </summary>
        public AmCarbonationViewModel(AmCarbonation carbonation, AmConditionsViewModel parentViewModel) : base(carbonation, parentViewModel)
        {
            // If the condition has no Function1 yet, AvailableFunctions1 stays null, because this
            // call is the only place that assigns it.
            SetAvailableFunctions();

            _function1Command = new RelayCommand(Function1Execute);
            _generateCarbonationCommand = new RelayCommand(GenerateCarbonationExecute);
        }

        /// <summary>
        /// Holds the current function first, followed by the compatible functions from DataCenter.
        /// It is filled once, at construction, and is not rebuilt by the Function1 setter.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// The as cast yields null when Condition is not an AmCarbonation, and every property below
        /// dereferences Model without a null check, so this view model relies on being built with a
        /// carbonation.
        /// </summary>
        public AmCarbonation Model => Condition as AmCarbonation;

        #region General Parameters

        /// <summary>
        /// Reads and writes go straight to the model with no local copy. A change made to the model
        /// elsewhere shows on the next read, but it raises no notification from here.
        /// </summary>
        public double WaterMass
        {
            get => Model.WaterMass;
            set
            {
                // The inequality guard stops a binding that re-sends an unchanged value from
                // appending a redundant script to the history or firing a notification.
                if (Model.WaterMass != value)
                {
                    // The model is written before the script is built, so the script describes a
                    // value that is already in place.
                    Model.WaterMass = value;
                    // The recorded name is nameof of this view-model property, which matches the
                    // model member it wraps, so renaming this property alone changes the name
                    // stored in every later script.
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(WaterMass), value));
                    // Each accepted edit appends exactly one entry to the history held by the
                    // ScriptManager singleton.
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    // Notification comes last, so bound controls re-read the model only after the
                    // model and the history are both updated.
                    RaisePropertyChanged(() => WaterMass);
                }
            }
        }

        /// <summary>
        /// Follows the same guard, write, record and notify sequence as WaterMass. Only the model
        /// member and the recorded name differ.
        /// </summary>
        public double CementMass
        {
            get => Model.CementMass;
            set
            {
                // The comparison is exact double inequality, so a value that differs from the
                // stored one only in its last bit still counts as a change and records a script.
                if (Model.CementMass != value)
                {
                    Model.CementMass = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CementMass), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => CementMass);
                }
            }
        }

        public double SCMMass
        {
            get => Model.SCMMass;
            set
            {
                if (Model.SCMMass != value)
                {
                    Model.SCMMass = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(SCMMass), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => SCMMass);
                }
            }
        }

        /// <summary>
        /// Like the other plain numeric values, this one raises a notification only for itself,
        /// unlike the unit setters further down, which also re-notify their paired value.
        /// </summary>
        public double KCO2
        {
            get => Model.KCO2;
            set
            {
                if (Model.KCO2 != value)
                {
                    Model.KCO2 = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(KCO2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => KCO2);
                }
            }
        }

        public double CO2
        {
            get => Model.CO2;
            set
            {
                if (Model.CO2 != value)
                {
                    Model.CO2 = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CO2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => CO2);
                }
            }
        }

        public double RH
        {
            get => Model.RH;
            set
            {
                if (Model.RH != value)
                {
                    Model.RH = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(RH), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => RH);
                }
            }
        }

        public double ConcreteCover
        {
            get => Model.ConcreteCover;
            set
            {
                if (Model.ConcreteCover != value)
                {
                    Model.ConcreteCover = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ConcreteCover), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ConcreteCover);
                }
            }
        }

        /// <summary>
        /// This boolean switch takes the same edit-script path as the numeric values.
        /// </summary>
        public bool ActivateFunction1
        {
            get => Model.ActivateFunction1;
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;
                    // The boolean is boxed into the object slot of the tuple, the same slot that
                    // carries doubles and unit strings elsewhere.
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ActivateFunction1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ActivateFunction1);
                }
            }
        }

        public double MaxReinfDepth
        {
            get => Model.MaxReinfDepth;
            set
            {
                if (Model.MaxReinfDepth != value)
                {
                    Model.MaxReinfDepth = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(MaxReinfDepth), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => MaxReinfDepth);
                }
            }
        }

        public double RHAver
        {
            get => Model.RHAver;
            set
            {
                if (Model.RHAver != value)
                {
                    Model.RHAver = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(RHAver), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => RHAver);
                }
            }
        }

        public double FTCh
        {
            get => Model.FTCh;
            set
            {
                if (Model.FTCh != value)
                {
                    Model.FTCh = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(FTCh), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => FTCh);
                }
            }
        }

        public double DxCorrDtSpalling
        {
            get => Model.DxCorrDtSpalling;
            set
            {
                if (Model.DxCorrDtSpalling != value)
                {
                    Model.DxCorrDtSpalling = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(DxCorrDtSpalling), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => DxCorrDtSpalling);
                }
            }
        }

        public double RCorr
        {
            get => Model.RCorr;
            set
            {
                if (Model.RCorr != value)
                {
                    Model.RCorr = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(RCorr), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => RCorr);
                }
            }
        }

        /// <summary>
        /// Another boolean switch, recorded through the same generic edit command as the numeric
        /// fields.
        /// </summary>
        public bool ActivateImmediateUpdateCorrosion
        {
            get => Model.ActivateImmediateUpdateCorrosion;
            set
            {
                if (Model.ActivateImmediateUpdateCorrosion != value)
                {
                    Model.ActivateImmediateUpdateCorrosion = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ActivateImmediateUpdateCorrosion), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ActivateImmediateUpdateCorrosion);
                }
            }
        }

        #endregion General Parameters


        #region Advanced Parameters

        /// <summary>
        /// Besides being stored and scripted, this flag is the only input to
        /// AdvancedParametersVisibility.
        /// </summary>
        public bool ActivateAdvancedParameters
        {
            get => Model.ActivateAdvancedParameters;
            set
            {
                if (Model.ActivateAdvancedParameters != value)
                {
                    Model.ActivateAdvancedParameters = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ActivateAdvancedParameters), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ActivateAdvancedParameters);
                    // AdvancedParametersVisibility has no setter or backing field and is computed
                    // from this flag. It must be re-announced here, or the advanced section would
                    // keep its old visibility.
                    RaisePropertyChanged(() => AdvancedParametersVisibility);
                }
            }
        }

        /// <summary>
        /// The advanced values are stored and scripted whether or not ActivateAdvancedParameters is
        /// set. The switch changes only what the view shows through AdvancedParametersVisibility.
        /// </summary>
        public double ParameterA1
        {
            get => Model.ParameterA1;
            set
            {
                if (Model.ParameterA1 != value)
                {
                    Model.ParameterA1 = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterA1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterA1);
                }
            }
        }

        public double ParameterA2
        {
            get => Model.ParameterA2;
            set
            {
                if (Model.ParameterA2 != value)
                {
                    Model.ParameterA2 = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterA2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterA2);
                }
            }
        }

        public double ParameterA3
        {
            get => Model.ParameterA3;
            set
            {
                if (Model.ParameterA3 != value)
                {
                    Model.ParameterA3 = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterA3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterA3);
                }
            }
        }

        /// <summary>
        /// Part of the advanced group, with its own unit property, WDUnit, in the Units region.
        /// </summary>
        public double WD
        {
            get => Model.WD;
            set
            {
                if (Model.WD != value)
                {
                    Model.WD = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(WD), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => WD);
                }
            }
        }

        public double ParameterB
        {
            get => Model.ParameterB;
            set
            {
                if (Model.ParameterB != value)
                {
                    Model.ParameterB = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterB), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterB);
                }
            }
        }

        public double MaxCorrDt
        {
            get => Model.MaxCorrDt;
            set
            {
                if (Model.MaxCorrDt != value)
                {
                    Model.MaxCorrDt = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(MaxCorrDt), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => MaxCorrDt);
                }
            }
        }

        public double Psi
        {
            get => Model.Psi;
            set
            {
                if (Model.Psi != value)
                {
                    Model.Psi = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Psi), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => Psi);
                }
            }
        }

        #endregion Advanced Parameters             


        #region Units

        /// <summary>
        /// Units are strings compared with C# string inequality, which is ordinal. Two null values
        /// count as equal and are skipped, while a change between null and text is recorded.
        /// </summary>
        public string WaterMassUnit
        {
            get => Model.WaterMassUnit;
            set
            {
                if (Model.WaterMassUnit != value)
                {
                    Model.WaterMassUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(WaterMassUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    // WaterMass is notified as well, so bindings re-read the value whenever its
                    // unit changes. This setter does not alter the stored number.
                    RaisePropertyChanged(() => WaterMass);
                    RaisePropertyChanged(() => WaterMassUnit);
                }
            }
        }

        public string CementMassUnit
        {
            get => Model.CementMassUnit;
            set
            {
                if (Model.CementMassUnit != value)
                {
                    Model.CementMassUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CementMassUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    // The same pairing applies here: a unit change re-notifies CementMass first,
                    // then the unit itself.
                    RaisePropertyChanged(() => CementMass);
                    RaisePropertyChanged(() => CementMassUnit);
                }
            }
        }

        public string SCMMassUnit
        {
            get => Model.SCMMassUnit;
            set
            {
                if (Model.SCMMassUnit != value)
                {
                    Model.SCMMassUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(SCMMassUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => SCMMass);
                    RaisePropertyChanged(() => SCMMassUnit);
                }
            }
        }

        public string ConcreteCoverUnit
        {
            get => Model.ConcreteCoverUnit;
            set
            {
                if (Model.ConcreteCoverUnit != value)
                {
                    Model.ConcreteCoverUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ConcreteCoverUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ConcreteCover);
                    RaisePropertyChanged(() => ConcreteCoverUnit);
                }
            }
        }

        /// <summary>
        /// The depth value and its unit are scripted separately, so changing both produces two
        /// history entries.
        /// </summary>
        public string MaxReinfDepthUnit
        {
            get => Model.MaxReinfDepthUnit;
            set
            {
                if (Model.MaxReinfDepthUnit != value)
                {
                    Model.MaxReinfDepthUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(MaxReinfDepthUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => MaxReinfDepth);
                    RaisePropertyChanged(() => MaxReinfDepthUnit);
                }
            }
        }

        public string FTChUnit
        {
            get => Model.FTChUnit;
            set
            {
                if (Model.FTChUnit != value)
                {
                    Model.FTChUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(FTChUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => FTCh);
                    RaisePropertyChanged(() => FTChUnit);
                }
            }
        }

        public string DxCorrDtSpallingUnit
        {
            get => Model.DxCorrDtSpallingUnit;
            set
            {
                if (Model.DxCorrDtSpallingUnit != value)
                {
                    Model.DxCorrDtSpallingUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(DxCorrDtSpallingUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => DxCorrDtSpalling);
                    RaisePropertyChanged(() => DxCorrDtSpallingUnit);
                }
            }
        }

        public string ParameterA1Unit
        {
            get => Model.ParameterA1Unit;
            set
            {
                if (Model.ParameterA1Unit != value)
                {
                    Model.ParameterA1Unit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterA1Unit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterA1);
                    RaisePropertyChanged(() => ParameterA1Unit);
                }
            }
        }

        public string ParameterA2Unit
        {
            get => Model.ParameterA2Unit;
            set
            {
                if (Model.ParameterA2Unit != value)
                {
                    Model.ParameterA2Unit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterA2Unit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterA2);
                    RaisePropertyChanged(() => ParameterA2Unit);
                }
            }
        }

        public string ParameterA3Unit
        {
            get => Model.ParameterA3Unit;
            set
            {
                if (Model.ParameterA3Unit != value)
                {
                    Model.ParameterA3Unit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ParameterA3Unit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => ParameterA3);
                    RaisePropertyChanged(() => ParameterA3Unit);
                }
            }
        }

        public string WDUnit
        {
            get => Model.WDUnit;
            set
            {
                if (Model.WDUnit != value)
                {
                    Model.WDUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(WDUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => WD);
                    RaisePropertyChanged(() => WDUnit);
                }
            }
        }

        public string MaxCorrDtUnit
        {
            get => Model.MaxCorrDtUnit;
            set
            {
                if (Model.MaxCorrDtUnit != value)
                {
                    Model.MaxCorrDtUnit = value;
                    var editScript = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(MaxCorrDtUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => MaxCorrDt);
                    RaisePropertyChanged(() => MaxCorrDtUnit);
                }
            }
        }

        #endregion Units


        #region Functions

        /// <summary>
        /// Opens the function edit dialog for the current Function1. The command has no CanExecute
        /// predicate supplied here.
        /// </summary>
        public ICommand Function1Command => _function1Command;

        /// <summary>
        /// Unlike the other properties, this one holds a function object rather than a plain value,
        /// and it is recorded through a different command.
        /// </summary>
        public AmFunction Function1
        {
            get => Model.Function1;
            set
            {
                // A null assignment is ignored, so a binding cannot clear the function. The same
                // check also skips assigning a function that compares equal to the current one.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;
                    // Uses BoundaryConditionFunctionSetCommand with a tuple typed to AmFunction,
                    // rather than the generic edit command with an object value.
                    var editScript = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Function1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(editScript);
                    RaisePropertyChanged(() => Function1);
                }
            }
        }        

        #endregion Functions


        #region Template Generator        

        /// <summary>
        /// Bound to the template generator button and runs GenerateCarbonationExecute.
        /// </summary>
        public ICommand GenerateCarbonationCommand => _generateCarbonationCommand;

        #endregion Template Generator        

        /// <summary>
        /// Collapsed rather than Hidden, so while the flag is off the advanced section takes no
        /// layout space. Example: a false flag gives Collapsed, and a true flag gives Visible.
        /// </summary>
        public Visibility AdvancedParametersVisibility
        {
            get
            {
                if (!ActivateAdvancedParameters)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs a sub-generator chosen in a modal dialog against this condition, grouping the
        /// resulting edits into one inner script batch, or discarding them when the dialog is
        /// dismissed.
        /// </summary>
        private void GenerateCarbonationExecute(object param)
        {
            // Marks the model as the object being templated while the dialog is open. It is reset
            // to null on every normal exit: cancel, missing generator and success.
            ActiveState.TemplatedObject = Model;

            // The wrapper is built on the condition's GenerateCarbonationParameter, which this
            // method later stamps with the chosen generator's name.
            var subGeneratorWrapper = new TemplateSubGenerateViewModel<AmCondition>(Model.GenerateCarbonationParameter);
            // The using block disposes the window on every exit from it, including the early
            // return.
            using (var window = new TemplateSubGenerateWindow<AmCondition>(subGeneratorWrapper))
            {
                // This snapshot is taken before the dialog opens, so the cancel branch can put the
                // sub-generator set back with RestoreAvailableSubGenerators.
                subGeneratorWrapper.SaveAvailableSubGenerators();


                // Execute on change functions of Generators before template is edited (if specific templates for linear members exist)
                var key = TemplatesManager.GetGenOrSubGenKey(subGeneratorWrapper.Prototype, subGeneratorWrapper.SelectedSubGenerator);
                // The collection is indexed directly with a key built from the wrapper's prototype
                // and the current selection. Unlike the lookup after the dialog, there is no
                // TryFind fallback here.
                var generator = subGeneratorWrapper.ParentObjectWithSubGenerators.SubGenerators[key];
                generator.ExecuteOnChangeFunctions();

                // The batch opens after the on-change functions have run and before the dialog
                // shows. Edits made during the dialog and by the generator run therefore fall
                // inside it.
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

                // ShowDialog returns a nullable bool, so a null result goes to the cancel branch
                // just like false.
                if (window.ShowDialog() == true)
                {
                    // The key is rebuilt from ParentObject.Prototype and the selection as they
                    // stand after the dialog, since the user may have picked a different
                    // sub-generator while it was open.
                    key = TemplatesManager.GetGenOrSubGenKey(subGeneratorWrapper.ParentObject.Prototype, subGeneratorWrapper.SelectedSubGenerator);
                    if (!FindHelper.TryFindEntity(key, subGeneratorWrapper.ParentObjectWithSubGenerators.SubGenerators, out generator, MessageDisplayType.MLCenter))
                    {
                        // If no generator matches the key, the method closes the batch, clears the
                        // templated object and returns without running a generator.
                        ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                        ActiveState.TemplatedObject = null;
                        return;
                    }

                    // The generator's name is stored on the parameter before the run, so it is in
                    // place when the run command receives the parent object.
                    Model.GenerateCarbonationParameter.GeneratorName = generator.Name;
                    // The parent object from the wrapper and the generator that was found go as a
                    // tuple to the run command singleton.
                    BoundaryConditionSubGeneratorRunCommand.Instance.Execute(new Tuple<AmCondition, TemplateGenerator<AmCondition>>(subGeneratorWrapper.ParentObject, generator));
                    // Re-notifies all bindings, so every field on this view re-reads the model
                    // after the generator has run.
                    UpdateAllProperties();
                    // The batch is closed only after the run and the refresh, so all edits from
                    // the run belong to the batch.
                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                }
                else
                {
                    // Cancelling drops the batch opened before the dialog. The sub-generator set
                    // is then restored from the snapshot taken at the start.
                    ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                    subGeneratorWrapper.RestoreAvailableSubGenerators();
                }
            }

            // This reached only after the using block, on the OK and cancel paths; the
            // missing-generator path clears the templated object itself before returning.
            ActiveState.TemplatedObject = null;
        }

        /// <summary>
        /// Builds the list of functions offered in place of Function1. Only functions that match
        /// its axes are offered, and the current one stays selectable.
        /// </summary>
        private void SetAvailableFunctions()
        {
            // With no current function there is nothing to match against, so the list is left
            // unset.
            if (Function1 != null)
            {
                // A candidate must have a different Id, share the horizontal quantity, start its
                // horizontal series at zero or above, and have exactly one vertical series with
                // the same quantity as Function1's first vertical series.
                var availableFunctions1 = DataCenter.Instance.AmFunctions.
                    Where(f => f.Id != Function1.Id && f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity && f.HorizontalSeries.Values[0] >= 0
                    && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();

                // Inserting at index 0 puts the current function first. Example: if DataCenter
                // holds the current function F, a matching function G, a function H with two
                // vertical series and a function K whose first horizontal value is -1, the result
                // is [F, G].
                availableFunctions1.Insert(0, Function1);
                // The result is stored as an array, replacing the previous value of
                // AvailableFunctions1.
                AvailableFunctions1 = availableFunctions1.ToArray();
            }
        }

        /// <summary>
        /// Hands the current function and this condition to the function edit dialog command.
        /// </summary>
        private void Function1Execute(object param)
        {
            // The tuple passes Function1, the model, and the fixed arguments 1 and false, in the
            // order that FunctionEditDialogCommand's tuple type declares.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }
    }
}
