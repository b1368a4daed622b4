/*
 * Half-space given by a clipping plane and an agreement flag; Transform moves only the plane and
 * leaves the flag unchanged.
 */
namespace CALMENO.GeometryLibrary
{
	public class CcHalfSpace
	{
		public CcHalfSpace(CcPlane clippingPlane, bool agreementFlag)
		{
			this.ClippingPlane = clippingPlane;
			this.AgreementFlag = agreementFlag;
		}

		public CcPlane ClippingPlane
		{
			get;
			set;
		}

		public bool AgreementFlag
		{
			get;
			set;
		}

		public void Transform(ref CcTMatrix tMatrix)
		{
			// An identity matrix leaves the plane untouched, and a pure translation moves it using
			// only the matrix's translation vector.
			if (!tMatrix.IsIdentity)
			{
				if (tMatrix.IsPureTranslation)
				{
					var translation_vector = tMatrix.TranslationVector;
					CcPlane plane = this.ClippingPlane;
					plane.Translate(ref translation_vector);
					this.ClippingPlane = plane;
				}
				else
				{
					CcPlane plane = this.ClippingPlane;
					plane.Transform(ref tMatrix);
					this.ClippingPlane = plane;
				}
			}
		}
	}
}
