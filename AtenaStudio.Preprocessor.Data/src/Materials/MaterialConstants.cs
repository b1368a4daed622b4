/*
 * Maps each analysis type to the material kinds it offers, and refreshes the function constants of
 * every real-valued material parameter whenever the display language changes.
 * GetAvailableMaterialTypes hands back one of four shared arrays, and the static constructor hooks
 * the language event the first time the class is used.
 */
using System;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.Materials
{
    public static class MaterialConstants
    {

        /// <summary>
        /// The material kinds of each analysis type: the mechanical ones (creep analysis adds the
        /// creep material), and only the transport material in a transport analysis.
        /// </summary>
        public static EntityDataTypes[] MaterialTypes_Static = {
            EntityDataTypes.ConcreteMaterial,
            EntityDataTypes.ElasticMaterial,
            EntityDataTypes.InterfaceMaterial,
            EntityDataTypes.ReinforcementMaterial,
            EntityDataTypes.SoilRockMaterial,
            EntityDataTypes.SpringMaterial,
            EntityDataTypes.SteelMaterial,
        };
        /// <summary>
        /// Holds the same seven kinds as the static set but is a separate array, so editing one
        /// leaves the other as it is.
        /// </summary>
        public static EntityDataTypes[] MaterialTypes_Dynamic = {
            EntityDataTypes.ConcreteMaterial,
            EntityDataTypes.ElasticMaterial,
            EntityDataTypes.InterfaceMaterial,
            EntityDataTypes.ReinforcementMaterial,
            EntityDataTypes.SoilRockMaterial,
            EntityDataTypes.SpringMaterial,
            EntityDataTypes.SteelMaterial,
        };
        /// <summary>
        /// The static set plus CreepMaterial, eight kinds in all.
        /// </summary>
        public static EntityDataTypes[] MaterialTypes_Creep = {
            EntityDataTypes.ConcreteMaterial,
            EntityDataTypes.CreepMaterial,
            EntityDataTypes.ElasticMaterial,
            EntityDataTypes.InterfaceMaterial,
            EntityDataTypes.ReinforcementMaterial,
            EntityDataTypes.SoilRockMaterial,
            EntityDataTypes.SpringMaterial,
            EntityDataTypes.SteelMaterial,
        };
        public static EntityDataTypes[] MaterialTypes_Transport = {
            EntityDataTypes.TransportMaterial,
        };

        /// <summary>
        /// Returns the shared array itself, not a copy, so a caller that changes its elements
        /// changes what every later call returns.
        /// </summary>
        public static EntityDataTypes[] GetAvailableMaterialTypes(AnalysisType analysisType)
        {
            switch (analysisType)
            {
                case AnalysisType.Static:
                    return MaterialTypes_Static;
                case AnalysisType.Dynamic:
                    return MaterialTypes_Dynamic;
                case AnalysisType.Transport:
                    return MaterialTypes_Transport;
                case AnalysisType.Creep:
                    return MaterialTypes_Creep;
                default:
                    // Any other AnalysisType value ends in NotImplementedException.
                    throw new NotImplementedException();
            }
        }

        static MaterialConstants()
        {
            // The static constructor runs once, before the first use of the class, so the language
            // handler is attached only after something has touched MaterialConstants.
            AtenaStudio.Localization.LanguageSelector.Changed += (s, e) => UpdateUnitsBaseSystems();
        }


        public static void UpdateUnitsBaseSystems()
        {
            foreach (Material material in DataCenter.Instance.Materials)
            {
                // OfType keeps only RealTemplateParameter<Material> values; parameters of other
                // kinds are passed over, and each kept one is updated against the material that
                // owns it.
                foreach (RealTemplateParameter<Material> parameter in material.Parameters.Values.OfType<RealTemplateParameter<Material>>())
                { // update this parameters
                    parameter.UpdateFunctionConstant(material);
                }
            }
        }
    }
}
