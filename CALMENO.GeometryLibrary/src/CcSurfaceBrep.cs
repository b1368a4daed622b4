using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Boundary representation of a surface: one outer boundary, plus holes that are read from the
    /// hole surfaces of the owning CcSurface. A brep owned by a CcInterface2d never has holes.
    /// </summary>
    public sealed class CcSurfaceBrep : CcBrep
    {
        #region [Constructor]
        internal CcSurfaceBrep() { }

        /// <summary>
        /// Initialising the brep with the new owner.
        /// This is used by the duplication method.
        /// </summary>
        internal CcSurfaceBrep(CcSurface owner)
        {
            Owner = owner;
        }

        internal CcSurfaceBrep(CcInterface2d owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Initialising a new boundary with the parameter of the new boundary.
        /// This is used by the duplication method.
        /// </summary>
        private CcSurfaceBrep(CcSurfaceBrep brep, CcGeometryBase newParent) :
            base(brep, newParent)
        {
            // The outer boundary is duplicated under the new parent, so the copy shares no
            // boundary with the source. Area and NormalAtCentroid are not copied here;
            // CopyPropertiesTo carries them over.
            OuterBoundary = brep.OuterBoundary.Duplicate(newParent);
            SurfaceBrepType = brep.SurfaceBrepType;
        }
        #endregion

        #region [Properties] 

        /// <summary>
        /// The surface type (planar, conical etc.)
        /// </summary>
        public CcSurfaceType SurfaceType
        {
            get
            {
                // Throws a NullReferenceException when the owner is not a CcSurface, for example
                // when it is a CcInterface2d or null.
                return (Owner as CcSurface).SurfaceType;
            }
        }

        /// <summary>
        /// The surface boundary as outer boundary.
        /// There can also be a holes boundary if <see cref="HasHoleBoundaries"/>
        /// is true.
        /// </summary>
        public CcSurfaceBoundary OuterBoundary { get; internal set; } = new CcSurfaceBoundary();

        /// <summary>
        /// The area of this surface. NaN if not calculated.
        /// </summary>
        public double Area { get; internal set; } = double.NaN;

        /// <summary>
        /// The normal vector at the centroid of this surface.
        /// </summary>
        public CcVector3d NormalAtCentroid { get; internal set; } = CcVector3d.Unset;

        /// <summary>
        /// (optionally) the curves of the surfaces
        /// which defines the inner holes.
        /// </summary>
        public IEnumerable<CcSurfaceBoundary> HoleBoundaries
        {
            get
            {
                // Holes belong to the owning surface's HoleSurfaces, so without a CcSurface owner
                // there is nothing to return. Null is returned rather than an empty sequence, so
                // callers must check for null.
                if (Owner == null || Owner is CcInterface2d)
                {
                    return null;
                }
                if ((Owner as CcSurface).HoleSurfaces == null)
                {
                    return null;
                }
                // The query is lazy and is evaluated again on every enumeration. Each hole
                // boundary is the outer boundary of a hole surface's own brep.
                return (Owner as CcSurface).HoleSurfaces.Select(s => s.SurfaceBrep.OuterBoundary);
            }
        }

        /// <summary>
        /// Indicates if there are hole boundaries
        /// which define the inner holes.
        /// </summary>
        public bool HasHoleBoundaries
        {
            get
            {
                // HoleBoundaries is evaluated twice here, and Count() walks the whole sequence.
                return HoleBoundaries != null &&
                    HoleBoundaries.Count() > 0;
            }
        }

        /// <summary>
        /// Get all boundaries in one enumerable.
        /// </summary>
        public IEnumerable<CcSurfaceBoundary> AllBoundaries
        {
            get
            {
                // The outer boundary always comes first, and the hole boundaries follow in
                // HoleSurfaces order.
                yield return OuterBoundary;
                if (this.HasHoleBoundaries)
                {
                    foreach (var b in this.HoleBoundaries)
                    {
                        yield return b;
                    }
                }

            }
        }

        /// <summary>
        /// The type of the flat brepsurface.
        /// Is ’None‘ if this is not a flat shape.
        /// </summary>
        public CcSurfaceBrepType SurfaceBrepType { get; internal set; } =
            CcSurfaceBrepType.Unknown;

        /// <summary>
        /// If this surface is valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // A brep whose type is still None is never valid, whatever its boundaries hold.
                // Hole boundaries count only when present; a surface with no holes passes that
                // part of the check.
                return
                SurfaceBrepType > CcSurfaceBrepType.Unknown &&
                OuterBoundary.IsValid &&
                    HoleBoundariesAreValid();
            }
        }

        /// <summary>
        /// This is the reorder surface from a BIM or CAD application. This
        /// value must be existing, when this surface was created by such an application.
        /// If not, this value is null.
        /// </summary>
        public CcSurfaceReorder Reorder { get; internal set; } = null;
        #endregion

        #region [Methods]
        public override CcBrep Duplicate(CcGeometryBase newParent)
        {
            return new CcSurfaceBrep(this, newParent);
        }

        public override void CopyPropertiesTo(CcBrep brep)
        {
            base.CopyPropertiesTo(brep);
            // Area and normal are copied only when the target is also a surface brep; other brep
            // kinds get just the base properties.
            if (brep is CcSurfaceBrep)
            {
                (brep as CcSurfaceBrep).Area = this.Area;
                (brep as CcSurfaceBrep).NormalAtCentroid = this.NormalAtCentroid;
            }
        }


        /// <summary>
        /// Get all points of this surface brep.
        /// Returns null if the boundary type is None.
        /// </summary>
        public HashSet<CcPoint>
            GetAllPoints(CcBoundaryType type = CcBoundaryType.All)
        {
            // None means no boundary was selected. The method returns null rather than an empty
            // set, which lets callers tell "nothing asked" apart from "nothing found".
            if (type == CcBoundaryType.None)
            {
                return null;
            }

            HashSet<CcPoint> result = new HashSet<CcPoint>();

            // The type is a flag set, so OuterBoundary | Holes collects both. A vertex shared
            // between boundaries is stored once, under whatever equality CcPoint defines.
            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var p in this.OuterBoundary.Vertices)
                {
                    result.Add(p);
                }
            }

            if (type.HasFlag(CcBoundaryType.Holes) && this.HasHoleBoundaries)
            {
                foreach (var b in this.HoleBoundaries)
                {
                    foreach (var p in b.Vertices)
                    {
                        result.Add(p);
                    }
                }
            }

            return result;
        }

        public HashSet<CcSimpleCurve> GetAllCurves(CcBoundaryType type = CcBoundaryType.All)
        {
            // Same convention as GetAllPoints: None gives null, and every other value gives a set
            // that may be empty.
            if (type == CcBoundaryType.None)
            {
                return null;
            }

            HashSet<CcSimpleCurve> result = new HashSet<CcSimpleCurve>();

            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var p in this.OuterBoundary.Edges)
                {
                    result.Add(p);
                }
            }

            if (type.HasFlag(CcBoundaryType.Holes) && this.HasHoleBoundaries)
            {
                foreach (var b in this.HoleBoundaries)
                {
                    foreach (var p in b.Edges)
                    {
                        result.Add(p);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Triangulate this surface and calculate the area meanwhile.
        /// This method sets the area property in this surface.
        /// This method is NOT used while reading in process.
        /// </summary>
        public void CalculateAreaFromMesh()
        {
            // If the mesher returns null, Area keeps its previous value, which may still be NaN.
            CcSurfaceMesh mesh = CcSurfaceMeshCreator.CreateSurfaceMesh(this,
                 SmoothingQuality.Finest, CcSurfaceMeshLevel.Triangles);

            if (mesh != null)
            {
                this.Area = mesh.Area;
            }
        }

        /// <summary>
        /// Triangulates this surface to calculate its bounding box.
        /// This method is NOT used while reading in process.
        /// </summary>
        public void CalculateBBFromMesh()
        {
            CcSurfaceMesh mesh = CcSurfaceMeshCreator.CreateSurfaceMesh(this,
                 SmoothingQuality.Finest, CcSurfaceMeshLevel.Triangles);

            if (mesh != null)
            {
                // The BVH root box already encloses all triangles, so it is used when present.
                // Without a BVH the box is built from the raw mesh vertices.
                if (mesh.Bvh != null)
                {
                    this.BoundingBox = mesh.Bvh.Root.Box;
                }
                else
                {
                    this.BoundingBox = new CcBoundingBox(mesh.TriasVertices);
                }
            }
        }

        /// <summary>
        /// Triangulate this surface and calculate the area
        /// and boundingbox meanwhile.
        /// This method sets the area and the boundingbox property in this surface.
        /// This method is NOT used while reading in process.
        /// </summary>
        public void CalculateAreaAndBBFromMesh()
        {
            // Meshes once and fills both Area and BoundingBox. That costs half as much as calling
            // CalculateAreaFromMesh and CalculateBBFromMesh one after the other.
            CcSurfaceMesh mesh = CcSurfaceMeshCreator.CreateSurfaceMesh(this,
                 SmoothingQuality.Finest, CcSurfaceMeshLevel.Triangles);

            if (mesh != null)
            {
                this.Area = mesh.Area;

                if (mesh.Bvh != null)
                {
                    this.BoundingBox = mesh.Bvh.Root.Box;
                }
                else
                {
                    this.BoundingBox = new CcBoundingBox(mesh.TriasVertices);
                }
            }
        }

        private bool HoleBoundariesAreValid()
        {
            // A surface without holes has valid holes by definition, so only the outer boundary
            // decides validity.
            if (!this.HasHoleBoundaries)
            {
                return true;
            }
            foreach (var b in this.HoleBoundaries)
            {
                if (!b.IsValid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True if the vertices geometries of the two boundaries of this surface structure
        /// are equal, false if not.
        /// This method can be used to check if two surfaces completely can
        /// be result by extruding this object.
        /// </summary>
        public bool CanT3dExtrude(CcSurfaceBrep other)
        {
            if (other == null || !this.IsValid || !other.IsValid)
            {
                return false;
            }

            // Both structures must either have hole boundaries or not
            if (this.HasHoleBoundaries != other.HasHoleBoundaries)
            {
                return false;
            }

            int holeCountThis = this.HoleBoundaries == null ? 0 : this.HoleBoundaries.Count();

            // The amount of boundaries inside must be the same
            int holeCountOther = other.HoleBoundaries == null ? 0 : other.HoleBoundaries.Count();
            if (holeCountThis != holeCountOther)
            {
                return false;
            }

            // Check the outer boundaries of both structures
            if (!this.OuterBoundary.CanT3dExtrude(other.OuterBoundary))
            {
                return false;
            }

            // Check the inner boundaries with the amount of boundaries inside
            if (holeCountThis > 0)
            {
                int hitCount = 0;

                // Every pair of holes is tested, so one hole can match several holes of the other
                // surface. The rule is that the number of matches must equal the hole count. For
                // example, with 2 holes each, A1 matching both B1 and B2 while A2 matches neither
                // still gives hitCount = 2. ElementAt on the lazy sequence re-enumerates it, so
                // the loop is quadratic or worse in the hole count.
                for (int i = 0; i < this.HoleBoundaries.Count(); i++)
                {
                    for (int j = 0; j < other.HoleBoundaries.Count(); j++)
                    {
                        if (this.HoleBoundaries.ElementAt(i).CanT3dExtrude(other.HoleBoundaries.ElementAt(j)))
                        {
                            hitCount++;
                        }
                    }
                }

                if (holeCountThis != hitCount)
                {
                    return false;
                }
            }

            return true;
        }


        internal override void AddParent(CcGeometryBase parent)
        {
            // Parents are passed to the boundary only for CcSurface owners. Hole boundaries are
            // not touched here; they belong to their own hole surfaces.
            if (this.Owner is CcSurface)
            {
                this.OuterBoundary.AddParent(parent);
            }
        }

        internal override void RemoveParent(CcGeometryBase parent)
        {
            if (this.Owner is CcSurface)
            {
                this.OuterBoundary.RemoveParent(parent);
            }
        }

        internal override bool TranslateObject(CcVector3d translationVector)
        {
            if (!base.TranslateObject(translationVector))
            {
                return false;
            }

            // IsModified guards against moving the same edges twice within one transformation
            // pass. The flag is set only after the edges have moved, and it is expected to be
            // reset elsewhere.
            if (!IsModified)
            {
                foreach (var edge in this.OuterBoundary.Edges)
                {
                    edge.Translate(translationVector);
                }

                this.IsModified = true;
            }

            return true;
        }

        internal override bool ScaleObject(CcPoint3d scaleCenter,
            CcVector3d scaleVector)
        {
            if (!base.ScaleObject(scaleCenter, scaleVector))
            {
                return false;
            }

            if (!IsModified)
            {
                // Only the outer edges are scaled; holes are transformed through their own
                // surfaces.
                foreach (var edge in this.OuterBoundary.Edges)
                {
                    edge.Scale(scaleCenter, scaleVector);
                }

                // Area is recomputed from a mesh only for non-planar surfaces, and only when
                // NoArea fast mode is off. For planar surfaces Area is left unchanged here.
                if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoArea))
                {
                    if (!this.Plane.IsValid)
                    {
                        // Simple algorithm does not work, because maybe this is not planar.
                        // we use mesh for updating the size...
                        this.CalculateAreaFromMesh();
                    }
                }

                this.IsModified = true;
            }

            return true;
        }

        internal override bool RotateObject(double angleRadians,
            CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (!base.RotateObject(angleRadians, rotationAxis, rotationCenter))
            {
                return false;
            }

            if (!IsModified)
            {
                foreach (var edge in this.OuterBoundary.Edges)
                {
                    edge.Rotate(angleRadians, rotationAxis, rotationCenter);
                }

                // The normal is rotated with the geometry so it stays consistent. It is a value
                // copy, which is why it is written back afterwards.
                CcVector3d n = this.NormalAtCentroid;
                n.Rotate(angleRadians, rotationAxis);
                this.NormalAtCentroid = n;

                this.IsModified = true;
            }


            return true;
        }

        internal override bool TransformObject(ref CcTMatrix tMatrix)
        {
            if (!base.TransformObject(ref tMatrix))
            {
                return false;
            }

            if (!IsModified)
            {
                foreach (var edge in this.OuterBoundary.Edges)
                {
                    edge.Transform(ref tMatrix);
                }

                // The normal is transformed by the full matrix, so under non-uniform scaling it
                // may no longer be unit length or perpendicular to the surface.
                CcVector3d n = this.NormalAtCentroid;
                n.Transform(ref tMatrix);
                this.NormalAtCentroid = n;

                this.IsModified = true;
            }


            return true;
        }

        public void DeleteReorder()
        {
            Reorder = null;
        }

        public override void SetResolved()
        {
            base.SetResolved();

            // The brep of every outer edge is marked resolved as well.
            foreach (var edge in this.OuterBoundary.Edges)
            {
                edge.Brep.SetResolved();
            }
        }
        #endregion
    }
}
