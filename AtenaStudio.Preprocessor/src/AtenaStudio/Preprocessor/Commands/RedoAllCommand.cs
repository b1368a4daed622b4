/*
 * Redoes everything on the undo/redo stack and then the whole script history. Its private
 * constructor subscribes to UndoRedo's record changes so that its enabled state stays current.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RedoAllCommand : BaseCommand
    {
        static RedoAllCommand _instance;

        static RedoAllCommand()
        {
            RedoAllCommand._instance = new RedoAllCommand();
        }

        public static RedoAllCommand Instance
        { get { return _instance; } }

        private RedoAllCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            UndoRedo.Instance.RedoAll();
            ScriptManager.Instance.ScriptHistory.RedoAll();
        }

        public override bool CanExecute(object parameter)
        {
            // The subscribed handler calls RaiseCanExecuteChanged, so bound controls query this
            // again after every record change rather than keeping a stale enabled state.
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.RedoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
