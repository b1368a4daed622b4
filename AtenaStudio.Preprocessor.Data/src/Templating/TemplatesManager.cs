/*
 * Holds a static, process-wide registry of templates read from XML files. It keeps prototype
 * objects for materials and plugins, and generator and sub-generator templates for materials,
 * plugins, element types, conditions, intervals and tasks. Each Load method clears its
 * dictionaries, reads the shared template root and then the user's own root. Because entries are
 * assigned by key, a user entry replaces a shared one with the same key. LoadAllTemplates runs all
 * six loads and raises TemplatesWereLoaded on success. Generators are keyed by prototype and name
 * joined with NameSeparator, CreateFromTemplate clones a stored prototype into a new named object,
 * and GetPath builds every folder path used here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    public static class TemplatesManager
    {
        #region Public static fields
        /// <summary>
        /// Joins a prototype and a generator name into one dictionary key (see GetGenOrSubGenKey).
        /// Prototype "A" with name "B__|__C" and prototype "A__|__B" with name "C" both give
        /// "A__|__B__|__C", so whichever is loaded later replaces the other.
        /// </summary>
        public static readonly string NameSeparator = "__|__";
        /// <summary>
        /// loadMaterialTemplates reads the file with this name before every other file in the
        /// material prototype folder and then skips it in the general pass.
        /// </summary>
        public static readonly string ResourceMaterialFileName = "resourceMaterial.xml";
        /// <summary>
        /// loadPluginTemplates reads the file with this name first in the plugin prototype folder
        /// and skips it in the general pass.
        /// </summary>
        public static readonly string ResourcePluginFileName = "resourcePlugin.xml";

        /// <summary>
        /// CheckPluginInDemoMode reads this map only in demo mode, and a plugin passes only when
        /// its name is a key mapped to true. Both entries here map to false, so they are rejected
        /// just like names that are absent. Keys are compared with the default case-sensitive
        /// string comparer, and the map is public and mutable.
        /// </summary>
        public static readonly Dictionary<string, bool> PluginsAllowedInDemoMode = new Dictionary<string, bool>()
        {
            { "Lantabex TSS",    false },
            { "BelvaRo 3",         false },
        };

        #endregion

        #region Public static events
        /// <summary>
        /// Raised only by LoadAllTemplates, and only after all six loads finish without an
        /// exception. Calling a single Load method never raises it.
        /// </summary>
        public static event Action TemplatesWereLoaded;
        #endregion

        #region Public static properties
        /// <summary>
        /// Lazy projection over the live dictionary, so each enumeration sees the current contents.
        /// Enumerating while a load is adding to or clearing the dictionary throws
        /// InvalidOperationException.
        /// </summary>
        public static IEnumerable<Material> Materials
        {
            get
            {
                return materialTemplates.Select(pair => pair.Value);
            }
        }
        /// <summary>
        /// Yields top-level material generators only. Sub-generators are kept apart in
        /// MaterialSubGeneratorTemplates.
        /// </summary>
        public static IEnumerable<TemplateGenerator<Material>> MaterialGenerators
        {
            get
            {
                return materialGeneratorTemplates.Select(pair => pair.Value);
            }
        }
        /// <summary>
        /// Re-filters on MaterialType.Resource at each enumeration. TryFindResourceParameter
        /// searches only these materials.
        /// </summary>
        public static IEnumerable<Material> ResourceMaterials => Materials.Where(mater => mater.Type == MaterialType.Resource);
        /// <summary>
        /// These dictionary properties hand out the registry's own dictionaries, not copies. A
        /// change a caller makes alters the registry, and the next Load call that clears the
        /// dictionary discards it.
        /// </summary>
        public static Dictionary<string, TemplateGenerator<Material>> MaterialGeneratorTemplates => materialGeneratorTemplates;
        public static Dictionary<string, TemplateGenerator<Material>> MaterialSubGeneratorTemplates => materialSubGeneratorTemplates;

        public static IEnumerable<Plugin> Plugins
        {
            get
            {
                return pluginTemplates.Select(pair => pair.Value);
            }
        }

        public static Dictionary<string, TemplateGenerator<Plugin>> PluginSubGeneratorTemplates => pluginSubGeneratorTemplates;

        public static Dictionary<string, TemplateGenerator<ElementType>> ElementTypeSubGeneratorTemplates => elementTypeSubGeneratorTemplates;
        public static Dictionary<string, TemplateGenerator<AmCondition>> AmConditionSubGeneratorTemplates => amConditionSubGeneratorTemplates;
        public static Dictionary<string, TemplateGenerator<AmInterval>> AmIntervalSubGeneratorTemplates => amIntervalSubGeneratorTemplates;

        /// <summary>
        /// Top-level task generators only. Keys of the underlying dictionary are built by
        /// GetGenOrSubGenKey.
        /// </summary>
        public static IEnumerable<TemplateGenerator<AmTask>> AmTaskGenerators
        {
            get
            {
                return amTaskGeneratorTemplates.Select(pair => pair.Value);
            }
        }
        public static Dictionary<string, TemplateGenerator<AmTask>> AmTaskGeneratorTemplates => amTaskGeneratorTemplates;
        public static Dictionary<string, TemplateGenerator<AmTask>> AmTaskSubGeneratorTemplates => amTaskSubGeneratorTemplates;


        #endregion

        #region Public static directory path getters
        /// <summary>
        /// Every Get...DirectoryPath method forwards to GetPath with a fixed kind and subfolder.
        /// isMine selects the user's template root instead of the shared one.
        /// </summary>
        public static string GetMaterialDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Material, isMine, PathType.General);
        }
        public static string GetMaterialGeneratorDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Material, isMine, PathType.Generators);
        }
        public static string GetMaterialImageDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Material, isMine, PathType.Images);
        }
        public static string GetMaterialEquationDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Material, isMine, PathType.Equations);
        }
        public static string GetMaterialFileDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Material, isMine, PathType.Files);
        }
        public static string GetMaterialScriptDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Material, isMine, PathType.Scripts);
        }

        public static string GetElementTypeDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.ElementType, isMine, PathType.General);
        }
        public static string GetElementTypeGeneratorDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.ElementType, isMine, PathType.Generators);
        }
        public static string GetElementTypeImageDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.ElementType, isMine, PathType.Images);
        }
        public static string GetElementTypeEquationDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.ElementType, isMine, PathType.Equations);
        }
        public static string GetElementTypeFileDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.ElementType, isMine, PathType.Files);
        }
        public static string GetElementTypeScriptDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.ElementType, isMine, PathType.Scripts);
        }

        public static string GetAmConditionDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmCondition, isMine, PathType.General);
        }
        public static string GetAmConditionGeneratorDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmCondition, isMine, PathType.Generators);
        }
        public static string GetAmConditionImageDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmCondition, isMine, PathType.Images);
        }
        public static string GetAmConditionFileDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmCondition, isMine, PathType.Files);
        }
        public static string GetAmConditionScriptDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmCondition, isMine, PathType.Scripts);
        }
        public static string GetAmConditionEquationDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmCondition, isMine, PathType.Equations);
        }
        
        public static string GetAmTaskDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.General);
        }
        public static string GetAmTaskGeneratorDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Generators);
        }
        public static string GetAmTaskImageDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Images);
        }
        public static string GetAmTaskFileDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Files);
        }
        public static string GetAmTaskScriptDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Scripts);
        }
        public static string GetAmTaskEquationDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Equations);
        }

        /// <summary>
        /// Intervals pass CollectionDataTypes.AmTask with the interval flag set, and that flag
        /// alone makes GetPath choose the Intervals folder over Tasks.
        /// </summary>
        public static string GetAmIntervalDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.General, true);
        }
        public static string GetAmIntervalGeneratorDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Generators, true);
        }
        public static string GetAmIntervalImageDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Images, true);
        }
        public static string GetAmIntervalFileDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Files, true);
        }
        public static string GetAmIntervalScriptDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Scripts, true);
        }
        public static string GetAmIntervalEquationDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.AmTask, isMine, PathType.Equations, true);
        }

        public static string GetPluginDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Plugin, isMine, PathType.General);
        }
        public static string GetPluginGeneratorDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Plugin, isMine, PathType.Generators);
        }
        public static string GetPluginImageDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Plugin, isMine, PathType.Images);
        }
        public static string GetPluginEquationDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Plugin, isMine, PathType.Equations);
        }
        public static string GetPluginFileDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Plugin, isMine, PathType.Files);
        }
        public static string GetPluginScriptDirectoryPath(bool isMine)
        {
            return GetPath(CollectionDataTypes.Plugin, isMine, PathType.Scripts);
        }

        /// <summary>
        /// Lazily yields the five non-general subfolders (Generators, Images, Files, Scripts,
        /// Equations) of each of the six template kinds, 30 paths in all. Every path is under the
        /// user's root; the General folders and the shared root are not included.
        /// </summary>
        public static IEnumerable<string> GetAllSubFolders()
        {
            yield return GetMaterialGeneratorDirectoryPath(true);
            yield return GetMaterialImageDirectoryPath(true);
            yield return GetMaterialFileDirectoryPath(true);
            yield return GetMaterialScriptDirectoryPath(true);
            yield return GetMaterialEquationDirectoryPath(true);

            yield return GetElementTypeGeneratorDirectoryPath(true);
            yield return GetElementTypeImageDirectoryPath(true);
            yield return GetElementTypeFileDirectoryPath(true);
            yield return GetElementTypeScriptDirectoryPath(true);
            yield return GetElementTypeEquationDirectoryPath(true);

            yield return GetAmConditionGeneratorDirectoryPath(true);
            yield return GetAmConditionImageDirectoryPath(true);
            yield return GetAmConditionFileDirectoryPath(true);
            yield return GetAmConditionScriptDirectoryPath(true);
            yield return GetAmConditionEquationDirectoryPath(true);

            yield return GetAmTaskGeneratorDirectoryPath(true);
            yield return GetAmTaskImageDirectoryPath(true);
            yield return GetAmTaskFileDirectoryPath(true);
            yield return GetAmTaskScriptDirectoryPath(true);
            yield return GetAmTaskEquationDirectoryPath(true);

            yield return GetAmIntervalGeneratorDirectoryPath(true);
            yield return GetAmIntervalImageDirectoryPath(true);
            yield return GetAmIntervalFileDirectoryPath(true);
            yield return GetAmIntervalScriptDirectoryPath(true);
            yield return GetAmIntervalEquationDirectoryPath(true);

            yield return GetPluginGeneratorDirectoryPath(true);
            yield return GetPluginImageDirectoryPath(true);
            yield return GetPluginFileDirectoryPath(true);
            yield return GetPluginScriptDirectoryPath(true);
            yield return GetPluginEquationDirectoryPath(true);
        }

        /// <summary>
        /// Outside demo mode every name returns true. In demo mode a name must be a key of
        /// PluginsAllowedInDemoMode mapped to true; otherwise an error box names the plugin and
        /// false is returned. With the current map, any name in demo mode, including both listed
        /// ones, shows the message and returns false.
        /// </summary>
        public static bool CheckPluginInDemoMode(string pluginName)
        {
            if (ActiveState.AtenaMode != Settings.AtenaMode.Demo)
                return true;
            // Starts false so that a name missing from the map ends up rejected.
            bool inDemoMode = false;
            if (PluginsAllowedInDemoMode.ContainsKey(pluginName))
            {
                inDemoMode = PluginsAllowedInDemoMode[pluginName];
            }

            if (!inDemoMode)
            {
                MessageBoxStd.Error(string.Format("Plugin \"{0}\" is not allowed in demo mode.\nPlease, upgrade to full version.", pluginName));
                return false;
            }
            else return true;
        }

        #endregion

        #region Private static fields
        /// <summary>
        /// Material prototypes keyed by their Prototype value. A later file, or the user's root,
        /// replaces an entry with the same key.
        /// </summary>
        private static Dictionary<string, Material> materialTemplates = new Dictionary<string, Material>();
        /// <summary>
        /// Generator dictionaries are keyed by GetGenOrSubGenKey(prototype, name). A loaded
        /// generator goes to the main or the sub-generator dictionary of its kind according to its
        /// IsSubGenerator flag.
        /// </summary>
        private static Dictionary<string, TemplateGenerator<Material>> materialGeneratorTemplates = new Dictionary<string, TemplateGenerator<Material>>();
        private static Dictionary<string, TemplateGenerator<Material>> materialSubGeneratorTemplates = new Dictionary<string, TemplateGenerator<Material>>();
        private static Dictionary<string, TemplateGenerator<ElementType>> elementTypeSubGeneratorTemplates = new Dictionary<string, TemplateGenerator<ElementType>>();
        private static Dictionary<string, TemplateGenerator<AmCondition>> amConditionSubGeneratorTemplates = new Dictionary<string, TemplateGenerator<AmCondition>>();
        private static Dictionary<string, TemplateGenerator<AmInterval>> amIntervalSubGeneratorTemplates = new Dictionary<string, TemplateGenerator<AmInterval>>();
        private static Dictionary<string, TemplateGenerator<AmTask>> amTaskGeneratorTemplates = new Dictionary<string, TemplateGenerator<AmTask>>();
        private static Dictionary<string, TemplateGenerator<AmTask>> amTaskSubGeneratorTemplates = new Dictionary<string, TemplateGenerator<AmTask>>();
        /// <summary>
        /// Plugin prototypes keyed by Prototype and filled by loadPluginsFromFile;
        /// pluginSubGeneratorTemplates below holds their sub-generators.
        /// </summary>
        private static Dictionary<string, Plugin> pluginTemplates = new Dictionary<string, Plugin>();
        private static Dictionary<string, TemplateGenerator<Plugin>> pluginSubGeneratorTemplates = new Dictionary<string, TemplateGenerator<Plugin>>();


        #endregion

        #region Public static methods
        /// <summary>
        /// Example: prototype "Steel" and name "Default" give "Steel__|__Default". Every lookup and
        /// store in this class builds generator keys through this method, so they stay consistent.
        /// </summary>
        public static string GetGenOrSubGenKey(string prototype, string genOrSubGenName)
        {
            return prototype + NameSeparator + genOrSubGenName;
        }

        /// <summary>
        /// Reads the element's Key attribute and looks it up among resource material parameters. A
        /// match is cloned with its own Name but attached to the new parent object and generator.
        /// The result is null when the attribute is absent or nothing matches. For any T other than
        /// Material the search never runs, so the result is always null.
        /// </summary>
        public static TemplateParameter<T> FindAndCloneResourceParameter<T>(XElement element, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen) where T : IProjectEntity, ITemplated<T>
        {
            XAttribute keyAttr = element.Attribute("Key");
            if (keyAttr != null)
            {
                if (TryFindResourceParameter<T>(keyAttr.Value, out TemplateParameter<T> res))
                {
                    return res.Clone(res.Name, newParentObject, newParentGenOrSubGen);
                }
            }

            return null;
        }

        /// <summary>
        /// Only Material and Plugin have object dictionaries; any other T throws
        /// NotImplementedException from GetObjectTemplates.
        /// </summary>
        public static IEnumerable<T> GetObjects<T>() where T : IProjectEntity, ITemplated<T>
        {
            return GetObjectTemplates<T>().Values;
        }

        /// <summary>
        /// The branch is chosen with IsAssignableFrom, so T may also be a base type of Material or
        /// Plugin. The 'as' cast succeeds only when T is exactly the stored type, because generic
        /// dictionaries are invariant; any other matching T gets null. Material is tested before
        /// Plugin.
        /// </summary>
        public static Dictionary<string, T> GetObjectTemplates<T>() where T : IProjectEntity, ITemplated<T>
        {
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                return materialTemplates as Dictionary<string, T>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
            {
                return pluginTemplates as Dictionary<string, T>;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public static IEnumerable<TemplateGenerator<T>> GetGenerators<T>() where T : IProjectEntity, ITemplated<T>
        {
            return GetGeneratorTemplates<T>().Values;
        }

        /// <summary>
        /// Only material and task generators have top-level dictionaries, so any other T, including
        /// Plugin, throws NotImplementedException. The 'as' cast follows the same exact-type rule
        /// as in GetObjectTemplates.
        /// </summary>
        public static Dictionary<string, TemplateGenerator<T>> GetGeneratorTemplates<T>() where T : IProjectEntity, ITemplated<T>
        {
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                return materialGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                return amTaskGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public static IEnumerable<TemplateGenerator<T>> GetSubGenerators<T>() where T : IProjectEntity, ITemplated<T>
        {
            return GetSubGeneratorTemplates<T>().Values;
        }

        /// <summary>
        /// The branches are tested in the order shown, and the first type that T is assignable from
        /// wins. The 'as' cast yields null unless T is exactly that stored element type.
        /// </summary>
        public static Dictionary<string, TemplateGenerator<T>> GetSubGeneratorTemplates<T>() where T : IProjectEntity, ITemplated<T>
        {
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                return materialSubGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(ElementType)))
            {
                return elementTypeSubGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmCondition)))
            {
                return amConditionSubGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmInterval)))
            {
                return amIntervalSubGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
            {
                return pluginSubGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                return amTaskSubGeneratorTemplates as Dictionary<string, TemplateGenerator<T>>;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Unlike CreateFromTemplate, a missing key returns null without any message. A T with no
        /// generator dictionary still throws from GetGeneratorTemplates.
        /// </summary>
        public static TemplateGenerator<T> GetGeneratorTemplate<T>(string prototype, string generatorName) where T : IProjectEntity, ISerializableObject, ITemplated<T>, ICreateClone<T>, IHasTemplateGenerator<T>
        {
            TemplateGenerator<T> generatorTemplate = null;
            var gen_key = GetGenOrSubGenKey(prototype, generatorName);
            var genTemplates = GetGeneratorTemplates<T>();
            if (genTemplates.ContainsKey(gen_key))
            {
                generatorTemplate = genTemplates[gen_key];
            }
            return generatorTemplate;
        }


        /// <summary>
        /// Needs both a stored prototype and a generator stored under GetGenOrSubGenKey(prototype,
        /// generatorName). Each failed lookup is reported through RegularMessages and returns
        /// default(T), which is null for reference types, so callers must check the result. Of the
        /// types handled here, only Material reaches the cloning step: for Plugin
        /// GetGeneratorTemplates throws, and for AmTask GetObjectTemplates throws.
        /// </summary>
        public static T CreateFromTemplate<T>(string newName, string prototype, string generatorName)
            where T : IProjectEntity, ISerializableObject, ITemplated<T>, ICreateClone<T>, IHasTemplateGenerator<T>
        {
            var prototypeTemplates = GetObjectTemplates<T>();
            T prototypeTemplate;
            if (prototypeTemplates.ContainsKey(prototype))
            {
                prototypeTemplate = prototypeTemplates[prototype];
            }
            else
            {
                RegularMessages.ErrorNotFoundTemplatePrototype(prototype, newName);
                return default(T);
            }

            TemplateGenerator<T> generatorTemplate;
            var gen_key = GetGenOrSubGenKey(prototype, generatorName);
            var genTemplates = GetGeneratorTemplates<T>();
            if (genTemplates.ContainsKey(gen_key))
            {
                generatorTemplate = genTemplates[gen_key];
            }
            else
            {
                RegularMessages.ErrorNotFoundTemplateGenerator(generatorName, newName);
                return default(T);
            }

            // The stored prototype is cloned with CloneTypes.WithoutLinks, so the returned object
            // is a clone and not the registry's instance. Its Generator comes from the generator
            // template's Clone, with the new object passed in as the owner.
            var target = prototypeTemplate.CreateClone(CloneTypes.WithoutLinks);
            target.Name = newName;
            target.Generator = generatorTemplate.Clone(target);


            return target;
        }

        /// <summary>
        /// Same cloning as above but without attaching a generator. The prototype is found through
        /// FindHelper.TryFindEntity, and a failed lookup returns default(T) with no message from
        /// this method.
        /// </summary>
        public static T CreateFromTemplate<T>(string newName, string prototype)
            where T : IProjectEntity, ISerializableObject, ITemplated<T>, ICreateClone<T>
        {
            var prototypeTemplates = GetObjectTemplates<T>();
            T prototypeTemplate;
            if (!FindHelper.TryFindEntity(prototype, prototypeTemplates, out prototypeTemplate))
            {
                return default(T);
            }

            var target = prototypeTemplate.CreateClone(CloneTypes.WithoutLinks);
            target.Name = newName;

            return target;
        }

        /// <summary>
        /// The single name serves both as the prototype to look up and as the Name of the new
        /// object.
        /// </summary>
        public static T CreateFromTemplate<T>(string name)
            where T : IProjectEntity, ISerializableObject, ITemplated<T>, ICreateClone<T>
        {
            var prototypeTemplates = GetObjectTemplates<T>();
            T prototypeTemplate;
            if (!FindHelper.TryFindEntity(name, prototypeTemplates, out prototypeTemplate))
            {
                return default(T);
            }

            var target = prototypeTemplate.CreateClone(CloneTypes.WithoutLinks);
            target.Name = name;

            return target;
        }


        /// <summary>
        /// Clears all three material dictionaries, then loads the shared root and then the user's
        /// root. Clearing first makes templates whose files were removed disappear on reload.
        /// Loading shared before user lets a user template with the same key replace the shared
        /// one.
        /// </summary>
        public static void LoadMaterialTemplates()
        {
            materialTemplates.Clear();
            materialGeneratorTemplates.Clear();
            materialSubGeneratorTemplates.Clear();

            loadMaterialTemplates(false);
            loadMaterialTemplates(true);
        }

        /// <summary>
        /// No task prototypes are stored in this class, so only the two generator dictionaries are
        /// cleared before the shared and user passes.
        /// </summary>
        public static void LoadAmTaskTemplates()
        {
            amTaskGeneratorTemplates.Clear();
            amTaskSubGeneratorTemplates.Clear();

            loadAmTaskTemplates(false);
            loadAmTaskTemplates(true);
        }

        /// <summary>
        /// Clears plugin prototypes and plugin sub-generators, then loads the shared root followed
        /// by the user's root.
        /// </summary>
        public static void LoadPluginTemplates()
        {
            pluginTemplates.Clear();
            pluginSubGeneratorTemplates.Clear();

            loadPluginTemplates(false);
            loadPluginTemplates(true);
        }

        /// <summary>
        /// Element types, conditions and intervals have only a sub-generator dictionary here, so
        /// that is all each of these three methods clears.
        /// </summary>
        public static void LoadElementTypeTemplates()
        {
            elementTypeSubGeneratorTemplates.Clear();

            loadElementTypeTemplates(false);
            loadElementTypeTemplates(true);
        }
        public static void LoadAmConditionTemplates()
        {
            amConditionSubGeneratorTemplates.Clear();

            loadAmConditionTemplates(false);
            loadAmConditionTemplates(true);
        }

        public static void LoadAmIntervalTemplates()
        {
            amIntervalSubGeneratorTemplates.Clear();

            loadAmIntervalTemplates(false);
            loadAmIntervalTemplates(true);
        }

        /// <summary>
        /// Loads run in the order materials, plugins, element types, conditions, tasks, intervals.
        /// An exception from any step skips the rest, shows one error box and returns without
        /// raising TemplatesWereLoaded. Dictionaries loaded before the failure keep their new
        /// contents, and the failing one may be partly filled. Errors inside a single XML element
        /// are caught lower down, but an unreadable file is not, because the XElement.Load calls
        /// are not wrapped.
        /// </summary>
        public static void LoadAllTemplates()
        {
            try
            {
                LoadMaterialTemplates();
                LoadPluginTemplates();
                LoadElementTypeTemplates();
                LoadAmConditionTemplates();
                LoadAmTaskTemplates();
                LoadAmIntervalTemplates();
            }
            catch (Exception e)
            {
                MessageBoxExt.Show(MessageType.Error, "Exception occured", "Exception occured while loading templates:\n\n" + e.Message);
                return;
            }

            TemplatesWereLoaded?.Invoke();
        }

        /// <summary>
        /// Collects the AvailableValues of every material generator's "GenerateFor" parameter, but
        /// only where that parameter is an EnumTemplateParameter. The HashSet drops values repeated
        /// across generators, and the array order follows the set's enumeration, which is
        /// unspecified.
        /// </summary>
        public static string[] GetAllGenerateForsFromMaterials()
        {
            var gf = new HashSet<string>();
            foreach (var generator in MaterialGeneratorTemplates.Values)
            {
                if (generator.Parameters.TryGetValue("GenerateFor", out var parameter))
                {
                    if (parameter is EnumTemplateParameter<Material> eParameter)
                    {
                        foreach (var value in eParameter.AvailableValues)
                        {
                            gf.Add(value);
                        }
                    }
                }
            }
            return gf.ToArray();
        }

        /// <summary>
        /// Returns distinct generator names. The dictionary is keyed by prototype plus name, so the
        /// same name under two prototypes appears only once here.
        /// </summary>
        public static string[] GetAllCodesFromMaterials()
        {
            var codes = new HashSet<string>();
            foreach (var generator in MaterialGeneratorTemplates.Values)
            {
                codes.Add(generator.Name);
            }
            return codes.ToArray();
        }

        /// <summary>
        /// Resource materials are searched only when T is exactly Material; for any other T the out
        /// value stays null and false is returned. A parameter matches when its Key equals the key,
        /// or when NamesCompatibilityMap maps its Key to the key. A lookup by the mapped name
        /// therefore finds it as well.
        /// </summary>
        public static bool TryFindResourceParameter<T>(string key, out TemplateParameter<T> parameter)
            where T : IProjectEntity, ITemplated<T>
        {
            parameter = null;
            if (typeof(T) == typeof(Material))
            {
                foreach (Material material in ResourceMaterials)
                {
                    foreach (var param in material.Parameters.Values)
                    {
                        if (param.Key == key || (TemplateParameter<T>.NamesCompatibilityMap.ContainsKey(param.Key) && TemplateParameter<T>.NamesCompatibilityMap[param.Key] == key))
                        {
                            parameter = param as TemplateParameter<T>;
                            // This break leaves only the inner loop while the outer loop keeps
                            // going. If several resource materials match, the last one enumerated
                            // is the one returned.
                            break;
                        }
                    }
                }
            }

            return parameter != null;
        }
        #endregion

        #region Public static methods - private implementations
        /// <summary>
        /// Selects the subfolder that GetPath appends after the kind folder; General appends
        /// nothing.
        /// </summary>
        private enum PathType
        {
            General,
            Generators,
            Files,
            Scripts,
            Images,
            Equations,
        }
        /// <summary>
        /// Builds root + kind folder + subfolder. For example, Material with isMine true and
        /// PathType.Images gives PreprocessorMyTemplatesRoamingFolder followed by
        /// "Materials\Images\". Each appended segment ends with a backslash, so callers add file
        /// names by plain concatenation. A CollectionDataTypes value other than the five handled
        /// throws NotImplementedException.
        /// </summary>
        private static string GetPath(CollectionDataTypes type, bool isMine, PathType pathType, bool isAmInterval = false)
        {
            var path = isMine
                ? AppFoldersHelper.PreprocessorMyTemplatesRoamingFolder
                : AppFoldersHelper.PreprocessorTemplatesRoamingFolder;

            switch (type)
            {
                case CollectionDataTypes.ElementType:
                    path += @"ElementTypes\";
                    break;
                case CollectionDataTypes.Material:
                    path += @"Materials\";
                    break;
                case CollectionDataTypes.AmCondition:
                    path += @"Conditions\";
                    break;
                case CollectionDataTypes.AmTask:
                    // Intervals share CollectionDataTypes.AmTask with tasks. The isAmInterval
                    // flag is the only thing that sends them to "Intervals\" instead of "Tasks\".
                    if (isAmInterval)
                        path += @"Intervals\";
                    else
                        path += @"Tasks\";
                    break;
                case CollectionDataTypes.Plugin:
                    path += @"Plugins\";
                    break;
                default:
                    throw new NotImplementedException();
            }

            switch (pathType)
            {
                case PathType.Generators:
                    path += @"Generators\";
                    break;
                case PathType.Files:
                    path += @"Files\";
                    break;
                case PathType.Images:
                    path += @"Images\";
                    break;
                case PathType.Scripts:
                    path += @"Scripts\";
                    break;
                case PathType.Equations:
                    path += @"Equations\";
                    break;
                case PathType.General:
                default:
                    break;
            }

            return path;
        }

        /// <summary>
        /// If the prototype folder is missing, an error is shown and this root is skipped. If the
        /// generator folder is missing, an error is shown after the prototypes are already loaded,
        /// and both the generators and the linking pass below are skipped.
        /// </summary>
        private static void loadMaterialTemplates(bool isMine)
        {
            if (!Directory.Exists(GetMaterialDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "Material folder was not found.", "Folder with materials:\n\n\"" + GetMaterialDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }

            // prototypes
            var matDir = new DirectoryInfo(GetMaterialDirectoryPath(isMine));
            // TemplateDirectoryPath is set to the folder being read before its files are
            // deserialized, so it matches the current folder during loading. After loading it
            // holds whichever folder was set last.
            ActiveState.TemplateDirectoryPath = matDir.FullName;

            FileInfo[] files = matDir.GetFiles("*.xml");
            // resources first
            var resFile = files.FirstOrDefault(file => file.Name == ResourceMaterialFileName);
            // Loading the resource file first puts resource materials into materialTemplates
            // before anything else. ResourceMaterials, which TryFindResourceParameter searches,
            // therefore already holds them while the remaining files are deserialized.
            if (resFile != null)
            {
                loadMaterialsFromFile(resFile.Name, isMine);
            }
            foreach (FileInfo file in files)
            {
                // Skips the resource file so it is not loaded a second time.
                if (file.Name == ResourceMaterialFileName)
                    continue;

                loadMaterialsFromFile(file.Name, isMine);
            }

            // generators
            var matGenDir = new DirectoryInfo(GetMaterialGeneratorDirectoryPath(isMine));
            if (!Directory.Exists(GetMaterialGeneratorDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "Material generator folder was not found.", "Folder with material generators:\n\n\"" + GetMaterialGeneratorDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }
            ActiveState.TemplateDirectoryPath = matGenDir.FullName;
            foreach (FileInfo file in matGenDir.GetFiles("*.xml"))
            {
                loadGeneratorsFromFile<Material>(file.Name, isMine);
            }

            // Runs over every stored material once generators are in place, so on the user pass it
            // also revisits materials from the shared pass. Each generator-type parameter takes
            // GeneratorName from the material's sub-generator whose SubName equals the parameter's
            // GeneratorSubName. A parameter without a match keeps the name it had.
            foreach (var mat in Materials)
            {
                foreach (var parameter in mat.Parameters.Values.OfType<GeneratorTemplateParameter<Material>>())
                {
                    var subGen = mat.SubGenerators.Values.FirstOrDefault(sg => sg.SubName == parameter.GeneratorSubName);
                    if (subGen != null)
                    {
                        parameter.GeneratorName = subGen.Name;
                    }
                }

                // A material without a generator gets an empty one from
                // TemplateGenerator.CreateEmpty. It is registered under the usual
                // prototype-plus-name key, in the sub or main dictionary according to its
                // IsSubGenerator flag.
                if (mat.Generator == null)
                {
                    var gen = TemplateGenerator<Material>.CreateEmpty(mat, isMine);
                    var key = GetGenOrSubGenKey(mat.Prototype, gen.Name);
                    if (gen.IsSubGenerator)
                    {
                        GetSubGeneratorTemplates<Material>()[key] = gen;
                    }
                    else
                    {
                        GetGeneratorTemplates<Material>()[key] = gen;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same order as materials: resource file, other prototype files, generators,
        /// then sub-generator linking. Missing folders return silently instead of showing an error,
        /// and no empty generators are created. Plugin generators go through
        /// loadGeneratorsFromFile&lt;Plugin&gt;, where only sub-generators can be stored because
        /// GetGeneratorTemplates has no Plugin branch.
        /// </summary>
        private static void loadPluginTemplates(bool isMine)
        {
            if (!Directory.Exists(GetPluginDirectoryPath(isMine)))
            {
                return;
            }

            // prototypes
            var pluginDir = new DirectoryInfo(GetPluginDirectoryPath(isMine));
            FileInfo[] files = pluginDir.GetFiles("*.xml");
            ActiveState.TemplateDirectoryPath = pluginDir.FullName;
            // resources first
            var resFile = files.FirstOrDefault(file => file.Name == ResourcePluginFileName);
            if (resFile != null)
            {
                loadPluginsFromFile(resFile.Name, isMine);
            }
            foreach (FileInfo file in files)
            {
                if (file.Name == ResourcePluginFileName)
                    continue;

                loadPluginsFromFile(file.Name, isMine);
            }

            // generators
            if (!Directory.Exists(GetPluginGeneratorDirectoryPath(isMine)))
            {
                return;
            }
            var pluginGenDir = new DirectoryInfo(GetPluginGeneratorDirectoryPath(isMine));
            ActiveState.TemplateDirectoryPath = pluginGenDir.FullName;
            foreach (FileInfo file in pluginGenDir.GetFiles("*.xml"))
            {
                loadGeneratorsFromFile<Plugin>(file.Name, isMine);
            }

            foreach (var plugin in Plugins)
            {
                foreach (var parameter in plugin.Parameters.Values.OfType<GeneratorTemplateParameter<Plugin>>())
                {
                    var subGen = plugin.SubGenerators.Values.FirstOrDefault(sg => sg.SubName == parameter.GeneratorSubName);
                    if (subGen != null)
                    {
                        parameter.GeneratorName = subGen.Name;
                    }
                }
            }
        }

        /// <summary>
        /// The element type folder is only checked for existence; nothing is read from it. Only its
        /// Generators subfolder is loaded, and only sub-generators can be stored, since
        /// GetGeneratorTemplates throws for ElementType.
        /// </summary>
        private static void loadElementTypeTemplates(bool isMine)
        {
            if (!Directory.Exists(GetElementTypeDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "Element types folder was not found.", "Folder with templates of element types:\n\n\"" + GetElementTypeDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }
            

            // generators
            var elemGenDir = new DirectoryInfo(GetElementTypeGeneratorDirectoryPath(isMine));
            if (!Directory.Exists(GetElementTypeGeneratorDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "Element types generator folder was not found.", "Folder with templates of element types generators\n\n\"" + GetElementTypeGeneratorDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }
            ActiveState.TemplateDirectoryPath = elemGenDir.FullName;
            foreach (FileInfo file in elemGenDir.GetFiles("*.xml"))
            {
                loadGeneratorsFromFile<ElementType>(file.Name, isMine);
            }
        }

        /// <summary>
        /// The conditions folder must exist before its Generators subfolder is read. A missing
        /// folder at either level shows an error and skips this root.
        /// </summary>
        private static void loadAmConditionTemplates(bool isMine)
        {
            if (!Directory.Exists(GetAmConditionDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "AmCondition folder was not found.", "Folder with templates of conditions:\n\n\"" + GetAmConditionDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }

            // generators
            if (!Directory.Exists(GetAmConditionGeneratorDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "AmCondition generator folder was not found.", "Folder with generator templates of conditions:\n\n\"" + GetAmConditionGeneratorDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }
            var conditionGenDir = new DirectoryInfo(GetAmConditionGeneratorDirectoryPath(isMine));
            ActiveState.TemplateDirectoryPath = conditionGenDir.FullName;
            foreach (FileInfo file in conditionGenDir.GetFiles("*.xml"))
            {
                loadGeneratorsFromFile<AmCondition>(file.Name, isMine);
            }
        }

        /// <summary>
        /// Reads from the Intervals folder that GetPath picks through its interval flag, not from
        /// the Tasks folder.
        /// </summary>
        private static void loadAmIntervalTemplates(bool isMine)
        {
            if (!Directory.Exists(GetAmIntervalDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "AmInterval folder was not found.", "Folder with templates of intervals:\n\n\"" + GetAmIntervalDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }

            // generators
            if (!Directory.Exists(GetAmIntervalGeneratorDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "AmInterval generator folder was not found.", "Folder with generator templates of conditions:\n\n\"" + GetAmIntervalGeneratorDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }
            var intervalGenDir = new DirectoryInfo(GetAmIntervalGeneratorDirectoryPath(isMine));
            ActiveState.TemplateDirectoryPath = intervalGenDir.FullName;
            foreach (FileInfo file in intervalGenDir.GetFiles("*.xml"))
            {
                loadGeneratorsFromFile<AmInterval>(file.Name, isMine);
            }
        }

        /// <summary>
        /// Checks the Tasks folder, then loads task generators. AmTask has both a main and a
        /// sub-generator dictionary, so generators of either kind can be stored.
        /// </summary>
        private static void loadAmTaskTemplates(bool isMine)
        {
            if (!Directory.Exists(GetAmTaskDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "AmTask folder was not found.", "Folder with templates of tasks:\n\n\"" + GetAmTaskDirectoryPath(isMine) + "\"\n\n was not found.");

                return;
            }

            // generators
            if (!Directory.Exists(GetAmTaskGeneratorDirectoryPath(isMine)))
            {
                MessageBoxExt.Show(MessageType.Error, "AmTask generator folder was not found.", "Folder with generator templates of task:\n\n\"" + GetAmTaskGeneratorDirectoryPath(isMine) + "\"\n\n was not found.");
                return;
            }
            var intervalGenDir = new DirectoryInfo(GetAmTaskGeneratorDirectoryPath(isMine));
            ActiveState.TemplateDirectoryPath = intervalGenDir.FullName;
            foreach (FileInfo file in intervalGenDir.GetFiles("*.xml"))
            {
                loadGeneratorsFromFile<AmTask>(file.Name, isMine);
            }
        }

        /// <summary>
        /// Each child of the file's root is deserialized. One element can yield several materials,
        /// each stored by its Prototype, so a repeated prototype keeps the last one read. An
        /// element that fails yields null and is skipped after the warning box.
        /// </summary>
        private static void loadMaterialsFromFile(string fileName, bool isMine)
        {
            var filePath = GetMaterialDirectoryPath(isMine) + fileName;
            var elems = XElement.Load(filePath).Elements();
            foreach (XElement materialElement in elems)
            {
                var template = loadMaterialsFromXElement(materialElement, filePath);
                if (template != null)
                {
                    foreach (var mat in template)
                        materialTemplates[mat.Prototype] = mat;
                }
            }
        }

        #region Load Plugins
        /// <summary>
        /// A file whose root element carries the serialized name of
        /// GroupTemplateParameter&lt;Plugin&gt; is skipped entirely. Otherwise each child becomes
        /// one plugin stored by Prototype, with later ones replacing earlier ones.
        /// </summary>
        static void loadPluginsFromFile(string fileName, bool isMine)
        {
            var filePath = GetPluginDirectoryPath(isMine) + fileName;
            var rootEl = XElement.Load(filePath);
            if (rootEl.Name.LocalName == AttributeHelper.GetSerializeName(typeof(GroupTemplateParameter<Plugin>)))
            {
                return;
            }

            foreach (XElement pluginEl in rootEl.Elements())
            {
                var template = loadPluginFromXElement(pluginEl, filePath);
                if (template != null)
                {
                    pluginTemplates[template.Prototype] = template;
                }
            }
        }

        /// <summary>
        /// Any exception while deserializing one element becomes a warning box and a null result,
        /// so the caller moves on to the next element. The XmlException branch and the general
        /// branch differ only in the caption.
        /// </summary>
        private static Plugin loadPluginFromXElement(XElement pluginElement, string filePath)
        {
            try
            {
                return Plugin.DeserializeFromTemplate(pluginElement);
            }
            catch (XmlException)
            {
                MessageBox.Show("Plugin file " + filePath + " has invalid format." + Environment.NewLine + "Plugin was not loaded properly.", "XML Exception while loading plugin file", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception)
            {
                MessageBox.Show("Plugin file " + filePath + " has invalid format." + Environment.NewLine + "Plugin was not loaded properly.", "Exception while loading plugin file", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return null;
        }
        #endregion

        #region Material and ET loading
        /// <summary>
        /// Returns the array from Material.DeserializeFromTemplate. If that call throws, a warning
        /// naming the file is shown and null is returned.
        /// </summary>
        private static Material[] loadMaterialsFromXElement(XElement materialElement, string filePath)
        {
            try
            {
                return Material.DeserializeFromTemplate(materialElement);
            }
            catch (XmlException)
            {
                MessageBox.Show("Material file " + filePath + " has invalid format." + Environment.NewLine + "Material was not loaded properly.", "XML Exception while loading material file", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception)
            {
                MessageBox.Show("Material file " + filePath + " has invalid format." + Environment.NewLine + "Material was not loaded properly.", "Exception while loading material file", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return null;
        }
        #endregion

        #region Load Generators
        /// <summary>
        /// Picks the generator folder for T by testing types in the order shown, checks that the
        /// file exists, then deserializes each child element. Non-sub generators are passed to
        /// GetGeneratorTemplates&lt;T&gt;, which handles only Material and AmTask and throws
        /// NotImplementedException for other types. That exception leaves this method and reaches
        /// LoadAllTemplates.
        /// </summary>
        private static void loadGeneratorsFromFile<T>(string fileName, bool isMine) where T : IProjectEntity, ITemplated<T>
        {
            string filePath;
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                filePath = GetMaterialGeneratorDirectoryPath(isMine) + fileName;
            }
            else if (typeof(T).IsAssignableFrom(typeof(ElementType)))
            {
                filePath = GetElementTypeGeneratorDirectoryPath(isMine) + fileName;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmCondition)))
            {
                filePath = GetAmConditionGeneratorDirectoryPath(isMine) + fileName;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmInterval)))
            {
                filePath = GetAmIntervalGeneratorDirectoryPath(isMine) + fileName;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                filePath = GetAmTaskGeneratorDirectoryPath(isMine) + fileName;
            }
            else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
            {
                filePath = GetPluginGeneratorDirectoryPath(isMine) + fileName;
            }
            else
            {
                throw new NotImplementedException();
            }

            // The file name comes from GetFiles on the same folder, so this check fails only if
            // the file disappears between listing and reading.
            if (!File.Exists(filePath))
            {
                MessageBoxStd.Error($"File \"{filePath}\" doesn't not exist");
                return;
            }
            var elems = XElement.Load(filePath).Elements();
            foreach (XElement generatorElement in elems)
            {
                var generator = loadGeneratorFromXElement<T>(generatorElement, filePath, isMine);
                if (generator != null)
                {
                    // The key uses the generator's own Prototype and Name, so a later file or the
                    // user's root with the same pair replaces the entry.
                    var genkey = GetGenOrSubGenKey(generator.Prototype, generator.Name);
                    if (generator.IsSubGenerator)
                    {
                        GetSubGeneratorTemplates<T>()[genkey] = generator;
                    }
                    else
                    {
                        GetGeneratorTemplates<T>()[genkey] = generator;
                    }
                }
            }
        }

        /// <summary>
        /// Passes isMine on to deserialization. Any failure becomes a warning box and a null
        /// result, so one bad element does not stop the rest of the file.
        /// </summary>
        private static TemplateGenerator<T> loadGeneratorFromXElement<T>(XElement generatorElement, string filePath, bool isMine) where T : IProjectEntity, ITemplated<T>
        {
            try
            {
                return TemplateGenerator<T>.DeserializeFromTemplate(generatorElement, isMine);
            }
            catch (XmlException)
            {
                MessageBox.Show("Generator file " + filePath + " has invalid format." + Environment.NewLine + "Generator was not loaded properly.", "XML Exception while loading material generator file", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception)
            {
                MessageBox.Show("Generator file " + filePath + " has invalid format." + Environment.NewLine + "Generator was not loaded properly.", "Exception while loading material generator file", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return null;
        }
        #endregion



        #endregion
    }
}
