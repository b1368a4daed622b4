/*
 * Presents one interval load case (an AmIntervalLoadCase tied to a parent interval view model) to
 * the WPF editor and writes user edits back to that model. Changes to IsActive, Multiplier and the
 * chosen function are recorded as scripts in ScriptManager's history. They then ask the parent's
 * task view model to regenerate the course function, and change notifications are raised for
 * dependent display values such as FinalMultiplier. The function picker lists a "none" entry, a
 * creator entry that opens a dialog for a new function, and the suitable functions from
 * DataCenter. Validation borrows the model's rules and labels and runs on every property change
 * except HasErrors, with ActiveState.ValidatedObject pointing at the model while it runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmIntervalLoadCaseViewModel : ValidatedObject
    {
        #region Constructors

        /// <summary>
        /// Builds a fresh model for the given load case on the parent's interval. IntervalLoadCase
        /// must be assigned before SetupAvailableFunctions, SetRules and SetLabels, because all
        /// three read it.
        /// </summary>
        public AmIntervalLoadCaseViewModel(AmIntervalViewModel parentIntervalVM, AmLoadCase loadCase)
        {
            this.IntervalVM = parentIntervalVM;
            this.IntervalLoadCase = new AmIntervalLoadCase(parentIntervalVM.Interval, loadCase);
            this.SetupAvailableFunctions();
            this.SetRules();
            this.SetLabels();

            EditFunctionCommand = new RelayCommand(EditFunctionExecute, EditFunctionCanExecute);

            // Subscribing to our own PropertyChanged last means the notifications raised by
            // SetupAvailableFunctions during construction don't trigger validation.
            this.IntervalVM.PropertyChanged += ParentPropertyChanged;
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Wraps an existing model instead of creating one; otherwise the setup order matches the
        /// other constructor.
        /// </summary>
        public AmIntervalLoadCaseViewModel(AmIntervalViewModel parentIntervalVM, AmIntervalLoadCase ilc)
        {
            this.IntervalVM = parentIntervalVM;
            this.IntervalLoadCase = ilc;
            this.SetupAvailableFunctions();
            this.SetRules();
            this.SetLabels();

            EditFunctionCommand = new RelayCommand(EditFunctionExecute, EditFunctionCanExecute);

            this.IntervalVM.PropertyChanged += ParentPropertyChanged;
            this.PropertyChanged += OnPropertyChanged;
        }
        #endregion

        #region Commands
        public RelayCommand EditFunctionCommand { get; set; }
        #endregion

        #region Properties

        public AmIntervalViewModel IntervalVM { get; private set; }
        public AmIntervalLoadCase IntervalLoadCase { get; private set; }

        public AmLoadCase LoadCase => IntervalLoadCase.LoadCase;
        public int Id => this.LoadCase.Id;
        public bool IsLocked => this.LoadCase.IsLocked;

        public bool IsActive
        {
            get { return IntervalLoadCase.IsActive; }
            set
            {
                if (IntervalLoadCase.IsActive != value)
                {
                    IntervalLoadCase.IsActive = value;

                    // The script holds the model, the property name and the new value, so history
                    // can replay this single edit.
                    var script = IntervalLoadCaseEditCommand.Instance.ToScript(new Tuple<AmIntervalLoadCase, string, object>(this.IntervalLoadCase, nameof(IsActive), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    if (this.IntervalVM != null && this.IntervalVM.TaskVM != null)
                    {
                        // Toggling a load case can change which intervals are valid, so intervals
                        // are validated before the course function is regenerated.
                        this.IntervalVM.TaskVM.ValidateIntervals();
                        this.IntervalVM.TaskVM.GenerateCourseFunctionWithRefresh();
                    }

                    RaisePropertyChanged(() => Multiplier);
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }

        public double Multiplier
        {
            get { return IntervalLoadCase.Multiplier; }
            set
            {
                // The comparison is exact, so assigning the same value records no script and fires
                // no regeneration.
                if (IntervalLoadCase.Multiplier != value)
                {
                    IntervalLoadCase.Multiplier = value;

                    var script = IntervalLoadCaseEditCommand.Instance.ToScript(new Tuple<AmIntervalLoadCase, string, object>(this.IntervalLoadCase, nameof(Multiplier), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    if (this.IntervalVM != null && this.IntervalVM.TaskVM != null)
                    {
                        this.IntervalVM.TaskVM.GenerateCourseFunctionWithRefresh();
                    }

                    RaisePropertyChanged(() => FinalMultiplier);
                    RaisePropertyChanged(() => Multiplier);
                }
            }
        }

        public string StepNumbersText
        {
            get { return IntervalLoadCase.StepNumbersText; }
            set
            {
                if (IntervalLoadCase.StepNumbersText != value)
                {
                    IntervalLoadCase.StepNumbersText = value;

                    // This setter records no script; it only regenerates the course function from
                    // the new text.
                    if (this.IntervalVM != null && this.IntervalVM.TaskVM != null)
                    {
                        this.IntervalVM.TaskVM.GenerateCourseFunctionWithRefresh();
                    }

                    RaisePropertyChanged(() => StepNumbersText);
                    // The tooltip shows the model's parsed StepNumbers and any validation error,
                    // so it has to be re-read whenever the text changes.
                    RaisePropertyChanged(() => StepNumbersToolTip);
                }
            }
        }

        public string StepNumbersToolTip
        {
            get
            {
                // A validation error takes precedence over the step summary, so the tooltip
                // explains a bad entry.
                if (Validator.ErrorMessage != null)
                {
                    return Validator.ErrorMessage;
                }

                IEnumerable<int> steps = IntervalLoadCase.StepNumbers;
                // A null or empty step list is shown as "All"; steps 1, 2 and 5 are shown
                // comma-separated through ConvertHelper.
                string stepsText = (steps == null || steps.Count() == 0)
                    ? "All"
                    :  ConvertHelper.ToStringSeparatedByComma(IntervalLoadCase.StepNumbers.ToArray());

                return $"Write step numbers in format e.g.: 1,2,4-6,8..\n" +
                       $"Current step numbers are: \"{stepsText}\"";
            }
        }

        public string FinalMultiplier
        {
            get
            {
                // The suffix appears when the interval multiplier comes from a function, or when a
                // function is chosen either on the selected entry or on the model. For example,
                // Multiplier 2, load case multiplier 1.5 and interval multiplier 0.5 give "1.5",
                // or "1.5 · function".
                if (!this.IntervalVM.MultiplierDefinitionByFunction && (this.FunctionILCVM?.Function ?? this.IntervalLoadCase.Function) == null)
                {
                    return FinalMultiplierResult().ToInvariantString();
                }
                else
                {
                    return FinalMultiplierResult().ToInvariantString() + " · function";
                }
            }
        }

        /// <summary>
        /// Set only while AddFunctionILCVM adds to AvailableFunctionILCVMs, so any setter call made
        /// during that add is ignored.
        /// </summary>
        private bool _dontChangeFunctionILCVM;
        private AmFunctionILCViewModel _functionILCVM;
        public AmFunctionILCViewModel FunctionILCVM
        {
            get
            {
                return _functionILCVM;
            }
            set
            {
                if (_functionILCVM != value && !this._dontChangeFunctionILCVM)
                {
                    // Picking the creator entry opens a dialog for a new function with a name not
                    // yet used in DataCenter. The creation script is put in an inner batch that is
                    // committed on OK and dropped on cancel.
                    if (value != null && value.IsFunctionCreator)
                    {
                        AmFunction function = new AmFunction(NamesHelper.GetSuitableName("Function", DataCenter.Instance.AmFunctions.Select(d => d.Name)))
                        {
                            CanChangeFunctionType = true
                        };
                        FunctionDialog dialog = new FunctionDialog();
                        AmFunctionViewModel vm = new AmFunctionViewModel(function, dialog.graphView, "Create new function", false, hasNoParents: true, false);
                        dialog.DataContext = vm;
                        ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

                        string functionScript = FunctionCreateDialogCommand.Instance.ToScript(function);
                        ScriptManager.Instance.ScriptHistory.AddScript(functionScript);

                        if (dialog.ShowDialog() == true)
                        {
                            ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();

                            // The new function is added through the command currently executing;
                            // anything other than a TaskEditCommand is treated as a
                            // TaskCreateCommand.
                            if (ActiveState.ExecutingCommand is TaskEditCommand)
                            {
                                (ActiveState.ExecutingCommand as TaskEditCommand).AddFunctionToDataCenter(function);
                            }
                            else
                            {
                                (ActiveState.ExecutingCommand as TaskCreateCommand).AddFunctionToDataCenter(function);
                            }

                            // This branch never stores the creator entry in _functionILCVM; on OK
                            // the new function reaches the interval load cases through the parent
                            // view model.
                            this.IntervalVM.AddFunctionToAllIntervalLCs(function);
                            this.IntervalVM.TaskVM.GenerateCourseFunctionWithRefresh();
                        }
                        else
                        {
                            ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        }
                    }
                    else
                    {
                        _functionILCVM = value;
                    }

                    // After the creator branch, _functionILCVM is still the earlier selection, so
                    // when one exists it is applied to the model again and re-recorded.
                    if (_functionILCVM != null)
                    {
                        IntervalLoadCase.SetFunction(_functionILCVM.Function);

                        var script = IntervalLoadCaseFunctionSetCommand.Instance.ToScript(new Tuple<AmIntervalLoadCase, AmFunction>(this.IntervalLoadCase, _functionILCVM.Function));
                        ScriptManager.Instance.ScriptHistory.AddScript(script);

                        if (this.IntervalVM != null && this.IntervalVM.TaskVM != null)
                        {
                            this.IntervalVM.TaskVM.GenerateCourseFunctionWithRefresh();
                        }
                    }

                    // Raised even when the field kept its old value, so bindings re-read the real
                    // selection rather than showing the creator entry.
                    RaisePropertyChanged(() => FunctionILCVM);
                    RaisePropertyChanged(() => FinalMultiplier);
                    EditFunctionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<AmFunctionILCViewModel> AvailableFunctionILCVMs { get; private set; }

        /// <summary>
        /// Only load cases that are neither total nor ENV show this element; Hidden still reserves
        /// its layout space.
        /// </summary>
        public Visibility LoadCaseTotalVisibility => this.LoadCase.IsTotal == false && LoadCase.LoadType != LoadType.ENV
            ? Visibility.Visible
            : Visibility.Hidden;
        #endregion

        #region Functions
        /// <summary>
        /// Makes the new entry the selection by writing the field directly, which skips the setter.
        /// The model's function is not changed and no script is recorded.
        /// </summary>
        public void AddFunctionILCVM(AmFunction function)
        {
            _functionILCVM = new AmFunctionILCViewModel(function, false);

            this._dontChangeFunctionILCVM = true;

            this.AvailableFunctionILCVMs.Add(_functionILCVM);

            this._dontChangeFunctionILCVM = false;
        }

        /// <summary>
        /// The clone is taken with links before anything is edited, so cancel can restore the
        /// function as it was.
        /// </summary>
        private void EditFunctionExecute(object param)
        {
            AmFunction function = this.IntervalLoadCase.Function;
            AmFunction cloneFunction = function.CreateClone(CloneTypes.WithLinks);
            // As the function edit command does inside a dialog, the function is saved under the
            // task's stamp, so that Undo of the task gives back the function as it was.
            CommandStamp commandStamp = (ActiveState.ExecutingCommand as UndoableCommand)?.Stamp;
            DataCenter.Instance.AmFunctions.Save(function, commandStamp, false);

            // Marks the function as the entity being edited until the dialog closes either way.
            ActiveState.EditedEntity = function;

            FunctionDialog dialog = new FunctionDialog();
            AmFunctionViewModel vm = new AmFunctionViewModel(function, dialog.graphView, "Edit function", true, false);
            dialog.DataContext = vm;

            // Scripts produced inside the dialog are batched, then committed on OK or discarded on
            // cancel.
            ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

            dialog.ShowDialog();

            if (vm.DialogResult == true)
            {
                // The edited function may be used by other interval load cases, so names are
                // refreshed across all of them.
                this.IntervalVM.RefreshFunctionNamesInAllILCs();

                this.IntervalVM.TaskVM.GenerateCourseFunctionWithRefresh();

                // An accepted edit changes state under the task's command, so older redo steps are
                // cleared.
                UndoRedo.Instance.ClearRedo();

                ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();

                ActiveState.EditedEntity = null;

                RaisePropertyChanged(() => AvailableFunctionILCVMs);
                RaisePropertyChanged(() => FunctionILCVM);
            }
            else
            {
                // Cancel swaps the edited function out of the data center for the clone under the
                // same id (no id is used up), re-links its other users as the function edit
                // command's undo does, and points this load case at the clone; available functions
                // are rebuilt in all interval load cases so their view models wrap the clone.
                DataCenter.Instance.AmFunctions.Update(cloneFunction);
                DataCenter.Instance.AmFunctions.Link();
                DataCenter.Instance.AmTasks.Link();
                DataCenter.Instance.Materials.Link();
                DataCenter.Instance.AmConditions.Link();
                DataCenter.Instance.ElementTypes.Link();

                ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();

                ActiveState.EditedEntity = null;

                this.IntervalLoadCase.SetFunction(cloneFunction);
                this.IntervalVM.SetupAvailableFunctionsInAllIntervalILCs();

                // Queued on the current dispatcher, so the selection notification runs after this
                // method returns and the rebuilt lists are in place.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    RaisePropertyChanged(() => this.FunctionILCVM);
                    
                }));
                // The null check covers the case where no rebuilt entry matched the function.
                this.FunctionILCVM?.RaisePropertyChanged(() => this.FunctionILCVM.Name);
            }
        }

        /// <summary>
        /// Editing is offered only when the model has a function; the FunctionILCVM setter calls
        /// RaiseCanExecuteChanged so the command state follows selection changes.
        /// </summary>
        private bool EditFunctionCanExecute(object param)
        {
            AmFunction function = this.IntervalLoadCase.Function;

            if (function == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the word "function" instead of a number when the interval multiplier is defined by
        /// a function.
        /// </summary>
        public string IntervalMultiplier =>
            !this.IntervalVM.MultiplierDefinitionByFunction
                ? this.IntervalVM.IntervalMultiplier.ToInvariantString()
                : "function";
        
        /// <summary>
        /// The product is computed even when a function defines the multiplier; for example 2 × 1.5
        /// × 0.5 = 1.5.
        /// </summary>
        public double FinalMultiplierResult()
        {
            return Multiplier * this.LoadCase.Multiplier * this.IntervalVM.IntervalMultiplier;
        }

        /// <summary>
        /// Fills the picker with two fixed entries first: index 0 is "none" and index 1 is the
        /// creator. Next come the functions that have one vertical series with no quantity and a
        /// monotone horizontal series whose quantity is null or "TIME".
        /// </summary>
        public void SetupAvailableFunctions()
        {
            var functionILCVMs = new List<AmFunctionILCViewModel>();
            functionILCVMs.Add(new AmFunctionILCViewModel(null, isFunctionCreator: false));
            functionILCVMs.Add(new AmFunctionILCViewModel(null, isFunctionCreator: true));
            functionILCVMs.AddRange(DataCenter.Instance.AmFunctions
                .Where(f => f.VerticalSeries.Count == 1 &&
                       (f.HorizontalSeries.Quantity == null || f.HorizontalSeries.Quantity == "TIME") &&
                        f.HorizontalSeries.IsMonotone &&
                        f.VerticalSeries[0].Quantity == null)
                .Select(f => new AmFunctionILCViewModel(f, false)));

            // An existing collection is refilled in place, so bindings keep the same collection
            // object.
            if (this.AvailableFunctionILCVMs == null)
            {
                this.AvailableFunctionILCVMs = new ObservableCollection<AmFunctionILCViewModel>(functionILCVMs);
            }
            else
            {
                this.AvailableFunctionILCVMs.Clear();
                foreach (var item in functionILCVMs)
                {
                    this.AvailableFunctionILCVMs.Add(item);
                }
            }

            if (this.IntervalLoadCase?.Function != null)
            {
                // Matching by Id rather than by reference finds the entry even after the model's
                // function was replaced by a clone with the same Id; with no match the selection
                // is null.
                this._functionILCVM = AvailableFunctionILCVMs.FirstOrDefault(f => f.Function != null && f.Function.Id == this.IntervalLoadCase.Function.Id);
            }
            else
            {
                // With no function on the model, the "none" entry at index 0 is selected.
                this._functionILCVM = AvailableFunctionILCVMs.First();
            }

            RaisePropertyChanged(() => AvailableFunctionILCVMs);
            RaisePropertyChanged(() => FunctionILCVM);
        }
        #endregion

        #region Events
        /// <summary>
        /// A change to either the interval multiplier or "Task" on the parent interval refreshes
        /// FinalMultiplier, because that value depends on the parent.
        /// </summary>
        private void ParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is AmIntervalViewModel)
            {
                if (e.PropertyName == nameof(this.IntervalVM.IntervalMultiplier))
                {
                    RaisePropertyChanged(() => FinalMultiplier);
                }
                else if (e.PropertyName == "Task")
                {
                    RaisePropertyChanged(() => FinalMultiplier);
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasErrors is skipped, so a notification about the error state itself doesn't start
            // another validation.
            if (e.PropertyName == nameof(HasErrors))
            {
                // skip
                return;
            }
            this.Validate(e.PropertyName, null);
        }
        #endregion

        #region Private methods
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // The model is exposed through ActiveState while the base validation runs, then
            // cleared so later validations don't see it.
            ActiveState.ValidatedObject = this.IntervalLoadCase;
            bool success = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;

            return success;
        }

        protected override void SetRules()
        {
            // The rules are taken from the model, so the view model validates against the same
            // rules the model defines.
            this._rules = this.IntervalLoadCase.Rules;
        }

        protected override void SetLabels()
        {
            // Labels likewise come from the model, keeping messages consistent with its rules.
            _propertyLabels = this.IntervalLoadCase.PropertyLabels;
        }
        #endregion
    }
}
