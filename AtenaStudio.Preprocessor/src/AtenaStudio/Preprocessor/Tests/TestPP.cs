/*
 * Debug-only click handlers build sample preprocessor objects so their output can be inspected in
 * the debugger or in the model view. The element-type handlers pair a new interface or spring
 * material with a new element type. They write the type to an XML string through Serialize, parse
 * that string, and feed its root to a second, unnamed instance of the same type. They then produce
 * the INP text and pause at a breakpoint. The geometric-model handlers reset the shared DataCenter
 * singleton, register points and the curves or surface built on them, refresh link ids once
 * everything is added, and fit the view to the result.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        #region Common

        static void Beams1dTest_Click(object sender, RoutedEventArgs e)
        {
        }

        static void Shells2dTest_Click(object sender, RoutedEventArgs e)
        {
        }

        static void Beams3dTest_Click(object sender, RoutedEventArgs e)
        {
        }

        static void Shells3dTest_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns a complete XML document for an element type as a string; the type's own
        /// Serialize writes everything between the document start and end.
        /// </summary>
        static string Serialize(ElementType et)
        {
            StringBuilder sb = new StringBuilder();
            // XmlWriter over a StringBuilder buffers its output, and disposing it at the end of
            // the using block flushes into sb, so ToString must come after the block or the text
            // may be cut short.
            using (System.Xml.XmlWriter xw = System.Xml.XmlWriter.Create(sb))
            {
                xw.WriteStartDocument();
                et.Serialize(xw);
                // WriteEndDocument also closes any elements the element type left open, so the
                // parsed text is well formed.
                xw.WriteEndDocument();
            }
            return sb.ToString();
        }

        #endregion

        #region Element Types

        /// <summary>
        /// Exercises the 2D interface element type: build it, round-trip it through XML, produce
        /// its INP text, then stop at a breakpoint to examine the locals.
        /// </summary>
        static void Interface2dTypeTest_Click(object sender, RoutedEventArgs e)
        {
            InterfaceMaterial iMat = new InterfaceMaterial("InterfaceMat", false);
            // The material gets exactly one analysis type, the one currently set on the project
            // singleton.
            iMat.AnalysisTypes = new[] { PreProject.Instance.AnalysisType };

            Interface2DType elTypeDef = new Interface2DType("Interface2DType 1");
            elTypeDef.Material = iMat;
            elTypeDef.IgnoreElementTypeException = true;
            elTypeDef.IgnoreNegativeJacobian = true;

            // Root is the element the type itself wrote; loading it into a new instance built with
            // a null name checks that deserialization accepts it, but that instance is not kept.
            XElement xml = XDocument.Parse(Serialize(elTypeDef)).Root;
            new Interface2DType(null).DeserializeFrom(xml);

            // The INP strings for the type and for its geometry (called with 0) are built only so
            // they can be viewed while stepping; neither is stored.
            elTypeDef.InpString();
            elTypeDef.Geometry.InpString(0);
            // Debugger.Break halts here so xml and elTypeDef can be examined together.
            Debugger.Break();
        }

        /// <summary>
        /// Same steps as the 2D interface test, applied to the 3D interface element type.
        /// </summary>
        static void Interface3dTypeTest_Click(object sender, RoutedEventArgs e)
        {
            InterfaceMaterial iMat = new InterfaceMaterial("InterfaceMat", false);
            iMat.AnalysisTypes = new[] { PreProject.Instance.AnalysisType };

            Interface3DType elTypeDef = new Interface3DType("Interface3DType 1");
            elTypeDef.Material = iMat;
            elTypeDef.IgnoreElementTypeException = true;
            elTypeDef.IgnoreNegativeJacobian = true;

            XElement xml = XDocument.Parse(Serialize(elTypeDef)).Root;
            new Interface3DType(null).DeserializeFrom(xml);

            elTypeDef.InpString();
            elTypeDef.Geometry.InpString(0);
            Debugger.Break();
        }

        /// <summary>
        /// Spring point variant: besides the element material, a chained assignment sets all three
        /// material slots of the geometry, cast to GeometryPointSpring, to the same spring
        /// material. The as cast yields null, and the assignment throws NullReferenceException, if
        /// the geometry is of another type.
        /// </summary>
        static void SpringPointTypeTest_Click(object sender, RoutedEventArgs e)
        {
            SpringMaterial spMat = new SpringMaterial("SpringMat", false);
            spMat.AnalysisTypes = new[] { PreProject.Instance.AnalysisType };

            SpringPointType elTypeDef = new SpringPointType("SpringPointType 1");
            elTypeDef.Material = spMat;
            elTypeDef.IgnoreElementTypeException = true;
            elTypeDef.IgnoreNegativeJacobian = true;
            (elTypeDef.Geometry as GeometryPointSpring).Material1 = (elTypeDef.Geometry as GeometryPointSpring).Material2 = (elTypeDef.Geometry as GeometryPointSpring).Material3 = spMat;

            XElement xml = XDocument.Parse(Serialize(elTypeDef)).Root;
            new SpringPointType(null).DeserializeFrom(xml);

            // Only the element type's INP text is produced here, not its geometry's.
            elTypeDef.InpString();
            Debugger.Break();
        }

        /// <summary>
        /// Spring curve variant, with the three material slots of its GeometryCurveSpring filled
        /// the same way as in the point test.
        /// </summary>
        static void SpringCurveTypeTest_Click(object sender, RoutedEventArgs e)
        {
            SpringMaterial spMat = new SpringMaterial("SpringMat", false);
            spMat.AnalysisTypes = new[] { PreProject.Instance.AnalysisType };

            SpringCurveType elTypeDef = new SpringCurveType("SpringCurveType 1");
            elTypeDef.Material = spMat;
            elTypeDef.IgnoreElementTypeException = true;
            elTypeDef.IgnoreNegativeJacobian = true;
            (elTypeDef.Geometry as GeometryCurveSpring).Material1 = (elTypeDef.Geometry as GeometryCurveSpring).Material2 = (elTypeDef.Geometry as GeometryCurveSpring).Material3 = spMat;

            XElement xml = XDocument.Parse(Serialize(elTypeDef)).Root;
            new SpringCurveType(null);

            elTypeDef.InpString();
            Debugger.Break();
        }

        /// <summary>
        /// Spring surface variant, following the point test's round trip and filling
        /// GeometrySurfaceSpring's three material slots.
        /// </summary>
        static void SpringSurfaceTypeTest_Click(object sender, RoutedEventArgs e)
        {
            SpringMaterial spMat = new SpringMaterial("SpringMat", false);
            spMat.AnalysisTypes = new[] { PreProject.Instance.AnalysisType };

            SpringSurfaceType elTypeDef = new SpringSurfaceType("SpringSurfaceType 1");
            elTypeDef.Material = spMat;
            elTypeDef.IgnoreElementTypeException = true;
            elTypeDef.IgnoreNegativeJacobian = true;
            (elTypeDef.Geometry as GeometrySurfaceSpring).Material1 = (elTypeDef.Geometry as GeometrySurfaceSpring).Material2 = (elTypeDef.Geometry as GeometrySurfaceSpring).Material3 = spMat;

            XElement xml = XDocument.Parse(Serialize(elTypeDef)).Root;
            new SpringSurfaceType(null).DeserializeFrom(xml);

            elTypeDef.InpString();
            Debugger.Break();
        }

        #endregion

        #region Geometric Model

        /// <summary>
        /// Clears the shared DataCenter so the view shows only this test's single straight line,
        /// from (0,0,0) to (1,1,1).
        /// </summary>
        static void GmLineCurvesTest_Click(object sender, RoutedEventArgs e)
        {
            Data.Storage.DataCenter.Instance.Clear(true, true);

            GmPoint p1 = new GmPoint(0, 0, 0, null);
            GmPoint p2 = new GmPoint(1, 1, 1, null);

            // Add the points to the p points collection            
            Data.Storage.DataCenter.Instance.GmPoints.Add(p1);
            // Both end points sit in GmPoints before the curve that references them is created.
            Data.Storage.DataCenter.Instance.GmPoints.Add(p2);

            // Create the gm line curve
            GmLineCurve gc = new GmLineCurve(p1, p2, null, null);

            // Add gm curve to gm curves collection
            Data.Storage.DataCenter.Instance.GmCurves.Add(gc);

            // Link ids are refreshed once, after every point and curve is in its collection; only
            // then is the view fitted to the model.
            Data.Storage.DataCenter.Instance.UpdateAllLinkIds();
            Commands.ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Builds a circular arc on the world XY plane from three registered points and shows it
        /// alone in a cleared model.
        /// </summary>
        static void GmCircleCurvesTest_Click(object sender, RoutedEventArgs e)
        {
            Data.Storage.DataCenter.Instance.Clear(true, true);

            GmPoint pCenter = new GmPoint(0, 0, 0, null);
            GmPoint pStart = new GmPoint(1, 0, 0, null);
            GmPoint pEnd = new GmPoint(1, 0, 0, null);

            // Add the points to the p points collection            
            Data.Storage.DataCenter.Instance.GmPoints.Add(pCenter);
            Data.Storage.DataCenter.Instance.GmPoints.Add(pStart);
            Data.Storage.DataCenter.Instance.GmPoints.Add(pEnd);

            // Create the gm circle curve
            double radius = pCenter.Location.DistanceTo(pStart.Location);

            // The radius is the centre-to-start distance, (0,0,0) to (1,0,0), so 1. pStart and
            // pEnd are passed by their CcPoint values, and the library curve is wrapped in a
            // GmCircleCurve before being added.
            CALMENO.GeometryLibrary.CcCircleCurve circle = new CALMENO.GeometryLibrary.CcCircleCurve(new CALMENO.GeometryLibrary.CcCircle(CALMENO.GeometryLibrary.CcPlane.WorldXY, radius), pStart.CcPoint, pEnd.CcPoint, 0);
            GmCircleCurve gc = new GmCircleCurve(circle, null, null);

            // Add gm curve to gm curves collection
            Data.Storage.DataCenter.Instance.GmCurves.Add(gc);

            Data.Storage.DataCenter.Instance.UpdateAllLinkIds();
            Commands.ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Ellipse counterpart of the circle test, using the same three points and plane.
        /// </summary>
        static void GmEllipseCurvesTest_Click(object sender, RoutedEventArgs e)
        {
            Data.Storage.DataCenter.Instance.Clear(true, true);

            GmPoint pCenter = new GmPoint(0, 0, 0, null);
            GmPoint pStart = new GmPoint(1, 0, 0, null);
            GmPoint pEnd = new GmPoint(1, 0, 0, null);

            // Add the points to the p points collection            
            Data.Storage.DataCenter.Instance.GmPoints.Add(pCenter);
            Data.Storage.DataCenter.Instance.GmPoints.Add(pStart);
            Data.Storage.DataCenter.Instance.GmPoints.Add(pEnd);

            // Create the gm ellipse curve
            double xsemi = pCenter.Location.DistanceTo(pStart.Location);
            // The y semi-axis is three quarters of the x one: with the start point at (1,0,0),
            // xsemi is 1 and ysemi is 0.75.
            double ysemi = 0.75 * xsemi;

            // The ellipse lies on the world XY plane like the circle, and is wrapped in
            // GmEllipseCurve before being added.
            CALMENO.GeometryLibrary.CcEllipseCurve ellipse = new CALMENO.GeometryLibrary.CcEllipseCurve(new CALMENO.GeometryLibrary.CcEllipse(CALMENO.GeometryLibrary.CcPlane.WorldXY, xsemi, ysemi), pStart.CcPoint, pEnd.CcPoint, 0);
            GmEllipseCurve gc = new GmEllipseCurve(ellipse, null, null);

            // Add gm curve to gm curves collection
            Data.Storage.DataCenter.Instance.GmCurves.Add(gc);

            Data.Storage.DataCenter.Instance.UpdateAllLinkIds();
            Commands.ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Create rectangular surface in XY plane
        /// </summary>
        static void GmExtrudedSolid1Test_Click(object sender, RoutedEventArgs e)
        {
            // Held in a local because every step below works on the same singleton.
            var dc = Data.Storage.DataCenter.Instance;
            dc.Clear(true, true);

            // Create the points
            GmPoint p1 = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(0, 0, 0), null);
            // With p1 at the origin, the corners run around a 2 by 2 square at z = 0: (0,0),
            // (2,0), (2,2), (0,2).
            GmPoint p2 = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 0), null);
            GmPoint p3 = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 2, 0), null);
            GmPoint p4 = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(0, 2, 0), null);

            // Add the points to the points collection
            dc.GmPoints.Add(p1);
            dc.GmPoints.Add(p2);
            dc.GmPoints.Add(p3);
            dc.GmPoints.Add(p4);

            // Create the line curves
            GmLineCurve c1 = new GmLineCurve(p1, p2, null, null);
            // Each line starts where the previous one ends and c4 returns to p1, so the four
            // curves form a closed loop that is passed in order to GmSurface.Create.
            GmLineCurve c2 = new GmLineCurve(p2, p3, null, null);
            GmLineCurve c3 = new GmLineCurve(p3, p4, null, null);
            GmLineCurve c4 = new GmLineCurve(p4, p1, null, null);

            // Add the curves to the curves collection
            dc.GmCurves.Add(c1);
            dc.GmCurves.Add(c2);
            dc.GmCurves.Add(c3);
            dc.GmCurves.Add(c4);

            // Create the surfaces
            GmSurface s = GmSurface.Create(new List<GmLineCurve>() { c1, c2, c3, c4 }, null);

            // Add surface to surfaces collection
            dc.GmSurfaces.Add(s);
            // As in the curve tests, link ids are refreshed once, after points, curves and surface
            // are all in place, and before the view is fitted.
            dc.UpdateAllLinkIds();
            Commands.ViewFitAllCommand.Instance.Execute(false);
        }

        #endregion
    }
}
