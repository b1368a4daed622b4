/*
 * Hierarchy node covering the contiguous triangle index range First..Last, with its box, depth and
 * parent; Parent is null at the root.
 */
namespace CALMENO.GeometryLibrary
{
	public class CcBvhNode
    {
        public CcBvhNode(int id)
        {
            Id = id;
        }

        public int Axis { get; set; }
        public int Depth { get; set; }
        public CcBoundingBox Box { get; set; }
        public CcBvhNode Parent { get; set; }
        public int Id { get; private set; }
        public int First { get; set; }
        public int Last { get; set; }
        public float Distance { get; private set; }

        /// <summary>
        /// Inclusive count: First 3 and Last 7 give 5, and Last = First - 1 gives 0.
        /// </summary>
        public int Count()
        {
            return Last - First + 1;
        }

        public bool IsLeaf()
        {
            return Axis == -1;
        }

        public bool IsEmpty()
        {
            return First == -1;
        }
    }
}
