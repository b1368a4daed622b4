/*
 * Builds a two-way table that pairs each EntityDataTypes member with an entity class: geometric
 * model, T3d, profiles, element types, materials, analytic model, global parameters, layers and
 * plugins. It then offers Convert overloads that translate in either direction. The static
 * constructor fills the shared Dictionary once, before any Convert overload can read it, and every
 * overload resolves through that table's indexer. The object overload adds a null check and looks
 * up the object's runtime type. The sequence overloads map each element in order into a new array
 * and return null for null or empty input.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.GlobalParameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Common
{
    /// <summary>
    /// Holds no instance state; all behaviour runs through the single static Dictionary, so every
    /// caller in the process sees the same mapping.
    /// </summary>
    public static class EntityDataTypesMap
    {
        #region Static Fields

        /// <summary>
        /// Public and readonly only as a field reference: the Dictionary can still be given more
        /// pairs after static construction, and every Convert overload would see them. Both Type
        /// and EntityDataTypes serve as lookup keys, which is how the Convert overloads go both
        /// ways.
        /// </summary>
        public static readonly PairDictionary<EntityDataTypes, Type> Dictionary = new PairDictionary<EntityDataTypes, Type>();

        #endregion Static Fields

        #region Static Constructors

        /// <summary>
        /// Runs once, before the first access to Dictionary or any Convert overload. The field
        /// initializer has already created the empty Dictionary by the time these Add calls run.
        /// Each enum member and each type should appear in only one pair, since lookups go in both
        /// directions and a reused member or type would leave one direction without a single
        /// answer.
        /// </summary>
        static EntityDataTypesMap()
        {
            // Geometric Model
            Dictionary.Add(EntityDataTypes.GmObject, typeof(GmObject));
            // A class missing from this list has no pair, so neither Convert(Type) nor
            // Convert(object) can map it. New entity classes must be registered here by hand.
            Dictionary.Add(EntityDataTypes.GmPoint, typeof(GmPoint));

            Dictionary.Add(EntityDataTypes.GmCurve, typeof(GmCurve));
            Dictionary.Add(EntityDataTypes.GmLineCurve, typeof(GmLineCurve));
            Dictionary.Add(EntityDataTypes.GmCircleCurve, typeof(GmCircleCurve));
            Dictionary.Add(EntityDataTypes.GmCircularArcCurve, typeof(GmCircularArcCurve));
            Dictionary.Add(EntityDataTypes.GmEllipseCurve, typeof(GmEllipseCurve));
            Dictionary.Add(EntityDataTypes.GmEllipticArcCurve, typeof(GmEllipticArcCurve));
            Dictionary.Add(EntityDataTypes.GmRoundedPolylineCurve, typeof(GmRoundedPolylineCurve));
            Dictionary.Add(EntityDataTypes.GmPolyCurve, typeof(GmPolyCurve));
            Dictionary.Add(EntityDataTypes.GmNurbsCurve, typeof(GmNurbsCurve));
            Dictionary.Add(EntityDataTypes.GmPolylineCurve, typeof(GmPolylineCurve));

            // Surface kinds are listed one per class. Each concrete class needs its own pair
            // because lookup uses the exact runtime type and never tries a base type.
            Dictionary.Add(EntityDataTypes.GmSurface, typeof(GmSurface));
            Dictionary.Add(EntityDataTypes.GmCircularSurface, typeof(GmCircularSurface));
            Dictionary.Add(EntityDataTypes.GmEllipticSurface, typeof(GmEllipticSurface));
            Dictionary.Add(EntityDataTypes.GmExtrudedSurface, typeof(GmExtrudedSurface));
            Dictionary.Add(EntityDataTypes.GmNurbsSurface, typeof(GmNurbsSurface));
            Dictionary.Add(EntityDataTypes.GmPlanarSurface, typeof(GmPlanarSurface));
            Dictionary.Add(EntityDataTypes.GmPolygonalSurface, typeof(GmPolygonalSurface));
            Dictionary.Add(EntityDataTypes.GmRectangularSurface, typeof(GmRectangularSurface));
            Dictionary.Add(EntityDataTypes.GmRegularPolygonalSurface, typeof(GmRegularPolygonalSurface));
            Dictionary.Add(EntityDataTypes.GmRevolvedSurface, typeof(GmRevolvedSurface));
            Dictionary.Add(EntityDataTypes.GmRuledSurface, typeof(GmRuledSurface));
            Dictionary.Add(EntityDataTypes.GmTrimSurface, typeof(GmTrimSurface));
            Dictionary.Add(EntityDataTypes.GmHoleSurface, typeof(GmHoleSurface));

            // Solid kinds follow the same one-member-to-one-class rule as the curves and surfaces
            // above.
            Dictionary.Add(EntityDataTypes.GmSolid, typeof(GmSolid));
            Dictionary.Add(EntityDataTypes.GmBlockSolid, typeof(GmBlockSolid));
            Dictionary.Add(EntityDataTypes.GmFacetedBrepSolid, typeof(GmFacetedBrepSolid));
            Dictionary.Add(EntityDataTypes.GmMacroElementSolid, typeof(GmMacroElementSolid));
            Dictionary.Add(EntityDataTypes.GmGeneralBrepSolid, typeof(GmGeneralBrepSolid));
            Dictionary.Add(EntityDataTypes.GmExtrudedSolid, typeof(GmExtrudedSolid));
            Dictionary.Add(EntityDataTypes.GmRevolvedSolid, typeof(GmRevolvedSolid));
            Dictionary.Add(EntityDataTypes.GmRuledSolid, typeof(GmRuledSolid));

            Dictionary.Add(EntityDataTypes.GmInterface2d, typeof(GmInterface2d));
            Dictionary.Add(EntityDataTypes.GmInterface3d, typeof(GmInterface3d));

            Dictionary.Add(EntityDataTypes.GmGroup, typeof(GmGroup));


            // T3d
            Dictionary.Add(EntityDataTypes.FEMeshParams, typeof(FEMeshParams));
            // T3d parameter classes are registered individually. A per-point, per-curve,
            // per-surface or per-solid variant is a separate key, not a derivation of the general
            // entry above it.
            Dictionary.Add(EntityDataTypes.FEMeshSizeParams, typeof(FEMeshSizeParams));
            Dictionary.Add(EntityDataTypes.FEMeshSizePointParams, typeof(FEMeshSizePointParams));
            Dictionary.Add(EntityDataTypes.FEMeshSizeCurveParams, typeof(FEMeshSizeCurveParams));
            Dictionary.Add(EntityDataTypes.FEMeshSizeSurfaceParams, typeof(FEMeshSizeSurfaceParams));
            Dictionary.Add(EntityDataTypes.FEMeshSizeSolidParams, typeof(FEMeshSizeSolidParams));
            Dictionary.Add(EntityDataTypes.FEMeshTypeParams, typeof(FEMeshTypeParams));
            Dictionary.Add(EntityDataTypes.FEMeshTypeSurfaceParams, typeof(FEMeshTypeSurfaceParams));
            Dictionary.Add(EntityDataTypes.FEMeshTypeSolidParams, typeof(FEMeshTypeSolidParams));
            Dictionary.Add(EntityDataTypes.FEMeshAdvancedParams, typeof(FEMeshAdvancedParams));
            Dictionary.Add(EntityDataTypes.FEMeshAdvancedPointParams, typeof(FEMeshAdvancedPointParams));
            Dictionary.Add(EntityDataTypes.FEMeshAdvancedCurveParams, typeof(FEMeshAdvancedCurveParams));
            Dictionary.Add(EntityDataTypes.FEMeshAdvancedSurfaceParams, typeof(FEMeshAdvancedSurfaceParams));
            Dictionary.Add(EntityDataTypes.FEMeshAdvancedSolidParams, typeof(FEMeshAdvancedSolidParams));
            Dictionary.Add(EntityDataTypes.FEMeshExtrusionParams, typeof(FEMeshExtrusionParams));
            Dictionary.Add(EntityDataTypes.FEMeshExtrusionSolidParams, typeof(FEMeshExtrusionSolidParams));


            // Profiles
            Dictionary.Add(EntityDataTypes.Profile, typeof(Profile));
            // Profile classes; only these five have entries, so any other profile class has no
            // mapping here.
            Dictionary.Add(EntityDataTypes.CircleProfile, typeof(CircleProfile));
            Dictionary.Add(EntityDataTypes.ParametrizedProfile, typeof(ParametrizedProfile));
            Dictionary.Add(EntityDataTypes.RectangleProfile, typeof(RectangleProfile));
            Dictionary.Add(EntityDataTypes.RectangleHollowProfile, typeof(RectangleHollowProfile));


            // Element Types
            Dictionary.Add(EntityDataTypes.ElementType, typeof(ElementType));

            // Each BE entry pairs a member with a class of the same name.
            Dictionary.Add(EntityDataTypes.BEType, typeof(BEType));
            Dictionary.Add(EntityDataTypes.BEBeamType, typeof(BEBeamType));
            Dictionary.Add(EntityDataTypes.BEChimneyType, typeof(BEChimneyType));
            Dictionary.Add(EntityDataTypes.BEColumnType, typeof(BEColumnType));
            Dictionary.Add(EntityDataTypes.BECoveringType, typeof(BECoveringType));
            Dictionary.Add(EntityDataTypes.BECurtainWallType, typeof(BECurtainWallType));
            Dictionary.Add(EntityDataTypes.BEFootingType, typeof(BEFootingType));
            Dictionary.Add(EntityDataTypes.BEMemberType, typeof(BEMemberType));
            Dictionary.Add(EntityDataTypes.BEPileType, typeof(BEPileType));
            Dictionary.Add(EntityDataTypes.BEPlateType, typeof(BEPlateType));
            Dictionary.Add(EntityDataTypes.BEProxyType, typeof(BEProxyType));
            Dictionary.Add(EntityDataTypes.BERailingType, typeof(BERailingType));
            Dictionary.Add(EntityDataTypes.BERampFlightType, typeof(BERampFlightType));
            Dictionary.Add(EntityDataTypes.BESlabType, typeof(BESlabType));
            Dictionary.Add(EntityDataTypes.BEStairFlightType, typeof(BEStairFlightType));
            Dictionary.Add(EntityDataTypes.BEWallType, typeof(BEWallType));

            // The RE entries continue the same naming pattern as the BE entries above.
            Dictionary.Add(EntityDataTypes.REType, typeof(REType));
            Dictionary.Add(EntityDataTypes.REBarType, typeof(REBarType));
            Dictionary.Add(EntityDataTypes.REMeshType, typeof(REMeshType));
            Dictionary.Add(EntityDataTypes.RETendonType, typeof(RETendonType));

            Dictionary.Add(EntityDataTypes.RECircumferentialBarType, typeof(RECircumferentialBarType));
            Dictionary.Add(EntityDataTypes.RECircumferentialMembraneType, typeof(RECircumferentialMembraneType));
            Dictionary.Add(EntityDataTypes.RERadialMembraneType, typeof(RERadialMembraneType));

            // The spring and interface element types are grouped under this heading along with the
            // rest of the element types.
            Dictionary.Add(EntityDataTypes.SpringType, typeof(SpringType));
            Dictionary.Add(EntityDataTypes.SpringPointType, typeof(SpringPointType));
            Dictionary.Add(EntityDataTypes.SpringCurveType, typeof(SpringCurveType));
            Dictionary.Add(EntityDataTypes.SpringSurfaceType, typeof(SpringSurfaceType));
            Dictionary.Add(EntityDataTypes.InterfaceType, typeof(InterfaceType));
            Dictionary.Add(EntityDataTypes.Interface2DType, typeof(Interface2DType));
            Dictionary.Add(EntityDataTypes.Interface3DType, typeof(Interface3DType));


            // Materials
            Dictionary.Add(EntityDataTypes.Material, typeof(Material));
            // Material classes; ResourceMaterial is listed last but is a key like any other, since
            // order only affects insertion.
            Dictionary.Add(EntityDataTypes.ConcreteMaterial, typeof(ConcreteMaterial));
            Dictionary.Add(EntityDataTypes.CreepMaterial, typeof(CreepMaterial));
            Dictionary.Add(EntityDataTypes.ElasticMaterial, typeof(ElasticMaterial));
            Dictionary.Add(EntityDataTypes.InterfaceMaterial, typeof(InterfaceMaterial));
            Dictionary.Add(EntityDataTypes.ReinforcementMaterial, typeof(ReinforcementMaterial));
            Dictionary.Add(EntityDataTypes.SoilRockMaterial, typeof(SoilRockMaterial));
            Dictionary.Add(EntityDataTypes.SpringMaterial, typeof(SpringMaterial));
            Dictionary.Add(EntityDataTypes.SteelMaterial, typeof(SteelMaterial));
            Dictionary.Add(EntityDataTypes.TransportMaterial, typeof(TransportMaterial));
            Dictionary.Add(EntityDataTypes.ResourceMaterial, typeof(ResourceMaterial));


            // Analytic Model
            Dictionary.Add(EntityDataTypes.AmObject, typeof(AmObject));
            // Analytic-model entries form the largest group. Most enum members share the class's
            // name, but the lookup relies only on the pairing written in each Add call.
            Dictionary.Add(EntityDataTypes.AmCondition, typeof(AmCondition));
            Dictionary.Add(EntityDataTypes.AmConstraint, typeof(AmConstraint));
            Dictionary.Add(EntityDataTypes.AmRotationConstraint, typeof(AmRotationConstraint));
            Dictionary.Add(EntityDataTypes.AmDisplacement, typeof(AmDisplacement));
            Dictionary.Add(EntityDataTypes.AmRotation, typeof(AmRotation));
            Dictionary.Add(EntityDataTypes.AmLoadForce, typeof(AmLoadForce));
            Dictionary.Add(EntityDataTypes.AmLoadForceUniversally, typeof(AmLoadForceUniversally));
            Dictionary.Add(EntityDataTypes.AmLoadMoment, typeof(AmLoadMoment));
            Dictionary.Add(EntityDataTypes.AmWeight, typeof(AmWeight));
            Dictionary.Add(EntityDataTypes.AmFixedContact, typeof(AmFixedContact));
            Dictionary.Add(EntityDataTypes.AmFixed1dBeamToSolid, typeof(AmFixed1dBeamToSolid));
            Dictionary.Add(EntityDataTypes.AmFixed2dShellToSolid, typeof(AmFixed2dShellToSolid));
            Dictionary.Add(EntityDataTypes.AmShellSolidContact, typeof(AmShellSolidContact));
            Dictionary.Add(EntityDataTypes.AmInitialGapLoad, typeof(AmInitialGapLoad));
            Dictionary.Add(EntityDataTypes.AmTemperature, typeof(AmTemperature));
            Dictionary.Add(EntityDataTypes.AmHumidity, typeof(AmHumidity));
            Dictionary.Add(EntityDataTypes.AmInitialTemperature, typeof(AmInitialTemperature));
            Dictionary.Add(EntityDataTypes.AmInitialHumidity, typeof(AmInitialHumidity));
            Dictionary.Add(EntityDataTypes.AmInitialStrain, typeof(AmInitialStrain));
            Dictionary.Add(EntityDataTypes.AmPrestressingByStrain, typeof(AmPrestressingByStrain));
            Dictionary.Add(EntityDataTypes.AmInitialStress, typeof(AmInitialStress));
            Dictionary.Add(EntityDataTypes.AmChlorides, typeof(AmChlorides));
            Dictionary.Add(EntityDataTypes.AmCarbonation, typeof(AmCarbonation));
            Dictionary.Add(EntityDataTypes.AmASR, typeof(AmASR));
            Dictionary.Add(EntityDataTypes.AmPrestressing, typeof(AmPrestressing));
            Dictionary.Add(EntityDataTypes.AmForcesForNATM, typeof(AmForcesForNATM));
            Dictionary.Add(EntityDataTypes.AmMomentsForNATM, typeof(AmMomentsForNATM));
            Dictionary.Add(EntityDataTypes.AmLumpedMass, typeof(AmLumpedMass));
            Dictionary.Add(EntityDataTypes.AmAccelaration, typeof(AmAcceleration));
            Dictionary.Add(EntityDataTypes.AmMassAccelaration, typeof(AmMassAcceleration));
            Dictionary.Add(EntityDataTypes.AmVelocity, typeof(AmVelocity));
            Dictionary.Add(EntityDataTypes.AmInitialAcceleration, typeof(AmInitialAcceleration));
            Dictionary.Add(EntityDataTypes.AmInitialVelocity, typeof(AmInitialVelocity));
            Dictionary.Add(EntityDataTypes.AmDirichletTemperature, typeof(AmDirichletTemperature));
            Dictionary.Add(EntityDataTypes.AmDirichletHumidity, typeof(AmDirichletHumidity));
            Dictionary.Add(EntityDataTypes.AmNeumannTemperature, typeof(AmNeumannTemperature));
            Dictionary.Add(EntityDataTypes.AmNeumannHumidity, typeof(AmNeumannHumidity));
            Dictionary.Add(EntityDataTypes.AmMoistureTemperatureBoundary, typeof(AmMoistureTemperatureBoundary));
            Dictionary.Add(EntityDataTypes.AmFireBoundary, typeof(AmFireBoundary));
            Dictionary.Add(EntityDataTypes.AmInternalTemperatureSource, typeof(AmInternalTemperatureSource));
            Dictionary.Add(EntityDataTypes.AmGlobalShellNodes, typeof(AmGlobalShellNodes));
            // The key and type names differ here: Convert(EntityDataTypes.AmImport) yields
            // typeof(AmImportTemperature). The reverse lookup needs that exact type to return
            // AmImport.
            Dictionary.Add(EntityDataTypes.AmImport, typeof(AmImportTemperature));

            // AmFunction and AmConstructionProcess are registered between the boundary conditions
            // and the load-case entries; grouping has no effect on lookup.
            Dictionary.Add(EntityDataTypes.AmFunction, typeof(AmFunction));
            Dictionary.Add(EntityDataTypes.AmConstructionProcess, typeof(AmConstructionProcess));

            Dictionary.Add(EntityDataTypes.AmLoadCase, typeof(AmLoadCase));
            Dictionary.Add(EntityDataTypes.AmMonitor, typeof(AmMonitor));
            Dictionary.Add(EntityDataTypes.AmParameters, typeof(AmParameters));

            // The task entries are keyed separately, so a static and a dynamic task object map to
            // different members even when handled together elsewhere.
            Dictionary.Add(EntityDataTypes.AmTask, typeof(AmTask));
            Dictionary.Add(EntityDataTypes.AmTaskStatic, typeof(AmTaskStatic));
            Dictionary.Add(EntityDataTypes.AmTaskCreep, typeof(AmTaskCreep));
            Dictionary.Add(EntityDataTypes.AmTaskDynamic, typeof(AmTaskDynamic));
            Dictionary.Add(EntityDataTypes.AmTaskTransport, typeof(AmTaskTransport));


            // AmSelection is registered on its own at the end of the analytic-model block.
            Dictionary.Add(EntityDataTypes.AmSelection, typeof(AmSelection));


            // GlobalParameters
            Dictionary.Add(EntityDataTypes.GlobalParameter, typeof(GlobalParameter));


            // Layers
            Dictionary.Add(EntityDataTypes.Layer, typeof(Layer));


            // Plugins
            Dictionary.Add(EntityDataTypes.Plugin, typeof(Plugin));
        }

        #endregion Static Constructors

        #region Static Methods

        /// <summary>
        /// Maps an entity instance to its enum member. Null gives EntityDataTypes.None instead of
        /// reaching the table, so None is the only result not produced by a lookup.
        /// </summary>
        public static EntityDataTypes Convert(object obj)
        {
            if (obj is null)
            {
                return EntityDataTypes.None;
            }

            // GetType returns the most derived runtime type. An instance of an unregistered
            // subclass of GmCurve is therefore looked up under the subclass, not under GmCurve.
            var type = obj.GetType();
            return Convert(type);
        }

        /// <summary>
        /// Direct lookup with the Type as key. For example, typeof(GmPoint) returns
        /// EntityDataTypes.GmPoint. A type without a registered pair gets whatever the Dictionary
        /// indexer does for a missing key.
        /// </summary>
        public static EntityDataTypes Convert(Type type)
        {
            return Dictionary[type];
        }

        /// <summary>
        /// The reverse direction: for example, EntityDataTypes.GmSolid returns typeof(GmSolid).
        /// None is not among the registered keys, so it has no pair to return.
        /// </summary>
        public static Type Convert(EntityDataTypes type)
        {
            return Dictionary[type];
        }

        /// <summary>
        /// Maps a sequence of types to an array of enum members, preserving order. For example,
        /// [typeof(GmPoint), typeof(GmLineCurve)] gives [GmPoint, GmLineCurve].
        /// </summary>
        public static EntityDataTypes[] Convert(IEnumerable<Type> types)
        {
            // Null and empty input both give null, not an empty array, so callers must test for
            // null in either case.
            if (types is null)
            {
                return null;
            }

            // Count() runs one pass over the sequence to size the array, and the foreach below
            // runs a second pass. The sequence must therefore yield the same items both times; a
            // longer second pass would overrun the array.
            var length = types.Count();

            if (length == 0)
            {
                return null;
            }

            // The array is allocated at exactly the counted length, so each counted item fills one
            // slot, with index i advancing once per item.
            var entityTypes = new EntityDataTypes[length];

            var i = 0;
            foreach (var v in types)
            {
                // Each element goes through the same indexer as Convert(Type); a duplicate type in
                // the input simply produces the same enum member twice.
                entityTypes[i] = Dictionary[v];
                i++;
            }

            return entityTypes;
        }

        /// <summary>
        /// Mirror of the overload above, in the opposite direction. For example,
        /// [EntityDataTypes.GmSolid, EntityDataTypes.Layer] gives [typeof(GmSolid), typeof(Layer)].
        /// </summary>
        public static Type[] Convert(IEnumerable<EntityDataTypes> entityDataTypes)
        {
            if (entityDataTypes is null)
            {
                return null;
            }

            // This overload also reads the sequence twice, once to count and once to fill. A
            // lazily generated sequence must produce the same members on both passes.
            var length = entityDataTypes.Count();

            if (length == 0)
            {
                // As in the Type-sequence overload, an empty input returns null rather than a
                // zero-length array.
                return null;
            }

            var types = new Type[length];

            var i = 0;
            foreach (var v in entityDataTypes)
            {
                // Each member is resolved independently, so an unregistered member such as None
                // falls to the indexer's missing-key handling for that element.
                types[i] = Dictionary[v];
                i++;
            }

            return types;
        }

        #endregion Static Methods
    }
}
