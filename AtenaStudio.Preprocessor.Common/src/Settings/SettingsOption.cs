/*
 * Base for one editable setting that keeps a current value, a default value and an enabled flag,
 * raising change notifications through ObservableObject. Subclasses decide what counts as default
 * and may validate Value by writing _errorMessage and then setting IsValid. SetDefault restores
 * both the value and the enabled state.
 */
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Settings
{
	public abstract class SettingsOption<T> : ObservableObject, ISettingsOption
	{
		protected T _defaultValue;
		protected bool _defaultIsEnabled = true;
		protected bool _isRequired = false;
		protected bool _isEnabled = true;
		protected bool _isValid = true;
		protected T _value;
		protected string _itemLabel;
		protected string _itemHelp;
		protected string _errorMessage;

		protected SettingsOption(T defaultValue, string itemLabel, string itemHelp)
		{
			_defaultValue = defaultValue;
			_value = defaultValue;
			_itemLabel = itemLabel;
			_itemHelp = itemHelp;
			// Copies the field's initial true, so an option starts enabled unless the other
			// constructor overrides it.
			_defaultIsEnabled = _isEnabled;
		}

		protected SettingsOption(T defaultValue, bool disabled, string itemLabel, string itemHelp)
			: this(defaultValue, itemLabel, itemHelp)
		{
			_isEnabled = !disabled;
			_defaultIsEnabled = !disabled;
		}

		public virtual T Value
		{
			get
			{
				return _value;
			}
			set
			{
				SetProperty(ref _value, value);
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				SetProperty(ref _isEnabled, value);
			}
		}
		
		public string ItemLabel
		{
			get
			{
				return _itemLabel;
			}
			set
			{
				SetProperty(ref _itemLabel, value);
			}
		}
		
		public string ItemHelp
		{
			get
			{
				return _itemHelp;
			}
			set
			{
				SetProperty(ref _itemHelp, value);
			}
		}

		public bool IsValid
		{
			get
			{
				return _isValid;
			}
			protected set
			{
				SetProperty(ref _isValid, value);
				// ErrorMessage has no setter, so every validity change is also announced as an
				// ErrorMessage change so bindings re-read the text.
				RaisePropertyChanged("ErrorMessage", true);
			}
		}
		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
		}
		
		public virtual void SetDefault()
		{
			// Goes through the Value property, so any validation in a subclass's setter runs
			// again.
			this.Value = _defaultValue;
			this.IsEnabled = _defaultIsEnabled;
		}

		public abstract bool IsDefault { get; }

		/// <summary>
		/// Changes only the default; the current Value is kept.
		/// </summary>
		public void SetDefaultValue(T newValue)
		{
			SetProperty("DefaultValue", ref _defaultValue, newValue);
		}

	}
}
