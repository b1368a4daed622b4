namespace AtenaStudio.Preprocessor.ViewModel
{
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.UserInterface;

    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using ExtendedMessage = AtenaStudio.Preprocessor.Messaging.ExtendedMessage;
    using MessageCenter = AtenaStudio.Preprocessor.Messaging.MessageCenter;

    /// <summary>
    /// Модель отображения сообщения последней операции
    /// </summary>
    public class MessagesShortViewModel : ObservableObject
    {
        #region Private fields

        /// <summary>
        /// Last message
        /// </summary>
        private ExtendedMessage _selectedMessage;

        /// <summary>
        /// Команда переключения на вкладку "Журнал"
        /// </summary>
        private RelayCommand _switchToLogCommand;

        /// <summary>
        /// Команда очистки всего журнала
        /// </summary>
        private RelayCommand _clearAllMessagesCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        public MessagesShortViewModel()
        {
            _switchToLogCommand = new RelayCommand(switchToLogExecute);
            _clearAllMessagesCommand = new RelayCommand(clearAllMessagesExecute);
            AvailableMessages = MessageCenter.Instance.Messages;
            // Shows the first message that already exists, or null if there are none.
            SelectedMessage = AvailableMessages.FirstOrDefault();

            // The handler is attached to the shared message list, so it holds on to this view
            // model for as long as the list lives.
            MessageCenter.Instance.Messages.CollectionChanged += Messages_CollectionChanged;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Команда переключения на вкладку "Журнал"
        /// </summary>
        public RelayCommand SwitchToLogCommand
        {
            get { return _switchToLogCommand; }
        }

        /// <summary>
        /// Команда очистки всего журнала
        /// </summary>
        public RelayCommand ClearAllMessagesCommand
        {
            get { return _clearAllMessagesCommand; }
        }

        /// <summary>
        /// Список доступных сообщений
        /// </summary>
        public ObservableCollection<ExtendedMessage> AvailableMessages { get; private set; }

        /// <summary>
        /// Получает или задает последнее сообщение, которое нужно выводить после выполнения каждой команды
        /// </summary>
        public ExtendedMessage SelectedMessage
        {
            get { return _selectedMessage; }
            set { SetProperty(ref _selectedMessage, value, () => SelectedMessage); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Метод обработки событий команды SwitchToLogCommand
        /// </summary>
        /// <param name="param">Параметры выполнения команды</param>
        private void switchToLogExecute(object param)
        {
            // A new messages view model is built each time, and the dialog is opened with it after
            // the switch to the log tab.
            MessagesViewModel vm = new MessagesViewModel();
            vm.SwitchToLogCommand.Execute(param);
            PreWindowManager.Instance.ShowDialog(DialogTypes.Messages, false, vm);
        }

        /// <summary>
        /// Метод обработки событий команды ClearAllMessagesCommand
        /// </summary>
        /// <param name="param">Параметры выполнения команды</param>
        private void clearAllMessagesExecute(object param)
        {
            // Clearing goes through a temporary messages view model so that this panel and the
            // full dialog clear messages the same way.
            MessagesViewModel vm = new MessagesViewModel();
            vm.ClearAllCommand.Execute(param);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Вызывается при изменении содержимого списка всех сообщений
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the list, including clearing it, selects the newest message, or null
            // if the list is empty.
            SelectedMessage = AvailableMessages.LastOrDefault();
            // Raised by hand because the collection reference stays the same and bindings would
            // otherwise not re-read it.
            RaisePropertyChanged(() => AvailableMessages);
        }
        #endregion
    }
}
