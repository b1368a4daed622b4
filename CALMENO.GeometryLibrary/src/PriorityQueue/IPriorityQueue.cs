using System;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary.PriorityQueue
{
    /// <summary> Common interface for arbitrary priority queue (lowest value gets to top). </summary>
    public interface IPriorityQueue<TItem, in TPriority> : IEnumerable<TItem>
        where TPriority : IComparable<TPriority>
    {
        /// <summary> Adds a new node to the priority queue. </summary>
        /// <param name="node"> The node to be enqueued. </param>
        /// <param name="priority"> The priority of the node being enqueued. </param>
        void Enqueue(TItem node, TPriority priority);

        /// <summary> Gets the node at the top of the priority queue. </summary>
        TItem Dequeue();

        /// <summary> Clears the priority queue. </summary>
        void Clear();

        /// <summary> Returns whether the priority queue contains the given node. </summary>
        /// <param name="node"> </param>
        /// <remarks> This should always <em>O(1)</em>. </remarks>
        bool Contains(TItem node);

        /// <summary> Removes a node from the priority queue. </summary>
        /// <param name="node"> The node to be removed from the queue. </param>
        void Remove(TItem node);

        /// <summary> Call this method to change the priority of a node. </summary>
        /// <param name="node"> </param>
        /// <param name="priority"> </param>
        void UpdatePriority(TItem node, TPriority priority);

        /// <summary>
        /// Per the interface summary, the lowest priority value sits at the top.
        /// </summary>
        TItem First { get; }

        /// <summary>
        /// TPriority is contravariant, so a queue over a base priority type can stand in for a
        /// derived one. In the fixed-size variant, resizing MaxSize below Count is undefined.
        /// </summary>
        int Count { get; }
    }

    /// <summary> Common interface for fixed sized priority queue (queue with maximum number of nodes). </summary>
    internal interface IFixedSizePriorityQueue<TItem, in TPriority> : IPriorityQueue<TItem, TPriority>
        where TPriority : IComparable<TPriority>
    {
        /// <summary>
        /// Resize the queue so it can accept more nodes. All currently enqueued nodes are remain.
        /// Attempting to decrease the queue size to a size too small to hold the existing nodes results in undefined behavior
        /// </summary>
        /// <param name="maxNodes">Max possible nodes in the priority queue.</param>
        void Resize(int maxNodes);

        /// <summary>
        /// Returns the maximum size (in number of nodes) of the queue. 
        /// </summary>
        int MaxSize { get; }
    }
}
