namespace CALMENO.GeometryLibrary.PriorityQueue
{
    /// <summary>
    /// Fixed-capacity min-priority queue of nodes: Dequeue gives the node with the lowest
    /// Priority. A node may be in one queue at a time; its QueueIndex is its heap position.
    /// </summary>
    public sealed class FastPriorityQueue<T> where T : FastPriorityQueueNode
    {
        readonly T[] _nodes;
        int _count;

        public FastPriorityQueue(int maxNodes)
        {
            // Slot 0 is never used. With the heap rooted at 1, the parent of i is i / 2 and its
            // children are 2i and 2i + 1. Example: maxNodes 10 gives an array of 11.
            _nodes = new T[maxNodes + 1];
        }

        public int Count => _count;

        /// <summary>Adds the node; the queue must not be full (maxNodes reached).</summary>
        public void Enqueue(T node, float priority)
        {
            node.Priority = priority;
            _count++;
            _nodes[_count] = node;
            node.QueueIndex = _count;
            CascadeUp(node);
        }

        public T Dequeue()
        {
            // Count must be above zero. On an empty queue, slot 1 and slot 0 are both null.
            T result = _nodes[1];
            if (_count == 1)
            {
                _nodes[1] = null;
                _count = 0;
                return result;
            }
            T last = _nodes[_count];
            _nodes[1] = last;
            last.QueueIndex = 1;
            _nodes[_count] = null;
            _count--;
            // The last node fills the root and sinks until neither child has a lower priority.
            // This keeps the lowest priority at slot 1.
            CascadeDown(last);
            return result;
        }

        void CascadeUp(T node)
        {
            int index = node.QueueIndex;
            while (index > 1)
            {
                int parentIndex = index / 2;
                T parent = _nodes[parentIndex];
                // Equal priorities stop the climb, so a new node stays below queued nodes with the
                // same priority.
                if (parent.Priority <= node.Priority)
                    break;
                _nodes[index] = parent;
                parent.QueueIndex = index;
                index = parentIndex;
            }
            _nodes[index] = node;
            node.QueueIndex = index;
        }

        void CascadeDown(T node)
        {
            int index = node.QueueIndex;
            while (true)
            {
                int child = index * 2;
                if (child > _count)
                    break;
                // The smaller child is chosen. On a tie the left child wins.
                if (child + 1 <= _count && _nodes[child + 1].Priority < _nodes[child].Priority)
                    child++;
                // Sinking stops on equal priority, so a node never passes a child with the same
                // priority.
                if (_nodes[child].Priority >= node.Priority)
                    break;
                _nodes[index] = _nodes[child];
                _nodes[index].QueueIndex = index;
                index = child;
            }
            _nodes[index] = node;
            node.QueueIndex = index;
        }
    }
}
