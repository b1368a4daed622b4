/*
 * Builds an in-memory XML project holding one faceted solid with twelve polygonal surfaces, one
 * surface-based humidity flux boundary condition, two load cases and two functions, then hands it
 * to the deserialize-serialize-deserialize helper. The analysis type on the ProjectSettings
 * singleton is set first, so the data is read under the transport analysis type. After a geometry
 * check, the test reads the condition back from the DataCenter singleton by id. It checks the
 * unit, the converted flux value and the function activation. It also checks the link to function
 * 2 in both directions, including the function's list of parent conditions.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Every id in the XML below is cross-referenced by other elements, so changing one id
        /// means updating each Curves, Surfaces, Solids, Conditions, GeometryIds, Function and
        /// Layer list that mentions it.
        /// </summary>
        [TestMethod]
        public void DeserializeAmNeumannHumidity()
        {
            StringBuilder sb = new StringBuilder();
            // The closing tag is written with different indentation; whitespace between elements
            // does not matter to the XML parser, only the matching element name does.
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Each Point gives its XYZ coordinates and the ids of the curves meeting there; for
            // example, point 1 at (1, 0, 0) lists curve 1 (starts here), curve 6 (ends here) and
            // curve 21 (runs up to point 11).
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 0\" Curves=\"1, 6, 21\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 0, 0\" Curves=\"1, 2, 24\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 1, 0\" Curves=\"2, 3, 25\" />");
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 2, 0\" Curves=\"3, 4, 26\" />");
            sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 2, 0\" Curves=\"4, 5, 29\" />");
            sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 0\" Curves=\"5, 6, 30\" />");
            // Points 7 to 10 sit at z = 1 and form the rectangle x 2..3, y 0..2, the floor of a
            // notch (surface 2) that is cut down into the top of the solid.
            sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 1\" Curves=\"7, 10, 22\" />");
            sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"3, 0, 1\" Curves=\"7, 8, 23\" />");
            sb.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"3, 2, 1\" Curves=\"8, 9, 27\" />");
            sb.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 2, 1\" Curves=\"9, 10, 28\" />");
            // Points 11 to 20 lie on the top plane z = 2; the notch splits this plane into the two
            // pentagons of surfaces 3 and 4.
            sb.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 2\" Curves=\"11, 20, 21\" />");
            sb.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 2\" Curves=\"11, 12, 22\" />");
            sb.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"3, 0, 2\" Curves=\"13, 17, 23\" />");
            sb.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 0, 2\" Curves=\"13, 14, 24\" />");
            sb.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"5, 1, 2\" Curves=\"14, 15, 25\" />");
            sb.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 2, 2\" Curves=\"15, 16, 26\" />");
            sb.AppendLine("        <Point Id=\"17\" Flag=\"1\" Layer=\"1\" XYZ=\"3, 2, 2\" Curves=\"16, 17, 27\" />");
            sb.AppendLine("        <Point Id=\"18\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 2, 2\" Curves=\"12, 18, 28\" />");
            sb.AppendLine("        <Point Id=\"19\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 2, 2\" Curves=\"18, 19, 29\" />");
            sb.AppendLine("        <Point Id=\"20\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 2\" Curves=\"19, 20, 30\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // Each LineSegment joins start point S to end point E and lists the two surfaces it
            // bounds; every edge here names exactly two surfaces, as a closed solid requires.
            sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 7\" />");
            sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1, 9\" />");
            sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"1\" Surfaces=\"1, 10\" />");
            sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"9\" Surfaces=\"2, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"2, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"7\" Surfaces=\"2, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"3, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"18\" Surfaces=\"3, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"4, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"15\" Surfaces=\"4, 7\" />");
            sb.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"16\" Surfaces=\"4, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"17\" Surfaces=\"4, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"17\" E=\"13\" Surfaces=\"4, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"18\" E=\"19\" Surfaces=\"3, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"19\" E=\"20\" Surfaces=\"3, 9\" />");
            sb.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"20\" E=\"11\" Surfaces=\"3, 10\" />");
            // Curves 21 to 30 are the edges that join one z level to the next, e.g. curve 22 rises
            // from point 7 at z = 1 to point 12 at z = 2.
            sb.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"11\" Surfaces=\"5, 10\" />");
            sb.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"12\" Surfaces=\"5, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"13\" Surfaces=\"5, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"14\" Surfaces=\"5, 7\" />");
            sb.AppendLine("        <LineSegment Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"15\" Surfaces=\"7, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"26\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"16\" Surfaces=\"6, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"27\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"17\" Surfaces=\"6, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"28\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"18\" Surfaces=\"6, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"29\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"19\" Surfaces=\"6, 9\" />");
            sb.AppendLine("        <LineSegment Id=\"30\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"20\" Surfaces=\"9, 10\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("      <Surfaces>");
            // Surface 1 is the bottom hexagon at z = 0 and is the only surface with
            // Conditions="2", which matches GeometryIds="1" on the humidity condition; its edges 1
            // to 6 run in loop order through points 1 to 6.
            sb.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 8, 9, 10\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"11, 12, 18, 19, 20\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 14, 15, 16, 17\" Solids=\"1\" />");
            // The y = 0 side face follows the notch profile, with its edges chained end to end: 1
            // (1→2), 24 (2→14), 13 (14→13), 23 (13→8), 7 (8→7), 22 (7→12), 11 (12→11), 21 (11→1).
            sb.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 24, 13, 23, 7, 22, 11, 21\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 29, 18, 28, 9, 27, 16, 26\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 25, 14, 24\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 26, 15, 25\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 30, 19, 29\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"6, 21, 20, 30\" Solids=\"1\" />");
            // Surfaces 11 and 12 are the notch walls in the planes x = 3 and x = 2, each joining
            // the z = 1 floor to the z = 2 top.
            sb.AppendLine("        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"8, 27, 17, 23\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"10, 22, 12, 28\" Solids=\"1\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("      <Solids>");
            // The single solid lists all twelve surfaces, and each surface's Solids="1" points
            // back to it.
            sb.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" />");
            sb.AppendLine("      </Solids>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <BoundaryConditions>");
            // Id 2 ties this condition to Conditions="2" on surface 1 and on load case 1, and
            // Function="2" selects the second AmFunction; the flux is stated in the unit given by
            // Unit, which the assertions expect to be converted to default units.
            sb.AppendLine("      <AmNeumannHumidity Id=\"2\" Name=\"Moisture flux\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Surface\" GeometryIds=\"1\" HumidityFlux=\"0.000121\" Unit=\"ton/sec/m^2\" ActivateFunction=\"True\" Function=\"2\" />");
            sb.AppendLine("    </BoundaryConditions>");
            sb.AppendLine("    <LoadCases>");
            // Load case 1 lists condition 2; load case 2 lists no conditions.
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Humidity\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Humidity\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF808080\" Conditions=\"2\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFFF00\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <Functions>");
            // Function 1 is not referenced by the condition; only function 2 is. Both define the
            // points (0, 0) and (1, 1), with the values in each series separated by semicolons.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Humidity\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Function_for_Moisture_Flux\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            // The single layer lists every point, curve, surface and solid id, each of which
            // carries Layer="1".
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Solids=\"1\" Color=\"#FF808080\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // This is set on the shared settings instance before the helper runs, so the condition
            // elements are read while the transport analysis type is in effect.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
            // The helper receives the builder itself rather than a string; the assertions below
            // read DataCenter.Instance, so they see whatever state the helper leaves there.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // Geometry validity is checked after the round trip and before any condition is
            // inspected.
            DeserializeHelper.CheckGeometryValidity();

            // ispitivanje deserijalizacije
            var amNeumannHumidity = DataCenter.Instance.AmConditions[2] as AmNeumannHumidity;
            // Lookup is by condition id 2; the as cast yields null if that entry is another
            // condition type, and the next member access would then throw NullReferenceException
            // rather than fail an assertion.
            Assert.AreEqual(amNeumannHumidity.HumidityFluxUnit, "ton/sec/m^2");
            // The expected value comes from the same converter applied to the stored unit and the
            // raw 0.000121, so the test checks that the flux was stored converted from ton/sec/m^2
            // rather than checking a fixed number.
            Assert.AreEqual(amNeumannHumidity.HumidityFlux, UnitsConverter.ConvertToDefaultUnits(amNeumannHumidity.HumidityFluxUnit, 0.000121));
            Assert.AreEqual(amNeumannHumidity.ActivateFunction1, true);
            // The Function="2" attribute must resolve to the function held under id 2 in
            // DataCenter.AmFunctions, not to function 1.
            Assert.AreEqual(amNeumannHumidity.Function1, DataCenter.Instance.AmFunctions[2]);
            // The link must also exist in reverse: function 2's ParentAmConditions must contain
            // this condition.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentAmConditions.Contains(amNeumannHumidity));
        }
    }
}
