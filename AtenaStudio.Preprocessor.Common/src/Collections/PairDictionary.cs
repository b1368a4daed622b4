using System;
using System.Collections;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Collections
{
    /// <summary>
    /// Dictionary that is looked up both ways: by key for the value and by value for the key.
    /// Entries enumerate in the order they were added. A key added twice throws; for a value added
    /// twice the reverse lookup keeps the first key.
    /// </summary>
    public class PairDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> _forward = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> _reverse = new Dictionary<TValue, TKey>();

        public TValue this[TKey key] { get { return _forward[key]; } }

        public TKey this[TValue value] { get { return _reverse[value]; } }

        public void Add(TKey key, TValue value)
        {
            _forward.Add(key, value);
            _reverse.TryAdd(value, key);
        }

        public TKey Key(TValue value)
        {
            return _reverse[value];
        }

        public bool ContainsKey(TKey key)
        {
            return _forward.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            return _reverse.ContainsKey(value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _forward.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _forward.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
