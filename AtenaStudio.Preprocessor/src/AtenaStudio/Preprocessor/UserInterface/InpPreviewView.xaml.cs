/*
 * Shows an .inp text file in a read-only AvalonEdit editor with syntax highlighting, and adds
 * search, go-to-line and copy actions around it. The constructor loads a highlighting definition
 * from resource bytes, registers it for the .inp extension and applies it to the editor. Forward
 * and backward search move the editor selection with `searchText`. When a search finds nothing,
 * the caret is parked at one end of the text, so the next Find Next or Find Previous click wraps
 * around. Ctrl+F, Ctrl+G and Ctrl+E open the search box, open the go-to box, or write the text to
 * a temporary file and run the preview command.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using AtenaStudio.Common;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Properties;
using AtenaStudio.Preprocessor.Settings;

using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for InpPreviewView.xaml
    /// </summary>
    public partial class InpPreviewView : UserControl
    {
        /// <summary>
        /// Resource name that appears only in the error message; the highlighting bytes themselves
        /// come from `Properties.Resources`.
        /// </summary>
        public static readonly string InpFileHighlightingFile = "InpFileHighlighting.xshd";
        public InpPreviewView()
        {
            InitializeComponent();
            
            // Starts with an empty selection at offset 0 so the first Find Next searches from the
            // top.
            textEditor.SelectionLength = 0;
            textEditor.SelectionStart = 0;
            IsReadOnly = true;

            IHighlightingDefinition xshd;
            using (var stream = new MemoryStream(Properties.Resources.InpFileHighlighting))
                if (stream == null)
                    throw new InvalidOperationException($"Could not find embedded resource {InpFileHighlightingFile}");
                else
                    using (XmlReader reader = new XmlTextReader(stream))
                    {
                        xshd = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    }

            // Registration is global through the shared `HighlightingManager`, keyed by this name
            // and the .inp extension, and runs again for each new instance.
            HighlightingManager.Instance.RegisterHighlighting("Inp file highlighting", new string[] { ".inp" }, xshd);
            textEditor.SyntaxHighlighting = xshd;
        }
        public bool IsReadOnly
        {
            get
            {
                return textEditor.IsReadOnly;
            }
            set
            {
                textEditor.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Searches from the current selection start rather than its end, so typing more characters
        /// extends or re-checks the same match instead of jumping past it.
        /// </summary>
        private void searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchText(this.searchTextBox.Text, textEditor.SelectionStart, false);
        }

        private void OnFindNextClick(object sender, RoutedEventArgs e)
        {
            // After a failed forward search the caret sits at the end of the text; resetting it to
            // 0 makes the next click wrap to the top.
            if (textEditor.SelectionStart >= textEditor.Text.Length)
            {
                textEditor.SelectionLength = 0;
                textEditor.SelectionStart = 0;
            }
            // Starts just after the current match so the same hit is not found again.
            searchText(this.searchTextBox.Text, textEditor.SelectionStart + textEditor.SelectionLength, false);

        }

        private void OnFindPreviousClick(object sender, RoutedEventArgs e)
        {
            if (textEditor.Text.Length == 0)
            {
                return;

            }
            // Backward search needs room behind the caret; when the selection starts at zero, the
            // caret wraps to the end so the search restarts from the end of the text.
            if (textEditor.SelectionStart <= 0)
            {
                textEditor.SelectionLength = 0;
                textEditor.SelectionStart = textEditor.Text.Length;
            }
            // Starting one character before SelectionStart skips the current match. With a
            // 5-character hit at offset 20, the next backward search begins at 19.
            searchText(this.searchTextBox.Text, textEditor.SelectionStart - 1, true);
        }

        private void OnCloseSearchBoxClick(object sender, RoutedEventArgs e)
        {
            searchBox.Visibility = Visibility.Collapsed;
            textEditor.Focus();

        }

        private void OnGotoClick(object sender, RoutedEventArgs e)
        {

            // `GetLineByNumber` throws an `ArgumentException`-derived error for numbers outside
            // 1..LineCount. That error is swallowed, so an invalid number leaves the box open and
            // the caret where it was.
            if (int.TryParse(gotoTextBox.Text, out int line))
            {
                try
                {
                    DocumentLine newLine = textEditor.Document.GetLineByNumber(line);
                    if (newLine != null)
                    {
                        textEditor.SelectionStart = newLine.Offset;
                        textEditor.SelectionLength = 0;
                        textEditor.ScrollTo(line, 0);
                        // Closes the go-to box only after a successful jump.
                        OnCloseGotoBoxClick(null, null);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }

        private void OnCloseGotoBoxClick(object sender, RoutedEventArgs e)
        {
            gotoBox.Visibility = Visibility.Collapsed;
            textEditor.Focus();
        }

        private void Find_Click(object sender, RoutedEventArgs e)
        {
            // The search and go-to boxes are shown one at a time.
            gotoBox.Visibility = Visibility.Collapsed;
            searchBox.Visibility = Visibility.Visible;
            searchTextBox.Focus();
            searchTextBox.SelectAll();
        }

        private void Goto_Click(object sender, RoutedEventArgs e)
        {
            searchBox.Visibility = Visibility.Collapsed;
            gotoBox.Visibility = Visibility.Visible;
            gotoTextBox.Focus();
            gotoTextBox.SelectAll();
        }

        private void CopyText_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Copy();
        }

        private void SelectAllText_Click(object sender, RoutedEventArgs e)
        {
            textEditor.SelectAll();

        }

        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            // Writes to tmpPreview.inp in the project directory, replacing any earlier copy, so
            // the command gets a file path instead of the in-memory text.
            string outputFilePath =ProjectSettings.Instance.ProjectDirectoryPath + @"\tmpPreview.inp";
            using (StreamWriter sw = File.CreateText(outputFilePath))
            {
                sw.Write(textEditor.Text);
            }

            // Any case-sensitive occurrence of "RETURN" in the text marks the run as not for
            // analysis.
            bool forAnalysis = !textEditor.Text.Contains("RETURN");
            InpPreviewCommand.Instance.Execute(new Tuple<string, bool>(outputFilePath, forAnalysis));
        }

        /// <summary>
        /// Matching ignores case under the current culture; a blank or whitespace-only query only
        /// clears the selection. Backward search passes a count of startIndex + 1, so the whole
        /// range 0..startIndex is scanned. With startIndex 19, the match must fit within offsets
        /// 0..19.
        /// </summary>
        void searchText(string text, int startIndex, bool backward)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                textEditor.SelectionLength = 0;

                return;
            }

            StringComparison comparisonType = StringComparison.CurrentCultureIgnoreCase;

            int foundIndex;
            if (backward)
                foundIndex = textEditor.Text.LastIndexOf(text, startIndex, startIndex + 1, comparisonType);
            else
                foundIndex = textEditor.Text.IndexOf(text, startIndex, comparisonType);

            if (foundIndex >= 0)
            {
                // The length is cleared before the start moves, so the old length is not applied
                // at the new position.
                textEditor.SelectionLength = 0;
                textEditor.SelectionStart = foundIndex;
                textEditor.SelectionLength = text.Length;
                DocumentLine line = textEditor.Document.GetLineByOffset(foundIndex);
                if (line != null)
                    textEditor.ScrollTo(line.LineNumber, foundIndex - line.Offset);
            }
            else
            {
                // The caret is parked at the end the search ran toward. The wrap checks in
                // OnFindNextClick and OnFindPreviousClick then restart the next click from the
                // opposite end.
                textEditor.SelectionLength = 0;
                if (backward)
                {
                    textEditor.SelectionStart = 0;
                    textEditor.ScrollToLine(0);
                }
                else
                {
                    textEditor.SelectionStart = textEditor.Text.Length;
                    textEditor.ScrollToEnd();
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Shortcuts fire only for Ctrl without Shift or Alt, using the modifier state that
            // `MainWindow` tracks.
            if (MainWindow.ControlDown && !MainWindow.ShiftDown && !MainWindow.AltDown)
            {
                if (e.Key == Key.F)
                {
                    Find_Click(null, null);
                }
                else if (e.Key == Key.G)
                {
                    Goto_Click(null, null);
                }
                else if (e.Key == Key.E)
                {
                    Execute_Click(null, null);
                }

            }
            // The base handler always runs, even after a shortcut, so the key is not marked
            // handled here.
            base.OnKeyDown(e);
        }
    }
}
