/*
 * Loads application-wide defaults from the settings object chosen by the base class into bindable
 * fields, lets the settings window edit them, and writes them back only in ApplyChanges.
 * setupProperties assigns every stored value through its property setter, so the setters' side
 * effects also run while loading: the analysis type rebuilds the unit list and resets the units,
 * and a language change shows the restart notice. The constructor fills the choice lists before
 * loading, because the bound selections need them. It then hides the notice that loading may have
 * shown.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using System;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Settings page for application-wide defaults: start mode, language, analysis type, units and
    /// project location.
    /// </summary>
    public class ApplicationGeneralUSViewModel : SharedSettingsAbstractViewModel
    {
        public ApplicationGeneralUSViewModel( bool isUserPreferences )
			: base( isUserPreferences )
		{
            // Showing the recent projects at start is not offered: nothing carries it out.
            AvailableStartModes = HelperFunctions.GetValuesOfEnum<ApplicationStartMode>( ApplicationStartMode.ShowRecentProjects );
            // The analysis types passed here are left out of the offered choices, in the same way
            // as the start mode above.
            AvailableAnalysisTypes = HelperFunctions.GetValuesOfEnum<AnalysisType>( AnalysisType.GCode, AnalysisType.CalculixFractureMechanics, AnalysisType.BlockFall );
            AvailableSpaceTypes = ActiveState.AvailableSpaceTypes;
            // English is the only language offered.
            AvailableLanguageTypes = new LanguageType[1] { LanguageType.English };

            setupProperties();
            // setupProperties has already rebuilt the unit list through the AnalysisType setter.
            // This call builds it again from the analysis type just loaded.
            updateAvailableUnitsBaseSystems();
            // The restart notice is hidden only after setupProperties, because loading the
            // language can raise it.
            NeedToRestartVisibility = Visibility.Collapsed;
        }

        #region public properties

        public ApplicationStartMode[] AvailableStartModes
		{
			get;
			private set;
		}

		public ApplicationStartMode StartMode
		{
			get => _startMode;
			set
			{
				SetProperty( ref _startMode, value, nameof( StartMode ) );

				// StartWithEmptyProject is derived from StartMode, so its change is announced
				// here.
				RaisePropertyChanged( nameof( StartWithEmptyProject ), true );
			}
		}

		public LanguageType LanguageType
		{
			get => _languageType;

			set
			{
                // The restart notice is shown only when the value actually changes.
                if( SetProperty( ref _languageType, value, nameof( LanguageType ) ) )
                {
                    NeedToRestartVisibility = Visibility.Visible;
                    // The explicit notification is needed because NeedToRestartVisibility is a
                    // plain auto-property whose setter raises nothing.
                    RaisePropertyChanged( () => NeedToRestartVisibility );
                }
            }
		}

		public LanguageType[] AvailableLanguageTypes
		{
			get;
            private set;
		}

        /// <summary>
        /// Assigning this property does not notify the view by itself. Any code that changes it
        /// must also raise the change, as the LanguageType setter does.
        /// </summary>
        public Visibility NeedToRestartVisibility { get; private set; }

        public AnalysisType[] AvailableAnalysisTypes { get; private set; }

        public AnalysisType AnalysisType
        {
            get => _analysisType;

            set
            {
                // The return value of SetProperty is ignored, so the steps below run even when the
                // same analysis type is assigned again. The units are then still reset to that
                // type's default.
                SetProperty( ref _analysisType, value, nameof( AnalysisType ) );
                // The list is rebuilt before the default units are set, so the new default is
                // already among the available choices when the selection updates.
                updateAvailableUnitsBaseSystems();
                UnitsBaseSystem = UnitsConverter.GetDefaultUnitsBaseSystem( AnalysisType );
            }
        }

        public string[] AvailableUnitsBaseSystems { get; private set; }

        public string UnitsBaseSystem
        {
            get => _unitsBaseSystem;

            // Nothing checks the value against AvailableUnitsBaseSystems; a stored value is taken
            // as it is.
            set => SetProperty( ref _unitsBaseSystem, value, nameof( UnitsBaseSystem ) );
        }

        public SpaceType[] AvailableSpaceTypes { get; private set; }

        public SpaceType SpaceType
        {
            get => _spaceType;

            set => SetProperty( ref _spaceType, value, nameof( SpaceType ) );
        }

        public string ProjectName
        {
            get => _projectName;

            set => SetProperty( ref _projectName, value, nameof( ProjectName ) );
        }

        public string ProjectDirectoryPath
        {
            get => _projectDirectoryPath;

            set => SetProperty( ref _projectDirectoryPath, value, nameof( ProjectDirectoryPath ) );
        }

        /// <summary>
        /// This is true only for DefaultEmptyProject and has no setter of its own. It depends on
        /// the StartMode setter to announce its changes.
        /// </summary>
        public bool StartWithEmptyProject => StartMode == ApplicationStartMode.DefaultEmptyProject;

        public bool SaveScriptHistory
        {
            get => _saveScriptHistory;
            set => SetProperty( ref _saveScriptHistory, value, nameof( SaveScriptHistory ) );
        }

        #endregion public properties

        #region private members

        private void updateAvailableUnitsBaseSystems()
        {
            // A new array is assigned each time. Because this auto-property's setter raises
            // nothing, the next line announces the change.
            AvailableUnitsBaseSystems = UnitsConverter.GetAvailableUnitsBaseSystems( AnalysisType ).ToArray();
            RaisePropertyChanged( nameof( AvailableUnitsBaseSystems ), true );
        }

        /// <summary>
        /// These fields hold the edited values only. The settings object stays untouched until
        /// ApplyChanges copies them back, so values that are never applied are lost when
        /// setupProperties reloads.
        /// </summary>
        private ApplicationStartMode _startMode;
		private LanguageType _languageType;
        private AnalysisType _analysisType;
        private string _unitsBaseSystem;
        private SpaceType _spaceType;
        private string _projectName;
        private string _projectDirectoryPath;
        private bool _saveScriptHistory;

        #endregion private members

        /// <summary>
        /// No values are captured before writing and nothing is recorded in the script history,
        /// unlike the other pages.
        /// </summary>
        public override void ApplyChanges()
		{
			_settingsObject.ApplicationStartMode = StartMode;
			_settingsObject.LanguageType = LanguageType;
            _settingsObject.AnalysisType = AnalysisType;
            _settingsObject.SpaceType = SpaceType;
			// The units are written as they were edited, after the analysis type. No default is
			// applied here.
			_settingsObject.UnitsBaseSystem = UnitsBaseSystem;
			_settingsObject.ProjectName = ProjectName;
			_settingsObject.ProjectDirectoryPath = ProjectDirectoryPath;
			_settingsObject.SaveScriptHistory = SaveScriptHistory;
		}

		protected override void setupProperties()
		{
			// AnalysisType must load before UnitsBaseSystem, because its setter resets the units
			// to the default.
			StartMode = _settingsObject.ApplicationStartMode;
			LanguageType = _settingsObject.LanguageType;
            AnalysisType = _settingsObject.AnalysisType;
            SpaceType = _settingsObject.SpaceType;
            UnitsBaseSystem = _settingsObject.UnitsBaseSystem;
            ProjectName = _settingsObject.ProjectName;
            ProjectDirectoryPath = _settingsObject.ProjectDirectoryPath;
            SaveScriptHistory = _settingsObject.SaveScriptHistory;
		}
	}
}
