/*
 * A text setting that checks its value for emptiness when required and against a maximum length,
 * reporting the result through IsValid and ErrorMessage.
 */
using System;

namespace AtenaStudio.Preprocessor.Settings
{
	public sealed class StringOption : SettingsOption<string>
	{
		/// <summary>
		/// Int32.MaxValue means no length limit unless a constructor sets one.
		/// </summary>
		private Int32 _maxLength = Int32.MaxValue;

		public StringOption(string defaultValue, string itemLabel, string itemHelp)
			: base(defaultValue, itemLabel, itemHelp)
		{
		}

		public StringOption(string defaultValue, bool disabled, string itemLabel, string itemHelp)
			: base(defaultValue, disabled, itemLabel, itemHelp)
		{
		}

		public StringOption(string defaultValue, int maxLength, string itemLabel, string itemHelp)
			: base(defaultValue, itemLabel, itemHelp)
		{
			_maxLength = maxLength;
		}

		public StringOption(string defaultValue, int maxLength, bool disabled, string itemLabel, string itemHelp)
			: base(defaultValue, disabled, itemLabel, itemHelp)
		{
			_maxLength = maxLength;
		}

		public StringOption(string defaultValue, bool isRequired, bool disabled, string itemLabel, string itemHelp)
			: base(defaultValue, disabled, itemLabel, itemHelp)
		{
			_isRequired = isRequired;
		}

		public StringOption(string defaultValue, bool isRequired, int maxLength, string itemLabel, string itemHelp)
			: base(defaultValue, itemLabel, itemHelp)
		{
			_isRequired = isRequired;
			_maxLength = maxLength;
		}

		public StringOption(string defaultValue, bool isRequired, int maxLength, bool disabled, string itemLabel, string itemHelp)
			: base(defaultValue, disabled, itemLabel, itemHelp)
		{
			_isRequired = isRequired;
			_maxLength = maxLength;
		}

		public override string Value
		{
			get
			{
				return _value;
			}
			set
			{
				// The new value is stored even when it fails validation; only IsValid and
				// ErrorMessage mark the failure. Validation runs only here, so a constructor
				// default stays marked valid until Value is assigned or SetDefault runs.
				SetProperty(ref _value, value);

				string errorMessage = null;
				// The required check comes first. With required and maxLength 8, "   " fails as
				// empty and "Beam_Model" (10 characters) fails on length, while null on an
				// optional option is valid.
				if (String.IsNullOrWhiteSpace(value) && _isRequired)
				{
					errorMessage = "Empty string is not allowed";
				}
				else if (value != null && value.Length > _maxLength)
				{
					errorMessage = String.Format("String length can be max. {0} characters", _maxLength);
				}

				// The message is stored before IsValid is set, so the ErrorMessage notification
				// raised by IsValid sees the new text.
				_errorMessage = errorMessage;
				IsValid = errorMessage == null;
			}
		}

		public override bool IsDefault
		{
			get
			{
				// String equality compares content ordinally, and two nulls count as default.
				return _value == _defaultValue;
			}
		}
	}
}
