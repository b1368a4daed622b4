/*
 * Wraps one GmObject as an item that GmBvh can sort, box and test, reading bounding box, centroid
 * and vertices live from the object's CcGeometry, so these values follow the geometry rather than
 * being stored here. GmBvh partitions its leaf array by Center, builds node boxes from BoundingBox
 * and Vertices, and calls IntersectsRay on each leaf in a node the ray reaches. IntersectsRay
 * first drops leaves that are not Intersectable, then picks one test by geometry kind: point
 * distance, curve-curve intersection, or, for surfaces, solids and interfaces, either an exact or
 * triangle test in solid mode or a test against mesh edge lines otherwise.
 */
using CALMENO.GeometryLibrary;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// A geometry leaf that will be filled with triangles and will become a member of the BVH tree
    /// </summary>
    public class GmBvhLeaf
    {
        /// <summary>
        /// Creates new leaf ready for triangles
        /// </summary>
        /// <param name="parentGeometry">An interface that must be implemented by all objects that are updated together with CAD</param>
        public GmBvhLeaf(GmObject parentGeometry)
        {
            ParentGeometry = parentGeometry;
        }

        /// <summary>
        /// An interface that must be implemented by all objects that are updated together with CAD
        /// </summary>
        public GmObject ParentGeometry { get; private set; }

        /// <summary>
        /// A geometry object, that has this object as child in BVH
        /// </summary>
        public CcGeometryBase ParentCcGeometry => ParentGeometry.CcGeometry;

        /// <summary>
        /// Does the geometry exist in the model region
        /// </summary>
        public bool IsValid => ParentGeometry.IsValid;

        /// <summary>
        /// The bounding box of the geometry
        /// </summary>
        public CcBoundingBox BoundingBox => ParentCcGeometry.BoundingBox;

        /// <summary>
        /// The center of bounding box
        /// </summary>
        public CcPoint3d Center => ParentCcGeometry.Centroid;

        /// <summary>
        /// Gets all vertices from the geometry whose activity status is used for BVH search
        /// </summary>
        public CcPoint3d[] Vertices 
        { 
            get
            {           
                // Each read collects the vertices again and builds a new array, so callers that
                // loop over leaves pay this cost every time they touch the property.
                CcGeometryOrganizer.GetAllVertices(new[] { ParentCcGeometry }, CcBoundaryType.All, out var ptList);
                return ptList.Select(v => v.Location).ToArray();
            }
        }
       
        /// <summary>
        /// Is the leaf taking part in the search for outer geometry
        /// </summary>
        public bool Intersectable
        {
            get
            {
                // A leaf is skipped if the object or its layer is hidden, frozen or locked; any
                // one of these six conditions is enough. Such leaves stay in the tree and still
                // shape the node boxes, but IntersectsRay never reports them.
                if (!ParentGeometry.IsVisible || ParentGeometry.IsFrozen || ParentGeometry.IsLocked ||
                    !ParentGeometry.IsLayerVisible || ParentGeometry.Layer.IsFrozen || ParentGeometry.Layer.IsLocked)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IntersectsRay(CcRay ray, double pointTolerance, double curveTolerance, double surfaceLineTolerance, double solidLineTolerance, double interface2dLineTolerance, double interface3dLineTolerance, bool solidMode, out double[] rayParameters)
        {
            // Every false return leaves this null; callers must read it only after a true result,
            // as GmBvh does.
            rayParameters = null;

            if (!Intersectable)
            {
                return false;
            }

            // Points are matched on the GmObject type, not on the CcGeometry, and are handled
            // before the ray curve is built, since they need only a distance check.
            if (ParentGeometry is GmPoint point)
            {
                if (ray.DistanceTo(point.Location) <= pointTolerance)
                {
                    // The reported parameter is the ray position closest to the point, not an
                    // exact crossing.
                    rayParameters = new[] { ray.ClosestParameter(point.Location) };
                    return true;
                }
                return false;
            }

            // The ray is cast to a line segment and wrapped as a line curve once; every later
            // branch reuses this curve or its LineSegment.
            var rayCurve = CcLineCurve.Create((CcLineSegment)ray);
            if (ParentCcGeometry is CcCurve curve)
            {
                if (CcIntersection.CurveCurve(rayCurve, curve, out var firstCurveIntersectionParameters, out var secondCurveIntersectionParameters, curveTolerance))
                {
                    // Only the ray-side parameters are kept; the parameters on the hit curve are
                    // discarded.
                    rayParameters = firstCurveIntersectionParameters.ToArray();
                    return true;
                }
                return false;
            }

            bool intersectsRay;

            if (ParentCcGeometry is CcSurface surface)
            {
                if (solidMode)
                {
                    if(CcIntersection.CurveSurface(rayCurve, surface, out var curveSurfaceIntersection, out _))
                    {
                        var rayParameterList = new System.Collections.Generic.List<double>();

                        // Isolated crossings add one ray parameter each.
                        foreach (var intPoint in curveSurfaceIntersection.OfType<CcCurveIntersection_Point>())
                        {
                            rayParameterList.Add(intPoint.T);
                        }

                        // Where the ray runs along the surface, both ends of the overlap are
                        // added, so a single overlap gives two parameters, T1 and T2.
                        foreach (var intCurve in curveSurfaceIntersection.OfType<CcCurveIntersection_Curve>())
                        {
                            rayParameterList.Add(intCurve.T1);
                            rayParameterList.Add(intCurve.T2);
                        }

                        rayParameters = rayParameterList.ToArray();
                        return true;
                    }
                    return false;
                }
                else
                {
                    // Outside solid mode the surface is tested only through its mesh edge lines,
                    // with the surface line tolerance. The first edge hit returns at once, so at
                    // most one parameter is reported, and which one depends on the order of
                    // LinesSelection.
                    double cp = 0;
                    double segmentParameter = 0;

                    foreach (var lineSegment in surface.SurfaceMesh.LinesSelection)
                    {
                        if (CcIntersection.LineLine(rayCurve.LineSegment, lineSegment, out cp, out segmentParameter, surfaceLineTolerance, true))
                        {
                            rayParameters = new[] { cp };
                            intersectsRay = true;
                            return intersectsRay;
                        }
                    }

                    return false;
                }                
            }

            if (ParentCcGeometry is CcSolid solid)
            {
                if (solidMode)
                {
                    // Same collection as for surfaces: point crossings give T, overlaps give T1
                    // and T2.
                    if (CcIntersection.CurveSolid(rayCurve, solid, out var curveSolidIntersection, out _))
                    {
                        var rayParameterList = new System.Collections.Generic.List<double>();

                        foreach (var intPoint in curveSolidIntersection.OfType<CcCurveIntersection_Point>())
                        {
                            rayParameterList.Add(intPoint.T);
                        }

                        foreach (var intCurve in curveSolidIntersection.OfType<CcCurveIntersection_Curve>())
                        {
                            rayParameterList.Add(intCurve.T1);
                            rayParameterList.Add(intCurve.T2);
                        }

                        rayParameters = rayParameterList.ToArray();
                        return true;
                    }
                    return false;
                }
                else
                {
                    // Edge line test against the solid mesh with the solid line tolerance; the
                    // first hit wins.
                    double cp = 0;
                    double segmentParameter = 0;

                    foreach (var lineSegment in solid.SolidMesh.LinesSelection)
                    {
                        if (CcIntersection.LineLine(rayCurve.LineSegment, lineSegment, out cp, out segmentParameter, solidLineTolerance, true))
                        {
                            rayParameters = new[] { cp };
                            intersectsRay = true;
                            return intersectsRay;
                        }
                    }

                    return false;
                }
            }

            if (ParentCcGeometry is CcInterface2d interface2d)
            {
                if (solidMode)
                {
                    // In solid mode interface triangles are ray-cast with
                    // CcSettings.CoordinateTolerance, not with the interface tolerance passed in.
                    // Both Inside and Boundary count as hits, and only the first hit triangle's t
                    // is returned.
                    double t = 0;
                    double u = 0;
                    double v = 0;

                    foreach (var triangle in interface2d.SurfaceMesh.Triangles)
                    {
                        var relation = CcIntersection.TriangleRay(triangle, ray, false, CcSettings.CoordinateTolerance, out t, out u, out v);
                        if (relation == RayIntersectionRelation.Inside || relation == RayIntersectionRelation.Boundary)
                        {
                            rayParameters = new[] { t };
                            intersectsRay = true;
                            return intersectsRay;
                        }
                    }

                    return false;
                }
                else
                {
                    // Edge line test with the 2D interface tolerance; the first hit wins.
                    double cp = 0;
                    double segmentParameter = 0;

                    foreach (var lineSegment in interface2d.SurfaceMesh.LinesSelection)
                    {
                        if (CcIntersection.LineLine(rayCurve.LineSegment, lineSegment, out cp, out segmentParameter, interface2dLineTolerance, true))
                        {
                            rayParameters = new[] { cp };
                            intersectsRay = true;
                            return intersectsRay;
                        }
                    }

                    return false;
                }
            }

            if (ParentCcGeometry is CcInterface3d interface3d)
            {
                if (solidMode)
                {
                    double t = 0;
                    double u = 0;
                    double v = 0;

                    // Every surface mesh of the interface's solid mesh is scanned, triangle by
                    // triangle, and the search stops at the first Inside or Boundary hit.
                    foreach (var surfaceMesh in interface3d.SolidMesh.AllSurfaceMeshes)
                    {
                        foreach (var triangle in surfaceMesh.Triangles)
                        {
                            var relation = CcIntersection.TriangleRay(triangle, ray, false, CcSettings.CoordinateTolerance, out t, out u, out v);
                            if (relation == RayIntersectionRelation.Inside || relation == RayIntersectionRelation.Boundary)
                            {
                                rayParameters = new[] { t };
                                intersectsRay = true;
                                return intersectsRay;
                            }
                        }
                    }

                    return false;
                }
                else
                {
                    // Edge line test over the whole solid mesh with the 3D interface tolerance;
                    // the first hit wins.
                    double cp = 0;
                    double segmentParameter = 0;

                    foreach (var lineSegment in interface3d.SolidMesh.LinesSelection)
                    {
                        if (CcIntersection.LineLine(rayCurve.LineSegment, lineSegment, out cp, out segmentParameter, interface3dLineTolerance, true))
                        {
                            rayParameters = new[] { cp };
                            intersectsRay = true;
                            return intersectsRay;
                        }
                    }

                    return false;
                }
            }

            // Geometry that matches none of the kinds above never intersects the ray.
            return false;
        }
    }
}
