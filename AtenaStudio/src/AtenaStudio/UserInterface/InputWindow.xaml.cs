/*
 * Edits an input text file in an AvalonEdit editor, with syntax highlighting parsed from embedded
 * resource bytes and small find and go-to-line boxes. The file path, the dirty flag that adds the
 * title asterisk, and the last write time this window has seen are shared by LoadFile, SaveFile,
 * AskToSave and CheckWhetherFileWasModified to decide when to reload, prompt or write. Closing
 * runs AskToSave, so a cancelled prompt or an abandoned save keeps the window open. Ctrl+F and
 * Ctrl+G switch between the search and go-to boxes, hiding the other one.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using AtenaStudio.Properties;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Xml;
using Microsoft.Win32;
using AtenaStudio.ObjectModel;
using RennoVex;
using AvalonDock;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for InputWindow.xaml
    /// </summary>
    public partial class InputWindow : DocumentContent
    {
        /// <summary>
        /// Used only in the error text of the constructor; the definition itself is read from the
        /// compiled resource bytes, not from a file of this name.
        /// </summary>
        public static readonly string InpFileHighlightingFile = "InpFileHighlighting.xshd";

        /// <summary>
        /// Stays null until LoadFile is called or a path is chosen in the save dialog; LoadFile
        /// stores it even when the file does not exist.
        /// </summary>
        private string filename = null;

        private bool textChanged = false;

        /// <summary>
        /// Last write time of the file as this window knows it; null means there is no baseline
        /// yet, so the next check only records one instead of comparing.
        /// </summary>
        private DateTime? savedLastWriteTime = null;

        public static readonly string DefaultWindowTitle = "Input";

        #region properties

        /// <summary>
        /// Gets or sets whether the user can change the text. However, the user can copy.
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.textEditor.IsReadOnly; }
            set { this.textEditor.IsReadOnly = value; }
        }

        /// <summary>
        /// If this property has true value, then an asterisk is appended
        /// to the window title. Otherwise, the default title is shown.
        /// </summary>
        public bool TextChanged
        {
            get { return textChanged; }
            // Any assignment rewrites the title, so setting false always restores the plain title.
            set
            {
                textChanged = value;
                if (textChanged)
                {
                    this.Title = DefaultWindowTitle + "*";
                }
                else
                {
                    this.Title = DefaultWindowTitle;
                }
            }
        }

        /// <summary>
        /// Gets information about loaded file. When input window is newly created, and
        /// no file was loaded, then property has null value.
        /// </summary>
        public string LoadedFile
        {
            get { return this.filename; }
        }

        public bool CanSave
        {
            // Saving is blocked only while the current execution is running or paused; with no
            // execution, or in any other state, it is allowed.
            get { return Execution.Current == null || !(Execution.Current.State == ExecutionState.Running || Execution.Current.State == ExecutionState.Paused); }
        }

        #endregion

        public InputWindow() : base()
        {
            InitializeComponent();

            // The caret starts at the beginning of the document with nothing selected.
            this.textEditor.SelectionLength = 0;
            this.textEditor.SelectionStart = 0;

            this.savedLastWriteTime = null;
            this.IsReadOnly = false;

            //add highlighting file for .inp
            IHighlightingDefinition highlighting;
            // The stream wraps the resource byte array, and the XmlReader built on it is parsed
            // into a highlighting definition before both are disposed.
            using (Stream xmlStream = new MemoryStream(AtenaStudio.Properties.Resources.InpFileHighlighting))
            {
                if (xmlStream == null)
                    throw new InvalidOperationException("Could not find embedded resource " + InputWindow.InpFileHighlightingFile);
                using (XmlReader reader = new XmlTextReader(xmlStream))
                {
                    highlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader,
                        HighlightingManager.Instance);
                }
            }
            
            // The definition is registered in the process-wide HighlightingManager under a name
            // and the .inp extension, and it is also assigned directly to this editor.
            HighlightingManager.Instance.RegisterHighlighting("Inp file highlighting", new string[] { ".inp" }, highlighting);
            this.textEditor.SyntaxHighlighting = highlighting;
        }

        /// <summary>
        /// Check whether the file was modified. If file was modified, then the content
        /// of input window is possibly updated.
        /// </summary>
        public void CheckWhetherFileWasModified()
        {
            // A window that has never had a file gets a null path, which File.Exists reports as
            // missing, so the method does nothing.
            if (!File.Exists(this.filename))
            {
                return;
            }

            // The first call after construction or LoadFile only records the current time as the
            // baseline.
            if (!this.savedLastWriteTime.HasValue) {
                this.savedLastWriteTime = File.GetLastWriteTime(this.filename);
                return;
            }

            DateTime lastWriteTime = File.GetLastWriteTime(this.filename);
            // Only a strictly later time counts, so the time SaveFile records after its own write
            // does not prompt again.
            if (lastWriteTime > this.savedLastWriteTime)
            {
                System.Windows.MessageBoxResult result = WindowManager.ReportMessage(
                    "The content of input file was changed. Do you want to load current version?",
                    "Input file was modified", MessageBoxButton.YesNo,
                    MessageBoxImage.Warning, MessageBoxResult.OK);
                if (result == MessageBoxResult.Yes)
                {
                    // The baseline moves forward in both branches, so the same change on disk is
                    // reported only once.
                    this.savedLastWriteTime = lastWriteTime;
                    this.LoadFile(this.filename);
                }
                else
                {
                    this.savedLastWriteTime = lastWriteTime;
                    // Declining keeps the editor text and marks it unsaved, so the next save
                    // writes this version over the one on disk.
                    TextChanged = true;
                }
            }
        }

        /// <summary>
        /// Loads the content of input file (which was exported from project.)
        /// <param name="filename">The name of input file witch exported from project.</param>
        /// </summary>
        public void LoadFile(string filename)
        {
            // The path is kept even when the file is missing, so a later SaveFile writes to it
            // without showing a dialog.
            this.filename = filename;
            if (File.Exists(filename))
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;
                // The load is repeated while the user picks Retry; a successful load sets Cancel
                // only to end the loop.
                do
                {
                    try
                    {
                        this.textEditor.Load(filename);
                        // The dirty flag is reset after Load so freshly loaded content shows the
                        // plain title.
                        TextChanged = false;
                        result = System.Windows.Forms.DialogResult.Cancel;
                    }
                    catch (IOException)
                    {
                        result = WindowManager.ReportMessage(
                            "Can not load file '" + filename + "'",
                            "Can't load file", System.Windows.Forms.MessageBoxButtons.RetryCancel,
                            System.Windows.Forms.MessageBoxIcon.Error);
                    }
                } while (result == System.Windows.Forms.DialogResult.Retry);
            }
            else
            {
                this.textEditor.Clear();
            }
        }

        /// <summary>
        /// Saves the content of input file (which was exported from project.)
        /// Returns if was the file was saved.
        /// </summary>
        public bool SaveFile()
        {
            // check if the path is not set -> let user to save input file
            if (string.IsNullOrEmpty(this.filename))
            {
                // The project is null when there is no window manager instance or no current
                // project; the dialog then opens with no suggested folder or name.
                Project project = WindowManager.CurrentInstance?.CurrentProject;

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Input file (*.inp)|*.inp";

                if (project != null)
                {
                    dlg.InitialDirectory = project.ProjectDirectory;
                    dlg.FileName = project.Name + Project.InputFileExtension;
                }

                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    this.filename = dlg.FileName;
                    if (project != null)
                    {
                        // A file inside the project directory is stored by name only, otherwise by
                        // full path; for example, choosing a.inp in the project folder stores
                        // "a.inp".
                        if (project.ProjectDirectory == Path.GetDirectoryName(dlg.FileName))
                        {
                            project.InpFileName = Path.GetFileName(dlg.FileName);
                        }
                        else
                        {
                            project.InpFileName = dlg.FileName;
                        }
                    }
                }
                else if (result == false)
                {
                    return false;
                }
            }

            // Writing happens only when there are unsaved changes; an unchanged window returns
            // true without touching the disk.
            if (this.filename != null && this.TextChanged)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;
                do
                {
                    try
                    {
                        File.WriteAllText(this.filename, this.textEditor.Text);
                        // Recording the new time here keeps CheckWhetherFileWasModified from
                        // treating this window's own write as an outside change.
                        this.savedLastWriteTime = File.GetLastWriteTime(this.filename);
                        TextChanged = false;
                        return true;
                    }
                    catch (IOException)
                    {
                        result = WindowManager.ReportMessage(
                            "Can not save input file '" + filename + "'",
                            "Can't save file", System.Windows.Forms.MessageBoxButtons.RetryCancel,
                            System.Windows.Forms.MessageBoxIcon.Error);
                    }
                } while (result == System.Windows.Forms.DialogResult.Retry);
                // The loop ends only when the user stops retrying, so with Retry/Cancel buttons
                // this returns false and callers treat the save as not done.
                return result != System.Windows.Forms.DialogResult.Cancel;
            }

            return true;
        }

        /// <summary>
        /// Asks the user to save the input window if changes were made.
        /// </summary>
        /// <returns>If the operation was cancelled, the return value is false.</returns>
        public bool AskToSave()
        {
            if (TextChanged)
            {
                // Yes saves, No discards and reports success, and Cancel returns false so a
                // pending close is stopped.
                MessageBoxResult result = WindowManager.ReportMessage("Do you want to save changes in input file?",
                    "Save changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (result == MessageBoxResult.Yes)
                {
                    return this.SaveFile();
                }
                // No gives true so closing goes on without saving; Cancel gives false.
                return result != MessageBoxResult.Cancel;
            }
            return true;
        }

        /// <summary>
        /// Marks the window title as having pending changes.
        /// </summary>
        private void textEditor_TextChanged(object sender, System.EventArgs e)
        {
            TextChanged = true;
        }

        private void searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The search restarts at the current selection start, so typing more letters extends
            // the match in place; a match of "a" at 10 is kept when "ab" also starts at 10.
            this.searchText(this.searchTextBox.Text, this.textEditor.SelectionStart, false);
        }

        private void OnFindNextClick(object sender, RoutedEventArgs e)
        {
            // A failed forward search leaves the caret at the end of the text, so the next click
            // wraps around and searches again from 0.
            if (this.textEditor.SelectionStart >= this.textEditor.Text.Length)
            {
                this.textEditor.SelectionLength = 0;
                this.textEditor.SelectionStart = 0;
            }
            // The search begins just past the current match, so the same match is not found again.
            this.searchText(this.searchTextBox.Text, this.textEditor.SelectionStart + this.textEditor.SelectionLength, false);
        }

        private void OnFindPreviousClick(object sender, RoutedEventArgs e)
        {
            // Empty text is skipped because the wrap below would set a start of -1.
            if (this.textEditor.Text.Length == 0)
            {
                return;
            }
            // A failed backward search leaves the caret at 0 with nothing selected, which wraps
            // the next search to the last character.
            if (this.textEditor.SelectionStart - this.textEditor.SelectionLength <= 0)
            {
                this.textEditor.SelectionLength = 0;
                this.textEditor.SelectionStart = this.textEditor.Text.Length - 1;
            }
            // With a match selected at 10 of length 3, the backward search starts at 7 and finds
            // only matches lying wholly within positions 0 to 7.
            this.searchText(this.searchTextBox.Text, this.textEditor.SelectionStart - this.textEditor.SelectionLength, true);
        }

        private void OnCloseSearchBoxClick(object sender, RoutedEventArgs e)
        {
            searchBox.Visibility = Visibility.Collapsed;
            textEditor.Focus();
        }

        private void OnGotoClick(object sender, RoutedEventArgs e)
        {
            int number;
            // Text that is not a number is ignored. Line numbers are 1-based, and one outside the
            // document makes GetLineByNumber throw an ArgumentException subtype, which is caught
            // below, so the box stays open.
            if (int.TryParse(gotoTextBox.Text, out number))
            {
                try
                {
                    var line = textEditor.Document.GetLineByNumber(number);
                    if (line != null)
                    {
                        textEditor.SelectionStart = line.Offset;
                        textEditor.SelectionLength = 0;
                        textEditor.ScrollTo(number, 0);
                        // The box is closed and the editor refocused only after a successful jump.
                        this.OnCloseGotoBoxClick(null, null);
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

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Undo();
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Redo();
        }

        private void CutText_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Cut();
        }

        private void CopyText_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Copy();
        }

        private void PasteText_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Paste();
        }

        private void SelectAllText_Click(object sender, RoutedEventArgs e)
        {
            textEditor.SelectAll();
        }

        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Undo and redo availability is read only when the menu is shown, so the items match
            // the editor's history at that moment.
            if ((bool)e.NewValue)
            {
                UndoContextMenuItem.IsEnabled = this.textEditor.CanUndo;
                RedoContextMenuItem.IsEnabled = this.textEditor.CanRedo;
            }
        }

        /// <summary>
        /// The method is internal so other windows can open the search box; it hides the go-to box
        /// first so only one box is visible.
        /// </summary>
        internal void Find_Click(object sender, RoutedEventArgs e)
        {
            this.gotoBox.Visibility = Visibility.Collapsed;

            this.searchBox.Visibility = Visibility.Visible;
            this.searchTextBox.Focus();
            this.searchTextBox.SelectAll();
        }

        private void Goto_Click(object sender, RoutedEventArgs e)
        {
            this.searchBox.Visibility = Visibility.Collapsed;

            this.gotoBox.Visibility = Visibility.Visible;
            this.gotoTextBox.Focus();
            this.gotoTextBox.SelectAll();
        }

        private void searchText(string text, int startIndex, bool backward)
        {
            // Blank or whitespace-only input drops the selection but leaves the caret where it
            // was.
            if (string.IsNullOrWhiteSpace(text))
            {
                this.textEditor.SelectionLength = 0;
                return;
            }

            // Matching ignores case using the current culture.
            StringComparison comparisonMethod = StringComparison.CurrentCultureIgnoreCase;

            //if the search string was not found, IndexOf returns -1 -> expression with if results in false
            int index;
            if (backward)
            {
                // A count of startIndex + 1 makes the backward search cover every position from
                // startIndex down to 0.
                index = this.textEditor.Text.LastIndexOf(text, startIndex, startIndex + 1, comparisonMethod);
            }
            else
            {
                index = this.textEditor.Text.IndexOf(text, startIndex, comparisonMethod);
            }
            if (index >= 0)
            {
                this.textEditor.SelectionLength = 0;
                this.textEditor.SelectionStart = index;
                // The selection is cleared, moved and then widened, so it ends up covering exactly
                // the match.
                this.textEditor.SelectionLength = text.Length;

                ICSharpCode.AvalonEdit.Document.DocumentLine line = this.textEditor.Document.GetLineByOffset(index);
                if (line != null)
                {
                    // The column is the match's offset within its line, so the editor scrolls to
                    // the match and not just to its line.
                    this.textEditor.ScrollTo(line.LineNumber, index - line.Offset);
                }
            }
            else
            {
                // These caret positions are what the Find Next and Find Previous handlers check to
                // wrap around on the following click.
                this.textEditor.SelectionLength = 0;
                if (backward)
                {
                    this.textEditor.SelectionStart = 0;
                    this.textEditor.ScrollToLine(0);
                }
                else
                {
                    this.textEditor.SelectionStart = this.textEditor.Text.Length;
                    this.textEditor.ScrollToEnd();
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close event keeps the window open when the user cancels the prompt or
            // gives up on a save.
            if (!this.AskToSave())
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only plain Ctrl counts; Ctrl with Shift or Alt passes through unchanged, and the key
            // event is always passed on to the base handler.
            if (MainWindow.ControlDown && !MainWindow.ShiftDown && !MainWindow.AltDown)
            {
                if (e.Key == Key.F)
                {
                    this.Find_Click(null, null);
                }
                else if (e.Key == Key.G)
                {
                    this.Goto_Click(null, null);
                }
            }
            base.OnKeyDown(e);
        }
    }
}
