/*
 * Base for IFC importers that collects the model's entities before a derived class translates
 * them. The constructor scans the store, filing each relevant IFC entity kind into a dictionary
 * keyed by entity label and counting element and type entries. It then creates the empty output
 * tables that the derived Import fills. The label-keyed IFC dictionaries stay null when the model
 * has none of that kind, so any consumer must check them for null. Disposal does nothing here, and
 * subclasses extend Dispose(bool).
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public abstract class IfcMainImporter : IDisposable
    {
        #region Internal Fields
        /// <summary>
        /// Keyed by entity label. It stays null unless the model has at least one local placement
        /// with a 3D axis placement.
        /// </summary>
        internal Dictionary<int, IIfcLocalPlacement> IfcLocalPlacements;
        internal Dictionary<int, IIfcMaterial> IfcMaterials;

        internal Dictionary<int, IIfcElementAssembly> IfcElementAssemblies;
        internal Dictionary<int, IIfcBuildingElementType> IfcBuildingElementTypes;
        internal Dictionary<int, IIfcBuildingElement> IfcBuildingElements;
        internal Dictionary<int, IIfcReinforcingBarType> IfcReinforcingBarTypes;
        internal Dictionary<int, IIfcReinforcingBar> IfcReinforcingBars;
        internal Dictionary<int, IIfcTendonType> IfcReinforcingTendonTypes;
        internal Dictionary<int, IIfcTendon> IfcReinforcingTendons;
        internal Dictionary<int, IIfcOpeningElement> IfcOpeningElements;

        internal Dictionary<int, IIfcRepresentationMap> IfcRepresentationMaps;

        /// <summary>
        /// This class never assigns it, so it is null until a derived importer creates it.
        /// </summary>
        internal Dictionary<int, CcLocalPlacement> GlobalPlacements;
        /// <summary>
        /// PreLayers is created only here. PreMaterials is created here too, but the constructor
        /// replaces it.
        /// </summary>
        internal Dictionary<int, Layer> PreLayers = new Dictionary<int, Layer>();

        internal Dictionary<int, Material> PreMaterials = new Dictionary<int, Material>();

        internal Dictionary<int, BEType> PreBuildingElementTypes3d;
        internal Dictionary<int, BEType> PreBuildingElementTypes2d;
        /// <summary>
        /// This is a reverse lookup, keyed by the geometry object and holding an int, unlike the
        /// label-keyed tables.
        /// </summary>
        internal Dictionary<GmObject, int> PreBuildingElementGeometries;
        internal Dictionary<int, REBarType> PreReinforcingBarTypes;
        internal Dictionary<int, RETendonType> PreTendonTypes;
        internal Dictionary<GmCurve, int> PreReinforcingCurves;
        internal Dictionary<int, CcProfile> PreProfiles;
        internal Dictionary<int, CcGeometryBase> MappedGeometries;

        internal HashSet<int> Reinforcements = new HashSet<int>();
        internal HashSet<int> BuildingElements = new HashSet<int>();
        internal List<int> RETypesWithoutMaterial = new List<int>();
        internal List<int> BETypesWithoutMaterial = new List<int>();

        /// <summary>
        /// Counts entries added to the six building-element, bar and tendon tables, both types and
        /// instances. Openings, materials, placements and representation maps are not counted. For
        /// example, 2 wall types, 5 walls and 3 bars give 10.
        /// </summary>
        internal int IfcElementTypesCount;
        internal HashSet<int> IfcSolidOuters = new HashSet<int>();
        #endregion Internal Fields


        #region Public Constructors

        public IfcMainImporter(IfcStore ifcStore, Log log)
        {
            Store = ifcStore;
            Log = log;

            #region Assemblies
            // Every block below follows one pattern. The dictionary is created only if at least
            // one entity exists, and Add would throw if a label repeated.
            IEnumerable<IIfcElementAssembly> assemblies = ifcStore.Instances.OfType<IIfcElementAssembly>();
            if (assemblies.Any())
            {
                IfcElementAssemblies = new Dictionary<int, IIfcElementAssembly>();
                foreach (var assembly in assemblies)
                {
                    IfcElementAssemblies.Add(assembly.EntityLabel, assembly);
                }
            }
            #endregion

            // The subtype dictionary is shared and built only when it does not exist yet, so later
            // importers reuse it.
            if (Preprocessor.Data.ElementTypes.BESubtypes.Subtypes == null)
            {
                ProgressReporter.Text("Creating BE subtypes dictionary ...");
                Preprocessor.Data.ElementTypes.BESubtypes.CreateDictionary();
            }

            var subtypes = Preprocessor.Data.ElementTypes.BESubtypes.Subtypes;


            ProgressReporter.Text("Preparing IFC data ...");

            #region Building Element Types
            IEnumerable<IIfcBuildingElementType> ifcButs = ifcStore.Instances.OfType<IIfcBuildingElementType>();
            if (ifcButs.Any())
            {
                IfcBuildingElementTypes = new Dictionary<int, IIfcBuildingElementType>();
                foreach (var t in ifcButs)
                {
                    // Reinforcing types are skipped here. Bar and tendon types get their own
                    // tables below, and other reinforcing types are not collected at all.
                    if (t is IIfcReinforcingElementType)
                        continue;
                    IfcBuildingElementTypes.Add(t.EntityLabel, t);
                    ++IfcElementTypesCount;
                }
            }
            #endregion

            #region Building Elements
            IEnumerable<IIfcBuildingElement> ifcBes = ifcStore.Instances.OfType<IIfcBuildingElement>();
            if (ifcBes.Any())
            {
                IfcBuildingElements = new Dictionary<int, IIfcBuildingElement>();
                foreach (var element in ifcBes)
                {
                    // Reinforcing elements are skipped for the same reason: only bars and tendons
                    // are collected, in their own tables.
                    if (element is IIfcReinforcingElement)
                        continue;
                    IfcBuildingElements.Add(element.EntityLabel, element);
                    ++IfcElementTypesCount;
                }
            }
            #endregion

            #region ReinforcingBar Types
            IEnumerable<IIfcReinforcingBarType> ifcBars = ifcStore.Instances.OfType<IIfcReinforcingBarType>();
            if (ifcBars.Any())
            {
                IfcReinforcingBarTypes = new Dictionary<int, IIfcReinforcingBarType>();
                foreach (var b in ifcBars)
                {
                    IfcReinforcingBarTypes.Add(b.EntityLabel, b);
                    ++IfcElementTypesCount;
                }
            }
            #endregion

            #region ReinforcingBars
            IEnumerable<IIfcReinforcingBar> ifcReBars = ifcStore.Instances.OfType<IIfcReinforcingBar>();
            if (ifcReBars.Any())
            {
                IfcReinforcingBars = new Dictionary<int, IIfcReinforcingBar>();
                foreach (var r in ifcReBars)
                {
                    IfcReinforcingBars.Add(r.EntityLabel, r);
                    ++IfcElementTypesCount;
                }
            }
            #endregion

            #region Tendon Types
            IEnumerable<IIfcTendonType> ifcTT = ifcStore.Instances.OfType<IIfcTendonType>();
            if (ifcTT.Any())
            {
                IfcReinforcingTendonTypes = new Dictionary<int, IIfcTendonType>();
                foreach (var t in ifcTT)
                {
                    IfcReinforcingTendonTypes.Add(t.EntityLabel, t);
                    ++IfcElementTypesCount;
                }
            }
            #endregion

            #region Tendons
            IEnumerable<IIfcTendon> ifcTs = ifcStore.Instances.OfType<IIfcTendon>();
            if (ifcTs.Any())
            {
                IfcReinforcingTendons = new Dictionary<int, IIfcTendon>();
                foreach (var t in ifcTs)
                {
                    IfcReinforcingTendons.Add(t.EntityLabel, t);
                    ++IfcElementTypesCount;
                }
            }
            #endregion

            #region OpeningElements
            IEnumerable<IIfcOpeningElement> ifcOpen = ifcStore.Instances.OfType<IIfcOpeningElement>();
            if (ifcOpen.Any())
            {
                IfcOpeningElements = new Dictionary<int, IIfcOpeningElement>();
                foreach (var o in ifcOpen)
                {
                    IfcOpeningElements.Add(o.EntityLabel, o);
                }
            }
            #endregion

            #region local placements 
            // Keeps only placements whose relative placement is a 3D axis placement. The query is
            // lazy, so the filter runs again for Any and again for the loop.
            IEnumerable<IIfcLocalPlacement> placements =
                ifcStore.Instances.OfType<IIfcLocalPlacement>()
                .Where<IIfcLocalPlacement>(p => 
                    (p.RelativePlacement as IIfcAxis2Placement3D) != null);

            if (placements.Any<IIfcLocalPlacement>())
            {
                IfcLocalPlacements = new Dictionary<int, IIfcLocalPlacement>();
                foreach (var ifcLocalPlacement in placements)
                {
                    // An attached debugger stops here for a placement that places no object. The
                    // placement is still added below.
                    if (ifcLocalPlacement.PlacesObject == null)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                    IfcLocalPlacements.Add(ifcLocalPlacement.EntityLabel, ifcLocalPlacement);
                }
            }
            #endregion


            #region materials
            IEnumerable<IIfcMaterial> materials = ifcStore.Instances.OfType<IIfcMaterial>();
            if (materials.Any())
            {
                IfcMaterials = new Dictionary<int, IIfcMaterial>();
                foreach (var material in materials)
                {
                    IfcMaterials.Add(material.EntityLabel, material);
                }
            }
            #endregion

            #region RepresentationMaps
            IEnumerable<IIfcRepresentationMap> repMaps = ifcStore.Instances.OfType<IIfcRepresentationMap>();
            if (repMaps.Any())
            {
                IfcRepresentationMaps = new Dictionary<int, IIfcRepresentationMap>();
                foreach (var repMap in repMaps)
                {
                    IfcRepresentationMaps.Add(repMap.EntityLabel, repMap);
                }
            }
            #endregion

            // These output tables are created fresh for each importer, so one import never sees
            // another's results.
            PreMaterials = new Dictionary<int, Material>();
            PreReinforcingBarTypes = new Dictionary<int, REBarType>();
            PreTendonTypes = new Dictionary<int, RETendonType>();
            PreReinforcingCurves = new Dictionary<GmCurve, int>();

            PreBuildingElementTypes3d = new Dictionary<int, BEType>();
            PreBuildingElementTypes2d = new Dictionary<int, BEType>();
            PreBuildingElementGeometries = new Dictionary<GmObject, int>();

            PreProfiles = new Dictionary<int, CcProfile>();
            MappedGeometries = new Dictionary<int, CcGeometryBase>();
        } // ctor
        #endregion Public Constructors


        #region Protected Properties
        /// <summary>
        /// Set once by the constructor and read by derived importers.
        /// </summary>
        protected IfcStore Store { get; set; }
        protected Log Log { get; set; }
        #endregion Protected Properties


        #region Public Methods

        /// <summary>
        /// A derived class converts the collected tables into the preprocessor model and reports
        /// the outcome in the returned result.
        /// </summary>
        public abstract ActionResult Import();
        #endregion Public Methods

        /// <summary>
        /// Calls the overridable hook with true and stops finalization, since there is no finalizer
        /// work left to do.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An empty hook. Subclasses that hold resources release them here when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
