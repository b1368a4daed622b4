/*
 * A single shared instance asks the user a Yes/No question, with No as the default button. Only a
 * Yes answer clears the undo/redo stacks and then the script history. The constructor subscribes
 * to the records-changed event of the undo/redo history, so the command's availability is
 * re-checked whenever records are added or removed.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Windows;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// After confirmation, permanently removes all undo and redo records and the script history.
    /// </summary>
    public sealed class UndoRedoClearCommand : BaseCommand
    {
        private static UndoRedoClearCommand _instance;

        static UndoRedoClearCommand()
        {
            UndoRedoClearCommand._instance = new UndoRedoClearCommand();
        }

        public static UndoRedoClearCommand Instance
        { get { return _instance; } }

        private UndoRedoClearCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            var result = MessageBoxStd.Show(MessageType.Question, "Undo/Redo Cleanup",
                            "Are you sure you want to permanently delete all Undo/Redo records?",
                            MessageBoxButton.YesNo, MessageBoxDefaultButton.No);

            // Any other answer, including the default No, leaves both histories as they were.
            if (result == MessageBoxResult.Yes)
            {
                // Both are cleared together to keep them in step, because the undo commands undo
                // one script group for each undo record.
                UndoRedo.Instance.ClearAll();
                ScriptManager.Instance.ClearHistory();
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled when either stack holds records and the data center is not locked.
            return !ActiveState.DataCenterLocked && (UndoRedo.Instance.UndoStackCount > 0 || UndoRedo.Instance.RedoStackCount > 0);
        }

        /// <summary>
        /// Raising CanExecuteChanged makes bound controls query CanExecute again after the stack
        /// counts change.
        /// </summary>
        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
