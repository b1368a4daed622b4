/*
 * Static tables that describe spring element types. They hold default force entries per spring
 * geometry, the spring kinds, geometric-model targets and element geometry kinds allowed in each
 * analysis space, and the input rules for force components. The spring subclasses pass the default
 * dictionaries to SetDefaultValues from their SetDefault overrides, and the Get methods map a
 * SpaceType to one of the space-specific arrays. Each dictionary key is a property path built with
 * nameof, such as "Force.ForceLocalDirection1", paired with a SpringForce of the matching force
 * type. Atena2D and Axisymmetric share every array, and Atena3D has its own.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public static class SpringTypeConstants
    {
        #region Default values

        /// <summary>
        /// Generic spring defaults: six entries, for the local radial direction and local
        /// directions 5, 6, 1, 2 and 3, each with a default-constructed SpringForceComponent. Key
        /// and SpringForceType name the same direction, so "Force.ForceLocalDirection5" maps to a
        /// force of type ForceLocalDirection5.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesSpring = new Dictionary<string, object>()
        {
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalRadialDirection)}",
                new SpringForce(SpringForceType.ForceLocalRadialDirection, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection5)}",
                new SpringForce(SpringForceType.ForceLocalDirection5, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection6)}",
                new SpringForce(SpringForceType.ForceLocalDirection6, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection1)}",
                new SpringForce(SpringForceType.ForceLocalDirection1, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection2)}",
                new SpringForce(SpringForceType.ForceLocalDirection2, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection3)}",
                new SpringForce(SpringForceType.ForceLocalDirection3, new SpringForceComponent()) },
        };

        /// <summary>
        /// Point spring defaults hold sixteen entries: local directions 1 to 6, global X, Y and Z,
        /// and rotational local directions 9, 4 to 6 and 1 to 3. Only local directions 1 to 4 get a
        /// component built as (1, ConcentratedForce_F); the rest use the default component. Unlike
        /// the generic, curve and surface tables, this one has no radial entry.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesPointSpring = new Dictionary<string, object>()
        {
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection1)}",
                new SpringForce(SpringForceType.ForceLocalDirection1, new SpringForceComponent(1, AtenaStudio.Preprocessor.Settings.UnitType.ConcentratedForce_F))},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection2)}",
                new SpringForce(SpringForceType.ForceLocalDirection2, new SpringForceComponent(1, AtenaStudio.Preprocessor.Settings.UnitType.ConcentratedForce_F))},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection3)}",
                new SpringForce(SpringForceType.ForceLocalDirection3, new SpringForceComponent(1, AtenaStudio.Preprocessor.Settings.UnitType.ConcentratedForce_F))},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection4)}",
                new SpringForce(SpringForceType.ForceLocalDirection4, new SpringForceComponent(1, AtenaStudio.Preprocessor.Settings.UnitType.ConcentratedForce_F))},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection5)}",
                new SpringForce(SpringForceType.ForceLocalDirection5, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection6)}",
                new SpringForce(SpringForceType.ForceLocalDirection6, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceGlobalDirectionX)}",
                new SpringForce(SpringForceType.ForceGlobalDirectionX, new SpringForceComponent())  },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceGlobalDirectionY)}",
                new SpringForce(SpringForceType.ForceGlobalDirectionY, new SpringForceComponent())  },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceGlobalDirectionZ)}",
                new SpringForce(SpringForceType.ForceGlobalDirectionZ, new SpringForceComponent())  },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection9)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection9, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection4)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection4, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection5)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection5, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection6)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection6, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection1)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection1, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection2)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection2, new SpringForceComponent()) },
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceRotationLocalDirection3)}",
                new SpringForce(SpringForceType.ForceRotationLocalDirection3, new SpringForceComponent()) }, };

        /// <summary>
        /// Curve spring defaults list the same six keys, in the same order, as DefaultValuesSpring,
        /// each with a default component.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesCurveSpring = new Dictionary<string, object>()
        {
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalRadialDirection)}",
                new SpringForce(SpringForceType.ForceLocalRadialDirection, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection5)}",
                new SpringForce(SpringForceType.ForceLocalDirection5, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection6)}",
                new SpringForce(SpringForceType.ForceLocalDirection6, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection1)}",
                new SpringForce(SpringForceType.ForceLocalDirection1, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection2)}",
                new SpringForce(SpringForceType.ForceLocalDirection2, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection3)}",
                new SpringForce(SpringForceType.ForceLocalDirection3, new SpringForceComponent())},
        };

        /// <summary>
        /// Surface spring defaults match the curve table key for key.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesSurfaceSpring = new Dictionary<string, object>()
        {
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalRadialDirection)}",
                new SpringForce(SpringForceType.ForceLocalRadialDirection, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection5)}",
                new SpringForce(SpringForceType.ForceLocalDirection5, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection6)}",
                new SpringForce(SpringForceType.ForceLocalDirection6, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection1)}",
                new SpringForce(SpringForceType.ForceLocalDirection1, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection2)}",
                new SpringForce(SpringForceType.ForceLocalDirection2, new SpringForceComponent())},
            { $"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceLocalDirection3)}",
                new SpringForce(SpringForceType.ForceLocalDirection3, new SpringForceComponent())},
        };
        #endregion Default values

        /// <summary>
        /// Spring entity kinds offered in Atena2D and Axisymmetric spaces. The 3D array below holds
        /// the same three entries in the same order.
        /// </summary>
        public static  EntityDataTypes[] SpringTypes_2d_Axisymmetric =
        {
            EntityDataTypes.SpringSurfaceType,
            EntityDataTypes.SpringCurveType,
            EntityDataTypes.SpringPointType,
        };

        public static  EntityDataTypes[] SpringTypes_3d =
        {
            EntityDataTypes.SpringSurfaceType,
            EntityDataTypes.SpringCurveType,
            EntityDataTypes.SpringPointType,
        };
        /// <summary>
        /// Maps each entity kind to the SpringMainType member of the same name. For example,
        /// EntityDataTypes.SpringCurveType becomes the text "SpringCurveType" and then
        /// SpringMainType.SpringCurveType. A name missing from SpringMainType makes Enum.Parse
        /// throw during static initialization, which shows up as a TypeInitializationException on
        /// first use of the class. Static fields initialize in textual order, so the source arrays
        /// must stay declared above this line.
        /// </summary>
        public static SpringMainType[] SpringMainTypes_2d_Axisymmetric =
            SpringTypes_2d_Axisymmetric.Select(x => System.Enum.Parse<SpringMainType>(x.ToString())).ToArray();
        /// <summary>
        /// The same name mapping for the 3D list gives the surface, curve and point spring main
        /// types.
        /// </summary>
        public static SpringMainType[] SpringMainTypes_3d =
            SpringTypes_3d.Select(x => System.Enum.Parse<SpringMainType>(x.ToString())).ToArray();

        /// <summary>
        /// The 2D and axisymmetric geometric-model targets are curves and points; Surface appears
        /// only in the 3D list below.
        /// </summary>
        public static GmObjectType[] GmTargetTypes_2d_Axisymmetric =
        {
            GmObjectType.Curve,
            GmObjectType.Point,
        };

        /// <summary>
        /// The 3D targets add Surface ahead of Curve and Point.
        /// </summary>
        public static GmObjectType[] GmTargetTypes_3d =
        {
            GmObjectType.Surface,
            GmObjectType.Curve,
            GmObjectType.Point,
        };

        /// <summary>
        /// Element geometry kinds for 2D and axisymmetric springs. Unlike the target list, this one
        /// includes the surface spring geometry.
        /// </summary>
        public static ElementGeometryType[] ElementGeometryTypes_2d_Axisymmetric =
{
            ElementGeometryType.GeometrySurfaceSpring,
            ElementGeometryType.GeometryCurveSpring,
            ElementGeometryType.GeometryPointSpring,
        };

        /// <summary>
        /// 3D element geometry kinds, identical in content and order to the 2D list.
        /// </summary>
        public static ElementGeometryType[] ElementGeometryTypes_3d =
        {
            ElementGeometryType.GeometrySurfaceSpring,
            ElementGeometryType.GeometryCurveSpring,
            ElementGeometryType.GeometryPointSpring,
        };

        #region Rules

        /// <summary>
        /// Input rules keyed by property path, each entry giving the path, a prompt and a
        /// description of valid input. Table numbers must be non-negative integers, and values any
        /// valid number.
        /// </summary>
        public static RulesCollection RulesSpring = new RulesCollection()
        {
            { $@"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceComponent)}.{nameof(SpringForceComponent.Tables)}", "Enter the table number.", "Non-negative integer number."},
            { $@"{nameof(SpringType.Force)}.{nameof(SpringForce.ForceComponent)}.{nameof(SpringForceComponent.Values)}", "Enter the value.", "Valid number."},
        }; 
        #endregion Rules

        /// <summary>
        /// Atena3D selects the 3D array, Axisymmetric and Atena2D fall through to the shared 2D
        /// array, and any other SpaceType throws. The shared static array itself is returned, so
        /// writing into it changes what every later caller sees.
        /// </summary>
        public static EntityDataTypes[] GetAvailableSpringTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return SpringTypeConstants.SpringTypes_3d;
                case SpaceType.Axisymmetric:
                case SpaceType.Atena2D:
                    return SpringTypeConstants.SpringTypes_2d_Axisymmetric;
                // Any SpaceType besides the three handled lands here, so a new space needs a case
                // in each of the four Get methods.
                default:
                    throw new System.NotImplementedException();
            }
        }
        /// <summary>
        /// Same space mapping as GetAvailableSpringTypes, but returns the parsed SpringMainType
        /// arrays.
        /// </summary>
        public static SpringMainType[] GetAvailableSpringMainTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return SpringTypeConstants.SpringMainTypes_3d;
                case SpaceType.Axisymmetric:
                case SpaceType.Atena2D:
                    return SpringTypeConstants.SpringMainTypes_2d_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }
        /// <summary>
        /// Atena2D or Axisymmetric yields two targets, Curve and Point; Atena3D yields three, with
        /// Surface first.
        /// </summary>
        public static GmObjectType[] GetAvailableGmTargetTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return SpringTypeConstants.GmTargetTypes_3d;
                case SpaceType.Axisymmetric:
                case SpaceType.Atena2D:
                    return SpringTypeConstants.GmTargetTypes_2d_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }
        /// <summary>
        /// Same mapping for element geometry kinds; both branches yield three entries in the order
        /// surface, curve, point.
        /// </summary>
        public static ElementGeometryType[] GetAvailableElementGeometryTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return SpringTypeConstants.ElementGeometryTypes_3d;
                case SpaceType.Axisymmetric:
                case SpaceType.Atena2D:
                    return SpringTypeConstants.ElementGeometryTypes_2d_Axisymmetric;
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
