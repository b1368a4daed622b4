using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
	/// <summary>
	/// Holds pending undo/redo options; unlike the printer view model, nothing is written to the
	/// settings object until ApplyChanges.
	/// </summary>
	public class UndoRedoGeneralUSViewModel : SharedSettingsAbstractViewModel
	{
		private bool _enabledUndoRedo;
		private int _undoRedoMaxCount;

		public UndoRedoGeneralUSViewModel(bool isUserPreferences) : base(isUserPreferences) {
			setupProperties();
		}

		public bool EnabledUndoRedo {
			get { return _enabledUndoRedo; }
			set {
				if (_enabledUndoRedo != value) {
					_enabledUndoRedo = value;
					RaisePropertyChanged(() => EnabledUndoRedo);
				}
			}
		}

		public int UndoRedoMaxCount {
			get { return _undoRedoMaxCount; }
			set {
				if (_undoRedoMaxCount != value) {
					_undoRedoMaxCount = value;
					RaisePropertyChanged(() => UndoRedoMaxCount);
				}
			}
		}

		protected override void setupProperties() {
			EnabledUndoRedo = _settingsObject.EnabledUndoRedo;
			UndoRedoMaxCount = _settingsObject.UndoRedoMaxItemsCount;
		}

		/// <summary>
		/// Old values are snapshotted first so only the properties that actually changed are
		/// written to the script afterwards.
		/// </summary>
		public override void ApplyChanges() {
			// These names must match SharedSettingsObject property names exactly, because they are
			// read back through reflection.
			var propertyNames = new[] { "EnabledUndoRedo", "UndoRedoMaxItemsCount" };
			saveValues(propertyNames, out var savedValues);

			if (_settingsObject.EnabledUndoRedo != EnabledUndoRedo) {
				_settingsObject.EnabledUndoRedo = EnabledUndoRedo;

				// clear UR Stacks if this is not user preference
				if (IsUserPreferences == false && _settingsObject.EnabledUndoRedo == false)
					Commands.UndoRedo.Instance.ClearAll();
			}

			if (_settingsObject.UndoRedoMaxItemsCount != UndoRedoMaxCount) {
				_settingsObject.UndoRedoMaxItemsCount = UndoRedoMaxCount;

				// resize UR Stacks if this is not user preference
				if (IsUserPreferences == false && UndoRedoMaxCount > 0)
					Commands.UndoRedo.Instance.ResizeUndoRedoStacks(UndoRedoMaxCount);
			}

			// add "script" for changed values (note: if this is user preferences, nothing will 
			// be added to script history) 
			writeScriptForChangedValues(propertyNames, savedValues);
		}
	}
}
