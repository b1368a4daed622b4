/*
 * Saves geometry objects of the open document together with the analytic-model and mesh objects
 * attached to them, maps entity kinds to storage collections, and finds stored geometry by id.
 * SaveGmObject starts from a geometry object already in hand. SaveCcGeometryObjects starts from
 * geometry-library objects: it first locates the matching stored object by Id, then saves the same
 * attached data plus the element type and its materials. Every Save call inside one method
 * receives the same command stamp, and in both methods a condition's load case is saved before the
 * condition. The two TryFindGmEntity overloads pick a collection from the object kind and return
 * false with a null result for kinds they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using System.Windows;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    /// <summary>
    /// Текущие данные документа открытого проекта.
    /// </summary>
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// Сохраняет объект геометрии в текущие данные документа вместе с его мониторингами,
        /// АСА условиями и нагрузками к ним, выбором и параметрами сетки.
        /// </summary>
        public void SaveGmObject( GmObject geometry, CommandStamp stamp )
        {
            // Сохранить геометрию
            switch ( geometry.GmObjectType )
            {
                // The switch dispatches on GmObjectType and casts with as to the matching
                // subclass, so each kind lands in its own collection: a Point goes to GmPoints, a
                // Curve to GmCurves, and so on down to the two interface collections.
                case GmObjectType.Point:
                    GmPoints.Save( geometry as GmPoint, stamp, true );
                    break;

                case GmObjectType.Curve:
                    GmCurves.Save( geometry as GmCurve, stamp, true );
                    break;

                case GmObjectType.Surface:
                    GmSurfaces.Save( geometry as GmSurface, stamp, true );
                    break;

                case GmObjectType.Solid:
                    GmSolids.Save( geometry as GmSolid, stamp, true );
                    break;

                case GmObjectType.Interface2d:
                    GmInterfaces2d.Save( geometry as GmInterface2d, stamp, true );
                    break;

                case GmObjectType.Interface3d:
                    GmInterfaces3d.Save( geometry as GmInterface3d, stamp, true );
                    break;

                // Kinds outside these six save no geometry here, yet the method still goes on to
                // save the monitors, conditions, selection and mesh parameters attached to the
                // object.
                default:
                    break;
            }

            // Сохранить мониторинги
            foreach ( AmMonitor amMonitor in geometry.AmMonitors )
            {
                // Every monitor listed on the geometry is saved with the same stamp as the
                // geometry itself.
                AmMonitors.Save( amMonitor, stamp, true );
            }

            // Сохранить АСА условия и нагрузки к ним
            foreach ( AmCondition condition in geometry.AmConditions )
            {
                // A condition may have no load case; in that case only the condition itself is
                // saved.
                if ( condition.LoadCase != null )
                {
                    AmLoadCases.Save( condition.LoadCase, stamp, true );
                }

                // The load case is saved inside the same loop pass as its condition, so two
                // conditions that share one load case cause that load case to be saved twice, once
                // per condition.
                AmConditions.Save( condition, stamp, true );
            }

            // Сохранить выбор
            if ( geometry.AmSelection != null )
            {
                // The selection is optional; geometry without one skips this step.
                AmSelections.Save( geometry.AmSelection, stamp, true );
            }

            // Сохранить параметры сетки
            if ( geometry.FEMeshTypeParams != null )
            {
                // Each of the four mesh parameter sets is optional and saved independently, so an
                // object that carries only size parameters writes just the FEMeshSizeParams entry.
                FEMeshTypeParams.Save( geometry.FEMeshTypeParams, stamp, true );
            }

            if ( geometry.FEMeshSizeParams != null )
            {
                FEMeshSizeParams.Save( geometry.FEMeshSizeParams, stamp, true );
            }

            if ( geometry.FEMeshExtrusionParams != null )
            {
                FEMeshExtrusionParams.Save( geometry.FEMeshExtrusionParams, stamp, true );
            }

            if ( geometry.FEMeshAdvancedParams != null )
            {
                FEMeshAdvancedParams.Save( geometry.FEMeshAdvancedParams, stamp, true );
            }
        }

        /// <summary>
        /// Сохраняет объекты геометрии библиотеки CC.GeometryLibrary.
        /// Для каждого объекта находит соответствующий объект геометрии в текущих данных и сохраняет его
        /// вместе с типом конструктива, материалами, параметрами сетки, мониторингами и АСА условиями.
        /// </summary>
        public void SaveCcGeometryObjects( IEnumerable<CcGeometryBase> geometryCollection, CommandStamp stamp )
        {
            // Items are handled one at a time, and nothing is undone on failure, so an exception
            // on a later item leaves the earlier items already saved.
            foreach ( var geometry in geometryCollection )
            {
                // Null items and items whose Id is zero or negative are skipped without error; for
                // Ids 5, 0 and -3 only the item with Id 5 reaches the lookup.
                if ( geometry == null || geometry.Id <= 0 ) continue;

                // Stays null when no stored object matches the Id, and then the block after the
                // switch saves nothing for this item.
                GmObject gmObject = null;

                switch ( geometry.ObjectType )
                {
                    // Each case looks up the stored object by the library object's Id in the
                    // collection for its kind and saves that stored object only when the lookup
                    // succeeds; the library object itself is never passed to Save.
                    case CcObjectType.Point:
                        if ( FindHelper.TryFindEntity( geometry.Id, GmPoints, out GmPoint gmPoint ) )
                        {
                            GmPoints.Save( gmPoint, stamp, true );
                            // The found stored object, not the library object, is the source of
                            // the element type, mesh parameters, monitors and conditions saved
                            // below.
                            gmObject = gmPoint;
                        }
                        break;

                    case CcObjectType.Curve:
                        if ( FindHelper.TryFindEntity( geometry.Id, GmCurves, out GmCurve gmCurve ) )
                        {
                            GmCurves.Save( gmCurve, stamp, true );
                            gmObject = gmCurve;
                        }
                        break;

                    case CcObjectType.Surface:
                        if ( FindHelper.TryFindEntity( geometry.Id, GmSurfaces, out GmSurface gmSurface ) )
                        {
                            GmSurfaces.Save( gmSurface, stamp, true );
                            gmObject = gmSurface;
                        }
                        break;

                    case CcObjectType.Solid:
                        if ( FindHelper.TryFindEntity( geometry.Id, GmSolids, out GmSolid gmSolid ) )
                        {
                            GmSolids.Save( gmSolid, stamp, true );
                            gmObject = gmSolid;
                        }
                        break;

                    case CcObjectType.Interface:
                        // An interface whose first geometry is a curve is looked up among 2D
                        // interfaces; any other first geometry sends the lookup to the 3D
                        // interfaces. TryFindGmEntity below makes the same choice by the
                        // interface's own type instead.
                        if ( ( ( geometry as CcInterface ).FirstGeometry is CcCurve ) )
                        {
                            if ( FindHelper.TryFindEntity( geometry.Id, GmInterfaces2d, out GmInterface2d gmInterface2d ) )
                            {
                                GmInterfaces2d.Save( gmInterface2d, stamp, true );
                                gmObject = gmInterface2d;
                            }
                        }
                        else
                        {
                            if ( FindHelper.TryFindEntity( geometry.Id, GmInterfaces3d, out GmInterface3d gmInterface3d ) )
                            {
                                GmInterfaces3d.Save( gmInterface3d, stamp, true );
                                gmObject = gmInterface3d;
                            }
                        }
                        break;

                    default:
                        // Any other library kind stops the whole call with
                        // NotImplementedException, after the items before it have already been
                        // saved.
                        throw new NotImplementedException();
                }

                // Сохранить тип конструктива и материал
                if ( gmObject != null )
                {
                    // The element type is saved first, then every material it lists in
                    // AllMaterials, so a type with two materials leads to three Save calls.
                    if ( gmObject.ElementType != null )
                    {
                        this.ElementTypes.Save( gmObject.ElementType, stamp, true );

                        foreach ( var material in gmObject.ElementType.AllMaterials )
                        {
                            // There is no check for repeats across items, so two objects that
                            // share an element type each save it and its materials again.
                            this.Materials.Save( material, stamp, true );
                        }
                    }

                    // Сохранить параметры сетки
                    if ( gmObject.FEMeshAdvancedParams != null )
                    {
                        // The mesh parameter sets are saved in a different order here than in
                        // SaveGmObject; each set is still optional and saved on its own.
                        FEMeshAdvancedParams.Save( gmObject.FEMeshAdvancedParams, stamp, true );
                    }

                    if ( gmObject.FEMeshTypeParams != null )
                    {
                        FEMeshTypeParams.Save( gmObject.FEMeshTypeParams, stamp, true );
                    }

                    if ( gmObject.FEMeshSizeParams != null )
                    {
                        FEMeshSizeParams.Save( gmObject.FEMeshSizeParams, stamp, true );
                    }

                    if ( gmObject.FEMeshExtrusionParams != null )
                    {
                        FEMeshExtrusionParams.Save( gmObject.FEMeshExtrusionParams, stamp, true );
                    }

                    // Сохранить мониторинги
                    foreach ( AmMonitor amMonitor in gmObject.AmMonitors )
                    {
                        // Monitors and conditions follow the element type and mesh parameters and
                        // use the same stamp.
                        AmMonitors.Save( amMonitor, stamp, true );
                    }

                    // Сохранить АСА условия
                    foreach ( AmCondition condition in gmObject.AmConditions )
                    {
                        // The load case is saved before the condition that refers to it, so the
                        // referenced object is already in the data when the condition is stored.
                        if ( condition.LoadCase != null )
                        {
                            AmLoadCases.Save( condition.LoadCase, stamp, true );
                        }

                        AmConditions.Save( condition, stamp, true );
                    }
                }
            }
        }

        /// <summary>
        /// Get EntityType from SerializeShortName.
        /// </summary>
        public EntityDataTypes GetEntityTypeFromSerializeShortName( string shortName )
        {
            // Holds the enum's default value until a match is found, so an unknown short name
            // returns default(EntityDataTypes) rather than throwing.
            EntityDataTypes resoult = default;

            // Scans every enum value in declaration order and stops at the first one whose
            // serialize short name equals the argument, so if two values shared a short name, the
            // earlier one would win.
            foreach ( EntityDataTypes value in Enum.GetValues( typeof( EntityDataTypes ) ).OfType<EntityDataTypes>() )
            {
                string typeName = AttributeHelper.GetSerializeShortName( value );

                // Values with no short name give null and never match, so a null argument also
                // ends in the default result; the string comparison is ordinal and case-sensitive.
                if ( typeName != null && typeName == shortName )
                {
                    resoult = value;
                    break;
                }
            }

            return resoult;
        }

        /// <summary>
        /// Get CollectionDataTypes from EntityDataTypes.
        /// </summary>
        public static CollectionDataTypes GetCollectionTypeFromEntityType( EntityDataTypes entityType )
        {
            // This switch is the only mapping from entity kind to storage collection. A new
            // EntityDataTypes member that is not listed here falls into None silently instead
            // of failing.
            switch ( entityType )
            {
                // Each concrete subtype maps to the collection of its base kind, and the base kind
                // maps to itself; for example, GmNurbsCurve, GmLineCurve and GmCurve all return
                // GmCurve.
                case EntityDataTypes.GmPoint:
                    return CollectionDataTypes.GmPoint;
                case EntityDataTypes.GmCurve:
                case EntityDataTypes.GmCircleCurve:
                case EntityDataTypes.GmCircularArcCurve:
                case EntityDataTypes.GmEllipseCurve:
                case EntityDataTypes.GmEllipticArcCurve:
                case EntityDataTypes.GmLineCurve:
                case EntityDataTypes.GmNurbsCurve:
                case EntityDataTypes.GmPolyCurve:
                case EntityDataTypes.GmRoundedPolylineCurve:
                case EntityDataTypes.GmPolylineCurve:
                    return CollectionDataTypes.GmCurve;
                case EntityDataTypes.GmSurface:
                case EntityDataTypes.GmCircularSurface:
                case EntityDataTypes.GmEllipticSurface:
                case EntityDataTypes.GmExtrudedSurface:
                case EntityDataTypes.GmNurbsSurface:
                case EntityDataTypes.GmPlanarSurface:
                case EntityDataTypes.GmPolygonalSurface:
                case EntityDataTypes.GmRectangularSurface:
                case EntityDataTypes.GmRegularPolygonalSurface:
                case EntityDataTypes.GmRevolvedSurface:
                case EntityDataTypes.GmRuledSurface:
                case EntityDataTypes.GmTrimSurface:
                case EntityDataTypes.GmHoleSurface:
                    return CollectionDataTypes.GmSurface;
                case EntityDataTypes.GmSolid:
                case EntityDataTypes.GmBlockSolid:
                case EntityDataTypes.GmFacetedBrepSolid:
                case EntityDataTypes.GmGeneralBrepSolid:
                case EntityDataTypes.GmExtrudedSolid:
                case EntityDataTypes.GmRevolvedSolid:
                case EntityDataTypes.GmRuledSolid:
                case EntityDataTypes.GmMacroElementSolid:
                    return CollectionDataTypes.GmSolid;
                case EntityDataTypes.GmInterface2d:
                    return CollectionDataTypes.GmInterface2d;
                case EntityDataTypes.GmInterface3d:
                    return CollectionDataTypes.GmInterface3d;
                case EntityDataTypes.GmGroup:
                    return CollectionDataTypes.GmGroup;
                // Mesh parameter kinds for points, curves, surfaces and solids share one
                // collection per parameter family, so FEMeshSizeSolidParams returns
                // FEMeshSizeParams.
                case EntityDataTypes.FEMeshSizeParams:
                case EntityDataTypes.FEMeshSizePointParams:
                case EntityDataTypes.FEMeshSizeCurveParams:
                case EntityDataTypes.FEMeshSizeSurfaceParams:
                case EntityDataTypes.FEMeshSizeSolidParams:
                    return CollectionDataTypes.FEMeshSizeParams;
                case EntityDataTypes.FEMeshTypeParams:
                case EntityDataTypes.FEMeshTypeSurfaceParams:
                case EntityDataTypes.FEMeshTypeSolidParams:
                    return CollectionDataTypes.FEMeshTypeParams;
                case EntityDataTypes.FEMeshAdvancedParams:
                case EntityDataTypes.FEMeshAdvancedPointParams:
                case EntityDataTypes.FEMeshAdvancedCurveParams:
                case EntityDataTypes.FEMeshAdvancedSurfaceParams:
                case EntityDataTypes.FEMeshAdvancedSolidParams:
                    return CollectionDataTypes.FEMeshAdvancedParams;
                case EntityDataTypes.FEMeshExtrusionParams:
                case EntityDataTypes.FEMeshExtrusionSolidParams:
                    return CollectionDataTypes.FEMeshExtrusionParams;
                case EntityDataTypes.Profile:
                case EntityDataTypes.CircleProfile:
                case EntityDataTypes.ParametrizedProfile:
                case EntityDataTypes.RectangleProfile:
                case EntityDataTypes.RectangleHollowProfile:
                    return CollectionDataTypes.Profile;
                // Building element, reinforcement, spring and interface types all share the single
                // ElementType collection.
                case EntityDataTypes.ElementType:
                case EntityDataTypes.BEType:
                case EntityDataTypes.BEBeamType:
                case EntityDataTypes.BEChimneyType:
                case EntityDataTypes.BEColumnType:
                case EntityDataTypes.BECoveringType:
                case EntityDataTypes.BECurtainWallType:
                case EntityDataTypes.BEFootingType:
                case EntityDataTypes.BEMemberType:
                case EntityDataTypes.BEPileType:
                case EntityDataTypes.BEPlateType:
                case EntityDataTypes.BEProxyType:
                case EntityDataTypes.BERailingType:
                case EntityDataTypes.BERampFlightType:
                case EntityDataTypes.BESlabType:
                case EntityDataTypes.BEStairFlightType:
                case EntityDataTypes.BEWallType:
                case EntityDataTypes.REType:
                case EntityDataTypes.REBarType:
                case EntityDataTypes.REMeshType:
                case EntityDataTypes.RETendonType:
                case EntityDataTypes.RECircumferentialBarType:
                case EntityDataTypes.RECircumferentialMembraneType:
                case EntityDataTypes.RERadialMembraneType:
                case EntityDataTypes.SpringType:
                case EntityDataTypes.SpringPointType:
                case EntityDataTypes.SpringCurveType:
                case EntityDataTypes.SpringSurfaceType:
                case EntityDataTypes.InterfaceType:
                case EntityDataTypes.Interface2DType:
                case EntityDataTypes.Interface3DType:
                    return CollectionDataTypes.ElementType;
                case EntityDataTypes.Material:
                case EntityDataTypes.ConcreteMaterial:
                case EntityDataTypes.CreepMaterial:
                case EntityDataTypes.ElasticMaterial:
                case EntityDataTypes.InterfaceMaterial:
                case EntityDataTypes.ReinforcementMaterial:
                case EntityDataTypes.SoilRockMaterial:
                case EntityDataTypes.SpringMaterial:
                case EntityDataTypes.SteelMaterial:
                case EntityDataTypes.TransportMaterial:
                case EntityDataTypes.ResourceMaterial:
                    return CollectionDataTypes.Material;
                // Every boundary condition, load, initial state and contact kind goes to the one
                // AmCondition collection, while AmFunction, AmLoadCase and AmMonitor each keep
                // their own collection below.
                case EntityDataTypes.AmCondition:
                case EntityDataTypes.AmConstraint:
                case EntityDataTypes.AmRotationConstraint:
                case EntityDataTypes.AmDisplacement:
                case EntityDataTypes.AmRotation:
                case EntityDataTypes.AmLoadForce:
                case EntityDataTypes.AmLoadForceUniversally:
                case EntityDataTypes.AmLoadMoment:
                case EntityDataTypes.AmWeight:
                case EntityDataTypes.AmFixedContact:
                case EntityDataTypes.AmFixed1dBeamToSolid:
                case EntityDataTypes.AmFixed2dShellToSolid:
                case EntityDataTypes.AmTemperature:
                case EntityDataTypes.AmHumidity:
                case EntityDataTypes.AmInitialTemperature:
                case EntityDataTypes.AmInitialHumidity:
                case EntityDataTypes.AmInitialStrain:
                case EntityDataTypes.AmInitialStress:
                case EntityDataTypes.AmChlorides:
                case EntityDataTypes.AmCarbonation:
                case EntityDataTypes.AmASR:
                case EntityDataTypes.AmPrestressingByStrain:
                case EntityDataTypes.AmPrestressing:
                case EntityDataTypes.AmForcesForNATM:
                case EntityDataTypes.AmMomentsForNATM:
                case EntityDataTypes.AmLumpedMass:
                case EntityDataTypes.AmAccelaration:
                case EntityDataTypes.AmMassAccelaration:
                case EntityDataTypes.AmVelocity:
                case EntityDataTypes.AmInitialAcceleration:
                case EntityDataTypes.AmInitialVelocity:
                case EntityDataTypes.AmDirichletTemperature:
                case EntityDataTypes.AmDirichletHumidity:
                case EntityDataTypes.AmNeumannTemperature:
                case EntityDataTypes.AmNeumannHumidity:
                case EntityDataTypes.AmMoistureTemperatureBoundary:
                case EntityDataTypes.AmFireBoundary:
                case EntityDataTypes.AmInternalTemperatureSource:
                case EntityDataTypes.AmGlobalShellNodes:
                case EntityDataTypes.AmImport:
                case EntityDataTypes.AmShellSolidContact:
                case EntityDataTypes.AmInitialGapLoad:
                    return CollectionDataTypes.AmCondition;
                case EntityDataTypes.AmFunction:
                    return CollectionDataTypes.AmFunction;
                case EntityDataTypes.AmLoadCase:
                    return CollectionDataTypes.AmLoadCase;
                case EntityDataTypes.AmMonitor:
                    return CollectionDataTypes.AmMonitor;
                case EntityDataTypes.AmParameters:
                    return CollectionDataTypes.AmParameters;
                case EntityDataTypes.AmConstructionProcess:
                    return CollectionDataTypes.AmConstructionProcess;
                // All task variants, static, creep, dynamic and transport, return the AmTask
                // collection.
                case EntityDataTypes.AmTask:
                case EntityDataTypes.AmTaskStatic:
                case EntityDataTypes.AmTaskCreep:
                case EntityDataTypes.AmTaskDynamic:
                case EntityDataTypes.AmTaskTransport:
                    return CollectionDataTypes.AmTask;
                case EntityDataTypes.AmSelection:
                    return CollectionDataTypes.AmSelection;
                case EntityDataTypes.GlobalParameter:
                    return CollectionDataTypes.GlobalParameter;
                case EntityDataTypes.Layer:
                    return CollectionDataTypes.Layer;
                case EntityDataTypes.Plugin:
                    return CollectionDataTypes.Plugin;
                // Kinds without a collection of their own (GmObject, FEMeshParams, AmObject, None).
                default:
                    return CollectionDataTypes.None;
            }
        }

        /// <summary>
        /// Пытается найти CcGeometryBase в коллекции GmEntity текущего проекта.
        /// Если находит, сохраняет в out аргумент и возвращает true.
        /// </summary>
        public bool TryFindGmEntity( CcGeometryBase geometryBase, out GmObject foundGmObject )
        {
            // Id is read before the switch, so a null geometryBase throws here instead of
            // returning false.
            int id = geometryBase.Id;

            // Unlike the overload below, this one searches the collections of DataCenter.Instance
            // rather than those of the instance it is called on.
            switch ( geometryBase.ObjectType )
            {
                case CcObjectType.Point:
                    return FindHelper.TryFindEntity( id, DataCenter.Instance.GmPoints, out foundGmObject );
                case CcObjectType.Curve:
                    return FindHelper.TryFindEntity( id, DataCenter.Instance.GmCurves, out foundGmObject );
                case CcObjectType.Surface:
                    return FindHelper.TryFindEntity( id, DataCenter.Instance.GmSurfaces, out foundGmObject );
                case CcObjectType.Solid:
                    return FindHelper.TryFindEntity( id, DataCenter.Instance.GmSolids, out foundGmObject );
                case CcObjectType.Interface:
                    // The 2D or 3D choice depends on whether the object is a CcInterface2d; any
                    // other interface object is searched among the 3D interfaces.
                    if ( geometryBase is CcInterface2d )
                    {
                        return FindHelper.TryFindEntity( id, DataCenter.Instance.GmInterfaces2d, out foundGmObject );
                    }
                    else
                    {
                        return FindHelper.TryFindEntity( id, DataCenter.Instance.GmInterfaces3d, out foundGmObject );
                    }

                // Other library kinds report no match with a null result instead of throwing,
                // unlike SaveCcGeometryObjects.
                default:
                    foundGmObject = null;
                    return false;
            }
        }

        /// <summary>
        /// Пытается найти GmEntity по сущность и id в коллекции GmEntity текущего проекта.
        /// Если находит, сохраняет в out аргумент и возвращает true.
        /// </summary>
        public bool TryFindGmEntity( GmObjectType gmType, int id, out GmObject foundGmObject )
        {
            // Searches this instance's own collections, picking the one for the given kind; for
            // example, GmObjectType.Curve with id 7 looks for id 7 in GmCurves only.
            switch ( gmType )
            {
                case GmObjectType.Point:
                    return FindHelper.TryFindEntity( id, GmPoints, out foundGmObject );
                case GmObjectType.Curve:
                    return FindHelper.TryFindEntity( id, GmCurves, out foundGmObject );
                case GmObjectType.Surface:
                    return FindHelper.TryFindEntity( id, GmSurfaces, out foundGmObject );
                case GmObjectType.Solid:
                    return FindHelper.TryFindEntity( id, GmSolids, out foundGmObject );
                case GmObjectType.Interface2d:
                    return FindHelper.TryFindEntity( id, GmInterfaces2d, out foundGmObject );
                case GmObjectType.Interface3d:
                    return FindHelper.TryFindEntity( id, GmInterfaces3d, out foundGmObject );

                // Kinds without a collection here give false and a null result.
                default:
                    foundGmObject = null;
                    return false;
            }
        }
    }
}
