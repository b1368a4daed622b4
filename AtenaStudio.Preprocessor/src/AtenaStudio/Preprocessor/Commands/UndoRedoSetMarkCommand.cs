/*
 * Sets a mark in the undo history through UndoRedo.SetMark. UndoToMarkCommand later steps back to
 * a mark through UndoRedo.UndoToMark. The command is enabled only while the data center is
 * unlocked and at least one undo record exists, and it re-checks that on every record change.
 */
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class UndoRedoSetMarkCommand : BaseCommand
    {
        private static UndoRedoSetMarkCommand _instance;

        static UndoRedoSetMarkCommand()
        {
            UndoRedoSetMarkCommand._instance = new UndoRedoSetMarkCommand();
        }

        public static UndoRedoSetMarkCommand Instance
        { get { return _instance; } }

        private UndoRedoSetMarkCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            UndoRedo.Instance.SetMark();
        }

        public override bool CanExecute(object parameter)
        {
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.UndoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
