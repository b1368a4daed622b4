/*
 * Exposes a humidity Dirichlet boundary condition for binding in the condition editor. Each
 * property setter writes to the model only when the value differs. It then turns the change into a
 * script through a command's ToScript and adds that script to ScriptManager's history before
 * raising change notification. The constructor fills the list of selectable functions and creates
 * the command that opens the function edit dialog.
 */
using System.Linq;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.ViewModel
{
	/// <summary>
	/// ViewModel краевого условия для задачи влагопереноса.
	/// </summary>
	public sealed class AmDirichletHumidityViewModel : AmConditionSubViewModel
	{
		#region Constructors

		public AmDirichletHumidityViewModel(AmDirichletHumidity humidity, AmConditionsViewModel parentViewModel)
			: base(humidity, parentViewModel)
		{
			// Reads Function1 through Model, so it relies on the condition passed to the base
			// constructor; when Function1 is null, AvailableFunctions1 is left null.
			SetAvailableFunctions();
			_function1Command = new RelayCommand(Function1Execute);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Модель краевого условия для задачи влагопереноса.
		/// </summary>
		public AmDirichletHumidity Model => Condition as AmDirichletHumidity;

		/// <summary>
		/// Доступные для выбора функции 1.
		/// </summary>
		public AmFunction[] AvailableFunctions1 { get; private set; }

		/// <summary>
		/// Значение условия.
		/// </summary>
		public double DirichletHumidity
		{
			get { return Model.DirichletHumidity; }
			set
			{
				if (Model.DirichletHumidity != value)
				{
					Model.DirichletHumidity = value;

					// The model is updated before the script is built, and the tuple records the
					// target condition, the property name and the new value.
					var script = BoundaryConditionEditCommand.Instance.ToScript(
						new System.Tuple<AmCondition, string, object>(Model, nameof(DirichletHumidity), value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => DirichletHumidity);
				}
			}
		}

		/// <summary>
		/// Единицы измерения значения условия.
		/// </summary>
		public string DirichletHumidityUnit
		{
			get { return Model.DirichletHumidityUnit; }
			set
			{
				if (Model.DirichletHumidityUnit != value)
				{
					Model.DirichletHumidityUnit = value;

					var script = BoundaryConditionEditCommand.Instance.ToScript(
						new System.Tuple<AmCondition, string, object>(Model, nameof(DirichletHumidityUnit), value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					// Changing the unit also raises DirichletHumidity, so bindings that show the
					// value alongside its unit refresh as well.
					RaisePropertyChanged(() => DirichletHumidity);
					RaisePropertyChanged(() => DirichletHumidityUnit);
				}
			}
		}

		/// <summary>
		/// Признак использования функции 1.
		/// </summary>
		public bool ActivateFunction1
		{
			get { return Model.ActivateFunction1; }
			set
			{
				if (Model.ActivateFunction1 != value)
				{
					Model.ActivateFunction1 = value;

					var script = BoundaryConditionEditCommand.Instance.ToScript(
						new System.Tuple<AmCondition, string, object>(Model, nameof(ActivateFunction1), value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => ActivateFunction1);
				}
			}
		}

		/// <summary>
		/// Функция1.
		/// </summary>
		public AmFunction Function1
		{
			get { return Model.Function1; }
			set
			{
				// A null value is ignored, so a binding cannot clear the function once one is set.
				if (Model.Function1 != value && value != null)
				{
					Model.Function1 = value;

					// Function assignments go through a separate command whose tuple is typed to
					// AmFunction instead of object.
					var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(
						new System.Tuple<AmCondition, string, AmFunction>(Model, nameof(Function1), value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => Function1);
				}
			}
		}

		#region Commands

		private readonly ICommand _function1Command;

		/// <summary>
		/// Команда вызова диалогового окна просмотра и редактирования функции 1.
		/// </summary>
		public ICommand Function1Command => _function1Command;

		#endregion Commands

		#endregion Properties

		#region Methods

		private void SetAvailableFunctions()
		{
			if (Function1 != null)
			{
				// Candidates exclude the current function by Id, must share its horizontal
				// quantity, must start at a non-negative horizontal value, and must have exactly
				// one vertical series whose quantity matches the current one.
				var items = DataCenter.Instance.AmFunctions
				.Where(f => f.Id != Function1.Id
					&& f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity
					&& f.HorizontalSeries.Values[0] >= 0
					&& f.VerticalSeries.Count == 1
					&& f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity)
					.ToList();
				// The current function goes at index 0, so the list always contains the selected
				// item and shows it first.
				items.Insert(0, Function1);
				AvailableFunctions1 = items.ToArray();
			}
		}

		private void Function1Execute(object param)
		{
			// Hands the current Function1 and its condition to the shared function edit dialog
			// command.
			FunctionEditDialogCommand.Instance.Execute(
				new System.Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
		}

		#endregion Methods
	}
}
