/*
 * Undoes the last undo record and the last script history entry together, so both histories step
 * back as a pair. It is enabled only while the data center is unlocked and the undo stack is not
 * empty. Its subscription to UndoRedo's record changes raises CanExecuteChanged again after each
 * change.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class UndoCommand : BaseCommand
    {
        private static UndoCommand _instance;

        static UndoCommand()
        {
            UndoCommand._instance = new UndoCommand();
        }

        public static UndoCommand Instance
        { get { return _instance; } }

        private UndoCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            UndoRedo.Instance.UndoLast();
            ScriptManager.Instance.ScriptHistory.UndoLast();
        }

        public override bool CanExecute(object parameter)
        {
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.UndoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
