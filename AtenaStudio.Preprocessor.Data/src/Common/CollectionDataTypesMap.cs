/*
 * Converts between entity kinds, collection kinds, stored objects and collection names. A static
 * table, built when the class is first used, pairs every EntityDataTypes value with a one-element
 * sequence holding the collection that DataCenter reports for it. The forward overloads index that
 * table by key, and the reverse overloads scan its values. The string overload does not use the
 * table and matches collection names directly.
 */
using System.Collections.Generic;
using System.Linq;

using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;

using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Common;

public static class CollectionDataTypesMap {
    /// <summary>
    /// Every entity kind with the collection that stores it (None for kinds without one).
    /// </summary>
    public static Dictionary<EntityDataTypes, IEnumerable<CollectionDataTypes>> Dictionary =
        System.Enum.GetValues(typeof(EntityDataTypes)).Cast<EntityDataTypes>().ToDictionary(
            type => type, type => (IEnumerable<CollectionDataTypes>)new CollectionDataTypes[]{ DataCenter.GetCollectionTypeFromEntityType(type) });

    /// <summary>
    /// Reverse lookup scans every entry, so all entity kinds stored in the same collection come
    /// back, in dictionary enumeration order. A collection that no entity kind maps to yields an
    /// empty list.
    /// </summary>
    public static List<EntityDataTypes> Convert(CollectionDataTypes type) {
        var outTypes = new List<EntityDataTypes>();
        foreach(var pair in Dictionary) {
            if(pair.Value.Contains(type)) {
                outTypes.Add(pair.Key);
            }
        }
        return outTypes;
    }
    /// <summary>
    /// Every defined enum value is a key, but an integer cast to EntityDataTypes outside the
    /// defined values throws KeyNotFoundException.
    /// </summary>
    public static IEnumerable<CollectionDataTypes> Convert(EntityDataTypes type) {
        return Dictionary[type];
    }
    public static IEnumerable<CollectionDataTypes> Convert(object obj) {
        // A null object maps straight to None without asking EntityDataTypesMap for its kind.
        if(obj == null) {
            return new CollectionDataTypes[]{ CollectionDataTypes.None };
        }
        return Dictionary[EntityDataTypesMap.Convert(obj)];
    }
    /// <summary>
    /// Null input returns null rather than an empty list.
    /// </summary>
    public static List<CollectionDataTypes> Convert(IEnumerable<EntityDataTypes> types) {
        if(types == null) { return null; }

        var outTypes = new List<CollectionDataTypes>();
        foreach(var i in types) {
            foreach(var j in Dictionary[i]) {
                // Duplicates are dropped and first-seen order is kept. For example, two entity
                // kinds stored in the same collection contribute one entry.
                if(!outTypes.Contains(j)) {
                    outTypes.Add(j);
                }
            }
        }
        return outTypes;
    }
    /// <summary>
    /// Unlike the overload above, this one does not drop duplicates, so passing the same collection
    /// twice repeats its entity kinds.
    /// </summary>
    public static List<EntityDataTypes> Convert(IEnumerable<CollectionDataTypes> types) {
        if(types == null) { return null; }

        var outTypes = new List<EntityDataTypes>();
        foreach(var i in types) {
            outTypes.AddRange(Convert(i));
        }
        return outTypes;
    }

    public static CollectionDataTypes Convert(string collectionText) {
        // Matching ignores case because the text is lowered first. Null text throws
        // NullReferenceException.
        switch(collectionText.ToLower()) {
            case "globalparameters":
                return CollectionDataTypes.GlobalParameter;
            case "points":
                return CollectionDataTypes.GmPoint;
            case "curves":
                return CollectionDataTypes.GmCurve;
            case "surfaces":
                return CollectionDataTypes.GmSurface;
            case "solids":
                return CollectionDataTypes.GmSolid;
            case "interfaces2d":
                return CollectionDataTypes.GmInterface2d;
            case "interfaces3d":
                return CollectionDataTypes.GmInterface3d;
            case "gmgroups":
                return CollectionDataTypes.GmGroup;
            case "materials":
                return CollectionDataTypes.Material;
            // These five names all collapse to ElementType, so the original name cannot be
            // recovered from the result.
            case "betypes":
            case "retypes":
            case "springtypes":
            case "interfacetypes":
            case "elementtypes":
                return CollectionDataTypes.ElementType;
            case "boundaryconditions":
                return CollectionDataTypes.AmCondition;
            case "loadcases":
                return CollectionDataTypes.AmLoadCase;
            case "selections":
                return CollectionDataTypes.AmSelection;
            case "solutionparameters":
                return CollectionDataTypes.AmParameters;
            case "tasks":
                return CollectionDataTypes.AmTask;
            case "functions":
                return CollectionDataTypes.AmFunction;
            case "constructionprocesses":
                return CollectionDataTypes.AmConstructionProcess;
        }

        // Any unrecognised name falls through to None rather than throwing.
        return CollectionDataTypes.None;
    }
}
