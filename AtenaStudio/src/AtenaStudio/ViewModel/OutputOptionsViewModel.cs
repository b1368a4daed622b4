using System;
using System.Linq;
using System.Text;
using System.Windows;
using RennoVex;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// View model for the task that changes data that would be stored in the database. 
    /// </summary>
    public class OutputOptionsViewModel : DialogViewModel
    {
        /// <summary>
        /// Used whenever a zero or negative maximum line length is set.
        /// </summary>
        private static readonly int DEFAULT_MAX_LINE_LENGTH = 800;

        private bool isCheckedKeepCurrent;
        private bool isCheckedVariational;
        private bool isCheckedLumped;
        private bool isCheckedNearestMP;
        private int maximumLineLength;
        private bool isCheckedUseWholeStructure;
        private bool isCheckedUseNamedSelection;
        private bool isCheckedUsePreLayer;
        private Selection[] availableSelections;
        private Selection[] availableLayers;
        private Selection selectedSelection;
        private Selection selectedLayer;
        private Visibility outputDomainBoxVisibility;
        private string outputCommand;
        private bool executiongOutputCommand;
        private WaitCursor waitCursor;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputOptionsViewModel"/> class. 
        /// </summary>
        public OutputOptionsViewModel()
        {
            // Subscribing here means the dialog must be disposed to drop the handler; the
            // constructor also expects Analysis.Current to be set.
            Analysis.Current.CommandExecutionFinished += this.analysis_CommandExecutionFinished;
            this.IsCheckedKeepCurrent = true;
            this.MaximumLineLength = PostProcess.GetMaxOutputRecordLength();
            this.IsCheckedUseWholeStructure = true;
            this.setupAvailableSelectionsAndLayers();
        }

        /// <summary>
        ///  Gets and sets a value indicating whether keep current output options button is checked.
        /// </summary>
        public bool IsCheckedKeepCurrent
        {
            get
            {
                return this.isCheckedKeepCurrent;
            }

            set
            {
                if (this.isCheckedKeepCurrent != value)
                {
                    this.isCheckedKeepCurrent = value;
                    // The output domain box is shown only when the current output options are to
                    // be replaced.
                    this.OutputDomainBoxVisibility = this.isCheckedKeepCurrent ? Visibility.Collapsed : Visibility.Visible;
                    OnPropertyChanged("IsCheckedKeepCurrent");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether variational is checked.
        /// </summary>
        public bool IsCheckedVariational
        {
            get
            {
                return this.isCheckedVariational;
            }

            set
            {
                if (this.isCheckedVariational != value)
                {
                    this.isCheckedVariational = value;
                    OnPropertyChanged("IsCheckedVariational");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether lumped is checked.
        /// </summary>
        public bool IsCheckedLumped
        {
            get
            {
                return this.isCheckedLumped;
            }

            set
            {
                if (this.isCheckedLumped != value)
                {
                    this.isCheckedLumped = value;
                    OnPropertyChanged("IsCheckedLumped");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether closest mp is checked.
        /// </summary>
        public bool IsCheckedNearestMP
        {
            get
            {
                return this.isCheckedNearestMP;
            }

            set
            {
                if (this.isCheckedNearestMP != value)
                {
                    this.isCheckedNearestMP = value;
                    OnPropertyChanged("IsCheckedNearestMP");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating max line length of posproc output.
        /// </summary>
        public int MaximumLineLength
        {
            get
            {
                return this.maximumLineLength;
            }

            set
            {
                if (this.maximumLineLength != value)
                {
                    // Values of zero or below are replaced with the default, so the stored length
                    // is always positive.
                    if (value <= 0)
                    {
                        this.maximumLineLength = DEFAULT_MAX_LINE_LENGTH;
                    }
                    else
                    {
                        this.maximumLineLength = value;
                    }

                    OnPropertyChanged("MaximumLineLength");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether LOCATION ELEMENT should be whole structure.
        /// </summary>
        public bool IsCheckedUseWholeStructure
        {
            get
            {
                return this.isCheckedUseWholeStructure;
            }

            set
            {
                if (this.isCheckedUseWholeStructure != value)
                {
                    this.isCheckedUseWholeStructure = value;
                    OnPropertyChanged("IsCheckedUseWholeStructure");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether LOCATION ELEMENT should be selected element.
        /// </summary>
        public bool IsCheckedUseNamedSelection
        {
            get
            {
                return this.isCheckedUseNamedSelection;
            }

            set
            {
                if (this.isCheckedUseNamedSelection != value)
                {
                    this.isCheckedUseNamedSelection = value;
                    OnPropertyChanged("IsCheckedUseNamedSelection");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether LOCATION LAYER should be selected layer.
        /// </summary>
        public bool IsCheckedUsePreLayer
        {
            get
            {
                return this.isCheckedUsePreLayer;
            }

            set
            {
                if (this.isCheckedUsePreLayer != value)
                {
                    this.isCheckedUsePreLayer = value;
                    OnPropertyChanged("IsCheckedUsePreLayer");
                }
            }
        }

        /// <summary>
        /// Gets and sets the available selections supposed for item source for ComboBox.
        /// </summary>
        public Selection[] AvailableSelections
        {
            get
            {
                return this.availableSelections;
            }

            set
            {
                if (this.availableSelections != value)
                {
                    this.availableSelections = value;
                    OnPropertyChanged("AvailableSelections");
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected selection.
        /// </summary>
        public Selection SelectedSelection
        {
            get
            {
                return this.selectedSelection;
            }

            set
            {
                if (this.selectedSelection != value)
                {
                    this.selectedSelection = value;
                    OnPropertyChanged("SelectedSelection");
                }
            }
        }

        /// <summary>
        /// Gets and sets the available layers supposed for item source for ComboBox.
        /// </summary>
        public Selection[] AvailableLayers
        {
            get
            {
                return this.availableLayers;
            }

            set
            {
                if (this.availableLayers != value)
                {
                    this.availableLayers = value;
                    OnPropertyChanged("AvailableLayers");
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected layer.
        /// </summary>
        public Selection SelectedLayer
        {
            get
            {
                return this.selectedLayer;
            }

            set
            {
                if (this.selectedLayer != value)
                {
                    this.selectedLayer = value;
                    OnPropertyChanged("SelectedLayer");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating the output domain box visibility.
        /// </summary>
        public Visibility OutputDomainBoxVisibility
        {
            get
            {
                return this.outputDomainBoxVisibility;
            }

            set
            {
                if (this.outputDomainBoxVisibility != value)
                {
                    this.outputDomainBoxVisibility = value;
                    OnPropertyChanged("OutputDomainBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating the output command string to be executed.
        /// </summary>
        public string OutputCommand
        {
            get
            {
                return this.outputCommand;
            }

            set
            {
                if (this.outputCommand != value)
                {
                    this.outputCommand = value;
                    OnPropertyChanged("OutputCommand");
                }
            }
        }

        /// <summary>
        /// Sets up the available selections and layers used as item sources.
        /// </summary>
        private void setupAvailableSelectionsAndLayers()
        {
            // Layers are excluded and empty selections included in every lookup below.
            bool includeLayers = false;
            bool includeEmptySelections = true;

            this.AvailableSelections = Analysis.Current.ParentProject.GetSelectionsDividedIntoGroups(
                includeLayers,
                includeEmptySelections).ToArray();
            this.SelectedSelection = Analysis.Current.ParentProject.GetFirstValidSelection(includeLayers, includeEmptySelections);
            this.AvailableLayers = Analysis.Current.ParentProject.GetNonEmptyLayers(includeLayers, includeEmptySelections).ToArray();
            this.SelectedLayer = Analysis.Current.ParentProject.GetFirstValidLayer(includeLayers, includeEmptySelections);
        }

        /// <summary>
        /// Builds and executes the output command if needed.
        /// </summary>
        private void applyOutputCommand()
        {
            this.waitCursor = new WaitCursor();
            this.buildOutputCommand();
            // Set before the asynchronous call so OK stays disabled and the dialog does not close
            // until the finished event arrives.
            this.executiongOutputCommand = true;
            Analysis.Current.ExecuteOutputCommand(
                this.OutputCommand,
                MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs),
                saveToDB: true);
        }

        /// <summary>
        /// Build output String command.
        /// </summary>
        private void buildOutputCommand()
        {
            StringBuilder commandBuilder = new StringBuilder();
            commandBuilder.AppendLine("OUTPUT");
            commandBuilder.AppendLine("LOCATION ELEMENTS");

            // Without a usable named selection the element location is left with no range list.
            if (this.IsCheckedUseNamedSelection && this.SelectedSelection != null && this.SelectedSelection.HasElements)
            {
                this.appendElementSelectionText(commandBuilder);
            }

            // Lumped wins over variational, and variational over nearest point; with none checked
            // only "RECOVERY " is written.
            commandBuilder.Append("RECOVERY ");
            if (this.IsCheckedLumped)
            {
                commandBuilder.Append("LUMPED");
            }
            else if (this.IsCheckedVariational)
            {
                commandBuilder.Append("VARIATIONAL");
            }
            else if (this.IsCheckedNearestMP)
            {
                commandBuilder.Append("NEAREST_IP");
            }

            commandBuilder.Append(";");
            this.OutputCommand = commandBuilder.ToString();
        }

        /// <summary>
        /// Appends the element selection text to the command text.
        /// </summary>
        /// <param name="text">
        /// The string builder object with the command text.
        /// </param>
        private void appendElementSelectionText(StringBuilder text)
        {
            // Sorted IDs in each group become runs of consecutive numbers, one line per run; for
            // example 3, 4, 5, 9 gives 3 to 5 and 9 to 9.
            foreach (int group in this.SelectedSelection.SelectedElements.Keys)
            {
                int fromID = -1;
                int toID = -1;
                
                foreach (var elem in this.SelectedSelection.SelectedElements[group].OrderBy(n => n))
                {
                    // -1 marks that no run has started yet in this group.
                    if (fromID == -1)
                    {
                        fromID = toID = elem;
                    }
                    else if (elem == toID + 1)
                    {
                        // same interval
                        toID = elem;
                    }
                    else
                    {
                        // start new interval.
                        writeElementInterval(text, group, fromID, toID);
                        fromID = toID = elem;
                    }
                }

                // Writes the last run of the group; for a group with no elements this writes -1 to
                // -1.
                writeElementInterval(text, group, fromID, toID);
            }
        }

        /// <summary>
        /// Writes the element interval definition and adds it to the command.
        /// </summary>
        /// <param name="text">
        /// Builder containing all commands.
        /// </param>
        /// <param name="group">
        /// Group to which elements belong to.
        /// </param>
        /// <param name="fromID">
        /// The first element ID.
        /// </param>
        /// <param name="toID">
        /// The last element ID.
        /// </param>
        private static void writeElementInterval(StringBuilder text, int group, int fromID, int toID)
        {
            // {0} appears twice so the group range starts and ends at the same group.
            text.AppendFormat("Group FROM {0} TO {0} BY 1 Elem. FROM ", group);
            text.Append(fromID);
            text.Append(" TO ");
            text.Append(toID);
            text.AppendLine(" BY 1 ");
        }

        /// <summary>
        /// Handles the output finished.
        /// </summary>
        /// <param name="success"> if set to <c>true</c> [success].</param>
        private void analysis_CommandExecutionFinished(bool success)
        {
            if (this.waitCursor != null)
            {
                this.waitCursor.Dispose();
                this.waitCursor = null;
            }

            this.executiongOutputCommand = false;
            // Setting the dialog result closes the dialog after the asynchronous output command
            // finishes, whether it succeeded or not.
            this.DialogResult = true;
        }

        protected override bool StateHasChanged()
        {
            // A changed line length or a request for new output options both count as changes to
            // apply.
            if (PostProcess.GetMaxOutputRecordLength() != this.MaximumLineLength)
            {
                return true;
            }

            if (!this.IsCheckedKeepCurrent)
            {
                return true;
            }

            return false;
        }

        protected override bool OKCanExecute
        {
            get
            {
                return !this.executiongOutputCommand;
            }
        }

        protected override void OKExecute()
        {
            if (PostProcess.GetMaxOutputRecordLength() != this.MaximumLineLength)
            {
                PostProcess.SetMaxOutputRecordLength(this.MaximumLineLength);
            }

            // Runs asynchronously; the dialog is closed later by the finished handler.
            if (!this.IsCheckedKeepCurrent)
            {
                // makes output command execution asynchronus.
                this.applyOutputCommand();
            }

            // While the command runs, closing is left to analysis_CommandExecutionFinished.
            if (!this.executiongOutputCommand)
            {
                base.OKExecute();
            }
        }

        /// <summary>
        /// Unsubscribes from the analysis and frees a wait cursor still held when the dialog goes
        /// away early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Analysis.Current != null)
            {
                Analysis.Current.CommandExecutionFinished -= this.analysis_CommandExecutionFinished;
            }

            if (this.waitCursor != null)
            {
                this.waitCursor.Dispose();
                this.waitCursor = null;
            }

            base.Dispose(disposing);
        }
    }
}
