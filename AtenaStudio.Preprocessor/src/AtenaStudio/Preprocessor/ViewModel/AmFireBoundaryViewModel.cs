/*
 * Presents an AmFireBoundary condition for editing in the view. Every settable property writes
 * straight into the model, turns the edit into a script, appends it to ScriptManager's shared
 * history, and then raises change notifications for itself and any dependent properties. Function1
 * is recorded through BoundaryConditionFunctionSetCommand and all other properties through
 * BoundaryConditionEditCommand. The constructor builds the localized fire-type list and the
 * Function1 candidate list once, then creates the command that opens the function editor. The two
 * visibility properties are computed from the selected fire type, so the maximum-temperature input
 * and the user-curve input take turns being shown.
 */
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// AM fire boundary viewmodel class
    /// </summary>
    public sealed class AmFireBoundaryViewModel: AmConditionSubViewModel
    {
        #region Private Fields

        /// <summary>
        /// Backs Function1Command. It is assigned at the end of the constructor, so it is non-null
        /// once construction finishes.
        /// </summary>
        private RelayCommand _function1Command = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Inizializes the instance
        /// </summary>
        /// <param name="fireBoundary">model</param>
        /// <param name="parentViewModel">parentViewModel</param>
        public AmFireBoundaryViewModel(AmFireBoundary fireBoundary, AmConditionsViewModel parentViewModel)
            : base(fireBoundary, parentViewModel)
        {
            // Holds one localized item for each FireType value. It is built once and never
            // rebuilt.
            FireTypes = typeof(FireType).GetLocalized().ToList();
            // Runs only during construction. If the model has no Function1 at this point,
            // AvailableFunctions1 stays null, and choosing a function later does not rebuild it.
            SetAvailableFunctions();
            _function1Command = new RelayCommand(Function1Execute);
        }


        #endregion

        #region Model Properties

        /// <summary>
        /// Every property below reads through this cast. The as-cast returns null when Condition is
        /// not an AmFireBoundary, so those getters need Condition to be that type.
        /// </summary>
        public AmFireBoundary Model => Condition as AmFireBoundary;

        #endregion

        #region ViewModel Properties
        /// <summary>
        /// Collection of Functions
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// List of available fire types
        /// </summary>
        public List<LocalizedEnumItem> FireTypes { get; private set; }

        /// <summary>
        /// Selected fire type
        /// </summary>
        public FireType SelectedFireType
        {
            get
            {
                return Model.FireType;
            }
            set
            {
                // The guard keeps a re-set of the same value from adding a script entry or raising
                // notifications.
                if (Model.FireType != value)
                {
                    Model.FireType = value;

                    // The tuple carries the condition, the model property name and the new value.
                    // The script is built only after the model already holds that value.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.FireType), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Convection and TemperatureMax are re-announced so that bindings re-read them
                    // from the model after the type changes. Both visibilities are computed from
                    // SelectedFireType, so they must be refreshed too.
                    RaisePropertyChanged(() => SelectedFireType);
                    RaisePropertyChanged(() => Convection);
                    RaisePropertyChanged(() => TemperatureMax);
                    RaisePropertyChanged(() => MaxTemperatureVisibility);
                    RaisePropertyChanged(() => UserCurveVisibility);
                }
            }
        }

        /// <summary>
        /// Gets and sets Convection coef.
        /// </summary>
        public double Convection
        {
            get
            {
                return Model.Convection;
            }
            set
            {
                // This is an exact double comparison, so any difference, however small, is
                // recorded as an edit.
                if (Model.Convection != value)
                {
                    Model.Convection = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.Convection), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Convection);
                }
            }
        }


        /// <summary>
        /// Gets and sets Convection Unit
        /// </summary>
        public string ConvectionUnit
        {
            get
            {
                return Model.ConvectionUnit;
            }
            set
            {
                // String inequality compares values. Changing null to an empty string therefore
                // counts as an edit.
                if (Model.ConvectionUnit != value)
                {
                    Model.ConvectionUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ConvectionUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Convection is re-announced with its unit so that the view re-reads the value
                    // shown beside the new unit.
                    RaisePropertyChanged(() => Convection);
                    RaisePropertyChanged(() => ConvectionUnit);
                }
            }
        }

        /// <summary>
        /// Gets and sets Emissivity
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

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.Emissivity), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Emissivity);
                }
            }
        }
        /// <summary>
        /// Gets and sets Maximum TemperatureMax
        /// </summary>
        public double TemperatureMax
        {
            get
            {
                return Model.TemperatureMax;
            }
            set
            {
                // Same pattern as Convection: exact comparison, model write, script entry, then
                // notification.
                if (Model.TemperatureMax != value)
                {
                    Model.TemperatureMax = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.TemperatureMax), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => TemperatureMax);
                }
            }
        }


        /// <summary>
        /// Gets and sets Minimum TemperatureMin
        /// </summary>
        public double TemperatureMin
        {
            get
            {
                return Model.TemperatureMin;
            }
            set
            {
                if (Model.TemperatureMin != value)
                {
                    Model.TemperatureMin = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.TemperatureMin), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => TemperatureMin);
                }
            }
        }

        /// <summary>
        /// Gets and sets Temperature Unit
        /// </summary>
        public string TemperatureUnit
        {
            get
            {
                return Model.TemperatureUnit;
            }
            set
            {
                // This one unit is shared by the maximum and minimum temperatures.
                if (Model.TemperatureUnit != value)
                {
                    Model.TemperatureUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.TemperatureUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    
                    // Both temperatures are refreshed because both are displayed in this unit.
                    RaisePropertyChanged(() => TemperatureMax);
                    RaisePropertyChanged(() => TemperatureMin);
                    RaisePropertyChanged(() => TemperatureUnit);
                }
            }
        }


        /// <summary>
        /// Function1Command
        /// </summary>
        public ICommand Function1Command
        {
            get
            {
                return _function1Command;
            }
        }

        #region TemperatureSequence

        /// <summary>
        /// Function1
        /// </summary>
        public AmFunction Function1
        {
            get
            {
                return Model.Function1;
            }
            set
            {
                // A null value is ignored without notice, so Function1 cannot be cleared through
                // this property.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;

                    // This setter uses the function-set command with the literal name "Function1",
                    // not the generic edit command used by the other setters.
                    var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Function1);
                }
            }
        }

        /// <summary>
        /// Check if Max Temperature is visible
        /// </summary>
        public Visibility MaxTemperatureVisibility
        {
            get
            {
                // Exactly one of the maximum temperature input and the user curve is shown: the
                // curve only for FireType.UserCurve, the maximum otherwise.
                if (SelectedFireType != FireType.UserCurve)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Check if user curve is visible
        /// </summary>
        public Visibility UserCurveVisibility
        {
            // This is the inverse of MaxTemperatureVisibility: it is Visible only when
            // SelectedFireType is FireType.UserCurve.
            get
            {
                if (SelectedFireType != FireType.UserCurve)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the list of available functions
        /// </summary>
        private void SetAvailableFunctions()
        {
            // Without a current function there is no quantity to match against, so the list is
            // left unset.
            if (Function1 != null)
            {
                // The filter keeps a function only when all of these hold: its Id differs from
                // Function1's, its horizontal quantity matches, its first horizontal value is at
                // least 0, and it has exactly one vertical series whose quantity matches
                // Function1's first vertical series. Indexing Values[0] and VerticalSeries[0]
                // requires those series to be non-empty. For example, with Function1 Id 3 and
                // stored functions 3, 5 (matching) and 7 (two vertical series), items becomes [5].
                var items = DataCenter.Instance.AmFunctions
                .Where(f => f.Id != Function1.Id &&
                f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                f.HorizontalSeries.Values[0] >= 0 &&
                f.VerticalSeries.Count == 1 &&
                f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();

                // The current function is placed first, so the bound selection is always in the
                // list. It appears only once because the filter above excluded its Id; the example
                // result becomes [3, 5].
                items.Insert(0, Function1);
                AvailableFunctions1 = items.ToArray();
            }
        }
        
        /// <summary>
        /// Execution method for function edit command.
        /// </summary>
        /// <param name="param">user defined parameter</param>
        private void Function1Execute(object param)
        {
            // Sends the current function and this condition, together with the fixed values 1 and
            // false, to the shared dialog command. Function1 may be null here when the model has
            // none.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }
        #endregion
    }
}
