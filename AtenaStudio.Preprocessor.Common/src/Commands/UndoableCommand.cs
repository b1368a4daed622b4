/*
 * Adds undo and redo to commands through CommandStamp values built from the command number. Each
 * StartCommand opens a fresh Stamp. The SendUndo helpers clear the redo stack, then push onto the
 * UndoRedo singleton a record tagged with that stamp and an added, removed or saved status.
 * UndoAndLink and RedoAndLink replay one stamp over several collections with
 * ActiveState.UndoRedoInProcess set, and the cancel helpers run Undo with
 * ActiveState.UndoAfterCancel set.
 */
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public abstract class UndoableCommand : BaseCommand
    {
        private String _undoRedoText;

        protected UndoableCommand(String undoRedoText)
        {
            _undoRedoText = undoRedoText;
        }

        public CommandStamp Stamp
        {
            get;
            protected set;
        }

        public static event Action UndoRedoDone;

        public String UndoRedoText
        {
            get { return _undoRedoText; }
        }

        protected override void StartCommand(object parameter)
        {
            base.StartCommand(parameter);            
            // Gives each execution its own stamp object, numbered with this command's number.
            Stamp = new CommandStamp(_number);
        }

        protected override void EndCommand()
        {            
            base.EndCommand();
        }

        /// <summary>
        /// Lets a command start another stamp partway through a run, as ReplaceCloneAfterCancel
        /// does.
        /// </summary>
        protected void NewStamp()
        {
            Stamp = new CommandStamp(_number);
        }

        protected virtual void SendUndoAdded(UndoableCommand instance)
        {
            // The redo history is dropped before the new record is pushed, so a later redo cannot
            // replay steps that were undone before this change.
            UndoRedo.Instance.ClearRedo();
            UndoRedo.Instance.AddUndo(new UndoRedoGlobalStackRecord(instance, UndoRedoStatus.Added, Stamp));                        
        }

        protected virtual void SendUndoRemoved(UndoableCommand instance)
        {
            UndoRedo.Instance.ClearRedo();
            UndoRedo.Instance.AddUndo(new UndoRedoGlobalStackRecord(instance, UndoRedoStatus.Removed, Stamp));
        }

        protected virtual void SendUndoSaved(UndoableCommand instance)
        {
            UndoRedo.Instance.ClearRedo();
            UndoRedo.Instance.AddUndo(new UndoRedoGlobalStackRecord(instance, UndoRedoStatus.Saved, Stamp));
        }

        protected void UndoAndLink(CommandStamp stamp, params IPreprocessorCollection[] collections)
        {
            ActiveState.UndoRedoInProcess = true;
            // Every collection is undone before any is linked, so each Link call sees all
            // collections already restored.
            foreach (var col in collections)
            {
                col.UndoCommand(stamp);
            }

            foreach (var col in collections)
            {
                col.Link();
            }

            foreach (var col in collections)
            {
                // A Reset notification tells bound views to reread each whole collection.
                col.RaiseCollectionAndPropertyChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }


            // Fires once, after all collections are undone and linked.
            if (UndoRedoDone != null)
            {
                UndoRedoDone();
            }
            ActiveState.UndoRedoInProcess = false;
        }

        protected void RedoAndLink(CommandStamp stamp, params IPreprocessorCollection[] collections)
        {
            ActiveState.UndoRedoInProcess = true;
            foreach (var col in collections)
            {
                col.RedoCommand(stamp);
            }

            // Same two-pass order as UndoAndLink, but without the Reset notifications.
            foreach (var col in collections)
            {
                col.Link();
            }

            if (UndoRedoDone != null)
            {
                UndoRedoDone();
            }

            ActiveState.UndoRedoInProcess = false;
        }

        protected void UndoAfterCancel(CommandStamp stamp)
        {
            ActiveState.UndoAfterCancel = true;
            Undo(stamp);
            ActiveState.UndoAfterCancel = false;
        }

        /// <summary>
        /// Saves new data into specified stamp
        /// </summary>
        /// <param name="stamp">Stamp into which you want to save clone</param>
        /// <remarks>
        /// Following scenario is preserved with this method: <br />
        /// 1) <see cref ="UndoableCommand.Execute(object)"/> is started <br />
        /// 2) something is canceled during editing, e.g. creating second point by line <br />
        /// 3) execution is finished with old clone <br />
        /// 4) undo is performed, which brings the clone from command execution start again. <br />
        /// and replacing clone after cancel saves clone through <see cref="saveMethod"/>.
        /// </remarks>
        public void ReplaceCloneAfterCancel(CommandStamp stamp, Action<CommandStamp> saveMethod)
        {
            // The given stamp receives the data first; Undo then runs on the fresh stamp made by
            // NewStamp, not on the one just saved into.
            saveMethod(stamp);
            NewStamp();            
            ActiveState.UndoAfterCancel = true;
            Undo(Stamp);
            ActiveState.UndoAfterCancel = false;            
        }

        public abstract void Undo(CommandStamp stamp);
        public abstract void Redo(CommandStamp stamp);
    }
}
