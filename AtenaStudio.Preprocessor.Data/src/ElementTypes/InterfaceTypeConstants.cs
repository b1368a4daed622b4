/*
 * Holds the per-space option lists and validation rules for interface element types. Each getter
 * maps a SpaceType to a shared static array. Atena3D gets the 2D and 3D interface variants, while
 * Atena2D and Axisymmetric share the 2D-only arrays. Any other space throws. RulesInterface ties
 * the Material property to validateMaterial, which reads the interface under validation from
 * ActiveState and reports failures through Validator messages. The default-value dictionaries and
 * the 2D/3D rule collections are empty, so they add no defaults or rules.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
    /// <summary>
    /// Immutable label whose Name is fixed by the constructor and never changes afterwards.
    /// </summary>
    public sealed class ElementTypeGroupLabel {
        public ElementTypeGroupLabel(string name) {
            Name = name;
        }

        public string Name { get; }
    }

    public static class InterfaceTypeConstants {
        #region Fields

        /// <summary>
        /// Only the reference is readonly: the dictionary is one shared instance, so anything added
        /// to it affects every later reader.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesInterface =
            new Dictionary<string, object> {
            };

        public static readonly Dictionary<string, object> DefaultValuesInterface2D =
            new Dictionary<string, object> {
            };

        public static readonly Dictionary<string, object> DefaultValuesInterface3D =
            new Dictionary<string, object> {
            };

        /// <summary>
        /// These arrays are returned by reference from the getters below, so a caller that writes
        /// into a returned array changes it for every later caller. In the 3D lists, the 2D variant
        /// comes first and the 3D variant second.
        /// </summary>
        public static EntityDataTypes[] InterfaceTypes_2d_Axisymmetric = {
            EntityDataTypes.Interface2DType,
        };

        public static EntityDataTypes[] InterfaceTypes_3d = {
            EntityDataTypes.Interface2DType,
            EntityDataTypes.Interface3DType,
        };

        public static ElementGeometryType[] ElementGeometryTypes_2d_Axisymmetric = {
            ElementGeometryType.Geometry2D
        };

        public static ElementGeometryType[] ElementGeometryTypes_3d = {
            ElementGeometryType.Geometry2D,
            ElementGeometryType.Geometry3D
        };

        public static InterfaceMainType[] InterfaceMainTypes_2d_Axisymmetric = {
            InterfaceMainType.Interface2D
        };

        public static InterfaceMainType[] InterfaceMainTypes_3d = {
            InterfaceMainType.Interface2D,
            InterfaceMainType.Interface3D
        };

        // Target types

        public static GmObjectType[] GmTargetTypes_3d = new GmObjectType[] { GmObjectType.Interface2d, GmObjectType.Interface3d };
        /// <summary>
        /// Shared by Atena2D and Axisymmetric in GetAvailableGmTargetTypes, so both spaces offer
        /// only the 2D interface target.
        /// </summary>
        public static GmObjectType[] GmTargetTypes_2d_Axisymmetric = new GmObjectType[] { GmObjectType.Interface2d };

        // Rules

        public static RulesCollection RulesInterface = new RulesCollection() {
            { nameof(InterfaceType.Material), new HashSet<RuleRecord> {
                        Rule.Record(ErrorType.Error, Rule.MethodCall((e,p)=> validateMaterial(e, p))),
                    } },
        };


        /// <summary>
        /// Empty collections, so interface subtypes get no rules beyond those in RulesInterface.
        /// </summary>
        public static RulesCollection RulesInterface2D = new RulesCollection {
        };

        public static RulesCollection RulesInterface3D = new RulesCollection {
        };

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Space2D and Axissymetric share the 2D interface target list; any other space value
        /// throws NotImplementedException, so a new SpaceType needs a case here and in the three
        /// methods below.
        /// </summary>
        public static GmObjectType[] GetAvailableGmTargetTypes(SpaceType spaceType) {
            // Atena2D and Axisymmetric fall through to the same return, so they can never offer
            // different interface targets without splitting this case.
            switch (spaceType) {
                case SpaceType.Atena3D:
                    return GmTargetTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return GmTargetTypes_2d_Axisymmetric;
                default:
                    // Reached for any SpaceType value not listed above, including values cast from
                    // out-of-range integers.
                    throw new System.NotImplementedException();
            }
        }
        public static ElementGeometryType[] GetAvailableElementGeometryTypes(SpaceType spaceType) {
            switch (spaceType) {
                case SpaceType.Atena3D:
                    return ElementGeometryTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return ElementGeometryTypes_2d_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }
        /// <summary>
        /// The index of each entry is expected to match GetAvailableElementGeometryTypes and
        /// GetAvailableInterfaceTypes for the same space, since all three arrays are built in the
        /// same order.
        /// </summary>
        public static InterfaceMainType[] GetAvailableInterfaceMainTypes(SpaceType spaceType) {
            switch (spaceType) {
                case SpaceType.Atena3D:
                    return InterfaceMainTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return InterfaceMainTypes_2d_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }
        public static EntityDataTypes[] GetAvailableInterfaceTypes(SpaceType spaceType) {
            switch (spaceType) {
                case SpaceType.Atena3D:
                    return InterfaceTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return InterfaceTypes_2d_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }


        #region Validations
        /// <summary>
        /// Reads the interface from ActiveState.ValidatedObject, not from param, so it assumes the
        /// object being validated is an InterfaceType; any other object makes parentObject null and
        /// the Material access throws.
        /// </summary>
        static bool validateMaterial(ErrorType errorType, object param) {
            // Messages are cleared before any check so that the result reflects only this call and
            // not an earlier rule's output.
            Validator.ClearMessages();

            var parentObject = (ActiveState.ValidatedObject as InterfaceType);
            if (parentObject.Material == null) {
                // The errorType passed in comes from the rule record, which for Material is
                // ErrorType.Error.
                Validator.BuildMessages(errorType, Validation.NotNullRequired);
                return false;
            }

            // A non-null material of the wrong class is rejected before its IsValid runs, so only
            // interface materials get validated here.
            if (!(parentObject.Material is InterfaceMaterial)) {
                // The message names the required class through its display string rather than the
                // raw type name.
                Validator.BuildMessages(errorType, string.Format(Validation.MustBETypeOf, AttributeHelper.GetClassDisplayString(typeof(InterfaceMaterial))));
                return false;
            }

            //check the validity of the material
            var old = ActiveState.ValidatedObject;
            // The interface is saved and put back around IsValid so that, whatever the material's
            // own validation leaves in ActiveState.ValidatedObject, the following rules for this
            // interface still see the interface.
            bool isMaterialValid = parentObject.Material.IsValid;
            ActiveState.ValidatedObject = old;
            if (!isMaterialValid) {
                Validator.BuildMessages(errorType, Validation.ValueValid);
                return false;
            }

            return true;
        }

        #endregion // Validations

        #endregion // Methods
    }
}
