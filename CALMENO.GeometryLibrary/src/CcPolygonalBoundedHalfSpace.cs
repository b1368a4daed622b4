/*
 * Half-space further limited by a 2d compound boundary curve paired with a boundary plane; both
 * are set in the constructor and can be changed only inside this class.
 */
namespace CALMENO.GeometryLibrary
{
	public class CcPolygonalBoundedHalfSpace : CcHalfSpace
	{
		public CcPolygonalBoundedHalfSpace(
			CcPlane clippingPlane,
			bool agreementFlag,
			CcPlane boundaryPlane,
			CcCompoundCurve boundaryCurve2d
			)
			: base(clippingPlane, agreementFlag)
		{
			this.BoundaryPlane = boundaryPlane;
			this.BoundaryCurve2d = boundaryCurve2d;
		}
		public CcPlane BoundaryPlane
		{
			get;
			private set;
		}

		public CcCompoundCurve BoundaryCurve2d
		{
			get;
			private set;
		}

		public CcCompoundCurve BoundaryCurve3d
		{
			get;
			private set;
		}
	}
}
