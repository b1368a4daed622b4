/*
 * Edits project-wide settings: analysis type, units system, space type, name, directory and script
 * history saving. Choosing an analysis type rebuilds the list of units systems it allows and
 * resets the units system to that type's default. For that reason setupProperties must load the
 * type before the stored units system. ApplyChanges writes the values to _settingsObject, swaps
 * the main window icon when the analysis type changed, and scripts changes to four of the values.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;

using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ProjectGeneralUSViewModel : SharedSettingsAbstractViewModel
    {
        public ProjectGeneralUSViewModel( bool isUserPreferences )
            : base( isUserPreferences )
        {
            // The types without a units system are kept out of the choices offered here; the
            // licence checks the one chosen.
            AvailableAnalysisTypes = HelperFunctions.GetValuesOfEnum<AnalysisType>( AnalysisType.GCode, AnalysisType.CalculixFractureMechanics, AnalysisType.BlockFall );
            // The space type choices come from ActiveState rather than from the whole enum.
            AvailableSpaceTypes = ActiveState.AvailableSpaceTypes;

            setupProperties();
            // Runs again after setupProperties, which has already triggered it through the
            // AnalysisType setter.
            updateAvailableUnitsBaseSystems();
        }

        #region public properties

        public AnalysisType[] AvailableAnalysisTypes { get; private set; }

        public AnalysisType AnalysisType
        {
            get => _analysisType;

            set
            {
                // The refresh and the reset below run even when SetProperty reports no change, so
                // assigning the same type again still replaces the units system with the type's
                // default.
                SetProperty( ref _analysisType, value, nameof( AnalysisType ) );
                updateAvailableUnitsBaseSystems();
                UnitsBaseSystem = UnitsConverter.GetDefaultUnitsBaseSystem( AnalysisType );
            }
        }

        /// <summary>
        /// The setter raises no notification; updateAvailableUnitsBaseSystems raises it by hand
        /// after replacing the array.
        /// </summary>
        public string[] AvailableUnitsBaseSystems { get; private set; }

        public string UnitsBaseSystem
        {
            get => _unitsBaseSystem;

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

        public bool SaveScriptHistory
        {
            get => _saveScriptHistory;

            set => SetProperty( ref _saveScriptHistory, value, nameof( SaveScriptHistory ) );
        }

        #endregion public properties

        #region private members

        private void updateAvailableUnitsBaseSystems()
        {
            AvailableUnitsBaseSystems = UnitsConverter.GetAvailableUnitsBaseSystems( AnalysisType ).ToArray();
            RaisePropertyChanged( nameof( AvailableUnitsBaseSystems ), true );
        }

        private AnalysisType _analysisType;
        private string _unitsBaseSystem;
        private SpaceType _spaceType;
        private string _projectName;
        private string _projectDirectoryPath;
        private bool _saveScriptHistory;

        #endregion private members

        public override void ApplyChanges()
        {
            string[] changedProperties = { nameof( AnalysisType ), nameof( SpaceType ), nameof( UnitsBaseSystem ), nameof( SaveScriptHistory ) };
            saveValues( changedProperties, out object[] oldValues );

            // Read before the write below so the comparison can tell whether the icon needs
            // changing.
            AnalysisType oldAnalysisType = _settingsObject.AnalysisType;
            _settingsObject.AnalysisType = AnalysisType;
            _settingsObject.SpaceType = SpaceType;
            _settingsObject.UnitsBaseSystem = UnitsBaseSystem;
            _settingsObject.ProjectName = ProjectName;
            _settingsObject.ProjectDirectoryPath = ProjectDirectoryPath;
            _settingsObject.SaveScriptHistory = SaveScriptHistory;

            if (oldAnalysisType != _settingsObject.AnalysisType)
                Application.Current.MainWindow.Icon = AnalysisTypeToImageSourceConverter.Instance.Convert( AnalysisType, typeof( ImageSource ), null, Thread.CurrentThread.CurrentUICulture ) as ImageSource;

            writeScriptForChangedValues( changedProperties, oldValues );
        }

        protected override void setupProperties()
        {
            // This must stay ahead of UnitsBaseSystem: the AnalysisType setter overwrites the
            // units system with the type's default, and the later assignment puts the stored value
            // back.
            AnalysisType = _settingsObject.AnalysisType;
            SpaceType = _settingsObject.SpaceType;
            UnitsBaseSystem = _settingsObject.UnitsBaseSystem;
            ProjectName = _settingsObject.ProjectName;
            ProjectDirectoryPath = _settingsObject.ProjectDirectoryPath;
            SaveScriptHistory = _settingsObject.SaveScriptHistory;
        }
    }
}
