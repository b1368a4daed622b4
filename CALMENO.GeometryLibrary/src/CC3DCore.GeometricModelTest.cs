/*
 * Checks the library's geometry types by hand. Each block builds sample geometry through a
 * constructor, a Create factory, a duplicate call or a query, and calls Debugger.Break when the
 * result disagrees with the expected null, IsValid, Id, Parents, Brep or ...BOData state. The
 * per-type ...ConstructorsTest entry points run their internal, public and static sub-tests in
 * that order, then repeat the static one. The first run has CcMessageLog.Active false; the second
 * runs inside a StartBatch/EndBatch pair followed by BatchDetails. Several sub-tests assign the
 * global CcSettings.OutlineMode and leave it set, so call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Holds only static methods and no fields of its own. The state the checks share lives in
    /// CcSettings and CcMessageLog, whose values persist between calls. Public methods are the
    /// entry points a caller runs, and the private ones are their sub-tests. None returns a result:
    /// outcomes are seen only through debugger breaks and the message log.
    /// </summary>
    public static class CcTest
    {
        #region Public and Internal Methods 

        /// <summary>
        /// Passes false down to the equation sub-test. That sub-test ends in an unconditional break
        /// whatever its argument, so this entry point stops in the debugger on every call.
        /// </summary>
        public static void CcPlaneConstructorsTest(bool breakOnEnd)
        {
            CcPlaneEquationConstructorTest(false);
        }

        /// <summary>
        /// Converts one plane between the library's CcPlane and Rhino's Plane, then rebuilds each
        /// from its own four-coefficient equation. All six values stay in locals for inspection at
        /// the closing break; nothing is compared in code.
        /// </summary>
        private static void CcPlaneEquationConstructorTest(bool breakOnEnd)
        {
            // The three points all have x equal to y, so the circle through them lies in the
            // vertical plane x − y = 0. That plane contains the Z direction and passes through the
            // origin. Its equation coefficients are therefore proportional to (1, −1, 0, 0), with
            // whatever sign and scaling each GetPlaneEquation applies.
            CcCircle ccPlaneCircle = new CcCircle(new CcPoint3d(0, 0, 2), new CcPoint3d(0.7, 0.7, 3.2), new CcPoint3d(1, 1, 2));
            CcPlane ccPlane = ccPlaneCircle.Plane;
            // The explicit cast needs a conversion operator defined on CcPlane, since Rhino's
            // Plane cannot declare one for a library type. It lets the Rhino view of the same
            // plane sit beside the library's own.
            Plane rhPlane = (Plane)ccPlane;
            double[] ccPlaneEquation = ccPlane.GetPlaneEquation();
            // Rhino's Plane.GetPlaneEquation returns a, b, c, d of ax + by + cz + d = 0. The
            // CcPlane array is read with the same four indices, so both are assumed to use that
            // order.
            double[] rhPlaneEquation = rhPlane.GetPlaneEquation();
            // Each plane is rebuilt from its own equation, so ccPlane2 can be set against ccPlane
            // and rhPlane2 against rhPlane. An equation carries only a normal and an offset, with
            // no origin or in-plane axes. The rebuilt planes' origins and axes may therefore
            // differ from the circle's plane even when the plane itself is the same.
            CcPlane ccPlane2 = new CcPlane(ccPlaneEquation[0], ccPlaneEquation[1], ccPlaneEquation[2], ccPlaneEquation[3]);
            Plane rhPlane2 = new Plane(rhPlaneEquation[0], rhPlaneEquation[1], rhPlaneEquation[2], rhPlaneEquation[3]);
            // Stops unconditionally so the four equations and the rebuilt planes can be compared
            // by eye.
            System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Builds one frame from its X and Y directions and one from X and Z, both given world
        /// axes. It then stops so the two can be inspected; no condition is tested.
        /// </summary>
        public static void CcOrthonormalXYZTest()
        {
            CcOrthonormalXYZ x = CcOrthonormalXYZ.CreateFromXY(CcVector3d.XAxis, CcVector3d.YAxis);
            CcOrthonormalXYZ y = CcOrthonormalXYZ.CreateFromXZ(CcVector3d.XAxis, CcVector3d.ZAxis);
            System.Diagnostics.Debugger.Break();
        }

        #region CcSurfaceAnalyzerPolygonalTest

        /// <summary>
        /// Builds a planar cross-section from an eight-vertex polygon, hands its segments to
        /// CcSurfaceCreator.Create, and breaks if no valid surface comes back.
        /// </summary>
        public static void CcSurfaceAnalyzerPolygonalTest(bool breakOnEnd)
        {
            CcPoint3d p0 = new CcPoint3d(0.0, 0.0, 0.0);
            CcPoint3d p1 = new CcPoint3d(1.0, 0.0, 0.0);
            CcPoint3d p2 = new CcPoint3d(2.0, 0.0, 0.0);
            CcPoint3d p3 = new CcPoint3d(0.0, 1.0, 0.0);
            CcPoint3d p4 = new CcPoint3d(1.0, 1.0, 0.0);
            CcPoint3d p5 = new CcPoint3d(2.0, 1.0, 0.0);
            CcPoint3d p6 = new CcPoint3d(0.0, 2.0, 0.0);
            CcPoint3d p7 = new CcPoint3d(1.0, 2.0, 0.0);
            CcPoint3d p8 = new CcPoint3d(2.0, 2.0, 0.0);

            CcPoint3d p9 = new CcPoint3d(0.5, 0.5, 0.0);
            CcPoint3d p10 = new CcPoint3d(1.5, 0.5, 0.0);
            CcPoint3d p11 = new CcPoint3d(0.5, 1.5, 0.0);
            CcPoint3d p12 = new CcPoint3d(1.5, 1.5, 0.0);
            CcPoint3d p13 = new CcPoint3d(0.5, 2.0, 0.0);
            CcPoint3d p14 = new CcPoint3d(1.5, 2.0, 0.0);

            // The vertices in order are (0,0), (2,0), (2,2), (1.5,2), (1.5,0.5), (0.5,0.5),
            // (0.5,2), (0,2), all at z = 0. They form a 2 × 2 square with a 1-wide, 1.5-deep notch
            // cut down from the top edge between x = 0.5 and x = 1.5. The outline is non-convex,
            // with 270° corners at (1.5,0.5) and (0.5,0.5).
            CcPolygon ccPolygon = new CcPolygon(writeToLog: false, p0, p2, p8, p14, p10, p9, p13, p6);
            CcSurface ccSurface;
            // Neighbouring segments share the CcPoint at their common end.
            CcSimpleCurve[] ccCrossSection = ccPolygon.GetSegmentCurves(shareVertices: true, convertToArcs: false).ToArray();
            // Create receives the eight segments of one closed loop. The only thing checked is a
            // non-null result whose IsValid is true; the kind of surface returned is not examined.
            ccSurface = CcSurfaceCreator.Create(ccCrossSection);
            // Null is tested first, so IsValid is read only on an existing surface.
            if (ccSurface == null || !ccSurface.IsValid)
                System.Diagnostics.Debugger.Break();
            // breakOnEnd adds one more stop after the checks, whether or not they passed.
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Feeds CcSurfaceCreator.Create a closed four-edge loop that is not flat, then applies the
        /// same null-or-invalid check as the polygonal case.
        /// </summary>
        public static void CcSurfaceAnalyzerRuledTest(bool breakOnEnd)
        {
            CcPoint ccPointA = CcPoint.Create(0, 0, 0);
            CcPoint ccPointB = CcPoint.Create(2, 0, 0);
            // Only C is lifted, to z = 0.5. A, B and D lie in the XY plane while C sits 0.5 above
            // it, so the loop bounds no planar region, unlike the polygon case above.
            CcPoint ccPointC = CcPoint.Create(2, 2, 0.5);
            CcPoint ccPointD = CcPoint.Create(0, 2, 0);

            // Each corner CcPoint object is passed to both edges that meet there; for instance
            // ccPointA starts AB and ends DA.
            CcLineCurve ccLineAB = CcLineCurve.Create(ccPointA, ccPointB);
            CcLineCurve ccLineBC = CcLineCurve.Create(ccPointB, ccPointC);
            CcLineCurve ccLineCD = CcLineCurve.Create(ccPointC, ccPointD);
            CcLineCurve ccLineDA = CcLineCurve.Create(ccPointD, ccPointA);

            // The array order AB, BC, CD, DA follows the loop: each segment starts where the
            // previous one ends, and the last closes back at A.
            CcSimpleCurve[] ccCrossSection = new CcSimpleCurve[] { ccLineAB, ccLineBC, ccLineCD, ccLineDA };
            CcSurface ccSurface = CcSurfaceCreator.Create(ccCrossSection);
            if (ccSurface == null || !ccSurface.IsValid)
                System.Diagnostics.Debugger.Break();
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        #endregion

        #region CcCircularSurface

        /// <summary>
        /// Runs the circular-surface sub-tests in the order shared by the other per-type entry
        /// points. The internal and public ones run under whatever log state the caller left, then
        /// the static one runs twice under two log states, then a batch report follows.
        /// </summary>
        public static void CcCircularSurfaceConstructorsTest(bool breakOnEnd)
        {
            CcCircularSurfaceInternalConstructorsTest();
            CcCircularSurfacePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            // First pass: with Active false, every `if (CcMessageLog.Active)` block in a static
            // sub-test is skipped. Only the returned objects are judged.
            CcCircularSurfaceStaticConstructorsTest();
            // The second pass repeats the same calls after StartBatch in ErrorsOnly mode, so
            // messages they produce go into a batch. The Active-guarded HasErrors checks take
            // effect only if the log is active at that point.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcCircularSurfaceStaticConstructorsTest();
            CcMessageLog.EndBatch();
            // Called after EndBatch, so the report comes once the whole second pass has finished.
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcCircularSurfaceInternalConstructorsTest()
        {
        }

        private static void CcCircularSurfacePublicConstructorsTest()
        {
        }

        private static void CcCircularSurfaceStaticConstructorsTest()
        {
        }

        #endregion

        #region CcEllipticSurface

        /// <summary>
        /// Follows the same sequence as the circular-surface entry point. All three elliptic
        /// sub-tests have empty bodies, so a call only toggles the message log, runs the batch
        /// report and optionally breaks.
        /// </summary>
        public static void CcEllipticSurfaceConstructorsTest(bool breakOnEnd)
        {
            CcEllipticSurfaceInternalConstructorsTest();
            CcEllipticSurfacePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcEllipticSurfaceStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcEllipticSurfaceStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcEllipticSurfaceInternalConstructorsTest()
        {
        }

        private static void CcEllipticSurfacePublicConstructorsTest()
        {
        }

        private static void CcEllipticSurfaceStaticConstructorsTest()
        {
        }

        #endregion

        #region CcExtrudedSurface

        /// <summary>
        /// Same sequence. Only the static sub-test builds geometry, so each extrusion case is
        /// created twice, once per log state.
        /// </summary>
        public static void CcExtrudedSurfaceConstructorsTest(bool breakOnEnd)
        {
            CcExtrudedSurfaceInternalConstructorsTest();
            CcExtrudedSurfacePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcExtrudedSurfaceStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcExtrudedSurfaceStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcExtrudedSurfaceInternalConstructorsTest()
        {
        }

        private static void CcExtrudedSurfacePublicConstructorsTest()
        {
        }

        private static void CcExtrudedSurfaceStaticConstructorsTest()
        {
            // Sets the global outline mode before any extrusion is created. The value stays in
            // force after this method returns, so later code that does not set it inherits Ratio.
            CcSettings.OutlineMode = CcOutlineMode.Ratio;

            // Closed domain
            CcCircle ccCircle = new CcCircle(1);
            // Unit-radius circle; the scalar overload of Create is given an extrusion length of 1.
            CcCircleCurve ccCircleCurve = new CcCircleCurve(ccCircle);
            CcExtrudedSurface ccExtrudedSurface = CcExtrudedSurface.Create(ccCircleCurve, 1);
            // The Brep and SurfaceBOData checks sit in the else branch, so they run only on a
            // surface that exists and is valid. A null result breaks once and skips them, which
            // also keeps them from reading members of null.
            if (ccExtrudedSurface == null || !ccExtrudedSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccExtrudedSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccExtrudedSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Closed domain with Curve and extrusion shortcuts
            ccExtrudedSurface = CcExtrudedSurface.Create(ccCircleCurve, new CcVector3d(0.5, 0, 1));
            // The preceding call extrudes the same circle along (0.5, 0, 1) instead of by a
            // length. That direction tilts 0.5 in X per unit of Z, about 26.6° from the Z axis.
            if (ccExtrudedSurface == null || !ccExtrudedSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccExtrudedSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccExtrudedSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Open domain
            CcCircularArc ccArc = new CcCircularArc(new CcPoint3d(0, 1, 0), new CcPoint3d(-1, 0, 0), new CcPoint3d(0, -1, 0));
            // The arc is defined on the line above through (0,1,0), (−1,0,0) and (0,−1,0), the
            // left half of the unit circle in the XY plane. Its ends stay apart, so the swept
            // surface has two straight open side edges instead of closing on itself.
            CcCircularArcCurve ccArcCurve = new CcCircularArcCurve(ccArc);
            ccExtrudedSurface = CcExtrudedSurface.Create(ccArcCurve, new CcVector3d(0.5, 0, 1));
            if (ccExtrudedSurface == null || !ccExtrudedSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccExtrudedSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccExtrudedSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Non valid interval
            CcEllipse ccEllipse2 = new CcEllipse(1, 0.8);
            // Ellipse with radii 1 and 0.8. The arc keeps the parameter span π/2 to 3π/2, a length
            // of π, which is half of the ellipse's 2π parameter range.
            CcEllipticArc ccArc2 = new CcEllipticArc(ccEllipse2, new CcInterval(Math.PI / 2, 3 * Math.PI / 2));
            CcEllipticArcCurve ccArcCurve2 = new CcEllipticArcCurve(ccArc2);
            ccExtrudedSurface = CcExtrudedSurface.Create(ccArcCurve2, new CcVector3d(0.5, 0, 1));
            if (ccExtrudedSurface == null || !ccExtrudedSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccExtrudedSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccExtrudedSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Open domain with LineCurve and ZAxis as extrusion shortcuts
            CcLineCurve ccLineCurve = new CcLineCurve(CcPoint3d.Zero, new CcPoint3d(1, 0, 0));
            // A unit line along X from the origin, swept along CcVector3d.ZAxis, gives a rectangle
            // in the XZ plane. Its width is 1, and its height is set by the length of that axis
            // vector.
            ccExtrudedSurface = CcExtrudedSurface.Create(ccLineCurve, CcVector3d.ZAxis);
            if (ccExtrudedSurface == null || !ccExtrudedSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccExtrudedSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccExtrudedSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }
        }

        #endregion

        #region CcPolygonalSurface

        /// <summary>
        /// Same sequence. The internal sub-test sets OutlineMode to Offset and the static one then
        /// replaces it with Ratio, so the polygonal surfaces are built under Ratio.
        /// </summary>
        public static void CcPolygonalSurfaceConstructorsTest(bool breakOnEnd)
        {
            CcPolygonalSurfaceInternalConstructorsTest();
            CcPolygonalSurfacePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcPolygonalSurfaceStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcPolygonalSurfaceStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcPolygonalSurfaceInternalConstructorsTest()
        {
            // This assignment is the sub-test's only statement. The static sub-test overwrites it
            // before any surface is built, so after this entry point the global holds Ratio.
            CcSettings.OutlineMode = CcOutlineMode.Offset;
        }

        private static void CcPolygonalSurfacePublicConstructorsTest()
        {
        }

        private static void CcPolygonalSurfaceStaticConstructorsTest()
        {
            CcSettings.OutlineMode = CcOutlineMode.Ratio;

            // Cross Section 
            CcPoint3d p0 = new CcPoint3d(0.0, 0.0, 0.0);
            CcPoint3d p1 = new CcPoint3d(1.0, 0.0, 0.0);
            CcPoint3d p2 = new CcPoint3d(2.0, 0.0, 0.0);
            CcPoint3d p3 = new CcPoint3d(0.0, 1.0, 0.0);
            CcPoint3d p4 = new CcPoint3d(1.0, 1.0, 0.0);
            CcPoint3d p5 = new CcPoint3d(2.0, 1.0, 0.0);
            CcPoint3d p6 = new CcPoint3d(0.0, 2.0, 0.0);
            CcPoint3d p7 = new CcPoint3d(1.0, 2.0, 0.0);
            CcPoint3d p8 = new CcPoint3d(2.0, 2.0, 0.0);

            CcPoint3d p9 = new CcPoint3d(0.5, 0.5, 0.0);
            CcPoint3d p10 = new CcPoint3d(1.5, 0.5, 0.0);
            CcPoint3d p11 = new CcPoint3d(0.5, 1.5, 0.0);
            CcPoint3d p12 = new CcPoint3d(1.5, 1.5, 0.0);
            CcPoint3d p13 = new CcPoint3d(0.5, 2.0, 0.0);
            CcPoint3d p14 = new CcPoint3d(1.5, 2.0, 0.0);

            CcPolygon ccPolygon = new CcPolygon(writeToLog: false, p0, p2, p8, p14, p10, p9, p13, p6);
            // The same notched eight-vertex outline as in the analyzer case, here handed to the
            // polygonal factory as one CcPolygon rather than as separate segment curves.
            CcPolygonalSurface ccPolygonalSurface = CcPolygonalSurface.Create(ccPolygon);
            if (ccPolygonalSurface == null || !ccPolygonalSurface.IsValid)
                System.Diagnostics.Debugger.Break();
        }

        #endregion

        #region CcRevolvedSurface

        /// <summary>
        /// Same sequence. Only the static sub-test builds surfaces: a straight and a slanted
        /// profile, each with the default angle and with a half turn.
        /// </summary>
        public static void CcRevolvedSurfaceConstructorsTest(bool breakOnEnd)
        {
            CcRevolvedSurfaceInternalConstructorsTest();
            CcRevolvedSurfacePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcRevolvedSurfaceStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcRevolvedSurfaceStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcRevolvedSurfaceInternalConstructorsTest()
        {
        }

        private static void CcRevolvedSurfacePublicConstructorsTest()
        {
        }

        private static void CcRevolvedSurfaceStaticConstructorsTest()
        {
            // Offset mode is set before the revolutions and remains set globally afterwards.
            CcSettings.OutlineMode = CcOutlineMode.Offset;

            // Parallel revolution test
            CcLineCurve ccCrossSection = new CcLineCurve(new CcPoint3d(1, 0, 0), new CcPoint3d(1, 0, 1));
            // Both profiles lie in the XZ plane and start at (1,0,0). The first rises straight to
            // (1,0,1), and the second leans in to (0.5,0,1). Revolved about the Z axis through the
            // origin, the first sweeps a cylinder of radius 1 and height 1, and the second a cone
            // frustum whose radius shrinks from 1 to 0.5.
            CcLineCurve ccCrossSection2 = new CcLineCurve(new CcPoint3d(1, 0, 0), new CcPoint3d(0.5, 0, 1));
            CcLine ccAxis = new CcLine(CcPoint3d.Zero, CcVector3d.ZAxis);
            // The two-argument Create leaves the sweep angle to the factory's default; the later
            // calls pass it explicitly.
            CcRevolvedSurface ccRevolvedSurface = CcRevolvedSurface.Create(ccCrossSection, ccAxis);
            if (ccRevolvedSurface == null || !ccRevolvedSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRevolvedSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRevolvedSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }
            CcRevolvedSurface ccRevolvedSurface2 = CcRevolvedSurface.Create(ccCrossSection2, ccAxis);
            if (ccRevolvedSurface2 == null || !ccRevolvedSurface2.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRevolvedSurface2.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRevolvedSurface2.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Angled revolution test
            CcRevolvedSurface ccRevolvedSurface3 = CcRevolvedSurface.Create(ccCrossSection, ccAxis, Math.PI);
            // The preceding call passes Math.PI, half a turn. The straight profile starting at
            // (1,0,z) therefore ends on the far side of the axis at (−1,0,z).
            if (ccRevolvedSurface3 == null || !ccRevolvedSurface3.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRevolvedSurface3.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRevolvedSurface3.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }
            CcRevolvedSurface ccRevolvedSurface4 = CcRevolvedSurface.Create(ccCrossSection2, ccAxis, Math.PI);
            if (ccRevolvedSurface4 == null || !ccRevolvedSurface4.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRevolvedSurface4.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRevolvedSurface4.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }
        }

        #endregion

        #region CcRuledSurface

        /// <summary>
        /// Same sequence, except that the static sub-test has an empty body and all ruled cases
        /// live in the internal one. The internal one runs once, before CcMessageLog.Active is set
        /// to false, so its Create calls run under whatever log state the caller left.
        /// </summary>
        public static void CcRuledSurfaceConstructorsTest(bool breakOnEnd)
        {
            CcRuledSurfaceInternalConstructorsTest();
            CcRuledSurfacePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcRuledSurfaceStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcRuledSurfaceStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcRuledSurfaceInternalConstructorsTest()
        {
            // Offset mode stays set globally after this sub-test. The first section, from (−1,0,0)
            // to (1,0,0), is reused by every case below except the circle pairs.
            CcSettings.OutlineMode = CcOutlineMode.Offset;
            CcLineCurve ccCrossSection1 = new CcLineCurve(new CcPoint3d(-1, 0, 0), new CcPoint3d(1, 0, 0));

            // Parallel planes
            CcLineCurve ccCrossSection2 = new CcLineCurve(new CcPoint3d(-1, 0, 1), new CcPoint3d(1, 0, 1));
            // The second line is the first moved up by 1 in Z. Joining matching ends therefore
            // gives a flat 2 × 1 rectangle in the XZ plane.
            CcRuledSurface ccRuledSurface = CcRuledSurface.Create(ccCrossSection1, ccCrossSection2);
            if (ccRuledSurface == null || !ccRuledSurface.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }
            // Same segment reversed, now running from (1,0,1) to (−1,0,1). If start is paired with
            // start, (−1,0,0) links to (1,0,1) and the rulings cross, giving a twisted surface
            // instead of the rectangle.
            ccCrossSection2 = new CcLineCurve(new CcPoint3d(1, 0, 1), new CcPoint3d(-1, 0, 1));
            CcRuledSurface ccRuledSurface2 = CcRuledSurface.Create(ccCrossSection1, ccCrossSection2);
            if (ccRuledSurface2 == null || !ccRuledSurface2.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface2.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface2.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Coincident planes
            ccCrossSection2 = new CcLineCurve(new CcPoint3d(0, -1, 1), new CcPoint3d(0, 1, 1));
            // The second line runs along Y from (0,−1,1) to (0,1,1), at right angles to the first
            // line and one unit above it.
            CcRuledSurface ccRuledSurface3 = CcRuledSurface.Create(ccCrossSection1, ccCrossSection2);
            if (ccRuledSurface3 == null || !ccRuledSurface3.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface3.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface3.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Coincident planes in different positions in space
            CcCircularArcCurve ccArcCrossSection = CcCircularArcCurve.Create(new CcPoint3d(0, -1, 0), new CcPoint3d(0, 0, 1), new CcPoint3d(0, 1, 0));
            // The three points (0,−1,0), (0,0,1) and (0,1,0) define a unit semicircle in the YZ
            // plane, centred on the origin and arching up to z = 1. It is ruled against the
            // X-direction line, so the two sections lie in perpendicular planes, and their
            // midpoints (0,0,0) and (0,0,1) are one unit apart.
            CcRuledSurface ccRuledSurface4 = CcRuledSurface.Create(ccCrossSection1, ccArcCrossSection);
            if (ccRuledSurface4 == null || !ccRuledSurface4.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface4.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface4.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Parallel circular in different positions with matching parameterization
            CcCircleCurve ccCircleCrossSection = CcCircleCurve.Create(CcPlane.WorldXY, 1);
            // The second plane has origin (0,0,1), X axis (0,−1,0) and Y axis (−1,0,0). Their
            // cross product is (0,0,−1), so it is parallel to WorldXY but faces down. If circle
            // points run as centre + r(cos t·X + sin t·Y), the first circle starts at (1,0,0) and
            // the second at (0,−1,1), a quarter turn around from it.
            CcCircleCurve ccCircleCrossSection2 = CcCircleCurve.Create(new CcPlane(new CcPoint3d(0, 0, 1), new CcVector3d(0, -1, 0), new CcVector3d(-1, 0, 0)), 1);
            CcRuledSurface ccRuledSurface5 = CcRuledSurface.Create(ccCircleCrossSection, ccCircleCrossSection2);
            if (ccRuledSurface5 == null || !ccRuledSurface5.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface5.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface5.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Concentric circular in different positions without matching parameterization
            ccCircleCrossSection2 = CcCircleCurve.Create(new CcPlane(new CcPoint3d(0, 0, 1), CcVector3d.XAxis, CcVector3d.YAxis), 0.5);
            // Radius 0.5 on a plane one unit up with world X and Y axes, so both circles are
            // centred on the Z axis. Under the same parameter form they start at (1,0,0) and
            // (0.5,0,1), on the same side of the axis.
            CcRuledSurface ccRuledSurface6 = CcRuledSurface.Create(ccCircleCrossSection, ccCircleCrossSection2);
            if (ccRuledSurface6 == null || !ccRuledSurface6.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface6.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface6.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Parallel circular in different positions without matching parameterization
            ccCircleCrossSection2 = CcCircleCurve.Create(new CcPlane(new CcPoint3d(1, 0, 1), -CcVector3d.ZAxis, -CcVector3d.YAxis), 1);
            // Plane origin (1,0,1) with X axis (0,0,−1) and Y axis (0,−1,0) gives a cross product
            // of (−1,0,0). This circle therefore lies in the vertical plane x = 1, at right angles
            // to WorldXY. Its centre is one unit from (1,0,0), so it passes through the point
            // where the first circle starts, and the two sections touch there.
            CcRuledSurface ccRuledSurface7 = CcRuledSurface.Create(ccCircleCrossSection, ccCircleCrossSection2);
            if (ccRuledSurface7 == null || !ccRuledSurface7.IsValid)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (ccRuledSurface7.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccRuledSurface7.SurfaceBOData == null) System.Diagnostics.Debugger.Break();
            }
        }

        private static void CcRuledSurfacePublicConstructorsTest()
        {
        }

        private static void CcRuledSurfaceStaticConstructorsTest()
        {
        }

        #endregion

        #region CcLineCurve

        /// <summary>
        /// Same sequence for line curves, with all three sub-tests filled in. The internal and
        /// public ones run before CcMessageLog.Active is turned off.
        /// </summary>
        public static void CcLineCurveConstructorsTest(bool breakOnEnd)
        {
            CcLineCurveInternalConstructorsTest();
            CcLineCurvePublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcLineCurveStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcLineCurveStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcLineCurveInternalConstructorsTest()
        {
            // Create a new line test
            CcLineSegment lineSegment = new CcLineSegment(CcPoint3d.Zero, CcPoint3d.Zero);
            // A segment whose two ends coincide is expected to give a valid curve with a Brep and
            // CurveBOData, so zero length is accepted. The Unset cases below are expected to give
            // an invalid curve with neither member set; the constructor is not expected to throw
            // for them.
            CcLineCurve lineCurve = new CcLineCurve(lineSegment);
            if (!lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            lineSegment = new CcLineSegment(CcPoint3d.Zero, new CcPoint3d(1, 0, 0));
            lineCurve = new CcLineCurve(lineSegment);
            if (!lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            // Unset at the end here and at the start in the next block, so either endpoint alone
            // must make the curve invalid.
            lineSegment = new CcLineSegment(CcPoint3d.Zero, CcPoint3d.Unset);
            lineCurve = new CcLineCurve(lineSegment);
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineSegment = new CcLineSegment(CcPoint3d.Unset, CcPoint3d.Zero);
            lineCurve = new CcLineCurve(lineSegment);
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            // CcLineSegment.Unset as a whole is the third invalid input for the segment
            // constructor.
            lineSegment = CcLineSegment.Unset;
            lineCurve = new CcLineCurve(lineSegment);
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            // The valid and Unset-endpoint cases are repeated for the overload that takes two
            // CcPoint3d values directly.
            lineCurve = new CcLineCurve(CcPoint3d.Zero, CcPoint3d.Zero);
            if (!lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(CcPoint3d.Zero, new CcPoint3d(1, 0, 0));
            if (!lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(CcPoint3d.Zero, CcPoint3d.Unset);
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(CcPoint3d.Unset, CcPoint3d.Zero);
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            // The CcPoint overload adds null as another kind of bad input. A null start or end is
            // expected to yield an invalid curve rather than an exception.
            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(CcPoint3d.Zero));
            if (!lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(new CcPoint3d(1, 0, 0)));
            if (!lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Zero), null);
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(null, new CcPoint(CcPoint3d.Zero));
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(CcPoint3d.Unset));
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Unset), new CcPoint(CcPoint3d.Zero));
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            // Duplicate curve test
            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(CcPoint3d.Zero));
            // Duplicates of valid curves, one from a kept reference and one built inline, are
            // expected to be valid and to carry a Brep and CurveBOData.
            CcLineCurve lineCurveDup = lineCurve.DuplicateCurve() as CcLineCurve;
            if (!lineCurveDup.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurveDup.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            lineCurveDup = new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(new CcPoint3d(1, 0, 0))).DuplicateCurve() as CcLineCurve;
            if (!lineCurveDup.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurveDup.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            // A duplicate of an invalid curve is expected to be null, or an invalid
            // CcLineCurve without Brep or CurveBOData.
            lineCurveDup = new CcLineCurve(new CcPoint(CcPoint3d.Zero), null).DuplicateCurve() as CcLineCurve;
            // With the null-conditional operator, a null duplicate makes lineCurveDup?.IsValid ==
            // true false and lineCurveDup?.Brep != null false. Both a null result and an invalid
            // one without members therefore pass without a break.
            if (lineCurveDup?.IsValid == true)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurveDup?.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup?.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurveDup = new CcLineCurve(null, new CcPoint(CcPoint3d.Zero)).DuplicateCurve() as CcLineCurve;
            if (lineCurveDup?.IsValid == true)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurveDup?.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup?.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurveDup = new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(CcPoint3d.Unset)).DuplicateCurve() as CcLineCurve;
            if (lineCurveDup?.IsValid == true)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurveDup?.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup?.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }

            lineCurve = new CcLineCurve(new CcPoint(CcPoint3d.Unset), new CcPoint(CcPoint3d.Zero));
            if (lineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            else
            {
                if (lineCurve.Brep != null) System.Diagnostics.Debugger.Break();
                if (lineCurve.CurveBOData != null) System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Checks explicit Ids and parent links. Building a curve from two CcPoint objects is
        /// expected to record the curve in each point's Parents. The newest curve is expected at
        /// both the first and last position, even though the same points were used for earlier
        /// curves.
        /// </summary>
        private static void CcLineCurvePublicConstructorsTest()
        {
            // The points carry explicit Ids 1 and 2 and the curve Id 3, so the Id checks below
            // compare against fixed positive values rather than the negative automatic Ids
            // expected elsewhere.
            CcPoint ccStart = new CcPoint(CcPoint3d.Zero, 1);
            CcPoint ccEnd = new CcPoint(CcPoint3d.Zero, 2);
            CcLineCurve ccLineCurve = new CcLineCurve(ccStart, ccEnd, 3);
            if (!ccLineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Id != 3)
                System.Diagnostics.Debugger.Break();
            // Without a parents argument, the curve's own Parents is expected to stay null.
            if (ccLineCurve.Parents != null)
                System.Diagnostics.Debugger.Break();
            // The cast selects the IEnumerable<CcGeometryBase> overload. With that overload, a
            // null argument is still expected to leave the curve's Parents non-null.
            ccLineCurve = new CcLineCurve(ccStart, ccEnd, 3, (IEnumerable<CcGeometryBase>)null);
            if (!ccLineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Id != 3)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Parents == null)
                System.Diagnostics.Debugger.Break();
            // This block expects one parent, but the identical call below expects three. These
            // blocks depend on the constructions before them and must stay in this order.
            if (ccLineCurve.Parents.Count != 1)
                System.Diagnostics.Debugger.Break();
            ccLineCurve = new CcLineCurve(ccStart, ccEnd, 3, (IEnumerable<CcGeometryBase>)null);
            if (!ccLineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Id != 3)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Parents == null)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Parents.Count != 3)
                System.Diagnostics.Debugger.Break();
            // Casting null to CcGeometryBase[] picks the array overload instead, which is expected
            // to leave Parents null, as the form without the argument does.
            ccLineCurve = new CcLineCurve(ccStart, ccEnd, 3, (CcGeometryBase[])null);
            if (!ccLineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Id != 3)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Parents != null)
                System.Diagnostics.Debugger.Break();
            ccLineCurve = new CcLineCurve(ccStart, ccEnd, 3, (IEnumerable<CcGeometryBase>)null);
            if (!ccLineCurve.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccStart.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.First() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccEnd.Parents.Last() != ccLineCurve)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Id != 3)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Parents == null)
                System.Diagnostics.Debugger.Break();
            if (ccLineCurve.Parents.Count != 3)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Static factories are expected to return null for bad input instead of an invalid object,
        /// and to record an error when the log is active. Valid input is expected to give a curve
        /// with a negative automatic Id, no parents, a Brep and CurveBOData.
        /// </summary>
        private static void CcLineCurveStaticConstructorsTest()
        {
            // Create a new line test
            CcLine ccLine = new CcLine(CcPoint3d.Zero, CcVector3d.ZAxis);
            double length = 1;
            CcLineCurve ccLineCurve = CcLineCurve.Create(ccLine, length);
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                // A curve built without an explicit Id is expected to get a negative one; any
                // value of 0 or more stops here.
                if (ccLineCurve.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            // Log checks run only in the pass where the log is active. In the first pass, only the
            // returned object is judged.
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // NaN is not a usable length, so Create is expected to return null and log an error.
            length = double.NaN;
            ccLineCurve = CcLineCurve.Create(ccLine, length);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            length = 1;
            // CcLine.Unset tests the line argument instead. The length is set back to 1 first so
            // that only one input is bad.
            ccLine = CcLine.Unset;
            ccLineCurve = CcLineCurve.Create(ccLine, length);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Create a new line with a segment test
            CcLineSegment lineSegment = new CcLineSegment(CcPoint3d.Zero, CcPoint3d.Zero);
            ccLineCurve = CcLineCurve.Create(lineSegment);
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            // Earlier calls in this method have already logged errors in the active pass.
            // Expecting HasErrors to be false again after a successful call assumes it reports on
            // the latest call rather than on everything logged so far.
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            lineSegment = new CcLineSegment(CcPoint3d.Zero, CcPoint3d.Unset);
            ccLineCurve = CcLineCurve.Create(lineSegment);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            lineSegment = new CcLineSegment(CcPoint3d.Unset, CcPoint3d.Zero);
            ccLineCurve = CcLineCurve.Create(lineSegment);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            lineSegment = CcLineSegment.Unset;
            ccLineCurve = CcLineCurve.Create(lineSegment);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Create line curve from two 3d points
            ccLineCurve = CcLineCurve.Create(CcPoint3d.Zero, CcPoint3d.Zero);
            // Two identical CcPoint3d values are accepted here too, giving a valid zero-length
            // curve, as with the constructor.
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccLineCurve = CcLineCurve.Create(CcPoint3d.Zero, CcPoint3d.Unset);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccLineCurve = CcLineCurve.Create(CcPoint3d.Unset, CcPoint3d.Zero);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Create line curve from two 3d CcPoint
            ccLineCurve = CcLineCurve.Create(new CcPoint(CcPoint3d.Zero), new CcPoint(CcPoint3d.Zero));
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Passing null for one CcPoint is expected to make Create return null rather than
            // throw. The other argument's CcPoint type fixes which overload the null binds to.
            ccLineCurve = CcLineCurve.Create(new CcPoint(CcPoint3d.Zero), null);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccLineCurve = CcLineCurve.Create(null, new CcPoint(CcPoint3d.Zero));
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // An Unset location wrapped in a CcPoint is rejected just as a bare Unset CcPoint3d
            // is.
            ccLineCurve = CcLineCurve.Create(new CcPoint(CcPoint3d.Zero), new CcPoint(CcPoint3d.Unset));
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccLineCurve = CcLineCurve.Create(new CcPoint(CcPoint3d.Unset), new CcPoint(CcPoint3d.Zero));
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Create line from a CcLineCurve
            CcLineCurve ccLineCurve2 = new CcLineCurve(CcPoint3d.Zero, CcPoint3d.Zero);
            // Creating from an existing curve is expected to give a separate curve whose Id
            // differs from the source's and whose Parents is null.
            ccLineCurve = CcLineCurve.Create(ccLineCurve2);
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Id == ccLineCurve2.Id)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Here the source has explicit Ids: points 1 and 2, curve 3. The copy is still
            // expected to have an Id other than 3 and no parents, so neither the explicit Id nor
            // the parent links carry over.
            CcPoint ccStart = new CcPoint(CcPoint3d.Zero, 1);
            CcPoint ccEnd = new CcPoint(CcPoint3d.Zero, 2);
            ccLineCurve2 = new CcLineCurve(ccStart, ccEnd, 3);
            ccLineCurve = CcLineCurve.Create(ccLineCurve2);
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Id == ccLineCurve2.Id)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // A second source is built on the same two CcPoint objects, already used by the curve
            // above, and copied under the same expectations.
            ccLineCurve2 = new CcLineCurve(ccStart, ccEnd, 3);
            ccLineCurve = CcLineCurve.Create(ccLineCurve2);
            if (ccLineCurve == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccLineCurve.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Id == ccLineCurve2.Id)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccLineCurve.Brep == null) System.Diagnostics.Debugger.Break();
                if (ccLineCurve.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // The cast makes the CcLineCurve overload of Create the target. A null source is
            // expected to give null and an error.
            ccLineCurve = CcLineCurve.Create((CcLineCurve)null);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Copying from an invalid source, with an Unset end here and an Unset start next, is
            // expected to fail with null like the other bad inputs.
            ccLineCurve2 = new CcLineCurve(CcPoint3d.Zero, CcPoint3d.Unset);
            ccLineCurve = CcLineCurve.Create(ccLineCurve2);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccLineCurve2 = new CcLineCurve(CcPoint3d.Unset, CcPoint3d.Zero);
            ccLineCurve = CcLineCurve.Create(ccLineCurve2);
            if (ccLineCurve != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Duplicates the same valid curve twice and checks each copy on its own, then duplicates a
        /// curve with an Unset end. Valid copies must have a negative Id different from the
        /// source's and no parents; the Unset case must return null.
        /// </summary>
        public static void CcLineCurveDuplicateTest(bool breakOnEnd)
        {
            CcLineCurve lineCurve = new CcLineCurve(CcPoint3d.Zero, CcPoint3d.Zero);
            CcCurve lineCurveDup = lineCurve.DuplicateCurve();
            if (lineCurveDup == null)
                System.Diagnostics.Debugger.Break();
            if (lineCurveDup != null)
            {
                if (!lineCurveDup.IsValid)
                    System.Diagnostics.Debugger.Break();
                // The source was built without an explicit Id, so its own Id is also negative. The
                // first condition rules out reusing the source's Id, and the second rules out any
                // non-negative one.
                if (lineCurveDup.Id == lineCurve.Id || lineCurveDup.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (lineCurveDup.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (lineCurveDup.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }
            // A second call on the same source is held to the same checks, so repeated duplication
            // must keep producing usable, distinct copies.
            CcCurve lineCurveDup2 = lineCurve.DuplicateCurve();
            if (lineCurveDup2 == null)
                System.Diagnostics.Debugger.Break();
            if (lineCurveDup2 != null)
            {
                if (!lineCurveDup2.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (lineCurveDup2.Id == lineCurve.Id || lineCurveDup2.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (lineCurveDup2.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (lineCurveDup2.Brep == null) System.Diagnostics.Debugger.Break();
                if (lineCurveDup2.CurveBOData == null) System.Diagnostics.Debugger.Break();
            }

            // For this input the constructor returns an invalid object, but duplicating that
            // object is expected to return null.
            lineCurve = new CcLineCurve(CcPoint3d.Zero, CcPoint3d.Unset);
            lineCurveDup = lineCurve.DuplicateCurve();
            if (lineCurveDup != null)
                System.Diagnostics.Debugger.Break();
            lineCurveDup2 = lineCurve.DuplicateCurve();
            if (lineCurveDup2 != null)
                System.Diagnostics.Debugger.Break();

            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        #endregion

        #region CcPoint

        /// <summary>
        /// Same sequence for points, with all three sub-tests filled in.
        /// </summary>
        public static void CcPointConstructorsTest(bool breakOnEnd)
        {
            CcPointInternalConstructorsTest();
            CcPointPublicConstructorsTest();

            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcPointStaticConstructorsTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcPointStaticConstructorsTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcPointInternalConstructorsTest()
        {
            // Test default
            CcPoint ccPointTest = new CcPoint(CcPoint3d.Zero);
            // A point at the origin with no Id is expected to be valid, with a negative Id, no
            // parents, a non-empty bounding box and PointBOData.
            if (!ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id >= 0)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Parents != null)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.BoundingBox.IsEmpty)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.PointBOData == null) System.Diagnostics.Debugger.Break();

            // For an Unset location the object is still created, but it is expected to be invalid,
            // with an empty bounding box and no PointBOData.
            ccPointTest = new CcPoint(CcPoint3d.Unset);
            if (ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id >= 0)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Parents != null)
                System.Diagnostics.Debugger.Break();
            if (!ccPointTest.BoundingBox.IsEmpty)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.PointBOData != null) System.Diagnostics.Debugger.Break();

            // Test Duplicate
            CcPoint pointRef = new CcPoint(CcPoint3d.Zero);
            CcPoint ccPointDup = pointRef.DuplicatePoint();

            if (!ccPointDup.IsValid)
                System.Diagnostics.Debugger.Break();
            // The duplicate is expected to take the Id exactly one below the source's. If the
            // source got −7, the duplicate must get −8. This holds only if no other object takes
            // an automatic Id between the two creations.
            if (ccPointDup.Id != pointRef.Id - 1)
                System.Diagnostics.Debugger.Break();
            if (ccPointDup.Parents != null)
                System.Diagnostics.Debugger.Break();
            if (ccPointDup.BoundingBox.IsEmpty)
                System.Diagnostics.Debugger.Break();
            if (ccPointDup.PointBOData == null) System.Diagnostics.Debugger.Break();
            pointRef = new CcPoint(CcPoint3d.Unset);

            // Duplicating an Unset point is expected here to return an object whose Id is one
            // below the source's, invalid, with an empty box and no PointBOData.
            ccPointDup = pointRef.DuplicatePoint();
            if (ccPointDup.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointDup.Id != pointRef.Id - 1)
                System.Diagnostics.Debugger.Break();
            if (ccPointDup.Parents != null)
                System.Diagnostics.Debugger.Break();
            if (!ccPointDup.BoundingBox.IsEmpty)
                System.Diagnostics.Debugger.Break();
            if (ccPointDup.PointBOData != null) System.Diagnostics.Debugger.Break();
        }

        private static void CcPointPublicConstructorsTest()
        {
            // An explicit Id of 1 with a null parents collection is expected to keep Id 1 and, in
            // this and the array-overload block, to leave Parents null.
            CcPoint ccPointTest = new CcPoint(CcPoint3d.Zero, 1, (IEnumerable<CcGeometryBase>)null);
            if (!ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id != 1)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Parents != null)
                System.Diagnostics.Debugger.Break();

            ccPointTest = new CcPoint(CcPoint3d.Zero, 1, (IEnumerable<CcGeometryBase>)null);
            if (!ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id != 1)
                System.Diagnostics.Debugger.Break();

            ccPointTest = new CcPoint(CcPoint3d.Zero, 1, (IEnumerable<CcGeometryBase>)null);
            if (!ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id != 1)
                System.Diagnostics.Debugger.Break();

            // The array-typed null selects the other overload, which is also expected to leave
            // Parents null.
            ccPointTest = new CcPoint(CcPoint3d.Zero, 1, (CcGeometryBase[])null);
            if (!ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id != 1)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Parents != null)
                System.Diagnostics.Debugger.Break();

            ccPointTest = new CcPoint(CcPoint3d.Zero, 1, (IEnumerable<CcGeometryBase>)null);
            if (!ccPointTest.IsValid)
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.Id != 1)
                System.Diagnostics.Debugger.Break();
        }

        private static void CcPointStaticConstructorsTest()
        {
            // Test double x,y
            CcPoint ccPointTest = CcPoint.Create(0, 0);
            // Create(0, 0) takes only x and y. The result is expected to be valid, with a negative
            // automatic Id and a non-empty box.
            if (ccPointTest == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccPointTest.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.PointBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Each of the two coordinates is tried with RhinoMath.UnsetValue, NaN, −∞ and +∞, one
            // bad coordinate at a time. That gives eight rejection cases, each expected to return
            // null and to log an error when the log is active.
            ccPointTest = CcPoint.Create(RhinoMath.UnsetValue, 0);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(0, RhinoMath.UnsetValue);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(double.NaN, 0);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(0, double.NaN);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(double.NegativeInfinity, 0);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(0, double.NegativeInfinity);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(double.PositiveInfinity, 0);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(0, double.PositiveInfinity);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Test Point3d
            ccPointTest = CcPoint.Create(CcPoint3d.Zero);
            // In the CcPoint3d overload, Zero succeeds and Unset is rejected with null.
            if (ccPointTest == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccPointTest.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.PointBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            ccPointTest = CcPoint.Create(CcPoint3d.Unset);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // Test Duplicate
            CcPoint pointRef = new CcPoint(CcPoint3d.Zero);
            // Create from an existing point is expected to assign the Id exactly one below the
            // source's, as DuplicatePoint does in the internal sub-test.
            ccPointTest = CcPoint.Create(pointRef);
            if (ccPointTest == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccPointTest.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Id != pointRef.Id - 1)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.PointBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // With an explicit Id of 6, the copy is only required to have a different, negative
            // Id, so the explicit value is not copied.
            pointRef = new CcPoint(CcPoint3d.Zero, 6);
            ccPointTest = CcPoint.Create(pointRef);
            if (ccPointTest == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                if (!ccPointTest.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Id == pointRef.Id || ccPointTest.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (ccPointTest.PointBOData == null) System.Diagnostics.Debugger.Break();
            }
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // An Unset source is expected to make Create return null and log an error.
            pointRef = new CcPoint(CcPoint3d.Unset);
            ccPointTest = CcPoint.Create(pointRef);
            if (ccPointTest != null)
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Duplicates an automatic-Id point twice and a point with Id 6 twice, checking each copy,
        /// then expects DuplicatePoint to return null for an Unset point.
        /// </summary>
        public static void CcPointDuplicateTest(bool breakOnEnd)
        {
            CcPoint pointRef = new CcPoint(CcPoint3d.Zero);
            CcPoint ccPoint_dup = pointRef.DuplicatePoint();
            if (ccPoint_dup == null)
                System.Diagnostics.Debugger.Break();
            if (ccPoint_dup != null)
            {
                if (!ccPoint_dup.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Id == pointRef.Id || ccPoint_dup.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                // The copy's bounding box must contain the source's when called with false and
                // CcSettings.ZeroTolerance. Both boxes come from single points, so this ties the
                // two locations together within that tolerance.
                if (!ccPoint_dup.BoundingBox.Contains(pointRef.BoundingBox, false, CcSettings.ZeroTolerance))
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.PointBOData == null) System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Location != pointRef.Location)
                    System.Diagnostics.Debugger.Break();
            }
            ccPoint_dup = pointRef.DuplicatePoint();
            if (ccPoint_dup == null)
                System.Diagnostics.Debugger.Break();
            if (ccPoint_dup != null)
            {
                if (!ccPoint_dup.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Id == pointRef.Id || ccPoint_dup.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (!ccPoint_dup.BoundingBox.Contains(pointRef.BoundingBox, false, CcSettings.ZeroTolerance))
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.PointBOData == null) System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Location != pointRef.Location)
                    System.Diagnostics.Debugger.Break();
            }

            pointRef = new CcPoint(CcPoint3d.Zero, 6);
            ccPoint_dup = pointRef.DuplicatePoint();
            if (ccPoint_dup == null)
                System.Diagnostics.Debugger.Break();
            if (ccPoint_dup != null)
            {
                if (!ccPoint_dup.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Id == pointRef.Id || ccPoint_dup.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (!ccPoint_dup.BoundingBox.Contains(pointRef.BoundingBox, false, CcSettings.ZeroTolerance))
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.PointBOData == null) System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Location != pointRef.Location)
                    System.Diagnostics.Debugger.Break();
            }
            ccPoint_dup = pointRef.DuplicatePoint();
            if (ccPoint_dup == null)
                System.Diagnostics.Debugger.Break();
            if (ccPoint_dup != null)
            {
                if (!ccPoint_dup.IsValid)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Id == pointRef.Id || ccPoint_dup.Id >= 0)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Parents != null)
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.BoundingBox.IsEmpty)
                    System.Diagnostics.Debugger.Break();
                if (!ccPoint_dup.BoundingBox.Contains(pointRef.BoundingBox, false, CcSettings.ZeroTolerance))
                    System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.PointBOData == null) System.Diagnostics.Debugger.Break();
                if (ccPoint_dup.Location != pointRef.Location)
                    System.Diagnostics.Debugger.Break();
            }

            // Two separate calls on the Unset point must each return null, so repeating the
            // request gives the same result.
            pointRef = new CcPoint(CcPoint3d.Unset);
            if (pointRef.DuplicatePoint() != null)
                System.Diagnostics.Debugger.Break();
            if (pointRef.DuplicatePoint() != null)
                System.Diagnostics.Debugger.Break();

            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Compares identical, Unset and null points. It then passes offsets at, just under and
        /// just over CcSettings.CoordinateTolerance to CcPointIsGeometricallySame.
        /// </summary>
        public static void CcPointIsGeometricallySameTest(bool breakOnEnd)
        {
            CcPoint ccPointTest = new CcPoint(CcPoint3d.Zero);
            CcPoint ccPointTest2 = new CcPoint(CcPoint3d.Zero);
            if (!ccPointTest.IsGeometricallySameAs(ccPointTest2, true))
                System.Diagnostics.Debugger.Break();
            // A tolerance of 0 must still match two points at exactly the same location. A
            // tolerance of −0.0001 is expected to make even identical points compare as different.
            if (!ccPointTest.IsGeometricallySameAs(ccPointTest2, true, 0))
                System.Diagnostics.Debugger.Break();
            if (ccPointTest.IsGeometricallySameAs(ccPointTest2, true, -0.0001))
                System.Diagnostics.Debugger.Break();
            ccPointTest2 = new CcPoint(CcPoint3d.Unset);
            if (ccPointTest.IsGeometricallySameAs(ccPointTest2, true))
                System.Diagnostics.Debugger.Break();
            // A null argument is expected to return false rather than throw.
            ccPointTest2 = null;
            if (ccPointTest.IsGeometricallySameAs(ccPointTest2, true))
                System.Diagnostics.Debugger.Break();

            double coordTol = CcSettings.CoordinateTolerance;

            // For a coordinate tolerance T, the three calls pass T, 0.9999·T and 1.0001·T. Only
            // the last exceeds CoordinateTolerance, which the helper uses to relax its checks.
            CcPointIsGeometricallySame(coordTol);
            CcPointIsGeometricallySame(coordTol * 0.9999);
            CcPointIsGeometricallySame(coordTol * 1.0001);

            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Places a second point tol away from the origin along one, two and then three axes and
        /// compares it with an origin point, using tol as the tolerance.
        /// </summary>
        private static void CcPointIsGeometricallySame(double tol)
        {
            // Marks offsets larger than the coordinate tolerance. Every check below breaks only
            // when this flag is false, so for 1.0001·T no break can occur whatever
            // IsGeometricallySameAs returns.
            bool isInvalidCulture = tol > CcSettings.CoordinateTolerance;

            CcPoint ccPointTest = new CcPoint(CcPoint3d.Zero);
            // The offsets grow from (tol,0,0) to (tol,tol,0) and (tol,tol,tol), whose
            // straight-line distances from the origin are tol, about 1.414·tol and about
            // 1.732·tol. Each case is compared with tol as the tolerance and is expected to match
            // while the flag is false.
            CcPoint ccPointTest2 = CcPoint.Create(tol, 0, 0);

            if (!ccPointTest.IsGeometricallySameAs(ccPointTest2, true, tol) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();

            ccPointTest2 = CcPoint.Create(tol, tol, 0);
            if (!ccPointTest.IsGeometricallySameAs(ccPointTest2, true, tol) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();

            ccPointTest2 = CcPoint.Create(tol, tol, tol);
            if (!ccPointTest.IsGeometricallySameAs(ccPointTest2, true, tol) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Runs the in-plane check at CcSettings.PlanarityTolerance and at 0.9999 and 1.0001 times
        /// it; only the last is above the tolerance.
        /// </summary>
        public static void CcPointIsInPlaneTest(bool breakOnEnd)
        {
            double tol = CcSettings.PlanarityTolerance;

            CcPointIsInPlaneTest(tol);
            CcPointIsInPlaneTest(tol * 0.9999);
            CcPointIsInPlaneTest(tol * 1.0001);

            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Creates two points at distance dist from all three world planes and checks each against
        /// WorldXY, WorldYZ and WorldZX.
        /// </summary>
        private static void CcPointIsInPlaneTest(double dist)
        {
            // True only for the 1.0001 multiple, and then none of the checks below can break.
            bool isInvalidCulture = dist > CcSettings.PlanarityTolerance;

            // The point (dist, dist, dist) is exactly dist from each of WorldXY, WorldYZ and
            // WorldZX, since each plane passes through the origin. Within tolerance it is expected
            // to count as lying in all three.
            CcPoint ccPointTest = CcPoint.Create(dist, dist, dist);
            if (!ccPointTest.IsInPlane(CcPlane.WorldXY) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();
            if (!ccPointTest.IsInPlane(CcPlane.WorldYZ) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();
            if (!ccPointTest.IsInPlane(CcPlane.WorldZX) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();

            // Flipping x to −dist puts the point on the negative side of WorldYZ while keeping
            // distance dist from every plane, so the side of a plane must not change the result.
            ccPointTest = CcPoint.Create(-dist, dist, dist);
            if (!ccPointTest.IsInPlane(CcPlane.WorldXY) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();
            if (!ccPointTest.IsInPlane(CcPlane.WorldYZ) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();
            if (!ccPointTest.IsInPlane(CcPlane.WorldZX) && !isInvalidCulture)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Runs the move sub-test twice, first with the log off and then inside an ErrorsOnly
        /// batch; there is no internal or public sub-test here.
        /// </summary>
        public static void CcPointMoveToTest(bool breakOnEnd)
        {
            // Public methods may throw exceptions or return null when there is an error
            // In order to make tests easier we need to manage the MessageLog to avoid it throwing an exception
            CcMessageLog.Active = false;
            CcPointMoveToTest();
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcPointMoveToTest();
            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(true);
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// MoveTo is expected to return true for finite coordinates on a valid point. It is
        /// expected to return false for bad coordinates and for any move of an Unset point, logging
        /// an error in those cases.
        /// </summary>
        private static void CcPointMoveToTest()
        {
            CcPoint ccPointTest = new CcPoint(CcPoint3d.Zero);
            if (!ccPointTest.MoveTo(1, 2, 3))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // The point is already at (1,2,3) after the first move. Moving it to the same place is
            // still expected to report true.
            if (!ccPointTest.MoveTo(new CcPoint3d(1, 2, 3)))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // All three coordinates are bad at once (Unset, NaN and +∞), so this checks only that
            // the move is refused, not which coordinate causes it.
            if (ccPointTest.MoveTo(RhinoMath.UnsetValue, double.NaN, double.PositiveInfinity))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            if (ccPointTest.MoveTo(CcPoint3d.Unset))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            // A point created Unset stays unmovable: even a finite target such as (1,2,3) is
            // expected to return false and log an error. MoveTo is therefore not expected to make
            // an invalid point valid.
            ccPointTest = new CcPoint(CcPoint3d.Unset);
            if (ccPointTest.MoveTo(1, 2, 3))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            if (ccPointTest.MoveTo(new CcPoint3d(1, 2, 3)))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }

            if (ccPointTest.MoveTo(CcPoint3d.Unset))
                System.Diagnostics.Debugger.Break();
            if (CcMessageLog.Active)
            {
                if (!CcMessageLog.HasErrors)
                    System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// IsValidWithLog is expected to return true at the origin and false for an Unset point or
        /// one with a bad coordinate. On any mismatch, the log's details are written out before
        /// breaking so the logged reason can be read.
        /// </summary>
        public static void CcPointIsValidWithLogTest(bool breakOnEnd)
        {
            CcPoint ccPointTest = new CcPoint(CcPoint3d.Zero);
            if (!ccPointTest.IsValidWithLog())
            {
                CcMessageLog.LogDetails();
                System.Diagnostics.Debugger.Break();
            }
            CcPoint ccPointTest2 = new CcPoint(CcPoint3d.Unset);
            if (ccPointTest2.IsValidWithLog())
            {
                CcMessageLog.LogDetails();
                System.Diagnostics.Debugger.Break();
            }
            // Each of these three points spoils a different coordinate with a different value:
            // UnsetValue in x, NaN in y and +∞ in z. Every axis and every kind of bad value
            // appears once.
            CcPoint ccPointTest3 = new CcPoint(new CcPoint3d(RhinoMath.UnsetValue, 2, 3));
            if (ccPointTest3.IsValidWithLog())
            {
                CcMessageLog.LogDetails();
                System.Diagnostics.Debugger.Break();
            }
            CcPoint ccPointTest4 = new CcPoint(new CcPoint3d(1, double.NaN, 3));
            if (ccPointTest4.IsValidWithLog())
            {
                CcMessageLog.LogDetails();
                System.Diagnostics.Debugger.Break();
            }
            CcPoint ccPointTest5 = new CcPoint(new CcPoint3d(1, 2, double.PositiveInfinity));
            if (ccPointTest5.IsValidWithLog())
            {
                CcMessageLog.LogDetails();
                System.Diagnostics.Debugger.Break();
            }
            if (breakOnEnd)
                System.Diagnostics.Debugger.Break();
        }

        #endregion

        #endregion
    }
}
