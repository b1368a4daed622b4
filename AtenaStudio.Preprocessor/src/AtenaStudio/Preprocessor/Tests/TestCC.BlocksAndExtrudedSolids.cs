/*
 * Partial TestCC class of WPF click handlers, each of which loads one fixed test scene. Every
 * handler empties the shared DataCenter singleton, builds geometry with the CALMENO geometry
 * library, wraps each result in a Gm surface or solid, and adds it to
 * DataCenter.Instance.GmSurfaces or GmSolids. It then runs ViewFitAllCommand so the view frames
 * the new scene. The order clear, add, fit is kept throughout: fitting before the additions, or
 * skipping the clear, would frame stale or incomplete content. The first three handlers build
 * pairs of planar regions that share boundary curves; the rest build block solids and extruded
 * solids from circular, elliptic, planar, polygonal and rectangular profiles.
 */
using System.Windows;

using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        /// <summary>
        /// Builds two unit squares side by side in the XY plane, (0,0)-(1,1) and (1,0)-(2,1), which
        /// touch along x = 1 from y = 0 to 1.
        /// </summary>
        private static void TwoSquaresSeparateCreateTest_Click(object sender, RoutedEventArgs e)
        {
            // Emptying the store first means the scene and the later fit-all contain only this
            // test's objects, with nothing left over from an earlier click.
            DataCenter.Instance.Clear();

            var mPoints = new CcPoint[]
            {
                CcPoint.Create(0,0,0), CcPoint.Create(1,0,0), CcPoint.Create(1,1,0), CcPoint.Create(0,1,0),
                CcPoint.Create(2,0,0), CcPoint.Create(2,1,0),
            };

            // Seven curves serve eight square sides: the shared side from point 1 to point 2 is
            // created once, as lineCurves[1], and reused by both surfaces.
            var lineCurves = new CcLineCurve[]
            {
                CcLineCurve.Create(mPoints[0],mPoints[1]), CcLineCurve.Create(mPoints[1],mPoints[2]), CcLineCurve.Create(mPoints[2],mPoints[3]), CcLineCurve.Create(mPoints[3],mPoints[0]),
                CcLineCurve.Create(mPoints[1],mPoints[4]), CcLineCurve.Create(mPoints[4],mPoints[5]), CcLineCurve.Create(mPoints[5],mPoints[2]),
            };

            // The as cast yields null if CcSurfaceCreator.Create returns a surface of another
            // type, and that null is what the GmPolygonalSurface constructor then receives.
            GmPolygonalSurface gmPolygonalSurface = new GmPolygonalSurface(CcSurfaceCreator.Create(new CcSimpleCurve[] { lineCurves[0], lineCurves[1], lineCurves[2], lineCurves[3] }) as CcPolygonalSurface, "First");
            DataCenter.Instance.GmSurfaces.Add(gmPolygonalSurface);
            // The second loop runs from point 1 to 4, 5 and 2 and is closed by the same
            // lineCurves[1] instance, although that curve points from 1 to 2, against this
            // traversal.
            gmPolygonalSurface = new GmPolygonalSurface(CcSurfaceCreator.Create(new CcSimpleCurve[] { lineCurves[4], lineCurves[5], lineCurves[6], lineCurves[1] }) as CcPolygonalSurface, "Second");
            DataCenter.Instance.GmSurfaces.Add(gmPolygonalSurface);

            // This runs after all additions so the fit covers the complete new scene; the command
            // gets no parameter.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds a triangle (0,0), (0.5,0.5), (0,1) and a second region filling the rest of the
        /// unit square; the two share the triangle's two inner edges.
        /// </summary>
        private static void TwoShapesSeparateCreateTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            var mPoints = new CcPoint[] { CcPoint.Create(0, 0, 0), CcPoint.Create(0.5, 0.5, 0), CcPoint.Create(0, 1, 0), CcPoint.Create(1, 0, 0), CcPoint.Create(1, 1, 0) };

            var lineCurves = new CcLineCurve[]
            {
                CcLineCurve.Create(mPoints[0],mPoints[1]), CcLineCurve.Create(mPoints[1],mPoints[2]), CcLineCurve.Create(mPoints[2],mPoints[0]),
                CcLineCurve.Create(mPoints[0],mPoints[3]), CcLineCurve.Create(mPoints[3],mPoints[4]), CcLineCurve.Create(mPoints[4],mPoints[2]),
            };

            GmPolygonalSurface gmPolygonalSurface = new GmPolygonalSurface(CcSurfaceCreator.Create(new CcSimpleCurve[] { lineCurves[0], lineCurves[1], lineCurves[2] }) as CcPolygonalSurface, "First");
            DataCenter.Instance.GmSurfaces.Add(gmPolygonalSurface);
            // The second loop goes (0,0), (1,0), (1,1), (0,1) and back to (0,0) through the apex
            // (0.5,0.5). It therefore ends with lineCurves[1] and lineCurves[0], both traversed
            // opposite to how they were created. The region is non-convex, with a 270 degree
            // corner at the apex.
            gmPolygonalSurface = new GmPolygonalSurface(CcSurfaceCreator.Create(new CcSimpleCurve[] { lineCurves[3], lineCurves[4], lineCurves[5], lineCurves[1], lineCurves[0] }) as CcPolygonalSurface, "Second");
            DataCenter.Instance.GmSurfaces.Add(gmPolygonalSurface);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds an E-shaped region and a mirrored E to its right whose arm tips meet the first
        /// E's arm tips at x = 1. The two regions share three vertical segments and enclose two
        /// rectangular gaps between them.
        /// </summary>
        private static void DoubleESeparateCreateTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            // Points 0 to 11 trace the first E counterclockwise from (0,0). Points 12 to 17 are
            // the extra corners of the mirrored E, whose spine lies at x = 2 and whose inner
            // corners lie at x = 1.5.
            var mPoints = new CcPoint[]
            {
                CcPoint.Create(0, 0, 0), CcPoint.Create(1, 0, 0), CcPoint.Create(1, 0.2, 0), CcPoint.Create(0.5, 0.2, 0), CcPoint.Create(0.5, 0.4, 0), CcPoint.Create(1, 0.4, 0),
                CcPoint.Create(1, 0.6, 0), CcPoint.Create(0.5, 0.6, 0), CcPoint.Create(0.5, 0.8, 0), CcPoint.Create(1, 0.8, 0), CcPoint.Create(1, 1, 0), CcPoint.Create(0, 1, 0),

                CcPoint.Create(2, 0, 0), CcPoint.Create(2, 1, 0), CcPoint.Create(1.5, 0.2, 0),
                CcPoint.Create(1.5, 0.4, 0), CcPoint.Create(1.5, 0.6, 0), CcPoint.Create(1.5, 0.8, 0),
            };

            var lineCurves = new CcLineCurve[]
            {
                CcLineCurve.Create(mPoints[0],mPoints[1]), CcLineCurve.Create(mPoints[1],mPoints[2]), CcLineCurve.Create(mPoints[2],mPoints[3]), CcLineCurve.Create(mPoints[3],mPoints[4]), CcLineCurve.Create(mPoints[4],mPoints[5]),
                CcLineCurve.Create(mPoints[5],mPoints[6]), CcLineCurve.Create(mPoints[6],mPoints[7]), CcLineCurve.Create(mPoints[7],mPoints[8]), CcLineCurve.Create(mPoints[8],mPoints[9]), CcLineCurve.Create(mPoints[9],mPoints[10]),
                CcLineCurve.Create(mPoints[10],mPoints[11]), CcLineCurve.Create(mPoints[11],mPoints[0]),

                CcLineCurve.Create(mPoints[1],mPoints[12]), CcLineCurve.Create(mPoints[12],mPoints[13]), CcLineCurve.Create(mPoints[13],mPoints[10]),

                CcLineCurve.Create(mPoints[9],mPoints[17]), CcLineCurve.Create(mPoints[16],mPoints[17]), CcLineCurve.Create(mPoints[6],mPoints[16]),
                CcLineCurve.Create(mPoints[5],mPoints[15]), CcLineCurve.Create(mPoints[14],mPoints[15]), CcLineCurve.Create(mPoints[2],mPoints[14]),
            };

            GmPolygonalSurface gmPolygonalSurface = new GmPolygonalSurface(CcSurfaceCreator.Create(new CcSimpleCurve[] { lineCurves[0], lineCurves[1], lineCurves[2], lineCurves[3], lineCurves[4], lineCurves[5],
                                                                          lineCurves[6], lineCurves[7], lineCurves[8], lineCurves[9], lineCurves[10], lineCurves[11] }) as CcPolygonalSurface, "First");
            DataCenter.Instance.GmSurfaces.Add(gmPolygonalSurface);
            // The second boundary is listed in groups rather than chained end to end, and several
            // curves run against the loop, e.g. lineCurves[16] goes from point 16 to 17 while the
            // loop passes 17 before 16. It closes through the three arm-tip segments
            // lineCurves[1], [5] and [9] taken from the first E.
            gmPolygonalSurface = new GmPolygonalSurface(CcSurfaceCreator.Create(new CcSimpleCurve[] { lineCurves[12], lineCurves[13], lineCurves[14], lineCurves[15], lineCurves[16], lineCurves[17],
                                                                          lineCurves[18], lineCurves[19], lineCurves[20], lineCurves[1], lineCurves[5], lineCurves[9] }) as CcPolygonalSurface, "Second");
            DataCenter.Instance.GmSurfaces.Add(gmPolygonalSurface);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Creates a single block named Cube from CcPlane.WorldXY and the size 1; this is the only
        /// handler here that wraps its work in a message-log batch.
        /// </summary>
        private static void BlockCubeTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();
            // The batch in full mode brackets both the creation and the insertion of the block,
            // and BatchDetails(false) is called only after EndBatch has closed it.
            CcMessageLog.StartBatch(CcLogMode.Full);

            GmBlockSolid gmBlockSolid = new GmBlockSolid(CcBlockSolid.Create(CcPlane.WorldXY,1), "Cube");
            DataCenter.Instance.GmSolids.Add(gmBlockSolid);

            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(false);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void BlockMultiTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            // Four blocks on WorldXY, each built from a point and three dimensions; unlike the
            // cube and the surfaces above, they are wrapped without a name.
            CcBlockSolid[] blockSolids = new CcBlockSolid[]
            {
                CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(-1, 0, 0), 0.75, 1.25, 1.75),
                CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(-1, -1, 0), 2, 0.75, 1.25),
                CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(0.5, 0, 0), 1.25, 1.25, 0.25),
                CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(0, 1, 0.5), 1.75, 1, 0.75),
            };

            for(int i = 0; i < blockSolids.Length; i++)
            {
                GmBlockSolid gmBlockSolid = new GmBlockSolid(blockSolids[i]);
                DataCenter.Instance.GmSolids.Add(gmBlockSolid);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Four discs of radius 0.5 centred one unit out along +X, +Y, -X and -Y, each extruded by
        /// a different CcExtrudedSolid.Create overload so the four variants appear side by side.
        /// </summary>
        private static void ExtrudedCircularSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            CcCircle[] circles = new CcCircle[]
            {
                new CcCircle(new CcPoint3d(1,0,0), 0.5),
                new CcCircle(new CcPoint3d(0,1,0), 0.5),
                new CcCircle(new CcPoint3d(-1,0,0), 0.5),
                new CcCircle(new CcPoint3d(0,-1,0), 0.5),
            };

            CcCircularSurface[] circularSurfaces = new CcCircularSurface[]
            {
                CcCircularSurface.Create( circles[0]),
                CcCircularSurface.Create( circles[1]),
                CcCircularSurface.Create( circles[2]),
                CcCircularSurface.Create( circles[3]),
            };

            // In order: a distance 0.5, a start and end point whose difference is (0, 0.5, 1), an
            // explicit vector (-0.75, 0, 1.5), and a negative distance -1. The start point (0,1,0)
            // is the centre of circles[1].
            CcExtrudedSolid[] circularSolids = new CcExtrudedSolid[]
            {
                CcExtrudedSolid.Create(circularSurfaces[0], 0.5f),
                CcExtrudedSolid.Create(circularSurfaces[1], new CcPoint3d(0,1,0), new CcPoint3d(0,1.5,1)),
                CcExtrudedSolid.Create(circularSurfaces[2], new CcVector3d(-0.75, 0, 1.5)),
                CcExtrudedSolid.Create(circularSurfaces[3], -1f),
            };

            for (int i = 0; i < circularSolids.Length; i++)
            {
                GmExtrudedSolid gmExtrudedSolid = new GmExtrudedSolid(circularSolids[i]);
                DataCenter.Instance.GmSolids.Add(gmExtrudedSolid);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Repeats the circular test with ellipses built from the values 0.35 and 0.65 at the same
        /// four centres, using the same four extrusion calls.
        /// </summary>
        private static void ExtrudedEllipticSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            CcEllipse[] ellipses = new CcEllipse[]
            {
                new CcEllipse(new CcPoint3d(1,0,0), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(0,1,0), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(-1,0,0), 0.35, 0.65),
                new CcEllipse(new CcPoint3d(0,-1,0), 0.35, 0.65),
            };

            CcEllipticSurface[] ellipticSurfaces = new CcEllipticSurface[]
            {
                CcEllipticSurface.Create(ellipses[0]),
                CcEllipticSurface.Create(ellipses[1]),
                CcEllipticSurface.Create(ellipses[2]),
                CcEllipticSurface.Create(ellipses[3]),
            };

            CcExtrudedSolid[] ellipticSolids = new CcExtrudedSolid[]
            {
                CcExtrudedSolid.Create(ellipticSurfaces[0], 0.5f),
                CcExtrudedSolid.Create(ellipticSurfaces[1], new CcPoint3d(0,1,0), new CcPoint3d(0,1.5,1)),
                CcExtrudedSolid.Create(ellipticSurfaces[2], new CcVector3d(-0.75, 0, 1.5)),
                CcExtrudedSolid.Create(ellipticSurfaces[3], -1)
            };

            for (int i = 0; i < ellipticSolids.Length; i++)
            {
                GmExtrudedSolid gmExtrudedSolid = new GmExtrudedSolid(ellipticSolids[i]);
                DataCenter.Instance.GmSolids.Add(gmExtrudedSolid);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Extrudes an H-shaped profile. Notches cut up from the bottom and down from the top
        /// between x = -0.3 and 0.3, leaving a bar across the middle from y = -0.3 to 0.3, and the
        /// right and left sides are circular arcs instead of straight lines.
        /// </summary>
        private static void ExtrudedPlanarSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            var mPoints = new CcPoint[]
            {
                CcPoint.Create(-1, -1, 0), CcPoint.Create(-0.3, -1, 0), CcPoint.Create(-0.3, -0.3, 0), CcPoint.Create(0.3, -0.3, 0), CcPoint.Create(0.3, -1, 0),
                CcPoint.Create(1,-1,0), CcPoint.Create(1, 1, 0), CcPoint.Create(0.3, 1, 0), CcPoint.Create(0.3, 0.3, 0), CcPoint.Create(-0.3, 0.3, 0),
                CcPoint.Create(-0.3, 1, 0), CcPoint.Create(-1, 1, 0),
            };

            // The twelve curves are listed in loop order, each starting where the previous one
            // ends. The arcs run from point 5 to 6 and from point 11 back to 0, with (0.65,0,0)
            // and (-0.65,0,0) as their middle arguments, both inside the square. The profile is
            // extruded along twice CcVector3d.ZAxis.
            GmExtrudedSolid gmExtrudedSolid = new GmExtrudedSolid(
                CcExtrudedSolid.Create(CcPlanarSurface.Create(new CcSimpleCurve[]
                {
                    CcLineCurve.Create(mPoints[0], mPoints[1]), CcLineCurve.Create(mPoints[1], mPoints[2]), CcLineCurve.Create(mPoints[2],mPoints[3]), CcLineCurve.Create(mPoints[3], mPoints[4]), CcLineCurve.Create(mPoints[4], mPoints[5]), CcCircularArcCurve.Create(mPoints[5], new CcPoint3d(0.65, 0, 0), mPoints[6]),
                    CcLineCurve.Create(mPoints[6], mPoints[7]), CcLineCurve.Create(mPoints[7], mPoints[8]), CcLineCurve.Create(mPoints[8], mPoints[9]), CcLineCurve.Create(mPoints[9], mPoints[10]), CcLineCurve.Create(mPoints[10], mPoints[11]), CcCircularArcCurve.Create(mPoints[11], new CcPoint3d(-0.65, 0, 0), mPoints[0]),
                }), CcVector3d.ZAxis * 2)
            );
            DataCenter.Instance.GmSolids.Add(gmExtrudedSolid);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Uses the same twelve vertices as the planar test, but passes them directly as CcPoint3d
        /// values to CcPolygonalSurface.Create. The sides that were arcs there are therefore
        /// straight here, while the extrusion vector stays the same.
        /// </summary>
        private static void ExtrudedPolygonalSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            GmExtrudedSolid gmExtrudedSolid = new GmExtrudedSolid(
                CcExtrudedSolid.Create(CcPolygonalSurface.Create(new CcPoint3d[]
                {
                    new CcPoint3d(-1, -1, 0), new CcPoint3d(-0.3, -1, 0), new CcPoint3d(-0.3, -0.3, 0), new CcPoint3d(0.3, -0.3, 0), new CcPoint3d(0.3, -1, 0),
                    new CcPoint3d(1,-1,0), new CcPoint3d(1, 1, 0), new CcPoint3d(0.3, 1, 0), new CcPoint3d(0.3, 0.3, 0), new CcPoint3d(-0.3, 0.3, 0),
                    new CcPoint3d(-0.3, 1, 0), new CcPoint3d(-1, 1, 0),
                }), CcVector3d.ZAxis * 2)
            );
            DataCenter.Instance.GmSolids.Add(gmExtrudedSolid);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Four rectangles get the same four extrusion calls as the circular and elliptic tests. If
        /// the point is read as a corner with width along X and height along Y, each rectangle sits
        /// 0.75 from the origin on one axis. For example, the first spans x 0.75 to 2.25 and y -0.5
        /// to 0.5, and the third spans x -2.25 to -0.75.
        /// </summary>
        private static void ExtrudedRectangularSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            CcRectangularSurface[] rectangularSurfaces = new CcRectangularSurface[]
            {
                CcRectangularSurface.Create(new CcPoint3d(0.75, -0.5, 0), 1.5, 1),
                CcRectangularSurface.Create(new CcPoint3d(-0.5, 0.75, 0), 1, 1.5),
                CcRectangularSurface.Create(new CcPoint3d(-2.25, -0.5, 0), 1.5, 1),
                CcRectangularSurface.Create(new CcPoint3d(-0.5, -2.25, 0), 1, 1.5),
            };

            CcExtrudedSolid[] rectangularSoilds = new CcExtrudedSolid[]
            {
                CcExtrudedSolid.Create(rectangularSurfaces[0], 0.5f),
                CcExtrudedSolid.Create(rectangularSurfaces[1], new CcPoint3d(0,1,0), new CcPoint3d(0,1.5,1)),
                CcExtrudedSolid.Create(rectangularSurfaces[2], new CcVector3d(-0.75, 0, 1.5)),
                CcExtrudedSolid.Create(rectangularSurfaces[3], -1f)
            };

            for (int i = 0; i < rectangularSoilds.Length; i++)
            {
                GmExtrudedSolid gmExtrudedSolid = new GmExtrudedSolid(rectangularSoilds[i]);
                DataCenter.Instance.GmSolids.Add(gmExtrudedSolid);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
