/*
 * Root of the script wrappers that expose project entities to Python scripts. The static Create
 * methods pick a wrapper class for an entity, either from a given collection type or by looking up
 * the entity's runtime type in the type maps. Each wrapper keeps the entity in Entity and reads Id
 * and Name from it. ToString gives the shared Id and Name lines that subclasses print under their
 * own header. Help writes the public methods and properties of the concrete wrapper to the script
 * output.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using IronPython.Runtime;
using Microsoft.Scripting.Utils;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public abstract class ScriptObject
    {
        #region Static methods

        public static ScriptObject Create(IProjectEntity entity)
        {
            // Finds the key that EntityDataTypesMap holds for the entity's runtime type, then
            // takes the first collection type listed for that key in CollectionDataTypesMap. An
            // entity whose key lists several collection types always gets a wrapper for the first
            // one.
            return ScriptObject.Create(entity, CollectionDataTypesMap.Dictionary[EntityDataTypesMap.Dictionary.Key(entity.GetType())].ElementAt(0));
        }

        /// <summary>
        /// Each case casts the entity with as to the type its wrapper expects. Collection types
        /// without a case return null, so callers must check the result.
        /// </summary>
        public static ScriptObject Create(IProjectEntity entity, CollectionDataTypes collectionType)
        {
            switch (collectionType)
            {
                case CollectionDataTypes.GmPoint:
                    return new ScriptGmPoint(entity as GmPoint);
                case CollectionDataTypes.GmCurve:
                    return new ScriptGmCurve(entity as GmCurve);
                case CollectionDataTypes.GmSurface:
                    return new ScriptGmSurface(entity as GmSurface);
                case CollectionDataTypes.GmSolid:
                    return new ScriptGmSolid(entity as GmSolid);
                case CollectionDataTypes.GmInterface2d:
                    return new ScriptGmInterface2d(entity as GmInterface2d);
                case CollectionDataTypes.GmInterface3d:
                    return new ScriptGmInterface3d(entity as GmInterface3d);
                // The four mesh parameter collections share one wrapper over FEMeshParams.
                case CollectionDataTypes.FEMeshSizeParams:
                case CollectionDataTypes.FEMeshTypeParams:
                case CollectionDataTypes.FEMeshAdvancedParams:
                case CollectionDataTypes.FEMeshExtrusionParams:
                    return new ScriptFEMeshParams(entity as FEMeshParams);
                case CollectionDataTypes.ElementType:
                    return new ScriptElementType(entity as ElementType);
                case CollectionDataTypes.Material:
                    return new ScriptMaterial(entity as Material);
                case CollectionDataTypes.AmLoadCase:
                    return new ScriptAmLoadCase(entity as AmLoadCase);
                case CollectionDataTypes.AmFunction:
                    return new ScriptAmFunction(entity as AmFunction);
                case CollectionDataTypes.GlobalParameter:
                    return new ScriptGlobalParameter(entity as GlobalParameter);
                case CollectionDataTypes.AmCondition:
                    return new ScriptAmCondition(entity as AmCondition);
                case CollectionDataTypes.AmMonitor:
                    return new ScriptAmMonitor(entity as AmMonitor);
                case CollectionDataTypes.AmParameters:
                    return new ScriptAmParameters(entity as AmParameters);
                case CollectionDataTypes.AmTask:
                    return new ScriptAmTask(entity as AmTask);
                case CollectionDataTypes.AmConstructionProcess:
                    return new ScriptAmConstructionProcess(entity as AmConstructionProcess);
                case CollectionDataTypes.AmSelection:
                    return new ScriptAmSelection(entity as AmSelection);
                default:
                    return null;
            }
        }

        #endregion

        protected ScriptObject(IProjectEntity entity)
        {
            this.Entity = entity;
        }

        #region Properties

        /// <summary>
        /// Set only by the constructor; subclasses cast it to their concrete type in their private
        /// accessors.
        /// </summary>
        protected IProjectEntity Entity
        {
            get;
            private set;
        }

        public int Id
        {
            get
            {
                return this.Entity.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.Entity.Name;
            }
        }

        #endregion

        #region Methods

        #region ToString

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.FormatAppendLine("Id: {0}", this.Id);
            // The Name line is left out for a null or empty name, so an unnamed entity prints only
            // its Id.
            if (!string.IsNullOrEmpty(this.Name))
            {
                builder.FormatAppendLine("Name: {0}", this.Name);
            }
            return builder.ToString();
        }

        #endregion

        #region Help

        public void Help()
        {
            StringBuilder builder = new StringBuilder();
            // These inherited object methods are excluded from the listing.
            string[] bannedMethods = { "ToString", "Equals", "GetHashCode", "GetType" };

            builder.AppendLine("Methods:");
            builder.AppendLine("-----------------");
            foreach (MethodInfo info in this.GetType().GetMethods())
            {
                // IsSpecialName filters out property accessors and operators, so properties appear
                // only in the second section.
                if (!bannedMethods.Contains(info.Name) && info.IsPublic && !info.IsSpecialName)
                {
                    // Example: a method GetHoleSurface(Int32 index) returning ScriptGmSurface is
                    // listed as "ScriptGmSurface GetHoleSurface(int index)" once simplifyType has
                    // shortened both type names.
                    builder.AppendLine(string.Format("{0} {1}({2})", this.simplifyType(info.ReturnType), info.Name, info.GetParameters().Select(p => string.Format("{0} {1}", this.simplifyType(p.ParameterType), p.Name)).ToArray().ToStringSeparatedByComma(null, null, false)));
                }
            }

            builder.AppendLine();
            builder.AppendLine("Properties:");
            builder.AppendLine("-----------------");
            // GetType() gives the runtime subclass, so inherited public properties such as Id and
            // Name are listed along with the subclass's own properties.
            foreach (PropertyInfo info in this.GetType().GetProperties())
            {
                if (info.IsPublic())
                {
                    builder.AppendLine(string.Format("{0} {1}", this.simplifyType(info.PropertyType), info.Name));
                }
            }

            // The text is appended to the script history's Python output rather than returned, so
            // it shows in the scripting console and the call itself returns nothing.
            ScriptManager.Instance.ScriptHistory.PythonOutput.AppendLine(builder.ToString());
        }

        /// <summary>
        /// Keeps only the text after the last dot of the type's full name and renames Int32 to int;
        /// for example, System.Double becomes Double and System.Int32 becomes int.
        /// </summary>
        private string simplifyType(Type type)
        {
            string typeText = type.ToString();
            int typeDotIndex = typeText.LastIndexOf(".");
            // A name without a dot is returned unchanged, without the Int32 replacement.
            if (typeDotIndex < 0)
            {
                return typeText;
            }
            else
            {
                return typeText.Substring(typeDotIndex + 1).Replace("Int32", "int");
            }
        }

        #endregion

        #endregion
    }
}
