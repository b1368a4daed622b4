using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// The CcBeamProperties3d class group those properies, that are required for generation of a 3d beam and shell elements.
	/// </summary>
	public abstract class CcBeamShell3dProperties : CcBeamShellProperties
	{
		public CcSurface[] OrderedSurfaces;
		protected CcBeamShell3dProperties()
			: base()
		{
		}

		// main axis
		public CcVectorVxDef VectorV1Def
		{
			get;
			set;
		}

		public CcVector3d VectorV1
		{
			get;
			set;
		} = CcVector3d.Unset;


		public CcVector3d VectorV1Normalized
		{
			get
			{
				var vec = this.VectorV1;
				vec = vec.ToUnitVector();
				return vec.Round(10);
			}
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

		public CcVector3d VectorV3Normalized
		{
			get
			{
				var vec = this.VectorV3;
				vec = vec.ToUnitVector();
				return vec.Round(10);
			}
		}


		public List<CcLineCurve> ShortEdges;

		public CcSolidTopologyStatus SolidTopologyStatus;


		/// <summary>
		/// Registers the solid on each short edge and creates the edge's set when it is missing.
		/// Because it is a set, repeated calls add the solid only once. Does nothing when
		/// ShortEdges is null.
		/// </summary>
		internal void SetShortEdges(CcSolid solid)
		{
			if (this.ShortEdges != null)
			{
				foreach (var short_edge in this.ShortEdges)
				{
					if (short_edge.BeamShell3dShortEdge == null)
					{
						short_edge.BeamShell3dShortEdge = new HashSet<CcSolid>();
					}

					short_edge.BeamShell3dShortEdge.Add(solid);
				}
			}
		}

		internal void RemoveShortEdges(CcSolid solid)
		{
			if (this.ShortEdges != null)
			{
				foreach (var short_edge in this.ShortEdges)
				{
					// Stops at the first edge without a set, so later edges keep their entries.
					if (short_edge.BeamShell3dShortEdge == null)
					{
						return;
					}

					short_edge.BeamShell3dShortEdge.Remove(solid);
				}
			}
		}

		/// <summary>
		/// Checks if the two input vectors are valid.
		/// </summary>
		/// <returns>True if the input vectors are valid, false otherwise.</returns>
		protected bool ValidateInputVectors()
		{
			// A vector also fails when its definition is Unset or AtenaDefault, even if the vector
			// itself is valid.
			if (
				(!this.VectorV1.IsValid) ||
				this.VectorV1Def == CcVectorVxDef.None ||
				this.VectorV1Def == CcVectorVxDef.AtenaDefault)
			{
				return false;
			}

			if (
				(!this.VectorV3.IsValid) ||
				this.VectorV3Def == CcVectorVxDef.None ||
				this.VectorV3Def == CcVectorVxDef.AtenaDefault)
			{
				return false;
			}

			// The pair is accepted only when IsParallelTo returns 0 within
			// CcSettings.AngleTolerance.
			if (this.VectorV1.IsParallelTo(this.VectorV3, CcSettings.AngleTolerance) == 0)
			{
				return true;
			}
			return false;
		}

		public bool IsDefinedByVectors
		{
			// Checks only the vectors; their definitions are not consulted.
			get { return (this.VectorV1 != CcVector3d.Unset) && (this.VectorV3 != CcVector3d.Unset); }
		}

		/// <summary>
		/// Checks if the input data is valid. Should be implemented by children.
		/// </summary>
		/// <returns>True if the input data are valid, false othewise.</returns>
		public abstract bool ValidateInputData();

		public CcSurface TopSurface
		{
			get;
			set;
		}

		public T3dLCS3d T3dLCS
		{
			get;
			set;
		}
	}
}
