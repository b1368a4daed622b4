using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using CALMENO.GeometryLibrary;
using System.Windows;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    /// <summary>
    /// Klasa odpowiedzialna za przechowywanie danych, uruchamianie akcji na danych w tych przechowywalniach (edycja, aktualizacja), aktualizacja danych PreAtenaStudio w bazie GiD (np. dodatkowe pliki wynikowe wygenerowane przez Atalantę).
    /// </summary>
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// Znajduje kolekcje stanowiącą wartość pola o zwracanym typie.
        /// </summary>
        /// <param name="type">Typ wartości pola.</param>
        /// <returns>Kolekcja obiektów zawierająca szukane pole.</returns>
        public IEnumerable<IProjectEntity> FindCollectionAccordingToType(CollectionDataTypes type)
        {
            // Each branch returns the stored collection viewed as IProjectEntity. Cast is lazy, so
            // the sequence follows later changes to the collection and throws only when
            // enumerated, if an item is not an IProjectEntity.
            switch (type)
            {
                case CollectionDataTypes.GmPoint:
                    return GmPoints.Cast<IProjectEntity>();
                case CollectionDataTypes.GmCurve:
                    return GmCurves.Cast<IProjectEntity>();
                case CollectionDataTypes.GmSurface:
                    return GmSurfaces.Cast<IProjectEntity>();
                case CollectionDataTypes.GmSolid:
                    return GmSolids.Cast<IProjectEntity>();
                case CollectionDataTypes.GmInterface2d:
                    return GmInterfaces2d.Cast<IProjectEntity>();
                case CollectionDataTypes.GmInterface3d:
                    return GmInterfaces3d.Cast<IProjectEntity>();
                case CollectionDataTypes.GmGroup:
                    return GmGroups.Cast<IProjectEntity>();
                case CollectionDataTypes.Profile:
                    return Profiles.Cast<IProjectEntity>();
                case CollectionDataTypes.FEMeshSizeParams:
                    return FEMeshSizeParams.Cast<IProjectEntity>();
                case CollectionDataTypes.FEMeshTypeParams:
                    return FEMeshTypeParams.Cast<IProjectEntity>();
                case CollectionDataTypes.FEMeshAdvancedParams:
                    return FEMeshAdvancedParams.Cast<IProjectEntity>();
                case CollectionDataTypes.FEMeshExtrusionParams:
                    return FEMeshExtrusionParams.Cast<IProjectEntity>();
                case CollectionDataTypes.ElementType:
                    return ElementTypes.Cast<IProjectEntity>();
                case CollectionDataTypes.Material:
                    return Materials.Cast<IProjectEntity>();
                case CollectionDataTypes.AmCondition:
                    return AmConditions.Cast<IProjectEntity>();
                case CollectionDataTypes.AmLoadCase:
                    return AmLoadCases.Cast<IProjectEntity>();
                case CollectionDataTypes.AmMonitor:
                    return AmMonitors.Cast<IProjectEntity>();
                case CollectionDataTypes.AmParameters:
                    return AmParameters.Cast<IProjectEntity>();
                case CollectionDataTypes.AmTask:
                    return AmTasks.Cast<IProjectEntity>();
                case CollectionDataTypes.AmFunction:
                    return AmFunctions.Cast<IProjectEntity>();
                case CollectionDataTypes.AmConstructionProcess:
                    return AmConstructionProcesses.Cast<IProjectEntity>();
                case CollectionDataTypes.AmSelection:
                    return AmSelections.Cast<IProjectEntity>();
                case CollectionDataTypes.GlobalParameter:
                    return GlobalParameters.Cast<IProjectEntity>();
                case CollectionDataTypes.Layer:
                    return Layers.Cast<IProjectEntity>();
                case CollectionDataTypes.Plugin:
                    // Plugin items are cast to Plugin rather than IProjectEntity. This compiles
                    // only because IEnumerable<T> is covariant and Plugin is an IProjectEntity.
                    return Plugins.Cast<Plugin>();
            }
            // A category with no case here falls through to null rather than an empty sequence, so
            // callers must check for null. A new CollectionDataTypes value needs its own case to
            // be reachable.
            return null;
        }

        /// <summary>
        /// Returns the current selection narrowed to one entity kind, or null for a kind with no
        /// case below. Base kinds return the selection collection itself, while subtype kinds
        /// return a lazy OfType filter over it.
        /// </summary>
        public IEnumerable<IProjectEntity> GetSelectedObjects(EntityDataTypes type)
        {
            switch (type)
            {
                //główne typy
                case EntityDataTypes.SelectedGmObjects: return SelectedGmObjects;
                // Geometria - punkty
                case EntityDataTypes.SelectedGmPoints: return SelectedGmPoints;
                // Geometria - krzywe
                case EntityDataTypes.SelectedGmCurves: return SelectedGmCurves;
                // OfType is deferred. It is evaluated on each enumeration against the selection as
                // it is at that moment, and it silently drops null items and items of other
                // classes. Instances of classes derived from the requested one also pass the
                // filter.
                case EntityDataTypes.SelectedGmCircleCurves: return SelectedGmCurves.OfType<GmCircleCurve>();
                case EntityDataTypes.SelectedGmEllipseCurves: return SelectedGmCurves.OfType<GmEllipseCurve>();
                case EntityDataTypes.SelectedGmLineCurves: return SelectedGmCurves.OfType<GmLineCurve>();
                case EntityDataTypes.SelectedGmNurbsCurves: return SelectedGmCurves.OfType<GmNurbsCurve>();
                //Geometria - powierzchnie
                case EntityDataTypes.SelectedGmSurfaces: return SelectedGmSurfaces;
                case EntityDataTypes.SelectedGmPlanarSurfaces: return SelectedGmSurfaces;
                case EntityDataTypes.SelectedGmPolygonalSurfaces: return SelectedGmSurfaces.OfType<GmPolygonalSurface>();
                case EntityDataTypes.SelectedGmTrimmedSurfaces: return SelectedGmSurfaces;
                case EntityDataTypes.SelectedGmRuledSurfaces: return SelectedGmSurfaces.OfType<GmRuledSurface>();
                // Geometria - bryły
                case EntityDataTypes.SelectedGmSolids: return SelectedGmSolids;
                // Solid subtypes are matched by runtime class. A solid whose class is none of
                // these is reachable only through SelectedGmSolids.
                case EntityDataTypes.SelectedGmFacetedBrepSolids: return SelectedGmSolids.OfType<GmFacetedBrepSolid>();
                case EntityDataTypes.SelectedGmRuledSolids: return SelectedGmSolids.OfType<GmRuledSolid>();
                case EntityDataTypes.SelectedGmGeneralBrepSolids: return SelectedGmSolids.OfType<GmGeneralBrepSolid>();
                case EntityDataTypes.SelectedGmExtrudedSolids: return SelectedGmSolids.OfType<GmExtrudedSolid>();
                case EntityDataTypes.SelectedGmRevolvedSolids: return SelectedGmSolids.OfType<GmRevolvedSolid>();
                case EntityDataTypes.SelectedGmMacroElementSolids: return SelectedGmSolids.OfType<GmMacroElementSolid>();
                //Geometria - interfejsy 2D
                case EntityDataTypes.SelectedGmInterfaces2d: return SelectedGmInterfaces2d;
                //Geometria - interfejsy 3D
                case EntityDataTypes.SelectedGmInterfaces3d: return SelectedGmInterfaces3d;
                //Profile
                case EntityDataTypes.SelectedProfiles: return SelectedProfiles;
                // Profile sub-kinds filter the profile selection by class in the same way as the
                // geometry kinds.
                case EntityDataTypes.SelectedCircleProfiles: return SelectedProfiles.OfType<CircleProfile>();
                case EntityDataTypes.SelectedRectangleProfiles: return SelectedProfiles.OfType<RectangleProfile>();
                case EntityDataTypes.SelectedRectangleHollowProfiles: return SelectedProfiles.OfType<RectangleHollowProfile>();
                //Parametry siatki elementów skończonych
                case EntityDataTypes.SelectedFEMeshParams:
                    // A new list is built on every call, so this result is a snapshot. Unlike the
                    // lazy branches, it does not follow later selection changes, and adding to it
                    // does not touch any selection. The order is size, type, advanced, then
                    // extrusion parameters. If all four selections are empty, an empty list is
                    // returned, not null.
                    List<FEMeshParams> selectedFeMeshParams = new List<FEMeshParams>();
                    selectedFeMeshParams.AddRange(SelectedFEMeshSizeParams);
                    selectedFeMeshParams.AddRange(SelectedFEMeshTypeParams);
                    selectedFeMeshParams.AddRange(SelectedFEMeshAdvancedParams);
                    selectedFeMeshParams.AddRange(SelectedFEMeshExtrusionParams);
                    // List<FEMeshParams> can be returned as IEnumerable<IProjectEntity> only
                    // through interface covariance, which requires FEMeshParams to be a reference
                    // type implementing IProjectEntity.
                    return selectedFeMeshParams;
                //FEMeshSize
                case EntityDataTypes.SelectedFEMeshSizeParams: return SelectedFEMeshSizeParams;
                // Each sub-kind filters only the size-parameter selection, so parameters from the
                // other mesh groups never appear here even if their class matches.
                case EntityDataTypes.SelectedFEMeshSizePointParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizePointParams>();
                case EntityDataTypes.SelectedFEMeshSizeCurveParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizeCurveParams>();
                case EntityDataTypes.SelectedFEMeshSizeSurfaceParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizeSurfaceParams>();
                case EntityDataTypes.SelectedFEMeshSizeSolidParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizeSolidParams>();
                //FEMeshType
                case EntityDataTypes.SelectedFEMeshTypeParams: return SelectedFEMeshTypeParams;
                // Only the surface and solid variants are filtered for mesh type parameters.
                case EntityDataTypes.SelectedFEMeshTypeSurfaceParams: return SelectedFEMeshTypeParams.OfType<FEMeshTypeSurfaceParams>();
                case EntityDataTypes.SelectedFEMeshTypeSolidParams: return SelectedFEMeshTypeParams.OfType<FEMeshTypeSolidParams>();
                //FEMeshAdvanced
                case EntityDataTypes.SelectedFEMeshAdvancedParams: return SelectedFEMeshAdvancedParams;
                case EntityDataTypes.SelectedFEMeshAdvancedPointParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedPointParams>();
                case EntityDataTypes.SelectedFEMeshAdvancedCurveParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedCurveParams>();
                case EntityDataTypes.SelectedFEMeshAdvancedSurfaceParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedSurfaceParams>();
                case EntityDataTypes.SelectedFEMeshAdvancedSolidParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedSolidParams>();
                //FEMeshExtrusion
                case EntityDataTypes.SelectedFEMeshExtrusionParams: return SelectedFEMeshExtrusionParams;
                // The extrusion selection is filtered only to its solid variant.
                case EntityDataTypes.SelectedFEMeshExtrusionSolidParams: return SelectedFEMeshExtrusionParams.OfType<FEMeshExtrusionSolidParams>();
                //Typy obiektów via element modeler
                case EntityDataTypes.SelectedElementTypes: return SelectedElementTypes;
                //BE
                case EntityDataTypes.SelectedBETypes: return SelectedElementTypes.OfType<BEType>();
                // Every element-type kind below, including springs, interfaces and reinforcement,
                // filters the same SelectedElementTypes collection. One selected item can
                // therefore appear under several kinds when its class derives from several
                // requested types.
                case EntityDataTypes.SelectedBEBeamTypes: return SelectedElementTypes.OfType<BEBeamType>();
                case EntityDataTypes.SelectedBEChimneyTypes: return SelectedElementTypes.OfType<BEChimneyType>();
                case EntityDataTypes.SelectedBEColumnTypes: return SelectedElementTypes.OfType<BEColumnType>();
                case EntityDataTypes.SelectedBECoveringTypes: return SelectedElementTypes.OfType<BECoveringType>();
                case EntityDataTypes.SelectedBECurtainWallTypes: return SelectedElementTypes.OfType<BECurtainWallType>();
                case EntityDataTypes.SelectedBEFootingTypes: return SelectedElementTypes.OfType<BEFootingType>();
                case EntityDataTypes.SelectedBEMemberTypes: return SelectedElementTypes.OfType<BEMemberType>();
                case EntityDataTypes.SelectedBEPileTypes: return SelectedElementTypes.OfType<BEPileType>();
                case EntityDataTypes.SelectedBEPlateTypes: return SelectedElementTypes.OfType<BEPlateType>();
                case EntityDataTypes.SelectedBEProxyTypes: return SelectedElementTypes.OfType<BEProxyType>();
                case EntityDataTypes.SelectedBERailingTypes: return SelectedElementTypes.OfType<BERailingType>();
                case EntityDataTypes.SelectedBERampFlightTypes: return SelectedElementTypes.OfType<BERampFlightType>();
                case EntityDataTypes.SelectedBESlabTypes: return SelectedElementTypes.OfType<BESlabType>();
                case EntityDataTypes.SelectedBEStairFlightTypes: return SelectedElementTypes.OfType<BEStairFlightType>();
                case EntityDataTypes.SelectedBEWallTypes: return SelectedElementTypes.OfType<BEWallType>();
                //Spring
                case EntityDataTypes.SpringTypes: return SelectedElementTypes.OfType<SpringType>();
                // The spring, interface and reinforcement kinds have no "Selected" prefix, but
                // they still return filtered selections, not whole project collections.
                case EntityDataTypes.PointSpringTypes: return SelectedElementTypes.OfType<SpringPointType>();
                case EntityDataTypes.CurveSpringTypes: return SelectedElementTypes.OfType<SpringCurveType>();
                case EntityDataTypes.SurfaceSpringTypes: return SelectedElementTypes.OfType<SpringSurfaceType>();
                //Interfaces
                case EntityDataTypes.InterfaceTypes: return SelectedElementTypes.OfType<InterfaceType>();
                case EntityDataTypes.Interface2DTypes: return SelectedElementTypes.OfType<Interface2DType>();
                case EntityDataTypes.Interface3DTypes: return SelectedElementTypes.OfType<Interface3DType>();
                //RE
                case EntityDataTypes.RETypes: return SelectedElementTypes.OfType<REType>();
                case EntityDataTypes.REBarTypes: return SelectedElementTypes.OfType<REBarType>();
                case EntityDataTypes.REMeshTypes: return SelectedElementTypes.OfType<REMeshType>();
                case EntityDataTypes.RETendonTypes: return SelectedElementTypes.OfType<RETendonType>();
                case EntityDataTypes.RECircumferentialBarTypes: return SelectedElementTypes.OfType<RECircumferentialBarType>();
                case EntityDataTypes.RECircumferentialMembraneTypes: return SelectedElementTypes.OfType<RECircumferentialMembraneType>();
                case EntityDataTypes.RERadialMembraneTypes: return SelectedElementTypes.OfType<RERadialMembraneType>();
                //Materiały
                case EntityDataTypes.SelectedMaterials: return SelectedMaterials;
                // Material kinds filter SelectedMaterials by class. A material appears here only
                // if its runtime type is, or derives from, the requested class.
                case EntityDataTypes.ConcreteMaterials: return SelectedMaterials.OfType<ConcreteMaterial>();
                case EntityDataTypes.CreepMaterials: return SelectedMaterials.OfType<CreepMaterial>();
                case EntityDataTypes.ElasticMaterials: return SelectedMaterials.OfType<ElasticMaterial>();
                case EntityDataTypes.InterfaceMaterials: return SelectedMaterials.OfType<InterfaceMaterial>();
                case EntityDataTypes.ReinforcementMaterials: return SelectedMaterials.OfType<ReinforcementMaterial>();
                case EntityDataTypes.SoilRockMaterials: return SelectedMaterials.OfType<SoilRockMaterial>();
                case EntityDataTypes.SpringMaterials: return SelectedMaterials.OfType<SpringMaterial>();
                case EntityDataTypes.SteelMaterials: return SelectedMaterials.OfType<SteelMaterial>();
                case EntityDataTypes.TransportMaterials: return SelectedMaterials.OfType<TransportMaterial>();
                //Analysis Model
                case EntityDataTypes.SelectedAmObjects: return SelectedAmObjects;
                // The analysis-model kinds return their selection collections unfiltered. No
                // sub-kinds exist for them here.
                case EntityDataTypes.SelectedAmConditions: return SelectedAmConditions;
                case EntityDataTypes.SelectedAmFunctions: return SelectedAmFunctions;
                case EntityDataTypes.SelectedAmLoadCases: return SelectedAmLoadCases;
                case EntityDataTypes.SelectedAmMonitors: return SelectedAmMonitors;
                case EntityDataTypes.SelectedAmParameters: return SelectedAmParameters;
                case EntityDataTypes.SelectedAmTasks: return SelectedAmTasks;
                case EntityDataTypes.SelectedAmSelections: return SelectedAmSelections;
                case EntityDataTypes.SelectedAmConstructionProcesses: return SelectedAmConstructionProcesses;
                case EntityDataTypes.SelectedGlobalParameters: return SelectedGlobalParameters;
                case EntityDataTypes.SelectedLayers: return SelectedLayers;
                case EntityDataTypes.SelectedPlugins: return SelectedPlugins;
            }
            // A kind with no case here gives null, not an empty sequence, so callers must check
            // for null before enumerating.
            return null;
        }

        /// <summary>
        /// Zachowuje wybrane obiekty geometrii w celu obsługi trybu wyboru "wyłącz potomne".
        /// </summary>
        public void SaveSelectedOnlyTheHighestGeometry()
        {
            // This keeps whatever SelectedOnlyTheHighestGmObjects returns at the moment of the
            // call, for use by the "skip child objects" selection mode. It must be called before
            // the selection changes, or the wrong top-level set is remembered.
            _savedSelectedOnlyTheHighestGmObjects = SelectedOnlyTheHighestGmObjects;
        }

        /// <summary>
        /// Usuwa zapamiętany zestaw obiektów geometrii używany do obsługi trybu wyboru "wyłącz potomne".
        /// </summary>
        public void ReleaseSavedSelectedOnlyTheHighestGeometry()
        {
            // Clearing to null marks that no top-level set is remembered, so code reading the
            // field must treat null as "nothing saved".
            _savedSelectedOnlyTheHighestGmObjects = null;
        }
    }
}
