/*
 * Wraps a Dirichlet temperature boundary condition so a view can bind to it. Each property setter
 * acts only when the value changes: it writes into the model, turns the edit into a script via an
 * edit command, appends that script to the shared script history, then raises change notification.
 * The list of other selectable functions is built once, in the constructor, from the shared
 * function store, so it reflects that store as it stood at creation. The command opens a function
 * edit dialog for the current function.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
  public sealed class AmDirichletTemperatureViewModel
    : AmConditionSubViewModel
  {

    #region Constructors

    /// <summary>
    /// Built once in the constructor and exposed through Function1Command.
    /// </summary>
    private RelayCommand _function1Command;
    
    public AmDirichletTemperatureViewModel(AmDirichletTemperature temperature, AmConditionsViewModel parentViewModel)
      : base(temperature, parentViewModel)
    {
      // Set functions
      this.SetAvailableFunctions();


      this._function1Command = new RelayCommand(this.Function1Execute);
    }

    #endregion


    #region Public members

    public AmDirichletTemperature Model
    {
      // Yields null if the base condition is of another type.
      get { return this.Condition as AmDirichletTemperature; }
    }



    public AmFunction[] AvailableFunctions1 { private set; get; }

    public double DirichletTemperature
    {
      get => Model.DirichletTemperature;
      set
      {
        if (Model.DirichletTemperature != value)
        {
          Model.DirichletTemperature = value;
          var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "DirichletTemperature",value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
          this.RaisePropertyChanged(() => DirichletTemperature);
        }
      }
    }
    public string DirichletTemperatureUnit
    {
      get => Model.DirichletTemperatureUnit;
      set
      {
        if (Model.DirichletTemperatureUnit != value)
        {
          Model.DirichletTemperatureUnit = value;
          var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "DirichletTemperatureUnit", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
          // The temperature is notified as well as the unit, so bindings showing the temperature
          // re-read it after a unit change.
          this.RaisePropertyChanged(() => DirichletTemperature);
          this.RaisePropertyChanged(() => DirichletTemperatureUnit);
        }
      }
    }

    public bool ActivateFunction1
    {
      get => Model.ActivateFunction1;
      set
      {
        if (Model.ActivateFunction1 != value)
        {
          Model.ActivateFunction1 = value;
          var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
          this.RaisePropertyChanged(() => ActivateFunction1);
        }
      }
    }

    public AmFunction Function1
    {
      get => Model.Function1;
      set
      {
        // A null selection is ignored, so the view cannot clear the function through this setter.
        if (Model.Function1 != value && value != null)
        {
          Model.Function1 = value;
          var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
          ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
          this.RaisePropertyChanged(() => Function1);
        }
      }
    }
    public ICommand Function1Command
    {
      get
      {
        return _function1Command;
      }
    }




    #endregion

    #region Private members

    private void SetAvailableFunctions()
    {
      // With no current function the list is never set and stays null.
      if (Function1 != null)
      {
        // A candidate must be a different function with the same horizontal quantity, a
        // non-negative first horizontal value, and exactly one vertical series whose quantity
        // matches the current function's first vertical series.
        var availableFunctions = DataCenter.Instance.AmFunctions.
          Where(f => f.Id != Function1.Id &&
                     f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                     f.HorizontalSeries.Values[0] >= 0 &&
                     f.VerticalSeries.Count == 1 &&
                     f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity
          ).
          ToList();
        // The current function goes first so the selector's list always contains the selected
        // item.
        availableFunctions.Insert(0, Function1);

        this.AvailableFunctions1 = availableFunctions.ToArray();
      }
    }
    private void Function1Execute(object param)
    {
      // The condition's own function is passed together with the model, 1 and false as the dialog
      // command's tuple argument.
      var tuple = new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false);
      FunctionEditDialogCommand.Instance.Execute(tuple);
    }
    #endregion

  }


}
