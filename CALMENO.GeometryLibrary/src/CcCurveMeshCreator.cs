/*
 * Builds CcCurveMesh buffers from curve geometry. CreateCurveMesh picks a builder by the owning
 * curve's CurveType. Each brep overload casts brep.Owner to the matching curve class and hands its
 * geometry to a typed overload. Those overloads check validity and approximate the shape to points
 * at the requested SmoothingQuality. Most then pass the points to CreateCurveMeshFromVertices,
 * which stores the vertices and, when level includes Lines, a chain of index pairs that is closed
 * back to the start for closed curves. Invalid input gives null rather than an empty mesh, and
 * NURBS meshes can also carry a control polygon and sample points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    internal static class CcCurveMeshCreator
    {
        /// <summary>
        /// Returns null for a null brep and for Unknown, RegularPolygon and any type not listed.
        /// Polycurve and RoundedPolyline share the compound-curve builder.
        /// </summary>
        internal static CcCurveMesh CreateCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            if (brep == null)
            {
                return null;
            }

            switch ((brep.Owner as CcCurve).CurveType)
            {
                case CcCurveType.Line:
                    return CreateLineCurveMesh(brep, quality, level);

                case CcCurveType.Circle:
                    return CreateCircleCurveMesh(brep, quality, level);

                case CcCurveType.CircularArc:
                    return CreateCircularArcCurveMesh(brep, quality, level);

                case CcCurveType.Spiral:
                    return CreateSpiralCurveMesh(brep, quality, level);

                case CcCurveType.Ellipse:
                    return CreateEllipseCurveMesh(brep, quality, level);

                case CcCurveType.EllipticArc:
                    return CreateEllipticArcCurveMesh(brep, quality, level);

                case CcCurveType.NurbsCurve:
                    return CreateNurbsCurveMesh(brep, quality, level);

                case CcCurveType.Polycurve:
                case CcCurveType.RoundedPolyline:
                    return CreatePolyCurveMesh(brep, quality, level);

                case CcCurveType.Polyline:
                    return CreatePolylineCurveMesh(brep, quality, level);

                case CcCurveType.Unknown:
                case CcCurveType.RegularPolygon:
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// The quality argument is not used; a line mesh always has exactly two vertices.
        /// </summary>
        internal static CcCurveMesh CreateLineCurveMesh(CcCurveBrep brep, SmoothingQuality qualitiy, CcCurveMeshLevel level)
        {
            return CreateLineCurveMesh((brep.Owner as CcLineCurve).LineSegment, level);
        }

        /// <summary>
        /// Vertices are always set, but LinesIndices is set only when level includes Lines, so
        /// without that flag the mesh has vertices and no segments.
        /// </summary>
        internal static CcCurveMesh CreateLineCurveMesh(CcLineSegment line, CcCurveMeshLevel level)
        {
            if (!line.IsValid)
            {
                return null;
            }

            var mesh = new CcCurveMesh();

            mesh.LinesVertices = new CcPointList(new CcPoint3d[] { line.StartPoint, line.EndPoint });

            if (level.HasFlag(CcCurveMeshLevel.Lines))
            {
                mesh.LinesIndices = new List<int>() { 0, 1};
            }

            return mesh;
        }

        /// <summary>
        /// Samples the line with line.Approximate(numSegments) and links consecutive vertices, so
        /// three vertices give [0,1,1,2].
        /// </summary>
        internal static CcCurveMesh CreateLineCurveMesh(CcLineSegment line, int numSegments, CcCurveMeshLevel level)
        {
            if (!line.IsValid)
            {
                return null;
            }

            var mesh = new CcCurveMesh();

            var vertices = line.Approximate(numSegments);
            mesh.LinesVertices = new CcPointList(vertices);

            if (level.HasFlag(CcCurveMeshLevel.Lines))
            {
                mesh.LinesIndices = new List<int>();
                for (var i = 0; i < vertices.Length - 1; i++)
                {
                    mesh.LinesIndices.Add(i);
                    mesh.LinesIndices.Add(i + 1);
                }
            }

            return mesh;
         }

        internal static CcCurveMesh CreateCircularArcCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            return CreateCircularArcCurveMesh((brep.Owner as CcCircularArcCurve).CircularArc, quality, level);
        }

        /// <summary>
        /// A null approximation gives null. The arc is passed as open, so no pair joins the last
        /// point to the first.
        /// </summary>
        internal static CcCurveMesh CreateCircularArcCurveMesh(CcCircularArc arc, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            if (!arc.IsValid)
            {
                return null;
            }

            var vertices = arc.Approximate(quality);

            return vertices == null
                ? null
                : CreateCurveMeshFromVertices(vertices, false, level);
        }

        internal static CcCurveMesh CreateCircleCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            return CreateCircleCurveMesh((brep.Owner as CcCircleCurve).Circle, quality, level);
        }

        internal static CcCurveMesh CreateCircleCurveMesh(CcCircle circle, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            if (!circle.IsValid)
            {
                return null;
            }

            // Passed as closed, so a closing pair is added unless the approximation already ends
            // on its first point. The ellipse builder below does the same.
            return CreateCurveMeshFromVertices(circle.Approximate(quality), true, level);
        }

        internal static CcCurveMesh CreateSpiralCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            return CreateSpiralCurveMesh((brep.Owner as CcSpiralCurve).Spiral, quality, level);
        }

        internal static CcCurveMesh CreateSpiralCurveMesh(CcSpiral spiral, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            if (!spiral.IsValid)
            {
                return null;
            }

            return CreateCurveMeshFromVertices(spiral.Approximate(quality), false, level);
        }
        
        internal static CcCurveMesh CreateEllipticArcCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            return CreateEllipticArcCurveMesh((brep.Owner as CcEllipticArcCurve).EllipticArc, quality, level);
        }

        internal static CcCurveMesh CreateEllipticArcCurveMesh(CcEllipticArc arc, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            if (!arc.IsValid)
            {
                return null;
            }
            return CreateCurveMeshFromVertices(arc.Approximate(quality), false, level);
        }
        
        internal static CcCurveMesh CreateEllipseCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            return CreateEllipseCurveMesh((brep.Owner as CcEllipseCurve).Ellipse, quality, level);
        }

        internal static CcCurveMesh CreateEllipseCurveMesh(CcEllipse ellipse, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            if (!ellipse.IsValid)
            {
                return null;
            }

            return CreateCurveMeshFromVertices(ellipse.Approximate(quality), true, level);
        }

        internal static CcCurveMesh CreateNurbsCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            var nurbs = brep.Owner as CcNurbsCurve;
            // Validity is checked on the brep, not on the cast NURBS curve.
            if (!brep.IsValid)
            {
                return null;
            }

            // The curve itself chooses the number of approximation segments for the given quality;
            // a null approximation gives null.
            var vertices = nurbs.Approximate(nurbs.ApproximationSegmentsCount(quality));
            if (vertices == null)
            {
                return null;
            }

            var mesh = CreateCurveMeshFromVertices(vertices, false, level);
            
            if (level.HasFlag(CcCurveMeshLevel.ControlLines))
            {
                var cvs = new CcPointList(nurbs.ControlPointsCount);
                foreach (var cp in nurbs.ControlPoints)
                {
                    cvs.Add(cp.Location);
                }

                mesh.LinesControlVertices = cvs;

                // The control polygon is always left open: control points are chained in order, so
                // four points give [0,1,1,2,2,3] with no pair back to the start.
                var indices = new List<int>() { 0 };
                for (int i = 1; i < cvs.Count - 1; i++)
                {
                    indices.Add(i);
                    indices.Add(i);
                }
                indices.Add(cvs.Count - 1);
                mesh.LinesControlIndices = indices;
            }

            // Sample points are stored as loose points only when the flag is set and at least one
            // sample exists; they get no indices.
            if (level.HasFlag(CcCurveMeshLevel.InterpolationPoints) && nurbs.SamplePoints != null
                && nurbs.SamplePoints.Count() > 0)
            {
                var interpolationPoints = new CcPointList(nurbs.SamplePoints.Count());
                foreach (var cp in nurbs.SamplePoints)
                {
                    interpolationPoints.Add(cp);
                }

                mesh.PointsInterpolationVertices = interpolationPoints;
            }

            return mesh;
        }

        /// <summary>
        /// Concatenates the segment curves' approximations in order, reversing each one whose
        /// SegmentOrientations entry is false. The last point of each piece is dropped because the
        /// next piece starts there, and the curve's end vertex is appended once at the end. Two
        /// pieces [a,b,c] and [c,d,e] give a,b,c,d plus end vertex e.
        /// </summary>
        internal static CcCurveMesh CreatePolyCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            var polyCurve = brep.Owner as CcCompoundCurve;
            var vertices = new List<CcPoint3d>();
            for (var i = 0; i < polyCurve.SegmentCurves.Count; i++)
            {
                var segCurveVertices = polyCurve.SegmentCurves[i].Approximate(quality).ToList();
                // Pieces with fewer than two points hold no segment and are skipped.
                if (segCurveVertices.Count < 2)
                {
                    continue;
                }
                if (!polyCurve.SegmentOrientations[i])
                {
                    segCurveVertices.Reverse();
                }
                segCurveVertices.RemoveAt(segCurveVertices.Count - 1);

                vertices.AddRange(segCurveVertices);
            }

            vertices.Add(polyCurve.VertexAtEnd.Location);

            return CreateCurveMeshFromVertices(vertices.ToArray(), polyCurve.IsClosed, level);
        }

        internal static CcCurveMesh CreatePolylineCurveMesh(CcCurveBrep brep, SmoothingQuality quality, CcCurveMeshLevel level)
        {
            var polyline = brep.Owner as CcPolylineCurve;
            if (!polyline.Polyline.IsValid)
            {
                return null;
            }

            // Uses the polyline's own points; IsClosed decides whether a closing pair is added.
            return  CreateCurveMeshFromVertices(polyline.Polyline.ToArray(), polyline.IsClosed, level);
        }

        /// <summary>
        /// Returns null for null input, and an empty mesh with all buffers null for an empty array.
        /// Otherwise every vertex is stored, and with Lines the indices form a chain: 0, each inner
        /// index twice, then the last. Four vertices give [0,1,1,2,2,3]: three pairs and 2n-2
        /// entries.
        /// </summary>
        internal static CcCurveMesh CreateCurveMeshFromVertices(CcPoint3d[] vertices, bool closed, CcCurveMeshLevel level)
        {
            if (vertices == null)
            {
                return null;
            }

            var mesh = new CcCurveMesh();

            int numVertices = vertices.Count();
            if (numVertices == 0)
            {
                return mesh;
            }

            mesh.LinesVertices = new CcPointList(numVertices);
            mesh.LinesVertices.AddRange(vertices);

            if (level.HasFlag(CcCurveMeshLevel.Lines))
            {
                var indices
                    = new List<int>(numVertices * 2 - 2)
                    {
                        0
                    };

                for (int i = 1; i < numVertices - 1; i++)
                {
                    indices.Add(i);
                    indices.Add(i);
                }

                // With a single vertex this gives [0,0], one pair of zero length.
                indices.Add(numVertices - 1);

                // The closing pair (n-1, 0) is added only when the first and last points differ by
                // CcPoint3d's != operator. Four distinct vertices then give [0,1,1,2,2,3,3,0].
                if (closed && vertices.First() != vertices.Last())
                {
                    indices.Add(numVertices - 1);
                    indices.Add(0);
                }

                mesh.LinesIndices = indices;
            }

            return mesh;
        }
    }
}
