/*
 * Redoes the last undone step, replaying both the undo/redo record and the script history's last
 * entry. The command is enabled only while the data center is not locked and the redo stack holds
 * at least one record. It asks bound controls to re-check this whenever undo/redo records are
 * added or removed.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RedoCommand : BaseCommand
    {
        #region Singleton

        private static RedoCommand _instance;

        static RedoCommand()
        {
            _instance = new RedoCommand();
        }

        public static RedoCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The private constructor subscribes to record changes, so the single instance stays in
        /// step with the redo stack.
        /// </summary>
        private RedoCommand()
        {
            UndoRedo.Instance.UndoRedoRecordsAddedRemoved += Instance_UndoRedoRecordsAddedRemoved;
        }

        #endregion Singleton

        protected override void DoExecute(Object parameter)
        {
            UndoRedo.Instance.RedoLast();
            ScriptManager.Instance.ScriptHistory.RedoLast();
        }

        public override Boolean CanExecute(Object parameter)
        {
            return !ActiveState.DataCenterLocked && UndoRedo.Instance.RedoStackCount > 0;
        }

        private void Instance_UndoRedoRecordsAddedRemoved()
        {
            this.RaiseCanExecuteChanged();
        }
    }
}
