/*
 * Builds a small project document as XML text, loads it into the shared DataCenter singleton
 * through DeserializeHelper, and then checks that a beam element type attached to curves in 3D
 * came through with its properties intact. The XML holds four points, three curves, one BeamType
 * whose GeometryBeam1D carries a fiber raster, solid cells and reinforcement bars, five materials,
 * load cases, solution parameters, two functions and one layer. Entries refer to each other by Id,
 * so the beam type, the curves and the materials must agree on their cross references. The
 * assertions then read DataCenter.Instance and compare beam, cell, bar and curve values with the
 * numbers written in the XML, converted from the reference unit where the XML stores them in that
 * unit.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Gid;
using AtenaStudio.Preprocessor.Iges;
using AtenaStudio.Preprocessor.Ifc;
using AtenaStudio.Preprocessor.Utilities;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
	public partial class DeserializeBEType
	{
		/// <summary>
		/// Test for a BeamType in a 3D project. It reads and writes process-wide singletons
		/// (ProjectSettings.Instance, DataCenter.Instance), so the analysis type is set first, then
		/// the document is loaded, and only after both helper calls return are any values compared.
		/// </summary>
		[TestMethod]
		public void DeserializeBEType_3d_Beam1d()
		{
			// The document is built up line by line, and the StringBuilder itself is what
			// DeserializeHelper receives at the end.
			StringBuilder data = new StringBuilder();
			// Root element, closed by the last AppendLine call. The sections follow in this order:
			// Geometry, ElementTypes, Materials, LoadCases, SolutionParameters, Functions, Layers.
			data.AppendLine("<Data>");
			data.AppendLine("    <Geometry>");
			data.AppendLine("      <Points>");
			// Each point lists the curves that use it, and these lists mirror the S and E ends of
			// the curves below. Point 2 is the end of curve 1 and the start of curve 2, so it
			// lists "1, 2", while points 1 and 4 are each used by one curve only.
			data.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.8, -2.1, 0\" Curves=\"1\" />");
			data.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.8, -2.1, 0\" Curves=\"1, 2\" />");
			data.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -1.3, 0\" Curves=\"2, 3\" />");
			data.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.2, 0.5, 0\" Curves=\"3\" />");
			data.AppendLine("      </Points>");
			data.AppendLine("      <Curves>");
			// Curve 1 has no ElementType attribute, so it is not attached to the beam type. That
			// is why the test expects the beam type to own exactly two curves, not three.
			data.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" />");
			// Curve 2 uses BeamV3Def "ElementType" with BeamV3 "1, 0, 0", the same vector as the
			// beam type's LocalAxisZ. The assertions at the end compare it both with a literal
			// vector and with LocalAxisZ, so changing either value on its own breaks the test.
			data.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" BeamV3Def=\"ElementType\" BeamV3=\"1, 0, 0\" />");
			// Curve 3 is an arc whose own BeamV3 "-0.9, -0.49, 0" is marked UserDefined, unlike
			// curve 2. The arc data agrees with its end points: from the plane origin (0.754,
			// -0.37) to point 3 (1.2, -1.3) the offset is (0.446, -0.93), whose length sqrt(0.1989
			// + 0.8649) ≈ 1.0314 equals Radius, and point 4 (0.2, 0.5) lies at the same distance.
			data.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"3\" E=\"4\" BeamV3Def=\"UserDefined\" BeamV3=\"-0.9, -0.49, 0\" Radius=\"1.03141456262746\" Domain=\"0, 3.02173634334738\">");
			// XAxis is the unit vector from the origin towards point 3, (0.446, -0.93) / 1.0314 ≈
			// (0.4324, -0.9017), so the arc starts at angle 0. YAxis is perpendicular to it, since
			// 0.4324·-0.9017 + -0.9017·-0.4324 = 0. Point 4's offset (-0.554, 0.87) gives a cosine
			// of about -0.993 and a positive YAxis component, which is an angle of about 3.022 and
			// matches the Domain end.
			data.AppendLine("          <Plane Origin=\"0.754, -0.37, 0\" XAxis=\"0.432415845345293, -0.901674296347809, 0\" YAxis=\"-0.901674296347809, -0.432415845345293, 0\" />");
			data.AppendLine("        </CircularArc>");
			data.AppendLine("      </Curves>");
			data.AppendLine("    </Geometry>");
			data.AppendLine("    <ElementTypes>");
			// The BeamType lists Curves "2, 3", and each of those curves names ElementType "1", so
			// the link is written from both sides and the test checks both directions. Each other
			// attribute here, such as Linearity, the FEMesh flags, InitialStrain and SubtypeInt,
			// is asserted one to one further down.
			data.AppendLine("      <BeamType Id=\"1\" Name=\"Bim bim\" Flag=\"1\" AutomaticName=\"False\" Description=\"T bim bim\" Color=\"#FF008000\" Curves=\"2, 3\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"True\" FEMeshQuadratic=\"True\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"7\" TargetGmType=\"Curve\" >");
			data.AppendLine("        <GeometryBeam1D>");
			// IsFiberRaster is False, yet a FiberRaster block is still given below and its widths,
			// heights and material ids are asserted. The raster data is therefore expected to load
			// when this flag is false.
			data.AppendLine("          <IsFiberRaster Value=\"False\" />");
			// ReferenceWidth, ReferenceHeight, the raster sizes and the cell coordinates are
			// written in ReferenceUnit. The assertions expect them converted with
			// UnitsConverter.ConvertToDefaultUnits("dm", value), and cell areas converted with the
			// unit "dm^2".
			data.AppendLine("          <ReferenceWidth Value=\"5.5\" />");
			data.AppendLine("          <ReferenceHeight Value=\"4.4\" />");
			// The unit string itself is kept as written and asserted to be "dm", and every
			// expected converted value takes its unit from the loaded object rather than from a
			// literal.
			data.AppendLine("          <ReferenceUnit Value=\"dm\" />");
			data.AppendLine("          <NumberOfIPsInR Value=\"4\" />");
			data.AppendLine("          <ReduceTau_XY Value=\"True\" />");
			data.AppendLine("          <ReduceTau_XZ Value=\"True\" />");
			// LocalAxisZ is a comma-separated vector, read back as a CcVector3d and compared with
			// the == operator of that type.
			data.AppendLine("          <LocalAxisZ Value=\"1, 0, 0\" />");
			data.AppendLine("          <FiberRaster>");
			// Each entry has the form "size-flag". The number before the dash is the size in
			// ReferenceUnit, and the trailing 0 or 1 becomes a SolidWidthsUserEdited entry. For
			// example, "1.3-1" yields a width of 1.3 dm (converted) with edited true, and "1-0"
			// yields 1 dm with edited false. Five entries give SolidWidthsNumber 5.
			data.AppendLine("            <SolidWidths Value=\"1-0, 1.3-1, 1.2-1, 1-0, 1-0\" />");
			// Four height entries in the same "size-flag" form: "1.2-1" gives 1.2 dm with edited
			// true, and "0.95-0" gives 0.95 dm with edited false, so SolidHeightsNumber is 4.
			data.AppendLine("            <SolidHeights Value=\"1.2-1, 1.3-1, 0.95-0, 0.95-0\" />");
			// Twenty ids, one per raster rectangle: 5 widths × 4 heights = 20, so adding a width
			// or a height means adding ids to keep the counts in step. Non-zero ids match
			// materials 1, 2 and 3 below, and the value 0 is expected to be kept as 0 in the
			// loaded list.
			data.AppendLine("            <SolidMaterialIds Value=\"1, 1, 0, 0, 3, 1, 1, 0, 3, 3, 2, 2, 0, 1, 1, 0, 1, 0, 1, 1\" />");
			data.AppendLine("          </FiberRaster>");
			data.AppendLine("          <FiberCoords>");
			// Solid cells: MaterialId names a material Id, CoordS and CoordT are positions in
			// ReferenceUnit, and AreaST is an area in ReferenceUnit squared.
			data.AppendLine("            <BeamCell Id=\"1\" MaterialId=\"1\" CoordS=\"0\" CoordT=\"0\" AreaST=\"1\" Enabled=\"True\" />");
			// Cell 2 is disabled but must still be loaded, because the test expects three cells
			// and checks that this one has Enabled false.
			data.AppendLine("            <BeamCell Id=\"2\" MaterialId=\"2\" CoordS=\"0.5\" CoordT=\"0.5\" AreaST=\"1.5\" Enabled=\"False\" />");
			data.AppendLine("            <BeamCell Id=\"3\" MaterialId=\"3\" CoordS=\"-0.5\" CoordT=\"-0.5\" AreaST=\"2.5\" Enabled=\"True\" />");
			data.AppendLine("          </FiberCoords>");
			data.AppendLine("          <ReinforcementBars>");
			// Reinforcement bars use the same BeamCell form as the solid cells but name the
			// reinforcement materials 4 and 5.
			data.AppendLine("            <BeamCell Id=\"1\" MaterialId=\"4\" CoordS=\"0\" CoordT=\"0\" AreaST=\"0.038\" Enabled=\"True\" />");
			data.AppendLine("            <BeamCell Id=\"2\" MaterialId=\"5\" CoordS=\"0.4\" CoordT=\"0.4\" AreaST=\"0.05\" Enabled=\"True\" />");
			// Bar 3 repeats bar 2's material, coordinates and area and differs only in Enabled.
			// Duplicate positions are therefore expected to stay as separate bars rather than be
			// merged, and the disabled bar is not dropped.
			data.AppendLine("            <BeamCell Id=\"3\" MaterialId=\"5\" CoordS=\"0.4\" CoordT=\"0.4\" AreaST=\"0.05\" Enabled=\"False\" />");
			data.AppendLine("          </ReinforcementBars>");
			data.AppendLine("        </GeometryBeam1D>");
			data.AppendLine("      </BeamType>");
			data.AppendLine("    </ElementTypes>");
			data.AppendLine("    <Materials>");
			// Concrete material named by solid cell 1 and by raster ids 1, with ElementTypes "1"
			// linking it back to the beam type. None of its parameters are asserted; only its
			// identity through DataCenter.Instance.Materials is checked.
			data.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
			data.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
			data.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
			data.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			data.AppendLine("        </Generator>");
			data.AppendLine("        <SubGenerators>");
			data.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
			data.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
			data.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
			data.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
			data.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
			data.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
			data.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
			data.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
			data.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
			data.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
			data.AppendLine("          </SubGenerator>");
			data.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
			data.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
			data.AppendLine("          </SubGenerator>");
			data.AppendLine("        </SubGenerators>");
			data.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
			data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
			data.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
			data.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
			data.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
			data.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
			data.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
			data.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
			data.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
			data.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
			data.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
			data.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
			data.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
			data.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
			data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
			data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
			data.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
			data.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
			data.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
			data.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
			data.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
			data.AppendLine("      </ConcreteMaterial>");
			// Second concrete material with the same parameters as the first apart from Id, Name
			// and Color. Solid cell 2 and raster ids 2 name it, so the assertions tell the two
			// concrete materials apart only by Id.
			data.AppendLine("      <ConcreteMaterial Id=\"2\" Name=\"Concrete (2)\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
			data.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
			data.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
			data.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			data.AppendLine("        </Generator>");
			data.AppendLine("        <SubGenerators>");
			data.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
			data.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
			data.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
			data.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
			data.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
			data.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
			data.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
			data.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
			data.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
			data.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
			data.AppendLine("          </SubGenerator>");
			data.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
			data.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
			data.AppendLine("          </SubGenerator>");
			data.AppendLine("        </SubGenerators>");
			data.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
			data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
			data.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
			data.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
			data.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
			data.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
			data.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
			data.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
			data.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
			data.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
			data.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
			data.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
			data.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
			data.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
			data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
			data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
			data.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
			data.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
			data.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
			data.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
			data.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
			data.AppendLine("      </ConcreteMaterial>");
			// Elastic material with Id 3, named by solid cell 3 and by raster ids 3.
			data.AppendLine("      <ElasticMaterial Id=\"3\" Name=\"Elastic\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FFFFFF00\" ElementTypes=\"1\">");
			data.AppendLine("        <Generator Name=\"Main\" Prototype=\"Elastic\" IsModified=\"False\">");
			data.AppendLine("          <EnumParameter Name=\"Material\" Value=\"Concrete\" />");
			data.AppendLine("        </Generator>");
			data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"30\" Unit=\"GPa\" />");
			data.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
			data.AppendLine("        <RealParameter Name=\"Compresion_Strength-FC\" Value=\"-30\" Unit=\"MPa\" />");
			data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
			data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			data.AppendLine("        <BoolParameter Name=\"Activate_Particular_Damping\" Value=\"False\" />");
			data.AppendLine("        <RealParameter Name=\"Damping_Mass_Coefficient\" Value=\"0.8\" />");
			data.AppendLine("        <RealParameter Name=\"Damping_Stiffness_Coefficient\" Value=\"0.8\" />");
			data.AppendLine("      </ElasticMaterial>");
			// First reinforcement material (Bar), named by reinforcement bar 1.
			data.AppendLine("      <ReinforcementMaterial Id=\"4\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFFF0000\" ElementTypes=\"1\">");
			data.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
			data.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
			data.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			data.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
			data.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
			data.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
			data.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
			data.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			data.AppendLine("        </Generator>");
			data.AppendLine("        <SubGenerators>");
			data.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
			data.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
			data.AppendLine("          </SubGenerator>");
			data.AppendLine("        </SubGenerators>");
			data.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
			data.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
			data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			// Function="1" refers to AmFunction Id 1 in the Functions section, while the second
			// reinforcement material refers to Id 2, so each material has its own function entry.
			data.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
			data.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
			data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
			data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
			data.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
			data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
			data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			data.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
			data.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
			data.AppendLine("      </ReinforcementMaterial>");
			// Second reinforcement material (Tendon), named by bars 2 and 3. Apart from Id, Name,
			// Color, the reinforcement type and the function reference, its parameters match the
			// first one.
			data.AppendLine("      <ReinforcementMaterial Id=\"5\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFA52A2A\" ElementTypes=\"1\">");
			data.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
			data.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
			data.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			data.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
			data.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
			data.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
			data.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
			data.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
			data.AppendLine("        </Generator>");
			data.AppendLine("        <SubGenerators>");
			data.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
			data.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
			data.AppendLine("          </SubGenerator>");
			data.AppendLine("        </SubGenerators>");
			data.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
			data.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
			data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
			// Points at AmFunction Id 2, whose series are identical to those of function 1.
			data.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"2\" />");
			data.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
			data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
			data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
			data.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
			data.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
			data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
			data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
			data.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
			data.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
			data.AppendLine("      </ReinforcementMaterial>");
			data.AppendLine("    </Materials>");
			data.AppendLine("    <LoadCases>");
			// Load cases, solution parameters and functions are not read by any assertion, but
			// they are part of the text handed to the deserialization helper.
			data.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
			data.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
			data.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
			data.AppendLine("    </LoadCases>");
			data.AppendLine("    <SolutionParameters>");
			// Two parameter sets that differ only in Id, Name and SolutionMethod (NewtonRaphson
			// versus ArcLength). Every other attribute and child element is the same.
			data.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			data.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			data.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
			data.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
			data.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
			data.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
			data.AppendLine("      </AmParameters>");
			data.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			data.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			data.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
			data.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
			data.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
			data.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
			data.AppendLine("      </AmParameters>");
			data.AppendLine("    </SolutionParameters>");
			data.AppendLine("    <Functions>");
			// Function 1 is the one referenced by the first reinforcement material, and function
			// 2, with identical series, is referenced by the second.
			data.AppendLine("      <AmFunction Id=\"1\" Name=\"4_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
			// The strain and stress series are paired by position and separated by semicolons,
			// with three points each. The second point fits the 200 GPa Young's modulus of the
			// reinforcement materials: 434.782608695652 MPa / 200000 MPa ≈ 0.00217391, the strain
			// given here.
			data.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
			data.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
			data.AppendLine("      </AmFunction>");
			data.AppendLine("      <AmFunction Id=\"2\" Name=\"5_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
			data.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
			data.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
			data.AppendLine("      </AmFunction>");
			data.AppendLine("    </Functions>");
			data.AppendLine("    <Layers>");
			// The single layer lists every point and curve, matching Layer "1" on each of them.
			data.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3\" />");
			data.AppendLine("    </Layers>");
			data.AppendLine("  </Data>");

			// Set on the shared ProjectSettings singleton before loading, so the load runs with a
			// known analysis type instead of whatever an earlier test left there.
			ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

			// The assertions below read only DataCenter.Instance, so they check whatever state
			// this helper leaves in that singleton after processing the XML text.
			DeserializeHelper.DeserializeSerializeDeserialize(data);
			// Runs the helper's geometry check on the loaded model before any value is compared.
			DeserializeHelper.CheckGeometryValidity();

			// Exactly one beam type is expected. BEBeamTypes is read by position, so [0] is that
			// single entry.
			Assert.AreEqual(DataCenter.Instance.ElementTypes.BEBeamTypes.Count, 1);
			BEBeamType beamType = DataCenter.Instance.ElementTypes.BEBeamTypes[0];
			Assert.AreEqual(beamType.Id, 1);
			Assert.AreEqual(beamType.Name, "Bim bim");
			// Flag "1" on the BeamType is the input this test pairs with IsVisible being true.
			Assert.AreEqual(beamType.IsVisible, true);
			Assert.AreEqual(beamType.AutomaticName, false);
			Assert.AreEqual(beamType.Description, "T bim bim");
			// The expected color is produced by the same ParserHelper from the same text as the
			// BeamType Color attribute, so the check compares against the parser's own result. The
			// bool that TryParse returns is not checked.
			Color colorTest = new Color();
			ParserHelper.TryParse("#FF008000", out colorTest);
			Assert.AreEqual(beamType.Color, colorTest);
			Assert.AreEqual(beamType.TargetGmType, GmObjectType.Curve);
			// Curves is counted with LINQ Count(). Curve 1 has no element type, so the expected
			// count is 2.
			Assert.AreEqual(beamType.Curves.Count(), 2);
			// GmCurves and Materials are indexed with the Id values from the XML (GmCurves[3] is
			// the arc, Materials[5] is the second reinforcement material), whereas BEBeamTypes
			// above is read by position.
			Assert.IsTrue(beamType.Curves.Contains(DataCenter.Instance.GmCurves[2]));
			Assert.IsTrue(beamType.Curves.Contains(DataCenter.Instance.GmCurves[3]));
			// The reverse link: each attached curve, read through GmObject, must hold the same
			// beam type object that the list above returned.
			Assert.AreEqual(((GmObject)DataCenter.Instance.GmCurves[2]).ElementType, beamType);
			Assert.AreEqual(((GmObject)DataCenter.Instance.GmCurves[3]).ElementType, beamType);
			// These asserts mirror the BeamType attributes in turn: Linearity "Nonlinear", both
			// Ignore flags and both FEMesh flags "True", GammaRef and GammaCoef "0",
			// PrepareCalculation "False", both initial states "Default", and SubtypeInt 7.
			Assert.AreEqual(beamType.Linearity, GeometricalLinearity.Nonlinear);
			Assert.AreEqual(beamType.IgnoreNegativeJacobian, true);
			Assert.AreEqual(beamType.IgnoreElementTypeException, true);
			Assert.AreEqual(beamType.FEMeshStructured, true);
			Assert.AreEqual(beamType.FEMeshQuadratic, true);
			Assert.AreEqual(beamType.GammaRef, 0.0);
			Assert.AreEqual(beamType.GammaCoef, 0.0);
			Assert.AreEqual(beamType.PrepareCalculation, false);
			Assert.AreEqual(beamType.InitialStrain, InitialState.Default);
			Assert.AreEqual(beamType.InitialStress, InitialState.Default);
			Assert.AreEqual(beamType.SubtypeInt, 7);
			// The as cast yields null if Geometry is some other type, and in that case the next
			// line throws instead of failing an assertion.
			GeometryBeam1D geometryBeam = beamType.Geometry as GeometryBeam1D;
			Assert.AreEqual(geometryBeam.GeometryType, ElementGeometryType.GeometryBeam1D);
			Assert.AreEqual(geometryBeam.IsFiberRaster, false);
			// The expected value converts 5.5 using the ReferenceUnit of the loaded object, which
			// a following assertion pins to "dm"; the height is handled the same way with 4.4.
			Assert.AreEqual(geometryBeam.ReferenceWidth, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 5.5));
			Assert.AreEqual(geometryBeam.ReferenceHeight, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 4.4));
			Assert.AreEqual(geometryBeam.ReferenceUnit, "dm");
			// NumberOfIPsInR and both ReduceTau flags are compared directly, because they carry no
			// unit.
			Assert.AreEqual(geometryBeam.NumberOfIPsInR, 4);
			Assert.AreEqual(geometryBeam.ReduceTau_XY, true);
			Assert.AreEqual(geometryBeam.ReduceTau_XZ, true);
			Assert.IsTrue(geometryBeam.LocalAxisZ == new CALMENO.GeometryLibrary.CcVector3d(1, 0, 0));
			// The numbers of heights and widths and the lengths of the edited-flag lists must
			// agree, at 4 and 5, from the four height entries and the five width entries.
			Assert.AreEqual(geometryBeam.SolidHeightsNumber, 4);
			Assert.AreEqual(geometryBeam.SolidWidthsNumber, 5);
			Assert.AreEqual(geometryBeam.SolidHeightsUserEdited.Count, 4);
			Assert.AreEqual(geometryBeam.SolidWidthsUserEdited.Count, 5);
			// Widths in XML order, each converted from dm: entries 0, 3 and 4 come from "1-0",
			// entry 1 from "1.3-1" and entry 2 from "1.2-1".
			Assert.AreEqual(geometryBeam.SolidWidths[0], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1));
			Assert.AreEqual(geometryBeam.SolidWidths[1], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1.3));
			Assert.AreEqual(geometryBeam.SolidWidths[2], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1.2));
			Assert.AreEqual(geometryBeam.SolidWidths[3], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1));
			Assert.AreEqual(geometryBeam.SolidWidths[4], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1));
			// Heights in XML order: 1.2, 1.3, 0.95 and 0.95 dm, each converted.
			Assert.AreEqual(geometryBeam.SolidHeights[0], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1.2));
			Assert.AreEqual(geometryBeam.SolidHeights[1], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 1.3));
			Assert.AreEqual(geometryBeam.SolidHeights[2], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.95));
			Assert.AreEqual(geometryBeam.SolidHeights[3], UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.95));
			// The flags are the digits after the dash, so widths "1-0, 1.3-1, 1.2-1, 1-0, 1-0"
			// give false, true, true, false, false.
			Assert.AreEqual(geometryBeam.SolidWidthsUserEdited[0], false);
			Assert.AreEqual(geometryBeam.SolidWidthsUserEdited[1], true);
			Assert.AreEqual(geometryBeam.SolidWidthsUserEdited[2], true);
			Assert.AreEqual(geometryBeam.SolidWidthsUserEdited[3], false);
			Assert.AreEqual(geometryBeam.SolidWidthsUserEdited[4], false);
			// Heights "1.2-1, 1.3-1, 0.95-0, 0.95-0" give true, true, false, false.
			Assert.AreEqual(geometryBeam.SolidHeightsUserEdited[0], true);
			Assert.AreEqual(geometryBeam.SolidHeightsUserEdited[1], true);
			Assert.AreEqual(geometryBeam.SolidHeightsUserEdited[2], false);
			Assert.AreEqual(geometryBeam.SolidHeightsUserEdited[3], false);
			// All twenty ids in XML order, zeros included. They are compared as plain numbers,
			// unlike the cells below, whose material ids are resolved to material objects.
			Assert.AreEqual(geometryBeam.SolidMaterialIds[0], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[1], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[2], 0);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[3], 0);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[4], 3);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[5], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[6], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[7], 0);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[8], 3);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[9], 3);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[10], 2);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[11], 2);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[12], 0);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[13], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[14], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[15], 0);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[16], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[17], 0);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[18], 1);
			Assert.AreEqual(geometryBeam.SolidMaterialIds[19], 1);
			// Three solid cells, including the disabled one, in XML order.
			Assert.AreEqual(geometryBeam.SolidCell.Count, 3);
			BeamCell beamCell = geometryBeam.SolidCell[0];
			Assert.AreEqual(beamCell.Id, 1);
			// MaterialId is resolved to the material object: cell 1, with MaterialId 1, must hold
			// the same instance as DataCenter.Instance.Materials[1].
			Assert.AreEqual(beamCell.Material, DataCenter.Instance.Materials[1]);
			// Cell 1's coordinates are zero in the XML and are compared with 0.0 directly, without
			// going through the converter.
			Assert.AreEqual(beamCell.CoordS, 0.0);
			Assert.AreEqual(beamCell.CoordT, 0.0);
			// Areas are converted with a squared unit built by interpolation as "dm^2", so an area
			// of 1 is scaled as a square unit and not as a length.
			Assert.AreEqual(beamCell.AreaST, UnitsConverter.ConvertToDefaultUnits($"{geometryBeam.ReferenceUnit}^2", 1));
			Assert.AreEqual(beamCell.Enabled, true);
			BeamCell beamCell2 = geometryBeam.SolidCell[1];
			Assert.AreEqual(beamCell2.Id, 2);
			Assert.AreEqual(beamCell2.Material, DataCenter.Instance.Materials[2]);
			// Cell 2 sits at 0.5 dm in both directions with an area of 1.5 dm² and is disabled.
			Assert.AreEqual(beamCell2.CoordS, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.5));
			Assert.AreEqual(beamCell2.CoordT, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.5));
			Assert.AreEqual(beamCell2.AreaST, UnitsConverter.ConvertToDefaultUnits($"{geometryBeam.ReferenceUnit}^2", 1.5));
			Assert.AreEqual(beamCell2.Enabled, false);
			BeamCell beamCell3 = geometryBeam.SolidCell[2];
			Assert.AreEqual(beamCell3.Id, 3);
			Assert.AreEqual(beamCell3.Material, DataCenter.Instance.Materials[3]);
			// The negative coordinates of -0.5 dm are expected to convert the same way as the
			// positive ones.
			Assert.AreEqual(beamCell3.CoordS, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, -0.5));
			Assert.AreEqual(beamCell3.CoordT, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, -0.5));
			Assert.AreEqual(beamCell3.AreaST, UnitsConverter.ConvertToDefaultUnits($"{geometryBeam.ReferenceUnit}^2", 2.5));
			Assert.AreEqual(beamCell3.Enabled, true);
			// Three bars, including the disabled duplicate.
			Assert.AreEqual(geometryBeam.ReinforcementBars.Count, 3);
			BeamCell reinfBar1 = geometryBeam.ReinforcementBars[0];
			Assert.AreEqual(reinfBar1.Id, 1);
			Assert.AreEqual(reinfBar1.Material, DataCenter.Instance.Materials[4]);
			// Here the zero coordinates are compared through the converter, unlike those of solid
			// cell 1.
			Assert.AreEqual(reinfBar1.CoordS, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0));
			Assert.AreEqual(reinfBar1.CoordT, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0));
			Assert.AreEqual(reinfBar1.AreaST, UnitsConverter.ConvertToDefaultUnits($"{geometryBeam.ReferenceUnit}^2", 0.038));
			Assert.AreEqual(reinfBar1.Enabled, true);
			BeamCell reinfBar2 = geometryBeam.ReinforcementBars[1];
			Assert.AreEqual(reinfBar2.Id, 2);
			// Bars 2 and 3 both resolve to Materials[5], the Tendon material.
			Assert.AreEqual(reinfBar2.Material, DataCenter.Instance.Materials[5]);
			Assert.AreEqual(reinfBar2.CoordS, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.4));
			Assert.AreEqual(reinfBar2.CoordT, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.4));
			Assert.AreEqual(reinfBar2.AreaST, UnitsConverter.ConvertToDefaultUnits($"{geometryBeam.ReferenceUnit}^2", 0.05));
			Assert.AreEqual(reinfBar2.Enabled, true);
			BeamCell reinfBar3 = geometryBeam.ReinforcementBars[2];
			Assert.AreEqual(reinfBar3.Id, 3);
			Assert.AreEqual(reinfBar3.Material, DataCenter.Instance.Materials[5]);
			Assert.AreEqual(reinfBar3.CoordS, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.4));
			Assert.AreEqual(reinfBar3.CoordT, UnitsConverter.ConvertToDefaultUnits(geometryBeam.ReferenceUnit, 0.4));
			Assert.AreEqual(reinfBar3.AreaST, UnitsConverter.ConvertToDefaultUnits($"{geometryBeam.ReferenceUnit}^2", 0.05));
			// Bar 3 is the only disabled bar, and it is the sole difference from bar 2.
			Assert.AreEqual(reinfBar3.Enabled, false);
			// GmCurves[2] is the line segment whose BeamV3Def is "ElementType".
			GmSimpleCurve gmCurve3 = DataCenter.Instance.GmCurves[2] as GmSimpleCurve;
			Assert.AreEqual(gmCurve3.BeamVectorV3Def, CALMENO.GeometryLibrary.CcVectorVxDef.ElementType);
			Assert.IsTrue(gmCurve3.BeamVectorV3 == new CALMENO.GeometryLibrary.CcVector3d(1, 0, 0));
			// The vector written on the curve and the beam type's LocalAxisZ are both (1, 0, 0),
			// and this assert fails if the two stop matching.
			Assert.IsTrue(gmCurve3.BeamVectorV3 == geometryBeam.LocalAxisZ);
			// GmCurves[3] is the arc, whose vector is UserDefined and differs from LocalAxisZ.
			GmSimpleCurve gmCurve4 = DataCenter.Instance.GmCurves[3] as GmSimpleCurve;
			Assert.AreEqual(gmCurve4.BeamVectorV3Def, CALMENO.GeometryLibrary.CcVectorVxDef.UserDefined);
			// The user-defined vector is expected back with the components written in the XML,
			// even though its length is about sqrt(0.81 + 0.2401) ≈ 1.025, and it is not replaced
			// by the beam type's axis.
			Assert.IsTrue(gmCurve4.BeamVectorV3 == new CALMENO.GeometryLibrary.CcVector3d(-0.9, -0.49, 0));
		}
	}
}
