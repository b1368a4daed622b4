/*
 * Builds and copies the closed set of faces that bounds a solid, with one orientation flag per
 * face kept in a parallel list. Duplicate copies the boundary in three passes: first the distinct
 * points across all faces, then the distinct curves, which are re-bound to the copied points, then
 * the faces, whose edges are swapped for the copied curves. Because each shared point and curve is
 * copied only once, faces that met along an edge in the original still share that edge in the
 * copy. Geometric comparison checks face count and surface types before the costlier pairwise face
 * matching.
 */
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;

namespace CALMENO.GeometryLibrary
{
    public sealed class CcSolidBoundary
    {
        #region Properties

        /// <summary>
        /// Parallel to FacesOrientations: the flag at index i belongs to the face at index i.
        /// </summary>
        public List<CcSurface> Faces { get; internal set; } = new List<CcSurface>();

        /// <summary>
        /// IsValid requires this list to have exactly as many entries as Faces.
        /// </summary>
        public List<bool> FacesOrientations { get; internal set; } = new List<bool>();

        #endregion Properties

        #region Constructor

        public CcSolidBoundary() { }

        #endregion Constructor

        #region CcBoundaryBase

        public bool IsValid
        {
            get
            {
                // An empty boundary is invalid even when both lists are empty; each face's own
                // validity is checked only once the counts agree.
                if (Faces.Count > 0
                    && FacesOrientations.Count > 0
                    && Faces.Count == FacesOrientations.Count)
                {
                    return Faces.All(f => f.IsValid);
                }
                return false;
            }
        }

        #endregion CcBoundaryBase

        #region Public Methods

        public CcSolidBoundary Duplicate(CcGeometryBase newFacesParent)
        {
            var result = new CcSolidBoundary();

            //Duplicate all the points
            var pointDictionary = new Dictionary<CcPoint, CcPoint>();
            // Points are gathered into a set first, so a vertex used by several faces gets exactly
            // one copy in pointDictionary.
            var allPoints = new HashSet<CcPoint>();

            foreach (var face in Faces)
            {
                var points = face.SurfaceBrep.GetAllPoints(CcBoundaryType.All);
                foreach (var point in points)
                {
                    allPoints.Add(point);
                }
            }

            foreach (var point in allPoints)
            {
                pointDictionary[point] = point.DuplicatePoint();
            }

            //Duplicate all the curves
            var curveDictionary = new Dictionary<CcSimpleCurve, CcSimpleCurve>();
            // Curves are de-duplicated the same way, so an edge shared by two faces is copied once
            // and both copied faces end up referencing that same copy.
            var allCurves = new HashSet<CcSimpleCurve>();

            foreach (var face in Faces)
            {
                var curves = face.SurfaceBrep.GetAllCurves(CcBoundaryType.All);
                foreach (var curve in curves)
                {
                    allCurves.Add(curve);
                }
            }

            foreach (var curve in allCurves)
            {
                var duplicatedCurve = curve.DuplicateCurve() as CcSimpleCurve;
                // When both end vertices have copies, the copied curve is re-bound to them, so
                // copied curves meeting at a vertex share one copied point; otherwise the curve
                // keeps whatever endpoints DuplicateCurve gave it.
                if (pointDictionary.ContainsKey(curve.VertexAtStart)
                    && pointDictionary.ContainsKey(curve.VertexAtEnd))
                {
                    var duplicatedStartVertex = pointDictionary[curve.VertexAtStart];
                    var duplicatedEndVertex = pointDictionary[curve.VertexAtEnd];

                    duplicatedCurve.ReplaceEndPoints(duplicatedStartVertex, duplicatedEndVertex, true);
                }
                curveDictionary[curve] = duplicatedCurve;
            }

            //Duplicate all the faces
            var faceDictionary = new Dictionary<CcSurface, CcSurface>();
            foreach (var face in Faces)
            {
                // Edges of the copied surface are swapped one index at a time below, keeping their
                // position in the boundary.
                var duplicatedSurface = face.DuplicateSurface(true);

                var i = 0;
                if(duplicatedSurface.HasHoleSurfaces)
                {
                    var j = 0;
                    // Hole surfaces are paired by position j, which assumes the copied hole list
                    // has the same order as face.HoleSurfaces.
                    foreach (var holeSurface in duplicatedSurface.HoleSurfaces)
                    {
                        var originalHoleSurface = face.HoleSurfaces[j];
                        i = 0;
                        // Iterates a snapshot of the edges, so replacements made inside the loop
                        // cannot disturb the enumeration.
                        foreach (var edge in originalHoleSurface.SurfaceBrep.OuterBoundary.Edges.ToArray())
                        {
                            if (curveDictionary.ContainsKey(edge))
                            {
                                var duplicatedCurve = curveDictionary[edge];
                                // The orientation comes from the copied hole's own
                                // edge-orientation list at the same index i.
                                holeSurface.ReplaceOuterBoundaryEdge(duplicatedCurve, i, holeSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);
                            }
                            i++;
                        }
                        j++;
                    }
                }

                i = 0;
                foreach (var edge in face.SurfaceBrep.OuterBoundary.Edges.ToArray())
                {
                    if (curveDictionary.ContainsKey(edge))
                    {
                        var duplicatedCurve = curveDictionary[edge];
                        // Here the orientation is read from the original face's list at index i,
                        // so each copied edge keeps its original direction flag.
                        duplicatedSurface.ReplaceOuterBoundaryEdge(duplicatedCurve, i, face.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);
                    }
                    i++;
                }
                faceDictionary[face] = duplicatedSurface;
            }
            result.Faces = faceDictionary.Values.ToList();
            foreach (var interfaceBoundarySurface in result.Faces)
            {
                // Vertices are reloaded only after every edge has been replaced, so each vertex
                // list is rebuilt from the copied curves.
                interfaceBoundarySurface.SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();
            }
            foreach (var interfaceBoundarySurface in result.Faces)
            {
                interfaceBoundarySurface.AddParent(newFacesParent);
            }
            // Flags are copied in their original order to stay aligned with the faces.
            result.FacesOrientations.AddRange(FacesOrientations.ToArray());

            return result;
        }

        public bool IsGeometricallySameAs(CcSolidBoundary other, bool ignoreOrientation)
        {
            return IsGeometricallySameAs(other, ignoreOrientation, CcSettings.CoordinateTolerance);
        }

        public bool IsGeometricallySameAs(CcSolidBoundary other, bool ignoreOrientation, double tolerance)
        {
            if (other == null)
            {
                return false;
            }

            if (Faces.Count != other.Faces.Count)
            {
                return false;
            }
            // Collects this boundary's surface types; if adding the other boundary's types grows
            // the set, the other uses a type this one lacks and the boundaries cannot match.
            var allSurfaceTypesUsedByThisAndOther = new HashSet<CcSurfaceType>(
                    Faces.Select(s => s.SurfaceType));
            var countBefore = allSurfaceTypesUsedByThisAndOther.Count;
            foreach (var surface in other.Faces)
            {
                allSurfaceTypesUsedByThisAndOther.Add(surface.SurfaceType);
            }
            if (countBefore != allSurfaceTypesUsedByThisAndOther.Count)
            {
                return false;
            }

            // Counts every matching (i, j) pair, not distinct faces: for two cubes with six faces
            // each, where each face matches exactly one face of the other, the count is 6 and
            // equals Faces.Count.
            var sameFaceCount = 0;
            for (int i = 0; i < Faces.Count; i++)
            {
                for (int j = 0; j < other.Faces.Count; j++)
                {
                    if (Faces[i].IsGeometricallySameAs(other.Faces[j], ignoreOrientation, tolerance))
                    {
                        sameFaceCount++;
                    }
                }
            }

            if (Faces.Count != sameFaceCount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Registers the given geometry as a parent of every face; RemoveParent below undoes this
        /// face by face.
        /// </summary>
        public void AddParent(CcGeometryBase solid)
        {
            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].AddParent(solid);
            }
        }

        public void RemoveParent(CcGeometryBase solid)
        {
            for (int i = 0; i < Faces.Count; i++)
            {
                Faces[i].RemoveParent(solid);
            }
        }

        #endregion Public Methods
    }
}
