/*
 * Backs the new-project dialog. It prefills analysis type, space type, units system and folder
 * from the open project's settings or, when there are none, from user preferences. It then
 * proposes a project name not yet used by a .pre file in that folder. Changing the analysis type
 * rebuilds the list of units systems, resets the units to that type's default and recolours the
 * dialog gradient. On OK, createPaths makes sure the folder exists and that the user accepts
 * overwriting an existing file; only then are the chosen values written into
 * ProjectSettings.Instance and saved through ProjectSaveCommand.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class NewPreProjectViewModel : PreDialogViewModel, ITextBoxController
    {
        /// <summary>
        /// Raised when the user declines to overwrite an existing project, so the view can select
        /// the name for retyping.
        /// </summary>
        public event SelectAllEventHandler SelectAllTextInTextBox;
        /// <summary>
        /// Raised after each assignment of AnalysisType, once the units list, colours and default
        /// units have been updated.
        /// </summary>
        public event System.Action AnalysisTypeChanged;

        private Color _dialogTopColor;
        private Color _dialogBottomColor;

        private Brush _backgroundBrush;
        private AnalysisType _analysisType;
        string _unitsBaseSystem;
        private SpaceType _spaceType;
        string _projectName;
        string _projectDirectoryPath;

        public NewPreProjectViewModel()
        {
            // The allowed choices are copied once, when the dialog is created.
            AvailableAnalysisTypes = ActiveState.AvailableAnalysisTypes.ToArray();
            AvailableSpaceTypes = ActiveState.AvailableSpaceTypes.ToArray();

            BrowseForLocationCommand = new RelayCommand(browseForLocationExecute);

            // The AnalysisType assignment inside this call already builds the units list and
            // colours before the two calls below run.
            setupProperties();

            updateAvailableUnitsBaseSystems();
            updateDialogColor();
        }

        #region Colors Properties and Brushes

        public Brush BackgroundBrush
        {
            get
            {
                return _backgroundBrush;
            }
            set
            {
                if (_backgroundBrush != value)
                {
                    _backgroundBrush = value;
                    RaisePropertyChanged(nameof(this.BackgroundBrush));
                }
            }
        }

        #endregion
        #region Analysis Type Properties

        public AnalysisType[] AvailableAnalysisTypes { get; private set; }
        public AnalysisType AnalysisType
        {
            get
            {
                return _analysisType;
            }
            set
            {
                // The follow-up steps run on every assignment, even when the value is unchanged,
                // so assigning AnalysisType always replaces UnitsBaseSystem with the default for
                // that type.
                SetProperty(ref _analysisType, value);

                // The units list is rebuilt before the default is chosen, so both describe the
                // same analysis type.
                updateAvailableUnitsBaseSystems();

                updateDialogColor();
                UnitsBaseSystem = UnitsConverter.GetDefaultUnitsBaseSystem(AnalysisType);
                AnalysisTypeChanged?.Invoke();
            }
        }

        #endregion
        #region Units Base System Properties

        public string[] AvailableUnitsBaseSystems { get; private set; }
        public string UnitsBaseSystem
        {
            get
            {
                return _unitsBaseSystem;
            }
            set
            {
                SetProperty(ref _unitsBaseSystem, value);
            }
        }

        #endregion
        #region Space Type Properties

        public SpaceType[] AvailableSpaceTypes { get; private set; }
        public SpaceType SpaceType
        {
            get
            {
                return _spaceType;
            }
            set
            {

                SetProperty(ref _spaceType, value);
            }
        }

        #endregion
        #region Project Name Properties       

        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                SetProperty(ref _projectName, value);
            }
        }
        
        #endregion
        #region Project Directory Path Properties

        public string ProjectDirectoryPath
        {
            get
            {
                return _projectDirectoryPath;
            }
            set
            {
                SetProperty(ref _projectDirectoryPath, value);
            }
        }

        #endregion
        #region Command Properties

        public RelayCommand BrowseForLocationCommand { get; private set; }

        #endregion

        // PRIVATE METHODS

        void updateAvailableUnitsBaseSystems()
        {
            AvailableUnitsBaseSystems = AtenaStudio.Preprocessor.Common.UnitsConverter.GetAvailableUnitsBaseSystems(AnalysisType).ToArray();
            RaisePropertyChanged(nameof(AvailableUnitsBaseSystems));
        }

        void browseForLocationExecute(object param)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ProjectDirectoryPath = dialog.SelectedPath;
            }
        }

        void setupProperties()
        {
            if (ProjectSettings.Instance != null)
            {
                // AnalysisType is assigned before UnitsBaseSystem because its setter resets the
                // units to a default; the stored units assigned next replace that default.
                AnalysisType = ProjectSettings.Instance.AnalysisType;
                SpaceType = ProjectSettings.Instance.SpaceType;
                UnitsBaseSystem = ProjectSettings.Instance.UnitsBaseSystem;
                ProjectDirectoryPath = ProjectSettings.Instance.ProjectDirectoryPath;
            }
            else
            {
                AnalysisType = UserPreferences.Instance.AnalysisType;
                SpaceType = UserPreferences.Instance.SpaceType;
                UnitsBaseSystem = UserPreferences.Instance.UnitsBaseSystem;
                ProjectDirectoryPath = UserPreferences.Instance.ProjectDirectoryPath;
            }
            // The name comes from user preferences even when a project is open.
            ProjectName = UserPreferences.Instance.ProjectName;

            // Set a suitable name                     
            try
            {
                // The name is adjusted only when one is set and the folder already exists.
                // GetSuitableName receives the base names of the folder's files whose names end in
                // .pre, matched case-sensitively.
                if (ProjectName != null && Directory.Exists(ProjectDirectoryPath))
                {
                    var files = Directory.GetFiles(ProjectDirectoryPath);
                    ProjectName = NamesHelper.GetSuitableName(ProjectName, (files.Where(f => f.EndsWith(".pre")).Select(f => Path.GetFileNameWithoutExtension(f))));
                }
            }
            catch (System.Exception ex)
            {
                // The {0} slot is filled with a newline twice, leaving a blank line between the
                // heading and the exception message.
                MessageBoxStd.Error(string.Format("An exception occured during getting files from a project folder:{0}{0}{1}", "\n", ex.Message), MessageBoxButton.OK);
            }
        }

        protected override void OKExecute()
        {
            OnOKExecute();
        }

        protected override bool OKCanExecute
        {
            get
            {
                // OK is enabled only when the name has some non-whitespace character; the folder
                // is checked later, in createPaths.
                return (!string.IsNullOrWhiteSpace(_projectName));
            }
        }

        public void OnOKExecute()
        {
            string projectFilename = ""; // full filename without directory path
            // Settings are changed and saved only after createPaths succeeds, and only then does
            // base.OKExecute close the dialog.
            if (createPaths(out projectFilename))
            {
                createProjectStorage(projectFilename);

                base.OKExecute();
            }
        }

        bool createPaths(out string validFilenameWithExtension)
        {
            validFilenameWithExtension = string.Empty;

            string filename = ProjectName;

            // create project folder
            if (!Directory.Exists(ProjectDirectoryPath))
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders; any failure shows
                    // an error box and aborts.
                    Directory.CreateDirectory(ProjectDirectoryPath);
                }
                catch (System.Exception)
                {
                    MessageBoxStd.ShowBox(MessageType.Error, "Can't create directory", string.Format("Invalid directory path{0}\"{1}\"", System.Environment.NewLine, ProjectDirectoryPath), MessageBoxButton.OK);
                    return false;
                }
            }

            // check if filename is valid                        
            validFilenameWithExtension = filename + ".pre";

            // For ProjectName Beam, the file checked is Beam.pre in the chosen folder; if it
            // exists, the user must confirm the overwrite.
            if (File.Exists(Path.Combine(ProjectDirectoryPath, validFilenameWithExtension)))
            {
                var msgResult = MessageBoxStd.ShowBox(MessageType.Warning, "Project already exists!", "Project with this name already exists!\nRecent project will be overwritten.\n\nPress [OK] to proceed.", MessageBoxButton.OKCancel);
                // Any answer other than OK keeps the dialog open and asks the view to select the
                // name text.
                if (msgResult != MessageBoxResult.OK)
                {
                    // Select all text in text box to let user re-enter the new name
                    SelectAllTextInTextBox.Invoke(this);

                    return false;
                }
            }

            return true;
        }

        void createProjectStorage(string projectFilename)
        {
            var projectPath = Path.Combine(ProjectDirectoryPath, projectFilename);

            // set project parameters
            ProjectSettings.Instance.ProjectName = ProjectName;
            // The dialog's values replace those in the shared ProjectSettings instance before the
            // save command runs.
            ProjectSettings.Instance.ProjectDirectoryPath = ProjectDirectoryPath;

            ProjectSettings.Instance.AnalysisType = AnalysisType;
            ProjectSettings.Instance.SpaceType = SpaceType;
            ProjectSettings.Instance.UnitsBaseSystem = UnitsBaseSystem;
            // MUST NOT use save as
            ProjectSaveCommand.Instance.Execute(null);
        }        

        void updateBackgroundBrush()
        {
            // The 90-degree angle runs the gradient vertically, from the top colour to the bottom
            // colour.
            BackgroundBrush = new LinearGradientBrush(this._dialogTopColor, this._dialogBottomColor, 90);
        }

        private void updateDialogColor()
        {
            // Both colours come from the module mapped from the current analysis type, and the
            // brush is rebuilt at once so the bound background changes with it.
            _dialogTopColor = HelperFunctions.GetDialogTopColorFromProjectType(AnalysisTypeToAtenaModule(AnalysisType));
            _dialogBottomColor = HelperFunctions.GetDialogBottomColorFromProjectType(AnalysisTypeToAtenaModule(AnalysisType));
            updateBackgroundBrush();
        }

        /// <summary>
        /// The switch reads the AnalysisType property rather than the parameter; analysis types not
        /// listed get the static colours.
        /// </summary>
        private AtenaModule AnalysisTypeToAtenaModule(AnalysisType analysisType)
        {
            switch (AnalysisType)
            {
                case AnalysisType.Static:   return AtenaModule.Statics;
                case AnalysisType.Dynamic: return AtenaModule.Dynamics;
                case AnalysisType.Transport: return AtenaModule.Transport;
                case AnalysisType.Creep: return AtenaModule.Creep;
                default: return AtenaModule.Statics;
            }
        }
    }
}
