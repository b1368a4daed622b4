/*
 * DataCenter holds the whole project model: one collection each for geometry, mesh parameters,
 * element types, profiles, materials, analytic-model objects, global parameters, layers and
 * plugins, plus arrays that group them for whole-model queries. Two static models exist, a live
 * one and a helping copy, and Instance returns whichever the static flag selects, so code that
 * writes through Instance while the flag is set fills the copy.
 * PushHelpingDataToInstanceAndDeactivate clears the flag and moves the copy's items into the live
 * collections in a fixed order. On the way it renames or drops name clashes, re-keys layers and
 * rewrites material ids held by element types, then empties the copy. Only the live model
 * subscribes to the static selection, focus, layer, command, settings and undo/redo events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.Storage {
    [ClassVersion(0.1)]
    public sealed partial class DataCenter : ObservableObject {

        public const int MaxPointsCountInDemo = 50;

        #region Singleton pattern

        /// <summary>
        /// The live model, created first in the static constructor and built with helpingInstance
        /// false, so it alone takes the static event subscriptions.
        /// </summary>
        private static readonly DataCenter _instance;
        /// <summary>
        /// Static switch read by Instance; while true, every caller of Instance gets
        /// _helpingInstance instead of the live model.
        /// </summary>
        private static bool _isHelpingInstanceActive;
        /// <summary>
        /// Separate model that receives merged data before it is pushed into _instance; it has its
        /// own collections and recent-file lists.
        /// </summary>
        private static readonly DataCenter _helpingInstance;

        /// <summary>
        /// Two instances are built once each; the second passes true, so handlers on static events
        /// such as GmPoint.IsSelectedChanged are attached only once, by the live model.
        /// </summary>
        static DataCenter() {
            _instance = new DataCenter();
            _isHelpingInstanceActive = false;
            _helpingInstance = new DataCenter(true);
        }
        /// <summary>
        /// The choice is made on each read, so a reference taken before the flag changes keeps
        /// pointing at the model it was taken from.
        /// </summary>
        public static DataCenter Instance {
            get {
                return _isHelpingInstanceActive ? _helpingInstance : _instance;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Every collection but _gmGroups, in a fixed order starting with global parameters;
        /// IsEmpty and Collections read it.
        /// </summary>
        private IPreprocessorCollection[] _collections;
        /// <summary>
        /// Subsets of _collections by area: geometry, mesh parameters (without element types) and
        /// analytic model; _gmGroups is in none of them.
        /// </summary>
        private IPreprocessorCollection[] _gmCollections;
        private IPreprocessorCollection[] _feMeshCollections;
        private IPreprocessorCollection[] _amCollections;

        private GmPointsCollection _gmPoints;
        private GmCurvesCollection _gmCurves;
        private GmSurfacesCollection _gmSurfaces;
        private GmSolidsCollection _gmSolids;
        private GmInterfaces2dCollection _gmInterfaces2d;
        private GmInterfaces3dCollection _gmInterfaces3d;
        private GmGroupsCollection _gmGroups;

        private FEMeshSizeParamsCollection _feMeshSizeParams;
        private FEMeshTypeParamsCollection _feMeshTypeParams;
        private FEMeshAdvancedParamsCollection _feMeshAdvancedParams;
        private FEMeshExtrusionParamsCollection _feMeshExtrusionParams;
        private ElementTypesCollection _elementTypes;

        private ProfilesCollection _profiles;
        private MaterialsCollection _materials;

        private AmTasksCollection _amTasks;
        private AmConditionsCollection _amConditions;
        private AmSelectionsCollection _amSelections;
        private AmLoadCasesCollection _amLoadCases;
        private AmMonitorsCollection _amMonitors;
        private AmParametersCollection _amParameters;
        private AmFunctionsCollection _amFunctions;
        private AmConstructionProcessesCollection _amConstructionProcesses;

        private GlobalParametersCollection _globalParameters;
        private LayersCollection _layers;
        private PluginsCollection _plugins;

        private int _gmObjectsCount;
        private int _feMeshParamsCount;
        private int _amObjectsCount;
        private int _diagramsCount;
        private EntitiesGroup _savedSelectedOnlyTheHighestGmObjects;

        /// <summary>
        /// Field initializers, so each DataCenter, the helping one included, gets its own
        /// recent-file lists.
        /// </summary>
        private RecentProjectFilesCollection _recentProjects = new RecentProjectFilesCollection(10, 80, false);
        private RecentImportFilesCollection _recentImports = new RecentImportFilesCollection(10, 80, false);

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Builds all collections, then the grouping arrays that hold references to them, then
        /// listeners; the arrays must come after the collections or they would hold nulls.
        /// </summary>
        private DataCenter(bool helpingInstance = false) {
            _classVersion = GetClassVersion();
            NeedToUpdateBoundingBox = true;
            // _defaultBoundingBox is a field initializer and is set before this body runs, so
            // BoundingBox starts as that box and NeedToUpdateBoundingBox asks for it to be
            // recomputed.
            BoundingBox = _defaultBoundingBox;

            _gmPoints = new GmPointsCollection();
            _gmCurves = new GmCurvesCollection();
            _gmSurfaces = new GmSurfacesCollection();
            _gmSolids = new GmSolidsCollection();
            _gmInterfaces2d = new GmInterfaces2dCollection();
            _gmInterfaces3d = new GmInterfaces3dCollection();
            _gmGroups = new GmGroupsCollection();
            _profiles = new ProfilesCollection();
            _feMeshSizeParams = new FEMeshSizeParamsCollection();
            _feMeshTypeParams = new FEMeshTypeParamsCollection();
            _feMeshAdvancedParams = new FEMeshAdvancedParamsCollection();
            _feMeshExtrusionParams = new FEMeshExtrusionParamsCollection();
            _elementTypes = new ElementTypesCollection();
            _materials = new MaterialsCollection();
            _amTasks = new AmTasksCollection();
            _amConditions = new AmConditionsCollection();
            _amLoadCases = new AmLoadCasesCollection();
            _amMonitors = new AmMonitorsCollection();
            _amParameters = new AmParametersCollection();
            _amFunctions = new AmFunctionsCollection();
            _amConstructionProcesses = new AmConstructionProcessesCollection();
            _amSelections = new AmSelectionsCollection();
            _globalParameters = new GlobalParametersCollection();
            _layers = new LayersCollection();
            _plugins = new PluginsCollection();

            _collections = new IPreprocessorCollection[] {
                _globalParameters, _gmPoints, _gmCurves, _gmSurfaces, _gmSolids, _gmInterfaces2d, _gmInterfaces3d,
                _feMeshSizeParams, _feMeshTypeParams, _feMeshAdvancedParams, _feMeshExtrusionParams, _elementTypes,
                _profiles, _materials, _amTasks, _amConditions, _amLoadCases, _amMonitors, _amParameters, _amFunctions,
                _amConstructionProcesses, _amSelections, _layers, _plugins };
            _gmCollections = new IPreprocessorCollection[] { _gmPoints, _gmCurves, _gmSurfaces, _gmSolids, _gmInterfaces2d, _gmInterfaces3d };
            _feMeshCollections = new IPreprocessorCollection[] { _feMeshSizeParams, _feMeshTypeParams, _feMeshAdvancedParams, _feMeshExtrusionParams };
            _amCollections = new IPreprocessorCollection[] { _amTasks, _amConditions, _amLoadCases, _amMonitors, _amParameters, _amFunctions, _amConstructionProcesses, _amSelections };

            // Runs for both instances, once every collection and grouping array exists.
            RegisterCollectionChangedListeners();

            // Item-added handlers are attached for curves, surfaces, solids and both interface
            // kinds, not for points; both instances attach them, each to its own collections.
            GmCurves.ItemAdded += GmCurves_PreprocessorItemAdded;
            GmSurfaces.ItemAdded += GmSurfaces_PreprocessorItemAdded;
            GmSolids.ItemAdded += GmSolids_PreprocessorItemAdded;
            GmInterfaces2d.ItemAdded += GmInterfaces2d_PreprocessorItemAdded;
            GmInterfaces3d.ItemAdded += GmInterfaces3d_PreprocessorItemAdded;

            // These events belong to static or singleton sources; attaching them from the helping
            // copy too would run each handler twice and act on the copy.
            if (!helpingInstance) {
                UndoRedo.Instance.UndoRedoClearAll += ClearUndoRedo;
                UndoRedo.Instance.RedoClearAll += ClearRedo;
                UndoRedo.Instance.SizeOfUndoStackLimited += UndoRedo_SizeOfUndoStackLimited;
                UndoRedo.Instance.SizeOfRedoStackLimited += UndoRedo_SizeOfRedoStackLimited;

                // Order is highlight, then focus, then selection; the argument is passed on to
                // UnselectAll as the entity to leave selected.
                BaseCommand.UnmarkedAll += except => {
                    UnhighlightAll();
                    UnfocusAll();
                    UnselectAll(except);
                };
                BaseCommand.UnhighlightAll += (s, e) => UnhighlightAll();
                BaseCommand.UnselectAll += except => UnselectAll(except);
                BaseCommand.UnfocusAll += (s, e) => UnfocusAll();

                // IsSelectedChanged is static per entity type, so one handler hears every object
                // of that type, whichever model holds it; geometry, analytic-model and other
                // entities each go to their own handler.
                GmPoint.IsSelectedChanged += GmObject_IsSelectedChanged;
                GmCurve.IsSelectedChanged += GmObject_IsSelectedChanged;
                GmSurface.IsSelectedChanged += GmObject_IsSelectedChanged;
                GmSolid.IsSelectedChanged += GmObject_IsSelectedChanged;
                GmInterface2d.IsSelectedChanged += GmObject_IsSelectedChanged;
                GmInterface3d.IsSelectedChanged += GmObject_IsSelectedChanged;

                Profile.IsSelectedChanged += Other_IsSelectedChanged;
                T3d.FEMeshSizeParams.IsSelectedChanged += Other_IsSelectedChanged;
                T3d.FEMeshTypeParams.IsSelectedChanged += Other_IsSelectedChanged;
                T3d.FEMeshAdvancedParams.IsSelectedChanged += Other_IsSelectedChanged;
                T3d.FEMeshExtrusionParams.IsSelectedChanged += Other_IsSelectedChanged;
                ElementType.IsSelectedChanged += Other_IsSelectedChanged;
                Material.IsSelectedChanged += Other_IsSelectedChanged;

                AmLoadCase.IsSelectedChanged += AmObject_IsSelectedChanged;
                AmCondition.IsSelectedChanged += AmObject_IsSelectedChanged;
                AmMonitor.IsSelectedChanged += AmObject_IsSelectedChanged;
                AmSelection.IsSelectedChanged += AmObject_IsSelectedChanged;
                AnalyticModel.AmParameters.IsSelectedChanged += AmObject_IsSelectedChanged;
                AmTask.IsSelectedChanged += AmObject_IsSelectedChanged;
                AmFunction.IsSelectedChanged += AmObject_IsSelectedChanged;

                GlobalParameter.IsSelectedChanged += Other_IsSelectedChanged;
                Layer.IsSelectedChanged += Other_IsSelectedChanged;

                // Focus changes are tracked only for the six geometry types.
                GmPoint.IsFocusedChanged += GmObject_IsFocusedChanged;
                GmCurve.IsFocusedChanged += GmObject_IsFocusedChanged;
                GmSurface.IsFocusedChanged += GmObject_IsFocusedChanged;
                GmSolid.IsFocusedChanged += GmObject_IsFocusedChanged;
                GmInterface2d.IsFocusedChanged += GmObject_IsFocusedChanged;
                GmInterface3d.IsFocusedChanged += GmObject_IsFocusedChanged;

                // Freezing or hiding any layer reaches the live model through these static events.
                Layer.IsFrozenChanged += Layer_IsFrozenChanged;
                Layer.IsVisibleChanged += Layer_IsVisibleChanged;

                SharedSettingsObject.AnalysisTypeChanged += ProjectSettings_AnalysisTypeChanged;
            }
        }

        #endregion Constructor

        #region Helping instance methods

        /// <summary>
        /// Moves each item of the helping collection into the live one as the same object, not a
        /// clone. A name already used in the live collection is skipped when dontAllowSameName is
        /// set (it wins if both flags are set), or renamed by NamesHelper.GetSuitableName against
        /// the live names when resolveSameName is set. The stamp is passed through, with stamp !=
        /// null as the flag beside it.
        /// </summary>
        private static void pushHelpingDataToInstance<T>(PreprocessorCollection<T> helpingCollection, PreprocessorCollection<T> instanceCollection, CommandStamp stamp, bool resolveSameName = false, bool dontAllowSameName = false)
                where T : IProjectEntity, ISerializableObject, ICreateClone<T> {
            ICollection<T> instances = instanceCollection.Values;
            IEnumerable<string> instanceNames = instances.Select(v => v.Name);
            foreach (var item in helpingCollection) {
                // With neither flag set, the name lookup is skipped and a clashing item is added
                // under its own name.
                if ((dontAllowSameName || resolveSameName) && instances.FirstOrDefault(v => v.Name == item.Name) != null) {
                    if (dontAllowSameName) continue;
                    if (resolveSameName) item.Name = NamesHelper.GetSuitableName(item.Name, instanceNames);
                }

                // Add may give a material a new id, so the id is read before and after. Every
                // shell or beam element type in the helping copy that lists the old id in
                // SolidMaterialIds is rewritten; e.g. material 3 added as 7 turns a shell list [3,
                // 5] into [7, 5]. Other geometry kinds are left as they are.
                if (typeof(T) == typeof(Material)) { //it is _necessary_ to change Material Ids!
                    int srcId = item.Id;
                    instanceCollection.Add(item, stamp != null, stamp);
                    int newId = item.Id;
                    foreach (var elementType in _helpingInstance.ElementTypes) { //element types references Material Ids
                        if (elementType.Geometry is GeometryShell) {
                            GeometryShell geometry = elementType.Geometry as GeometryShell;
                            if(geometry.SolidMaterialIds != null) {
                                for (int i = 0; i < geometry.SolidMaterialIds.Count; i++) {
                                    if (geometry.SolidMaterialIds[i] == srcId) geometry.SolidMaterialIds[i] = newId;
                                }    
                            }
                        }
                        else if (elementType.Geometry is GeometryBeam) {
                            GeometryBeam geometry = elementType.Geometry as GeometryBeam;
                            if (geometry.SolidMaterialIds != null) {
                                for (int i = 0; i < geometry.SolidMaterialIds.Count; i++) {
                                    if (geometry.SolidMaterialIds[i] == srcId) geometry.SolidMaterialIds[i] = newId;
                                }
                            }
                        }
                    }
                    // The material is already added above; falling through would add it a second
                    // time.
                    continue;
                }
                instanceCollection.Add(item, stamp != null, stamp);
            }
        }

        private static HashSet<IProjectEntity> _mergedEntities;

        /// <summary>
        /// Only flips the switch; no data moves until PushHelpingDataToInstanceAndDeactivate runs.
        /// </summary>
        public static void ActivateHelpingInstance() {
            _isHelpingInstanceActive = true;
        }
        public static void DeactivateHelpingInstance() {
            _isHelpingInstanceActive = false;
        }
        public static event Action SelectOrUnselectAllWasDone;
        /// <summary>
        /// Order matters: the merged set is taken while the flag is still set, since its condition
        /// reads the flag; layers and global parameters go first, then geometry, then materials
        /// before element types so their rewritten ids travel with them, then mesh parameters,
        /// analytic objects, profiles and plugins. The copy is emptied last.
        /// </summary>
        public static void PushHelpingDataToInstanceAndDeactivate(CommandStamp stamp) {
            // What an import's merge brings in, which alone its clean-up may delete. None is kept
            // after a script's merge, nor after an import that went straight into the live model
            // (a later file of a batch), whose clean-up then looks at the whole model as before.
            _mergedEntities = _isHelpingInstanceActive && ActiveState.Importing ? new HashSet<IProjectEntity>(_helpingInstance.ElementTypes.Cast<IProjectEntity>()
                .Concat(_helpingInstance.Materials).Concat(_helpingInstance.AmLoadCases).Concat(_helpingInstance.AmParameters)) : null;
            // From here Instance returns the live model for anything the adds below reach through
            // it.
            DeactivateHelpingInstance();

            // Incoming layers are made inactive before they are merged, so the live model's active
            // layer stays the active one.
            foreach (var layer in _helpingInstance.Layers) {
                layer.IsActive = false; //recover last active layer
            }

            #region without dependencies
            // Layers are renamed on a clash; a global parameter whose name is already used is
            // dropped and the live one kept.
            pushHelpingDataToInstance(_helpingInstance.Layers, _instance.Layers, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.GlobalParameters, _instance.GlobalParameters, stamp, false, true);
            // Deserializing is set only around the six geometry pushes and cleared right after
            // them.
            ActiveState.Deserializing = true;

            pushHelpingDataToInstance(_helpingInstance.GmPoints, _instance.GmPoints, stamp);
            pushHelpingDataToInstance(_helpingInstance.GmCurves, _instance.GmCurves, stamp);
            pushHelpingDataToInstance(_helpingInstance.GmSurfaces, _instance.GmSurfaces, stamp);
            pushHelpingDataToInstance(_helpingInstance.GmSolids, _instance.GmSolids, stamp);
            pushHelpingDataToInstance(_helpingInstance.GmInterfaces2d, _instance.GmInterfaces2d, stamp);
            pushHelpingDataToInstance(_helpingInstance.GmInterfaces3d, _instance.GmInterfaces3d, stamp);
            ActiveState.Deserializing = false;
            // The merged layers have new ids in the live model; their geometry's layer id follows.
            foreach (var layer in _helpingInstance.Layers)
                foreach (var gmObject in layer.AllGeometry) gmObject.CcGeometry.LayerId = layer.Id;
            // Every layer, the active one that took the copy's geometry as well, is keyed again by
            // its geometry's model ids, which the copy's ids were until now.
            foreach (var layer in _instance.Layers) { layer.LoadGeometryCollectionsFromDatabase(true); layer.UpdateLinkIds(); }
            #endregion with dependencies

            // Materials, element types, mesh parameters, analytic objects and profiles are all
            // renamed on a name clash rather than dropped.
            pushHelpingDataToInstance(_helpingInstance.Materials, _instance.Materials, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.ElementTypes, _instance.ElementTypes, stamp, true);

            pushHelpingDataToInstance(_helpingInstance.FEMeshSizeParams, _instance.FEMeshSizeParams, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.FEMeshTypeParams, _instance.FEMeshTypeParams, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.FEMeshAdvancedParams, _instance.FEMeshAdvancedParams, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.FEMeshExtrusionParams, _instance.FEMeshExtrusionParams, stamp, true);

            pushHelpingDataToInstance(_helpingInstance.AmLoadCases, _instance.AmLoadCases, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.AmConditions, _instance.AmConditions, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.AmSelections, _instance.AmSelections, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.AmMonitors, _instance.AmMonitors, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.AmParameters, _instance.AmParameters, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.AmTasks, _instance.AmTasks, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.AmFunctions, _instance.AmFunctions, stamp, true);
            pushHelpingDataToInstance(_helpingInstance._amConstructionProcesses, _instance._amConstructionProcesses, stamp, true);
            pushHelpingDataToInstance(_helpingInstance.Profiles, _instance.Profiles, stamp, true);
            // A plugin's name is its template key (Plugin.DeserializeFromProject) and the model holds
            // one plugin per name, so a clashing plugin is dropped, not renamed.
            pushHelpingDataToInstance(_helpingInstance.Plugins, _instance.Plugins, stamp, false, true);

            // Leaves the helping copy empty for the next merge; its items now belong to the live
            // collections.
            _helpingInstance.Clear(false, false);
        }
        #endregion Helping instance methods

        #region Full collections
        /// <summary>
        /// Set in the constructor from GetClassVersion.
        /// </summary>
        private double _classVersion;
        public double ClassVersion => _classVersion;
        /// <summary>
        /// True only when every collection in _collections is empty; an empty array would also give
        /// true, and groups are not counted.
        /// </summary>
        public bool IsEmpty => _collections.All(c => c.IsEmpty);
        #endregion Full collections

        #region Bounding Box
        /// <summary>
        /// Box with corner values -1 and 1, used as BoundingBox until one is computed; each
        /// instance has its own.
        /// </summary>
        private CcBoundingBox _defaultBoundingBox = new CcBoundingBox(-1, -1, -1, 1, 1, 1);
        public CcBoundingBox DefaultBoundingBox => _defaultBoundingBox;
        public CcBoundingBox BoundingBox { get; private set; }
        /// <summary>
        /// Starts true in the constructor, so the first consumer sees the default box as out of
        /// date.
        /// </summary>
        public bool NeedToUpdateBoundingBox { get; set; }

        #endregion Bounding Box

        #region Members
        public event Action GeometryCollectionChanged;
        public event Action FEMeshCollectionChanged;
        public event Action AnalysesCollectionChanged;
        public event Action<IProjectEntity> IsSelectedChanged;
        public event Action<IDrawable> IsFocusedChanged;
        public event Action ModelWasLoaded;
        public event Action IsLockedCollectionsChanged;
        public List<IProjectEntity> BatchOfAddedItems { get; private set; } = new List<IProjectEntity>();

        /// <summary>
        /// Builds a new array on each call with the same six geometry collections as
        /// _gmCollections; changing the array does not change the model.
        /// </summary>
        public IPreprocessorCollection[] Geometry { get { return new IPreprocessorCollection[] { _gmPoints, _gmCurves, _gmSurfaces, _gmSolids,_gmInterfaces2d,_gmInterfaces3d }; } }
        /// <summary>
        /// Contains all element collections.
        /// </summary>
        public IPreprocessorCollection[] Collections { get { return _collections; } }
        public object RecentFilesMenuItem { get; set; }
        public RecentProjectFilesCollection RecentProjects { get { return _recentProjects; } }
        public RecentImportFilesCollection RecentImports { get { return _recentImports; } }
        /// <summary>
        /// Builds a fresh list on each read, in the order points, curves, surfaces, solids, 2D and
        /// 3D interfaces, with groups left out; it is a copy taken at that moment, and each read
        /// walks every geometry collection.
        /// </summary>
        public IEnumerable<GmObject> GmObjects {
            get {
                List<GmObject> objects = new List<GmObject>();
                objects.AddRange(_gmPoints.Values);
                objects.AddRange(_gmCurves.Values);
                objects.AddRange(_gmSurfaces.Values);
                objects.AddRange(_gmSolids.Values);
                objects.AddRange(_gmInterfaces2d.Values);
                objects.AddRange(_gmInterfaces3d.Values);
                return objects;
            }
        }
        #endregion Members
        #region Geometry collections
        /// <summary>
        /// Each property returns the field itself, so callers work on the collections of this
        /// instance, which may be the helping copy when reached through Instance.
        /// </summary>
        public GmPointsCollection GmPoints => _gmPoints;
        public GmCurvesCollection GmCurves => _gmCurves;
        public GmSurfacesCollection GmSurfaces => _gmSurfaces;
        public GmSolidsCollection GmSolids => _gmSolids;
        public GmInterfaces2dCollection GmInterfaces2d => _gmInterfaces2d;
        public GmInterfaces3dCollection GmInterfaces3d => _gmInterfaces3d;
        public GmGroupsCollection GmGroups => _gmGroups;
        #endregion Geometry collections
    }
}
