using System.Windows.Input;
using System.Windows.Threading;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// View model for the dialog with e-mail notification settings.
    /// </summary>
    public class EmailNotificationsViewModel : DialogViewModel
    {
        private WindowManager windowManager;
        private bool enableNotifications;
        private string emailAddress;
        private RelayCommand testConnectionCommand;
        private string testConnectionResultString;
        private Dispatcher dispatcher;
        private bool doingTest;
        private AsyncWebRequestHelper asyncWebRequestHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailNotificationsViewModel"/> class.
        /// </summary>
        /// <remarks>
        /// The values of <see cref="EnableNotifications"/> and <see cref="EmailAddress"/>
        /// are taken from <see cref="AtenaStudio.UserInterface.WindowManager"/> class, which takes it from
        /// user's settings stored by Atena Studio.
        /// </remarks>
        /// <param name="dispatcher">
        /// Dispatcher used to invoke methods on the UI thread.
        /// </param>
        public EmailNotificationsViewModel(Dispatcher dispatcher)
        {
            // Settings are read from the window manager in loadProperties and only written back in
            // OKExecute, so cancelling leaves them unchanged.
            this.windowManager = WindowManager.CurrentInstance;
            this.dispatcher = dispatcher;
            this.testConnectionCommand = new RelayCommand(this.testConnectionExecute, this.testConnectionCanExecute);
            this.loadProperties();
        }

        #region Properties

        /// <summary>
        /// Gets and sets a value indicating whether e-mail notifications are enabled.
        /// </summary>
        public bool EnableNotifications
        {
            get
            {
                return this.enableNotifications;
            }

            set
            {
                if (this.enableNotifications != value)
                {
                    this.enableNotifications = value;
                    // Any change to the settings clears the old test result, since it no longer
                    // applies to the current values.
                    this.TestConnectionResultString = string.Empty;
                    OnPropertyChanged("EnableNotifications");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating the email address to send the email to.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }

            set
            {
                if (this.emailAddress != value)
                {
                    this.emailAddress = value;
                    this.TestConnectionResultString = string.Empty;
                    OnPropertyChanged("EmailAddress");
                }
            }
        }

        /// <summary>
        /// Gets a command which should be executed when the "Test Connection" button is pressed.
        /// </summary>
        public ICommand TestConnectionCommand
        {
            get
            {
                return this.testConnectionCommand;
            }
        }

        /// <summary>
        /// Gets and sets a value indicating the result of the testing connection.
        /// </summary>
        public string TestConnectionResultString
        {
            get
            {
                return this.testConnectionResultString;
            }

            set
            {
                if (this.testConnectionResultString != value)
                {
                    this.testConnectionResultString = value;
                    OnPropertyChanged("TestConnectionResultString");
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether connection test is currently executed.
        /// </summary>
        public bool DoingTest
        {
            get
            {
                return this.doingTest;
            }

            set
            {
                if (this.doingTest != value)
                {
                    this.doingTest = value;
                    OnPropertyChanged("DoingTest");
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads properties from <see cref="WindowManager.CurrentInstance"/>.
        /// </summary>
        private void loadProperties()
        {
            this.EnableNotifications = this.windowManager.EmailNotificationsEnabled;
            this.EmailAddress = this.windowManager.ReportEmailAddress;

            if (string.IsNullOrEmpty(this.EmailAddress))
            {
                // Falls back to the last address saved by a previous OK, which is only stored when
                // it passed the e-mail check.
                this.EmailAddress = Properties.Settings.Default.LastReportEmailAddress;
            }
        }

        /// <summary>
        /// Validates whether test connection command can be executed.
        /// </summary>
        /// <param name="param">
        /// The command parameter.
        /// </param>
        /// <returns>
        /// True if the "Test connection " command can be executed, false otherwise.
        /// </returns>
        private bool testConnectionCanExecute(object param)
        {
            // The test is offered only with notifications on and no test already running, so
            // requests never overlap.
            return this.EnableNotifications && !this.doingTest;
        }

        /// <summary>
        /// Performs actions related to clicking on the "OK" button.
        /// Overrides <see cref="DialogViewModel.OKExecute"/>.
        /// </summary>
        protected override void OKExecute()
        {
            this.windowManager.EmailNotificationsEnabled = this.EnableNotifications;
            this.windowManager.ReportEmailAddress = this.EmailAddress;

            // The address goes to the window manager even when invalid; only a valid one is kept
            // as the remembered default.
            if (HelperFunctions.IsValidEmail(this.EmailAddress))
            {
                Properties.Settings.Default.LastReportEmailAddress = this.EmailAddress;
            }

            base.OKExecute();
        }

        /// <summary>
        /// Tests the connection by connecting to a remote server.
        /// </summary>
        /// <param name="param">
        /// The command parameter.
        /// </param>
        private void testConnectionExecute(object param)
        {
            this.prepareUIForTest();
            // The address is appended to the query unencoded, so characters such as '&' or '+' in
            // it reach the server as query syntax.
            string uriString = WindowManager.AtenaRuntimeMailNotificationServerUri +
                "?test=1&email=" + this.EmailAddress;
            // The callback goes through the dispatcher so it can update bound properties on the UI
            // thread.
            this.asyncWebRequestHelper = new AsyncWebRequestHelper(uriString, this.showTestConnectionResultMessage, this.dispatcher);
            this.asyncWebRequestHelper.MakeRequest();
        }

        /// <summary>
        /// Shows the message that contains the result of the connection test.
        /// </summary>
        /// <param name="message">
        /// The message containing the result of the test.
        /// </param>
        private void showTestConnectionResultMessage(string message)
        {
            this.TestConnectionResultString = message;
            this.restoreUIAfterTest();
        }

        /// <summary>
        /// Modifies some parts of the UI before connection test.
        /// </summary>
        private void prepareUIForTest()
        {
            this.TestConnectionResultString = "Testing connection...";
            this.DoingTest = true;
            // RelayCommand state is requeried through the command manager, so the button disables
            // at once instead of on the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Restores some parts of the UI after connection test is done.
        /// </summary>
        private void restoreUIAfterTest()
        {
            this.DoingTest = false;
            // Re-enables the test button after the result arrives; without this it would stay
            // disabled until the next user input.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
