namespace CALMENO.GeometryLibrary
{
    #region << Using >>

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using GeometryLibrary;
    using Rhino.Geometry;
    using RMath = Rhino.RhinoMath;

    #endregion

    /// <summary>
    /// Represents a nurbs surface.
    /// </summary>
    public class CcNurbsSurface : CcSurface
    {
        #region private variables

        internal NurbsSurface _nurbsSurface;

        #endregion //private variables

        #region overload operators

        /// <summary>
        /// Converts a <see cref="CcNurbsSurface"/> into a <see cref="GShark.Geometry.NurbsSurface"/>
        /// </summary>
        /// <param name="other"></param>
        /// <returns><see cref="GShark.Geometry.NurbsSurface"/>.</returns>
        public static explicit operator GShark.Geometry.NurbsSurface(CcNurbsSurface other)
        {
            // Rhino stores a knot vector without the superfluous end knots, while GShark expects
            // the full vector. Each end knot is therefore repeated once. Example: the Rhino knots
            // {0,0,1,1} for degree 2 become {0,0,0,1,1,1}.
            var gKnotsU = new GShark.Core.KnotVector();
            gKnotsU.Add(other.KnotsU.First());
            gKnotsU.AddRange(other.KnotsU);
            gKnotsU.Add(other.KnotsU.Last());

            var gKnotsV = new GShark.Core.KnotVector();
            gKnotsV.Add(other.KnotsV.First());
            gKnotsV.AddRange(other.KnotsV);
            gKnotsV.Add(other.KnotsV.Last());

            var controlPoints = other.ControlPoints;
            var gControlPoints = new List<List<GShark.Geometry.Point4>>(other.ControlPointsCountU);
            for (var i = 0; i < other.ControlPointsCountU; i++)
            {
                var gControlPoint = new List<GShark.Geometry.Point4>(other.ControlPointsCountV);
                gControlPoints.Add(gControlPoint);
                for (var j = 0; j < other.ControlPointsCountV; j++)
                {
                    // ControlPoints is flattened U-major, so index j + i*CountV selects row i and
                    // column j. Example: with CountV=3, the point (1,2) is at index 5.
                    var controlPointId = j + (i * other.ControlPointsCountV);
                    var controlPoint = controlPoints[controlPointId];
                    gControlPoint.Add(new GShark.Geometry.Point4(controlPoint.X, controlPoint.Y, controlPoint.Z, controlPoint.Weight));
                }
            }


            return new GShark.Geometry.NurbsSurface(other.DegreeU, other.DegreeV, gKnotsU, gKnotsV, gControlPoints);
        }

        #endregion

        #region Constructors

        private CcNurbsSurface() : base(CcGlobals.NewFaceId(), Array.Empty<CcGeometryBase>())
        {
        }

        private CcNurbsSurface(CcNurbsSurface surface, bool copyHoles) : base(surface, copyHoles)
        {
            this._nurbsSurface = surface._nurbsSurface.Duplicate() as NurbsSurface;
        }

        #endregion //Constructors

        #region properties

        public static CcNurbsSurface Create(GShark.Geometry.NurbsSurface gSurface, bool reverseUV)
        {
            int degreeU;
            int degreeV;
            int ctrlU;
            int ctrlV;
            List<double> knotsU;
            List<double> knotsV;
            var controlPoints = new List<CcControlPoint>();
            if (reverseUV)
            {
                // GShark degrees are turned into orders by adding one, and in this branch the U
                // and V roles are swapped.
                degreeU = gSurface.DegreeV + 1;
                degreeV = gSurface.DegreeU + 1;
                // GShark stores ControlPoints[u][v], so the inner list length is the V count. With
                // the directions swapped, that count becomes U here.
                ctrlU = gSurface.ControlPoints[0].Count;
                ctrlV = gSurface.ControlPoints.Count;

                knotsU = gSurface.KnotsV.ToList();
                // The first and last knots are removed to go from GShark's full knot vector to
                // Rhino's form. This is the inverse of the explicit conversion operator.
                knotsU.RemoveAt(0);
                knotsU.RemoveAt(knotsU.Count - 1);
                knotsV = gSurface.KnotsU.ToList();
                knotsV.RemoveAt(0);
                knotsV.RemoveAt(knotsV.Count - 1);

                var countV = gSurface.ControlPoints[0].Count;
                // The outer loop runs over the GShark V index, so the output is U-major in the
                // swapped orientation that SetControlPoints expects.
                for (var v = 0; v < countV; v++)
                {
                    foreach (var point in gSurface.ControlPoints.Select(pointList => pointList[v]))
                    {
                        controlPoints.Add(new CcControlPoint(point.X, point.Y, point.Z, point.W));
                    }
                }
            }
            else
            {
                degreeU = gSurface.DegreeU + 1;
                degreeV = gSurface.DegreeV + 1;
                ctrlU = gSurface.ControlPoints.Count;
                ctrlV = gSurface.ControlPoints[0].Count;

                knotsU = gSurface.KnotsU.ToList();
                knotsU.RemoveAt(0);
                knotsU.RemoveAt(knotsU.Count - 1);
                knotsV = gSurface.KnotsV.ToList();
                knotsV.RemoveAt(0);
                knotsV.RemoveAt(knotsV.Count - 1);

                foreach (var pointList in gSurface.ControlPoints)
                {
                    foreach (var point in pointList)
                    {
                        controlPoints.Add(new CcControlPoint(point.X, point.Y, point.Z, point.W));
                    }
                }
            }


            // The surface is always created as rational, because every GShark point carries a
            // weight.
            return Create(true, degreeU, degreeV, ctrlU, ctrlV, controlPoints, knotsU.ToArray(), knotsV.ToArray());
        }
        /// <summary>
        /// Creates a new instance of <see cref="CcNurbsSurface"/>.
        /// </summary>
        /// <param name="isRational">True if the surface is rational.</param>
        /// <param name="orderU">Order in U-direction = degree in U-direction plus one.</param>
        /// <param name="orderV">Order in V-direction = degree in V-direction plus one.</param>
        /// <param name="controlPointsCountU">Number of control points in U-direction.</param>
        /// <param name="controlPointsCountV">Number of control points in V-direction.</param>
        /// <param name="controlPoints">Collection of control points.</param>
        /// <param name="knotsVectorU">Knots in U-direction.</param>
        /// <param name="knotsVectorV">Knots in V-direction.</param>
        /// <param name="originOuterCurves"></param>
        public static CcNurbsSurface Create(bool isRational, int orderU, int orderV, int controlPointsCountU, int controlPointsCountV, IEnumerable<CcControlPoint> controlPoints,
                                            double[] knotsVectorU = null, double[] knotsVectorV = null, List<CcSimpleCurve> originOuterCurves = null)
        {
            // This overload always builds the brep. The protected overload lets callers skip it.
            return Create(true, isRational, orderU, orderV, controlPointsCountU,
                controlPointsCountV, controlPoints, knotsVectorU, knotsVectorV, originOuterCurves);

        }
        /// <summary>
        /// Creates a new instance of <see cref="CcNurbsSurface"/>.
        /// </summary>
        /// <param name="createBrep">if set to <c>true</c> [create brep].</param>
        /// <returns>CcNurbsSurface.</returns>
        public static CcNurbsSurface Create(bool createBrep, NurbsSurface rhinoSurface)
        {
            CcNurbsSurface surface = new CcNurbsSurface();
            surface._nurbsSurface = rhinoSurface;
            // Knots are normalized before the brep is built, so the boundary curves and LCS
            // placement work on the normalized domain.
            if (createBrep) { surface.NormalizeKnotVectors(); surface.CreateGeometry(); }
            return surface;
        }
        /// <summary>
        /// Creates a new instance of <see cref="CcNurbsSurface"/>.
        /// </summary>
        /// <param name="createBrep">if set to <c>true</c> [create brep].</param>
        /// <param name="isRational">if set to <c>true</c> [is rational].</param>
        /// <param name="orderU">The order u.</param>
        /// <param name="orderV">The order v.</param>
        /// <param name="controlPointsCountU">The control points count U.</param>
        /// <param name="controlPointsCountV">The control points count V.</param>
        /// <param name="controlPoints">The control points.</param>
        /// <param name="knotsVectorU">The knots vector U.</param>
        /// <param name="knotsVectorV">The knots vector V.</param>
        /// <param name="originOuterCurves"></param>
        /// <returns>CcNurbsSurface.</returns>
        protected static CcNurbsSurface Create(bool createBrep, bool isRational, int orderU, int orderV, int controlPointsCountU, int controlPointsCountV, IEnumerable<CcControlPoint> controlPoints,
                                            double[] knotsVectorU = null, double[] knotsVectorV = null, List<CcSimpleCurve> originOuterCurves = null)
        {
            CcNurbsSurface surface = new CcNurbsSurface();
            // The control points are set before the knots. Knot setters touch SurfaceBrep edges
            // only when a brep exists, and none exists yet at this point.
            surface._nurbsSurface = NurbsSurface.Create(3, isRational,
                                                orderU, orderV,
                                                controlPointsCountU, controlPointsCountV);
            surface.SetControlPoints(controlPoints);
            // If either knot array is missing, both directions fall back to uniform knots, and any
            // array that was supplied is ignored.
            if (knotsVectorU == null || knotsVectorV == null) { surface.SetUniformKnotVectors(); }
            else
            {
                var counter = 0;
                // Each array is written index by index. It must not be longer than the surface's
                // knot count, which is ordersum of order and count minus 2.
                foreach (var knotVectorU in knotsVectorU)
                {
                    surface.SetKnotU(counter, knotVectorU);
                    counter++;
                }
                counter = 0;
                foreach (var knotVectorV in knotsVectorV)
                {
                    surface.SetKnotV(counter, knotVectorV);
                    counter++;
                }
            }
            surface.OriginOuterCurves = originOuterCurves;
            if (createBrep) { surface.CreateGeometry(); }
            return surface;
        }
        /// <summary>
        /// Creates a new instance of <see cref="CcNurbsSurface"/>.
        /// </summary>
        /// <param name="baseSurface">The base surface.</param>
        /// <param name="outerBoundary">The outer boundary.</param>
        public static CcNurbsSurface Create(CcNurbsSurface baseSurface, IEnumerable<CcCurve> outerBoundary)
        {
            // Only 3 or 4 edges are accepted. Any other count is logged and gives null.
            var count = outerBoundary.Count();
            if (count != 3 && count != 4)
            {
                if (CcMessageLog.Active) { CcMessageLog.Init(0, CcSurfaceType.Nurbs, "Create", null); CcMessageLog.AddError(string.Format("Nurbs surface creator expects 3 or 4 edges not {0}", count)); }
                return null;
            }
            var boundaries = outerBoundary.ToList();
            // The corners and boundary curves are computed but not used, and this overload returns
            // null even when the edge count is valid.
            var corners = baseSurface.GetCorners();
            baseSurface.GetBoundaryCurves();
            return null;
        }
        /// <summary>
        /// Creates the specified brep.
        /// </summary>
        /// <param name="brep">The brep.</param>
        /// <returns>CcNurbsSurface.</returns>
        internal static CcNurbsSurface Create(CcSurfaceBrep brep)
        {
            return Create(brep.OuterBoundary.Edges);
        }
        /// <summary>
        /// Creates the specified outer curves.
        /// </summary>
        /// <param name="outerCurves">The outer curves.</param>
        /// <returns>CcNurbsSurface.</returns>
        internal static CcNurbsSurface Create(IEnumerable<CcSimpleCurve> outerCurves)
        {
            // Count() enumerates the sequence again on each call, so a lazily built outerCurves is
            // evaluated several times.
            if (outerCurves.Count() != 3 && outerCurves.Count() != 4)
            {
                if (CcMessageLog.Active) { CcMessageLog.Init(0, CcSurfaceType.Nurbs, "Create", null); CcMessageLog.AddError(string.Format("Nurbs surface creator expects 3 or 4 edges not {0}", outerCurves.Count())); }
                return null;
            }
            // Null edges are rejected before conversion, because ToCcNurbsCurve would be called on
            // them.
            if (outerCurves.Any(c => c == null))
            {
                if (CcMessageLog.Active) { CcMessageLog.Init(0, CcSurfaceType.Nurbs, "Create", null); CcMessageLog.AddError(string.Format("Nurbs surface creator expects 3 or 4 not null edges.")); }
                return null;
            }

            // With four edges, the edges are taken in order as curve1 to curve4. The 4-curve
            // Create treats 1 and 3 as one opposite pair, and 2 and 4 as the other.
            if (outerCurves.Count() == 4)
            {
                var curve1 = outerCurves.ElementAt(0);
                var curve2 = outerCurves.ElementAt(1);
                var curve3 = outerCurves.ElementAt(2);
                var curve4 = outerCurves.ElementAt(3);

                // Non-NURBS edges are converted and NURBS edges copied on the same vertices, so the
                // edits below leave the original edges as they are. The original edges are still
                // passed on so the brep can later map its new edges back to them.
                var nurbsCurve1 = curve1.ToCcNurbsCurve(false);
                var nurbsCurve2 = curve2.ToCcNurbsCurve(false);
                var nurbsCurve3 = curve3.ToCcNurbsCurve(false);
                var nurbsCurve4 = curve4.ToCcNurbsCurve(false);

                return Create(nurbsCurve1, nurbsCurve2, nurbsCurve3, nurbsCurve4, new[] { curve1, curve2, curve3, curve4 });
            }

            // With three edges, the first becomes the side and the second the base. The third is
            // the offset edge that collapses toward one corner.
            var sideCurve = outerCurves.ElementAt(0);
            var baseCurve = outerCurves.ElementAt(1);
            var offsetCurve = outerCurves.ElementAt(2);
            var sideNurbsCurve = sideCurve.ToCcNurbsCurve(false);
            var baseNurbsCurve = baseCurve.ToCcNurbsCurve(false);
            var offsetNurbsCurve = offsetCurve.ToCcNurbsCurve(false);
            return Create(sideNurbsCurve, baseNurbsCurve, offsetNurbsCurve, new[] { sideCurve, baseCurve, offsetCurve });
        }

        public static void AddAverageKnotValues(CcNurbsCurve curve, int valuesToAdd)
        {
            // curve.Knots is edited locally with Insert, only to choose the positions. The real
            // insertion happens at the end through InsertKnot.
            var knots = curve.Knots;
            var baseKnots = new Dictionary<double, int>();
            foreach (var knot in knots)
            {
                // End knots at 0 and 1 are skipped, so the method assumes a knot vector normalized
                // to [0,1].
                if (CcMath.EpsilonEquals(knot, 0d, CcSettings.ZeroTolerance) || CcMath.EpsilonEquals(knot, 1d, CcSettings.ZeroTolerance)) { continue; }

                if (baseKnots.ContainsKey(knot))
                {
                    baseKnots[knot] = ++baseKnots[knot];
                }
                else
                {
                    baseKnots[knot] = 1;
                }
            }
            for (var i = 0; i < valuesToAdd; i++)
            {
                var index = -1;
                var value = 0.0;
                foreach (var pair in baseKnots)
                {
                    // An interior knot with multiplicity below degree (order-1) is raised first,
                    // by picking the first such knot in dictionary order.
                    if (pair.Value < (curve.Order - 1))
                    {
                        value = pair.Key;
                        index = knots.IndexOf(value) + 1;
                        break;
                    }
                }
                // A value of 0 means no interior knot could be raised. The midpoint of the widest
                // knot span is inserted instead. Example: for knots {0,0,0.5,1,1}, the spans are
                // 0.5 wide, so 0.25 is added.
                if (value == 0)
                {
                    var largestDistance = 0.0;
                    for (var j = 0; j < knots.Count - 1; j++)
                    {
                        var startK = knots[j];
                        var radius = (knots[j + 1] - startK) / 2;
                        if (largestDistance < radius)
                        {
                            largestDistance = radius;
                            value = startK + radius;
                            index = j + 1;
                        }
                    }
                }
                // baseKnots counts every inserted value, so InsertKnot below adds the full
                // multiplicity collected for each key. This includes knots that already existed
                // with count 1.
                baseKnots[value] = baseKnots.ContainsKey(value) ? baseKnots[value] + 1 : 1;
                knots.Insert(index, value);
            }

            // Insertions are applied in ascending order of parameter.
            foreach (var pair in baseKnots.OrderBy(p => p.Key))
            {
                curve.InsertKnot(pair.Key, pair.Value);
            }
        }
        /// <summary>
        /// Creates the specified outer curves.
        /// </summary>
        /// <param name="nurbsCurve1">The nurbs curve1.</param>
        /// <param name="nurbsCurve2">The nurbs curve2.</param>
        /// <param name="nurbsCurve3">the nurbs curves to connect 3.</param>
        /// <param name="originCurves">The origin curves to connect</param>
        /// <returns>CcNurbsSurface.</returns>
        public static CcNurbsSurface Create(CcNurbsCurve nurbsCurve1, CcNurbsCurve nurbsCurve2, CcNurbsCurve nurbsCurve3, IEnumerable<CcSimpleCurve> originCurves = null)
        {
            // All three curves are normalized to [0,1] first, so their knots can be averaged and
            // copied into one surface knot vector.
            nurbsCurve1.NormalizeKnotVector();
            nurbsCurve2.NormalizeKnotVector();
            nurbsCurve3.NormalizeKnotVector();

            if (nurbsCurve1.Degree != nurbsCurve2.Degree ||
                nurbsCurve2.Degree != nurbsCurve3.Degree)
            {
                // Degree elevation is applied to every curve. For a curve already at maxDegree,
                // IncreaseDegree is a no-op.
                var maxDegree = Math.Max(nurbsCurve1.Degree, Math.Max(nurbsCurve2.Degree, nurbsCurve3.Degree));
                nurbsCurve1._nurbsCurve.IncreaseDegree(maxDegree);
                nurbsCurve2._nurbsCurve.IncreaseDegree(maxDegree);
                nurbsCurve3._nurbsCurve.IncreaseDegree(maxDegree);
            }
            if (nurbsCurve1.ControlPointsCount != nurbsCurve2.ControlPointsCount ||
                nurbsCurve2.ControlPointsCount != nurbsCurve3.ControlPointsCount)
            {
                var maxCtrlPoints = Math.Max(nurbsCurve1.ControlPointsCount,
                    Math.Max(nurbsCurve2.ControlPointsCount, nurbsCurve3.ControlPointsCount));

                // Curves with fewer control points receive extra knots until all three have the
                // same count, which the grid indexing below relies on.
                if (nurbsCurve1.ControlPointsCount != maxCtrlPoints)
                {
                    AddAverageKnotValues(nurbsCurve1, maxCtrlPoints - nurbsCurve1.ControlPointsCount);
                }

                if (nurbsCurve2.ControlPointsCount != maxCtrlPoints)
                {
                    AddAverageKnotValues(nurbsCurve2, maxCtrlPoints - nurbsCurve2.ControlPointsCount);
                }

                if (nurbsCurve3.ControlPointsCount != maxCtrlPoints)
                {
                    AddAverageKnotValues(nurbsCurve3, maxCtrlPoints - nurbsCurve3.ControlPointsCount);
                }
            }

            // Curve2 is reversed unless curve1 touches its end vertex. The vertices are compared
            // with != on CcPoint objects.
            if (nurbsCurve1.VertexAtStart != nurbsCurve2.VertexAtEnd &&
                nurbsCurve1.VertexAtEnd != nurbsCurve2.VertexAtEnd)
            {
                nurbsCurve2.Reverse();
            }
            if (nurbsCurve1.VertexAtStart != nurbsCurve3.VertexAtEnd &&
                nurbsCurve1.VertexAtEnd != nurbsCurve3.VertexAtEnd)
            {
                nurbsCurve3.Reverse();
            }
            var surface = new CcNurbsSurface();
            // The grid is non-rational, even though the weights are averaged and stored per point.
            // The U order and count come from curve1, and the V order and count from curve2.
            surface._nurbsSurface = NurbsSurface.Create(3, false,
                                                 nurbsCurve1.Order, nurbsCurve2.Order,
                                                 nurbsCurve1.ControlPointsCount, nurbsCurve2.ControlPointsCount);

            if (originCurves != null && originCurves.Count() == 3)
            {
                surface.OriginOuterCurves = originCurves.ToList();
            }
            var knots01 = nurbsCurve1.Knots;
            var knots23 = nurbsCurve2.Knots;
            var knots30 = nurbsCurve3.Knots;

            // The U knots are copied from curve1 only. The V knots below average curve2 and curve3
            // index by index, which assumes equal knot counts.
            for (var k = 0; k < nurbsCurve1.KnotsCount; k++)
            {
                var newUValue = knots01[k];
                surface.SetKnotU(k, newUValue);
            }

            for (var k = 0; k < nurbsCurve2.KnotsCount; k++)
            {
                var newVValue = knots23[k];
                var newVValue2 = knots30[k];
                var newVValueAv = (newVValue + newVValue2) / 2.0;
                surface.SetKnotV(k, newVValueAv);
            }

            var controlPoints01 = nurbsCurve1.ControlPoints;
            var controlPoints23 = nurbsCurve2.ControlPoints;
            var controlPoints30 = nurbsCurve3.ControlPoints;

            var newControlPoint = new CcControlPoint[nurbsCurve1.ControlPointsCount, nurbsCurve2.ControlPointsCount];
            for (var j = 0; j < nurbsCurve2.ControlPointsCount; j++)
            {
                // The rows i=0 and i=last come from curve2 and curve3 in reverse order. The
                // columns j=0 and j=last are written afterwards and overwrite the corner cells.
                newControlPoint[0, j] = controlPoints23[nurbsCurve2.ControlPointsCount - j - 1];
                newControlPoint[nurbsCurve1.ControlPointsCount - 1, j] = controlPoints30[nurbsCurve3.ControlPointsCount - j - 1];
            }
            for (var i = 0; i < nurbsCurve1.ControlPointsCount; i++)
            {
                newControlPoint[i, 0] = controlPoints01[nurbsCurve1.ControlPointsCount - i - 1];
                // The whole last column collapses onto curve3's first control point, which makes
                // the triangular patch degenerate along that edge.
                newControlPoint[i, nurbsCurve2.ControlPointsCount - 1] = controlPoints30.First();
            }

            // Each interior point is the average of two midpoints. One midpoint lies between the
            // curve1 point and the collapse point, the other between the curve2 and curve3 points
            // at the same index. The weights are averaged the same way.
            for (var i = nurbsCurve1.ControlPointsCount - 2; i >= 1; i--)
            {
                var p = controlPoints01[nurbsCurve1.ControlPointsCount - i - 1];
                var p1 = controlPoints30.First();
                var pl = new CcLineSegment(p.Location, p1.Location);
                var ewal = (p1.Weight + p.Weight) / 2.0;
                for (var j = 1; j < nurbsCurve2.ControlPointsCount - 1; j++)
                {
                    var p2 = controlPoints23[nurbsCurve2.ControlPointsCount - j - 1];
                    var p3 = controlPoints30[nurbsCurve3.ControlPointsCount - j - 1];
                    var pl2 = new CcLineSegment(p2.Location, p3.Location);
                    var ewal2 = (p2.Weight + p3.Weight) / 2.0;
                    var point0 = pl.MidPoint;
                    var point1 = pl2.MidPoint;
                    var pt = (point0 + point1) / 2.0;
                    var wm = (ewal + ewal2) / 2.0;
                    var nCp = new CcControlPoint(pt, wm);
                    newControlPoint[i, j] = nCp;
                }
            }

            surface.SetControlPoints(newControlPoint, nurbsCurve1.ControlPointsCount, nurbsCurve2.ControlPointsCount);

            surface.CreateGeometry();

            return surface;
        }
        /// <summary>
        /// Creates the specified outer curves.
        /// </summary>
        /// <param name="nurbsCurve1">The nurbs curve1.</param>
        /// <param name="nurbsCurve2">The nurbs curve2.</param>
        /// <param name="nurbsCurve3">The nurbs curve3.</param>
        /// <param name="nurbsCurve4">the nurbs curves to connect 4.</param>
        /// <param name="originCurves">The origin curves to connect</param>
        /// <returns>CcNurbsSurface.</returns>
        public static CcNurbsSurface Create(CcNurbsCurve nurbsCurve1, CcNurbsCurve nurbsCurve2, CcNurbsCurve nurbsCurve3, CcNurbsCurve nurbsCurve4, IEnumerable<CcSimpleCurve> originCurves = null)
        {
            nurbsCurve1.NormalizeKnotVector();
            nurbsCurve2.NormalizeKnotVector();
            nurbsCurve3.NormalizeKnotVector();
            nurbsCurve4.NormalizeKnotVector();

            // Only the opposite edges are matched in degree: 1 with 3, and 2 with 4. The U and V
            // directions may keep different degrees.
            if (nurbsCurve1.Degree != nurbsCurve3.Degree)
            {
                var maxDegree = Math.Max(nurbsCurve1.Degree, nurbsCurve3.Degree);
                var curveWithIncreasableDegree = nurbsCurve1.Degree < nurbsCurve3.Degree ? nurbsCurve1 : nurbsCurve3;
                curveWithIncreasableDegree._nurbsCurve.IncreaseDegree(maxDegree);
            }
            if (nurbsCurve2.Degree != nurbsCurve4.Degree)
            {
                var maxDegree = Math.Max(nurbsCurve2.Degree, nurbsCurve4.Degree);
                var curveWithIncreasableDegree = nurbsCurve2.Degree < nurbsCurve4.Degree ? nurbsCurve2 : nurbsCurve4;
                curveWithIncreasableDegree._nurbsCurve.IncreaseDegree(maxDegree);
            }

            // The opposite edge with fewer control points gets extra knots. Example: with counts 4
            // and 6, two knots are added to the first curve.
            if (nurbsCurve1.ControlPointsCount != nurbsCurve3.ControlPointsCount)
            {
                var dif = Math.Abs(nurbsCurve3.ControlPointsCount - nurbsCurve1.ControlPointsCount);
                var curveWithAmountCtrlPoints = nurbsCurve1.ControlPointsCount < nurbsCurve3.ControlPointsCount ? nurbsCurve1 : nurbsCurve3;
                AddAverageKnotValues(curveWithAmountCtrlPoints, dif);
            }
            if (nurbsCurve2.ControlPointsCount != nurbsCurve4.ControlPointsCount)
            {
                var dif = Math.Abs(nurbsCurve4.ControlPointsCount - nurbsCurve2.ControlPointsCount);
                var curveWithAmountCtrlPoints = nurbsCurve2.ControlPointsCount < nurbsCurve4.ControlPointsCount ? nurbsCurve2 : nurbsCurve4;
                AddAverageKnotValues(curveWithAmountCtrlPoints, dif);
            }
            // Knot insertion does not always reach the target count, for example when multiplicity
            // limits apply. In that case the method gives up and returns null.
            if (nurbsCurve2.ControlPointsCount != nurbsCurve4.ControlPointsCount
                || nurbsCurve1.ControlPointsCount != nurbsCurve3.ControlPointsCount) { return null; }

            // The edges are oriented so that they chain head to tail around the loop before their
            // control points are placed in the grid.
            if (nurbsCurve1.VertexAtStart != nurbsCurve2.VertexAtEnd &&
                nurbsCurve1.VertexAtEnd != nurbsCurve2.VertexAtEnd)
            {
                nurbsCurve2.Reverse();
            }

            if (nurbsCurve1.VertexAtStart != nurbsCurve4.VertexAtEnd &&
                nurbsCurve1.VertexAtEnd != nurbsCurve4.VertexAtEnd)
            {
                nurbsCurve4.Reverse();
            }

            if (nurbsCurve2.VertexAtStart != nurbsCurve3.VertexAtEnd)
            {
                nurbsCurve3.Reverse();
            }
            var surface = new CcNurbsSurface();
            surface._nurbsSurface = NurbsSurface.Create(3, false,
                                            nurbsCurve1.Order, nurbsCurve2.Order,
                                            nurbsCurve1.ControlPointsCount, nurbsCurve2.ControlPointsCount);
            if (originCurves != null && originCurves.Count() == 4)
            {
                surface.OriginOuterCurves = originCurves.ToList();
            }
            var knots01 = nurbsCurve1.Knots;
            var knots23 = nurbsCurve2.Knots;
            var knots30 = nurbsCurve3.Knots;
            var knots12 = nurbsCurve4.Knots;

            // The surface U knots are the index-wise average of curves 1 and 3, and the V knots
            // the average of curves 2 and 4. Equal counts were enforced above.
            var iLength = nurbsCurve1.KnotsCount;
            for (var k = 0; k < iLength; k++)
            {
                var newUValue01 = knots01[k];
                var newUValue30 = knots30[k];
                var newUValueMid = (newUValue01 + newUValue30) / 2.0;
                surface.SetKnotU(k, newUValueMid);
            }

            var jLength = nurbsCurve2.KnotsCount;

            for (var k = 0; k < jLength; k++)
            {
                var newVValue23 = knots23[k];
                var newVValue02 = knots12[k];
                var newVValueMid = (newVValue23 + newVValue02) / 2.0;
                surface.SetKnotV(k, newVValueMid);
            }

            var controlPoints01 = nurbsCurve1.ControlPoints;
            var controlPoints23 = nurbsCurve2.ControlPoints;
            var controlPoints30 = nurbsCurve3.ControlPoints;
            var controlPoints12 = nurbsCurve4.ControlPoints;

            var newControlPoint = new CcControlPoint[nurbsCurve1.ControlPointsCount, nurbsCurve2.ControlPointsCount];
            for (var j = 0; j < nurbsCurve2.ControlPointsCount; j++)
            {
                // The boundary rows come from curves 2 and 4, and the boundary columns from curves
                // 1 and 3, all reversed. The corners end up with the column values written last.
                newControlPoint[0, j] = controlPoints23[nurbsCurve2.ControlPointsCount - j - 1];
                newControlPoint[nurbsCurve1.ControlPointsCount - 1, j] = controlPoints12[nurbsCurve2.ControlPointsCount - j - 1];
            }

            for (var i = 0; i < nurbsCurve1.ControlPointsCount; i++)
            {
                newControlPoint[i, 0] = controlPoints01[nurbsCurve1.ControlPointsCount - i - 1];
                newControlPoint[i, nurbsCurve2.ControlPointsCount - 1] = controlPoints30[nurbsCurve1.ControlPointsCount - i - 1];
            }

            // Interior points are placed by averaging the midpoints of the opposite boundary
            // pairs, in the manner of a bilinear blend. The interior is not an exact Coons patch.
            for (var i = nurbsCurve1.ControlPointsCount - 2; i >= 1; i--)
            {
                var p0 = controlPoints01[nurbsCurve1.ControlPointsCount - i - 1];
                var p1 = controlPoints30[nurbsCurve1.ControlPointsCount - i - 1];
                var pl = new CcLineSegment(p0.Location, p1.Location);
                var ewal = (p1.Weight + p0.Weight) / 2.0;
                for (var j = 1; j < nurbsCurve2.ControlPointsCount - 1; j++)
                {
                    var p2 = controlPoints23[nurbsCurve2.ControlPointsCount - j - 1];
                    var p3 = controlPoints12[nurbsCurve2.ControlPointsCount - j - 1];
                    var pl2 = new CcLineSegment(p2.Location, p3.Location);
                    var ewal2 = (p2.Weight + p3.Weight) / 2.0;
                    var point0 = pl.MidPoint;
                    var point1 = pl2.MidPoint;
                    var pt = (point0 + point1) / 2.0;
                    var wm = (ewal + ewal2) / 2.0;
                    var nCp = new CcControlPoint(pt, wm);
                    newControlPoint[i, j] = nCp;
                }
            }
            surface.SetControlPoints(newControlPoint, nurbsCurve1.ControlPointsCount, nurbsCurve2.ControlPointsCount);
            surface.CreateGeometry();
            return surface;
        }
        /// <summary>
        /// Gets a value indicating whether this surface is closed.
        /// </summary>
        /// <value><c>true</c> if this surface is closed; otherwise, <c>false</c>.</value>
        public bool IsSolid { get { return _nurbsSurface.IsSolid; } }
        /// <summary>
        /// Gets a value indicating whether this surface is rational.
        /// </summary>
        /// <value><c>true</c> if this surface is rational; otherwise, <c>false</c>.</value>
        public bool IsRational { get { return _nurbsSurface.IsRational; } }
        /// <summary>
        /// Gets a value indicating whether this instance is valid base surface.
        /// </summary>
        /// <value><c>true</c> if this instance is valid base surface; otherwise, <c>false</c>.</value>
        public bool IsValidBaseSurface { get { return _nurbsSurface.IsValid; } }
        /// <summary>
        /// Gets the order in x-direction.
        /// </summary>
        /// <value>The order x-direction.</value>
        public int OrderU { get { return _nurbsSurface.OrderU; } }
        /// <summary>
        /// Gets the order in y-direction.
        /// </summary>
        /// <value>The order y-direction.</value>
        public int OrderV { get { return _nurbsSurface.OrderV; } }
        /// <summary>
        /// Gets the control points.
        /// </summary>
        /// <value>The control points.</value>
        public List<CcControlPoint> ControlPoints
        {
            get
            {
                // The list is built U-major (i outer, j inner), matching the layout that
                // SetControlPoints(IEnumerable) reads.
                var cp = new List<CcControlPoint>(_nurbsSurface.Points.Count());
                for (var i = 0; i < ControlPointsCountU; i++)
                {
                    for (var j = 0; j < ControlPointsCountV; j++)
                    { cp.Add((CcControlPoint)_nurbsSurface.Points.GetControlPoint(i, j)); }
                }
                return cp;
            }
        }
        /// <summary>
        /// Gets the count of control points in U-direction.
        /// </summary>
        /// <value>The count of control points in U-direction.</value>
        public int ControlPointsCountU { get { return _nurbsSurface.Points.CountU; } }
        /// <summary>
        /// Gets the count of control points in v-direction.
        /// </summary>
        /// <value>The count of control points in v-direction.</value>
        public int ControlPointsCountV { get { return _nurbsSurface.Points.CountV; } }
        /// <summary>
        /// Gets the degree in U-direction.
        /// </summary>
        /// <value>The degree U.</value>
        public int DegreeU { get { return _nurbsSurface.Degree(0); } }
        /// <summary>
        /// Gets the degree in V-direction.
        /// </summary>
        /// <value>The degree V.</value>
        public int DegreeV { get { return _nurbsSurface.Degree(1); } }
        /// <summary>
        /// Gets the domain u.
        /// </summary>
        /// <value>The domain u.</value>
        public CcInterval DomainU { get { return _nurbsSurface.Domain(0); } }
        /// <summary>
        /// Gets the domain v.
        /// </summary>
        /// <value>The domain v.</value>
        public CcInterval DomainV { get { return _nurbsSurface.Domain(1); } }
        /// <summary>
        /// Gets a value indicating whether [is closed].
        /// </summary>
        /// <value><c>true</c> if [is closed]; otherwise, <c>false</c>.</value>
        public bool IsClosed { get { return _nurbsSurface.IsClosed(0) || _nurbsSurface.IsClosed(1); } }
        /// <summary>
        /// Gets a value indicating whether this instance is closed in U.
        /// </summary>
        /// <value><c>true</c> if this instance is closed in U; otherwise, <c>false</c>.</value>
        public bool IsClosedInU { get { return _nurbsSurface.IsClosed(0); } }
        /// <summary>
        /// Gets a value indicating whether this instance is closed in v.
        /// </summary>
        /// <value><c>true</c> if this instance is closed in v; otherwise, <c>false</c>.</value>
        public bool IsClosedInV { get { return _nurbsSurface.IsClosed(1); } }
        /// <summary>
        /// Gets the knots u.
        /// </summary>
        /// <value>The knots U.</value>
        public List<double> KnotsU { get { return _nurbsSurface.KnotsU.ToList(); } }
        /// <summary>
        /// Gets the knots count U.
        /// </summary>
        /// <value>The knots count U.</value>
        public int KnotsCountU { get { return _nurbsSurface.KnotsU.Count; } }
        /// <summary>
        /// Gets the knots v.
        /// </summary>
        /// <value>The knots V.</value>
        public List<double> KnotsV { get { return _nurbsSurface.KnotsV.ToList(); } }
        /// <summary>
        /// Gets the knots count V.
        /// </summary>
        /// <value>The knots count V.</value>
        public int KnotsCountV { get { return _nurbsSurface.KnotsV.Count; } }
        /// <summary>
        /// Gets or sets the origin outer curves of the surface.
        /// </summary>
        /// <value>Curves.</value>
        public List<CcSimpleCurve> OriginOuterCurves { get; private set; }
        /// <summary>
        /// Gets or sets the origin outer boundary.
        /// </summary>
        /// <value>The origin outer boundary.</value>
        public Dictionary<CcSimpleCurve, CcNurbsCurve> OriginOuterBoundaryMap { get; private set; }

        #region CcSurface

        /// <summary>
        /// Returns <see cref="T:CALMENO.GeometryLibrary.CcSurfaceType"/>.
        /// </summary>
        /// <value>Type of the surface.</value>
        public override CcSurfaceType SurfaceType
        {
            get { return CcSurfaceType.Nurbs; }
        }
        /// <summary>
        /// Returns <see cref="T:CALMENO.GeometryLibrary.T3dFaceType"/>.
        /// </summary>
        /// <value>The t3d type.</value>
        public override T3dFaceType T3dFaceType
        {
            get { return T3dFaceType.Surface; }
        }
        /// <summary>
        /// Determines whether this instance is quad.
        /// </summary>
        /// <value><c>true</c> if this instance is quad; otherwise, <c>false</c>.</value>
        public override bool IsQuad
        {
            // Every NURBS surface reports itself as a quad, whatever its geometry.
            get { return true; }
        }
        /// <summary>
        /// Determines whether this instance is quad.
        /// </summary>
        /// <value><c>true</c> if this instance is quad; otherwise, <c>false</c>.</value>
        public override bool IsPlanarQuad
        {
            // Planar-quad here only means bilinear, with order 2 in both directions. Actual
            // flatness is not checked.
            get { return this.OrderU == 2 && this.OrderV == 2; }
        }

        #endregion //CcSurface

        #endregion //properties

        #region methods

        #region public

        /// <summary>
        /// Sets the domain U.
        /// </summary>
        /// <param name="interval"><see cref="CcInterval"/> of the domain</param>
        public void SetDomainU(CcInterval interval)
        {
            _nurbsSurface.SetDomain(0, interval);
        }
        /// <summary>
        /// Sets the domain V.
        /// </summary>
        /// <param name="interval"><see cref="CcInterval"/> of the domain</param>
        public void SetDomainV(CcInterval interval)
        {
            _nurbsSurface.SetDomain(1, interval);
        }
        public bool GetClosestParameter(GShark.Geometry.NurbsSurface gs, CcPoint3d point, out (double U, double V) uvs, out double minDistance)
        {
            uvs = (0, 0);
            minDistance = double.MaxValue;
            // The mesh-cell search needs the surface mesh. Without it the debugger breaks and
            // false is returned.
            if (Mesh == null)
            {
                Debugger.Break();
                return false;
            }

            // The nurbs cells are built lazily on first use.
            if (SurfaceMesh.NurbsCells == null) { SurfaceMesh.SetupNurbsCells(this); }

            var cells = SurfaceMesh.NurbsCells;
            CcNurbsMeshCell minCell = null;
            var ptx = point.X;
            var pty = point.Y;
            var ptz = point.Z;
            for (var i = 0; i < SurfaceMesh.NumNurbsCellsU; i++)
            {
                for (var j = 0; j < SurfaceMesh.NumNurbsCellsV; j++)
                {
                    // Cells without a UV result polygon are ones the mesh did not produce, and
                    // they are skipped.
                    if (cells[i, j].ResultPolygon_UV == null) continue;
                    var cell = cells[i, j];
                    var t0 = cell.Triangle1_Global;
                    var t1 = cell.Triangle2_Global;
                    var dif0 = t0.DistanceTo(ptx, pty, ptz, out _, out _);
                    if (dif0 < minDistance)
                    {
                        minDistance = dif0;
                        minCell = cell;
                    }

                    var dif1 = t1.DistanceTo(ptx, pty, ptz, out _, out _);
                    if (dif1 < minDistance)
                    {
                        minDistance = dif1;
                        minCell = cell;
                    }
                }
            }
            if (minCell == null) { return false; }
            // The centre of the nearest cell's UV box seeds GShark's iterative closest-parameter
            // search, so that it converges near the right spot.
            var bBox = minCell.BoundingBox_UV;
            var xmin = bBox.Min.X;
            var ymin = bBox.Min.Y;
            var xmax = bBox.Max.X;
            var ymax = bBox.Max.Y;
            uvs.U = (xmin + xmax) / 2.0;
            uvs.V = (ymin + ymax) / 2.0;
            try
            {
                var parameter =
                    GShark.Analyze.Surface.ClosestParameter(gs, new GShark.Geometry.Point3(point.X, point.Y, point.Z), uvs.U, uvs.V, out var result);
                if (result)
                {
                    uvs.U = parameter.U;
                    uvs.V = parameter.V;
                    // The distance is recomputed from the refined parameter, replacing the coarse
                    // triangle distance.
                    var pointAt = PointAt(uvs.U, uvs.V);
                    minDistance = CcPoint3d.Distance(point, pointAt);
                    return true;
                }
            }
            catch (GShark.Exceptions.GSharkException gsEx)
            {
                // A GShark exception still returns true, with the UV taken from the cell centre
                // and the triangle distance kept as a usable approximation.
                if (CcMessageLog.Active) { CcMessageLog.AddWarning($"Unable to get closest parameter to surface Id={Id} because:\n{gsEx.Message}"); }
                return true;
            }
            catch (Exception e)
            {
                if (CcMessageLog.Active) { CcMessageLog.AddError($"Unable to get closest parameter to surface Id={Id} because:\n{e.Message}"); }
                return false;
            }
            return false;
        }
        public bool GetClosestParameter(GShark.Geometry.NurbsSurface gs, CcPoint3d point, CcVector3d direction, out (double u, double v) uvs, out double distanceToTriangle, out CcPoint3d nearestIntersection)
        {
            uvs = (0.0, 0.0);
            distanceToTriangle = double.MaxValue;
            nearestIntersection = CcPoint3d.Unset;
            // Unlike the point overload, this one does not build the cells lazily. They must
            // already exist.
            if (Mesh == null || SurfaceMesh.NurbsCells == null)
            {
                Debugger.Break();
                return false;
            }
            var cells = SurfaceMesh.NurbsCells;
            CcNurbsMeshCell triangle = null;
            var t1 = double.MaxValue;
            var ray = new CcRay(point, direction);
            for (var j = 0; j < SurfaceMesh.NumNurbsCellsV; j++)
            {
                for (var i = 0; i < SurfaceMesh.NumNurbsCellsU; i++)
                {
                    if (cells[i, j].ResultPolygon_UV == null) continue;
                    var cell = cells[i, j];
                    var result0 = CcIntersection.TriangleRay(cell.Triangle1_Global, ray, true, CcSettings.ZeroTolerance, out var a1, out _, out _);
                    // The hit with the smallest absolute ray parameter is kept, so hits behind the
                    // origin can win as well.
                    if ((result0 == RayIntersectionRelation.Inside || result0 == RayIntersectionRelation.Boundary) && Math.Abs(t1) > Math.Abs(a1))
                    {
                        triangle = cell;
                        t1 = a1;
                    }

                    var result1 = CcIntersection.TriangleRay(cell.Triangle2_Global, ray, true, CcSettings.ZeroTolerance, out var b1, out _, out _);
                    if ((result1 == RayIntersectionRelation.Inside || result1 == RayIntersectionRelation.Boundary) && Math.Abs(t1) > Math.Abs(b1))
                    {
                        triangle = cell;
                        t1 = b1;
                    }
                }
            }
            if (triangle == null) { return false; }

            distanceToTriangle = (point - ray.PointAt(t1)).Length;
            nearestIntersection = ray.PointAt(t1);
            var bBox = triangle.BoundingBox_UV;
            var xmin = bBox.Min.X;
            var ymin = bBox.Min.Y;
            var xmax = bBox.Max.X;
            var ymax = bBox.Max.Y;
            uvs.u = (xmin + xmax) / 2.0;
            uvs.v = (ymin + ymax) / 2.0;
            // The seed is passed as (u, v), like the point overload. The refinement is toward the
            // hit point on the mesh.
            var parameter = GShark.Analyze.Surface.ClosestParameter(gs, new GShark.Geometry.Point3(nearestIntersection.X, nearestIntersection.Y, nearestIntersection.Z), uvs.u, uvs.v, out var result);

             if (result)
             {
                 uvs.u = parameter.U;
                 uvs.v = parameter.V;
                 return true;
             }
            return false;
        }
        /// <summary>
        /// Normals at UV-parameter.
        /// </summary>
        /// <param name="u">Parameter in u-direction.</param>
        /// <param name="v">Parameter in v-direction.</param>
        /// <returns><see cref="CcVector3d"/> of parameter.</returns>
        public CcVector3d NormalAt(double u, double v)
        {
            return _nurbsSurface.NormalAt(u, v);
        }
        /// <summary>
        /// Gets the point for the specified uv-parameter.
        /// </summary>
        /// <param name="u">Parameter in u-direction.</param>
        /// <param name="v">Parameter in v-direction.</param>
        /// <returns>CcPoint3d.</returns>
        public CcPoint3d PointAt(double u, double v)
        {
            return _nurbsSurface.PointAt(u, v);
        }
        /// <summary>
        /// Gets the boundary curves of the surface.
        /// <para>curve[0] = ControlPoints From (0, 0) to (controlPointsU, 0)</para>
        /// <para>curve[1] = ControlPoints From (controlPointsU, 0) to (controlPointsU, controlPointsV)</para>
        /// <para>curve[2] = ControlPoints From (controlPointsU, controlPointsV) to (0, controlPointsV)</para>
        /// <para>curve[3] = ControlPoints From (0, controlPointsV) to (0, 0)</para>
        /// </summary>
        /// <returns>Curves or null. Never returns empty array.</returns>
        internal CcNurbsCurve[] GetBoundaryCurves()
        {
            // All four edges share their corner vertices, so the loop is topologically closed.
            // Edges 2 and 3 run in the opposite direction to the loop.
            var retVal = new CcNurbsCurve[4];

            var cp = new Point4d();
            bool success = true;
            // u0
            var crv = new CcNurbsCurve(IsRational, DegreeU, ControlPointsCountU);
            for (var i = 0; i < KnotsCountU; i++)
            {
                crv.SetKnot(i, KnotsU[i]);
            }
            for (var i = 0; i < ControlPointsCountU; i++)
            {
                success = true;
                if (!_nurbsSurface.Points.GetPoint(i, 0, out cp))
                {
                    success = false;
                    break;
                }
                if (!crv.SetControlPoint(i, cp.X, cp.Y, cp.Z, cp.W))
                {
                    success = false;
                    break;
                }
            }
            retVal[0] = crv.IsValid && success ? crv : null;
            if (retVal[0] == null) { return null; }
            if (retVal[0] != null)
            {
                retVal[0].VertexAtStart = CcPoint.Create(retVal[0].PointAtStart);
                retVal[0].VertexAtEnd = CcPoint.Create(retVal[0].PointAtEnd);
                retVal[0].Id = CcGlobals.NewEdgeId();
                retVal[0].VertexAtStart.AddParent(retVal[0]);
                retVal[0].VertexAtEnd.AddParent(retVal[0]);
                retVal[0].CreateGeometry();
            }

            // u1
            crv = new CcNurbsCurve(IsRational, DegreeV, ControlPointsCountV);
            for (var i = 0; i < KnotsCountV; i++)
            {
                crv.SetKnot(i, KnotsV[i]);
            }
            for (var i = 0; i < ControlPointsCountV; i++)
            {
                success = true;
                if (!_nurbsSurface.Points.GetPoint(ControlPointsCountU - 1, i, out cp))
                {
                    success = false;
                    break;
                }
                if (!crv.SetControlPoint(i, cp.X, cp.Y, cp.Z, cp.W))
                {
                    success = false;
                    break;
                }
            }
            retVal[1] = crv.IsValid && success ? crv : null;
            if (retVal[1] == null) { return null; }
            if (retVal[1] != null)
            {
                retVal[1].VertexAtStart = retVal[0].VertexAtEnd;
                retVal[1].VertexAtEnd = CcPoint.Create(retVal[1].PointAtEnd);
                retVal[1].Id = CcGlobals.NewEdgeId();
                retVal[1].VertexAtStart.AddParent(retVal[1]);
                retVal[1].VertexAtEnd.AddParent(retVal[1]);
                retVal[1].CreateGeometry();
            }

            // v0
            crv = new CcNurbsCurve(IsRational, DegreeU, ControlPointsCountU);
            // Edge 2 is the row v=last. Its end is shared with edge 1's end, so it runs against
            // the loop. Unlike the other edges, success is not reset here.
            for (var i = 0; i < KnotsCountU; i++)
            {
                crv.SetKnot(i, KnotsU[i]);
            }
            for (var i = 0; i < ControlPointsCountU; i++)
            {
                if (!_nurbsSurface.Points.GetPoint(i, ControlPointsCountV - 1, out cp))
                {
                    success = false;
                    break;
                }
                if (!crv.SetControlPoint(i, cp.X, cp.Y, cp.Z, cp.W))
                {
                    success = false;
                    break;
                }
            }
            retVal[2] = crv.IsValid && success ? crv : null;
            if (retVal[2] == null) { return null; }
            if (retVal[2] != null)
            {
                retVal[2].VertexAtStart = CcPoint.Create(retVal[2].PointAtStart);
                retVal[2].VertexAtEnd = retVal[1].VertexAtEnd;
                retVal[2].Id = CcGlobals.NewEdgeId();
                retVal[2].VertexAtStart.AddParent(retVal[2]);
                retVal[2].VertexAtEnd.AddParent(retVal[2]);
                retVal[2].CreateGeometry();
            }

            // v1
            crv = new CcNurbsCurve(IsRational, DegreeV, ControlPointsCountV);
            for (var i = 0; i < KnotsCountV; i++)
            {
                crv.SetKnot(i, KnotsV[i]);
            }
            for (var i = 0; i < ControlPointsCountV; i++)
            {
                success = true;
                if (!_nurbsSurface.Points.GetPoint(0, i, out cp))
                {
                    success = false;
                    break;
                }
                if (!crv.SetControlPoint(i, cp.X, cp.Y, cp.Z, cp.W))
                {
                    success = false;
                    break;
                }
            }
            retVal[3] = crv.IsValid && success ? crv : null;
            if (retVal[3] != null)
            {
                // This dereferences retVal[0] and retVal[2], which are not null here because an
                // earlier failure already returned null.
                retVal[3].VertexAtStart = retVal[0].VertexAtStart;
                retVal[3].VertexAtEnd = retVal[2].VertexAtStart;
                retVal[3].Id = CcGlobals.NewEdgeId();
                retVal[3].VertexAtStart.AddParent(retVal[3]);
                retVal[3].VertexAtEnd.AddParent(retVal[3]);
                retVal[3].CreateGeometry();
            }

            if (retVal.Contains(null)) { return null; }

            return retVal;
        }
        /// <summary>
        /// Returns the corners of the surface.
        /// </summary>
        /// <returns>The four corner points.</returns>
        internal CcPoint3d[] GetCorners()
        {
            // The corners are given counter-clockwise in parameter space: (u0,v0), (u1,v0),
            // (u1,v1), (u0,v1).
            return new[] {
                PointAt(DomainU.T0, DomainV.T0),
                PointAt(DomainU.T1, DomainV.T0),
                PointAt(DomainU.T1, DomainV.T1),
                PointAt(DomainU.T0, DomainV.T1)};
        }
        /// <summary>
        /// Ensure <see cref="IsRational">non-rational</see>. Converts a rational nurbs surface into a non-rational one.
        /// </summary>
        /// <returns></returns>
        public bool MakeNonRational()
        {
            return _nurbsSurface.MakeNonRational();
        }
        /// <summary>
        /// Change surface to be rational form. Convert a <see cref="IsRational">non-rational</see> surface into a rational one.
        /// </summary>
        /// <returns></returns>
        public bool MakeRational()
        {
            return _nurbsSurface.MakeRational();
        }
        public bool SetControlPoint(int u, int v, double x, double y, double z, double weight)
        {
            return _nurbsSurface.Points.SetPoint(u, v, new Point3d(x, y, z), weight);
        }
        public bool SetControlPoint(int u, int v, CcPoint3d point, double weight)
        {
            return _nurbsSurface.Points.SetPoint(u, v, point, weight);
        }
        /// <summary>
        /// Sets the control point.
        /// </summary>
        /// <param name="cPoints">The c points.</param>
        /// <param name="uLength">Length of the u.</param>
        /// <param name="vLength">Length of the v.</param>
        /// <returns>If the method succeeds true, otherwise false.</returns>
        private bool SetControlPoints(CcControlPoint[,] cPoints, double uLength, double vLength)
        {
            var success = true;
            // The loop bounds are doubles compared with int indices. Callers pass the whole
            // counts.
            for (var i = 0; i < uLength; i++)
            {
                for (var j = 0; j < vLength; j++)
                {
                    if (!this.SetControlPoint(i, j, cPoints[i, j].Location, cPoints[i, j].Weight))
                    {
                        success = false;
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// Sets the control point.
        /// </summary>
        /// <param name="cPoints">The c points.</param>
        /// <returns>If the method succeeds true, otherwise false.</returns>
        private bool SetControlPoints(IEnumerable<CcControlPoint> cPoints)
        {
            // The count must equal CountU*CountV exactly. Otherwise nothing is written and false
            // is returned.
            if (cPoints == null || cPoints.Count() != this.ControlPointsCountU * this.ControlPointsCountV)
            {
                return false;
            }
            var cPointsArray = cPoints.ToArray();
            var success = true;
            for (var i = 0; i < ControlPointsCountU; i++)
            {
                for (var j = 0; j < ControlPointsCountV; j++)
                {
                    var id = j + (i * ControlPointsCountV);
                    // A failed point does not stop the loop. The remaining points are still
                    // written, and false is returned at the end.
                    if (!this.SetControlPoint(i, j, cPointsArray[id].Location, cPointsArray[id].Weight))
                    {
                        success = false;
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// Setzt bei Bedarf den Knoten u[index] auf den neuen Wert value.
        /// </summary>
        /// <param name="index">zu änderndes Element des u-Knoten-Vektors</param>
        /// <param name="value">Wert</param>
        public void SetKnotU(int index, double value)
        {
            _nurbsSurface.KnotsU[index] = value;
            // Only when a four-edge brep exists are edges 0 and 2, which run in U, kept in step.
            // This happens only if their degree matches DegreeU.
            if (SurfaceBrep != null
                && SurfaceBrep.OuterBoundary != null
                && SurfaceBrep.OuterBoundary.Edges.Count == 4)
            {
                if (SurfaceBrep.OuterBoundary.Edges[0] is CcNurbsCurve
                    && SurfaceBrep.OuterBoundary.Edges[0].Degree == DegreeU)
                {
                    (SurfaceBrep.OuterBoundary.Edges[0] as CcNurbsCurve).SetKnot(index, value);
                }
                if (SurfaceBrep.OuterBoundary.Edges[2] is CcNurbsCurve
                    && SurfaceBrep.OuterBoundary.Edges[2].Degree == DegreeU)
                {
                    (SurfaceBrep.OuterBoundary.Edges[2] as CcNurbsCurve).SetKnot(index, value);
                }
            }
        }

        /// <summary>
        /// Setzt bei Bedarf den Knoten v[index] auf den neuen Wert value.
        /// </summary>
        /// <param name="index">zu änderndes Element des v-Knoten-Vektors</param>
        /// <param name="value">Wert</param>
        public void SetKnotV(int index, double value)
        {
            // Edges 1 and 3 run in V and mirror the V knots under the same degree condition.
            _nurbsSurface.KnotsV[index] = value;
            if (SurfaceBrep != null
                && SurfaceBrep.OuterBoundary != null
                && SurfaceBrep.OuterBoundary.Edges.Count == 4)
            {
                if (SurfaceBrep.OuterBoundary.Edges[1] is CcNurbsCurve
                    && SurfaceBrep.OuterBoundary.Edges[1].Degree == DegreeV)
                {
                    (SurfaceBrep.OuterBoundary.Edges[1] as CcNurbsCurve).SetKnot(index, value);
                }

                if (SurfaceBrep.OuterBoundary.Edges[3] is CcNurbsCurve
                    && SurfaceBrep.OuterBoundary.Edges[3].Degree == DegreeV)
                {
                    (SurfaceBrep.OuterBoundary.Edges[3] as CcNurbsCurve).SetKnot(index, value);
                }
            }
        }
        /// <summary>
        /// Setzt eine gleichmäßige (uniform) Knotenfolge für die Fläche in u- und v-Richtung.
        /// </summary>
        public void SetUniformKnotVectors()
        {
            SetUniformKnotVectorU();
            SetUniformKnotVectorV();
        }
        /// <summary>
        /// Setzt eine gleichmäßige (uniform) Knotenfolge für die Fläche in u-Richtung.
        /// </summary>
        public void SetUniformKnotVectorU()
        {
            // der uniform Knotenvektor hat immer eine erhöhte Multiplizität am Anfang und am Ende:
            var cntMultiplicity = _nurbsSurface.OrderU - 1;
            // die 'Nutz-Knoten' (zw. den erhöhten Multiplizitäten):
            var cntNutzknoten = _nurbsSurface.KnotsU.Count - 2 * cntMultiplicity;

            // linke erhöhte Multiplizität anfügen:
            for (var i = 0; i < cntMultiplicity; i++)
            {
                _nurbsSurface.KnotsU[i] = 0.0;
            }
            // zw. den 'linken' und 'rechten' Knoten die aktuellen Nutzknoten anhängen.
            for (var i = cntMultiplicity; i < cntMultiplicity + cntNutzknoten; i++)
            {
                // Interior knots are spaced evenly over (0,1), excluding both ends, so the domain
                // becomes [0,1].
                var nutzknoten = ((i - cntMultiplicity + 1.0) / (cntNutzknoten + 1.0));
                _nurbsSurface.KnotsU[i] = nutzknoten;
            }
            // rechte erhöhte Multiplizität anfügen:
            for (var i = cntMultiplicity + cntNutzknoten; i < _nurbsSurface.KnotsU.Count; i++)
            {
                _nurbsSurface.KnotsU[i] = 1.0;
            }
        }
        /// <summary>
        /// Setzt eine gleichmäßige (uniform) Knotenfolge für die Fläche in v-Richtung.
        /// </summary>
        public void SetUniformKnotVectorV()
        {
            // der uniform Knotenvektor hat immer eine erhöhte Multiplizität am Anfang und am Ende:
            var cntMultiplicity = _nurbsSurface.OrderV - 1;
            // die 'Nutz-Knoten' (zw. den erhöhten Multiplizitäten):
            var cntNutzknoten = _nurbsSurface.KnotsV.Count - 2 * cntMultiplicity;

            // linke erhöhte Multiplizität anfügen:
            for (var i = 0; i < cntMultiplicity; i++)
            {
                _nurbsSurface.KnotsV[i] = 0.0;
            }
            // zw. den 'linken' und 'rechten' Knoten die aktuellen Nutzknoten anhängen.
            for (var i = cntMultiplicity; i < cntMultiplicity + cntNutzknoten; i++)
            {
                var nutzknoten = ((i - cntMultiplicity + 1.0) / (cntNutzknoten + 1.0));
                _nurbsSurface.KnotsV[i] = nutzknoten;
            }
            // rechte erhöhte Multiplizität anfügen:
            for (var i = cntMultiplicity + cntNutzknoten; i < _nurbsSurface.KnotsV.Count; i++)
            {
                _nurbsSurface.KnotsV[i] = 1.0;
            }
        }
        /// <summary>
        /// Updates the geometry manually.
        /// </summary>
        public void UpdateGeometryManually()
        {
            this.UpdateGeometry();
        }
        /// <summary>
        /// Checks if surface is planar with planarity tolerance of <see cref="CcSettings.PlanarityTolerance"/>
        /// </summary>
        /// <returns>True if the surface is planar within the given tolerance, otherwise false.</returns>
        public bool GetIsPlanar()
        {
            return _nurbsSurface.TryGetPlane(out var plane,CcSettings.PlanarityTolerance);
        }
        /// <summary>
        /// Checks if surface is planar with planarity tolerance.
        /// </summary>
        /// <param name="tolerance">Maximum allowable distance from the corners and interior to the plane</param>
        /// <returns>True if the surface is planar within the given tolerance, otherwise false.</returns>
        public bool GetIsPlanar(double tolerance)
        {
            return _nurbsSurface.TryGetPlane(out var plane, tolerance);
        }
        /// <summary>
        /// Tries to get a plane as representation for the surface
        /// </summary>
        /// <param name="plane">The result plane.</param>
        /// <returns>True if the surface is planar, otherwise false.</returns>
        public bool TryGetPlane(out CcPlane plane)
        {
            var success = _nurbsSurface.TryGetPlane(out var p, CcSettings.PlanarityTolerance);
            plane = p;
            return success;
        }
        /// <summary>
        /// Tries to get a plane as representation for the surface
        /// </summary>
        /// <param name="plane">The result plane.</param>
        /// <param name="tolerance">Maximum allowable distance from the corners and interior to the plane</param>
        /// <returns>True if the surface is planar, otherwise false.</returns>
        public bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            var success = _nurbsSurface.TryGetPlane(out var p, tolerance);
            plane = p;
            return success;
        }
        /// <summary>
        /// Splits a closed surface into two new surfaces
        /// </summary>
        /// <returns>The two halves split at the middle of the closed direction (U first, then V),
        /// or <c>null</c> when the surface is not closed or the split failed.</returns>
        public CcNurbsSurface[] SplitClosed()
        {
            // U is preferred when the surface is closed in both directions. Only one direction is
            // split.
            var direction = IsClosedInU ? 0 : IsClosedInV ? 1 : -1;
            if (direction < 0) { return null; }
            var interval = direction == 0 ? DomainU : DomainV;
            var domainMid = interval.Mid;
            var splitSurface = _nurbsSurface.Split(direction, domainMid);
            // If the split does not give exactly two NURBS halves, null is returned.
            if (splitSurface == null || splitSurface.Length != 2 || !splitSurface.All(h => h is NurbsSurface)) { return null; }
            var result0 = CcNurbsSurface.Create(true, splitSurface[0] as NurbsSurface);
            var result1 = CcNurbsSurface.Create(true, splitSurface[1] as NurbsSurface);
            return new[] { result0, result1 };
        }
        /// <summary>
        /// Normalizes the knot vector in U-driection of the surface.
        /// </summary>
        public void NormalizeKnotVectorU()
        {
            var newKnots = CcNurbsCurve.NormalizeKnotVector(this._nurbsSurface.KnotsU);
            for (var i = 0; i < this.KnotsCountU; i++)
            {
                this._nurbsSurface.KnotsU[i] = newKnots[i];
            }
        }
        /// <summary>
        /// Normalizes the knot vector in v-direction of the surface.
        /// </summary>
        public void NormalizeKnotVectorV()
        {
            var newKnots = CcNurbsCurve.NormalizeKnotVector(this._nurbsSurface.KnotsV);
            for (var i = 0; i < this.KnotsCountV; i++)
            {
                this._nurbsSurface.KnotsV[i] = newKnots[i];
            }
        }
        /// <summary>
        /// Normalizes the knot vectors u and v of the surface.
        /// </summary>
        public void NormalizeKnotVectors()
        {
            this.NormalizeKnotVectorU();
            this.NormalizeKnotVectorV();
        }

        #endregion //public


        #region internal

        public override bool UpdateBrep(CcBrep brep)
        {
            var surfaceBrep = brep as CcSurfaceBrep;
            // The centroid and normal are taken at the parameter midpoint, which is not the area
            // centroid.
            surfaceBrep.Centroid = this.PointAt(this.DomainU.Mid, this.DomainV.Mid);
            surfaceBrep.NormalAtCentroid = this.NormalAt(this.DomainU.Mid, this.DomainV.Mid);
            // Non-planar surfaces, and planar ones whose plane cannot be fitted, both get
            // CcPlane.Unset.
            if (_nurbsSurface.IsPlanar(CcSettings.PlanarityTolerance))
            {
                if (_nurbsSurface.TryGetPlane(out var plane, CcSettings.PlanarityTolerance))
                {
                    surfaceBrep.Plane = plane;
                }
                else { surfaceBrep.Plane = CcPlane.Unset; }
            }
            else { surfaceBrep.Plane = CcPlane.Unset; }
            return true;
        }
        internal override CcBrep CreateBrep()
        {
            var brep = new CcSurfaceBrep(this);
            // GetBoundaryCurves may return null. AddRange then throws.
            brep.OuterBoundary.Edges.AddRange(this.GetBoundaryCurves());
            // Each original edge is matched to the boundary edge whose end points lie closest,
            // trying both orientations.
            if (OriginOuterCurves != null && OriginOuterCurves.Count <= 4)
            {
                OriginOuterBoundaryMap = new Dictionary<CcSimpleCurve, CcNurbsCurve>();
                foreach (var originOuterCurve in OriginOuterCurves)
                {
                    CcSimpleCurve closestCurve = null;
                    var smallestDistance = double.MaxValue;
                    var isFlipped = false;
                    foreach (var currentBoundaryEdge in brep.OuterBoundary.Edges)
                    {
                        // "ToFlipped" sums the start-to-start and end-to-end distances, so when it
                        // is smaller, the orientations agree.
                        var distanceToFlipped = originOuterCurve.PointAtStart.DistanceTo(currentBoundaryEdge.PointAtStart)
                                                + originOuterCurve.PointAtEnd.DistanceTo(currentBoundaryEdge.PointAtEnd);
                        var distanceUnFlipped = originOuterCurve.PointAtStart.DistanceTo(currentBoundaryEdge.PointAtEnd)
                                                + originOuterCurve.PointAtEnd.DistanceTo(currentBoundaryEdge.PointAtStart);
                        var smallest = Math.Min(distanceToFlipped, distanceUnFlipped);
                        if (smallest < smallestDistance)
                        {
                            isFlipped = distanceToFlipped < distanceUnFlipped;
                            smallestDistance = smallest;
                            closestCurve = currentBoundaryEdge;
                        }
                    }
                    if (isFlipped)
                    {
                        // Parents of the original vertices are carried over to the matching new
                        // vertices, except the original outer curves themselves, so neighbouring
                        // geometry stays connected.
                        foreach (var originParent in originOuterCurve.VertexAtStart.Parents
                                     .Where(i => !OriginOuterCurves.Contains(i)))
                        {
                            closestCurve.VertexAtStart.AddParent(originParent);
                        }
                        foreach (var originParent in originOuterCurve.VertexAtEnd.Parents
                                     .Where(i => !OriginOuterCurves.Contains(i)))
                        {
                            closestCurve.VertexAtEnd.AddParent(originParent);
                        }
                    }
                    else
                    {
                        foreach (var originParent in originOuterCurve.VertexAtStart.Parents
                                     .Where(i => !OriginOuterCurves.Contains(i)))
                        {
                            closestCurve.VertexAtEnd.AddParent(originParent);
                        }
                        foreach (var originParent in originOuterCurve.VertexAtEnd.Parents
                                     .Where(i => !OriginOuterCurves.Contains(i)))
                        {
                            closestCurve.VertexAtStart.AddParent(originParent);
                        }
                    }
                    OriginOuterBoundaryMap[originOuterCurve] = closestCurve as CcNurbsCurve;
                    // The new edge takes over the original edge's parents, replacing any it had.
                    closestCurve.SetParents(new HashSet<CcGeometryBase>(originOuterCurve.Parents));
                }
            }

            if (!this.UpdateBrep(brep)) { return null; }

            // Edges 0 and 1 run with the loop, and edges 2 and 3 against it, as built in
            // GetBoundaryCurves.
            brep.OuterBoundary.EdgesOrientations = new List<bool> { true, true, false, false };

            // The vertices are listed in loop order: (0,0), (U,0), (U,V), (0,V).
            brep.OuterBoundary.Vertices.Add(brep.OuterBoundary.Edges[0].VertexAtStart);
            brep.OuterBoundary.Vertices.Add(brep.OuterBoundary.Edges[0].VertexAtEnd);
            brep.OuterBoundary.Vertices.Add(brep.OuterBoundary.Edges[2].VertexAtEnd);
            brep.OuterBoundary.Vertices.Add(brep.OuterBoundary.Edges[2].VertexAtStart);
            brep.SurfaceBrepType = CcSurfaceBrepType.Nurbs;
            brep.CalculateAreaAndBBFromMesh();
            return brep;
        }
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!this.IsValid) { return null; }
            return new CcNurbsSurface(this, copyHoles);
        }
        protected override bool GetIsValid()
        {
            return _nurbsSurface.IsValid;
        }
        /// <summary>
        /// Executes a validation evaluating operations.
        /// </summary>
        /// <remarks>
        /// Validation should zero class members, if they fails a validation. Setting evaluation dependent members is allowed and can useful for logging purposes.
        /// </remarks>
        protected override void ValidateObject()
        {
            return;
        }

        /// <summary>
        /// Scales the CcObject
        /// </summary>
        /// <param name="scaleCenter">Center point for scaling, unitless.</param>
        /// <param name="scaleVector">Factor for scaling, unitless.</param>
        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            base.ScaleObject(scaleCenter, scaleVector);
            // Each coordinate is scaled about the centre as p + (s-1)(p-c). Example: p=3, c=1, s=2
            // gives 5. The weights are kept.
            for (var i = 0; i < _nurbsSurface.Points.CountU; i++)
            {
                for (var j = 0; j < _nurbsSurface.Points.CountV; j++)
                {
                    // A failed read stops scaling partway, leaving some points scaled and some
                    // not.
                    if (!_nurbsSurface.Points.GetPoint(i, j, out Point3d controlPoint)) { return; }

                    var newPoint = Point3d.Origin;
                    newPoint.X = ((scaleVector.X - 1.0) * (controlPoint.X - scaleCenter.X)) + controlPoint.X;
                    newPoint.Y = ((scaleVector.Y - 1.0) * (controlPoint.Y - scaleCenter.Y)) + controlPoint.Y;
                    newPoint.Z = ((scaleVector.Z - 1.0) * (controlPoint.Z - scaleCenter.Z)) + controlPoint.Z;
                    this._nurbsSurface.Points.SetPoint(i, j, newPoint, _nurbsSurface.Points.GetWeight(i, j));
                }
            }
        }

        /// <summary>
        /// Translates this CcObject
        /// </summary>
        /// <param name="translationVector">Translation Vector</param>
        protected override void TranslateObject(CcVector3d translationVector)
        {
            base.TranslateObject(translationVector);
            _nurbsSurface.Translate(translationVector);
        }

        /// <summary>
        /// Rotates this CcObject
        /// </summary>
        /// <param name="angleRadians">The angle radians.</param>
        /// <param name="rotationAxis">The rotation axis.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);
            _nurbsSurface.Rotate(angleRadians, rotationAxis, rotationCenter);
        }

        /// <summary>
        /// Transforms this CcObject
        /// </summary>
        /// <param name="tMatrix">Transformation Matrix</param>
        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            base.TransformObject(ref tMatrix);
            _nurbsSurface.Transform(tMatrix);
        }
        /// <summary>
        /// Create four local coordinatesystems for this surface.
        /// <para>At (0.25, 0.25)</para>
        /// <para>At (0.25, 0.75)</para>
        /// <para>At (0.75, 0.25)</para>
        /// <para>At (0.75, 0.75)</para>
        /// </summary>
        /// <param name="shellProperties">Shell properties with base vector, origin orientation and more</param>
        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            if (!IsValid)
            {
                shellProperties.LCSs = null;
                return;
            }
            var lcsListToReturn = new List<CcCoordinateSystem>();
            for (var i = 0; i < CcSettings.Shell2dLCSsAtNormU.Length; i++)
            {
                for (var j = 0; j < CcSettings.Shell2dLCSsAtNormV.Length; j++)
                {
                    // The normalized fractions from the settings are mapped into the actual
                    // domain. Example: 0.25 on [0,4] gives 1.
                    var tempU = this.DomainU.T0 + CcSettings.Shell2dLCSsAtNormU[i] * (DomainU.T1 - DomainU.T0);
                    var tempV = this.DomainV.T0 + (CcSettings.Shell2dLCSsAtNormV[j] * (DomainV.T1 - DomainV.T0));
                    var tempOrigin = PointAt(tempU, tempV);
                    var normal = NormalAt(tempU, tempV);
                    // The normal is flipped before building the frame, so the local Z follows the
                    // shell orientation.
                    if (shellProperties.OrientationReversed) { normal = -normal; }
                    var orthoXYZ = CcOrthonormalXYZ.CreateFromZX(normal, shellProperties.VectorV1);
                    lcsListToReturn.Add(CcCoordinateSystem.Create(tempOrigin, orthoXYZ));
                }
            }
            shellProperties.LCSs = lcsListToReturn;
        }
        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            // Planar surfaces use the single-plane check. Curved ones are sampled on a grid.
            var plane = this.Plane;
            if (plane.IsValid)
            {
                this.ValidateVectorV1Planar(shellProperties);
                return;
            }
            //With 20 x 20 testpoints we walk nearly over each segment of the mesh.
            double steps1 = 20;
            double steps2 = 20;
            double step1 = this.DomainU.Length / steps1;
            double step2 = this.DomainV.Length / steps2;
            // The bounds are inclusive, giving 21x21 samples including the domain edges. V1 is
            // invalid wherever it is parallel to a normal.
            for (var iU = 0; iU <= steps1; iU++)
            {
                for (int iV = 0; iV <= steps2; iV++)
                {
                    double u = this.DomainU.T0 + (iU * step1);
                    double v = this.DomainV.T0 + (iV * step2);
                    if (this.NormalAt(u, v).IsParallelTo(shellProperties.VectorV1, CcSettings.AngleTolerance) != 0)
                    {
                        shellProperties.IsValid = false;
                        return;
                    }
                }
            }
            shellProperties.IsValid = true;
            return;
        }
        #endregion //internal

        #endregion //methods

        #region Overrides of Object

        /// <summary>
        /// Information about the object
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> containing a fully qualified type name.
        /// </returns>
        public override string ToString()
        {
            var cEdges = new StringBuilder();
            if (SurfaceBrep != null)
            {
                for (var i = 0; i < SurfaceBrep.OuterBoundary.Edges.Count; i++)
                {
                    cEdges.Append(SurfaceBrep.OuterBoundary.Edges[i].Id);
                    // Edges are compared by reference with the last one, so a separator is written
                    // between edges only.
                    if (!ReferenceEquals(SurfaceBrep.OuterBoundary.Edges[i], SurfaceBrep.OuterBoundary.Edges[SurfaceBrep.OuterBoundary.Edges.Count - 1]))
                    {
                        cEdges.Append(", ");
                    }
                }
            }
            return string.Format(CultureInfo.InvariantCulture, "Nurbs surface {0} ({1}, (DegreeU={2}, DegreeV={3}, ControlPointsU={4}, ControlPointsV={5}))",
                Id, cEdges.ToString(), DegreeU, DegreeV, ControlPointsCountU, ControlPointsCountV);
        }

        #endregion //Overrides of Object
    }
}
