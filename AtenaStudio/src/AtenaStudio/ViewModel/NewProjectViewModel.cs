/*
 * Backs the new-project dialog: it gathers project type, name, location and an optional input
 * file, and writes a project file when OK is confirmed. Changing the type recolours the dialog
 * through updateDialogColor, which sets both gradient colours and rebuilds the background brush.
 * Changes to the input file or the location re-evaluate the warning shown when the input file is
 * not accepted for that location. On OK, OnOKExecute checks the input file, createPaths makes sure
 * the directory exists and confirms any overwrite, and createProjectStorage fills and saves the
 * Project. Only after that does the base OK handling run.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;

namespace AtenaStudio.ViewModel
{
    public class NewProjectViewModel : DialogViewModel, ITextBoxController
    {
        private AtenaModule selectedProjectType;
        private String projectName;
        private String inputFile;
        private String location;
        private String dialogTitle;
        /// <summary>
        /// When set, these flags disable the location and input-file browse commands, and their
        /// handlers return without opening a dialog.
        /// </summary>
        private Boolean canNotChangeProjectDirectory;
        private Boolean canNotChangeInpFile;
        private RelayCommand browseForInputFileCommand;
        private RelayCommand browseForLocationCommand;
        private Boolean createDirectoryForProject;
        private Color dialogTopColor;
        private Color dialogBottomColor;
        private Brush backgroundBrush;

        public NewProjectViewModel()
        {
            DialogTitle = "New project";
            CanNotChangeProjectDirectory = false;

            AvailableProjectTypes = HelperFunctions.GetValuesOfEnum<AtenaModule>();
            SelectedProjectType = AtenaModule.Statics;
            Location = Project.GetProjectsDefaultLocation();
            ProjectName = "MyProject";
            CreateDirectoryForProject = true;

            browseForInputFileCommand = new RelayCommand(browseForInputFileExecute, browseForInputFileCanExecute);
            browseForLocationCommand = new RelayCommand(browseForLocationExecute, browseForLocationCanExecute);
            
            // The type setter recolours only on a change, so if Statics equals the field's default
            // value no colour would have been set; this explicit call covers that case.
            updateDialogColor();
        }

        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set 
            {
                // Brushes are compared by reference, so assigning any new brush object raises the
                // change even if it looks the same.
                if (!ReferenceEquals(backgroundBrush, value))
                {
                    backgroundBrush = value;
                    OnPropertyChanged("BackgroundBrush");
                }
            }
        }

        public Color DialogTopColor
        {
            get { return dialogTopColor; }
            set
            {
                if (dialogTopColor != value)
                {
                    dialogTopColor = value;
                    OnPropertyChanged("DialogTopColor");
                }
            }
        }
        public Color DialogBottomColor
        {
            get { return dialogBottomColor; }
            set
            {
                if (dialogBottomColor != value)
                {
                    dialogBottomColor = value;
                    OnPropertyChanged("DialogBottomColor");
                }
            }
        }

        public String DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                if (dialogTitle != value)
                {
                    dialogTitle = value;
                    OnPropertyChanged("DialogTitle");
                }
            }
        }

        public Boolean CanNotChangeProjectDirectory
        {
            get { return canNotChangeProjectDirectory; }
            set
            {
                if (canNotChangeProjectDirectory != value)
                {
                    canNotChangeProjectDirectory = value;
                    OnPropertyChanged("CanNotChangeProjectDirectory");
                }
            }
        }

        public Boolean CanNotChangeInpFile
        {
            get { return canNotChangeInpFile; }
            set
            {
                if (canNotChangeInpFile != value)
                {
                    canNotChangeInpFile = value;
                    OnPropertyChanged("CanNotChangeInpFile");
                }
            }
        }

        public AtenaModule[] AvailableProjectTypes
        {
            get;
            private set;
        }

        public AtenaModule SelectedProjectType
        {
            get { return selectedProjectType; }
            set
            {
                if (selectedProjectType != value)
                {
                    selectedProjectType = value;

                    updateDialogColor();

                    OnPropertyChanged("SelectedProjectType");
                }
            }
        }

        public String InputFile
        {
            get { return inputFile; }
            set
            {
                if (inputFile != value)
                {
                    inputFile = value;
                    OnPropertyChanged("InputFile");
                    // The warning depends on both InputFile and Location, so either setter raises
                    // a change for it.
                    OnPropertyChanged(() => InputFileWarningVisibility);
                }
            }
        }

        public String Location
        {
            get { return location; }
            set
            {
                if (location != value)
                {
                    location = value;
                    OnPropertyChanged("Location");
                    OnPropertyChanged(() => InputFileWarningVisibility);                    
                }
            }
        }

        public String ProjectName
        {
            get { return projectName; }
            set
            {
                if (projectName != value)
                {
                    // The stored value is the sanitized name, while the check compares the raw
                    // input. Setting the same raw text again therefore re-runs the sanitizer and
                    // raises the event again whenever the raw and sanitized forms differ.
                    projectName = HelperFunctions.MakeValidFileName(value);
                    OnPropertyChanged("ProjectName");                    
                }
            }
        }

        public Boolean CreateDirectoryForProject
        {
            get { return createDirectoryForProject; }
            set
            {
                if (createDirectoryForProject != value)
                {
                    createDirectoryForProject = value;
                    OnPropertyChanged("CreateDirectoryForProject");
                }
            }
        }

        public ICommand BrowseForInputFileCommand
        {
            get { return browseForInputFileCommand; }
        }

        public ICommand BrowseForLocationCommand
        {
            get { return browseForLocationCommand; }
        }

        /// <summary>
        /// This may be assigned before OK. createProjectStorage fills this instance, or creates one
        /// when it is null, and the caller can read it afterwards.
        /// </summary>
        public Project Project
        {
            get;
            set;
        }

        public Visibility InputFileWarningVisibility
        {
            get
            {
                // Visible when an input file is given that the helper does not accept for the
                // current location; Hidden when no input file is given.
                if (isInpFileOK() == false)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        protected override void OKExecute()
        {
            OnOKExecute();
        }
        /// <summary>
        /// Only the name gates OK; the location and the input file are checked later in OnOKExecute
        /// and createPaths.
        /// </summary>
        protected override Boolean OKCanExecute
        {
            get
            {
                if (String.IsNullOrWhiteSpace(projectName))
                {
                    return false;
                }

                return true;
            }
        }

        private void updateBackgroundBrush()
        {
            // The 90 degree angle runs the gradient from DialogTopColor at the top to
            // DialogBottomColor at the bottom.
            BackgroundBrush = new LinearGradientBrush(DialogTopColor, DialogBottomColor, 90);
        }
        private Boolean isInpFileOK()
        {
            return String.IsNullOrWhiteSpace(InputFile) || HelperFunctions.CheckIfFileIsInSameDirectory(InputFile, Location);
        }
        private void browseForInputFileExecute(Object param)
        {
            // Repeats the CanExecute check, so no dialog opens if the command is invoked without
            // consulting CanExecute.
            if (CanNotChangeInpFile)
            {
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = String.Format("Input file (*{0})|*{0}|All files (*.*)|*.*", Project.InputFileExtension);

            // The dialog starts in the project location only when that directory already exists;
            // otherwise the system default is used.
            if (System.IO.Directory.Exists(Location))
            {
                dialog.InitialDirectory = Location;
            }

            // ShowDialog returns a nullable Boolean, so only an explicit true, meaning a file was
            // chosen, updates InputFile.
            if (dialog.ShowDialog() == true)
            {
                InputFile = dialog.FileName;
            }
        }
        private Boolean browseForInputFileCanExecute(Object param)
        {
            return !CanNotChangeInpFile;
        }
        private void browseForLocationExecute(Object param)
        {
            if (CanNotChangeProjectDirectory)
            {
                return;
            }

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Location = dialog.SelectedPath;
            }
        }
        private Boolean browseForLocationCanExecute(Object param)
        {
            return !CanNotChangeProjectDirectory;
        }

        private void createProjectStorage(String projectFilename)
        {
            // projectFilename already carries the extension added in createPaths.
            String projectPath = System.IO.Path.Combine(Location, projectFilename);

            if (Project == null)
            {
                Project = new Project();
            }

            Project.Name = ProjectName;
            Project.ProjectType = SelectedProjectType;

            // An input file inside the location is stored by name only, and any other value is
            // stored as given. Example: location C:\P and input C:\P\a.inp give a.inp. The test is
            // exact string equality, so a location of C:\P\ with a trailing separator does not
            // match and the full path is kept.
            if (System.IO.Path.IsPathRooted(inputFile) && System.IO.Path.GetDirectoryName(inputFile) == Location)
            {
                Project.InpFileName = System.IO.Path.GetFileName(inputFile);
            }
            else
            {
                Project.InpFileName = inputFile;
            }

            Project.SetupProtocolFiles();
            Project.SaveToFile(projectPath);

            return;
        }
        private Boolean createPaths(out String validFilenameWithExtension)
        {
            // The out value stays empty when directory creation fails. After that it holds the
            // file name, even when false is returned on a declined overwrite.
            validFilenameWithExtension = String.Empty;
            String validProjectName = ProjectName;

            // Creating project directory if not available.
            if (System.IO.Directory.Exists(Location) == false)
            {
                try
                {
                    // CreateDirectory also creates missing parent folders; any failure is reported
                    // and aborts with false.
                    System.IO.Directory.CreateDirectory(Location);
                }
                catch (Exception)
                {
                    WindowManager.ReportMessage("Invalid directory path" + Environment.NewLine + "\"" + Location + "\"", "Can't create directory",
                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return false;
                }
            }

            // ProjectName was already passed through MakeValidFileName by its setter, so it is
            // used directly; the file name is that name plus the project file extension.
            validFilenameWithExtension = validProjectName + Project.ProjectFileExtension;

            // If project file exists, show user the warning that he will overwrite existing project.            
            if (System.IO.File.Exists(System.IO.Path.Combine(Location, validFilenameWithExtension)) == true)
            {
                // if user's choice is cancel do nothing, return same dialog box.
                if (MessageBoxResult.OK != WindowManager.ReportMessage("Project with this name already exists!" +
                    "\nRecent project will be overwritten.\n\nPress [OK] to proceed.",
                    "Project already exists!", MessageBoxButton.OKCancel, MessageBoxImage.Information, MessageBoxResult.OK))
                {
                    // Declining the overwrite raises SelectAllTextInTextBox so a subscriber can
                    // select the name for editing. Returning false keeps the dialog open with
                    // nothing written.
                    SelectAllTextInTextBox(this);
                    return false;
                }
            }

            return true;
        }
        private void updateDialogColor()
        {
            DialogTopColor = ProjectTypeColors.GetDialogTopColorFromProjectType(SelectedProjectType);
            DialogBottomColor = ProjectTypeColors.GetDialogBottomColorFromProjectType(SelectedProjectType);

            updateBackgroundBrush();
        }

        public void OnOKExecute()
        {
            // A non-empty input path that does not exist only asks for confirmation: OK continues
            // with the missing file, and Cancel returns to the dialog.
            if (String.IsNullOrEmpty(InputFile) == false && System.IO.File.Exists(InputFile) == false)
            {
                if (MessageBoxResult.OK != WindowManager.ReportMessage("The input file you have specified does not exist.\n\n" +
                    "Press [OK] to continue, press [Cancel] to change input file path.", "This input file does not exist.", MessageBoxButton.OKCancel,
                    MessageBoxImage.Information, MessageBoxResult.OK))
                {
                    return;
                }
            }

            string projectFilename = string.Empty;

            // Storage is written only when createPaths succeeds, and base.OKExecute runs only
            // after the file is saved. If saving throws, the base OK handling is skipped.
            if (createPaths(out projectFilename))
            {
                createProjectStorage(projectFilename);
                base.OKExecute();
            }
        }

        public event SelectAllEventHandler SelectAllTextInTextBox;
    }
}
