/*
 * Exposes the stored entity collections and the current selection by type tag, so callers can
 * handle any project entity through IProjectEntity without knowing which storage property holds
 * it. FindCollectionAccordingToType maps a CollectionDataTypes value to a whole storage
 * collection. GetSelectedObjects maps an EntityDataTypes value to the matching selection set,
 * narrowed to one subtype where the tag names one. Both return null for a tag they do not handle.
 * A separate pair of methods captures and clears a copy of the "only the highest" geometry
 * selection, which other code reads between those two calls.
 */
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
            // Each case wraps its collection in a deferred LINQ Cast, so nothing is copied or
            // converted here. Items are converted only when the caller enumerates the result, so
            // changes made to the collection before then are seen.
            switch (type)
            {
                case CollectionDataTypes.GmPoint:
                    // Cast converts each element when it is enumerated. An element that cannot be
                    // treated as IProjectEntity throws InvalidCastException at that point, not
                    // when this method returns.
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
                    // This case casts to Plugin rather than IProjectEntity. The result can still
                    // be returned as IEnumerable<IProjectEntity> because IEnumerable<T> is
                    // covariant. That only compiles while Plugin is a reference type implementing
                    // IProjectEntity.
                    return Plugins.Cast<Plugin>();
            }
            // Reached for any CollectionDataTypes value without a case above. Callers must check
            // for null before enumerating, because the method does not return an empty sequence
            // here.
            return null;
        }

        /// <summary>
        /// Returns the current selection for an entity type tag. A family's base tag, such as
        /// GmCurve or Material, returns that family's selection property as is. A subtype tag
        /// filters the family's selection with OfType. FEMeshParams is the one case that merges
        /// several selections into a new list.
        /// </summary>
        public IEnumerable<IProjectEntity> GetSelectedObjects(EntityDataTypes type)
        {
            // Tags are grouped by the selection they read from: geometry, profiles, mesh
            // parameters, element types, materials, then analysis-model objects, which each have
            // their own selection property.
            switch (type)
            {
                //główne typy
                case EntityDataTypes.GmObject: return SelectedGmObjects;
                // Geometria - punkty
                case EntityDataTypes.GmPoint: return SelectedGmPoints;
                // Geometria - krzywe
                case EntityDataTypes.GmCurve: return SelectedGmCurves;
                // OfType is lazy, and it keeps only elements of the given runtime type or a type
                // derived from it. Null entries are dropped. For example, if SelectedGmCurves
                // holds one GmLineCurve and one GmCircleCurve, this case yields only the circle
                // and GmLineCurve yields only the line. The filter runs each time the result is
                // enumerated, so it reflects the selection at that moment.
                case EntityDataTypes.GmCircleCurve: return SelectedGmCurves.OfType<GmCircleCurve>();
                case EntityDataTypes.GmEllipseCurve: return SelectedGmCurves.OfType<GmEllipseCurve>();
                case EntityDataTypes.GmLineCurve: return SelectedGmCurves.OfType<GmLineCurve>();
                case EntityDataTypes.GmNurbsCurve: return SelectedGmCurves.OfType<GmNurbsCurve>();
                //Geometria - powierzchnie
                case EntityDataTypes.GmSurface: return SelectedGmSurfaces;
                // The surface subtypes are filtered from the single SelectedGmSurfaces set; there
                // is no separate selection per surface kind.
                case EntityDataTypes.GmPlanarSurface: return SelectedGmSurfaces.OfType<GmPlanarSurface>();
                case EntityDataTypes.GmPolygonalSurface: return SelectedGmSurfaces.OfType<GmPolygonalSurface>();
                case EntityDataTypes.GmTrimSurface: return SelectedGmSurfaces.OfType<GmTrimSurface>();
                case EntityDataTypes.GmRuledSurface: return SelectedGmSurfaces.OfType<GmRuledSurface>();
                // Geometria - bryły
                case EntityDataTypes.GmSolid: return SelectedGmSolids;
                // All solid kinds share SelectedGmSolids. An element counts for a tag if its
                // runtime type is or derives from the named class, so one solid can appear under
                // more than one tag if these classes inherit from each other.
                case EntityDataTypes.GmFacetedBrepSolid: return SelectedGmSolids.OfType<GmFacetedBrepSolid>();
                case EntityDataTypes.GmRuledSolid: return SelectedGmSolids.OfType<GmRuledSolid>();
                case EntityDataTypes.GmGeneralBrepSolid: return SelectedGmSolids.OfType<GmGeneralBrepSolid>();
                case EntityDataTypes.GmExtrudedSolid: return SelectedGmSolids.OfType<GmExtrudedSolid>();
                case EntityDataTypes.GmRevolvedSolid: return SelectedGmSolids.OfType<GmRevolvedSolid>();
                case EntityDataTypes.GmMacroElementSolid: return SelectedGmSolids.OfType<GmMacroElementSolid>();
                //Geometria - interfejsy 2D
                case EntityDataTypes.GmInterface2d: return SelectedGmInterfaces2d;
                //Geometria - interfejsy 3D
                case EntityDataTypes.GmInterface3d: return SelectedGmInterfaces3d;
                //Profile
                case EntityDataTypes.Profile: return SelectedProfiles;
                // Profile subtypes are filtered from SelectedProfiles in the same lazy way; any
                // other profile class is reachable only through the Profile tag.
                case EntityDataTypes.CircleProfile: return SelectedProfiles.OfType<CircleProfile>();
                case EntityDataTypes.RectangleProfile: return SelectedProfiles.OfType<RectangleProfile>();
                case EntityDataTypes.RectangleHollowProfile: return SelectedProfiles.OfType<RectangleHollowProfile>();
                //Parametry siatki elementów skończonych
                case EntityDataTypes.FEMeshParams:
                    // Unlike the other cases, this builds a new list when the method is called, so
                    // later changes to the four selections are not seen by the returned object.
                    // Each source is enumerated once here.
                    List<FEMeshParams> selectedFeMeshParams = new List<FEMeshParams>();
                    selectedFeMeshParams.AddRange(SelectedFEMeshSizeParams);
                    selectedFeMeshParams.AddRange(SelectedFEMeshTypeParams);
                    selectedFeMeshParams.AddRange(SelectedFEMeshAdvancedParams);
                    selectedFeMeshParams.AddRange(SelectedFEMeshExtrusionParams);
                    // The list keeps source order: size, then type, then advanced, then extrusion
                    // parameters. Nothing is deduplicated. For example, 2 selected size entries
                    // and 1 extrusion entry give a 3-item list with the extrusion entry last.
                    return selectedFeMeshParams;
                //FEMeshSize
                case EntityDataTypes.FEMeshSizeParams: return SelectedFEMeshSizeParams;
                // The mesh-size subtypes (point, curve, surface, solid) are lazy filters over
                // SelectedFEMeshSizeParams, not over the merged list above.
                case EntityDataTypes.FEMeshSizePointParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizePointParams>();
                case EntityDataTypes.FEMeshSizeCurveParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizeCurveParams>();
                case EntityDataTypes.FEMeshSizeSurfaceParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizeSurfaceParams>();
                case EntityDataTypes.FEMeshSizeSolidParams: return SelectedFEMeshSizeParams.OfType<FEMeshSizeSolidParams>();
                //FEMeshType
                case EntityDataTypes.FEMeshTypeParams: return SelectedFEMeshTypeParams;
                // Only surface and solid subtypes are mapped for mesh-type parameters. Any other
                // EntityDataTypes value falls through to the null return at the end.
                case EntityDataTypes.FEMeshTypeSurfaceParams: return SelectedFEMeshTypeParams.OfType<FEMeshTypeSurfaceParams>();
                case EntityDataTypes.FEMeshTypeSolidParams: return SelectedFEMeshTypeParams.OfType<FEMeshTypeSolidParams>();
                //FEMeshAdvanced
                case EntityDataTypes.FEMeshAdvancedParams: return SelectedFEMeshAdvancedParams;
                // Advanced mesh parameters have the same four point, curve, surface and solid
                // filters as the size parameters.
                case EntityDataTypes.FEMeshAdvancedPointParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedPointParams>();
                case EntityDataTypes.FEMeshAdvancedCurveParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedCurveParams>();
                case EntityDataTypes.FEMeshAdvancedSurfaceParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedSurfaceParams>();
                case EntityDataTypes.FEMeshAdvancedSolidParams: return SelectedFEMeshAdvancedParams.OfType<FEMeshAdvancedSolidParams>();
                //FEMeshExtrusion
                case EntityDataTypes.FEMeshExtrusionParams: return SelectedFEMeshExtrusionParams;
                // Extrusion parameters map only a solid subtype.
                case EntityDataTypes.FEMeshExtrusionSolidParams: return SelectedFEMeshExtrusionParams.OfType<FEMeshExtrusionSolidParams>();
                //Typy obiektów via element modeler
                case EntityDataTypes.ElementType: return SelectedElementTypes;
                //BE
                case EntityDataTypes.BEType: return SelectedElementTypes.OfType<BEType>();
                // Every building-element tag, including the BEType base above, is a filter over
                // SelectedElementTypes. Element types have one shared selection, so BEType returns
                // every selected element type whose runtime type is or derives from BEType.
                case EntityDataTypes.BEBeamType: return SelectedElementTypes.OfType<BEBeamType>();
                case EntityDataTypes.BEChimneyType: return SelectedElementTypes.OfType<BEChimneyType>();
                case EntityDataTypes.BEColumnType: return SelectedElementTypes.OfType<BEColumnType>();
                case EntityDataTypes.BECoveringType: return SelectedElementTypes.OfType<BECoveringType>();
                case EntityDataTypes.BECurtainWallType: return SelectedElementTypes.OfType<BECurtainWallType>();
                case EntityDataTypes.BEFootingType: return SelectedElementTypes.OfType<BEFootingType>();
                case EntityDataTypes.BEMemberType: return SelectedElementTypes.OfType<BEMemberType>();
                case EntityDataTypes.BEPileType: return SelectedElementTypes.OfType<BEPileType>();
                case EntityDataTypes.BEPlateType: return SelectedElementTypes.OfType<BEPlateType>();
                case EntityDataTypes.BEProxyType: return SelectedElementTypes.OfType<BEProxyType>();
                case EntityDataTypes.BERailingType: return SelectedElementTypes.OfType<BERailingType>();
                case EntityDataTypes.BERampFlightType: return SelectedElementTypes.OfType<BERampFlightType>();
                case EntityDataTypes.BESlabType: return SelectedElementTypes.OfType<BESlabType>();
                case EntityDataTypes.BEStairFlightType: return SelectedElementTypes.OfType<BEStairFlightType>();
                case EntityDataTypes.BEWallType: return SelectedElementTypes.OfType<BEWallType>();
                //Spring
                case EntityDataTypes.SpringType: return SelectedElementTypes.OfType<SpringType>();
                // Like BEType, SpringType has no selection of its own and is resolved by OfType
                // over SelectedElementTypes. The point, curve and surface tags narrow the same set
                // further.
                case EntityDataTypes.SpringPointType: return SelectedElementTypes.OfType<SpringPointType>();
                case EntityDataTypes.SpringCurveType: return SelectedElementTypes.OfType<SpringCurveType>();
                case EntityDataTypes.SpringSurfaceType: return SelectedElementTypes.OfType<SpringSurfaceType>();
                //Interfaces
                case EntityDataTypes.InterfaceType: return SelectedElementTypes.OfType<InterfaceType>();
                // The Interface2DType and Interface3DType filters read SelectedElementTypes. They
                // are separate from the GmInterface2d and GmInterface3d cases, which return
                // geometry selections.
                case EntityDataTypes.Interface2DType: return SelectedElementTypes.OfType<Interface2DType>();
                case EntityDataTypes.Interface3DType: return SelectedElementTypes.OfType<Interface3DType>();
                //RE
                case EntityDataTypes.REType: return SelectedElementTypes.OfType<REType>();
                // The reinforcement tags, from REType down to the membrane types, are all lazy
                // filters over SelectedElementTypes; nothing is cached between calls.
                case EntityDataTypes.REBarType: return SelectedElementTypes.OfType<REBarType>();
                case EntityDataTypes.REMeshType: return SelectedElementTypes.OfType<REMeshType>();
                case EntityDataTypes.RETendonType: return SelectedElementTypes.OfType<RETendonType>();
                case EntityDataTypes.RECircumferentialBarType: return SelectedElementTypes.OfType<RECircumferentialBarType>();
                case EntityDataTypes.RECircumferentialMembraneType: return SelectedElementTypes.OfType<RECircumferentialMembraneType>();
                case EntityDataTypes.RERadialMembraneType: return SelectedElementTypes.OfType<RERadialMembraneType>();
                //Materiały
                case EntityDataTypes.Material: return SelectedMaterials;
                // Material subtypes are filtered from SelectedMaterials. An element of a class not
                // listed here is returned only through the Material tag.
                case EntityDataTypes.ConcreteMaterial: return SelectedMaterials.OfType<ConcreteMaterial>();
                case EntityDataTypes.CreepMaterial: return SelectedMaterials.OfType<CreepMaterial>();
                case EntityDataTypes.ElasticMaterial: return SelectedMaterials.OfType<ElasticMaterial>();
                case EntityDataTypes.InterfaceMaterial: return SelectedMaterials.OfType<InterfaceMaterial>();
                case EntityDataTypes.ReinforcementMaterial: return SelectedMaterials.OfType<ReinforcementMaterial>();
                case EntityDataTypes.SoilRockMaterial: return SelectedMaterials.OfType<SoilRockMaterial>();
                case EntityDataTypes.SpringMaterial: return SelectedMaterials.OfType<SpringMaterial>();
                case EntityDataTypes.SteelMaterial: return SelectedMaterials.OfType<SteelMaterial>();
                case EntityDataTypes.TransportMaterial: return SelectedMaterials.OfType<TransportMaterial>();
                //Analysis Model
                case EntityDataTypes.AmObject: return SelectedAmObjects;
                // Analysis-model tags each return their own selection property directly, without
                // OfType. AmObject returns SelectedAmObjects rather than combining these
                // individual sets.
                case EntityDataTypes.AmCondition: return SelectedAmConditions;
                case EntityDataTypes.AmFunction: return SelectedAmFunctions;
                case EntityDataTypes.AmLoadCase: return SelectedAmLoadCases;
                case EntityDataTypes.AmMonitor: return SelectedAmMonitors;
                case EntityDataTypes.AmParameters: return SelectedAmParameters;
                case EntityDataTypes.AmTask: return SelectedAmTasks;
                case EntityDataTypes.AmSelection: return SelectedAmSelections;
                case EntityDataTypes.AmConstructionProcess: return SelectedAmConstructionProcesses;
                case EntityDataTypes.GlobalParameter: return SelectedGlobalParameters;
                case EntityDataTypes.Layer: return SelectedLayers;
                case EntityDataTypes.Plugin: return SelectedPlugins;
            }
            // Reached for any EntityDataTypes value without a case above. The result is null
            // rather than an empty sequence, so callers must check for it before enumerating.
            return null;
        }

        /// <summary>
        /// Zachowuje wybrane obiekty geometrii w celu obsługi trybu wyboru "wyłącz potomne".
        /// </summary>
        public void SaveSelectedOnlyTheHighestGeometry()
        {
            // Stores whatever SelectedOnlyTheHighestGmObjects returns at this moment in the field.
            // Calling this again overwrites the earlier value, and the value stays until
            // ReleaseSavedSelectedOnlyTheHighestGeometry clears it.
            _savedSelectedOnlyTheHighestGmObjects = SelectedOnlyTheHighestGmObjects;
        }

        /// <summary>
        /// Usuwa zapamiętany zestaw obiektów geometrii używany do obsługi trybu wyboru "wyłącz potomne".
        /// </summary>
        public void ReleaseSavedSelectedOnlyTheHighestGeometry()
        {
            // Setting the field to null ends the "exclude children" selection state. Code that
            // reads the field after this call gets null until SaveSelectedOnlyTheHighestGeometry
            // runs again.
            _savedSelectedOnlyTheHighestGmObjects = null;
        }
    }
}
