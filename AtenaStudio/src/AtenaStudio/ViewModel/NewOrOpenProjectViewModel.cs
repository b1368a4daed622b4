using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Defines an object which prompts the user what to do when files are dragged on the window.
    /// </summary>
    public class NewOrOpenProjectViewModel : DialogViewModel
    {
        private string inputFile;
        private FileInfo selectedProjectFile;
        private bool createProjectFromInpIsChecked;
        private bool openProjectIsChecked;
        private AtenaModule module;
        private string defaultDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewOrOpenProjectViewModel"/> class.
        /// </summary>
        /// <param name="inputFile">
        /// Full path to the selected input file.
        /// </param>
        /// <param name="projectFiles">
        /// Project file names.
        /// </param>
        /// <param name="module">
        /// The selected module.
        /// </param>
        /// <param name="defaultDirectory">
        /// The directory where new project will be created and saved,
        /// in case it was not possible to do that next to the input file.
        /// </param>
        public NewOrOpenProjectViewModel(
            string inputFile,
            IEnumerable<FileInfo> projectFiles,
            AtenaModule? module,
            string defaultDirectory)
        {
            // A null module is worked out from the input file itself.
            this.inputFile = inputFile;
            this.module = module ?? Project.GetAtenaModuleFromInp(inputFile);
            this.defaultDirectory = defaultDirectory;
            this.AvailableProjectFiles = projectFiles.ToArray();
            // Null when no project files exist; OK then stays disabled while the open option is
            // checked.
            this.SelectedProjectFile = this.AvailableProjectFiles.FirstOrDefault();
            // Creating a new project is the default choice.
            this.CreateProjectFromInpIsChecked = true;
            this.OpenProjectIsChecked = false;
        }

        /// <summary>
        /// Gets full name of the input file enclosed in quote signs.
        /// </summary>
        public string InputFileNameWithQuotes
        {
            get
            {
                return '\"' + Path.GetFileName(this.inputFile) + '\"';
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether <see cref="createProjectFromInpIsChecked"/> is checked.
        /// </summary>
        public bool CreateProjectFromInpIsChecked
        {
            get
            {
                return this.createProjectFromInpIsChecked;
            }

            set
            {
                if (this.createProjectFromInpIsChecked != value)
                {
                    this.createProjectFromInpIsChecked = value;
                    OnPropertyChanged("CreateProjectFromInpIsChecked");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether <see cref="openProjectIsChecked"/> is checked.
        /// </summary>
        public bool OpenProjectIsChecked
        {
            get
            {
                return this.openProjectIsChecked;
            }

            set
            {
                if (this.openProjectIsChecked != value)
                {
                    this.openProjectIsChecked = value;
                    OnPropertyChanged("OpenProjectIsChecked");
                }
            }
        }

        /// <summary>
        /// Gets and sets available project files.
        /// </summary>
        public FileInfo[] AvailableProjectFiles { get; set; }

        /// <summary>
        /// Gets and sets currently selected project file.
        /// </summary>
        public FileInfo SelectedProjectFile
        {
            get
            {
                return this.selectedProjectFile;
            }

            set
            {
                if (this.selectedProjectFile != value)
                {
                    this.selectedProjectFile = value;
                    OnPropertyChanged("SelectedProjectFile");
                }
            }
        }

        /// <summary>
        /// Closes the dialog by doing the specified action.
        /// </summary>
        protected override void OKExecute()
        {
            // The dialog closes first and only then starts creating or opening the project.
            base.OKExecute();

            if (this.CreateProjectFromInpIsChecked)
            {   
                WindowManager.CurrentInstance.CreateProjectFromInpFile(this.inputFile, this.module, this.defaultDirectory);
                return;
            }

            if (this.OpenProjectIsChecked)
            {
                WindowManager.CurrentInstance.OpenProject(this.SelectedProjectFile.FullName);
                return;
            }
        }

        /// <summary>
        /// Gets a value indicating whether action can be executed.
        /// </summary>
        protected override bool OKCanExecute
        {
            get
            {
                // Opening needs a selected project file with a non-empty path; creating needs
                // nothing more.
                return base.OKCanExecute && 
                    (this.CreateProjectFromInpIsChecked || 
                     (this.OpenProjectIsChecked &&
                     this.SelectedProjectFile != null &&
                     !string.IsNullOrEmpty(this.SelectedProjectFile.FullName))); 
            }
        }
    }
}
