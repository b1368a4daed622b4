/*
 * Interior hierarchy node linking a Back and a Front child.
 */
namespace CALMENO.GeometryLibrary
{
	public class CcBvhInteriorNode : CcBvhNode
	{
		public CcBvhInteriorNode(int id) : base(id)
		{
		}

		public CcBvhNode Back { get; set; }
		public CcBvhNode Front { get; set; }
	}
}
