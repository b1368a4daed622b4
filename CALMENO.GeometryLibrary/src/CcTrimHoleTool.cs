/*
 * Builds trimmed and holed surfaces from curve loops or from existing hole surfaces. It refreshes
 * each surface's brep centroid, normal and bounding box from its mesh cells, and it merges an
 * outer polygon with its holes into one closed point loop joined by bridge edges. Curve loops
 * first go through SetupSurfaceBoundary into an ordered CcSurfaceBoundary, then CcTrimSurface or
 * CcHoleSurface creation, then UpdateBrepFromCells. CreateHole finds the bridge by casting a ray
 * and checking edge crossings, while TrimOrHole lets Clipper do the boolean and bridges with the
 * closest vertex pairs. Both polygon routines switch the global CcGlobals.FastMode to All and put
 * back the saved mode before returning a result.
 */
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Class <see cref="CcTrimHoleTool"/> defines Trim/Hole algorithm.
    /// </summary>
    public static class CcTrimHoleTool
    {
        /// <summary>
        /// Scale between double plane coordinates and Clipper's integer IntPoint coordinates; for
        /// example X = 0.25 becomes 2500000000, and dividing by the same factor restores it, so
        /// detail finer than 1e-10 units is lost in TrimOrHole.
        /// </summary>
        private const double Multiplier = 1e10;

        public static void FixEdgeOrientationsBetweenTrimAndBgSurfaces( CcTrimSurface trimSurface )
        {
        }

        public static void FixEdgeOrientationsBetweenHoleAndBgSurfaces( CcHoleSurface holeSurface )
        {
            // The hole's parent is cast with as, so a parent that is not a CcTrimSurface gives
            // null and the next line throws a NullReferenceException.
            CcTrimSurface trimSurface = holeSurface.ParentHoleSurface as CcTrimSurface;
            CcSurface bgSurface = trimSurface.BackgroundSurface;

            // The hole's position among its trim surface's holes is used to index the background
            // cell's HolePolygons_UV, and the trim's position among the background's trims indexes
            // TrimPolygons_UV, so both lists must share these orderings.
            int holeSurfaceIndexInHoles = trimSurface.HoleSurfaces.ToList().IndexOf( holeSurface );
            int holeSurfaceIndexInTrims = bgSurface.TrimSurfaces.IndexOf( trimSurface );
            CcVector3d holeNorm = bgSurface.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV[ holeSurfaceIndexInHoles ].Normal;
            CcVector3d outerNorm = bgSurface.SurfaceMesh.CompleteNurbsCell.OuterPolygon_UV.Normal;
            CcVector3d trimNorm = bgSurface.SurfaceMesh.CompleteNurbsCell.TrimPolygons_UV[ holeSurfaceIndexInTrims ].Normal;

            // Hole and outer UV polygons lie in the UV plane, so the Z of their normals carries
            // their winding; an exact mismatch means opposite windings, and then both the hole
            // brep edges and the stored hole UV polygon are flipped.
            if( holeNorm.Z != outerNorm.Z )
            {
                holeSurface.SurfaceBrep.OuterBoundary.InvertEdgesOrientations();
                bgSurface.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV[ holeSurfaceIndexInHoles ].Reverse();
                // After the in-place Reverse, the slot gets a fresh CcPolygon built from new
                // copies of each reversed point.
                bgSurface.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV[ holeSurfaceIndexInHoles ]
                    = new CcPolygon( bgSurface.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV[ holeSurfaceIndexInHoles ]
                    .Select( p => new CcPoint3d( p.X, p.Y, p.Z ) ) );
            }
        }

        /// <summary>
        /// Trims a parametric surface with a single trim loop. Trims a parametric surface with a single trim loop.
        /// </summary>
        /// <param name="surface"> A trimming surface.</param>
        /// <returns>A new trim surface.</returns>
        public static CcTrimSurface Trim( CcSurface surface )
        {
            // A surface that is already a trim surface is not wrapped again; callers get null
            // instead.
            if( surface is CcTrimSurface )
                return null;

            var result = CcTrimSurface.Create( surface );

            return result != null
                ? result
                : null;
        }

        /// <summary>
        /// Trims a parametric surface with a trim loop. Trims a parametric surface with a trim loop.
        /// </summary>
        /// <param name="trimLoop">A trim loop consisting of two or more curves placed in the UV plane.</param>
        /// <param name="surface"> A trimming surface.</param>
        /// <param name="level">Surface mesh level.</param>
        /// <returns>A new trim surface.</returns>
        public static CcTrimSurface Trim( List<CcSimpleCurve> trimLoop, CcSurface surface, CcSurfaceMeshLevel level )
        {
            // A missing or empty loop yields null before the surface is touched.
            if( trimLoop == null || trimLoop.Count == 0 )
                return null;

            // Patch faces are not trimmed through this path; Hole handles them by adding hole
            // surfaces instead.
            if( surface.T3dFaceType == T3dFaceType.Patch )
                return null;

            CcTrimSurface result;

            // The loose curves must first be ordered into a connected boundary; null means the
            // sorting helpers could not chain them.
            CcSurfaceBoundary loop = SetupSurfaceBoundary( trimLoop );
            if( loop == null )
                return null;

            result = CcTrimSurface.Create( surface, loop, level );
            if( result != null )
            {
                // The orientation fix and brep update run only for a created surface, since both
                // read the new trim surface's data.
                FixEdgeOrientationsBetweenTrimAndBgSurfaces( result );
                UpdateBrepFromCells( result );
            }

            return result;
        }

        /// <summary>
        /// Makes a hole into a trim surface or in a parametric surface. Makes a hole into a trim surface or in a parametric surface.
        /// </summary>
        /// <param name="surface"> A trimming surface.</param>
        /// <param name="holeLoops">A trim loop consisting of two or more curves placed in the UV plane.</param>
        /// <param name="level">Surface mesh level.</param>
        /// <param name="newTrimSurface">An output trim surface.</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        public static bool Hole( CcSurface surface, List<CcSimpleCurve> holeLoops, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface )
        {
            // Wraps the single loop in a one-element list and defers to the multi-loop overload,
            // so the rules there apply unchanged.
            return Hole( surface, new List<List<CcSimpleCurve>> { holeLoops }, level, out newTrimSurface );
        }

        /// <summary>
        /// Makes holes into a trim surface or in a parametric surface. Makes holes into a trim surface or in a parametric surface.
        /// </summary>
        /// <param name="surface">A trimming surface.</param>
        /// <param name="holeLoops">A trim loop consisting of two or more curves placed in the UV plane.</param>
        /// <param name="level">Surface mesh level.</param>
        /// <param name="newTrimSurface">An output trim surface.</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        public static bool Hole( CcSurface surface, List<List<CcSimpleCurve>> holeLoops, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface )
        {
            if( CcMessageLog.Active )
                CcMessageLog.Init( surface, "Hole" );

            // Without a mesh nothing can be cut, so the call fails with no new trim surface.
            if( surface.SurfaceMesh == null )
            {
                newTrimSurface = null;
                return false;
            }

            List<CcSurfaceBoundary> loops = new List<CcSurfaceBoundary>();
            // Loops that cannot be turned into a boundary are dropped silently; the call fails
            // only when none of the loops survive.
            foreach( List<CcSimpleCurve> holeLoop in holeLoops )
            {
                CcSurfaceBoundary loop = SetupSurfaceBoundary( holeLoop );
                if( loop != null )
                    loops.Add( loop );
            }

            // The out value stays null unless the non-patch branch has to create a new trim
            // surface.
            newTrimSurface = null;

            if( loops.Count == 0 )
                return false;

            // Patch faces take holes as separate surfaces built from each loop's edges, added
            // directly to the patch mesh.
            if( surface.T3dFaceType == T3dFaceType.Patch )
            {
                List<CcSurface> holes = new List<CcSurface>();
                foreach( CcSurfaceBoundary loop in loops )
                {
                    CcSurface hole = CcSurfaceCreator.Create( loop.Edges );
                    if( hole != null )
                        holes.Add( hole );
                }

                // When the patch rejects the holes, each loop edge whose last parent has a
                // negative Id loses that parent before the call reports failure; edges without
                // parents are left alone.
                if( !surface.AddHoleSurfacesAndUpdateMesh( holes, level ) )
                {
                    foreach( CcSurfaceBoundary loop in loops )
                    {
                        foreach( CcSimpleCurve edge in loop.Edges )
                        {
                            if( edge.Parents.Count > 0 )
                            {
                                if( edge.Parents.Last().Id < 0 )
                                {
                                    edge.RemoveParent( edge.Parents.Last() );
                                }
                            }
                        }
                    }

                    return false;
                }

                UpdateBrepFromCells( surface );
            }
            else
            {
                // An existing trim surface is reused; otherwise a new one is created and, through
                // the assignment inside the conditional, also returned in newTrimSurface.
                CcTrimSurface trimSurface = surface is CcTrimSurface
                    ? surface as CcTrimSurface
                    : newTrimSurface = CcTrimSurface.Create( surface );

                if( trimSurface != null )
                {
                    foreach( CcSurfaceBoundary loop in loops )
                    {
                        // Stops at the first loop whose hole cannot be created, which also skips
                        // UpdateBrepFromCells; holes already made from earlier loops stay on the
                        // trim surface.
                        if( CcHoleSurface.Create( trimSurface, loop, level ) == null )
                            return false;
                    }

                    UpdateBrepFromCells( trimSurface );
                }
            }

            return true;
        }

        /// <summary>
        /// Adds already built surfaces as holes; in the non-patch case it reports, for each input
        /// surface, the CcHoleSurface created from it.
        /// </summary>
        public static bool Hole( CcSurface surface, List<CcSurface> holes, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface, out Dictionary<CcSurface, CcHoleSurface> newHoleSurfaces )
        {
            newTrimSurface = null;
            newHoleSurfaces = null;

            bool success = true;

            // For a patch the input surfaces themselves become holes, and the success of
            // AddHoleSurfacesAndUpdateMesh is the result.
            if( surface.T3dFaceType == T3dFaceType.Patch )
            {
                success = surface.AddHoleSurfacesAndUpdateMesh( holes, level );
                if( success )
                    UpdateBrepFromCells( surface );
            }
            else
            {
                // The pattern variable is assigned on both paths: the cast surface when it is a
                // trim surface, otherwise a newly created one that is also handed back through
                // newTrimSurface.
                if( !( surface is CcTrimSurface trimSurface ) )
                    newTrimSurface = trimSurface = CcTrimSurface.Create( surface );

                if( trimSurface == null )
                    return false;

                newHoleSurfaces = new Dictionary<CcSurface, CcHoleSurface>();

                foreach( CcSurface hole in holes )
                {
                    // Inputs that are already hole surfaces are skipped, and inputs whose hole
                    // surface cannot be created are left out of the map without failing the call.
                    if( !( hole is CcHoleSurface holeSurface ) )
                    {
                        holeSurface = CcHoleSurface.Create( trimSurface, hole, level );
                        if( holeSurface != null )
                        {
                            newHoleSurfaces[ hole ] = holeSurface;

                            // Once a hole surface has been built from it, the source surface is
                            // removed from the parent lists of its outer boundary edges.
                            foreach( CcSimpleCurve edge in hole.SurfaceBrep.OuterBoundary.Edges )
                            {
                                edge.RemoveParent( hole );
                            }
                        }
                    }
                }

                UpdateBrepFromCells( trimSurface );
            }

            // Outside the patch branch success stays true, so only a failed trim surface creation
            // makes this overload return false there.
            return success;
        }

        /// <summary>
        /// Updates Centroid and NormalAtCentroid properties. Updates Centroid and NormalAtCentroid properties.
        /// </summary>
        /// <param name="surface">A trim/hole surface.</param>
        public static void UpdateBrepFromCells( CcSurface surface )
        {
            // Surfaces without a mesh keep their current brep values.
            if( surface.SurfaceMesh == null )
                return;

            // The original surface is kept because the brep values belong to it, while geometry is
            // read from the background surface that the next steps switch to.
            CcSurface currSurface = surface;

            if( surface is CcTrimSurface )
                surface = ( surface as CcTrimSurface ).BackgroundSurface;
            else if( surface is CcHoleSurface )
                surface = ( ( surface as CcHoleSurface ).ParentHoleSurface as CcTrimSurface ).BackgroundSurface;

            // The largest NURBS cell stands for the whole surface when picking the UV point where
            // centroid and normal are evaluated.
            CcNurbsMeshCell nurbsMeshCell = surface.SurfaceMesh.LargestNurbsCell;


            if( nurbsMeshCell != null )
            {
                // InternalCentroid is preferred whenever it is set, and the plain centroid is the
                // fallback.
                CcPolygonProperties polyProps = new CcPolygonProperties( nurbsMeshCell.ResultPolygon_UV );
                CcPoint3d centroidUv = !polyProps.InternalCentroid.IsUnset 
                    ? polyProps.InternalCentroid 
                    : polyProps.Centroid;

                // A non-NURBS background must implement IToCcNurbsSurface; otherwise the as cast
                // gives null and ToNurbsSurface throws.
                CcNurbsSurface nurbsSurface = surface as CcNurbsSurface
                                              ?? ( surface as IToCcNurbsSurface<CcSurface> ).ToNurbsSurface(true);

                // Centroid and normal are evaluated on the background NURBS at the UV centroid,
                // and the bounding box is that of the whole NURBS surface.
                currSurface.SurfaceBrep.Centroid = nurbsSurface.PointAt( centroidUv.X, centroidUv.Y );
                currSurface.SurfaceBrep.NormalAtCentroid = nurbsSurface.NormalAt( centroidUv.X, centroidUv.Y );
                currSurface.SurfaceBrep.BoundingBox = nurbsSurface.BoundingBox;

                // After a hole updates, its parent trim surface is updated too; that recursion
                // ends because the parent is a trim surface and not a hole.
                if( currSurface is CcHoleSurface )
                    UpdateBrepFromCells( ( currSurface as CcHoleSurface ).ParentHoleSurface );
            }
            else if( surface.SurfaceMesh.CompletePolygonalCell != null )
            {
                CcCompletePolygonalMeshCell meshCell = surface.SurfaceMesh.CompletePolygonalCell;
                CcPolygonProperties polyProps = new CcPolygonProperties( meshCell.ResultPolygon );
                surface.SurfaceBrep.Centroid = !polyProps.InternalCentroid.IsUnset
                    ? polyProps.InternalCentroid
                    : polyProps.Centroid;

                CcPolygonProperties outerPolyProps = new CcPolygonProperties( meshCell.OuterPolygon );
                surface.SurfaceBrep.NormalAtCentroid = outerPolyProps.Plane.Normal;
            }
        }

        /// <summary>
        /// Setups a surface boundary with a single trim loop. Setups a surface boundary with a single trim loop.
        /// </summary>
        /// <param name="loop">A  trim loop.</param>
        /// <returns>A surface boundary.</returns>
        public static CcSurfaceBoundary SetupSurfaceBoundary( List<CcSimpleCurve> loop )
        {
            // A null loop gives null, and so does any sorting failure below.
            if( loop != null )
            {
                List<CcSimpleCurve> edges;
                List<bool> edgesOrientations;
                List<CcPoint> vertices;

                if( loop.Count > 1 )
                {
                    // Two closed curves and exactly one duplicated curve each need their own
                    // sorting helper; for example four curves with one repeated give three
                    // distinct, which is Count - 1 and selects SortCurvesWithDuplicatedCurve.
                    if( loop.Count( item => item.IsClosed ) == 2 )
                        edges = CcCurvesHelper.SortCurvesIncludingTwoClosed( loop, out edgesOrientations, out vertices );
                    else
                        if( loop.Distinct().Count() == loop.Count - 1 )
                        edges = CcCurvesHelper.SortCurvesWithDuplicatedCurve( loop, out edgesOrientations, out vertices );
                    else
                        edges = CcCurvesHelper.SortCurves( loop, out edgesOrientations, out vertices );

                    // Any null output from the sorting helpers means the curves do not form a
                    // usable loop.
                    if( edges == null || edgesOrientations == null || vertices == null )
                        return null;
                }
                else
                {
                    // A single curve is used as it is, forward-oriented; a closed curve whose
                    // start and end vertices are equal contributes one vertex, an open one
                    // contributes two.
                    edges = new List<CcSimpleCurve> { loop.First() };
                    edgesOrientations = new List<bool> { true };
                    vertices = new List<CcPoint> { loop.First().VertexAtStart };
                    if( loop.First().VertexAtStart != loop.First().VertexAtEnd )
                        vertices.Add( loop.First().VertexAtEnd );
                }

                return new CcSurfaceBoundary { Edges = edges, EdgesOrientations = edgesOrientations, Vertices = vertices };
            }

            return null;
        }

        private static void writeToOutput( string label, object value )
        {
        }

        private static void writeToOutput( string label, IEnumerable<CcPoint3d> values )
        {
        }

        /// <summary>
        /// Chooses which occurrence of outerMutPoint in the polygon becomes the bridge vertex,
        /// since a polygon that already carries bridges can repeat the same point at several
        /// indices.
        /// </summary>
        private static void fixMultipleOuterMutualPoint( CcPoint3d outerMutPoint, CcPoint3d holeMutPoint,
            CcPolygon resultPolygonInPlane, out ( CcPoint3d point, int index ) resultOuterMutPoint )
        {
            List<int> potentOuterMutIndsInPlane = new List<int>();
            // The scan stops before the last index because these polygons repeat their first point
            // at the end, which is also why the vertex before index 0 is taken at Count - 2.
            for( int i = 0; i < resultPolygonInPlane.Count - 1; i++ )
            {
                var p_i = resultPolygonInPlane[ i ];
                if( p_i.EpsilonEquals( outerMutPoint ) )
                    potentOuterMutIndsInPlane.Add( i );
            }

            // Uzly v ktorych sa nachadzaju paths mutual bodov z hole a out polygonu
            // Rovnaky mutual bod v wrold space moze by v jednom uzle viackrat
            if( potentOuterMutIndsInPlane.Count == 1 )
            {
                // With a single match there is nothing to choose; with no match First() throws
                // InvalidOperationException.
                resultOuterMutPoint = ( outerMutPoint, potentOuterMutIndsInPlane.First() );
                return;
            }

            int lowestAngInd = -1;

            // Each occurrence is judged by the direction from the shared point back to that
            // occurrence's previous vertex, measured in the world XY plane against the first
            // occurrence's previous-vertex direction, and compared with the direction toward the
            // hole point.
            CcVector3d vecOuterMutToHoleMut = ( holeMutPoint - outerMutPoint ).ToUnitVector();

            int firstMutIndex = potentOuterMutIndsInPlane.First();
            int firstprevMutIndex = firstMutIndex == 0
                ? resultPolygonInPlane.Count - 2
                : firstMutIndex - 1;

            // angle from first prev to first mut point
            CcVector3d vecFirstToFirstPrev = ( resultPolygonInPlane[ firstprevMutIndex ] - outerMutPoint ).ToUnitVector();

            List<double> angles = new List<double>();
            for( int i = 1; i < potentOuterMutIndsInPlane.Count; i++ )
            {
                int index_i = potentOuterMutIndsInPlane[ i ];
                int prevIndex_i = index_i == 0
                    ? resultPolygonInPlane.Count - 2
                    : index_i - 1;

                CcVector3d vecThisPrevToThis = ( resultPolygonInPlane[ prevIndex_i ] - outerMutPoint ).ToUnitVector();
                angles.Add( CcVector3d.Angle( vecThisPrevToThis, vecFirstToFirstPrev, CcPlane.WorldXY, true ) );
            }

            double angleToCheck = CcVector3d.Angle( vecOuterMutToHoleMut, vecFirstToFirstPrev, CcPlane.WorldXY, true );

            // The first angle greater than angleToCheck picks the occurrence index at the same
            // list position; if no angle exceeds it, the last occurrence is used.
            for( int i = 0; i < angles.Count; i++ )
            {
                if( angles[ i ] > angleToCheck )
                {
                    lowestAngInd = potentOuterMutIndsInPlane[ i ];
                    break;
                }
            }

            if( lowestAngInd == -1 )
                lowestAngInd = potentOuterMutIndsInPlane.Last();

            resultOuterMutPoint = ( outerMutPoint, lowestAngInd );
        }

        /// <summary>
        /// Creates a hole by updating the main polygon/boundary.
        /// </summary>
        /// <param name="outerPolygon">Boundary polygon.</param>
        /// <param name="holePolygon">Hole' polygonal curve.)</param>
        /// <param name="resultPolygon">Resulting polygon with a quad tree hole inside.</param>
        public static void CreateHole( CcPolygon outerPolygon, CcPolygon holePolygon, out CcPolygon resultPolygon )
        {
            // An empty or missing hole gives a null result, and fast mode has not been changed
            // yet.
            if( holePolygon == null || holePolygon.Count == 0 )
            {
                resultPolygon = null;
                return;
            }

            CcPlane outerPolyPlane = outerPolygon.Plane;
            CcPlane holePolyPlane = holePolygon.Plane;
            writeToOutput( "Outer polygon plane", outerPolyPlane );
            writeToOutput( "Hole polygon plane", holePolyPlane );

            CcVector3d outerPolyNormal = outerPolyPlane.Normal;

            // When IsParallelTo reports 1 for the two normals, the hole points are rebuilt in
            // reverse order and its plane is recomputed.
            if( outerPolyNormal.IsParallelTo( holePolyPlane.Normal ) == 1 )
            {
                List<CcPoint3d> thisHolePolyPoints = new List<CcPoint3d>();
                for( int i = holePolygon.Count - 1; i >= 0; i-- )
                {
                    thisHolePolyPoints.Add( holePolygon[ i ] );
                }
                holePolygon = new CcPolygon( thisHolePolyPoints );
                holePolyPlane = holePolygon.Plane;
                writeToOutput( "Hole polygon plane", holePolyPlane );
            }

            // Both polygons are projected into the outer polygon's plane, so X and Y below are
            // shared in-plane coordinates; the result is later built from the original world
            // points at the same indices, which works because projection keeps point order.
            CcPolygon outerPoly = new CcPolygon( outerPolyPlane.PointsToPlane( outerPolygon ) );
            CcPolygon holePoly = new CcPolygon( outerPolyPlane.PointsToPlane( holePolygon ) );

            // The saved fast mode is put back on both the failure path and the success path.
            CcFastMode oldFastModeState = CcGlobals.FastMode;
            CcGlobals.EnableFastMode( CcFastMode.All );

            CcPolygon workPoly = outerPoly;
            CcLineSegment[] workPolySegments
               = workPoly.GetSegments();

            // The ray length is ten times the outer box diagonal so the ray can reach past the
            // outer boundary; a diagonal of 5 gives 50.
            double aabbDiagonal = 10 * outerPoly.BoundingBox.Diagonal.Length;

            writeToOutput( "Outer polygon in plane", outerPoly );
            writeToOutput( "Hole polygon in plane", holePoly );

            // 1. Find the most right (has max X) vertex point of the poly curve.
            ( CcPoint3d mostRightHolePoint, int id ) potentMutualHolePoint
                = ( holePoly.ElementAt( 0 ), 0 );
            // The closing point is skipped, and the strict comparison keeps the first vertex found
            // when several share the largest X.
            for( int i = 1; i < holePoly.Count() - 1; i++ )
            {
                var v_i = holePoly.ElementAt( i );
                if( potentMutualHolePoint.mostRightHolePoint.X < v_i.X )
                    potentMutualHolePoint = ( v_i, i );
            }

            writeToOutput( "Potential hole mutual point in plane", potentMutualHolePoint.mostRightHolePoint );
            writeToOutput( "Potential hole mutual point in world", holePolygon.ElementAt( potentMutualHolePoint.id ) );

            // 2. Cast a x-axis ray through the mostRightTopPoint to the largeAabbDiagonal distance, to the positive of X axis to find the nearest intersection.

            CcPoint3d xAxisPoint = potentMutualHolePoint.Item1
                                   + new CcVector3d( potentMutualHolePoint.Item1.X + aabbDiagonal, 0, 0 );

            CcLineSegment xAxis = new CcLineSegment( potentMutualHolePoint.Item1, xAxisPoint );

            ( CcLineSegment crv, CcPoint3d pointInter, double dist )? nearestIntersectionWithOuter = null;
            for( int i = 0; i < workPolySegments.Length; i++ )
            {
                CcLineSegment workPolyCrv = workPolySegments[ i ];

                if( CcIntersection.LineLine( workPolyCrv, xAxis, out double outerPolyParam, out double xAxisParam,
                        CcSettings.CoordinateTolerance, false ) )
                {
                    // Only hits inside both segments count, and a hit on the hole point itself is
                    // ignored, so the nearest remaining hit is the first outer edge to the right.
                    if( xAxisParam < 0 || xAxisParam > 1 || outerPolyParam < 0 || outerPolyParam > 1 )
                        continue;

                    CcPoint3d outerPolyPoint = workPolyCrv
                        .PointAt( outerPolyParam );
                    if( outerPolyPoint.EpsilonEquals( potentMutualHolePoint.Item1, CcSettings.CoordinateTolerance ) )
                        continue;

                    double dist = ( outerPolyPoint - potentMutualHolePoint.Item1 ).Length;
                    if( !nearestIntersectionWithOuter.HasValue
                        || nearestIntersectionWithOuter.Value.Item3 > dist )
                    {
                        nearestIntersectionWithOuter = ( workPolyCrv, outerPolyPoint, dist );
                    }
                }
            }

            // Without a hit there is no edge to bridge to, so the error is logged, fast mode is
            // restored and the result stays null.
            if( nearestIntersectionWithOuter == null )
            {
                if( CcMessageLog.Active )
                    CcMessageLog.AddError( "Not found the nearest curve which connects the hole with the outer boundary." );
                resultPolygon = null;
                CcGlobals.EnableFastMode( oldFastModeState );
                return;
            }

            writeToOutput( "Nearest segment intersection in world",
                outerPolyPlane.PointToWorld( nearestIntersectionWithOuter.Value.pointInter ) );
            writeToOutput( "Nearest segment intersected by x-ray in plane",
                nearestIntersectionWithOuter.Value.crv );
            writeToOutput( "Nearest segment intersected by x-ray in world - start point",
                outerPolyPlane.PointToWorld( nearestIntersectionWithOuter.Value.crv.StartPoint ) );
            writeToOutput( "Nearest segment intersected by x-ray in world - end point",
                outerPolyPlane.PointToWorld( nearestIntersectionWithOuter.Value.crv.EndPoint ) );

            // 3. Based on the nearest curve vertex, create OuterPolygon potential point of connection
            ( CcPoint3d V, int I ) potentMutualOuterPointInPlane;
            // A hit on a segment end makes that end the outer bridge vertex, with its index from
            // IndexOf, which gives the first matching position.
            if( nearestIntersectionWithOuter.Value.pointInter
                 .EpsilonEquals( nearestIntersectionWithOuter.Value.crv.StartPoint,
                     CcSettings.CoordinateTolerance ) )
            {
                potentMutualOuterPointInPlane = ( nearestIntersectionWithOuter.Value.crv.StartPoint,
                    workPoly.IndexOf( nearestIntersectionWithOuter.Value.crv.StartPoint ) );
            }
            else if( nearestIntersectionWithOuter.Value.pointInter
                     .EpsilonEquals( nearestIntersectionWithOuter.Value.crv.EndPoint ) )
            {
                potentMutualOuterPointInPlane = ( nearestIntersectionWithOuter.Value.crv.EndPoint,
                    workPoly.IndexOf( nearestIntersectionWithOuter.Value.crv.EndPoint ) );
            }
            else
            {
                // For a hit inside a segment, the segment end at the smaller angle from the ray
                // direction is chosen, and fixMultipleOuterMutualPoint resolves which repeated
                // index to use.
                CcVector3d vecToStart
                    = ( nearestIntersectionWithOuter.Value.crv.StartPoint - potentMutualHolePoint.Item1 )
                    .ToUnitVector();
                CcVector3d vecToEnd
                    = ( nearestIntersectionWithOuter.Value.crv.EndPoint - potentMutualHolePoint.Item1 )
                    .ToUnitVector();
                CcVector3d xAxisDir = xAxis.Direction.ToUnitVector();

                double angleToStart = CcVector3d.Angle( vecToStart, xAxisDir, CcPlane.WorldXY, true );
                double angleToEnd = CcVector3d.Angle( vecToEnd, xAxisDir, CcPlane.WorldXY, true );

                CcPoint3d condK = angleToStart < angleToEnd
                    ? nearestIntersectionWithOuter.Value.crv.StartPoint
                    : nearestIntersectionWithOuter.Value.crv.EndPoint;

                fixMultipleOuterMutualPoint( condK, potentMutualHolePoint.Item1, workPoly,
                    out potentMutualOuterPointInPlane );
            }

            writeToOutput( "Potential outer mutual vertex in plane", potentMutualOuterPointInPlane.V );
            writeToOutput( "Potential outer mutual vertex in world", outerPolygon.ElementAt( potentMutualOuterPointInPlane.I ) );


            // 4. Identify the closest Outer polygon vertex, when casting a line between previous vertices - no jump over

            CcLineSegment connectionCrv
                = new CcLineSegment( potentMutualHolePoint.mostRightHolePoint,
                    potentMutualOuterPointInPlane.V );

            double? nearestDistSqrToRealEdge = null;

            // Angles in the next two steps are measured from the direction to the ray hit, not
            // from the current connection segment.
            CcVector3d connectionCrvDirNorm = ( nearestIntersectionWithOuter.Value.pointInter - potentMutualHolePoint.Item1 )
                .ToUnitVector();
            // Any other outer edge crossed inside its span by the connection from the hole point
            // to the chosen vertex would block the bridge; the crossing nearest the hole point
            // switches the target to one end of that edge.
            foreach( var innCrv in workPolySegments )
            {
                if( innCrv == nearestIntersectionWithOuter.Value.crv )
                    continue;

                if( CcIntersection.LineLine( innCrv, connectionCrv, out double outerPolyParam, out double connectCrvParam,
                        CcSettings.CoordinateTolerance, true )
                    && outerPolyParam > 0 && outerPolyParam < 1 )
                {
                    double distSqr = ( innCrv.PointAt( outerPolyParam ) - potentMutualHolePoint.Item1 ).SquareLength;
                    if( !nearestDistSqrToRealEdge.HasValue || nearestDistSqrToRealEdge.Value > distSqr )
                    {
                        nearestDistSqrToRealEdge = distSqr;

                        CcVector3d vecToStart = ( innCrv.StartPoint - potentMutualHolePoint.Item1 ).ToUnitVector();
                        CcVector3d vecToEnd = ( innCrv.EndPoint - potentMutualHolePoint.Item1 ).ToUnitVector();
                        double angleToStart = CcVector3d.Angle( connectionCrvDirNorm, vecToStart, CcPlane.WorldXY, true );
                        double angleToEnd = CcVector3d.Angle( connectionCrvDirNorm, vecToEnd, CcPlane.WorldXY, true );

                        fixMultipleOuterMutualPoint( angleToStart > angleToEnd
                            ? innCrv.StartPoint
                            : innCrv.EndPoint, potentMutualHolePoint.Item1, workPoly,
                            out potentMutualOuterPointInPlane );
                    }
                }
            }


            // 5. Solve multiple condition

            ( CcPoint3d V, int I ) optimMutualOuterPointInPlane = potentMutualOuterPointInPlane;
            bool someSegmentHasOptimal = true;
            // Capping iterations at the segment count makes the loop end even if the chosen vertex
            // keeps changing.
            int maxIterationCount = workPolySegments.Length;
            while( someSegmentHasOptimal && maxIterationCount-- > 0 )
            {
                someSegmentHasOptimal = false;
                CcLineSegment connectionOptimCrv
                    = new CcLineSegment( potentMutualHolePoint.Item1, optimMutualOuterPointInPlane.V );
                double? nearestDistSqrToRealEdgeOptim = null;
                ( CcPoint3d, int ) potentialMinPoint = optimMutualOuterPointInPlane;

                foreach( var innCrv in workPolySegments )
                {
                    // Here a crossing must lie strictly inside both the outer edge and the current
                    // connection segment, so touching at an end does not count.
                    if( CcIntersection.LineLine( innCrv, connectionOptimCrv, out double outerPolyParam, out double connectCrvParamOptim,
                            CcSettings.CoordinateTolerance, true )
                            && outerPolyParam > 0 && outerPolyParam < 1
                            && connectCrvParamOptim > 0 && connectCrvParamOptim < 1 )
                    {
                        double distSqr = ( innCrv.PointAt( outerPolyParam ) - potentMutualHolePoint.Item1 ).SquareLength;
                        if( !nearestDistSqrToRealEdgeOptim.HasValue || nearestDistSqrToRealEdgeOptim.Value > distSqr )
                        {
                            nearestDistSqrToRealEdgeOptim = distSqr;

                            CcVector3d vecToStart = ( innCrv.StartPoint - potentMutualHolePoint.Item1 ).ToUnitVector();
                            CcVector3d vecToEnd = ( innCrv.EndPoint - potentMutualHolePoint.Item1 ).ToUnitVector();
                            double angleToStart = CcVector3d.Angle( connectionCrvDirNorm, vecToStart, CcPlane.WorldXY, true );
                            double angleToEnd = CcVector3d.Angle( connectionCrvDirNorm, vecToEnd, CcPlane.WorldXY, true );

                            fixMultipleOuterMutualPoint( angleToStart > angleToEnd
                                ? innCrv.StartPoint
                                : innCrv.EndPoint, potentMutualHolePoint.Item1, workPoly,
                                    out potentialMinPoint );
                        }
                    }
                }

                // The loop repeats while the nearest crossing still moves the target to another
                // index, and ends once the connection crosses no edge or the index stays the same.
                if( potentialMinPoint.Item2 != optimMutualOuterPointInPlane.I )
                {
                    optimMutualOuterPointInPlane = potentialMinPoint;
                    someSegmentHasOptimal = true;
                }
            }
            writeToOutput( "Real outer mutual vertex in plane", optimMutualOuterPointInPlane.V );
            writeToOutput( "Real outer mutual vertex in world", outerPolygon.ElementAt( optimMutualOuterPointInPlane.I ) );

            // 6. Confirm the hole point is mutual for XAxis condition

            CcLineSegment holeNearestCond
                = new CcLineSegment( potentMutualHolePoint.Item1,
                    optimMutualOuterPointInPlane.V );

            ( CcPoint3d V, int I ) optHolePoint = potentMutualHolePoint;
            double minDist = double.MaxValue;

            // If the connection toward the chosen outer vertex meets a hole edge at a positive
            // distance, the hole bridge point moves to the nearest such edge's end with larger X,
            // or with smaller Y when the edge is vertical.
            foreach( var holeEdge in holePoly.GetSegments() )
            {
                if( CcIntersection.LineLine( holeNearestCond, holeEdge, out _, out double holeEdgeParam,
                        CcSettings.CoordinateTolerance, true ) )
                {
                    double thisDist = ( potentMutualHolePoint.Item1 - holeEdge.PointAt( holeEdgeParam ) ).Length;
                    if( thisDist > 0 && thisDist < minDist )
                    {
                        minDist = thisDist;
                        CcPoint3d optimMutPoint = holeEdge.StartPoint.X != holeEdge.EndPoint.X
                            ? holeEdge.StartPoint.X > holeEdge.EndPoint.X
                                ? holeEdge.StartPoint
                                : holeEdge.EndPoint
                            : holeEdge.StartPoint.Y < holeEdge.EndPoint.Y
                                ? holeEdge.StartPoint
                                : holeEdge.EndPoint;

                        optHolePoint = ( optimMutPoint, holePoly.IndexOf( optimMutPoint ) );
                    }
                }
            }

            potentMutualHolePoint = optHolePoint;

            writeToOutput( "Repaired hole mutual point in plane", potentMutualHolePoint.mostRightHolePoint );
            writeToOutput( "Repaired hole mutual point in world", holePolygon.ElementAt( potentMutualHolePoint.id ) );


            // Create points of the result polygon - result loop
            List<CcPoint3d> resultPoints 
                = new List<CcPoint3d>( outerPolygon.Count + holePolygon.Count );

            // Add outer polygon points until optimMutualOuterPointInPlane
            for( int count = 0; count <= optimMutualOuterPointInPlane.I; count++ )
            {
                resultPoints.Add( outerPolygon[ count ] );
            }

            CcPoint3d lastOuterPoint = resultPoints.Last();

            int holePolyCount = holePolygon.Count;
            int holePolyIndex = potentMutualHolePoint.id;

            // The hole is walked once from its bridge vertex, wrapping from the end to index 1
            // because index 0 repeats the closing point; with 5 points and start 2 this adds 2, 3,
            // 4, 1, 2, ending back on the start vertex.
            for(;holePolyCount > 0; holePolyCount-- )
            {
                resultPoints.Add( holePolygon[ holePolyIndex ] );
                holePolyIndex++;
                if( holePolyIndex == holePolygon.Count )
                    holePolyIndex = 1;
            }

            // Repeating the outer bridge vertex closes the bridge so the walk returns along the
            // same edge.
            resultPoints.Add( lastOuterPoint );

            // Add the rest of outer polygon points from optimMutualOuterPointInPlane
            for( int count = optimMutualOuterPointInPlane.I + 1; count < outerPolygon.Count - 1; count++ )
            {
                resultPoints.Add( outerPolygon[ count ] );
            }

            resultPolygon = new CcPolygon( resultPoints );

            writeToOutput( "Result points", resultPolygon );

            CcGlobals.EnableFastMode( oldFastModeState );
        }

        /// <summary>
        /// Clips the subject with the clip polygon as a difference when createHole is set, or as an
        /// intersection otherwise, and gives back the largest resulting outline, its holes, and one
        /// bridged loop that combines them.
        /// </summary>
        public static void TrimOrHole( bool coordsInWorldSpace, CcPolygon subjectPolygon, CcPolygon clipPolygon, bool createHole,
            out CcPolygon resultPolygon, out CcPolygon outerPolygon, out List<CcPolygon> holePolygons )
        {
            // Every output stays null on early exits, including failed or empty clipping.
            resultPolygon = null;
            holePolygons = null;
            outerPolygon = null;

            if( subjectPolygon == null )
                return;

            Clipper clip = new Clipper();

            // Both polygons are projected into the subject's plane, and only X and Y go to
            // Clipper, so points off that plane lose their offset.
            CcPlane plane = subjectPolygon.Plane;

            IEnumerable<CcPoint3d> workSubPolygon 
                = plane.PointsToPlane( subjectPolygon.AsEnumerable() );

            IEnumerable<CcPoint3d> workClipPolygon 
                = plane.PointsToPlane( clipPolygon.AsEnumerable() );

            List<IntPoint> subPolyFixPoints = workSubPolygon
                .Select( p => new IntPoint( Multiplier * p.X, Multiplier * p.Y, 0d ) )
                .ToList();
            List<IntPoint> clipPolyFixPoints = workClipPolygon
                .Select( p => new IntPoint( Multiplier * p.X, Multiplier * p.Y, 0d ) )
                .ToList();


            // Both paths are closed polygons; under the even-odd fill rule, overlapping parts of
            // one path count as outside.
            clip.AddPath( subPolyFixPoints, PolyType.ptSubject, true );
            clip.AddPath( clipPolyFixPoints, PolyType.ptClip, true );

            PolyTree diffResult = new PolyTree();
            bool successful;

            if( createHole )
                successful = clip.Execute( ClipType.ctDifference, diffResult,
                    PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd );
            else
                successful = clip.Execute( ClipType.ctIntersection, diffResult,
                    PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd );

            if( !successful || diffResult.ChildCount == 0 )
                return;

            // Fast mode changes only after the early exits, so those paths need no restore.
            CcFastMode oldFastModeState = CcGlobals.FastMode;
            CcGlobals.EnableFastMode( CcFastMode.All );

            // Exteriors are CCW, Holes are CW

            PolyNode largestChildPoly = diffResult.Childs
                .OrderByDescending( n => Math.Abs( Clipper.Area( n.Contour ) ) )
                .First();

            // Coordinates are divided back by the scale factor with Z = 0, then mapped from plane
            // to world.
            IEnumerable<CcPoint3d> resultPlanePoints = largestChildPoly.Contour
                .Select( p => new CcPoint3d( p.X / Multiplier, p.Y / Multiplier, 0.0 ) );

            IEnumerable<CcPoint3d> resultWorldPoints = plane.PointsToWorld( resultPlanePoints );

            outerPolygon = new CcPolygon( resultWorldPoints );

            // Only direct children of the kept contour are treated as holes; deeper nested
            // contours are not used.
            List<PolyNode> holesNodes = largestChildPoly.Childs;
            if( holesNodes.Count > 0 )
                holePolygons = new List<CcPolygon>();

            var mutPoints = new List<(int outID, int holeID, int holeNodeID)>();
            for( int i = 0; i < holesNodes.Count; i++ )
            {
                IEnumerable<CcPoint3d> thisHolePlanePoints = holesNodes[ i ].Contour
                    .Select( p => new CcPoint3d( p.X / Multiplier, p.Y / Multiplier, 0.0 ) );
                
                CcPolygon thisHolePolygon = new CcPolygon( plane.PointsToWorld( thisHolePlanePoints ) );

                holePolygons.Add( thisHolePolygon );

                // Find the nearest vertices - in world space coordinates
                double minDist = double.MaxValue;
                CcPoint3d outP = CcPoint3d.Unset;
                CcPoint3d holeP = CcPoint3d.Unset;

                CcPolyline outerPolyline = outerPolygon.UnclosedPolyline;
                CcPolyline holePolyline = thisHolePolygon.UnclosedPolyline;

                foreach( CcPoint3d outerPoint in outerPolyline )
                {
                    foreach( CcPoint3d holePoint in holePolyline )
                    {
                        double dist = outerPoint.DistanceToSquared( holePoint );
                        if( dist < minDist )
                        {
                            outP = outerPoint;
                            holeP = holePoint;
                            minDist = dist;
                        }
                    }
                }

                // IndexOf gives the first index holding each point, and those indices are where
                // the bridges are spliced in.
                int outInd = outerPolygon.IndexOf( outP );
                int holeInd = thisHolePolygon.IndexOf( holeP );

                mutPoints.Add( (outInd, holeInd, i) );
            }

            int resultPolyPointsCount = outerPolygon.Count;
            if( holePolygons != null && holePolygons.Count > 0 )
                resultPolyPointsCount += holePolygons.Select( p => p.Count ).Sum();

            if( resultPolyPointsCount == 0 )
                return;

            // Create polygon points

            List<CcPoint3d> resultPolyPoints = new List<CcPoint3d>( resultPolyPointsCount );

            int prevOutInd = 0;

            // Holes are spliced in order of their outer vertex index, so the outer walk only moves
            // forward and each hole sits right after its bridge vertex.
            foreach( var mutPoint in mutPoints.OrderBy( p => p.outID ) )
            {
                for( int i = prevOutInd; i <= mutPoint.outID; i++ )
                {
                    resultPolyPoints.Add( outerPolygon[ i ] );
                }

                CcPoint3d lastOuterPoint = resultPolyPoints.Last();

                CcPolygon thisHolePolygon = holePolygons[ mutPoint.holeNodeID ];
                int holePolyCount = thisHolePolygon.Count;
                int holePolyIndex = mutPoint.holeID;

                // Each hole is walked from its bridge vertex with the same wrap to index 1 as in
                // CreateHole, so the walk ends back on that vertex, and the outer bridge vertex is
                // then repeated.
                for( ; holePolyCount > 0; holePolyCount-- )
                {
                    resultPolyPoints.Add( thisHolePolygon[ holePolyIndex ] );
                    holePolyIndex++;
                    if( holePolyIndex == thisHolePolygon.Count )
                        holePolyIndex = 1;
                }

                resultPolyPoints.Add( lastOuterPoint );

                prevOutInd = mutPoint.outID + 1;
            }

            // Add the rest of outer polygon points
            for( int i = prevOutInd; i < outerPolygon.Count - 1; i++ )
            {
                resultPolyPoints.Add( outerPolygon[ i ] );
            }

            resultPolygon = new CcPolygon( resultPolyPoints );



            CcGlobals.EnableFastMode( oldFastModeState );
        }
    }
}
