using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    /// <summary>
    /// A static class containing size&type of FE mesh parameters 
    /// </summary>
    public static class FEMeshParamsConstants
    {
        /// <summary>
        /// Geometry types that count as solid: 2D and 3D.
        /// </summary>
        public static ElementGeometryType[] SolidGeometryTypes = { ElementGeometryType.Geometry2D, ElementGeometryType.Geometry3D };

        #region FIELDS
        /// <summary>
        /// Represents dictionary with default values for size parameters
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesSizeParams = new Dictionary<string, object>
        {
            #region FEMeshSizeParams
            { "Size", T3dGlobalOptions.Instance.DefaultMeshSize.Value }
            #endregion FEMeshSizeParams
        };

        /// <summary>
        /// Represents dictionary with default values for type parameters
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesTypeParams = new Dictionary<string, object>
        {
            #region FEMeshTypeSurfaceParams
            { "PolarOrderOfNodes", 1 },
            { "PolarTransitionFactor", 0.7 },
            #endregion FEMeshTypeSurfaceParams
        };

        /// <summary>
        /// Represents dictionary with default values for advanced parameters
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesAdvancedParams = new Dictionary<string, object>
        {
            #region FEMeshAdvancedParams
            { "Epsilon", T3dGlobalOptions.Instance.UserDefinedEpsilon.Value }
            #endregion FEMeshAdvancedParams
        };

        /// <summary>
        /// Represents dictionary with default values for extrusion parameters
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesExtrusionParams = new Dictionary<string, object>
        {
            #region FEMeshExtrusionSolidParams
            #endregion FEMeshExtrusionSolidParams
        };

        /// <summary>
        /// Represents initial types for size params for 2D axisymmetric problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshSizeParamsTypes_2d_Axisymmetric = new EntityDataTypes[] {
            EntityDataTypes.FEMeshSizePointParams,
            EntityDataTypes.FEMeshSizeCurveParams,
            EntityDataTypes.FEMeshSizeSurfaceParams
        };

        /// <summary>
        /// Represents initial types for size params for 3D problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshSizeParamsTypes_3d = new EntityDataTypes[] {
            EntityDataTypes.FEMeshSizePointParams,
            EntityDataTypes.FEMeshSizeCurveParams,
            EntityDataTypes.FEMeshSizeSurfaceParams,
            EntityDataTypes.FEMeshSizeSolidParams
        };

        /// <summary>
        /// Represents initial types for type params for 2D axisymmetric problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshTypeParamsTypes_2d_Axisymmetric = new EntityDataTypes[]
        {
            EntityDataTypes.FEMeshTypeSolidParams
        };

        /// <summary>
        /// Represents initial types for type params for 3D problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshTypeParamsTypes_3d = new EntityDataTypes[]
        {
            EntityDataTypes.FEMeshTypeSurfaceParams,
            EntityDataTypes.FEMeshTypeSolidParams
        };

        /// <summary>
        /// Represents initial types for advanced params for 2D axisymmetric problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshAdvancedParamsTypes_2d_Axisymmetric = new EntityDataTypes[] {
            EntityDataTypes.FEMeshAdvancedPointParams,
            EntityDataTypes.FEMeshAdvancedCurveParams
        };

        /// <summary>
        /// Represents initial types for advanced params for 3D problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshAdvancedParamsTypes_3d = new EntityDataTypes[] {
            EntityDataTypes.FEMeshAdvancedPointParams,
            EntityDataTypes.FEMeshAdvancedCurveParams,
            EntityDataTypes.FEMeshAdvancedSurfaceParams
        };

        /// <summary>
        /// Represents initial types for extrusion params for 2D axisymmetric problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshExtrusionParamsTypes_2d_Axisymmetric = new EntityDataTypes[]
        {
            EntityDataTypes.FEMeshExtrusionSolidParams
        };

        /// <summary>
        /// Represents initial types for extrusion params for 3D problems
        /// </summary>
        public static readonly EntityDataTypes[] FEMeshExtrusionParamsTypes_3d = new EntityDataTypes[]
        {
            EntityDataTypes.FEMeshExtrusionSolidParams
        };

        /// <summary>
        /// Represents the rule collection for a FEMeshSizeParams
        /// </summary>
        public static RulesCollection RulesFEMeshSizeParams = new RulesCollection
        {
            { "Size", new HashSet<RuleRecord> { Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.Positives(), isActivateFactor)) } }
        };

        /// <summary>
        /// Represents the rule collection for a FEMeshSizeCurveParams
        /// </summary>
        public static RulesCollection RulesFEMeshSizeCurveParams = new RulesCollection();

        /// <summary>
        /// Represents the rule collection for a FEMeshAdvancedCurveParams
        /// </summary>
        public static RulesCollection RulesFEMeshAdvancedCurveParams = new RulesCollection();

        /// <summary>
        /// Represents the rule collection for a FEMeshAdvancedSurfaceParams
        /// </summary>
        public static RulesCollection RulesFEMeshAdvancedSurfaceParams = new RulesCollection();

        /// <summary>
        /// Represents the rule collection for a FEMeshExtrusionSolidParams
        /// </summary>
        public static RulesCollection RulesFEMeshExtrusionSolidParams = new RulesCollection();
        #endregion FIELDS

        /// <summary>
        /// Update a dictionary of default values
        /// </summary>
        public static void UpdateDefaultValuesSizeParams()
        {
            // This overwrites the entry in place, so code that holds the dictionary sees the new
            // value.
            DefaultValuesSizeParams["Size"] = T3dGlobalOptions.Instance.DefaultMeshSize.Value;
            // The size is held in the default length units, which Save writes as its unit.
            DefaultValuesSizeParams["SizeUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH");
        }

        public static void UpdateDefaultValuesAdvancedParams()
        {
            DefaultValuesAdvancedParams["Epsilon"] = T3dGlobalOptions.Instance.UserDefinedEpsilon.Value;
        }

        /// <summary>
        /// Update a rule collction for the FE mesh curve params
        /// </summary>
        public static void UpdateRulesFEMeshAdvancedCurveParams()
        {
            // With no curves maxId is 0. Ids must be positive for the rules to be added.
            int maxId = DataCenter.Instance.GmCurves.Select(c => c.Id).DefaultIfEmpty().Max();

            // When maxId is 0 or less, the rules from an earlier call stay in place unchanged.
            if (maxId > 0)
            {
                // Valid ids run from 1 to the largest current curve id. With curves up to id 12, a
                // MirrorId of 13 is an error. The check applies only while IsUsedMirror is true.
                RulesFEMeshAdvancedCurveParams["MirrorId"] = new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, maxId, isActivateMirror))
                };

                RulesFEMeshAdvancedCurveParams["DuplicateId"] = new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, maxId, isActivateDuplicate))
                };
            }
        }

        /// <summary>
        /// Update a rule collction for the FE mesh surface params
        /// </summary>
        public static void UpdateRulesFEMeshAdvancedSurfaceParams()
        {
            // This works the same way as the curve version, but over surfaces.
            int maxId = DataCenter.Instance.GmSurfaces.Select(s => s.Id).DefaultIfEmpty().Max();

            if (maxId > 0)
            {
                RulesFEMeshAdvancedSurfaceParams["MirrorId"] = new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, maxId, isActivateMirror))
                };

                RulesFEMeshAdvancedSurfaceParams["DuplicateId"] = new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, maxId, isActivateDuplicate))
                };
            }
        }

        /// <summary>
        /// Gets an array of available size parameters
        /// </summary>
        /// <param name="spaceType">The space type</param>
        /// <returns>An array of entity types</returns>
        public static EntityDataTypes[] GetAvailableFEMeshSizeParamTypes(SpaceType spaceType)
        {
            // Every space type other than Space3d, including 2D and axisymmetric, gets the reduced
            // set.
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return FEMeshSizeParamsTypes_3d;

                default:
                    return FEMeshSizeParamsTypes_2d_Axisymmetric;
            }
        }

        /// <summary>
        /// Gets an array of available type parameters
        /// </summary>
        /// <param name="spaceType">The space type</param>
        /// <returns>An array of entity types</returns>
        public static EntityDataTypes[] GetAvailableFEMeshTypeParamTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return FEMeshTypeParamsTypes_3d;

                default:
                    return FEMeshTypeParamsTypes_2d_Axisymmetric;
            }
        }

        /// <summary>
        /// Gets an array of available advanced parameters
        /// </summary>
        /// <param name="spaceType">The space type</param>
        /// <returns>An array of entity types</returns>
        public static EntityDataTypes[] GetAvailableFEMeshAdvancedParamTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return FEMeshAdvancedParamsTypes_3d;

                default:
                    return FEMeshAdvancedParamsTypes_2d_Axisymmetric;
            }
        }

        /// <summary>
        /// Gets an array of available extrusion parameters
        /// </summary>
        /// <param name="spaceType">The space type</param>
        /// <returns>An array of entity types</returns>
        public static EntityDataTypes[] GetAvailableFEMeshExtrusionParamTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return FEMeshExtrusionParamsTypes_3d;

                default:
                    return FEMeshExtrusionParamsTypes_2d_Axisymmetric;
            }
        }

        /// <summary>
        /// These activation predicates read a bool property by name through reflection from
        /// ActiveState.ValidatedObject. The object must have that property.
        /// </summary>
        private static bool isActivateFactor(ErrorType errorType, object param)
        {
            return isActivate(errorType, param, "IsUsedFactor");
        }

        private static bool isActivateTransition(ErrorType errorType, object param)
        {
            return isActivate(errorType, param, "IsUsedTransition");
        }

        private static bool isActivateMirror(ErrorType errorType, object param)
        {
            return isActivate(errorType, param, "IsUsedMirror");
        }

        private static bool isActivateDuplicate(ErrorType errorType, object param)
        {
            return isActivate(errorType, param, "IsUsedDuplicate");
        }

        private static bool isActivateOrigin(ErrorType errorType, object param)
        {
            return isActivate(errorType, param, "IsUsedOrigin");
        }

        private static bool isActivateEpsilon(ErrorType errorType, object param)
        {
            return isActivate(errorType, param, "IsUsedEpsilon");
        }

        /// <summary>
        /// The rule is active only when ExtrusionDefinition equals SurfaceId, compared as strings.
        /// ValidatedObject must be a FEMeshExtrusionSolidParams.
        /// </summary>
        private static bool isActivateSurfaceId(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var parameters = ActiveState.ValidatedObject as FEMeshExtrusionSolidParams;

            if (parameters.GetType().GetProperty("ExtrusionDefinition").GetValue(parameters).ToString() == FEMeshExtrusionDefinition.SurfaceId.ToString())
                return true;

            return false;
        }

        private static bool isActivateSurfaceNumber(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var parameters = ActiveState.ValidatedObject as FEMeshExtrusionSolidParams;

            if (parameters.GetType().GetProperty("ExtrusionDefinition").GetValue(parameters).ToString() == FEMeshExtrusionDefinition.SurfaceNumber.ToString())
                return true;

            return false;
        }

        /// <summary>
        /// This clears the validator messages before each check, then returns the named bool
        /// property of the object being validated. The cast to bool throws if the property is not a
        /// bool.
        /// </summary>
        private static bool isActivate(ErrorType errorType, object param, string propertyName)
        {
            Validator.ClearMessages();
            var parameters = ActiveState.ValidatedObject as FEMeshParams;

            return (bool)parameters.GetType().GetProperty(propertyName).GetValue(parameters);
        }

        /// <summary>
        /// Gets the predicate of the assignment of the FEMeshParams to geometry objects
        /// </summary>
        public static Predicate<IProjectEntity> GeometryAssignPredicate
        {
            get
            {
                return new Predicate<IProjectEntity>(delegate (IProjectEntity e)
                {
                    var gmOb = e as GmObject;
                    // The parameters being assigned come from ActiveState, not from the predicate
                    // argument.
                    var meshParams = ActiveState.FEMeshParams as FEMeshParams;

                    // Non-geometry entities are refused and an error is logged.
                    if (gmOb is null)
                    {
                        string msg = $@"FE mesh parameters Id = {meshParams.Id} can be assigned only to a geometry object.";
                        MessageLoggingCenter.Instance.ErrorMessage(msg);
                        return false;
                    }

                    // The target geometry kind must match, for example point parameters only on
                    // points.
                    if (meshParams.TargetGmType != gmOb.GmObjectType)
                    {
                        string msg = $@"FE mesh parameters Id = {meshParams.Id} can be assigned only to a {meshParams.TargetGmType.ToString().ToLower()} not to a {gmOb.GmObjectType.ToString().ToLower()}.";
                        MessageLoggingCenter.Instance.ErrorMessage(msg);
                        return false;
                    }

                    // The kind matches here, so the geometry object is a surface.
                    if (meshParams is FEMeshTypeSurfaceParams)
                    {
                        var surfaceParams = meshParams as FEMeshTypeSurfaceParams;
                        var surface = gmOb as GmSurface;

                        // Iso meshing requires a planar surface.
                        if (surfaceParams.IsUsedIso == true && surface.IsPlanar == false)
                        {
                            string msg = $@"FE mesh type surface parameters (id = {meshParams.Id}) can be assigned only to a planar surface if iso is used.";
                            MessageLoggingCenter.Instance.ErrorMessage("FE mesh type parameters error", msg);
                            return false;
                        }

                        return true;
                    }
                    else if (meshParams is FEMeshAdvancedSurfaceParams)
                    {
                        var surfaceParams = meshParams as FEMeshAdvancedSurfaceParams;
                        var surface = gmOb as GmSurface;

                        // Origin or epsilon require a planar surface. Otherwise any surface is
                        // accepted.
                        if (surfaceParams.IsUsedOrigin == true || surfaceParams.IsUsedEpsilon == true)
                        {
                            if (surface.IsPlanar == false)
                            {
                                string msg = $@"FE mesh advanced surface parameters (id = {meshParams.Id}) can be assigned only to a planar surface if origin or epsilon are used.";
                                MessageLoggingCenter.Instance.ErrorMessage("FE mesh advanced parameters error", msg);
                                return false;
                            }

                        }

                        return true;
                    }
                    else if (meshParams is FEMeshTypeSolidParams)
                    {
                        var solidParams = meshParams as FEMeshTypeSolidParams;

                        // An object with no element type assigned is refused. The element's
                        // geometry type must equal the one chosen in the parameters.
                        if (gmOb.ElementType is null || solidParams.SelectedGeometryType != gmOb.ElementType.Geometry.GeometryType)
                        {
                            string msg = $@"FE mesh type solid parameters (id = {meshParams.Id}) can be assigned only to a geometry object with an assigned BE type having a same geometry type as this FE mesh parameters.";
                            MessageLoggingCenter.Instance.ErrorMessage("FE mesh type parameters error", msg);
                            return false;
                        }

                        return true;
                    }
                    else if (meshParams is FEMeshExtrusionSolidParams)
                    {
                        // Extrusion needs an assigned element type whose geometry is 3D.
                        if (gmOb.ElementType is null || ElementGeometryType.Geometry3D != gmOb.ElementType.Geometry.GeometryType)
                        {
                            string msg = $@"FE mesh extrusion solid parameters (id = {meshParams.Id}) can be assigned only to a geometry object with an assigned BE type having a geometry type Geometry3D.";
                            MessageLoggingCenter.Instance.ErrorMessage("FE mesh extrusion parameters error", msg);
                            return false;
                        }

                        return true;
                    }

                    // All other parameter kinds are accepted once the kind check passes.
                    return true;
                });
            }
        }
    }
}
