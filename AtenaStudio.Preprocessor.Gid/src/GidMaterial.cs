/*
 * Converts one exported material record, a dictionary of string keys and string values, into
 * templated Material objects or AmFunction curves and registers them in DataCenter.Instance.
 * CreateMaterial is the entry point. It maps the exported prototype to a local template through
 * PrototypeMap and builds the material with GenerateMaterial. It then dispatches on the material
 * type to a filler that copies record keys into template parameters through SetValue and
 * SetFunction. Shell and beam records instead yield one reinforcement material per activated slot,
 * and combined materials add their parts as rows of grid parameters. Most fillers write into the
 * shared preMaterial field, so the material must be generated and assigned before its filler runs,
 * and ExecuteAllOnChangeFunctions comes last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// Turns one exported material record (a key/value dictionary) into local materials,
    /// reinforcements or functions. Each instance handles one record, and the results are added to
    /// DataCenter.Instance collections.
    /// </summary>
    public sealed class GidMaterial : GidImport
    {
        /// <summary>
        /// Maps an exported prototype name to a local template prototype. Several exported variants
        /// share one template, for example the temperature-dependent and fatigue versions. An empty
        /// value marks a known but unsupported prototype, and CreateMaterial rejects it with an
        /// error. A name that is not listed at all is handled separately as a function, an
        /// unsupported-material message or a missing-template error.
        /// </summary>
        private static Dictionary<string, string> PrototypeMap = new Dictionary<string, string>()
        {
            {"CC3DElastIsotropic","Elastic" },
            {"CC3DBiLinearSteelVonMises","BiLinearSteelVonMises" },
            {"CC3DBiLinearVonMisesWithTempDepProperties","BiLinearSteelVonMises" },
            {"CC3DNonLinCementitious2","CC3DNonLinCementitious2" },
            {"CC3DNonLinCementitious2WithTempDepProperties","CC3DNonLinCementitious2" },
            {"CC3DNonLinCementitious2Fatigue","CC3DNonLinCementitious2" },
            {"CC3DNonLinCementitious2FRC","CC3DNonLinCementitious2" },
            {"CC3DNonLinCementitious2User","Cementitious2_User" },
            {"CC3DNonLinCementitious2Variable","Cementitious2_Variable" },
            {"CC3DNonLinCementitious2SHCC","Cementitious2_SHCC" },
            {"CC3DNonLinCementitious2SHCCWithTempDepProperties","Cementitious2_SHCC" },
            {"CC3DNonLinCementitious3","CC3DNonLinCementitious3" },
            {"CCCombinedMaterial","CCCombinedMaterial" },
            {"CCCombinedMaterialWithTempDepProperties","CCCombinedMaterial" },
            {"CCMicroplane4","Microplane" },
            {"CCMicroplane7","Microplane" },
            {"CCSBETAMaterial","CCSBETAMaterial" },
            {"CC3DDruckerPragerPlasticity","Soil-Rock" },
            {"CCShellMaterial","Shell" },
            {"CCBeam3DMaterial","Beam3D" },
            {"CCReinforcement","CCReinforcement" },
            {"CCCyclingReinforcement","CCReinforcement" },
            {"CCReinforcementWithTempDepProperties","CCReinforcement" },
            {"CC1DElastIsotropic","CCReinforcement" },
            {"CCSteelDRC","CCReinforcement" },
            {"CC3DInterface","Interface" },
            {"CC2DInterface","Interface" },
            {"CCSpringMaterial","Spring" },
            {"CCFromFile","MaterialFromFile" },
            {"CCMaterialWithRandomFields","MaterialRandomFields" },
            {"CCTransportMaterial","Transport" },
            {"CCTransportMaterialLevel7","Transport" },
            {"CCModelBaXi94","" },
            {"CCModelFIB_MC2010","CreepConcrete_MC2010_EN1992" },
            {"CCModelEN1992","CreepConcrete_MC2010_EN1992" },
            {"CCModelB3Improved","CreepConcrete_B3Improved" },
            {"CCModelB3","CreepConcrete_B3Improved" },
            {"CCModelBP_KX","" },
            {"CCModelCEB_FIP78","" },
            {"CCModelCSN731201","" },
            {"CCModelBP1","" },
            {"CCModelBP2","" },
            {"CCModelACI78","CreepConcrete_ACI78" },
            {"CCDummyMaterial","Elastic" }
        };

        /// <summary>
        /// Holds the material currently being filled. CreateReinforcement replaces it for each
        /// activated reinforcement, so after a shell import it refers only to the last
        /// reinforcement created.
        /// </summary>
        public Material preMaterial;
        /// <summary>
        /// The record being imported, keyed by exported parameter name, with string values that may
        /// carry a unit after the number. This class only reads it. Indexer reads such as
        /// DataFromFile["MaterialName"] and DataFromFile["Id"] throw KeyNotFoundException when the
        /// key is absent, while TryGetValue reads treat a missing key as "leave the template
        /// default".
        /// </summary>
        private Dictionary<string, string> DataFromFile;
        /// <summary>
        /// Exported prototype name, read once in the constructor. It drives the PrototypeMap lookup
        /// and is also written into the "Material_Prototype" parameter by CreateMaterial and
        /// CreateReinforcementMaterial. For shell, beam and combined records, reinforcement
        /// materials therefore first receive the parent's prototype name, and their callers
        /// overwrite it afterwards.
        /// </summary>
        private string GidPrototype;
        /// <summary>
        /// Local template prototype found for GidPrototype by CreateMaterial. CreateCreepMaterial
        /// branches on it, so it must be set before that filler runs. After a failed lookup it is
        /// null, because Dictionary.TryGetValue writes the default value to its out argument.
        /// </summary>
        private string PrePrototype;

        /// <summary>
        /// Links a creep material to its base material through the "Use_Base_Material" parameter.
        /// If the creep template has no such parameter, nothing happens.
        /// </summary>
        public static void SetBaseMaterial(Material creepMaterial, Material baseMaterial)
        {
            // The parameter is found by name, and SetValue receives the Material instance itself.
            // CreateCreepMaterial, by contrast, stores the exported string in the same parameter,
            // so this call is what turns the reference into an actual material link.
            if (creepMaterial.Parameters.TryGetValue("Use_Base_Material", out TemplateParameter<Material> baseMaterialParameter))
            {
                baseMaterialParameter.SetValue(baseMaterial);
            }
        }

        /// <summary>
        /// GidPrototype stays null when the record has no "Material_Prototype" key. CreateMaterial
        /// would then pass null to Dictionary.TryGetValue, which throws ArgumentNullException.
        /// </summary>
        public GidMaterial(Dictionary<string, string> dataFromFile)
        {
            // Only the reference is stored, so any change the caller makes to the same dictionary
            // before CreateMaterial runs is seen by every filler.
            this.DataFromFile = dataFromFile;
            if (DataFromFile.TryGetValue("Material_Prototype", out string prot))
            {
                this.GidPrototype = prot;
            }
        }
        #region MaterialCreation

        /// <summary>
        /// Check whether the material is allowed to load for the selected analysis type.
        /// </summary>
        /// <param name="materialType"></param>
        /// <returns></returns>
        private bool CheckMaterialType(AtenaStudio.Preprocessor.Data.Materials.MaterialType materialType)
        {
            // Rules per analysis type. Static and Dynamic reject transport and creep materials.
            // Transport accepts only transport materials. Creep rejects only transport materials.
            // Any other analysis type accepts everything. Each rejection is logged as an error.
            AnalysisType at = PreProject.Instance.AnalysisType;
            // Example: a creep material imported into a Static project logs the first error below
            // and returns false. GenerateMaterial then returns null, and CreateMaterial skips the
            // record and returns false.
            if (at == AnalysisType.Static)
            {
                if (materialType == MaterialType.Transport || materialType == MaterialType.Creep)
                {
                    ActiveState.Log.Error($"Incorrect material type {materialType}", "The analysis type is Static, transport or creep materials cannot be loaded.");
                    return false;
                }
            }
            else if (at == AnalysisType.Dynamic)
            {
                if (materialType == MaterialType.Transport || materialType == MaterialType.Creep)
                {
                    ActiveState.Log.Error($"Incorrect material type {materialType}", "The analysis type is Dynamic, transport or creep materials cannot be loaded.");
                    return false;
                }
            }
            else if (at == AnalysisType.Transport && materialType != MaterialType.Transport)
            {
                // In a Transport project every non-transport type is refused here, including
                // Elastic, so even a record mapped through "CCDummyMaterial" produces this error.
                ActiveState.Log.Error($"Incorrect material type {materialType}", "The analysis type is Transport, only transport materials can be loaded.");
                return false;
            }
            else if (at == AnalysisType.Creep && materialType == MaterialType.Transport)
            {
                ActiveState.Log.Error($"Incorrect material type {materialType}", "The analysis type is Creep, transport materials cannot be loaded.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function creates Materials or Reinforcements based on DataFromFile dictionary
        /// </summary>
        /// <returns>false if there has been an error</returns>
        public bool CreateMaterial()
        {
            // Reset before the lookup so the creep branch in CreateCreepMaterial never sees a
            // prototype left over from a previous call.
            PrePrototype = null;
            // The lookup uses the dictionary's default ordinal, case-sensitive comparer, so a name
            // that differs only in letter case counts as unmapped and falls through to the
            // function and message checks below.
            if (PrototypeMap.TryGetValue(GidPrototype, out PrePrototype))
            {
                // Shell and Beam3D records never produce a material of their own. Only their
                // activated reinforcements are created, and the method reports success even when
                // none is activated.
                if (PrePrototype == "Shell")
                {
                    // Up to four independent reinforcement slots are imported, each turned on only
                    // by the exact string "1". A slot's key prefix also becomes its name suffix;
                    // for example "Reinf_01_" gives "_Reinf_01".
                    if (DataFromFile.TryGetValue("Activate_Reinforcement_01", out string reinf) && reinf == "1")
                    {
                        // A slot that ends early inside CreateReinforcement does not stop the
                        // later slots, because each activation test and call stands on its own and
                        // CreateReinforcement returns nothing.
                        this.CreateReinforcement("Reinf_01_");
                    }
                    if (DataFromFile.TryGetValue("Activate_Reinforcement_02", out reinf) && reinf == "1")
                    {
                        this.CreateReinforcement("Reinf_02_");
                    }
                    if (DataFromFile.TryGetValue("Activate_Reinforcement_03", out reinf) && reinf == "1")
                    {
                        this.CreateReinforcement("Reinf_03_");
                    }
                    if (DataFromFile.TryGetValue("Activate_Reinforcement_04", out reinf) && reinf == "1")
                    {
                        this.CreateReinforcement("Reinf_04_");
                    }
                    return true;
                }
                if (PrePrototype == "Beam3D")
                {
                    // Only the first activation key is checked for beams. Keys for slots 02 to 04,
                    // if the record has them, are ignored.
                    if (DataFromFile.TryGetValue("Activate_Reinforcement_01", out string reinf) && reinf == "1")
                    {
                        // A beam has one slot. Its keys use the bare prefix "Reinf_", so the
                        // suffix becomes "_Reinf".
                        this.CreateReinforcement("Reinf_");
                    }
                    return true;
                }
                // An empty mapping means the prototype is known but has no local template.
                if (PrePrototype == "")
                {
                    // "MaterialName" and "Id" are read with the indexer here, so a record missing
                    // either key throws instead of logging this error.
                    ActiveState.Log.Error("Material \"" + this.DataFromFile["MaterialName"] + "\" (id = " + this.DataFromFile["Id"] + ") with prototype \"" + this.GidPrototype + "\" is not supported.");
                    return false;
                }
                // Null means either that no generator matches the prototype or that
                // CheckMaterialType rejected the type for the current analysis; both have been
                // reported, and the material is skipped.
                preMaterial = GenerateMaterial(PrePrototype);
                // preMaterial has already been overwritten at this point, so after a failed
                // generation the field holds null and no longer refers to any earlier material.
                if (preMaterial == null)
                {
                    return false;
                }
                // The template keeps the exported prototype name, so variants that map to one
                // template stay distinguishable, for example "CCMicroplane4" and "CCMicroplane7".
                if (preMaterial.Parameters.ContainsKey("Material_Prototype"))
                {
                    // A string value takes the generic branch of SetValue, so the name is stored
                    // without NaN or unit handling.
                    this.SetValue(preMaterial, "Material_Prototype", GidPrototype);
                }
                // Combined materials are checked by prototype before the type switch, because
                // their sub-materials are built and linked separately.
                if (preMaterial.Prototype == "CCCombinedMaterial")
                {
                    // Combined materials skip the type switch below entirely. Apart from
                    // "Material_Prototype" above, the combined material's own parameters come only
                    // from its template defaults and from the rows its grids receive.
                    this.CreateCombinedMaterial();
                }
                else
                {
                    // Material types without a case here keep only the template defaults set by
                    // the generator.
                    switch (preMaterial.Type)
                    {
                        case MaterialType.Elastic:
                            this.CreateElasticMaterial();
                            break;
                        case MaterialType.Concrete:
                            // The concrete filler takes the material as an argument so
                            // CreateCombinedMaterial can reuse it for a sub-material. Here the
                            // argument is the same object as preMaterial.
                            this.CreateConcreteMaterial(preMaterial);
                            break;
                        case MaterialType.Steel:
                            // A top-level steel record is read with the default null prefix, so
                            // bare keys such as "Yield_Strength_YS" apply. A shell slot instead
                            // passes its "Reinf_0n_" prefix.
                            this.CreateSteelMaterial();
                            break;
                        case MaterialType.SoilRock:
                            this.CreateSoilRockMaterial();
                            break;
                        case MaterialType.Reinforcement:
                            // The reinforcement filler is called with its default prefix
                            // "Reinf_01_". A standalone reinforcement record is therefore read
                            // from keys such as "Reinf_01_Young_s_Modulus-E", not from unprefixed
                            // keys.
                            this.CreateReinforcementMaterial(preMaterial);
                            break;
                        case MaterialType.Interface:
                            this.CreateInterfaceMaterial();
                            break;
                        case MaterialType.Spring:
                            this.CreateSpringMaterial();
                            break;
                        case MaterialType.Transport:
                            this.CreateTransportMaterial();
                            break;
                        case MaterialType.Creep:
                            // The creep filler selects its model-specific keys from PrePrototype,
                            // which the TryGetValue at the top of this branch has just set.
                            this.CreateCreepMaterial();
                            break;
                    }
                }
                // The material is registered before ExecuteAllOnChangeFunctions runs. That call
                // comes last so dependent parameters are recomputed from the final imported
                // values.
                DataCenter.Instance.Materials.Add(preMaterial);
                // A non-numeric Id is skipped silently here and ImportedId keeps its default.
                // CreateReinforcement instead uses int.Parse, which throws on such an Id.
                if (ParserHelper.TryParse<int>(DataFromFile["Id"], out int id))
                {
                    preMaterial.ImportedId = id;
                }
                preMaterial.ExecuteAllOnChangeFunctions();
                return true;
            }
            // Functions are not in PrototypeMap. This branch always returns false, even after
            // adding a function, so callers do not count it as a created material.
            if (GidPrototype == "CCMultiLinearFunction")
            {
                // A function record without "Type_of_input" is skipped with no function, no
                // warning and no error.
                if (DataFromFile.TryGetValue("Type_of_input", out string typeOfInput))
                {
                    string name = DataFromFile["MaterialName"];
                    // Only inline "USER" functions can be built. Anything else is expected to
                    // point to an external file, which gets a warning only.
                    if (typeOfInput == "USER" && this.DataFromFile.TryGetValue("Function", out string f))
                    {
                        // The same steps appear in the public CreateFunction(). Keep the two in
                        // step when changing how functions are built, or the two import paths will
                        // produce differently configured functions.
                        AmFunction function = CreateFunction(name, f);
                        function.GidImportName = name;
                        function.CanChangeFunctionType = true;
                        DataCenter.Instance.AmFunctions.Add(function);
                    }
                    else
                    {
                        // The external-file case registers nothing. The file name, or "unknown
                        // file" when the key is absent, appears only in the warning text.
                        if (!this.DataFromFile.TryGetValue("File_to_input", out string file))
                        {
                            file = "unknown file";
                        }
                        ActiveState.Log.Warning("Function refers on external file", "\"" + name + "\" definition refers on external file " + file + ". Import from external file is not implemented. Function must be imported manually.");
                    }
                }
                return false;
            }
            // This prototype gets an informational "unsupported" message. Every other unmapped
            // prototype gets a "template not found" error.
            if (GidPrototype == "CCDigiconTrack")
            {
                // Both message helpers receive the exported prototype and the record name. Exactly
                // one of them runs, and only after the mapped and function cases have been
                // excluded, so each remaining record produces a single message.
                RegularMessages.UnsupportedMaterialInformation(this.GidPrototype, this.DataFromFile["MaterialName"]);
            }
            else
            {
                RegularMessages.ErrorNotFoundTemplatePrototype(this.GidPrototype, this.DataFromFile["MaterialName"]);
            }
            return false;
        }

        /// <summary>
        /// Builds the parts of a combined material. The optional concrete becomes a separate
        /// material listed in the "Solids" grid, and each activated smeared reinforcement slot (01
        /// to 06) becomes a row in the "Reinforcement" grid.
        /// </summary>
        private void CreateCombinedMaterial()
        {
            // The concrete part and the reinforcement slots are independent. The reinforcement
            // rows below are processed whether or not the concrete was added.
            if (this.DataFromFile.TryGetValue("Activate_Concrete", out string activateConcrete) && activateConcrete == "1")
            {
                // The base concrete prototype is resolved through the same map as top-level
                // materials. An unknown or missing base prototype silently skips the concrete
                // part.
                if (this.DataFromFile.TryGetValue("Base_Material_Prototype", out string prototype) && PrototypeMap.TryGetValue(prototype, out string MaterialPrototype))
                {
                    // GenerateMaterial also publishes the sub-material as
                    // ActiveState.TemplatedObject, replacing the combined material there, and
                    // copies the generator selectors from the same record keys as the combined
                    // material. The type check runs again for the sub-material.
                    Material newMat = this.GenerateMaterial(MaterialPrototype);
                    // The new material is passed explicitly because CreateConcreteMaterial writes
                    // into its argument, not into preMaterial, which here is the combined
                    // material.
                    this.CreateConcreteMaterial(newMat);
                    // The suffix is appended only after filling, so any unit warning that SetValue
                    // logged during CreateConcreteMaterial names the material without "_Concrete".
                    // Example: record "Beam" yields "Beam_Concrete".
                    newMat.Name += "_Concrete";
                    // The grid is looked up on the combined material. If its template has no
                    // "Solids" parameter, the concrete is neither linked nor registered, and no
                    // warning is logged.
                    if (this.preMaterial.Parameters.TryGetValue("Solids", out TemplateParameter<Material> solids))
                    {
                        GridTemplateParameter<Material> grid = solids as GridTemplateParameter<Material>;
                        // The grid must have exactly three columns: active flag, real value,
                        // material link. Rows are added column by column, so a different layout
                        // would misalign the rows. In that case the concrete is not added to
                        // DataCenter and only a warning is logged.
                        if (grid.Columns.Count() == 3 && grid.Columns[0] is BoolTemplateParameter<Material> && grid.Columns[1] is RealTemplateParameter<Material> && grid.Columns[2] is LinkTemplateParameter<Material>)
                        {
                            // The three AddValue calls together append one row, so the columns
                            // keep equal length for the concrete row.
                            grid.Columns[0].AddValue(true);
                            // The concrete is added with a fixed value of 1 in the real column.
                            grid.Columns[1].AddValue(1);
                            grid.Columns[2].AddValue(newMat);
                            DataCenter.Instance.Materials.Add(newMat);
                        }
                        else
                        {
                            ActiveState.Log.Warning("Incorrect CombinedMaterial format", "\"Unable to load concrete, because it has a different format.");
                        }
                    }
                }
            }
            // Slots are independent. Each needs the exact string "1" and is processed in order 01
            // to 06, which fixes the row order in the grid.
            if (this.DataFromFile.TryGetValue("Activate_Smeared_Reinf_01", out string activateReinf) && activateReinf == "1")
            {
                this.CreateReinforcementInCombinedMaterial("Reinf_01");
            }
            if (this.DataFromFile.TryGetValue("Activate_Smeared_Reinf_02", out activateReinf) && activateReinf == "1")
            {
                // Example: with slot 02 as the only active slot, the grid receives one row whose
                // material is named after the record plus "_Reinf_02".
                this.CreateReinforcementInCombinedMaterial("Reinf_02");
            }
            if (this.DataFromFile.TryGetValue("Activate_Smeared_Reinf_03", out activateReinf) && activateReinf == "1")
            {
                this.CreateReinforcementInCombinedMaterial("Reinf_03");
            }
            if (this.DataFromFile.TryGetValue("Activate_Smeared_Reinf_04", out activateReinf) && activateReinf == "1")
            {
                this.CreateReinforcementInCombinedMaterial("Reinf_04");
            }
            if (this.DataFromFile.TryGetValue("Activate_Smeared_Reinf_05", out activateReinf) && activateReinf == "1")
            {
                this.CreateReinforcementInCombinedMaterial("Reinf_05");
            }
            if (this.DataFromFile.TryGetValue("Activate_Smeared_Reinf_06", out activateReinf) && activateReinf == "1")
            {
                this.CreateReinforcementInCombinedMaterial("Reinf_06");
            }
        }

        /// <summary>
        /// The prefix has no trailing underscore, for example "Reinf_01". Keys are therefore built
        /// as prefix + "_" + name, and the material name gets "_" + prefix appended.
        /// </summary>
        private void CreateReinforcementInCombinedMaterial(string prefix)
        {
            // A slot without a prototype key is skipped entirely, even when it is activated.
            if (this.DataFromFile.TryGetValue($"{prefix}_Material_Prototype", out string prototype))
            {
                // Every smeared slot uses the "CCReinforcement" template, whatever its exported
                // prototype. No suffix is passed here, so the material starts with the record name
                // and is renamed below.
                Material mat = this.GenerateMaterial("CCReinforcement");
                // CreateReinforcementMaterial first writes GidPrototype ("CCCombinedMaterial"
                // here) into "Material_Prototype", so the translation below comes after it.
                this.CreateReinforcementMaterial(mat, $"{prefix}_");
                // The smeared prototype names are translated to their non-smeared counterparts.
                // Any other value keeps what CreateReinforcementMaterial wrote above.
                if (prototype == "CCCyclingSmearedReinf")
                {
                    this.SetValue(mat, "Material_Prototype", "CCCyclingReinforcement");
                }
                else if (prototype == "CCSmearedSteelDRC")
                {
                    this.SetValue(mat, "Material_Prototype", "CCSteelDRC");
                }
                // The rename comes after filling, so unit warnings from SetValue name the material
                // without the slot. Example: record "Wall" and prefix "Reinf_03" give
                // "Wall_Reinf_03".
                mat.Name = mat.Name + "_" + prefix;
                // If the combined template has no "Reinforcement" parameter, the filled material
                // is dropped without any message and never reaches DataCenter.
                if (preMaterial.Parameters.TryGetValue("Reinforcement", out TemplateParameter<Material> reinforcement))
                {
                    GridTemplateParameter<Material> grid = reinforcement as GridTemplateParameter<Material>;
                    // The grid must have exactly four columns: active flag, ratio, direction
                    // vector, material link.
                    if (grid.Columns.Count() == 4 && grid.Columns[0] is BoolTemplateParameter<Material> && grid.Columns[1] is RealTemplateParameter<Material> && grid.Columns[2] is VectorTemplateParameter<Material> && grid.Columns[3] is LinkTemplateParameter<Material>)
                    {
                        grid.Columns[0].AddValue(true);
                        // If the ratio or any of the three direction components is missing, that
                        // column receives no value for this row while the others do. The columns
                        // can then differ in length.
                        if (this.DataFromFile.TryGetValue($"{prefix}_Reinforcing_RATIO_p=As/Ac", out string smearedPro))
                        {
                            grid.Columns[1].AddValue(this.ConvertToDouble(smearedPro));
                        }
                        if (this.DataFromFile.TryGetValue($"{prefix}_Dir_X_of_the_smeared_reinf", out string dirX) && this.DataFromFile.TryGetValue($"{prefix}_Dir_Y_of_the_smeared_reinf", out string dirY) && this.DataFromFile.TryGetValue($"{prefix}_Dir_Z_of_the_smeared_reinf", out string dirZ))
                        {
                            grid.Columns[2].AddValue(new CcVector3d(ConvertToDouble(dirX), ConvertToDouble(dirY), ConvertToDouble(dirZ)));
                        }
                        // The reinforcement material is registered only when it was linked into
                        // the grid. Otherwise it is dropped after the warning.
                        grid.Columns[3].AddValue(mat);
                        DataCenter.Instance.Materials.Add(mat);
                        // Returning here skips the format warning below, which is reached only
                        // when the grid layout does not match.
                        return;
                    }
                    ActiveState.Log.Warning("Incorrect CombinedMaterial format", "\"Unable to load reinforcement, because it has a different format.");
                }
            }
        }
        /// <summary>
        /// The prefix must end with "_". The suffix removes the last character and puts "_" in
        /// front, for example "Reinf_02_" becomes "_Reinf_02".
        /// </summary>
        private void CreateReinforcement(string prefix)
        {
            // A slot without "<prefix>Material_Prototype" is skipped silently, even when
            // activated, and preMaterial keeps its previous value.
            if (DataFromFile.TryGetValue(prefix + "Material_Prototype", out string prot))
            {
                string suffix = "_" + prefix.Substring(0, prefix.Length - 1);
                // Each supported slot prototype picks a template and a filler. The three smeared
                // kinds all use the reinforcement template and differ only in the stored prototype
                // name.
                switch (prot)
                {
                    case "CCSmearedReinf":
                        // The suffix is passed at creation, so the slot material carries it from
                        // the start and any warning during filling already names it.
                        // Combined-material reinforcements, by contrast, are renamed afterwards.
                        this.preMaterial = GenerateMaterial("CCReinforcement", suffix);
                        // A null result ends the slot before registration and leaves preMaterial
                        // null for the caller.
                        if (preMaterial == null) { return; }
                        this.CreateReinforcementMaterial(preMaterial, prefix);
                        // This is set after CreateReinforcementMaterial, which writes GidPrototype
                        // ("CCShellMaterial" or "CCBeam3DMaterial") into the same parameter.
                        // Setting it last keeps the reinforcement prototype.
                        this.SetValue(preMaterial, "Material_Prototype", "CCReinforcement");
                        break;
                    case "CCCyclingSmearedReinf":
                        this.preMaterial = GenerateMaterial("CCReinforcement", suffix);
                        if (preMaterial == null) { return; }
                        this.CreateReinforcementMaterial(preMaterial, prefix);
                        this.SetValue(preMaterial, "Material_Prototype", "CCCyclingReinforcement");
                        break;
                    case "CCSmearedSteelDRC":
                        this.preMaterial = GenerateMaterial("CCReinforcement", suffix);
                        if (preMaterial == null) { return; }
                        this.CreateReinforcementMaterial(preMaterial, prefix);
                        this.SetValue(preMaterial, "Material_Prototype", "CCSteelDRC");
                        break;
                    case "CC3DBiLinearSteelVonMises":
                        // Bilinear steel slots are filled by CreateSteelMaterial with the slot
                        // prefix, which writes into preMaterial. Unlike the reinforcement filler,
                        // it builds no stress-strain function.
                        this.preMaterial = GenerateMaterial("BiLinearSteelVonMises", suffix);
                        if (preMaterial == null) { return; }
                        this.CreateSteelMaterial(prefix);
                        this.SetValue(preMaterial, "Material_Prototype", "CC3DBiLinearSteelVonMises");
                        break;
                    case "CC3DElastIsotropic":
                        this.preMaterial = GenerateMaterial("Elastic", suffix);
                        if (preMaterial == null) { return; }
                        // The elastic case stores no prototype name.
                        this.CreateElasticMaterial(prefix);
                        break;
                }
                // For an unlisted slot prototype, preMaterial is not replaced. The previous
                // material, or null on the first slot, would then be re-tagged and added again.
                preMaterial.ImportedId = int.Parse(DataFromFile["Id"]);
                // Every slot material is registered here. Unlike CreateMaterial, no
                // ExecuteAllOnChangeFunctions call follows.
                DataCenter.Instance.Materials.Add(preMaterial);
            }
        }

        /// <summary>
        /// Function generates a selected general material's type
        /// </summary>
        /// <param name="prePrototype">prototype of the material template (ex. Elastic, Microplane...)</param>
        /// <returns></returns>
        private Material GenerateMaterial(string prePrototype, string suffix = null)
        {
            // Returns the first generator whose parent prototype matches. If none matches, the
            // missing template is reported, the result is null and no material is created.
            var generator = TemplatesManager.MaterialGenerators.Where(p => p.ParentObject.Prototype == prePrototype).FirstOrDefault();
            if (generator == null)
            {
                // The message names the record plus the suffix, so a failing shell slot reports a
                // name such as "Slab_Reinf_02".
                RegularMessages.ErrorNotFoundTemplatePrototype(prePrototype, this.DataFromFile["MaterialName"] + suffix);
                return null;
            }
            // The name is the record name plus the optional suffix. A null suffix concatenates as
            // nothing.
            Material preMat = TemplatesManager.CreateFromTemplate<Material>(this.DataFromFile["MaterialName"] + suffix, generator.Prototype, generator.Name);
            // The rejected material has already been created from its template, but it is neither
            // registered nor returned.
            if (!this.CheckMaterialType(preMat.Type))
            {
                return null;
            }
            // The material is published as the active templated object before its generator
            // parameters change, presumably because parameter handlers refer to it.
            ActiveState.TemplatedObject = preMat;
            // The generator's type selectors must be set before RunGenerator, because the
            // generated parameter set depends on them. Each is copied only when both the generator
            // and the record have it.
            if (preMat.Generator.Parameters.ContainsKey("Type_of_material") && this.DataFromFile.TryGetValue("Type_of_material", out string typeOfMat))
            {
                // Both selectors are written as raw strings, without the NaN and unit handling of
                // SetValue. The second lookup reuses the typeOfMat variable for
                // "Type_of_analysis".
                preMat.Generator.Parameters["Type_of_material"].SetValue(typeOfMat);
            }
            if (preMat.Generator.Parameters.ContainsKey("Type_of_analysis") && this.DataFromFile.TryGetValue("Type_of_analysis", out typeOfMat))
            {
                preMat.Generator.Parameters["Type_of_analysis"].SetValue(typeOfMat);
            }
            preMat.RunGenerator();
            preMat.SetDefaultColor();
            // The material is returned unregistered. Each caller decides whether and when to add
            // it to DataCenter.
            return preMat;
        }

        /// <summary>
        /// Function creates function with values from DataFromFile dictionary.
        /// </summary>
        /// <returns>false if there has been an error</returns>
        public bool CreateFunction()
        {
            // Returns true only after adding a USER function. It returns false in every other
            // case, including any prototype other than "CCMultiLinearFunction".
            if (GidPrototype == "CCMultiLinearFunction")
            {
                if (DataFromFile.TryGetValue("Type_of_input", out string typeOfInput))
                {
                    string name = DataFromFile["MaterialName"];
                    if (typeOfInput == "USER" && DataFromFile.TryGetValue("Function", out string f))
                    {
                        // Overload resolution picks the two-argument CreateFunction here, not this
                        // parameterless method.
                        AmFunction function = CreateFunction(name, f);
                        function.GidImportName = name;
                        function.CanChangeFunctionType = true;
                        DataCenter.Instance.AmFunctions.Add(function);
                        return true;
                    }

                    // Reached when the input type is not "USER" or when a USER record lacks the
                    // "Function" key. Both cases get the same external-file warning.
                    if (!DataFromFile.TryGetValue("File_to_input", out string file))
                    {
                        file = "unknown file";
                    }
                    ActiveState.Log.Warning("Function refers on external file", "\"" + name + "\" definition refers on external file " + file + ". Import from external file is not implemented. Function must be imported manually.");
                }
            }
            return false;
        }

        /// <summary>
        /// The prefix selects a reinforcement slot's keys; a null prefix reads the top-level keys.
        /// Strength, damping and the particular-damping flag are always read without the prefix.
        /// </summary>
        private bool CreateElasticMaterial(string prefix = null)
        {
            // With a null prefix the concatenation gives the bare key "Young_s_Modulus-E". With
            // "Reinf_02_" it reads "Reinf_02_Young_s_Modulus-E".
            if (DataFromFile.TryGetValue(prefix + "Young_s_Modulus-E", out string modulo))
            {
                // The unit extracted from the same exported string goes to SetValue. SetValue
                // keeps it, replaces it with the project default, or only warns, depending on the
                // parameter's quantity.
                this.SetValue(this.preMaterial, "Young's modulus", this.ConvertToDouble(modulo), this.ExtractUnit(modulo));
            }
            if (DataFromFile.TryGetValue(prefix + "Poisson_s_Ratio-MU", out string ratio))
            {
                // Poisson's ratio passes an empty unit. If the parameter has a quantity, SetValue
                // still compares "" with the available units like any other unit string.
                this.SetValue(this.preMaterial, "Poisson's ratio", this.ConvertToDouble(ratio), "");
            }
            if (DataFromFile.TryGetValue("Compresion_Strength-FC", out string fc))
            {
                this.SetValue(this.preMaterial, "Compresion_Strength-FC", this.ConvertToDouble(fc), this.ExtractUnit(fc));
            }
            // Falls back to the "Reinf_" keys. For density the top-level key wins; for expansion
            // the prefixed key wins.
            if (DataFromFile.TryGetValue("Rho-Density", out string rho) || DataFromFile.TryGetValue("Reinf_Rho-Density", out rho))
            {
                this.SetValue(this.preMaterial, "Rho density", this.ConvertToDouble(rho), this.ExtractUnit(rho));
            }
            // Example: with prefix "Reinf_02_", "Reinf_02_Thermal_Expansion-Alpha" is tried first
            // and "Reinf_Thermal_Expansion-Alpha" second. With a null prefix, the first try is the
            // bare key.
            if (DataFromFile.TryGetValue(prefix + "Thermal_Expansion-Alpha", out string alpha) || DataFromFile.TryGetValue("Reinf_Thermal_Expansion-Alpha", out alpha))
            {
                this.SetValue(this.preMaterial, "Thermal expansion", this.ConvertToDouble(alpha), this.ExtractUnit(alpha));
            }
            // Flags are true only for the exact string "1". Any other value, including "0" or
            // empty, sets false.
            if (DataFromFile.TryGetValue("Activate_Particular_Damping", out string a_p_d))
            {
                this.SetValue(this.preMaterial, "Activate particular damping", a_p_d == "1");
            }
            if (DataFromFile.TryGetValue("Damping_Mass_Coefficient", out string d_m_c))
            {
                // The damping coefficients keep their exported unit. A parameter without a
                // quantity ignores it in SetValue.
                this.SetValue(this.preMaterial, "Damping mass coeff", this.ConvertToDouble(d_m_c), this.ExtractUnit(d_m_c));
            }
            if (DataFromFile.TryGetValue("Damping_Stiffness_Coefficient", out string d_s_c))
            {
                this.SetValue(this.preMaterial, "Damping stiffnes coeff", this.ConvertToDouble(d_s_c), this.ExtractUnit(d_s_c));
            }
            // Always returns true. A missing key simply leaves the template default in place.
            return true;
        }

        /// <summary>
        /// Fills concrete-family parameters into the given material. Groups of parameters are
        /// applied only to the prototypes listed in each condition. Parameters the template lacks
        /// are logged as unknown by SetValue.
        /// </summary>
        private bool CreateConcreteMaterial(Material material)
        {
            // Random-field materials skip the basic elastic properties, which presumably come from
            // the referenced file.
            if (material.Prototype != "MaterialRandomFields")
            {
                // The variable Cementitious2 template gets no fixed Young's modulus. Its stiffness
                // is given through functions instead.
                if (material.Prototype != "Cementitious2_Variable" && DataFromFile.TryGetValue("Young_s_Modulus-E", out string modulo))
                {
                    // Every value in this method goes into the material argument, never into
                    // preMaterial. For a combined record, the concrete sub-material receives them
                    // and the combined material does not.
                    this.SetValue(material, "Young's modulus", this.ConvertToDouble(modulo), this.ExtractUnit(modulo));
                }
                if (DataFromFile.TryGetValue("Poisson_s_Ratio-MU", out string ratio))
                {
                    this.SetValue(material, "Poisson's ratio", this.ConvertToDouble(ratio), "");
                }
                if (DataFromFile.TryGetValue("Rho-Density", out string rho))
                {
                    this.SetValue(material, "Rho density", this.ConvertToDouble(rho), this.ExtractUnit(rho));
                }
                if (DataFromFile.TryGetValue("Thermal_Expansion-Alpha", out string alpha))
                {
                    this.SetValue(material, "Thermal expansion", this.ConvertToDouble(alpha), this.ExtractUnit(alpha));
                }
            }
            // These keys sit outside the elastic block above, so they are read for every
            // concrete-family prototype, random-field materials included.
            if (DataFromFile.TryGetValue("GFF", out string gfc))
            {
                this.SetValue(material, "G_Ff", this.ConvertToDouble(gfc), this.ExtractUnit(gfc));
            }
            if (DataFromFile.TryGetValue("WFF", out string wff))
            {
                this.SetValue(material, "w_f", this.ConvertToDouble(wff), this.ExtractUnit(wff));
            }
            if (DataFromFile.TryGetValue("Excentricity_EXC", out string ExC))
            {
                this.SetValue(material, "Excentricity EXC", this.ConvertToDouble(ExC), "");
            }
            if (DataFromFile.TryGetValue("Dir_of_pl_Flow-BETA", out string DirOfPLF))
            {
                this.SetValue(material, "Dir of pl flow BETA", this.ConvertToDouble(DirOfPLF), "");
            }
            if (DataFromFile.TryGetValue("Beta_Fatigue", out string BetaF))
            {
                this.SetValue(material, "Beta fatigue", this.ConvertToDouble(BetaF), "");
            }
            if (DataFromFile.TryGetValue("Ksi_Fatigue", out string KsiF))
            {
                this.SetValue(material, "Ksi fatigue", this.ConvertToDouble(KsiF), "");
            }
            // SetFunction is called with activation "0", so only the curve points are loaded and
            // the parameter's activation is left unchanged.
            if (DataFromFile.TryGetValue("Function_for_E_", out string FE))
            {
                this.SetFunction(material, "Function for E", FE, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_FT", out string FT))
            {
                this.SetFunction(material, "Function for FT", FT, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_FC_", out string FFC))
            {
                this.SetFunction(material, "Function for FC", FFC, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_FC0", out string FFC0))
            {
                this.SetFunction(material, "Function for FC0", FFC0, "0");
            }
            // This activation key is loaded through SetFunction like a curve. If its template
            // parameter is not a function, SetFunction returns false and nothing is set.
            if (DataFromFile.TryGetValue("Activate_Function_for_Wd", out string ActW))
            {
                this.SetFunction(material, "Activate function for Wd", ActW, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_WD", out string FWD))
            {
                this.SetFunction(material, "Function for WD", FWD, "0");
            }
            if (DataFromFile.TryGetValue("Activate_Function_for_EPS_CP", out string ActEC))
            {
                this.SetFunction(material, "Activate function for EPS CP", ActEC, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_EPS_CP", out string FEC))
            {
                this.SetFunction(material, "Function for EPS CP", FEC, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_GF", out string FGF))
            {
                this.SetFunction(material, "Function for GF", FGF, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_EPS_T", out string FCT))
            {
                this.SetFunction(material, "Function for EPS T", FCT, "0");
            }
            if (DataFromFile.TryGetValue("Compressive_Function", out string CF))
            {
                // This target name keeps underscores while its neighbours use spaces. SetFunction
                // returns false without any message when the template lacks the name, unlike
                // SetValue, which warns.
                this.SetFunction(material, "Compressive_Function", CF, "0");
            }
            if (DataFromFile.TryGetValue("Shear_Stiffness_Function", out string SSF))
            {
                this.SetFunction(material, "Shear stiffness function", SSF, "0");
            }
            if (DataFromFile.TryGetValue("Shear_Strength_Function", out string SStF))
            {
                this.SetFunction(material, "Shear strength function", SStF, "0");
            }
            if (DataFromFile.TryGetValue("Ft_Reduction-COMPRED", out string ftcom))
            {
                this.SetFunction(material, "Ft reduction COMPRED", ftcom, "0");
            }
            if (DataFromFile.TryGetValue("Fc_Reduction-COMPRED", out string fccom))
            {
                this.SetFunction(material, "Fc reduction COMPRED", fccom, "0");
            }
            if (DataFromFile.TryGetValue("Compressive_Characteristic_Size", out string CCS))
            {
                this.SetValue(material, "Compressive characteristic size", this.ConvertToDouble(CCS), this.ExtractUnit(CCS));
            }
            if (DataFromFile.TryGetValue("Compression_Localization_Onset", out string CLO))
            {
                this.SetValue(material, "Compression localization onset", this.ConvertToDouble(CLO), "");
            }
            if (DataFromFile.TryGetValue("Threshold_Plastic_Vol_Strain-EPS_VP", out string EPV))
            {
                this.SetValue(material, "Plastic strain EPS VP", this.ConvertToDouble(EPV), "");
            }
            if (DataFromFile.TryGetValue("Softening_Parameter-SOFT_T", out string SOFT))
            {
                this.SetValue(material, "Softening parameter SOFT T", this.ConvertToDouble(SOFT), "");
            }
            if (DataFromFile.TryGetValue("Plastic_Potential_Parameter-A", out string A))
            {
                this.SetValue(material, "Plastic potential parameter A", this.ConvertToDouble(A), "");
            }
            if (DataFromFile.TryGetValue("Plastic_Potential_Parameter-B", out string B))
            {
                this.SetValue(material, "Plastic potential parameter B", this.ConvertToDouble(B), "");
            }
            if (DataFromFile.TryGetValue("Plastic_Potential_Parameter-C", out string C))
            {
                this.SetValue(material, "Plastic potential parameter C", this.ConvertToDouble(C), "");
            }
            if (DataFromFile.TryGetValue("Plastic_Potential_Order-ORDER", out string ORDER))
            {
                // The order is converted to a double like the other numeric values. The number of
                // microplanes below stays a string.
                this.SetValue(material, "Plastic potential order ORDER", this.ConvertToDouble(ORDER), "");
            }
            if (DataFromFile.TryGetValue("Localization_Parameter-X_LOC_COMP", out string X_LOC_COMP))
            {
                this.SetValue(material, "Localization parameter X_LOC_COMP", this.ConvertToDouble(X_LOC_COMP), "");
            }
            if (DataFromFile.TryGetValue("Fiber_Volume_Fraction", out string FVF))
            {
                this.SetValue(material, "Fiber volume fraction", this.ConvertToDouble(FVF), "");
            }
            if (DataFromFile.TryGetValue("Fiber_E_Modulus", out string FEM))
            {
                this.SetValue(material, "Fiber E modulus", this.ConvertToDouble(FEM), this.ExtractUnit(FEM));
            }
            if (DataFromFile.TryGetValue("Fiber_Shear_Modulus", out string FSM))
            {
                this.SetValue(material, "Fiber shear modulus", this.ConvertToDouble(FSM), "");
            }
            if (DataFromFile.TryGetValue("Fiber_Cross_Section_Factor", out string FCSE))
            {
                this.SetValue(material, "Fiber cross section factor", this.ConvertToDouble(FCSE), "");
            }
            if (DataFromFile.TryGetValue("Fiber_Diameter", out string FMD))
            {
                this.SetValue(material, "Fiber diameter", this.ConvertToDouble(FMD), "");
            }
            if (DataFromFile.TryGetValue("FT_Multiplier", out string FTMUL))
            {
                this.SetValue(material, "FT multiplier", this.ConvertToDouble(FTMUL), "");
            }
            // K1 to K5 and C1 to C21 are copied one key at a time, each only when present. A
            // record that lists only some constants keeps template defaults for the rest.
            if (DataFromFile.TryGetValue("Microplane_parameter-K1", out string K1))
            {
                this.SetValue(material, "Microplane parameter K1", this.ConvertToDouble(K1), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-K2", out string K2))
            {
                this.SetValue(material, "Microplane parameter K2", this.ConvertToDouble(K2), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-K3", out string K3))
            {
                this.SetValue(material, "Microplane parameter K3", this.ConvertToDouble(K3), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-K4", out string K4))
            {
                this.SetValue(material, "Microplane parameter K4", this.ConvertToDouble(K4), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-K5", out string K5))
            {
                this.SetValue(material, "Microplane parameter K5", this.ConvertToDouble(K5), "");
            }
            if (DataFromFile.TryGetValue("Number_of_microplanes-NP", out string NM))
            {
                // The number of microplanes is passed as the raw string, not converted to a
                // double.
                this.SetValue(material, "Number of microplanes NP", NM, "");
            }
            if (DataFromFile.TryGetValue("Crack_Band_Size-BAND", out string CBS))
            {
                this.SetValue(material, "Crack band size BAND", this.ConvertToDouble(CBS), this.ExtractUnit(CBS));
            }
            if (DataFromFile.TryGetValue("Advanced_Parameters", out string AP))
            {
                // The flag is stored independently of the C constants below. They are imported
                // whether the flag is "1" or not.
                this.SetValue(material, "Activate advanced parameters", AP == "1");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C1", out string C1))
            {
                this.SetValue(material, "Microplane parameter C1", this.ConvertToDouble(C1), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C2", out string C2))
            {
                this.SetValue(material, "Microplane parameter C2", this.ConvertToDouble(C2), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C3", out string C3))
            {
                this.SetValue(material, "Microplane parameter C3", this.ConvertToDouble(C3), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C4", out string C4))
            {
                this.SetValue(material, "Microplane parameter C4", this.ConvertToDouble(C4), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C5", out string C5))
            {
                this.SetValue(material, "Microplane parameter C5", this.ConvertToDouble(C5), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C6", out string C6))
            {
                this.SetValue(material, "Microplane parameter C6", this.ConvertToDouble(C6), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C7", out string C7))
            {
                this.SetValue(material, "Microplane parameter C7", this.ConvertToDouble(C7), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C8", out string C8))
            {
                this.SetValue(material, "Microplane parameter C8", this.ConvertToDouble(C8), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C9", out string C9))
            {
                this.SetValue(material, "Microplane parameter C9", this.ConvertToDouble(C9), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C10", out string C10))
            {
                this.SetValue(material, "Microplane parameter C10", this.ConvertToDouble(C10), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C11", out string C11))
            {
                this.SetValue(material, "Microplane parameter C11", this.ConvertToDouble(C11), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C12", out string C12))
            {
                this.SetValue(material, "Microplane parameter C12", this.ConvertToDouble(C12), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C13", out string C13))
            {
                this.SetValue(material, "Microplane parameter C13", this.ConvertToDouble(C13), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C14", out string C14))
            {
                this.SetValue(material, "Microplane parameter C14", this.ConvertToDouble(C14), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C15", out string C15))
            {
                this.SetValue(material, "Microplane parameter C15", this.ConvertToDouble(C15), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C16", out string C16))
            {
                this.SetValue(material, "Microplane parameter C16", this.ConvertToDouble(C16), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C17", out string C17))
            {
                this.SetValue(material, "Microplane parameter C17", this.ConvertToDouble(C17), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C18", out string C18))
            {
                this.SetValue(material, "Microplane parameter C18", this.ConvertToDouble(C18), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C19", out string C19))
            {
                this.SetValue(material, "Microplane parameter C19", this.ConvertToDouble(C19), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C20", out string C20))
            {
                this.SetValue(material, "Microplane parameter C20", this.ConvertToDouble(C20), "");
            }
            if (DataFromFile.TryGetValue("Microplane_parameter-C21", out string C21))
            {
                this.SetValue(material, "Microplane parameter C21", this.ConvertToDouble(C21), "");
            }
            if (DataFromFile.TryGetValue("File_to_input", out string File_to_input))
            {
                this.SetValue(material, "File_to_input", File_to_input);
            }
            if (DataFromFile.TryGetValue("FileNameForRandomFields", out string FileName))
            {
                this.SetValue(material, "FileNameForRandomFields", FileName);
            }
            // A concrete template that has no "Use_Base_Material" parameter gets an
            // unknown-parameter warning from SetValue for this key.
            if (DataFromFile.TryGetValue("Use_Base_Material", out string base_material))
            {
                this.SetValue(material, "Use_Base_Material", base_material);
            }
            // The record's "Shear_Localization_Onset" applies only to the user template and is
            // stored without a unit.
            if (material.Prototype == "Cementitious2_User" && DataFromFile.TryGetValue("Shear_Localization_Onset", out string shear_loc))
            {
                this.SetValue(material, "Shear localization onset", this.ConvertToDouble(shear_loc));
            }
            // Fracture energy is imported here only for the listed prototypes. The SBETA prototype
            // reads the same key again in its own block further down.
            if (material.Prototype == "CC3DNonLinCementitious2" || material.Prototype == "CC3DNonLinCementitious3" || material.Prototype == "ResourceMaterial")
            {
                if (DataFromFile.TryGetValue("Fracture_Energy-GF", out string fracEnergy))
                {
                    this.SetValue(material, "Fracture energy Gf", this.ConvertToDouble(fracEnergy), this.ExtractUnit(fracEnergy));
                }
            }
            // The crack spacing, tension stiffening, aggregate interlock, shear, unloading and
            // substepping settings below are shared by all six listed prototypes.
            if (material.Prototype == "CC3DNonLinCementitious2" || material.Prototype == "CC3DNonLinCementitious3" || material.Prototype == "Cementitious2_SHCC" || material.Prototype == "Cementitious2_User" || material.Prototype == "Cementitious2_Variable" || material.Prototype == "ResourceMaterial")
            {
                // As with Young's modulus, the variable template takes no fixed tensile or
                // compressive strength.
                if (material.Prototype != "Cementitious2_Variable")
                {
                    if (DataFromFile.TryGetValue("Tension_Strength-FT", out string fc))
                    {
                        this.SetValue(material, "Tension strength Ft", this.ConvertToDouble(fc), this.ExtractUnit(fc));
                    }
                    if (DataFromFile.TryGetValue("Compresion_Strength-FC", out string fc2))
                    {
                        this.SetValue(material, "Compression strength Fc", this.ConvertToDouble(fc2), this.ExtractUnit(fc2));
                    }
                }
                if (DataFromFile.TryGetValue("Fixed_Crack", out string fixed_crack))
                {
                    this.SetValue(material, "Fixed crack", this.ConvertToDouble(fixed_crack));
                }
                if (DataFromFile.TryGetValue("Activate_Crack_Spacing", out string a2))
                {
                    // Each activation flag and its value are separate keys. A value is imported
                    // even when its flag is absent or not "1".
                    this.SetValue(material, "Activate crack spacing", a2 == "1");
                }
                if (DataFromFile.TryGetValue("Crack_Spacing", out string cs))
                {
                    this.SetValue(material, "Crack spacing", this.ConvertToDouble(cs), this.ExtractUnit(cs));
                }
                if (DataFromFile.TryGetValue("Activate_Crack_Spacing_Min", out string a3))
                {
                    this.SetValue(material, "Activate crack spacing min", a3 == "1");
                }
                if (DataFromFile.TryGetValue("Crack_Spacing_Min", out string csmin))
                {
                    this.SetValue(material, "Crack spacing min", this.ConvertToDouble(csmin), this.ExtractUnit(csmin));
                }
                if (DataFromFile.TryGetValue("Activate_Tension_Stiffening", out string a4))
                {
                    this.SetValue(material, "Activate tension stiffening", a4 == "1");
                }
                if (DataFromFile.TryGetValue("Tension_Stiffening", out string ts))
                {
                    this.SetValue(material, "Tension stiffening", this.ConvertToDouble(ts));
                }
                if (DataFromFile.TryGetValue("Activate_Aggregate_Interlock", out string ai))
                {
                    this.SetValue(material, "Activate aggregate interlock", ai == "1");
                }
                if (DataFromFile.TryGetValue("Agg_Size", out string agg))
                {
                    this.SetValue(material, "Agg size", this.ConvertToDouble(agg), this.ExtractUnit(agg));
                }
                if (DataFromFile.TryGetValue("Activate_Shear_Factor", out string ash))
                {
                    this.SetValue(material, "Activate shear factor", ash == "1");
                }
                if (DataFromFile.TryGetValue("Shear_Factor", out string shear_fact))
                {
                    this.SetValue(material, "Shear factor", this.ConvertToDouble(shear_fact));
                }
                if (DataFromFile.TryGetValue("Activate_Unloading_factor", out string uf))
                {
                    this.SetValue(material, "Activate unloading factor", uf == "1");
                }
                if (DataFromFile.TryGetValue("Unloading_factor", out string f_unl))
                {
                    // The template requires a value below 1. A value of 1 or more is clamped to
                    // 0.999999 with a warning; for example, 1.2 is stored as 0.999999.
                    double val = this.ConvertToDouble(f_unl);
                    if (val >= 1)
                    {
                        val = 0.999999;
                        ActiveState.Log.Warning($"Unloading factor is out of range at {DataFromFile["MaterialName"]}", "\"Unloading factor\" must be less than 1. The value has been changed to 0.999999.");
                    }
                    // Values below 1 pass unchanged, including zero and negative values.
                    this.SetValue(material, "Unloading factor", val);
                }
                if (DataFromFile.TryGetValue("Activate_Substepping", out string act_sub))
                {
                    this.SetValue(material, "Activate substepping", act_sub == "1");
                }
                if (DataFromFile.TryGetValue("SUBSTEPS_PER_FT", out string fact_sub))
                {
                    this.SetValue(material, "Substeps per Ft", this.ConvertToDouble(fact_sub));
                }
                if (DataFromFile.TryGetValue("MAX_SUBSTEPS", out string max_sub))
                {
                    this.SetValue(material, "Max substeps", this.ConvertToDouble(max_sub));
                }
                if (DataFromFile.TryGetValue("LIMIT_TAU_CRACK", out string limit_tau))
                {
                    this.SetValue(material, "Limit tau crack", this.ConvertToDouble(limit_tau));
                }
                // The Cementitious3 template has no crush band minimum, so these keys are skipped
                // for it.
                if (material.Prototype != "CC3DNonLinCementitious3")
                {
                    if (DataFromFile.TryGetValue("Activate_Crush_Band_Min", out string a5))
                    {
                        this.SetValue(material, "Activate crush band min", a5 == "1");
                    }
                    if (DataFromFile.TryGetValue("Crush_Band_Min", out string csmin2))
                    {
                        this.SetValue(material, "Crush band min", this.ConvertToDouble(csmin2), this.ExtractUnit(csmin2));
                    }
                }
                
            }
            // Plastic strain and critical compressive displacement come from this block only for
            // these three prototypes. SBETA reads the displacement in its own block below.
            if (material.Prototype == "CC3DNonLinCementitious2" || material.Prototype == "Cementitious2_Variable" || material.Prototype == "ResourceMaterial")
            {
                if (DataFromFile.TryGetValue("Plastic_Strain-EPS_CP", out string pl_strain))
                {
                    this.SetValue(material, "Plastic strain EPS CP", this.ConvertToDouble(pl_strain));
                }
                if (DataFromFile.TryGetValue("Critical_Comp_Disp-WD", out string crit_disp))
                {
                    this.SetValue(material, "Critical comp disp Wd", this.ConvertToDouble(crit_disp), this.ExtractUnit(crit_disp));
                }
            }
            if (material.Prototype == "CC3DNonLinCementitious2" || material.Prototype == "CC3DNonLinCementitious3" || material.Prototype == "ResourceMaterial")
            {
                if (DataFromFile.TryGetValue("Onset_of_Crushing-FC0", out string FC0))
                {
                    this.SetValue(material, "Onset of crushing Fc0", this.ConvertToDouble(FC0), this.ExtractUnit(FC0));
                }
                if (material.Prototype != "CC3DNonLinCementitious3")
                {
                    if (DataFromFile.TryGetValue("Fc_Reduction", out string fcr))
                    {
                        this.SetValue(material, "Fc reduction", this.ConvertToDouble(fcr), "");
                    }
                }
            }
            // SBETA appears in no prototype list above. Apart from the general keys that apply to
            // every prototype, its strength, softening, crack and compression settings come only
            // from this block.
            if (material.Prototype == "CCSBETAMaterial")
            {
                if (DataFromFile.TryGetValue("Tension_Strength-FT", out string fc))
                {
                    this.SetValue(material, "Tension strength Ft", this.ConvertToDouble(fc), this.ExtractUnit(fc));
                }
                if (DataFromFile.TryGetValue("Compresion_Strength-FC", out string fc2))
                {
                    this.SetValue(material, "Compression strength Fc", this.ConvertToDouble(fc2), this.ExtractUnit(fc2));
                }
                if (DataFromFile.TryGetValue("Type_of_Tension_Soft-ISOFT", out string typ_Of_tens))
                {
                    this.SetValue(material, "Type of tension soft ISOFT", typ_Of_tens);
                }
                // The softening parameters, like ISOFT, CSOFT and the shear retention factor, are
                // passed as raw strings.
                if (DataFromFile.TryGetValue("Softenig_Parameter-C1", out string SP1))
                {
                    this.SetValue(material, "Softenig parameter C1", SP1);
                }
                if (DataFromFile.TryGetValue("Softenig_Parameter-C2", out string SP2))
                {
                    this.SetValue(material, "Softenig parameter C2", SP2);
                }
                if (DataFromFile.TryGetValue("Softenig_Parameter-C3", out string SP3))
                {
                    this.SetValue(material, "Softenig parameter C3", SP3);
                }
                if (DataFromFile.TryGetValue("Fracture_Energy-GF", out string fracEnergy))
                {
                    this.SetValue(material, "Fracture energy Gf", this.ConvertToDouble(fracEnergy), this.ExtractUnit(fracEnergy));
                }
                if (DataFromFile.TryGetValue("Rotated_cracks", out string ror_cracks))
                {
                    this.SetValue(material, "Rotated cracks", ror_cracks == "1");
                }
                if (DataFromFile.TryGetValue("Compressive_Strain-EPS_C", out string comp_strain))
                {
                    this.SetValue(material, "Compressive strain EPS C", this.ConvertToDouble(comp_strain));
                }
                if (DataFromFile.TryGetValue("Compressive_to_Cracks-COMPRED", out string comp_cracks))
                {
                    this.SetValue(material, "Compressive to cracks COMPRED", this.ConvertToDouble(comp_cracks));
                }
                if (DataFromFile.TryGetValue("Type_of_Comp_Soft-CSOFT", out string typ_comp_soft))
                {
                    this.SetValue(material, "Type of comp soft CSOFT", typ_comp_soft);
                }
                if (DataFromFile.TryGetValue("Critical_Comp_Disp-WD", out string critical_comp_disp))
                {
                    this.SetValue(material, "Critical comp disp Wd", this.ConvertToDouble(critical_comp_disp), this.ExtractUnit(critical_comp_disp));
                }
                if (DataFromFile.TryGetValue("Compression_Soft_Param-CD", out string comp_soft))
                {
                    this.SetValue(material, "Compression soft param CD", this.ConvertToDouble(comp_soft));
                }
                if (DataFromFile.TryGetValue("Shear_Ret_Fac", out string shear_ret_fac))
                {
                    this.SetValue(material, "Shear ret fac", shear_ret_fac);
                }
                if (DataFromFile.TryGetValue("Fixed_Value", out string fixed_value))
                {
                    this.SetValue(material, "Fixed value", this.ConvertToDouble(fixed_value));
                }
                if (DataFromFile.TryGetValue("Ten-Comp_Interaction-CS", out string ten_comp_int))
                {
                    this.SetValue(material, "Ten comp interaction CS", ten_comp_int);
                }
                if (DataFromFile.TryGetValue("Radial_Cracks", out string rad_crac))
                {
                    this.SetValue(material, "Radial cracks", this.ConvertToDouble(rad_crac));
                }
            }
            // Always returns true, and every call in this class ignores the result of the fillers.
            return true;
        }

        /// <summary>
        /// Copies the Drucker-Prager soil and rock parameters from unprefixed keys into
        /// preMaterial. It is reached only through the SoilRock case of CreateMaterial, so
        /// preMaterial is the material just generated there. Missing keys keep the template
        /// defaults, and parameters absent from the template are reported by SetValue.
        /// </summary>
        private bool CreateSoilRockMaterial()
        {
            if (DataFromFile.TryGetValue("Young_s_Modulus-E", out string modulo))
            {
                this.SetValue(this.preMaterial, "Young's modulus", this.ConvertToDouble(modulo), this.ExtractUnit(modulo));
            }
            if (DataFromFile.TryGetValue("Poisson_s_Ratio-MU", out string ratio))
            {
                this.SetValue(this.preMaterial, "Poisson's ratio", this.ConvertToDouble(ratio), "");
            }
            if (DataFromFile.TryGetValue("Drucker-Prager_ALPHA_DP", out string ALPHA_DP))
            {
                this.SetValue(this.preMaterial, "Prager alpha DP", this.ConvertToDouble(ALPHA_DP), "");
            }
            if (DataFromFile.TryGetValue("Drucker-Prager_param-K", out string param_K))
            {
                this.SetValue(this.preMaterial, "Prager param K", this.ConvertToDouble(param_K), this.ExtractUnit(param_K));
            }
            if (DataFromFile.TryGetValue("Critical_Comp_Disp-WD", out string Wd))
            {
                this.SetValue(this.preMaterial, "Critical comp disp Wd", this.ConvertToDouble(Wd), this.ExtractUnit(Wd));
            }
            if (DataFromFile.TryGetValue("Dir_of_pl_Flow-BETA", out string Beta))
            {
                this.SetValue(this.preMaterial, "Dir of pl flow BETA", this.ConvertToDouble(Beta), "");
            }
            if (DataFromFile.TryGetValue("Rho-Density", out string rho))
            {
                this.SetValue(this.preMaterial, "Rho density", this.ConvertToDouble(rho), this.ExtractUnit(rho));
            }
            if (DataFromFile.TryGetValue("Thermal_Expansion-Alpha", out string alpha))
            {
                this.SetValue(this.preMaterial, "Thermal expansion", this.ConvertToDouble(alpha), this.ExtractUnit(alpha));
            }
            return true;
        }

        /// <summary>
        /// The prefix applies only to the elastic and yield keys. Cyclic, density, expansion and
        /// function keys are always read without it, so every slot of a record shares them.
        /// </summary>
        private bool CreateSteelMaterial(string prefix = null)
        {
            // This method always writes into preMaterial. CreateReinforcement therefore assigns
            // the new slot material to preMaterial before calling it.
            if (DataFromFile.TryGetValue(prefix + "Young_s_Modulus-E", out string modulo))
            {
                this.SetValue(this.preMaterial, "Young's modulus", this.ConvertToDouble(modulo), this.ExtractUnit(modulo));
            }
            if (DataFromFile.TryGetValue(prefix + "Poisson_s_Ratio-MU", out string ratio))
            {
                this.SetValue(this.preMaterial, "Poisson's ratio", this.ConvertToDouble(ratio), "");
            }
            if (DataFromFile.TryGetValue(prefix + "Yield_Strength_YS", out string ys))
            {
                this.SetValue(this.preMaterial, "Yield strength Ys", this.ConvertToDouble(ys), this.ExtractUnit(ys));
            }
            if (DataFromFile.TryGetValue(prefix + "Hardening_Modulus-HM", out string hm))
            {
                this.SetValue(this.preMaterial, "Hardening modulus Hm", this.ConvertToDouble(hm), this.ExtractUnit(hm));
            }
            // Cyclic parameters are read from the fixed keys "R_", "K1" and "K2".
            if (DataFromFile.TryGetValue("Activate_Cyclic_Params", out string acp))
            {
                this.SetValue(this.preMaterial, "Activate cyclic params", acp == "1");
            }
            if (DataFromFile.TryGetValue("R_", out string R))
            {
                this.SetValue(this.preMaterial, "R", this.ConvertToDouble(R), "");
            }
            if (DataFromFile.TryGetValue("K1", out string K1))
            {
                this.SetValue(this.preMaterial, "K1", this.ConvertToDouble(K1), this.ExtractUnit(K1));
            }
            if (DataFromFile.TryGetValue("K2", out string K2))
            {
                this.SetValue(this.preMaterial, "K2", this.ConvertToDouble(K2), "");
            }
            // Density and expansion prefer the top-level keys and fall back to "Reinf_" keys,
            // never to the slot prefix. Slot 02 of a shell therefore takes its density from the
            // shared record value.
            if (DataFromFile.TryGetValue("Rho-Density", out string rho) || DataFromFile.TryGetValue("Reinf_Rho-Density", out rho))
            {
                this.SetValue(this.preMaterial, "Rho density", this.ConvertToDouble(rho), this.ExtractUnit(rho));
            }
            if (DataFromFile.TryGetValue("Thermal_Expansion-Alpha", out string alpha) || DataFromFile.TryGetValue("Reinf_Thermal_Expansion-Alpha", out alpha))
            {
                this.SetValue(this.preMaterial, "Thermal expansion", this.ConvertToDouble(alpha), this.ExtractUnit(alpha));
            }
            if (DataFromFile.TryGetValue("Function_for_E_", out string FE))
            {
                this.SetFunction(this.preMaterial, "Function for E", FE, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_Yield_Strength", out string FFC))
            {
                this.SetFunction(this.preMaterial, "Function for Yield strength Ys", FFC, "0");
            }
            if (DataFromFile.TryGetValue("Function_for_EPS_T", out string FC))
            {
                this.SetFunction(this.preMaterial, "Function for EPS T", FC, "0");
            }
            return true;
        }

        /// <summary>
        /// Fills a reinforcement material and builds its stress-strain curve. The default prefix
        /// "Reinf_01_" is used when no slot prefix is given.
        /// </summary>
        private bool CreateReinforcementMaterial(Material material, string prefix = "Reinf_01_")
        {
            // Written first, so callers that need another prototype name must set it afterwards.
            this.SetValue(material, "Material_Prototype", GidPrototype);
            // The default E is 2.0E+11. It is used when no modulus is given, and also as the
            // divisor for the yield strain.
            double E = 2.0E+11;
            if (DataFromFile.TryGetValue(prefix + "Young_s_Modulus-E", out string modulo))
            {
                E = this.ConvertToDouble(modulo);
                // The parameter is named "Young's modulus E_s" here, not "Young's modulus" as in
                // the other fillers. A reinforcement template needs that exact name, or SetValue
                // only warns.
                this.SetValue(material, "Young's modulus E_s", E, this.ExtractUnit(modulo));
            }
            // The curve is generated only when a yield strength is present. Without it, no
            // function is created or linked.
            if (DataFromFile.TryGetValue(prefix + "Yield_Strength_YS", out string ys))
            {
                double ys_val = this.ConvertToDouble(ys);
                // The default point count is 6. An integer is required here: int.Parse throws on a
                // value such as "6.0".
                double val = 6;
                string input;
                if (this.DataFromFile.TryGetValue(prefix + "Number_of_Multilinear_values", out input))
                {
                    val = int.Parse(input);
                }
                // Example: ys = 5.0E+8 and E = 2.0E+11 give eps2 = 0.0025.
                double eps2 = ys_val / E;
                double eps3 = 1;
                // The strain read from the key "eps2" fills the third point (variable eps3), which
                // defaults to 1. The default stress f2 is 5.78E+08.
                if (DataFromFile.TryGetValue(prefix + "eps2", out input))
                {
                    eps3 = this.ConvertToDouble(input);
                }
                double f2 = 5.78E+08;
                if (DataFromFile.TryGetValue(prefix + "f2", out input))
                {
                    f2 = this.ConvertToDouble(input);
                }
                string function;
                // An explicit strength function in the record replaces the generated curve
                // completely.
                if (DataFromFile.ContainsKey("Function_for_strength"))
                {
                    // The record's text is used unchanged, so its own last two tokens decide the
                    // closing point appended below.
                    function = this.DataFromFile["Function_for_strength"];
                }
                else
                {
                    // The generated text is "#N#", a count, then (eps, sigma) pairs starting at
                    // (0,0). The count is 2 + 2*val; for val = 6 it is 14. SetFunction skips the
                    // first two tokens, so the count is not used as data.
                    function = FormattableString.Invariant($"#N# {2d + 2 * val} 0 0 {eps2} {ys_val} {eps3} {f2}");
                    // Each extra pair is added only when val exceeds its index. Missing values
                    // default to 1.0 through NextValue. Values of val above 7 add nothing more.
                    if (val > 2)
                    {
                        // Example: val = 4 adds the eps3/f3 and eps4/f4 pairs. After the origin,
                        // the yield point and the third point come two more points, and the
                        // closing point makes six points in all.
                        function = FormattableString.Invariant($"{function} {NextValue(prefix + "eps3")} {NextValue(prefix + "f3")}");
                    }
                    if (val > 3)
                    {
                        function = FormattableString.Invariant($"{function} {NextValue(prefix + "eps4")} {NextValue(prefix + "f4")}");
                    }
                    if (val > 4)
                    {
                        function = FormattableString.Invariant($"{function} {NextValue(prefix + "eps5")} {NextValue(prefix + "f5")}");
                    }
                    if (val > 5)
                    {
                        function = FormattableString.Invariant($"{function} {NextValue(prefix + "eps6")} {NextValue(prefix + "f6")}");
                    }
                    if (val > 6)
                    {
                        function = FormattableString.Invariant($"{function} {NextValue(prefix + "eps7")} {NextValue(prefix + "f7")}");
                    }
                }
                // The last two tokens must be numbers, or double.Parse throws. Numbers are read
                // and written with a decimal point, as CreateFunction reads them.
                var s = function.Split(' ');
                double eps = double.Parse(s[s.Length - 2], CultureInfo.InvariantCulture);
                double sig = double.Parse(s[s.Length - 1], CultureInfo.InvariantCulture);
                // One closing point is appended at 1.01 times the last strain and 1% of the last
                // stress. For example, (1, 5.78E+08) adds (1.01, 5.78E+06).
                function += FormattableString.Invariant($" {(eps * 1.01)} {(sig * 0.01)}");
                // The function name combines the prefix with the record Id, so each slot of one
                // record gets its own function.
                AmFunction func = CreateFunction(prefix + "function_" + this.DataFromFile["Id"], function, "Eps", null, "Sigma", "MPa");
                // Example: prefix "Reinf_01_" and Id "7" give the function name
                // "Reinf_01_function_7". The function is linked only when the template exposes
                // "Reinf_function" as a function parameter.
                if (material.Parameters.TryGetValue("Reinf_function", out TemplateParameter<Material> function_parameter) && function_parameter is FunctionTemplateParameter<Material> function3)
                {
                    function3.SetFunction(func);
                }
                // The function is added to DataCenter even when the template has no
                // "Reinf_function" parameter to link it to.
                DataCenter.Instance.AmFunctions.Add(func);
            }
            // Prefixed cyclic keys win, and the unprefixed keys serve as a shared fallback for
            // every slot.
            if (this.DataFromFile.TryGetValue(prefix + "Bauschinger_exp-R_", out string Be) || this.DataFromFile.TryGetValue("Bauschinger_exp-R_", out Be))
            {
                // The Bauschinger and Menegotto-Pinto values are stored as plain doubles without a
                // unit argument.
                this.SetValue(material, "Bauschinger exp R", this.ConvertToDouble(Be));
            }
            if (this.DataFromFile.TryGetValue(prefix + "Menegotto-Pinto-C1", out string C1) || this.DataFromFile.TryGetValue("Menegotto-Pinto-C1", out C1))
            {
                this.SetValue(material, "Menegotto Pinto C1", this.ConvertToDouble(C1));
            }
            if (this.DataFromFile.TryGetValue(prefix + "Menegotto-Pinto-C2", out string C2) || this.DataFromFile.TryGetValue("Menegotto-Pinto-C2", out C2))
            {
                this.SetValue(material, "Menegotto Pinto C2", this.ConvertToDouble(C2));
            }
            if (this.DataFromFile.TryGetValue("Function_for_F_Multiplier", out string BLF))
            {
                // These two function keys are unprefixed, so every slot of one record loads the
                // same curves. They use activation "0", so only the points change.
                this.SetFunction(material, "Function_for_F_Multiplier", BLF, "0");
            }
            if (this.DataFromFile.TryGetValue("Function_for_Reinf_EPS_T", out string ECT))
            {
                this.SetFunction(material, "Function_for_Reinf_EPS_T", ECT, "0");
            }
            if (this.DataFromFile.TryGetValue("Rho-Density", out string rho) || this.DataFromFile.TryGetValue("Reinf_Rho-Density", out rho))
            {
                this.SetValue(material, "Rho density", this.ConvertToDouble(rho), this.ExtractUnit(rho));
            }
            if (this.DataFromFile.TryGetValue("Thermal_Expansion-Alpha", out string alpha) || this.DataFromFile.TryGetValue("Reinf_Thermal_Expansion-Alpha", out alpha))
            {
                this.SetValue(material, "Thermal expansion", this.ConvertToDouble(alpha), this.ExtractUnit(alpha));
            }
            if (DataFromFile.TryGetValue("Active_in_Compresion", out string apc))
            {
                this.SetValue(material, "Active in compresion", apc == "1");
            }
            if (DataFromFile.TryGetValue("Geometrical_Non-Linearity", out string vgl))
            {
                // Only the exact value "NONLINEAR" selects non-linear behaviour; anything else
                // means linear.
                GeometricalLinearity gl = vgl == "NONLINEAR" ? GeometricalLinearity.Nonlinear : GeometricalLinearity.Linear;
                // The enum value is passed as an object, so SetValue takes its generic branch with
                // no unit handling.
                this.SetValue(material, "Geometrical non-linearity", gl);
            }
            return true;
        }

        /// <summary>
        /// Copies interface stiffness, strength, friction and softening settings from unprefixed
        /// keys into preMaterial. Stiffness values pass through SpecialUnit before ExtractUnit,
        /// while cohesion and tensile strength keep their exported unit.
        /// </summary>
        private bool CreateInterfaceMaterial()
        {
            if (DataFromFile.TryGetValue("Normal_Stiffness-K_NN", out string KNN))
            {
                // Stiffness units are rewritten from per-volume to per-area-per-length form before
                // extraction; see SpecialUnit.
                this.SetValue(this.preMaterial, "Normal stiffness K NN", this.ConvertToDouble(KNN), this.ExtractUnit(this.SpecialUnit(KNN)));
            }
            if (DataFromFile.TryGetValue("Tangential_Stiffness-K_TT", out string KTT))
            {
                this.SetValue(this.preMaterial, "Tangential stiffness K TT", this.ConvertToDouble(KTT), this.ExtractUnit(this.SpecialUnit(KTT)));
            }
            if (DataFromFile.TryGetValue("Cohesion", out string C))
            {
                this.SetValue(this.preMaterial, "Cohesion", this.ConvertToDouble(C), this.ExtractUnit(C));
            }
            if (DataFromFile.TryGetValue("Friction_Coeficient", out string FC))
            {
                this.SetValue(this.preMaterial, "Friction coeficient", this.ConvertToDouble(FC), "");
            }
            if (DataFromFile.TryGetValue("Tension_Strength-FT", out string FT))
            {
                this.SetValue(this.preMaterial, "Tension strength Ft", this.ConvertToDouble(FT), this.ExtractUnit(FT));
            }
            if (DataFromFile.TryGetValue("Elipse_in_tension", out string Elipse))
            {
                this.SetValue(this.preMaterial, "Elipse in tension", Elipse == "1");
            }
            if (DataFromFile.TryGetValue("User_Defined_Softening_Hardening", out string UDSH))
            {
                this.SetValue(this.preMaterial, "User defined softening hardening", UDSH == "1");
            }
            if (DataFromFile.TryGetValue("Min_Norm_Stiff-K_NN_MIN", out string min_norm_stif_min))
            {
                this.SetValue(this.preMaterial, "Min norm stiff K NN MIN", this.ConvertToDouble(min_norm_stif_min), this.ExtractUnit(this.SpecialUnit(min_norm_stif_min)));
            }
            if (DataFromFile.TryGetValue("Min_Tang_Stiff-K_TT_MIN", out string min_tang_norm_tt_min))
            {
                this.SetValue(this.preMaterial, "Min tang stiff K TT MIN", this.ConvertToDouble(min_tang_norm_tt_min), this.ExtractUnit(this.SpecialUnit(min_tang_norm_tt_min)));
            }
            if (DataFromFile.TryGetValue("Moving_interface", out string moving_interface))
            {
                // The moving-interface option is passed as the raw string.
                this.SetValue(this.preMaterial, "Moving interface", moving_interface);
            }
            if (DataFromFile.TryGetValue("Tension_Soft_Hard_Function", out string Tension_Soft_Hard_Function))
            {
                // Both softening curves use activation "0", so the user-defined flag set above
                // does not change their activation state.
                this.SetFunction(this.preMaterial, "Tension soft hard function", Tension_Soft_Hard_Function, "0");
            }
            if (DataFromFile.TryGetValue("Cohesion_Soft_Hard_Function", out string Cohesion_Soft_Hard_Function))
            {
                this.SetFunction(this.preMaterial, "Cohesion soft hard function", Cohesion_Soft_Hard_Function, "0");
            }
            return true;
        }

        /// <summary>
        /// Rewrites a volumetric stiffness unit such as "N/m^3" into the "N/m^2/m" form. The
        /// "N/m^3" test also matches "kN/m^3" and "MN/m^3". Because Replace changes only the
        /// matched substring, "kN/m^3" still becomes "kN/m^2/m". Strings without a listed unit are
        /// returned unchanged.
        /// </summary>
        private string SpecialUnit(string normalStiffnessKNN)
        {
            if (normalStiffnessKNN.Contains("N/m^3"))
            {
                return normalStiffnessKNN.Replace("N/m^3", "N/m^2/m");
            }
            if (normalStiffnessKNN.Contains("kN/m^3"))
            {
                return normalStiffnessKNN.Replace("kN/m^3", "kN/m^2/m");
            }
            if (normalStiffnessKNN.Contains("MN/m^3"))
            {
                return normalStiffnessKNN.Replace("MN/m^3", "MN/m^2/m");
            }
            // Imperial units follow the same pattern: "2.5e9 lbf/in^3" becomes "2.5e9
            // lbf/in^2/in", and the text around the unit is kept.
            if (normalStiffnessKNN.Contains("lbf/in^3"))
            {
                return normalStiffnessKNN.Replace("lbf/in^3", "lbf/in^2/in");
            }
            if (normalStiffnessKNN.Contains("kip/in^3"))
            {
                return normalStiffnessKNN.Replace("kip/in^3", "kip/in^2/in");
            }
            return normalStiffnessKNN;
        }

        /// <summary>
        /// Copies the spring mode, initial stiffness and force-strain curve from unprefixed keys
        /// into preMaterial.
        /// </summary>
        private bool CreateSpringMaterial()
        {
            if (DataFromFile.TryGetValue("Spring_Non-Linearity", out string linearity))
            {
                // The non-linearity mode is passed as the raw string.
                this.SetValue(this.preMaterial, "Spring non-linearity", linearity);
            }
            if (DataFromFile.TryGetValue("Initial_Stiffness-K", out string K))
            {
                this.SetValue(this.preMaterial, "Initial stiffness K", this.ConvertToDouble(K), this.ExtractUnit(K));
            }
            if (DataFromFile.TryGetValue("F_of_Eps_diagram", out string diagram))
            {
                // No activation argument is given, so the default "0" applies and only the curve
                // points are loaded.
                this.SetFunction(this.preMaterial, "Stress-strain diagram", diagram);
            }
            return true;
        }

        /// <summary>
        /// Copies transport parameters into preMaterial. Each property group has a boolean "_FNC"
        /// switch followed by three optional curves over T, h and t.
        /// </summary>
        private bool CreateTransportMaterial()
        {
            // The three activation flags come first, and the parameters that follow are written
            // whether the flags are "1" or not.
            if (DataFromFile.TryGetValue("Activate_Temperature", out string a_temp))
            {
                this.SetValue(this.preMaterial, "Activate temperature", a_temp == "1");
            }
            if (DataFromFile.TryGetValue("Activate_Moisture", out string a_hum))
            {
                this.SetValue(this.preMaterial, "Activate moisture", a_hum == "1");
            }
            if (DataFromFile.TryGetValue("Activate_Concrete_Model_CERHYD", out string a_cer))
            {
                this.SetValue(this.preMaterial, "Activate concrete model CERHYD", a_cer == "1");
            }
            // The NORMAL and LEVEL7 variants are separate keys, and both are copied when present.
            if (DataFromFile.TryGetValue("K_TEMP_TEMP_NORMAL", out string k_temp_temp_normal))
            {
                this.SetValue(this.preMaterial, "K_TEMP_TEMP_NORMAL", this.ConvertToDouble(k_temp_temp_normal), this.ExtractUnit(k_temp_temp_normal));
            }
            if (DataFromFile.TryGetValue("K_TEMP_TEMP_LEVEL7", out string ktl7))
            {
                this.SetValue(this.preMaterial, "K_TEMP_TEMP_LEVEL7", this.ConvertToDouble(ktl7), this.ExtractUnit(ktl7));
            }
            if (DataFromFile.TryGetValue("C_TEMP_TEMP_NORMAL", out string ctn))
            {
                this.SetValue(this.preMaterial, "C_TEMP_TEMP_NORMAL", this.ConvertToDouble(ctn), this.ExtractUnit(ctn));
            }
            if (DataFromFile.TryGetValue("C_TEMP_TEMP_LEVEL7", out string ctl7))
            {
                this.SetValue(this.preMaterial, "C_TEMP_TEMP_LEVEL7", this.ConvertToDouble(ctl7), this.ExtractUnit(ctl7));
            }
            if (DataFromFile.TryGetValue("Activate_Temperature_Advanced", out string a_temp_adv))
            {
                this.SetValue(this.preMaterial, "Activate temperature advanced", a_temp_adv == "1");
            }
            if (DataFromFile.TryGetValue("K_TEMP_H", out string ktemph))
            {
                this.SetValue(this.preMaterial, "K_TEMP_H", this.ConvertToDouble(ktemph), this.ExtractUnit(ktemph));
            }
            if (DataFromFile.TryGetValue("K_TEMP_W", out string ktempw))
            {
                this.SetValue(this.preMaterial, "K_TEMP_W", this.ConvertToDouble(ktempw), this.ExtractUnit(ktempw));
            }
            if (DataFromFile.TryGetValue("K_TEMP_GRAV", out string ktempgrav))
            {
                this.SetValue(this.preMaterial, "K_TEMP_GRAV", this.ConvertToDouble(ktempgrav), this.ExtractUnit(ktempgrav));
            }
            if (DataFromFile.TryGetValue("C_TEMP_H", out string ctemph))
            {
                this.SetValue(this.preMaterial, "C_TEMP_H", this.ConvertToDouble(ctemph), this.ExtractUnit(ctemph));
            }
            if (DataFromFile.TryGetValue("C_TEMP_W", out string ctempw))
            {
                this.SetValue(this.preMaterial, "C_TEMP_W", this.ConvertToDouble(ctempw), this.ExtractUnit(ctempw));
            }
            if (DataFromFile.TryGetValue("C_TEMP_T", out string ctempt))
            {
                this.SetValue(this.preMaterial, "C_TEMP_T", this.ConvertToDouble(ctempt), this.ExtractUnit(ctempt));
            }
            if (DataFromFile.TryGetValue("Activate_Temperature_Variable_Values", out string AVV))
            {
                this.SetValue(this.preMaterial, "Activate temperature variable values", AVV == "1");
            }
            if (DataFromFile.TryGetValue("K_TEMP_H_FNC", out string KTHF))
            {
                // The "_FNC" switch is stored as a flag only. It does not decide whether the three
                // curves below are loaded.
                this.SetValue(this.preMaterial, "K_TEMP_H_FNC", KTHF == "1");
            }
            // A curve is loaded only when both its activation key and its function key exist. Here
            // the activation value is passed through, so SetIsActivated runs for any value other
            // than "0".
            if (DataFromFile.TryGetValue("Activate_K_TEMP_H_FNC_TEMP", out string a1) && DataFromFile.TryGetValue("Function_for_K_TEMP_H_FNC_TEMP", out string f1))
            {
                // Example: activation "1" with a curve text loads the points and then passes "1"
                // to SetIsActivated. Activation "0" loads only the points.
                this.SetFunction(this.preMaterial, "Function_for_K_Th_(T)", f1, a1);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_H_FNC_H", out string a2) && DataFromFile.TryGetValue("Function_for_K_TEMP_H_FNC_H", out string f2))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Th_(h)", f2, a2);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_H_FNC_T", out string a3) && DataFromFile.TryGetValue("Function_for_K_TEMP_H_FNC_T", out string f3))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Th_(t)", f3, a3);
            }
            if (DataFromFile.TryGetValue("K_TEMP_TEMP_FNC", out string KTTF))
            {
                this.SetValue(this.preMaterial, "K_TEMP_TEMP_FNC", KTTF == "1");
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_TEMP_FNC_TEMP", out string a4) && DataFromFile.TryGetValue("Function_for_K_TEMP_TEMP_FNC_TEMP", out string f4))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_TT_(T)", f4, a4);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_TEMP_FNC_H", out string a5) && DataFromFile.TryGetValue("Function_for_K_TEMP_TEMP_FNC_H", out string f5))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_TT_(h)", f5, a5);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_TEMP_FNC_T", out string a6) && DataFromFile.TryGetValue("Function_for_K_TEMP_TEMP_FNC_T", out string f6))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_TT_t", f6, a6);
            }
            if (DataFromFile.TryGetValue("K_TEMP_W_FNC", out string KTWF))
            {
                this.SetValue(this.preMaterial, "K_TEMP_W_FNC", KTWF == "1");
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_W_FNC_TEMP", out string a7) && DataFromFile.TryGetValue("Function_for_K_TEMP_W_FNC_TEMP", out string f7))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Tw_(T)", f7, a7);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_W_FNC_H", out string a8) && DataFromFile.TryGetValue("Function_for_K_TEMP_W_FNC_H", out string f8))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Tw_(h)", f8, a8);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_W_FNC_T", out string a9) && DataFromFile.TryGetValue("Function_for_K_TEMP_W_FNC_T", out string f9))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Tw_(t)", f9, a9);
            }
            if (DataFromFile.TryGetValue("K_TEMP_GRAV_FNC", out string KTGRF))
            {
                this.SetValue(this.preMaterial, "K_TEMP_GRAV_FNC", KTGRF == "1");
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_GRAV_FNC_TEMP", out string a10) && DataFromFile.TryGetValue("Function_for_K_TEMP_GRAV_FNC_TEMP", out string f10))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Tgrav_(T)", f10, a10);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_GRAV_FNC_H", out string a11) && DataFromFile.TryGetValue("Function_for_K_TEMP_GRAV_FNC_H", out string f11))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Tgrav_(h)", f11, a11);
            }
            if (DataFromFile.TryGetValue("Activate_K_TEMP_GRAV_FNC_T", out string a12) && DataFromFile.TryGetValue("Function_for_K_TEMP_GRAV_FNC_T", out string f12))
            {
                this.SetFunction(this.preMaterial, "Function_for_K_Tgrav_(t)", f12, a12);
            }
            if (DataFromFile.TryGetValue("C_TEMP_H_FNC", out string CTHF))
            {
                this.SetValue(this.preMaterial, "C_TEMP_H_FNC", CTHF == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_H_FNC_TEMP", out string a13) && DataFromFile.TryGetValue("Function_for_C_TEMP_H_FNC_TEMP", out string f13))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Th_(T)", f13, a13);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_H_FNC_H", out string a14) && DataFromFile.TryGetValue("Function_for_C_TEMP_H_FNC_H", out string f14))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Th_(h)", f14, a14);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_H_FNC_T", out string a15) && DataFromFile.TryGetValue("Function_for_C_TEMP_H_FNC_T", out string f15))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Th_(t)", f15, a15);
            }
            if (DataFromFile.TryGetValue("C_TEMP_TEMP_FNC", out string CTTF))
            {
                this.SetValue(this.preMaterial, "C_TEMP_TEMP_FNC", CTTF == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_TEMP_FNC_TEMP", out string a16) && DataFromFile.TryGetValue("Function_for_C_TEMP_TEMP_FNC_TEMP", out string f16))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_TT_(T)", f16, a16);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_TEMP_FNC_H", out string a17) && DataFromFile.TryGetValue("Function_for_C_TEMP_TEMP_FNC_H", out string f17))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_TT_(h)", f17, a17);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_TEMP_FNC_T", out string a18) && DataFromFile.TryGetValue("Function_for_C_TEMP_TEMP_FNC_T", out string f18))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_TT_(t)", f18, a18);
            }
            if (DataFromFile.TryGetValue("C_TEMP_W_FNC", out string CTWF))
            {
                this.SetValue(this.preMaterial, "C_TEMP_W_FNC", CTWF == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_W_FNC_TEMP", out string a19) && DataFromFile.TryGetValue("Function_for_C_TEMP_W_FNC_TEMP", out string f19))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Tw_(T)", f19, a19);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_W_FNC_H", out string a20) && DataFromFile.TryGetValue("Function_for_C_TEMP_W_FNC_H", out string f20))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Tw_(h)", f20, a20);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_W_FNC_T", out string a21) && DataFromFile.TryGetValue("Function_for_C_TEMP_W_FNC_T", out string f21))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Tw_(t)", f21, a21);
            }
            if (DataFromFile.TryGetValue("C_TEMP_T_FNC", out string CTTFNC))
            {
                this.SetValue(this.preMaterial, "C_TEMP_T_FNC", CTTFNC == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_T_FNC_TEMP", out string a22) && DataFromFile.TryGetValue("Function_for_C_TEMP_T_FNC_TEMP", out string f22))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Tt_(T)", f22, a22);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_T_FNC_H", out string a23) && DataFromFile.TryGetValue("Function_for_C_TEMP_T_FNC_H", out string f23))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Tt_(h)", f23, a23);
            }
            if (DataFromFile.TryGetValue("Activate_C_TEMP_T_FNC_T", out string a24) && DataFromFile.TryGetValue("Function_for_C_TEMP_T_FNC_T", out string f24))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_Tt_(t)", f24, a24);
            }
            // The moisture group mirrors the temperature group: NORMAL and LEVEL7 values and
            // coupling coefficients, then a switch and three optional curves for each property.
            if (DataFromFile.TryGetValue("D_H_H_NORMAL", out string dhhn))
            {
                this.SetValue(this.preMaterial, "D_H_H_NORMAL", this.ConvertToDouble(dhhn), this.ExtractUnit(dhhn));
            }
            if (DataFromFile.TryGetValue("D_H_H_LEVEL7", out string dhhl7))
            {
                this.SetValue(this.preMaterial, "D_H_H_LEVEL7", this.ConvertToDouble(dhhl7), this.ExtractUnit(dhhl7));
            }
            if (DataFromFile.TryGetValue("C_H_H_NORMAL", out string chhn))
            {
                this.SetValue(this.preMaterial, "C_H_H_NORMAL", this.ConvertToDouble(chhn), this.ExtractUnit(chhn));
            }
            if (DataFromFile.TryGetValue("C_H_H_LEVEL7", out string chhl7))
            {
                this.SetValue(this.preMaterial, "C_H_H_LEVEL7", this.ConvertToDouble(chhl7), this.ExtractUnit(chhl7));
            }
            if (DataFromFile.TryGetValue("D_H_TEMP", out string dhtemp))
            {
                this.SetValue(this.preMaterial, "D_H_TEMP", this.ConvertToDouble(dhtemp), this.ExtractUnit(dhtemp));
            }
            if (DataFromFile.TryGetValue("D_H_W", out string dhw))
            {
                this.SetValue(this.preMaterial, "D_H_W", this.ConvertToDouble(dhw), this.ExtractUnit(dhw));
            }
            if (DataFromFile.TryGetValue("D_H_GRAV", out string dhgrav))
            {
                this.SetValue(this.preMaterial, "D_H_GRAV", this.ConvertToDouble(dhgrav), this.ExtractUnit(dhgrav));
            }
            if (DataFromFile.TryGetValue("C_H_TEMP", out string chtemp))
            {
                this.SetValue(this.preMaterial, "C_H_TEMP", this.ConvertToDouble(chtemp), this.ExtractUnit(chtemp));
            }
            if (DataFromFile.TryGetValue("C_H_W", out string chw))
            {
                this.SetValue(this.preMaterial, "C_H_W", this.ConvertToDouble(chw), this.ExtractUnit(chw));
            }
            if (DataFromFile.TryGetValue("C_H_T", out string cht))
            {
                this.SetValue(this.preMaterial, "C_H_T", this.ConvertToDouble(cht), this.ExtractUnit(cht));
            }
            if (DataFromFile.TryGetValue("Activate_Moisture_Variable_Values", out string amvv))
            {
                this.SetValue(this.preMaterial, "Activate moisture variable values", amvv == "1");
            }
            if (DataFromFile.TryGetValue("D_H_H_FNC", out string dhhfnc))
            {
                this.SetValue(this.preMaterial, "D_H_H_FNC", dhhfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_D_H_H_FNC_TEMP", out string a25) && DataFromFile.TryGetValue("Function_for_D_H_H_FNC_TEMP", out string f25))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wh_(T)", f25, a25);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_H_FNC_H", out string a26) && DataFromFile.TryGetValue("Function_for_D_H_H_FNC_H", out string f26))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wh_(h)", f26, a26);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_H_FNC_T", out string a27) && DataFromFile.TryGetValue("Function_for_D_H_H_FNC_T", out string f27))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wh_(t)", f27, a27);
            }
            if (DataFromFile.TryGetValue("D_H_TEMP_FNC", out string dhtempfnc))
            {
                this.SetValue(this.preMaterial, "D_H_TEMP_FNC", dhtempfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_D_H_TEMP_FNC_TEMP", out string a28) && DataFromFile.TryGetValue("Function_for_D_H_TEMP_FNC_TEMP", out string f28))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wT_(T)", f28, a28);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_TEMP_FNC_H", out string a29) && DataFromFile.TryGetValue("Function_for_D_H_TEMP_FNC_H", out string f29))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wT_(h)", f29, a29);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_TEMP_FNC_T", out string a30) && DataFromFile.TryGetValue("Function_for_D_H_TEMP_FNC_T", out string f30))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wT_(t)", f30, a30);
            }
            if (DataFromFile.TryGetValue("D_H_W_FNC", out string dhwfnc))
            {
                this.SetValue(this.preMaterial, "D_H_W_FNC", dhwfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_D_H_W_FNC_TEMP", out string a31) && DataFromFile.TryGetValue("Function_for_D_H_W_FNC_TEMP", out string f31))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_ww_(T)", f31, a31);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_W_FNC_H", out string a32) && DataFromFile.TryGetValue("Function_for_D_H_W_FNC_H", out string f32))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_ww_(h)", f32, a32);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_W_FNC_T", out string a33) && DataFromFile.TryGetValue("Function_for_D_H_W_FNC_T", out string f33))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_ww_(t)", f33, a33);
            }
            if (DataFromFile.TryGetValue("D_H_GRAV_FNC", out string dhgravfnc))
            {
                this.SetValue(this.preMaterial, "D_H_GRAV_FNC", dhgravfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_D_H_GRAV_FNC_TEMP", out string a34) && DataFromFile.TryGetValue("Function_for_D_H_GRAV_FNC_TEMP", out string f34))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wgrav_(T)", f34, a34);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_GRAV_FNC_H", out string a35) && DataFromFile.TryGetValue("Function_for_D_H_GRAV_FNC_H", out string f35))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wgrav_(h)", f35, a35);
            }
            if (DataFromFile.TryGetValue("Activate_D_H_GRAV_FNC_T", out string a36) && DataFromFile.TryGetValue("Function_for_D_H_GRAV_FNC_T", out string f36))
            {
                this.SetFunction(this.preMaterial, "Function_for_D_wgrav_(t)", f36, a36);
            }

            if (DataFromFile.TryGetValue("C_H_H_FNC", out string chhfnc))
            {
                this.SetValue(this.preMaterial, "C_H_H_FNC", chhfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_H_H_FNC_TEMP", out string a37) && DataFromFile.TryGetValue("Function_for_C_H_H_FNC_TEMP", out string f37))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wh_(T)", f37, a37);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_H_FNC_H", out string a38) && DataFromFile.TryGetValue("Function_for_C_H_H_FNC_H", out string f38))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wh_(h)", f38, a38);
            }

            if (DataFromFile.TryGetValue("Activate_C_H_H_FNC_T", out string a39) && DataFromFile.TryGetValue("Function_for_C_H_H_FNC_T", out string f39))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wh_(t)", f39, a39);
            }

            if (DataFromFile.TryGetValue("C_H_TEMP_FNC", out string chtempfnc))
            {
                this.SetValue(this.preMaterial, "C_H_TEMP_FNC", chtempfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_H_TEMP_FNC_TEMP", out string a40) && DataFromFile.TryGetValue("Function_for_C_H_TEMP_FNC_TEMP", out string f40))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wT_(T)", f40, a40);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_TEMP_FNC_H", out string a41) && DataFromFile.TryGetValue("Function_for_C_H_TEMP_FNC_H", out string f41))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wT_(h)", f41, a41);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_TEMP_FNC_T", out string a42) && DataFromFile.TryGetValue("Function_for_C_H_TEMP_FNC_T", out string f42))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wT_(t)", f42, a42);
            }
            if (DataFromFile.TryGetValue("C_H_W_FNC", out string chwfnc))
            {
                this.SetValue(this.preMaterial, "C_H_W_FNC", chwfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_H_W_FNC_TEMP", out string a43) && DataFromFile.TryGetValue("Function_for_C_H_W_FNC_TEMP", out string f43))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_ww_(T)", f43, a43);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_W_FNC_H", out string a44) && DataFromFile.TryGetValue("Function_for_C_H_W_FNC_H", out string f44))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_ww_(h)", f44, a44);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_W_FNC_T", out string a45) && DataFromFile.TryGetValue("Function_for_C_H_W_FNC_T", out string f45))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_ww_(t)", f45, a45);
            }
            if (DataFromFile.TryGetValue("C_H_T_FNC", out string chtfnc))
            {
                this.SetValue(this.preMaterial, "C_H_T_FNC", chtfnc == "1");
            }
            if (DataFromFile.TryGetValue("Activate_C_H_T_FNC_TEMP", out string a46) && DataFromFile.TryGetValue("Function_for_C_H_T_FNC_TEMP", out string f46))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wt_(T)", f46, a46);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_T_FNC_H", out string a47) && DataFromFile.TryGetValue("Function_for_C_H_T_FNC_H", out string f47))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wt_(h)", f47, a47);
            }
            if (DataFromFile.TryGetValue("Activate_C_H_T_FNC_T", out string a48) && DataFromFile.TryGetValue("Function_for_C_H_T_FNC_T", out string f48))
            {
                this.SetFunction(this.preMaterial, "Function_for_C_wt_(t)", f48, a48);
            }
            // Initial temperature and humidity are not part of the material template. Their
            // presence only triggers a warning pointing to boundary conditions, and the values are
            // not imported.
            if (this.DataFromFile.ContainsKey("Temperature_Const") || this.DataFromFile.ContainsKey("Temperature_Coeff_X") ||
                this.DataFromFile.ContainsKey("Temperature_Coeff_Y") || this.DataFromFile.ContainsKey("Temperature_Coeff_Z") ||
                this.DataFromFile.ContainsKey("Humidity_Const") || this.DataFromFile.ContainsKey("Humidity_Coeff_X") ||
                this.DataFromFile.ContainsKey("Humidity_Coeff_Y") || this.DataFromFile.ContainsKey("Humidity_Coeff_Z"))
            {
                // The warning is logged once even when several of the eight keys are present,
                // because all keys are tested in a single condition.
                ActiveState.Log.Warning("Transport material does not support initial temperature and initial humidity", "Transport material does not contain initial temperature and initial humidity. Use \"Initial temperature\" or \"Initial humidity\" in boundary conditions.");
            }
            // Mix masses, densities and conductivities follow as doubles with their exported
            // units. H80, A_WV, MI_WV and A_WV_ICE get an empty unit.
            if (DataFromFile.TryGetValue("CEMENT_MASS", out string cm))
            {
                this.SetValue(this.preMaterial, "Cement mass", this.ConvertToDouble(cm), this.ExtractUnit(cm));
            }
            if (DataFromFile.TryGetValue("AGGREGATE_MASS", out string am))
            {
                this.SetValue(this.preMaterial, "Aggregate mass", this.ConvertToDouble(am), this.ExtractUnit(am));
            }
            if (DataFromFile.TryGetValue("FILLER_MASS", out string fm))
            {
                this.SetValue(this.preMaterial, "Filler mass", this.ConvertToDouble(fm), this.ExtractUnit(fm));
            }
            if (DataFromFile.TryGetValue("CEMENT_DENSITY", out string cd))
            {
                this.SetValue(this.preMaterial, "Cement density", this.ConvertToDouble(cd), this.ExtractUnit(cd));
            }
            if (DataFromFile.TryGetValue("WATER_DENSITY", out string wd))
            {
                this.SetValue(this.preMaterial, "Water density", this.ConvertToDouble(wd), this.ExtractUnit(wd));
            }
            if (DataFromFile.TryGetValue("AGGREGATE_DENSITY", out string ad))
            {
                this.SetValue(this.preMaterial, "Aggregate density", this.ConvertToDouble(ad), this.ExtractUnit(ad));
            }
            if (DataFromFile.TryGetValue("FILLER_DENSITY", out string fd))
            {
                this.SetValue(this.preMaterial, "Filler density", this.ConvertToDouble(fd), this.ExtractUnit(fd));
            }
            if (DataFromFile.TryGetValue("C_AGGREGATE_TEMP_TEMP", out string catt))
            {
                this.SetValue(this.preMaterial, "C_AGGREGATE_TEMP_TEMP", this.ConvertToDouble(catt), this.ExtractUnit(catt));
            }
            if (DataFromFile.TryGetValue("C_FILLER_TEMP_TEMP", out string cftt))
            {
                this.SetValue(this.preMaterial, "C_FILLER_TEMP_TEMP", this.ConvertToDouble(cftt), this.ExtractUnit(cftt));
            }
            if (DataFromFile.TryGetValue("C_CEMENT_TEMP_TEMP", out string cctt))
            {
                this.SetValue(this.preMaterial, "C_CEMENT_TEMP_TEMP", this.ConvertToDouble(cctt), this.ExtractUnit(cctt));
            }
            if (DataFromFile.TryGetValue("C_WATER_TEMP_TEMP", out string cwtt))
            {
                this.SetValue(this.preMaterial, "C_WATER_TEMP_TEMP", this.ConvertToDouble(cwtt), this.ExtractUnit(cwtt));
            }
            if (DataFromFile.TryGetValue("W_F", out string wf))
            {
                this.SetValue(this.preMaterial, "W_F", this.ConvertToDouble(wf), this.ExtractUnit(wf));
            }
            if (DataFromFile.TryGetValue("H80", out string w))
            {
                this.SetValue(this.preMaterial, "H80", this.ConvertToDouble(w), "");
            }
            if (DataFromFile.TryGetValue("W80", out string w80))
            {
                this.SetValue(this.preMaterial, "W80", this.ConvertToDouble(w80), this.ExtractUnit(w80));
            }
            if (DataFromFile.TryGetValue("K_AGGREGATE_TEMP_TEMP", out string kaggtt))
            {
                this.SetValue(this.preMaterial, "K_AGGREGATE_TEMP_TEMP", this.ConvertToDouble(kaggtt), this.ExtractUnit(kaggtt));
            }
            if (DataFromFile.TryGetValue("K_FILLER_TEMP_TEMP", out string kftt))
            {
                this.SetValue(this.preMaterial, "K_FILLER_TEMP_TEMP", this.ConvertToDouble(kftt), this.ExtractUnit(kftt));
            }
            if (DataFromFile.TryGetValue("K_CEMENT_TEMP_TEMP", out string kctt))
            {
                this.SetValue(this.preMaterial, "K_CEMENT_TEMP_TEMP", this.ConvertToDouble(kctt), this.ExtractUnit(kctt));
            }
            if (DataFromFile.TryGetValue("K_WATER_TEMP_TEMP", out string kwtt))
            {
                this.SetValue(this.preMaterial, "K_WATER_TEMP_TEMP", this.ConvertToDouble(kwtt), this.ExtractUnit(kwtt));
            }
            if (DataFromFile.TryGetValue("K_AIR_TEMP_TEMP", out string katt))
            {
                this.SetValue(this.preMaterial, "K_AIR_TEMP_TEMP", this.ConvertToDouble(katt), this.ExtractUnit(katt));
            }
            if (DataFromFile.TryGetValue("TEMP0", out string temp0))
            {
                this.SetValue(this.preMaterial, "TEMP0", this.ConvertToDouble(temp0), this.ExtractUnit(temp0));
            }
            if (DataFromFile.TryGetValue("A_WV", out string aw))
            {
                this.SetValue(this.preMaterial, "A_WV", this.ConvertToDouble(aw), "");
            }
            if (DataFromFile.TryGetValue("A_W", out string aww))
            {
                this.SetValue(this.preMaterial, "A_W", this.ConvertToDouble(aww), this.ExtractUnit(aww));
            }
            if (DataFromFile.TryGetValue("MI_WV", out string mi))
            {
                this.SetValue(this.preMaterial, "MI_WV", this.ConvertToDouble(mi), "");
            }
            if (DataFromFile.TryGetValue("TEMP0_ICE", out string t_ice))
            {
                this.SetValue(this.preMaterial, "TEMP0_ICE", this.ConvertToDouble(t_ice), this.ExtractUnit(t_ice));
            }
            if (DataFromFile.TryGetValue("A_WV_ICE", out string a_w_ice))
            {
                this.SetValue(this.preMaterial, "A_WV_ICE", this.ConvertToDouble(a_w_ice), "");
            }
            if (DataFromFile.TryGetValue("Hydration_maturity", out string h_mat))
            {
                // The hydration maturity selector is passed as the raw string.
                this.SetValue(this.preMaterial, "Hydration_maturity", h_mat);
            }
            if (DataFromFile.TryGetValue("Function_for_DoH", out string DofH))
            {
                this.SetFunction(this.preMaterial, "Function_for_DoH", DofH, "0");
            }
            if (DataFromFile.TryGetValue("B1", out string b_1))
            {
                this.SetValue(this.preMaterial, "B1", this.ConvertToDouble(b_1), this.ExtractUnit(b_1));
            }
            if (DataFromFile.TryGetValue("B2", out string b_2))
            {
                this.SetValue(this.preMaterial, "B2", this.ConvertToDouble(b_2), "");
            }
            if (DataFromFile.TryGetValue("ALPHAINF", out string alpha_infinity))
            {
                // The record key "ALPHAINF" is written to the parameter "alpha_inf". Several
                // hydration keys are renamed this way, so the key and parameter names must be kept
                // in matching pairs.
                this.SetValue(this.preMaterial, "alpha_inf", this.ConvertToDouble(alpha_infinity), "");
            }
            if (DataFromFile.TryGetValue("ETA", out string eta))
            {
                this.SetValue(this.preMaterial, "ETA", this.ConvertToDouble(eta), "");
            }
            if (DataFromFile.TryGetValue("A", out string A))
            {
                this.SetValue(this.preMaterial, "A", this.ConvertToDouble(A), "");
            }
            if (DataFromFile.TryGetValue("EA", out string E_a))
            {
                this.SetValue(this.preMaterial, "E_a", this.ConvertToDouble(E_a), this.ExtractUnit(E_a));
            }
            if (DataFromFile.TryGetValue("QH_POT", out string QH_POT))
            {
                this.SetValue(this.preMaterial, "Q_hpot", this.ConvertToDouble(QH_POT), this.ExtractUnit(QH_POT));
            }
            if (DataFromFile.TryGetValue("QW_POT", out string QW_POT))
            {
                this.SetValue(this.preMaterial, "Q_wpot", this.ConvertToDouble(QW_POT), "");
            }
            if (DataFromFile.TryGetValue("Show_Parameters_For_Hydratation_Integration", out string temp))
            {
                this.SetValue(this.preMaterial, "Show params CERHYD", temp == "1");
            }
            // The time and increment limits keep their exported units for SetValue to check.
            if (DataFromFile.TryGetValue("TH_INIT", out string TH_INIT))
            {
                this.SetValue(this.preMaterial, "t_ini", this.ConvertToDouble(TH_INIT), this.ExtractUnit(TH_INIT));
            }
            if (DataFromFile.TryGetValue("ALPHA_INIT", out string ALPHA_INIT))
            {
                this.SetValue(this.preMaterial, "alpha_ini", this.ConvertToDouble(ALPHA_INIT), "");
            }
            if (DataFromFile.TryGetValue("TH_INCR_MIN", out string TH_INCR_MIN))
            {
                this.SetValue(this.preMaterial, "DELTA t_min", this.ConvertToDouble(TH_INCR_MIN), this.ExtractUnit(TH_INCR_MIN));
            }
            if (DataFromFile.TryGetValue("TH_INCR_MAX", out string TH_INCR_MAX))
            {
                this.SetValue(this.preMaterial, "DELTA t_max", this.ConvertToDouble(TH_INCR_MAX), this.ExtractUnit(TH_INCR_MAX));
            }
            if (DataFromFile.TryGetValue("TEMPERATURE_INCR_MAX", out string TEMPERATURE_INCR_MAX))
            {
                this.SetValue(this.preMaterial, "DELTA T_max", this.ConvertToDouble(TEMPERATURE_INCR_MAX), this.ExtractUnit(TEMPERATURE_INCR_MAX));
            }
            return true;
        }

        /// <summary>
        /// Common creep parameters are set first. Model-specific groups follow, selected by the
        /// mapped template prototype rather than by the exported name.
        /// </summary>
        private bool CreateCreepMaterial()
        {
            // The common keys apply to every creep template. A template that lacks one of them
            // gets an unknown-parameter warning from SetValue.
            if (DataFromFile.TryGetValue("Concrete_Type", out string Concrete_Type))
            {
                // Concrete type, shape factor and curing are selectors stored as the exported
                // strings.
                this.SetValue(this.preMaterial, "Concrete_Type", Concrete_Type);
            }
            if (DataFromFile.TryGetValue("Thickness", out string Thickness))
            {
                this.SetValue(this.preMaterial, "Thickness", this.ConvertToDouble(Thickness), this.ExtractUnit(Thickness));
            }
            if (DataFromFile.TryGetValue("Humidity", out string Humidity))
            {
                this.SetValue(this.preMaterial, "Humidity", this.ConvertToDouble(Humidity), "");
            }
            if (DataFromFile.TryGetValue("Density", out string Density))
            {
                this.SetValue(this.preMaterial, "Density", this.ConvertToDouble(Density), this.ExtractUnit(Density));
            }
            if (DataFromFile.TryGetValue("AC", out string AC))
            {
                this.SetValue(this.preMaterial, "AC", this.ConvertToDouble(AC), "");
            }
            if (DataFromFile.TryGetValue("WC", out string WC))
            {
                this.SetValue(this.preMaterial, "WC", this.ConvertToDouble(WC), "");
            }
            if (DataFromFile.TryGetValue("Shape_Factor", out string Shape_Factor))
            {
                this.SetValue(this.preMaterial, "Shape_Factor", Shape_Factor);
            }
            if (DataFromFile.TryGetValue("Curing", out string Curing))
            {
                this.SetValue(this.preMaterial, "Curing", Curing);
            }
            if (DataFromFile.TryGetValue("End_of_Curing_Time", out string End_of_Curing_Time))
            {
                this.SetValue(this.preMaterial, "End_of_Curing_Time", this.ConvertToDouble(End_of_Curing_Time), this.ExtractUnit(End_of_Curing_Time));
            }
            if (DataFromFile.TryGetValue("Use_Base_Material", out string Use_Base_Material))
            {
                // The base material is stored here as the raw exported string. SetBaseMaterial
                // links an actual Material object later.
                this.SetValue(this.preMaterial, "Use_Base_Material", Use_Base_Material);
            }
            if (DataFromFile.TryGetValue("Activate_Shrinkages", out string Activate_Shrinkages))
            {
                this.SetValue(this.preMaterial, "Activate_Shrinkages", Activate_Shrinkages == "1");
            }
            // The key includes the colon, matching the exported name.
            if (DataFromFile.TryGetValue("Shrinkage:", out string Shrinkage))
            {
                // The curve is loaded with activation "0", so its activation state is left as the
                // template has it. Only the separate flag above is imported.
                this.SetFunction(this.preMaterial, "Shrinkage", Shrinkage, "0");
            }
            // PrePrototype holds the mapped name, so "CCModelB3" and "CCModelB3Improved" both
            // reach the B3 block, and "CCModelFIB_MC2010" and "CCModelEN1992" both reach the
            // MC2010 block.
            if (this.PrePrototype == "CreepConcrete_ACI78")
            {
                if (DataFromFile.TryGetValue("AS", out string AS))
                {
                    this.SetValue(this.preMaterial, "AS", this.ConvertToDouble(AS), "");
                }
                if (DataFromFile.TryGetValue("Slump", out string Slump))
                {
                    this.SetValue(this.preMaterial, "Slump", this.ConvertToDouble(Slump), this.ExtractUnit(Slump));
                }
                if (DataFromFile.TryGetValue("Air_Content", out string Air_Content))
                {
                    this.SetValue(this.preMaterial, "Air_Content", this.ConvertToDouble(Air_Content), "");
                }
            }
            if (this.PrePrototype == "CreepConcrete_B3Improved")
            {
                if (DataFromFile.TryGetValue("Activate_Compliances", out string Activate_Compliances))
                {
                    this.SetValue(this.preMaterial, "Activate_Compliances", Activate_Compliances == "1");
                }
                if (DataFromFile.TryGetValue("Compliance:", out string Compliance))
                {
                    // The parameter name keeps the trailing colon, like the record key.
                    this.SetFunction(this.preMaterial, "Compliance:", Compliance, "0");
                }
                if (DataFromFile.TryGetValue("Activate_Losses", out string Activate_Losses))
                {
                    this.SetValue(this.preMaterial, "Activate_Losses", Activate_Losses == "1");
                }
                if (DataFromFile.TryGetValue("Loss", out string Loss))
                {
                    this.SetFunction(this.preMaterial, "Loss", Loss, "0");
                }
                if (DataFromFile.TryGetValue("Total_Loss", out string Total_Loss))
                {
                    this.SetValue(this.preMaterial, "Total_Loss", this.ConvertToDouble(Total_Loss), "");
                }
                if (DataFromFile.TryGetValue("Activate_History", out string Activate_History))
                {
                    this.SetValue(this.preMaterial, "Activate_History", Activate_History == "1");
                }
                if (DataFromFile.TryGetValue("History", out string History))
                {
                    this.SetFunction(this.preMaterial, "History", History, "0");
                }
                if (DataFromFile.TryGetValue("EPS_A_INF", out string EPS_A_INF))
                {
                    this.SetValue(this.preMaterial, "EPS_A_INF", this.ConvertToDouble(EPS_A_INF), "");
                }
                if (DataFromFile.TryGetValue("TAU_A", out string TAU_A))
                {
                    this.SetValue(this.preMaterial, "TAU_A", this.ConvertToDouble(TAU_A), this.ExtractUnit(TAU_A));
                }
                if (DataFromFile.TryGetValue("TIME_S", out string TIME_S))
                {
                    this.SetValue(this.preMaterial, "TIME_S", this.ConvertToDouble(TIME_S), this.ExtractUnit(TIME_S));
                }
                if (DataFromFile.TryGetValue("H_A_INF", out string H_A_INF))
                {
                    this.SetValue(this.preMaterial, "H_A_INF", this.ConvertToDouble(H_A_INF), "");
                }
            }
            // The MC2010 block reads the same compliance keys as the B3 block, plus the aggregate
            // and cement class selectors as raw strings.
            if (this.PrePrototype == "CreepConcrete_MC2010_EN1992")
            {
                if (DataFromFile.TryGetValue("AGGREGATE", out string AGGREGATE))
                {
                    this.SetValue(this.preMaterial, "AGGREGATE", AGGREGATE);
                }
                if (DataFromFile.TryGetValue("CEMENT_CLASS", out string CEMENT_CLASS))
                {
                    this.SetValue(this.preMaterial, "CEMENT_CLASS", CEMENT_CLASS);
                }
                if (DataFromFile.TryGetValue("Activate_Compliances", out string Activate_Compliances))
                {
                    this.SetValue(this.preMaterial, "Activate_Compliances", Activate_Compliances == "1");
                }
                if (DataFromFile.TryGetValue("Compliance:", out string Compliance))
                {
                    this.SetFunction(this.preMaterial, "Compliance:", Compliance, "0");
                }
            }
            return true;
        }
        /// <summary>
        /// Reads an optional numeric key, defaulting to 1.0 when it is missing. A present but
        /// unparsable value yields whatever ConvertToDouble returns.
        /// </summary>
        private double NextValue(string parameter)
        {
            // Example: with "Reinf_01_eps4" and "Reinf_01_f4" both missing, the generated pair is
            // "1 1".
            double val = 1.0;
            if (DataFromFile.TryGetValue(parameter, out string result))
            {
                val = this.ConvertToDouble(result);
            }
            return val;
        }

        /// <summary>
        /// Writes a value into the named template parameter. A missing parameter is logged as a
        /// warning and still returns true; only a NaN double returns false, and the value is then
        /// left unset. Bools and non-doubles are passed through as they are.
        /// </summary>
        private bool SetValue(Material material, string type, object value, string unit = "")
        {
            // The parameter is looked up by name in the material's own dictionary. The spaced
            // names the fillers pass must therefore match the template's names exactly.
            if (material.Parameters.TryGetValue(type, out TemplateParameter<Material> item))
            {
                if (value is bool value2)
                {
                    item.SetValue(value2);
                    return true;
                }
                if (value is double value3)
                {
                    // NaN is rejected before any unit logic, so neither the value nor the unit
                    // changes and no warning is logged.
                    if (double.IsNaN(value3))
                    {
                        return false;
                    }
                    // Only real parameters with a physical quantity handle units. The value is
                    // stored first, and the unit is then chosen. A directly supported unit is
                    // kept. A derived unit is swapped for the project's default unit, while the
                    // number stays as it is. An unknown unit only logs a warning.
                    if (item is RealTemplateParameter<Material> real && real.Quantity != null)
                    {
                        item.SetValue(value3);
                        // Both lookups compare unit strings exactly with ==, so a unit that
                        // differs only in letter case counts as unknown.
                        if (UnitsConverter.GetAvailableUnitsForQuantity(real.Quantity).Any((string u) => u == unit))
                        {
                            real.Unit = unit;
                        }
                        else if (UnitsConverter.GetAvailableUnitsForQuantity(real.Quantity, hidden: true).Any((string u) => u == unit))
                        {
                            string defaultUnitsFor = UnitsConverter.GetDefaultUnitsFor(real.Quantity, ProjectSettings.Instance.UnitsBaseSystem);
                            real.Unit = defaultUnitsFor;
                            ActiveState.Log.Warning("Unsupported unit \"" + unit + "\" at material " + material.Name, "Parameter \"" + type + "\" has an unsupported unit \"" + unit + "\", the default unit \"" + defaultUnitsFor + "\" has been set.");
                        }
                        else
                        {
                            // For an unknown unit, the value stored above stays, and real.Unit is
                            // not assigned, so the parameter keeps whatever unit it already had.
                            ActiveState.Log.Warning("Unknown unit \"" + unit + "\" at material " + material.Name, "Parameter \"" + type + "\" has an unknown unit \"" + unit + "\", the default value has been set.");
                        }
                    }
                    else
                    {
                        // Real parameters without a quantity, and other parameter kinds given a
                        // double, receive the number, and the unit argument is ignored.
                        item.SetValue(value3);
                    }
                }
                else
                {
                    // Strings, enums and Material references reach this generic SetValue as the
                    // object they are.
                    item.SetValue(value);
                }
            }
            else
            {
                // The warning reads "MaterialName" and "Id" with the indexer, so it throws when
                // the record lacks either key.
                ActiveState.Log.Warning("Unknown material parameter \"" + type + "\" in " + this.DataFromFile["MaterialName"] + " (id=" + this.DataFromFile["Id"] + ").");
            }
            return true;
        }

        /// <summary>
        /// Replaces a function parameter's points with pairs parsed from a text like "#N# n x1 y1
        /// x2 y2 ...". Tabs are treated as spaces, and the first two tokens are skipped. A pair
        /// that fails to parse is dropped on its own. A trailing odd token is ignored. A null value
        /// or a missing or non-function parameter returns false and changes nothing.
        /// </summary>
        private bool SetFunction(Material material, string type, string value, string isActivated = "0")
        {
            if (value == null)
            {
                // A null text returns before the parameter is looked up, so the existing points
                // stay.
                return false;
            }
            if (value.Contains("\t"))
            {
                // Tabs are replaced before splitting, because the split below uses only the space
                // character.
                value = value.Replace("\t", " ");
            }
            if (!material.Parameters.TryGetValue(type, out TemplateParameter<Material> par))
            {
                return false;
            }
            if (!(par is FunctionTemplateParameter<Material> parameter))
            {
                return false;
            }
            // Existing records are cleared first, so repeated imports do not add to earlier
            // points.
            parameter.Function.RemoveAllRecords();
            // Split on a single space keeps empty tokens when spaces repeat. Those tokens fail to
            // parse, so the pairs after them shift.
            var s = value.Split(' ');
            // Example: "#N# 4 0 0 0.1 5" gives the pairs (0,0) and (0.1,5). The loop condition
            // keeps i + 1 inside the array, so a lone trailing value is never read.
            for (int i = 2; i < s.Length - 1; i += 2)
            {
                if (ParserHelper.TryParse<double>(s[i], out double x) && ParserHelper.TryParse<double>(s[i + 1], out double y))
                {
                    parameter.Function.AddRecord(x, new[] { y });
                }
            }
            // Activation is changed only for values other than "0", so passing "0" never
            // deactivates a parameter.
            if (isActivated != "0")
            {
                // The activation string is passed through as is, for SetIsActivated to interpret.
                par.SetIsActivated(isActivated);
            }
            return true;
        }
        #endregion
    }
}
