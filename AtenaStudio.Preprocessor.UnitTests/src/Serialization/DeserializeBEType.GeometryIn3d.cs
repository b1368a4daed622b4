/*
 * Builds a complete project document as XML text, loads it through DeserializeHelper, and then
 * checks that the single WallType element type comes back with its attributes and cross-references
 * intact. The geometry is four box-shaped extruded solids. Each box is made of eight points,
 * twelve line segments and six quadrilateral surfaces, and every entity names its neighbours in
 * both directions. After the load, the assertions read the model from the DataCenter.Instance
 * singleton, so the helper call has to run before them and fill that shared state. Materials, load
 * cases, solution parameters and a layer are included as well, so the document is a whole project
 * rather than geometry alone.
 */
using System.Linq;
using System.Text;
using System.Windows.Media;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization;

public partial class DeserializeBEType
{
    /// <summary>
    /// MSTest runs this method because of the TestMethod attribute. It builds its input in memory,
    /// so no test data file is involved. It works through the process-wide singletons
    /// ProjectSettings.Instance and DataCenter.Instance instead of local model objects.
    /// </summary>
    [TestMethod]
    public void DeserializeBEType_3d_Geometry()
    {
        #region XmlData

        // Each AppendLine adds one element per line. The leading spaces only indent the text and
        // carry no meaning for the XML. Quotes inside attributes are escaped with backslashes
        // because the markup is built from C# string literals.
        var sb = new StringBuilder();
        // The Data root holds six sections in this order: Geometry, ElementTypes, Materials,
        // LoadCases, SolutionParameters and Layers. It is closed by the last AppendLine of the
        // region.
        sb.AppendLine("<Data>");
        sb.AppendLine("    <Geometry>");
        // Each Point gives its coordinates in XYZ. In Curves it gives the Ids of the three line
        // segments that meet at it: two edges in its own horizontal face and one vertical edge.
        // These lists refer forward to segments declared later, so when an Id changes, both the
        // point line and the segment line need editing.
        sb.AppendLine("      <Points>");
        // Points 1 to 4 form the base quadrilateral of the first box at z = 0. Point 1 names
        // curves 1 and 4, which close the base loop at it, and curve 10, which runs from point 1
        // up to point 5.
        sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, -1.4, 0\" Curves=\"1, 4, 10\" />");
        sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, -1.2, 0\" Curves=\"1, 2, 9\" />");
        sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 0.2, 0\" Curves=\"2, 3, 11\" />");
        sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 0, 0\" Curves=\"3, 4, 12\" />");
        // Points 5 to 8 repeat the x and y of points 1 to 4 at z = 1, giving the top face. That
        // height of 1 matches the ExtrusionVector 0, 0, 1 on the solids.
        sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, -1.4, 1\" Curves=\"5, 8, 10\" />");
        sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, -1.2, 1\" Curves=\"5, 6, 9\" />");
        sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 0.2, 1\" Curves=\"6, 7, 11\" />");
        sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 0, 1\" Curves=\"7, 8, 12\" />");
        // Points 9 to 16 are the second box, shifted by 2.8 in y and by -0.8 in z relative to the
        // first. For example, point 9 is (1.7, -1.4 + 2.8, 0 - 0.8) = (1.7, 1.4, -0.8). Its base
        // sits at z = -0.8 and its top at z = 0.2, still one unit apart.
        sb.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, 1.4, -0.8\" Curves=\"13, 16, 22\" />");
        sb.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, 1.6, -0.8\" Curves=\"13, 14, 21\" />");
        sb.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 3, -0.8\" Curves=\"14, 15, 23\" />");
        sb.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 2.8, -0.8\" Curves=\"15, 16, 24\" />");
        sb.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, 1.4, 0.2\" Curves=\"17, 20, 22\" />");
        sb.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, 1.6, 0.2\" Curves=\"17, 18, 21\" />");
        sb.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 3, 0.2\" Curves=\"18, 19, 23\" />");
        sb.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 2.8, 0.2\" Curves=\"19, 20, 24\" />");
        // Points 17 to 24 are the third box, shifted again by 2.8 in y and -0.8 in z, so its base
        // is at z = -1.6 and its top at z = -0.6.
        sb.AppendLine("        <Point Id=\"17\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, 4.2, -1.6\" Curves=\"25, 28, 34\" />");
        sb.AppendLine("        <Point Id=\"18\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, 4.4, -1.6\" Curves=\"25, 26, 33\" />");
        sb.AppendLine("        <Point Id=\"19\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 5.8, -1.6\" Curves=\"26, 27, 35\" />");
        sb.AppendLine("        <Point Id=\"20\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 5.6, -1.6\" Curves=\"27, 28, 36\" />");
        sb.AppendLine("        <Point Id=\"21\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, 4.2, -0.6\" Curves=\"29, 32, 34\" />");
        sb.AppendLine("        <Point Id=\"22\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, 4.4, -0.6\" Curves=\"29, 30, 33\" />");
        sb.AppendLine("        <Point Id=\"23\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 5.8, -0.6\" Curves=\"30, 31, 35\" />");
        sb.AppendLine("        <Point Id=\"24\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 5.6, -0.6\" Curves=\"31, 32, 36\" />");
        // Points 25 to 32 are the fourth box, with its base at z = -2.4 and its top at z = -1.4.
        // The y offset from the first box is 3 × 2.8 = 8.4, so point 25 lies at y = -1.4 + 8.4 =
        // 7.
        sb.AppendLine("        <Point Id=\"25\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, 7, -2.4\" Curves=\"37, 40, 46\" />");
        sb.AppendLine("        <Point Id=\"26\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, 7.2, -2.4\" Curves=\"37, 38, 45\" />");
        sb.AppendLine("        <Point Id=\"27\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 8.6, -2.4\" Curves=\"38, 39, 47\" />");
        sb.AppendLine("        <Point Id=\"28\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 8.4, -2.4\" Curves=\"39, 40, 48\" />");
        sb.AppendLine("        <Point Id=\"29\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, 7, -1.4\" Curves=\"41, 44, 46\" />");
        sb.AppendLine("        <Point Id=\"30\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, 7.2, -1.4\" Curves=\"41, 42, 45\" />");
        sb.AppendLine("        <Point Id=\"31\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, 8.6, -1.4\" Curves=\"42, 43, 47\" />");
        sb.AppendLine("        <Point Id=\"32\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, 8.4, -1.4\" Curves=\"43, 44, 48\" />");
        sb.AppendLine("      </Points>");
        // Each LineSegment joins the point Ids in S and E and lists in Surfaces the two faces it
        // borders. Every box edge is shared by exactly two faces, so every entry carries two
        // surface Ids.
        sb.AppendLine("      <Curves>");
        // Segments 1 to 4 run from point 1 to 2, 2 to 3, 3 to 4 and 4 back to 1, closing the base
        // loop of the first box. Each of them borders surface 1 plus one side face from 3 to 6.
        sb.AppendLine(
            "        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
        // Segments 5 to 8 close the top loop through points 5 to 8 in the same order. Each borders
        // surface 2 plus the same side face as the base edge beneath it, e.g. segment 5 has
        // surfaces 2 and 3 where segment 1 has 1 and 3.
        sb.AppendLine(
            "        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
        // Segments 9 to 12 are the vertical edges, each joining a base point to the top point four
        // Ids above it (2 to 6, 1 to 5, 3 to 7, 4 to 8). Each borders the two side faces that meet
        // along it.
        sb.AppendLine(
            "        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
        sb.AppendLine(
            "        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
        // Segments 13 to 24 repeat the twelve-edge pattern for the second box, with point Ids
        // raised by 8 and surface Ids raised by 6. For example, segment 13 joins points 9 and 10
        // and borders surfaces 7 and 9, matching segment 1, which joins 1 and 2 and borders
        // surfaces 1 and 3.
        sb.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"7, 9\" />");
        sb.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"11\" Surfaces=\"7, 10\" />");
        sb.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"7, 11\" />");
        sb.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"9\" Surfaces=\"7, 12\" />");
        sb.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"8, 9\" />");
        sb.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"15\" Surfaces=\"8, 10\" />");
        sb.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"16\" Surfaces=\"8, 11\" />");
        sb.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"13\" Surfaces=\"8, 12\" />");
        sb.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"14\" Surfaces=\"9, 10\" />");
        sb.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"13\" Surfaces=\"9, 12\" />");
        sb.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"15\" Surfaces=\"10, 11\" />");
        sb.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"16\" Surfaces=\"11, 12\" />");
        // Segments 25 to 36 give the third box the same pattern, with point Ids offset by 16 and
        // surface Ids by 12. For example, segment 25 joins 17 and 18 and borders surfaces 13 and
        // 15.
        sb.AppendLine("        <LineSegment Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"17\" E=\"18\" Surfaces=\"13, 15\" />");
        sb.AppendLine("        <LineSegment Id=\"26\" Flag=\"1\" Layer=\"1\" S=\"18\" E=\"19\" Surfaces=\"13, 16\" />");
        sb.AppendLine("        <LineSegment Id=\"27\" Flag=\"1\" Layer=\"1\" S=\"19\" E=\"20\" Surfaces=\"13, 17\" />");
        sb.AppendLine("        <LineSegment Id=\"28\" Flag=\"1\" Layer=\"1\" S=\"20\" E=\"17\" Surfaces=\"13, 18\" />");
        sb.AppendLine("        <LineSegment Id=\"29\" Flag=\"1\" Layer=\"1\" S=\"21\" E=\"22\" Surfaces=\"14, 15\" />");
        sb.AppendLine("        <LineSegment Id=\"30\" Flag=\"1\" Layer=\"1\" S=\"22\" E=\"23\" Surfaces=\"14, 16\" />");
        sb.AppendLine("        <LineSegment Id=\"31\" Flag=\"1\" Layer=\"1\" S=\"23\" E=\"24\" Surfaces=\"14, 17\" />");
        sb.AppendLine("        <LineSegment Id=\"32\" Flag=\"1\" Layer=\"1\" S=\"24\" E=\"21\" Surfaces=\"14, 18\" />");
        sb.AppendLine("        <LineSegment Id=\"33\" Flag=\"1\" Layer=\"1\" S=\"18\" E=\"22\" Surfaces=\"15, 16\" />");
        sb.AppendLine("        <LineSegment Id=\"34\" Flag=\"1\" Layer=\"1\" S=\"17\" E=\"21\" Surfaces=\"15, 18\" />");
        sb.AppendLine("        <LineSegment Id=\"35\" Flag=\"1\" Layer=\"1\" S=\"19\" E=\"23\" Surfaces=\"16, 17\" />");
        sb.AppendLine("        <LineSegment Id=\"36\" Flag=\"1\" Layer=\"1\" S=\"20\" E=\"24\" Surfaces=\"17, 18\" />");
        // Segments 37 to 48 do the same for the fourth box, with offsets of 24 for points and 18
        // for surfaces. For example, segment 37 joins 25 and 26 and borders surfaces 19 and 21.
        sb.AppendLine("        <LineSegment Id=\"37\" Flag=\"1\" Layer=\"1\" S=\"25\" E=\"26\" Surfaces=\"19, 21\" />");
        sb.AppendLine("        <LineSegment Id=\"38\" Flag=\"1\" Layer=\"1\" S=\"26\" E=\"27\" Surfaces=\"19, 22\" />");
        sb.AppendLine("        <LineSegment Id=\"39\" Flag=\"1\" Layer=\"1\" S=\"27\" E=\"28\" Surfaces=\"19, 23\" />");
        sb.AppendLine("        <LineSegment Id=\"40\" Flag=\"1\" Layer=\"1\" S=\"28\" E=\"25\" Surfaces=\"19, 24\" />");
        sb.AppendLine("        <LineSegment Id=\"41\" Flag=\"1\" Layer=\"1\" S=\"29\" E=\"30\" Surfaces=\"20, 21\" />");
        sb.AppendLine("        <LineSegment Id=\"42\" Flag=\"1\" Layer=\"1\" S=\"30\" E=\"31\" Surfaces=\"20, 22\" />");
        sb.AppendLine("        <LineSegment Id=\"43\" Flag=\"1\" Layer=\"1\" S=\"31\" E=\"32\" Surfaces=\"20, 23\" />");
        sb.AppendLine("        <LineSegment Id=\"44\" Flag=\"1\" Layer=\"1\" S=\"32\" E=\"29\" Surfaces=\"20, 24\" />");
        sb.AppendLine("        <LineSegment Id=\"45\" Flag=\"1\" Layer=\"1\" S=\"26\" E=\"30\" Surfaces=\"21, 22\" />");
        sb.AppendLine("        <LineSegment Id=\"46\" Flag=\"1\" Layer=\"1\" S=\"25\" E=\"29\" Surfaces=\"21, 24\" />");
        sb.AppendLine("        <LineSegment Id=\"47\" Flag=\"1\" Layer=\"1\" S=\"27\" E=\"31\" Surfaces=\"22, 23\" />");
        sb.AppendLine("        <LineSegment Id=\"48\" Flag=\"1\" Layer=\"1\" S=\"28\" E=\"32\" Surfaces=\"23, 24\" />");
        sb.AppendLine("      </Curves>");
        // Each PolygonalSurface lists its boundary loop in OuterBoundaryEdges, in order around the
        // face, and the solid that owns it in Solids. In this document each surface belongs to
        // exactly one solid.
        sb.AppendLine("      <Surfaces>");
        // Surface 1 is the base face of the first box, bounded by segments 1 to 4. Surface 2 is
        // its top face, bounded by segments 5 to 8.
        sb.AppendLine(
            "        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
        // Surfaces 3 to 6 are the side faces. Surface 3, for example, walks segment 1 (points 1 to
        // 2), 9 (2 to 6), 5 (6 to 5) and 10 (5 back to 1), a closed loop; that is why each of
        // those four segments names surface 3.
        sb.AppendLine(
            "        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 9, 5, 10\" Solids=\"1\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 9\" Solids=\"1\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"1\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 10, 8, 12\" Solids=\"1\" />");
        // Surfaces 7 to 12 belong to solid 2, 13 to 18 to solid 3 and 19 to 24 to solid 4. Each
        // group follows the base, top, four-sides order used for solid 1, with segment Ids offset
        // by 12 per box; surface 9's edges 13, 21, 17, 22 are surface 3's edges 1, 9, 5, 10 plus
        // 12.
        sb.AppendLine(
            "        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 14, 15, 16\" Solids=\"2\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"17, 18, 19, 20\" Solids=\"2\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 21, 17, 22\" Solids=\"2\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"14, 23, 18, 21\" Solids=\"2\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"15, 24, 19, 23\" Solids=\"2\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"16, 22, 20, 24\" Solids=\"2\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"13\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"25, 26, 27, 28\" Solids=\"3\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"14\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"29, 30, 31, 32\" Solids=\"3\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"15\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"25, 33, 29, 34\" Solids=\"3\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"16\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"26, 35, 30, 33\" Solids=\"3\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"17\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"27, 36, 31, 35\" Solids=\"3\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"18\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"28, 34, 32, 36\" Solids=\"3\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"19\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"37, 38, 39, 40\" Solids=\"4\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"20\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"41, 42, 43, 44\" Solids=\"4\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"21\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"37, 45, 41, 46\" Solids=\"4\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"22\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"38, 47, 42, 45\" Solids=\"4\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"23\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"39, 48, 43, 47\" Solids=\"4\" />");
        sb.AppendLine(
            "        <PolygonalSurface Id=\"24\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"40, 46, 44, 48\" Solids=\"4\" />");
        sb.AppendLine("      </Surfaces>");
        // Each ExtrudedSolid names its six faces in OuterSurfaces and the first face of its group
        // as BaseSurface. Its ExtrusionVector of 0, 0, 1 lifts that base by the one-unit height
        // separating each box's base and top points.
        sb.AppendLine("      <Solids>");
        // ElementType=1 on all four solids points at the WallType below, whose Solids attribute
        // lists the same four Ids back. The test checks both directions of this link.
        sb.AppendLine(
            "        <ExtrudedSolid Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" BaseSurface=\"1\" ExtrusionVector=\"0, 0, 1\" />");
        sb.AppendLine(
            "        <ExtrudedSolid Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"7, 8, 9, 10, 11, 12\" BaseSurface=\"7\" ExtrusionVector=\"0, 0, 1\" />");
        sb.AppendLine(
            "        <ExtrudedSolid Id=\"3\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"13, 14, 15, 16, 17, 18\" BaseSurface=\"13\" ExtrusionVector=\"0, 0, 1\" />");
        sb.AppendLine(
            "        <ExtrudedSolid Id=\"4\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"19, 20, 21, 22, 23, 24\" BaseSurface=\"19\" ExtrusionVector=\"0, 0, 1\" />");
        sb.AppendLine("      </Solids>");
        sb.AppendLine("    </Geometry>");
        sb.AppendLine("    <ElementTypes>");
        // This is the single element type. Its attribute values line up with the assertions
        // further down: Solids 1 to 4, Material 2, the True/False flags, GammaRef and GammaCoef of
        // 0, InitialStrain and InitialStress Default, SubtypeInt 9 and TargetGmType Solid.
        // Material 2 is the ElasticMaterial, not the ConcreteMaterial with Id 1. The element is
        // written as an open tag because it contains a child element.
        sb.AppendLine("      <WallType Id=\"1\" Name=\"MyWalls\" Flag=\"1\" AutomaticName=\"False\" Description=\"Polygonal solids\" Color=\"#FF0000FF\" Solids=\"1, 2, 3, 4\" Material=\"2\" Linearity=\"Seminonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"False\" FEMeshQuadratic=\"True\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"9\" TargetGmType=\"Solid\" >");
        // The empty Geometry3D child is what the test expects to read back as
        // ElementGeometryType.Geometry3D.
        sb.AppendLine("        <Geometry3D />");
        sb.AppendLine("      </WallType>");
        sb.AppendLine("    </ElementTypes>");
        // Two materials follow, with Ids 1 and 2. The element type refers only to Id 2.
        sb.AppendLine("    <Materials>");
        // The concrete material nests a Generator and SubGenerators ahead of its parameter list.
        // Each GeneratorParameter further down names one SubGenerator by Name and by
        // GeneratorSubName, matching the Name and SubName given in the SubGenerator elements (GFf
        // and ConcreteTempDep).
        sb.AppendLine(
            "      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\">");
        sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
        sb.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
        sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
        sb.AppendLine("        </Generator>");
        sb.AppendLine("        <SubGenerators>");
        sb.AppendLine(
            "          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
        sb.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
        sb.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
        sb.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
        sb.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
        sb.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
        sb.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
        sb.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
        sb.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
        sb.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
        sb.AppendLine("          </SubGenerator>");
        sb.AppendLine(
            "          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
        sb.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
        sb.AppendLine("          </SubGenerator>");
        sb.AppendLine("        </SubGenerators>");
        sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
        sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
        sb.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
        sb.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
        sb.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
        sb.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
        sb.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
        sb.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
        sb.AppendLine(
            "        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
        sb.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
        sb.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
        sb.AppendLine(
            "        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
        sb.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
        sb.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
        sb.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
        sb.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
        sb.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
        sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
        sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
        sb.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
        sb.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
        sb.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
        sb.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
        sb.AppendLine(
            "        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
        sb.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
        sb.AppendLine("      </ConcreteMaterial>");
        // ElementTypes=1 is the back reference from this material to the wall type. The test
        // checks it alongside bewt.Material.
        sb.AppendLine(
            "      <ElasticMaterial Id=\"2\" Name=\"Elastic\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
        sb.AppendLine("        <Generator Name=\"Main\" Prototype=\"Elastic\" IsModified=\"False\">");
        sb.AppendLine("          <EnumParameter Name=\"Material\" Value=\"Concrete\" />");
        sb.AppendLine("        </Generator>");
        sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"30\" Unit=\"GPa\" />");
        sb.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
        sb.AppendLine("        <RealParameter Name=\"Compresion_Strength-FC\" Value=\"-30\" Unit=\"MPa\" />");
        sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
        sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
        sb.AppendLine("        <BoolParameter Name=\"Activate_Particular_Damping\" Value=\"False\" />");
        sb.AppendLine("        <RealParameter Name=\"Damping_Mass_Coefficient\" Value=\"0.8\" />");
        sb.AppendLine("        <RealParameter Name=\"Damping_Stiffness_Coefficient\" Value=\"0.8\" />");
        sb.AppendLine("      </ElasticMaterial>");
        sb.AppendLine("    </Materials>");
        sb.AppendLine("    <LoadCases>");
        // Three load cases follow, Ids 1 to 3, differing in Name, LoadType, LoadCategory and
        // Color.
        sb.AppendLine(
            "      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
        sb.AppendLine(
            "      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
        sb.AppendLine(
            "      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
        sb.AppendLine("    </LoadCases>");
        sb.AppendLine("    <SolutionParameters>");
        // Two AmParameters sets follow. Their General, ArcLength, LineSearch,
        // ConditionalBreakCriteria and Others children are identical except for the General
        // SolutionMethod, which is NewtonRaphson here and ArcLength in set 2.
        sb.AppendLine(
            "      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
        sb.AppendLine(
            "        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
        sb.AppendLine(
            "        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
        sb.AppendLine(
            "        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
        sb.AppendLine(
            "        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
        sb.AppendLine(
            "        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
        sb.AppendLine("      </AmParameters>");
        sb.AppendLine(
            "      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
        sb.AppendLine(
            "        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
        sb.AppendLine(
            "        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
        sb.AppendLine(
            "        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
        sb.AppendLine(
            "        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
        sb.AppendLine(
            "        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
        sb.AppendLine("      </AmParameters>");
        sb.AppendLine("    </SolutionParameters>");
        sb.AppendLine("    <Layers>");
        // The one layer lists every entity Id: 32 points, 48 curves, 24 surfaces and 4 solids.
        // This matches the Layer=1 attribute each geometry element carries, so geometry added
        // above needs its Id added here too, or the two sides disagree.
        sb.AppendLine(
            "      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24\" Solids=\"1, 2, 3, 4\" />");
        sb.AppendLine("    </Layers>");
        sb.AppendLine("  </Data>");

        #endregion

        // ProjectSettings.Instance is process-wide state. The analysis type is fixed here, before
        // the XML is read, rather than left at whatever value the settings already hold.
        ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

        // The assertions below read DataCenter.Instance, not a returned value. This call is
        // therefore what has to fill that shared model from the builder's text.
        DeserializeHelper.DeserializeSerializeDeserialize(sb);
        // This runs on the model just loaded, before any element-type property is compared.
        DeserializeHelper.CheckGeometryValidity();

        #region ElementTypes

        // WallType elements are expected to land in BEWallTypes. The count of 1 also guards the
        // [0] index used on the next statement.
        var bewtCount = DataCenter.Instance.ElementTypes.BEWallTypes.Count;
        Assert.AreEqual(bewtCount, 1);

        var bewt = DataCenter.Instance.ElementTypes.BEWallTypes[0];

        // Scalar attributes are compared first: Id 1, Name, AutomaticName read from the text
        // False, and Description. The XML has no attribute named IsVisible, so the expected true
        // is what the load produces for this element.
        Assert.AreEqual(bewt.Id, 1);
        Assert.AreEqual(bewt.Name, "MyWalls");
        Assert.AreEqual(bewt.IsVisible, true);
        Assert.AreEqual(bewt.AutomaticName, false);
        Assert.AreEqual(bewt.Description, "Polygonal solids");

        // The expected colour comes from ParserHelper.TryParse applied to the same literal as the
        // XML Color attribute. The comparison therefore checks that deserialization arrives at the
        // same Color value as that parser, rather than fixing channel values in the test.
        Color myColor = default;
        ParserHelper.TryParse("#FF0000FF", out myColor, MessageDisplayType.MLCenter, true);
        Assert.AreEqual(bewt.Color, myColor);

        // The XML value "Solid" is expected to come back as GmObjectType.Solid.
        Assert.AreEqual(bewt.TargetGmType, GmObjectType.Solid);

        // Count and Contains come from System.Linq on the Solids sequence. The GmSolids indexer is
        // used with the solid Ids 1 to 4 from the XML, and each of those solids must be present in
        // the wall type.
        Assert.AreEqual(bewt.Solids.Count(), 4);
        Assert.IsTrue(bewt.Solids.Contains(DataCenter.Instance.GmSolids[1]));
        Assert.IsTrue(bewt.Solids.Contains(DataCenter.Instance.GmSolids[2]));
        Assert.IsTrue(bewt.Solids.Contains(DataCenter.Instance.GmSolids[3]));
        Assert.IsTrue(bewt.Solids.Contains(DataCenter.Instance.GmSolids[4]));
        // This is the reverse link: each solid's ElementType must be the same wall type object,
        // matching the ElementType attribute on each ExtrudedSolid.
        Assert.AreEqual(DataCenter.Instance.GmSolids[1].ElementType, bewt);
        Assert.AreEqual(DataCenter.Instance.GmSolids[2].ElementType, bewt);
        Assert.AreEqual(DataCenter.Instance.GmSolids[3].ElementType, bewt);
        Assert.AreEqual(DataCenter.Instance.GmSolids[4].ElementType, bewt);

        // Materials[2] is the ElasticMaterial. The second assertion checks that the material's own
        // ElementTypes collection holds the wall type, matching its ElementTypes=1 attribute.
        Assert.AreEqual(bewt.Material, DataCenter.Instance.Materials[2]);
        Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(bewt));

        // String attribute values are expected to come back as enum members: Seminonlinear as
        // GeometricalLinearity.Seminonlinear here, and Default as InitialState.Default further
        // down.
        Assert.AreEqual(bewt.Linearity, GeometricalLinearity.Seminonlinear);

        // IgnoreNegativeJacobian, IgnoreElementTypeException, FEMeshStructured, FEMeshQuadratic
        // and PrepareCalculation are read from True/False text. The XML mixes the values (True,
        // True, False, True, False), so reading every flag as the same value would fail at least
        // one of these checks.
        Assert.AreEqual(bewt.IgnoreNegativeJacobian, true);

        Assert.AreEqual(bewt.IgnoreElementTypeException, true);

        Assert.AreEqual(bewt.FEMeshStructured, false);

        Assert.AreEqual(bewt.FEMeshQuadratic, true);

        // GammaRef and GammaCoef are compared as doubles, with the 0d literal matching the text 0
        // in the XML.
        Assert.AreEqual(bewt.GammaRef, 0d);

        Assert.AreEqual(bewt.GammaCoef, 0d);

        Assert.AreEqual(bewt.PrepareCalculation, false);

        Assert.AreEqual(bewt.InitialStrain, InitialState.Default);
        Assert.AreEqual(bewt.InitialStress, InitialState.Default);
        // SubtypeInt is compared as an integer against the text 9 from the WallType element.
        Assert.AreEqual(bewt.SubtypeInt, 9);
        Assert.AreEqual(bewt.Geometry.GeometryType, ElementGeometryType.Geometry3D);


        #endregion
    }
}
