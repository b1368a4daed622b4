namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// The CcBeamProperties1d class has additional information about the orientation of the curve in the xy plane.
	/// </summary>
	public class CcBeam1dProperties : CcBeamShellProperties
	{
		/// <summary>
		/// Leaves VectorV3 as Unset and VectorV3Def and OrientationReversed at their default
		/// values.
		/// </summary>
		public CcBeam1dProperties() : base()
		{
		}

		/// <summary>
		/// Constructor of the CcBeamProperties1d class. It includes additional information about the curve orientation in the xy plane.
		/// </summary>
		public CcBeam1dProperties(CcVectorVxDef vectorV3Def,
			CcVector3d vectorV3,
			bool curveOrientationReversed)
		{
			this.VectorV3Def = vectorV3Def;
			this.VectorV3 = vectorV3;
			this.OrientationReversed = curveOrientationReversed;
		}

		public CcVectorVxDef VectorV3Def
		{
			get;
			set;
		}

		public CcVector3d VectorV3
		{
			get;
			set;
		} = CcVector3d.Unset;


		/// <summary>
		/// Recomputed from VectorV3 on every read and rounded to 10 places; VectorV3 itself is not
		/// changed.
		/// </summary>
		public CcVector3d VectorV3Normalized
		{
			get
			{
				var vec = this.VectorV3;
				vec = vec.ToUnitVector();
				return vec.Round(10);
			}
		}

		public bool OrientationReversed
		{
			get;
			set;
		}


		/// <summary>
		/// Identical and Opposite set the flag outright, Reversed flips its current value, and any
		/// other direction leaves it unchanged.
		/// </summary>
		public void SetReversed(CcDirection curveOrientation)
		{
			switch (curveOrientation)
			{
				case CcDirection.Identical:
					{
						this.OrientationReversed = false;
						break;
					}
				case CcDirection.Opposite:
					{
						this.OrientationReversed = true;
						break;
					}
				case CcDirection.Reversed:
					{
						this.OrientationReversed = !this.OrientationReversed;
						break;
					}
				default:
					{
						break;
					}
			}
		}

		/// <summary>
		/// Validates, if the CcBeamProperties1d contains valid input data.
		/// </summary>
		/// <returns>True, if input data is valid, and false otherwise.</returns>
		public static bool ValidateInputData(CcVectorVxDef vectorV3Def,
			ref CcVector3d vectorV3)
		{
			// Lcs and Vλ0_Uλ0 are always rejected. Lcs2 and VAVB_UAUB need a valid, non-tiny
			// vector. vectorV3 is not modified here.
			switch (vectorV3Def)
			{
				case CcVectorVxDef.Lcs:
				case CcVectorVxDef.Vλ0_Uλ0:
					{
						return false;
					}
				case CcVectorVxDef.Lcs2:
				case CcVectorVxDef.VAVB_UAUB:
					{
						if (vectorV3.IsValid && !vectorV3.IsTiny())
						{
							return true;
						}
						return false;
					}

				default:
					{
						return false;
					}
			}
		}
	}
}
