/*
 * Defines which reinforcement element types, geometry types and geometric-model targets each space
 * offers, together with default values and validation rules for reinforcement types. The getters
 * pick shared static arrays by SpaceType. GetAvailableREType first short-circuits Transport
 * analysis to an empty result. Rule collections are keyed by property name: Rules covers the
 * common material check, RulesBar and RulesMesh gate their calculator fields on
 * isCalculatorChecked, RulesTendon adds only a null rule on Material, and the axisymmetric rules
 * pin the normal direction components to 0.0. Both validators read shared state from
 * ActiveState.ValidatedObject and report through Validator.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Properties;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
    public static class RETypeConstants {

        #region Fields

        /// <summary>
        /// Empty dictionaries, so only tendons (TensionForce) receive a preset value. The readonly
        /// modifier protects the reference, not the contents.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues =
            new Dictionary<string, object> {
            };

        public static readonly Dictionary<string, object> DefaultValuesBar =
           new Dictionary<string, object> {
           };


        public static readonly Dictionary<string, object> DefaultValuesMesh =
           new Dictionary<string, object> {
           };

        /// <summary>
        /// Tendons start with a tension force of 0.0.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesTendon =
            new Dictionary<string, object> {
                { "TensionForce" , 0.0 },
            };

        public static readonly Dictionary<string, object> DefaultValuesAxisymmetricTypes =
            new Dictionary<string, object> {
            };

        #region Element types
        /// <summary>
        /// 2D and 3D share this one array instance, and it is returned by reference, so editing it
        /// changes the offer for both spaces.
        /// </summary>
        public static EntityDataTypes[] REType_2d_3d = {
            EntityDataTypes.RETendonType,
            EntityDataTypes.REBarType,
            EntityDataTypes.REMeshType,
        };

        /// <summary>
        /// Tendons are left out of the axisymmetric list; only truss and membrane are offered
        /// there.
        /// </summary>
        public static EntityDataTypes[] REType_Axisymetric = {
            EntityDataTypes.REBarType,
            EntityDataTypes.REMeshType,
        };

        #endregion // Element types

        #region Geometry types
        /// <summary>
        /// A single array serves all three spaces. Every reinforcement type is offered as truss or
        /// 2D geometry regardless of space.
        /// </summary>
        public static ElementGeometryType[] ElementGeometryTypes_2d_3d_Axisymmetric = {
            ElementGeometryType.GeometryTruss,
            ElementGeometryType.Geometry2D
        };
        #endregion // Geometry types

        // Target types

        public static GmObjectType[] GmTargetTypes_2d = new GmObjectType[] { GmObjectType.Curve, GmObjectType.Surface };
        /// <summary>
        /// Same contents as GmTargetTypes_2d but a separate array, so changing one space's targets
        /// does not affect the other.
        /// </summary>
        public static GmObjectType[] GmTargetTypes_3d = new GmObjectType[] { GmObjectType.Curve, GmObjectType.Surface };
        /// <summary>
        /// Axisymmetric reinforcement targets only curves, although the circumferential bar itself
        /// sets a point target.
        /// </summary>
        public static GmObjectType[] GmTargetTypes_Axisymmetric = new GmObjectType[] { GmObjectType.Curve };

        // Rules

        public static RulesCollection Rules = new RulesCollection() {
			{ "RebarPropertiesReference", new HashSet<RuleRecord>() {
				Rule.CallValidImmediate(),
			} },
			{ nameof(REType.Material), new HashSet<RuleRecord>() {
				Rule.IsNull(true,null, null),
                Rule.RecordMethodCall(ErrorType.Error, (t, p) => validateMaterial(t, p), null) ,
			} },
		};

        /// <summary>
        /// Calculator fields count only while the calculator is on (isCalculatorChecked is also
        /// their condition, as for the shell layers' calculator fields), so a bar or mesh typed
        /// without the calculator is not refused for the fields it does not use.
        /// </summary>
        public static RulesCollection RulesBar = new RulesCollection() {
			{ "UseVariableCrossSection", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ nameof(RECurveType.NumProfiles), new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ "MinCrossSectionArea", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,			
			} },
			{ "MaxCrossSectionArea", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ nameof(RECurveType.ProfileArea), new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ nameof(RECurveType.ProfileDiameter), new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
		};
        /// <summary>
        /// Mirrors RulesBar, but with MCRotationAngle and ReinforcingPercent instead of
        /// NumProfiles. Each rule is conditioned on isCalculatorChecked, which is false for any
        /// object that is not an RECurveType.
        /// </summary>
        public static RulesCollection RulesMesh = new RulesCollection() {
			{ "UseVariableCrossSection", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ "MCRotationAngle", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ "MinCrossSectionArea", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ "MaxCrossSectionArea", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ "ReinforcingPercent", new HashSet<RuleRecord>() {
				Rule.RecordMethodCall(ErrorType.Error, (t, p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ nameof(RECurveType.ProfileArea), new HashSet<RuleRecord> () {
				 Rule.RecordMethodCall(ErrorType.Error, (t,p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
			{ nameof(RECurveType.ProfileDiameter), new HashSet<RuleRecord> () {
				 Rule.RecordMethodCall(ErrorType.Error, (t,p) => isCalculatorChecked(t, p), Validation.EnabledUnchecked, isCalculatorChecked) ,
			} },
		};
        /// <summary>
        /// Tendon material gets only the null rule, not the class and validity check that
        /// validateMaterial performs in Rules.
        /// </summary>
        public static RulesCollection RulesTendon = new RulesCollection() {
			{ nameof(REType.Material), new HashSet<RuleRecord>() {
				Rule.IsNull(true,null, null),
			} },
		};

        /// <summary>
        /// Axisymmetric types must have both normal direction components equal to 0.0.
        /// </summary>
        public static RulesCollection RulesAxisymmetricTypes = new RulesCollection() {
			{ "DirNormJy", new HashSet<RuleRecord>() {
				Rule.RecordEqual(ErrorType.Error, 0.0, Validation.EnabledUnchecked) ,
			} },
			{ "DirNormJz", new HashSet<RuleRecord>() {
				Rule.RecordEqual(ErrorType.Error, 0.0, Validation.EnabledUnchecked) ,
			} },
		};

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Thermal analysis never offers reinforcement, so an empty array is returned for any
        /// space.
        /// </summary>
        public static EntityDataTypes[] GetAvailableREType(AnalysisType analysisType, SpaceType spaceType) {
            // The check runs before the space switch, so a Transport analysis returns a new empty
            // array even for a SpaceType that would otherwise throw.
            if (analysisType == AnalysisType.Transport) {
                return new EntityDataTypes[0];
            }

            // 3D and 2D yield tendon, bar and mesh; Axisymmetric yields bar and mesh.
            switch (spaceType) {
                case SpaceType.Atena3D:
                case SpaceType.Atena2D:
                    return REType_2d_3d;
                case SpaceType.Axisymmetric:
                    return REType_Axisymetric;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each space has its own target array: 3D and 2D have curve and surface, and Axisymmetric
        /// has curve only.
        /// </summary>
        public static GmObjectType[] GetAvailableGmTargetTypes(SpaceType spaceType) {
            switch (spaceType) {
                case SpaceType.Atena3D:
                    return GmTargetTypes_3d;
                case SpaceType.Atena2D:
                    return GmTargetTypes_2d;
                case SpaceType.Axisymmetric:
                    return GmTargetTypes_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Any space outside these three throws NotImplementedException.
        /// </summary>
        public static ElementGeometryType[] GetAvailableElementGeometryTypes(SpaceType spaceType) {
            switch (spaceType) {
                case SpaceType.Atena3D:
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return ElementGeometryTypes_2d_3d_Axisymmetric;
                default:
                    throw new NotImplementedException();
            }
        }

        #region Validations

        /// <summary>
        /// Acts as a rule condition. Returns false when the validated object is not an RECurveType,
        /// so the mesh rules using it are skipped for REMeshType.
        /// </summary>
        static bool isCalculatorChecked(ErrorType errorType, object param) {
            // The object is taken from ActiveState rather than from param, so the result depends
            // on which object the validator is currently processing.
            var parentObject = (ActiveState.ValidatedObject as RECurveType);
            if (parentObject == null) return false;
            return parentObject.IsCalculator;
        }

        /// <summary>
        /// Validates the param value as the material, unlike the interface version that reads it
        /// from the validated object.
        /// </summary>
        static bool validateMaterial(ErrorType errorType, object param) {
            // Cleared first so a failed run reports only its own message.
            Validator.ClearMessages();

            // A null param and a param of a non-Material type both end up null here, so both
            // produce the NotNullRequired message.
            var material = param as Materials.Material;
            if (material == null) {
                Validator.BuildMessages(errorType, Validation.NotNullRequired);
                return false;
            }

            // Reinforcement, steel and elastic materials are accepted, yet the error names only
            // ReinforcementMaterial.
            if (material is ReinforcementMaterial || material is SteelMaterial || material is ElasticMaterial) {
                //check the validity of the material
                var old = ActiveState.ValidatedObject;
                // The validated object is saved and restored around the material's IsValid, so the
                // remaining reinforcement rules keep seeing the reinforcement type.
                bool isMaterialValid = material.IsValid;
                ActiveState.ValidatedObject = old;
                if (!isMaterialValid) {
                    Validator.BuildMessages(errorType, Validation.ValueValid);
                    return false;
                }
            } else {
                // Reached for any non-null Material that is not one of the three accepted classes.
                Validator.BuildMessages(errorType, string.Format(Validation.MustBETypeOf, AttributeHelper.GetClassDisplayString(typeof(ReinforcementMaterial))));
                return false;
            }


            return true;
        }

        #endregion // Validations
        #endregion // Methods
    }
}
