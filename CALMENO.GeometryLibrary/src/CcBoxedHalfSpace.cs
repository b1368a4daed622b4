/*
 * Half-space that also carries a bounding box, set in the constructor and replaceable only by
 * subclasses.
 */
namespace CALMENO.GeometryLibrary
{
	public class CcBoxedHalfSpace : CcHalfSpace
	{
		public CcBoxedHalfSpace(CcPlane clippingPlane, bool agreementFlag, CcBoundingBox boundingBox)
			: base(clippingPlane, agreementFlag)
		{
			this.BoundingBox = boundingBox;
		}

		public CcBoundingBox BoundingBox
		{
			get;
			protected set;
		}
	}
}
