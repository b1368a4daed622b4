/*
 * Edits the autosave options (on or off, interval in minutes and seconds, snapshot count and
 * report sending) as a working copy that setupProperties loads from _settingsObject. ApplyChanges
 * writes them back between saveValues and writeScriptForChangedValues, then prunes old snapshots.
 * For project settings only, it also restarts or stops the timer through RestartOrStopAutoSave.
 */
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class ProjectAutoSaveUSViewModel : SharedSettingsAbstractViewModel
	{
		/// <summary>
		/// Loads the stored values at construction, so the page opens on the current settings.
		/// </summary>
		public ProjectAutoSaveUSViewModel( bool isUserPreferences )
			: base( isUserPreferences )
		{
			setupProperties();
		}

		#region public properties

		public bool AutoSaveEnabled
		{
			get => _autoSaveEnabled;
			set => SetProperty( ref _autoSaveEnabled, value, nameof( AutoSaveEnabled ) );
		}

		public int AutoSaveIntervalMinutes
		{
			get => _autoSaveIntervalMinutes;
			set => SetProperty( ref _autoSaveIntervalMinutes, value, nameof( AutoSaveIntervalMinutes ) );
		}

		public int AutoSaveIntervalSeconds
		{
			get => _autoSaveIntervalSeconds;
			set => SetProperty( ref _autoSaveIntervalSeconds, value, nameof( AutoSaveIntervalSeconds ) );
		}

		public int AutoSaveSnapshotsCount
		{
			get => _autoSaveSnapshotsCount;
			set => SetProperty( ref _autoSaveSnapshotsCount, value, nameof( AutoSaveSnapshotsCount ) );
		}

		public bool AutoSaveSendReport
		{
			get => _autoSaveSendReport;
			set => SetProperty( ref _autoSaveSendReport, value, nameof( AutoSaveSendReport ) );
		}

		#endregion public properties

		#region private members

		private bool _autoSaveEnabled;
		private int _autoSaveIntervalMinutes;
		private int _autoSaveIntervalSeconds;
		private int _autoSaveSnapshotsCount;
		private bool _autoSaveSendReport;
		#endregion private members

		#region protected methods

		protected override void setupProperties()
		{
			AutoSaveEnabled = _settingsObject.AutoSaveEnabled;
			AutoSaveIntervalMinutes = _settingsObject.AutoSaveIntervalMinutes;
			AutoSaveIntervalSeconds = _settingsObject.AutoSaveIntervalSeconds;
			AutoSaveSendReport = _settingsObject.AutoSaveSendReport;
			AutoSaveSnapshotsCount = _settingsObject.AutoSaveSnapshotsCount;
		}

		#endregion protected methods

		public override void ApplyChanges()
		{
			// These are plain strings, not nameof, so they must be kept equal to the property
			// names by hand or renaming a property silently breaks them.
			string[] changedProperties = { "AutoSaveEnabled", "AutoSaveSendReport", "AutoSaveIntervalMinutes", "AutoSaveIntervalSeconds", "AutoSaveSnapshotsCount" };
			saveValues( changedProperties, out object[] oldValues );
			_settingsObject.AutoSaveEnabled = AutoSaveEnabled;
			_settingsObject.AutoSaveSendReport = AutoSaveSendReport;
			_settingsObject.AutoSaveIntervalMinutes = AutoSaveIntervalMinutes;
			_settingsObject.AutoSaveIntervalSeconds = AutoSaveIntervalSeconds;
			_settingsObject.AutoSaveSnapshotsCount = AutoSaveSnapshotsCount;

			writeScriptForChangedValues( changedProperties, oldValues );

			// Runs for user preferences as well as project settings, after the new snapshot count
			// has been written.
			Settings.PreProject.Instance.DeleteOldAutoSaveSnapshots();

			// The timer follows the open project's settings; a preference takes effect in the next
			// new project.
			if( !IsUserPreferences )
			{
				RestartOrStopAutoSave();
			}
		}

		/// <summary>
		/// Autosave is restarted with the open project's interval when its Auto save is on, else
		/// stopped; this runs on every project settings apply, Open and New, even when nothing
		/// changed.
		/// </summary>
		public static void RestartOrStopAutoSave()
		{
			if( Settings.ProjectSettings.Instance.AutoSaveEnabled )
			{
				// Passes five callbacks, one each for the data center, the scenes, the T3d global
				// options, the window layout and the scripts.
				Settings.PreProject.Instance.RestartAutoSave( Data.Storage.DataCenter.Instance.Serialize, 
					UserInterface.PreWindowManager.Instance.SerializeScenes, 
					Data.T3d.T3dGlobalOptions.Instance.Serialize, 
					UserInterface.PreWindowManager.Instance.SaveLayout, 
					Data.Scripting.ScriptManager.Instance.Serialize);
			}
			else
			{
				Settings.PreProject.Instance.StopAutoSave();
			}
		}
	}
}
