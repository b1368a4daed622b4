/*
 * Keeps project entities in an id-keyed observable dictionary. The collection hands out rising
 * ids, tracks how many items are visible, records edits for undo and redo, and reads and writes
 * itself as XML. Add, Remove and Save push records onto UndoStack. Undo and Redo pop a record,
 * apply its inverse through Add(id, ...), Remove(..., false) or Update, and push the opposite
 * record onto the other stack. Loading maps each element name to a type registered by the
 * subclass, builds items through that type's static DeserializeFromProject and then settles
 * NextId. The derived class passes main-collection changes on to handlers that keep
 * sub-collections in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;
using AtenaStudio.Preprocessor.UserInterface;

using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Collections
{
 	public abstract class PreprocessorCollection<TValue> : AVLObservableDictionary<int, TValue>, IPreprocessorCollection, ISerializableCollection where TValue : IProjectEntity, ISerializableObject, ICreateClone<TValue>
	{
		/// <summary>
		/// Id that the next Add(instance) assigns; LastId is always one less, so a fresh collection
		/// reports LastId 0.
		/// </summary>
		protected int _nextId;
		protected readonly int InitialNextId = 1;
                protected int _deserializeFixedLastId;

                private bool _isLocked;
                /// <summary>
                /// Number of stored items whose IsVisibleInCollection is true, kept by Add, Remove,
                /// Update, Clear and the public increment and decrement methods.
                /// </summary>
                private int _isVisibleInCollectionCount;

		/// <summary>
		/// Raised by both Add overloads, and so also for items restored by undo, redo and loading.
		/// </summary>
		public event Action<IProjectEntity> ItemAdded;

		protected PreprocessorCollection(CollectionDataTypes type)
		{
			CollectionType = type;
			_nextId = InitialNextId;
                        _isVisibleInCollectionCount = 0;
			UndoStack = new StackWithMaxSize<UndoRedoStackRecord<TValue>>();
			RedoStack = new StackWithMaxSize<UndoRedoStackRecord<TValue>>();
			SerializableItemTypes = new Dictionary<string, Type>();
			// Either settings change re-runs the subclass registration of serializable types.
			SharedSettingsObject.AnalysisTypeChanged += this.AnalysisTypeChanged_Execute;
			SharedSettingsObject.SpaceTypeChanged += this.SpaceTypeChanged_Execute;
			// This runs before the derived constructor body, so overrides must not rely on fields
			// set there.
			AddAllSerializableItemTypes();
		}

		protected abstract void AddAllSerializableItemTypes();

		public CollectionDataTypes CollectionType { get; private set; }

		public int NextId
		{
			get { return _nextId; }
			// Goes through SetProperty to raise a change notification; Undo and Redo write _nextId
			// directly and raise none.
			protected set { SetProperty(ref _nextId, value, nameof(NextId)); }
		}

		public int LastId
		{
			get { return _nextId - 1; }
		}

		public StackWithMaxSize<UndoRedoStackRecord<TValue>> UndoStack { get; protected set; }

		public int UndoStackCount
		{
			get { return UndoStack.Count; }
		}

		public StackWithMaxSize<UndoRedoStackRecord<TValue>> RedoStack { get; protected set; }

		public int RedoStackCount
		{
			get { return RedoStack.Count; }
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		public bool IsEmptyIncludingUndoRedo
		{
			// True only when there are no items and no undo or redo records.
			get { return Count + UndoStack.Count + RedoStack.Count == 0; }
		}

		/// <summary>
		/// Maps every current and old serialize name to the item type that DeserializeFrom creates
		/// for it.
		/// </summary>
		public Dictionary<string, Type> SerializableItemTypes { get; private set;}

		public bool IsLocked
		{
			get { return _isLocked; }
			set
			{
				if (_isLocked != value)
				{
					_isLocked = value;
					this.RaisePropertyChanged(() => IsLocked);
				}
			}
		}

                public int IsVisibleInCollectionCount
                {
                  get { return _isVisibleInCollectionCount; }
                }

		#region Virtual methods

		/// <summary>
		/// Gives the instance the next free id under the id lock and stores it. If its Id is still
		/// 0 afterwards, nothing is stored, no counter moves and 0 is returned.
		/// </summary>
		public virtual int Add(TValue instance, bool enableUndo = true, CommandStamp commandStamp = null)
		{
			instance.IdLock = AccessLocks.EntityIdLock;
			instance.SetId(_nextId);
			instance.IdLock = AccessLocks.None;

			if (instance.Id != 0)
			{
				++NextId;
                                if (instance.IsVisibleInCollection) { _isVisibleInCollectionCount++; }
				base.Add(instance.Id, instance);

                                if (ItemAdded != null) ItemAdded(instance);

				// Link ids are refreshed only for ordinary edits, not while loading, importing or
				// replaying undo and redo.
				if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.UndoRedoInProcess)
				{
					ILinked instanceLinked = instance as ILinked;

					if (instanceLinked != null)
					{
						instanceLinked.UpdateLinkIds();
					}
				}

				// A new edit invalidates everything that could be redone, so the redo stack is
				// emptied with each undo record.
				if (enableUndo)
				{
					UndoStack.Push(new UndoRedoStackRecord<TValue>(instance.Id, UndoRedoStatus.Added, commandStamp));
					RaisePropertyChanged(nameof(UndoStackCount));

					RedoStack.Clear();
					RaisePropertyChanged(nameof(RedoStackCount));
				}

				RaisePropertyChanged(nameof(IsEmpty));
			}
			return instance.Id;
		}

		/// <summary>
		/// Stores the instance under a given id, replacing any item there, and never moves NextId;
		/// callers such as Undo, Redo and DeserializeFrom adjust it themselves. Undo is off by
		/// default here. Unlike the other overload, ItemAdded fires after link ids are updated.
		/// </summary>
		public virtual int Add(int id, TValue instance, bool enableUndo = false, CommandStamp commandStamp = null)
		{
			if (id != instance.Id)
			{
				instance.IdLock = AccessLocks.EntityIdLock;
				instance.SetId(id);
				instance.IdLock = AccessLocks.None;
			}

			if (instance.Id != 0)
			{
                                // An item already under this id (the default layer of a cleared store, when a
                                // project is loaded) is replaced by the given one.
                                if (ContainsKey(id) && base[id].IsVisibleInCollection) { _isVisibleInCollectionCount--; }
                                if (instance.IsVisibleInCollection) { _isVisibleInCollectionCount++; }
				base[id] = instance;

				if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.UndoRedoInProcess)
				{
					ILinked instanceLinked = instance as ILinked;

					if (instanceLinked != null)
					{
						instanceLinked.UpdateLinkIds();
					}
				}

				if (ItemAdded != null) ItemAdded(instance);

				if (enableUndo)
				{
					UndoStack.Push(new UndoRedoStackRecord<TValue>(instance.Id, UndoRedoStatus.Added, commandStamp));
					RaisePropertyChanged(nameof(UndoStackCount));

					RedoStack.Clear();
					RaisePropertyChanged(nameof(RedoStackCount));
				}

				RaisePropertyChanged(nameof(IsEmpty));
			}
			return instance.Id;
		}

                /// <summary>
                /// Returns false for an unknown id. The Removed record keeps the instance itself so
                /// that Undo can put it back. The id is never given back to NextId.
                /// </summary>
                public virtual bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null)
		{
			if (!ContainsKey(id))
			{
				return false;
			}

			var toRemove = this[id];
                        if (toRemove.IsVisibleInCollection) { _isVisibleInCollectionCount--; }

			if (base.Remove(id))
			{
				if (enableUndo)
				{
					UndoStack.Push(new UndoRedoStackRecord<TValue>(toRemove.Id, toRemove, UndoRedoStatus.Removed, commandStamp));
					RaisePropertyChanged(nameof(UndoStackCount));

					RedoStack.Clear();
					RaisePropertyChanged(nameof(RedoStackCount));
				}

				RaisePropertyChanged(nameof(IsEmpty));

				return true;
			}
			return false;
		}

		/// <summary>
		/// Pushes a clone of the stored item as it is before a change. Only the first snapshot per
		/// item and command stamp is kept. It returns false when undo is disabled in the project
		/// settings, the item is not stored, the stamp is null, or such a record already exists.
		/// </summary>
		public virtual bool Save(TValue instance, CommandStamp commandStamp, bool clearRedoStack = true)
		{
			if (!ProjectSettings.Instance.EnabledUndoRedo)
			{
				return false;
			}
			if (!ContainsKey(instance.Id))
			{
				return false;
			}
			if (commandStamp == null)
			{
				return false;
			}
			// Searches the whole undo stack, not just its top, so repeated saves within one
			// command keep the oldest state.
			var sameDynamicValueProperty = UndoStack.InnerLinkedList.FirstOrDefault(i => i.CommandStamp == commandStamp && i.ItemId == instance.Id);

			if (sameDynamicValueProperty != null)
			{
				return false;
			}

			// The clone keeps link ids so that restoring it brings its links back too.
			var clone = instance.CreateClone(CloneTypes.WithLinkIds);

			UndoStack.Push(new UndoRedoStackRecord<TValue>(clone.Id, clone, UndoRedoStatus.Saved, commandStamp));

			RaisePropertyChanged(nameof(UndoStackCount));

			// Passing false keeps the redo history, for saves made as part of a redo.
			if (clearRedoStack)
			{
				RedoStack.Clear();
				RaisePropertyChanged(nameof(RedoStackCount));
			}
			return true;
		}

                /// <summary>
                /// Replaces the stored item that has the same Id and moves the visible count by the
                /// old and new flags. For example, replacing a visible item with a hidden one
                /// lowers the count by one. It returns false, changing nothing, for an unknown id.
                /// </summary>
                public virtual bool Update(TValue instance)
		{
			if (!ContainsKey(instance.Id))
			{
				return false;
			}

                        if (this[instance.Id].IsVisibleInCollection) { _isVisibleInCollectionCount--; }
			if (instance.IsVisibleInCollection) { _isVisibleInCollectionCount++; }

			this[instance.Id] = instance;

			// Raises a change notification with a null property name so that bindings re-read the
			// item.
			if ((object)instance is ObservableObject)
			{
				((ObservableObject)(object)instance).RaisePropertyChanged(null, false);
			}
			return true;
		}

		/// <summary>
		/// Reverses the most recent record and moves its opposite onto the redo stack. A status not
		/// handled below returns false after the record has already been popped.
		/// </summary>
		public virtual bool Undo()
		{
			if (UndoStack.Count == 0)
			{
				return false;
			}

			var lastItem = UndoStack.Pop();

			TValue tmpItem = default(TValue);

			switch (lastItem.Status)
			{
				case UndoRedoStatus.Added:
					// pro o atribut je v undoStack UndoRedoStatus.Added pro nově přidaný atribut (byl skutečně přidán)

					tmpItem = this[lastItem.ItemId];
					// No undo record is pushed, so undoing never grows the undo stack.
					Remove(tmpItem.Id, false);
					// Undoing the most recent add gives its id back. For example, items 1 to 5
					// added and the add of 5 undone leaves NextId at 5, so the next add gets id 5
					// again. An add under a kept id (a replacement) below the last id handed out
					// gives nothing back, so NextId stays past every id in the collection.
					if (_nextId == tmpItem.Id + 1) _nextId = tmpItem.Id;

					RedoStack.Push(new UndoRedoStackRecord<TValue>(tmpItem.Id, tmpItem, UndoRedoStatus.AddedUndone, lastItem.CommandStamp));
					break;

				case UndoRedoStatus.Removed:
					// pro o atribut je v undoStack UndoRedoStatus.Removed pro blok atributu, který je odstraněný

                                        tmpItem = lastItem.ItemValue;

					// The redo record holds only the id; Redo looks the item up again after this
					// re-add.
					RedoStack.Push(new UndoRedoStackRecord<TValue>(tmpItem.Id, UndoRedoStatus.RemovedUndone, lastItem.CommandStamp));
					Add(tmpItem.Id, tmpItem);
					// NextId is moved past the restored id if needed. For example, NextId 4 and
					// restored item 7 give NextId 8; restored item 3 leaves it at 4.
					if (_nextId <= tmpItem.Id) _nextId = tmpItem.Id + 1;

					if ((object)tmpItem is ObservableObject)
					{
						((ObservableObject)(object)tmpItem).RaisePropertyChanged(null, false);
					}
					break;

				case UndoRedoStatus.Saved:
					// pro atribut je v undoStack UndoRedoStatus.Saved pro starou hodnotu blok atributu, který je upravený

                                        tmpItem = lastItem.ItemValue;
                                        // This is the current instance, which the saved clone is
                                        // about to replace.
                                        TValue prevItem = this[tmpItem.Id];

					// While an entity is being edited, no redo record is made for this save.
					if (ActiveState.EditedEntity == null)
					{
						RedoStack.Push(new UndoRedoStackRecord<TValue>(prevItem.Id, prevItem, UndoRedoStatus.SavedUndone, lastItem.CommandStamp));
					}

					Update(tmpItem);
					break;

				default:
					return false;
			}

			RaisePropertyChanged(nameof(UndoStackCount));
			RaisePropertyChanged(nameof(RedoStackCount));
			return true;

		}

		/// <summary>
		/// Undoes records from the top for as long as they carry the given stamp, so one command's
		/// edits are undone together. It returns the result of the last Undo, or false if the top
		/// record has another stamp.
		/// </summary>
		public virtual bool UndoCommand(CommandStamp commandStamp)
		{
			if (commandStamp == null)
			{
				return false;
			}
			if (UndoStack.Count == 0)
			{
				return false;
			}

			bool wasUndoDone = false;
			// Each Undo pops one record and pushes none onto the undo stack, so the loop ends by
			// the time the stack is empty.
			while (commandStamp.Equals(UndoStack.Peek().CommandStamp))
			{
				wasUndoDone = Undo();
				if (UndoStack.Count == 0) { break; }
			}
			return wasUndoDone;
		}

		/// <summary>
		/// Empties the undo stack and returns only the result of the final Undo.
		/// </summary>
		public virtual bool UndoAll()
		{
			if (UndoStack.Count == 0)
			{
				return false;
			}

			bool wasUndoDone = false;
			while (UndoStack.Count > 0)
			{
				wasUndoDone = Undo();
			}
			return wasUndoDone;
		}

		/// <summary>
		/// Mirrors Undo: it pops a redo record, reapplies the change and pushes the matching record
		/// back onto the undo stack.
		/// </summary>
		public virtual bool Redo()
		{
			if (RedoStack.Count == 0)
			{
				return false;
			}

			var lastUndoneItem = RedoStack.Pop();

			TValue tmpItem = default(TValue);

			switch (lastUndoneItem.Status)
			{
				case UndoRedoStatus.AddedUndone:

					// pro o atribut je v undoStack UndoRedoStatus.AddedUndone pro nově přidaný atribut (byl uinkurán 'add')

                                        tmpItem = lastUndoneItem.ItemValue;

					UndoStack.Push(new UndoRedoStackRecord<TValue>(tmpItem.Id, UndoRedoStatus.Added, lastUndoneItem.CommandStamp));
					Add(tmpItem.Id, tmpItem);
					// Redoing an add moves NextId back to at least one past that item's id, matching
					// the state before it was undone.
					_nextId = Math.Max(_nextId, tmpItem.Id + 1);
					if ((object)tmpItem is ObservableObject)
					{
						((ObservableObject)(object)tmpItem).RaisePropertyChanged(null, false);
					}
					break;

				case UndoRedoStatus.RemovedUndone:

					// pro o atribut je v undoStack UndoRedoStatus.RemovedUndone pro blok atributu, který je odstraněný (byl uinkurán 'remove')

					tmpItem = this[lastUndoneItem.ItemId];

					UndoStack.Push(new UndoRedoStackRecord<TValue>(tmpItem.Id, tmpItem, UndoRedoStatus.Removed, lastUndoneItem.CommandStamp));
					Remove(tmpItem.Id, false);

					break;

				case UndoRedoStatus.SavedUndone:

					// pro atribut je v undoStack UndoRedoStatus.SavedUndone pro novou hodnotu atributu, který je upravený (byl uinkurán 'save')

                                        tmpItem = lastUndoneItem.ItemValue;
                                        // The current instance is pushed as Saved so that a later
                                        // undo can return to it.
                                        TValue prevItem = this[tmpItem.Id];

					UndoStack.Push(new UndoRedoStackRecord<TValue>(prevItem.Id, prevItem, UndoRedoStatus.Saved, lastUndoneItem.CommandStamp));
					Update(tmpItem);

					if ((object)tmpItem is ObservableObject)
					{
						((ObservableObject)(object)tmpItem).RaisePropertyChanged(null, false);
					}
					break;

				default:
					return false;
			}

			RaisePropertyChanged(nameof(UndoStackCount));
			RaisePropertyChanged(nameof(RedoStackCount));
			return true;
		}

		/// <summary>
		/// Redoes records from the top for as long as they carry the given stamp and returns the
		/// result of the last Redo, or false if the top record has another stamp.
		/// </summary>
		public virtual bool RedoCommand(CommandStamp commandStamp)
		{
			if (commandStamp == null)
			{
				return false;
			}
			if (RedoStack.Count == 0)
			{
				return false;
			}

			bool wasRedoDone = false;
			while (commandStamp.Equals(RedoStack.Peek().CommandStamp))
			{
				wasRedoDone = Redo();

				if (RedoStack.Count == 0) { break; }
			}
			return wasRedoDone;
		}

		/// <summary>
		/// Empties the redo stack and returns only the result of the final Redo.
		/// </summary>
		public virtual bool RedoAll()
		{
			if (RedoStack.Count == 0)
			{
				return false;
			}

			bool wasRedoDone = false;
			while (RedoStack.Count > 0)
			{
				wasRedoDone = Redo();
			}
			return wasRedoDone;
		}

                public virtual void ClearRedo()
		{
			RedoStack.Clear();
			RaisePropertyChanged(nameof(RedoStackCount));
			RaisePropertyChanged(nameof(IsEmpty));
		}

		public virtual void ClearUndoRedo()
		{
			UndoStack.Clear();
			RedoStack.Clear();
			RaisePropertyChanged(nameof(UndoStackCount));
			RaisePropertyChanged(nameof(RedoStackCount));
			RaisePropertyChanged(nameof(IsEmpty));
		}

		/// <summary>
		/// Resets the collection: ids start again at InitialNextId, the visible count is zeroed and
		/// both stacks are emptied.
		/// </summary>
		public virtual void Clear()
		{
			base.Clear();
			_nextId = InitialNextId;
                        _isVisibleInCollectionCount = 0;
			ClearUndoRedo();
		}

                public virtual void DecreaseSizeOfRedoStack(UndoRedoGlobalStackRecord record)
		{
			DecreaseSizeOfStack(record, RedoStack);
		}

                public virtual void DecreaseSizeOfUndoStack(UndoRedoGlobalStackRecord record)
		{
			DecreaseSizeOfStack(record, UndoStack);
		}

                /// <summary>
                /// Removes records from the Last end of the stack's inner list while their stamp
                /// equals the record's stamp. It stops when the list is empty or reaches a null
                /// stamp. For example, with the last stamps A, A, B and record A, two records go.
                /// All three count notifications are raised whichever stack was passed.
                /// </summary>
                public virtual void DecreaseSizeOfStack(UndoRedoGlobalStackRecord record, StackWithMaxSize<UndoRedoStackRecord<TValue>> stack)
		{
			if (stack.Count == 0)
			{
				return;
			}

			CommandStamp referenceCommandStamp = record.CommandStamp;
			CommandStamp nextCommandStamp = stack.InnerLinkedList.Last.Value.CommandStamp;

			while (referenceCommandStamp.Equals(nextCommandStamp))
			{
				stack.InnerLinkedList.RemoveLast();
				if (stack.Count == 0)
				{
					break;
				}
				nextCommandStamp = stack.InnerLinkedList.Last.Value.CommandStamp;
				if (nextCommandStamp == null)
				{
					break;
				}
			}

			RaisePropertyChanged(nameof(RedoStackCount));
			RaisePropertyChanged(nameof(UndoStackCount));
			RaisePropertyChanged(nameof(IsEmpty));
		}

		#endregion


		/// <summary>
		/// A null array registers nothing.
		/// </summary>
		protected void AddSerializableItemTypes(Type[] types)
		{
			if (types == null)
			{
				return;
			}
			foreach (var type in types)
			{
				AddSerializableItemType(type);
			}
		}

		/// <summary>
		/// Types without SerializeNameAttribute are ignored. The current name and every old name
		/// map to the type. A later registration under the same name overwrites the earlier one,
		/// and entries are never removed.
		/// </summary>
		protected void AddSerializableItemType(Type type)
		{
			var attr = type.GetAttribute<SerializeNameAttribute>(true);
			if (attr == null)
			{
				return;
			}

			SerializableItemTypes[attr.Name] = type;

			var oldNames = type.GetOldSerializeNames();
			if (oldNames == null)
			{
				return;
			}
			foreach (var oldName in oldNames)
			{
				SerializableItemTypes[oldName] = type;
			}
		}

		/// <summary>
		/// Writes nothing when the collection is empty or its class has no serialize name.
		/// Otherwise it writes one element holding every item.
		/// </summary>
		public void Serialize(XmlWriter writer)
		{
			if (this.Values.Count == 0)
			{
				return;
			}

			var classAttr = GetType().GetAttribute<SerializeNameAttribute>(true);
			if (classAttr == null)
			{
				return;
			}

			writer.WriteStartElement(classAttr.Name);

			int valuesMax = this.Values.Max(e => e.Id);
			// NextId is written only when it cannot be recomputed. For example, ids up to 5 with
			// NextId 8 write NextId="8", but NextId 6 is left out because loading derives it.
			if (valuesMax + 1 < NextId)
			{
				writer.WriteAttributeString("NextId", NextId.ToString());
			}

			foreach (var val in this.Values)
			{
				val.Serialize(writer);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the element named by the class's serialize name and adds each child without undo.
		/// Elements with unregistered names are reported and skipped. Cancellation sets e.Cancel
		/// and stops the loop, keeping the items already added, and NextId is still settled
		/// afterwards.
		/// </summary>
		public void DeserializeFrom(XElement element, DoWorkEventArgs e)
		{
			var classAttr = GetType().GetAttribute<SerializeNameAttribute>(true);
			var classElement = element.Element(classAttr.Name);
			if (classElement == null)
			{
				return;
			}

                        int valuesCount = classElement.Elements().Count();
			int currentIndex = 0;

			string collectionName = GetType().GetClassDisplayString().ToLowerExceptShortcuts();
			if (ActiveState.DeserializingImportingWorker != null)
			{
				ProgressReporter.StartNumericCustom(0, 100, $"Loading {collectionName}...");
			}

			foreach (var valueChildElement in classElement.Elements())
			{
				// Report progress.
				if (ActiveState.DeserializingImportingWorker != null)
				{
					// The index is counted before it is increased, so the first report is 0. For
					// example, index 3 of 8 gives Math.Round(37.5), which is 38.
					int progressPercentage = (int)Math.Round((double)currentIndex / valuesCount * 100);
					ActiveState.DeserializingImportingWorker.ReportProgress(progressPercentage);
					currentIndex++;

					if (ActiveState.DeserializingImportingWorker.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
				}

				// Deserialize value
				ActiveState.ActiveXElement = valueChildElement;

                                string valueXmlName = valueChildElement.Name.LocalName;
                                Type valueType;
				if (!SerializableItemTypes.TryGetValue(valueXmlName, out valueType))
				{
					RegularMessages.ErrorNotSupportedSerializeElementName(valueXmlName);
				}
				else
				{
					// FlattenHierarchy lets a public static DeserializeFromProject declared on a
					// base type be found.
					var methodInfo = valueType.GetMethod("DeserializeFromProject", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
					object[] parameters = new object[] { valueChildElement };
					var value = (TValue)methodInfo.Invoke(null, parameters);
					if (value != null)
					{
						Add(value.Id, value);
					}

					ActiveState.ActiveXElement = null;
				}
			}

			if (ActiveState.DeserializingImportingWorker != null)
			{
				ActiveState.DeserializingImportingWorker.ReportProgress(100);
			}

			// NextId is first set from the loaded ids. A stored NextId is then accepted only if it
			// is not smaller: with ids up to 5, a stored 8 gives 8, while a stored 4 is logged as
			// a warning and 6 is kept.
			UpdateNextId();

			//Deserialize NextId
			var nextIdAttr = classElement.Attribute("NextId");
			int nextId;
			if ((nextIdAttr != null) && (nextIdAttr.Value.TryParse<int>(out nextId)))
			{
				if (nextId < NextId)
				{
					if (ActiveState.Logging)
					{
						string warningMessage =
							$"Loaded NextId {nextId} of " +
							$"{classAttr.Name} collection is equal or smaller than the maximum ID {NextId - 1} " +
							$"of their entities.\nLoaded NextId is ignored and replaced by calculated ID from the loaded entities.";
						ActiveState.Log.Warning(warningMessage);
					}
				}
				else
				{
					NextId = nextId;
				}
			}
		}

		/// <summary>
		/// Sets NextId to one past the highest stored id; an empty collection gives 1.
		/// </summary>
		public void UpdateNextId()
		{
			int nextId = 0;
			// maximum ID
			foreach (var value in this.Values)
			{
				if (nextId < value.Id)
				{
					nextId = value.Id;
				}
			}
			NextId = nextId + 1;
		}


                /// <summary>
                /// Returns the first item whose name matches exactly (string equality) and whose id
                /// is not in exceptIds, or null and false.
                /// </summary>
                public bool ExistsSameNameAs(string name, out IProjectEntity entityWithSameName, params int[] exceptIds)
		{
			foreach (var item in this)
			{
                                if ((item.Name == name) && !exceptIds.Contains(item.Id))
				{
					entityWithSameName = item;
					return true;
				}
			}
			entityWithSameName = null;
			return false;
		}

		/// <summary>
		/// Calls Link on each ILinked item, working from an array taken beforehand, and reports
		/// progress only when a loading worker is active. Nothing happens when TValue does not
		/// implement ILinked.
		/// </summary>
		public void Link()
		{
			if (typeof(ILinked).IsAssignableFrom(typeof(TValue)))
			{
				int total = this.OfType<ILinked>().Count();
				int currentIndex = 0;
				if (ActiveState.DeserializingImportingWorker != null)
				{
					string collectionName = GetType().GetClassDisplayString().ToLowerExceptShortcuts();
					ProgressReporter.StartNumericCustom(0, 100, $"Linking {collectionName}...");
				}

				var ilinkeds = this.OfType<ILinked>().ToArray();
				for (int i = 0; i < ilinkeds.Length; i++)
				{
					if (ActiveState.DeserializingImportingWorker != null)
					{
						int progressPercentage = (int)Math.Round((double)currentIndex / total * 100);
						ActiveState.DeserializingImportingWorker.ReportProgress(progressPercentage);
						currentIndex++;
					}
					ilinkeds[i].Link();
				}
				if (ActiveState.DeserializingImportingWorker != null)
				{
					ActiveState.DeserializingImportingWorker.ReportProgress(100);
				}
			}
		}

		/// <summary>
		/// Refreshes the link ids of every ILinked item. Nothing happens when TValue does not
		/// implement ILinked.
		/// </summary>
		public void UpdateLinkIds()
		{
			if (typeof(ILinked).IsAssignableFrom(typeof(TValue)))
			{
				foreach (var item in this.OfType<ILinked>())
				{
					item.UpdateLinkIds();
				}
			}
		}

		private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
		{
			AddAllSerializableItemTypes();
		}

		private void SpaceTypeChanged_Execute(object sender, EventArgs e)
		{
			AddAllSerializableItemTypes();
		}


                #region Setters and getters

                /// <summary>
                /// For callers that change an item's IsVisibleInCollection while it is stored, so
                /// the count stays right.
                /// </summary>
                public void IncrementIsVisibleInCollectionCount() { _isVisibleInCollectionCount++; }
                public void DecrementIsVisibleInCollectionCount() { _isVisibleInCollectionCount--; }

		/// <summary>
		/// Hides the base indexer. The setter only replaces items under existing keys and silently
		/// ignores unknown keys, so new items must go through Add. Code holding a base-type
		/// reference uses the base indexer.
		/// </summary>
		public new TValue this[int key]
		{
			get { return base[key]; }
			internal set
			{
				if (ContainsKey(key))
				{
					base[key] = value;
				}
			}
		}

		#endregion



		#region Methods for DEBUG
		/// <summary>
		/// Calls to this method are dropped unless the DEBUG symbol is defined.
		/// </summary>
		[Conditional("DEBUG")]
		protected void DebugUndoRedoDetails(string methodName, IProjectEntity newItem, IProjectEntity oldItem)
		{
			string debugText =
				$"M={methodName}, C={Count}, NI={_nextId}, US={UndoStack.Count}, RS={RedoStack.Count}{Environment.NewLine}" +
				$"  newItem: Id={newItem.Id}, Name={newItem.Name}";
			if (oldItem != null)
			{
				debugText +=
					$"  oldItem: Id={oldItem.Id}, Name={oldItem.Name}";
			}
		}
		#endregion

	}

	/// <summary>
	/// Listens to the main collection's own change events and forwards each change to abstract
	/// handlers that keep typed sub-collections in step.
	/// </summary>
	public abstract class PreprocessorCollectionWithSubCollections<TValue> : PreprocessorCollection<TValue> where TValue : IProjectEntity, ISerializableObject, ICreateClone<TValue>
	{
		#region Constructors

		protected PreprocessorCollectionWithSubCollections(CollectionDataTypes type)
			: base(type)
		{
			this.CollectionChanged += OnMainCollectionChanged;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Replays every current item through the add handler. It works from an array taken
		/// beforehand, so handlers may change the collection while it runs.
		/// </summary>
		public void AddAllItemsToSubCollections()
		{
			foreach (var item in this.ToArray())
			{
				OnMainColectionItemAdded(item);
			}
		}

		#endregion

		#region Protected abstract methods

		protected abstract void OnMainColectionItemAdded(object item);

		protected abstract void OnMainColectionItemRemoved(object item);

		protected abstract void OnMainColectionItemReplaced(object newItem, object oldItem);

		protected abstract void OnMainCollectionCleared();

		#endregion

		#region Protected virtual methods

		/// <summary>
		/// Only the first item of NewItems or OldItems is forwarded. A reset is passed on only
		/// outside undo and redo, and moves are ignored.
		/// </summary>
		protected virtual void OnMainCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e == null)
			{
				return;
			}

			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					OnMainColectionItemAdded(e.NewItems[0]);
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					OnMainColectionItemRemoved(e.OldItems[0]);
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
					OnMainColectionItemReplaced(e.NewItems[0], e.OldItems[0]);
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
					if (!ActiveState.UndoRedoInProcess)
					{
						OnMainCollectionCleared();
					}
					break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                default:
                    break;
            }
        }

		#endregion

		#region Protected methods

		private IEnumerable<T> GetItemsFromEnumerator<T>(IEnumerator<T> enumerator)
		{
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				yield return enumerator.Current;
			}
		}

		/// <summary>
		/// Inserts the item before the first main-collection item of type T with a larger id, if
		/// that item is in the sub-collection; otherwise it appends. For example, with
		/// sub-collection 2, 5 and item 4, where 5 is the first larger id found, 4 goes in at index
		/// 1.
		/// </summary>
		protected void AddOrInsert<T>(int id, object item, System.Collections.ObjectModel.ObservableCollection<T> subCollection)
		{
			var mainItem = this.OfType<T>().Where(p => ((IProjectEntity)p).Id > id).FirstOrDefault();

			if (mainItem == null)
			{
				subCollection.Add((T)item);
			}
			else
			{
				int mainItemIndex = subCollection.IndexOf(mainItem);
				if (mainItemIndex >= 0)
				{
					subCollection.Insert(mainItemIndex, (T)item);
				}
				else
				{
					subCollection.Add((T)item);
				}
			}
		}

		/// <summary>
		/// Puts newItem where oldItem was and returns that index, or -1 with nothing changed when
		/// oldItem is not in the sub-collection.
		/// </summary>
		protected int Update<T>(object newItem, object oldItem, System.Collections.ObjectModel.ObservableCollection<T> subCollection)
		{
			var itemIndex = subCollection.IndexOf((T)oldItem);
			if (itemIndex >= 0)
			{
				subCollection[itemIndex] = (T)newItem;
			}

			return itemIndex;
		}

		#endregion
	}
}
