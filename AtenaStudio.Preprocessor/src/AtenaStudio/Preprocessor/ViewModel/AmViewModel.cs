using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;
using System.ComponentModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public abstract class AmViewModel : PreDialogViewModel
	{
		#region Constructors

		protected AmViewModel(bool editMode)
		{
			EditMode = editMode;
			// Subscribes to its own change notifications so that every property change triggers
			// validation of that property.
			this.PropertyChanged += OnPropertyChanged;
		}

		#endregion Constructors

		#region Properties

		#region Common

		/// <summary>
		/// Заголовок окна свойств.
		/// </summary>
		public string DialogTitle { get; protected set; }

		/// <summary>
		/// Формат строки (для формирования строкового представления числа).
		/// </summary>
		public string StringFormat => ProjectSettings.Instance.ViewValuesFormat;

		/// <summary>
		/// Признак режима работы диалогового окна.
		/// true – редактирование существующего объекта
		/// false – создание нового объекта
		/// </summary>
		public bool EditMode { get; protected set; }

		/// <summary>
		/// Признак корректности заполнения всех полей (параметров) на диалоговом окне.
		/// </summary>
		public bool IsValid => !HasTrueErrors;

		/// <summary>
		/// Модель диалогового окна.
		/// </summary>
		public AmObject Model { get; protected set; }

		#endregion Common

		#endregion Properties

		#region Methods

		protected bool ValidateName<T>(string value, PreprocessorCollection<T> collection)
			where T : IProjectEntity, ISerializableObject, ICreateClone<T>
		{
			return ValidateName(value, collection, Model);
		}

		/// <inheritdoc />
		public override bool Validate(string propertyName, object propertyValue = null)
		{
			// The model is published as the validated object only for the duration of the base
			// validation, then cleared so that no rule sees a stale object.
			ActiveState.ValidatedObject = Model;
			bool result = base.Validate(propertyName, propertyValue);
			ActiveState.ValidatedObject = null;
			return result;
		}

		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// No rules defined means there is nothing to validate.
			if (_rules == null)
			{
				return;
			}

			// Changes of HasErrors are skipped, since validation itself raises it and would
			// otherwise re-enter this handler.
			if (e.PropertyName == nameof(HasErrors))
			{
				return;
			}

			Validate(e.PropertyName);
		}

		#endregion Methods
	}
}
