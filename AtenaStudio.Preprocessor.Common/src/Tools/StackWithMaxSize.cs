/*
 * A last-in, first-out stack over a LinkedList whose front is the top; when a size limit is set
 * and reached, Push drops the oldest item at the bottom instead of growing. Enumeration runs from
 * top to bottom.
 */
using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Tools
{
    public class StackWithMaxSize<T>
    {
        private int _limit;
        private LinkedList<T> _list;

        public StackWithMaxSize(int maxSize)
        {
            _limit = maxSize;
            _list = new LinkedList<T>();
        }

        /// <summary>
        /// A limit of -1 never equals Count, so this stack never evicts.
        /// </summary>
        public StackWithMaxSize()
        {
            _limit = -1;
            _list = new LinkedList<T>();
        }

        /// <summary>
        /// Live list with the top first; changes made through it change the stack.
        /// </summary>
        public LinkedList<T> InnerLinkedList
        {
            get
            {
                return _list;
            }
        }

        public bool HasMaxSize
        {
            get
            {
                // True exactly at the limit, which is what makes Push evict. Example: with limit 3
                // and c, b, a from the top, pushing d leaves d, c, b.
                return _limit == _list.Count;
            }
        }

        public void Push(T value)
        {
            if (HasMaxSize)
            {
                _list.RemoveLast();
            }
            _list.AddFirst(value);
        }

        /// <summary>
        /// Pop and Peek both throw InvalidOperationException on an empty stack.
        /// </summary>
        public T Pop()
        {
            if (_list.Count > 0)
            {
                var item = _list.First.Value;
                _list.RemoveFirst();
                return item;
            }
            else
            {
                throw new InvalidOperationException("The Stack is empty");
            }
        }

        public T Peek()
        {
            if (_list.Count > 0)
            {
                return _list.First.Value;
            }
            else
            {
                throw new InvalidOperationException("The Stack is empty");
            }
        }

        public void Clear()
        {
            _list.Clear();
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Compares the top item by Equals; an empty stack gives false rather than throwing.
        /// </summary>
        public bool IsTop(T value)
        {
            bool result = false;

            if (Count > 0)
            {
                result = Peek().Equals(value);
            }
            return result;
        }

        public bool Contains(T value)
        {
            bool result = false;

            if (Count > 0)
            {
                result = _list.Contains(value);
            }
            return result;
        }

        /// <summary>
        /// A public GetEnumerator lets foreach walk the stack even though the class implements no
        /// collection interface.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void ChangeLimitTo(int newLimit)
        {
            _limit = newLimit;
        }
    }
}
