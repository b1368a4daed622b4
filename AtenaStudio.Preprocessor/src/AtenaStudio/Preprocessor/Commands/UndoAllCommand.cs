using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Undoes every record of the undo history and one script history group per record, so the two
    /// stay in step.
    /// </summary>
    public sealed class UndoAllCommand : BaseCommand
    {
        static UndoAllCommand _instance;

        static UndoAllCommand()
        {
            UndoAllCommand._instance = new UndoAllCommand();
        }

        public static UndoAllCommand Instance
        { get { return _instance; } }

        private UndoAllCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            // One script group is undone per model record undone, as UndoCommand pairs them; an
            // opened project's history lines have no records and stay.
            int undoCount = UndoRedo.Instance.UndoStackCount;
            UndoRedo.Instance.UndoAll();
            for (; undoCount > 0; undoCount--)
                ScriptManager.Instance.ScriptHistory.UndoLast();
        }

        public override bool CanExecute(object parameter)
        {
            // Disabled while the data center is locked or nothing is left to undo.
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.UndoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
