/*
 * A single shared history of undoable commands, built from two size-capped stacks of records for
 * undo and redo and a stack of marks that store undo-stack depths. AddUndo records a new action.
 * UndoLast, UndoAll and UndoToMark pop records, call the command's Undo with the record's stamp
 * and move the records to the redo stack; RedoLast and RedoAll do the reverse. Each operation
 * resets UndoText and RedoText to the top record's text and raises property-changed notifications
 * and the events. ActiveState.UndoRedoInProcess is set while commands replay. When a push or a
 * resize goes past the cap, the oldest record drops off the bottom and is reported.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.Commands
{

    public sealed class UndoRedo : ObservableObject
    {
        /// <summary>
        /// Built once by the static constructor; Instance always returns this object.
        /// </summary>
        private static UndoRedo _instance;
        /// <summary>
        /// Each mark is an UndoStack count saved by SetMark. For example, with 5 records SetMark
        /// pushes 5; after three more actions (8 records), UndoToMark undoes 3 of them.
        /// </summary>
        private Stack<int> _marks;

        static UndoRedo() { _instance = new UndoRedo(); }

        public static UndoRedo Instance { get { return _instance; } }

        private UndoRedo()
        {
            // Both caps come from project settings when the singleton is first built;
            // ResizeUndoRedoStacks changes them later.
            UndoStack = new StackWithMaxSize<UndoRedoGlobalStackRecord>(ProjectSettings.Instance.UndoRedoMaxItemsCount);
            RedoStack = new StackWithMaxSize<UndoRedoGlobalStackRecord>(ProjectSettings.Instance.UndoRedoMaxItemsCount);
            _marks = new Stack<int>();
            UndoText = "";
            RedoText = "";
        }

        /// <summary>
        /// Raised by ClearAll before anything is emptied, so handlers still see the old counts.
        /// </summary>
        public event EventHandler UndoRedoClearAll;
        public event EventHandler RedoClearAll;
        /// <summary>
        /// Receives the record that falls off the bottom of the undo stack when the cap is reached.
        /// </summary>
        public event Action<UndoRedoGlobalStackRecord> SizeOfUndoStackLimited;
        public event Action<UndoRedoGlobalStackRecord> SizeOfRedoStackLimited;
        public event Action UndoRedoWasDone;
        /// <summary>
        /// Disparado por <see cref="AddUndo(UndoRedoGlobalStackRecord)"/>,
        /// <see cref="AddRedo(UndoRedoGlobalStackRecord)"/>,
        /// <see cref="UndoLast"/>,
        /// <see cref="RedoLast"/>,
        /// <see cref="UndoAll"/>,
        /// <see cref="RedoAll"/>,
        /// <see cref="UndoToMark"/>,
        /// <see cref="ClearRedo"/>,
        /// <see cref="ClearAll"/>.
        /// </summary>
        public event Action UndoRedoRecordsAddedRemoved;

        public int MarksCount { get { return _marks.Count; } }

        private StackWithMaxSize<UndoRedoGlobalStackRecord> UndoStack { get; set; }
        public int UndoStackCount { get { return UndoStack.Count; } }
        public IEnumerable<string> UndoList
        {
            get
            {
                // The inner list's last node is the oldest record, since that node is the one
                // dropped when the stack is full. The texts therefore run from the newest record
                // to the oldest.
                return UndoStack.InnerLinkedList.Select(r => r.Command.UndoRedoText);
            }
        }
        public string UndoText { get; private set; }

        private StackWithMaxSize<UndoRedoGlobalStackRecord> RedoStack { get; set; }
        public int RedoStackCount { get { return RedoStack.Count; } }
        public IEnumerable<string> RedoList
        {
            get
            {
                return RedoStack.InnerLinkedList.Select(r => r.Command.UndoRedoText);
            }
        }
        public string RedoText { get; private set; }


        /// <summary>
        /// Trims each stack from the bottom until it fits the new cap and reports each removed
        /// record. For example, 12 undo records with a new size of 10 gives a delta of 2: the two
        /// oldest records are removed and two events are raised. The cap is then changed.
        /// </summary>
        public void ResizeUndoRedoStacks(int newMaxSize)
        {
            int deltaSizeUndoStack = UndoStackCount - newMaxSize;
            if (deltaSizeUndoStack > 0)
            {
                for (; deltaSizeUndoStack > 0; deltaSizeUndoStack--)
                {
                    // Removing the last node drops the oldest record and keeps the most recent
                    // ones on top.
                    var r = UndoStack.InnerLinkedList.Last.Value;
                    UndoStack.InnerLinkedList.RemoveLast();
                    SizeOfUndoStackLimited?.Invoke(r);
                }
            }
            UndoStack.ChangeLimitTo(newMaxSize);

            int deltaSizeRedoStack = RedoStackCount - newMaxSize;
            if (deltaSizeRedoStack > 0)
            {
                for (; deltaSizeRedoStack > 0; deltaSizeRedoStack--)
                {
                    var r = RedoStack.InnerLinkedList.Last.Value;
                    RedoStack.InnerLinkedList.RemoveLast();
                    SizeOfRedoStackLimited?.Invoke(r);
                }
            }
            RedoStack.ChangeLimitTo(newMaxSize);

            // The texts are refreshed from the top record only when the stack has any records.
            if (UndoStack.Count > 0)
            {
                var r = UndoStack.Peek();
                UndoText = r.Command.UndoRedoText;
                RaisePropertyChanged("UndoText", true);
            }
            if (RedoStack.Count > 0)
            {
                var r = RedoStack.Peek();
                RedoText = r.Command.UndoRedoText;
                RaisePropertyChanged("RedoText", true);
            }
            RaisePropertyChanged("UndoStackCount", true);
            RaisePropertyChanged("RedoStackCount", true);

            // Makes WPF re-query CanExecute, so undo and redo bindings see the new counts.
            CommandManager.InvalidateRequerySuggested();
        }

        public void AddUndo(UndoRedoGlobalStackRecord record)
        {
            // HasMaxSize is read before Push. If the stack is full, Push discards the bottom
            // record, so that record is captured first and reported after the push.
            bool wasMaxSize = UndoStack.HasMaxSize;
            var dropped = wasMaxSize ? UndoStack.InnerLinkedList.Last.Value : null;
            UndoStack.Push(record);
            if (wasMaxSize)
                SizeOfUndoStackLimited?.Invoke(dropped);
            UndoText = record.Command.UndoRedoText;
            RaisePropertyChanged("UndoStackCount", true);
            RaisePropertyChanged("UndoText", true);
            UndoRedoRecordsAddedRemoved?.Invoke();
        }

        /// <summary>
        /// Private, so records reach the redo stack only from undo operations.
        /// </summary>
        private void AddRedo(UndoRedoGlobalStackRecord record)
        {
            bool wasMaxSize = RedoStack.HasMaxSize;
            var dropped = wasMaxSize ? RedoStack.InnerLinkedList.Last.Value : null;
            RedoStack.Push(record);
            if (wasMaxSize)
                SizeOfRedoStackLimited?.Invoke(dropped);
            RedoText = record.Command.UndoRedoText;
            RaisePropertyChanged("RedoStackCount", true);
            RaisePropertyChanged("RedoText", true);
            UndoRedoRecordsAddedRemoved?.Invoke();
        }

        public void UndoLast()
        {
            // The flag lets other code tell that changes come from replaying history; it is reset
            // even when there is nothing to undo.
            ActiveState.UndoRedoInProcess = true;
            if (UndoStack.Count > 0)
            {
                var r = UndoStack.Pop();
                // The stamp saved with the record is handed back so the command can reverse that
                // particular run.
                r.Command.Undo(r.CommandStamp);

                if (UndoStack.Count > 0)
                    UndoText = UndoStack.Peek().Command.UndoRedoText;
                else
                    UndoText = "";
                RaisePropertyChanged("UndoStackCount", true);
                RaisePropertyChanged("UndoText", true);

                // AddRedo raises its own notifications and may drop the oldest redo record.
                AddRedo(r);

                //if was undone by one, from mark, than remove this mark
                if (_marks.Count > 0 && _marks.Peek() >= UndoStack.Count)
                    _marks.Pop();

                UndoRedoWasDone?.Invoke();
                UndoRedoRecordsAddedRemoved?.Invoke();
            }
            ActiveState.UndoRedoInProcess = false;
        }

        public void RedoLast()
        {
            ActiveState.UndoRedoInProcess = true;
            if (RedoStack.Count > 0)
            {
                var r = RedoStack.Pop();
                r.Command.Redo(r.CommandStamp);

                if (RedoStack.Count > 0)
                    RedoText = RedoStack.Peek().Command.UndoRedoText;
                else
                    RedoText = "";
                RaisePropertyChanged("RedoStackCount", true);
                RaisePropertyChanged("RedoText", true);

                // Going through AddUndo applies the cap and its drop event.
                // UndoRedoRecordsAddedRemoved fires once inside AddUndo and again below.
                AddUndo(r);

                UndoRedoWasDone?.Invoke();
                UndoRedoRecordsAddedRemoved?.Invoke();
            }
            ActiveState.UndoRedoInProcess = false;
        }

        /// <summary>
        /// Records go straight onto RedoStack rather than through AddRedo, so the texts and
        /// notifications are set once after the loop.
        /// </summary>
        public void UndoAll()
        {
            ActiveState.UndoRedoInProcess = true;
            while (UndoStack.Count > 0)
            {
                var r = UndoStack.Pop();
                r.Command.Undo(r.CommandStamp);
                RedoStack.Push(r);
            }
            UndoText = "";
            RaisePropertyChanged("UndoStackCount", true);
            RaisePropertyChanged("UndoText", true);
            // After the loop, the top of the redo stack is the earliest action, because it was
            // popped last.
            RedoText = RedoStack.Peek().Command.UndoRedoText;
            RaisePropertyChanged("RedoStackCount", true);
            RaisePropertyChanged("RedoText", true);
            UndoRedoWasDone?.Invoke();
            UndoRedoRecordsAddedRemoved?.Invoke();
            ActiveState.UndoRedoInProcess = false;
        }

        public void RedoAll()
        {
            ActiveState.UndoRedoInProcess = true;
            while (RedoStack.Count > 0)
            {
                var r = RedoStack.Pop();
                r.Command.Redo(r.CommandStamp);
                UndoStack.Push(r);
            }
            RedoText = "";
            RaisePropertyChanged("RedoStackCount", true);
            RaisePropertyChanged("RedoText", true);
            UndoText = UndoStack.Peek().Command.UndoRedoText;
            RaisePropertyChanged("UndoStackCount", true);
            RaisePropertyChanged("UndoText", true);
            UndoRedoWasDone?.Invoke();
            UndoRedoRecordsAddedRemoved?.Invoke();
            ActiveState.UndoRedoInProcess = false;
        }

        /// <summary>
        /// Does nothing when the undo stack is empty, so a stored mark is never 0.
        /// </summary>
        public void SetMark()
        {
            if (UndoStack.Count == 0)
                return;
            _marks.Push(UndoStack.Count);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Pops records while the count is above the top mark and then removes that mark. For
        /// example, mark 5 with 8 records undoes 3 of them.
        /// </summary>
        public void UndoToMark()
        {
            ActiveState.UndoRedoInProcess = true;
            while (UndoStack.Count > _marks.Peek())
            {
                var r = UndoStack.Pop();
                r.Command.Undo(r.CommandStamp);
                RedoStack.Push(r);
            }
            _marks.Pop();
            RaisePropertyChanged("MarksCount", true);
            if (UndoStack.Count > 0)
                UndoText = UndoStack.Peek().Command.UndoRedoText;
            else
                UndoText = "";
            RaisePropertyChanged("UndoStackCount", true);
            RaisePropertyChanged("UndoText", true);
            // If the mark equals the current count, nothing was undone and the redo stack may be
            // empty here.
            if (RedoStack.Count > 0)
                RedoText = RedoStack.Peek().Command.UndoRedoText;
            else
                RedoText = "";
            RaisePropertyChanged("RedoStackCount", true);
            RaisePropertyChanged("RedoText", true);
            UndoRedoWasDone?.Invoke();
            UndoRedoRecordsAddedRemoved?.Invoke();
            ActiveState.UndoRedoInProcess = false;
        }

        public void ClearRedo()
        {
            // Listeners are notified before the redo records are discarded.
            if (RedoClearAll != null)
                RedoClearAll(this, null);

            RedoStack.Clear();
            RedoText = "";
            RaisePropertyChanged("RedoStackCount", true);
            RaisePropertyChanged("RedoText", true);
            UndoRedoRecordsAddedRemoved?.Invoke();
        }

        /// <summary>
        /// Removes every mark and both stacks and blanks both texts, raising a notification for
        /// each change.
        /// </summary>
        public void ClearAll()
        {
            if (UndoRedoClearAll != null)
                UndoRedoClearAll(this, null);

            _marks.Clear();
            RaisePropertyChanged("MarksCount", true);

            UndoStack.Clear();
            UndoText = "";
            RaisePropertyChanged("UndoStackCount", true);
            RaisePropertyChanged("UndoText", true);

            RedoStack.Clear();
            RedoText = "";
            RaisePropertyChanged("RedoStackCount", true);
            RaisePropertyChanged("RedoText", true);
            UndoRedoRecordsAddedRemoved?.Invoke();
        }
    }

    /// <summary>
    /// A record that stays fixed once built. UndoRedo reads Command for the text and the Undo and
    /// Redo calls, and passes CommandStamp back into those calls.
    /// </summary>
    public sealed class UndoRedoGlobalStackRecord
    {
        public UndoRedoGlobalStackRecord(UndoableCommand command, UndoRedoStatus status, CommandStamp commandStamp)
        {
            Command = command;
            Status = status;
            CommandStamp = commandStamp;
        }

        public UndoableCommand Command { get; private set; }
        public UndoRedoStatus Status { get; private set; }
        public CommandStamp CommandStamp { get; private set; }
    }
}
