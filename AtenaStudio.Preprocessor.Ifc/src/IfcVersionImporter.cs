/*
 * Base for IFC importers. The constructor queries the xBIM store once and indexes its single site,
 * buildings, local placements, building elements and reinforcing bars by entity label. It also
 * creates empty int-keyed dictionaries for layers, geometry, materials, element types, profiles
 * and mapped geometries, which derived code can fill. Subclasses implement Import and can override
 * Dispose(bool) for cleanup; the public Dispose calls it and then suppresses finalization.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Logging;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public abstract class IfcVersionImporter : IDisposable
    {
        public IfcVersionImporter(IfcStore ifcStore, Log log)
        {
            Store = ifcStore;
            Log = log;

            var sites = ifcStore.Instances.OfType<IIfcSite>();
            // IfcSite is set only when exactly one site exists. With no site or several sites it
            // stays null.
            if (sites.Count() == 1)
            {
                this.IfcSite = sites.First();
            }

            var buildings = ifcStore.Instances.OfType<IIfcBuilding>();
            // Each of these IFC indexes is created only if at least one instance of its type
            // exists. Otherwise it stays null, so callers must check for null, not just for an
            // empty dictionary.
            if (buildings.Any())
            {
                IfcBuildings = new Dictionary<int, IIfcBuilding>();
                foreach (var building in buildings)
                {
                    IfcBuildings.Add(building.EntityLabel, building);
                }
            }

            var localPlacements = ifcStore.Instances.OfType<IIfcLocalPlacement>();
            if (localPlacements.Any())
            {
                IfcLocalPlacements = new Dictionary<int, IIfcLocalPlacement>();
                foreach (var localPlacement in localPlacements)
                {
                    IfcLocalPlacements.Add(localPlacement.EntityLabel, localPlacement);
                }
            }

            var buildingElements = ifcStore.Instances.OfType<IIfcBuildingElement>();
            if (buildingElements.Any())
            {
                IfcBuildingElements = new Dictionary<int, IIfcBuildingElement>();
                foreach (var buildingElement in buildingElements)
                {
                    IfcBuildingElements.Add(buildingElement.EntityLabel, buildingElement);
                }
            }

            var reinforcingElements = ifcStore.Instances.OfType<IIfcReinforcingElement>();
            // The dictionary is created when any reinforcing element exists, but only reinforcing
            // bars are added. A model whose reinforcing elements are all non-bar types ends up
            // with an empty, non-null dictionary.
            if (reinforcingElements.Any())
            {
                IfcReinforcingElements = new Dictionary<int, IIfcReinforcingElement>();
                foreach (var reinforcingElement in reinforcingElements)
                {
                    if (reinforcingElement is IIfcReinforcingBar ifcReinforcingBar)
                    {
                        IfcReinforcingElements.Add(ifcReinforcingBar.EntityLabel, reinforcingElement);
                    }
                }
            }

            // Unlike the IFC indexes above, these dictionaries are always created, starting empty.
            Layers = new Dictionary<int, Layer>();
            Points = new Dictionary<int, GmPoint>();
            Curves = new Dictionary<int, GmCurve>();
            Surfaces = new Dictionary<int, GmSurface>();
            Solids = new Dictionary<int, GmSolid>();

            Materials = new Dictionary<int, Material>();

            ElementTypes = new Dictionary<int, ElementType>();

            Profiles = new Dictionary<int, CcProfile>();

            MappedGeometries = new Dictionary<int, CcGeometryBase>();
        }

        public abstract ActionResult Import();

        protected IfcStore Store { get; set; }

        protected Log Log { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays 0 until a caller or subclass assigns it.
        /// </summary>
        public double AngleFactor { get; set; }

        /// <summary>
        /// Same as AngleFactor: it is 0 until assigned.
        /// </summary>
        public double LengthFactor { get; set; }

        #region Generic Ifc objects

        internal IIfcSite IfcSite;

        internal Dictionary<int, IIfcBuilding> IfcBuildings;

        internal Dictionary<int, IIfcLocalPlacement> IfcLocalPlacements;

        internal Dictionary<int, IIfcBuildingElement> IfcBuildingElements;

        internal Dictionary<int, IIfcReinforcingElement> IfcReinforcingElements;

        #endregion

        #region Generic objects

        internal Dictionary<int, Layer> Layers;

        internal Dictionary<int, GmPoint> Points;
        internal Dictionary<int, GmCurve> Curves;
        internal Dictionary<int, GmSurface> Surfaces;
        internal Dictionary<int, GmSolid> Solids;

        internal Dictionary<int, Material> Materials;

        internal Dictionary<int, ElementType> ElementTypes;

        #endregion 

        /// <summary>
        /// The constructor creates neither ProfilesPoints nor ProfilesCurves, so both stay null
        /// until assigned, unlike Profiles and MappedGeometries.
        /// </summary>
        internal Dictionary<int, CcPoint> ProfilesPoints;
        internal Dictionary<int, CcSimpleCurve> ProfilesCurves;
        internal Dictionary<int, CcProfile> Profiles;
        internal Dictionary<int, CcGeometryBase> MappedGeometries;


        #region Dispose
        // Implement IDisposable.
        public virtual void Dispose()
        {
            // disposing is true here because the call comes from code rather than a finalizer.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty in the base class. Subclasses override it to release their resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

    }
}
