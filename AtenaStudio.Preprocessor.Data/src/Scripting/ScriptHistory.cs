using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    /// <summary>
    /// Keeps entered script lines in a flat list plus a parallel list of group sizes, so undo and
    /// redo move whole commands or batches at once. While a batch is open, new lines go to the
    /// batch buffer instead of the history; an inner batch is flushed into the outer batch, and
    /// only the outer batch reaches the history.
    /// </summary>
    public sealed class ScriptHistory
    {
        #region Fields

        /// <summary>
        /// All entered scripts.
        /// </summary>
        private List<string> history;
        /// <summary>
        /// All canceled (undo) scripts.
        /// </summary>
        private List<string> historyRedo;
        /// <summary>
        /// List with number of items for each undo scripts part.
        /// </summary>
        private List<int> historyUndoNumbers;
        /// <summary>
        /// List with number of items for each redo scripts part.
        /// </summary>
        private List<int> historyRedoNumbers;
        /// <summary>
        /// The scripts in batch.
        /// </summary>
        private List<string> batchScript;
        // Positions in history of the lines shown first since Move parameters to start.
        private HashSet<int> movedToStart = new HashSet<int>();
        /// <summary>
        /// The scripts in inner batch.
        /// </summary>
        private List<string> innerBatchScript;
        /// <summary>
        /// Indicating that the script is in the batch state.
        /// </summary>
        private bool batchInProcess;
        /// <summary>
        /// Indicating that the script is in the inner batch state.
        /// </summary>
        private bool innerBatchInProcess;

        /// <summary>
        /// The python output.
        /// </summary>
        private StringBuilder pythonOutput;

        #endregion

        #region Events

        /// <summary>
        /// Occured when any script line is added or removed.
        /// </summary>
        public event Action ScriptLinesChanged;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptHistory"/> class.
        /// </summary>
        public ScriptHistory()
        {
            this.history = new List<string>();
            this.historyRedo = new List<string>();
            this.historyUndoNumbers = new List<int>();
            this.historyRedoNumbers = new List<int>();
            this.batchScript = new List<string>();
            this.innerBatchScript = new List<string>();
            this.batchInProcess = false;
            this.innerBatchInProcess = false;
            this.pythonOutput = new StringBuilder();
            this.ShownOnlyCommandsHistory = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Enabled or disabled adding new script. By default enabled.
        /// </summary>
        public bool EnabledAddingScript { get; set; } = true;

        /// <summary>
        /// Gets all entered scripts, the lines moved to the start first. The lines stay in their
        /// places in the history and so in their undo groups.
        /// </summary>
        public IReadOnlyCollection<string> History
        {
            get
            {
                if (this.movedToStart.Count == 0) return this.history.AsReadOnly();
                return this.history.Where((s, i) => this.movedToStart.Contains(i)).Concat(this.history.Where((s, i) => !this.movedToStart.Contains(i))).ToList().AsReadOnly();
            }
        }
        /// <summary>
        /// Gets the python output.
        /// </summary>
        /// <value>The python output.</value>
        public StringBuilder PythonOutput
        {
            get
            {
                return this.pythonOutput;
            }
        }
        /// <summary>
        /// Shown or hide Python window scripts any outer command.
        /// </summary>
        public bool ShownOnlyCommandsHistory { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Add the script in the history.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="invokeEventHandler"></param>
        /// <param name="removeEmptyEntries"></param>
        public void AddScript(string script, bool invokeEventHandler = true, bool removeEmptyEntries = true)
        {
            if (!this.EnabledAddingScript)
            {
                return;
            }
            // With RemoveEmptyEntries, "a\r\n\r\nb" gives two lines instead of three; with None
            // the empty line is kept, which lets restored history keep its blank lines.
            IEnumerable<string> newLines = script.Split(new[] { Environment.NewLine }, removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            if (removeEmptyEntries)
            { // for case with \r\n\r\n
                // Also drops lines made only of spaces or tabs, which the split alone would keep.
                newLines = newLines.Where(s => !string.IsNullOrWhiteSpace(s));
            }

            if (this.innerBatchInProcess)
            {
                this.innerBatchScript.AddRange(newLines);
            }
            else if (this.batchInProcess)
            {
                this.batchScript.AddRange(newLines);
            }
            else
            {
                // Only lines added outside a batch are recorded as an undo group here; batched
                // lines get their single group count when the batch ends. Positions freed by Undo
                // and taken by new lines are no longer moved.
                this.movedToStart.RemoveWhere(i => i >= this.history.Count);
                this.history.AddRange(newLines);
                // Counts the filtered sequence again, so the group size matches the number of
                // lines added above. An input of only blank lines still records a group of zero.
                this.historyUndoNumbers.Add(newLines.Count());
            }

            if (invokeEventHandler)
            {
                this.ScriptLinesChanged?.Invoke();
            }
        }

        /// <summary>
        /// Returns the last entered script.
        /// </summary>
        /// <returns>The script.</returns>
        public string LastScript()
        {
            if (this.innerBatchInProcess)
            {
                return this.innerBatchScript.LastOrDefault();
            }

            if (this.batchInProcess)
            {
                return this.batchScript.LastOrDefault();
            }

            return this.history.LastOrDefault();
        }

        /// <summary>
        /// Remove last script.
        /// </summary>
        public void RemoveLastScript()
        {
            if (this.innerBatchInProcess)
            {
                if (this.innerBatchScript.Count > 0)
                {
                    this.innerBatchScript.RemoveAt(this.innerBatchScript.Count - 1);
                }
            }
            else if (this.batchInProcess)
            {
                if (this.batchScript.Count > 0)
                {
                    this.batchScript.RemoveAt(this.batchScript.Count - 1);
                }
            }
            else if (this.historyUndoNumbers.Count > 0)
            {
                // Clamps the stored group size to the range 0..history.Count so RemoveRange cannot
                // go out of range. For example, a group of 5 with only 3 lines left removes 3.
                int scriptLinesNumber = Math.Min(Math.Max(this.historyUndoNumbers.Last(), 0), this.history.Count);
                // Unlike UndoLast, removed lines are not moved to the redo list, so they cannot be
                // redone.
                this.history.RemoveRange(this.history.Count - scriptLinesNumber, scriptLinesNumber);
                this.historyUndoNumbers.RemoveAt(this.historyUndoNumbers.Count - 1);
            }
            this.ScriptLinesChanged?.Invoke();
        }

        /// <summary>
        /// Moves the world parameters to start.
        /// </summary>
        public void MoveGlobalParametersToStart()
        {
            // Every line that starts with "globalParameter" is shown first, in their relative
            // order (History). The lines keep their places here, so each Undo still takes the
            // lines of its own step.
            for (int index = 0; index < this.history.Count; index++)
            {
                if (this.history[index].StartsWith("globalParameter"))
                {
                    this.movedToStart.Add(index);
                }
            }
            this.ScriptLinesChanged?.Invoke();
        }

        /// <summary>
        /// Clear all scripts from history.
        /// </summary>
        public void Clear()
        {
            this.movedToStart.Clear();
            this.history.Clear();
            this.historyRedo.Clear();
            this.historyUndoNumbers.Clear();
            this.historyRedoNumbers.Clear();
            // The batch buffers and batch flags are left as they are, so a batch that is open
            // during Clear stays open.
            this.pythonOutput.Clear();
            this.ScriptLinesChanged?.Invoke();
        }

        #endregion

        #region Undo & Redo

        /// <summary>
        /// Moves the last group's lines to the redo list, newest first, so the redo list holds them
        /// in reverse order; RedoLast reverses them back.
        /// </summary>
        public void UndoLast()
        {
            // A group of zero lines (a step without a script line) is moved too.
            if (this.historyUndoNumbers.Count > 0)
            {
                int scriptLinesNumber = this.historyUndoNumbers.Last();
                for (int index = 0; index < scriptLinesNumber; index++)
                {
                    // This assumes the history holds at least as many lines as the group size. If
                    // it holds fewer, Last() throws on the empty list.
                    var script = this.history.Last();
                    this.historyRedo.Add(script);
                    this.history.RemoveAt(this.history.Count - 1);
                }
                this.historyRedoNumbers.Add(scriptLinesNumber);
                this.historyUndoNumbers.RemoveAt(this.historyUndoNumbers.Count - 1);
                this.ScriptLinesChanged?.Invoke();
            }
        }
        /// <summary>
        /// Takes lines back from the end of the redo list, which restores the order UndoLast
        /// removed them in.
        /// </summary>
        public void RedoLast()
        {
            if (this.historyRedoNumbers.Count > 0)
            {
                int scriptLinesNumber = this.historyRedoNumbers.Last();
                for (int index = 0; index < scriptLinesNumber; index++)
                {
                    var script = this.historyRedo.Last();
                    this.history.Add(script);
                    this.historyRedo.RemoveAt(this.historyRedo.Count - 1);
                }
                this.historyUndoNumbers.Add(scriptLinesNumber);
                this.historyRedoNumbers.RemoveAt(this.historyRedoNumbers.Count - 1);
                this.ScriptLinesChanged?.Invoke();
            }
        }
        /// <summary>
        /// Moves lines and groups in reverse, as repeated UndoLast calls do, so RedoLast and
        /// RedoAll take the oldest undone group first, as the model redoes its records.
        /// </summary>
        public void UndoAll()
        {
            foreach (var item in Enumerable.Reverse(this.history))
            {
                this.historyRedo.Add(item);
            }
            foreach (var item in Enumerable.Reverse(this.historyUndoNumbers))
            {
                this.historyRedoNumbers.Add(item);
            }
            this.history.Clear();
            this.historyUndoNumbers.Clear();
            this.ScriptLinesChanged?.Invoke();
        }
        public void RedoAll()
        {
            foreach (var item in Enumerable.Reverse(this.historyRedo))
            {
                this.history.Add(item);
            }
            foreach (var item in Enumerable.Reverse(this.historyRedoNumbers))
            {
                this.historyUndoNumbers.Add(item);
            }
            this.historyRedo.Clear();
            this.historyRedoNumbers.Clear();
            this.ScriptLinesChanged?.Invoke();
        }
        /// <summary>
        /// Called when the application undo/redo stack clears its redo side, so script redo stays
        /// in step with it.
        /// </summary>
        public void RedoClearAll()
        {
            this.historyRedo.Clear();
            this.historyRedoNumbers.Clear();
        }

        #endregion

        #region Batch

        public void BeginBatchScript()
        {
            this.batchInProcess = true;
        }

        /// <summary>
        /// The whole batch becomes one undo group, even when it is empty (a count of 0).
        /// </summary>
        public void EndBatchScript()
        {
            this.movedToStart.RemoveWhere(i => i >= this.history.Count);
            this.history.AddRange(this.batchScript);
            this.historyUndoNumbers.Add(this.batchScript.Count);
            // The event fires before the buffer is cleared and the flag reset, so handlers still
            // see batch mode on.
            this.ScriptLinesChanged?.Invoke();
            this.batchScript.Clear();
            this.batchInProcess = false;
        }

        public void CancelBatchScript()
        {
            this.batchScript.Clear();
            this.batchInProcess = false;
        }

        public void BeginInnerBatchScript()
        {
            this.innerBatchInProcess = true;
        }

        /// <summary>
        /// Appends to the outer batch without adding an undo group; the outer batch's
        /// EndBatchScript records the group.
        /// </summary>
        public void EndInnerBatchScript()
        {
            this.batchScript.AddRange(this.innerBatchScript);
            this.innerBatchScript.Clear();
            this.innerBatchInProcess = false;
        }

        public void CancelInnerBatchScript()
        {
            this.innerBatchScript.Clear();
            this.innerBatchInProcess = false;
        }

        #endregion
    }
}
