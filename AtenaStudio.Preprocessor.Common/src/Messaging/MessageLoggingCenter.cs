using System;
using System.Text;
using System.Windows;
using System.Windows.Input;

using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using Button = System.Windows.Controls.Button;

namespace AtenaStudio.Preprocessor.Messaging
{
    /// <summary>
    /// Represents a mediator object which is supposed to contain references to the message loggin objects - thus allowing to
    /// completely isolate all the compinents (objects) of preprocessor.
    /// There is also the single Instance of the mediator that can be used to isolate the whole application or a subset of the
    /// components attached to different mediators.
    /// 
    /// Depending on the active state, a message is recorded to the active log, kept as the cursor message
    /// or passed to the MessageCenter, which handles the UI, the log file and the pop-up boxes.
    /// </summary>
    public class MessageLoggingCenter
    {
        #region Static (Containing the MediatorInstance singleton)

        // MediatorInstance singleton
        private static readonly MessageLoggingCenter _instance;

        // Class constructor
        static MessageLoggingCenter()
        {
            // The constructor is private and empty, so the static constructor gives the only
            // instance.
            _instance = new MessageLoggingCenter();
        }

        public static MessageLoggingCenter Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Constructor

        private MessageLoggingCenter()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new message (string) to it's coresponding container(s) stoting all types of preprocessor messages.
        /// When logging is active, the message is recorded to the active log; while the cursor is interacting
        /// (and no box is demanded), it is kept as the cursor message; otherwise it is passed to the MessageCenter.
        /// </summary>
        /// <param name="messageType">Defines the type of the message bering added to the mediator (container)</param>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult NewMessage(MessageType messageType, string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            // The order of checks matters: an active log takes every message, even one asking for
            // a box, and nothing reaches the UI.
            if (ActiveState.Logging)
            {
                ActiveState.Log.Record(messageType, shortMessage, detailedMessage);
                return MessageBoxResult.None;
            }
            else if (ActiveState.CursorInteracting && !ActiveState.CommandLineExecuted && !showBox)
            {
                ActiveState.CursorMessage = new Tuple<MessageType, string>(messageType, shortMessage);
                return MessageBoxResult.OK;
            }

            return MessageCenter.Instance.NewMessage(messageType, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a new informative message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult InfoMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.Information, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a new success message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult SuccessMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.Success, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a new warning message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult WarningMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.Warning, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a new error message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult ErrorMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.Error, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a fatal error message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult FatalMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.FatalError, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a new event message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="decimals">Elapsed message's clocks decimal precision</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult EventMessage(string shortMessage, string detailedMessage = null, int decimals = 0, Log seeLog = null)
        {
            // The decimals argument is not passed on, and a box is never requested for event
            // messages.
            return NewMessage(MessageType.Event, shortMessage, detailedMessage, false, seeLog);
        }

        /// <summary>
        /// Adds a new command message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult CommandMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.Command, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// Adds a new asking user message (string) to container(s) (eg. the message box).
        /// The message can then be logged / shown in different ways (eg. to the Log file etc.).
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Connection has been established, Loading exceptions....)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. raw data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message to user with pop-up window</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult QuestionMessage(string shortMessage, string detailedMessage = null, bool showBox = false, Log seeLog = null)
        {
            return NewMessage(MessageType.Question, shortMessage, detailedMessage, showBox, seeLog);
        }

        /// <summary>
        /// To mark the beginning of a common event - eg. 'Solution started', typically marked by the End message.
        /// Between the Begin and End, other message types may occur.
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Solution has been started)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. Solution related GMI data)</param>
        /// <param name="showBox">Passing 'true' forces the mediator to present the message in the pop-up window</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult StartEventMessage(string shortMessage, string detailedMessage = null, bool showBox = false)
        {
            // While logging, the start goes to the log; the showBox argument is then ignored.
            if (ActiveState.Logging) // log this event to log file immediately, because at the end of the entire event is less number of rows to flush in log
            {
                ActiveState.Log.StartEvent(shortMessage, detailedMessage);
                return MessageBoxResult.None;
            }

            return MessageCenter.Instance.StartEventMessage(shortMessage, detailedMessage, showBox);
        }

        /// <summary>
        /// To mark the end of a common event - eg. 'Analysis was started + [07:52:398 minutes]'.
        /// Between the Begin and End message, other events may occur. The elapsed time is shown with one decimal place.
        /// </summary>
        /// <param name="shortMessage">Short description (eg. Solution has been started)</param>
        /// <param name="detailedMessage">Nondescript information related to message (eg. Solution related GMI data)</param>
        /// <param name="seeLog">Represents the Log object that can be optionally passed to be used instead of the static one</param>
        /// <returns>Dialog result returned from the message box after user interaction</returns>
        public MessageBoxResult EndEventMessage(string shortMessage, string detailedMessage = null, Log seeLog = null)
        {
            if (ActiveState.Logging)
            {
                // The elapsed time is always given one decimal place here, whatever the caller
                // wants.
                ActiveState.Log.EndEvent(shortMessage, detailedMessage, 1, MessageType.Event);
                return MessageBoxResult.None;
            }

            return MessageCenter.Instance.EndEventMessage(shortMessage, detailedMessage, false, 1, seeLog, MessageType.Event);
        }

        /// <summary>
        /// Helper function to append the elapsed time to the current message.
        /// </summary>
        /// <param name="message">e.g. 'Report has been saved'</param>
        /// <param name="elapsed">Examples:
        ///     (i)   System.TimeSpan elapsed = stopWatch.Elapsed; // - with elapsed hours:minutes:seconds;
        ///     (ii)  int seconds = 15;
        ///           System.TimeSpan elapsed = TimeSpan.FromSeconds(seconds); // - with elapsed seconds;
        /// </param>
        /// <param name="decimals">Clock's precision in decimal places which alters the number of displayed digits</param>
        /// <returns>Formated message, appended with the elapsed time in format hh:mm:ss with up to 3 decimal places,
        ///          e.g. 'Report has been saved (elapsed 00:00:15.3)'</returns>
        public static string AppendElapsedTimeToMessage(string message, TimeSpan elapsed, int decimals = 1)
        {
            // Colons and dots are escaped because custom TimeSpan formats treat them as literals
            // only when escaped; hours are at most 23, so a span of a day or more drops the days.
            string clockFormat = "hh\\:mm\\:ss";

            // Zero or a negative count gives whole seconds; 3 or more gives milliseconds, so "up
            // to 3 decimal places" is the limit.
            if (decimals > 0)
            {
                switch (decimals)
                {
                    case 1:
                        clockFormat += "\\.f";
                        break;
                    case 2:
                        clockFormat += "\\.ff";
                        break;
                    default:
                        clockFormat += "\\.fff";
                        break;
                }
            }

            // For example 15.34 seconds with one decimal gives "00:00:15.3", and the result reads
            // "Report has been saved (elapsed 00:00:15.3)".
            string elapsedMessage = string.Format("{0:" + clockFormat +"}", elapsed);
            return string.Format("{0} (elapsed {1})", message, elapsedMessage);
        }

        #endregion
    }

    /// <summary>
    /// Message logging command for cleaning all messages.
    /// </summary>
    public class MessageCenterClearAllCommand : ICommand
    {
        /// <summary>
        /// Method body for clear all messages command.
        /// </summary>
        public void Execute(object parameter)
        {
            MessageCenter.Instance.Clear();
        }

        /// <summary>
        /// This event is to enable and disable the related controls appropriately whenever the command state changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Tied to WPF's RequerySuggested, so the Clear button's state is checked again
            // whenever WPF re-queries commands, not when messages change.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Determines whether all Message Center messages can be cleared.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return MessageCenter.Instance.Messages.Count != 0;
        }
    }

    /// <summary>
    /// The extended message type carrying the information - type of message, short message, detailed message,
    /// date and time of creation and Log related to the message itself.
    /// To instantiate a new message class only (without simultaneous logging), call the class constructor using the 'new'
    /// operator applied to the ExtendedMessage class as given in the example below.
    /// </summary>
    /// <example>
    /// // Create a message
    /// ExtendedMessage message = new ExtendedMessage(MessageType.Warning, "Something to show", null);
    /// </example>
    public sealed class ExtendedMessage
    {
        /// <summary>
        /// Constructor + properties to supply to message item stored in the list or any other message box collection container.
        /// </summary>
        public ExtendedMessage(MessageType messageType, string shortMessage, string detailedMessage, Log seeLog = null)
        {
            this.MessageType = messageType;
            this.ShortMessage = shortMessage;
            this.DetailedMessage = detailedMessage;
            // Local time is taken when the message is built, not when it is shown.
            this.DateTime = System.DateTime.Now;
            this.Log = seeLog;
        }

        /// <summary>
        /// Gets the type of message (Success | Informaton | Warning | Error | FatalError | Event | Command | Question).
        /// </summary>
        public MessageType MessageType { get; private set; }

        /// <summary>
        /// Gets the short message description.
        /// </summary>
        public string ShortMessage { get; private set; }

        /// <summary>
        /// Gets the detailed message (eg. nondescript message like xml structure).
        /// </summary>
        public string DetailedMessage { get; private set; }

        /// <summary>
        /// Gets the date and time of the message created.
        /// </summary>
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// Gets the Log to which the message is supposed to reflect.
        /// </summary>
        public Log Log { get; private set; }

        /// <summary>
        /// Overridess the basic class ToString() method to show the message descriptions + time in format e.g. "ERROR       09:05:12.3 Connection aborted".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string messageTypeName = null;

            switch (this.MessageType)
            {
                case MessageType.Success: messageTypeName = "SUCCESS"; break;
                case MessageType.Information: messageTypeName = "INFORMATION"; break;
                case MessageType.Warning: messageTypeName = "WARNING"; break;
                case MessageType.Error: messageTypeName = "ERROR"; break;
                case MessageType.FatalError: messageTypeName = "FATAL ERROR"; break;
                case MessageType.Event: messageTypeName = "EVENT"; break;
                case MessageType.Command: messageTypeName = "COMMAND"; break;
                case MessageType.Question: messageTypeName = "QUESTION"; break;

                // A type not listed leaves the name null, and the column below is then filled with
                // spaces.
                default: break;
            }

            // The type name is padded to 11 characters, the width of "INFORMATION" and "FATAL
            // ERROR", so the times line up.
            sb.AppendFormat("{0,-11} {1} {2}", messageTypeName, this.DateTime.ToString("HH:mm:ss.f"), this.ShortMessage);
            if (this.DetailedMessage != null && !String.IsNullOrWhiteSpace(this.DetailedMessage))
                sb.AppendFormat("{0}{1,23}{2}", Environment.NewLine, "", this.DetailedMessage);
            return sb.ToString();
        }
    }
}
