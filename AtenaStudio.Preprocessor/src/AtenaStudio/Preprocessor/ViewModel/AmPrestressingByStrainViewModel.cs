/*
 * Lets the user edit an AmPrestressingByStrain condition: initial strain, its unit, direction, and
 * an optional function. Each setter changes the model only when the value differs, records the
 * change in the ScriptManager history, and raises notifications for itself and its dependent
 * properties. The choices offered for the function are built once at construction from the
 * DataCenter functions compatible with the current one. A command hands the current function to
 * the function edit dialog.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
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
    public sealed class AmPrestressingByStrainViewModel : AmConditionSubViewModel
    {
        private RelayCommand _function1Command;

        /// <summary>
        /// The base constructor must set Condition first, because SetAvailableFunctions reads
        /// Function1 through Model.
        /// </summary>
        public AmPrestressingByStrainViewModel(AmPrestressingByStrain strain, AmConditionsViewModel parentViewModel)
            : base(strain, parentViewModel)
        {
            AvailableDirection = typeof(StressStrainDirection).GetLocalized().ToList();
            SetAvailableFunctions();
            _function1Command = new RelayCommand(Function1Execute);
        }

        #region Public Properties
        public AmPrestressingByStrain Model
        {
            get { return Condition as AmPrestressingByStrain; }
        }

        public double InitialStrain
        {
            get { return Model.InitialStrain; }
            set
            {
                if (Model.InitialStrain != value)
                {
                    Model.InitialStrain = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStrain", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => InitialStrain);
                }
            }
        }

        public string InitialStrainUnit
        {
            get { return Model.InitialStrainUnit; }
            set
            {
                if (Model.InitialStrainUnit != value)
                {
                    Model.InitialStrainUnit = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStrainUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    // InitialStrain is re-raised together with its unit so the bound strain field
                    // rereads the model after the unit changes.
                    RaisePropertyChanged(() => InitialStrain);
                    RaisePropertyChanged(() => InitialStrainUnit);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableDirection { get; private set; }

        public StressStrainDirection SelectedDirection
        {
            get { return Model.Direction; }
            set
            {
                if (Model.Direction != value)
                {
                    Model.Direction = value;
                    // The script names the model property "Direction", not "SelectedDirection".
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "Direction", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => SelectedDirection);
                }
            }
        }

        /// <summary>
        /// Stays null when the model has no Function1 at construction, since SetAvailableFunctions
        /// then assigns nothing.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        public bool ActivateFunction1
        {
            get { return Model.ActivateFunction1; }
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => ActivateFunction1);
                    // Toggling the function also re-raises the strain value and its visibility,
                    // which is tied to this flag.
                    RaisePropertyChanged(() => InitialStrain);
                    RaisePropertyChanged(() => InitialStrainVisibility);
                }
            }
        }

        public AmFunction Function1
        {
            get { return Model.Function1; }
            set
            {
                // A null value is ignored, so the function cannot be cleared from here. Unlike the
                // other setters, this one scripts through BoundaryConditionFunctionSetCommand with
                // an AmFunction-typed tuple.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;
                    var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                    RaisePropertyChanged(() => Function1);
                }
            }
        }

        public ICommand Function1Command
        {
            get { return _function1Command; }
        }

        /// <summary>
        /// Visible only while ActivateFunction1 is true.
        /// </summary>
        public Visibility InitialStrainVisibility
        {
            get
            {
                if (Model.ActivateFunction1)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region Private Methods
        private void SetAvailableFunctions()
        {
            if (Function1 != null)
            {
                // A function qualifies if its Id differs from the current one and its horizontal
                // quantity matches. Its first horizontal value must be at least 0, and it must
                // have exactly one vertical series whose quantity matches the current function's
                // first vertical series. For example, a function starting at -1 on the horizontal
                // axis is left out.
                var functions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function1.Id &&
                    f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                    f.HorizontalSeries.Values[0] >= 0 &&
                    f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity)
                    .ToList();
                // The current function is placed first so the selection is always among the
                // choices.
                functions.Insert(0, Function1);
                AvailableFunctions1 = functions.ToArray();
            }
        }

        private void Function1Execute(object param)
        {
            // Passes the current function and this condition to the shared function edit dialog
            // command, along with the fixed values 1 and false.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }
        #endregion
    }
}
