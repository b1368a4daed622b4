/*
 * Builds a "Geometry relations" test submenu and the click handlers that check where generated
 * points lie relative to test solids and surfaces. Each handler calls initClear, then the click
 * handler of another test to build the geometry, then adds sample points to
 * DataCenter.Instance.GmPoints. It then asks one solid or surface for the relation of each point
 * with CcSettings.ZeroTolerance, highlights the matching points and redraws all viewports. The
 * strict variant highlights only points reported as Inside; the in/on variant also accepts
 * boundary relations. The order matters: clearing comes first, the geometry must exist before it
 * is indexed, and classification runs only after every point has been added.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Builds a three-level menu under the given item: one "Geometry relations" node, then
        /// curve, surface and solid groups, each holding a pair of strict ("only in") and in/on
        /// items. Nothing is returned; the menu exists only through the items added to
        /// menuItem.Items, so calling this twice adds a second, duplicate tree.
        /// </summary>
        private static void createSubmenusToRelations( MenuItem menuItem )
        {
            // Container node only: it has no Click handler, so the leaf items below do all the
            // work.
            MenuItem relationMenu = new MenuItem();
            relationMenu.Header = "Geometry relations";
            menuItem.Items.Add( relationMenu );

            // The curve group wires four handlers, two for arcs and two for NURBS curves; each
            // pair differs only in the strict flag it passes on.
            MenuItem curveMenu = new MenuItem();
            curveMenu.Header = "Points to curve";
            relationMenu.Items.Add( curveMenu );
            MenuItem arcToStrictItem = new MenuItem();
            arcToStrictItem.Header = "Points to arcs - only in";
            // Each leaf gets exactly one Click handler. Its header must name the same strictness
            // as the handler, because the header is the only hint the user sees.
            arcToStrictItem.Click += PointsToArcCurvesStrict_Click;
            curveMenu.Items.Add( arcToStrictItem );
            MenuItem arcToUnstrictItem = new MenuItem();
            arcToUnstrictItem.Header = "Points to arcs - in/on";
            arcToUnstrictItem.Click += PointsToArcCurvesUnstrict_Click;
            curveMenu.Items.Add( arcToUnstrictItem );
            MenuItem nurbsCToStrictItem = new MenuItem();
            nurbsCToStrictItem.Header = "Points to nurbs curves - only in";
            nurbsCToStrictItem.Click += PointsToNurbsCurvesStrict_Click;
            curveMenu.Items.Add( nurbsCToStrictItem );
            MenuItem nurbsCToUnstrictItem = new MenuItem();
            nurbsCToUnstrictItem.Header = "Points to nurbs curves - in/on";
            nurbsCToUnstrictItem.Click += PointsToNurbsCurvesUnstrict_Click;
            curveMenu.Items.Add( nurbsCToUnstrictItem );
            // Surface group: ellipses and NURBS surface 1. Their relation methods loop over
            // surfaces, not solids, and accept a smaller set of boundary relations than the solid
            // methods.
            MenuItem surfaceMenu = new MenuItem();
            surfaceMenu.Header = "Points to surface";
            relationMenu.Items.Add( surfaceMenu );
            MenuItem ellipseToStrictItem = new MenuItem();
            ellipseToStrictItem.Header = "Points to ellipses - only in";
            ellipseToStrictItem.Click += PointsToEllipsesStrict_Click;
            surfaceMenu.Items.Add( ellipseToStrictItem );
            MenuItem ellipsesToUnstrictItem = new MenuItem();
            ellipsesToUnstrictItem.Header = "Points to ellipses - in/on";
            ellipsesToUnstrictItem.Click += PointsToEllipsesUnstrict_Click;
            surfaceMenu.Items.Add( ellipsesToUnstrictItem );
            MenuItem nurbsS1ToStrictItem = new MenuItem();
            nurbsS1ToStrictItem.Header = "Points to nurbs surface 1 - only in";
            nurbsS1ToStrictItem.Click += PointsToNurbsSurface1Strict_Click;
            surfaceMenu.Items.Add( nurbsS1ToStrictItem );
            MenuItem nurbsS1ToUnstrictItem = new MenuItem();
            nurbsS1ToUnstrictItem.Header = "Points to nurbs surface 1 - in/on";
            nurbsS1ToUnstrictItem.Click += PointsToNurbsSurface1Unstrict_Click;
            surfaceMenu.Items.Add( nurbsS1ToUnstrictItem );

            // Solid group: cube, skewed cube, solid 1 and the revolved circular solid, each with a
            // strict and an in/on entry.
            MenuItem solidMenu = new MenuItem();
            solidMenu.Header = "Points to solid";
            relationMenu.Items.Add( solidMenu );
            MenuItem cubeToStrictItem = new MenuItem();
            cubeToStrictItem.Header = "Points to cube - only in";
            cubeToStrictItem.Click += PointsToCubeStrict_Click;
            solidMenu.Items.Add( cubeToStrictItem );
            MenuItem cubeToUnstrictItem = new MenuItem();
            cubeToUnstrictItem.Header = "Points to cube - in/on";
            cubeToUnstrictItem.Click += PointsToCubeUnstrict_Click;
            solidMenu.Items.Add( cubeToUnstrictItem );
            MenuItem skewedCubeToStrictItem = new MenuItem();
            skewedCubeToStrictItem.Header = "Points to skewed cube - only in";
            skewedCubeToStrictItem.Click += PointsToSkewedCubeStrict_Click;
            solidMenu.Items.Add( skewedCubeToStrictItem );
            MenuItem skewedCubeToUnstrictItem = new MenuItem();
            skewedCubeToUnstrictItem.Header = "Points to skewed cube - in/on";
            skewedCubeToUnstrictItem.Click += PointsToSkewedCubeUnstrict_Click;
            solidMenu.Items.Add( skewedCubeToUnstrictItem );
            MenuItem solid1ToStrictItem = new MenuItem();
            solid1ToStrictItem.Header = "Points to solid 1 - only in";
            solid1ToStrictItem.Click += PointsToSolid1Strict_Click;
            solidMenu.Items.Add( solid1ToStrictItem );
            MenuItem solid1ToUnstrictItem = new MenuItem();
            solid1ToUnstrictItem.Header = "Points to solid 1 - in/on";
            solid1ToUnstrictItem.Click += PointsToSolid1Unstrict_Click;
            solidMenu.Items.Add( solid1ToUnstrictItem );
            MenuItem revolvedCircularSolidToStrictItem = new MenuItem();
            // The "(long!)" mark warns that this test is slow. Classifying the point grid against
            // the revolved solid blocks the UI until the parallel loop returns.
            revolvedCircularSolidToStrictItem.Header = "Points to revolved circular solid - only in (long!)";
            revolvedCircularSolidToStrictItem.Click += PointsToRevolvedCircularSolidStrict_Click;
            solidMenu.Items.Add( revolvedCircularSolidToStrictItem );
            MenuItem revolvedCircularSolidToUnstrictItem = new MenuItem();
            revolvedCircularSolidToUnstrictItem.Header = "Points to revolved circular solid - in/on (long!)";
            revolvedCircularSolidToUnstrictItem.Click += PointsToRevolvedCircularSolidUnstrict_Click;
            solidMenu.Items.Add( revolvedCircularSolidToUnstrictItem );
        }

        /// <summary>
        /// Thin wrapper: passes true so that only points classified as Inside are highlighted. The
        /// Unstrict twin below passes false.
        /// </summary>
        private static void PointsToSolid1Strict_Click( object sender, RoutedEventArgs e )
        {
            PointsToSolid1Relation(sender, e, true);
        }

        private static void PointsToSolid1Unstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToSolid1Relation(sender, e, false);
        }

        /// <summary>
        /// Loads solid 1 from the faceted B-rep test, fills a point grid around it and highlights
        /// points by relation. Points are classified one by one on the calling thread, unlike the
        /// cube variants, which use Parallel.ForEach.
        /// </summary>
        private static void PointsToSolid1Relation( object sender, RoutedEventArgs e, bool strict )
        {
            // Must run before the setup call. Otherwise points and solids from an earlier test
            // would stay in DataCenter and be classified and highlighted as well.
            initClear();
            // Reuses another test's click handler to build the geometry, passing on this menu's
            // sender and event args. The solid read at index 1 below comes from whatever that
            // handler leaves in GmSolids.
            TestPP.GmFacetedBrepSolidSolid1Test_Click(sender, e);

            // Builds a 3D grid by adding 0.1 repeatedly. x and z start at -0.1 and y at 0.3, so
            // the grid extends just beyond a unit range on each axis. Because 0.1 accumulates
            // rounding error, whether the value near the upper bound (1.1 or 1.5) is reached
            // depends on floating-point rounding, so each axis has 12 or 13 samples for x and z.
            for ( double x = -0.1 ; x <= 1.1 ; x += 0.1 )
            {
                for ( double y = 0.3 ; y <= 1.5 ; y += 0.1 )
                {
                    for ( double z = -0.1 ; z <= 1.1 ; z += 0.1 )
                    {
                        DataCenter.Instance.GmPoints.Add(new GmPoint(x, y, z));
                    }
                }
            }
            // Reads the second entry of GmSolids, not the first. The setup call must therefore
            // leave at least two solids, and the one at index 1 is the one tested.
            GmSolid gmsolid = DataCenter.Instance.GmSolids[1];
            // Iterates the same GmPoints collection the grid was just added to. No points may be
            // added while this loop runs.
            foreach ( GmPoint point in DataCenter.Instance.GmPoints )
            {
                // The tolerance decides how close a point must be to the boundary to count as on
                // it rather than inside or outside. A point exactly on a face can therefore fall
                // into either group depending on CcSettings.ZeroTolerance.
                PointRelation relation = gmsolid.GetPointRelation(point, CcSettings.ZeroTolerance);
                if ( strict )
                {
                    if ( relation == PointRelation.Inside )
                    {
                        point.Highlight();
                    }
                }
                else
                {
                    // In/on mode accepts all four solid relations that are not outside: Inside,
                    // OnSurface, OnVertex and OnEdge. A point on a cube edge, for example (x = 0,
                    // y = 0, z = 0.5), is highlighted here but not in strict mode.
                    if ( relation == PointRelation.Inside ||
                        relation == PointRelation.OnSurface ||
                        relation == PointRelation.OnVertex ||
                        relation == PointRelation.OnEdge )
                    {
                        point.Highlight();
                    }
                }
            }
            // Redraws once after all highlights are set. The meaning of the two flags belongs to
            // PreWindowManager and is not shown.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private static void PointsToSkewedCubeStrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToSkewedCubeRelation(sender, e, true);
        }

        private static void PointsToSkewedCubeUnstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToSkewedCubeRelation(sender, e, false);
        }

        /// <summary>
        /// Same flow as the solid 1 test, but it uses the skewed cube from TestCC and a grid
        /// centred on the unit cube, with every axis starting at -0.1.
        /// </summary>
        private static void PointsToSkewedCubeRelation( object sender, RoutedEventArgs e, bool strict )
        {
            initClear();
            // The skewed cube is built by TestCC, a different class from the TestPP setup used for
            // solid 1; only the solid at index 1 is then examined.
            TestCC.SkewedCubeTest_Click(sender, e);

            for ( double x = -0.1 ; x <= 1.1 ; x += 0.1 )
            {
                // The y range matches x and z here, so the grid is a cube of points just over one
                // unit on each side, with about 13 × 13 × 13 ≈ 2,200 points if all three axes
                // reach 1.1.
                for ( double y = -0.1 ; y <= 1.1 ; y += 0.1 )
                {
                    for ( double z = -0.1 ; z <= 1.1 ; z += 0.1 )
                    {
                        DataCenter.Instance.GmPoints.Add(new GmPoint(x, y, z));
                    }
                }
            }
            GmSolid solid = DataCenter.Instance.GmSolids[1];
            // Points are classified concurrently. This relies on GetPointRelation and Highlight
            // being callable from several threads at once. Parallel.ForEach returns only after
            // every point is done, so the redraw below sees all highlights.
            Parallel.ForEach(DataCenter.Instance.GmPoints, (point) =>
            {
                PointRelation relation = solid.GetPointRelation(point, CcSettings.ZeroTolerance);
                if ( strict )
                {
                    if ( relation == PointRelation.Inside )
                    {
                        point.Highlight();
                    }
                }
                else
                {
                    if ( relation == PointRelation.Inside ||
                        relation == PointRelation.OnSurface ||
                        relation == PointRelation.OnVertex ||
                        relation == PointRelation.OnEdge )
                    {
                        point.Highlight();
                    }
                }
            });
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private static void PointsToCubeStrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToCubeRelation(sender, e, true);
        }

        private static void PointsToCubeUnstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToCubeRelation(sender, e, false);
        }

        /// <summary>
        /// Axis-aligned cube variant. It is identical to the skewed cube test except for the setup
        /// call, so the two results can be compared point for point on the same grid.
        /// </summary>
        private static void PointsToCubeRelation( object sender, RoutedEventArgs e, bool strict )
        {
            initClear();
            // Builds the cube with this class's own OneCubeItem_Click instead of a TestCC handler.
            OneCubeItem_Click(sender, e);

            for ( double x = -0.1 ; x <= 1.1 ; x += 0.1 )
            {
                for ( double y = -0.1 ; y <= 1.1 ; y += 0.1 )
                {
                    for ( double z = -0.1 ; z <= 1.1 ; z += 0.1 )
                    {
                        DataCenter.Instance.GmPoints.Add(new GmPoint(x, y, z));
                    }
                }
            }
            // As in the other solid tests, index 1 is used. The cube setup must therefore leave a
            // solid at that position.
            GmSolid solid = DataCenter.Instance.GmSolids[1];
            Parallel.ForEach(DataCenter.Instance.GmPoints, (point) =>
            {
                PointRelation relation = solid.GetPointRelation(point, CcSettings.ZeroTolerance);
                if ( strict )
                {
                    if ( relation == PointRelation.Inside )
                    {
                        point.Highlight();
                    }
                }
                else
                {
                    if ( relation == PointRelation.Inside ||
                        relation == PointRelation.OnSurface ||
                        relation == PointRelation.OnVertex ||
                        relation == PointRelation.OnEdge )
                    {
                        point.Highlight();
                    }
                }
            });
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private static void PointsToRevolvedCircularSolidStrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToRevolvedCircularSolidRelation(sender, e, true);
        }

        private static void PointsToRevolvedCircularSolidUnstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToRevolvedCircularSolidRelation(sender, e, false);
        }

        /// <summary>
        /// Tests the revolved circular solid. Its grid is moved along x to span 1.4 to 2.6, so it
        /// covers that solid's region instead of the unit cube.
        /// </summary>
        private static void PointsToRevolvedCircularSolidRelation( object sender, RoutedEventArgs e, bool strict )
        {
            initClear();
            TestCC.RevolvedCircularSolidTest_Click(sender, e);

            // Same 0.1 step as the other grids, but starting at x = 1.4. Only the x window differs
            // from the cube grid.
            for ( double x = 1.4 ; x <= 2.6 ; x += 0.1 )
            {
                for ( double y = -0.1 ; y <= 1.1 ; y += 0.1 )
                {
                    for ( double z = -0.1 ; z <= 1.1 ; z += 0.1 )
                    {
                        DataCenter.Instance.GmPoints.Add(new GmPoint(x, y, z));
                    }
                }
            }
            // Extra redraw before classification, so the unhighlighted grid is shown on screen
            // before the slow relation loop runs.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
            GmSolid solid = DataCenter.Instance.GmSolids[1];
            // Runs in parallel like the cube tests; the calling thread waits until every point has
            // been classified.
            Parallel.ForEach(DataCenter.Instance.GmPoints, (point) =>
            {
                PointRelation relation = solid.GetPointRelation(point, CcSettings.ZeroTolerance);
                if ( strict )
                {
                    if ( relation == PointRelation.Inside )
                    {
                        point.Highlight();
                    }
                }
                else
                {
                    if ( relation == PointRelation.Inside ||
                        relation == PointRelation.OnSurface ||
                        relation == PointRelation.OnVertex ||
                        relation == PointRelation.OnEdge )
                    {
                        point.Highlight();
                    }
                }
            });
            // The second redraw shows the highlights set during the parallel loop.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private static void PointsToEllipsesStrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToEllipsesRelation(sender, e, true);
        }

        private static void PointsToEllipsesUnstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToEllipsesRelation(sender, e, false);
        }

        /// <summary>
        /// Tests the elliptic surfaces from TestCC against a fixed list of points instead of a
        /// generated grid. Each point is classified against every surface in GmSurfaces.
        /// </summary>
        private static void PointsToEllipsesRelation( object sender, RoutedEventArgs e, bool strict )
        {
            initClear();
            // The surface setup must run before the script below, because the script only adds
            // points; it creates no surfaces.
            TestCC.EllipticSurfacesTest_Click(sender, e); 

            // Ellipse
            StringBuilder sbScript = new StringBuilder();
            // Each script line creates one point at the given location. The text after # records
            // the id each point is expected to receive. Most points lie in the planes z = 0 or z =
            // 1.
            sbScript.AppendLine("point(location = [-0.2, -0.1, 0]) # id = 11");
            sbScript.AppendLine("point(location = [-0.2, 0.3, 0]) # id = 12");
            sbScript.AppendLine("point(location = [0.1, 0.2, 0]) # id = 13");
            sbScript.AppendLine("point(location = [0.2, -0.2, 0]) # id = 14");
            sbScript.AppendLine("point(location = [-0.1, -1.2, 1]) # id = 15");
            sbScript.AppendLine("point(location = [-0.2, -0.9, 1]) # id = 16");
            sbScript.AppendLine("point(location = [-0.3, -0.9, 1]) # id = 17");
            sbScript.AppendLine("point(location = [0.1, -1.5, 1]) # id = 18");
            sbScript.AppendLine("point(location = [0, -1.6, 1]) # id = 19");
            sbScript.AppendLine("point(location = [0.0052918256359078, -1.63487928873629, 1]) # id = 20");
            sbScript.AppendLine("point(location = [-0.0597992827987071, -1.30123929565291, 1]) # id = 21");
            sbScript.AppendLine("point(location = [0.101916988730494, -1.14565092721846, 1]) # id = 22");
            sbScript.AppendLine("point(location = [0.392712190859157, -1.08931932930124, 1]) # id = 23");
            sbScript.AppendLine("point(location = [0.458392388953826, -1.04398739074876, 1]) # id = 24");
            sbScript.AppendLine("point(location = [0.350833531336832, -0.93637994554981, 1]) # id = 25");
            sbScript.AppendLine("point(location = [0.370682792757208, -0.835505521685803, 1]) # id = 26");
            sbScript.AppendLine("point(location = [0.333391977690468, -0.741667320315088, 1]) # id = 27");
            sbScript.AppendLine("point(location = [0.306755583095139, -0.674640184833727, 1]) # id = 28");
            sbScript.AppendLine("point(location = [0.292126816392908, -0.648698692736218, 1]) # id = 29");
            sbScript.AppendLine("point(location = [0.290773822305738, -0.634423800315098, 1]) # id = 30");
            sbScript.AppendLine("point(location = [0.272466603457019, -0.591073466494194, 1]) # id = 31");
            sbScript.AppendLine("point(location = [0.268259601309182, -0.557387970802623, 1]) # id = 32");
            sbScript.AppendLine("point(location = [0.255131801750338, -0.536582303258584, 1]) # id = 33");
            sbScript.AppendLine("point(location = [-0.166538501992825, -2.81872240725446, 1]) # id = 34");
            sbScript.AppendLine("point(location = [-0.602969619297248, -2.65076387826402, 1]) # id = 35");
            sbScript.AppendLine("point(location = [-0.967991365612036, -1.61474463012463, 1]) # id = 36");
            sbScript.AppendLine("point(location = [-0.159789550639616, 0.100934443453543, 1]) # id = 37");
            sbScript.AppendLine("point(location = [0.248968652065713, 1.48604183878609, 1]) # id = 38");
            sbScript.AppendLine("point(location = [-0.592031483425785, 2.05524502033011, 1]) # id = 39");
            sbScript.AppendLine("point(location = [-1.52088389866337, 1.48804367481437, 1]) # id = 40");
            sbScript.AppendLine("point(location = [-0.92141316501943, 0.659511731209823, 1]) # id = 41");
            sbScript.AppendLine("point(location = [1.12192771018822, -0.900746577939081, 1]) # id = 42");
            sbScript.AppendLine("point(location = [1.42657802896306, -1.64890196475585, 1]) # id = 43");
            sbScript.AppendLine("point(location = [0.908489005947366, -2.00978192328414, 1]) # id = 44");
            sbScript.AppendLine("point(location = [0.841126479622176, 0.298203214392243, 1]) # id = 45");
            sbScript.AppendLine("point(location = [0.0103651804521121, -0.759984737069402, 1]) # id = 46");
            sbScript.AppendLine("point(location = [-0.131105096996841, -0.713846637713374, 1]) # id = 47");
            sbScript.AppendLine("point(location = [-1.90727112663637, 2.55654255682737, 0]) # id = 48");
            sbScript.AppendLine("point(location = [-2.02836874043849, 3.1110036163218, -7.105427357601E-15]) # id = 49");
            sbScript.AppendLine("point(location = [-1.04471633511506, 1.18270493854044, 0]) # id = 50");
            sbScript.AppendLine("point(location = [0.0761038990541678, -1.24688590554929, 0]) # id = 51");
            sbScript.AppendLine("point(location = [0.200466063386592, -1.16101634142812, 0]) # id = 52");
            sbScript.AppendLine("point(location = [0.265119217513508, -1.34921549742449, 0]) # id = 53");
            sbScript.AppendLine("point(location = [0.115618210569782, -1.36735096026272, 0]) # id = 54");
            sbScript.AppendLine("point(location = [0.0379384570248931, -1.10339129032368, 0]) # id = 55");
            sbScript.AppendLine("point(location = [0.134632956526886, -0.992968083755876, 0]) # id = 56");
            sbScript.AppendLine("point(location = [0.195097335713999, -1.05389504138954, 0]) # id = 57");
            sbScript.AppendLine("point(location = [-0.26577239653303, -0.504678068700542, 0]) # id = 58");
            sbScript.AppendLine("point(location = [-0.0316859881104419, -0.567446503420882, 0]) # id = 59");
            sbScript.AppendLine("point(location = [0.192545356124454, -0.527041316552584, 0]) # id = 60");
            sbScript.AppendLine("point(location = [0.351747095847683, -0.591296107957021, 0]) # id = 61");

            // Runs the collected script in one call. The result object is ignored, so a failing
            // script line shows up only as missing points.
            ScriptManager.Instance.ExecuteScript(sbScript.ToString(), out object resultObject, false);
            // Outer loop over every surface, inner loop over every point. A point is highlighted
            // if it matches any surface, and highlighting it again for a second surface changes
            // nothing visible.
            foreach ( GmSurface gmsurface in DataCenter.Instance.GmSurfaces )
            {
                foreach ( GmPoint point in DataCenter.Instance.GmPoints )
                {
                    PointRelation relation = gmsurface.GetPointRelation(point, CcSettings.ZeroTolerance);
                    if ( strict )
                    {
                        if ( relation == PointRelation.Inside )
                        {
                            point.Highlight();
                        }
                    }
                    else
                    {
                        // For surfaces the in/on set is Inside, OnSurface and OnVertex. OnEdge is
                        // not listed, so a point reported on a boundary edge stays unhighlighted
                        // even in this mode.
                        if ( relation == PointRelation.Inside ||
                            relation == PointRelation.OnSurface ||
                            relation == PointRelation.OnVertex )
                        {
                            point.Highlight();
                        }
                    }
                }
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private static void PointsToNurbsSurface1Strict_Click( object sender, RoutedEventArgs e )
        {
            PointsToNurbsSurface1Relation(sender, e, true);
        }

        private static void PointsToNurbsSurface1Unstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToNurbsSurface1Relation(sender, e, false);
        }

        /// <summary>
        /// Tests NURBS surface 1 with points taken from its own triangulation. The points land on
        /// triangle edges, corners and centroids, and one per triangle is nudged off the surface.
        /// </summary>
        private static void PointsToNurbsSurface1Relation( object sender, RoutedEventArgs e, bool strict )
        {
            initClear();
            TestCC.NurbsSurface1Test_Click(sender, e);

            // Uses the surface at index 1, so the NURBS setup must leave at least two surfaces.
            GmSurface gmsurface = DataCenter.Instance.GmSurfaces[1];
            // The sample points come from RBOData's triangles, which makes the test depend on that
            // triangulation rather than on the exact NURBS shape.
            SurfaceBOData surfaceBO = gmsurface.RBOData;

            // Points to check
            Random rnd = new Random();
            // Copies the triangles into a list so they can be indexed and stepped through.
            List<CcTriangle> tris = surfaceBO.Triangles.ToList();
            // Samples every 32nd triangle to keep the point count small. For example, 100
            // triangles give indices 0, 32, 64 and 96, and 4 triangles × 7 points give 28 points.
            for ( int i_tri = 0 ; i_tri < tris.Count ; i_tri += 32 )
            {
                CcTriangle tri = tris[i_tri];

                // Edge a
                double t = ((double)rnd.Next(0, 100)) / 100.0;
                // rnd.Next(0, 100) excludes 100, so t is one of 0.00 to 0.99. The point lies on
                // the edge from corner 0 towards corner 1 and never reaches corner 1 exactly. The
                // generator is unseeded, so each run uses different points.
                CcPoint3d p3d = tri[0] + t * (tri[1] - tri[0]);
                DataCenter.Instance.GmPoints.Add(new GmPoint(p3d));

                // Edge b
                t = ((double)rnd.Next(0, 100)) / 100.0;
                CcPoint3d P1b = tri[1] + t * (tri[2] - tri[1]);
                // Moves the edge b point off the triangle by 0.001 in z: down when t < 0.5, up
                // otherwise. For example, t = 0.3 gives -0.001. The return value is not used, so
                // this relies on Translate changing P1b in place.
                P1b.Translate(0, 0, t < 0.5 ? -0.001 : +0.001 );
                DataCenter.Instance.GmPoints.Add(new GmPoint(P1b));

                // Edge c
                t = ((double)rnd.Next(0, 100)) / 100.0;
                CcPoint3d P1c = tri[2] + t * (tri[0] - tri[2]);
                // The edge c point goes from corner 2 back towards corner 0. This closes the loop
                // over all three edges; corners and centroid are added after it.
                DataCenter.Instance.GmPoints.Add(new GmPoint(P1c));

                // Corner a
                DataCenter.Instance.GmPoints.Add(new GmPoint(tri[0]));

                // Corner b
                DataCenter.Instance.GmPoints.Add(new GmPoint(tri[1]));

                // Corner c
                DataCenter.Instance.GmPoints.Add(new GmPoint(tri[2]));

                // Centroid
                DataCenter.Instance.GmPoints.Add(new GmPoint(tri.Centroid));
            }

            // Draws the sampled points before classification so their positions can be checked
            // even if the relation step fails.
            PreWindowManager.Instance.RedrawAllViewports(false, true);

            foreach ( GmPoint point in DataCenter.Instance.GmPoints )
            {
                // Classifies against the single surface read at index 1 only, unlike the ellipse
                // test, which checks every surface.
                PointRelation relation = gmsurface.GetPointRelation(point, CcSettings.ZeroTolerance);

                if ( strict )
                {
                    if ( relation == PointRelation.Inside )
                    {
                        point.Highlight();
                    }
                }
                else
                {
                    // Same accepted set as the ellipse test, without OnEdge. The points that lie
                    // exactly on triangle edges depend on how GetPointRelation reports them.
                    if ( relation == PointRelation.Inside ||
                        relation == PointRelation.OnSurface ||
                        relation == PointRelation.OnVertex )
                    {
                        point.Highlight();
                    }
                }
            }
            // Final redraw to show the highlights.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Curve variant: passes true to PointsToNurbsCurvesRelation, so only Inside results are
        /// highlighted. The twin below passes false for in/on.
        /// </summary>
        private static void PointsToNurbsCurvesStrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToNurbsCurvesRelation(sender, e, true);
        }

        private static void PointsToNurbsCurvesUnstrict_Click( object sender, RoutedEventArgs e )
        {
            PointsToNurbsCurvesRelation(sender, e, false);
        }
    }
}
