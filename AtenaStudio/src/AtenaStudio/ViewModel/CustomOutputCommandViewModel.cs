/*
 * Lets the user type a free-form output command and run it against the current analysis, then
 * reports the outcome in a message box. The constructor subscribes to the analysis's
 * execution-finished event, and Dispose unsubscribes. A wait cursor is created when the command is
 * sent. It is released by whichever comes first: the catch block in ApplyExecute, the
 * finished-event handler, or Dispose.
 */
using System;
using System.Windows;
using RennoVex;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    public class CustomOutputCommandViewModel : DialogViewModel
    {
        private string outputCommand;
        /// <summary>
        /// Each release path disposes this and sets it to null, so a later path finds null and does
        /// nothing.
        /// </summary>
        private Utils.WaitCursor waitCursor;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomOutputCommandViewModel"/> class. 
        /// </summary>
        public CustomOutputCommandViewModel()
        {
            // Handler on the shared Analysis.Current instance; without the matching removal in
            // Dispose, the analysis would keep referencing this view model and keep calling it.
            Analysis.Current.CommandExecutionFinished += this.analysis_CommandExecutionFinished;
            // No OK button; the command is run from ApplyExecute instead.
            this.HasOKButton = false;
        }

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

        protected override void ApplyExecute()
        {
            // The cursor outlives this method and is normally released by
            // analysis_CommandExecutionFinished.
            this.waitCursor = new Utils.WaitCursor();
            // Line breaks are replaced with spaces, so the command is sent on a single line.
            this.OutputCommand = this.OutputCommand.Replace(Environment.NewLine, " ");

            try
            {
                // The second argument is true only when the CatchFPInstructs command-line flag was
                // given.
                Analysis.Current.ExecuteOutputCommand(
                this.OutputCommand,
                MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs),
                saveToDB: true);
            }
            catch (Exception ex)
            {
                // On a thrown exception the cursor is released here before the error text is
                // shown.
                if (this.waitCursor != null)
                {
                    this.waitCursor.Dispose();
                    this.waitCursor = null;
                }

                WindowManager.ReportMessage(
                        ex.Message,
                        "Output command execution error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand,
                        MessageBoxResult.OK);
            }
            
            // Reached on both the success and the exception path.
            base.ApplyExecute();
        }

        protected override bool ApplyCanExecute
        {
            get
            {
                // A null or empty command disables Apply.
                return !string.IsNullOrEmpty(this.outputCommand);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Checked because Analysis.Current can be null by the time the dialog is disposed.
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

        private void analysis_CommandExecutionFinished(bool success)
        {
            if (this.waitCursor != null)
            {
                this.waitCursor.Dispose();
                this.waitCursor = null;
            }

            // The cursor is already released, so the message box is not shown under the wait
            // cursor.
            this.onCommandExecutionFinished(success);
        }

        private void onCommandExecutionFinished(bool success)
        {
            WindowManager.ReportMessage(
                       success ?
                            "Output command was successfully executed." :
                            "There was some error in command execution.",
                       "Execution has finished",
                       MessageBoxButton.OK,
                       success ? MessageBoxImage.Information : MessageBoxImage.Hand,
                       MessageBoxResult.OK);
        }
    }
}
