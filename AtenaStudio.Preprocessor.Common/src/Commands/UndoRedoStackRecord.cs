using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// One entry of a collection's own undo or redo stack: the id of the item, its kept copy (for
    /// removed and saved items) and the stamp of the command that wrote it.
    /// </summary>
    public sealed class UndoRedoStackRecord<TValue>
    {
        public UndoRedoStackRecord(int itemId, UndoRedoStatus status, CommandStamp commandStamp)
            : this(itemId, default(TValue), status, commandStamp)
        {
        }

        public UndoRedoStackRecord(int itemId, TValue itemValue, UndoRedoStatus status, CommandStamp commandStamp)
        {
            ItemId = itemId;
            ItemValue = itemValue;
            Status = status;
            CommandStamp = commandStamp;
        }

        public int ItemId { get; private set; }
        public TValue ItemValue { get; private set; }
        public UndoRedoStatus Status { get; private set; }
        public CommandStamp CommandStamp { get; private set; }
    }
}
