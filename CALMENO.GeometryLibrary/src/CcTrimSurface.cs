/*
 * Builds trim surfaces that cover part of a background surface and keeps both sides linked. The
 * background's TrimSurfaces list holds its trims, each trim holds BackgroundSurface, and
 * IsT3dVirtual is set on the background. One factory trims with the background's own full outer
 * boundary and reuses its mesh. The other meshes a given shell boundary on a NURBS form of the
 * background, carries over holes when the input is itself a trim, and rewires parent links on
 * boundary edges. Transforms are applied to the trim and then forwarded to the background, and a
 * duplicate owns its own duplicated background.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using CALMENO.GeometryLibrary.Exceptions;
using CALMENO.GeometryLibrary.Interfaces;
using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Trim surface Id = {Id}, Edges = {SurfaceBrep.OuterBoundary.Edges.Count}, Vertices = {SurfaceBrep.OuterBoundary.Vertices.Count), BackgroundSurface = {BackgroundSurface.Id}")]
    public sealed class CcTrimSurface : CcSurface
    {
        private CcTrimSurface()
            : base(CcGlobals.NewFaceId(), Array.Empty<CcGeometryBase>())
        {
        }

        /// <summary>
        /// The copy gets a duplicate of the background, made with holes, and that duplicate's
        /// TrimSurfaces list contains only this copy. The source trim stays linked to the original
        /// background.
        /// </summary>
        private CcTrimSurface(CcTrimSurface surface, bool copyHoles)
            : base(surface, copyHoles)
        {
            BackgroundSurface = surface.BackgroundSurface.DuplicateSurface(true);
            BackgroundSurface.TrimSurfaces = new List<CcTrimSurface> { this };
        }

        #region Factory

        /// <summary>
        /// Create a T3Dface trim surface from a complete background surface
        /// </summary>
        /// <param name="backgroundSurface">Background surface</param>
        /// <returns><c>CcTrimSurface</c></returns>
        public static CcTrimSurface Create(CcSurface backgroundSurface)
        {
            // Edges, vertices and orientations are copied into new lists with ToList before
            // InvertEdgesOrientations runs on the new boundary. The trim boundary therefore runs
            // opposite to the background's, and the background's own lists are not the ones handed
            // to it.
            CcSurfaceBrep brep = new CcSurfaceBrep { SurfaceBrepType = CcSurfaceBrepType.Shell };
            brep.OuterBoundary = new CcSurfaceBoundary();
            brep.OuterBoundary.Edges = backgroundSurface.SurfaceBrep.OuterBoundary.Edges.ToList();
            brep.OuterBoundary.Vertices = backgroundSurface.SurfaceBrep.OuterBoundary.Vertices.ToList();
            brep.OuterBoundary.EdgesOrientations = backgroundSurface.SurfaceBrep.OuterBoundary.EdgesOrientations.ToList();
            brep.OuterBoundary.InvertEdgesOrientations();

            CcTrimSurface trimSurface = new CcTrimSurface();
            CcGeometryBase.LinkGeometryWithBrep(trimSurface, brep);
            trimSurface.BackgroundSurface = backgroundSurface;
            // Any trim list the background already had is replaced by a list holding only this
            // trim.
            backgroundSurface.TrimSurfaces = new List<CcTrimSurface> { trimSurface };

            // A background without NURBS cells gets them from a NURBS conversion before its mesh
            // is duplicated. The cast throws if the background does not implement
            // IToCcNurbsSurface.
            if (backgroundSurface.SurfaceMesh.NurbsCells == null)
            {
                CcNurbsSurface nurbsBackground = ((IToCcNurbsSurface<CcSurface>)backgroundSurface).ToNurbsSurface(true);
                backgroundSurface.SurfaceMesh.SetupNurbsCells(nurbsBackground);
            }

            backgroundSurface.SurfaceBrep.CopyPropertiesTo(brep);
            // The trim starts with a duplicate of the background's full mesh, and BOData is built
            // from that duplicate.
            trimSurface.Mesh = backgroundSurface.Mesh.Duplicate();
            trimSurface.BOData = trimSurface.Mesh.CreateBOData();
            backgroundSurface.IsT3dVirtual = true;
            CcGeometryBase.FinishCreatingGeometryFromBrep(trimSurface, brep);

            return trimSurface;
        }

        /// <summary>
        /// Trims a background surface to the given shell boundary at the given mesh level. Returns
        /// null on invalid input or on a failed meshing or brep step.
        /// </summary>
        public static CcTrimSurface Create(CcSurface backgroundSurface, CcSurfaceBoundary shellBoundary, CcSurfaceMeshLevel level)
        {
            // A null or invalid background or boundary returns null before anything is linked.
            if (backgroundSurface == null || backgroundSurface.IsValid == false || shellBoundary == null || shellBoundary.IsValid == false)
            {
                return null;
            }
            // Test if the background surface is a trim surface itself
            CcTrimSurface parentTrimSurface = backgroundSurface as CcTrimSurface;
            // When the input is already a trim, its background is used instead, so the result is
            // never a trim of a trim. For example, trimming trim T of background B yields a new
            // trim of B, and T is later removed from B's list.
            if (parentTrimSurface != null)
            {
                backgroundSurface = parentTrimSurface.BackgroundSurface;
            }
            // Create surface brep
            CcSurfaceBrep brep = new CcSurfaceBrep { SurfaceBrepType = CcSurfaceBrepType.Shell, OuterBoundary = shellBoundary };
            // Create trim surface and link it with surface brep
            CcTrimSurface trimSurface = new CcTrimSurface();
            CcGeometryBase.LinkGeometryWithBrep(trimSurface, brep);

            // Calculate nurbs conversion data and store it for later use
            CcNurbsSurface backgroundAsNurbs = backgroundSurface as CcNurbsSurface ?? ((IToCcNurbsSurface<CcSurface>)backgroundSurface).ToNurbsSurface(true);

            // Create conversion data using location limits of trim border
            bool hasEdgesOnLocationLimits;
            // The hasEdgesOnLocationLimits output is used later to mark every background edge and
            // vertex as IsT3dVirtual.
            CcSurfaceMesh nurbsMesh = CcSurfaceMeshCreator.CreateTrimNurbsSurfaceMesh(backgroundAsNurbs, shellBoundary.Edges, shellBoundary.EdgesOrientations, level, out hasEdgesOnLocationLimits);
            // If meshing fails, null is returned before the background or its trim list has been
            // changed.
            if (nurbsMesh == null)
            {
                return null;
            }

            trimSurface.Mesh = nurbsMesh;
            trimSurface.BOData = nurbsMesh.CreateBOData();
            trimSurface.BackgroundSurface = backgroundSurface;
            // The parent trim is swapped for the new trim in the background's list, and a missing
            // list is created first.
            if (parentTrimSurface != null && backgroundSurface.TrimSurfaces != null)
            {
                backgroundSurface.TrimSurfaces.Remove(parentTrimSurface);
            }
            if (backgroundSurface.TrimSurfaces == null)
            {
                backgroundSurface.TrimSurfaces = new List<CcTrimSurface>();
            }
            backgroundSurface.TrimSurfaces.Add(trimSurface);

            // Store conversion data in background surface mesh as nurbs cells
            if (!ReferenceEquals(backgroundSurface, backgroundAsNurbs))
            {
                // When the background was converted rather than already NURBS, the cells of the
                // converted mesh are copied onto the background's mesh.
                backgroundSurface.SurfaceMesh.SetCompleteNurbsCellFrom(backgroundAsNurbs.SurfaceMesh);
            }

            // Check holes if parentTrimSurface (holes are defined in the parent)
            if (parentTrimSurface != null && parentTrimSurface.HasHoleSurfaces)
            {
                // The hole boundaries and orientations are gathered from the parent trim's holes.
                // The mesh is then rebuilt from the shell edges and these boundaries, which
                // replaces the mesh and BOData set above.
                List<List<CcSimpleCurve>> holeBounds = new List<List<CcSimpleCurve>>();
                List<List<bool>> holeBoundsOrientations = new List<List<bool>>();
                for (int h = 0; h < parentTrimSurface.HoleSurfaces.Count; h++)
                {
                    holeBounds.Add(parentTrimSurface.HoleSurfaces[h].SurfaceBrep.OuterBoundary.Edges);
                    holeBoundsOrientations.Add(parentTrimSurface.HoleSurfaces[h].SurfaceBrep.OuterBoundary.EdgesOrientations);
                }
                bool hasEdgesOnLocationLimits2;
                nurbsMesh = CcSurfaceMeshCreator.CreateHoleNurbsSurfaceMesh(backgroundAsNurbs, shellBoundary.Edges, holeBounds, holeBoundsOrientations, level, out hasEdgesOnLocationLimits2);
                if (nurbsMesh == null)
                {
                    return null;
                }

                trimSurface.Mesh = nurbsMesh;
                trimSurface.BOData = nurbsMesh.CreateBOData();

                // The hole list is new, but it holds the parent's hole surfaces themselves, whose
                // ParentHoleSurface is then pointed at the new trim.
                trimSurface.HoleSurfaces = parentTrimSurface.HoleSurfaces.ToList();
                foreach (CcSurface holeSurface in parentTrimSurface.HoleSurfaces)
                {
                    holeSurface.ParentHoleSurface = trimSurface;
                }
            }
            // The links of the background surface and trim surface is created selectively
            // no other links to the original attached geometries will be created
            if (parentTrimSurface != null)
            {
                // Parent links to the replaced trim are dropped from the edges of both the
                // background's boundary and the old trim's boundary.
                foreach (CcSimpleCurve boundary in backgroundSurface.SurfaceBrep.OuterBoundary.Edges)
                {
                    if (boundary.Parents.Contains(parentTrimSurface))
                    {
                        boundary.RemoveParent(parentTrimSurface);
                    }
                }
                foreach (CcSimpleCurve boundary in parentTrimSurface.SurfaceBrep.OuterBoundary.Edges)
                {
                    if (boundary.Parents.Contains(parentTrimSurface))
                    {
                        boundary.RemoveParent(parentTrimSurface);
                    }
                }
            }
            // If the brep update fails, the links set above are undone: the trim's background is
            // cleared and the background's trim list is set to null.
            if(!trimSurface.UpdateBrep(brep))
            {
                trimSurface.BackgroundSurface = null;
                backgroundSurface.TrimSurfaces = null;
                return null;
            }
            // Background edges and vertices not on the trim boundary are marked IsT3dVirtual, and
            // all of them are marked when the boundary touches the location limits. For example,
            // background edges a, b, c, d trimmed by a boundary of a, e, f mark b, c and d but
            // leave a unmarked unless the flag is set.
            foreach (CcSimpleCurve boundarySegment in backgroundSurface.SurfaceBrep.OuterBoundary.Edges)
            {
                if (!(trimSurface.SurfaceBrep.OuterBoundary.Edges.Contains(boundarySegment)) || hasEdgesOnLocationLimits == true)
                {
                    boundarySegment.IsT3dVirtual = true;
                }
            }
            foreach (CcPoint boundaryVertex in backgroundSurface.SurfaceBrep.OuterBoundary.Vertices)
            {
                if (!(trimSurface.SurfaceBrep.OuterBoundary.Vertices.Contains(boundaryVertex)) || hasEdgesOnLocationLimits == true)
                {
                    boundaryVertex.IsT3dVirtual = true;
                }
            }
            backgroundSurface.IsT3dVirtual = true;
            CcGeometryBase.FinishCreatingGeometryFromBrep(trimSurface, brep);

            return trimSurface;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Return surface type.
        /// </summary>
        public override CcSurfaceType SurfaceType => CcSurfaceType.Trim;

        public override T3dFaceType T3dFaceType => T3dFaceType.Shell;

        public override bool IsQuad => false;

        public override bool IsPlanarQuad => false;

        /// <summary>
        /// The surface this trim lies on. The boundary factory never sets a trim here, because a
        /// trim input is replaced by its own background.
        /// </summary>
        public CcSurface BackgroundSurface { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Make a deep copy of T3Dface trim surface.
        /// </summary>
        /// <param name="copyHoles"></param>
        /// <returns>Returns T3Dface trim surface.</returns>
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            // An invalid trim is not copied, and null is returned.
            if (!IsValid)
            {
                return null;
            }
            return new CcTrimSurface(this, copyHoles);
        }

        /// <summary>
        /// Test if T3Dface trim surface is valid in sense of internal geometrical layout.
        /// Should be called only from <c>ValidateObject</c> method.
        /// </summary>
        /// <returns>Returns true or false.</returns>
        protected override bool GetIsValid()
        {
            // Also requires a valid background and a non-empty outer boundary.
            return IsValid && BackgroundSurface != null && BackgroundSurface.IsValid
                && SurfaceBrep.OuterBoundary != null && SurfaceBrep.OuterBoundary.Edges != null &&
                SurfaceBrep.OuterBoundary.Edges.Count > 0;
        }

        protected override void ValidateObject()
        {
            IsValid = GetIsValid();
        }

        /// <summary>
        /// A trim surface gets its brep when it is created from its background surface; that
        /// brep is the one returned.
        /// </summary>
        internal override CcBrep CreateBrep() => SurfaceBrep;

        /// <summary>
        /// V1 is checked against the background surface the trim lies on.
        /// </summary>
        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            BackgroundSurface.ValidateVectorV1(shellProperties);
        }

        /// <summary>
        /// Rebuilds this trim's brep from its cells through CcTrimHoleTool and reports true.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            CcTrimHoleTool.UpdateBrepFromCells(this);
            return true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Each transform first moves the trim through the base class and then applies the same
        /// change to the background, so the trim stays on its background.
        /// </summary>
        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);
            BackgroundSurface.Rotate(angleRadians, rotationAxis, rotationCenter);
        }

        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            base.ScaleObject(scaleCenter, scaleVector);
            BackgroundSurface.Scale(scaleCenter, scaleVector);
        }

        protected override void TranslateObject(CcVector3d translationVector)
        {
            base.TranslateObject(translationVector);
            BackgroundSurface.Translate(translationVector);
        }

        /// <summary>
        /// The same matrix is passed by ref to the base transform and then to the background.
        /// </summary>
        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            base.TransformObject(ref tMatrix);
            BackgroundSurface.Transform(ref tMatrix);
        }

        /// <summary>
        /// BackgroundSurface.Id is read without a null check, so a trim with no background throws
        /// here.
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
            return string.Format(CultureInfo.InvariantCulture, "Trim surface {0}  (BackgroundSurface={1}, BoundaryEdges=({2}))",
                Id,
                BackgroundSurface.Id,
                sb
            );
        }
        #endregion
    }
}
