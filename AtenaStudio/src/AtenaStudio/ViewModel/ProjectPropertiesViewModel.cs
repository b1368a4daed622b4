/*
 * Runs the project properties dialog. The constructor copies the project's type, name and four
 * protocol file names into private fields. The user edits those copies through bound properties
 * and the four browse commands. OKExecute writes them back to the Project only when
 * StateHasChanged finds a difference and no analysis is running or interrupted. Changing the
 * selected project type recolors the dialog: updateDialogColor sets the top and bottom colors,
 * then rebuilds the gradient brush from them. Each file property also re-raises its warning
 * visibility, which shows an icon when a non-empty name fails the same-directory check against the
 * project location.
 */
using RennoVex;
using AtenaStudio.Utils;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Media;
using AtenaStudio.ViewModel;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Within this class the Project is written only in OKExecute. Until then every edit lives in
    /// the fields below, and StateHasChanged compares those fields against the Project.
    /// </summary>
    public class ProjectPropertiesViewModel : DialogViewModel
    {
        /// <summary>
        /// The project being edited. The constructor, Location, ProjectGuid, the browse handlers
        /// and StateHasChanged read it, and OKExecute writes it.
        /// </summary>
        Project project;

        AtenaModule selectedProjectType;
        string projectName;
        string inputFile;
        string outputFile;
        string messageFile;
        string errorFile;

        string dialogTitle;

        RelayCommand browseForInputFileCommand;
        RelayCommand browseForOutputFileCommand;
        RelayCommand browseForMessageFileCommand;
        RelayCommand browseForErrorFileCommand;

        /// <summary>
        /// Set to Collapsed in the constructor; nothing else in this class changes it.
        /// </summary>
        Visibility guidVisibility;

        Color dialogTopColor;
        Color dialogBottomColor;
        Brush backgroundBrush;

        public ProjectPropertiesViewModel(Project project)
        {
            this.project = project;

            // All four browse commands share one CanExecute, so they are enabled and disabled
            // together whenever an analysis is running or interrupted.
            this.browseForInputFileCommand = new RelayCommand(this.browseForInputFileExecute, this.browseForProtocolFileCanExecute);
            this.browseForOutputFileCommand = new RelayCommand(this.browseForOutputFileExecute, this.browseForProtocolFileCanExecute);
            this.browseForMessageFileCommand = new RelayCommand(this.browseForMessageFileExecute, this.browseForProtocolFileCanExecute);
            this.browseForErrorFileCommand = new RelayCommand(this.browseForErrorFileExecute, this.browseForProtocolFileCanExecute);

            this.AvailableProjectTypes = HelperFunctions.GetValuesOfEnum<AtenaModule>();
            // Assigned through the setter, which only recolors when the value differs from the
            // field's default; that is why updateDialogColor is called again at the end of the
            // constructor.
            this.SelectedProjectType = project.ProjectType;
            // The setter stores a sanitized file name. The title below and StateHasChanged
            // therefore see the sanitized text, and if sanitizing alters the project's name,
            // StateHasChanged reports a change straight away.
            this.ProjectName = project.Name;
            this.InputFile = project.InpFileName;
            this.OutputFile = project.OutFileName;
            this.MessageFile = project.LogFileName;
            this.ErrorFile = project.ErrFileName;

            this.GuidVisibility = Visibility.Collapsed;

            // Built from the sanitized name: a name "Beam" gives "Beam properties", while an empty
            // or whitespace-only name gives "Project properties".
            this.DialogTitle = string.IsNullOrWhiteSpace(this.ProjectName) ? "Project properties" : this.ProjectName + " properties";

            // Guarantees the colors and brush are set even when the project type equals the enum's
            // default value and the setter above skipped recoloring.
            updateDialogColor();
        }

        /// <summary>
        /// updateBackgroundBrush always assigns a new brush instance, so the reference comparison
        /// in the setter always sees a change and always raises the notification.
        /// </summary>
        public Brush BackgroundBrush
        {
            get
            {
                return this.backgroundBrush;
            }
            set
            {
                if (this.backgroundBrush != value)
                {
                    this.backgroundBrush = value;
                    this.OnPropertyChanged("BackgroundBrush");
                }
            }
        }

        /// <summary>
        /// Set only from updateDialogColor here. Color compares by value, so reassigning the same
        /// color raises no notification.
        /// </summary>
        public Color DialogTopColor
        {
            get
            {
                return this.dialogTopColor;
            }
            set
            {
                if (dialogTopColor != value)
                {
                    dialogTopColor = value;
                    this.OnPropertyChanged("DialogTopColor");
                }
            }
        }

        public Color DialogBottomColor
        {
            get
            {
                return this.dialogBottomColor;
            }
            set
            {
                if (dialogBottomColor != value)
                {
                    dialogBottomColor = value;
                    this.OnPropertyChanged("DialogBottomColor");
                }
            }
        }

        public string DialogTitle
        {
            get
            {
                return this.dialogTitle;
            }
            set
            {
                if (this.dialogTitle != value)
                {
                    this.dialogTitle = value;
                    this.OnPropertyChanged("DialogTitle");
                }
            }
        }

        /// <summary>
        /// Gets the list of all available project types to select from.
        /// </summary>
        public AtenaModule[] AvailableProjectTypes { get; private set; }

        /// <summary>
        /// Gets or sets the seelcted project type of the project for the
        /// current analysis.
        /// </summary>
        public AtenaModule SelectedProjectType
        {
            get { return this.selectedProjectType; }
            // Recolors before notifying, so a listener to SelectedProjectType already sees the new
            // colors and brush.
            set
            {
                if (this.selectedProjectType != value)
                {
                    this.selectedProjectType = value;
                    updateDialogColor();
                    this.OnPropertyChanged("SelectedProjectType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the input filename for the current analysis project.
        /// </summary>
        public string InputFile
        {
            get
            {
                return this.inputFile;
            }
            // Also raises the warning visibility, because that property is computed from this
            // value and has no setter that could notify on its own.
            set
            {
                if (this.inputFile != value)
                {
                    this.inputFile = value;
                    this.OnPropertyChanged("InputFile");
                    this.OnPropertyChanged(() => this.InputFileWarningVisibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets the output filename for the current analysis project.
        /// </summary>
        public string OutputFile
        {
            get
            {
                return this.outputFile;
            }
            // Same pattern as InputFile: every change makes the output warning icon re-evaluate.
            set
            {
                if (this.outputFile != value)
                {
                    this.outputFile = value;
                    this.OnPropertyChanged("OutputFile");
                    this.OnPropertyChanged(() => this.OutputFileWarningVisibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets the message filename for the current analysis project.
        /// </summary>
        public string MessageFile
        {
            get
            {
                return this.messageFile;
            }
            // Same pattern as InputFile, for the message file warning icon.
            set
            {
                if (this.messageFile != value)
                {
                    this.messageFile = value;
                    this.OnPropertyChanged("MessageFile");
                    this.OnPropertyChanged(() => this.MessageFileWarningVisibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets the error filename for the current analysis project.
        /// </summary>
        public string ErrorFile
        {
            get
            {
                return this.errorFile;
            }
            // Same pattern as InputFile, for the error file warning icon.
            set
            {
                if (this.errorFile != value)
                {
                    this.errorFile = value;
                    this.OnPropertyChanged("ErrorFile");
                    this.OnPropertyChanged(() => this.ErrorFileWarningVisibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets the project name for the current analysis project.
        /// This is cannot be an empty string or a string containing any
        /// OS file system relevant keywords for file names.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return this.projectName;
            }
            // The comparison is against the stored sanitized value, and the incoming value passes
            // through MakeValidFileName before it is stored.
            set
            {
                if (this.projectName != value)
                {
                    this.projectName = HelperFunctions.MakeValidFileName(value);
                    this.OnPropertyChanged("ProjectName");
                }
            }
        }

        /// <summary>
        /// Gets the path to the project's location.
        /// </summary>
        public string Location
        {
            // Read live from the project, so it reflects the project's current directory rather
            // than a copy taken at construction.
            get { return this.project.ProjectDirectory; }
        }

        /// <summary>
        /// Gets the guid of the project.
        /// </summary>
        public Guid ProjectGuid
        {
            get { return this.project.Guid; }
        }

        /// <summary>
        /// This command opens an open file dialog to let the user chose
        /// a .inp file, which is the protocol input file.
        /// </summary>
        public ICommand BrowseForInputFileCommand { get { return this.browseForInputFileCommand; } }

        /// <summary>
        /// This command opens an open file dialog to let the user chose
        /// a .out file, which is the protocol output file.
        /// </summary>
        public ICommand BrowseForOutputFileCommand { get { return this.browseForOutputFileCommand; } }

        /// <summary>
        /// This command opens an open file dialog to let the user chose
        /// a .log file, which is the protocol message file.
        /// </summary>
        public ICommand BrowseForMessageFileCommand { get { return this.browseForMessageFileCommand; } }

        /// <summary>
        /// This command opens an open file dialog to let the user chose
        /// a .err file, which is the protocol error file.
        /// </summary>
        public ICommand BrowseForErrorFileCommand { get { return this.browseForErrorFileCommand; } }

        /// <summary>
        /// Gets whether the project type has changed.
        /// </summary>
        public bool ProjectTypeChanged { get; private set; }

        /// <summary>
        /// Gets or sets the visibility of the GUID textbox.
        /// </summary>
        public Visibility GuidVisibility
        {
            get
            {
                return this.guidVisibility;
            }
            set
            {
                if (this.guidVisibility != value)
                {
                    this.guidVisibility = value;
                    this.OnPropertyChanged("GuidVisibility");
                }
            }
        }

        /// <summary>
        /// Gets the visibility of the input file warning icon.
        /// </summary>
        public Visibility InputFileWarningVisibility
        {
            get
            {
                // Hidden rather than Collapsed keeps the icon's layout space, so the row does not
                // shift when a warning appears. An empty name never shows a warning.
                if (!this.isFileOK(this.InputFile))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Gets the visibility of the output file warning icon.
        /// </summary>
        public Visibility OutputFileWarningVisibility
        {
            get
            {

                if (!this.isFileOK(this.OutputFile))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Gets the visibility of the message file warning icon.
        /// </summary>
        public Visibility MessageFileWarningVisibility
        {
            get
            {
                if (!this.isFileOK(this.MessageFile))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Gets the visibility of the error file warning icon.
        /// </summary>
        public Visibility ErrorFileWarningVisibility
        {
            get
            {
                if (!this.isFileOK(this.ErrorFile))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Order matters: updateBackgroundBrush builds the gradient from both colors, so it must
        /// run after both have been set.
        /// </summary>
        private void updateDialogColor()
        {
            this.DialogTopColor = ProjectTypeColors.GetDialogTopColorFromProjectType(this.SelectedProjectType);
            this.DialogBottomColor = ProjectTypeColors.GetDialogBottomColorFromProjectType(this.SelectedProjectType);
            updateBackgroundBrush();
        }

        private void updateBackgroundBrush()
        {
            // A 90 degree angle gives a vertical gradient, running from the top color down to the
            // bottom color.
            this.BackgroundBrush = new LinearGradientBrush(this.DialogTopColor, this.DialogBottomColor, 90.0f);
        }

        /// <summary>
        /// An empty or whitespace-only name counts as acceptable. Any other name is judged by
        /// HelperFunctions.CheckIfFileIsInSameDirectory against the project location.
        /// </summary>
        private bool isFileOK(string filename)
        {
            return string.IsNullOrWhiteSpace(filename) ? true : HelperFunctions.CheckIfFileIsInSameDirectory(filename, this.Location);
        }

        private bool browseForProtocolFileCanExecute(object param)
        {
            // Browsing is disabled under the same condition that makes OKExecute skip the
            // write-back.
            return !this.ProjectCanNotBeModified;
        }

        /// <summary>
        /// Gets whether the project can not be modified (e.g., analysis is
        /// currently running or paused after an interrupt).
        /// </summary>
        public bool ProjectCanNotBeModified
        {
            get
            {
                // With no current analysis this is false, so the project counts as modifiable.
                return Analysis.Current != null && (Analysis.Current.ExecutionState == ExecutionState.Running || Analysis.Current.ExecutionState == ExecutionState.Interrupted) ? true : false;
            }
        }

        /// <summary>
        /// Opens a file dialog filtered to the input extension, starting in the project directory
        /// when it exists. A file picked directly inside that directory is stored as a bare file
        /// name, and any other file is stored as its full path.
        /// </summary>
        private void browseForInputFileExecute(object param)
        {
            var openFileDialog = new OpenFileDialog();
            // {0} is replaced by the extension, so the first filter entry lists only that
            // extension and the second lists every file.
            openFileDialog.Filter = string.Format("Input file (*{0})|*{0}|All files (*.*)|*.*", Project.InputFileExtension);
            // When the directory does not exist, InitialDirectory is left unset and the dialog
            // picks its own starting folder.
            if (Directory.Exists(this.Location))
            {
                openFileDialog.InitialDirectory = this.Location;
            }
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no selection.
            if (openFileDialog.ShowDialog() == true)
            {
                // Exact, case-sensitive string match. For a project directory D, picking D\a.inp
                // stores "a.inp", while a file in any other folder, or a directory written with
                // different case, stores the full path.
                if (this.project.ProjectDirectory == Path.GetDirectoryName(openFileDialog.FileName))
                {
                    this.InputFile = Path.GetFileName(openFileDialog.FileName);
                }
                else
                {
                    this.InputFile = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Same flow as browseForInputFileExecute, using the output extension and assigning
        /// OutputFile.
        /// </summary>
        private void browseForOutputFileExecute(object param)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = string.Format("Input file (*{0})|*{0}|All files (*.*)|*.*", Project.OutputFileExtension);
            if (Directory.Exists(this.Location))
            {
                openFileDialog.InitialDirectory = this.Location;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                if (this.project.ProjectDirectory == Path.GetDirectoryName(openFileDialog.FileName))
                {
                    this.OutputFile = Path.GetFileName(openFileDialog.FileName);
                }
                else
                {
                    this.OutputFile = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Same flow as browseForInputFileExecute, using the message extension and assigning
        /// MessageFile.
        /// </summary>
        private void browseForMessageFileExecute(object param)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = string.Format("Input file (*{0})|*{0}|All files (*.*)|*.*", Project.MessageFileExtension);
            if (Directory.Exists(this.Location))
            {
                openFileDialog.InitialDirectory = this.Location;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                if (this.project.ProjectDirectory == Path.GetDirectoryName(openFileDialog.FileName))
                {
                    this.MessageFile = Path.GetFileName(openFileDialog.FileName);
                }
                else
                {
                    this.MessageFile = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Same flow as browseForInputFileExecute, using the error extension and assigning
        /// ErrorFile.
        /// </summary>
        private void browseForErrorFileExecute(object param)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = string.Format("Input file (*{0})|*{0}|All files (*.*)|*.*", Project.ErrorFileExtension);
            if (Directory.Exists(this.Location))
            {
                openFileDialog.InitialDirectory = this.Location;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                if (this.project.ProjectDirectory == Path.GetDirectoryName(openFileDialog.FileName))
                {
                    this.ErrorFile = Path.GetFileName(openFileDialog.FileName);
                }
                else
                {
                    this.ErrorFile = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Writes the staged values back only when something differs and no analysis is running or
        /// interrupted; otherwise the Project is left unchanged. The base OK handling runs in every
        /// case.
        /// </summary>
        protected override void OKExecute()
        {
            if (this.StateHasChanged() && !this.ProjectCanNotBeModified)
            {
                // Must be computed before the next line overwrites ProjectType, or it would always
                // be false.
                this.ProjectTypeChanged = this.project.ProjectType != this.SelectedProjectType;
                this.project.ProjectType = this.SelectedProjectType;
                this.project.Name = this.ProjectName;
                this.project.InpFileName = this.InputFile;
                this.project.OutFileName = this.OutputFile;
                this.project.LogFileName = this.MessageFile;
                this.project.ErrFileName = this.ErrorFile;
            }

            base.OKExecute();
        }

        /// <summary>
        /// Returns true at the first field that differs from the Project. Strings use value
        /// equality, so a null and an empty string count as different.
        /// </summary>
        protected override bool StateHasChanged()
        {
            if (this.project.ProjectType != this.SelectedProjectType)
            {
                return true;
            }

            if (this.project.Name != this.ProjectName)
            {
                return true;
            }

            if (this.project.InpFileName != this.InputFile)
            {
                return true;
            }

            if (this.project.OutFileName != this.OutputFile)
            {
                return true;
            }

            if (this.project.LogFileName != this.MessageFile)
            {
                return true;
            }

            if (this.project.ErrFileName != this.ErrorFile)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// OK is enabled only when the dialog has an OK button and at least one field differs. It
        /// does not check the analysis state; OKExecute does that.
        /// </summary>
        protected override bool OKCanExecute
        {
            get
            {
                return this.HasOKButton && this.StateHasChanged();
            }
        }

        protected override bool CancelCanExecute
        {
            get
            {
                return this.HasCancelButton;
            }
        }

    }
}
