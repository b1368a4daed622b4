using System.Text;
using System.Windows;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// View model for the task that updates monitor archive by getting missing information from results database. 
    /// </summary>
    public class MonitorDataSupplementViewModel : MonitorRequestViewModel
    {
        /// <summary>
        /// The currently executed instance.
        /// </summary>
        private static MonitorDataSupplementViewModel currentInstance;

        #region Properties

        /// <summary>
        /// Gets the message which should be shown if execution was cancelled.
        /// </summary>
        protected override string ExecutionCancelledMessage
        {
            get
            {
                return "Monitor history update was interrupted.";
            }
        }

        /// <summary>
        /// Gets the message which should be shown if execution resulted in some error.
        /// </summary>
        protected override string ExecutionErrorMessage
        {
            get
            {
                return "Monitor history couldn't be updated.";
            }
        }

        /// <summary>
        /// Gets the message which should be shown if execution finished successfully.
        /// </summary>
        protected override string ExecutionDoneMessage
        {
            get
            {
                return "Monitor history was successfully updated.";
            }
        }

        #endregion

        /// <summary>
        /// Builds the command to output data to be executed.
        /// </summary>
        protected override void BuildOutputCommand()
        {
            StringBuilder commandBuilder = new StringBuilder();
            this.appendArchiveUpdateText(commandBuilder);
            // The command must end with " ;" so the parser treats the archive update text as a
            // finished line.
            commandBuilder.Append(" ;"); // ';' sign is needed for telling the parser that the previous line has ended.
            this.OutputCommand = commandBuilder.ToString();
        }

        /// <summary>
        /// Disposes <see cref="currentInstance"/> and sets it to null.
        /// </summary>
        /// <param name="success">
        /// True if execution succeeded, false otherwise.
        /// </param>
        protected override void OnCommandExecutionFinished(bool success)
        {
            // Runs for success and failure alike, so a failed update also frees the slot for the
            // next request.
            base.OnCommandExecutionFinished(success);
            if (currentInstance != null)
            {
                currentInstance.Dispose();
                currentInstance = null;
            }
        }

        /// <summary>
        /// Builds and executes the output command.
        /// </summary>
        public static void UpdateMonitorHistoryFromPreviousSteps()
        {
            // A second call while one is running is refused with a message rather than queued.
            if (currentInstance != null)
            {
                WindowManager.ReportMessage(
                        "Output command execution already in progress!",
                        "Can not update monitor history",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand,
                        MessageBoxResult.OK);

                return;
            }

            currentInstance = new MonitorDataSupplementViewModel();
            currentInstance.ApplyOutputCommand(canCancel: true);
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="MonitorDataSupplementViewModel"/> class from being created.
        /// </summary>
        private MonitorDataSupplementViewModel()
        {
        }
    }
}
