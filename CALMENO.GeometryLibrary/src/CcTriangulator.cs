/*
 * Splits a planar polygon into triangles given as vertex-index triples, and can regroup those
 * triangles into convex pieces. The constructor builds a circular prev/next ring over the
 * polygon's points and leaves the last stored point out of it. GetTriangles fans from vertex 0
 * when no angle exceeds π; otherwise it clips ears, shrinking the ring as each ear is removed, and
 * it caches the result. GetConvexParts triangulates first if needed, then greedily merges
 * triangles that share an edge while the union stays convex, and returns closed index rings.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Triangulation class to decompose convex and non-convex polygons into a set of triangles.
    /// </summary>
    public sealed class CcTriangulator
    {
        #region Fields

        /// <summary>
        /// These are the states stored per vertex in _ears: cTrue is an ear, cFalse is not
        /// currently an ear, and cUnset is already clipped. cUnset also equals the -1 that
        /// List.FindIndex returns when nothing matches, which the loops test against.
        /// </summary>
        const int cTrue  = 1;
        const int cFalse = 0;
        const int cUnset = -1;

        readonly CcPolygon _polygon;
        readonly CcPoint3d[] _polygonPoints;
        /// <summary>
        /// Number of ring vertices, which is the polygon's stored point count less one, so point
        /// Count-1 never becomes a vertex.
        /// </summary>
        int _verticesCount;
        List<int> _ears;
        /// <summary>
        /// Maps each vertex index to its current neighbours in the shrinking ring; a null entry
        /// marks a clipped vertex.
        /// </summary>
        Dictionary<int, Neighbours> _polygonIndices;
        /// <summary>
        /// Cached result, which stays null until GetTriangles first runs.
        /// </summary>
        List<int[]> _triangles;
        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the triangulation class, to triangulate a convex or non-convex polygon.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        public CcTriangulator(CcPolygon polygon)
        {
            _polygon = polygon;
            // An invalid polygon leaves the points and the ring unset and _verticesCount at 0.
            if (!_polygon.IsValid) return;

            _polygonPoints = polygon.ToArray();

            _verticesCount = _polygon.Count - 1;
            _polygonIndices = new Dictionary<int, Neighbours>(_verticesCount);

            // Links each vertex to its neighbours circularly; with 4 vertices, vertex 0 gets (3,
            // 1) and vertex 3 gets (2, 0).
            for (int i = 0; i < _verticesCount; i++)
            {
                int prevIdx, nextIdx;
                if (i == 0)
                {
                    prevIdx = _verticesCount - 1;
                    nextIdx = i + 1;
                }
                else if (i == _verticesCount - 1)
                {
                    prevIdx = i - 1;
                    nextIdx = 0;
                }
                else
                {
                    prevIdx = i - 1;
                    nextIdx = i + 1;
                }

                _polygonIndices.Add(i, new Neighbours(prevIdx, nextIdx));
            }
        }
        /// <summary>
        /// Initializes a new instance of the triangulation class, to triangulate a convex or non-convex polyline.
        /// </summary>
        /// <param name="polyline">The polyline.</param>
        public CcTriangulator(CcPolyline polyline) : this(new CcPolygon(polyline, false)) { }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Polygon normal vector.
        /// </summary>
        public CcVector3d Normal => _polygon.Plane.Normal;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Triangles are computed once and cached. The cache matters because ear clipping nulls
        /// ring entries and rewrites neighbours, so the ring cannot be triangulated a second time.
        /// </summary>
        public List<int[]> GetTriangles()
        {
            if(_triangles == null)
            {
                if (IsConvex())
                    TriangulateConvex();
                else
                    TriangulateEarClipping();
            }

            return _triangles;
        }
        /// <summary>
        /// Grows one convex piece at a time. It seeds each piece with the first unused triangle,
        /// then keeps adding a triangle that shares two vertices with the last one added, as long
        /// as the merged vertex set stays convex. For a square split into (0,1,2) and (0,2,3), the
        /// result is one piece: 0,1,2,3,0.
        /// </summary>
        public List<List<int>> GetConvexParts()
        {
            if (_triangles == null)
                GetTriangles();

            // availables[i] holds i while triangle i is unused, and cUnset once it belongs to a
            // piece.
            var availables = new List<int>(_triangles.Count);
            for (int i = 0; i < _triangles.Count; i++)
                availables.Add(i);

            var polygons = new List<List<int>>();

            var indices = new List<int>();
            // prevIndices keeps the last convex vertex set so that a rejected merge can be rolled
            // back; queue lists the triangles already rejected for the current piece.
            var prevIndices = new List<int>();
            var queue = new List<int>();

            int availableIdx = 0, matchedIdx;
            // FindIndex gives the first unused triangle, or -1 (cUnset) once all triangles are
            // used, which ends the loop.
            while ((matchedIdx = availables.FindIndex(i => i != cUnset)) != cUnset)
            {
                availableIdx = matchedIdx;
                indices.AddRange(_triangles[availableIdx]);
                prevIndices.AddRange(_triangles[availableIdx]);
                for (int t = 0; t < availables.Count; t++)
                {
                    if(availables[t] != cUnset && t != availableIdx && !queue.Contains(t))
                    {
                        // Counts how many corners of triangle t coincide with corners of the
                        // current triangle; exactly two means they share an edge.
                        var match = 0;
                        if (_triangles[t][0] == _triangles[availableIdx][0] || _triangles[t][0] == _triangles[availableIdx][1] || _triangles[t][0] == _triangles[availableIdx][2]) match++;
                        if (_triangles[t][1] == _triangles[availableIdx][0] || _triangles[t][1] == _triangles[availableIdx][1] || _triangles[t][1] == _triangles[availableIdx][2]) match++;
                        if (_triangles[t][2] == _triangles[availableIdx][0] || _triangles[t][2] == _triangles[availableIdx][1] || _triangles[t][2] == _triangles[availableIdx][2]) match++;
                        
                        if (match == 2)
                        {
                            indices.AddRange(_triangles[t]);
                            // Duplicates from the shared edge are dropped and the set is sorted by
                            // vertex index, and IsConvex(List<int>) then walks that order as the
                            // ring.
                            indices = indices.Distinct().ToList();
                            indices.Sort();
                            if (IsConvex(indices))
                            {
                                // Accepted: the current triangle is marked used, and t becomes the
                                // triangle that later candidates must share an edge with.
                                prevIndices = new List<int>(indices);
                                availables[availableIdx] = cUnset;
                                availableIdx = t;
                            }
                            else
                            {
                                // Rejected: the set rolls back to the last convex one, and t is
                                // not tried again for this piece.
                                indices = new List<int>(prevIndices);
                                queue.Add(t);
                            }

                            // Setting t to cFalse (0) and continuing restarts the scan at index 1.
                            // Skipping index 0 loses nothing, because triangle 0 seeds the first
                            // piece and is either the current triangle or already used.
                            t = cFalse;
                            continue;
                        }
                    }
                }

                // The merge step only marks the triangle it moves away from, so the last triangle
                // added is marked used here. The first index is then appended to close the ring.
                availables[availableIdx] = cUnset;
                prevIndices.Add(prevIndices.First());
                polygons.Add(new List<int>(prevIndices));
                
                queue.Clear();
                indices.Clear();
                prevIndices.Clear();
            }

            return polygons;
        }

        #endregion Methods

        #region Support Methods

        /// <summary>
        /// Fans from vertex 0 to give n-2 triangles; with 5 vertices these are (0,1,2), (0,2,3) and
        /// (0,3,4). GetTriangles calls this only when no angle is reflex.
        /// </summary>
        void TriangulateConvex()
        {
            if (_verticesCount == 3)
            {
                var tri = new int[] { 0, 1, 2 };
                _triangles = new List<int[]>() { tri };
                return;
            }

            _triangles = new List<int[]>(_verticesCount - 2);

            //Fan from the first point
            for (int i = 2; i < _verticesCount; i++)
            {
                _triangles.Add(new int[] { 0, i - 1, i, });
            }
        }
        void TriangulateEarClipping()
        {
            //Find ears
            _ears = new List<int>(_verticesCount);
            // Only the intersection half of IsEar runs here, because the stored angle stands in
            // for its angle check.
            for (int i = 0; i < _verticesCount; i++)
            {
                if (_polygon.Angles[i] < Math.PI - CcSettings.ZeroTolerance) //to speed-up the process, only checks angles between [0.0, π - tolerance] range
                {
                    if (IsEar(i, false))
                        _ears.Add(cTrue);
                    else
                        _ears.Add(cFalse);
                }
                else
                    _ears.Add(cFalse);
            }

            //Clip till a final triangle remains
            _triangles = new List<int[]>();

            int earIndex;
            // Each pass clips the first vertex marked as an ear. The loop stops when no vertex is
            // marked or when three vertices remain.
            while ((earIndex = _ears.FindIndex(e => e == cTrue)) != cUnset)
            {
                // The remaining vertices are counted before clipping, so the last three ring
                // vertices become the final triangle instead of being clipped as an ear.
                var unsetVertices = _polygonIndices.Where(k => k.Value != null); //vertices that don't have neighbours have been clipped
                if (unsetVertices.Count() == 3)
                {
                    //If three vertices remain, that's the last triangle
                    var tri = new List<int>(3);
                    foreach (var item in unsetVertices)
                        tri.Add(item.Key);

                    _triangles.Add(tri.ToArray());
                    break;
                }

                ClipEar(earIndex);
            }
        }

        /// <summary>
        /// Runs one of two tests, chosen by verifyAngle: the angle test alone or the containment
        /// test alone, so ClipEar calls it twice. Both tests read the vertex's current ring
        /// neighbours, so they reflect earlier clips.
        /// </summary>
        bool IsEar(int currIdx, bool verifyAngle)
        {
            int prevIdx = _polygonIndices[currIdx].Prev;
            int nextIdx = _polygonIndices[currIdx].Next;
            
            //if current angle is 180° it is not an ear
            if (verifyAngle) 
            {
                // Measures the angle from next-curr to prev-curr in the polygon's plane; π or
                // more, within tolerance, also rejects reflex corners.
                if (CcVector3d.Angle(_polygonPoints[nextIdx] - _polygonPoints[currIdx],
                                     _polygonPoints[prevIdx] - _polygonPoints[currIdx], _polygon.Plane, true) >= Math.PI - CcSettings.ZeroTolerance)
                    return false;
            }
            //evaluates if an ear has a self intersection
            else 
            {
                var tri = new CcPolygon(false, _polygonPoints[prevIdx], _polygonPoints[currIdx], _polygonPoints[nextIdx]);

                // A vertex inside the ear triangle cannot be farther from curr than the longer ear
                // side. The square of that length therefore filters out vertices before the
                // costlier line test.
                var maxSqrLength = Math.Max((_polygonPoints[prevIdx] - _polygonPoints[currIdx]).SquareLength,
                                            (_polygonPoints[nextIdx] - _polygonPoints[currIdx]).SquareLength);

                //evaluate intersections with other sides
                for (int i = 0; i < _verticesCount; i++)
                {
                    // Matching is by position, so any vertex that sits on one of the ear's corners
                    // is also skipped.
                    if (_polygonPoints[i] == _polygonPoints[currIdx] || _polygonPoints[i] == _polygonPoints[prevIdx] || _polygonPoints[i] == _polygonPoints[nextIdx])
                        continue; //ignore triangle edges
                    
                    // Clipped vertices, which have null entries, are no longer part of the ring.
                    if(_polygonIndices[i] != null)
                    {
                        if (_polygonPoints[currIdx].DistanceToSquared(_polygonPoints[i]) < maxSqrLength)
                        {
                            var ls1 = new CcLineSegment(_polygonPoints[nextIdx], _polygonPoints[prevIdx]);
                            var ls2 = new CcLineSegment(_polygonPoints[currIdx], _polygonPoints[i]);
                            if (CcIntersection.LineLine(ls1, ls2, out double rhino1stValOut, out double rhino2ndValOut, 
                                                        tolerance: CcSettings.CoordinateTolerance, false))
                            {
                                // The first out value is read as the position along the
                                // next-to-prev diagonal, and the second as the position along
                                // curr-to-i, where 1 is vertex i. A crossing within the diagonal
                                // at or beyond i means i lies between curr and the diagonal,
                                // inside the ear, so the ear is rejected.
                                if (rhino2ndValOut > 1.0 - CcSettings.ZeroTolerance && rhino1stValOut >= 0.0 && rhino1stValOut <= 1.0)
                                    return false;
                            }
                        }
                        continue;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Records the triangle (prev, ear, next), removes the ear from the ring and rechecks both
        /// neighbours. The relinking must come before the rechecks, because IsEar reads the
        /// neighbours' updated Prev and Next. For example, clipping 1 from the ring 0-1-2-3 gives
        /// the triangle (0,1,2) and links 0 to 2.
        /// </summary>
        void ClipEar(int earIdx)
        {
            int prevIdx = _polygonIndices[earIdx].Prev;
            int nextIdx = _polygonIndices[earIdx].Next;

            _triangles.Add(new int[] { prevIdx, earIdx, nextIdx });

            // cUnset keeps the clipped vertex out of the ear search in TriangulateEarClipping.
            _ears[earIdx] = cUnset;
            _polygonIndices[earIdx] = null;
            _polygonIndices[prevIdx].Next = nextIdx;
            _polygonIndices[nextIdx].Prev = prevIdx;

            // Neighbours are rechecked by angle and by intersection, as at the start: an ear
            // that holds another vertex would cut outside the polygon.
            if (IsEar(prevIdx, true) && IsEar(prevIdx, false))
                _ears[prevIdx] = cTrue;
            else
                _ears[prevIdx] = cFalse;

            if (IsEar(nextIdx, true) && IsEar(nextIdx, false))
                _ears[nextIdx] = cTrue;
            else
                _ears[nextIdx] = cFalse;
        }

        #endregion Support Methods

        #region Support Methods Convex Decomposition

        /// <summary>
        /// The polygon counts as convex when no stored vertex angle exceeds π plus tolerance, so
        /// straight corners count as convex.
        /// </summary>
        bool IsConvex()
        {
            for (int i = 0; i < _polygon.Angles.Length; i++)
                if (_polygon.Angles[i] > Math.PI + CcSettings.ZeroTolerance)
                    return false;

            return true;
        }
        /// <summary>
        /// Walks the index list circularly by list position, so for [0, 2, 3], position 0 uses
        /// vertex 3 as previous and vertex 2 as next. No tolerance is applied here, so any angle
        /// above π fails.
        /// </summary>
        bool IsConvex(List<int> polygon)
        {
            int prevIdx, nextIdx;
            for (int i = 0; i < polygon.Count; i++)
            {
                if (i == 0)
                {
                    prevIdx = polygon.Count - 1;
                    nextIdx = i + 1;
                }
                else if (i == polygon.Count - 1)
                {
                    prevIdx = i - 1;
                    nextIdx = 0;
                }
                else
                {
                    prevIdx = i - 1;
                    nextIdx = i + 1;
                }

                var angle = GetAngle(polygon[prevIdx], polygon[i], polygon[nextIdx]);
                if (angle > System.Math.PI)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same angle measure as IsEar's angle test, from next-curr to prev-curr in the
        /// polygon's plane, over the given point indices.
        /// </summary>
        double GetAngle(int prevIdx, int currIdx, int nextIdx)
        {
            return CcVector3d.Angle(_polygonPoints[nextIdx] - _polygonPoints[currIdx],
                                    _polygonPoints[prevIdx] - _polygonPoints[currIdx], _polygon.Plane, true);
        }
        /// <summary>
        /// Uses the vertex's current ring neighbours rather than its original ones.
        /// </summary>
        double GetAngle(int currIdx)
        {
            return GetAngle(_polygonIndices[currIdx].Prev, currIdx, _polygonIndices[currIdx].Next);
        }

        #endregion Support Methods Convex Decomposition

        #region Support Class

        /// <summary>
        /// It is a class rather than a struct so that ClipEar can edit Prev and Next in place
        /// through the dictionary and null can mark a clipped vertex.
        /// </summary>
        class Neighbours
        {
            public int Prev;
            public int Next;

            public Neighbours(int prevIdx, int nextIdx)
            {
                Prev = prevIdx;
                Next = nextIdx;
            }

            public override string ToString()
            {
                return Prev.ToString() + ", " + Next.ToString();
            }
        }

        #endregion Support Class
    }
}
