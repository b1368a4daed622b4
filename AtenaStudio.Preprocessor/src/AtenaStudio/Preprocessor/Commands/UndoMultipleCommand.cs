/*
 * Undoes several steps at once, either through an UndoDialog or directly. A null parameter creates
 * the dialog, keeps it in _dialog and shows it modally. A Tuple<bool, int> first closes the stored
 * dialog when Item1 is true, then undoes records one at a time, pairing each with one script
 * history undo.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class UndoMultipleCommand : BaseCommand
    {
        private static UndoMultipleCommand _instance;

        /// <summary>
        /// Kept so that the Tuple branch can close the dialog that the null branch opened.
        /// </summary>
        UndoDialog _dialog;


        static UndoMultipleCommand()
        {
            UndoMultipleCommand._instance = new UndoMultipleCommand();
        }

        public static UndoMultipleCommand Instance
        { get { return _instance; } }

        private UndoMultipleCommand() : base()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        protected override void DoExecute(object parameter)
        {
            //  Show dialog
            if (parameter == null)
            {
                this._dialog = new UndoDialog();
                if (this._dialog != null)
                {
                    this._dialog.ShowDialog();
                    return;
                }
            }
            else if (parameter is Tuple<bool, int>)
            {
                var param = parameter as Tuple<bool, int>;

                var undoAll = param.Item1;
                var count = param.Item2;

                if (undoAll && this._dialog != null) this._dialog.Close();

                // The loop runs count + 1 times: count = 0 undoes one step and count = 4 undoes
                // five. Each pass undoes one model record and one script entry together.
                for (int i = 0; i <= count; i++)
                {
                    
                    UndoRedo.Instance.UndoLast();
                    ScriptManager.Instance.ScriptHistory.UndoLast();
                }
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.UndoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        { this.RaiseCanExecuteChanged(); }
    }
}
