using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Undoes every record in both the undo history and the script history so the two stay in step.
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
            UndoRedo.Instance.UndoAll();
            ScriptManager.Instance.ScriptHistory.UndoAll();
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
