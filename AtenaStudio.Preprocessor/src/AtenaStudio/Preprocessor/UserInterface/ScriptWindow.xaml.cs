/*
 * Code-behind for a script console made of an input editor and a history editor, both highlighted
 * as Python. Shift or Ctrl with Enter runs the script through the view model's command, and the
 * history keeps itself scrolled to the end. A find box and a go-to-line box lie over the history,
 * and opening either one hides the other; buttons or Ctrl+F and Ctrl+G open them. All find state
 * lives in the history's selection: each search starts from the current selection, and a miss
 * parks the caret at one end so the next click wraps around. Each toggle button and its popup are
 * kept in step in both directions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.IO;
using System;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class ScriptWindow
    {
        /// <summary>
        /// This name appears only in the error message below; the XSHD content itself comes from
        /// Properties.Resources.
        /// </summary>
        private static readonly string PythonHighlightingFile = "PythonHighlighting.xshd";

        /// <summary>
        /// Returns the definition already registered with the highlighting manager under this name
        /// if there is one. For "python" it parses the embedded XSHD bytes and registers the
        /// result, so later windows take the cached path.
        /// </summary>
        public static IHighlightingDefinition GetHighlightingDefinition(string name)
        {
            var highlightingDefinition = HighlightingManager.Instance.GetDefinition(name);
            if (highlightingDefinition != null)
                return highlightingDefinition;

            if (name == "python")
            {
                using (var s = new MemoryStream(Properties.Resources.PythonHighlighting))
                {
                    if (s == null)
                        throw new InvalidOperationException("Could not find embedded resource " + PythonHighlightingFile);
                    using (XmlReader reader = new XmlTextReader(s))
                    {
                        highlightingDefinition = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    }
                }
            }

            HighlightingManager.Instance.RegisterHighlighting(name, new string[] { }, highlightingDefinition);
            return highlightingDefinition;
        }

        public ScriptWindow()
        {
            InitializeComponent();
            // A single lookup feeds both editors, so history and input share one definition
            // object.
            scriptHistory.SyntaxHighlighting = scriptInput.SyntaxHighlighting = GetHighlightingDefinition("python");
        }

        private void scriptHistory_TextChanged(object sender, System.EventArgs e)
        {
            // Keeps the newest output in view as text is appended.
            scriptHistory.ScrollToEnd();
        }

        /// <summary>
        /// Plain Enter is left to the editor as a new line. With Shift or Ctrl held, the key is
        /// marked handled before the command runs, so no line break is inserted.
        /// </summary>
        private void scriptInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // When the data context is not a ScriptWindowViewModel, nothing happens and
                    // the key passes on to the editor.
                    var context = DataContext as AtenaStudio.Preprocessor.ViewModel.ScriptWindowViewModel;
                    if (context != null)
                    {
                        e.Handled = true;
                        context.ExecuteScriptCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the next match of text in the history, ignoring case under the current culture,
        /// starting at startIndex and searching forward or backward. A blank query only clears the
        /// selection.
        /// </summary>
        private void searchText(string text, int startIndex, bool backward)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                scriptHistory.SelectionLength = 0;
                return;
            }

            const StringComparison strCmp = StringComparison.CurrentCultureIgnoreCase;

            int index;
            if (backward)
            {
                // A backward search covers the characters from startIndex down to 0, which is why
                // the count is startIndex + 1; for example, startIndex 9 gives a count of 10.
                index = scriptHistory.Text.LastIndexOf(text, startIndex, startIndex + 1, strCmp);
            }
            else
            {
                index = scriptHistory.Text.IndexOf(text, startIndex, strCmp);
            }

            if (index >= 0)
            {
                // The length is cleared before the start moves so the old length is never applied
                // at the new start; only then is the match selected.
                scriptHistory.SelectionLength = 0;
                scriptHistory.SelectionStart = index;
                scriptHistory.SelectionLength = text.Length;

                var line = scriptHistory.Document.GetLineByOffset(index);
                if (line != null)
                    scriptHistory.ScrollTo(line.LineNumber, index - line.Offset);
            }
            else
            {
                // On a miss the caret goes to the end of the text it searched toward. The next
                // Find Next then sees SelectionStart at Text.Length and restarts from 0, and the
                // next Find Previous sees a start of 0 and restarts from the last character.
                scriptHistory.SelectionLength = 0;

                if (backward)
                {
                    scriptHistory.SelectionStart = 0;
                    scriptHistory.ScrollToLine(0);
                }
                else
                {
                    scriptHistory.SelectionStart = scriptHistory.Text.Length;
                    scriptHistory.ScrollToEnd();
                }
            }
        }

        private void searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Searches from the start of the current selection, not its end, so as the query grows
            // the existing match is extended in place instead of jumping to the next one.
            searchText(searchTextBox.Text, scriptHistory.SelectionStart, false);
        }

        private void OnFindNextClick(object sender, RoutedEventArgs e)
        {
            // Wraps to the top once the caret sits at or past the end of the text.
            if (scriptHistory.SelectionStart >= scriptHistory.Text.Length)
            {
                scriptHistory.SelectionLength = 0;
                scriptHistory.SelectionStart = 0;
            }
            // Starts after the current match so the same hit is not found again.
            searchText(searchTextBox.Text, scriptHistory.SelectionStart + scriptHistory.SelectionLength, false);
        }

        private void OnFindPreviousClick(object sender, RoutedEventArgs e)
        {
            // An empty history returns here; otherwise the wrap below would start at -1.
            if (scriptHistory.Text.Length == 0)
                return;

            // Wraps to the last character when stepping back would reach the start.
            if (scriptHistory.SelectionStart - scriptHistory.SelectionLength <= 0)
            {
                scriptHistory.SelectionLength = 0;
                scriptHistory.SelectionStart = scriptHistory.Text.Length - 1;
            }
            // Steps back from the match start by the selection length: with a three-character
            // match at 10, the search starts at 7.
            searchText(searchTextBox.Text, scriptHistory.SelectionStart - scriptHistory.SelectionLength, true);
        }

        private void OnCloseSearchBoxClick(object sender, RoutedEventArgs e)
        {
            searchBox.Visibility = Visibility.Hidden;
            scriptHistory.Focus();
        }

        private void OnGotoClick(object sender, RoutedEventArgs e)
        {
            // Input that is not a number is ignored. A line number outside the document makes
            // GetLineByNumber throw an exception derived from ArgumentException, which is
            // swallowed so the box stays open for another try.
            if (int.TryParse(gotoTextBox.Text, out int value))
            {
                try
                {
                    ICSharpCode.AvalonEdit.Document.DocumentLine documentLine = scriptHistory.Document.GetLineByNumber(value);
                    if (documentLine != null)
                    {
                        // Moves the caret to the start of the line, then closes the box and
                        // returns focus to the history.
                        scriptHistory.SelectionStart = documentLine.Offset;
                        scriptHistory.SelectionLength = 0;
                        scriptHistory.ScrollTo(value, 0);
                        OnCloseGotoBoxClick(null, null);
                    }
                }
                catch (ArgumentException)
                { }
            }
        }

        private void OnCloseGotoBoxClick(object sender, System.Windows.RoutedEventArgs e)
        {
            gotoBox.Visibility = Visibility.Hidden;
            scriptHistory.Focus();
        }

        private void Find_Click(object sender, RoutedEventArgs e)
        {
            // hide the goto box if visible
            gotoBox.Visibility = Visibility.Hidden;

            searchBox.Visibility = Visibility.Visible;
            searchTextBox.Focus();
            // Selecting the old query lets new typing replace it at once.
            searchTextBox.SelectAll();
        }

        private void Goto_Click(object sender, RoutedEventArgs e)
        {
            // hide the search box if visible
            searchBox.Visibility = Visibility.Hidden;

            gotoBox.Visibility = Visibility.Visible;
            gotoTextBox.Focus();
            // As with find, the old number is selected so typing replaces it.
            gotoTextBox.SelectAll();
        }

        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            AtenaStudio.Preprocessor.Base.EnhancedFocusScope.SetFocusOnActiveElementInScope(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The input editor takes focus on load so typing goes straight into the script.
            scriptInput.Focus();
        }

        /// <summary>
        /// Each toggle button opens its popup when checked and closes it when unchecked. The
        /// popup's Closed handler unchecks the button, so a popup dismissed any other way leaves
        /// the button in step.
        /// </summary>
        private void ShowGenerateSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (settingsToggleButton.IsChecked.GetValueOrDefault() == true)
            {
                showGenerateScriptSettingsPopup.IsOpen = true;
            }
            else
            {
                showGenerateScriptSettingsPopup.IsOpen = false;
            }
        }

        private void showGenerateScriptSettingsPopup_Closed(object sender, System.EventArgs e)
        {
            settingsToggleButton.IsChecked = false;
        }

        private void ShowExecuteSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (executeSettingsToggleButton.IsChecked.GetValueOrDefault() == true)
            {
                showExecuteScriptSettingsPopup.IsOpen = true;
            }
            else
            {
                showExecuteScriptSettingsPopup.IsOpen = false;
            }
        }

        private void showExecuteScriptSettingsPopup_Closed(object sender, System.EventArgs e)
        {
            executeSettingsToggleButton.IsChecked = false;
        }

        /// <summary>
        /// Same two-way pairing for the name filter popup as for the settings popups.
        /// </summary>
        private void FiltersButton_Click(object sender, RoutedEventArgs e)
        {
            if (filterButtonName.IsChecked.GetValueOrDefault() == true)
                popupFilterName.IsOpen = true;
            else
                popupFilterName.IsOpen = false;
        }

        private void popupFilterName_Closed(object sender, System.EventArgs e)
        {
            filterButtonName.IsChecked = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Acts only on Ctrl held without Shift or Alt, as tracked by MainWindow's static
            // flags. F and G open the find and go-to boxes, and Ctrl+C is only marked handled
            // here.
            if (AtenaStudio.Preprocessor.MainWindow.ControlDown && !AtenaStudio.Preprocessor.MainWindow.ShiftDown && !AtenaStudio.Preprocessor.MainWindow.AltDown)
            {
                if (e.Key == Key.F)
                {
                    Find_Click(null, null);
                    e.Handled = true;
                }
                else if (e.Key == Key.G)
                {
                    Goto_Click(null, null);
                    e.Handled = true;
                }
                else if (e.Key == Key.C)
                {
                    e.Handled = true;
                }
            }

            // The base handler still runs for every key, whether handled or not.
            base.OnKeyDown(e);
        }
    }
}
