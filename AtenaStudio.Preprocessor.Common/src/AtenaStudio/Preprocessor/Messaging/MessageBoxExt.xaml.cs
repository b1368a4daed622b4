/*
 * Shows a modal WPF message dialog and turns the button the user pressed into a MessageBoxResult.
 * Each public overload forwards to ShowBox. ShowBox builds a new window, fills the caption and
 * both message texts, then calls SetButtons, SetButtonTexts and SetIcon before ShowDialog blocks.
 * Button_Click stores the choice in the static _result field and closes the window. ShowBox reads
 * that field after ShowDialog returns and maps it to a result that fits the button set. Because
 * _result is shared by every instance, ShowBox resets it to None before each dialog opens.
 */
using AtenaStudio.Localization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;



namespace AtenaStudio.Preprocessor.Messaging;



/// <summary>
/// Interaction logic for MessageBoxExt.xaml
/// </summary>
public partial class MessageBoxExt : Window
{

    #region Constructors

    /// <summary>
    /// Sends all four buttons to one click handler, which tells them apart by their Name.
    /// </summary>
    public MessageBoxExt()
    {
        this.InitializeComponent();

        if (this.Owner != null && this.Owner.IsLoaded && Application.Current != null && Application.Current.MainWindow != null)
        {
            this.Owner = Application.Current.MainWindow;
        }

        this.CancelButton.Click += this.Button_Click;
        this.NoButton.Click += this.Button_Click;
        this.OkButton.Click += this.Button_Click;
        this.YesButton.Click += this.Button_Click;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Holds the last button pressed and is shared by every instance. Button_Click sets it and
    /// ShowBox reads it once ShowDialog returns. It stays None when the window closes without a
    /// button, for example through the title bar.
    /// </summary>
    private static MessageBoxResult _result;

    #endregion

    #region Internal

    /// <summary>
    /// Maps the clicked button's Name to a result. The names in the XAML must match the field names
    /// given to nameof, otherwise the click yields None. Closing the window ends the ShowDialog
    /// call that ShowBox is waiting on.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        _result = (sender as Button).Name switch
        {
            nameof(this.CancelButton) => MessageBoxResult.Cancel,
            nameof(this.NoButton) => MessageBoxResult.No,
            nameof(this.OkButton) => MessageBoxResult.OK,
            nameof(this.YesButton) => MessageBoxResult.Yes,
            _ => MessageBoxResult.None
        };
        e.Handled = true;
        this.Close();
    }

    /// <summary>
    /// Chooses which buttons stay visible and which one is the default. The default gets IsDefault,
    /// so Enter presses it, and Medium weight instead of Normal. This method only collapses buttons
    /// and never makes one visible, so it relies on the XAML for visibility. A defaultButton that
    /// does not fit the set falls to the first choice: for example, OKCancel with Yes makes OK the
    /// default. An unlisted button value leaves all four buttons as they are.
    /// </summary>
    private static void SetButtons(MessageBoxExt box, MessageBoxButton button, MessageBoxDefaultButton defaultButton)
    {
        // Weights are reset first so that only the chosen default ends up highlighted.
        box.YesButton.FontWeight = FontWeights.Normal;
        box.NoButton.FontWeight = FontWeights.Normal;
        box.CancelButton.FontWeight = FontWeights.Normal;
        box.OkButton.FontWeight = FontWeights.Normal;

        var boldWeight = FontWeights.Medium;

        switch (button)
        {
            case MessageBoxButton.OK:
                box.YesButton.Visibility = Visibility.Collapsed;
                box.NoButton.Visibility = Visibility.Collapsed;
                box.CancelButton.Visibility = Visibility.Collapsed;
                box.OkButton.IsDefault = true;
                box.OkButton.FontWeight = boldWeight;
                break;
            case MessageBoxButton.OKCancel:
                box.YesButton.Visibility = Visibility.Collapsed;
                box.NoButton.Visibility = Visibility.Collapsed;
                if (defaultButton == MessageBoxDefaultButton.Cancel)
                {
                    box.CancelButton.IsDefault = true;
                    box.CancelButton.FontWeight = boldWeight;
                }
                else
                {
                    box.OkButton.IsDefault = true;
                    box.OkButton.FontWeight = boldWeight;
                }
                break;
            case MessageBoxButton.YesNo:
                box.OkButton.Visibility = Visibility.Collapsed;
                box.CancelButton.Visibility = Visibility.Collapsed;
                if (defaultButton == MessageBoxDefaultButton.No)
                {
                    box.NoButton.IsDefault = true;
                    box.NoButton.FontWeight = boldWeight;
                }
                else
                {
                    box.YesButton.IsDefault = true;
                    box.YesButton.FontWeight = boldWeight;
                }
                break;
            case MessageBoxButton.YesNoCancel:
                box.OkButton.Visibility = Visibility.Collapsed;
                if (defaultButton == MessageBoxDefaultButton.Cancel)
                {
                    box.CancelButton.IsDefault = true;
                    box.CancelButton.FontWeight = boldWeight;
                }
                else if (defaultButton == MessageBoxDefaultButton.No)
                {
                    box.NoButton.IsDefault = true;
                    box.NoButton.FontWeight = boldWeight;
                }
                else
                {
                    box.YesButton.IsDefault = true;
                    box.YesButton.FontWeight = boldWeight;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Overrides button captions by fixed position: index 0 is OK, 1 is Yes, 2 is No and 3 is
    /// Cancel. A shorter array, or a null, empty or blank entry, keeps that button's existing
    /// caption. Entries past the fourth are ignored. For example, { null, "Save", "Discard" }
    /// relabels only Yes and No.
    /// </summary>
    private static void SetButtonTexts(MessageBoxExt box, string[] buttonTexts)
    {
        if (buttonTexts == null) return;
        if (buttonTexts.Count() > 0 && !string.IsNullOrWhiteSpace(buttonTexts[0])) box.OkButton.Content = buttonTexts[0];
        if (buttonTexts.Count() > 1 && !string.IsNullOrWhiteSpace(buttonTexts[1])) box.YesButton.Content = buttonTexts[1];
        if (buttonTexts.Count() > 2 && !string.IsNullOrWhiteSpace(buttonTexts[2])) box.NoButton.Content = buttonTexts[2];
        if (buttonTexts.Count() > 3 && !string.IsNullOrWhiteSpace(buttonTexts[3])) box.CancelButton.Content = buttonTexts[3];
    }

    /// <summary>
    /// Takes the icon image from the window resources by key. None hides the icon. Event, and any
    /// type not listed, leaves the icon as it is.
    /// </summary>
    private static void SetIcon(MessageBoxExt box, MessageType messageType)
    {
        switch(messageType)
        {
            case MessageType.None:
                box.MessageIcon.Visibility = Visibility.Collapsed;
                break;
            case MessageType.Information:
                box.MessageIcon.Source = (box.Resources["InfoIcon"] as Image).Source;
                break;
            case MessageType.Success:
                box.MessageIcon.Source = (box.Resources["SuccessIcon"] as Image).Source;
                break;
            case MessageType.Warning:
                box.MessageIcon.Source = (box.Resources["WarningIcon"] as Image).Source;
                break;
            case MessageType.Error:
                box.MessageIcon.Source = (box.Resources["ErrorIcon"] as Image).Source;
                break;
            case MessageType.FatalError:
                box.MessageIcon.Source = (box.Resources["FatalIcon"] as Image).Source;
                break;
            case MessageType.Question:
                box.MessageIcon.Source = (box.Resources["QuestionIcon"] as Image).Source;
                break;
            case MessageType.Event:
            default:
                break;
        }
    }

    /// <summary>
    /// Builds, configures and shows one dialog, blocking until it closes. It then turns the stored
    /// button into a result that is valid for the button set. OK always yields OK, even when the
    /// window is closed without a button. OKCancel yields OK only for the OK button and Cancel
    /// otherwise. YesNo and YesNoCancel pass Yes or No through and give Cancel for anything else,
    /// including a close through the title bar. Any other button value returns None.
    /// </summary>
    private static MessageBoxResult ShowBox(
        MessageType messageType,
        string caption,
        string shortMessage,
        string detailedMessage,
        MessageBoxButton button,
        MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.OK,
        string[] buttonTexts = null)
    {

        MessageBoxExt box = new MessageBoxExt();
        box.Title = caption;
        box.ShortMessage.Text = shortMessage;
        box.DetailedMessage.Text = detailedMessage;
        SetButtons(box, button, defaultButton);
        if (buttonTexts != null) SetButtonTexts(box, buttonTexts);
        SetIcon(box, messageType);
        // Cleared before the dialog is shown so that a result left by an earlier dialog cannot
        // carry into this one.
        _result = MessageBoxResult.None;
        box.ShowDialog();

        MessageBoxResult r = MessageBoxResult.None;
        switch(button)
        {
            case MessageBoxButton.OK:
                r = MessageBoxResult.OK;
                break;
            case MessageBoxButton.OKCancel:
                r = (_result == MessageBoxResult.OK) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                break;
            case MessageBoxButton.YesNo:
            case MessageBoxButton.YesNoCancel:
                r = (_result == MessageBoxResult.Yes || _result == MessageBoxResult.No) ? _result : MessageBoxResult.Cancel;
                break;
        }

        return r;
    }

    #endregion

    #region Public

    /// <summary>
    /// The shorter Show overloads fill in defaults for what they leave out: no icon, the localized
    /// Messages.Message caption, and a lone OK button as the default.
    /// </summary>
    public static MessageBoxResult Show(string shortMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.None,
            Messages.Message,
            shortMessage,
            null,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK
            );
        return result;
    }

    public static MessageBoxResult Show(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.None,
            Messages.Message,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK
            );
        return result;
    }

    public static MessageBoxResult Show(string caption, string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.None,
            caption,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK
            );
        return result;
    }

    public static MessageBoxResult Show(MessageType messageType, string caption, string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            messageType,
            caption,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK
            );
        return result;
    }

    public static MessageBoxResult Show(MessageType messageType, string caption, string shortMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            messageType,
            caption,
            shortMessage,
            string.Empty,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK
            );
        return result;
    }

    public static MessageBoxResult Show(MessageType messageType, string caption, string shortMessage, string detailedMessage, MessageBoxButton button)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            messageType,
            caption,
            shortMessage,
            detailedMessage,
            button,
            MessageBoxDefaultButton.OK
            );
        return result;
    }

    public static MessageBoxResult Show(MessageType messageType, string caption, string shortMessage, string detailedMessage, MessageBoxButton button, MessageBoxDefaultButton defaultButton)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            messageType,
            caption,
            shortMessage,
            detailedMessage,
            button,
            defaultButton);
        return result;
    }

    /// <summary>
    /// The entries of buttonNames go to SetButtonTexts, so they are captions ordered OK, Yes, No,
    /// Cancel, not button names.
    /// </summary>
    public static MessageBoxResult Show(MessageType messageType, string caption, string shortMessage, string detailedMessage, MessageBoxButton button, MessageBoxDefaultButton defaultButton, string[] buttonNames)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            messageType,
            caption,
            shortMessage,
            detailedMessage,
            button,
            defaultButton,
            buttonNames
            );
        return result;
    }

    /// <summary>
    /// The helpers from here on each pair an icon type with a matching localized caption. All of
    /// them except Question show only OK unless a button set is passed.
    /// </summary>
    public static MessageBoxResult Message(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.None,
            Messages.Message,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Info(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Information,
            Messages.Information,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Success(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Success,
            Messages.SuccessEx,
            shortMessage, detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Warning(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Warning,
            Messages.WarningEx,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK,
            null);
        return result;
    }

    /// <summary>
    /// With OKCancel the result is OK only for the OK button and Cancel for anything else, as
    /// mapped in ShowBox.
    /// </summary>
    public static MessageBoxResult Warning(string shortMessage, string detailedMessage, MessageBoxButton button)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Warning,
            Messages.WarningEx,
            shortMessage,
            detailedMessage,
            button,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Error(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Error,
            Messages.ErrorEx,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Error(string shortMessage, string detailedMessage, MessageBoxButton button)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Error,
            Messages.ErrorEx,
            shortMessage,
            detailedMessage,
            button,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Fatal(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.FatalError,
            Messages.FatalErrorEx,
            shortMessage,
            detailedMessage,
            MessageBoxButton.OK,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    public static MessageBoxResult Fatal(string shortMessage, string detailedMessage, MessageBoxButton button)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.FatalError,
            Messages.FatalErrorEx,
            shortMessage,
            detailedMessage,
            button,
            MessageBoxDefaultButton.OK,
            null
            );
        return result;
    }

    /// <summary>
    /// Shows Yes and No with Yes as the default. The result is Yes or No, or Cancel when the window
    /// is closed without a choice.
    /// </summary>
    public static MessageBoxResult Question(string shortMessage, string detailedMessage)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Question,
            Messages.Question,
            shortMessage,
            detailedMessage,
            MessageBoxButton.YesNo,
            MessageBoxDefaultButton.Yes,
            null
            );
        return result;
    }

    /// <summary>
    /// Passes Yes as the default button whatever set is given. With OKCancel, SetButtons falls back
    /// to OK as the default, and with OK there is no other choice.
    /// </summary>
    public static MessageBoxResult Question(string shortMessage, string detailedMessage, MessageBoxButton button)
    {
        MessageBoxResult result = MessageBoxExt.ShowBox(
            MessageType.Question,
            Messages.Question,
            shortMessage,
            detailedMessage,
            button,
            MessageBoxDefaultButton.Yes,
            null
            );
        return result;
    }

    #endregion

}
