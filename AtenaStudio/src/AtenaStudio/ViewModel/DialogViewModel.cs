/*
 * Base view model for dialogs with OK, Cancel and Apply buttons, each exposed as a command wired
 * to a protected virtual execute method and a can-execute property. OK sets DialogResult to true
 * and raises OKExecuted; Cancel calls RestoreState and then sets DialogResult to false; Apply
 * calls SaveState and raises ApplyExecuted but leaves DialogResult unchanged. Cancel and Apply are
 * enabled only when their button flag is set and StateHasChanged returns true, while OK depends
 * only on its flag. SelectedTabIndex, DialogResult and the button flags raise change notifications
 * only when the value differs.
 */
using AtenaStudio.UserInterface;
using System;
using System.Windows.Input;

namespace AtenaStudio.ViewModel
{
    public abstract class DialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once in the constructor and handed out unchanged by the ICommand properties.
        /// </summary>
        private RelayCommand okCommand, cancelCommand, applyCommand;
        /// <summary>
        /// Null until a command decides the outcome: true after OK, false after Cancel.
        /// </summary>
        private bool? dialogResult;
        /// <summary>
        /// All start true, and each also gates its command's can-execute check.
        /// </summary>
        private bool hasOKButton, hasCancelButton, hasApplyButton;

        protected int selectedTabIndex;

        protected DialogViewModel()
        {
            // The lambdas ignore the command parameter, and the can-execute lambda reads the
            // virtual property on every query, so subclass overrides take effect.
            okCommand = new RelayCommand(param => this.OKExecute(), param => OKCanExecute);
            cancelCommand = new RelayCommand(param => this.CancelExecute(), param => CancelCanExecute);
            applyCommand = new RelayCommand(param => this.ApplyExecute(), param => ApplyCanExecute);

            hasOKButton = hasCancelButton = hasApplyButton = true;
            selectedTabIndex = 0;
            dialogResult = null;
        }

        #region Commands

        public ICommand OKCommand { get { return okCommand; } }
        public ICommand CancelCommand { get { return cancelCommand; } }
        public ICommand ApplyCommand { get { return applyCommand; } }

        #endregion Commands

        #region SelectedTabIndex

        /// <summary>
        /// Pobiera lub ustawia indeks aktualnie zaznaczonej zakładki.
        /// </summary>
        public virtual int SelectedTabIndex
        {
            get
            {
                return selectedTabIndex;
            }

            set
            {
                if (selectedTabIndex != value)
                {
                    selectedTabIndex = value;
                    OnPropertyChanged(nameof(SelectedTabIndex));
                }
            }
        }

        #endregion SelectedTabIndex

        #region OK

        public EventHandler OKExecuted;

        protected virtual void OKExecute()
        {
            // DialogResult is set before OKExecuted fires, so handlers already see true.
            DialogResult = true;
            if (OKExecuted != null)
                OKExecuted(this, EventArgs.Empty);
        }

        protected virtual bool OKCanExecute
        {
            get
            {
                return hasOKButton;
            }
        }

        #endregion OK

        #region Cancel

        protected virtual void CancelExecute()
        {
            // Restoring first means the state is rolled back before DialogResult changes and
            // notifies listeners.
            RestoreState();

            DialogResult = false;
        }

        protected virtual bool CancelCanExecute
        {
            get
            {
                // Even with the flag set, Cancel stays disabled whenever StateHasChanged returns
                // false.
                return hasCancelButton && StateHasChanged();
            }
        }

        #endregion Cancel

        #region Apply

        public EventHandler ApplyExecuted;

        protected virtual void ApplyExecute()
        {
            // State is saved before handlers of ApplyExecuted run, so they observe the saved
            // values.
            SaveState();
            if (ApplyExecuted != null)
                ApplyExecuted(this, EventArgs.Empty);
        }

        protected virtual bool ApplyCanExecute
        {
            get
            {
                return hasApplyButton && StateHasChanged();
            }
        }

        #endregion Apply

        #region DialogResult

        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }

            set
            {
                // Nullable comparison counts null versus false as a change, so setting false from
                // null notifies, while setting true twice notifies once.
                if (dialogResult != value)
                {
                    dialogResult = value;
                    OnPropertyChanged(nameof(DialogResult));
                }
            }
        }

        /// <summary>
        /// Setting this to false also disables OKCommand through OKCanExecute.
        /// </summary>
        public bool HasOKButton {
            get
            {
                return hasOKButton;
            }

            set
            {
                if (hasOKButton != value)
                {
                    hasOKButton = value;
                    // Uses a string literal instead of nameof, so renaming the property requires
                    // editing this text too.
                    OnPropertyChanged("HasOKButton");
                }
            }
        }
        public bool HasCancelButton
        {
            get
            {
                return hasCancelButton;
            }

            set
            {
                if (hasCancelButton != value)
                {
                    hasCancelButton = value;
                    OnPropertyChanged("HasCancelButton");
                }
            }
        }
        public bool HasApplyButton
        {
            get
            {
                return hasApplyButton;
            }

            set
            {
                if (hasApplyButton != value)
                {
                    hasApplyButton = value;
                    OnPropertyChanged("HasApplyButton");
                }
            }
        }

        #endregion DialogResult
    }
}
