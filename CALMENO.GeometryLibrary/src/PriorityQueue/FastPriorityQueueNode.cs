namespace CALMENO.GeometryLibrary.PriorityQueue
{
	/// <summary>
	/// Priority and QueueIndex can be set only inside this assembly (Priority also by subclasses),
	/// so callers can read a node's position but not move it.
	/// </summary>
	public class FastPriorityQueueNode
	{
		/// <summary>The Priority to insert this node at.</summary>
		public float Priority { get; protected internal set; }

		/// <summary>Represents the current position in the queue</summary>
		public int QueueIndex { get; internal set; }
	}

	public class GenericPriorityQueueNode<TPriority>
	{
		/// <summary>The Priority to insert this node at.</summary>
		public TPriority Priority { get; protected internal set; }

		/// <summary>Represents the current position in the queue</summary>
		public int QueueIndex { get; internal set; }

		/// <summary>Represents the order the node was inserted in</summary>
		public long InsertionIndex { get; internal set; }
	}
}
