/*
 * Builds a 16-triangle geometric model as XML, loads it into the shared DataCenter singleton, then
 * runs intersection detection on eight pairs of triangles. Each pair puts one triangle lying in
 * the z = 0 plane with one that has a vertex off that plane. Control runs in a fixed order:
 * initClear, writing the XML text, parsing it, deserializing it while ActiveState is flagged and
 * holds a log, fetching the surfaces back by the Ids written in the XML, and finally
 * detectIntersections and a fit-all of the view. The Ids in the XML cross-reference each other,
 * and the Ids used to build the pairs must match them.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
namespace AtenaStudio.Preprocessor.Tests
{
    using System.Xml.Linq;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Logging;

    public static partial class TestTA
    {
        /// <summary>
        /// The WPF routed-event signature lets this be wired to a menu item; sender and e are not
        /// read, so the result depends only on the data built below.
        /// </summary>
        public static void TritriNonCoplanarItem_Click(object sender, RoutedEventArgs e)
        {
            // Called before any XML is built or loaded, so whatever it resets happens ahead of
            // deserialization.
            initClear();
            // The whole project document is written by hand as text and parsed once at the end, so
            // each line must stay well-formed XML or XDocument.Parse fails.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("<Geometry>");
            // Points 1–24 all have z = 0 and form triangles 1–8 (three consecutive points each);
            // points 25–48 form triangles 9–16, and each of those has at least one vertex with z
            // clearly off zero.
            sb.AppendLine("<Points>");
            // Curves lists the two line segments that meet at the point; for point 1 these are
            // segment 1 (1→2) and segment 3 (3→1), so this list has to agree with the S and E
            // values in the Curves section.
            sb.AppendLine("<Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -3.5, 0\" Curves=\"1, 3\" />");
            sb.AppendLine("<Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -3, 0\" Curves=\"1, 2\" />");
            sb.AppendLine("<Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -2.3, 0\" Curves=\"2, 3\" />");
            sb.AppendLine("<Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -0.8, 0\" Curves=\"4, 6\" />");
            sb.AppendLine("<Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -2, 0\" Curves=\"4, 5\" />");
            sb.AppendLine("<Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -1.5, 0\" Curves=\"5, 6\" />");
            sb.AppendLine("<Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0.7, 0\" Curves=\"7, 9\" />");
            sb.AppendLine("<Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -0.5, 0\" Curves=\"7, 8\" />");
            sb.AppendLine("<Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, 0, 0\" Curves=\"8, 9\" />");
            sb.AppendLine("<Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 2.2, 0\" Curves=\"10, 12\" />");
            sb.AppendLine("<Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 0\" Curves=\"10, 11\" />");
            sb.AppendLine("<Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, 1.5, 0\" Curves=\"11, 12\" />");
            sb.AppendLine("<Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 3.7, 0\" Curves=\"13, 15\" />");
            sb.AppendLine("<Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 2.5, 0\" Curves=\"13, 14\" />");
            sb.AppendLine("<Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, 3, 0\" Curves=\"14, 15\" />");
            sb.AppendLine("<Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 5.2, 0\" Curves=\"16, 18\" />");
            sb.AppendLine("<Point Id=\"17\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 4, 0\" Curves=\"16, 17\" />");
            sb.AppendLine("<Point Id=\"18\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, 4.5, 0\" Curves=\"17, 18\" />");
            sb.AppendLine("<Point Id=\"19\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 6.7, 0\" Curves=\"19, 21\" />");
            sb.AppendLine("<Point Id=\"20\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 5.5, 0\" Curves=\"19, 20\" />");
            sb.AppendLine("<Point Id=\"21\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, 6, 0\" Curves=\"20, 21\" />");
            sb.AppendLine("<Point Id=\"22\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 8.2, 0\" Curves=\"22, 24\" />");
            sb.AppendLine("<Point Id=\"23\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 7, 0\" Curves=\"22, 23\" />");
            sb.AppendLine("<Point Id=\"24\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, 7.5, 0\" Curves=\"23, 24\" />");
            // Triangle 9 is the partner of triangle 8 and uses the same y values 8.2, 7 and 7.5.
            // Triangles 13 and 14 are exact translations of it; for example, point 37 = point 25 +
            // (0.2, -6, -0.1), giving x 1.1311… + 0.2 = 1.3311… and z 0.1659… - 0.1 = 0.0659….
            sb.AppendLine("<Point Id=\"25\" Flag=\"1\" Layer=\"1\" XYZ=\"1.13112649670893, 8.2, 0.165859681545167\" Curves=\"25, 27\" />");
            sb.AppendLine("<Point Id=\"26\" Flag=\"1\" Layer=\"1\" XYZ=\"1.13112649670893, 7, 0.165859681545167\" Curves=\"25, 26\" />");
            sb.AppendLine("<Point Id=\"27\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4997035668093, 7.5, -0.172002632713506\" Curves=\"26, 27\" />");
            // Triangle 10 pairs with triangle 7 and has the same y values. Points 28 and 29 sit
            // directly above points 19 and 20 at z ≈ 0.1, while point 30 dips below the plane to z
            // ≈ -0.238, so this triangle crosses z = 0.
            sb.AppendLine("<Point Id=\"28\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 6.7, 0.0999999999999993\" Curves=\"28, 30\" />");
            sb.AppendLine("<Point Id=\"29\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 5.5, 0.0999999999999993\" Curves=\"28, 29\" />");
            sb.AppendLine("<Point Id=\"30\" Flag=\"1\" Layer=\"1\" XYZ=\"1.36857707010037, 6, -0.237862314258674\" Curves=\"29, 30\" />");
            // The z value -3.33e-16 is zero within floating-point rounding. Edge 31→32 therefore
            // lies on edge 16→17 of triangle 6, its partner, to within that rounding, while point
            // 33 leaves the plane at z ≈ -0.338. Triangle 11 is triangle 10 shifted by (0, -1.5,
            // -0.1).
            sb.AppendLine("<Point Id=\"31\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 5.2, -3.33066907387547E-16\" Curves=\"31, 33\" />");
            sb.AppendLine("<Point Id=\"32\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 4, -3.33066907387547E-16\" Curves=\"31, 32\" />");
            sb.AppendLine("<Point Id=\"33\" Flag=\"1\" Layer=\"1\" XYZ=\"1.36857707010037, 4.5, -0.337862314258673\" Curves=\"32, 33\" />");
            // Triangle 12 pairs with triangle 5. Point 36 is (1, 2.5, 0) up to values around
            // 1e-15, which matches point 14 of triangle 5, so the two triangles meet at a vertex
            // that is equal only to within rounding.
            sb.AppendLine("<Point Id=\"34\" Flag=\"1\" Layer=\"1\" XYZ=\"0.631422929899625, 3.2, 0.337862314258673\" Curves=\"34, 36\" />");
            sb.AppendLine("<Point Id=\"35\" Flag=\"1\" Layer=\"1\" XYZ=\"0.631422929899625, 2, 0.337862314258673\" Curves=\"34, 35\" />");
            sb.AppendLine("<Point Id=\"36\" Flag=\"1\" Layer=\"1\" XYZ=\"0.999999999999996, 2.5, -3.88578058618805E-16\" Curves=\"35, 36\" />");
            // Triangle 13 pairs with triangle 4 and has the same y values 2.2, 1 and 1.5, but it
            // is shifted in x and tilted out of the plane.
            sb.AppendLine("<Point Id=\"37\" Flag=\"1\" Layer=\"1\" XYZ=\"1.33112649670892, 2.2, 0.0658596815451656\" Curves=\"37, 39\" />");
            sb.AppendLine("<Point Id=\"38\" Flag=\"1\" Layer=\"1\" XYZ=\"1.33112649670892, 1, 0.0658596815451656\" Curves=\"37, 38\" />");
            sb.AppendLine("<Point Id=\"39\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6997035668093, 1.5, -0.272002632713507\" Curves=\"38, 39\" />");
            // Triangle 14 pairs with triangle 3 and has the same y values 0.7, -0.5 and 0. Its
            // lowest vertex, point 42, is still at z ≈ 0.428, so the whole triangle stays above
            // the z = 0 plane.
            sb.AppendLine("<Point Id=\"40\" Flag=\"1\" Layer=\"1\" XYZ=\"0.831126496708925, 0.7, 0.765859681545167\" Curves=\"40, 42\" />");
            sb.AppendLine("<Point Id=\"41\" Flag=\"1\" Layer=\"1\" XYZ=\"0.831126496708925, -0.5, 0.765859681545167\" Curves=\"40, 41\" />");
            sb.AppendLine("<Point Id=\"42\" Flag=\"1\" Layer=\"1\" XYZ=\"1.1997035668093, 0, 0.427997367286494\" Curves=\"41, 42\" />");
            // Triangle 15 is triangle 12 translated by (0.5, -4, 0), for example 0.6314… + 0.5 =
            // 1.1314… and 3.2 - 4 = -0.8. Point 45 is exactly (1.5, -1.5, 0), the same coordinates
            // as point 6, so in pair 2/15 the triangles share an exact vertex.
            sb.AppendLine("<Point Id=\"43\" Flag=\"1\" Layer=\"1\" XYZ=\"1.13142292989963, -0.8, 0.337862314258673\" Curves=\"43, 45\" />");
            sb.AppendLine("<Point Id=\"44\" Flag=\"1\" Layer=\"1\" XYZ=\"1.13142292989963, -2, 0.337862314258673\" Curves=\"43, 44\" />");
            sb.AppendLine("<Point Id=\"45\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -1.5, 0\" Curves=\"44, 45\" />");
            // Triangle 16 pairs with triangle 1. Its y values lie in [-4.9, -3.7] and triangle 1's
            // in [-3.5, -2.3], so the two ranges do not overlap.
            sb.AppendLine("<Point Id=\"46\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2997035668093, -4.4, -0.172002632713506\" Curves=\"46, 48\" />");
            sb.AppendLine("<Point Id=\"47\" Flag=\"1\" Layer=\"1\" XYZ=\"0.931126496708925, -3.7, 0.165859681545167\" Curves=\"46, 47\" />");
            sb.AppendLine("<Point Id=\"48\" Flag=\"1\" Layer=\"1\" XYZ=\"0.931126496708925, -4.9, 0.165859681545167\" Curves=\"47, 48\" />");
            sb.AppendLine("</Points>");
            // Each LineSegment runs from point S to point E, and Surfaces names the one triangle
            // that owns it. Every triangle is a closed loop of three segments, for example 1→2,
            // 2→3, 3→1.
            sb.AppendLine("<Curves>");
            // Segment Ids are numbered the same as their start points, so segment n starts at
            // point n throughout this list.
            sb.AppendLine("<LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" />");
            sb.AppendLine("<LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" />");
            sb.AppendLine("<LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"1\" Surfaces=\"1\" />");
            sb.AppendLine("<LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"2\" />");
            sb.AppendLine("<LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2\" />");
            sb.AppendLine("<LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"4\" Surfaces=\"2\" />");
            sb.AppendLine("<LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"3\" />");
            sb.AppendLine("<LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"9\" Surfaces=\"3\" />");
            sb.AppendLine("<LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"7\" Surfaces=\"3\" />");
            sb.AppendLine("<LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"11\" Surfaces=\"4\" />");
            sb.AppendLine("<LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"4\" />");
            sb.AppendLine("<LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"10\" Surfaces=\"4\" />");
            sb.AppendLine("<LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"5\" />");
            sb.AppendLine("<LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"15\" Surfaces=\"5\" />");
            sb.AppendLine("<LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"13\" Surfaces=\"5\" />");
            sb.AppendLine("<LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"17\" Surfaces=\"6\" />");
            sb.AppendLine("<LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"17\" E=\"18\" Surfaces=\"6\" />");
            sb.AppendLine("<LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"18\" E=\"16\" Surfaces=\"6\" />");
            sb.AppendLine("<LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"19\" E=\"20\" Surfaces=\"7\" />");
            sb.AppendLine("<LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"20\" E=\"21\" Surfaces=\"7\" />");
            sb.AppendLine("<LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"21\" E=\"19\" Surfaces=\"7\" />");
            sb.AppendLine("<LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"22\" E=\"23\" Surfaces=\"8\" />");
            sb.AppendLine("<LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"23\" E=\"24\" Surfaces=\"8\" />");
            sb.AppendLine("<LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"24\" E=\"22\" Surfaces=\"8\" />");
            sb.AppendLine("<LineSegment Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"25\" E=\"26\" Surfaces=\"9\" />");
            sb.AppendLine("<LineSegment Id=\"26\" Flag=\"1\" Layer=\"1\" S=\"26\" E=\"27\" Surfaces=\"9\" />");
            sb.AppendLine("<LineSegment Id=\"27\" Flag=\"1\" Layer=\"1\" S=\"27\" E=\"25\" Surfaces=\"9\" />");
            sb.AppendLine("<LineSegment Id=\"28\" Flag=\"1\" Layer=\"1\" S=\"28\" E=\"29\" Surfaces=\"10\" />");
            sb.AppendLine("<LineSegment Id=\"29\" Flag=\"1\" Layer=\"1\" S=\"29\" E=\"30\" Surfaces=\"10\" />");
            sb.AppendLine("<LineSegment Id=\"30\" Flag=\"1\" Layer=\"1\" S=\"30\" E=\"28\" Surfaces=\"10\" />");
            sb.AppendLine("<LineSegment Id=\"31\" Flag=\"1\" Layer=\"1\" S=\"31\" E=\"32\" Surfaces=\"11\" />");
            sb.AppendLine("<LineSegment Id=\"32\" Flag=\"1\" Layer=\"1\" S=\"32\" E=\"33\" Surfaces=\"11\" />");
            sb.AppendLine("<LineSegment Id=\"33\" Flag=\"1\" Layer=\"1\" S=\"33\" E=\"31\" Surfaces=\"11\" />");
            sb.AppendLine("<LineSegment Id=\"34\" Flag=\"1\" Layer=\"1\" S=\"34\" E=\"35\" Surfaces=\"12\" />");
            sb.AppendLine("<LineSegment Id=\"35\" Flag=\"1\" Layer=\"1\" S=\"35\" E=\"36\" Surfaces=\"12\" />");
            sb.AppendLine("<LineSegment Id=\"36\" Flag=\"1\" Layer=\"1\" S=\"36\" E=\"34\" Surfaces=\"12\" />");
            sb.AppendLine("<LineSegment Id=\"37\" Flag=\"1\" Layer=\"1\" S=\"37\" E=\"38\" Surfaces=\"13\" />");
            sb.AppendLine("<LineSegment Id=\"38\" Flag=\"1\" Layer=\"1\" S=\"38\" E=\"39\" Surfaces=\"13\" />");
            sb.AppendLine("<LineSegment Id=\"39\" Flag=\"1\" Layer=\"1\" S=\"39\" E=\"37\" Surfaces=\"13\" />");
            sb.AppendLine("<LineSegment Id=\"40\" Flag=\"1\" Layer=\"1\" S=\"40\" E=\"41\" Surfaces=\"14\" />");
            sb.AppendLine("<LineSegment Id=\"41\" Flag=\"1\" Layer=\"1\" S=\"41\" E=\"42\" Surfaces=\"14\" />");
            sb.AppendLine("<LineSegment Id=\"42\" Flag=\"1\" Layer=\"1\" S=\"42\" E=\"40\" Surfaces=\"14\" />");
            sb.AppendLine("<LineSegment Id=\"43\" Flag=\"1\" Layer=\"1\" S=\"43\" E=\"44\" Surfaces=\"15\" />");
            sb.AppendLine("<LineSegment Id=\"44\" Flag=\"1\" Layer=\"1\" S=\"44\" E=\"45\" Surfaces=\"15\" />");
            sb.AppendLine("<LineSegment Id=\"45\" Flag=\"1\" Layer=\"1\" S=\"45\" E=\"43\" Surfaces=\"15\" />");
            sb.AppendLine("<LineSegment Id=\"46\" Flag=\"1\" Layer=\"1\" S=\"46\" E=\"47\" Surfaces=\"16\" />");
            sb.AppendLine("<LineSegment Id=\"47\" Flag=\"1\" Layer=\"1\" S=\"47\" E=\"48\" Surfaces=\"16\" />");
            sb.AppendLine("<LineSegment Id=\"48\" Flag=\"1\" Layer=\"1\" S=\"48\" E=\"46\" Surfaces=\"16\" />");
            sb.AppendLine("</Curves>");
            // A PolygonalSurface is defined only by its OuterBoundaryEdges. These must be the
            // three segments that name it in their Surfaces attribute, or the Ids will not
            // cross-reference consistently.
            sb.AppendLine("<Surfaces>");
            // For surface 1 the edges are listed starting from segment 3 (3→1, 1→2, 2→3), which
            // still traces the same closed loop through points 3, 1 and 2.
            sb.AppendLine("<PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 1, 2\" />");
            sb.AppendLine("<PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 5, 6\" />");
            sb.AppendLine("<PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 8, 9\" />");
            sb.AppendLine("<PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"10, 11, 12\" />");
            sb.AppendLine("<PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 14, 15\" />");
            sb.AppendLine("<PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"16, 17, 18\" />");
            sb.AppendLine("<PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"19, 20, 21\" />");
            sb.AppendLine("<PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"22, 23, 24\" />");
            sb.AppendLine("<PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"25, 26, 27\" />");
            sb.AppendLine("<PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"28, 29, 30\" />");
            sb.AppendLine("<PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"31, 32, 33\" />");
            sb.AppendLine("<PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"34, 35, 36\" />");
            sb.AppendLine("<PolygonalSurface Id=\"13\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"37, 38, 39\" />");
            sb.AppendLine("<PolygonalSurface Id=\"14\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"40, 41, 42\" />");
            sb.AppendLine("<PolygonalSurface Id=\"15\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"43, 44, 45\" />");
            sb.AppendLine("<PolygonalSurface Id=\"16\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"46, 47, 48\" />");
            sb.AppendLine("</Surfaces>");
            sb.AppendLine("</Geometry>");
            // The three load cases have load types BodyForce, Supports and Forces. The Color
            // values are ARGB hex strings.
            sb.AppendLine("<LoadCases>");
            sb.AppendLine("<AmLoadCase Id=\"1\" Name=\"Body force - LC  1\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("<AmLoadCase Id=\"2\" Name=\"Supports - LC  1\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("<AmLoadCase Id=\"3\" Name=\"Forces - LC  1\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("</LoadCases>");
            // There are two solver parameter sets: one uses Newton-Raphson and the other uses
            // arc-length, and only the arc-length set carries an extra ArcLength element. Both
            // share the same linear-solver, iteration-limit and convergence settings.
            sb.AppendLine("<SolutionParameters>");
            sb.AppendLine("<AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("<General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("</AmParameters>");
            sb.AppendLine("<AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("<General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("<ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" />");
            sb.AppendLine("</AmParameters>");
            sb.AppendLine("</SolutionParameters>");
            sb.AppendLine("<Layers>");
            // The single layer lists every point (1–48), curve (1–48) and surface (1–16), matching
            // the Layer="1" that each entity carries.
            sb.AppendLine("<Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16\" Color=\"#FF008000\" />");
            sb.AppendLine("</Layers>");
            sb.AppendLine("</Data>");
            // XDocument.Parse throws if the built text is not well-formed. Parsing happens only
            // once the whole string is complete.
            XDocument doc = XDocument.Parse(sb.ToString());

            // The flag and the log are set before Deserialize so that code run during loading can
            // see both. They are cleared afterwards in reverse order. If Deserialize throws, the
            // two resets below are not reached and both stay set.
            ActiveState.Deserializing = true;
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing, null);
            // doc.Element("Data") returns the root element because the root is named Data. Passing
            // a different name would give null here.
            DataCenter.Instance.Deserialize(doc.Element("Data"), null);
            ActiveState.Log = null;
            ActiveState.Deserializing = false;


            // The indexer arguments are the PolygonalSurface Id values from the XML. Each tuple
            // holds the z = 0 triangle first and its off-plane partner second, and the two Ids of
            // every pair add up to 17.
            var pairs = new List<Tuple<GmSurface, GmSurface>>();
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[16]));
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[2], DataCenter.Instance.GmSurfaces[15]));
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[3], DataCenter.Instance.GmSurfaces[14]));
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[4], DataCenter.Instance.GmSurfaces[13]));
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[5], DataCenter.Instance.GmSurfaces[12]));
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[6], DataCenter.Instance.GmSurfaces[11]));
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[7], DataCenter.Instance.GmSurfaces[10]));
            // Triangles 8 and 9 are adjacent Ids but still a planar/non-planar pair: 22–24 lie at
            // z = 0, while 25–27 lie off that plane.
            pairs.Add(new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[8], DataCenter.Instance.GmSurfaces[9]));
            // All eight pairs go to detectIntersections in a single call, in order from pair 1/16
            // to pair 8/9.
            detectIntersections(pairs);

            // Runs after detectIntersections, so the fit-all covers the loaded model together with
            // whatever that call added.
            Commands.ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
