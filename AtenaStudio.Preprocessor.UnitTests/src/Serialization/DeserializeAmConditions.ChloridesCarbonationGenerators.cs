/*
 * Builds an XML project in memory: a unit-cube geometry, six materials, two chloride conditions,
 * one carbonation condition, load cases, solver parameters, functions and a layer. It then checks
 * that the chloride and carbonation generator parameters come back with their written values and
 * units. The analysis type is set to Transport on the shared ProjectSettings instance, and the
 * builder goes to DeserializeHelper.DeserializeSerializeDeserialize. The assertions then read
 * conditions from the DataCenter.Instance store, so they see only what has been placed there when
 * they run. Each generator is found by a key from TemplatesManager.GetGenOrSubGenKey, built from
 * the condition's Prototype and its generator parameter's GeneratorName.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Prep = AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Tests deserialization of AmChlorides and AmCarbonation Generators.
        /// </summary>
        [TestMethod]
        public void DeserializeAmChloridesCarbonation_Generators()
        {
            // The fixture is kept as a StringBuilder and handed to the helper as is; it is never
            // turned into a string in this method. Each AppendLine adds the text plus
            // Environment.NewLine, so the document has one element per line. Inside these verbatim
            // strings a doubled quote stands for one quote character, so Id=""1"" becomes Id="1"
            // in the XML.
            var xmlString = new System.Text.StringBuilder();
            xmlString.AppendLine(@"<Data>");
            // The geometry forms one closed solid. Points carry the ids of the curves meeting at
            // them, curves carry their start and end points and adjacent surfaces, and surfaces
            // carry their edges and owning solid. Every reference is matched from the other side,
            // which keeps the model consistent for the validity check that runs after loading.
            xmlString.AppendLine(@"    <Geometry>");
            xmlString.AppendLine(@"      <Points>");
            // The eight points are the corners of a cube with side 1, coordinates 0 or 1 on each
            // axis. Each point lists exactly three curves. For point 1 these are curves 1, 4 and
            // 9: segment 1 starts there, segment 4 ends there and segment 9 starts there, which
            // agrees with the S and E attributes below.
            xmlString.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 0"" Curves=""1, 4, 9"" />");
            xmlString.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 0"" Curves=""1, 2, 10"" />");
            xmlString.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 1"" Curves=""2, 3, 11"" />");
            xmlString.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 1"" Curves=""3, 4, 12"" />");
            xmlString.AppendLine(@"        <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""0, 1, 0"" Curves=""5, 8, 9"" />");
            xmlString.AppendLine(@"        <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""1, 1, 0"" Curves=""5, 6, 10"" />");
            xmlString.AppendLine(@"        <Point Id=""7"" Flag=""1"" Layer=""1"" XYZ=""1, 1, 1"" Curves=""6, 7, 11"" />");
            xmlString.AppendLine(@"        <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""0, 1, 1"" Curves=""7, 8, 12"" />");
            xmlString.AppendLine(@"      </Points>");
            // Twelve straight segments form the cube edges. S and E name the start and end point
            // ids, and Surfaces names the two faces that share each edge. Segments 1 to 4 form the
            // loop at y = 0 and 5 to 8 the loop at y = 1. Segments 9 to 12 join the matching
            // corners of the two loops.
            xmlString.AppendLine(@"      <Curves>");
            // Segment 1 runs from point 1 (0,0,0) to point 2 (1,0,0). It borders surface 1, whose
            // edges are 1-4, and surface 3, whose edges are 1, 10, 5, 9. Both surfaces list edge
            // 1, so the reference holds in both directions.
            xmlString.AppendLine(@"        <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1, 4"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1, 5"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""1"" Surfaces=""1, 6"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""5"" E=""6"" Surfaces=""2, 3"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""6"" E=""7"" Surfaces=""2, 4"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""7"" Flag=""1"" Layer=""1"" S=""7"" E=""8"" Surfaces=""2, 5"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""8"" Flag=""1"" Layer=""1"" S=""8"" E=""5"" Surfaces=""2, 6"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""9"" Flag=""1"" Layer=""1"" S=""1"" E=""5"" Surfaces=""3, 6"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""10"" Flag=""1"" Layer=""1"" S=""2"" E=""6"" Surfaces=""3, 4"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""11"" Flag=""1"" Layer=""1"" S=""3"" E=""7"" Surfaces=""4, 5"" />");
            xmlString.AppendLine(@"        <LineSegment Id=""12"" Flag=""1"" Layer=""1"" S=""4"" E=""8"" Surfaces=""5, 6"" />");
            xmlString.AppendLine(@"      </Curves>");
            // The six faces each have a four-edge outer boundary and belong to solid 1. Only
            // surfaces 3 and 4 carry a Conditions attribute. These are the faces the boundary
            // conditions further down point at through their GeometryIds.
            xmlString.AppendLine(@"      <Surfaces>");
            xmlString.AppendLine(@"        <PolygonalSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2, 3, 4"" Solids=""1"" />");
            xmlString.AppendLine(@"        <PolygonalSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""5, 6, 7, 8"" Solids=""1"" />");
            // Surface 3 runs through points 1, 2, 6 and 5, all with z = 0, so it is the bottom
            // face. Its Conditions value 2 matches the AmChlorides element with Id 2, whose
            // GeometryIds is 3.
            xmlString.AppendLine(@"        <PolygonalSurface Id=""3"" Flag=""1"" Conditions=""2"" Layer=""1"" OuterBoundaryEdges=""1, 10, 5, 9"" Solids=""1"" />");
            // Surface 4 runs through points 2, 3, 7 and 6, all with x = 1. Its Conditions list "1,
            // 3" matches both the AmChlorides with Id 1 and the AmCarbonation with Id 3, whose
            // GeometryIds are both 4. One surface therefore holds two different condition kinds at
            // once.
            xmlString.AppendLine(@"        <PolygonalSurface Id=""4"" Flag=""1"" Conditions=""1, 3"" Layer=""1"" OuterBoundaryEdges=""2, 11, 6, 10"" Solids=""1"" />");
            xmlString.AppendLine(@"        <PolygonalSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 12, 7, 11"" Solids=""1"" />");
            xmlString.AppendLine(@"        <PolygonalSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""4, 9, 8, 12"" Solids=""1"" />");
            xmlString.AppendLine(@"      </Surfaces>");
            xmlString.AppendLine(@"      <Solids>");
            // The single faceted solid is bounded by all six surfaces, and each surface names
            // solid 1 in its Solids attribute. This closes the chain point, curve, surface, solid
            // in both directions.
            xmlString.AppendLine(@"        <FacetedBrep Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""1, 2, 3, 4, 5, 6"" />");
            xmlString.AppendLine(@"      </Solids>");
            xmlString.AppendLine(@"    </Geometry>");
            // Six materials follow: two concrete, one interface, one spring and two reinforcement.
            // No geometry element in the fixture names a material. They are present in the
            // document but play no part in the assertions below.
            xmlString.AppendLine(@"    <Materials>");
            // The first concrete material has a main Generator, a SubGenerators block and flat
            // parameter elements. Its GeneratorParameter entries point at sub-generators by Name
            // and SubName, the same two-part naming that the chloride and carbonation generators
            // use.
            xmlString.AppendLine(@"      <ConcreteMaterial Id=""1"" Name=""Concrete1"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF808080"">");
            xmlString.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">");
            xmlString.AppendLine(@"          <EnumParameter Name=""StrengthClass"" Value=""12/15"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xmlString.AppendLine(@"        </Generator>");
            xmlString.AppendLine(@"        <SubGenerators>");
            // This sub-generator's Name and SubName are both "GFf". The GeneratorParameter
            // "Generate_GFf" further down repeats the pair in its SubGenerator and
            // GeneratorSubName attributes, so the parameter and its sub-generator can be matched
            // by either value.
            xmlString.AppendLine(@"          <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">");
            xmlString.AppendLine(@"            <EnumParameter Name=""Type"" Value=""BC48"" />");
            xmlString.AppendLine(@"            <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />");
            xmlString.AppendLine(@"            <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />");
            xmlString.AppendLine(@"            <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />");
            xmlString.AppendLine(@"            <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />");
            xmlString.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />");
            xmlString.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />");
            xmlString.AppendLine(@"            <RealParameter Name=""Calculated_GFF"" Value=""0"" Unit=""N/mm"" />");
            xmlString.AppendLine(@"            <RealParameter Name=""Calculated_WFF"" Value=""0"" Unit=""mm"" />");
            xmlString.AppendLine(@"          </SubGenerator>");
            // Here Name and SubName differ: "Generate_Parameters_for_aggregate_type" against
            // "ConcreteTempDep". The GeneratorParameter "Generate_Parameters" names both of them,
            // so this is the case where a lookup by one attribute does not give the same result as
            // a lookup by the other.
            xmlString.AppendLine(@"          <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">");
            xmlString.AppendLine(@"            <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />");
            xmlString.AppendLine(@"          </SubGenerator>");
            xmlString.AppendLine(@"        </SubGenerators>");
            xmlString.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""GFF"" Value=""1.7"" Unit=""N/mm"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""WFF"" Value=""3.5"" Unit=""mm"" />");
            // GeneratorParameter elements appear among the ordinary parameters at the point where
            // their sub-generator applies. This one refers back to the "GFf" sub-generator
            // declared in the SubGenerators block above.
            xmlString.AppendLine(@"        <GeneratorParameter Name=""Generate_GFf"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Fixed crack"" Value=""1"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Crack_Spacing"" Value=""0.05"" Unit=""m"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate shear factor"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Shear factor"" Value=""20"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Unloading factor"" Value=""0"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Fc reduction"" Value=""0.5"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate crush band min"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate substepping"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Substeps per Ft"" Value=""3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Max substeps"" Value=""20"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Limit tau crack"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Radial cracks"" Value=""10"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Beta fatigue"" Value=""0.06"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />");
            xmlString.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />");
            // These FunctionParameter elements have no Function attribute, unlike the spring and
            // reinforcement ones below. They stand for function slots with no function assigned,
            // so an empty assignment is also part of what gets loaded.
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_E"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_FT"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_FC"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_FC0"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_WD"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function for EPS CP"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_GF"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_EPS_T"" />");
            xmlString.AppendLine(@"      </ConcreteMaterial>");
            // The second concrete material uses a different prototype and a Generator element with
            // no children and no SubGenerators block. It shows that a material can be written
            // without sub-generators and with only flat parameters.
            xmlString.AppendLine(@"      <ConcreteMaterial Id=""2"" Name=""Concrete 2"" Flag=""1"" Prototype=""CC3DNonLinCementitious3"" IsModified=""False"" Color=""#FF008000"">");
            xmlString.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious3"" IsModified=""False"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Poisson's ratio"" Value=""0.3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""3"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""FT multiplier"" Value=""1.225"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Fracture energy Gf"" Value=""1.83E-05"" Unit=""MN/m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Fixed crack"" Value=""1"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Crack_Spacing"" Value=""0.05"" Unit=""m"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate shear factor"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Shear factor"" Value=""20"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Unloading factor"" Value=""0"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Compression strength Fc"" Value=""-25"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Onset of crushing Fc0"" Value=""-20"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Threshold_Plastic_Vol_Strain-EPS_VP"" Value=""0.0006538"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Softening parameter SOFT T"" Value=""0.002"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Plastic potential parameter A"" Value=""5.436344"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Plastic potential parameter B"" Value=""-6.563421"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Plastic potential parameter C"" Value=""-3.25626"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Plastic potential order ORDER"" Value=""3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Localization parameter X_LOC_COMP"" Value=""1"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""0.0025"" Unit=""kton/m^3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Activate substepping"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Substeps per Ft"" Value=""3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Max substeps"" Value=""20"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Limit tau crack"" Value=""False"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Radial cracks"" Value=""10"" />");
            xmlString.AppendLine(@"      </ConcreteMaterial>");
            // The interface material uses a generator named "Main" with no children. Its stiffness
            // values carry the unit MN/m^2/m, and the minimum stiffnesses, 200000, are one
            // thousandth of the initial ones, 200000000.
            xmlString.AppendLine(@"      <InterfaceMaterial Id=""3"" Name=""Interface1"" Flag=""1"" Prototype=""Interface"" IsModified=""False"" Color=""#FFFFFF00"">");
            xmlString.AppendLine(@"        <Generator Name=""Main"" Prototype=""Interface"" IsModified=""False"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCInterface"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Normal_Stiffness-K_NN"" Value=""200000000"" Unit=""MN/m^2/m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Tangential_Stiffness-K_TT"" Value=""200000000"" Unit=""MN/m^2/m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Cohesion"" Value=""1"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Friction_Coeficient"" Value=""0.1"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.3"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Elipse_in_tension"" Value=""True"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""User_Defined_Softening_Hardening"" Value=""False"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Tension_Soft_Hard_Function"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Cohesion_Soft_Hard_Function"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Min_Norm_Stiff-K_NN_MIN"" Value=""200000"" Unit=""MN/m^2/m"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Min_Tang_Stiff-K_TT_MIN"" Value=""200000"" Unit=""MN/m^2/m"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Moving_interface"" Value=""No"" />");
            xmlString.AppendLine(@"      </InterfaceMaterial>");
            // The spring material's F_of_Eps_diagram parameter names Function 1. This is the
            // AmFunction with Id 1 in the Functions section, whose Name begins with this
            // material's Id, 4.
            xmlString.AppendLine(@"      <SpringMaterial Id=""4"" Name=""Spring1"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFF0000"">");
            xmlString.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""1"" />");
            xmlString.AppendLine(@"      </SpringMaterial>");
            // The first reinforcement material repeats several generator inputs, such as Type of
            // reinforcement and Young's modulus, as flat parameters after the generator. Its
            // Reinf_function points to AmFunction 2, named "5_Reinf_function", which matches this
            // material's Id 5.
            xmlString.AppendLine(@"      <ReinforcementMaterial Id=""5"" Name=""Reinforcement1"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FFA52A2A"">");
            xmlString.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            xmlString.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xmlString.AppendLine(@"        </Generator>");
            // The sub-generator's Name and SubName are both "ReinfTempDep". The
            // "Generate_Parameters" GeneratorParameter lower down names the same pair.
            xmlString.AppendLine(@"        <SubGenerators>");
            xmlString.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            xmlString.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            xmlString.AppendLine(@"          </SubGenerator>");
            xmlString.AppendLine(@"        </SubGenerators>");
            xmlString.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""2"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            xmlString.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Active_in_Compresion"" Value=""True"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Geometrical_Non-Linearity"" Value=""Linear"" />");
            xmlString.AppendLine(@"      </ReinforcementMaterial>");
            // The second reinforcement material differs from the first only in its Id, name,
            // colour, the Type of reinforcement value (Tendon instead of Bar) and its
            // Reinf_function, which points to AmFunction 3, named "6_Reinf_function".
            xmlString.AppendLine(@"      <ReinforcementMaterial Id=""6"" Name=""Reinforcement2"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FF0000FF"">");
            xmlString.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            xmlString.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Tendon"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xmlString.AppendLine(@"        </Generator>");
            xmlString.AppendLine(@"        <SubGenerators>");
            xmlString.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            xmlString.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            xmlString.AppendLine(@"          </SubGenerator>");
            xmlString.AppendLine(@"        </SubGenerators>");
            xmlString.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Tendon"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            xmlString.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            xmlString.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            xmlString.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xmlString.AppendLine(@"        <BoolParameter Name=""Active_in_Compresion"" Value=""True"" />");
            xmlString.AppendLine(@"        <EnumParameter Name=""Geometrical_Non-Linearity"" Value=""Linear"" />");
            xmlString.AppendLine(@"      </ReinforcementMaterial>");
            xmlString.AppendLine(@"    </Materials>");
            // Three boundary conditions follow, all of them on surfaces and all assigned to load
            // case 4. Their units are given attribute by attribute through the matching *Unit
            // attributes. The same quantity can therefore appear in different units in different
            // conditions, as DxCorrDtSpalling does here, with um/year for chlorides and m/day for
            // carbonation.
            xmlString.AppendLine(@"    <BoundaryConditions>");
            // The first chloride condition applies to surface 4. Several of its attributes repeat
            // inputs from its nested generator. ConcreteCover 0.04 m matches
            // Concrete_Cover_Thickness, MaxReinfDepth 0.5 m matches Maximum_Reinforcement_Depth,
            // CLCrit 0.007 matches Critical_Chloride_Concentration, RCorr 4 matches Pitting_Factor
            // and TAverOffset 26 °C matches Temperature. CementMass 100 kg/m^3 equals the
            // generator's Mass_of_Binder of 0.1 ton/m^3.
            xmlString.AppendLine(@"      <AmChlorides Id=""1"" Name=""Chlorides"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""4"" DRef=""5.69611805596357E-14"" DRefUnit=""m^2/sec"" TimeDRef=""20"" TimeDRefUnit=""year"" MCoeff=""0.37"" TimeMCoeff=""30"" TimeMCoeffUnit=""year"" CS=""0.0776"" CLCrit=""0.007"" ConcreteCover=""0.04"" ConcreteCoverUnit=""m"" MaxReinfDepth=""0.5"" MaxReinfDepthUnit=""m"" FTCh=""0.001"" FTChUnit=""MPa"" DxCorrDtSpalling=""37.496304"" DxCorrDtSpallingUnit=""um/year"" RCorr=""4"" ActivateFunction=""False"" Function=""0"" CementMass=""100"" CementMassUnit=""kg/m^3"" TAverOffset=""26"" TAverOffsetUnit=""°C"" ActivateAdvancedParameters=""False"" ParameterA1=""7.44E-05"" ParameterA1Unit=""m"" ParameterA2=""7.3E-06"" ParameterA2Unit=""m"" ParameterA3=""-17.4"" ParameterA3Unit=""m/MPa"" WD=""1000"" WDUnit=""mm"" ParameterB=""9.5"" MaxCorrDt=""30"" MaxCorrDtUnit=""day"" Psi=""1"">");
            // The chloride generator is written as a ChloridesGenerator element with Name
            // "Generate_chlorides", Prototype "ChloridesCond" and SubName "Chlorides". After
            // loading, the test reaches it only through the condition's SubGenerators, using the
            // key that GetGenOrSubGenKey derives.
            xmlString.AppendLine(@"        <ChloridesGenerator Name=""Generate_chlorides"" Prototype=""ChloridesCond"" IsModified=""False"" SubName=""Chlorides"">");
            xmlString.AppendLine(@"          <RealParameter Name=""Mass_of_Binder"" Value=""0.1"" Unit=""ton/m^3"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Water/binder_Ratio"" Value=""0.2"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Cement_Type"" Value=""CEM_I"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Char_Compressive_Strength"" Value=""30"" Unit=""MPa"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Concrete_Cover_Thickness"" Value=""0.04"" Unit=""m"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Maximum_Reinforcement_Depth"" Value=""0.5"" Unit=""m"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Temperature"" Value=""26"" Unit=""°C"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Critical_Chloride_Concentration"" Value=""0.007"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Exposure_Conditions"" Value=""tidal_and_splash"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Corrosivity_Zone"" Value=""coastal_and_industral"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Pitting_Factor"" Value=""4"" />");
            xmlString.AppendLine(@"        </ChloridesGenerator>");
            xmlString.AppendLine(@"      </AmChlorides>");
            // The second chloride condition matches the first in every attribute and generator
            // value except Id, Name and GeometryIds, which is 3 instead of 4. The assertions read
            // this Id 2 condition, and the values they expect are also true of Id 1.
            xmlString.AppendLine(@"      <AmChlorides Id=""2"" Name=""Chlorides (2)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""3"" DRef=""5.69611805596357E-14"" DRefUnit=""m^2/sec"" TimeDRef=""20"" TimeDRefUnit=""year"" MCoeff=""0.37"" TimeMCoeff=""30"" TimeMCoeffUnit=""year"" CS=""0.0776"" CLCrit=""0.007"" ConcreteCover=""0.04"" ConcreteCoverUnit=""m"" MaxReinfDepth=""0.5"" MaxReinfDepthUnit=""m"" FTCh=""0.001"" FTChUnit=""MPa"" DxCorrDtSpalling=""37.496304"" DxCorrDtSpallingUnit=""um/year"" RCorr=""4"" ActivateFunction=""False"" Function=""0"" CementMass=""100"" CementMassUnit=""kg/m^3"" TAverOffset=""26"" TAverOffsetUnit=""°C"" ActivateAdvancedParameters=""False"" ParameterA1=""7.44E-05"" ParameterA1Unit=""m"" ParameterA2=""7.3E-06"" ParameterA2Unit=""m"" ParameterA3=""-17.4"" ParameterA3Unit=""m/MPa"" WD=""1000"" WDUnit=""mm"" ParameterB=""9.5"" MaxCorrDt=""30"" MaxCorrDtUnit=""day"" Psi=""1"">");
            xmlString.AppendLine(@"        <ChloridesGenerator Name=""Generate_chlorides"" Prototype=""ChloridesCond"" IsModified=""False"" SubName=""Chlorides"">");
            xmlString.AppendLine(@"          <RealParameter Name=""Mass_of_Binder"" Value=""0.1"" Unit=""ton/m^3"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Water/binder_Ratio"" Value=""0.2"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Cement_Type"" Value=""CEM_I"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Char_Compressive_Strength"" Value=""30"" Unit=""MPa"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Concrete_Cover_Thickness"" Value=""0.04"" Unit=""m"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Maximum_Reinforcement_Depth"" Value=""0.5"" Unit=""m"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Temperature"" Value=""26"" Unit=""°C"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Critical_Chloride_Concentration"" Value=""0.007"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Exposure_Conditions"" Value=""tidal_and_splash"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Corrosivity_Zone"" Value=""coastal_and_industral"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Pitting_Factor"" Value=""4"" />");
            xmlString.AppendLine(@"        </ChloridesGenerator>");
            xmlString.AppendLine(@"      </AmChlorides>");
            // The carbonation condition also sits on surface 4 and load case 4. Its MaxReinfDepth
            // is 0, where the chloride conditions use 0.5. Its generator is named "Test" and holds
            // three parameters, two real values with units and one enum.
            xmlString.AppendLine(@"      <AmCarbonation Id=""3"" Name=""Carbonation"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""4"" WaterMass=""180"" WaterMassUnit=""kg/m^3"" CementMass=""400"" CementMassUnit=""kg/m^3"" SCMMass=""0"" SCMMassUnit=""kg/m^3"" KCO2=""0.5"" CO2=""0.00036"" RH=""0.6"" ConcreteCover=""0.03"" ConcreteCoverUnit=""m"" MaxReinfDepth=""0"" MaxReinfDepthUnit=""m"" ActivateFunction=""False"" Function=""0"" RHAver=""0.6"" FTCh=""3.5E-06"" FTChUnit=""MPa"" DxCorrDtSpalling=""0.007101216"" DxCorrDtSpallingUnit=""m/day"" RCorr=""3"" ActivateAdvancedParameters=""False"" ParameterA1=""7.44E-05"" ParameterA1Unit=""m"" ParameterA2=""7.3E-06"" ParameterA2Unit=""m"" ParameterA3=""-17.4"" ParameterA3Unit=""m/MPa"" WD=""1000"" WDUnit=""mm"" ParameterB=""9.5"" MaxCorrDt=""30"" MaxCorrDtUnit=""day"" Psi=""1"">");
            xmlString.AppendLine(@"        <CarbonationGenerator Name=""Test"" Prototype=""CarbonationCond"" IsModified=""False"" SubName=""Carbonation"">");
            xmlString.AppendLine(@"          <RealParameter Name=""Bond_Fcu"" Value=""40"" Unit=""kPa"" />");
            xmlString.AppendLine(@"          <RealParameter Name=""Bond_Bar_Diameter"" Value=""2"" Unit=""cm"" />");
            xmlString.AppendLine(@"          <EnumParameter Name=""Bond_quality"" Value=""good"" />");
            xmlString.AppendLine(@"        </CarbonationGenerator>");
            xmlString.AppendLine(@"      </AmCarbonation>");
            xmlString.AppendLine(@"    </BoundaryConditions>");
            // Load cases 1 to 3 carry no Conditions attribute. Load case 4 lists "1, 2, 3", and
            // those are the three conditions whose LoadCase attribute is 4, so the reference holds
            // in both directions.
            xmlString.AppendLine(@"    <LoadCases>");
            xmlString.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            xmlString.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""True"" Color=""#FF0000FF"" />");
            xmlString.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            xmlString.AppendLine(@"      <AmLoadCase Id=""4"" Name=""General"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""General"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""True"" Color=""#FFFFA500"" Conditions=""1, 2, 3"" />");
            xmlString.AppendLine(@"    </LoadCases>");
            // The solver settings are a single AmParameters element with General, ArcLength,
            // LineSearch, ConditionalBreakCriteria and Others child elements. None of them is
            // asserted here.
            xmlString.AppendLine(@"    <SolutionParameters>");
            xmlString.AppendLine(@"      <AmParameters Id=""1"" Name=""Solution parameters"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            xmlString.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            xmlString.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            xmlString.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            xmlString.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            xmlString.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            xmlString.AppendLine(@"      </AmParameters>");
            xmlString.AppendLine(@"    </SolutionParameters>");
            // Each function is a list of coordinates, given as two semicolon-separated series of
            // equal length, three values each. The horizontal series is marked
            // MustBeMonotone="True" and the vertical one is not.
            xmlString.AppendLine(@"    <Functions>");
            xmlString.AppendLine(@"      <AmFunction Id=""1"" Name=""4_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            xmlString.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            xmlString.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            xmlString.AppendLine(@"      </AmFunction>");
            // For this reinforcement function the slope of its first segment is 434.782608695652 /
            // 0.00217391304347826 = 200000 MPa. That equals the 200 GPa Young's modulus of the
            // reinforcement material that references it.
            xmlString.AppendLine(@"      <AmFunction Id=""2"" Name=""5_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            xmlString.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xmlString.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xmlString.AppendLine(@"      </AmFunction>");
            // Apart from Id and Name, this function has the same series as function 2. Both
            // reinforcement materials are defined by the same stress-strain points, even though
            // they reference different function ids.
            xmlString.AppendLine(@"      <AmFunction Id=""3"" Name=""6_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            xmlString.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xmlString.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xmlString.AppendLine(@"      </AmFunction>");
            xmlString.AppendLine(@"    </Functions>");
            xmlString.AppendLine(@"    <Layers>");
            // The only layer lists every id in the geometry: points 1-8, curves 1-12, surfaces 1-6
            // and solid 1. Each geometry element names Layer 1, so the two sides agree.
            xmlString.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""0"" IsTransparent=""False"" Color=""#FF808080"" IsActive=""True"" Points=""1, 2, 3, 4, 5, 6, 7, 8"" Curves=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12"" Surfaces=""1, 2, 3, 4, 5, 6"" Solids=""1"" />");
            xmlString.AppendLine(@"    </Layers>");
            xmlString.AppendLine(@"  </Data>");

            // Setting up.
            Prep.Settings.ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Transport;

            // Test.
            DeserializeHelper.DeserializeSerializeDeserialize(xmlString);
            // This check runs after the helper call that received the builder. The analysis type
            // was already set to Transport on ProjectSettings.Instance before that call, so any
            // code reading the setting during loading saw Transport. That setting lives on a
            // shared instance rather than a local, so it remains in place for whatever runs after
            // this method.
            DeserializeHelper.CheckGeometryValidity();
            // The index 2 equals the Id attribute of the second AmChlorides element. The `as` cast
            // yields null if the stored entry is of another type, and the next statement would
            // then throw a NullReferenceException instead of failing an assertion.
            Data.AnalyticModel.AmChlorides chlorides = Prep.Data.Storage.DataCenter.Instance.AmConditions[2] as Data.AnalyticModel.AmChlorides;
            // The lookup key comes from two parts, the condition's Prototype and the GeneratorName
            // held by its GenerateChloridesParameter. The generator is therefore found the same
            // way the data model finds it, not by a name hard-coded here.
            string genKey = Data.Templating.TemplatesManager.GetGenOrSubGenKey(
                chlorides.Prototype, chlorides.GenerateChloridesParameter.GeneratorName);
            // SubGenerators holds template generators typed on AmCondition. The generic argument
            // in the declared type below has to match it.
            Data.Templating.TemplateGenerator<Data.AnalyticModel.AmCondition> gen = chlorides.SubGenerators[genKey];
            // Mass_of_Binder is checked twice: here for its ConvertedValue and in the next
            // assertion for its Unit. For the test to pass, the value and the unit "ton/m^3" must
            // both come back as written in the XML, 0.1 with the unit unchanged.
            Assert.AreEqual(
                (gen.Parameters["Mass_of_Binder"] as Data.Templating.RealTemplateParameter<Data.AnalyticModel.AmCondition>).ConvertedValue, 0.1);
            Assert.AreEqual(
                (gen.Parameters["Mass_of_Binder"] as Data.Templating.RealTemplateParameter<Data.AnalyticModel.AmCondition>).Unit, "ton/m^3");
            // Water/binder_Ratio is read through GetValue without a cast to RealTemplateParameter,
            // so only the value, 0.2, is compared here and no unit is checked.
            Assert.AreEqual(gen.Parameters["Water/binder_Ratio"].GetValue(), 0.2);
            // The d suffix makes the expected value the double 4.0 rather than the int 4. Where
            // Assert.AreEqual compares as object, a boxed double and a boxed int with the same
            // numeric value are not equal.
            Assert.AreEqual(gen.Parameters["Pitting_Factor"].GetValue(), 4d);
            // Enum parameters come back through GetValue as their text. The expected string must
            // match the Corrosivity_Zone value in the fixture character for character.
            Assert.AreEqual(gen.Parameters["Corrosivity_Zone"].GetValue(), "coastal_and_industral");

            // The index 3 equals the Id attribute of the AmCarbonation element. As with the
            // chloride lookup, a cast to the wrong type gives null, and the key derivation on the
            // next line would then throw.
            Data.AnalyticModel.AmCarbonation carbonation = Prep.Data.Storage.DataCenter.Instance.AmConditions[3] as Data.AnalyticModel.AmCarbonation;
            // The same key helper is reused, this time with the carbonation Prototype and the
            // GeneratorName from GenerateCarbonationParameter. genKey is overwritten, so the
            // chloride key is gone from this point on.
            genKey = Data.Templating.TemplatesManager.GetGenOrSubGenKey(
                carbonation.Prototype, carbonation.GenerateCarbonationParameter.GeneratorName);
            Data.Templating.TemplateGenerator<Data.AnalyticModel.AmCondition> gen2 = carbonation.SubGenerators[genKey];
            // Bond_Fcu is expected as 40 with unit "kPa" and Bond_Bar_Diameter as 2 with unit
            // "cm", the values and units written in the CarbonationGenerator. A kPa or cm value
            // that came back converted to some other unit would fail here.
            Assert.AreEqual(
                (gen2.Parameters["Bond_Fcu"] as Data.Templating.RealTemplateParameter<Data.AnalyticModel.AmCondition>).ConvertedValue, 40);
            Assert.AreEqual(
                (gen2.Parameters["Bond_Fcu"] as Data.Templating.RealTemplateParameter<Data.AnalyticModel.AmCondition>).Unit, "kPa");
            Assert.AreEqual(
                (gen2.Parameters["Bond_Bar_Diameter"] as Data.Templating.RealTemplateParameter<Data.AnalyticModel.AmCondition>).ConvertedValue, 2);
            Assert.AreEqual(
                (gen2.Parameters["Bond_Bar_Diameter"] as Data.Templating.RealTemplateParameter<Data.AnalyticModel.AmCondition>).Unit, "cm");
            // Bond_quality is the only enum in the carbonation generator, and its text "good" has
            // to come back unchanged. This is the last check, so all three of the generator's
            // parameters are covered.
            Assert.AreEqual(gen2.Parameters["Bond_quality"].GetValue(), "good");
        }
    }
}
