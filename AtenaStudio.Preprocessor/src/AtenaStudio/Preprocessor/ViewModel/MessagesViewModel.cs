/*
 * Backs the Messages dialog by keeping two filtered copies of messages: one from the global
 * message history and one from the records of a chosen log, each filtered by eight per-type Show
 * flags. Every Show flag change, filter command, log switch or clear rebuilds the lists from their
 * sources and then repairs the selection so it falls back to the last visible message. The filter
 * flags are mirrored into static fields, so a new instance created when the dialog reopens
 * restores the previous filter instead of resetting it. The constructor subscribes to the history
 * collection's change event, and Dispose unsubscribes from it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.UserInterface;
using Microsoft.Win32;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class MessagesViewModel : ObservableObject
    {
        #region Fields

        // This flags are set at first running of the program.
        // The user can change the display flags, which are kept when the Messages dialog is closed and opened again.
        // The "wasShown..." flags are used to set which message types are displayed.

        private static bool _wasInitialized;
        /// <summary>
        /// Each of these static copies is written by its matching Show setter, by setFlagToAll and
        /// by the invert command, and is read back only in the constructor.
        /// </summary>
        private static bool _wasShownSuccesses;
        private static bool _wasShownInformations;
        private static bool _wasShownWarnings;
        private static bool _wasShownErrors;
        private static bool _wasShownFatalErrors;
        private static bool _wasShownEvents;
        private static bool _wasShownQuestions;
        private static bool _wasShownCommands;

        /// <summary>
        /// Created once in the constructor and exposed through getter-only properties, so bindings
        /// always see the same instances.
        /// </summary>
        private RelayCommand _closeCommand;
        private RelayCommand _clearAllCommand;
        private RelayCommand _exportToFileCommand;
        private RelayCommand _showAllMessagesCommand;
        private RelayCommand _showNoMessagesCommand;
        private RelayCommand _showInvertMessagesCommand;
        private RelayCommand _switchToLogCommand;

        /// <summary>
        /// _selectedMessage belongs to the history tab (index 0) and _selectedLogMessage to the log
        /// tab; SelectedTabIndex decides which one the text properties read.
        /// </summary>
        private ExtendedMessage _selectedMessage;
        private ExtendedMessage _selectedLogMessage;
        private Log _selectedLog;

        /// <summary>
        /// Instance filter state; setupMessages reads it through the public properties, while the
        /// bulk commands write these fields directly.
        /// </summary>
        private bool _showSuccesses;
        private bool _showInformations;
        private bool _showWarnings;
        private bool _showErrors;
        private bool _showFatalErrors;
        private bool _showEvents;
        private bool _showQuestions;
        private bool _showCommands;

        private int _selectedTabIndex;

        #endregion

        /// <summary>
        /// The collections must exist before the setup calls below, because those calls clear and
        /// fill them.
        /// </summary>
        public MessagesViewModel()
        {
            AvailableMessages = new ObservableCollection<ExtendedMessage>();
            AvailableLogMessages = new ObservableCollection<ExtendedMessage>();
            SelectedTabIndex = 0;

            // The instance flags are still false at this point, so this first pass only keeps
            // messages whose type is outside the eight filtered types; the real filter is applied
            // further down. SelectedLog is null here, so the next call just empties the log list.
            setupAvailableMessages();
            setupAvailableLogMessages();

            // Set event handlers.

            MessageCenter.Instance.Messages.CollectionChanged += Messages_CollectionChanged;

            // Create commands.

            _closeCommand = new RelayCommand(closeExecute);
            _clearAllCommand = new RelayCommand(clearAllExecute);
            // Only export has a CanExecute check, because it needs a selected log; the other
            // commands can always run.
            _exportToFileCommand = new RelayCommand(exportToFileExecute, exportToFileCanExecute);
            _showAllMessagesCommand = new RelayCommand(showAllMessagesExecute);
            _showNoMessagesCommand = new RelayCommand(showNoMessagesExecute);
            _showInvertMessagesCommand = new RelayCommand(showInvertMessagesExecute);
            _switchToLogCommand = new RelayCommand(switchToLogExecute);

            // Set default filter of all messages at first running of the program, or use the custom filter after that.

            if (_wasInitialized == false)
            {
                // Sets the instance and static flags, raises their notifications and rebuilds both
                // lists in one pass; the flag below makes every later instance take the restore
                // branch.
                setFlagToAll(true);
                _wasInitialized = true;
            }
            else
            {
                // Goes through the public setters, so each one that SetProperty reports as changed
                // also rebuilds both lists and writes the same value back to its static copy.
                ShowSuccesses = _wasShownSuccesses;
                ShowInformations = _wasShownInformations;
                ShowWarnings = _wasShownWarnings;
                ShowErrors = _wasShownErrors;
                ShowFatalErrors = _wasShownFatalErrors;
                ShowEvents = _wasShownEvents;
                ShowQuestions = _wasShownQuestions;
                ShowCommands = _wasShownCommands;
            }
        }

        #region Public properties

        public RelayCommand CloseCommand
        {
            get { return _closeCommand; }
        }

        public RelayCommand ClearAllCommand
        {
            get { return _clearAllCommand; }
        }

        public RelayCommand ExportToFileCommand
        {
            get { return _exportToFileCommand; }
        }

        public RelayCommand ShowAllMessagesCommand
        {
            get { return _showAllMessagesCommand; }
        }

        public RelayCommand ShowNoMessagesCommand
        {
            get { return _showNoMessagesCommand; }
        }

        public RelayCommand ShowInvertMessagesCommand
        {
            get { return _showInvertMessagesCommand; }
        }

        public RelayCommand SwitchToLogCommand
        {
            get { return _switchToLogCommand; }
        }

        /// <summary>
        /// Filtered view of MessageCenter.Instance.Messages; it is cleared and refilled on every
        /// rebuild rather than updated item by item.
        /// </summary>
        public ObservableCollection<ExtendedMessage> AvailableMessages { get; private set; }

        public ExtendedMessage SelectedMessage
        {
            get { return _selectedMessage; }
            set
            {
                // The short and detailed texts are derived from this selection, so bindings on
                // them are notified only when SetProperty reports a change.
                if (SetProperty(ref _selectedMessage, value, nameof(SelectedMessage)))
                {
                    RaisePropertyChanged(() => SelectedShortMessage);
                    RaisePropertyChanged(() => SelectedDetailedMessage);
                }
            }
        }

        /// <summary>
        /// Picks its source by tab: index 0 reads the history selection, and any other index reads
        /// the log selection. For example, with tab 1 active and no log chosen, it returns an empty
        /// string.
        /// </summary>
        public string SelectedDetailedMessage
        {
            get
            {
                if (SelectedTabIndex == 0)
                {
                    return _selectedMessage == null
                        ? string.Empty
                        : _selectedMessage.DetailedMessage;
                }
                return _selectedLogMessage == null
                    ? string.Empty
                    : _selectedLogMessage.DetailedMessage;
            }
        }

        /// <summary>
        /// Uses the same tab-based choice as SelectedDetailedMessage, returning the short text
        /// instead.
        /// </summary>
        public string SelectedShortMessage
        {
            get
            {
                if (SelectedTabIndex == 0)
                {
                    return _selectedMessage == null
                        ? string.Empty
                        : _selectedMessage.ShortMessage;
                }
                return _selectedLogMessage == null
                        ? string.Empty
                        : _selectedLogMessage.ShortMessage;
            }
        }

        /// <summary>
        /// Filtered records of SelectedLog; it stays empty whenever SelectedLog is null.
        /// </summary>
        public ObservableCollection<ExtendedMessage> AvailableLogMessages { get; private set; }

        public ExtendedMessage SelectedLogMessage
        {
            get { return _selectedLogMessage; }
            set
            {
                if (SetProperty(ref _selectedLogMessage, value, nameof(SelectedLogMessage)))
                {
                    RaisePropertyChanged(() => SelectedShortMessage);
                    RaisePropertyChanged(() => SelectedDetailedMessage);
                }
            }
        }

        /// <summary>
        /// Compares references instead of calling SetProperty so the log list can be rebuilt before
        /// the change notification is raised.
        /// </summary>
        public Log SelectedLog
        {
            get { return _selectedLog; }
            set
            {
                if (_selectedLog != value)
                {
                    _selectedLog = value;
                    setupAvailableLogMessages();
                    RaisePropertyChanged(() => SelectedLog);
                }
            }
        }

        /// <summary>
        /// The seven Show properties below follow this same pattern. A changed value is copied to
        /// its static field so the next dialog instance restores it, and both lists are rebuilt
        /// because the flag filters history and log records alike.
        /// </summary>
        public bool ShowSuccesses
        {
            get { return _showSuccesses; }
            set
            {
                if (SetProperty(ref _showSuccesses, value, nameof(ShowSuccesses)))
                {
                    _wasShownSuccesses = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowInformations
        {
            get { return _showInformations; }
            set
            {
                if (SetProperty(ref _showInformations, value, nameof(ShowInformations)))
                {
                    _wasShownInformations = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowWarnings
        {
            get { return _showWarnings; }
            set
            {
                if (SetProperty(ref _showWarnings, value, nameof(ShowWarnings)))
                {
                    _wasShownWarnings = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowErrors
        {
            get { return _showErrors; }
            set
            {
                if (SetProperty(ref _showErrors, value, nameof(ShowErrors)))
                {
                    _wasShownErrors = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowFatalErrors
        {
            get { return _showFatalErrors; }
            set
            {
                if (SetProperty(ref _showFatalErrors, value, nameof(ShowFatalErrors)))
                {
                    _wasShownFatalErrors = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowEvents
        {
            get { return _showEvents; }
            set
            {
                if (SetProperty(ref _showEvents, value, nameof(ShowEvents)))
                {
                    _wasShownEvents = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowQuestions
        {
            get { return _showQuestions; }
            set
            {
                if (SetProperty(ref _showQuestions, value, nameof(ShowQuestions)))
                {
                    _wasShownQuestions = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        public bool ShowCommands
        {
            get { return _showCommands; }
            set
            {
                if (SetProperty(ref _showCommands, value, nameof(ShowCommands)))
                {
                    _wasShownCommands = value;
                    setupAvailableMessages();
                    setupAvailableLogMessages();
                }
            }
        }

        /// <summary>
        /// Switching tabs changes which selection the text properties read, so both are
        /// re-announced even though neither selection changed.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                if (SetProperty(ref _selectedTabIndex, value, nameof(SelectedTabIndex)))
                {
                    RaisePropertyChanged(() => SelectedShortMessage);
                    RaisePropertyChanged(() => SelectedDetailedMessage);
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The command parameter is ignored; the window manager closes its own Messages dialog
        /// instance.
        /// </summary>
        private void closeExecute(object param)
        {
            PreWindowManager.Instance.CloseDialog(PreWindowManager.Instance.MessagesDialog);
        }

        /// <summary>
        /// Clearing the history also fires Messages_CollectionChanged, and setting SelectedLog to
        /// null empties the log list; the explicit rebuilds that follow leave both lists empty with
        /// a null selection.
        /// </summary>
        private void clearAllExecute(object param)
        {
            var result = MessageBoxStd.Warning("All messages in history and log will be deleted?\nAre you sure?",
                MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                MessageCenter.Instance.Messages.Clear();
                LoggingCenter.Instance.Clear();
                SelectedLog = null;
                setupAvailableMessages();
                setupAvailableLogMessages();
            }
        }

        /// <summary>
        /// Runs only while exportToFileCanExecute returns true, so SelectedLog is non-null when the
        /// export below is reached.
        /// </summary>
        private void exportToFileExecute(object param)
        {
            var logExtension = Log.LogExtension;

            // Show save file dialog.

            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Text file (*" + logExtension + ")|*" + logExtension
            };

            // Set filename field according to name of project file already loaded.

            saveFileDialog.FileName =
                Path.GetFileNameWithoutExtension(PreProject.Instance.ProjectFileName) + "." +
                logExtension;

            // Show dialog and act if user pressed save button.

            if (saveFileDialog.ShowDialog() == true)
            {
                var filename = saveFileDialog.FileName;
                SelectedLog.ExportToFile(filename);
            }
        }

        /// <summary>
        /// The command system polls this to enable or disable the export button whenever
        /// SelectedLog is set or cleared.
        /// </summary>
        private bool exportToFileCanExecute(object param)
        {
            return SelectedLog != null;
        }

        /// <summary>
        /// The parameter carries a log id and is turned into text, then parsed, so it must be
        /// non-null and hold an integer; otherwise it throws. For example, "3" looks up log 3. An
        /// unknown id leaves the selection and tab unchanged.
        /// </summary>
        private void switchToLogExecute(object param)
        {
            var logId = int.Parse(param.ToString());
            var log = LoggingCenter.Instance.TryFindLog(logId);

            if (log != null)
            {
                // Setting the log first rebuilds its list, so tab 1 already shows the filtered
                // records when the switch below raises the text notifications.
                SelectedLog = log;
                SelectedTabIndex = 1;
            }
        }

        /// <summary>
        /// Fills every type filter with the same value through setFlagToAll, which rebuilds once
        /// instead of eight times.
        /// </summary>
        private void showAllMessagesExecute(object param)
        {
            setFlagToAll(true);
        }

        private void showNoMessagesExecute(object param)
        {
            setFlagToAll(false);
        }

        /// <summary>
        /// Flips each flag through the backing fields rather than the setters, so the lists are
        /// rebuilt once instead of eight times. For example, if only Errors was shown, every type
        /// except Errors becomes visible.
        /// </summary>
        private void showInvertMessagesExecute(object param)
        {
            _showSuccesses = _wasShownSuccesses = !_showSuccesses;
            _showInformations = _wasShownInformations = !_showInformations;
            _showWarnings = _wasShownWarnings = !_showWarnings;
            _showErrors = _wasShownErrors = !_showErrors;
            _showFatalErrors = _wasShownFatalErrors = !_showFatalErrors;
            _showEvents = _wasShownEvents = !_showEvents;
            _showQuestions = _wasShownQuestions = !_showQuestions;
            _showCommands = _wasShownCommands = !_showCommands;

            // Because the setters were bypassed, the view needs these explicit notifications to
            // update its checkboxes.
            RaisePropertyChanged(() => ShowSuccesses);
            RaisePropertyChanged(() => ShowInformations);
            RaisePropertyChanged(() => ShowWarnings);
            RaisePropertyChanged(() => ShowErrors);
            RaisePropertyChanged(() => ShowFatalErrors);
            RaisePropertyChanged(() => ShowEvents);
            RaisePropertyChanged(() => ShowQuestions);
            RaisePropertyChanged(() => ShowCommands);

            setupAvailableMessages();
            setupAvailableLogMessages();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Assigns each instance flag and its static copy in one chained statement, so they stay
        /// equal, and then rebuilds both lists once.
        /// </summary>
        private void setFlagToAll(bool flag)
        {
            _showSuccesses = _wasShownSuccesses = flag;
            _showInformations = _wasShownInformations = flag;
            _showWarnings = _wasShownWarnings = flag;
            _showErrors = _wasShownErrors = flag;
            _showFatalErrors = _wasShownFatalErrors = flag;
            _showEvents = _wasShownEvents = flag;
            _showQuestions = _wasShownQuestions = flag;
            _showCommands = _wasShownCommands = flag;

            RaisePropertyChanged(() => ShowSuccesses);
            RaisePropertyChanged(() => ShowInformations);
            RaisePropertyChanged(() => ShowWarnings);
            RaisePropertyChanged(() => ShowErrors);
            RaisePropertyChanged(() => ShowFatalErrors);
            RaisePropertyChanged(() => ShowEvents);
            RaisePropertyChanged(() => ShowQuestions);
            RaisePropertyChanged(() => ShowCommands);

            setupAvailableMessages();
            setupAvailableLogMessages();
        }

        /// <summary>
        /// Passes the current selection so it is kept when it is still visible, then re-announces
        /// SelectedMessage after the list has been refilled.
        /// </summary>
        private void setupAvailableMessages()
        {
            setupMessages(MessageCenter.Instance.Messages, AvailableMessages, SelectedMessage);
            RaisePropertyChanged(() => SelectedMessage);
        }

        /// <summary>
        /// The list is cleared before the null check, so having no selected log always produces an
        /// empty list and a null selection.
        /// </summary>
        private void setupAvailableLogMessages()
        {
            AvailableLogMessages.Clear();

            if (SelectedLog == null)
            {
                SelectedLogMessage = null;
                return;
            }

            setupMessages(SelectedLog.Records, AvailableLogMessages, SelectedLogMessage);
            RaisePropertyChanged(() => SelectedLogMessage);
        }

        /// <summary>
        /// The caller's selection comes in as a parameter, so changing the local copy does not
        /// change any property; the result is sent back through the matching property near the end.
        /// </summary>
        private void setupMessages(ObservableCollection<ExtendedMessage> sourceMessages,
            ObservableCollection<ExtendedMessage> targetMessages, ExtendedMessage selectedMessage)
        {
            targetMessages.Clear();

            foreach (var m in sourceMessages)
            {
                // Starts as true, so a message whose type matches none of the eight cases is
                // always shown, whatever the flags are.
                var show = true;

                switch (m.MessageType)
                {
                    case MessageType.Success:
                        show = ShowSuccesses;
                        break;
                    case MessageType.Information:
                        show = ShowInformations;
                        break;
                    case MessageType.Warning:
                        show = ShowWarnings;
                        break;
                    case MessageType.Error:
                        show = ShowErrors;
                        break;
                    case MessageType.FatalError:
                        show = ShowFatalErrors;
                        break;
                    case MessageType.Event:
                        show = ShowEvents;
                        break;
                    case MessageType.Question:
                        show = ShowQuestions;
                        break;
                    case MessageType.Command:
                        show = ShowCommands;
                        break;
                }

                if (show == true)
                {
                    targetMessages.Add(m);
                }
            }

            // Try to select the last message in list if there is no other selected message.

            if (selectedMessage == null || targetMessages.Contains(selectedMessage) == false)
            {
                selectedMessage = targetMessages.LastOrDefault();

                // Compares references to tell which list was rebuilt, so the fallback selection
                // reaches the correct property.
                if (targetMessages == AvailableMessages)
                {
                    SelectedMessage = selectedMessage;
                }
                else
                {
                    SelectedLogMessage = selectedMessage;
                }
            }

            // Raised in every case, because a kept selection does not pass through a setter that
            // would notify the text properties.
            RaisePropertyChanged(() => SelectedShortMessage);
            RaisePropertyChanged(() => SelectedDetailedMessage);
        }

        /// <summary>
        /// Only the history list follows changes to the message center; the log lists are rebuilt
        /// only when the filter or the chosen log changes.
        /// </summary>
        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            setupAvailableMessages();
        }

        #endregion

        /// <summary>
        /// Without this unsubscription, the message center would keep a reference to this view
        /// model through the handler and keep rebuilding its lists after the dialog is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MessageCenter.Instance.Messages.CollectionChanged -= Messages_CollectionChanged;
            base.Dispose(disposing);
        }
    }
}
