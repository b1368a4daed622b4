/*
 * Base view model for one analytic-model condition. It takes its validation rules from the
 * condition and revalidates a property whenever that property changes. Each error is mirrored into
 * the parent view model's PropertyErrors dictionary, keyed by property name. While a validation
 * runs, ActiveState.ValidatedObject points at the condition, and it is set back to null
 * afterwards.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel {
  public abstract class AmConditionSubViewModel : ValidatedObject {
    protected AmConditionsViewModel _parentViewModel;
    private AmCondition _condition;

    public AmConditionSubViewModel(AmCondition condition, AmConditionsViewModel parentViewModel) {
      _condition = condition;
      _parentViewModel = parentViewModel;
      // The handler is attached before SetRules and ValidateAll, so every later property change is
      // validated by name.
      this.PropertyChanged += this.OnPropertyChanged;
      this.SetRules();
      this.ValidateAll();
    }

    public AmCondition Condition => _condition;

    public string StringFormat => ProjectSettings.Instance.ViewValuesFormat;

    public Visibility SpaceTypeVisibility =>
        PreProject.Instance.SpaceType != SpaceType.Atena3D ? Visibility.Collapsed : Visibility.Visible;

    public virtual bool CanAssignToGeometry => true;
    protected virtual void SetupAvailableFunctions(int order) { }
    protected void UpdateAvailableFunctions(int order) {
      // Function{order} is raised both before and after the list is rebuilt. For order 2 the
      // sequence is Function2, AvailableFunctions2, Function2.
      RaisePropertyChanged($"Function{order}", true);
      this.SetupAvailableFunctions(order);
      RaisePropertyChanged($"AvailableFunctions{order}", true);
      RaisePropertyChanged($"Function{order}", true);
    }

    protected override void SetRules() { _rules = _condition.Rules; }
    protected virtual void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Changes to HasErrors are not revalidated.
      if (e.PropertyName == "HasErrors") {
        return;
      }

      Validate(e.PropertyName);
    }

    public override bool Validate(string propertyName, object propertyValue = null) {
      ActiveState.ValidatedObject = this.Condition;
      var result = base.Validate(propertyName, propertyValue);
      ActiveState.ValidatedObject = null;
      return result;
    }
    protected override void ReportError(string errorMessage, [CallerMemberName] string propertyName = null) {
      base.ReportError(errorMessage, propertyName);
      // Any earlier messages for this property are replaced by a one-item list, so the parent
      // keeps only the latest error.
      _parentViewModel.PropertyErrors[propertyName] = new List<string>(new[] {errorMessage});
    }

    protected override void ClearErrors([CallerMemberName] string propertyName = null) {
      base.ClearErrors(propertyName);

      // The list is emptied in place and its key stays. Properties with no entry are ignored.
      if (_parentViewModel.PropertyErrors.ContainsKey(propertyName)) {
        _parentViewModel.PropertyErrors[propertyName].Clear();
      }
    }

    public override void ClearAllErrors() {
      base.ClearAllErrors();

      if (_parentViewModel.PropertyErrors.Count > 0) {
        _parentViewModel.PropertyErrors.Clear();
      }
    }
  }
}
