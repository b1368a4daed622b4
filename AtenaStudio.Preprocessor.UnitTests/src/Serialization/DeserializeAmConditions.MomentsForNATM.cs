/*
 * Builds an in-memory XML project with one faceted solid, a moment-for-NATM boundary condition on
 * its bottom surface, two linked load cases and one layer. It passes that XML to the
 * deserialization helper and checks that the three activation flags reach the resulting condition
 * object. The XML is built line by line in a StringBuilder and travels as text into
 * DeserializeHelper. The asserts read their data from DataCenter.Instance, not from any return
 * value. The test depends on shared singletons: ProjectSettings.Instance is set before
 * deserialization and DataCenter.Instance is read afterwards, so the order of those calls matters.
 */
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// This method belongs to the partial DeserializeAmConditions class. MSTest finds it
        /// through the TestMethod attribute and runs it with no arguments, so every input is built
        /// inside the method.
        /// </summary>
        [TestMethod]
        public void DeserializeAmMomentsForNATM()
        {
            // Each AppendLine adds one XML line plus a newline. The text is only parsed once the
            // builder is handed to the helper, so a malformed line shows up as a failure there,
            // not here.
            StringBuilder xmlString = new StringBuilder();
            xmlString.AppendLine("<Data>");
            xmlString.AppendLine("    <Geometry>");
            // Each point stores its coordinates as a comma-separated XYZ triple and a Curves list
            // naming the three line segments that touch it. For example, point 1 at (0,0,0) lists
            // curves 1, 10 and 19, and those are exactly the segments whose S or E is 1.
            xmlString.AppendLine("      <Points>");
            // Points 1 to 10 all have z = 0 and are the corners of surface 1, the face the
            // condition is attached to.
            xmlString.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 10, 19\" />");
            xmlString.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 0\" Curves=\"1, 2, 20\" />");
            xmlString.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 2, 0\" Curves=\"2, 3, 38\" />");
            xmlString.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 2, 0\" Curves=\"3, 4, 39\" />");
            xmlString.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 0, 0\" Curves=\"4, 5, 18\" />");
            xmlString.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 0, 0\" Curves=\"5, 6, 21\" />");
            xmlString.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 3, 0\" Curves=\"6, 7, 24\" />");
            xmlString.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 3, 0\" Curves=\"7, 8, 35\" />");
            xmlString.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 2, 0\" Curves=\"8, 9, 36\" />");
            xmlString.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 0\" Curves=\"9, 10, 37\" />");
            // Points 11 to 14 sit at z = 3 and form the four-sided surface 2; the remaining points
            // lie at z = 1 or z = 2.
            xmlString.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 3\" Curves=\"11, 14, 16\" />");
            xmlString.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 0, 3\" Curves=\"11, 12, 21\" />");
            xmlString.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 1, 3\" Curves=\"12, 13, 22\" />");
            xmlString.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 3\" Curves=\"13, 14, 40\" />");
            xmlString.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 1\" Curves=\"15, 19, 28\" />");
            xmlString.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 1\" Curves=\"15, 16, 34\" />");
            xmlString.AppendLine("        <Point Id=\"17\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 2\" Curves=\"17, 20, 44\" />");
            xmlString.AppendLine("        <Point Id=\"18\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 0, 2\" Curves=\"17, 18, 45\" />");
            xmlString.AppendLine("        <Point Id=\"19\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 1, 1\" Curves=\"22, 23, 33\" />");
            xmlString.AppendLine("        <Point Id=\"20\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 3, 1\" Curves=\"23, 24, 25\" />");
            xmlString.AppendLine("        <Point Id=\"21\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 3, 1\" Curves=\"25, 26, 35\" />");
            xmlString.AppendLine("        <Point Id=\"22\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 1\" Curves=\"29, 34, 40\" />");
            xmlString.AppendLine("        <Point Id=\"23\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 1, 1\" Curves=\"29, 30, 43\" />");
            xmlString.AppendLine("        <Point Id=\"24\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 2, 1\" Curves=\"30, 31, 38\" />");
            xmlString.AppendLine("        <Point Id=\"25\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 2, 1\" Curves=\"31, 32, 39\" />");
            xmlString.AppendLine("        <Point Id=\"26\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 1, 1\" Curves=\"32, 33, 41\" />");
            xmlString.AppendLine("        <Point Id=\"27\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 1\" Curves=\"27, 28, 37\" />");
            xmlString.AppendLine("        <Point Id=\"28\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 1, 2\" Curves=\"41, 42, 45\" />");
            xmlString.AppendLine("        <Point Id=\"29\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 1, 2\" Curves=\"42, 43, 44\" />");
            xmlString.AppendLine("        <Point Id=\"30\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 2, 1\" Curves=\"26, 27, 36\" />");
            xmlString.AppendLine("      </Points>");
            xmlString.AppendLine("      <Curves>");
            // Each LineSegment joins start point S to end point E and names the two surfaces it
            // borders. Segment 1 runs from point 1 (0,0,0) to point 2 (2,0,0) and is shared by
            // surfaces 1 and 3, and both of those surfaces list edge 1 in their boundaries.
            xmlString.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
            xmlString.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 14\" />");
            xmlString.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 10\" />");
            xmlString.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1, 15\" />");
            xmlString.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1, 3\" />");
            xmlString.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"1, 4\" />");
            xmlString.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"1, 6\" />");
            xmlString.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"9\" Surfaces=\"1, 7\" />");
            xmlString.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"1, 8\" />");
            // Segment 10 runs from point 10 back to point 1, closing the ten-edge loop
            // 1-2-3-4-5-6-7-8-9-10-1 that bounds surface 1 in the z = 0 plane.
            xmlString.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"1\" Surfaces=\"1, 9\" />");
            xmlString.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"2, 3\" />");
            xmlString.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"13\" Surfaces=\"2, 4\" />");
            xmlString.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"2, 12\" />");
            xmlString.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"11\" Surfaces=\"2, 11\" />");
            xmlString.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"16\" Surfaces=\"3, 5\" />");
            xmlString.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"11\" Surfaces=\"3, 11\" />");
            xmlString.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"17\" E=\"18\" Surfaces=\"3, 13\" />");
            xmlString.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"18\" E=\"5\" Surfaces=\"3, 15\" />");
            // From here the segments include links that climb out of the z = 0 plane, such as
            // segment 19 from point 1 to point 15 at (0,0,1).
            xmlString.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"15\" Surfaces=\"3, 9\" />");
            xmlString.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"17\" Surfaces=\"3, 14\" />");
            xmlString.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"12\" Surfaces=\"3, 4\" />");
            xmlString.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"19\" E=\"13\" Surfaces=\"4, 12\" />");
            xmlString.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"19\" E=\"20\" Surfaces=\"4, 5\" />");
            xmlString.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"20\" Surfaces=\"4, 6\" />");
            xmlString.AppendLine("        <LineSegment Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"20\" E=\"21\" Surfaces=\"5, 6\" />");
            xmlString.AppendLine("        <LineSegment Id=\"26\" Flag=\"1\" Layer=\"1\" S=\"21\" E=\"30\" Surfaces=\"5, 7\" />");
            xmlString.AppendLine("        <LineSegment Id=\"27\" Flag=\"1\" Layer=\"1\" S=\"30\" E=\"27\" Surfaces=\"5, 8\" />");
            xmlString.AppendLine("        <LineSegment Id=\"28\" Flag=\"1\" Layer=\"1\" S=\"27\" E=\"15\" Surfaces=\"5, 9\" />");
            xmlString.AppendLine("        <LineSegment Id=\"29\" Flag=\"1\" Layer=\"1\" S=\"22\" E=\"23\" Surfaces=\"5, 12\" />");
            xmlString.AppendLine("        <LineSegment Id=\"30\" Flag=\"1\" Layer=\"1\" S=\"23\" E=\"24\" Surfaces=\"5, 14\" />");
            xmlString.AppendLine("        <LineSegment Id=\"31\" Flag=\"1\" Layer=\"1\" S=\"24\" E=\"25\" Surfaces=\"5, 10\" />");
            xmlString.AppendLine("        <LineSegment Id=\"32\" Flag=\"1\" Layer=\"1\" S=\"25\" E=\"26\" Surfaces=\"5, 15\" />");
            xmlString.AppendLine("        <LineSegment Id=\"33\" Flag=\"1\" Layer=\"1\" S=\"26\" E=\"19\" Surfaces=\"5, 12\" />");
            xmlString.AppendLine("        <LineSegment Id=\"34\" Flag=\"1\" Layer=\"1\" S=\"22\" E=\"16\" Surfaces=\"5, 11\" />");
            xmlString.AppendLine("        <LineSegment Id=\"35\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"21\" Surfaces=\"6, 7\" />");
            xmlString.AppendLine("        <LineSegment Id=\"36\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"30\" Surfaces=\"7, 8\" />");
            xmlString.AppendLine("        <LineSegment Id=\"37\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"27\" Surfaces=\"8, 9\" />");
            xmlString.AppendLine("        <LineSegment Id=\"38\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"24\" Surfaces=\"10, 14\" />");
            xmlString.AppendLine("        <LineSegment Id=\"39\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"25\" Surfaces=\"10, 15\" />");
            xmlString.AppendLine("        <LineSegment Id=\"40\" Flag=\"1\" Layer=\"1\" S=\"22\" E=\"14\" Surfaces=\"11, 12\" />");
            xmlString.AppendLine("        <LineSegment Id=\"41\" Flag=\"1\" Layer=\"1\" S=\"26\" E=\"28\" Surfaces=\"12, 15\" />");
            xmlString.AppendLine("        <LineSegment Id=\"42\" Flag=\"1\" Layer=\"1\" S=\"28\" E=\"29\" Surfaces=\"12, 13\" />");
            xmlString.AppendLine("        <LineSegment Id=\"43\" Flag=\"1\" Layer=\"1\" S=\"23\" E=\"29\" Surfaces=\"12, 14\" />");
            xmlString.AppendLine("        <LineSegment Id=\"44\" Flag=\"1\" Layer=\"1\" S=\"17\" E=\"29\" Surfaces=\"13, 14\" />");
            xmlString.AppendLine("        <LineSegment Id=\"45\" Flag=\"1\" Layer=\"1\" S=\"18\" E=\"28\" Surfaces=\"13, 15\" />");
            xmlString.AppendLine("      </Curves>");
            xmlString.AppendLine("      <Surfaces>");
            // Surface 1 is the only surface with a Conditions attribute. Its value 1 points at the
            // AmMomentsForNATM with Id 1, whose GeometryIds in turn name surface 1, so the link is
            // written in both directions.
            xmlString.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"11, 12, 13, 14\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 20, 17, 18, 5, 21, 11, 16, 15, 19\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"6, 24, 23, 22, 12, 21\" Solids=\"1\" />");
            // Surface 5 has twelve edges; following their endpoints gives the single loop
            // 19-20-21-30-27-15-16-22-23-24-25-26-19, all at z = 1.
            xmlString.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"23, 25, 26, 27, 28, 15, 34, 29, 30, 31, 32, 33\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 35, 25, 24\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"8, 36, 26, 35\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"9, 37, 27, 36\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"10, 19, 28, 37\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 39, 31, 38\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"34, 16, 14, 40\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"33, 22, 13, 40, 29, 43, 42, 41\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"13\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"17, 45, 42, 44\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"14\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 38, 30, 43, 44, 20\" Solids=\"1\" />");
            xmlString.AppendLine("        <PolygonalSurface Id=\"15\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 18, 45, 41, 32, 39\" Solids=\"1\" />");
            xmlString.AppendLine("      </Surfaces>");
            xmlString.AppendLine("      <Solids>");
            // The single FacetedBrep lists all fifteen surfaces as its outer surfaces, matching
            // the Solids="1" back-reference on every surface.
            xmlString.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15\" />");
            xmlString.AppendLine("      </Solids>");
            xmlString.AppendLine("    </Geometry>");
            xmlString.AppendLine("    <BoundaryConditions>");
            // SubjectType Surface with GeometryIds 1 matches surface 1 above, and LoadCase 1 ties
            // the condition to the first load case. ActivateX, ActivateY and ActivateZ are the
            // three attributes whose values the asserts check after deserialization.
            xmlString.AppendLine("      <AmMomentsForNATM Id=\"1\" Name=\"Moments for NATM\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Surface\" GeometryIds=\"1\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
            xmlString.AppendLine("    </BoundaryConditions>");
            xmlString.AppendLine("    <LoadCases>");
            // Load case 1 lists condition 1 in Conditions, mirroring the condition's LoadCase
            // attribute. Its ConnectedLoadCase refers to load case 2, the next entry.
            xmlString.AppendLine("      <AmLoadCase Id=\"1\" Name=\"NATM support\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"NATMSupport\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" ConnectedLoadCase=\"2\" />");
            // Load case 2 has no Conditions and no ConnectedLoadCase, so in this data it is only
            // the target of the link from load case 1.
            xmlString.AppendLine("      <AmLoadCase Id=\"2\" Name=\"NATM support forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"NATMSupportForces\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF808080\" />");
            xmlString.AppendLine("    </LoadCases>");
            xmlString.AppendLine("    <Layers>");
            // The layer's Points, Curves, Surfaces and Solids lists name every Id defined above
            // (30 points, 45 curves, 15 surfaces, one solid), matching the Layer="1" attribute
            // that each entity carries.
            xmlString.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15\" Solids=\"1\" Color=\"#FF808080\" />");
            xmlString.AppendLine("    </Layers>");
            xmlString.AppendLine("  </Data>");

            // The analysis type is stored on the shared ProjectSettings instance and is set before
            // the helper runs, so any code there that reads this setting sees Static. Because it
            // lives on a shared instance, the value stays in place after this test unless
            // something resets it.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;
            // The helper receives the StringBuilder itself rather than a string. Everything
            // checked below comes from what it leaves in DataCenter.Instance, so a failure to load
            // any part of the XML shows up either here or at the asserts.
            DeserializeHelper.DeserializeSerializeDeserialize(xmlString);
            // This check runs after deserialization, so it sees the loaded points, curves,
            // surfaces and solid. It takes no arguments, so it works on the same shared data.
            DeserializeHelper.CheckGeometryValidity();
            // The collection is read from the DataCenter instance, the same store the helper is
            // expected to have filled.
            PreprocessorCollection<AmCondition> amConditions = DataCenter.Instance.AmConditions;
            // Indexes the collection with 1, matching the Id of the only condition in the XML. If
            // that entry is some other AmCondition type, the as cast gives null, and the next line
            // then fails with a NullReferenceException instead of an assertion message.
            AmMomentsForNATM amMomentsForNATM = amConditions[1] as AmMomentsForNATM;
            // The XML attributes are named ActivateX, ActivateY and ActivateZ, while the
            // properties are ActivateMomentX, ActivateMomentY and ActivateMomentZ. These asserts
            // confirm the mapping between the two names for each axis.
            Assert.AreEqual(amMomentsForNATM.ActivateMomentX, true);
            Assert.AreEqual(amMomentsForNATM.ActivateMomentY, true);
            // Z is checked last. All three flags are True in the input, so each assert expects
            // true.
            Assert.AreEqual(amMomentsForNATM.ActivateMomentZ, true);
        }
    }
}
