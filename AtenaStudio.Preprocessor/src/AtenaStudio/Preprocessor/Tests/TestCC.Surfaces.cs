/*
 * Test handlers with the WPF click signature that build sample surface data and show it. Each one
 * clears the shared DataCenter store, makes one kind of surface from hard-coded coordinates, wraps
 * each geometry-library surface in its Gm counterpart, adds it to DataCenter.Instance.GmSurfaces,
 * and then runs ViewFitAllCommand. The sender and event arguments are never read, so the handlers
 * can also be called directly. Clearing always comes first, so only the new surfaces remain, and
 * the fit command runs only after every surface has been added. The polygon test mixes concave
 * outlines with degenerate vertex lists, while the circle, ellipse and NURBS tests change
 * position, height, control points or weights.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System.Windows;


namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {

        /// <summary>
        /// Lays out six polygonal surfaces in a two-column, three-row grid of 4-by-4 cells with a
        /// one-unit gap between cells. The columns cover x from -2 to 2 and from 3 to 7, and the
        /// rows cover y from -2 to 2, 3 to 7 and -7 to -3, so no two outlines overlap.
        /// </summary>
        public static void PolygonalSurfacesTest_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            // Concave eight-point star. The corners at (±2,±2) alternate with inner points one
            // unit from the origin; for example, (0,-1) sits between (-2,-2) and (2,-2), which
            // gives the outline four reflex vertices.
            CcPoint3d[] pointsv1 =
{
                            new CcPoint3d(-2, -2, 0),
                            new CcPoint3d(0, -1, 0),
                            new CcPoint3d(2, -2, 0),
                            new CcPoint3d(1, 0, 0),
                            new CcPoint3d(2, 2, 0),
                            new CcPoint3d(0, 1, 0),
                            new CcPoint3d(-2, 2, 0),
                            new CcPoint3d(-1, 0, 0),
                        };
           
            // The same star moved +5 along x, so it fills the cell from x 3 to 7.
            CcPoint3d[] pointsv2 =
{
                            new CcPoint3d(3, -2, 0),
                            new CcPoint3d(5, -1, 0),
                            new CcPoint3d(7, -2, 0),
                            new CcPoint3d(6, 0, 0),
                            new CcPoint3d(7, 2, 0),
                            new CcPoint3d(5, 1, 0),
                            new CcPoint3d(3, 2, 0),
                            new CcPoint3d(4, 0, 0),
                        };
            
            // A 4-by-4 square with an extra vertex at the middle of each side. For example, (0,3)
            // lies on the straight edge from (-2,3) to (2,3), so four of the eight vertices have
            // 180-degree angles.
            CcPoint3d[] pointsv3 =
{
                            new CcPoint3d(-2, 3, 0),
                            new CcPoint3d(0, 3, 0),
                            new CcPoint3d(2, 3, 0),
                            new CcPoint3d(2, 5, 0),
                            new CcPoint3d(2, 7, 0),
                            new CcPoint3d(0, 7, 0),
                            new CcPoint3d(-2, 7, 0),
                            new CcPoint3d(-2, 5, 0)
                        };
            
            // The same midpoint square moved +5 along x.
            CcPoint3d[] pointsv4 =
{
                            new CcPoint3d(3, 3, 0),
                            new CcPoint3d(5, 3, 0),
                            new CcPoint3d(7, 3, 0),
                            new CcPoint3d(7, 5, 0),
                            new CcPoint3d(7, 7, 0),
                            new CcPoint3d(5, 7, 0),
                            new CcPoint3d(3, 7, 0),
                            new CcPoint3d(3, 5, 0)
                        };

            // Each corner of the square from (-2,-3) to (2,-7) appears twice in a row, so
            // consecutive duplicates produce zero-length edges.
            CcPoint3d[] pointsv5 =
{
                            new CcPoint3d(-2, -3, 0),
                            new CcPoint3d(-2, -3, 0),
                            new CcPoint3d(2, -3, 0),
                            new CcPoint3d(2, -3, 0),
                            new CcPoint3d(2, -7, 0),
                            new CcPoint3d(2, -7, 0),
                            new CcPoint3d(-2, -7, 0),
                            new CcPoint3d(-2, -7, 0),
                        };
            

            // The same doubled-corner square at x 3 to 7, built from CcPoint objects instead of
            // bare CcPoint3d values. It goes straight to an overload of CcPolygonalSurface.Create
            // and does not become a CcPolygon.
            CcPoint[] pointsv7 =
                        {
                            new CcPoint(new CcPoint3d(3, -3, 0)),
                            new CcPoint(new CcPoint3d(3, -3, 0)),
                            new CcPoint(new CcPoint3d(7, -3, 0)),
                            new CcPoint(new CcPoint3d(7, -3, 0)),
                            new CcPoint(new CcPoint3d(7, -7, 0)),
                            new CcPoint(new CcPoint3d(7, -7, 0)),
                            new CcPoint(new CcPoint3d(3, -7, 0)),
                            new CcPoint(new CcPoint3d(3, -7, 0))
                        };
            
          
            // Polygons 1, 3 and 4 list their points from index 1 and end with index 0. This keeps
            // the same cyclic outline but starts at a different vertex. For pointsv5 this means
            // the list begins and ends at (-2,-3), with three more duplicate pairs in between.
            CcPolygon[] polygons = new CcPolygon[] {
                                                       new CcPolygon(false,new CcPoint3d[]{ pointsv1[0], pointsv1[1], pointsv1[2], pointsv1[3], pointsv1[4], pointsv1[5], pointsv1[6], pointsv1[7] }),
                                                       new CcPolygon(false,new CcPoint3d[]{pointsv2[1], pointsv2[2], pointsv2[3], pointsv2[4], pointsv2[5], pointsv2[6], pointsv2[7], pointsv2[0] }),
                                                       new CcPolygon(false,new CcPoint3d[]{pointsv3[0], pointsv3[1], pointsv3[2], pointsv3[3], pointsv3[4], pointsv3[5], pointsv3[6], pointsv3[7] }),
                                                       new CcPolygon(false,new CcPoint3d[]{pointsv4[1], pointsv4[2], pointsv4[3], pointsv4[4], pointsv4[5], pointsv4[6], pointsv4[7], pointsv4[0] }),
                                                       new CcPolygon(false,new CcPoint3d[]{pointsv5[1], pointsv5[2], pointsv5[3], pointsv5[4], pointsv5[5], pointsv5[6], pointsv5[7], pointsv5[0] })
                                                   };

         
            // The first two surfaces get no label argument, while the later ones pass a
            // descriptive string.
            GmPolygonalSurface gmSurface0 = new GmPolygonalSurface(CcPolygonalSurface.Create(polygons[0]));
            DataCenter.Instance.GmSurfaces.Add(gmSurface0);

            GmPolygonalSurface gmSurface1 = new GmPolygonalSurface(CcPolygonalSurface.Create(polygons[1]));
            DataCenter.Instance.GmSurfaces.Add(gmSurface1);

            // Midpoint square taken in its original vertex order.
            GmPolygonalSurface gmSurface2 = new GmPolygonalSurface(CcPolygonalSurface.Create(polygons[2]), "Straight angles");
            DataCenter.Instance.GmSurfaces.Add(gmSurface2);

            // Midpoint square whose vertex list starts at its second point.
            GmPolygonalSurface gmSurface3 = new GmPolygonalSurface(CcPolygonalSurface.Create(polygons[3]), "Straight angles");
            DataCenter.Instance.GmSurfaces.Add(gmSurface3);

            // Doubled-corner square taken from the CcPolygon array.
            GmPolygonalSurface gmSurface4 = new GmPolygonalSurface(CcPolygonalSurface.Create(polygons[4]), "Duplicate vertices");
            DataCenter.Instance.GmSurfaces.Add(gmSurface4);

            // Doubled-corner square taken directly from the CcPoint array.
            GmPolygonalSurface gmSurface5 = new GmPolygonalSurface(CcPolygonalSurface.Create(pointsv7), "Zero length lines in corners");
            DataCenter.Instance.GmSurfaces.Add(gmSurface5);

            // Runs only after all six surfaces have been added to the store.
            ViewFitAllCommand.Instance.Execute(null);
        }


        /// <summary>
        /// Builds five circular surfaces of radius 0.5. One is centred at the origin and the others
        /// sit one unit away along +x, +y, -x and -y.
        /// </summary>
        static void CircularSurfacesTest_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            // In array order the centre heights rise by 0.25 for each circle, from z 0 to z 1, so
            // no two circles share a centre height.
            CcCircle[] circles = new CcCircle[]
            {
                new CcCircle(new CcPoint3d(0, 0, 0), 0.5),
                new CcCircle(new CcPoint3d(1, 0, 0.25), 0.5),
                new CcCircle(new CcPoint3d(0, 1, 0.5), 0.5),
                new CcCircle(new CcPoint3d(-1, 0, 0.75), 0.5),
                new CcCircle(new CcPoint3d(0, -1, 1), 0.5),
            };

            // One surface per circle, in the same index order.
            CcCircularSurface[] surfaces = new CcCircularSurface[]
            {
                CcCircularSurface.Create(circles[0]),
                CcCircularSurface.Create(circles[1]),
                CcCircularSurface.Create(circles[2]),
                CcCircularSurface.Create(circles[3]),
                CcCircularSurface.Create(circles[4]),
            };

            // Each library surface gets its own GmCircularSurface wrapper before it is added to
            // the store.
            foreach (CcCircularSurface surface in surfaces)
            {
                GmCircularSurface gmSurface = new GmCircularSurface(surface);
                DataCenter.Instance.GmSurfaces.Add(gmSurface);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds five elliptic surfaces with the same centres and heights as the circle test, so
        /// the two tests can be compared directly.
        /// </summary>
        public static void EllipticSurfacesTest_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            // Every ellipse is created with the same two size values, 0.35 and 0.65; only the
            // centre changes between them.
            CcEllipse[] ellipses = new CcEllipse[]
            {
                new CcEllipse(new CcPoint3d(0, 0, 0), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(1, 0, 0.25), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(0, 1, 0.5), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(-1, 0, 0.75), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(0, -1, 1), 0.35, 0.65),
            };

            CcEllipticSurface[] surfaces = new CcEllipticSurface[]
            {
                CcEllipticSurface.Create(ellipses[0]),
                CcEllipticSurface.Create(ellipses[1]),
                CcEllipticSurface.Create(ellipses[2]),
                CcEllipticSurface.Create(ellipses[3]),
                CcEllipticSurface.Create(ellipses[4]),
            };

            // Each library surface gets its own GmEllipticSurface wrapper before it is added to
            // the store.
            foreach (CcEllipticSurface surface in surfaces)
            {
                GmEllipticSurface gmSurface = new GmEllipticSurface(surface);
                DataCenter.Instance.GmSurfaces.Add(gmSurface);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds one NURBS surface from a symmetric three-by-three control grid.
        /// </summary>
        public static void NurbsSurface1Test_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            // The points form three rows at y 0, 1 and 2, each with x 0, 1 and 2. The corners are
            // at z 0 with weight 1, the side midpoints at z 1, and the centre at (1,1,2) with
            // weight 3. Midpoints on the y 0 and y 2 rows have weight 0.25, while those on x 0 and
            // x 2 have weight 1.5, so the data is symmetric about x 1 and about y 1.
            CcControlPoint[] controlPoints = new CcControlPoint[]
            {
                new CcControlPoint(new CcPoint3d(0, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(1, 0, 1), 0.25),
                new CcControlPoint(new CcPoint3d(2, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(0, 1, 1), 1.5),
                new CcControlPoint(new CcPoint3d(1, 1, 2), 3),
                new CcControlPoint(new CcPoint3d(2, 1, 1), 1.5),
                new CcControlPoint(new CcPoint3d(0, 2, 0), 1),
                new CcControlPoint(new CcPoint3d(1, 2, 1), 0.25),
                new CcControlPoint(new CcPoint3d(2, 2, 0), 1)
            };

            // All four NURBS tests use this exact Create call and wrapper arguments; only the
            // control points and weights differ.
            GmNurbsSurface gmSurface1 = new GmNurbsSurface(CcNurbsSurface.Create(true, 3, 3, 3, 3, controlPoints, null, null, null), null, null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmSurface1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Same grid as the first NURBS test, but each side midpoint is pushed 0.5 outward. For
        /// example, (1,0) becomes (1,-0.5) and (2,1) becomes (2.5,1). The weights on the y-0 and
        /// y-2 rows are raised from 0.25 to 0.5.
        /// </summary>
        static void NurbsSurface2Test_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            CcControlPoint[] controlPoints = new CcControlPoint[]
            {
                new CcControlPoint(new CcPoint3d(0, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(1, -0.5, 1), 0.5),
                new CcControlPoint(new CcPoint3d(2, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(-0.5, 1, 1), 1.5),
                new CcControlPoint(new CcPoint3d(1, 1, 2), 3),
                new CcControlPoint(new CcPoint3d(2.5, 1, 1), 1.5),
                new CcControlPoint(new CcPoint3d(0, 2, 0), 1),
                new CcControlPoint(new CcPoint3d(1, 2.5, 1), 0.5),
                new CcControlPoint(new CcPoint3d(2, 2, 0), 1)
            };

            GmNurbsSurface gmSurface2 = new GmNurbsSurface(CcNurbsSurface.Create(true, 3, 3, 3, 3, controlPoints, null, null, null), null, null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmSurface2);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Same weights and heights as the first NURBS test, but the grid narrows toward y 2. The
        /// row at y 0 spans x 0 to 2, the middle row spans 0.25 to 1.75, and the row at y 2 spans
        /// 0.5 to 1.5.
        /// </summary>
        static void NurbsSurface3Test_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            CcControlPoint[] controlPoints = new CcControlPoint[]
            {
                new CcControlPoint(new CcPoint3d(0, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(1, 0, 1), 0.25),
                new CcControlPoint(new CcPoint3d(2, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(0.25, 1, 1), 1.5),
                new CcControlPoint(new CcPoint3d(1, 1, 2), 3),
                new CcControlPoint(new CcPoint3d(1.75, 1, 1), 1.5),
                new CcControlPoint(new CcPoint3d(0.5, 2, 0), 1),
                new CcControlPoint(new CcPoint3d(1, 2, 1), 0.25),
                new CcControlPoint(new CcPoint3d(1.5, 2, 0), 1)
            };

            GmNurbsSurface gmSurface3 = new GmNurbsSurface(CcNurbsSurface.Create(true, 3, 3, 3, 3, controlPoints, null, null, null), null, null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmSurface3);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Same weights and heights as the first NURBS test, but with an irregular grid. The
        /// middle-row side points move to y 1.4 and y 1.6, and the top row is spaced unevenly at x
        /// 0.8, 1.6 and 2, so the net is no longer symmetric.
        /// </summary>
        static void NurbsSurface4Test_Click(object sender, RoutedEventArgs e)
        {
            // Create a new data
            DataCenter.Instance.Clear(true, true);

            CcControlPoint[] controlPoints = new CcControlPoint[]
            {
                new CcControlPoint(new CcPoint3d(0, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(1, 0, 1), 0.25),
                new CcControlPoint(new CcPoint3d(2, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(0.25, 1.4, 1), 1.5),
                new CcControlPoint(new CcPoint3d(1, 1, 2), 3),
                new CcControlPoint(new CcPoint3d(1.7, 1.6, 1), 1.5),
                new CcControlPoint(new CcPoint3d(0.8, 2, 0), 1),
                new CcControlPoint(new CcPoint3d(1.6, 2, 1), 0.25),
                new CcControlPoint(new CcPoint3d(2, 2, 0), 1)
            };

            // Adds the single surface built from this uneven grid, then fits the view.
            GmNurbsSurface gmSurface4 = new GmNurbsSurface(CcNurbsSurface.Create(true, 3, 3, 3, 3, controlPoints, null, null, null), null, null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmSurface4);

            ViewFitAllCommand.Instance.Execute(null);
        }

    }
}
