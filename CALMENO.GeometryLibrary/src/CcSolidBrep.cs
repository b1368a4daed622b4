/*
 * Represents a solid as an outer face boundary plus hole boundaries, which are read live from the
 * owning solid's hole solids rather than stored here. Point, curve and surface queries walk the
 * faces of those boundaries and gather the results into sets, so vertices and edges shared between
 * faces appear once. Translate, scale, rotate and transform first run the base operation, then
 * push the change to every face only while IsModified is unset, and set it afterwards.
 * ReorderTopSurface pairs a base face with an opposite top face: it records the top face's
 * orientation relative to the base and walks the connecting side edges to list the top edges in
 * the base's vertex order.
 */
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;

namespace CALMENO.GeometryLibrary
{
    public sealed class CcSolidBrep : CcBrep
    {
        #region Properties

        public CcSolidBoundary OuterBoundary { get; internal set; } = new CcSolidBoundary();

        /// <summary>
        /// Recomputed on every read: null when there is no owner or the owner is a CcInterface3d,
        /// or when the owning solid has no hole list; otherwise a lazy projection of each hole
        /// solid's outer boundary.
        /// </summary>
        public IEnumerable<CcSolidBoundary> HoleBoundaries
        {
            get
            {
                if (Owner is null || Owner is CcInterface3d)
                {
                    return null;
                }
                if ((Owner as CcSolid).HoleSolids is null)
                {
                    return null;
                }
                return (Owner as CcSolid).HoleSolids.Select(s => s.SolidBrep.OuterBoundary);
            }
        }
        public bool HasHoleBoundaries
        {
            get
            {
                // Evaluates the HoleBoundaries getter twice, each time rebuilding the query from
                // the owner's current hole solids.
                return HoleBoundaries is not null && HoleBoundaries.Count() > 0;
            }
        }

        public CcSolidBrepType SolidBrepType { get; internal set; }

        public override bool IsValid
        {
            get
            {
                // Both an unknown brep type and an invalid outer boundary make the brep invalid;
                // having no holes counts as valid.
                return SolidBrepType > CcSolidBrepType.Unknown
                    && OuterBoundary.IsValid
                    && HoleBoundariesAreValid();
            }
        }

        public CcSolid SolidOwner
        {
            get
            {
                return Owner as CcSolid;
            }
        }

        /// <summary>
        /// One entry per outer face, in Faces order: 0 until ReorderTopSurface sets 1 or -1 for a
        /// top face; null until the first reorder.
        /// </summary>
        public List<int> ReorderedFacesOrientations { get; internal set; }

        #endregion Properties

        #region Constructors

        internal CcSolidBrep() { }

        internal CcSolidBrep(CcSolid owner)
        {
            Owner = owner;
        }

        internal CcSolidBrep(CcInterface3d owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// The outer boundary is deep-copied with newParent attached to each copied face; holes
        /// need no copying because they come from the owner.
        /// </summary>
        private CcSolidBrep(CcSolidBrep brep, CcGeometryBase newParent) : base(brep, newParent)
        {
            OuterBoundary = brep.OuterBoundary.Duplicate(newParent);
            SolidBrepType = brep.SolidBrepType;
        }

        #endregion Constructors

        #region Public Methods

        public override CcBrep Duplicate(CcGeometryBase newParent)
        {
            return new CcSolidBrep(this, newParent);
        }

        public override void CopyPropertiesTo(CcBrep brep)
        {
            base.CopyPropertiesTo(brep);
        }

        /// <summary>
        /// Returns null for None rather than an empty set; the set removes points shared between
        /// faces.
        /// </summary>
        public HashSet<CcPoint> GetAllPoints(CcBoundaryType type = CcBoundaryType.All)
        {
            if (type == CcBoundaryType.None)
            {
                return null;
            }

            var points = new HashSet<CcPoint>();
            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    // The caller's flag is passed on to each outer face, whereas hole-solid faces
                    // below are always asked for All their points.
                    foreach (var point in face.SurfaceBrep.GetAllPoints(type))
                    {
                        points.Add(point);
                    }
                }
            }

            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleBoundaries)
            {
                foreach (var holeBoundary in HoleBoundaries)
                {
                    foreach (var face in holeBoundary.Faces)
                    {
                        foreach (var point in face.SurfaceBrep.GetAllPoints(CcBoundaryType.All))
                        {
                            points.Add(point);
                        }
                    }
                }
            }
            return points;
        }

        public HashSet<CcSimpleCurve> GetAllCurves(CcBoundaryType type = CcBoundaryType.All)
        {
            if (type == CcBoundaryType.None)
            {
                return null;
            }

            var curves = new HashSet<CcSimpleCurve>();
            // Follows the same pattern as GetAllPoints: outer faces receive the caller's flag, and
            // hole-solid faces are always queried with All.
            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    foreach (var curve in face.SurfaceBrep.GetAllCurves(type))
                    {
                        curves.Add(curve);
                    }
                }

            }
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleBoundaries)
            {
                foreach (var holeBoundary in HoleBoundaries)
                {
                    foreach (var face in holeBoundary.Faces)
                    {
                        foreach (var curve in face.SurfaceBrep.GetAllCurves(CcBoundaryType.All))
                        {
                            curves.Add(curve);
                        }
                    }
                }
            }
            return curves;
        }
        public IEnumerable<CcSurface> GetAllSurfacesExceptConnectedToHoles()
        {
            // Keeps outer faces that are not holes and have no outer edge whose first hole-surface
            // parent exists; every parent of such an edge is treated as a CcSurface.
            return OuterBoundary.Faces.Where(s => !s.IsHoleSurface
                && !s.SurfaceBrep.OuterBoundary.Edges.Any(e => e.Parents.FirstOrDefault(p => (p as CcSurface).IsHoleSurface) != null));
        }
        public HashSet<CcSurface> GetAllSurfaces(CcBoundaryType type = CcBoundaryType.All)
        {
            if (type == CcBoundaryType.None)
            {
                return null;
            }

            var surfaces = new HashSet<CcSurface>();
            // Faces of hole solids are added first, then every outer face along with its own hole
            // surfaces.
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleBoundaries)
            {
                foreach (var holeBoundary in HoleBoundaries)
                {
                    foreach (var face in holeBoundary.Faces)
                    {
                        surfaces.Add(face);
                    }
                }
            }
            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    if (face.HasHoleSurfaces)
                    {
                        foreach (var hole in face.HoleSurfaces)
                        {
                            surfaces.Add(hole);
                        }
                    }
                    surfaces.Add(face);
                }

            }
            return surfaces;
        }

        #endregion Public Methods

        #region CcBrep Methods Override

        private bool HoleBoundariesAreValid()
        {
            if (!HasHoleBoundaries)
            {
                return true;
            }
            foreach (var holeBoundary in HoleBoundaries)
            {
                if (!holeBoundary.IsValid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parent links are managed only for solid-owned breps; a brep owned by an interface leaves
        /// its faces untouched.
        /// </summary>
        internal override void AddParent(CcGeometryBase parentSolidId)
        {
            if (Owner is CcSolid)
            {
                OuterBoundary.AddParent(parentSolidId);
            }
        }

        internal override void RemoveParent(CcGeometryBase parentSolidId)
        {
            if (Owner is CcSolid)
            {
                OuterBoundary.RemoveParent(parentSolidId);
            }
        }

        /// <summary>
        /// If the base step fails, nothing is moved. IsModified acts as a guard: once set, later
        /// calls skip the faces and still return true.
        /// </summary>
        internal override bool TranslateObject(CcVector3d translationVector)
        {
            if (!base.TranslateObject(translationVector))
            {
                return false;
            }
            if (!IsModified)
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    face.Translate(translationVector);
                }

                if (HasHoleBoundaries)
                {
                    foreach (var holeBoundary in HoleBoundaries)
                    {
                        foreach (var face in holeBoundary.Faces)
                        {
                            face.Translate(translationVector);
                        }
                    }
                }
                IsModified = true;
            }
            return true;
        }

        /// <summary>
        /// Follows the same guard as TranslateObject: a failed base step stops the change, and an
        /// already-modified brep skips its faces.
        /// </summary>
        internal override bool ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (!base.ScaleObject(scaleCenter, scaleVector))
            {
                return false;
            }
            if (!IsModified)
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    face.Scale(scaleCenter, scaleVector);
                }

                if (HasHoleBoundaries)
                {
                    foreach (var holeBoundary in HoleBoundaries)
                    {
                        foreach (var face in holeBoundary.Faces)
                        {
                            face.Scale(scaleCenter, scaleVector);
                        }
                    }
                }
                IsModified = true;
            }
            return true;
        }

        /// <summary>
        /// Follows the same guard pattern, applying the rotation to outer faces and to hole-solid
        /// faces.
        /// </summary>
        internal override bool RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (!base.RotateObject(angleRadians, rotationAxis, rotationCenter))
            {
                return false;
            }
            if (!IsModified)
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    face.Rotate(angleRadians, rotationAxis, rotationCenter);
                }
                if (HasHoleBoundaries)
                {
                    foreach (var holeBoundary in HoleBoundaries)
                    {
                        foreach (var face in holeBoundary.Faces)
                        {
                            face.Rotate(angleRadians, rotationAxis, rotationCenter);
                        }
                    }
                }
                IsModified = true;
            }
            return true;

        }

        /// <summary>
        /// Follows the same guard pattern; the matrix is passed by reference on to every face.
        /// </summary>
        internal override bool TransformObject(ref CcTMatrix tMatrix)
        {
            if (!base.TransformObject(ref tMatrix))
            {
                return false;
            }
            if (!IsModified)
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    face.Transform(ref tMatrix);
                }
                if (HasHoleBoundaries)
                {
                    foreach (var holeBoundary in HoleBoundaries)
                    {
                        foreach (var face in holeBoundary.Faces)
                        {
                            face.Transform(ref tMatrix);
                        }
                    }
                }
                IsModified = true;
            }
            return true;
        }

        /// <summary>
        /// Marks the face breps of the outer boundary and of every hole boundary as resolved, not
        /// only this brep.
        /// </summary>
        public override void SetResolved()
        {
            base.SetResolved();
            foreach (var face in OuterBoundary.Faces)
            {
                face.Brep.SetResolved();
            }
            if(HasHoleBoundaries)
            {
                foreach (var holeBoundary in HoleBoundaries)
                {
                    foreach (var face in holeBoundary.Faces)
                    {
                        face.Brep.SetResolved();
                    }
                }
            }
        }

        #endregion CcBrep Methods Override

        #region Solid's Reorder Of Faces

        private void CreateReorderedFacesOrientations()
        {
            var count = OuterBoundary.Faces.Count;
            // Filled with zeros so that index positions match OuterBoundary.Faces before any entry
            // is set.
            ReorderedFacesOrientations = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                ReorderedFacesOrientations.Add(0);
            }
        }

        private void DeleteReorderedFacesOrientations()
        {
            ReorderedFacesOrientations = null;
        }

        /// <summary>
        /// Expects both surfaces to be faces of OuterBoundary; their indexes are used to read the
        /// orientation flags and to write ReorderedFacesOrientations.
        /// </summary>
        public void ReorderTopSurface(CcSurface baseSurface, CcSurface topSurface)
        {
            if (ReorderedFacesOrientations == null)
            {
                CreateReorderedFacesOrientations();
            }

            // A base face that already carries a reorder stops the method, but only after the
            // orientation list has been created.
            if (baseSurface.SurfaceBrep.Reorder != null)
            {
                return;
            }

            // Any earlier reorder on the top face is replaced by a fresh one.
            topSurface.SurfaceBrep.Reorder = new CcSurfaceReorder();
            var indexOfBaseSurface = OuterBoundary.Faces.IndexOf(baseSurface);
            var indexOfTopSurface = OuterBoundary.Faces.IndexOf(topSurface);


            List<CcPoint> topVertices = new List<CcPoint>();

            // Vertices are only gathered when the base face has no reorder of its own; otherwise
            // the method has already returned above without changing the top face.
            if (baseSurface.SurfaceBrep.Reorder == null)
            {
                // The stored value always ends up as the top face's own flag mapped to 1 or -1:
                // for base true and top false, the normal is negated and -1 is stored; for both
                // false, the normal is kept and -1 is stored.
                var baseOrientation = OuterBoundary.FacesOrientations[indexOfBaseSurface];
                var topOrientation = OuterBoundary.FacesOrientations[indexOfTopSurface];
                if (baseOrientation == topOrientation)
                {
                    topSurface.SurfaceBrep.Reorder.NormalAtCentroid = topSurface.SurfaceBrep.NormalAtCentroid;
                    ReorderedFacesOrientations[indexOfTopSurface] = baseOrientation ? 1 : -1;
                }
                else
                {
                    topSurface.SurfaceBrep.Reorder.NormalAtCentroid = -topSurface.SurfaceBrep.NormalAtCentroid;
                    ReorderedFacesOrientations[indexOfTopSurface] = baseOrientation ? -1 : 1;
                }

                var basePolyVertices = baseSurface.SurfaceBrep.OuterBoundary.Vertices;
                // Only outer-boundary curves are searched, since side edges linking the base face
                // to the top face belong to the other outer faces.
                var solidCurves = GetAllCurves(CcBoundaryType.OuterBoundary);

                foreach (var vertex in basePolyVertices)
                {
                    foreach (var curve in solidCurves)
                    {
                        // A curve on neither face that touches a base vertex is a side edge; its
                        // far end is taken as the matching top vertex, in base vertex order.
                        if (!baseSurface.SurfaceBrep.OuterBoundary.Edges.Contains(curve)
                            && !topSurface.SurfaceBrep.OuterBoundary.Edges.Contains(curve))
                        {
                            if (curve.VertexAtStart == vertex || curve.VertexAtEnd == vertex)
                            {
                                if (curve.VertexAtStart == vertex)
                                {
                                    topVertices.Add(curve.VertexAtEnd);
                                }
                                else
                                {
                                    topVertices.Add(curve.VertexAtStart);
                                }
                            }
                        }
                    }
                }
            }

            // Closes the loop by repeating the first top vertex; at least one side edge must have
            // been found, or topVertices[0] cannot be read.
            topVertices.Add(topVertices[0]);

            // For a triangular prism with base A, B, C and top vertices A', B', C', the loop
            // checks A'→B', B'→C' and C'→A', recording each top edge index with true if it runs
            // forward and false if it runs reversed.
            for (int i = 1; i < topVertices.Count; i++)
            {
                var curve = topSurface.SurfaceBrep.OuterBoundary.Edges.Where(e => e.VertexAtStart == (topVertices[i - 1])
                    && e.VertexAtEnd == topVertices[i]).FirstOrDefault();
                if (curve != null)
                {
                    var indexOfCurve = topSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(curve);
                    topSurface.SurfaceBrep.Reorder.ReorderedCurves.Add(indexOfCurve, true);
                }
                else
                {
                    curve = topSurface.SurfaceBrep.OuterBoundary.Edges.Where(e => e.VertexAtEnd == topVertices[i - 1]
                     && e.VertexAtStart == topVertices[i]).FirstOrDefault();
                    if (curve != null)
                    {
                        var indexOfCurve = topSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(curve);
                        topSurface.SurfaceBrep.Reorder.ReorderedCurves.Add(indexOfCurve, false);
                    }
                }
            }
        }

        #endregion Solid's Reorder Of Faces
    }
}
