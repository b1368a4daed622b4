/*
 * Keeps one RenderingProperties entry per model object (points, curves, surfaces, solids,
 * interfaces, analytic conditions, monitors, selections and spring types) in step with the model,
 * holding the shared state that drawing code reads. The constructor stores the scene and its
 * settings, then subscribes to the DataCenter collections and to type-level static events on
 * model, layer, material, element-type and mesh-parameter classes. Collection changes go through
 * Common_CollectionChanged, which hides removed objects and builds properties for added ones.
 * State changes (selection, focus, highlight, visibility, colour) recompute the entries of the
 * affected objects through the get*Properties and update* helpers.
 */
using System;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using QuickFont;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        #region //Rendering

        /// <summary>
        /// Allocated in the constructor with 5000 entries and handed to fillArrayWithZero before
        /// anything else uses it.
        /// </summary>
        uint[] selectBuffer;

        /// <summary>
        /// Axis colours follow the usual X = red, Y = green, Z = blue order.
        /// </summary>
        private readonly Color4 XAxisColor = Color4.Red;
        private readonly Color4 YAxisColor = Color4.Green;
        private readonly Color4 ZAxisColor = Color4.Blue;

        private readonly float ZFightingOffset = 0.00005f;
        private readonly float colorCoeffOfGraphicSymbolLines = 0.7f;
        #endregion

        #region //Public rendering properties

        /// <summary>
        /// Each dictionary below maps a model object to its RenderingProperties. Entries are
        /// created by the collection handlers and rewritten by the state handlers. A removed object
        /// keeps its key with IsItemVisible set to false. The private setters mean only this class
        /// can replace a dictionary instance.
        /// </summary>
        public Dictionary<GmPoint, RenderingProperties> Points { get; private set; } = new Dictionary<GmPoint, RenderingProperties>();

        public Dictionary<GmCurve, RenderingProperties> Curves { get; private set; } = new Dictionary<GmCurve, RenderingProperties>();

        public Dictionary<GmSurface, RenderingProperties> Surfaces { get; private set; } = new Dictionary<GmSurface, RenderingProperties>();

        public Dictionary<GmSolid, RenderingProperties> Solids { get; private set; } = new Dictionary<GmSolid, RenderingProperties>();

        public Dictionary<GmInterface2d, RenderingProperties> Interfaces2d { get; private set; } = new Dictionary<GmInterface2d, RenderingProperties>();

        public Dictionary<GmInterface3d, RenderingProperties> Interfaces3d { get; private set; } = new Dictionary<GmInterface3d, RenderingProperties>();
        public Dictionary<AmCondition, RenderingProperties> AmConditions { get; private set; } = new Dictionary<AmCondition, RenderingProperties>();

        public Dictionary<AmMonitor, RenderingProperties> AmMonitors { get; private set; } = new();

        public Dictionary<AmSelection, RenderingProperties> AmSelections { get; private set; } = new();

        public Dictionary<SpringType, RenderingProperties> SpringTypes { get; private set; } = new Dictionary<SpringType, RenderingProperties>();

        #endregion

        #region //Private properties

        /// <summary>
        /// Corners of a unit cube with one corner at the origin. Indices 0 to 3 go round the z = 0
        /// face, (0,0), (1,0), (1,1), (0,1). Indices 4 to 7 repeat that order at z = 1, so corner i
        /// + 4 sits directly above corner i.
        /// </summary>
        private Vector3[] _cube = new Vector3[]
        {
            new Vector3(0.0f, 0.0f, 0.0f),
            new Vector3(1.0f, 0.0f, 0.0f),
            new Vector3(1.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 0.0f, 1.0f),
            new Vector3(1.0f, 0.0f, 1.0f),
            new Vector3(1.0f, 1.0f, 1.0f),
            new Vector3(0f, 1f, 1f)
        };

        /// <summary>
        /// Equals the edge length of _cube, whose coordinates run from 0 to 1.
        /// </summary>
        private const float _cubeWidth = 1.0f;
        #endregion

        #region //Legend

        private readonly QFontAlignment rowAlignment;

        /// <summary>
        /// Fixed header texts for the legend sections, one per kind of legend content.
        /// </summary>
        private readonly string beTypesHeader = "Building element types:";
        private readonly string reTypesHeader = "Reinforcing types:";
        private readonly string springTypesHeader = "Spring types:";
        private readonly string interfaceTypesHeader = "Interface types:";
        private readonly string materialsOf1DBeamsHeader = "Materials of 1D beams:";
        private readonly string testMeasureString = "Test";
        private readonly string beamsHeader = "Beam top & front surfaces:";
        private readonly string materialHeader = "Materials:";
        private readonly string invalidShellsAndBeamsHeader = "Invalid LCSs of shells and beams:";
        private readonly string[] frontTopSurfacesNames = new string[] { "Front surfaces", "Top surfaces" };
        private readonly string layersHeader = "Layers:";
        private readonly string feMeshSizeParamsHeader = "FE mesh size parameters:";
        private readonly string feMeshTypeParamsHeader = "FE mesh type parameters:";
        private readonly string feMeshAdvancedParamsHeader = "FE mesh advanced parameters:";
        private readonly string feMeshExtrusionParamsHeader = "FE mesh extrusion parameters:";
        /// <summary>
        /// The comment gives the unit as pixels; the row count below is a plain count.
        /// </summary>
        private readonly float maxRowWidth = 1000f; //[px]
        private readonly int maxNumberOfRows = 60;
        /// <summary>
        /// Static, so every RenderingManager instance shares this one rectangle.
        /// </summary>
        private static SurfaceRBO _legendColorRectangleRBO; //EN: Rectangle used in symbol in legend
        #endregion

        #region Rendering manager properties
        public AtenaStudio.Preprocessor.Settings.ViewportSettings Settings { get; private set; }

        public PreProcessScene PreScene { get; private set; }

        public RenderingMode Mode { get; set; }

        /// <summary>
        /// True for Select and Focus, false for every other mode. Mode starts as Render in the
        /// constructor, so this is false until Mode is changed.
        /// </summary>
        public bool IsSelectionMode
        {
            get
            {
                return Mode == RenderingMode.Select || Mode == RenderingMode.Focus;
            }
        }

        /// <summary>
        /// Reads Settings.DisplayStyle on every call, so it follows the current viewport setting
        /// without caching.
        /// </summary>
        public bool IsTransparentStyle
        {
            get
            {
                // The outlined transparent style is treated as transparent together with
                // Transparent.
                return (Settings.DisplayStyle == ViewportDisplayStyle.Transparent)
                    || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent)
                    || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent);
            }
        }
        
        public GmBvh Bvh { get; private set; }
        #endregion

        bool _wasLighting = false;

        #region //Constructor
        /// <summary>
        /// EN: Handle events from DataCenter and model creation.
        /// </summary>
        /// <param name="scene">EN: Instance of PreScene.</param>
        public RenderingManager(PreProcessScene scene)
        {
            // PreScene and Settings are assigned before any event is subscribed, so handlers and
            // properties such as IsTransparentStyle that read them never see null here.
            PreScene = scene;
            Settings = scene.Settings;

            //EN: Handle event from DataCenter
            DataCenter.Instance.GmPoints.CollectionChanged += GmPoints_CollectionChanged;
            // Each DataCenter collection is wired to a handler that passes its own dictionary and
            // property getter to Common_CollectionChanged.
            DataCenter.Instance.GmCurves.CollectionChanged += GmCurves_CollectionChanged;
            DataCenter.Instance.GmSurfaces.CollectionChanged += GmSurfaces_CollectionChanged;
            DataCenter.Instance.GmSolids.CollectionChanged += GmSolids_CollectionChanged;
            DataCenter.Instance.GmInterfaces2d.CollectionChanged += GmInterfaces2d_CollectionChanged;
            DataCenter.Instance.GmInterfaces3d.CollectionChanged += GmInterfaces3d_CollectionChanged;

            DataCenter.Instance.AmConditions.CollectionChanged += AmConditions_CollectionChanged;
            DataCenter.Instance.AmMonitors.CollectionChanged += AmMonitors_CollectionChanged;
            DataCenter.Instance.AmSelections.CollectionChanged += AmSelections_CollectionChanged;

            // Spring types come from the ElementTypes store rather than from a top-level
            // DataCenter collection.
            DataCenter.Instance.ElementTypes.SpringTypes.CollectionChanged += SpringTypes_CollectionChanged;

            //EN: Handle events from properties
            GmPoint.IsSelectedChanged += GmPoint_IsSFHChanged;
            // These are static events on the type, so every GmPoint raises them into this manager,
            // and the handler finds the object through sender. Selected, focused and highlighted
            // changes share one handler (the SFH suffix).
            GmPoint.IsFocusedChanged += GmPoint_IsSFHChanged;
            GmPoint.IsHighlightedChanged += GmPoint_IsSFHChanged;
            GmPoint.IsVisibleChanged += GmPoint_IsVisibleChanged;
            GmPoint.IsLockedUpdated += GmPoint_IsLockedUpdated;

            GmCurve.IsSelectedChanged += GmCurve_IsSFHChanged;
            GmCurve.IsFocusedChanged += GmCurve_IsSFHChanged;
            GmCurve.IsHighlightedChanged += GmCurve_IsSFHChanged;
            GmCurve.IsVisibleChanged += GmCurve_IsVisibleChanged;
            GmCurve.IsLockedUpdated += GmCurve_IsLockedUpdated;

            GmSurface.IsSelectedChanged += GmSurface_IsSFHChanged;
            // A change of the beam-surface selection flag is handled like an ordinary selection
            // change and rebuilds the surface's properties.
            GmSurface.IsSelectedBeamSurfaceChanged += GmSurface_IsSFHChanged;
            GmSurface.IsFocusedChanged += GmSurface_IsSFHChanged;
            GmSurface.IsHighlightedChanged += GmSurface_IsSFHChanged;
            GmSurface.IsVisibleChanged += GmSurface_IsVisibleChanged;
            GmSurface.IsLockedUpdated += GmSurface_IsLockedUpdated;

            GmSolid.IsSelectedChanged += GmSolid_IsSFHChanged;
            GmSolid.IsFocusedChanged += GmSolid_IsSFHChanged;
            GmSolid.IsHighlightedChanged += GmSolid_IsSFHChanged;
            GmSolid.IsVisibleChanged += GmSolid_IsVisibleChanged;
            GmSolid.IsLockedUpdated += GmSolid_IsLockedUpdated;

            // Interfaces subscribe to selection, focus, highlight and visibility only; unlike
            // points, curves, surfaces and solids, no lock event is wired for them.
            GmInterface2d.IsSelectedChanged += GmInterface2d_IsSFHChanged;
            GmInterface2d.IsFocusedChanged += GmInterface2d_IsSFHChanged;
            GmInterface2d.IsHighlightedChanged += GmInterface2d_IsSFHChanged;
            GmInterface2d.IsVisibleChanged += GmInterface2d_IsVisibleChanged;

            GmInterface3d.IsSelectedChanged += GmInterface3d_IsSFHChanged;
            GmInterface3d.IsFocusedChanged += GmInterface3d_IsSFHChanged;
            GmInterface3d.IsHighlightedChanged += GmInterface3d_IsSFHChanged;
            GmInterface3d.IsVisibleChanged += GmInterface3d_IsVisibleChanged;

            // Layer visibility has its own handler, while frozen, transparent and colour changes
            // share one. Adding objects to a layer, singly or in bulk, is handled separately.
            Layer.IsVisibleChanged += Layer_IsVisibleChanged;
            Layer.IsFrozenChanged += Layer_IsFrozenTransparentColorChanged;
            Layer.IsTransparentChanged += Layer_IsFrozenTransparentColorChanged;
            Layer.ColorChanged += Layer_IsFrozenTransparentColorChanged;
            Layer.GmObjectAdded += Layer_GmObjectAdded;
            Layer.GmObjectsAdded += Layer_GmObjectsAdded;

            // Monitor selection and colour changes share AmMonitor_IsSelectedColorChanged, which
            // rebuilds only the sending monitor's entry.
            AmMonitor.IsVisibleChanged += AmMonitor_IsVisibleChanged;
            AmMonitor.IsSelectedChanged += AmMonitor_IsSelectedColorChanged;
            AmMonitor.ColorChanged += AmMonitor_IsSelectedColorChanged;

            // Load-case colour and selection changes rebuild the entries of every condition in the
            // case.
            AmLoadCase.ColorChanged += AmLoadCase_IsSelectedColorChanged;
            AmLoadCase.IsSelectedChanged += AmLoadCase_IsSelectedColorChanged;

            AmCondition.IsVisibleChanged += AmCondition_IsVisibleChanged;
            AmCondition.IsSelectedChanged += AmCondition_IsSelectedChanged;

            // Selections follow the same pattern as monitors: visibility separately, selection and
            // colour together.
            AmSelection.IsVisibleChanged += AmSelection_IsVisibleChanged;
            AmSelection.IsSelectedChanged += AmSelection_IsSelectedColorChanged;
            AmSelection.ColorChanged += AmSelection_IsSelectedColorChanged;


            // FEMeshParams and ElementType share the same geometry add/remove handlers, so both
            // kinds of assignment refresh geometry properties the same way.
            FEMeshParams.GeometryItemAddedOrRemoved += ElementType_FEMeshParams_GeometryAddedOrRemoved;
            FEMeshParams.GeometryItemsAddedOrRemoved += ElementType_FEMeshParams_GeometryItemsAddedOrRemoved;
            FEMeshParams.ColorChanged += FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshParams.IsVisibleChanged += FEMeshParams_IsSelectedVisibleColorChanged;
            // Selection changes of the four mesh-parameter kinds all route to one handler, which
            // casts sender to FEMeshParams; this relies on each of these kinds being usable as
            // FEMeshParams.
            FEMeshTypeParams.IsSelectedChanged += FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshSizeParams.IsSelectedChanged += FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshAdvancedParams.IsSelectedChanged += FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshExtrusionParams.IsSelectedChanged += FEMeshParams_IsSelectedVisibleColorChanged;

            // Material colour, selection and visibility changes share one handler that walks down
            // to the material's geometry.
            Material.ColorChanged += Material_IsSelectedVisibleColorChanged;
            Material.IsSelectedChanged += Material_IsSelectedVisibleColorChanged;
            Material.IsVisibleChanged += Material_IsSelectedVisibleColorChanged;

            ElementType.ColorChanged += ElementType_IsSelectedVisibleColorChanged;
            ElementType.IsSelectedChanged += ElementType_IsSelectedVisibleColorChanged;
            ElementType.IsVisibleChanged += ElementType_IsSelectedVisibleColorChanged;
            ElementType.GeometryItemAddedOrRemoved += ElementType_FEMeshParams_GeometryAddedOrRemoved;
            ElementType.GeometryItemsAddedOrRemoved += ElementType_FEMeshParams_GeometryItemsAddedOrRemoved;

            // The manager starts in Render mode, so IsSelectionMode reads false right after
            // construction.
            Mode = RenderingMode.Render;

            selectBuffer = new uint[5000];
            fillArrayWithZero(selectBuffer);

            constructBvh();
        }
        #endregion

        void constructBvh()
        {
        }

        #region //Collections changed
        /// <summary>
        /// Does nothing while ActiveState reports deserializing, importing or undo/redo. Removed
        /// items are not taken out of the dictionary; an existing entry only gets IsItemVisible =
        /// false, and a missing key is skipped. Added items are written through the indexer, which
        /// adds a new entry or overwrites an old one. For a Replace of object A by itself, A is
        /// first hidden and then overwritten with fresh properties, so it ends up with newly
        /// computed properties. Each item is cast to T, so an item of another type throws
        /// InvalidCastException.
        /// </summary>
        void Common_CollectionChanged<T>(Dictionary<T, RenderingProperties> collection, Func<T, RenderingProperties> getPropertiesAction, NotifyCollectionChangedEventArgs e)
        {
            if (ActiveState.Deserializing || ActiveState.Importing || ActiveState.UndoRedoInProcess)
                return;

            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    if (collection.ContainsKey((T)item))
                        collection[(T)item].IsItemVisible = false;

            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    collection[(T)item] = getPropertiesAction((T)item);

            constructBvh();
        }

        private void GmInterfaces3d_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(Interfaces3d, getInterface3dProperties, e);
        }

        private void GmInterfaces2d_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(Interfaces2d, getInterface2dProperties, e);
        }

        /// <summary>
        /// After the common update, every face in the OuterBoundary of a removed solid gets freshly
        /// computed surface properties, and a face not yet in Surfaces is added. This step sits
        /// outside the ActiveState check in Common_CollectionChanged, so it also runs while
        /// deserializing, importing or undoing.
        /// </summary>
        private void GmSolids_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(Solids, getSolidProperties, e);
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    if (item is GmSolid)
                        foreach (var item2 in (item as GmSolid).OuterBoundary.Faces)
                            Surfaces[item2] = getSurfaceProperties(item2);
        }

        private void GmSurfaces_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(Surfaces, getSurfaceProperties, e);
        }

        private void GmCurves_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(Curves, getCurveProperties, e);
        }

        private void GmPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(Points, getPointProperties, e);
        }

        private void SpringTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(SpringTypes, getSpringTypeProperties, e);
        }

        private void AmMonitors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(AmMonitors, getAmMonitorProperties, e);
        }

        private void AmConditions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(AmConditions, getAmConditionProperties, e);
        }

        private void AmSelections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Common_CollectionChanged(AmSelections, getAmSelectionProperties, e);
        }
        #endregion

        #region //Common Property change

        /// <summary>
        /// Sender is cast with as. Each geometry entity assigned to the parameter set has its
        /// rendering properties recomputed through updateGmObjectProperties.
        /// </summary>
        private void FEMeshParams_IsSelectedVisibleColorChanged(object sender, EventArgs e)
        {
            foreach (GmObject item in (sender as FEMeshParams).GeometryEntities)
                updateGmObjectProperties(item);
        }
        /// <summary>
        /// Same pattern as the mesh-parameter handler, for the geometry assigned to the sending
        /// element type.
        /// </summary>
        private void ElementType_IsSelectedVisibleColorChanged(object sender, EventArgs e)
        {
            foreach (GmObject item in (sender as ElementType).GeometryEntities)
                updateGmObjectProperties(item);
        }

        /// <summary>
        /// A material has no geometry of its own, so the handler goes material, then its element
        /// types, then each type's geometry entities. An object reached through several element
        /// types is updated once per path.
        /// </summary>
        private void Material_IsSelectedVisibleColorChanged(object sender, EventArgs e)
        {
            foreach (ElementType el in (sender as Material).ElementTypes)
                foreach (GmObject item in el.GeometryEntities)
                    updateGmObjectProperties(item);
        }

        /// <summary>
        /// Rebuilds the entry of every condition in the load case and adds it if missing. Unlike
        /// the condition and monitor handlers, it has no ActiveState check.
        /// </summary>
        private void AmLoadCase_IsSelectedColorChanged(object sender, EventArgs e)
        {
            foreach (var cond in (sender as AmLoadCase).AllConditions)
                AmConditions[cond] = getAmConditionProperties(cond);
        }

        /// <summary>
        /// Passes the interface dictionary, the sender and the matching getter to updateProperties;
        /// the handlers below do the same for their own object kinds.
        /// </summary>
        private void GmInterface3d_IsSFHChanged(object sender, EventArgs e)
        {
            updateProperties(Interfaces3d, sender as GmInterface3d, getInterface3dProperties);
        }

        private void GmInterface2d_IsSFHChanged(object sender, EventArgs e)
        {
            updateProperties(Interfaces2d, sender as GmInterface2d, getInterface2dProperties);
        }

        private void GmSolid_IsSFHChanged(object sender, EventArgs e)
        {
            updateProperties(Solids, sender as GmSolid, getSolidProperties);
        }

        private void GmSurface_IsSFHChanged(object sender, EventArgs e)
        {
            updateProperties(Surfaces, sender as GmSurface, getSurfaceProperties);
        }

        private void GmCurve_IsSFHChanged(object sender, EventArgs e)
        {
            updateProperties(Curves, sender as GmCurve, getCurveProperties);
        }

        private void GmPoint_IsSFHChanged(object sender, EventArgs e)
        {
            updateProperties(Points, sender as GmPoint, getPointProperties);
        }

        /// <summary>
        /// Skipped while deserializing or importing but, unlike Common_CollectionChanged, not
        /// during undo/redo. The indexer write adds the condition if it has no entry yet.
        /// </summary>
        private void AmCondition_IsSelectedChanged(object sender, EventArgs e)
        {
            if (ActiveState.Deserializing || ActiveState.Importing)
                return;
            AmCondition cond = sender as AmCondition;
            AmConditions[cond] = getAmConditionProperties(cond);
        }

        /// <summary>
        /// Same guard as the condition handler; colour and selection changes both rebuild the
        /// sending monitor's entry.
        /// </summary>
        private void AmMonitor_IsSelectedColorChanged(object sender, EventArgs e)
        {
            if (ActiveState.Deserializing || ActiveState.Importing)
                return;
            AmMonitor mon = sender as AmMonitor;
            AmMonitors[mon] = getAmMonitorProperties(mon);
        }
        #endregion
    }
}
