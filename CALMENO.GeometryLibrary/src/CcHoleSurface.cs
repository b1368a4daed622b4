/*
 * Builds hole surfaces for a trim surface and defines their type, validity and text form. One
 * factory reuses the outer boundary and mesh of an existing surface. The other meshes a new
 * boundary on a NURBS form of the trim surface's background. In both, the new surface is linked
 * with its brep first and then registered through AddHoleSurfaceAndUpdateMesh on the trim surface.
 * Only after that succeeds is it finished from the brep, and a failed step returns null. Brep
 * updates go through CcTrimHoleTool.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using CALMENO.GeometryLibrary.Exceptions;
using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Hole surface Id = {Id}, Edges = {SurfaceBrep.OuterBoundary.Edges.Count}, Vertices = {SurfaceBrep.OuterBoundary.Vertices.Count}")]
    public sealed class CcHoleSurface : CcSurface
    {
        private CcHoleSurface()
            : base(CcGlobals.NewFaceId(), Array.Empty<CcGeometryBase>())
        {
        }

        private CcHoleSurface(CcHoleSurface surface, bool copyHoles)
            : base(surface, copyHoles)
        {
        }

        /// <summary>
        /// Create a hole surface (T3Dface) based on an existing hole surface (CcSurface).
        /// </summary>
        /// <param name="trimSurface"></param>
        /// <param name="holeSurface"></param>
        /// <param name="level"></param>
        /// <returns><c>CcHoleSurface</c>. If operation was unsucessful returns null.</returns>
        public static CcHoleSurface Create(CcTrimSurface trimSurface, CcSurface holeSurface, CcSurfaceMeshLevel level)
        {
            // Null inputs return null before any brep or surface is built.
            if (trimSurface == null || holeSurface == null)
            {
                return null;
            }

            // The brep shares the existing surface's outer boundary object, then CopyPropertiesTo
            // copies that surface's brep properties onto it.
            CcSurfaceBrep brep = new CcSurfaceBrep { SurfaceBrepType = CcSurfaceBrepType.Shell, OuterBoundary = holeSurface.SurfaceBrep.OuterBoundary };
            holeSurface.SurfaceBrep.CopyPropertiesTo(brep);
            CcHoleSurface holeT3dSurface = new CcHoleSurface();
            holeT3dSurface.Mesh = holeSurface.Mesh.Duplicate();
            // BOData is created from the source surface's mesh.
            holeT3dSurface.BOData = holeSurface.Mesh.CreateBOData();

            CcGeometryBase.LinkGeometryWithBrep(holeT3dSurface, brep);
            // If registration on the trim surface fails, null is returned and
            // FinishCreatingGeometryFromBrep is not called.
            if (!(trimSurface.AddHoleSurfaceAndUpdateMesh(holeT3dSurface, level)))
            {
                return null;
            }
            CcGeometryBase.FinishCreatingGeometryFromBrep(holeT3dSurface, brep);
            return holeT3dSurface;
        }

        /// <summary>
        /// Meshes the given boundary on a NURBS form of the trim surface's background and registers
        /// the result as a hole of that trim surface.
        /// </summary>
        public static CcHoleSurface Create(CcTrimSurface trimHoleSurface, CcSurfaceBoundary holeBoundary, CcSurfaceMeshLevel level)
        {
            // A missing or invalid boundary returns null.
            if (holeBoundary == null || holeBoundary.IsValid == false)
            {
                return null;
            }

            // Unlike the other factory, this brep is typed SubShell.
            CcSurfaceBrep brep = new CcSurfaceBrep { SurfaceBrepType = CcSurfaceBrepType.SubShell, OuterBoundary = holeBoundary };

            CcHoleSurface holeT3dSurface = new CcHoleSurface();
            CcGeometryBase.LinkGeometryWithBrep(holeT3dSurface, brep);
            // A NURBS background is duplicated without holes. Any other background is converted
            // through IToCcNurbsSurface, and the cast throws if the background does not implement
            // that interface.
            CcNurbsSurface backgroundAsNurbs = trimHoleSurface.BackgroundSurface is CcNurbsSurface
                ? trimHoleSurface.BackgroundSurface.DuplicateSurface(false) as CcNurbsSurface
                : ((IToCcNurbsSurface<CcSurface>)trimHoleSurface.BackgroundSurface).ToNurbsSurface(true);
            // The converted surface starts with no cells. When the background already has NURBS
            // cells, a duplicate of the background's mesh replaces the converted surface's mesh
            // before meshing.
            backgroundAsNurbs.SurfaceMesh.ClearCells();
            if (trimHoleSurface.BackgroundSurface.SurfaceMesh.NurbsCells != null)
            {
                backgroundAsNurbs.SurfaceMesh = trimHoleSurface.BackgroundSurface.SurfaceMesh.Duplicate(backgroundAsNurbs) as CcSurfaceMesh;
            }
            
            // The hole mesh is built from the boundary edges and their orientations, and the
            // location-limits output is discarded.
            holeT3dSurface.Mesh = CcSurfaceMeshCreator.CreateTrimNurbsSurfaceMesh(backgroundAsNurbs, holeBoundary.Edges, holeBoundary.EdgesOrientations, level, out _);
            if (holeT3dSurface.Mesh == null)
            {
                return null;
            }
            
            // Registration comes after meshing and before BOData and the brep update. A false
            // result returns null.
            if (!(trimHoleSurface.AddHoleSurfaceAndUpdateMesh(holeT3dSurface, level)))
            {
                return null;
            }
            holeT3dSurface.BOData = holeT3dSurface.Mesh.CreateBOData();
            // The brep is refreshed from the mesh cells before the geometry is finished from it.
            if(!holeT3dSurface.UpdateBrep(brep))
            {
                return null;
            }
            CcGeometryBase.FinishCreatingGeometryFromBrep(holeT3dSurface, brep);
            return holeT3dSurface;
        }

        #region Properties

        /// <summary>
        /// Return surface type.
        /// </summary>
        public override CcSurfaceType SurfaceType => CcSurfaceType.Hole;

        public override T3dFaceType T3dFaceType => T3dFaceType.Shell;

        public override bool IsQuad => false;

        public override bool IsPlanarQuad => false;
        #endregion
        #region Methods

        /// <summary>
        /// Make a deep copy of T3Dface hole surface.
        /// </summary>
        /// <param name="copyHoles"></param>
        /// <returns>Returns T3Dface hole surface.</returns>
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            // An invalid surface is not copied, and null is returned.
            if (!IsValid)
            {
                return null;
            }
            return new CcHoleSurface(this, copyHoles);
        }

        /// <summary>
        /// Test if T3Dface hole surface is valid in sense of internal geometrical layout.
        /// Should be called only from <c>ValidateObject</c> method.
        /// </summary>
        /// <returns>Returns true or false.</returns>
        protected override bool GetIsValid()
        {
            // A hole is valid only with a brep, a valid parent hole surface and at least one outer
            // boundary edge, so a hole with no parent is invalid.
            return SurfaceBrep != null && ParentHoleSurface != null && ParentHoleSurface.IsValid
                   && SurfaceBrep.OuterBoundary != null && SurfaceBrep.OuterBoundary.Edges != null &&
                   SurfaceBrep.OuterBoundary.Edges.Count > 0;
        }

        protected override void ValidateObject()
        {
            IsValid = GetIsValid();
        }

        /// <summary>
        /// Rebuilds this surface's brep from its cells through CcTrimHoleTool and reports true.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            CcTrimHoleTool.UpdateBrepFromCells(this);
            return true;
        }
        #endregion

        /// <summary>
        /// Hole surfaces create no local coordinate systems.
        /// </summary>
        internal override void CreateLCSs(CcShell2dProperties shellProperties) { }

        /// <summary>
        /// A hole surface gets its brep when it is created from its trim surface; that brep is
        /// the one returned.
        /// </summary>
        internal override CcBrep CreateBrep() => SurfaceBrep;

        /// <summary>
        /// No V1 check is done for hole surfaces.
        /// </summary>
        internal override void ValidateVectorV1(CcShell2dProperties shellProperties) { }

        /// <summary>
        /// Joins the outer boundary edge ids with commas, skipping the comma after the last edge.
        /// It adds the surface id and the parent id, which prints as empty when there is no parent.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (CcSimpleCurve edge in SurfaceBrep.OuterBoundary.Edges)
            {
                sb.Append(edge.Id);
                if (edge != SurfaceBrep.OuterBoundary.Edges.Last())
                {
                    sb.Append(", ");
                }
            }
            return string.Format(CultureInfo.InvariantCulture, "Hole surface {0}  (Parent hole surface={1}, BoundaryEdges=({2}))",
                Id,
                ParentHoleSurface?.Id,
                sb
            );
        }
    }
}
