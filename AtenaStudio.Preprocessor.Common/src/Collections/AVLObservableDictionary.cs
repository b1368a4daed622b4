using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Collections
{
    /// <summary>
    /// Dictionary kept in ascending key order in a balanced search tree, so lookups, adds and
    /// removes take logarithmic time. Enumerating it yields the values in key order. Every change
    /// is reported through CollectionChanged (one item per event) and PropertyChanged of Count.
    /// </summary>
    public class AVLObservableDictionary<TKey, TValue> : ObservableObject, IEnumerable<TValue>, INotifyCollectionChanged
    {
        private readonly SortedDictionary<TKey, TValue> _tree = new SortedDictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return _tree.Count; }
        }

        /// <summary>
        /// Keys in ascending order.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return _tree.Keys; }
        }

        /// <summary>
        /// Values in ascending key order.
        /// </summary>
        public ICollection<TValue> Values
        {
            get { return _tree.Values; }
        }

        /// <summary>
        /// Setting an existing key replaces its value; setting a new key adds it.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return _tree[key]; }
            set
            {
                if (_tree.TryGetValue(key, out TValue oldValue))
                {
                    _tree[key] = value;
                    RaiseCollectionAndPropertyChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldValue));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            _tree.Add(key, value);
            RaiseCollectionAndPropertyChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
        }

        public bool Remove(TKey key)
        {
            if (!_tree.TryGetValue(key, out TValue value))
            {
                return false;
            }
            _tree.Remove(key);
            RaiseCollectionAndPropertyChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value));
            return true;
        }

        public void Clear()
        {
            _tree.Clear();
            RaiseCollectionAndPropertyChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool ContainsKey(TKey key)
        {
            return _tree.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _tree.TryGetValue(key, out value);
        }

        /// <summary>
        /// Tells listeners of a change: CollectionChanged with the given arguments, then Count and
        /// the indexer through PropertyChanged.
        /// </summary>
        public void RaiseCollectionAndPropertyChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
            RaisePropertyChanged(nameof(Count), false);
            RaisePropertyChanged("Item[]", false);
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return _tree.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
