/*
 * Reads a named material record and turns it into a templated Material that is added to
 * DataCenter.Instance.Materials. Read pulls the inherited signature and version, then this level's
 * version and FName, which later names the created material. CreateMaterial picks a template
 * generator, builds the material, tags it with the imported id and runs its on-change functions.
 * AddMaterial maps a type string to a MaterialType, creates the material if none is given, and
 * stores it. The shown subclasses fill parameters through the static SetValue before handing the
 * material to AddMaterial.
 */
using System;
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterial : TBsComObject
    {
        protected uint ver_TATMaterial = 0;

        public string FName;

        /// <summary>
        /// The bool form maps true to the visibility "normal" and false to "hide". Passing a switch
        /// field such as FSMaxInput therefore stores the value but hides it when the switch is off.
        /// </summary>
        public static bool SetValue(Material material, string type, object value, bool visibility = true, bool deserializing = true)
        {
            return SetValue(material, type, value, visibility ? "normal" : "hide", deserializing);
        }

        public static bool SetValue(Material material, string type, object value, string visibility, bool deserializing)
        {
            // A value whose text parses to NaN is rejected and the parameter is left untouched.
            // Non-numeric values such as booleans fail the parse and are still stored. Example:
            // double.NaN returns false; true is stored and returns true.
            if (double.TryParse(value.ToString(), out var result) && double.IsNaN(result))
            {
                return false;
            }

            TemplateParameter<Material> parameter = material.Parameters[type];
            parameter.SetValue(value);
            parameter.SetVisibility(visibility);
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_TATMaterial = ar.ReadVLI();
            FName = ar.ReadString();
            return true;
        }

        public Material CreateMaterial(int ID, MaterialType materialType, string prototype = "")
        {
            TemplatesManager.LoadMaterialTemplates();

            // First choice: a generator that matches the prototype (when one is given), the
            // material type and the project's analysis type, and whose name equals
            // ActiveState.LastCode. Among these, the highest DisplayPriority wins.
            TemplateGenerator<Material> generator = TemplatesManager.MaterialGenerators.Where(
                g =>
                {
                    if (prototype != "" && g.Prototype != prototype)
                    {
                        return false;
                    }

                    if (g.ParentObject.Type != materialType)
                    {
                        return false;
                    }

                    if (!g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType))
                    {
                        return false;
                    }

                    return g.Name == ActiveState.LastCode;
                }).OrderBy(g => -g.DisplayPriority).FirstOrDefault();

            if (generator == null)
            {
                // Fallback without the LastCode name test. Example: two matching concrete
                // generators with priorities 5 and 10, neither named LastCode, give null above and
                // the priority 10 one here.
                generator = TemplatesManager.MaterialGenerators.Where(
                    g =>
                    {
                        if (prototype != "" && g.Prototype != prototype)
                        {
                            return false;
                        }

                        if (g.ParentObject.Type != materialType)
                        {
                            return false;
                        }

                        return g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType);
                    }).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
            }

            // With no template of this type for the analysis type, the material is reported and
            // skipped.
            if (generator == null)
            {
                RegularMessages.ErrorNotFoundTemplatePrototype(prototype != "" ? prototype : materialType.ToString(), FName);
                return null;
            }

            // The prototype is taken from the chosen generator.
            if (prototype == "")
            {
                prototype = generator.Prototype;
            }

            Material material = TemplatesManager.CreateFromTemplate<Material>(FName, prototype, generator.Name);
            if (material == null)
            {
                return null;
            }

            material.ImportedId = ID;

            // The material is made the active templated object before ExecuteOnChangeFunctions
            // runs on it.
            ActiveState.TemplatedObject = material;
            material.ExecuteOnChangeFunctions();
            return material;
        }

        public void AddMaterial(int ID, string type, Material material = null)
        {
            MaterialType materialType;
            // Both cementitious names map to Concrete. Any type string not listed returns here and
            // nothing is added.
            switch (type)
            {
                case "Elastic":
                    materialType = MaterialType.Elastic;
                    break;
                case "CC3DNonLinCementitious2":
                case "Cementitious2_User":
                    materialType = MaterialType.Concrete;
                    break;
                case "Steel":
                    materialType = MaterialType.Steel;
                    break;
                case "Reinforcement":
                    materialType = MaterialType.Reinforcement;
                    break;
                case "Interface":
                    materialType = MaterialType.Interface;
                    break;
                case "Spring":
                    materialType = MaterialType.Spring;
                    break;
                default:
                    return;
            }

            // When a material is passed in, the MaterialType only acts as a filter. It is used to
            // create a material only when none is given.
            AddMaterial(ID, materialType, material);
        }

        public void AddMaterial(int ID, MaterialType materialType, Material material = null)
        {
            // If creation fails, nothing is added. This covers both no matching template, which
            // CreateMaterial has already reported, and a null result from CreateFromTemplate.
            if (material == null)
            {
                material = CreateMaterial(ID, materialType);
            }
            if (material == null)
            {
                return;
            }

            DataCenter.Instance.Materials.Add(material);
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + ver_TATMaterial + "\n";      // uint LVersion
        }
    }
}
