/*
 * Checks that ASR boundary conditions keep the parameters of their ASR generator when a project is
 * read from XML. The test builds one XML document line by line: a unit cube solid with its points,
 * edges and faces, six materials, three AmASR conditions placed on three faces, four load cases,
 * solution parameters, three tabulated functions and one layer. It sets the shared analysis type,
 * passes the text to DeserializeHelper and checks the geometry. It then takes one condition from
 * the DataCenter singleton and asserts the values and units inside its generator. Ids in the XML
 * point at each other, so changing one element usually means changing its partners too.
 */
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// The test passes only if no call before the asserts throws and all five Assert.AreEqual
        /// checks hold.
        /// </summary>
        [TestMethod]
        public void DeserializeAmASR_Generators()
        {
            // The whole project document is collected in one builder. Each AppendLine adds its
            // text followed by a line terminator. Inside the verbatim strings, a doubled quote
            // stands for one quote character, so Id=""1"" becomes Id="1" in the XML.
            StringBuilder xml = new StringBuilder();
            // The root element Data holds every section of the project: Geometry, Materials,
            // BoundaryConditions, LoadCases, SolutionParameters, Functions and Layers.
            xml.AppendLine(@"<Data>");
            xml.AppendLine(@"    <Geometry>");
            xml.AppendLine(@"      <Points>");
            // Each Point gives its coordinates in XYZ and lists, in Curves, the ids of the line
            // segments that touch it. For point 1, curves 1 and 9 start there (S="1") and curve 4
            // ends there (E="1"), so it lists "1, 4, 9". Keep both sides in step if an edge is
            // added or moved.
            xml.AppendLine(@"        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 0"" Curves=""1, 4, 9"" />");
            xml.AppendLine(@"        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 0"" Curves=""1, 2, 10"" />");
            xml.AppendLine(@"        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 1"" Curves=""2, 3, 11"" />");
            xml.AppendLine(@"        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 1"" Curves=""3, 4, 12"" />");
            // Points 5 to 8 repeat points 1 to 4 shifted to y = 1, so the eight points are the
            // corners of a cube with side 1.
            xml.AppendLine(@"        <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""0, 1, 0"" Curves=""5, 8, 9"" />");
            xml.AppendLine(@"        <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""1, 1, 0"" Curves=""5, 6, 10"" />");
            xml.AppendLine(@"        <Point Id=""7"" Flag=""1"" Layer=""1"" XYZ=""1, 1, 1"" Curves=""6, 7, 11"" />");
            xml.AppendLine(@"        <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""0, 1, 1"" Curves=""7, 8, 12"" />");
            xml.AppendLine(@"      </Points>");
            xml.AppendLine(@"      <Curves>");
            // Each LineSegment joins point S to point E and lists in Surfaces the faces that use
            // it. Curve 1 runs from point 1 to point 2 and lies in surface 1 (edges 1, 2, 3, 4)
            // and surface 3 (edges 1, 10, 5, 9), which matches "1, 3".
            xml.AppendLine(@"        <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" />");
            xml.AppendLine(@"        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1, 4"" />");
            xml.AppendLine(@"        <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1, 5"" />");
            xml.AppendLine(@"        <LineSegment Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""1"" Surfaces=""1, 6"" />");
            // Curves 5 to 8 form the same closed ring as curves 1 to 4, but on the y = 1 points:
            // 5→6→7→8→5.
            xml.AppendLine(@"        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""5"" E=""6"" Surfaces=""2, 3"" />");
            xml.AppendLine(@"        <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""6"" E=""7"" Surfaces=""2, 4"" />");
            xml.AppendLine(@"        <LineSegment Id=""7"" Flag=""1"" Layer=""1"" S=""7"" E=""8"" Surfaces=""2, 5"" />");
            xml.AppendLine(@"        <LineSegment Id=""8"" Flag=""1"" Layer=""1"" S=""8"" E=""5"" Surfaces=""2, 6"" />");
            // Curves 9 to 12 are the vertical edges. Each joins a y = 0 corner to the corner above
            // it, for example point 1 to point 5.
            xml.AppendLine(@"        <LineSegment Id=""9"" Flag=""1"" Layer=""1"" S=""1"" E=""5"" Surfaces=""3, 6"" />");
            xml.AppendLine(@"        <LineSegment Id=""10"" Flag=""1"" Layer=""1"" S=""2"" E=""6"" Surfaces=""3, 4"" />");
            xml.AppendLine(@"        <LineSegment Id=""11"" Flag=""1"" Layer=""1"" S=""3"" E=""7"" Surfaces=""4, 5"" />");
            xml.AppendLine(@"        <LineSegment Id=""12"" Flag=""1"" Layer=""1"" S=""4"" E=""8"" Surfaces=""5, 6"" />");
            xml.AppendLine(@"      </Curves>");
            xml.AppendLine(@"      <Surfaces>");
            // OuterBoundaryEdges lists the face's edges in loop order. For surface 1 that is
            // 1→2→3→4, closing back at point 1. The Conditions attribute names the boundary
            // conditions placed on the face. Surface 1 carries condition 2, and the AmASR with Id
            // 2 names GeometryIds="1" in return.
            xml.AppendLine(@"        <PolygonalSurface Id=""1"" Flag=""1"" Conditions=""2"" Layer=""1"" OuterBoundaryEdges=""1, 2, 3, 4"" Solids=""1"" />");
            // Surfaces 2, 5 and 6 have no Conditions attribute, and no AmASR names them in
            // GeometryIds.
            xml.AppendLine(@"        <PolygonalSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""5, 6, 7, 8"" Solids=""1"" />");
            // Surface 3 carries condition 3, which names GeometryIds="3". On the next line,
            // surface 4 carries condition 1, which names GeometryIds="4". Each of the three ASR
            // conditions therefore sits on exactly one face.
            xml.AppendLine(@"        <PolygonalSurface Id=""3"" Flag=""1"" Conditions=""3"" Layer=""1"" OuterBoundaryEdges=""1, 10, 5, 9"" Solids=""1"" />");
            xml.AppendLine(@"        <PolygonalSurface Id=""4"" Flag=""1"" Conditions=""1"" Layer=""1"" OuterBoundaryEdges=""2, 11, 6, 10"" Solids=""1"" />");
            xml.AppendLine(@"        <PolygonalSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 12, 7, 11"" Solids=""1"" />");
            xml.AppendLine(@"        <PolygonalSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""4, 9, 8, 12"" Solids=""1"" />");
            xml.AppendLine(@"      </Surfaces>");
            xml.AppendLine(@"      <Solids>");
            // The solid is closed by all six faces, and each face lists Solids="1" back.
            xml.AppendLine(@"        <FacetedBrep Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""1, 2, 3, 4, 5, 6"" />");
            xml.AppendLine(@"      </Solids>");
            xml.AppendLine(@"    </Geometry>");
            xml.AppendLine(@"    <Materials>");
            // Each material element gives its Id, Name, Prototype and display Color as an ARGB hex
            // string. Its children are one Generator, an optional SubGenerators block, and then
            // typed parameters. The prototype name appears on the element, on the Generator and
            // again in the Material_Prototype enum parameter.
            xml.AppendLine(@"      <ConcreteMaterial Id=""1"" Name=""Concrete1"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF808080"">");
            // This Generator has child parameters. The second concrete material uses a
            // self-closing Generator instead, so the data contains both forms.
            xml.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">");
            xml.AppendLine(@"          <EnumParameter Name=""StrengthClass"" Value=""12/15"" />");
            xml.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xml.AppendLine(@"        </Generator>");
            // Each SubGenerator has a Name and a SubName. A GeneratorParameter further down refers
            // to it: the GeneratorParameter's SubGenerator attribute holds the Name, and its
            // GeneratorSubName holds the SubName. For this first entry both are "GFf", matching
            // Generate_GFf below.
            xml.AppendLine(@"        <SubGenerators>");
            xml.AppendLine(@"          <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">");
            xml.AppendLine(@"            <EnumParameter Name=""Type"" Value=""BC48"" />");
            xml.AppendLine(@"            <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />");
            xml.AppendLine(@"            <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />");
            xml.AppendLine(@"            <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />");
            xml.AppendLine(@"            <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />");
            xml.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />");
            xml.AppendLine(@"            <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />");
            // The real parameters inside a sub-generator can carry a Unit, just like the ones at
            // material level.
            xml.AppendLine(@"            <RealParameter Name=""Calculated_GFF"" Value=""0"" Unit=""N/mm"" />");
            xml.AppendLine(@"            <RealParameter Name=""Calculated_WFF"" Value=""0"" Unit=""mm"" />");
            xml.AppendLine(@"          </SubGenerator>");
            // Here Name and SubName differ. The GeneratorParameter further down uses the long Name
            // in its SubGenerator attribute and "ConcreteTempDep" in GeneratorSubName, so it shows
            // which attribute pairs with which.
            xml.AppendLine(@"          <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">");
            xml.AppendLine(@"            <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />");
            xml.AppendLine(@"          </SubGenerator>");
            xml.AppendLine(@"        </SubGenerators>");
            // After the generators come the material's own parameters. RealParameter may have a
            // Unit, and Poisson's ratio has none. BoolParameter values are written as "True" or
            // "False".
            xml.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />");
            xml.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />");
            xml.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />");
            xml.AppendLine(@"        <RealParameter Name=""GFF"" Value=""1.7"" Unit=""N/mm"" />");
            xml.AppendLine(@"        <RealParameter Name=""WFF"" Value=""3.5"" Unit=""mm"" />");
            // This GeneratorParameter sits among the ordinary parameters and links to the "GFf"
            // sub-generator defined above.
            xml.AppendLine(@"        <GeneratorParameter Name=""Generate_GFf"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />");
            xml.AppendLine(@"        <RealParameter Name=""Fixed crack"" Value=""1"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Crack_Spacing"" Value=""0.05"" Unit=""m"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />");
            xml.AppendLine(@"        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate shear factor"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Shear factor"" Value=""20"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Unloading factor"" Value=""0"" />");
            xml.AppendLine(@"        <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />");
            xml.AppendLine(@"        <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />");
            xml.AppendLine(@"        <RealParameter Name=""Fc reduction"" Value=""0.5"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate crush band min"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />");
            xml.AppendLine(@"        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />");
            xml.AppendLine(@"        <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />");
            xml.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate substepping"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Substeps per Ft"" Value=""3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Max substeps"" Value=""20"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Limit tau crack"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Radial cracks"" Value=""10"" />");
            xml.AppendLine(@"        <RealParameter Name=""Beta fatigue"" Value=""0.06"" />");
            xml.AppendLine(@"        <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />");
            // This links to the sub-generator whose SubName is "ConcreteTempDep".
            xml.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />");
            // These FunctionParameters have no Function attribute. The spring and reinforcement
            // materials do set Function to an AmFunction id.
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_E"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_FT"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_FC"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_FC0"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_WD"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function for EPS CP"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_GF"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_EPS_T"" />");
            xml.AppendLine(@"      </ConcreteMaterial>");
            // This concrete uses a different prototype, so its parameter list differs from the
            // first concrete. It has no SubGenerators block, and its Generator has no children.
            xml.AppendLine(@"      <ConcreteMaterial Id=""2"" Name=""Concrete 2"" Flag=""1"" Prototype=""CC3DNonLinCementitious3"" IsModified=""False"" Color=""#FF008000"">");
            xml.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious3"" IsModified=""False"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Poisson's ratio"" Value=""0.3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""3"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""FT multiplier"" Value=""1.225"" />");
            xml.AppendLine(@"        <RealParameter Name=""Fracture energy Gf"" Value=""1.83E-05"" Unit=""MN/m"" />");
            xml.AppendLine(@"        <RealParameter Name=""Fixed crack"" Value=""1"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Crack_Spacing"" Value=""0.05"" Unit=""m"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />");
            xml.AppendLine(@"        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate shear factor"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Shear factor"" Value=""20"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Unloading factor"" Value=""0"" />");
            xml.AppendLine(@"        <RealParameter Name=""Compression strength Fc"" Value=""-25"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Onset of crushing Fc0"" Value=""-20"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Threshold_Plastic_Vol_Strain-EPS_VP"" Value=""0.0006538"" />");
            xml.AppendLine(@"        <RealParameter Name=""Softening parameter SOFT T"" Value=""0.002"" />");
            xml.AppendLine(@"        <RealParameter Name=""Plastic potential parameter A"" Value=""5.436344"" />");
            xml.AppendLine(@"        <RealParameter Name=""Plastic potential parameter B"" Value=""-6.563421"" />");
            xml.AppendLine(@"        <RealParameter Name=""Plastic potential parameter C"" Value=""-3.25626"" />");
            xml.AppendLine(@"        <RealParameter Name=""Plastic potential order ORDER"" Value=""3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Localization parameter X_LOC_COMP"" Value=""1"" />");
            xml.AppendLine(@"        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />");
            xml.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""0.0025"" Unit=""kton/m^3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Activate substepping"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Substeps per Ft"" Value=""3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Max substeps"" Value=""20"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Limit tau crack"" Value=""False"" />");
            xml.AppendLine(@"        <RealParameter Name=""Radial cracks"" Value=""10"" />");
            xml.AppendLine(@"      </ConcreteMaterial>");
            // This interface material uses Prototype "Interface", while its Material_Prototype
            // enum says "CCInterface". The two fields are separate values in the data.
            xml.AppendLine(@"      <InterfaceMaterial Id=""3"" Name=""Interface1"" Flag=""1"" Prototype=""Interface"" IsModified=""False"" Color=""#FFFFFF00"">");
            xml.AppendLine(@"        <Generator Name=""Main"" Prototype=""Interface"" IsModified=""False"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCInterface"" />");
            xml.AppendLine(@"        <RealParameter Name=""Normal_Stiffness-K_NN"" Value=""200000000"" Unit=""MN/m^2/m"" />");
            xml.AppendLine(@"        <RealParameter Name=""Tangential_Stiffness-K_TT"" Value=""200000000"" Unit=""MN/m^2/m"" />");
            xml.AppendLine(@"        <RealParameter Name=""Cohesion"" Value=""1"" Unit=""MPa"" />");
            xml.AppendLine(@"        <RealParameter Name=""Friction_Coeficient"" Value=""0.1"" />");
            xml.AppendLine(@"        <RealParameter Name=""Tension strength Ft"" Value=""0.3"" Unit=""MPa"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Elipse_in_tension"" Value=""True"" />");
            xml.AppendLine(@"        <BoolParameter Name=""User_Defined_Softening_Hardening"" Value=""False"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Tension_Soft_Hard_Function"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Cohesion_Soft_Hard_Function"" />");
            xml.AppendLine(@"        <RealParameter Name=""Min_Norm_Stiff-K_NN_MIN"" Value=""200000"" Unit=""MN/m^2/m"" />");
            xml.AppendLine(@"        <RealParameter Name=""Min_Tang_Stiff-K_TT_MIN"" Value=""200000"" Unit=""MN/m^2/m"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Moving_interface"" Value=""No"" />");
            xml.AppendLine(@"      </InterfaceMaterial>");
            // This spring material's stiffness curve comes from a function id and not from inline
            // values.
            xml.AppendLine(@"      <SpringMaterial Id=""4"" Name=""Spring1"" Flag=""1"" Prototype=""Spring"" IsModified=""False"" Color=""#FFFF0000"">");
            xml.AppendLine(@"        <Generator Name=""Main"" Prototype=""Spring"" IsModified=""False"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCSpringMaterial"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Spring_Non_Linearity"" Value=""NONLINEAR"" />");
            xml.AppendLine(@"        <RealParameter Name=""Initial_Stiffness_K"" Value=""1000"" Unit=""MPa"" />");
            // Function="1" refers to the AmFunction with Id 1 in the Functions section. In this
            // data that function's name begins with "4_", which is this material's Id.
            xml.AppendLine(@"        <FunctionParameter Name=""F_of_Eps_diagram"" Function=""1"" />");
            xml.AppendLine(@"      </SpringMaterial>");
            // In this reinforcement material, "Type of reinforcement" and "Young's modulus" appear
            // both inside the Generator and again at material level, with equal values.
            xml.AppendLine(@"      <ReinforcementMaterial Id=""5"" Name=""Reinforcement1"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FFA52A2A"">");
            xml.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            xml.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            xml.AppendLine(@"          <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xml.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            xml.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            xml.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            xml.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            xml.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xml.AppendLine(@"        </Generator>");
            xml.AppendLine(@"        <SubGenerators>");
            // This is the only sub-generator of this material, and the GeneratorParameter
            // "Generate_Parameters" below refers to it by the name "ReinfTempDep" in both
            // attributes.
            xml.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            xml.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            xml.AppendLine(@"          </SubGenerator>");
            xml.AppendLine(@"        </SubGenerators>");
            xml.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Bar"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            xml.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            // This uses AmFunction 2, named "5_Reinf_function" to match material Id 5.
            xml.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""2"" />");
            xml.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            xml.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            xml.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            xml.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            // The density here is given in kg/m^3, while the concrete materials give theirs in
            // kton/m^3. The Unit attribute travels with each value.
            xml.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Active_in_Compresion"" Value=""True"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Geometrical_Non-Linearity"" Value=""Linear"" />");
            xml.AppendLine(@"      </ReinforcementMaterial>");
            // This material differs from material 5 only in Id, Name and Color, in "Type of
            // reinforcement" being Tendon instead of Bar, and in using function 3.
            xml.AppendLine(@"      <ReinforcementMaterial Id=""6"" Name=""Reinforcement2"" Flag=""1"" Prototype=""CCReinforcement"" IsModified=""False"" Color=""#FF0000FF"">");
            xml.AppendLine(@"        <Generator Name=""EuroCode 2"" Prototype=""CCReinforcement"" IsModified=""False"">");
            xml.AppendLine(@"          <EnumParameter Name=""Type of reinforcement"" Value=""Tendon"" />");
            xml.AppendLine(@"          <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            xml.AppendLine(@"          <RealParameter Name=""Characteristic yield strength f_yk"" Value=""500"" Unit=""MPa"" />");
            xml.AppendLine(@"          <EnumParameter Name=""Class of reinforcement"" Value=""A"" />");
            xml.AppendLine(@"          <RealParameter Name=""Epsilon u_k"" Value=""0.025"" />");
            xml.AppendLine(@"          <RealParameter Name=""Parameter k"" Value=""1.05"" />");
            xml.AppendLine(@"          <EnumParameter Name=""GenerateFor"" Value=""Design"" />");
            xml.AppendLine(@"        </Generator>");
            xml.AppendLine(@"        <SubGenerators>");
            xml.AppendLine(@"          <SubGenerator Name=""ReinfTempDep"" Prototype=""CCReinforcement"" IsModified=""False"" SubName=""ReinfTempDep"">");
            xml.AppendLine(@"            <EnumParameter Name=""Reinf_type"" Value=""hot_rolled_steel"" />");
            xml.AppendLine(@"          </SubGenerator>");
            xml.AppendLine(@"        </SubGenerators>");
            xml.AppendLine(@"        <EnumParameter Name=""Type of reinforcement"" Value=""Tendon"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Material_Prototype"" Value=""CCReinforcement"" />");
            xml.AppendLine(@"        <RealParameter Name=""Young's modulus"" Value=""200"" Unit=""GPa"" />");
            // This uses AmFunction 3, named "6_Reinf_function".
            xml.AppendLine(@"        <FunctionParameter Name=""Reinf_function"" Function=""3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Bauschinger exp R"" Value=""0.7"" />");
            xml.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C1"" Value=""500"" Unit=""MN/m^2"" />");
            xml.AppendLine(@"        <RealParameter Name=""Menegotto Pinto C2"" Value=""50"" />");
            xml.AppendLine(@"        <GeneratorParameter Name=""Generate_Parameters"" SubGenerator=""ReinfTempDep"" GeneratorSubName=""ReinfTempDep"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_F_Multiplier"" />");
            xml.AppendLine(@"        <FunctionParameter Name=""Function_for_Reinf_EPS_T"" />");
            xml.AppendLine(@"        <RealParameter Name=""Rho density"" Value=""7850"" Unit=""kg/m^3"" />");
            xml.AppendLine(@"        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />");
            xml.AppendLine(@"        <BoolParameter Name=""Active_in_Compresion"" Value=""True"" />");
            xml.AppendLine(@"        <EnumParameter Name=""Geometrical_Non-Linearity"" Value=""Linear"" />");
            xml.AppendLine(@"      </ReinforcementMaterial>");
            xml.AppendLine(@"    </Materials>");
            // The BoundaryConditions section holds the three AmASR conditions that the assertions
            // at the end read from.
            xml.AppendLine(@"    <BoundaryConditions>");
            // An AmASR attaches to load case 4 and, because SubjectType is Surface, to the surface
            // ids in GeometryIds, here surface 4. Most numeric attributes have a companion
            // attribute with a Unit suffix, such as UC with UCUnit="K". The three conditions
            // differ only in Id, Name and GeometryIds.
            xml.AppendLine(@"      <AmASR Id=""1"" Name=""ASR"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""4"" UC=""5400"" UCUnit=""K"" UL=""9400"" ULUnit=""K"" TauC0=""80"" TauC0Unit=""day"" TauL0=""145"" TauL0Unit=""day"" Theta0=""38"" Theta0Unit=""°C"" ActivateFunction=""False"" Function=""0"" SandMass=""1613.4"" SandMassUnit=""kg/m^3"" ReqAlkaliPerReactiveSilica=""0.154"" ProportionReactiveSilica=""0.218"" ProportionReactiveParticlesInSand=""0.3"" ASRMeassuredASRStrain=""1E-06"" ASRMeassuredASRStrainUnit=""m^3/kg"" TresholdAlkaliInConcrete=""3.7"" TresholdAlkaliInConcreteUnit=""kg/m^3"" TotalAlkaliInMortar=""6.2"" TotalAlkaliInMortarUnit=""kg/m^3"" StepTimeINCR=""30"" StepTimeINCRUnit=""day"" MaxNumberOfIters=""30"" BetaShapeFactor=""-2"" ASRMode=""applyAll"" InitStrains=""False"" InitStresses=""False"" InitStressesDirect=""False"" InitStressesIndirect=""False"" ReductionE=""False"" ReductionFT=""False"" ReductionGF=""False"" ReductionAll=""False"" SL=""-0.3"" SLUnit=""MPa"" SU=""-10"" SUUnit=""MPa"" BetaE=""0.1"" BetaFT=""0.6"" BetaGF=""0.6"" TAverOffset=""25"" TAverOffsetUnit=""°C"" HMin=""0.75"" HAver=""0.8"">");
            // This ASR generator holds the parameters that the test checks: Bond_Fcu 2 MPa,
            // Bond_Bar_Diameter 3 mm and Bond_quality "good". Its Prototype "ASRCond" and SubName
            // "ASR" are what lets the condition's generator entry be found after loading.
            xml.AppendLine(@"        <ASRGenerator Name=""Test"" Prototype=""ASRCond"" IsModified=""False"" SubName=""ASR"">");
            xml.AppendLine(@"          <RealParameter Name=""Bond_Fcu"" Value=""2"" Unit=""MPa"" />");
            xml.AppendLine(@"          <RealParameter Name=""Bond_Bar_Diameter"" Value=""3"" Unit=""mm"" />");
            xml.AppendLine(@"          <EnumParameter Name=""Bond_quality"" Value=""good"" />");
            xml.AppendLine(@"        </ASRGenerator>");
            xml.AppendLine(@"      </AmASR>");
            // The second condition carries the same generator values as the first and third. So
            // the assertions give the same result whichever of the three the lookup with key 2
            // returns.
            xml.AppendLine(@"      <AmASR Id=""2"" Name=""ASR (2)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""1"" UC=""5400"" UCUnit=""K"" UL=""9400"" ULUnit=""K"" TauC0=""80"" TauC0Unit=""day"" TauL0=""145"" TauL0Unit=""day"" Theta0=""38"" Theta0Unit=""°C"" ActivateFunction=""False"" Function=""0"" SandMass=""1613.4"" SandMassUnit=""kg/m^3"" ReqAlkaliPerReactiveSilica=""0.154"" ProportionReactiveSilica=""0.218"" ProportionReactiveParticlesInSand=""0.3"" ASRMeassuredASRStrain=""1E-06"" ASRMeassuredASRStrainUnit=""m^3/kg"" TresholdAlkaliInConcrete=""3.7"" TresholdAlkaliInConcreteUnit=""kg/m^3"" TotalAlkaliInMortar=""6.2"" TotalAlkaliInMortarUnit=""kg/m^3"" StepTimeINCR=""30"" StepTimeINCRUnit=""day"" MaxNumberOfIters=""30"" BetaShapeFactor=""-2"" ASRMode=""applyAll"" InitStrains=""False"" InitStresses=""False"" InitStressesDirect=""False"" InitStressesIndirect=""False"" ReductionE=""False"" ReductionFT=""False"" ReductionGF=""False"" ReductionAll=""False"" SL=""-0.3"" SLUnit=""MPa"" SU=""-10"" SUUnit=""MPa"" BetaE=""0.1"" BetaFT=""0.6"" BetaGF=""0.6"" TAverOffset=""25"" TAverOffsetUnit=""°C"" HMin=""0.75"" HAver=""0.8"">");
            xml.AppendLine(@"        <ASRGenerator Name=""Test"" Prototype=""ASRCond"" IsModified=""False"" SubName=""ASR"">");
            xml.AppendLine(@"          <RealParameter Name=""Bond_Fcu"" Value=""2"" Unit=""MPa"" />");
            xml.AppendLine(@"          <RealParameter Name=""Bond_Bar_Diameter"" Value=""3"" Unit=""mm"" />");
            xml.AppendLine(@"          <EnumParameter Name=""Bond_quality"" Value=""good"" />");
            xml.AppendLine(@"        </ASRGenerator>");
            xml.AppendLine(@"      </AmASR>");
            // The third condition sits on surface 3, which lists Conditions="3" back.
            xml.AppendLine(@"      <AmASR Id=""3"" Name=""ASR (3)"" Flag=""1"" AutomaticName=""True"" LoadCase=""4"" SubjectType=""Surface"" GeometryIds=""3"" UC=""5400"" UCUnit=""K"" UL=""9400"" ULUnit=""K"" TauC0=""80"" TauC0Unit=""day"" TauL0=""145"" TauL0Unit=""day"" Theta0=""38"" Theta0Unit=""°C"" ActivateFunction=""False"" Function=""0"" SandMass=""1613.4"" SandMassUnit=""kg/m^3"" ReqAlkaliPerReactiveSilica=""0.154"" ProportionReactiveSilica=""0.218"" ProportionReactiveParticlesInSand=""0.3"" ASRMeassuredASRStrain=""1E-06"" ASRMeassuredASRStrainUnit=""m^3/kg"" TresholdAlkaliInConcrete=""3.7"" TresholdAlkaliInConcreteUnit=""kg/m^3"" TotalAlkaliInMortar=""6.2"" TotalAlkaliInMortarUnit=""kg/m^3"" StepTimeINCR=""30"" StepTimeINCRUnit=""day"" MaxNumberOfIters=""30"" BetaShapeFactor=""-2"" ASRMode=""applyAll"" InitStrains=""False"" InitStresses=""False"" InitStressesDirect=""False"" InitStressesIndirect=""False"" ReductionE=""False"" ReductionFT=""False"" ReductionGF=""False"" ReductionAll=""False"" SL=""-0.3"" SLUnit=""MPa"" SU=""-10"" SUUnit=""MPa"" BetaE=""0.1"" BetaFT=""0.6"" BetaGF=""0.6"" TAverOffset=""25"" TAverOffsetUnit=""°C"" HMin=""0.75"" HAver=""0.8"">");
            xml.AppendLine(@"        <ASRGenerator Name=""Test"" Prototype=""ASRCond"" IsModified=""False"" SubName=""ASR"">");
            xml.AppendLine(@"          <RealParameter Name=""Bond_Fcu"" Value=""2"" Unit=""MPa"" />");
            xml.AppendLine(@"          <RealParameter Name=""Bond_Bar_Diameter"" Value=""3"" Unit=""mm"" />");
            xml.AppendLine(@"          <EnumParameter Name=""Bond_quality"" Value=""good"" />");
            xml.AppendLine(@"        </ASRGenerator>");
            xml.AppendLine(@"      </AmASR>");
            xml.AppendLine(@"    </BoundaryConditions>");
            // There are four load cases. Only Id 4 lists conditions, and its "1, 2, 3" matches
            // LoadCase="4" on each AmASR.
            xml.AppendLine(@"    <LoadCases>");
            xml.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            xml.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""True"" Color=""#FF0000FF"" />");
            xml.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            // Conditions here must name existing AmASR ids. If you add a fourth ASR condition, add
            // its id here, and to the Conditions attribute of its surface.
            xml.AppendLine(@"      <AmLoadCase Id=""4"" Name=""General"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""General"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""True"" Color=""#FFFFA500"" Conditions=""1, 2, 3"" />");
            xml.AppendLine(@"    </LoadCases>");
            xml.AppendLine(@"    <SolutionParameters>");
            // The solution parameters are not asserted here, but they are part of the document
            // that gets loaded.
            xml.AppendLine(@"      <AmParameters Id=""1"" Name=""Solution parameters"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            // General, ArcLength, LineSearch, ConditionalBreakCriteria and Others are child
            // elements holding the settings as attributes. The criteria come in numbered sets, _1
            // to _4.
            xml.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            xml.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />");
            xml.AppendLine(@"        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />");
            xml.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />");
            xml.AppendLine(@"        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />");
            xml.AppendLine(@"      </AmParameters>");
            xml.AppendLine(@"    </SolutionParameters>");
            xml.AppendLine(@"    <Functions>");
            // Because IsDefinedByListOfCoords is True, the function is given as paired coordinate
            // lists. HorizontalSeries and VerticalSeries each hold three semicolon-separated
            // numbers, and the nth numbers of the two lists form one point. For example, the first
            // point is f = -37 with eps = -0.001. The horizontal series is marked MustBeMonotone,
            // and -37; 0; 2.17 does increase.
            xml.AppendLine(@"      <AmFunction Id=""1"" Name=""4_F_of_Eps_diagram"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            xml.AppendLine(@"        <HorizontalSeries Name=""f"" MustBeMonotone=""True"">-37; 0; 2.17</HorizontalSeries>");
            xml.AppendLine(@"        <VerticalSeries Name=""eps"" IsShown=""True"" Color=""#FFFF0000"" MustBeMonotone=""False"">-0.001; 0; 5.8E-05</VerticalSeries>");
            xml.AppendLine(@"      </AmFunction>");
            xml.AppendLine(@"      <AmFunction Id=""2"" Name=""5_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            // The second point gives Sigma/Eps = 434.782608695652 / 0.00217391304347826 ≈ 200000
            // MPa. That equals the 200 GPa Young's modulus of the reinforcement materials that use
            // this function.
            xml.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine(@"      </AmFunction>");
            xml.AppendLine(@"      <AmFunction Id=""3"" Name=""6_Reinf_function"" FunctionType=""Total"" CanChangeFunctionType=""False"" IsDefinedByListOfCoords=""True"" EquationSamplesCount=""10"">");
            // Function 3 has the same coordinates as function 2. Only its Id and Name differ.
            xml.AppendLine(@"        <HorizontalSeries Name=""Eps"" MustBeMonotone=""True"">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine(@"        <VerticalSeries Name=""Sigma"" IsShown=""True"" Color=""#FFFF0000"" Unit=""MPa"" MustBeMonotone=""False"">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine(@"      </AmFunction>");
            xml.AppendLine(@"    </Functions>");
            xml.AppendLine(@"    <Layers>");
            // The single layer lists every point, curve, surface and solid, and each geometry
            // element above names Layer="1" in return.
            xml.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""0"" IsTransparent=""False"" Color=""#FF808080"" IsActive=""True"" Points=""1, 2, 3, 4, 5, 6, 7, 8"" Curves=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12"" Surfaces=""1, 2, 3, 4, 5, 6"" Solids=""1"" />");
            xml.AppendLine(@"    </Layers>");
            xml.AppendLine(@"  </Data>");

            // ProjectSettings.Instance is shared state. The analysis type is set before the helper
            // runs, so it is in place while the XML is loaded. It also stays set for later code in
            // the same process.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // The helper receives the builder itself and not a string. Everything checked below is
            // read back from DataCenter.Instance, not from the XML text.
            DeserializeHelper.DeserializeSerializeDeserialize(xml);
            // Geometry is checked before any condition is read, so a broken point, edge or face
            // reference fails the test here, ahead of the parameter assertions.
            DeserializeHelper.CheckGeometryValidity();

            // AmConditions is indexed with 2, and the result is cast with "as". If the entry is
            // not an AmASR, asr1 is null and the next line throws NullReferenceException instead
            // of failing an Assert.
            var asr1 = DataCenter.Instance.AmConditions[2] as AmASR;

            // The dictionary key is built from the condition's Prototype and the generator name
            // stored in its GenerateASRParameter. So the lookup works only if loading filled in
            // both values.
            var generatorKey = TemplatesManager.GetGenOrSubGenKey(asr1.Prototype, asr1.GenerateASRParameter.GeneratorName);
            // The generator is looked up in the condition's SubGenerators by that key. The result
            // is typed as TemplateGenerator<AmCondition>, so its Parameters hold template
            // parameters bound to a condition.
            TemplateGenerator<AmCondition> generatorASR = asr1.SubGenerators[generatorKey];
            // The cast with "as" returns null if Bond_Fcu was loaded as some other parameter type,
            // so a type mismatch throws here rather than failing the comparison. The XML stores
            // Value="2" with Unit="MPa", and this expects exactly 2.
            Assert.AreEqual((generatorASR.Parameters["Bond_Fcu"] as RealTemplateParameter<AmCondition>).ConvertedValue, 2);
            // The unit string must come through loading unchanged as "MPa", not only the number.
            Assert.AreEqual((generatorASR.Parameters["Bond_Fcu"] as RealTemplateParameter<AmCondition>).Unit, "MPa");
            // The XML stores Bond_Bar_Diameter as Value="3" with Unit="mm", and this line and the
            // next expect the number 3 and the unit "mm".
            Assert.AreEqual((generatorASR.Parameters["Bond_Bar_Diameter"] as RealTemplateParameter<AmCondition>).ConvertedValue, 3);
            Assert.AreEqual((generatorASR.Parameters["Bond_Bar_Diameter"] as RealTemplateParameter<AmCondition>).Unit, "mm");
            // Bond_quality is read through GetValue on the base parameter without a cast and
            // compared with the string "good", as written in the EnumParameter.
            Assert.AreEqual(generatorASR.Parameters["Bond_quality"].GetValue(), "good");
        }
    }
}
