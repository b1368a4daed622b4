/*
 * Undoes the undo history back to a mark through UndoRedo.UndoToMark, then steps the script
 * history back by exactly as many entries as the undo stack lost.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class UndoToMarkCommand : BaseCommand
    {
        private static UndoToMarkCommand _instance;

        static UndoToMarkCommand()
        {
            UndoToMarkCommand._instance = new UndoToMarkCommand();
        }

        public static UndoToMarkCommand Instance
        { get { return _instance; } }

        private UndoToMarkCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            // One script group is undone per model record undone, as UndoCommand pairs them.
            int undoCount = UndoRedo.Instance.UndoStackCount;
            UndoRedo.Instance.UndoToMark();
            // The count taken before UndoToMark is compared with the stack size after it. For
            // example, going from 7 records to 4 runs the loop three times and undoes three script
            // entries.
            for (; undoCount > UndoRedo.Instance.UndoStackCount; undoCount--)
                ScriptManager.Instance.ScriptHistory.UndoLast();
        }

        public override bool CanExecute(object parameter)
        {
            // Unlike plain undo, this also needs at least one mark to exist.
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.UndoStackCount > 0 && UndoRedo.Instance.MarksCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
