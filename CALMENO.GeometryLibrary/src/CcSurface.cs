/*
 * Defines the abstract base for a face in the geometry model. Each face owns a boundary brep, a
 * mesh and BO data built from that brep, optional hole and trim surfaces that link back to it, and
 * optional 2D shell properties with local coordinate systems. Meshing runs through
 * UpdateMeshAndBODataWithHoles, which every hole add or remove calls after changing the hole list;
 * the add methods detach the holes again if meshing fails. Transform overrides pass each move on
 * to the hole surfaces and adjust shell data alongside. Edge-orientation helpers check and repair
 * how boundary edges chain, and the T3d methods write the face as a patch, surface or shell text
 * record.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
    public abstract class CcSurface: CcGeometryBase
    {
		/// <summary>
		/// Holes of this surface; each hole's ParentHoleSurface points back here. The list is null
		/// until a hole is added or copied, so members either guard with HasHoleSurfaces or create
		/// the list lazily.
		/// </summary>
		private List<CcSurface> _holeSurfaces;

		public abstract CcSurfaceType SurfaceType { get; }
		public abstract T3dFaceType T3dFaceType { get; }
        public abstract bool IsQuad { get; }
        public abstract bool IsPlanarQuad { get; }
        public abstract CcSurface DuplicateSurface(bool copyHoles);
        /// <summary>
        /// Called by CreateShellData before CreateLCSs; ValidateVectorV1Planar below shows one
        /// form, which sets shellProperties.IsValid.
        /// </summary>
        internal abstract void ValidateVectorV1(CcShell2dProperties shellProperties);

        #region protected static

        /// <summary>
        /// Returns whether brep can be used. With the message log active, validation goes through
        /// CcMessageLog so that problems are recorded, and the answer comes from HasErrors.
        /// Otherwise only null and IsValid are checked, and nothing is logged.
        /// </summary>
        protected static bool ValidateBrep(CcSurfaceBrep brep, CcSurfaceType type, string callingMethodName)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, type, callingMethodName);
                CcMessageLog.ValidateSurfaceBrep("brep", brep);

                if (CcMessageLog.HasErrors)
                {
                    return false;
                }
            }
            else
            {
                if (brep == null || !brep.IsValid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Linikovani vertexu oddelime s novo vytvorenych hran
        /// </summary>
        /// <param name="brep"></param>
        protected static void unlinkVerticesFromNewEdges(CcSurfaceBrep brep)
        {
            // Edges with a negative Id are treated as newly created. Their start and end vertices
            // drop them as parents, so that after a failed build the vertices keep no links to
            // those edges. Edges with an Id of zero or above keep their links.
            foreach (var edge in brep.OuterBoundary.Edges)
            {
                if (edge.Id < 0)
                {
                    edge.VertexAtStart.RemoveParent(edge);
                    edge.VertexAtEnd.RemoveParent(edge);
                }
            }
        }
        /// <summary>
        /// Vytvoříme Mesh pro plochu a nastavíme BO data
        /// </summary>
        /// <param name="surface"></param>
        /// <returns></returns>
        protected static bool CreateMeshAndBOData(CcSurface surface, CcSurfaceType type, string callingMethodName)
        {
            // The mesh is built first and the BO data is then made from it. If either step fails,
            // the new edges are unlinked and false is returned. The surface is left holding the
            // null mesh or null BO data that was just assigned.
            surface.SurfaceMesh = surface.CreateSurfaceMesh(CcSurfaceMeshLevel.All);
            if (surface.SurfaceMesh == null)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, type, callingMethodName);
                    CcMessageLog.AddError("Surface mesh wasn't created.");
                }
                unlinkVerticesFromNewEdges(surface.SurfaceBrep);
                return false;
            }
            surface.SurfaceBOData = surface.SurfaceMesh.CreateBOData() as SurfaceBOData;
            if (surface.SurfaceBOData == null)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, type, callingMethodName);
                    CcMessageLog.AddError("Surface BO data wasn't created.");
                }
                unlinkVerticesFromNewEdges(surface.SurfaceBrep);
                return false;
            }
            return true;
        }

        #endregion
        //Properties
        public SurfaceBOData SurfaceBOData { get => BOData as SurfaceBOData; set => BOData = value; }
		/// <summary>
		/// Typed view over the base Mesh; it gives null when the stored mesh is not a
		/// CcSurfaceMesh. SurfaceBOData works the same way over BOData.
		/// </summary>
		public CcSurfaceMesh SurfaceMesh { get => Mesh as CcSurfaceMesh; set => Mesh = value; }

		//Methods
		public CcSurfaceMesh CreateSurfaceMesh(CcSurfaceMeshLevel level) => CreateSurfaceMesh(CcSettings.SmoothingQuality, level);
		/// <summary>
		/// The one-argument overload uses the global CcSettings.SmoothingQuality. Both overloads
		/// build from SurfaceBrep and do not store the result in Mesh.
		/// </summary>
		public CcSurfaceMesh CreateSurfaceMesh(SmoothingQuality smoothingQuality, CcSurfaceMeshLevel level) =>
			CcSurfaceMeshCreator.CreateSurfaceMesh(SurfaceBrep, smoothingQuality, level);
		public CcPlane ProfilePlane { get; set; } = CcPlane.WorldXY;

		//Constructors
		protected CcSurface(int id, params CcGeometryBase[] parentsIds) : this(id, parentsIds != null ? parentsIds.ToList() : null) { }
		/// <summary>
		/// Parents go into a HashSet, so duplicates collapse. A null collection leaves parents
		/// unset, and the params overload passes null on as null.
		/// </summary>
		protected CcSurface(int id, IEnumerable<CcGeometryBase> parentsIds)
		{
			Id = id;

			if (parentsIds != null)
			{
				SetParents(new HashSet<CcGeometryBase>(parentsIds));
			}
		}
		/// <summary>
		/// Copy constructor. The copy always gets a fresh face Id from CcGlobals. Holes are copied
		/// one level deep with DuplicateSurface(false), and each copy is re-parented to the new
		/// surface. Without copyHoles, or when the source has no holes, the hole list stays null.
		/// Trim surfaces are not copied here.
		/// </summary>
		protected CcSurface(CcSurface surface, bool copyHoles) : base(surface)
		{
			Id = CcGlobals.NewFaceId();
			if (copyHoles && surface.HoleSurfaces != null)
			{
				_holeSurfaces = new List<CcSurface>();
				foreach (var hole in surface.HoleSurfaces)
				{
					var holeCopy = hole.DuplicateSurface(false);
					holeCopy.ParentHoleSurface = this;
					_holeSurfaces.Add(holeCopy);
				}
			}
		}

		//Properties
		public CcSurfaceBrep SurfaceBrep => Brep as CcSurfaceBrep;
		/// <summary>
		/// When there is no brep these return Unset (NaN for Area) instead of reading SurfaceBrep.
		/// </summary>
		public CcVector3d NormalAtCentroid => Brep == null ? CcVector3d.Unset : SurfaceBrep.NormalAtCentroid;
		public CcPlane Plane => Brep == null ? CcPlane.Unset : Brep.Plane;
		public CcInterface3d ParentInterface { get; set; }
		public double Area => SurfaceBrep == null ? double.NaN : SurfaceBrep.Area;
		public bool IsPlanar => SurfaceBrep.IsPlanar;
		public virtual bool IsShellEnabled => true;

		//Trim surfaces
		public List<CcTrimSurface> TrimSurfaces { get; set; }
		public bool HasTrimSurfaces => TrimSurfaces != null && TrimSurfaces.Count > 0;


		//Hole surfaces
		public List<CcSurface> HoleSurfaces { get => _holeSurfaces; set => _holeSurfaces = value; }
		public bool HasHoleSurfaces => _holeSurfaces != null && _holeSurfaces.Count > 0;

		/// <summary>
		/// A non-null ParentHoleSurface marks this surface as a hole; IsHoleSurface reads only that
		/// link.
		/// </summary>
		public CcSurface ParentHoleSurface { get; set; }
		public bool IsHoleSurface => ParentHoleSurface != null;

		//Overrides
		public override CcObjectType ObjectType => CcObjectType.Surface;

		//Shell stuff
		public CcShell2dProperties ShellProperties { get; protected set; }
		/// <summary>
		/// A shell exists only when properties are set and flagged valid. ValidateVectorV1 sets
		/// that flag during CreateShellData.
		/// </summary>
		public bool IsShell => ShellProperties != null && ShellProperties.IsValid;
		public NurbsSurface ShellNurbsSurface { get; set; }
		public virtual HashSet<CcSolid> Shell3dQuadFace { get; set; }

		//Rotation
		protected override void RotateShellBeamProperties(double angleRadians, CcVector3d rotationAxis)
		{
			// Only the V1 direction is rotated. The local coordinate systems are then rebuilt from
			// the surface geometry by CreateShellData rather than rotated one by one. Properties
			// without LCSs are left alone.
			if (ShellProperties != null && ShellProperties.LCSs != null)
			{
				if (!ShellProperties.VectorV1.IsUnset)
				{
					var v1 = ShellProperties.VectorV1;
					v1.Rotate(angleRadians, rotationAxis);
					ShellProperties.VectorV1 = v1;
				}
				CreateShellData(ShellProperties);
			}
		}

		//Scaling
		protected override void ScaleShellBeamProperties(CcPoint3d scaleCenter, CcVector3d scaleVector)
		{
			if (ShellProperties != null && ShellProperties.LCSs != null)
			{
				// Scaling moves each LCS origin in place. Axes and V1 stay as they are, and no
				// rebuild happens.
				foreach (var lcs in ShellProperties.LCSs)
				{
					var point = lcs.Origin;
					point.Scale(scaleCenter, scaleVector);
					lcs.Origin = point;
				}
			}
		}

		//Translation
		protected override void TranslateShellBeamProperties(CcVector3d translationVector)
		{
			if (ShellProperties != null && ShellProperties.LCSs != null)
			{
				// Translation only shifts LCS origins; axes and V1 are unchanged by a pure shift.
				foreach (var lcs in ShellProperties.LCSs)
				{
					var point = lcs.Origin;
					point.Translate(ref translationVector);
					lcs.Origin = point;
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as rotation: V1 goes through the matrix, then the LCSs are
		/// rebuilt from the transformed geometry.
		/// </summary>
		protected override void TransformShellBeamProperties(ref CcTMatrix tMatrix)
		{
			if (ShellProperties != null && ShellProperties.LCSs != null)
			{
				if (!ShellProperties.VectorV1.IsUnset)
				{
					var v1 = ShellProperties.VectorV1;
					v1.Transform(ref tMatrix);
					ShellProperties.VectorV1 = v1;
				}
				CreateShellData(ShellProperties);
			}
		}

		//Rotate boundary
		public virtual void RotateBoundary(int rotationShift)
		{
			// Cyclically shifts the outer boundary's edges and their orientations together. A
			// positive shift moves the last edge to the front on each step: with edges [a,b,c,d],
			// a shift of 1 gives [d,a,b,c] and a shift of -1 gives [b,c,d,a]. A shift of zero
			// returns at once without touching the brep.
			if (rotationShift == 0) { return; }

			var edges = SurfaceBrep.OuterBoundary.Edges;
			var edgesOrientations = SurfaceBrep.OuterBoundary.EdgesOrientations;
			if (rotationShift > 0)
			{
				while (rotationShift > 0)
				{
					var lastEdge = edges.Last();
					var lastEdgeOrientation = edgesOrientations.Last();
					edges.RemoveAt(edges.Count - 1);
					edgesOrientations.RemoveAt(edgesOrientations.Count - 1);
					edges.Insert(0, lastEdge);
					edgesOrientations.Insert(0, lastEdgeOrientation);
					rotationShift--;
				}
			}
			else
			{
				while (rotationShift < 0)
				{
					var firstEdge = edges.First();
					var firstEdgeOrientation = edgesOrientations.First();
					edges.RemoveAt(0);
					edgesOrientations.RemoveAt(0);
					edges.Add(firstEdge);
					edgesOrientations.Add(firstEdgeOrientation);
					rotationShift++;
				}
			}
			// Reloading the vertices keeps the vertex list in the same order as the shifted edges.
			SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();

			// sort edges to have same normal in Plane property as calculated by NormalAtCentroid getter 
			var beforeRotationNormal = NormalAtCentroid;
			SurfaceBrep.OuterBoundary.SortEdges();
			if (SurfaceBrep.HasHoleBoundaries)
			{
				foreach (var hole in SurfaceBrep.HoleBoundaries)
				{
					hole.SortEdges();
				}
			}
			UpdateBrep(SurfaceBrep);
			var afterRotationNormal = NormalAtCentroid;

			// Also sort edges after creation of Brep
			SurfaceBrep.OuterBoundary.SortEdges();
			if (SurfaceBrep.HasHoleBoundaries)
			{
				foreach (var hole in SurfaceBrep.HoleBoundaries)
				{
					hole.SortEdges();
				}
			}

			// If the rebuild flipped the normal, each parent solid that lists this face toggles
			// its stored orientation for it. The normal counts as flipped when the angle is within
			// AngleTolerance of π. Example: normals (0,0,1) then (0,0,-1) give an angle of π, so
			// the orientations are toggled.
			if (CcVector3d.Angle(beforeRotationNormal, afterRotationNormal) > Math.PI - CcSettings.AngleTolerance)
			{
				foreach (var parent in Parents.OfType<CcSolid>())
				{
					var index = parent.SolidBrep.OuterBoundary.Faces.IndexOf(this);
					if (index >= 0)
					{
						parent.SolidBrep.OuterBoundary.FacesOrientations[index] = !parent.SolidBrep.OuterBoundary.FacesOrientations[index];
					}
				}
			}
		}

		//Holes
		private void ReverseHoleNormalIfSameDirection(CcSurface holeSurface)
		{
			// A hole whose normal lies within 90° of this surface's normal gets the first edge of
			// its outer boundary reversed. The hole's other edges are not touched here.
			if (CcVector3d.Angle(holeSurface.NormalAtCentroid, NormalAtCentroid) < Math.PI / 2)
			{
				holeSurface.SurfaceBrep.OuterBoundary.Edges[0].Reverse();
			}
		}

		public void AddTrimSurface(CcTrimSurface trimSurface)
		{
			// Attaching a trim surface only records the link in both directions; no mesh is
			// rebuilt.
			if (TrimSurfaces == null)
			{
				TrimSurfaces = new List<CcTrimSurface>();
			}
			TrimSurfaces.Add(trimSurface);
			trimSurface.BackgroundSurface = this;
		}
		/// <summary>
		/// Holes are attached before meshing because UpdateMeshAndBODataWithHoles reads
		/// _holeSurfaces. After a successful mesh, CcHoleSurface instances go to
		/// CcTrimHoleTool.FixEdgeOrientationsBetweenHoleAndBgSurfaces, and other holes have their
		/// normal reversed if it points the same way as this surface's. On failure every given hole
		/// is detached again. holeSurfaces is enumerated twice, so it should yield the same items
		/// on both passes.
		/// </summary>
		public bool AddHoleSurfacesAndUpdateMesh(IEnumerable<CcSurface> holeSurfaces, CcSurfaceMeshLevel level)
		{
			if (_holeSurfaces == null)
			{
				_holeSurfaces = new List<CcSurface>();
			}
			foreach (var hs in holeSurfaces)
			{
				_holeSurfaces.Add(hs);
				hs.ParentHoleSurface = this;
			}

			bool result = UpdateMeshAndBODataWithHoles(level);

			if (result)
			{
				foreach (var hs in holeSurfaces)
				{
					if (hs is CcHoleSurface)
					{
						CcTrimHoleTool.FixEdgeOrientationsBetweenHoleAndBgSurfaces(hs as CcHoleSurface);
					}
					else
					{
						ReverseHoleNormalIfSameDirection(hs);
					}
				}
			}
			else
			{
				foreach (var hs in holeSurfaces)
				{
					_holeSurfaces.Remove(hs);
					hs.ParentHoleSurface = null;
				}
			}
			
			return result;
		}
		/// <summary>
		/// Single-hole form. The hole is attached before meshing for the same reason as in the list
		/// form.
		/// </summary>
		public bool AddHoleSurfaceAndUpdateMesh(CcSurface holeSurface, CcSurfaceMeshLevel level)
		{
			if (_holeSurfaces == null)
			{
				_holeSurfaces = new List<CcSurface>();
			}
			_holeSurfaces.Add(holeSurface);
			holeSurface.ParentHoleSurface = this;
			// Here the normal of a plain hole is reversed before meshing. As in
			// AddHoleSurfacesAndUpdateMesh, a failed mesh detaches the hole again.
			if (!(holeSurface is CcHoleSurface))
			{
				ReverseHoleNormalIfSameDirection(holeSurface);
			}
			bool result = UpdateMeshAndBODataWithHoles(level);

			if (result && holeSurface is CcHoleSurface)
			{
				CcTrimHoleTool.FixEdgeOrientationsBetweenHoleAndBgSurfaces(holeSurface as CcHoleSurface);
			}
			if (!result)
			{
				_holeSurfaces.Remove(holeSurface);
				holeSurface.ParentHoleSurface = null;
			}

			return result;
		}
		/// <summary>
		/// _holeSurfaces must already exist. The hole is detached before remeshing so that the new
		/// mesh no longer cuts it out. If remeshing fails, the hole stays detached and the previous
		/// mesh is kept.
		/// </summary>
		public bool RemoveHoleSurfaceAndUpdateMesh(CcSurface surface, CcSurfaceMeshLevel level)
		{
			_holeSurfaces.Remove(surface);
			surface.ParentHoleSurface = null;
			return UpdateMeshAndBODataWithHoles(level);
		}
		/// <summary>
		/// TrimSurfaces must already exist. The link is cleared in both directions, then this
		/// surface is remeshed.
		/// </summary>
		public bool RemoveTrimSurfaceAndUpdateMesh(CcTrimSurface surface, CcSurfaceMeshLevel level)
		{
			TrimSurfaces.Remove(surface);
			surface.BackgroundSurface = null;
			return UpdateMeshAndBODataWithHoles(level);
		}

		//Edges
		//Methods
		public bool CheckEdgesOrientations()
		{
			// Walks the outer boundary as a closed loop, pairing each edge with the next and the
			// last edge with the first. An orientation of true means the edge is run start to end;
			// false means end to start. The point where edge i is left must equal, within
			// CoordinateTolerance, the point where edge j is entered. Example: e0 true from A to B
			// and e1 false from C to B meet at B, so that pair passes.
			CcSurfaceBoundary boundary = SurfaceBrep.OuterBoundary;
			for (int i = 0; i < boundary.Edges.Count; i++)
			{
				int j;
				if (i < boundary.Edges.Count - 1) j = i + 1; else j = 0;
				if (boundary.EdgesOrientations[i])
				{
					if (boundary.EdgesOrientations[j])
					{
						if (!boundary.Edges[i].VertexAtEnd.Location.EpsilonEquals(boundary.Edges[j].VertexAtStart.Location, CcSettings.CoordinateTolerance))
						{
							return false;
						}
					}
					if (!boundary.EdgesOrientations[j])
					{
						if (!boundary.Edges[i].VertexAtEnd.Location.EpsilonEquals(boundary.Edges[j].VertexAtEnd.Location, CcSettings.CoordinateTolerance))
						{
							return false;
						}
					}
				}
				else
				{
					if (boundary.EdgesOrientations[j])
					{
						if (!boundary.Edges[i].VertexAtStart.Location.EpsilonEquals(boundary.Edges[j].VertexAtStart.Location, CcSettings.CoordinateTolerance))
						{
							return false;
						}
					}
					if (!boundary.EdgesOrientations[j])
					{
						if (!boundary.Edges[i].VertexAtStart.Location.EpsilonEquals(boundary.Edges[j].VertexAtEnd.Location, CcSettings.CoordinateTolerance))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		public bool TryToRepairEdgesOrientations()
		{
			CcSurfaceBoundary boundary = SurfaceBrep.OuterBoundary;
			var edgesOrientationsBeforeRepair = boundary.EdgesOrientations.ToList();

			// If the last edge touches the far end of the first edge, the loop enters edge 0 from
			// its end, so edge 0's orientation is toggled. When that leaves it false,
			// InvertEdgesOrientations is called on the whole boundary.
			if (boundary.Edges.Last().PointAtStart.EpsilonEquals(boundary.Edges.First().PointAtEnd, CcSettings.CoordinateTolerance) ||
				boundary.Edges.Last().PointAtEnd.EpsilonEquals(boundary.Edges.First().PointAtEnd, CcSettings.CoordinateTolerance))
			{
				boundary.EdgesOrientations[0] = !boundary.EdgesOrientations[0];
				if (!boundary.EdgesOrientations[0])
				{
					boundary.InvertEdgesOrientations();
				}
			}
			// Walks forward from edge 0 and toggles edge j's orientation whenever j is not entered
			// where edge i is left. The toggled value is not re-tested here; the closing
			// CheckEdgesOrientations decides. If that check fails, the saved copy of the
			// orientations is put back, so a failed repair leaves the boundary as it was.
			for (int i = 0; i < boundary.Edges.Count - 1; i++)
			{
				int j = i + 1;
				bool orientationChanged = false;
				if (boundary.EdgesOrientations[i])
				{
					if (boundary.EdgesOrientations[j])
					{
						//i+e									
						//    e+j
						if (!boundary.Edges[i].PointAtEnd.EpsilonEquals(boundary.Edges[j].PointAtStart, CcSettings.CoordinateTolerance))
						{
							orientationChanged = true;
						}
					}
					if (!boundary.EdgesOrientations[j])
					{
						//i+e    
						//    j+e
						if (!boundary.Edges[i].PointAtEnd.EpsilonEquals(boundary.Edges[j].PointAtEnd, CcSettings.CoordinateTolerance))
						{
							orientationChanged = true;
						}
					}
				}
				else
				{
					if (boundary.EdgesOrientations[j])
					{
						//i+b									
						//    b+j
						if (!boundary.Edges[i].PointAtStart.EpsilonEquals(boundary.Edges[j].PointAtStart, CcSettings.CoordinateTolerance))
						{
							orientationChanged = true;
						}
					}
					if (!boundary.EdgesOrientations[j])
					{
						//i+b    
						//    j+b
						if (!boundary.Edges[i].PointAtStart.EpsilonEquals(boundary.Edges[j].PointAtEnd, CcSettings.CoordinateTolerance))
						{
							orientationChanged = true;
						}
					}
				}
				if (orientationChanged)
				{
					boundary.EdgesOrientations[j] = !boundary.EdgesOrientations[j];
				}
			}

			var result = CheckEdgesOrientations();
			if (!result)
			{
				boundary.EdgesOrientations = edgesOrientationsBeforeRepair;
			}

			return result;
		}
		/// <summary>
		/// Builds a new mesh and BO data for this surface with its holes cut out. Mesh and BOData
		/// are assigned only on success; on any failure the method returns false and the previous
		/// mesh stays.
		/// </summary>
		protected bool UpdateMeshAndBODataWithHoles(CcSurfaceMeshLevel level)
		{
			if (CcMessageLog.Active)
			{
				CcMessageLog.Init(this, "UpdateMeshAndBODataWithHoles");
			}

			CcSurfaceMesh surfaceMesh = null;
			CcNurbsSurface nurbsSurface = null;

			CcTrimSurface trimSurface = this as CcTrimSurface;
			bool optimizationFailed;
			// A trim surface is meshed on the NURBS form of its background surface, which is
			// converted first when it is not already NURBS. The converted NURBS mesh cell is then
			// copied into the background's own mesh. A missing background returns false before
			// anything is built.
			if (SurfaceType == CcSurfaceType.Trim)
			{

				if (trimSurface.BackgroundSurface == null)
				{
					return false;
				}
				nurbsSurface = (trimSurface.BackgroundSurface as CcNurbsSurface) ??
					(trimSurface.BackgroundSurface as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);
				surfaceMesh = CcSurfaceMeshCreator
					.CreateTrimNurbsSurfaceMesh(nurbsSurface,
												trimSurface.SurfaceBrep.OuterBoundary.Edges,
												trimSurface.SurfaceBrep.OuterBoundary.EdgesOrientations,
												level, out optimizationFailed);
				if (!(trimSurface.BackgroundSurface is CcNurbsSurface))
				{
					trimSurface.BackgroundSurface.SurfaceMesh.SetCompleteNurbsCellFrom(nurbsSurface.SurfaceMesh);
				}
			}
			else
			{
				surfaceMesh = CcSurfaceMeshCreator.CreateSurfaceMesh(SurfaceBrep, level);
			}

			if (surfaceMesh == null)
			{
				return false;
			}

			if (HasHoleSurfaces)
			{
				// A non-planar surface with holes uses nurbsSurface, which the trim branch above
				// assigns. Otherwise the NURBS form of this surface is used.
				if (!Plane.IsUnset)
				{
					// The flag stays true only while no hole edge IsPartOf an outer boundary edge.
					// The first such edge logs an error, sets the flag false and leaves all three
					// loops, so a hole that touches the outer boundary makes the planar mesh fail.
					bool edgesOverlap = true;
					foreach (var outerEdge in SurfaceBrep.OuterBoundary.Edges)
					{
						foreach (var holeSurf in _holeSurfaces)
						{
							foreach (var holeEdge in holeSurf.SurfaceBrep.OuterBoundary.Edges)
							{
								if (CcGeometryComparer.IsPartOf(outerEdge, holeEdge, CcSettings.CoordinateTolerance))
								{
									if (CcMessageLog.Active)
									{
										CcMessageLog.AddError("Hole edge lies on the outer boundary edge");
									}
									edgesOverlap = false;
									break;
								}
							}
							if (!edgesOverlap) { break; }
						}
						if (!edgesOverlap) { break; }
					}

					if (edgesOverlap)
					{
						// The planar hole mesh starts from the outer polygon of the mesh built
						// above; the null check before this guarantees that mesh exists.
						surfaceMesh = CcSurfaceMeshCreator.CreateHolePlanarSurfaceMesh(surfaceMesh.CompletePolygonalCell.OuterPolygon,
																					   SurfaceBrep.OuterBoundary.Edges,
																					   _holeSurfaces.Select(h => h.SurfaceBrep.OuterBoundary.Edges).ToList(),
																					   _holeSurfaces.Select(h => h.SurfaceBrep.OuterBoundary.EdgesOrientations).ToList(),
																					   level);
					}
					else
					{
						surfaceMesh = null;
					}
					
				}
				else
				{
					// nurbsSurface may already hold the background's NURBS form from the trim
					// branch; otherwise this surface's own NURBS form is used.
					nurbsSurface = nurbsSurface ?? (this as CcNurbsSurface) ?? (this as IToCcNurbsSurface<CcSurface>)?.ToNurbsSurface(true);
					surfaceMesh = CcSurfaceMeshCreator.CreateHoleNurbsSurfaceMesh(nurbsSurface,
																				  SurfaceBrep.OuterBoundary.Edges,
																				  _holeSurfaces.Select(h => h.SurfaceBrep.OuterBoundary.Edges).ToList(),
																				  _holeSurfaces.Select(h => h.SurfaceBrep.OuterBoundary.EdgesOrientations).ToList(),
																				  level, out optimizationFailed);

					// For a trim surface on a non-NURBS background, the background mesh again
					// receives the NURBS cell.
					if (surfaceMesh != null && trimSurface != null && !(trimSurface.BackgroundSurface is CcNurbsSurface))
					{
						trimSurface.BackgroundSurface.SurfaceMesh.SetCompleteNurbsCellFrom(nurbsSurface.SurfaceMesh);
					}
				}
			}
			if (surfaceMesh == null)
			{
				return false;
			}

			Mesh = surfaceMesh;
			BOData = surfaceMesh.CreateBOData();
			return true;
		}

		//Replace edges and vertices
		public virtual bool ReplaceAllOuterBoundaryEdges(List<CcSimpleCurve> newEdges, List<bool> newOrientations)
		{
			// All edges are checked before any is replaced, so a mismatch leaves the boundary
			// untouched. newEdges and newOrientations need at least as many entries as the current
			// boundary, in the same order. Each new edge must be geometrically the same as the old
			// edge at its index; a mismatch breaks into an attached debugger and returns false.
			for (int i = 0; i < SurfaceBrep.OuterBoundary.Edges.Count; i++)
			{
				if (!SurfaceBrep.OuterBoundary.Edges[i].IsGeometricallySameAs(newEdges[i], true))
				{
					if (Debugger.IsAttached) Debugger.Break();
					return false;
				}
			}
			// Old edges drop this surface as parent before they are swapped out, and new edges
			// gain it afterwards, so the parent links follow the current boundary. Vertices are
			// then reloaded from the new edges.
			foreach (var oldEdge in SurfaceBrep.OuterBoundary.Edges)
			{
				oldEdge.RemoveParent(this);
			}
			for (int i = 0; i < SurfaceBrep.OuterBoundary.Edges.Count; i++)
			{
				SurfaceBrep.OuterBoundary.Edges[i] = newEdges[i];
				SurfaceBrep.OuterBoundary.EdgesOrientations[i] = newOrientations[i];
			}
			foreach (var newEdge in SurfaceBrep.OuterBoundary.Edges)
			{
				newEdge.AddParent(this);
			}
			SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();
			return true;
		}
		public virtual bool ReplaceOuterBoundaryEdge(CcSimpleCurve newEdge, int index, bool newOrientation)
		{
			// Single-edge form of the same swap; index must be valid for the outer boundary.
			if (!SurfaceBrep.OuterBoundary.Edges[index].IsGeometricallySameAs(newEdge, true))
			{
				if (Debugger.IsAttached) Debugger.Break();
				return false;
			}
			SurfaceBrep.OuterBoundary.Edges[index].RemoveParent(this);
			SurfaceBrep.OuterBoundary.Edges[index] = newEdge;
			SurfaceBrep.OuterBoundary.EdgesOrientations[index] = newOrientation;
			SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();
			newEdge.AddParent(this);
			return true;
		}
		/// <summary>
		/// Same swap on the outer boundary of the hole at holeSurfaceIndex. The parent links point
		/// at that hole surface, not at this one.
		/// </summary>
		public virtual bool ReplaceHoleBoundaryEdge(CcSimpleCurve newEdge, int holeSurfaceIndex, int edgeIndex, bool newOrientation)
		{
			if (!_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.Edges[edgeIndex].IsGeometricallySameAs(newEdge, true))
			{
				if (Debugger.IsAttached) Debugger.Break();
				return false;
			}
			_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.Edges[edgeIndex].RemoveParent(_holeSurfaces[holeSurfaceIndex]);
			_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.Edges[edgeIndex] = newEdge;
			_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.EdgesOrientations[edgeIndex] = newOrientation;
			_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();
			newEdge.AddParent(_holeSurfaces[holeSurfaceIndex]);
			return true;
		}
		public virtual bool ReplaceOuterBoundaryVertex(CcPoint newVertex, int index)
		{
			// Only the entry in the boundary's vertex list is replaced; the edges keep whatever
			// vertex objects they already hold.
			if (!SurfaceBrep.OuterBoundary.Vertices[index].IsGeometricallySameAs(newVertex, true))
			{
				if (Debugger.IsAttached) Debugger.Break();
				return false;
			}
			SurfaceBrep.OuterBoundary.Vertices[index] = newVertex;
			return true;
		}
		public virtual bool ReplaceHoleBoundaryVertex(CcPoint newVertex, int holeSurfaceIndex, int vertexIndex)
		{
			// Hole form: replaces the vertex in the outer boundary of the hole at
			// holeSurfaceIndex.
			if (!_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.Vertices[vertexIndex].IsGeometricallySameAs(newVertex, true))
			{
				if (Debugger.IsAttached) Debugger.Break();
				return false;
			}
			_holeSurfaces[holeSurfaceIndex].SurfaceBrep.OuterBoundary.Vertices[vertexIndex] = newVertex;
			return true;
		}
		public virtual void RefreshVerticesFromEdges()
		{
			// A HashSet removes the shared vertex between neighbouring edges. Vertices are added
			// for each edge in the direction the boundary runs along it, so the list comes out in
			// boundary order without duplicates.
			HashSet<CcPoint> vertices = new HashSet<CcPoint>();
			for (int i = 0; i < SurfaceBrep.OuterBoundary.Edges.Count; i++)
			{
				var edge = SurfaceBrep.OuterBoundary.Edges[i];
				bool forward = SurfaceBrep.OuterBoundary.EdgesOrientations[i];
				vertices.Add(forward ? edge.VertexAtStart : edge.VertexAtEnd);
				vertices.Add(forward ? edge.VertexAtEnd : edge.VertexAtStart);
			}
			SurfaceBrep.OuterBoundary.Vertices = vertices.ToList();

			// Each hole refreshes its own vertices the same way, recursing through its own holes.
			if (HasHoleSurfaces)
			{
				foreach (var holeSurface in HoleSurfaces)
				{
					holeSurface.RefreshVerticesFromEdges();
				}
			}

		}

		//Operations
		public CcTrimSurface Trim() => CcTrimHoleTool.Trim(this);
        /// <summary>
        /// Trim, Hole, the point and curve relation queries and subdivision all delegate to helper
        /// classes, with this surface as the subject.
        /// </summary>
        public CcTrimSurface Trim(List<CcSimpleCurve> loop, CcSurfaceMeshLevel level) => CcTrimHoleTool.Trim(loop, this, level);
		public bool Hole(List<List<CcSimpleCurve>> loops, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface) => 
			CcTrimHoleTool.Hole(this, loops, level, out newTrimSurface);
		public bool Hole(List<CcSurface> holes, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface, out Dictionary<CcSurface, CcHoleSurface> newHoleSurfaces) => 
			CcTrimHoleTool.Hole(this, holes, level, out newTrimSurface, out newHoleSurfaces);

        public PointRelation GetPointRelation(ref CcPoint3d point, double tolerance) => CcGeometryRelationDetector.GetPointRelation(this, ref point, tolerance);
        public CurveRelation GetCurveRelation(CcSimpleCurve curve, double tolerance) => CcGeometryRelationDetector.GetCurveRelation(this, curve, tolerance);

        public List<CcSurface> Subdivide(CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions, out List<CcSimpleCurve> firstSubCurves, out List<CcSimpleCurve> secondSubCurves) => CcSubdivision.Subdivide(this, firstCurve, secondCurve, divisions, out firstSubCurves, out secondSubCurves);
		public List<CcSimpleCurve> GetSubdivisionCurves(CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions) => CcSubdivision.GetSubdivisionCurves(this, firstCurve, secondCurve, divisions);
		public bool CanBeBaseCurveForSubdivision(CcSimpleCurve baseCurve) => CcSubdivision.CanBeBaseCurveForSubdivision(this, baseCurve);
		public bool CanSubdivide(CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions) => CcSubdivision.CanSubdivide(this, firstCurve, secondCurve, divisions);
		/// <summary>
		/// Lazily yields this surface, then a trim surface's background, then the holes, then the
		/// trim surfaces. Nothing is deduplicated, and a null background is yielded as null.
		/// </summary>
		public IEnumerable<CcSurface> GetAllSurfaces()
		{
			yield return this;
			if (this is CcTrimSurface)
			{
				yield return (this as CcTrimSurface).BackgroundSurface;
			}
			if (HasHoleSurfaces)
			{
				foreach (var holeSurface in HoleSurfaces)
				{
					yield return holeSurface;
				}
			}
			if (HasTrimSurfaces)
			{
				foreach (var trimSurface in TrimSurfaces)
				{
					yield return trimSurface;
				}
			}
		}
		
		public bool SetCentroid(CcPoint3d centroid)
		{
			// Rejects a missing brep and an unset or invalid centroid. Otherwise only the stored
			// centroid changes, not the geometry.
			if (SurfaceBrep == null || centroid == CcPoint3d.Unset || !centroid.IsValid)
			{
				return false;
			}
			SurfaceBrep.Centroid = centroid;
			return true;
		}
		public bool SetPlane(CcPlane newPlane)
		{
			// Only a planar brep accepts a new plane; the boundary is not moved onto it.
			if (SurfaceBrep == null || !SurfaceBrep.IsPlanar || newPlane == CcPlane.Unset || !newPlane.IsValid)
			{
				return false;
			}
			SurfaceBrep.Plane = newPlane;
			return true;
		}
		public IEnumerable<CcSurface> Clip(CcHalfSpace halfSpace) => Clip(halfSpace.ClippingPlane, halfSpace.AgreementFlag);
        /// <summary>
        /// agreementFlag true picks the lower pieces from Cut and false picks the upper ones. A
        /// failed Cut returns null, so callers must handle null.
        /// </summary>
        public virtual IEnumerable<CcSurface> Clip(CcPlane clippingPlane, bool agreementFlag)
        {
            if (Cut(clippingPlane, out var lowerSurfaces, out var upperSurfaces))
            {
                if (agreementFlag)
                {
                    return lowerSurfaces;
                }
                else
                {
                    return upperSurfaces;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// In this base form both outputs are null and the result is false, so Clip returns null
        /// unless a derived type overrides Cut.
        /// </summary>
        public virtual bool Cut(CcPlane cuttingPlane, out IEnumerable<CcSurface> lowerSurfaces, out IEnumerable<CcSurface> upperSurfaces)
        {
            lowerSurfaces = null;
            upperSurfaces = null;

            return lowerSurfaces != null && upperSurfaces != null;
        }

		public override CcBoundingBox GetBoundingBox(bool accurate)
		{
            // Returns an empty box when there is no brep, otherwise the brep's stored box.
            if (Brep == null)
            {
                return CcBoundingBox.Empty;
            }
            return Brep.BoundingBox;
		}

		public override void CreateMeshAndBOData()
		{
			// Builds a full-level mesh with holes. The result is discarded, so on failure the
			// previous Mesh and BOData remain.
			UpdateMeshAndBODataWithHoles(CcSurfaceMeshLevel.All);
		}

		//Transformations

		//Rotations
		protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
		{
			// Holes follow every rotation, scaling, translation and matrix transform of this
			// surface through their own public transform methods.
			if (HasHoleSurfaces)
			{
				foreach (var holeSurface in HoleSurfaces)
				{
					holeSurface.Rotate(angleRadians, rotationAxis, rotationCenter);
				}
			}
		}

		//Scaling
		protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
		{
			if (HasHoleSurfaces)
			{
				foreach (var holeSurface in HoleSurfaces)
				{
					holeSurface.Scale(scaleCenter, scaleVector);
				}
			}
		}

		//Translation
		protected override void TranslateObject(CcVector3d translationVector)
		{
			if (HasHoleSurfaces)
			{
				foreach (var holeSurface in HoleSurfaces)
				{
					holeSurface.Translate(translationVector);
				}
			}
		}

		protected override void TransformObject(ref CcTMatrix tMatrix)
		{
			if (HasHoleSurfaces)
			{
				foreach (var holeSurface in HoleSurfaces)
				{
					holeSurface.Transform(ref tMatrix);
				}
			}
		}

		
		//Shell stuff
		//Method
		internal virtual void CreateLCSs(CcShell2dProperties shellProperties)
		{
            // Builds the local coordinate systems used for shell analysis. Invalid properties, or
            // a failed NURBS form, leave LCSs null.
            if (shellProperties.IsValid)
            {                
				// A grid of systems on a NURBS form is built for four-sided faces of any type
				// except polygonal and regular polygonal, and for revolved faces that are not
				// four-sided. Polygonal, regular polygonal and planar faces not caught here get
				// systems at the centroid and the boundary. Any other type ends with LCSs null.
				if ((!IsQuad && SurfaceType == CcSurfaceType.Revolved)
					|| (IsQuad && SurfaceType != CcSurfaceType.Polygonal && SurfaceType != CcSurfaceType.RegularPolygonal))
				{                    
                    CcNurbsSurface nurbsSurface;

                    if (this is IToCcNurbsSurface<CcSurface>)
                    {
                        nurbsSurface = (this as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);
                    }
                    else
                    {
                        nurbsSurface = CcNurbsSurface.Create(SurfaceBrep.OuterBoundary.Edges);
                    }							

					if (nurbsSurface == null || !nurbsSurface.IsValid)
					{
						shellProperties.LCSs = null;
						return;
					}
					var lcsList = new List<CcCoordinateSystem>();
					// normalMultiplier is -1 when the NURBS normal at its centroid points opposite
					// to this surface's normal, so every grid z axis is flipped to match the
					// surface side.
					int normalMultiplier = 1;
					if (NormalAtCentroid.IsParallelTo(nurbsSurface.NormalAtCentroid, CcSettings.VectorAngleTolerance) == -1)
					{
						normalMultiplier = -1;
					}
					// The grid holds one system for each pair of normalized parameters in
					// Shell2dLCSsAtNormU and Shell2dLCSsAtNormV, mapped into the domain as T0 +
					// t·(T1 − T0). Example: DomainU [2,6] and t = 0.25 give u = 3. Two U values
					// and three V values give six systems.
					for (int hIndex = 0; hIndex < CcSettings.Shell2dLCSsAtNormU.Length; hIndex++)
					{
						for (int vIndex = 0; vIndex < CcSettings.Shell2dLCSsAtNormV.Length; vIndex++)
						{
							double u = nurbsSurface.DomainU.T0 + CcSettings.Shell2dLCSsAtNormU[hIndex] * (nurbsSurface.DomainU.T1 - nurbsSurface.DomainU.T0);
							double v = nurbsSurface.DomainV.T0 + CcSettings.Shell2dLCSsAtNormV[vIndex] * (nurbsSurface.DomainV.T1 - nurbsSurface.DomainV.T0);
							var origin = nurbsSurface.PointAt(u, v);
							var zAxis = nurbsSurface.NormalAt(u, v);
							if (shellProperties.OrientationReversed)
							{
								zAxis = -zAxis;
							}
							// The z axis comes from the surface normal, reversed when
							// OrientationReversed is set, and V1 fixes the x direction.
							var orXYZ = CcOrthonormalXYZ.CreateFromZX(zAxis * normalMultiplier, shellProperties.VectorV1);
							lcsList.Add(CcCoordinateSystem.Create(origin, orXYZ));
						}
					}
					shellProperties.LCSs = lcsList;
				}
                else if (SurfaceType == CcSurfaceType.Polygonal ||
                    SurfaceType == CcSurfaceType.RegularPolygonal ||
                    SurfaceType == CcSurfaceType.Planar)
                {
                    var zAxis = shellProperties.OrientationReversed ? -NormalAtCentroid : NormalAtCentroid;
                    shellProperties.LCSs = new List<CcCoordinateSystem>();
                    // A centroid system is added only for four-sided polygonal faces and regular
                    // polygons, and only if CreateFromZX returns a valid one.
                    if ((SurfaceType == CcSurfaceType.Polygonal && IsQuad) || SurfaceType == CcSurfaceType.RegularPolygonal)
                    {
                        var orcentroid = CcCoordinateSystem.CreateFromZX(Centroid, zAxis, shellProperties.VectorV1);
                        if (orcentroid != null && orcentroid.IsValid)
                        {
                            shellProperties.LCSs.Add(orcentroid);
                        }
                    }                                        
					// For each outer vertex, the nearest point among
					// SurfaceBOData.LinesSelectionVertices is chosen, so BO data must exist before
					// this runs. The search starts from a point at double.MaxValue, which any real
					// selection vertex replaces. With no selection vertices, that far point is
					// kept and passed on.
					List<CcPoint3d> closestSelectionPoints = new List<CcPoint3d>();
					foreach (var vertex in SurfaceBrep.OuterBoundary.Vertices)
                    {
                        CcPoint3d closestPoint = new CcPoint3d(double.MaxValue, double.MaxValue, double.MaxValue);
                        var vertex3d = vertex.Location;
                        double closestDistance = vertex3d.DistanceTo(closestPoint);
                        foreach (var linesPt in this.SurfaceBOData.LinesSelectionVertices)
                        {
                            double distance = vertex3d.DistanceTo((CcPoint3d)linesPt);
                            if (distance < closestDistance)
                            {
								closestPoint = (CcPoint3d)linesPt;
								closestDistance = distance;
							}
                        }
						closestSelectionPoints.Add(closestPoint);
					}
                    foreach (var vertex3d in closestSelectionPoints)
                    {
						// Systems that come back null or invalid are skipped, so LCSs can hold
						// fewer entries than there are vertices.
						var oredgevertex = CcCoordinateSystem.CreateFromZX(vertex3d, zAxis, shellProperties.VectorV1);
                        if (oredgevertex != null && oredgevertex.IsValid)
                        {
                            shellProperties.LCSs.Add(oredgevertex);
                        }
                    }
                }
                else
                {
                    // Other types only test whether a NURBS surface can be made from the edges;
                    // either way LCSs end up null.
                    var surfaceFromCurves = CcNurbsSurface.Create(SurfaceBrep.OuterBoundary.Edges);

                    if (surfaceFromCurves == null || !surfaceFromCurves.IsValid)
                    {
                        shellProperties.LCSs = null;
                        return;
                    }
                    shellProperties.LCSs = null;
                }
                
            }
            else
            {
                shellProperties.LCSs = null;
            }
		}
		/// <summary>
		/// ValidateVectorV1 runs first because it sets IsValid, which CreateLCSs checks before
		/// building anything.
		/// </summary>
		protected void CreateShellData(CcShell2dProperties shellProperties)
		{
			ValidateVectorV1(shellProperties);
			CreateLCSs(shellProperties);
		}
        internal void ValidateVectorV1Planar(CcShell2dProperties shellProperties)
        {
            // V1 must not be parallel or antiparallel to the face normal within AngleTolerance,
            // because CreateFromZX uses it as the x direction against that normal. A nonzero
            // IsParallelTo result marks the properties invalid.
            if (shellProperties.VectorV1.IsParallelTo(NormalAtCentroid, CcSettings.AngleTolerance) != 0)
            {
                shellProperties.IsValid = false;
                return;
            }
            shellProperties.IsValid = true;
        }

        //Data
        public void RemoveShell() => ShellProperties = null;
		/// <summary>
		/// Both overloads build fresh properties together with their shell data but do not store
		/// them on this surface; SetShell does that. This overload reads the reversal from a
		/// direction value through SetReversed.
		/// </summary>
		public CcShell2dProperties CreateShell(CcVectorVxDef vectorV1Def, ref CcVector3d shellVectorV1, CcDirection normalsOrientation)
		{
			var shellProperties = new CcShell2dProperties();
			shellProperties.VectorV1Def = vectorV1Def;
			shellProperties.VectorV1 = shellVectorV1;
			shellProperties.SetReversed(normalsOrientation);
			CreateShellData(shellProperties);

			return shellProperties;
		}
		public CcShell2dProperties CreateShell(CcVectorVxDef vectorV1Def, ref CcVector3d shellVectorV1, bool normalsOrientationReversed)
		{
			var shellProperties = new CcShell2dProperties();
			shellProperties.VectorV1Def = vectorV1Def;
			shellProperties.VectorV1 = shellVectorV1;
			shellProperties.OrientationReversed = normalsOrientationReversed;
			CreateShellData(shellProperties);

			return shellProperties;
		}
		public void SetShell(CcShell2dProperties shellProperties)
		{
			// Shell data is built before the properties are stored, so ShellProperties never holds
			// properties without computed LCSs. Invalid properties are still stored.
			CreateShellData(shellProperties);
			ShellProperties = shellProperties;
		}

        /// <summary>
        /// ns is set only for Surface faces. Pass it to T3dFacePolygon afterwards, which needs it
        /// for that type. Unknown face types give null from both methods.
        /// </summary>
        public string T3dFace(out CcNurbsSurface ns)
        {
            ns = null;
            switch (T3dFaceType)
            {
                case T3dFaceType.Patch:
                    return T3dPatch();
                case T3dFaceType.Surface:
                    return T3dSurface(out ns);
                case T3dFaceType.Shell:
                    return T3dShell();
                default:
                    return null;
            }
        }
        public string T3dFacePolygon(CcNurbsSurface ns)
        {
            switch (T3dFaceType)
            {
                case T3dFaceType.Patch:
                    return string.Empty;
                case T3dFaceType.Surface:
                    return T3dSurfacePolygon(ns);
                case T3dFaceType.Shell:
                    return string.Empty;
                default:
                    return null;
            }
        }

        protected string T3dPatch()
        {
            var pString = new StringBuilder();

            if (CcGlobals.IsSpace2dMode)
            {//V tomto system1u nesmi byt patch zrcadlovy patch na 3d podlazi musi byt 2d prislusna 3d patche
                pString.AppendFormat(CultureInfo.InvariantCulture,
                    "patch {0} normal 0 0 1 boundary curve", Id);//horizontalni podlaha

                CcSurfaceBoundary edges = this.SurfaceBrep.OuterBoundary;

                // A face whose plane normal points down (Z ≈ −1) has its loop written in reverse
                // order with each sign inverted, so the loop reads as seen from +Z. Example: edge
                // 5 forward then edge 7 backward writes 7 -5; with the normal pointing up it
                // writes 5 -7.
                if (CcMath.EpsilonEquals(this.Brep.Plane.Normal.Z, -1d, CcMath.ZeroTolerance))
                {
                    for (int fi = edges.Edges.Count() - 1; fi >= 0; fi--)// otoceni
                    {
                        pString.AppendFormat(" {0}{1}", edges.EdgesOrientations[fi] ? "-" : "", edges.Edges[fi].Id);
                    }
                }
                else
                {
                    for (int fi = 0; fi < edges.Edges.Count(); fi++)
                    {
                        pString.AppendFormat(" {0}{1}", edges.EdgesOrientations[fi] ? "" : "-", edges.Edges[fi].Id);
                    }
                }
            }
            else
            {
                // Outside 2D mode, the real plane normal is written using the global coordinate
                // format and invariant culture. Edge ids carry a leading minus when the edge is
                // run backwards.
                var normal = Brep.Plane.Normal;
                string inpCoordinatesFormat = CcGlobals.InpCoordinatesFormat;
                pString.AppendFormat(CultureInfo.InvariantCulture,
                    "patch {0} normal {1:" + inpCoordinatesFormat + "} {2:" + inpCoordinatesFormat + "} {3:" + inpCoordinatesFormat + "} boundary curve",
                    Id, normal.X, normal.Y, normal.Z);

                var edges = this.SurfaceBrep.OuterBoundary;
                for (int fi = 0; fi < edges.Edges.Count(); fi++)
                {
                    pString.AppendFormat(" {0}{1}", edges.EdgesOrientations[fi] ? "" : "-", edges.Edges[fi].Id);
                }
            }
            T3dStringCommon(pString);

            // Hole ids follow as subpatch entries, then flags for being a hole and for belonging
            // to a quad solid face.
            if (HasHoleSurfaces)
            {
                pString.Append(" subpatch");
                foreach (var holeSurface in HoleSurfaces)
                {
                    pString.AppendFormat(" {0}", holeSurface.Id);
                }
            }
            if (IsHoleSurface)
            {
                pString.Append(" hole");
            }
            if (Shell3dQuadFace != null)
            {
                pString.Append(" quad");
            }

            return pString.ToString();
        }
        /// <summary>
        /// Reverses a knot vector by mirroring each knot about the domain midpoint and then
        /// reversing the order, which keeps the spacing and leaves the list ascending. Example:
        /// [0,0,1,3,3] mirrors to [3,3,2,0,0] and reverses to [0,0,2,3,3]. The input list is
        /// copied, not changed.
        /// </summary>
        private List<double> ReverseKnotVector(List<double> knotVector)
        {
			var reversedKnotVector = knotVector.ToList();
			var sum = reversedKnotVector.First() + reversedKnotVector.Last();

            for (int i = 0; i < reversedKnotVector.Count; i++)
            {
				reversedKnotVector[i] = sum - reversedKnotVector[i];
			}
			for (int i = 0; i < reversedKnotVector.Count / 2; i++)
            {
				var temp = reversedKnotVector[reversedKnotVector.Count - 1 - i];
				reversedKnotVector[reversedKnotVector.Count - 1 - i] = reversedKnotVector[i];
				reversedKnotVector[i] = temp;
			}
			return reversedKnotVector;
		}
		protected string T3dSurface(out CcNurbsSurface ns)
        {         
            // Non-NURBS faces must implement IToCcNurbsSurface. Their converted form is returned
            // through ns for the polygon pass.
            if (this is CcNurbsSurface)
            {
                ns = this as CcNurbsSurface;
            }
            else
            {
                ns = (this as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);
            }

            int degreeU = ns.DegreeU;
            int degreeV = ns.DegreeV;

            bool uvReversed = false;
            StringBuilder sbCurve = new StringBuilder();
            sbCurve.AppendFormat("surface {0}", Id);
            T3dStringCommon(sbCurve);
            sbCurve.AppendFormat(" degree {0:D} {1:D} curve", degreeU, degreeV);

            // Edge ids are written unsigned here, unlike in the patch and shell records.
            for (int i = 0; i < SurfaceBrep.OuterBoundary.Edges.Count; i++){
                sbCurve.Append(" " + SurfaceBrep.OuterBoundary.Edges[i].Id);
            }

            // NURBS surface have flipped U and V
            uvReversed = false;
            // Reads edges 0 to 3, so the boundary needs at least four edges. U knots are reversed
            // when edge 0's start vertex is neither endpoint of edge 1 and edge 2's start is
            // neither endpoint of edge 0. V knots are reversed when edge 1's start and edge 3's
            // start are each neither endpoint of edge 0. Vertices are compared as objects with !=.
            CcSimpleCurve prev = SurfaceBrep.OuterBoundary.Edges[0];
            CcSimpleCurve c_0 = SurfaceBrep.OuterBoundary.Edges[1];
            CcSimpleCurve c_1 = SurfaceBrep.OuterBoundary.Edges[2];
            CcSimpleCurve c_2 = SurfaceBrep.OuterBoundary.Edges[3];
            if (prev.VertexAtStart != c_0.VertexAtStart &&
                prev.VertexAtStart != c_0.VertexAtEnd &&
                c_1.VertexAtStart != prev.VertexAtStart &&
                c_1.VertexAtStart != prev.VertexAtEnd)
            {
                uvReversed = true;
            }
            var knotsU = uvReversed ? ReverseKnotVector(ns.KnotsU) : ns.KnotsU;
            sbCurve.Append(" knotvector_u ");
            // The first and last knots are each written once more, before and after the full list,
            // in invariant culture.
            sbCurve.AppendFormat(CultureInfo.InvariantCulture, "{0}", knotsU.First());
			foreach (var knot in knotsU) {
				sbCurve.AppendFormat(CultureInfo.InvariantCulture, " {0}", knot);
			}
			sbCurve.AppendFormat(CultureInfo.InvariantCulture, " {0}", knotsU.Last());

			uvReversed = false;
			if (c_0.VertexAtStart != prev.VertexAtStart &&
				c_0.VertexAtStart != prev.VertexAtEnd &&
				c_2.VertexAtStart != prev.VertexAtStart &&
				c_2.VertexAtStart != prev.VertexAtEnd)
			{
				uvReversed = true;
			}
			var knotsV = uvReversed ? ReverseKnotVector(ns.KnotsV) : ns.KnotsV;
			sbCurve.Append(" knotvector_v ");
			sbCurve.AppendFormat(CultureInfo.InvariantCulture, "{0}", knotsV.First());
			foreach (var knot in knotsV) {
				sbCurve.AppendFormat(CultureInfo.InvariantCulture, " {0}", knot);
			}
			sbCurve.AppendFormat(CultureInfo.InvariantCulture, " {0}", knotsV.Last());

			if (IsT3dVirtual)
            {
                sbCurve.Append(" virtual");
            }

            if (Shell3dQuadFace != null)
            {
                sbCurve.Append(" quad");
            }

            return sbCurve.ToString();
        }
        internal string T3dSurfacePolygon(CcNurbsSurface ns)
        {
            // Nothing is written for faces with FixedGeometry set.
            if(FixedGeometry!=null)
                return string.Empty;
            
            StringBuilder result = new StringBuilder();
            
            int countU = ns.ControlPointsCountU;
            int countV = ns.ControlPointsCountV;

            var controlPoints = ns.ControlPoints.ToArray();
            // Only inner control points are written, skipping the first and last row and column.
            // Control points are stored with V varying fastest, so the index is iU·countV + iV.
            // Example: countU 4 and countV 3 write (1,1) and (2,1), at indices 4 and 7.
            for (int iU = 1; iU < countU - 1; iU++)
            {
                for (int iV = 1; iV < countV - 1; iV++)
                {
                    int idxInCp = iU * ns.ControlPointsCountV + iV;
                    var cpt = controlPoints[idxInCp];
                    string inpCoordinatesFormat = CcGlobals.InpCoordinatesFormat;
                    // X, Y and Z are each divided by the weight before output, and the weight
                    // follows them; a weight of 2 with an X of 4 writes 2.
                    result.AppendLine(string.Format(CultureInfo.InvariantCulture,
                        "\tpolygon {0} {1} xyz {2:" + inpCoordinatesFormat + "} {3:" + inpCoordinatesFormat + "} {4:" + inpCoordinatesFormat + "} weight {5:" + inpCoordinatesFormat + "}",
                        iU, iV, cpt.X / cpt.Weight, cpt.Y / cpt.Weight, cpt.Z / cpt.Weight, cpt.Weight));
                }
            }

            return result.ToString();
        }

        protected virtual string T3dShell()
        {
            // Only trim and hole surfaces produce shell records; all other faces give an empty
            // string.
            if (!(this is CcTrimSurface) && !(this is CcHoleSurface))
            {
                return string.Empty;
            }
            var pString = new StringBuilder();
            // A hole's background comes from its parent, which must be a trim surface with a
            // background.
            int backgroundSurfaceId = this is CcTrimSurface ? 
                (this as CcTrimSurface).BackgroundSurface.Id : 
                ((this as CcHoleSurface).ParentHoleSurface as CcTrimSurface).BackgroundSurface.Id;
            pString.AppendFormat("shell {0} bgsurface {1} boundary curve", Id, backgroundSurfaceId);

            for (int fi = 0; fi < SurfaceBrep.OuterBoundary.Edges.Count(); fi++)
            {
                pString.AppendFormat(" {0}{1}", SurfaceBrep.OuterBoundary.EdgesOrientations[fi] ? "" : "-", SurfaceBrep.OuterBoundary.Edges[fi].Id);
            }
            // Hole ids follow as subshell entries, then the hole and quad flags, as in the patch
            // record.
            if (HasHoleSurfaces)
            {
                pString.Append(" subshell");
                foreach (var holeSurface in HoleSurfaces)
                {
                    pString.AppendFormat(" {0}", holeSurface.Id);
                }
            }
            if (this is CcHoleSurface)
            {
                pString.Append(" hole");
            }
            if (Shell3dQuadFace != null)
            {
                pString.Append(" quad");
            }
            return pString.ToString();
        }
    }
}
