using AtenaStudio.Localization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Messaging
{
    /// <summary>
    /// Interaction logic for MessageBoxStd.xaml
    /// </summary>
    public partial class MessageBoxStd : Window
    {
        /// <summary>
        /// The result is static, so it is shared by every instance; ShowBox reads it after
        /// ShowDialog returns, and a second box opened before that point would overwrite it.
        /// </summary>
        private static MessageBoxResult _result;

        public MessageBoxStd()
        {
            InitializeComponent();

            // Resets the shared result so a box closed without a button click (for example with
            // the title bar close) does not report the previous box's choice.
            _result = MessageBoxResult.None;

            // Move to the centre of the main application window:
            if (Owner != null && Owner.IsLoaded && Application.Current != null && Application.Current.MainWindow != null)
            {
                // Runs only when Owner is already set. A freshly constructed window has no owner,
                // so the main window is not assigned here and CenterOwner has nothing to centre on
                // unless a caller sets Owner.
                Owner = Application.Current.MainWindow;
            }

            // Add event handler routines:
            CancelButton.Click += new RoutedEventHandler(Button_Click);
            // All four buttons share one handler, which tells them apart by their XAML x:Name, so
            // renaming a button in the XAML needs a matching case below.
            NoButton.Click += new RoutedEventHandler(Button_Click);
            OkButton.Click += new RoutedEventHandler(Button_Click);
            YesButton.Click += new RoutedEventHandler(Button_Click);
        }

        /// <summary>
        /// Available button clicked.
        /// </summary>
        /// <param name="sender">Event from the owner.</param>
        /// <param name="e">Event args.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Maps the clicked button's name to a result. The cast assumes the sender is a Button,
            // and an unknown name gives None.
            switch ((sender as Button).Name)
            {
                case "CancelButton":
                    _result = MessageBoxResult.Cancel;
                    break;
                case "NoButton":
                    _result = MessageBoxResult.No;
                    break;
                case "OkButton":
                    _result = MessageBoxResult.OK;
                    break;
                case "YesButton":
                    _result = MessageBoxResult.Yes;
                    break;
                default:
                    _result = MessageBoxResult.None;
                    break;
            }
            // Marks the click as handled so it does not bubble further before the window closes
            // and ShowDialog returns.
            e.Handled = true;
            this.Close();
        }

        /// <summary>
        /// Sets the buttons on the Standard Windows Message Box.  Must only be called once.
        /// </summary>
        /// <param name="box"></param>
        /// <param name="button"></param>
        /// <param name="defaultButton"></param>
        private static void SetButtons(MessageBoxStd box, MessageBoxButton button, MessageBoxDefaultButton defaultButton)
        {
            // Every button is first reset to normal weight, and then only the default button is
            // made Medium. The XAML sets no weight, so this reset only matters if a box is
            // configured twice.
            box.YesButton.FontWeight = FontWeights.Normal;
            box.NoButton.FontWeight = FontWeights.Normal;
            box.CancelButton.FontWeight = FontWeights.Normal;
            box.OkButton.FontWeight = FontWeights.Normal;
            // The default button gets a heavier font as a visual cue, as well as IsDefault so that
            // Enter activates it.
            var newFontWeight = FontWeights.Medium;
            switch (button)
            {
                case MessageBoxButton.OK:
                    // Hidden rather than Collapsed keeps the button's space in the layout, so the
                    // visible buttons stay where they would be with the full set.
                    box.YesButton.Visibility = Visibility.Hidden;
                    box.NoButton.Visibility = Visibility.Hidden;
                    box.CancelButton.Visibility = Visibility.Hidden;
                    // With OK only, defaultButton is ignored and OK is always the default.
                    box.OkButton.IsDefault = true;
                    box.OkButton.FontWeight = newFontWeight;
                    break;
                case MessageBoxButton.OKCancel:
                    box.YesButton.Visibility = Visibility.Hidden;
                    box.NoButton.Visibility = Visibility.Hidden;
                    // Any defaultButton other than Cancel, including Yes or No, makes OK the
                    // default.
                    if (defaultButton == MessageBoxDefaultButton.Cancel)
                    {
                        box.CancelButton.IsDefault = true;
                        box.CancelButton.FontWeight = newFontWeight;
                    }
                    else
                    {
                        box.OkButton.IsDefault = true;
                        box.OkButton.FontWeight = newFontWeight;
                    }
                    break;
                case MessageBoxButton.YesNo:
                    box.OkButton.Visibility = Visibility.Hidden;
                    box.CancelButton.Visibility = Visibility.Hidden;
                    // Any value other than No, including the OK default used by most overloads,
                    // makes Yes the default.
                    if (defaultButton == MessageBoxDefaultButton.No)
                    {
                        box.NoButton.IsDefault = true;
                        box.NoButton.FontWeight = newFontWeight;
                    }
                    else
                    {
                        box.YesButton.IsDefault = true;
                        box.YesButton.FontWeight = newFontWeight;
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    box.OkButton.Visibility = Visibility.Hidden;
                    // Cancel wins, then No; anything else falls back to Yes.
                    if (defaultButton == MessageBoxDefaultButton.Cancel)
                    {
                        box.CancelButton.IsDefault = true;
                        box.CancelButton.FontWeight = newFontWeight;
                    }
                    else if (defaultButton == MessageBoxDefaultButton.No)
                    {
                        box.NoButton.IsDefault = true;
                        box.NoButton.FontWeight = newFontWeight;
                    }
                    else
                    {
                        box.YesButton.IsDefault = true;
                        box.YesButton.FontWeight = newFontWeight;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the button texts on the Standard Windows Message Box.  Must only be called once.
        /// </summary>
        /// <param name="box"></param>
        /// <param name="buttonList"></param>
        private static void SetButtonTexts(MessageBoxStd box, string[] buttonList)
        {
            // A null list leaves the XAML captions unchanged.
            if (buttonList == null)
            {
                return;
            }
            // Positions are fixed: index 0 is OK, 1 is Yes, 2 is No and 3 is Cancel, whichever
            // buttons are visible. For example, to relabel only Yes and No, pass { null, "Save",
            // "Discard" }. Null or whitespace entries keep the default text, and extra entries are
            // ignored.
            var count = buttonList.Count();
            if (count > 0 && !String.IsNullOrWhiteSpace(buttonList[0]))
            {
                box.OkButton.Content = buttonList[0];
            }
            if (count > 1 && !String.IsNullOrWhiteSpace(buttonList[1]))
            {
                box.YesButton.Content = buttonList[1];
            }
            if (count > 2 && !String.IsNullOrWhiteSpace(buttonList[2]))
            {
                box.NoButton.Content = buttonList[2];
            }
            if (count > 3 && !String.IsNullOrWhiteSpace(buttonList[3]))
            {
                box.CancelButton.Content = buttonList[3];
            }
        }

        /// <summary>
        /// Sets the icon on the Standard Windows Message Box.  Must only be called once.
        /// </summary>
        /// <param name="box"></param>
        /// <param name="messageType"></param>
        private static void SetIcon(MessageBoxStd box, MessageType messageType)
        {
            ImageSource bImg;

            // None hides the icon but keeps its 32x32 slot. Any value not listed leaves the icon
            // without a source.
            switch (messageType)
            {
                case MessageType.None:
                    box.MessageIcon.Visibility = Visibility.Hidden;
                    break;
                case MessageType.Information:
                    // The icons are Image elements in the window's resources, and only their
                    // Source is copied into MessageIcon.
                    bImg = (box.Resources["InfoIcon"] as System.Windows.Controls.Image).Source;
                    box.MessageIcon.Source = bImg;
                    break;
                case MessageType.Success:
                    bImg = (box.Resources["SuccessIcon"] as System.Windows.Controls.Image).Source;
                    box.MessageIcon.Source = bImg;
                    break;
                case MessageType.Warning:
                    bImg = (box.Resources["WarningIcon"] as System.Windows.Controls.Image).Source;
                    box.MessageIcon.Source = bImg;
                    break;
                case MessageType.Error:
                    bImg = (box.Resources["ErrorIcon"] as System.Windows.Controls.Image).Source;
                    box.MessageIcon.Source = bImg;
                    break;
                case MessageType.FatalError:
                    bImg = (box.Resources["FatalIcon"] as System.Windows.Controls.Image).Source;
                    box.MessageIcon.Source = bImg;
                    break;
                case MessageType.Question:
                    bImg = (box.Resources["QuestionIcon"] as System.Windows.Controls.Image).Source;
                    box.MessageIcon.Source = bImg;
                    break;
            }
        }

        /// <summary>
        /// Popup the Standard Windows MessageBox.
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <param name="defaultButton"></param>
        /// <param name="buttonTexts"></param>
        /// <returns></returns>
        public static MessageBoxResult ShowBox(MessageType messageType, string caption, string message, MessageBoxButton button, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.OK, string[] buttonTexts = null)
        {
            // Create/Initialize an instance of this message box:
            var msgBox = new MessageBoxStd();
            msgBox.Title = caption;
            msgBox.MessageText.Text = message;

            // Set the type, buttons, and icon on the message box:
            SetButtons(msgBox, button, defaultButton);

            // The buttons are configured before the texts are applied. Neither step depends on the
            // other's output.
            if (buttonTexts != null)
            {
                SetButtonTexts(msgBox, buttonTexts);
            }

            SetIcon(msgBox, messageType);

            // Blocking dialog to get the result after a button selection:
            msgBox.ShowDialog();

            // Return the message box result back:
            var msgResult = MessageBoxResult.None;
            // The raw click result is normalised to the button set. With OK only, the result is
            // always OK, even if the window was closed another way.
            switch (button)
            {
                case MessageBoxButton.OK:
                    msgResult = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.OKCancel:
                    // Closing without a click (result None) counts as Cancel.
                    msgResult = _result == MessageBoxResult.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                    break;
                case MessageBoxButton.YesNo:
                case MessageBoxButton.YesNoCancel:
                    // For YesNo, closing without a click also yields Cancel, which is a value
                    // outside Yes and No, so callers should not treat it as a plain "not Yes"
                    // check.
                    msgResult = _result == MessageBoxResult.Yes || _result == MessageBoxResult.No ? _result : MessageBoxResult.Cancel;
                    break;
            }
            return msgResult;
        }

        /// <summary>
        /// Simple Message.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(string message)
        {
            // This is the same call as Message(string).
            return ShowBox(MessageType.None, Messages.Message, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }
        /// <summary>
        /// Basic Message.
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(string caption, string message)
        {
            return ShowBox(MessageType.None, caption, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Basic Message but with a messageType passed.
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(MessageType messageType, string caption, string message)
        {
            return ShowBox(messageType, caption, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Basic Message but with a messageType and button option passed.
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(MessageType messageType, string caption, string message, MessageBoxButton button)
        {
            return ShowBox(messageType, caption, message, button, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Basic Message but with a messageType, button option, and default button passed.
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <param name="defaultButton"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(MessageType messageType, string caption, string message, MessageBoxButton button, MessageBoxDefaultButton defaultButton)
        {
            return ShowBox(messageType, caption, message, button, defaultButton);
        }

        /// <summary>
        /// Basic Message but with a messageType, button option, default button and button texts passed.
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <param name="defaultButton"></param>
        /// <param name="buttonNames"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(MessageType messageType, string caption, string message, MessageBoxButton button, MessageBoxDefaultButton defaultButton, string[] buttonNames)
        {
            return ShowBox(messageType, caption, message, button, defaultButton, buttonNames);
        }

        /// <summary>
        /// Simple Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Message(string message)
        {
            return ShowBox(MessageType.None, Messages.Message, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Information Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Info(string message)
        {
            return ShowBox(MessageType.Information, Messages.Information, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Success Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Success(string message)
        {
            return ShowBox(MessageType.Success, Messages.SuccessEx, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Warning Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Warning(string message)
        {
            return ShowBox(MessageType.Warning, Messages.WarningEx, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Warning Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static MessageBoxResult Warning(string message, MessageBoxButton button)
        {
            return ShowBox(MessageType.Warning, Messages.WarningEx, message, button, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Error Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Error(string message)
        {
            return ShowBox(MessageType.Error, Messages.ErrorEx, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Error Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static MessageBoxResult Error(string message, MessageBoxButton button)
        {
            return ShowBox(MessageType.Error, Messages.ErrorEx, message, button, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Fatal Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Fatal(string message)
        {
            return ShowBox(MessageType.FatalError, Messages.FatalErrorEx, message, MessageBoxButton.OK, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Fatal Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static MessageBoxResult Fatal(string message, MessageBoxButton button)
        {
            return ShowBox(MessageType.FatalError, Messages.FatalErrorEx, message, button, MessageBoxDefaultButton.OK);
        }

        /// <summary>
        /// Question Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static MessageBoxResult Question(string message)
        {
            // Defaults to Yes and No with Yes as the default button.
            return ShowBox(MessageType.Question, Messages.Question, message, MessageBoxButton.YesNo, MessageBoxDefaultButton.Yes);
        }

        /// <summary>
        /// Question Message box.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static MessageBoxResult Question(string message, MessageBoxButton button)
        {
            // The Yes default applies only to YesNo and YesNoCancel. For OK and OKCancel,
            // SetButtons falls back to OK.
            return ShowBox(MessageType.Question, Messages.Question, message, button, MessageBoxDefaultButton.Yes);
        }
    }
}
