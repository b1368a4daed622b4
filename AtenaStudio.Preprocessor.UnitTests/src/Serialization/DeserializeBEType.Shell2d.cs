/*
 * Checks that a slab element type with 2D shell geometry is read correctly from project XML. The
 * test builds a whole project document line by line in a StringBuilder, sets the global analysis
 * type, and hands the text to DeserializeHelper. It then inspects what the shared DataCenter
 * singleton holds. The document carries geometry, one SlabType, six materials, load cases,
 * solution parameters, functions and a layer. The assertions cover only the slab type, its solid
 * and reinforcement layers, the links back from materials and surfaces, and the shell settings of
 * the two surfaces. The steps must run in order: settings, load, validity check, then assertions.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeBEType
    {
        /// <summary>
        /// The test sits in one part of the partial DeserializeBEType class. Its only input is the
        /// XML text built below, and its only outputs are the assertions against
        /// DataCenter.Instance after loading. Any change to an attribute in the XML must be matched
        /// by the expected value further down, because most assertions restate an attribute from
        /// the string.
        /// </summary>
        [TestMethod]
        public void DeserializeBEType_Shell2d()
        {
            // The document is assembled one line at a time. The leading spaces only make the
            // source readable; XML ignores whitespace between elements, so the uneven indent of
            // the closing Data tag does not matter. Each attribute value sits inside escaped
            // quotes, so a missing backslash breaks the C# string rather than the XML.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Every point lists the curves that use it, and every curve names its start point S
            // and end point E. For example, point 1 lists curves 1 and 2, while arc 1 runs from
            // point 1 to point 2 and arc 2 runs from point 2 back to point 1. The two lists must
            // agree or the geometry check after loading has inconsistent links to deal with.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -0.4, 0\" Curves=\"1, 2\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -1.1, 0\" Curves=\"1, 2\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-1, 0.1, 0\" Curves=\"3, 5\" />");
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.2, -0.8, 0\" Curves=\"3, 4\" />");
            sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"-2.2, -0.1, 0\" Curves=\"4, 5\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // Circular arcs carry a radius, a parameter domain and a child Plane element that
            // gives their centre and in-plane axes. Line segments carry only their end points.
            // Arcs 1 and 2 together form a closed loop, which is the outer boundary of surface 1.
            sb.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"0.950026852466899\" Domain=\"0, 2.33180908101963\">");
            sb.AppendLine("          <Plane Origin=\"1.05, -0.407142857142857, 0\" XAxis=\"0.9999717350443, 0.0075185844740172, 0\" YAxis=\"0.00751858447401726, -0.9999717350443, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"0.886548791448245\" Domain=\"0, 2.79425025690665\">");
            sb.AppendLine("          <Plane Origin=\"1.26140350877193, -0.890350877192982, 0\" XAxis=\"-0.971636887987588, -0.236477816933843, 0\" YAxis=\"-0.236477816933843, 0.971636887987588, 0\" />");
            sb.AppendLine("        </CircularArc>");
            // Segments 3, 4 and 5 join points 3, 4 and 5 into a triangle. Segment 5 runs from 3 to
            // 5 instead of continuing the 3→4→5 direction, so the boundary of surface 2 is not
            // listed head to tail. Each segment names surface 2 as its owner.
            sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2\" />");
            sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"2\" />");
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"5\" Surfaces=\"2\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("      <Surfaces>");
            // Both surfaces point to element type 1, and the SlabType lists both surfaces, so the
            // link is written from both sides. Surface 1 takes its shell vector definition from
            // the element type and sets NormalsReversed. Surface 2 uses a user-defined vector and
            // omits NormalsReversed. The assertions at the end of the test check both cases.
            sb.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" ShellV1=\"0, 1, 0\" ShellV1Def=\"ElementType\" NormalsReversed=\"True\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 4, 5\" ShellV1=\"1, 0, 0\" ShellV1Def=\"UserDefined\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <ElementTypes>");
            // The SlabType attributes are checked one by one after loading. Surfaces="1, 2" must
            // match the ElementType attribute on the two surfaces. SubtypeInt and TargetGmType are
            // the values checked in the AM section of the assertions.
            sb.AppendLine("      <SlabType Id=\"1\" Name=\"MySlab\" Flag=\"1\" AutomaticName=\"False\" Description=\"Base slabb\" Color=\"#FF0000FF\" Surfaces=\"1, 2\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" FEMeshStructured=\"True\" FEMeshQuadratic=\"True\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" SubtypeInt=\"5\" TargetGmType=\"Surface\" >");
            sb.AppendLine("        <GeometryShell2D>");
            // ReferenceThickness is written as a bare number, and ReferenceUnit names its unit.
            // The assertions expect the loaded value to be this number converted from dm into
            // default units, not the raw 0.399999999999998.
            sb.AppendLine("          <ReferenceThickness Value=\"0.399999999999998\" />");
            sb.AppendLine("          <ReferenceUnit Value=\"dm\" />");
            sb.AppendLine("          <ReduceTau_XY Value=\"True\" />");
            sb.AppendLine("          <ReduceTau_XZ_YZ Value=\"True\" />");
            sb.AppendLine("          <LocalAxisZ Value=\"0, 0, 1\" />");
            // LocalAxisXDefinition is Automatic, yet an explicit LocalAxisX is also written. The
            // assertions expect the stored axis (0, 1, 0) to be kept as given.
            sb.AppendLine("          <LocalAxisXDefinition Value=\"Automatic\" />");
            sb.AppendLine("          <LocalAxisX Value=\"0, 1, 0\" />");
            sb.AppendLine("          <SolidLayers>");
            // Each solid layer is written as thickness, then a hyphen, then a flag. The flag maps
            // to SolidThicknessUserEdited: for example, "0.7-1" gives thickness 0.7 dm with the
            // flag true, and "0.96666666666666-0" gives 0.96666666666666 dm with the flag false.
            // The five entries pair by position with the five ids in SolidMaterialIds.
            sb.AppendLine("            <SolidThickness Value=\"0.7-1, 0.96666666666666-0, 0.96666666666666-0, 0.96666666666666-0, 0.4-1\" Unit=\"dm\" />");
            // These values are material ids, not positions, and an id may repeat. Material 1 is
            // used for layers 0, 1 and 4. After loading, materials 1, 5 and 4 are each expected to
            // list the slab type among their ElementTypes.
            sb.AppendLine("            <SolidMaterialIds Value=\"1, 1, 5, 4, 1\" />");
            sb.AppendLine("          </SolidLayers>");
            sb.AppendLine("          <ReinforcementLayers>");
            // Reinforcement layer 1 uses dm for Diameter, Cover and Distance, but cm^2 for
            // CrossSectionArea. The two units are converted separately. Material="3" links the
            // layer to reinforcement material 3.
            sb.AppendLine("            <ShellReinfLayer Id=\"1\" Material=\"3\" Enabled=\"True\" Location=\"Bottom\" IsCalculator=\"True\" Diameter=\"0.31\" NumberOfProfiles=\"6\" Cover=\"0.26\" Distance=\"0.415\" Unit=\"dm\" CrossSectionArea=\"45.2860581014969\" CrossSectionAreaUnit=\"cm^2\" ActiveInCompression=\"False\" Vector=\"0, 1, 0\" />");
            // Layer 2 is disabled and uses cm, but it still names material 6. The assertions
            // expect material 6 to link back to the slab type regardless of Enabled="False".
            sb.AppendLine("            <ShellReinfLayer Id=\"2\" Material=\"6\" Enabled=\"False\" Location=\"Both\" IsCalculator=\"False\" Diameter=\"2.2\" NumberOfProfiles=\"5\" Cover=\"2.5\" Distance=\"3.5\" Unit=\"cm\" CrossSectionArea=\"19.23\" CrossSectionAreaUnit=\"cm^2\" ActiveInCompression=\"False\" Vector=\"1, 1, 0\" />");
            sb.AppendLine("          </ReinforcementLayers>");
            sb.AppendLine("        </GeometryShell2D>");
            sb.AppendLine("      </SlabType>");
            sb.AppendLine("    </ElementTypes>");
            sb.AppendLine("    <Materials>");
            // The materials section gives ids 1 to 6 across five material kinds. Each has
            // generator and parameter children that no assertion here inspects; they only have to
            // load without error. Materials 1, 3, 4, 5 and 6 carry ElementTypes="1", which matches
            // the links the slab type makes.
            sb.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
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
            sb.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            sb.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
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
            // Material 2 has no ElementTypes attribute, and the slab type does not use it. Its
            // FunctionParameter Reinf_function points at AmFunction 1 defined further down, so the
            // function ids must exist in the Functions section.
            sb.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF008000\">");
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
            // Material 3 is the reinforcement that layer 1 refers to. Its Reinf_function points at
            // AmFunction 2.
            sb.AppendLine("      <ReinforcementMaterial Id=\"3\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FFFFFF00\" ElementTypes=\"1\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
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
            sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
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
            // The soil-rock material has id 4 and is used by solid layer 3 through
            // SolidMaterialIds.
            sb.AppendLine("      <SoilRockMaterial Id=\"4\" Name=\"SoilRock\" Flag=\"1\" Prototype=\"Soil-Rock\" IsModified=\"False\" Color=\"#FFFF0000\" ElementTypes=\"1\">");
            sb.AppendLine("        <Generator Name=\"From_Fi_and_C\" Prototype=\"Soil-Rock\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Generate_DP_Cone\" Value=\"Inner\" />");
            sb.AppendLine("          <RealParameter Name=\"Input_Friction\" Value=\"30\" />");
            sb.AppendLine("          <RealParameter Name=\"Input_Cohesion\" Value=\"2\" Unit=\"MPa\" />");
            sb.AppendLine("        </Generator>");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"30320\" Unit=\"MPa\" />");
            sb.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            sb.AppendLine("        <RealParameter Name=\"Prager alpha DP\" Value=\"0.164957219768465\" />");
            sb.AppendLine("        <RealParameter Name=\"Prager param K\" Value=\"1.71428571428571\" Unit=\"MPa\" />");
            sb.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            sb.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0018\" Unit=\"kton/m^3\" />");
            sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sb.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            sb.AppendLine("      </SoilRockMaterial>");
            // The steel material has id 5 and is used by solid layer 2. Its BoolParameter
            // "Activate cyclic params" has no Value attribute, so loading must cope with a
            // parameter that has a name but no value.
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
            // The elastic material has id 6 and is used only by the disabled reinforcement layer
            // 2.
            sb.AppendLine("      <ElasticMaterial Id=\"6\" Name=\"Elastic\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FF0000FF\" ElementTypes=\"1\">");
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
            // The load cases and the two solution parameter sets complete the project document.
            // None of their values is asserted below.
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // Each function is defined by two matching point lists of equal length. For example, 3
            // strains and 3 stresses give 3 sample points, with values separated by semicolons.
            // The horizontal series is marked as having to be monotone, and 0,
            // 0.00217391304347826, 0.0225 increases.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"3_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            // The single layer lists every point, curve and surface id defined above. No assertion
            // checks layer membership.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5\" Curves=\"1, 2, 3, 4, 5\" Surfaces=\"1, 2\" />");
            sb.AppendLine("    </Layers>");
            // The last line closes the root element opened on the first AppendLine. The builder
            // now holds the complete document, ending with a newline.
            sb.AppendLine("  </Data>");

            // AnalysisType is process-wide state on a singleton. It is set before loading so that
            // anything read during deserialization sees Static. It stays set for any test that
            // runs after this one in the same process.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // The helper takes the builder itself, not a string. Every assertion below reads
            // DataCenter.Instance, so the data under test is whatever this call leaves in that
            // shared singleton. If the helper runs the read, write and read passes its name
            // describes, each check also covers the serializer, because a value has to survive
            // being written out and loaded again.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // The validity check runs on the loaded model before any field is inspected. Broken
            // links between points, curves and surfaces therefore show up here rather than as a
            // confusing failure later on.
            DeserializeHelper.CheckGeometryValidity();

            // data
            var elementTypes = DataCenter.Instance.ElementTypes;
            // The XML defines exactly one SlabType, so the BESlabTypes list must have one entry.
            // That entry is read at index 0.
            Assert.AreEqual(elementTypes.BESlabTypes.Count, 1);
            var ettype = elementTypes.BESlabTypes[0];

            // element type 1
            Assert.AreEqual(ettype.Name, "MySlab");
            // The XML has no IsVisible attribute. With Flag="1" on the SlabType, the loaded type
            // is expected to be visible.
            Assert.AreEqual(ettype.IsVisible, true);
            Assert.AreEqual(ettype.AutomaticName, false);
            Assert.AreEqual(ettype.Description, "Base slabb");

            // color
            System.Windows.Media.Color testColor = default;
            // The expected colour is parsed from the same hex string the XML carries, so the test
            // does not need the channel values written by hand. The bool result of TryParse is not
            // checked. If parsing fails, testColor stays default(Color) and the comparison is made
            // against that.
            ParserHelper.TryParse<System.Windows.Media.Color>("#FF0000FF", out testColor);
            Assert.AreEqual(ettype.Color, testColor);

            // element type 1 - surfaces
            Assert.IsTrue(ettype.Surfaces.Contains(DataCenter.Instance.GmSurfaces[1]));
            // GmSurfaces is indexed with 1 and 2, the Id values from the XML, while Count is 2.
            // The indexer therefore takes surface ids, not zero-based positions. The same holds
            // for materials[1] to materials[6] further down.
            Assert.IsTrue(ettype.Surfaces.Contains(DataCenter.Instance.GmSurfaces[2]));
            // These checks confirm the link in the other direction: each loaded surface holds a
            // reference to the same slab type instance, not just an element type with the same id.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].ElementType, ettype);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[2].ElementType, ettype);

            // element type 1 - linearity
            Assert.AreEqual(ettype.Linearity, GeometricalLinearity.Nonlinear);
            // Each flag here matches a True or False attribute on the SlabType, and the enums
            // match Nonlinear and Default by name. Changing an attribute in the XML without
            // changing the matching line here will fail the test.
            Assert.AreEqual(ettype.IgnoreNegativeJacobian, true);
            Assert.AreEqual(ettype.IgnoreElementTypeException, true);
            Assert.AreEqual(ettype.FEMeshStructured, true);
            Assert.AreEqual(ettype.FEMeshQuadratic, true);
            // GammaRef and GammaCoef were written as "0" and are compared to the literal 0.
            Assert.AreEqual(ettype.GammaRef, 0);
            Assert.AreEqual(ettype.GammaCoef, 0);
            Assert.AreEqual(ettype.PrepareCalculation, false);
            Assert.AreEqual(ettype.InitialStrain, InitialState.Default);
            Assert.AreEqual(ettype.InitialStress, InitialState.Default);

            // element type 1 - AM 
            Assert.AreEqual(ettype.SubtypeInt, 5);
            // TargetGmType is the enum value written as "Surface" in the XML.
            Assert.AreEqual(ettype.TargetGmType, GmObjectType.Surface);

            // element type 1 - geometry
            var ettypeGeom = ettype.Geometry as GeometryShell2D;
            // The cast uses as, so a Geometry of any other type gives null, and this check fails
            // early with a clear message instead of a NullReferenceException on the next line.
            Assert.IsNotNull(ettypeGeom);

            // The unit string is kept as written. Later expected values convert through
            // ReferenceUnit read from the loaded object, so this line is what ties them to dm.
            Assert.AreEqual(ettypeGeom.ReferenceUnit, "dm");
            // Exact double equality holds here because the expected value runs through the same
            // UnitsConverter call with the same unit and literal. If the loader converted by
            // another path, the result could differ in the last bit.
            Assert.AreEqual(ettypeGeom.ReferenceThickness, UnitsConverter.ConvertToDefaultUnits(ettypeGeom.ReferenceUnit, 0.399999999999998));
            Assert.AreEqual(ettypeGeom.ReduceTau_XY, true);
            Assert.AreEqual(ettypeGeom.ReduceTau_XZ_YZ, true);
            // The vectors are compared with == inside IsTrue rather than with AreEqual. A failure
            // here therefore reports only false, not the two vectors.
            Assert.IsTrue(ettypeGeom.LocalAxisZ == new CcVector3d(0, 0, 1));
            // The definition stays Automatic, while the next line expects the explicit axis from
            // the XML to be kept as well.
            Assert.AreEqual(ettypeGeom.LocalAxisXDefinition, AxisDefinition.Automatic);
            Assert.IsTrue(ettypeGeom.LocalAxisX == new CcVector3d(0, 1, 0));


            // element type 1 - solid layers
            Assert.AreEqual(ettypeGeom.SolidMaterialIds.Count, 5);

            // The count, the flag list and the thickness list must all be 5, one entry for each
            // hyphen pair in the SolidThickness attribute.
            Assert.AreEqual(ettypeGeom.SolidThicknessNumber, 5);
            Assert.AreEqual(ettypeGeom.SolidThicknessUserEdited.Count, 5);
            // The flags follow the suffix after each hyphen: -1 gives true and -0 gives false.
            // Only the two outer layers, indexes 0 and 4, were user edited.
            Assert.AreEqual(ettypeGeom.SolidThicknessUserEdited[0], true);
            Assert.AreEqual(ettypeGeom.SolidThicknessUserEdited[1], false);
            Assert.AreEqual(ettypeGeom.SolidThicknessUserEdited[2], false);
            Assert.AreEqual(ettypeGeom.SolidThicknessUserEdited[3], false);
            Assert.AreEqual(ettypeGeom.SolidThicknessUserEdited[4], true);

            // Each thickness is converted from the number before the hyphen. For example, "0.4-1"
            // gives ConvertToDefaultUnits("dm", 0.4). The Unit="dm" on SolidThickness agrees with
            // the ReferenceUnit used here.
            Assert.AreEqual(ettypeGeom.SolidThickness[0], UnitsConverter.ConvertToDefaultUnits(ettypeGeom.ReferenceUnit, 0.7));
            Assert.AreEqual(ettypeGeom.SolidThickness[1], UnitsConverter.ConvertToDefaultUnits(ettypeGeom.ReferenceUnit, 0.96666666666666));
            Assert.AreEqual(ettypeGeom.SolidThickness[2], UnitsConverter.ConvertToDefaultUnits(ettypeGeom.ReferenceUnit, 0.96666666666666));
            Assert.AreEqual(ettypeGeom.SolidThickness[3], UnitsConverter.ConvertToDefaultUnits(ettypeGeom.ReferenceUnit, 0.96666666666666));
            Assert.AreEqual(ettypeGeom.SolidThickness[4], UnitsConverter.ConvertToDefaultUnits(ettypeGeom.ReferenceUnit, 0.4));

            // The ids keep the order written in the XML, and the repeated id 1 is kept rather than
            // merged, since the count stays 5.
            Assert.AreEqual(ettypeGeom.SolidMaterialIds[0], 1);
            Assert.AreEqual(ettypeGeom.SolidMaterialIds[1], 1);
            Assert.AreEqual(ettypeGeom.SolidMaterialIds[2], 5);
            Assert.AreEqual(ettypeGeom.SolidMaterialIds[3], 4);
            Assert.AreEqual(ettypeGeom.SolidMaterialIds[4], 1);

            // materials
            // element type 1 - materials
            var materials = DataCenter.Instance.Materials;
            // The solid layers link back to materials: every distinct id in SolidMaterialIds (1, 5
            // and 4) must list the slab type in its ElementTypes.
            Assert.IsTrue(materials[1].ElementTypes.Contains(ettype));
            Assert.IsTrue(materials[5].ElementTypes.Contains(ettype));
            Assert.IsTrue(materials[4].ElementTypes.Contains(ettype));

            // element type 1 - layers - reinf layer 1
            var ettypeGeomLayers = ettypeGeom.ReinforcementLayers;
            // Both reinforcement layers load, including the disabled one, and they keep the order
            // they had in the XML.
            Assert.AreEqual(ettypeGeomLayers.Count, 2);

            // The list position is zero-based while the layer Id starts at 1. Index 0 therefore
            // holds the layer with Id 1.
            var ettypeGeomLayer1 = ettypeGeomLayers[0];
            Assert.AreEqual(ettypeGeomLayer1.Id, 1);
            // Material is compared to the object in DataCenter.Materials, so the id "3" must
            // resolve to that instance, not to a copy.
            Assert.AreEqual(ettypeGeomLayer1.Material, materials[3]);
            Assert.AreEqual(ettypeGeomLayer1.Enabled, true);
            Assert.AreEqual(ettypeGeomLayer1.Location, ReinforcementLocation.Bottom);
            Assert.AreEqual(ettypeGeomLayer1.IsCalculator, true);
            // Layer 1 keeps its own unit, dm, separate from the geometry's ReferenceUnit. The
            // conversions below use the layer's unit.
            Assert.AreEqual(ettypeGeomLayer1.ReferenceUnit, "dm");
            // Diameter, Cover and Distance are stored converted, so each expected value passes the
            // written number, such as 0.31, through the dm conversion.
            Assert.AreEqual(ettypeGeomLayer1.Diameter, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer1.ReferenceUnit, 0.31));
            Assert.AreEqual(ettypeGeomLayer1.NumberOfProfiles, 6);
            Assert.AreEqual(ettypeGeomLayer1.Cover, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer1.ReferenceUnit, 0.26));
            Assert.AreEqual(ettypeGeomLayer1.Distance, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer1.ReferenceUnit, 0.415));
            // Cross-section area has its own unit, cm^2. Its value is converted with that unit,
            // not with the layer's length unit.
            Assert.AreEqual(ettypeGeomLayer1.CrossSectionAreaUnit, "cm^2");
            Assert.AreEqual(ettypeGeomLayer1.CrossSectionArea, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer1.CrossSectionAreaUnit, 45.2860581014969));
            Assert.AreEqual(ettypeGeomLayer1.ActiveInCompression, false);
            Assert.IsTrue(ettypeGeomLayer1.Vector == new CcVector3d(0, 1, 0));

            // element type 1 - layers - reinf layer 2
            var ettypeGeomLayer2 = ettypeGeomLayers[1];
            // Layer 2 differs from layer 1 in material, enabled state, location, calculator flag,
            // unit and vector. Each of these fields is checked on its own to show that nothing is
            // copied over from layer 1.
            Assert.AreEqual(ettypeGeomLayer2.Id, 2);
            Assert.AreEqual(ettypeGeomLayer2.Material, materials[6]);
            Assert.AreEqual(ettypeGeomLayer2.Enabled, false);
            Assert.AreEqual(ettypeGeomLayer2.Location, ReinforcementLocation.Both);
            Assert.AreEqual(ettypeGeomLayer2.IsCalculator, false);
            // Layer 2 is in cm, so its lengths convert from cm. This is the only place the test
            // covers a unit other than dm for lengths.
            Assert.AreEqual(ettypeGeomLayer2.ReferenceUnit, "cm");
            Assert.AreEqual(ettypeGeomLayer2.Diameter, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer2.ReferenceUnit, 2.2));
            Assert.AreEqual(ettypeGeomLayer2.NumberOfProfiles, 5);
            Assert.AreEqual(ettypeGeomLayer2.Cover, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer2.ReferenceUnit, 2.5));
            Assert.AreEqual(ettypeGeomLayer2.Distance, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer2.ReferenceUnit, 3.5));
            Assert.AreEqual(ettypeGeomLayer2.CrossSectionAreaUnit, "cm^2");
            Assert.AreEqual(ettypeGeomLayer2.CrossSectionArea, UnitsConverter.ConvertToDefaultUnits(ettypeGeomLayer2.CrossSectionAreaUnit, 19.23));
            Assert.AreEqual(ettypeGeomLayer2.ActiveInCompression, false);
            Assert.IsTrue(ettypeGeomLayer2.Vector == new CcVector3d(1, 1, 0));

            // element type 1 - layers - backrefs
            Assert.IsTrue(materials[3].ElementTypes.Contains(ettype));
            // Reinforcement materials 3 and 6 link back to the slab type, just as the solid layer
            // materials do. Material 2 is not used by the slab type and is not checked.
            Assert.IsTrue(materials[6].ElementTypes.Contains(ettype));

            // surfaces
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 2);

            // surfaces - surface 1
            var surface1 = DataCenter.Instance.GmSurfaces[1];
            // Surface 1 had ShellV1Def="ElementType". The loaded enum and the written vector (0,
            // 1, 0) are both expected.
            Assert.AreEqual(surface1.ShellVectorV1Def, CcVectorVxDef.ElementType);
            Assert.IsTrue(surface1.ShellVectorV1 == new CcVector3d(0, 1, 0));
            // NormalsReversed in the XML loads as ShellOrientationReversed.
            Assert.AreEqual(surface1.ShellOrientationReversed, true);

            // surfaces - surface 2
            var surface2 = DataCenter.Instance.GmSurfaces[2];
            // Surface 2 uses a user-defined vector (1, 0, 0).
            Assert.AreEqual(surface2.ShellVectorV1Def, CcVectorVxDef.UserDefined);
            Assert.IsTrue(surface2.ShellVectorV1 == new CcVector3d(1, 0, 0));
            // Surface 2 has no NormalsReversed attribute, so a missing attribute is expected to
            // load as false.
            Assert.AreEqual(surface2.ShellOrientationReversed, false);
        }
    }
}
