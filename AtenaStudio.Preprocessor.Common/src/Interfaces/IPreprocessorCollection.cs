/*
 * Declares an entity collection with its own undo and redo stacks. It also exposes change events,
 * next and last id counters, emptiness checks, a lock flag and its CollectionDataTypes kind.
 */
#region Using directives

using System.Collections.Specialized;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	public interface IPreprocessorCollection
	{
		event NotifyCollectionChangedEventHandler CollectionChanged;

		event System.Action<IProjectEntity> ItemAdded;

		int NextId { get; }
		int LastId { get; }

		int UndoStackCount { get; }
		int RedoStackCount { get; }

		bool IsEmpty { get; }
		bool IsEmptyIncludingUndoRedo { get; }

		bool IsLocked { get; set; }

		CollectionDataTypes CollectionType { get; }

		/// <summary>
		/// Undo and redo each come in three forms: one step, one taking a CommandStamp, and All.
		/// All three return bool.
		/// </summary>
		bool Undo();
		bool UndoCommand(CommandStamp commandParams);
		bool UndoAll();

		bool Redo();
		bool RedoCommand(CommandStamp commandParams);
		bool RedoAll();

		void ClearRedo();
		void ClearUndoRedo();

		void Clear();

		void DecreaseSizeOfRedoStack(UndoRedoGlobalStackRecord record);
		void DecreaseSizeOfUndoStack(UndoRedoGlobalStackRecord record);

		/// <summary>
		/// These match the members of ILinked, though this interface does not declare it.
		/// </summary>
		void Link();
		void UpdateLinkIds();

		void RaiseCollectionAndPropertyChanged(NotifyCollectionChangedEventArgs args);
	}
}
