/*
 * Builds a small project as an XML string, runs it through DeserializeHelper, then checks through
 * DataCenter.Instance that a 3D beam element type and every object it links to came back as
 * written. The XML describes three unit boxes that share faces, one beam type assigned to all
 * three solids, eight materials and two functions, all on one layer. The helper and the assertions
 * meet only through the DataCenter and ProjectSettings singletons. So the test sets the analysis
 * type first, then deserializes, then reads every expected value back from those shared instances.
 * Lengths and areas are compared after conversion from the declared reference unit, not as the raw
 * XML numbers.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
	public partial class DeserializeBEType
	{
		/// <summary>
		/// Runs the whole round trip in one method: build the XML, set project state, deserialize,
		/// validate geometry, then assert on the beam type, its raster, its fibre and bar cells,
		/// the material back-links and the beam settings of the three solids. The first failing
		/// assertion stops the method, so later checks only run when every earlier one holds.
		/// </summary>
		[TestMethod]
		public void DeserializeBEType_Beam3d()
		{
			// The document is assembled line by line in memory; the StringBuilder itself, not a
			// string or a file, is what the helper receives further down.
			StringBuilder sb = new StringBuilder();

			// Data is the root element; its Geometry, ElementTypes, Materials, Functions and
			// Layers sections are what the assertions later look up in DataCenter.Instance.
			sb.AppendLine("<Data>");
			sb.AppendLine("    <Geometry>");
			sb.AppendLine("      <Points>");
			// Each point carries its coordinates and the Ids of the segments that start or end at
			// it, so the point list and the curve list name each other. Point 1 at the origin
			// lists curves 1, 4 and 9, and each of those has point 1 as S or E below.
			sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 9\" />");
			// Point 2 at (1, 0, 0) is a corner shared by all three boxes, which is why it lists
			// five curves: 1, 2, 10, 13 and 25 each begin or end here.
			sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 0\" Curves=\"1, 2, 10, 13, 25\" />");
			sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 1\" Curves=\"2, 3, 11, 15, 28\" />");
			sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 1\" Curves=\"3, 4, 12\" />");
			sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 0\" Curves=\"5, 8, 9\" />");
			sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 0\" Curves=\"5, 6, 10, 16\" />");
			sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 1\" Curves=\"6, 7, 11, 18\" />");
			sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 1\" Curves=\"7, 8, 12\" />");
			// Points 9 to 12 add the second box, spanning x from 1 to 2 and y from 0 to 1; it
			// reuses points 2, 3, 6 and 7 on its x = 1 face.
			sb.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 0\" Curves=\"13, 14, 19, 26\" />");
			sb.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 1\" Curves=\"14, 15, 20, 27\" />");
			sb.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 1, 0\" Curves=\"16, 17, 19\" />");
			sb.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 1, 1\" Curves=\"17, 18, 20\" />");
			// Points 13 to 16 sit at y = -1 and, together with points 2, 9, 10 and 3, form the
			// third box, which spans y from -1 to 0.
			sb.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -1, 0\" Curves=\"21, 24, 25\" />");
			sb.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -1, 0\" Curves=\"21, 22, 26\" />");
			sb.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -1, 1\" Curves=\"22, 23, 27\" />");
			sb.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -1, 1\" Curves=\"23, 24, 28\" />");
			sb.AppendLine("      </Points>");
			sb.AppendLine("      <Curves>");
			// Each segment runs from point S to point E and lists the surfaces whose boundary uses
			// it. Segment 1 joins point 1 to point 2 and is an edge of surfaces 1 and 3, and both
			// of those name it in OuterBoundaryEdges.
			sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
			// Segment 2, from point 2 to point 3, is the vertical edge at x = 1, y = 0 where the
			// three boxes meet, so four surfaces list it: 1, 4, 7 and 16.
			sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4, 7, 16\" />");
			sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
			sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
			sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
			sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4, 8\" />");
			sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
			sb.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
			sb.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
			sb.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4, 9\" />");
			sb.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5, 11\" />");
			sb.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
			// Segments 13 onward belong to the two added boxes; segment 13 from point 2 to point 9
			// borders surfaces 7, 9 and 13.
			sb.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"9\" Surfaces=\"7, 9, 13\" />");
			sb.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"7, 10, 14\" />");
			sb.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"3\" Surfaces=\"7, 11, 15\" />");
			sb.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"11\" Surfaces=\"8, 9\" />");
			sb.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"8, 10\" />");
			sb.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"7\" Surfaces=\"8, 11\" />");
			sb.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"11\" Surfaces=\"9, 10\" />");
			sb.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"12\" Surfaces=\"10, 11\" />");
			sb.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"12, 13\" />");
			sb.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"15\" Surfaces=\"12, 14\" />");
			sb.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"16\" Surfaces=\"12, 15\" />");
			sb.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"13\" Surfaces=\"12, 16\" />");
			sb.AppendLine("        <LineSegment Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"2\" Surfaces=\"13, 16\" />");
			sb.AppendLine("        <LineSegment Id=\"26\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"9\" Surfaces=\"13, 14\" />");
			sb.AppendLine("        <LineSegment Id=\"27\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"10\" Surfaces=\"14, 15\" />");
			sb.AppendLine("        <LineSegment Id=\"28\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"3\" Surfaces=\"15, 16\" />");
			sb.AppendLine("      </Curves>");
			sb.AppendLine("      <Surfaces>");
			// Each surface is a closed loop of four segment Ids, followed by the solids that use
			// it. Surface 1 uses segments 1, 2, 3 and 4, which visit points 1, 2, 3, 4 and back to
			// 1; that loop is the y = 0 face of the box at the origin.
			sb.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"3\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"3\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 5, 9\" Solids=\"3\" />");
			// Surface 4 is the x = 1 face, bounded by segments 2, 11, 6 and 10, and solids 2 and 3
			// share it. Surfaces 4 and 5 also name solid 3 as ParentBeamSolid, which the last
			// assertions compare with solid 3's BeamFrontSurface and BeamTopSurface.
			sb.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 10\" Solids=\"2, 3\" ParentBeamSolid=\"3\" />");
			// Surface 5 runs through points 3, 4, 8 and 7, the z = 1 face of solid 3, and that
			// solid's beam settings use it as the top surface.
			sb.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"3\" ParentBeamSolid=\"3\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 9, 8, 12\" Solids=\"3\" />");
			// Surface 7 is the y = 0 face between x = 1 and x = 2, shared by solids 1 and 2; like
			// surface 4, it appears in the OuterSurfaces of both solids.
			sb.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 14, 15, 2\" Solids=\"1, 2\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"16, 17, 18, 6\" Solids=\"2\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"13, 19, 16, 10\" Solids=\"2\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"14, 20, 17, 19\" Solids=\"2\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"15, 11, 18, 20\" Solids=\"2\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"21, 22, 23, 24\" Solids=\"1\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"13\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"21, 26, 13, 25\" Solids=\"1\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"14\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"22, 27, 14, 26\" Solids=\"1\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"15\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"23, 28, 15, 27\" Solids=\"1\" />");
			sb.AppendLine("        <PolygonalSurface Id=\"16\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"24, 25, 2, 28\" Solids=\"1\" />");
			sb.AppendLine("      </Surfaces>");
			sb.AppendLine("      <Solids>");
			// Solid 1 is the box with y from -1 to 0. All three solids point at element type 1 and
			// set HasBeam. Solid 1 gives both shell vectors with the UserDefined definition, and
			// the assertions near the end expect those vectors and definitions unchanged.
			sb.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"15, 12, 14, 13, 16, 7\" HasBeam=\"True\" BeamShellV1=\"0, 0, 1\" BeamShellV1Def=\"UserDefined\" BeamShellV3=\"0, 1, 0\" BeamShellV3Def=\"UserDefined\" />");
			// Solid 2 gives ElementType as the definition of both vectors and still stores values.
			// The assertions expect these stored values back: (0, 0, 1) for V1 and (1, 0, 0) for
			// V3, which coincide with the type's LocalAxisX and LocalAxisZ.
			sb.AppendLine("        <FacetedBrep Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"11, 10, 8, 4, 9, 7\" HasBeam=\"True\" BeamShellV1=\"0, 0, 1\" BeamShellV1Def=\"ElementType\" BeamShellV3=\"1, 0, 0\" BeamShellV3Def=\"ElementType\" />");
			// Solid 3 is the box at the origin and carries no shell vectors; instead it names
			// surface 4 as its front and surface 5 as its top.
			sb.AppendLine("        <FacetedBrep Id=\"3\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterSurfaces=\"5, 1, 4, 3, 6, 2\" HasBeam=\"True\" BeamFrontSurface=\"4\" BeamTopSurface=\"5\" />");
			sb.AppendLine("      </Solids>");
			sb.AppendLine("    </Geometry>");
			sb.AppendLine("    <ElementTypes>");
			// The single beam type lists solids 1, 2 and 3, mirroring each solid's ElementType
			// attribute. Each attribute here has a matching assertion after deserialization, from
			// Name and AutomaticName through Linearity, the mesh flags, gamma values and initial
			// states to SubtypeInt and TargetGmType.
			sb.AppendLine("      <BeamType Id=\"1\" Name=\"MyBeam\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FF0000FF\" Solids=\"1, 2, 3\" Linearity=\"Linear\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshStructured=\"True\" FEMeshQuadratic=\"True\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"0\" TargetGmType=\"Solid\" >");
			// GeometryBeam3D holds the cross-section description; after loading it is reached
			// through beamType.Geometry and cast to GeometryBeam3D.
			sb.AppendLine("        <GeometryBeam3D>");
			sb.AppendLine("          <IsFiberRaster Value=\"False\" />");
			// The reference width of 3.5 equals the sum of the three raster widths below, 1.3 + 1
			// + 1.2. The reference height of 4.5 matches the four raster heights, 1.4 +
			// 0.76000000000002 + 1.24 + 1.1, up to the trailing digits.
			sb.AppendLine("          <ReferenceWidth Value=\"3.5\" />");
			sb.AppendLine("          <ReferenceHeight Value=\"4.5\" />");
			// dm is the unit for every length and coordinate in this block, and dm^2 for the
			// AreaST values. The assertions convert with this unit rather than compare raw
			// numbers.
			sb.AppendLine("          <ReferenceUnit Value=\"dm\" />");
			sb.AppendLine("          <NumberOfIPsInR Value=\"4\" />");
			sb.AppendLine("          <ReduceTau_XY Value=\"False\" />");
			sb.AppendLine("          <ReduceTau_XZ Value=\"False\" />");
			sb.AppendLine("          <LocalAxisZ Value=\"1, 0, 0\" />");
			sb.AppendLine("          <LocalAxisX Value=\"0, 0, 1\" />");
			sb.AppendLine("          <FiberRaster>");
			// Each raster entry is a value and a flag joined by a dash. The assertions read 1.3-1
			// as width 1.3 with SolidWidthsUserEdited true, and 1-0 as width 1 with the flag
			// false.
			sb.AppendLine("            <SolidWidths Value=\"1.3-1, 1-0, 1.2-1\" />");
			sb.AppendLine("            <SolidHeights Value=\"1.4-1, 0.76000000000002-0, 1.24-1, 1.1-1\" />");
			// There are twelve material Ids, one per raster cell for three widths times four
			// heights. Id 2 appears here, yet the test expects material 2 to end with no element
			// types, and no material with Id 0 is defined in this document.
			sb.AppendLine("            <SolidMaterialIds Value=\"0, 1, 0, 1, 5, 1, 1, 2, 5, 2, 1, 0\" />");
			sb.AppendLine("          </FiberRaster>");
			sb.AppendLine("          <FiberCoords>");
			// FiberCoords entries become beam3d.SolidCell in order. Cell 3 has Enabled False and
			// is still expected among the three loaded cells, so a disabled cell is kept rather
			// than dropped.
			sb.AppendLine("            <BeamCell Id=\"1\" MaterialId=\"1\" CoordS=\"0\" CoordT=\"0\" AreaST=\"1\" Enabled=\"True\" />");
			sb.AppendLine("            <BeamCell Id=\"2\" MaterialId=\"5\" CoordS=\"0.4\" CoordT=\"1.1\" AreaST=\"0.5\" Enabled=\"True\" />");
			sb.AppendLine("            <BeamCell Id=\"3\" MaterialId=\"8\" CoordS=\"0.3\" CoordT=\"-1.1\" AreaST=\"0.6\" Enabled=\"False\" />");
			sb.AppendLine("          </FiberCoords>");
			sb.AppendLine("          <ReinforcementBars>");
			// ReinforcementBars reuses the BeamCell element and restarts the Ids at 1, so both
			// lists hold Ids 1 to 3. The assertions expect two separate lists of three, not one
			// list merged by Id.
			sb.AppendLine("            <BeamCell Id=\"1\" MaterialId=\"4\" CoordS=\"1.1\" CoordT=\"1.2\" AreaST=\"0.05\" Enabled=\"True\" />");
			sb.AppendLine("            <BeamCell Id=\"2\" MaterialId=\"3\" CoordS=\"-1.1\" CoordT=\"-1.2\" AreaST=\"0.06\" Enabled=\"True\" />");
			// Bar 3 uses material 8, which fibre cell 3 also uses, so material 8 is reached from
			// both lists.
			sb.AppendLine("            <BeamCell Id=\"3\" MaterialId=\"8\" CoordS=\"0\" CoordT=\"0.5\" AreaST=\"0.03\" Enabled=\"True\" />");
			sb.AppendLine("          </ReinforcementBars>");
			sb.AppendLine("        </GeometryBeam3D>");
			sb.AppendLine("      </BeamType>");
			sb.AppendLine("    </ElementTypes>");
			sb.AppendLine("    <Materials>");
			// Material 1 names type 1 in its ElementTypes attribute, the reverse of fibre cell 1
			// using material 1; the materials check below looks for the beam type in this list.
			sb.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
			// The generator, sub-generator and parameter blocks only have to load without error;
			// none of their values is asserted in this test.
			sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
			sb.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
			sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			sb.AppendLine("        </Generator>");
			sb.AppendLine("        <SubGenerators>");
			sb.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
			sb.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
			sb.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
			sb.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
			sb.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
			sb.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
			sb.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
			sb.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
			sb.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"1.69\" Unit=\"N/mm\" />");
			sb.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"3.5\" Unit=\"mm\" />");
			sb.AppendLine("          </SubGenerator>");
			sb.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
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
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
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
			sb.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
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
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
			sb.AppendLine("      </ConcreteMaterial>");

			// Material 2 repeats material 1 except for Id, Name, Color and the missing
			// ElementTypes attribute, and the test expects its element type list to be empty.
			sb.AppendLine("      <ConcreteMaterial Id=\"2\" Name=\"Concrete (2)\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF008000\" >");
			sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
			sb.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
			sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			sb.AppendLine("        </Generator>");
			sb.AppendLine("        <SubGenerators>");
			sb.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
			sb.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
			sb.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
			sb.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
			sb.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
			sb.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
			sb.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
			sb.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
			sb.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"1.69\" Unit=\"N/mm\" />");
			sb.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"3.5\" Unit=\"mm\" />");
			sb.AppendLine("          </SubGenerator>");
			sb.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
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
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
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
			sb.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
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
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
			sb.AppendLine("      </ConcreteMaterial>");

			// Materials 3 and 4 are reinforcement materials used by bars 2 and 1; each lists
			// element type 1.
			sb.AppendLine("      <ReinforcementMaterial Id=\"3\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFFFFF00\" ElementTypes=\"1\">");
			sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
			sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
			sb.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			sb.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
			sb.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
			sb.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
			sb.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
			sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			sb.AppendLine("        </Generator>");
			sb.AppendLine("        <SubGenerators>");
			sb.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
			sb.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
			sb.AppendLine("          </SubGenerator>");
			sb.AppendLine("        </SubGenerators>");
			sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
			sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
			sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			// The Function value 1 matches the Id of the first AmFunction in the Functions
			// section; material 4 uses 2 for the second one.
			sb.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
			sb.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
			sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
			sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
			sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
			sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			sb.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
			sb.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
			sb.AppendLine("      </ReinforcementMaterial>");

			// Material 4 differs from material 3 only in Id, Name, Color and the function it
			// points to.
			sb.AppendLine("      <ReinforcementMaterial Id=\"4\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFFF0000\" ElementTypes=\"1\">");
			sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
			sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
			sb.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			sb.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
			sb.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
			sb.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
			sb.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
			sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			sb.AppendLine("        </Generator>");
			sb.AppendLine("        <SubGenerators>");
			sb.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
			sb.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
			sb.AppendLine("          </SubGenerator>");
			sb.AppendLine("        </SubGenerators>");
			sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
			sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
			sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"2\" />");
			sb.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
			sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
			sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
			sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
			sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			sb.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
			sb.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
			sb.AppendLine("      </ReinforcementMaterial>");

			// Material 5 is used by fibre cell 2 and lists element type 1. Material 6 below has
			// the same parameters but no ElementTypes attribute, and nothing checks it.
			sb.AppendLine("      <SteelMaterial Id=\"5\" Name=\"Steel\" Flag=\"1\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" Color=\"#FFA52A2A\" ElementTypes=\"1\">");
			sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" />");
			sb.AppendLine("        <SubGenerators>");
			sb.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" SubName=\"SteelTempDep\">");
			sb.AppendLine("            <EnumParameter Name=\"Type\" Value=\"Carbon_steel\" />");
			sb.AppendLine("          </SubGenerator>");
			sb.AppendLine("        </SubGenerators>");
			sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DBiLinearSteelVonMises\" />");
			sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			sb.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.3\" />");
			sb.AppendLine("        <RealParameter Name=\"Yield strength Ys\" Value=\"200\" Unit=\"MPa\" />");
			sb.AppendLine("        <RealParameter Name=\"Hardening modulus Hm\" Value=\"1000\" Unit=\"MPa\" />");
			// This BoolParameter has no Value attribute; the test never reads it back, so loading
			// only has to accept it.
			sb.AppendLine("        <BoolParameter Name=\"Activate cyclic params\" />");
			sb.AppendLine("        <RealParameter Name=\"R\" Value=\"0.7\" />");
			sb.AppendLine("        <RealParameter Name=\"K1\" Value=\"74000\" Unit=\"MPa\" />");
			sb.AppendLine("        <RealParameter Name=\"K2\" Value=\"1000\" />");
			sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
			sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for\" GeneratorSubName=\"SteelTempDep\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_Yield_Strength_Ys\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
			sb.AppendLine("      </SteelMaterial>");

			sb.AppendLine("      <SteelMaterial Id=\"6\" Name=\"Steel (2)\" Flag=\"1\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" Color=\"#FF0000FF\">");
			sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" />");
			sb.AppendLine("        <SubGenerators>");
			sb.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" SubName=\"SteelTempDep\">");
			sb.AppendLine("            <EnumParameter Name=\"Type\" Value=\"Carbon_steel\" />");
			sb.AppendLine("          </SubGenerator>");
			sb.AppendLine("        </SubGenerators>");
			sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DBiLinearSteelVonMises\" />");
			sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			sb.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.3\" />");
			sb.AppendLine("        <RealParameter Name=\"Yield strength Ys\" Value=\"200\" Unit=\"MPa\" />");
			sb.AppendLine("        <RealParameter Name=\"Hardening modulus Hm\" Value=\"1000\" Unit=\"MPa\" />");
			sb.AppendLine("        <BoolParameter Name=\"Activate cyclic params\" />");
			sb.AppendLine("        <RealParameter Name=\"R\" Value=\"0.7\" />");
			sb.AppendLine("        <RealParameter Name=\"K1\" Value=\"74000\" Unit=\"MPa\" />");
			sb.AppendLine("        <RealParameter Name=\"K2\" Value=\"1000\" />");
			sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
			sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for\" GeneratorSubName=\"SteelTempDep\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_Yield_Strength_Ys\" />");
			sb.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
			sb.AppendLine("      </SteelMaterial>");

			// Material 7 is referenced by no cell and has no ElementTypes attribute; no assertion
			// touches it.
			sb.AppendLine("      <ElasticMaterial Id=\"7\" Name=\"Elastic\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FFFF00FF\">");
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

			// Material 8 names element type 1 twice. The check below only uses Contains, so it
			// passes whether the duplicate is kept or collapsed.
			sb.AppendLine("      <ElasticMaterial Id=\"8\" Name=\"Elastic (2)\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FFFFA500\" ElementTypes=\"1, 1\">");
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
			sb.AppendLine("    <Functions>");
			// Each function is a list of points. The Eps values sit on the horizontal series, are
			// separated by semicolons and are marked as required to be monotone; there is one
			// Sigma value per Eps value. Both functions hold the same three pairs and differ only
			// in Id and Name.
			sb.AppendLine("      <AmFunction Id=\"1\" Name=\"3_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
			sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
			sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
			sb.AppendLine("      </AmFunction>");
			sb.AppendLine("      <AmFunction Id=\"2\" Name=\"4_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
			sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
			sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
			sb.AppendLine("      </AmFunction>");
			sb.AppendLine("    </Functions>");
			sb.AppendLine("    <Layers>");
			// The single layer lists every point from 1 to 16, curve from 1 to 28, surface from 1
			// to 16 and solid from 1 to 3, matching the Layer="1" attribute on each geometry
			// object.
			sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF808080\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16\" Solids=\"1, 2, 3\" />");
			sb.AppendLine("    </Layers>");
			sb.AppendLine("  </Data>");

			// AnalysisType lives on the ProjectSettings singleton that all tests share. It is set
			// here, before loading, so its value for this run is fixed whatever an earlier test
			// left behind.
			ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

			// Everything asserted below is read from DataCenter.Instance, so this call has to
			// leave the loaded project in that singleton; the assertions see whatever state it
			// ends in.
			DeserializeHelper.DeserializeSerializeDeserialize(sb);
			// The geometry check runs on the points, segments, surfaces and solids just loaded,
			// before any assertion reads them.
			DeserializeHelper.CheckGeometryValidity();

			// The XML holds three FacetedBrep solids and one BeamType. With BEBeamTypes.Count at
			// 1, index 0 below is that single beam type.
			Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 3);
			Assert.AreEqual(DataCenter.Instance.ElementTypes.BEBeamTypes.Count, 1);

			var beamType = DataCenter.Instance.ElementTypes.BEBeamTypes[0];

			// Id, Name and AutomaticName come straight from the BeamType attributes. IsVisible has
			// no attribute of its own: the XML only gives Flag="1", and the test expects the type
			// to load as visible.
			Assert.AreEqual(beamType.Id, 1);
			Assert.AreEqual(beamType.Name, "MyBeam");
			Assert.AreEqual(beamType.IsVisible, true);
			Assert.AreEqual(beamType.AutomaticName, false);

			// The expected color comes from parsing the same string with ParserHelper.TryParse.
			// The comparison therefore checks that the stored color equals what the parser makes
			// of the attribute, without spelling the color out.
			System.Windows.Media.Color compareColor = default(System.Windows.Media.Color);
			ParserHelper.TryParse<System.Windows.Media.Color>("#FF0000FF", out compareColor, AtenaStudio.Preprocessor.Messaging.MessageDisplayType.Box, true);
			Assert.AreEqual(beamType.Color, compareColor);

			// The indexes 1, 2 and 3 used on GmSolids here are the FacetedBrep Id values from the
			// XML. These three checks cover the type-to-solid direction, and the next three cover
			// the solid-to-type direction.
			Assert.IsTrue(beamType.Solids.Contains(DataCenter.Instance.GmSolids[1]));
			Assert.IsTrue(beamType.Solids.Contains(DataCenter.Instance.GmSolids[2]));
			Assert.IsTrue(beamType.Solids.Contains(DataCenter.Instance.GmSolids[3]));

			// Each solid's ElementType must equal the loaded beamType, so the ElementType="1"
			// attribute on every FacetedBrep must resolve to this type.
			Assert.AreEqual(DataCenter.Instance.GmSolids[1].ElementType, beamType);
			Assert.AreEqual(DataCenter.Instance.GmSolids[2].ElementType, beamType);
			Assert.AreEqual(DataCenter.Instance.GmSolids[3].ElementType, beamType);

			// These values mirror the BeamType attributes one by one. The string Linear becomes
			// GeometricalLinearity.Linear, the True and False strings become bools, GammaRef and
			// GammaCoef become 0.0 doubles, and Default becomes InitialState.Default for both
			// initial strain and stress.
			Assert.AreEqual(beamType.Linearity, GeometricalLinearity.Linear);
			Assert.AreEqual(beamType.IgnoreNegativeJacobian, false);
			Assert.AreEqual(beamType.IgnoreElementTypeException, false);
			Assert.AreEqual(beamType.FEMeshStructured, true);
			Assert.AreEqual(beamType.FEMeshQuadratic, true);
			Assert.AreEqual(beamType.GammaRef, 0.0);
			Assert.AreEqual(beamType.GammaCoef, 0.0);
			Assert.AreEqual(beamType.PrepareCalculation, false);
			Assert.AreEqual(beamType.InitialStrain, InitialState.Default);
			Assert.AreEqual(beamType.InitialStress, InitialState.Default);
			Assert.AreEqual(beamType.SubtypeInt, 0);
			// TargetGmType="Solid" maps to GmObjectType.Solid, in line with the type being
			// attached to FacetedBrep solids.
			Assert.AreEqual(beamType.TargetGmType, GmObjectType.Solid);

			// The as cast gives null when Geometry is not a GeometryBeam3D; in that case the next
			// line throws instead of reporting an assertion.
			var beam3d = beamType.Geometry as GeometryBeam3D;

			// The raster below is still loaded and checked in full even though IsFiberRaster is
			// false.
			Assert.AreEqual(beam3d.IsFiberRaster, false);
			// The unit is checked before any length because every later expected value is computed
			// from beam3d.ReferenceUnit. A wrong unit would otherwise shift the expected and
			// actual values together.
			Assert.AreEqual(beam3d.ReferenceUnit, "dm");

			// ReferenceHeight and ReferenceWidth are compared in default units: 4.5 and 3.5 in dm
			// go through UnitsConverter.ConvertToDefaultUnits before comparing. Storing the raw
			// XML numbers fails whenever that conversion changes them.
			Assert.AreEqual(beam3d.ReferenceHeight, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 4.5));
			Assert.AreEqual(beam3d.ReferenceWidth, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 3.5));
			// NumberOfIPsInR and the two ReduceTau flags are plain values with no unit conversion.
			Assert.AreEqual(beam3d.NumberOfIPsInR, 4);
			Assert.AreEqual(beam3d.ReduceTau_XY, false);
			Assert.AreEqual(beam3d.ReduceTau_XZ, false);
			// The axes are compared with CcVector3d's == operator inside Assert.IsTrue, so a
			// failure reports only false, not the two vectors. LocalAxisZ is expected as (1, 0, 0)
			// and LocalAxisX as (0, 0, 1), as written.
			Assert.IsTrue(beam3d.LocalAxisZ == new CALMENO.GeometryLibrary.CcVector3d(1.0, 0.0, 0.0));
			Assert.IsTrue(beam3d.LocalAxisX == new CALMENO.GeometryLibrary.CcVector3d(0.0, 0.0, 1.0));
			// The counts follow the number of comma-separated raster entries: three widths and
			// four heights. SolidMaterialIds must therefore hold 3 × 4 = 12 Ids, one per cell.
			Assert.AreEqual(beam3d.SolidWidthsNumber, 3);
			Assert.AreEqual(beam3d.SolidHeightsNumber, 4);
			Assert.AreEqual(beam3d.SolidMaterialIds.Count, beam3d.SolidWidthsNumber * beam3d.SolidHeightsNumber);

			// Each width is the number before the dash, converted from dm; 1.3-1 gives 1.3 and 1-0
			// gives 1.0.
			Assert.AreEqual(beam3d.SolidWidths[0], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.3));
			Assert.AreEqual(beam3d.SolidWidths[1], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.0));
			Assert.AreEqual(beam3d.SolidWidths[2], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.2));

			// The flag after the dash becomes SolidWidthsUserEdited, with 1 read as true and 0 as
			// false. The three widths therefore give true, false, true.
			Assert.AreEqual(beam3d.SolidWidthsUserEdited[0], true);
			Assert.AreEqual(beam3d.SolidWidthsUserEdited[1], false);
			Assert.AreEqual(beam3d.SolidWidthsUserEdited[2], true);

			// The second height keeps the long value 0.76000000000002 exactly as written. The
			// comparison is on that same double after the same conversion, not on a rounded 0.76.
			Assert.AreEqual(beam3d.SolidHeights[0], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.4));
			Assert.AreEqual(beam3d.SolidHeights[1], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.76000000000002));
			Assert.AreEqual(beam3d.SolidHeights[2], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.24));
			Assert.AreEqual(beam3d.SolidHeights[3], UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.1));

			// The height flags read 1, 0, 1, 1, so only the second height is not marked as user
			// edited.
			Assert.AreEqual(beam3d.SolidHeightsUserEdited[0], true);
			Assert.AreEqual(beam3d.SolidHeightsUserEdited[1], false);
			Assert.AreEqual(beam3d.SolidHeightsUserEdited[2], true);
			Assert.AreEqual(beam3d.SolidHeightsUserEdited[3], true);

			// The twelve Ids are checked position by position against the XML list 0, 1, 0, 1, 5,
			// 1, 1, 2, 5, 2, 1, 0, so any reordering or lost entry fails here.
			Assert.AreEqual(beam3d.SolidMaterialIds[0], 0);
			Assert.AreEqual(beam3d.SolidMaterialIds[1], 1);
			Assert.AreEqual(beam3d.SolidMaterialIds[2], 0);
			Assert.AreEqual(beam3d.SolidMaterialIds[3], 1);
			Assert.AreEqual(beam3d.SolidMaterialIds[4], 5);
			Assert.AreEqual(beam3d.SolidMaterialIds[5], 1);
			Assert.AreEqual(beam3d.SolidMaterialIds[6], 1);
			Assert.AreEqual(beam3d.SolidMaterialIds[7], 2);
			Assert.AreEqual(beam3d.SolidMaterialIds[8], 5);
			Assert.AreEqual(beam3d.SolidMaterialIds[9], 2);
			Assert.AreEqual(beam3d.SolidMaterialIds[10], 1);
			Assert.AreEqual(beam3d.SolidMaterialIds[11], 0);

			// Check materials
			Assert.IsTrue(DataCenter.Instance.Materials[1].ElementTypes.Contains(beamType));
			// Count() here is the LINQ extension from System.Linq. Material 2 has no ElementTypes
			// attribute and must end with none, although Id 2 appears in the raster material list.
			Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Count() == 0);
			// Materials 1, 5 and 8 are the fibre cell materials, and 4, 3 and 8 are the bar
			// materials. Each must list the beam type, as each does in its XML ElementTypes
			// attribute.
			Assert.IsTrue(DataCenter.Instance.Materials[5].ElementTypes.Contains(beamType));
			Assert.IsTrue(DataCenter.Instance.Materials[8].ElementTypes.Contains(beamType));
			Assert.IsTrue(DataCenter.Instance.Materials[4].ElementTypes.Contains(beamType));
			Assert.IsTrue(DataCenter.Instance.Materials[3].ElementTypes.Contains(beamType));

			// Check fibre and reinforcement bars
			Assert.AreEqual(beam3d.SolidCell.Count, 3);
			var cell = beam3d.SolidCell[0];
			// Material is an object found from the MaterialId attribute, so its Id is what gets
			// compared; fibre cell 1 uses material 1.
			Assert.AreEqual(cell.Material.Id, 1);
			Assert.AreEqual(cell.CoordS, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.0));
			Assert.AreEqual(cell.CoordT, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.0));
			// Coordinates convert as lengths with the dm unit, but AreaST converts with
			// ReferenceUnit + "^2", that is dm^2, because it is an area. Cell 1's area of 1 dm^2
			// is compared after that conversion.
			Assert.AreEqual(cell.AreaST, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit + "^2", 1));
			Assert.AreEqual(cell.Enabled, true);
			cell = beam3d.SolidCell[1];
			Assert.AreEqual(cell.Material.Id, 5);
			Assert.AreEqual(cell.CoordS, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.4));
			Assert.AreEqual(cell.CoordT, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.1));
			Assert.AreEqual(cell.AreaST, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit + "^2", 0.5));
			Assert.AreEqual(cell.Enabled, true);
			// The third cell carries a negative CoordT of -1.1 and Enabled false. Both must
			// survive loading, changed only by the unit conversion.
			cell = beam3d.SolidCell[2];
			Assert.AreEqual(cell.Material.Id, 8);
			Assert.AreEqual(cell.CoordS, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.3));
			Assert.AreEqual(cell.CoordT, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, -1.1));
			Assert.AreEqual(cell.AreaST, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit + "^2", 0.6));
			Assert.AreEqual(cell.Enabled, false);

			// The bar list loads separately from the fibre list although its Ids repeat 1 to 3;
			// bar 1 uses material 4 and bar 2 uses material 3.
			Assert.AreEqual(beam3d.ReinforcementBars.Count, 3);
			cell = beam3d.ReinforcementBars[0];
			Assert.AreEqual(cell.Material.Id, 4);
			Assert.AreEqual(cell.CoordS, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.1));
			Assert.AreEqual(cell.CoordT, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 1.2));
			Assert.AreEqual(cell.AreaST, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit + "^2", 0.05));
			Assert.AreEqual(cell.Enabled, true);
			cell = beam3d.ReinforcementBars[1];
			Assert.AreEqual(cell.Material.Id, 3);
			// The negative S and T coordinates, -1.1 and -1.2 dm, are converted the same way as
			// positive ones.
			Assert.AreEqual(cell.CoordS, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, -1.1));
			Assert.AreEqual(cell.CoordT, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, -1.2));
			Assert.AreEqual(cell.AreaST, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit + "^2", 0.06));
			Assert.AreEqual(cell.Enabled, true);
			// Bar 3 uses material 8, the same material as fibre cell 3, and sits at S = 0, T = 0.5
			// dm with an area of 0.03 dm^2.
			cell = beam3d.ReinforcementBars[2];
			Assert.AreEqual(cell.Material.Id, 8);
			Assert.AreEqual(cell.CoordS, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.0));
			Assert.AreEqual(cell.CoordT, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit, 0.5));
			Assert.AreEqual(cell.AreaST, UnitsConverter.ConvertToDefaultUnits(beam3d.ReferenceUnit + "^2", 0.03));
			Assert.AreEqual(cell.Enabled, true);

			// Check user defined vectors of solid
			var solid1 = DataCenter.Instance.GmSolids[1];
			// Solid 1's shell vectors must come back with the written values (0, 0, 1) and (0, 1,
			// 0) and with the UserDefined definition.
			Assert.IsTrue(solid1.VectorV1.Value == new CALMENO.GeometryLibrary.CcVector3d(0.0, 0.0, 1.0));
			Assert.AreEqual(solid1.VectorV1Def, CALMENO.GeometryLibrary.CcVectorVxDef.UserDefined);
			Assert.IsTrue(solid1.VectorV3.Value == new CALMENO.GeometryLibrary.CcVector3d(0.0, 1.0, 0.0));
			Assert.AreEqual(solid1.VectorV3Def, CALMENO.GeometryLibrary.CcVectorVxDef.UserDefined);

			// Check vector definitions of solid
			var solid2 = DataCenter.Instance.GmSolids[2];
			// For solid 2 the ElementType definition must come back as CcVectorVxDef.ElementType,
			// while the stored vector values still come back as written, (0, 0, 1) and (1, 0, 0).
			Assert.IsTrue(solid2.VectorV1.Value == new CALMENO.GeometryLibrary.CcVector3d(0.0, 0.0, 1.0));
			Assert.AreEqual(solid2.VectorV1Def, CALMENO.GeometryLibrary.CcVectorVxDef.ElementType);
			Assert.IsTrue(solid2.VectorV3.Value == new CALMENO.GeometryLibrary.CcVector3d(1.0, 0.0, 0.0));
			Assert.AreEqual(solid2.VectorV3Def, CALMENO.GeometryLibrary.CcVectorVxDef.ElementType);

			// Check beam solid details
			var solid3 = DataCenter.Instance.GmSolids[3];
			// Solid 3's front and top surfaces must resolve to surfaces 4 and 5, and each of those
			// must point back at solid 3 through ParentBeamSolid, so the link is checked in both
			// directions.
			Assert.AreEqual(solid3.BeamFrontSurface, DataCenter.Instance.GmSurfaces[4]);
			Assert.AreEqual(DataCenter.Instance.GmSurfaces[4].ParentBeamSolid, solid3);
			// Surface 5 is the z = 1 face of solid 3 alone. Surface 4 is the x = 1 face that solid
			// 3 shares with solid 2, yet only solid 3 is its ParentBeamSolid.
			Assert.AreEqual(solid3.BeamTopSurface, DataCenter.Instance.GmSurfaces[5]);
			Assert.AreEqual(DataCenter.Instance.GmSurfaces[5].ParentBeamSolid, solid3);
		}
	}
}
