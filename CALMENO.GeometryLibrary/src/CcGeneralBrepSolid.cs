using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// <para>
	/// Represent a solid which has arbitrary outer boundary surfaces.
	/// </para>
	/// 
	/// </summary>
	[DebuggerDisplay("General brep solid Id = {Id}, Surfaces = {SolidBrep.OuterBoundary.Faces.Count}")]
	public sealed class CcGeneralBrepSolid : CcSolid
	{
		#region Constructors

		/// <summary>
		/// Constructor. Creates an empty general brep solid.
		/// </summary>
		private CcGeneralBrepSolid() : base(CcGlobals.NewVolumeId())
		{
		}

		/// <summary>
		/// Copy constructor. Creates a copy of the specified general brep solid.
		/// </summary>
		/// <param name="otherSolid">A general brep solid to be copied.</param>
		/// <param name="copyHoles">If true the holes are also copied.</param>
		private CcGeneralBrepSolid(CcGeneralBrepSolid otherSolid, bool copyHoles) : base(otherSolid, copyHoles)
		{
		}

		#endregion

		/// <summary>
		/// The brep is validated as a faceted brep here, but the mesh data is created for the
		/// general brep type.
		/// </summary>
		internal static CcGeneralBrepSolid Create(CcSolidBrep brep)
		{
			if (!CcSolid.ValidateBrep(brep, CcSolidType.FacetedBrep, "Create"))
			{
				return null;
			}

			CcGeneralBrepSolid solid = new CcGeneralBrepSolid();

			CcGeometryBase.LinkGeometryWithBrep(solid, brep);

			// Null is returned if mesh creation fails, so callers must check the result.
			if (!CcSolid.CreateMeshAndBOData(solid, CcSolidType.GeneralBrep, "Create"))
			{
				return null;
			}

			CcGeometryBase.FinishCreatingGeometryFromBrep(solid, brep);

			return solid;
		}

		#region Properties

		/// <summary>
		/// Returns a collection of outer boundary surfaces.
		/// </summary>
		/// <remarks>
		/// Returns null if the solid has no brep.
		/// </remarks>
		public List<CcSurface> OuterSurfaces
		{
			get
			{
				// The returned list is the brep's own face list, not a copy, so changes to it
				// change the solid.
				if (Brep != null)
				{
					return SolidBrep.OuterBoundary.Faces;
				}
				return null;
			}
		}

		#endregion

		/// <summary>
		/// <para>
		/// Gets the type of the solid.
		/// </para>
		/// </summary>
		/// <remarks>
		/// Solid type is always <see cref="CcSolidType.GeneralBrep"/>.
		/// </remarks>
		public override CcSolidType SolidType
		{
			get
			{
				return CcSolidType.GeneralBrep;
			}
		}

		/// <summary>
		/// Creates solid's brep from solid surfaces. 
		/// </summary>
		/// <returns>Always null.</returns>
		internal override CcBrep CreateBrep()
		{
			// General brep solids are built only from an existing brep, so there is nothing to
			// regenerate.
			return null;
		}

		/// <summary>
		/// Duplicates a given solid as a new solid instance.
		/// </summary>
		/// <param name="copyHoles">If true the hole surrounds are also duplicated.
		/// If false the new hole surrounds are empty.</param>
		public override CcSolid DuplicateSolid(bool copyHoles)
		{
			if (!IsValid)
			{
				return null;
			}
			return new CcGeneralBrepSolid(this, copyHoles);
		}

		/// <summary>
		/// Returns this solid, which already is a brep solid.
		/// </summary>
		public override CcSolid ConvertToBrepSolid()
		{
			return this;
		}

		/// <summary>
		/// Gets the value, which tells whether the solid is valid or not.
		/// Called only when solid geometry has been properly created.
		/// </summary>
		protected override bool GetIsValid()
		{
			// The brep was already validated in Create, so validity is not re-checked.
			return true;
		}

		/// <summary>
		/// Empty method. General brep solids are not corrected.
		/// </summary>
		protected override void ValidateObject()
		{
		}

		/// <summary>
		/// Returns string of the solid.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (OuterSurfaces != null)
			{
				for (int i = 0; i < OuterSurfaces.Count; i++)
				{
					sb.Append(OuterSurfaces[i].Id);
					// The separator test compares instances, so if the last face also appears
					// earlier, a separator is left out there as well.
					if (OuterSurfaces[i] != OuterSurfaces[OuterSurfaces.Count - 1])
					{
						sb.Append(", ");
					}
				}
			}
			return string.Format(CultureInfo.InvariantCulture, "General solid ID={0} (faces={1})", Id, sb.ToString());
		}
	}
}
