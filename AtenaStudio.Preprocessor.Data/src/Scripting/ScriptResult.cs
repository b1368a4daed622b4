/*
 * Wraps the entities created by one scripted command so a Python script can read them by kind, by
 * Id or by position. The constructor sorts each entity into a PythonList keyed by its collection
 * data type. Every typed property, Get method, Id, Name, the indexer and ToString read from that
 * one dictionary. A kind with no entity has no list, so its property returns null and its Get
 * method logs an error. Id, Name and the indexer walk the lists in descending key order, so the
 * same entity comes first in all three.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using IronPython.Runtime;
using Microsoft.Scripting.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public sealed class ScriptResult
    {
        /// <summary>
        /// One list for each collection data type that at least one entity mapped to; a list can
        /// stay empty when ScriptObject.Create returned null for all of its entities.
        /// </summary>
        private Dictionary<CollectionDataTypes, PythonList> _collections;

        /// <summary>
        /// Single-entity form; it goes through the list constructor so both forms build the same
        /// structure.
        /// </summary>
        public ScriptResult(IProjectEntity entity)
            : this(new List<IProjectEntity> { entity })
        {
        }

        public ScriptResult(List<IProjectEntity> entities)
        {
            _collections = new Dictionary<CollectionDataTypes, PythonList>();

            foreach (var entity in entities)
            {
                // The entity's runtime type is mapped back to its entity data type key, and the
                // first collection data type listed for that key decides which list the entity
                // joins.
                var collectionDataTypes = CollectionDataTypesMap.Dictionary[EntityDataTypesMap.Dictionary.Key(entity.GetType())].ElementAt(0);

                if (!_collections.ContainsKey(collectionDataTypes))
                {
                    // The list is created before the wrapper is made, so a kind appears even when
                    // no wrapper could be built for it.
                    _collections[collectionDataTypes] = new PythonList();
                }

                var scriptObject = ScriptObject.Create(entity, collectionDataTypes);

                if (scriptObject != null)
                {
                    _collections[collectionDataTypes].Add(scriptObject);
                }
            }
        }

        /// <summary>
        /// Each of these returns the list for one kind, or null when the result holds no entity of
        /// that kind.
        /// </summary>
        public PythonList Points => getCollection(CollectionDataTypes.GmPoint);
        public PythonList Curves => getCollection(CollectionDataTypes.GmCurve);
        public PythonList Surfaces => getCollection(CollectionDataTypes.GmSurface);
        public PythonList Solids => getCollection(CollectionDataTypes.GmSolid);
        public PythonList Interfaces2d => getCollection(CollectionDataTypes.GmInterface2d);
        public PythonList Interfaces3d => getCollection(CollectionDataTypes.GmInterface3d);
        public PythonList GlobalParameters => getCollection(CollectionDataTypes.GlobalParameter);
        public PythonList Materials => getCollection(CollectionDataTypes.Material);
        public PythonList ElementTypes => getCollection(CollectionDataTypes.ElementType);
        public PythonList FEMeshSizeParams => getCollection(CollectionDataTypes.FEMeshSizeParams);
        public PythonList FEMeshTypeParams => getCollection(CollectionDataTypes.FEMeshTypeParams);
        public PythonList FEMeshExtrusionParams => getCollection(CollectionDataTypes.FEMeshExtrusionParams);
        public PythonList FEMeshAdvancedParams => getCollection(CollectionDataTypes.FEMeshAdvancedParams);
        public PythonList LoadCases => getCollection(CollectionDataTypes.AmLoadCase);
        public PythonList BoundaryConditions => getCollection(CollectionDataTypes.AmCondition);
        public PythonList Monitors => getCollection(CollectionDataTypes.AmMonitor);
        public PythonList Selections => getCollection(CollectionDataTypes.AmSelection);
        public PythonList ConstructionProcesses => getCollection(CollectionDataTypes.AmConstructionProcess);
        public PythonList Functions => getCollection(CollectionDataTypes.AmFunction);
        public PythonList SolutionParameters => getCollection(CollectionDataTypes.AmParameters);
        public PythonList Tasks => getCollection(CollectionDataTypes.AmTask);

        public int Id
        {
            get
            {
                // Lists are tried from the highest collection data type value down, and the first
                // non-empty one supplies the Id of its first object.
                foreach (var dict in _collections.OrderByDescending(c => c.Key))
                {
                    if (dict.Value != null &&
                        dict.Value.Count > 0)
                    {
                        var scriptObject = dict.Value.First() as ScriptObject;

                        return scriptObject.Id;
                    }
                }

                // After the error is logged, -1 marks an empty result.
                MessageLoggingCenter.Instance.ErrorMessage("Unable to get Id, because the result of script is empty.");

                return -1;
            }
        }

        public string Name
        {
            get
            {
                // Uses the same order as Id, so Id and Name describe the same object.
                foreach (var dict in _collections.OrderByDescending(c => c.Key))
                {
                    if (dict.Value != null &&
                        dict.Value.Count > 0)
                    {
                        var scriptObject = dict.Value.First() as ScriptObject;

                        return scriptObject.Name;
                    }
                }

                MessageLoggingCenter.Instance.ErrorMessage("Unable to get Name, because the result of script is empty.");

                return null;
            }
        }

        /// <summary>
        /// Positions run across all lists in descending key order as if they were one sequence.
        /// Example: with lists of 3 and 2 objects in that order, index 4 skips the first list (sum
        /// becomes 3), and since 2 + 3 &gt; 4 it returns element 4 - 3 = 1 of the second list.
        /// </summary>
        public ScriptObject this[int index]
        {
            get
            {
                // A negative index is refused with a logged error and null, rather than counting
                // from the end.
                if (index < 0)
                {
                    MessageLoggingCenter.Instance.ErrorMessage("Index to a script result mustn't be negative.");

                    return null;
                }

                int sum = 0;

                foreach (var dict in _collections.OrderByDescending(c => c.Key))
                {
                    if (dict.Value != null)
                    {
                        if (dict.Value.Count + sum > index)
                        {
                            return dict.Value.ElementAt(index - sum) as ScriptObject;
                        }

                        sum += dict.Value.Count;
                    }
                }

                // The maximum shown is the total object count minus one, so an empty result
                // reports -1.
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Index to a script result is out of range. Maximal value is {0}.",
                    _collections.Where(c => c.Value != null).Sum(c => c.Value.Count) - 1));

                return null;
            }
        }

        /// <summary>
        /// Each Get method searches one kind's list by entity Id and casts the match to that kind's
        /// script type; the four FEMesh methods all return ScriptFEMeshParams.
        /// </summary>
        public ScriptGmPoint GetPoint(int id)
        {
            return GetScriptObject(id, Points) as ScriptGmPoint;
        }

        public ScriptGmCurve GetCurve(int id)
        {
            return GetScriptObject(id, Curves) as ScriptGmCurve;
        }

        public ScriptGmSurface GetSurface(int id)
        {
            return GetScriptObject(id, Surfaces) as ScriptGmSurface;
        }

        public ScriptGmSolid GetSolid(int id)
        {
            return GetScriptObject(id, Solids) as ScriptGmSolid;
        }

        public ScriptGmInterface2d GetInterface2d(int id)
        {
            return GetScriptObject(id, Interfaces2d) as ScriptGmInterface2d;
        }

        public ScriptGmInterface3d GetInterface3d(int id)
        {
            return GetScriptObject(id, Interfaces3d) as ScriptGmInterface3d;
        }

        public ScriptGlobalParameter GetGlobalParameter(int id)
        {
            return GetScriptObject(id, GlobalParameters) as ScriptGlobalParameter;
        }

        public ScriptMaterial GetMaterial(int id)
        {
            return GetScriptObject(id, Materials) as ScriptMaterial;
        }

        public ScriptElementType GetElementType(int id)
        {
            return GetScriptObject(id, ElementTypes) as ScriptElementType;
        }

        public ScriptFEMeshParams GetFEMeshSizeParams(int id)
        {
            return GetScriptObject(id, FEMeshSizeParams) as ScriptFEMeshParams;
        }

        public ScriptFEMeshParams GetFEMeshTypeParams(int id)
        {
            return GetScriptObject(id, FEMeshTypeParams) as ScriptFEMeshParams;
        }

        public ScriptFEMeshParams GetFEMeshExtrusionParams(int id)
        {
            return GetScriptObject(id, FEMeshExtrusionParams) as ScriptFEMeshParams;
        }

        public ScriptFEMeshParams GetFEMeshAdvancedParams(int id)
        {
            return GetScriptObject(id, FEMeshAdvancedParams) as ScriptFEMeshParams;
        }

        public ScriptAmLoadCase GetLoadCase(int id)
        {
            return GetScriptObject(id, LoadCases) as ScriptAmLoadCase;
        }

        public ScriptAmMonitor GetMonitor(int id)
        {
            return GetScriptObject(id, Monitors) as ScriptAmMonitor;
        }

        public ScriptAmCondition GetBoundaryCondition(int id)
        {
            return GetScriptObject(id, BoundaryConditions) as ScriptAmCondition;
        }

        public ScriptAmSelection GetSelection(int id)
        {
            return GetScriptObject(id, Selections) as ScriptAmSelection;
        }

        public ScriptAmTask GetTask(int id)
        {
            return GetScriptObject(id, Tasks) as ScriptAmTask;
        }

        public ScriptAmParameters GetSolutionParameters(int id)
        {
            return GetScriptObject(id, SolutionParameters) as ScriptAmParameters;
        }

        public ScriptAmConstructionProcess GetConstructionProcess(int id)
        {
            return GetScriptObject(id, ConstructionProcesses) as ScriptAmConstructionProcess;
        }

        public ScriptAmFunction GetFunction(int id)
        {
            return GetScriptObject(id, Functions) as ScriptAmFunction;
        }

        public override string ToString()
        {
            // The text has a header line, then one line for each kind present in the result.
            var sb = new StringBuilder();

            sb.AppendLine("Script result:");

            // append skips kinds without a list, so only the kinds present in the result are
            // written.
            append(sb, "Points", Points);
            append(sb, "Curves", Curves);
            append(sb, "Surfaces", Surfaces);
            append(sb, "Solids", Solids);
            append(sb, "Interfaces2d", Interfaces2d);
            append(sb, "Interfaces3d", Interfaces3d);
            append(sb, "GlobalParameters", GlobalParameters);
            append(sb, "Materials", Materials);
            append(sb, "ElementTypes", ElementTypes);
            append(sb, "FEMeshSizeParams", FEMeshSizeParams);
            append(sb, "FEMeshTypeParams", FEMeshTypeParams);
            append(sb, "FEMeshExtrusionParams", FEMeshExtrusionParams);
            append(sb, "FEMeshAdvancedParams", FEMeshAdvancedParams);
            append(sb, "LoadCases", LoadCases);
            append(sb, "BoundaryConditions", BoundaryConditions);
            append(sb, "Monitors", Monitors);
            append(sb, "Selections", Selections);
            append(sb, "ConstructionProcesses", ConstructionProcesses);
            append(sb, "Functions", Functions);
            append(sb, "SolutionParameters", SolutionParameters);
            append(sb, "Tasks", Tasks);

            if (sb.ToString().Length == 0)
            {
                return "Script result is empty";
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes one line with the kind name, its object count and the Ids of its objects joined
        /// by ToStringSeparatedByComma; items that are not ScriptObject are counted but left out of
        /// the Ids.
        /// </summary>
        private void append(StringBuilder builder, string collectionName, PythonList collection)
        {
            if (collection != null)
            {
                builder.FormatAppendLine("{0}({1}): {2}",
                    collectionName,
                    collection.Count,
                    collection.OfType<ScriptObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            }
        }

        /// <summary>
        /// Shortens a type name to the part after its last dot for the help text and turns Int32
        /// into int. For example, System.Int32 becomes int and IronPython.Runtime.PythonList
        /// becomes PythonList. A name without a dot is returned unchanged.
        /// </summary>
        private string simplifyType(Type type)
        {
            var result = type.ToString();
            int lastIndex = result.LastIndexOf(".");

            if (lastIndex < 0)
            {
                return result;
            }

            return result.Substring(lastIndex + 1).Replace("Int32", "int");
        }

        public void Help()
        {
            var sb = new StringBuilder();
            // Members inherited from object are left out of the listing.
            var filter = new string[] { "ToString", "Equals", "GetHashCode", "GetType" };

            sb.AppendLine("Methods:");
            sb.AppendLine("-----------------");

            foreach (var method in this.GetType().GetMethods())
            {
                if (!filter.Contains(method.Name))
                {
                    // IsSpecialName drops property getters and setters, which are listed under
                    // Properties instead.
                    if (method.IsPublic &&
                        !method.IsSpecialName)
                    {
                        // Parameters are shown as type and name pairs, such as int id, joined by
                        // ToStringSeparatedByComma.
                        var types = method.GetParameters().Select(p => string.Format("{0} {1}", simplifyType(p.ParameterType), p.Name)).ToArray().ToStringSeparatedByComma(null, null, false);

                        sb.AppendLine(string.Format("{0} {1}({2})", simplifyType(method.ReturnType), method.Name, types));
                    }
                }
            }

            sb.AppendLine();
            sb.AppendLine("Properties:");
            sb.AppendLine("-----------------");

            foreach (var property in this.GetType().GetProperties())
            {
                if (ReflectionUtils.IsPublic(property))
                {
                    sb.AppendLine(string.Format("{0} {1}", simplifyType(property.PropertyType), property.Name));
                }
            }

            // The text goes to the script console output rather than being returned.
            ScriptManager.Instance.ScriptHistory.PythonOutput.AppendLine(sb.ToString());
        }

        /// <summary>
        /// Shared lookup for the Get methods: it logs an error and returns null both when the kind
        /// has no list and when no object has the requested Id; the first match wins.
        /// </summary>
        private ScriptObject GetScriptObject(int id, PythonList collection)
        {
            if (collection == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage("Collection is empty.");

                return null;
            }

            var entity = collection.FirstOrDefault(e => (e as ScriptObject).Id == id);

            if (entity == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Entity Id {0} was not found.", id));

                return null;
            }

            return entity as ScriptObject;
        }

        /// <summary>
        /// A kind the result never received gets null, not an empty list.
        /// </summary>
        private PythonList getCollection(CollectionDataTypes type)
        {
            if (_collections.ContainsKey(type))
            {
                return _collections[type];
            }

            return null;
        }
    }
}
