/*
 * Binds an AmChlorides condition to a WPF editor, exposing its numeric parameters, unit strings,
 * flags and function choice as properties. Every setter follows one path: if the new value differs
 * from the model's, it writes the model, records the edit as a script in ScriptManager's history,
 * then raises PropertyChanged. Unit setters also re-raise their paired value property, and the
 * advanced-parameters flag also re-raises the visibility that derives from it. Chloride generation
 * runs a modal sub-generator dialog inside an inner batch script, which is ended when a generator
 * runs and cancelled otherwise. While that dialog is open, the model is published as
 * ActiveState.TemplatedObject.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Holds no copy of the condition's data: every property reads and writes through Model, so the
    /// model stays the only place the values live.
    /// </summary>
    public sealed class AmChloridesViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Created once in the constructor and exposed through Function1Command; runs
        /// Function1Execute.
        /// </summary>
        private RelayCommand _function1Command;
        /// <summary>
        /// Created once in the constructor and exposed through GenerateChloridesCommand; runs
        /// GenerateChloridesExecute.
        /// </summary>
        private RelayCommand _generateChloridesCommand;


        /// <summary>
        /// The base constructor runs first and stores the condition, so Model and Function1 already
        /// resolve when SetAvailableFunctions reads them on the next line.
        /// </summary>
        public AmChloridesViewModel(AmChlorides chlorides, AmConditionsViewModel parentViewModel) : base(chlorides, parentViewModel)
        {
            // When the condition has no Function1 yet, this leaves AvailableFunctions1 null.
            SetAvailableFunctions();

            _function1Command = new RelayCommand(Function1Execute);
            _generateChloridesCommand = new RelayCommand(GenerateChloridesExecute);
        }


        #region Model

        /// <summary>
        /// Casts with as, so a condition that is not AmChlorides yields null, and every property
        /// below would then throw on access.
        /// </summary>
        public AmChlorides Model { get { return Condition as AmChlorides; } }

        #endregion

        #region Public properties

        /// <summary>
        /// Filled only by SetAvailableFunctions, which runs once from the constructor; later
        /// changes to Function1 or to the function store do not rebuild it. The current Function1
        /// is always its first element.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// Template for all value setters below: the equality check keeps a repeated value from
        /// adding an empty script entry or a redundant notification. The string "DRef" is the
        /// property name carried in the script tuple, so it has to be renamed together with the
        /// property.
        /// </summary>
        public double DRef
        {
            get { return Model.DRef; }
            set
            {
                // Doubles are compared exactly, so setting 2.5 when the model holds 2.5 records
                // nothing, while 2.5000001 records a new script entry.
                if (Model.DRef != value)
                {
                    // The model is changed before the script is built, so the script records an
                    // edit that has already been applied, not one that will be replayed later.
                    Model.DRef = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "DRef", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    // Raised last, so a listener that reacts by reading the property sees the
                    // model value and the script history already updated.
                    RaisePropertyChanged(() => DRef);
                }
            }
        }

        /// <summary>
        /// Same write, script and notify sequence as DRef; its unit is held separately in
        /// TimeDRefUnit.
        /// </summary>
        public double TimeDRef
        {
            get { return Model.TimeDRef; }
            set
            {
                if (Model.TimeDRef != value)
                {
                    Model.TimeDRef = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TimeDRef", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => TimeDRef);
                }
            }
        }

        /// <summary>
        /// Has no unit property of its own, unlike most numeric parameters here; it follows the
        /// same setter sequence.
        /// </summary>
        public double MCoeff
        {
            get { return Model.MCoeff; }
            set
            {
                if (Model.MCoeff != value)
                {
                    Model.MCoeff = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MCoeff", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => MCoeff);
                }
            }
        }

        /// <summary>
        /// Paired with TimeMCoeffUnit, whose setter re-raises this property.
        /// </summary>
        public double TimeMCoeff
        {
            get { return Model.TimeMCoeff; }
            set
            {
                if (Model.TimeMCoeff != value)
                {
                    Model.TimeMCoeff = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TimeMCoeff", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => TimeMCoeff);
                }
            }
        }

        /// <summary>
        /// Like MCoeff, has no unit property; the setter records the edit under the name "CS".
        /// </summary>
        public double CS
        {
            get { return Model.CS; }
            set
            {
                if (Model.CS != value)
                {
                    Model.CS = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CS", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => CS);
                }
            }
        }

        /// <summary>
        /// Has no unit property; the edit is scripted under the name "CLCrit".
        /// </summary>
        public double CLCrit
        {
            get { return Model.CLCrit; }
            set
            {
                if (Model.CLCrit != value)
                {
                    Model.CLCrit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CLCrit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => CLCrit);
                }
            }
        }

        /// <summary>
        /// Paired with ConcreteCoverUnit, whose setter also notifies this property.
        /// </summary>
        public double ConcreteCover
        {
            get { return Model.ConcreteCover; }
            set
            {
                if (Model.ConcreteCover != value)
                {
                    Model.ConcreteCover = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConcreteCover", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ConcreteCover);
                }
            }
        }

        /// <summary>
        /// Paired with MaxReinfDepthUnit, whose setter also notifies this property.
        /// </summary>
        public double MaxReinfDepth
        {
            get { return Model.MaxReinfDepth; }
            set
            {
                if (Model.MaxReinfDepth != value)
                {
                    Model.MaxReinfDepth = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MaxReinfDepth", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => MaxReinfDepth);
                }
            }
        }

        /// <summary>
        /// Paired with FTChUnit, whose setter also notifies this property.
        /// </summary>
        public double FTCh
        {
            get { return Model.FTCh; }
            set
            {
                if (Model.FTCh != value)
                {
                    Model.FTCh = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "FTCh", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => FTCh);
                }
            }
        }

        /// <summary>
        /// Paired with DxCorrDtSpallingUnit, whose setter also notifies this property.
        /// </summary>
        public double DxCorrDtSpalling
        {
            get { return Model.DxCorrDtSpalling; }
            set
            {
                if (Model.DxCorrDtSpalling != value)
                {
                    Model.DxCorrDtSpalling = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "DxCorrDtSpalling", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => DxCorrDtSpalling);
                }
            }
        }

        /// <summary>
        /// Has no unit property; same setter sequence as DRef.
        /// </summary>
        public double RCorr
        {
            get { return Model.RCorr; }
            set
            {
                if (Model.RCorr != value)
                {
                    Model.RCorr = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "RCorr", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => RCorr);
                }
            }
        }

        /// <summary>
        /// A boolean flag edited with the same BoundaryConditionEditCommand as the numbers; the
        /// boxed bool becomes the tuple's object value.
        /// </summary>
        public bool ActivateFunction1
        {
            get { return Model.ActivateFunction1; }
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ActivateFunction1);
                }
            }
        }

        /// <summary>
        /// Paired with CementMassUnit, whose setter also notifies this property.
        /// </summary>
        public double CementMass
        {
            get { return Model.CementMass; }
            set
            {
                if (Model.CementMass != value)
                {
                    Model.CementMass = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CementMass", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => CementMass);
                }
            }
        }

        /// <summary>
        /// Paired with TAverOffsetUnit, whose setter also notifies this property.
        /// </summary>
        public double TAverOffset
        {
            get { return Model.TAverOffset; }
            set
            {
                if (Model.TAverOffset != value)
                {
                    Model.TAverOffset = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TAverOffset", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => TAverOffset);
                }
            }
        }

        /// <summary>
        /// Boolean flag with the same change check, script record and notification as the numeric
        /// properties.
        /// </summary>
        public bool ActivateImmediateUpdateCorrosion
        {
            get { return Model.ActivateImmediateUpdateCorrosion; }
            set
            {
                if (Model.ActivateImmediateUpdateCorrosion != value)
                {
                    Model.ActivateImmediateUpdateCorrosion = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateImmediateUpdateCorrosion", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ActivateImmediateUpdateCorrosion);
                }
            }
        }

        /// <summary>
        /// AdvancedParametersVisibility is computed from this flag, so both notifications are
        /// needed; without the second one the advanced section would keep its old visibility after
        /// the flag changes.
        /// </summary>
        public bool ActivateAdvancedParameters
        {
            get { return Model.ActivateAdvancedParameters; }
            set
            {
                if (Model.ActivateAdvancedParameters != value)
                {
                    Model.ActivateAdvancedParameters = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateAdvancedParameters", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ActivateAdvancedParameters);
                    RaisePropertyChanged(() => AdvancedParametersVisibility);
                }
            }
        }

        /// <summary>
        /// Paired with ParameterA1Unit; same setter sequence.
        /// </summary>
        public double ParameterA1
        {
            get { return Model.ParameterA1; }
            set
            {
                if (Model.ParameterA1 != value)
                {
                    Model.ParameterA1 = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterA1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterA1);
                }
            }
        }

        /// <summary>
        /// Paired with ParameterA2Unit; same setter sequence.
        /// </summary>
        public double ParameterA2
        {
            get { return Model.ParameterA2; }
            set
            {
                if (Model.ParameterA2 != value)
                {
                    Model.ParameterA2 = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterA2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterA2);
                }
            }
        }

        /// <summary>
        /// Paired with ParameterA3Unit; same setter sequence.
        /// </summary>
        public double ParameterA3
        {
            get { return Model.ParameterA3; }
            set
            {
                if (Model.ParameterA3 != value)
                {
                    Model.ParameterA3 = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterA3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterA3);
                }
            }
        }

        /// <summary>
        /// Paired with WDUnit; same setter sequence.
        /// </summary>
        public double WD
        {
            get { return Model.WD; }
            set
            {
                if (Model.WD != value)
                {
                    Model.WD = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "WD", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => WD);
                }
            }
        }

        /// <summary>
        /// Has no unit property; same setter sequence.
        /// </summary>
        public double ParameterB
        {
            get { return Model.ParameterB; }
            set
            {
                if (Model.ParameterB != value)
                {
                    Model.ParameterB = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterB", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterB);
                }
            }
        }

        /// <summary>
        /// Paired with MaxCorrDtUnit; same setter sequence.
        /// </summary>
        public double MaxCorrDt
        {
            get { return Model.MaxCorrDt; }
            set
            {
                if (Model.MaxCorrDt != value)
                {
                    Model.MaxCorrDt = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MaxCorrDt", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => MaxCorrDt);
                }
            }
        }

        /// <summary>
        /// Has no unit property; same setter sequence.
        /// </summary>
        public double Psi
        {
            get { return Model.Psi; }
            set
            {
                if (Model.Psi != value)
                {
                    Model.Psi = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "Psi", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => Psi);
                }
            }
        }

        /// <summary>
        /// Template for the unit setters below: string != compares contents, so assigning an equal
        /// string records nothing, and null against a non-null string counts as a change. The value
        /// property is raised before the unit so bindings showing the value re-read it together
        /// with its new unit.
        /// </summary>
        public string DRefUnit
        {
            get { return Model.DRefUnit; }
            set
            {
                if (Model.DRefUnit != value)
                {
                    Model.DRefUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "DRefUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => DRef);
                    RaisePropertyChanged(() => DRefUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises TimeDRef as well as itself after the unit edit is scripted.
        /// </summary>
        public string TimeDRefUnit
        {
            get { return Model.TimeDRefUnit; }
            set
            {
                if (Model.TimeDRefUnit != value)
                {
                    Model.TimeDRefUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TimeDRefUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => TimeDRef);
                    RaisePropertyChanged(() => TimeDRefUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises TimeMCoeff as well as itself after the unit edit is scripted.
        /// </summary>
        public string TimeMCoeffUnit
        {
            get { return Model.TimeMCoeffUnit; }
            set
            {
                if (Model.TimeMCoeffUnit != value)
                {
                    Model.TimeMCoeffUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TimeMCoeffUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => TimeMCoeff);
                    RaisePropertyChanged(() => TimeMCoeffUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises ConcreteCover as well as itself after the unit edit is scripted.
        /// </summary>
        public string ConcreteCoverUnit
        {
            get { return Model.ConcreteCoverUnit; }
            set
            {
                if (Model.ConcreteCoverUnit != value)
                {
                    Model.ConcreteCoverUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ConcreteCoverUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ConcreteCover);
                    RaisePropertyChanged(() => ConcreteCoverUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises MaxReinfDepth as well as itself after the unit edit is scripted.
        /// </summary>
        public string MaxReinfDepthUnit
        {
            get { return Model.MaxReinfDepthUnit; }
            set
            {
                if (Model.MaxReinfDepthUnit != value)
                {
                    Model.MaxReinfDepthUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MaxReinfDepthUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => MaxReinfDepth);
                    RaisePropertyChanged(() => MaxReinfDepthUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises FTCh as well as itself after the unit edit is scripted.
        /// </summary>
        public string FTChUnit
        {
            get { return Model.FTChUnit; }
            set
            {
                if (Model.FTChUnit != value)
                {
                    Model.FTChUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "FTChUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => FTCh);
                    RaisePropertyChanged(() => FTChUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises DxCorrDtSpalling as well as itself after the unit edit is scripted.
        /// </summary>
        public string DxCorrDtSpallingUnit
        {
            get { return Model.DxCorrDtSpallingUnit; }
            set
            {
                if (Model.DxCorrDtSpallingUnit != value)
                {
                    Model.DxCorrDtSpallingUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "DxCorrDtSpallingUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => DxCorrDtSpalling);
                    RaisePropertyChanged(() => DxCorrDtSpallingUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises CementMass as well as itself after the unit edit is scripted.
        /// </summary>
        public string CementMassUnit
        {
            get { return Model.CementMassUnit; }
            set
            {
                if (Model.CementMassUnit != value)
                {
                    Model.CementMassUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CementMassUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => CementMass);
                    RaisePropertyChanged(() => CementMassUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises TAverOffset as well as itself after the unit edit is scripted.
        /// </summary>
        public string TAverOffsetUnit
        {
            get { return Model.TAverOffsetUnit; }
            set
            {
                if (Model.TAverOffsetUnit != value)
                {
                    Model.TAverOffsetUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TAverOffsetUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => TAverOffset);
                    RaisePropertyChanged(() => TAverOffsetUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises ParameterA1 as well as itself after the unit edit is scripted.
        /// </summary>
        public string ParameterA1Unit
        {
            get { return Model.ParameterA1Unit; }
            set
            {
                if (Model.ParameterA1Unit != value)
                {
                    Model.ParameterA1Unit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterA1Unit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterA1);
                    RaisePropertyChanged(() => ParameterA1Unit);
                }
            }
        }

        /// <summary>
        /// Re-raises ParameterA2 as well as itself after the unit edit is scripted.
        /// </summary>
        public string ParameterA2Unit
        {
            get { return Model.ParameterA2Unit; }
            set
            {
                if (Model.ParameterA2Unit != value)
                {
                    Model.ParameterA2Unit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterA2Unit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterA2);
                    RaisePropertyChanged(() => ParameterA2Unit);
                }
            }
        }

        /// <summary>
        /// Re-raises ParameterA3 as well as itself after the unit edit is scripted.
        /// </summary>
        public string ParameterA3Unit
        {
            get { return Model.ParameterA3Unit; }
            set
            {
                if (Model.ParameterA3Unit != value)
                {
                    Model.ParameterA3Unit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ParameterA3Unit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => ParameterA3);
                    RaisePropertyChanged(() => ParameterA3Unit);
                }
            }
        }

        /// <summary>
        /// Re-raises WD as well as itself after the unit edit is scripted.
        /// </summary>
        public string WDUnit
        {
            get { return Model.WDUnit; }
            set
            {
                if (Model.WDUnit != value)
                {
                    Model.WDUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "WDUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => WD);
                    RaisePropertyChanged(() => WDUnit);
                }
            }
        }

        /// <summary>
        /// Re-raises MaxCorrDt as well as itself after the unit edit is scripted.
        /// </summary>
        public string MaxCorrDtUnit
        {
            get { return Model.MaxCorrDtUnit; }
            set
            {
                if (Model.MaxCorrDtUnit != value)
                {
                    Model.MaxCorrDtUnit = value;
                    var command = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MaxCorrDtUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => MaxCorrDt);
                    RaisePropertyChanged(() => MaxCorrDtUnit);
                }
            }
        }

        /// <summary>
        /// Opens the function edit dialog for Function1 through Function1Execute.
        /// </summary>
        public ICommand Function1Command
        {
            get { return _function1Command; }
        }

        /// <summary>
        /// Differs from the other setters: it is scripted with BoundaryConditionFunctionSetCommand
        /// and a tuple typed to AmFunction, not with the generic edit command.
        /// </summary>
        public AmFunction Function1
        {
            get { return Model.Function1; }
            set
            {
                // A null value is ignored, so a binding can swap the function but cannot clear it;
                // Function1 therefore stays null only if the condition never had one.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;
                    var command = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => Function1);
                }
            }
        }

        /// <summary>
        /// Starts the sub-generator dialog through GenerateChloridesExecute.
        /// </summary>
        public ICommand GenerateChloridesCommand
        {
            get { return _generateChloridesCommand; }
        }

        /// <summary>
        /// Read-only and derived from ActivateAdvancedParameters, so it is notified only from that
        /// property's setter.
        /// </summary>
        public Visibility AdvancedParametersVisibility
        {
            get
            {
                if (ActivateAdvancedParameters == false)
                {
                    // Collapsed rather than Hidden, so in WPF the advanced section also gives up
                    // its layout space.
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every path that returns normally clears ActiveState.TemplatedObject: the missing-key
        /// branch clears it before returning, and both dialog outcomes reach the last line. The
        /// inner batch opened before the dialog is either ended or cancelled on each of those
        /// paths.
        /// </summary>
        private void GenerateChloridesExecute(object param)
        {
            // Published before the dialog view model is built, so code running during the dialog
            // sees this condition as the object being templated.
            ActiveState.TemplatedObject = Model;

            // The dialog works on the condition's GenerateChloridesParameter, so the generator
            // name chosen below is stored on that parameter.
            var vm = new TemplateSubGenerateViewModel<AmCondition>(Model.GenerateChloridesParameter);
            // The window is disposed when this block exits, including the early return on a
            // missing generator.
            using (var window = new TemplateSubGenerateWindow<AmCondition>(vm))
            {
                // Snapshots the sub-generators so that cancelling the dialog can restore them with
                // RestoreAvailableSubGenerators.
                vm.SaveAvailableSubGenerators();

                // Looks up the generator that is selected before the dialog opens, using
                // vm.Prototype, and runs its change functions so the dialog starts from that
                // generator's state.
                string key = TemplatesManager.GetGenOrSubGenKey(vm.Prototype, vm.SelectedSubGenerator);
                var generator = vm.ParentObjectWithSubGenerators.SubGenerators[key];
                generator.ExecuteOnChangeFunctions();

                // Opened before ShowDialog, so script entries made while the dialog is open fall
                // into this batch and can be discarded together.
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

                // ShowDialog returns a nullable bool; only true counts as acceptance, and both
                // false and null take the else branch.
                bool? result = window.ShowDialog();
                if (result == true)
                {
                    // The key is rebuilt from the parent object's prototype and the selection as
                    // it stands after the dialog, since the user may have picked a different
                    // sub-generator.
                    key = TemplatesManager.GetGenOrSubGenKey(vm.ParentObject.Prototype, vm.SelectedSubGenerator);
                    // If the key is not found, no message is shown; the batch is cancelled, the
                    // sub-generators are restored and the templated object is cleared.
                    if (FindHelper.TryFindEntity(key, vm.ParentObjectWithSubGenerators.SubGenerators, out generator,
                        errorDisplay: MessageDisplayType.None) == false)
                    {
                        ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        vm.RestoreAvailableSubGenerators();
                        ActiveState.TemplatedObject = null;
                        return;
                    }

                    // Stores the chosen generator's name on the parameter before the run, so it is
                    // recorded with this condition.
                    Model.GenerateChloridesParameter.GeneratorName = generator.Name;

                    var data = new Tuple<AmCondition, TemplateGenerator<AmCondition>>(vm.ParentObject, generator);
                    // Runs the chosen generator against the dialog's parent object through the
                    // sub-generator run command.
                    BoundaryConditionSubGeneratorRunCommand.Instance.Execute(data);
                    // The generator changes model values without going through the setters above,
                    // so every binding is refreshed here.
                    UpdateAllProperties();

                    // Ended only after the run, so the scripts produced by the generator are
                    // grouped into the same batch as the dialog edits.
                    ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                }
                else
                {
                    // Discards the batched dialog edits, then puts back the snapshot taken before
                    // the dialog opened.
                    ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                    vm.RestoreAvailableSubGenerators();
                }
            }

            ActiveState.TemplatedObject = null;
        }

        /// <summary>
        /// Builds the choices offered for Function1 from DataCenter.Instance.AmFunctions. A
        /// candidate qualifies when it is not Function1 by Id, has the same horizontal quantity, a
        /// first horizontal value of at least 0, and exactly one vertical series whose quantity
        /// matches Function1's first vertical series. For example, with functions A (the current
        /// Function1), B matching every test and C having two vertical series, the array is [A, B].
        /// Nothing is set when Function1 is null.
        /// </summary>
        private void SetAvailableFunctions()
        {
            if (Function1 != null)
            {
                // The && chain stops at the first false test, so a candidate's VerticalSeries[0]
                // is read only after its count has been checked to equal 1.
                var list = DataCenter.Instance.AmFunctions.Where(f =>
                    f.Id != Function1.Id &&
                    f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                    f.HorizontalSeries.Values[0] >= 0 &&
                    f.VerticalSeries.Count == 1 &&
                    f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity
                ).ToList();
                // The current function was excluded by Id in the filter and is inserted here at
                // index 0, so it appears exactly once, at the top of the list.
                list.Insert(0, Function1);

                AvailableFunctions1 = list.ToArray();
            }
        }

        /// <summary>
        /// The command parameter is ignored; the dialog is always opened for the current Function1
        /// of this condition.
        /// </summary>
        private void Function1Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }

        #endregion
    }
}
