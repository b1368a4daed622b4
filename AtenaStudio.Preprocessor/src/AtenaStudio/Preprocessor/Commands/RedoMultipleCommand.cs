/*
 * Redoes several steps at once, either through a RedoDialog or directly. A null parameter creates
 * the dialog, keeps it in _dialog and shows it modally. A Tuple<bool, int> first closes the stored
 * dialog when Item1 is true, then redoes records one at a time, pairing each with one script
 * history redo.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RedoMultipleCommand : BaseCommand
    {
        private static RedoMultipleCommand _instance;

        /// <summary>
        /// Kept so that the Tuple branch can close the dialog that the null branch opened.
        /// </summary>
        private RedoDialog _dialog;


        static RedoMultipleCommand()
        {
            RedoMultipleCommand._instance = new RedoMultipleCommand();
        }

        public static RedoMultipleCommand Instance
        { get { return _instance; } }

        private RedoMultipleCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            //  Show dialog
            if (parameter == null)
            {
                this._dialog = new RedoDialog();
                if (this._dialog != null)
                {
                    this._dialog.ShowDialog();
                    return;
                }
            }
            else if (parameter is Tuple<bool, int>)
            {
                var param = parameter as Tuple<bool, int>;

                if ((parameter as Tuple<bool, int>).Item1 && this._dialog != null) this._dialog.Close();

                // The loop runs Item2 + 1 times: Item2 = 0 redoes one step and Item2 = 2 redoes
                // three. Each pass redoes one model record and one script entry together.
                for (int i = 0; i <= param.Item2; i++)
                {
                    UndoRedo.Instance.RedoLast();
                    ScriptManager.Instance.ScriptHistory.RedoLast();
                }
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.RedoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
