/*
 * Builds an XML project document in memory that describes three box-shaped solids sharing faces,
 * one slab element type with a layered shell geometry and two reinforcement layers, seven
 * materials, two functions and one layer, then loads it through DeserializeHelper and checks the
 * resulting model. The test first sets the static ProjectSettings analysis type, then runs the
 * deserialize–serialize–deserialize round trip and the geometry validity check. Only after that
 * does it read DataCenter.Instance, the shared singleton that the helper fills. Assertions cover
 * the element type's scalar attributes and the GeometryShell3D fields. They also cover the two-way
 * links between element type, solids, surfaces and materials, and the per-solid vectors. Lengths
 * and areas are compared against ConvertToDefaultUnits applied to the XML numbers and units.
 */
using System.Linq;
using System.Text;
using System.Windows.Media;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using static AtenaStudio.Preprocessor.Common.UnitsConverter;


namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeBEType
    {
        /// <summary>
        /// Runs as one MSTest case in a fixed order: build the XML text, set the analysis type,
        /// round-trip the text through DeserializeHelper, check geometry validity, then assert on
        /// DataCenter.Instance. The assertions only make sense after the round trip, because before
        /// it the singleton does not yet hold this data. Every Id the assertions use (solids 1 to
        /// 3, surface 5, materials 2, 4, 5, 6 and 7) comes from the XML below, so changing an Id
        /// there means changing the matching index here.
        /// </summary>
        [TestMethod]
        public void DeserializeBEType_Shell3d()
        {
            // Test Environment
            var xml = new StringBuilder();

            // Data has five sections: Geometry, ElementTypes, Materials, Functions and Layers.
            // Entities refer to each other by numeric Id, for example SolidMaterialIds naming
            // materials and ElementType naming the slab type. Each line is added with AppendLine,
            // and the leading spaces are only layout.
            xml.AppendLine("<Data>");
            xml.AppendLine("    <Geometry>");
            // Each Point gives its coordinates in XYZ and, in Curves, the Ids of every line
            // segment that starts or ends at it, so these lists mirror the S and E attributes
            // below. For example, point 2 at (1, 0, 0) lists segments 1, 2, 10, 13 and 25, and
            // each of those has S or E equal to 2.
            xml.AppendLine("      <Points>");
            // Points 1 to 8 are the corners of the unit cube with x, y and z between 0 and 1,
            // which becomes solid 3.
            xml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 9\" />");
            xml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 0\" Curves=\"1, 2, 10, 13, 25\" />");
            xml.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 1\" Curves=\"2, 3, 11, 15, 28\" />");
            xml.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 1\" Curves=\"3, 4, 12\" />");
            xml.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 0\" Curves=\"5, 8, 9\" />");
            xml.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 0\" Curves=\"5, 6, 10, 16\" />");
            xml.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 1\" Curves=\"6, 7, 11, 18\" />");
            xml.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 1\" Curves=\"7, 8, 12\" />");
            // Points 9 to 12 continue the block to x = 2 for y between 0 and 1; with points 2, 3,
            // 6 and 7 they form the corners of solid 2.
            xml.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 0\" Curves=\"13, 14, 19, 26\" />");
            xml.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 1\" Curves=\"14, 15, 20, 27\" />");
            xml.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 1, 0\" Curves=\"16, 17, 19\" />");
            xml.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 1, 1\" Curves=\"17, 18, 20\" />");
            // Points 13 to 16 lie in the plane y = -1 for x between 1 and 2; with points 2, 3, 9
            // and 10 they form the corners of solid 1.
            xml.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -1, 0\" Curves=\"21, 24, 25\" />");
            xml.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -1, 0\" Curves=\"21, 22, 26\" />");
            xml.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -1, 1\" Curves=\"22, 23, 27\" />");
            xml.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -1, 1\" Curves=\"23, 24, 28\" />");
            xml.AppendLine("      </Points>");
            // Each LineSegment joins point S to point E and lists in Surfaces the polygons that
            // use it as a boundary edge. The surfaces below walk their segments in either
            // direction, so S and E fix only the stored orientation.
            xml.AppendLine("      <Curves>");
            // Segments 1 to 4 run around the y = 0 face of the cube, which is surface 1.
            xml.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
            // Segment 2, the vertical edge from (1, 0, 0) to (1, 0, 1), is the only one bordered
            // by four surfaces because all three solids meet along it: surfaces 1 and 4 bound
            // solid 3, 4 and 7 bound solid 2, and 7 and 16 bound solid 1.
            xml.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4, 7, 16\" />");
            xml.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            xml.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
            xml.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
            // Segments that list three surfaces, such as this one, lie on a face shared by two
            // solids (surface 4 or 7), and that shared face is counted once.
            xml.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4, 8\" />");
            xml.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            xml.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
            // Segments 9 to 12 are the four cube edges parallel to y, joining the y = 0 face to
            // the y = 1 face.
            xml.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
            xml.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4, 9\" />");
            xml.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5, 11\" />");
            xml.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
            // Segments 13 to 20 are the edges of solid 2 that are not already edges of the cube;
            // together with 2, 6, 10 and 11 they give that box its twelve edges.
            xml.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"9\" Surfaces=\"7, 9, 13\" />");
            xml.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"7, 10, 14\" />");
            xml.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"3\" Surfaces=\"7, 11, 15\" />");
            xml.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"11\" Surfaces=\"8, 9\" />");
            xml.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"8, 10\" />");
            xml.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"7\" Surfaces=\"8, 11\" />");
            xml.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"11\" Surfaces=\"9, 10\" />");
            xml.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"12\" Surfaces=\"10, 11\" />");
            // Segments 21 to 28 are the edges of solid 1 not shared with solid 2; together with 2,
            // 13, 14 and 15 on shared surface 7 they make its twelve.
            xml.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"12, 13\" />");
            xml.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"15\" Surfaces=\"12, 14\" />");
            xml.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"16\" Surfaces=\"12, 15\" />");
            xml.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"13\" Surfaces=\"12, 16\" />");
            xml.AppendLine("        <LineSegment Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"2\" Surfaces=\"13, 16\" />");
            xml.AppendLine("        <LineSegment Id=\"26\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"9\" Surfaces=\"13, 14\" />");
            xml.AppendLine("        <LineSegment Id=\"27\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"10\" Surfaces=\"14, 15\" />");
            xml.AppendLine("        <LineSegment Id=\"28\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"3\" Surfaces=\"15, 16\" />");
            xml.AppendLine("      </Curves>");
            // Each PolygonalSurface is bounded by four segments in OuterBoundaryEdges, listed as a
            // closed loop, and names in Solids the breps that use it as a face. A face listed
            // under two solids is stored once and shared. For example, surface 3 runs through
            // points 1, 2, 6 and 5 back to 1.
            xml.AppendLine("      <Surfaces>");
            // Surfaces 1 to 6 are the six faces of the unit cube, solid 3: surface 1 is y = 0, 2
            // is y = 1, 3 is z = 0, 4 is x = 1, 5 is z = 1 and 6 is x = 0.
            xml.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"3\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"3\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 5, 9\" Solids=\"3\" />");
            // Surface 4, the plane x = 1 for y between 0 and 1, is the face shared by solids 3 and
            // 2, so it appears in the OuterSurfaces of both.
            xml.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 10\" Solids=\"2, 3\" />");
            // Surface 5 is the top face z = 1 of solid 3 and is the only surface with
            // ParentShellSolid. It mirrors ShellTopSurface="5" on solid 3, and the last assertions
            // check that link in both directions.
            xml.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"3\" ParentShellSolid=\"3\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 9, 8, 12\" Solids=\"3\" />");
            // Surface 7, the plane y = 0 for x between 1 and 2, is the face shared by solids 1 and
            // 2.
            xml.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 14, 15, 2\" Solids=\"1, 2\" />");
            // Surfaces 8 to 11, together with 4 and 7, close solid 2.
            xml.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"16, 17, 18, 6\" Solids=\"2\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 19, 16, 10\" Solids=\"2\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"14, 20, 17, 19\" Solids=\"2\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"15, 11, 18, 20\" Solids=\"2\" />");
            // Surfaces 12 to 16, together with 7, close solid 1; surface 12 is its far face at y =
            // -1.
            xml.AppendLine("        <PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"21, 22, 23, 24\" Solids=\"1\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"13\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"21, 26, 13, 25\" Solids=\"1\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"14\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"22, 27, 14, 26\" Solids=\"1\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"15\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"23, 28, 15, 27\" Solids=\"1\" />");
            xml.AppendLine("        <PolygonalSurface Id=\"16\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"24, 25, 2, 28\" Solids=\"1\" />");
            xml.AppendLine("      </Surfaces>");
            // Each FacetedBrep lists its six faces in OuterSurfaces and names the slab type
            // through ElementType="1". Each also carries HasShell and BeamShellV1/BeamShellV3
            // vectors, and every vector has a Def attribute that is read back as CcVectorVxDef.
            xml.AppendLine("      <Solids>");
            // Solid 1 gives both vectors itself, V1 along x and V3 along z, each marked
            // UserDefined.
            xml.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"15, 12, 14, 13, 16, 7\" HasShell=\"True\" BeamShellV1=\"1, 0, 0\" BeamShellV1Def=\"UserDefined\" BeamShellV3=\"0, 0, 1\" BeamShellV3Def=\"UserDefined\" />");
            // Solid 2 marks both vectors as ElementType, and their values (0, 0, 1) and (1, 0, 0)
            // equal the slab type's LocalAxisX and LocalAxisZ below; the test checks both the
            // values and the Def.
            xml.AppendLine("        <FacetedBrep Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"11, 10, 8, 4, 9, 7\" HasShell=\"True\" BeamShellV1=\"0, 0, 1\" BeamShellV1Def=\"ElementType\" BeamShellV3=\"1, 0, 0\" BeamShellV3Def=\"ElementType\" />");
            // Solid 3 sets only V1, with no V3 attributes, and names surface 5 as ShellTopSurface;
            // the assertions on solid 3 accordingly skip V3.
            xml.AppendLine("        <FacetedBrep Id=\"3\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"5, 1, 4, 3, 6, 2\" HasShell=\"True\" ShellTopSurface=\"5\" BeamShellV1=\"0, 1, 0\" BeamShellV1Def=\"UserDefined\" />");
            xml.AppendLine("      </Solids>");
            xml.AppendLine("    </Geometry>");
            xml.AppendLine("    <ElementTypes>");
            // The single SlabType lists solids 1, 2 and 3, matching ElementType="1" on each brep,
            // so the link is written on both sides. Its boolean and enum attributes are read back
            // one by one in the first block of assertions, where it appears as a BESlabType.
            xml.AppendLine("      <SlabType Id=\"1\" Name=\"Slab\" Flag=\"1\" AutomaticName=\"True\" Color=\"#FF0000FF\" Solids=\"1, 2, 3\" Linearity=\"Linear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"True\" FEMeshQuadratic=\"True\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"0\" TargetGmType=\"Solid\" >");
            xml.AppendLine("        <GeometryShell3D>");
            // 4.09999999999998 dm matches the sum of the five layer thicknesses below, 0.3 + 1.2 +
            // 1 + 1.2 + 0.4 = 4.1, up to floating rounding. The assertion converts this same
            // literal, so the text must match digit for digit.
            xml.AppendLine("          <ReferenceThickness Value=\"4.09999999999998\" />");
            // The assertions convert the layer thicknesses with this ReferenceUnit too, not with
            // the SolidThickness Unit attribute; this agrees only because both are dm.
            xml.AppendLine("          <ReferenceUnit Value=\"dm\" />");
            // Both shear reduction switches are plain booleans and are expected back as true.
            xml.AppendLine("          <ReduceTau_XY Value=\"True\" />");
            xml.AppendLine("          <ReduceTau_XZ_YZ Value=\"True\" />");
            // LocalAxisZ points along x and LocalAxisX along z. Even with LocalAxisXDefinition set
            // to Automatic, the stored LocalAxisX is expected back as (0, 0, 1).
            xml.AppendLine("          <LocalAxisZ Value=\"1, 0, 0\" />");
            xml.AppendLine("          <LocalAxisXDefinition Value=\"Automatic\" />");
            xml.AppendLine("          <LocalAxisX Value=\"0, 0, 1\" />");
            // SolidLayers holds two parallel lists with one entry per through-thickness layer,
            // matched by position.
            xml.AppendLine("          <SolidLayers>");
            // Each comma-separated entry has the form value-flag. The number before the dash is
            // the layer thickness in dm, and the digit after it becomes SolidThicknessUserEdited,
            // 1 for true and 0 for false. Entry two, 1.19999999999999-0, therefore reads as about
            // 1.2 dm and not user edited. Five entries give SolidThicknessNumber 5.
            xml.AppendLine("            <SolidThickness Value=\"0.3-1, 1.19999999999999-0, 1-1, 1.19999999999999-0, 0.4-1\" Unit=\"dm\" />");
            // Material Ids pair with the thickness entries by position. Layers one and two use 7
            // (Elastic), three uses 6 (Steel), four uses 5 (SoilRock) and five uses 2 (Concrete
            // (2)).
            xml.AppendLine("            <SolidMaterialIds Value=\"7, 7, 6, 5, 2\" />");
            xml.AppendLine("          </SolidLayers>");
            // Each ShellReinfLayer carries its own length Unit and a separate
            // CrossSectionAreaUnit, and both are checked independently of the geometry's dm.
            xml.AppendLine("          <ReinforcementLayers>");
            // Layer 1 is consistent with its own numbers: 0.3 dm is 30 mm, and 4 × π × 15² mm² = 4
            // × 706.858 = 2827.43 mm², the CrossSectionArea given. Its Material="4" is the second
            // reinforcement material, which therefore lists ElementTypes="1".
            xml.AppendLine("            <ShellReinfLayer Id=\"1\" Material=\"4\" Enabled=\"True\" Location=\"Bottom\" IsCalculator=\"True\" Diameter=\"0.3\" NumberOfProfiles=\"4\" Cover=\"0.3\" Distance=\"0.45\" Unit=\"dm\" CrossSectionArea=\"2827.43338823081\" CrossSectionAreaUnit=\"mm^2\" ActiveInCompression=\"False\" Vector=\"0, 1, 0\" />");
            // Layer 2 uses cm, and its area does not follow from diameter and count: 5 × π × 1.1²
            // cm² ≈ 19.0 cm², while CrossSectionArea is 15.4 cm² and IsCalculator is False. The
            // test expects 15.4 back, so loading must keep the stored area instead of recomputing
            // it. Its Vector is not of unit length and is also expected back unchanged.
            xml.AppendLine("            <ShellReinfLayer Id=\"2\" Material=\"6\" Enabled=\"False\" Location=\"Both\" IsCalculator=\"False\" Diameter=\"2.2\" NumberOfProfiles=\"5\" Cover=\"2.5\" Distance=\"3.4\" Unit=\"cm\" CrossSectionArea=\"15.4\" CrossSectionAreaUnit=\"cm^2\" ActiveInCompression=\"False\" Vector=\"1.5, 0.5, 0.2\" />");
            xml.AppendLine("          </ReinforcementLayers>");
            xml.AppendLine("        </GeometryShell3D>");
            xml.AppendLine("      </SlabType>");
            xml.AppendLine("    </ElementTypes>");
            // Seven materials have Ids 1 to 7. Those used by the slab type (2, 4, 5, 6 and 7)
            // carry ElementTypes back-references to it. Materials 1 and 3 carry none and are not
            // referenced by any solid or reinforcement layer.
            xml.AppendLine("    <Materials>");
            // Material 1 has the same parameter list and values as material 2, differing only in
            // name, color and the missing ElementTypes attribute; no assertion reads it.
            xml.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            xml.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            xml.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            xml.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            xml.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            xml.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            xml.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            xml.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            xml.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            xml.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            // Dimensioned parameters carry a Unit attribute, and dimensionless ones such as
            // Poisson's ratio have none.
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            xml.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            xml.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            xml.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            // GeneratorParameter entries refer to a SubGenerator element above by its Name, in the
            // SubGenerator attribute, and by its SubName, in GeneratorSubName; here that is GFf
            // for both.
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            xml.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            xml.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            xml.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            xml.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            xml.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            xml.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            xml.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            xml.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            xml.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            xml.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            xml.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            // FunctionParameter elements with no Function attribute carry no function Id; the two
            // reinforcement materials are the only ones whose Reinf_function sets one.
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            xml.AppendLine("      </ConcreteMaterial>");
            // Material 2 is the fifth solid layer of the slab type, hence its ElementTypes="1".
            xml.AppendLine("      <ConcreteMaterial Id=\"2\" Name=\"Concrete (2)\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            xml.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            xml.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            xml.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            xml.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            xml.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            xml.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            xml.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            xml.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            xml.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            xml.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            xml.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            xml.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            xml.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            xml.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            xml.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            xml.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            xml.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            xml.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            xml.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            xml.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            xml.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            xml.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            xml.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            xml.AppendLine("      </ConcreteMaterial>");
            // Material 3 is not used by the slab type. Its Reinf_function points to AmFunction 1,
            // and material 4 points to AmFunction 2, so each function is named by exactly one
            // material.
            xml.AppendLine("      <ReinforcementMaterial Id=\"3\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFFFFF00\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            xml.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            xml.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            xml.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            xml.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            xml.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            xml.AppendLine("      </ReinforcementMaterial>");
            // Material 4 is the material of reinforcement layer 1, and its ElementTypes="1"
            // matches the assertion that it lists the slab type.
            xml.AppendLine("      <ReinforcementMaterial Id=\"4\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFFF0000\" ElementTypes=\"1\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            xml.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            xml.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            xml.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"2\" />");
            xml.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            // Material 4 is active in compression, while reinforcement layer 1 that uses it sets
            // ActiveInCompression="False". The test expects the layer's own False, so the layer
            // attribute is not replaced by the material's value on load.
            xml.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            xml.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            xml.AppendLine("      </ReinforcementMaterial>");
            // Material 5 is the fourth solid layer. Its generator is From_Fi_and_C with friction
            // 30 and cohesion 2 MPa, and the parameters below are stored values that the test
            // reads back without recomputing them.
            xml.AppendLine("      <SoilRockMaterial Id=\"5\" Name=\"SoilRock\" Flag=\"1\" Prototype=\"Soil-Rock\" IsModified=\"False\" Color=\"#FFA52A2A\" ElementTypes=\"1\">");
            xml.AppendLine("        <Generator Name=\"From_Fi_and_C\" Prototype=\"Soil-Rock\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Generate_DP_Cone\" Value=\"Inner\" />");
            xml.AppendLine("          <RealParameter Name=\"Input_Friction\" Value=\"30\" />");
            xml.AppendLine("          <RealParameter Name=\"Input_Cohesion\" Value=\"2\" Unit=\"MPa\" />");
            xml.AppendLine("        </Generator>");
            // Young's modulus is given in MPa here but in GPa for the other materials; each
            // parameter carries its own unit.
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"30320\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            xml.AppendLine("        <RealParameter Name=\"Prager alpha DP\" Value=\"0.164957219768465\" />");
            xml.AppendLine("        <RealParameter Name=\"Prager param K\" Value=\"1.71428571428571\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            xml.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0018\" Unit=\"kton/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            xml.AppendLine("      </SoilRockMaterial>");
            // Material 6 lists ElementTypes="1, 1" because the slab type uses it twice, as solid
            // layer three and as the material of reinforcement layer 2. The test checks it with
            // Contains, which holds whether the type is stored once or twice.
            xml.AppendLine("      <SteelMaterial Id=\"6\" Name=\"Steel\" Flag=\"1\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" Color=\"#FF0000FF\" ElementTypes=\"1, 1\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" />");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" SubName=\"SteelTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Type\" Value=\"Carbon_steel\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DBiLinearSteelVonMises\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.3\" />");
            xml.AppendLine("        <RealParameter Name=\"Yield strength Ys\" Value=\"200\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Hardening modulus Hm\" Value=\"1000\" Unit=\"MPa\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate cyclic params\" />");
            xml.AppendLine("        <RealParameter Name=\"R\" Value=\"0.7\" />");
            xml.AppendLine("        <RealParameter Name=\"K1\" Value=\"74000\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"K2\" Value=\"1000\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for\" GeneratorSubName=\"SteelTempDep\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_Yield_Strength_Ys\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            xml.AppendLine("      </SteelMaterial>");
            // Material 7, the Elastic one, fills the first two solid layers.
            xml.AppendLine("      <ElasticMaterial Id=\"7\" Name=\"Elastic\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FFFF00FF\" ElementTypes=\"1\">");
            xml.AppendLine("        <Generator Name=\"Main\" Prototype=\"Elastic\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Material\" Value=\"Concrete\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"30\" Unit=\"GPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            xml.AppendLine("        <RealParameter Name=\"Compresion_Strength-FC\" Value=\"-30\" Unit=\"MPa\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Activate_Particular_Damping\" Value=\"False\" />");
            xml.AppendLine("        <RealParameter Name=\"Damping_Mass_Coefficient\" Value=\"0.8\" />");
            xml.AppendLine("        <RealParameter Name=\"Damping_Stiffness_Coefficient\" Value=\"0.8\" />");
            xml.AppendLine("      </ElasticMaterial>");
            xml.AppendLine("    </Materials>");
            // Two AmFunctions have identical series, one for each reinforcement material. Values
            // in a series are separated by semicolons, and the horizontal Eps series is marked
            // MustBeMonotone.
            xml.AppendLine("    <Functions>");
            // The name begins with the Id of the material that points to this function, 3, just as
            // the next function's name begins with 4.
            xml.AppendLine("      <AmFunction Id=\"1\" Name=\"3_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            // Between the first two points, the slope is 434.782608695652 / 0.00217391304347826 =
            // 200000 MPa, which equals the 200 GPa Young's modulus of materials 3 and 4. After
            // that, the curve rises only to 454.14 MPa at strain 0.0225.
            xml.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            xml.AppendLine("      <AmFunction Id=\"2\" Name=\"4_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            xml.AppendLine("    </Functions>");
            xml.AppendLine("    <Layers>");
            // The single layer lists every entity, points 1 to 16, curves 1 to 28, surfaces 1 to
            // 16 and solids 1 to 3, matching Layer="1" on each of them.
            xml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF808080\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16\" Solids=\"1, 2, 3\" />");
            xml.AppendLine("    </Layers>");
            xml.AppendLine("  </Data>");

            // Set analysis type
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Deserialize and Serialize the xml, and check if this obtains the same xml
            DeserializeHelper.DeserializeSerializeDeserialize(xml);

            // Check validity of the Geometry
            DeserializeHelper.CheckGeometryValidity();

            // ElementType
            Assert.AreEqual(DataCenter.Instance.ElementTypes.BESlabTypes.Count, 1);
            // ProjectSettings.Instance and DataCenter.Instance are static singletons, so the
            // analysis type set above and the model loaded by the helper are process-wide state.
            // BESlabTypes is read by position, guarded by the count check just above. GmSolids,
            // GmSurfaces and Materials are indexed below with the XML Id values.
            BESlabType beShell3DElementType = DataCenter.Instance.ElementTypes.BESlabTypes[0];

            // Id and Name come straight from the SlabType attributes.
            Assert.AreEqual(beShell3DElementType.Id, 1);
            Assert.AreEqual(beShell3DElementType.Name, "Slab");
            // The XML has no visibility attribute, so true here is the value the type ends up with
            // after loading.
            Assert.AreEqual(beShell3DElementType.IsVisible, true);
            Assert.AreEqual(beShell3DElementType.AutomaticName, true);
            // The expected color is built by parsing the same #AARRGGBB text as the Color
            // attribute, so the test does not spell out the channel bytes; TryParse writes its
            // result into expected_Color.
            Color expected_Color = default;
            ParserHelper.TryParse("#FF0000FF", out expected_Color);
            Assert.AreEqual(beShell3DElementType.Color, expected_Color);
            // The element type's Solids collection must hold the same solid objects that GmSolids
            // returns for Ids 1, 2 and 3, checked with Contains one by one.
            Assert.IsTrue(beShell3DElementType.Solids.Contains(DataCenter.Instance.GmSolids[1]));
            Assert.IsTrue(beShell3DElementType.Solids.Contains(DataCenter.Instance.GmSolids[2]));
            Assert.IsTrue(beShell3DElementType.Solids.Contains(DataCenter.Instance.GmSolids[3]));
            // The reverse link: each solid's ElementType must be this same element type, matching
            // ElementType="1" on every FacetedBrep.
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].ElementType, beShell3DElementType);
            Assert.AreEqual(DataCenter.Instance.GmSolids[2].ElementType, beShell3DElementType);
            Assert.AreEqual(DataCenter.Instance.GmSolids[3].ElementType, beShell3DElementType);
            // Linearity="Linear" maps to GeometricalLinearity.Linear, and the next four booleans
            // mirror the attributes of the same names.
            Assert.AreEqual(beShell3DElementType.Linearity, GeometricalLinearity.Linear);
            Assert.AreEqual(beShell3DElementType.IgnoreNegativeJacobian, true);
            Assert.AreEqual(beShell3DElementType.IgnoreElementTypeException, true);
            Assert.AreEqual(beShell3DElementType.FEMeshStructured, true);
            Assert.AreEqual(beShell3DElementType.FEMeshQuadratic, true);
            // GammaRef and GammaCoef are both 0 in the XML.
            Assert.AreEqual(beShell3DElementType.GammaRef, 0);
            Assert.AreEqual(beShell3DElementType.GammaCoef, 0);
            Assert.AreEqual(beShell3DElementType.PrepareCalculation, false);
            // The text Default for InitialStrain and InitialStress maps to InitialState.Default.
            Assert.AreEqual(beShell3DElementType.InitialStrain, InitialState.Default);
            Assert.AreEqual(beShell3DElementType.InitialStress, InitialState.Default);
            Assert.AreEqual(beShell3DElementType.SubtypeInt, 0);
            // TargetGmType="Solid" maps to GmObjectType.Solid, in line with the type being
            // attached to FacetedBrep solids.
            Assert.AreEqual(beShell3DElementType.TargetGmType, GmObjectType.Solid);

            // Geometry
            var geometry = (GeometryShell3D)beShell3DElementType.Geometry;
            // The cast above throws if Geometry is not a GeometryShell3D, which fails the test
            // there. ReferenceUnit is asserted before the next line uses it as the conversion
            // unit.
            Assert.AreEqual(geometry.ReferenceUnit, "dm");
            // The stored value is compared with ConvertToDefaultUnits of the XML number in the
            // stored unit, so the check holds for any conversion factor as long as loading and
            // this line agree. Exact equality requires the literal to match the XML text.
            Assert.AreEqual(geometry.ReferenceThickness, ConvertToDefaultUnits(geometry.ReferenceUnit, 4.09999999999998));
            Assert.AreEqual(geometry.ReduceTau_XY, true);
            Assert.AreEqual(geometry.ReduceTau_XZ_YZ, true);
            // Axes are compared with the == operator of CcVector3d inside IsTrue rather than
            // through AreEqual.
            Assert.IsTrue(geometry.LocalAxisZ == new CcVector3d(1.0, 0.0, 0.0));
            Assert.AreEqual(geometry.LocalAxisXDefinition, AxisDefinition.Automatic);
            Assert.IsTrue(geometry.LocalAxisX == new CcVector3d(0.0, 0.0, 1.0));
            // Five thickness entries give five layers. The flag list and the material list have
            // the same length, so index i in each describes the same layer.
            Assert.AreEqual(geometry.SolidThicknessNumber, 5);
            Assert.AreEqual(geometry.SolidThicknessUserEdited.Count, 5);
            Assert.AreEqual(geometry.SolidMaterialIds.Count, 5);

            Assert.AreEqual(geometry.ReferenceUnit, "dm");
            // Each thickness is converted from dm with the geometry's ReferenceUnit, which is also
            // the unit of the SolidThickness entries here.
            Assert.AreEqual(geometry.SolidThickness[0], ConvertToDefaultUnits(geometry.ReferenceUnit, 0.3));
            // This one entry is compared within CcSettings.ZeroTolerance instead of exactly; the
            // other four use exact equality.
            Assert.AreEqual(geometry.SolidThickness[1], ConvertToDefaultUnits(geometry.ReferenceUnit, 1.1999999999999), CcSettings.ZeroTolerance);
            Assert.AreEqual(geometry.SolidThickness[2], ConvertToDefaultUnits(geometry.ReferenceUnit, 1.0));
            Assert.AreEqual(geometry.SolidThickness[3], ConvertToDefaultUnits(geometry.ReferenceUnit, 1.19999999999999));
            Assert.AreEqual(geometry.SolidThickness[4], ConvertToDefaultUnits(geometry.ReferenceUnit, 0.4));

            // The flags follow the digit after each dash: 1, 0, 1, 0, 1 give true, false, true,
            // false, true.
            Assert.AreEqual(geometry.SolidThicknessUserEdited[0], true);
            Assert.AreEqual(geometry.SolidThicknessUserEdited[1], false);
            Assert.AreEqual(geometry.SolidThicknessUserEdited[2], true);
            Assert.AreEqual(geometry.SolidThicknessUserEdited[3], false);
            Assert.AreEqual(geometry.SolidThicknessUserEdited[4], true);

            // SolidMaterialIds keeps plain integer Ids by position; the links to the material
            // objects are checked separately below.
            Assert.AreEqual(geometry.SolidMaterialIds[0], 7);
            Assert.AreEqual(geometry.SolidMaterialIds[1], 7);
            Assert.AreEqual(geometry.SolidMaterialIds[2], 6);
            Assert.AreEqual(geometry.SolidMaterialIds[3], 5);
            Assert.AreEqual(geometry.SolidMaterialIds[4], 2);

            // Referenced Elements
            Assert.IsTrue(DataCenter.Instance.Materials[7].ElementTypes.Contains(beShell3DElementType));
            // Together with material 7 above, every distinct Id in SolidMaterialIds (7, 6, 5, 2)
            // is checked for a back-reference to the slab type. Contains does not check how many
            // times the type appears.
            Assert.IsTrue(DataCenter.Instance.Materials[6].ElementTypes.Contains(beShell3DElementType));
            Assert.IsTrue(DataCenter.Instance.Materials[5].ElementTypes.Contains(beShell3DElementType));
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(beShell3DElementType));

            // Reinforcement layers
            var reinfLayers = geometry.ReinforcementLayers;
            // The two layers keep their XML order, so index 0 is Id 1 and index 1 is Id 2.
            Assert.AreEqual(reinfLayers.Count, 2);

            // 1
            var reinfElement1 = reinfLayers[0];
            // Material="4" is resolved to the material object with Id 4, and that material must in
            // turn list the slab type.
            Assert.AreEqual(reinfElement1.Id, 1);
            Assert.AreEqual(reinfElement1.Material, DataCenter.Instance.Materials[4]);
            Assert.IsTrue(DataCenter.Instance.Materials[4].ElementTypes.Contains(beShell3DElementType));
            Assert.AreEqual(reinfElement1.Enabled, true);
            // Location="Bottom" maps to ReinforcementLocation.Bottom.
            Assert.AreEqual(reinfElement1.Location, ReinforcementLocation.Bottom);
            Assert.AreEqual(reinfElement1.IsCalculator, true);
            // Diameter, Cover and Distance are converted from the layer's own ReferenceUnit, which
            // is only asserted to be dm a few lines later. The expected values here therefore rely
            // on that later check for their unit.
            Assert.AreEqual(reinfElement1.Diameter, ConvertToDefaultUnits(reinfElement1.ReferenceUnit, 0.3));
            Assert.AreEqual(reinfElement1.NumberOfProfiles, 4);
            Assert.AreEqual(reinfElement1.Cover, ConvertToDefaultUnits(reinfElement1.ReferenceUnit, 0.3));
            Assert.AreEqual(reinfElement1.Distance, ConvertToDefaultUnits(reinfElement1.ReferenceUnit, 0.45));
            Assert.AreEqual(reinfElement1.ReferenceUnit, "dm");
            // The area is converted with its own CrossSectionAreaUnit, mm^2, not with the dm
            // length unit.
            Assert.AreEqual(reinfElement1.CrossSectionArea, ConvertToDefaultUnits(reinfElement1.CrossSectionAreaUnit, 2827.43338823081));
            Assert.AreEqual(reinfElement1.CrossSectionAreaUnit, "mm^2");
            Assert.AreEqual(reinfElement1.ActiveInCompression, false);
            // Layer 1's direction is the y axis, (0, 1, 0).
            Assert.IsTrue(reinfElement1.Vector == new CcVector3d(0.0, 1.0, 0.0));

            // 2
            var reinfElement2 = reinfLayers[1];
            Assert.AreEqual(reinfElement2.Id, 2);
            // Layer 2 uses material 6, the same material as solid layer three, so material 6 is
            // linked to the slab type through two paths.
            Assert.AreEqual(reinfElement2.Material, DataCenter.Instance.Materials[6]);
            Assert.IsTrue(DataCenter.Instance.Materials[6].ElementTypes.Contains(beShell3DElementType));
            // Enabled="False" and Location="Both" are still loaded, and a disabled layer stays in
            // the list.
            Assert.AreEqual(reinfElement2.Enabled, false);
            Assert.AreEqual(reinfElement2.Location, ReinforcementLocation.Both);
            Assert.AreEqual(reinfElement2.IsCalculator, false);
            // This layer's lengths are converted from cm, its own ReferenceUnit, independently of
            // the geometry's dm.
            Assert.AreEqual(reinfElement2.Diameter, ConvertToDefaultUnits(reinfElement2.ReferenceUnit, 2.2));
            Assert.AreEqual(reinfElement2.NumberOfProfiles, 5);
            Assert.AreEqual(reinfElement2.Cover, ConvertToDefaultUnits(reinfElement2.ReferenceUnit, 2.5));
            Assert.AreEqual(reinfElement2.Distance, ConvertToDefaultUnits(reinfElement2.ReferenceUnit, 3.4));
            Assert.AreEqual(reinfElement2.ReferenceUnit, "cm");
            // The given 15.4 cm^2 is expected as is, not derived from diameter and count.
            Assert.AreEqual(reinfElement2.CrossSectionArea, ConvertToDefaultUnits(reinfElement2.CrossSectionAreaUnit, 15.4));
            Assert.AreEqual(reinfElement2.CrossSectionAreaUnit, "cm^2");
            Assert.AreEqual(reinfElement2.ActiveInCompression, false);
            // The vector (1.5, 0.5, 0.2) has a length of about 1.59 and is compared exactly, so it
            // must not be normalized during loading.
            Assert.IsTrue(reinfElement2.Vector == new CcVector3d(1.5, 0.5, 0.2));

            // Solids
            GmSolid solid1 = DataCenter.Instance.GmSolids[1];
            // Solids are taken from GmSolids by their XML Ids.
            GmSolid solid2 = DataCenter.Instance.GmSolids[2];
            GmSolid solid3 = DataCenter.Instance.GmSolids[3];

            // VectorV1 and VectorV3 are cast to CcVector3d before comparing. Solid 1's values are
            // its own and are marked UserDefined.
            Assert.IsTrue((CcVector3d)solid1.VectorV1 == new CcVector3d(1, 0, 0));
            Assert.AreEqual(solid1.VectorV1Def, CcVectorVxDef.UserDefined);
            Assert.IsTrue((CcVector3d)solid1.VectorV3 == new CcVector3d(0, 0, 1));
            Assert.AreEqual(solid1.VectorV3Def, CcVectorVxDef.UserDefined);

            // Solid 2's vectors are marked ElementType and hold the slab type's LocalAxisX (0, 0,
            // 1) as V1 and its LocalAxisZ (1, 0, 0) as V3.
            Assert.IsTrue((CcVector3d)solid2.VectorV1 == new CcVector3d(0, 0, 1));
            Assert.AreEqual(solid2.VectorV1Def, CcVectorVxDef.ElementType);
            Assert.IsTrue((CcVector3d)solid2.VectorV3 == new CcVector3d(1, 0, 0));
            Assert.AreEqual(solid2.VectorV3Def, CcVectorVxDef.ElementType);

            // The shell top surface link is checked in both directions: solid 3 points to surface
            // 5, and surface 5 points back through ParentShellSolid.
            Assert.AreEqual(solid3.ShellTopSurface, DataCenter.Instance.GmSurfaces[5]);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[5].ParentShellSolid, solid3);
            // Here VectorV1 is compared without the cast used for the other solids. Solid 3 has no
            // BeamShellV3 in the XML, so V3 is not checked.
            Assert.IsTrue(solid3.VectorV1 == new CcVector3d(0, 1, 0));
            Assert.AreEqual(solid3.VectorV1Def, CcVectorVxDef.UserDefined);
        }
    }
}
