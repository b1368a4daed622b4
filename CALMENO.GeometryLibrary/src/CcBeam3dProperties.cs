namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// The CcBeamProperties3d class group those properies, which are required for generation of a 3d beam element.
	/// </summary>
	public class CcBeam3dProperties : CcBeamShell3dProperties
	{
		public CcBeam3dProperties()
			: base()
		{
		}

		public CcSurface FrontSurface
		{
			get;
			set;
		}

		/// <summary>
		/// Validates, if the CcBeamProperties3d contains valid input data 
		/// </summary>
		/// <returns>True, if input data is valid, and false otherwise.</returns>
		public override bool ValidateInputData()
		{
			// Top and front surfaces must be given together or not at all.
			if ((this.TopSurface == null) && (this.FrontSurface != null) || (this.TopSurface != null) && (this.FrontSurface == null))
			{
				return false;
			}
			// With both surfaces given, orientation comes from them, so V1 and V3 and their
			// definitions must stay Unset.
			if (this.TopSurface != null && this.FrontSurface != null)
			{
				if (this.VectorV1 != CcVector3d.Unset || this.VectorV1Def != CcVectorVxDef.None)
				{
					return false;
				}
				if (this.VectorV3 != CcVector3d.Unset || this.VectorV3Def != CcVectorVxDef.None)
				{
					return false;
				}
				return true;
			}
			// Without surfaces, the two vectors must define the orientation.
			return this.ValidateInputVectors();
		}

		public CcCurve RightTopEdge;
		public CcCurve RightBottomEdge;
	}
}
