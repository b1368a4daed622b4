/*
 * Serves as the base for settings pages that edit either user preferences or the project settings;
 * the constructor flag picks which singleton they act on. Subclasses supply setupProperties to
 * load values and ApplyChanges to store them. Every property change except HasErrors runs Validate
 * for that property. saveValues and writeScriptForChangedValues are used as a pair around an
 * apply: the first snapshots the named properties through reflection, and the second records a
 * ProjectEditCommand script line for each property that differs afterwards. Both do nothing for
 * user preferences.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public abstract class SharedSettingsAbstractViewModel : ValidatedObject
	{
		/// <summary>
		/// The shared UserPreferences or ProjectSettings singleton; every page built with the same
		/// flag writes into the same object.
		/// </summary>
		protected SharedSettingsObject _settingsObject;

		public abstract void ApplyChanges();

		protected abstract void setupProperties();

		public SharedSettingsAbstractViewModel(bool isUserPreferences) {
			IsUserPreferences = isUserPreferences;

			if (isUserPreferences)
				_settingsObject = UserPreferences.Instance;
			else
				_settingsObject = ProjectSettings.Instance;

			// Starts false; the hosting dialog reads it to decide on rebuilding RBOs and resets it
			// afterwards.
			NeedToUpdateRBOs = false;

			PropertyChanged += OnPropertyChanged;
		}

		public bool NeedToUpdateRBOs { get; set; }

		public bool IsUserPreferences { get; private set; }

		public Visibility UserPreferencesVisibility {
			get {
				if (!IsUserPreferences)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// HasErrors is skipped so it is never validated as a property; every other
			// notification is.
			if (e.PropertyName == "HasErrors")
				return;

			Validate(e.PropertyName, null);
		}

		/// <summary>
		/// Each name must be a public property of the settings object's runtime type; otherwise
		/// GetProperty returns null and the GetValue call throws. User preferences yield a null
		/// array.
		/// </summary>
		protected void saveValues(string[] propertyNames, out object[] savedValues) {
			if (IsUserPreferences) {
				savedValues = null;
				return;
			}

			savedValues = new object[propertyNames.Length];
			for (int i = 0; i < propertyNames.Length; i++) {
				var propertyName = propertyNames[i];
				var value = _settingsObject.GetType().GetProperty(propertyName).GetValue(_settingsObject);
				savedValues[i] = value;
			}
		}

		/// <summary>
		/// savedValues must come from saveValues with the same names in the same order, since index
		/// i pairs name i with snapshot i.
		/// </summary>
		protected void writeScriptForChangedValues(string[] propertyNames, object[] savedValues) {
			if (IsUserPreferences)
				return;

			for (int i = 0; i < propertyNames.Length; i++) {
				var propertyName = propertyNames[i];
				var savedValue = savedValues[i];
				var currentValue = _settingsObject.GetType().GetProperty(propertyName).GetValue(_settingsObject);

				// specific case for list of strings         
				if (savedValue is List<string> && currentValue is List<string>) {
					var currentValueList = currentValue as List<string>;
					var savedValueList = savedValue as List<string>;
					// String lists differ if their counts differ or any element differs at the
					// same index; for example, [a, b] against [a, c] differs at index 1.
					bool isDifferent = currentValueList.Count != savedValueList.Count;
					if (!isDifferent)
						for (int j = 0; j < currentValueList.Count; j++)
							if (currentValueList[j] != savedValueList[j]) {
								isDifferent = true;
								break;
							}

					if (isDifferent) {
						string str = ProjectEditCommand.Instance.ToScript(
							new Tuple<string, List<string>>(propertyName, currentValueList));
						ScriptManager.Instance.ScriptHistory.AddScript(str, true, true);
					}
				}
				else if (savedValue.ToString() != currentValue.ToString()) {
					string str = ProjectEditCommand.Instance.ToScript(
						new Tuple<string, object>(propertyName, currentValue));
					ScriptManager.Instance.ScriptHistory.AddScript(str, true, true);
				}
			}
		}
	}
}
