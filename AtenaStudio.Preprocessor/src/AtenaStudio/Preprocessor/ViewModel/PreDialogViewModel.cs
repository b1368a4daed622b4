/*
 * Base for dialog view models with OK, Cancel and Apply commands. OK and Apply both pass through
 * `ValidateAllAndShowMessage`. Errors block the action and are listed in an error message, while
 * warnings let the user confirm and continue. OK then sets `DialogResult` to true and raises
 * `OKExecuted`. Apply saves the state and raises `ApplyExecuted`. Cancel restores the saved state
 * and sets `DialogResult` to false.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public abstract class PreDialogViewModel : ValidatedObject
    {
        /// <summary>
        /// These are public delegate fields rather than events, so any holder can replace the whole
        /// handler list by assigning to them.
        /// </summary>
        public EventHandler OKExecuted;
        public EventHandler ApplyExecuted;

        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _applyCommand;

        private bool? _dialogResult;

        protected PreDialogViewModel()
        {
            // The command parameter is ignored, and whether each command can run comes from a
            // virtual property that subclasses may override.
            _okCommand = new RelayCommand(param => OKExecute(), param => OKCanExecute);
            _cancelCommand = new RelayCommand(param => CancelExecute(), param => CancelCanExecute);
            _applyCommand = new RelayCommand(param => ApplyExecute(), param => ApplyCanExecute);
            // Null means the dialog has neither been accepted nor cancelled yet.
            _dialogResult = null;
        }

        public RelayCommand OKCommand { get { return _okCommand; } }
        public RelayCommand CancelCommand { get { return _cancelCommand; } }
        public RelayCommand ApplyCommand { get { return _applyCommand; } }

        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                if (_dialogResult != value)
                {
                    _dialogResult = value;
                    RaisePropertyChanged(() => DialogResult);
                }
            }
        }

        public bool ValidateAllAndShowMessage()
        {
            ValidateAll();
            // Errors are checked first; when there are errors, the warnings are never shown.
            if (HasTrueErrors)
            {
                var sb = new StringBuilder(Messages.OutOfAllowedRange + "\n\n");
                foreach (var error in Errors)
                {
                    sb.AppendLine(error);
                }
                MessageBoxStd.Show(MessageType.Error, Messages.InvalidValues, sb.ToString(), MessageBoxButton.OK);
                return false;
            }
            if (HasWarnings)
            {
                var sb = new StringBuilder(Messages.OutOfRecommendedRange + "\n\n");
                foreach (var warning in Warnings)
                {
                    sb.AppendLine(warning);
                }
                sb.AppendLine();
                sb.AppendLine(Messages.Confirmation);
                // Any answer other than OK, including closing the box, counts as a refusal and
                // stops the action.
                if (MessageBoxStd.Show(MessageType.Question, Messages.UnrecommendedValues, sb.ToString(), MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return false;
                }
            }
            return true;
        }

        protected virtual void OKExecute()
        {
            if (!ValidateAllAndShowMessage())
            {
                return;
            }
            // The result is set before the handlers run, so they already see the dialog as
            // accepted.
            DialogResult = true;
            OKExecuted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual bool OKCanExecute => true;

        protected virtual void CancelExecute()
        {
            // Saved values are restored before the result is set, so anything reacting to
            // `DialogResult` sees the reverted state.
            RestoreState();
            DialogResult = false;
        }

        protected virtual bool CancelCanExecute => true;

        protected virtual void ApplyExecute()
        {
            if (!ValidateAllAndShowMessage())
            {
                return;
            }
            // State is saved only once validation passes, so Cancel restores the last applied
            // values and not ones the message rejected.
            SaveState();
            ApplyExecuted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual bool ApplyCanExecute => true;
    }
}
