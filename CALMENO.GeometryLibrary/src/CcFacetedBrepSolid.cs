using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// <para>
	/// Represent a solid which has planar (polygonal) outer boundary surfaces.
	/// </para>
	/// 
	/// </summary>
	/// <remarks>
	/// <para>
	/// Maximum number of boundary surfaces for a faceted brep solid is 10000 surfaces,
	/// which should be enough for all existing cases.
	/// The current mesh approach requires surface mesh data in advance, thus the limitation for
	/// surface count. If the face number would be unlimited, the solid would hold an unlimited
	/// number of <see cref="CcMeshFace"/> instances, which are made for triangle and quad surface mesh
	/// presentations.
	/// </para>
	/// </remarks>
	[DebuggerDisplay("Faceted brep solid Id = {Id}, Surfaces = {SolidBrep.OuterBoundary.Faces.Count}")]
	public sealed class CcFacetedBrepSolid : CcSolid
	{
		#region Constructors

		/// <summary>
		/// Constructor. Creates an empty faceted brep solid.
		/// </summary>
		private CcFacetedBrepSolid() : base(CcGlobals.NewVolumeId())
		{
		}

		/// <summary>
		/// Copy constructor. Creates a copy of the specified faceted brep solid.
		/// </summary>
		/// <param name="otherSolid">A faceted brep solid to be copied.</param>
		/// <param name="copyHoles">If true the holes are also copied.</param>
		private CcFacetedBrepSolid(CcFacetedBrepSolid otherSolid, bool copyHoles) : base(otherSolid, copyHoles)
		{
		}

		#endregion

		/// <summary>
		/// Returns null if brep validation or mesh creation fails.
		/// </summary>
		internal static CcFacetedBrepSolid Create(CcSolidBrep brep)
		{
			if (!CcSolid.ValidateBrep(brep, CcSolidType.FacetedBrep, "Create"))
			{
				return null;
			}

			CcFacetedBrepSolid solid = new CcFacetedBrepSolid();

			CcGeometryBase.LinkGeometryWithBrep(solid, brep);

			if (!CcSolid.CreateMeshAndBOData(solid, CcSolidType.FacetedBrep, "Create"))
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
		public List<CcPolygonalSurface> OuterSurfaces
		{
			get
			{
				if (Brep != null)
				{
					// A new filtered list is built on each access; faces that are not polygonal
					// are left out and edits do not reach the brep.
					return SolidBrep.OuterBoundary.Faces.OfType<CcPolygonalSurface>().ToList();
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
		/// Solid type is always <see cref="CcSolidType.FacetedBrep"/>.
		/// </remarks>
		public override CcSolidType SolidType
		{
			get
			{
				return CcSolidType.FacetedBrep;
			}
		}

		/// <summary>
		/// <para>
		/// Returns true because faceted brep has all planar surfaces.
		/// </para>
		/// </summary>
		public override bool IsFaceted
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Creates solid's brep from solid surfaces. 
		/// </summary>
		/// <returns>Always null.</returns>
		internal override CcBrep CreateBrep()
		{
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
			return new CcFacetedBrepSolid(this, copyHoles);
		}

		/// <summary>
		/// Returns this solid, which already is a brep solid.
		/// </summary>
		public override CcSolid ConvertToBrepSolid()
		{
			return this;
		}

		/// <summary>
		/// Sorts the outer surfaces of this solid by their relation to a specified plane
		/// and cuts the surfaces intersected by the plane.
		/// </summary>
		/// <param name="cuttingPlane">Plane used for cutting the solid.</param>
		/// <param name="lowerSolids">Always null.</param>
		/// <param name="upperSolids">Always null.</param>
		/// <returns>True if the surfaces could be processed, false if failed.</returns>
		public override bool Cut(CcPlane cuttingPlane, out IEnumerable<CcSolid> lowerSolids, out IEnumerable<CcSolid> upperSolids)
		{
			// Both out lists are always null, even on success; the cut pieces are collected
			// locally and are not returned.
			lowerSolids = null;
			upperSolids = null;

			if (!cuttingPlane.IsValid)
			{
				return false;
			}

			// Solids with hole solids are not supported, so the method returns false.
			if (HasHoleSolids)
			{
				return false;
			}

			HashSet<CcSurface> outerFaces = SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary);

			List<CcPolygonalSurface> intersectedSurfaces = new List<CcPolygonalSurface>();
			List<CcPolygonalSurface> lowerSolidSurfaces = new List<CcPolygonalSurface>();
			List<CcPolygonalSurface> upperSolidSurfaces = new List<CcPolygonalSurface>();
			List<CcPolygonalSurface> outIntersectionPolygons = new List<CcPolygonalSurface>();
			List<CcPolygonalSurface> outIntersectionPolygons2 = new List<CcPolygonalSurface>();

			// Sort the surfaces by their relation to the cutting plane
			foreach (CcSurface surface in outerFaces)
			{
				CcPolygonalSurface polygon = surface as CcPolygonalSurface;

				// Only polygonal surfaces are supported
				if(polygon == null)
				{
					return false;
				}

				// Each call to PlaneRelation recomputes the relation, up to three times per
				// surface. A relation other than above, below or intersected, such as lying in the
				// plane, makes the method return false.
				if(polygon.PlaneRelation(cuttingPlane) == CcGeometryToPlaneRelation.Above)
				{
					upperSolidSurfaces.Add(polygon);
				}
				else if (polygon.PlaneRelation(cuttingPlane) == CcGeometryToPlaneRelation.Below)
				{
					lowerSolidSurfaces.Add(polygon);
				}
				else if (polygon.PlaneRelation(cuttingPlane) == CcGeometryToPlaneRelation.Intersected)
				{
					intersectedSurfaces.Add(polygon);
				}
				else
				{
					return false;
				}
			}

			// cut every intersected surface
			foreach(CcPolygonalSurface intersectedSurface in intersectedSurfaces)
			{
				// Get back the result of the cut
				IEnumerable<CcSurface> lowerSurface;
				IEnumerable<CcSurface> upperSurface;

				// Only the first piece on each side is kept, and a cut that returns an empty
				// result makes the method return false.
				intersectedSurface.Cut(cuttingPlane, out lowerSurface, out upperSurface);

				if (lowerSurface == null || upperSurface == null || !lowerSurface.Any() || !upperSurface.Any())
				{
					return false;
				}

				outIntersectionPolygons.Add(lowerSurface.First() as CcPolygonalSurface);

				outIntersectionPolygons2.Add(upperSurface.First() as CcPolygonalSurface);
			}

			return true;
		}

		/// <summary>
		/// Gets the value, which tells whether the solid is valid or not.
		/// Called only when solid geometry has been properly created.
		/// </summary>
		protected override bool GetIsValid()
		{
			return true;
		}

		/// <summary>
		/// Empty method. Faceted solids can not and do not try to be corrected.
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
			// Each access to OuterSurfaces builds a new filtered list, so this loop builds several
			// lists; the Ids come only from polygonal faces.
			if (OuterSurfaces != null)
			{
				for (int i = 0; i < OuterSurfaces.Count; i++)
				{
					sb.Append(OuterSurfaces[i].Id);
					if (OuterSurfaces[i] != OuterSurfaces[OuterSurfaces.Count - 1])
					{
						sb.Append(", ");
					}
				}
			}
			return string.Format(CultureInfo.InvariantCulture, "Faceted solid ID={0} (faces={1})", Id, sb.ToString());
		}
	}
}
