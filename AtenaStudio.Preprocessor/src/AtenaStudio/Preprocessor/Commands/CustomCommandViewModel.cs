/*
 * Backs the custom command dialog. Text typed into CustomCommand enables ApplyCommand, whose
 * execution normalizes the text, wraps T3d commands in a generate block and passes the result to
 * the current analysis. A wait cursor is shown from the start of execution until the analysis
 * raises CommandExecutionFinished, or until a rejection, an exception or Dispose ends it earlier.
 * The handler for that event is attached in the constructor and detached in Dispose, so an
 * instance keeps receiving results until it is disposed. The finished handler reports success or
 * failure together with the entered text.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class CustomCommandViewModel : ObservableObject, IDisposable
    {
        private string _customCommand;

        private CustomCommandType _commandType;

        /// <summary>
        /// Created when a command starts and disposed by whichever path ends it; null while no
        /// command is running.
        /// </summary>
        private WaitCursor _waitCursor;

        private RelayCommand _applyCommand;


        public CustomCommandViewModel(CustomCommandType commandType)
        {
            // Subscribing here needs Analysis.Current to be non-null at construction, otherwise
            // this line throws a NullReferenceException.
            Analysis.Current.CommandExecutionFinished += analysis_CommandExecutionFinished;

            _commandType = commandType;
            _applyCommand = new RelayCommand(applyExecute, applyCanExecute);
        }

        public string CustomCommand
        {
            set
            {
                if (_customCommand != value)
                {
                    _customCommand = value;
                    // Apply is enabled only for non-empty text, so the command has to re-query
                    // CanExecute whenever the text changes.
                    _applyCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged("CustomCommand", true);
                }
            }
            get { return _customCommand; }
        }

        public ICommand ApplyCommand
        {
            get { return _applyCommand; }
        }

        private void applyExecute(object param)
        {
            _waitCursor = new WaitCursor();

            // Trim relies on applyCanExecute having rejected null or empty text. Whitespace-only
            // text passes that check and ends up as just a newline; "  X  " becomes "X" followed
            // by a newline.
            string command = CustomCommand.Trim();

            if (!command.EndsWith(Environment.NewLine))
                command += Environment.NewLine;

            if (_commandType == CustomCommandType.T3d)
            {
                string commandUpper = command.ToUpper();
                // The check ignores case and matches anywhere in the text, so RETURN inside a
                // longer word is rejected too.
                if (commandUpper.Contains("T3D_GENERATE") || commandUpper.Contains("T3D_END") || commandUpper.Contains("RETURN"))
                {
                    if (_waitCursor != null)
                    {
                        _waitCursor.Dispose();
                        _waitCursor = null;
                    }

                    MessageCenter.Instance.ErrorMessage("Commands T3D_GENERATE, T3D_END and RETURN are not allowed", "");
                    return;
                }

                // The user text already ends in a newline, so "X" becomes three lines:
                // T3D_GENERATE "", then X, then RETURN.
                command = string.Format("T3D_GENERATE \"\"{0}{1}RETURN{0}", Environment.NewLine, command);
            }

            try
            {
                // On a normal return the cursor stays; it is released when
                // CommandExecutionFinished fires.
                Analysis.Current.ExecuteOutputCommand(command, false, true, null);
            }
            catch (Exception ex)
            {
                if (_waitCursor != null)
                {
                    _waitCursor.Dispose();
                    _waitCursor = null;
                }

                MessageBoxStd.Show(MessageType.Error, "Custom command execution error", ex.Message, MessageBoxButton.OK);
                return;
            }
        }

        private bool applyCanExecute(object param)
        {
            return !string.IsNullOrEmpty(_customCommand);
        }

        /// <summary>
        /// Runs for every command the current analysis reports as finished while this instance is
        /// subscribed, not only for commands started here.
        /// </summary>
        private void analysis_CommandExecutionFinished(bool success)
        {
            if (_waitCursor != null)
            {
                _waitCursor.Dispose();
                _waitCursor = null;
            }

            onCommandExecutionFinished(success);
        }

        private void onCommandExecutionFinished(bool success)
        {
            if (success)
            {
                MessageCenter.Instance.SuccessMessage("Custom command was successfully executed", _customCommand);
            }
            else
            {
                MessageCenter.Instance.ErrorMessage("Custom command execution failed", _customCommand);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The null check avoids a NullReferenceException when no analysis is current at
            // disposal.
            if (Analysis.Current != null)
                Analysis.Current.CommandExecutionFinished -= analysis_CommandExecutionFinished;

            if (_waitCursor != null)
            {
                _waitCursor.Dispose();
                _waitCursor = null;
            }

            base.Dispose(disposing);
        }
    }
}
