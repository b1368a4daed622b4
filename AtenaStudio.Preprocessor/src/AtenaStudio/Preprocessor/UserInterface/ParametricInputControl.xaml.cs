/*
 * Backs a text box that accepts a number, an expression or a global parameter definition, together
 * with a popup list of matching global parameters and a lock toggle. While the box has focus, each
 * text change asks the ParametricInputViewModel in the DataContext to refresh its available
 * parameters. Unmodified typing also checks the lock toggle. The arrow keys, Escape, Tab and
 * Return drive the popup through the view model, and accepting a parameter replaces the identifier
 * at the end of the text with its name. CheckExpressionOfTextBox is a static validator that can be
 * called on any text box.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ParametricInputControl.xaml
    /// </summary>
    public partial class ParametricInputControl : UserControl
    {
        #region Constructor

        public ParametricInputControl()
        {
            InitializeComponent();

        }
        #endregion

        #region Properties

        /// <summary>
        /// Registered without metadata, so the label is null until it is set, for example from
        /// XAML.
        /// </summary>
        public static readonly DependencyProperty TextBoxLabelProperty = DependencyProperty.Register(
                "TextBoxLabel", typeof(string), typeof(ParametricInputControl));
        public string TextBoxLabel
        {
            get { return (string)GetValue(TextBoxLabelProperty); }
            set { SetValue(TextBoxLabelProperty, value); }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Moves the view model's selection one step down and scrolls the popup list so the new
        /// item is visible. Setting Handled stops the key from reaching the text box, so the caret
        /// does not move. When the popup is closed, the key passes through untouched.
        /// </summary>
        private void selectNextGlobalParameter(RoutedEventArgs e)
        {
            ParametricInputViewModel viewModel = this.DataContext as ParametricInputViewModel;
            if (viewModel.IsOpenPopup == true)
            {
                viewModel.SelectNextParameter();
                // scroll popup to item
                this.collectionName.ScrollIntoView(viewModel.SelectedParameter);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Does the same as the downward step, but for the Up key; the handling rules are
        /// identical.
        /// </summary>
        private void selectPrevParameter(RoutedEventArgs e)
        {
            ParametricInputViewModel viewModel = this.DataContext as ParametricInputViewModel;
            if (viewModel.IsOpenPopup == true)
            {
                viewModel.SelectPreviousParameter();
                // scroll popup to item
                this.collectionName.ScrollIntoView(viewModel.SelectedParameter);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Escape closes an open popup and is consumed; when the popup is closed, Escape is left
        /// for other handlers.
        /// </summary>
        private void closePopup(RoutedEventArgs e)
        {
            ParametricInputViewModel viewModel = this.DataContext as ParametricInputViewModel;
            if (viewModel.IsOpenPopup == true)
            {
                viewModel.IsOpenPopup = false;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Completes the text only when the popup is open and an item is selected. The popup then
        /// closes and the event is consumed, which for Tab stops the key from moving focus away.
        /// </summary>
        private void appendSelectedParameted(RoutedEventArgs e)
        {
            ParametricInputViewModel viewModel = this.DataContext as ParametricInputViewModel;
            if (viewModel.IsOpenPopup == true)
            {
                if (viewModel.SelectedParameter != null)
                {
                    ReplaceLastWordBySelectedParameter();
                    viewModel.IsOpenPopup = false;
                    e.Handled = true;

                }
            }
        }
        public bool IsFocusedTextBox
        {
            get { return textBoxName.IsFocused; }
        }
        /// <summary>
        /// Reads the lock toggle and treats its indeterminate (null) state as unlocked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                bool? isLocked = toggleButtonName.IsChecked;
                if (isLocked == null)
                {
                    return false;
                }
                return isLocked.Value;
            }
        }
        /// <summary>
        /// Gives the text box focus and selects its whole content, so the next keystroke replaces
        /// it.
        /// </summary>
        public void FocusTextBox()
        {
            textBoxName.Focus();
            Dispatcher.Invoke(delegate () { textBoxName.SelectAll(); });
        }
        /// <summary>
        /// Validates in order. A plain number passes silently. Text containing '=' must parse as a
        /// global parameter definition whose name is not yet in
        /// DataCenter.Instance.GlobalParameters. Anything else must parse as an expression.
        /// Failures in the last two steps are reported in message boxes, and a name clash also
        /// reports the existing parameter's id. For example, '12.5' passes at the first step, while
        /// 'a=3' fails if a parameter named a already exists.
        /// </summary>
        public static bool CheckExpressionOfTextBox(TextBox textBox)
        {
            if (ParserHelper.TryParse(textBox.Text, out double number, MessageDisplayType.None, true))
            {
                return true;
            }
            else if (textBox.Text.Contains("="))
            {
                // Once '=' is present, the text is never tried as an expression, so a failed
                // definition parse ends at the final false.
                if (EntityParserHelper.TryParseGlobalParameter(textBox.Text, false, null, out GlobalParameter sourceGlobalParameter, MessageDisplayType.Box))
                {
                    GlobalParameter currentGlobalParameter = DataCenter.Instance.GlobalParameters.FirstOrDefault((GlobalParameter g) => g.Name == sourceGlobalParameter.Name);
                    if (currentGlobalParameter != null)
                    {
                        RegularMessages.ErrorNameAlreadyExists(sourceGlobalParameter.Name, currentGlobalParameter.Id, MessageDisplayType.Box);
                        return false;
                    }
                    return true;
                }
            }
            else if (EntityParserHelper.TryParseExpression(textBox.Text, out ExpressionObject expressionObject, MessageDisplayType.Box))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Attached only while the box has focus (see the focus handlers), so it reacts to edits
        /// made during focus and not to changes made after focus leaves.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParametricInputViewModel viewModel = this.DataContext as ParametricInputViewModel;
            viewModel.UpdateAvailableParameters(textBoxName.Text);
        }
        /// <summary>
        /// A preview handler, so it runs before the text box processes the key; each branch acts
        /// only when the popup is open.
        /// </summary>
        private void TextBoxName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsDown)
            {
                if (e.Key == Key.Up)
                {
                    selectPrevParameter(e);
                }
                else if (e.Key == Key.Down)
                {
                    selectNextGlobalParameter(e);
                }
                else if (e.Key == Key.Escape)
                {
                    closePopup(e);
                }
                else if (e.Key == Key.Tab || e.Key == Key.Return)
                {
                    appendSelectedParameted(e);
                }
            }
        }
        /// <summary>
        /// Detaches the handlers added on focus before completing the parameter, so the text change
        /// made by the completion does not refresh the parameter list. Leaving the box while an
        /// item is selected in an open popup accepts that item.
        /// </summary>
        private void TextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            textBoxName.TextChanged -= TextBox_TextChanged;
            textBoxName.KeyDown -= TextBoxName_KeyDown;

            appendSelectedParameted(e);
        }
        /// <summary>
        /// Selects all text and attaches the text-change and key handlers for as long as the box
        /// has focus; losing focus removes them again.
        /// </summary>
        private void TextBoxName_GotFocus(object sender, RoutedEventArgs e)
        {
            textBoxName.SelectAll();
            textBoxName.TextChanged += TextBox_TextChanged;
            textBoxName.KeyDown += TextBoxName_KeyDown;
        }
        /// <summary>
        /// Handles a left click on a row of the popup list. The row's StackPanel carries a
        /// GlobalParameterViewModel as its DataContext; that becomes the selection and is then
        /// appended, as with Return.
        /// </summary>
        private void GlobalParameter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var listItem = sender as StackPanel;
                if (listItem != null)
                {
                    ParametricInputViewModel viewModel = this.DataContext as ParametricInputViewModel;
                    viewModel.SelectedParameter = listItem.DataContext as GlobalParameterViewModel;
                    appendSelectedParameted(e);
                }
            }
        }
        /// <summary>
        /// Any key typed without modifiers, except Escape and Return, checks the lock toggle, so
        /// IsLocked reads true once the user edits the value by hand. Keys already handled in the
        /// preview stage never reach this handler.
        /// </summary>
        private void TextBoxName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            {
                return;
            }
            if (e.Key == Key.Escape || e.Key == Key.Return)
            {
                return;
            }
            toggleButtonName.IsChecked = true;
        }
        /// <summary>
        /// Keyboard handling for items in the popup list: Tab or Return accepts the selection, and
        /// Escape closes the popup.
        /// </summary>
        private void ListViewItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsDown)
            {
                if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Return)
                {
                    appendSelectedParameted(e);
                }
                else if (e.Key == Key.Escape)
                {
                    closePopup(e);
                }
            }
        }
        /// <summary>
        /// The pattern captures the identifier at the very end of the text (a letter followed by
        /// letters, digits or underscores), and that tail is cut off before the parameter name is
        /// appended. For example, '2*wid' with parameter 'width' becomes '2*width', and '2*'
        /// matches nothing and also becomes '2*width'. Needs a DataContext with a non-null
        /// SelectedParameter.
        /// </summary>
        public void ReplaceLastWordBySelectedParameter()
        {
            string parameterName = (this.DataContext as ParametricInputViewModel).SelectedParameter.Name;
            string regularExpressionStr = @"([a-zA-Z]+[a-zA-Z0-9_]*)$";
            Match match = Regex.Match(textBoxName.Text, regularExpressionStr);
            if (match.Success)
            {
                // The match is anchored at the end, so its last occurrence in the text is the
                // matched tail; for 'ab+ab' the cut starts at index 3.
                int index = textBoxName.Text.LastIndexOf(match.Value);
                textBoxName.Text = textBoxName.Text.Remove(index);
            }
            textBoxName.Text += parameterName;

            // Move cursor to last letter
            textBoxName.SelectionStart = textBoxName.Text.Length;
        }
        #endregion
    }
}
