/*
 * Keeps an application-wide list of ExtendedMessage entries together with the most recent one, and
 * can echo a message in a modal MessageBoxExt dialog. Each typed helper funnels into NewMessage.
 * NewMessage appends the entry, updates LastMessage, calls EventsHelper.DoEvents, and shows the
 * dialog only when asked. StartEventMessage and EndEventMessage share one Stopwatch, so timed
 * events only measure correctly in non-overlapping pairs. The class also exposes command objects,
 * one of which clears LastMessage while leaving the list intact.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.Messaging;


public sealed class MessageCenter : ObservableObject
{

    #region Singleton

    private static readonly MessageCenter _instance;

    /// <summary>
    /// The single instance is created in the static constructor, so it exists before first use and
    /// is built only once.
    /// </summary>
    static MessageCenter() 
    {
        _instance = new MessageCenter();
    }

    public static MessageCenter Instance { get { return _instance; } }

    #endregion

    #region Fields

    /// <summary>
    /// Exposed as-is through Messages and never replaced. Clear empties it in place, so bound views
    /// keep the same collection.
    /// </summary>
    private ObservableCollection<ExtendedMessage> _messages = new();
    private ExtendedMessage _lastMessage;
    /// <summary>
    /// One timer shared by every StartEventMessage and EndEventMessage call, and also exposed
    /// through StopWatch.
    /// </summary>
    private Stopwatch _stopWatch;
    private MessageCenterClearLastCommand _clearLastMessageCommand = new();
    private MessageCenterClearAllCommand _clearAllMessagesCommand = new();

    #endregion

    #region Constructors

    private MessageCenter()
    {
        _stopWatch = new Stopwatch();
    }

    #endregion


    #region Properties

    public ObservableCollection<ExtendedMessage> Messages
    {
        get { return _messages; }
    }

    public ExtendedMessage LastMessage
    {
        get { return _lastMessage; }
        set { this.SetProperty(ref _lastMessage, value); }
    }

    #endregion



    #region Public

    /// <summary>
    /// Resets both the list and LastMessage. The clear-last command resets only LastMessage.
    /// </summary>
    public void Clear()
    {
        _messages.Clear();
        this.LastMessage = null;
    }

    /// <summary>
    /// Every message path ends here. The entry is stored even when showBox is false. The result is
    /// None unless a dialog was shown. Event and Command entries return None even with showBox,
    /// because ShowBox opens no dialog for them.
    /// </summary>
    public MessageBoxResult NewMessage(
        MessageType messageType,
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        ExtendedMessage newMessage = new(messageType, shortMessage, detailedMessage, seeLog);
        _messages.Add(newMessage);
        this.LastMessage = newMessage;

        // Runs after the list and LastMessage are updated and before any dialog opens.
        EventsHelper.DoEvents();

        if (showBox)
        {
            return this.ShowBox(messageType, shortMessage, detailedMessage);
        }

        return MessageBoxResult.None;
    }

    public MessageBoxResult InfoMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.Information,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    public MessageBoxResult SuccessMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.Success,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    public MessageBoxResult WarningMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.Warning,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    public MessageBoxResult ErrorMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.Error,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    public MessageBoxResult FatalMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.FatalError,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    /// <summary>
    /// Appends the current local time to the message with 0 to 3 fractional-second digits. A
    /// decimals value of 0 or less gives whole seconds, and anything above 3 gives three digits.
    /// For example, "Load" with decimals 2 at 14:03:07.258 becomes "Load at 14:03:07.25", because
    /// the f specifiers truncate rather than round.
    /// </summary>
    public MessageBoxResult EventMessage(
        string shortMessage,
        string detailedMessage = null,
        int decimals = 0,
        bool showBox = false,
        Log seeLog = null)
    {
        string format = "HH:mm:ss";
        if (decimals > 0)
        {
            if (decimals == 1)
            {
                format += ".f";
            }
            else if (decimals == 2)
            {
                format += ".ff";
            }
            else if (decimals >= 3)
            {
                format += ".fff";
            }
        }
        string message = string.Format("{0} at {1}", shortMessage, DateTime.Now.ToString(format));

        MessageBoxResult r = this.NewMessage(
            MessageType.Event,
            message,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    /// <summary>
    /// Starts the shared stopwatch without resetting it. Only EndEventMessage resets it, so a
    /// second Start while the timer is running keeps counting from the earlier Start.
    /// </summary>
    public MessageBoxResult StartEventMessage(string shortMessage, string detailedMessage = null, bool showBox = false)
    {
        _stopWatch.Start();
        return this.NewMessage(MessageType.Event, shortMessage, detailedMessage, showBox);
    }

    /// <summary>
    /// Stops the shared stopwatch, reads the elapsed time, and resets it for the next pair.
    /// MessageLoggingCenter appends that time using decimals digits, with a default of 1. If pairs
    /// overlap, the first End resets the timer for both, so a later End reports zero.
    /// </summary>
    public MessageBoxResult EndEventMessage(string shortMessage, string detailedMessage = null, bool showBox = false, int decimals = 1, Log seeLog = null, MessageType messageType = MessageType.Event)
    {
        _stopWatch.Stop();
        TimeSpan ts = _stopWatch.Elapsed;
        _stopWatch.Reset();

        string message = MessageLoggingCenter.AppendElapsedTimeToMessage(shortMessage, ts, decimals);

        return this.NewMessage(messageType, message, detailedMessage, showBox, seeLog);
    }

    /// <summary>
    /// This method and EndEventMessageWithoutTime never touch the stopwatch, so they can be mixed
    /// freely with timed pairs.
    /// </summary>
    public MessageBoxResult StartEventMessageWithoutTime(string shortMessage, string detailedMessage = null, bool showBox = false)
    {
        return this.NewMessage(MessageType.Event, shortMessage, detailedMessage, showBox);
    }

    public MessageBoxResult EndEventMessageWithoutTime(string shortMessage, string detailedMessage = null, bool showBox = false)
    {
        return this.NewMessage(MessageType.Event, shortMessage, detailedMessage, showBox);
    }

    public MessageBoxResult CommandMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.Command,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    public MessageBoxResult QuestionMessage(
        string shortMessage,
        string detailedMessage = null,
        bool showBox = false,
        Log seeLog = null)
    {
        MessageBoxResult r = this.NewMessage(
            MessageType.Question,
            shortMessage,
            detailedMessage,
            showBox,
            seeLog);
        return r;
    }

    #endregion

    #region Private

    /// <summary>
    /// Picks the dialog helper that matches the type. Event, Command and any other unlisted type
    /// open nothing and return None.
    /// </summary>
    private MessageBoxResult ShowBox(
        MessageType messageType,
        string shortMessage,
        string detailedMessage)
    {
        var t = messageType switch
        {
            MessageType.None => MessageBoxExt.Message(shortMessage, detailedMessage),
            MessageType.Information => MessageBoxExt.Info(shortMessage, detailedMessage),
            MessageType.Success => MessageBoxExt.Success(shortMessage, detailedMessage),
            MessageType.Warning => MessageBoxExt.Warning(shortMessage, detailedMessage),
            MessageType.Error => MessageBoxExt.Error(shortMessage, detailedMessage),
            MessageType.FatalError => MessageBoxExt.Fatal(shortMessage, detailedMessage),
            MessageType.Question => MessageBoxExt.Question(shortMessage, detailedMessage),
            _ => MessageBoxResult.None
        };

        return t;
    }

    #endregion

    #region Utility

    public Stopwatch StopWatch { get { return _stopWatch; } }

    /// <summary>
    /// Calls to this method are removed from builds without the DEBUG symbol. Nanoseconds per tick
    /// uses integer division: a frequency of 10,000,000 ticks per second gives 1,000,000,000 /
    /// 10,000,000 = 100.
    /// </summary>
    [Conditional("DEBUG")]
    public static void StopwatchProperties()
    {
        bool isHighRes = Stopwatch.IsHighResolution;
        long freq = Stopwatch.Frequency;
        long nanosecondsPerTick = (1000L * 1000L * 1000L) / freq;
    }

    #endregion

    #region Commands

    public MessageCenterClearLastCommand ClearLastMessageCommand
    {
        get { return _clearLastMessageCommand; }
    }

    public MessageCenterClearAllCommand ClearAllMessagesCommand
    {
        get { return _clearAllMessagesCommand; }
    }
    #endregion Commands
}



/// <summary>
/// Clears only LastMessage and keeps the list in MessageCenter.Messages. It always acts on the
/// singleton, so its parameter is ignored.
/// </summary>
public class MessageCenterClearLastCommand : ICommand
{
    public void Execute(object parameter)
    {
        MessageCenter.Instance.LastMessage = null;
    }

    public bool CanExecute(object parameter)
    {
        return MessageCenter.Instance.LastMessage != null;
    }

    /// <summary>
    /// Forwarded to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on its own
    /// requery cycles rather than when LastMessage changes.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }
}
