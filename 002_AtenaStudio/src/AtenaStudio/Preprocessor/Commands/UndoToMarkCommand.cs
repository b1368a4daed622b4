using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Undoes model records back to the most recent mark.
    /// </summary>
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
            // Only the model history is undone here; the script history is left unchanged.
            UndoRedo.Instance.UndoToMark();
        }

        public override bool CanExecute(object parameter)
        {
            // Needs both undo records and at least one mark.
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.UndoStackCount > 0 && UndoRedo.Instance.MarksCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
