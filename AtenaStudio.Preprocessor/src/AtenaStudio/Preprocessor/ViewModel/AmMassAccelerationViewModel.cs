/*
 * Binds a mass acceleration condition to a WPF view. It exposes per-axis on/off flags, values and
 * units, three function slots with their on/off flags, per-axis visibility, and three commands
 * that open a function edit dialog. Every getter reads through Model, the base condition cast to
 * AmMassAcceleration, so the view model keeps no copy of any value. Every setter follows one
 * sequence: it compares with the model, writes the model, turns the change into a script with a
 * command singleton, adds that script to ScriptManager's history, and then raises the
 * notifications the view needs. The candidate function lists are computed once in the constructor
 * from DataCenter's functions and are not refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Edits a mass acceleration condition: on/off state, value and unit per axis, and three
    /// selectable functions. Each edit is written to the model and then recorded as a
    /// BoundaryConditionEditCommand or BoundaryConditionFunctionSetCommand script.
    /// </summary>
    public sealed class AmMassAccelerationViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// These three fields are assigned only in the constructor and handed out through
        /// Function1Command, Function2Command and Function3Command. Each one wraps the matching
        /// FunctionNExecute method.
        /// </summary>
        private RelayCommand _function1Command;
        private RelayCommand _function2Command;
        private RelayCommand _function3Command;
        
        /// <summary>
        /// The base constructor runs before this body, so whatever the base sets up for Condition
        /// is in place when SetAvailableFunctions reads the function slots through Model.
        /// </summary>
        public AmMassAccelerationViewModel(AmMassAcceleration massAcceleration, AmConditionsViewModel parentViewModel) : base(massAcceleration, parentViewModel)
        {
            // The function lists are built once, from the functions assigned when the view model
            // is created. Changing Function1 to Function3 later does not rebuild them.
            SetAvailableFunctions();
            // Neither the commands nor the lists depend on each other, so this order is free. The
            // commands read the function slots only when they execute.
            _function1Command = new RelayCommand(Function1Execute);
            _function2Command = new RelayCommand(Function2Execute);
            _function3Command = new RelayCommand(Function3Execute);
        }

        /// <summary>
        /// Null when the condition is not an AmMassAcceleration, and every property below would
        /// then throw.
        /// </summary>
        public AmMassAcceleration Model { get { return this.Condition as AmMassAcceleration; } }
        
        /// <summary>
        /// Set only by SetAvailableFunctions, so each array reflects the functions held by
        /// DataCenter when the view model was created.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }
        public AmFunction[] AvailableFunctions2 { get; private set; }
        public AmFunction[] AvailableFunctions3 { get; private set; }

        /// <summary>
        /// The model is written before the script is built, so the script carries the new value. A
        /// set that matches the current value does nothing: no script and no notification.
        /// </summary>
        public bool ActivateMassAccelerationX 
        { 
            get { return Model.ActivateMassAccelerationX; }
            set
            { 
                if(Model.ActivateMassAccelerationX != value)
                {
                    Model.ActivateMassAccelerationX = value;
                    // The tuple holds the condition, the property name and the boxed value. The
                    // name is a literal that must match the model property exactly, because the
                    // command receives only the string and the value.
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMassAccelerationX", value));
                    // The history entry is added after the model write, so anything reacting to
                    // the history sees the model already holding the new value.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    // The value and its visibility depend on this flag. All three activate flags
                    // are raised so that any binding linking the axes refreshes together.
                    RaisePropertyChanged(() => MassAccelerationX);
                    RaisePropertyChanged(() => MassAccelerationXVisibility);
                    RaisePropertyChanged(() => ActivateMassAccelerationX);
                    RaisePropertyChanged(() => ActivateMassAccelerationY);
                    RaisePropertyChanged(() => ActivateMassAccelerationZ);
                }
            }
        }
        /// <summary>
        /// Mirrors ActivateMassAccelerationX for the Y axis. For example, turning Y from false to
        /// true records one script and raises five changes: the Y value, the Y visibility and all
        /// three flags. The X and Z values are not raised.
        /// </summary>
        public bool ActivateMassAccelerationY 
        { 
            get { return Model.ActivateMassAccelerationY; }
            set
            {
                if (Model.ActivateMassAccelerationY != value)
                {
                    Model.ActivateMassAccelerationY = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMassAccelerationY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => MassAccelerationY);
                    RaisePropertyChanged(() => MassAccelerationYVisibility);
                    RaisePropertyChanged(() => ActivateMassAccelerationX);
                    RaisePropertyChanged(() => ActivateMassAccelerationY);
                    RaisePropertyChanged(() => ActivateMassAccelerationZ);
                }
            }
        }
        /// <summary>
        /// Same sequence for Z. When adding a notification, keep the three flag setters in step,
        /// because each one lists its own names.
        /// </summary>
        public bool ActivateMassAccelerationZ 
        {
            get { return Model.ActivateMassAccelerationZ; }
            set
            {
                if (Model.ActivateMassAccelerationZ != value)
                {
                    Model.ActivateMassAccelerationZ = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateMassAccelerationZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => MassAccelerationZ);
                    RaisePropertyChanged(() => MassAccelerationZVisibility);
                    RaisePropertyChanged(() => ActivateMassAccelerationX);
                    RaisePropertyChanged(() => ActivateMassAccelerationY);
                    RaisePropertyChanged(() => ActivateMassAccelerationZ);
                }
            }
        }

        /// <summary>
        /// The comparison is exact. Setting NaN always counts as a change, because NaN != NaN is
        /// true, so each such set writes the model, adds a script and raises again. By contrast,
        /// 0.0 and -0.0 compare equal, so setting one over the other is ignored.
        /// </summary>
        public double MassAccelerationX 
        {
            get { return Model.MassAccelerationX; }
            set
            {
                if(Model.MassAccelerationX != value)
                {
                    Model.MassAccelerationX = value;
                    // The double is boxed into the tuple's object slot, so values and flags reach
                    // the same edit command, one as a double and the other as a bool.
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MassAccelerationX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    // Only this value is raised. The axis visibility depends solely on the
                    // activate flag.
                    RaisePropertyChanged(() => MassAccelerationX);
                }
            }
        }
        /// <summary>
        /// Same rules as MassAccelerationX, including the NaN and signed zero cases.
        /// </summary>
        public double MassAccelerationY 
        {
            get { return Model.MassAccelerationY; }
            set
            {
                if (Model.MassAccelerationY != value)
                {
                    Model.MassAccelerationY = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MassAccelerationY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => MassAccelerationY);
                }
            }
        }
        public double MassAccelerationZ 
        {
            get { return Model.MassAccelerationZ; }
            set
            {
                if (Model.MassAccelerationZ != value)
                {
                    Model.MassAccelerationZ = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MassAccelerationZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => MassAccelerationZ);
                }
            }
        }

        /// <summary>
        /// String != compares text, not references, so assigning an equal string held in another
        /// instance records nothing. Null and an empty string are different values, so switching
        /// between them does record a script.
        /// </summary>
        public string MassAccelerationXUnit
        {
            get { return Model.MassAccelerationXUnit; }
            set
            {
                if (Model.MassAccelerationXUnit != value)
                {
                    Model.MassAccelerationXUnit = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MassAccelerationXUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    // The value is raised along with the unit so its displayed form refreshes. The
                    // number itself is not converted.
                    RaisePropertyChanged(() => MassAccelerationX);
                    RaisePropertyChanged(() => MassAccelerationXUnit);
                }
            }
        }
        /// <summary>
        /// Same rules as MassAccelerationXUnit, applied to the Y axis.
        /// </summary>
        public string MassAccelerationYUnit
        {
            get { return Model.MassAccelerationYUnit; }
            set
            {
                if (Model.MassAccelerationYUnit != value)
                {
                    Model.MassAccelerationYUnit = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MassAccelerationYUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => MassAccelerationY);
                    RaisePropertyChanged(() => MassAccelerationYUnit);
                }
            }
        }
        public string MassAccelerationZUnit
        {
            get { return Model.MassAccelerationZUnit; }
            set
            {
                if (Model.MassAccelerationZUnit != value)
                {
                    Model.MassAccelerationZUnit = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "MassAccelerationZUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => MassAccelerationZ);
                    RaisePropertyChanged(() => MassAccelerationZUnit);
                }
            }
        }

        /// <summary>
        /// Returns the model's current slot. If the slot changed after construction, this may be a
        /// function that does not appear in AvailableFunctions1.
        /// </summary>
        public AmFunction Function1
        {
            get { return Model.Function1; }
            set
            {
                // Compares by reference unless AmFunction overrides equality, so selecting an
                // equal but distinct instance still counts as a change.
                if (Model.Function1 != value)
                {
                    // A null selection is written to the model and recorded like any other
                    // function.
                    Model.Function1 = value;
                    // Functions are recorded with their own command and a typed tuple, not as a
                    // generic object edit.
                    string script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    // Only Function1 is raised. AvailableFunctions1 and ActivateFunction1 are left
                    // as they are.
                    RaisePropertyChanged(() => Function1);
                }
            }
        }
        /// <summary>
        /// Mirrors Function1 for slot 2, with the same reference comparison and null handling.
        /// </summary>
        public AmFunction Function2
        {
            get { return Model.Function2; }
            set
            {
                if (Model.Function2 != value)
                {
                    Model.Function2 = value;
                    string script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => Function2);
                }
            }
        }
        /// <summary>
        /// Mirrors Function1 for slot 3. The script names the slot by the literal "Function3".
        /// </summary>
        public AmFunction Function3
        {
            get { return Model.Function3; }
            set
            {
                if (Model.Function3 != value)
                {
                    Model.Function3 = value;
                    string script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => Function3);
                }
            }
        }

        /// <summary>
        /// The function flags go through the generic edit command with a boxed bool, while the
        /// slots themselves use the function set command. Changing a flag leaves its function slot
        /// untouched.
        /// </summary>
        public bool ActivateFunction1 
        {
            get { return Model.ActivateFunction1; }
            set
            {
                if(Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    // All three function flags are raised together so linked checkboxes stay
                    // consistent.
                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }
        public bool ActivateFunction2 
        {
            get { return Model.ActivateFunction2; }
            set
            {
                if (Model.ActivateFunction2 != value)
                {
                    Model.ActivateFunction2 = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }
        public bool ActivateFunction3 
        {
            get { return Model.ActivateFunction3; }
            set
            {
                if (Model.ActivateFunction3 != value)
                {
                    Model.ActivateFunction3 = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }
        
        /// <summary>
        /// Collapsed rather than Hidden, so an inactive axis takes up no layout space.
        /// </summary>
        public Visibility MassAccelerationXVisibility
        {
            // Reads through ActivateMassAccelerationX, so it throws whenever Model is null. This
            // property never raises its own change and relies on the flag setter for that. For
            // example, flag true gives Visible and false gives Collapsed.
            get 
            {
                if (ActivateMassAccelerationX)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public Visibility MassAccelerationYVisibility
        {
            get 
            {
                if (ActivateMassAccelerationY)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public Visibility MassAccelerationZVisibility
        {
            get
            {
                if (ActivateMassAccelerationZ)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the same RelayCommand instance on every read, so a binding keeps one command for
        /// the life of the view model.
        /// </summary>
        public ICommand Function1Command
        {
            get { return _function1Command; }
        }
        public ICommand Function2Command
        {
            get { return _function2Command; }
        }
        public ICommand Function3Command
        {
            get { return _function3Command; }
        }

        /// <summary>
        /// Each list offers the assigned function first, followed by every other function with the
        /// same horizontal quantity, a first horizontal value of at least zero, and exactly one
        /// vertical series of the same quantity. For example, if the assigned function has Id 4 and
        /// functions 4, 7 and 9 exist but only 7 matches, the list is [4, 7].
        /// </summary>
        private void SetAvailableFunctions()
        {
            // Each assignment comes from a fresh ToList, so the three arrays never share storage.
            List<AmFunction> list;

            // When a slot has no function, its list stays null, so bindings get no choices for
            // that slot.
            if (Function1 != null)
            {
                // Values[0] and VerticalSeries[0] are read directly, so a function with an empty
                // horizontal series, or an assigned function with no vertical series, throws here.
                // The Count check runs before the candidate's [0] access and protects it.
                list = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function1.Id &&
                                                f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                                                f.HorizontalSeries.Values[0] >= 0 &&
                                                f.VerticalSeries.Count == 1 &&
                                                f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();

                // Putting the current function at index 0 keeps it selectable, since the filter
                // excluded it by Id.
                list.Insert(0, Function1);

                // ToList has already run the query, so this array is a snapshot. Functions added
                // to or removed from DataCenter later do not appear in it.
                AvailableFunctions1 = list.ToArray();
            }
            // Applies the same filter for slot 2, compared against Function2's own quantities, so
            // the three lists can differ. For example, if Function2's horizontal quantity differs
            // from Function1's, a candidate can appear in one list and not the other.
            if (Function2 != null)
            {
                list = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function2.Id &&
                                                f.HorizontalSeries.Quantity == Function2.HorizontalSeries.Quantity &&
                                                f.HorizontalSeries.Values[0] >= 0 &&
                                                f.VerticalSeries.Count == 1 &&
                                                f.VerticalSeries[0].Quantity == Function2.VerticalSeries[0].Quantity).ToList();

                // The insert happens after filtering, so the current function is listed first even
                // if it would fail the filter itself, for instance with a negative first
                // horizontal value.
                list.Insert(0, Function2);

                AvailableFunctions2 = list.ToArray();
            }
            // Slot 3 follows the same rules. A candidate whose first horizontal value is -1 is
            // dropped here even when both quantities match.
            if (Function3 != null)
            {
                list = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function3.Id &&
                                                f.HorizontalSeries.Quantity == Function3.HorizontalSeries.Quantity &&
                                                f.HorizontalSeries.Values[0] >= 0 &&
                                                f.VerticalSeries.Count == 1 &&
                                                f.VerticalSeries[0].Quantity == Function3.VerticalSeries[0].Quantity).ToList();

                list.Insert(0, Function3);

                AvailableFunctions3 = list.ToArray();
            }
        }

        /// <summary>
        /// The binding's param is ignored; the slot is chosen by which method runs. Function1 is
        /// read at execution time, so the dialog receives the function assigned now, not the one
        /// assigned at construction.
        /// </summary>
        private void Function1Execute(object param)
        {
            // The slot number and the flag tell the dialog command which of the three functions it
            // is editing. The function passed may be null if the slot is empty.
            Commands.FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, true));
        }
        private void Function2Execute(object param)
        {
            Commands.FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function2, Model, 2, true));
        }
        private void Function3Execute(object param)
        {
            Commands.FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function3, Model, 3, true));
        }

    }
}
