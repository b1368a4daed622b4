/*
 * Mirrors the calculation settings of a UserPreferences object in bindable properties:
 * setupProperties copies each value in, and ApplyChanges copies each one back. The settings object
 * must be a UserPreferences; otherwise Model is null and setupProperties fails on its first Model
 * access. The silent and turbo options are shown only while the AtenaStudio calculator is chosen,
 * and changing Calculator re-notifies both visibilities.
 */
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class CalculationSettingsUSViewModel : SharedSettingsAbstractViewModel
    {
        #region Konstruktory
        public CalculationSettingsUSViewModel(bool isUserPreferences)
            : base(isUserPreferences)
        {
            // Values are loaded before rules and labels are set, and validation runs last on the
            // loaded values.
            setupProperties();
            SetRules();
            SetLabels();
            ValidateAll();
        } 
        #endregion

        #region Properties interface
        /// <summary>
        /// Vraci objekt nastaveni, ktery je pouzivan v teto tride
        /// </summary>
        public UserPreferences Model
        {
            get
            {
                return _settingsObject as UserPreferences;
            }
        }

        /// <summary>
        /// Formatovaci retezec pouzivany ve vlastnostech a ulozeny v property StringFormat.
        /// </summary>
        public string StringFormat
        {
            get
            {
                return @"G4";
            }
        }
        #endregion

        #region Promenne vlastnosti
        private CalculatorEnum _calculator;
        private NumberOfThreadsEnum _numberOfThreads;
        private bool _overwriteProtocolFiles;
        private bool _runInSilentMode;
        private bool _runInTurboMode;
        private bool _catchFPInstructs;
        private bool _closeAfterExecutionFinished;
        private bool _execute; 
        #endregion

        #region Vlastnosti a jejich nastaveni
        /// <summary>
        /// The option arrays are filled once in setupProperties from all values of each enum.
        /// </summary>
        public CalculatorEnum[] AvailableCalculatorEnums { get; private set; }

        public CalculatorEnum Calculator 
        {
            get
            {
                return _calculator;
            }
            set
            {
                if (_calculator != value)
                {
                    _calculator = value;
                    RaisePropertyChanged(() => Calculator);
                    // Both visibility properties are computed from Calculator, so the view has to
                    // be told to read them again whenever it changes.
                    RaisePropertyChanged(() => SilentModeVisibility);
                    RaisePropertyChanged(() => TurboModeVisibility);
                }
            }
        }

        public NumberOfThreadsEnum[] AvailableNumberOfThreads { get; private set; }

        public NumberOfThreadsEnum NumberOfThreads
        {
            get
            {
                return _numberOfThreads;
            }
            set
            {
                if (_numberOfThreads != value)
                {
                    _numberOfThreads = value;
                    RaisePropertyChanged(() => NumberOfThreads);
                }
            }
        }
        
        public bool OverwriteProtocolFiles
        {
            get
            {                
                return _overwriteProtocolFiles;                
            }
            set
            {
                if (_overwriteProtocolFiles != value)
                {
                    _overwriteProtocolFiles = value;
                    RaisePropertyChanged(() => OverwriteProtocolFiles);
                }
            }   
        }

        public bool RunInSilentMode
        {
            get
            {
                return _runInSilentMode;
            }
            set
            {
                if (_runInSilentMode != value)
                {
                    _runInSilentMode = value;
                    RaisePropertyChanged(() => RunInSilentMode);
                }
            }
        }

        public bool RunInTurboMode
        {
            get
            {
                return _runInTurboMode;
            }
            set
            {
                if (_runInTurboMode != value)
                {
                    _runInTurboMode = value;
                    RaisePropertyChanged(() => RunInTurboMode);
                }
            }
        }

        public bool CatchFPInstructs
        {
            get
            {
                return _catchFPInstructs;
            }
            set
            {
                if (_catchFPInstructs != value)
                {
                    _catchFPInstructs = value;
                    RaisePropertyChanged(() => CatchFPInstructs);
                }
            }
        }

        public bool CloseAfterExecutionFinished
        {
            get
            {
                return _closeAfterExecutionFinished;
            }
            set
            {
                if (_closeAfterExecutionFinished != value)
                {
                    _closeAfterExecutionFinished = value;
                    RaisePropertyChanged(() => CloseAfterExecutionFinished);
                }
            }
        }

        public bool Execute
        {
            get
            {
                return _execute;
            }
            set
            {
                if (_execute != value)
                {
                    _execute = value;
                    RaisePropertyChanged(() => Execute);
                }
            }
        }
        #endregion

        #region Viditelnost v GUI
        /// <summary>
        /// Viditelnost Silent Run nastaveni
        /// </summary>
        public Visibility SilentModeVisibility
        {
            get
            {
                // Any calculator other than AtenaStudio collapses the option.
                if (Calculator != CalculatorEnum.AtenaStudio)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        } 

        /// <summary>
        /// Viditelnost Turbo Run nastaveni
        /// </summary>
        public Visibility TurboModeVisibility
        {
            get
            {
                if (Calculator != CalculatorEnum.AtenaStudio)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        } 
        #endregion

        #region Metody
        /// <summary>
        /// Zapise hodnoty uzivatelskych nastaveni do objektu nastaveni
        /// </summary>
        public override void ApplyChanges()
        {
            // Every value is written back on each call, changed or not, and no script is recorded.
            // The silent and turbo flags are written even while their controls are collapsed, so a
            // value chosen earlier keeps its state.
            Model.CalculationSettings.Calculator = this.Calculator;
            Model.CalculationSettings.NumberOfThreads = this.NumberOfThreads;
            Model.CalculationSettings.OverwriteProtocolFiles = OverwriteProtocolFiles;
            Model.CalculationSettings.CatchFPInstructs = this.CatchFPInstructs;
            Model.CalculationSettings.RunInSilentMode = this.RunInSilentMode;
            Model.CalculationSettings.RunInTurboMode = this.RunInTurboMode;
            Model.CalculationSettings.Execute = this.Execute;
            Model.CalculationSettings.CloseAfterExecutionFinished = this.CloseAfterExecutionFinished;
        }

        /// <summary>
        /// Provede nastavení koncové property dle aktuálního hodnot settings objektu
        /// </summary>
        protected override void setupProperties()
        {
            // The option arrays are filled before the current values are assigned, so a selector
            // bound to them already holds the value being selected.
            AvailableCalculatorEnums = HelperFunctions.GetValuesOfEnum<CalculatorEnum>();
            AvailableNumberOfThreads = HelperFunctions.GetValuesOfEnum<NumberOfThreadsEnum>();
            // Assignment goes through the setters, so a stored value that differs from the field
            // default also raises the property notification, and for Calculator the visibility
            // notifications too.
            Calculator = Model.CalculationSettings.Calculator;
            NumberOfThreads = Model.CalculationSettings.NumberOfThreads;
            OverwriteProtocolFiles = Model.CalculationSettings.OverwriteProtocolFiles;
            CatchFPInstructs = Model.CalculationSettings.CatchFPInstructs;
            RunInSilentMode = Model.CalculationSettings.RunInSilentMode;
            RunInTurboMode = Model.CalculationSettings.RunInTurboMode;
            Execute = Model.CalculationSettings.Execute;
            CloseAfterExecutionFinished = Model.CalculationSettings.CloseAfterExecutionFinished;
        }

        /// <summary>
        /// Provede nastavení defaultních RULES dle objektu validace
        /// </summary>
        protected override void SetRules()
        {
            // The rules are shared with the settings object rather than defined here.
            this._rules = _settingsObject.Rules;        
        }

        /// <summary>
        /// Provede nastavení Labelu ProperytLabels dle objektu validace
        /// </summary>
        protected override void SetLabels()
        {
            _propertyLabels = _settingsObject.PropertyLabels;
        } 
        #endregion
    }
}
