/*
 * Presents one AmDisplacement boundary condition to a WPF view as bindable properties and
 * commands. Every property setter follows one pattern: compare with the model, write the model,
 * build a script from the model, the property name and the new value, add that script to
 * ScriptManager's history, and then raise change notifications. Edits made through the view
 * therefore reach the model and the script history in one step. Lists of coordinate systems and
 * candidate functions are built once, inside the constructor, after the base constructor has
 * stored the condition. The three function slots each have a command that opens the shared
 * function edit dialog for that slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Sealed view model for displacement conditions; it reads and writes everything through Model,
    /// which is the base class's Condition cast to AmDisplacement.
    /// </summary>
    public sealed class AmDisplacementViewModel: AmConditionSubViewModel
    {
        #region Fields

        /// <summary>
        /// Backing fields for the three function-slot commands; they are assigned only in the
        /// constructor and exposed read-only as ICommand.
        /// </summary>
        private RelayCommand _function1Command;
        private RelayCommand _function2Command;
        private RelayCommand _function3Command;

        #endregion

        #region Constructor

        public AmDisplacementViewModel(AmDisplacement displacement, AmConditionsViewModel parentViewModel) : base(displacement, parentViewModel)
        {
            // Runs after the base constructor, so Condition is already set and Model can be read
            // when the function lists are built.
            PrepareEnums();

            _function1Command = new RelayCommand(Function1Execute);
            _function2Command = new RelayCommand(Function2Execute);
            _function3Command = new RelayCommand(Function3Execute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The cast uses "as", so it yields null when Condition is not an AmDisplacement; every
        /// getter and setter below dereferences it without a check.
        /// </summary>
        public AmDisplacement Model => Condition as AmDisplacement;

        /// <summary>
        /// Filled once by PrepareEnums from the localized BcCoordinateSystem values, restricted by
        /// CoordinateSystemFilterGlobalOnly.
        /// </summary>
        public List<LocalizedEnumItem> CoordinateSystems { get; private set; }

        /// <summary>
        /// The equality guard means re-selecting the current value writes nothing, records no
        /// script and raises no notification. The model is updated before the script is built, and
        /// the script then gets the model, the property name and the value as a tuple.
        /// </summary>
        public BcCoordinateSystem SelectedCoordinateSystem
        {
            get => Model.CoordinateSystem;
            set
            {
                if (Model.CoordinateSystem != value)
                {
                    Model.CoordinateSystem = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.CoordinateSystem), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => SelectedCoordinateSystem);
                }
            }
        }

        /// <summary>
        /// Null until SetAvailableFunctions finds a non-null Function1; when filled, element 0 is
        /// always the current Function1.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        public AmFunction[] AvailableFunctions2 { get; private set; }

        public AmFunction[] AvailableFunctions3 { get; private set; }

        /// <summary>
        /// Besides its own value and visibility, the setter notifies all three activation flags, so
        /// controls bound to the Y and Z flags re-read them whenever X changes.
        /// </summary>
        public bool ActivateDisplacementX
        {
            get => Model.ActivateDisplacementX;
            set
            {
                if (Model.ActivateDisplacementX != value)
                {
                    Model.ActivateDisplacementX = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateDisplacementX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementX);
                    RaisePropertyChanged(() => DisplacementXVisibility);
                    RaisePropertyChanged(() => ActivateDisplacementX);
                    RaisePropertyChanged(() => ActivateDisplacementY);
                    RaisePropertyChanged(() => ActivateDisplacementZ);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivateDisplacementX, refreshing DisplacementY, its visibility and all
        /// three flags.
        /// </summary>
        public bool ActivateDisplacementY
        {
            get => Model.ActivateDisplacementY;
            set
            {
                if (Model.ActivateDisplacementY != value)
                {
                    Model.ActivateDisplacementY = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateDisplacementY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementY);
                    RaisePropertyChanged(() => DisplacementYVisibility);
                    RaisePropertyChanged(() => ActivateDisplacementX);
                    RaisePropertyChanged(() => ActivateDisplacementY);
                    RaisePropertyChanged(() => ActivateDisplacementZ);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivateDisplacementX, refreshing DisplacementZ, its visibility and all
        /// three flags.
        /// </summary>
        public bool ActivateDisplacementZ
        {
            get => Model.ActivateDisplacementZ;
            set
            {
                if (Model.ActivateDisplacementZ != value)
                {
                    Model.ActivateDisplacementZ = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateDisplacementZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementZ);
                    RaisePropertyChanged(() => DisplacementZVisibility);
                    RaisePropertyChanged(() => ActivateDisplacementX);
                    RaisePropertyChanged(() => ActivateDisplacementY);
                    RaisePropertyChanged(() => ActivateDisplacementZ);
                }
            }
        }

        /// <summary>
        /// Compares doubles with exact inequality, so any change counts, however small. Because NaN
        /// != NaN is true, writing NaN over NaN still records a script and raises a notification.
        /// </summary>
        public double DisplacementX
        {
            get => Model.DisplacementX;
            set
            {
                if (Model.DisplacementX != value)
                {
                    Model.DisplacementX = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementX);
                }
            }
        }

        /// <summary>
        /// Same pattern as DisplacementX, for the Y component.
        /// </summary>
        public double DisplacementY
        {
            get => Model.DisplacementY;
            set
            {
                if (Model.DisplacementY != value)
                {
                    Model.DisplacementY = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementY);
                }
            }
        }

        /// <summary>
        /// Same pattern as DisplacementX, for the Z component.
        /// </summary>
        public double DisplacementZ
        {
            get => Model.DisplacementZ;
            set
            {
                if (Model.DisplacementZ != value)
                {
                    Model.DisplacementZ = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementZ);
                }
            }
        }

        /// <summary>
        /// String inequality is ordinal and case-sensitive, so changing only the letter case counts
        /// as an edit. DisplacementX is notified too, so a control showing the value with its unit
        /// refreshes.
        /// </summary>
        public string DisplacementXUnit
        {
            get => Model.DisplacementXUnit;
            set
            {
                if (Model.DisplacementXUnit != value)
                {
                    Model.DisplacementXUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementXUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementX);
                    RaisePropertyChanged(() => DisplacementXUnit);
                }
            }
        }

        /// <summary>
        /// Same pattern as DisplacementXUnit, refreshing DisplacementY and its unit.
        /// </summary>
        public string DisplacementYUnit
        {
            get => Model.DisplacementYUnit;
            set
            {
                if (Model.DisplacementYUnit != value)
                {
                    Model.DisplacementYUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementYUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementY);
                    RaisePropertyChanged(() => DisplacementYUnit);
                }
            }
        }

        /// <summary>
        /// Same pattern as DisplacementXUnit, refreshing DisplacementZ and its unit.
        /// </summary>
        public string DisplacementZUnit
        {
            get => Model.DisplacementZUnit;
            set
            {
                if (Model.DisplacementZUnit != value)
                {
                    Model.DisplacementZUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementZUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => DisplacementZ);
                    RaisePropertyChanged(() => DisplacementZUnit);
                }
            }
        }

        /// <summary>
        /// A null value is ignored: the model keeps its function and no script is recorded.
        /// Function changes are scripted through BoundaryConditionFunctionSetCommand with a typed
        /// tuple instead of the generic edit command.
        /// </summary>
        public AmFunction Function1
        {
            get => Model.Function1;
            set
            {
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;

                    var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Function1);
                }
            }
        }

        /// <summary>
        /// Same null-ignoring pattern as Function1, for the second slot.
        /// </summary>
        public AmFunction Function2
        {
            get => Model.Function2;
            set
            {
                if (Model.Function2 != value && value != null)
                {
                    Model.Function2 = value;

                    var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Function2);
                }
            }
        }

        /// <summary>
        /// Same null-ignoring pattern as Function1, for the third slot.
        /// </summary>
        public AmFunction Function3
        {
            get => Model.Function3;
            set
            {
                if (Model.Function3 != value && value != null)
                {
                    Model.Function3 = value;

                    var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Function3);
                }
            }
        }

        /// <summary>
        /// Notifies all three function activation flags, so bindings on the other two slots refresh
        /// whenever one of them changes.
        /// </summary>
        public bool ActivateFunction1
        {
            get => Model.ActivateFunction1;
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivateFunction1, for the second slot.
        /// </summary>
        public bool ActivateFunction2
        {
            get => Model.ActivateFunction2;
            set
            {
                if (Model.ActivateFunction2 != value)
                {
                    Model.ActivateFunction2 = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivateFunction1, for the third slot.
        /// </summary>
        public bool ActivateFunction3
        {
            get => Model.ActivateFunction3;
            set
            {
                if (Model.ActivateFunction3 != value)
                {
                    Model.ActivateFunction3 = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Derived from the activation flag and not stored. The ActivateDisplacementX setter raises
        /// it, and Collapsed removes the editor from layout entirely.
        /// </summary>
        public Visibility DisplacementXVisibility => ActivateDisplacementX == true ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DisplacementYVisibility => ActivateDisplacementY == true ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DisplacementZVisibility => ActivateDisplacementZ == true ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The commands ignore their parameter; each opens the dialog for its fixed slot number.
        /// </summary>
        public ICommand Function1Command => _function1Command;

        public ICommand Function2Command => _function2Command;

        public ICommand Function3Command => _function3Command;

        #endregion

        #region Private Methods

        /// <summary>
        /// For each slot whose function is set, the candidates are DataCenter functions that have a
        /// different Id, the same horizontal quantity, a first horizontal value of at least zero,
        /// exactly one vertical series, and that series' quantity equal to the current function's.
        /// The &amp;&amp; chain tests Count == 1 before indexing VerticalSeries[0], so candidates
        /// without vertical series never reach the indexer. The current function's own
        /// VerticalSeries[0] is read unguarded. A slot with a null function keeps a null array.
        /// </summary>
        private void SetAvailableFunctions()
        {
            if (Function1 != null)
            {
                var functions = DataCenter.Instance.AmFunctions
                    .Where(f => f.Id != Function1.Id &&
                                f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                                f.HorizontalSeries.Values[0] >= 0 &&
                                f.VerticalSeries.Count == 1 &&
                                f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity
                    )
                    .ToList();
                // The filter excluded the current function by Id, so inserting it at index 0 keeps
                // it in the list exactly once and first. Example: with A current, B matching and C
                // having two vertical series, the result is [A, B].
                functions.Insert(0, Function1);
                AvailableFunctions1 = functions.ToArray();
            }

            if (Function2 != null)
            {
                var functions = DataCenter.Instance.AmFunctions
                    .Where(f => f.Id != Function2.Id &&
                                f.HorizontalSeries.Quantity == Function2.HorizontalSeries.Quantity &&
                                f.HorizontalSeries.Values[0] >= 0 &&
                                f.VerticalSeries.Count == 1 &&
                                f.VerticalSeries[0].Quantity == Function2.VerticalSeries[0].Quantity
                    )
                    .ToList();
                // As for slot 1: the current Function2 becomes element 0 of its own candidate
                // list.
                functions.Insert(0, Function2);
                AvailableFunctions2 = functions.ToArray();
            }

            if (Function3 != null)
            {
                var functions = DataCenter.Instance.AmFunctions
                    .Where(f => f.Id != Function3.Id &&
                                f.HorizontalSeries.Quantity == Function3.HorizontalSeries.Quantity &&
                                f.HorizontalSeries.Values[0] >= 0 &&
                                f.VerticalSeries.Count == 1 &&
                                f.VerticalSeries[0].Quantity == Function3.VerticalSeries[0].Quantity
                    )
                    .ToList();
                // As for slot 1: the current Function3 becomes element 0 of its own candidate
                // list.
                functions.Insert(0, Function3);
                AvailableFunctions3 = functions.ToArray();
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Passes the slot's current function, the condition, slot number 1 and false to the shared
        /// dialog command; the command parameter is unused.
        /// </summary>
        private void Function1Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }

        /// <summary>
        /// Same as Function1Execute, for slot number 2.
        /// </summary>
        private void Function2Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function2, Model, 2, false));
        }

        /// <summary>
        /// Same as Function1Execute, for slot number 3.
        /// </summary>
        private void Function3Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function3, Model, 3, false));
        }

        #endregion

        #region Private Methods

        private void PrepareEnums()
        {
            // ToList makes a fixed list, so later changes to the localization source do not change
            // this property.
            CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized(AmConditionConstants.CoordinateSystemFilterGlobalOnly).ToList();

            // This is the only call site, so the candidate arrays reflect the functions in
            // DataCenter at construction time.
            SetAvailableFunctions();
        }

        #endregion
    }
}
