/*
 * Holds per-space lookup tables for building-element types: which element-type entities are
 * offered, which element geometry types are allowed and which geometric object kinds can be
 * targeted. Each Get method maps a SpaceType to one of the static arrays and throws
 * NotImplementedException for any space type other than Atena3D, Atena2D and Axisymmetric. The
 * arrays are returned by reference, so every caller shares the same instance, and a change made
 * through one caller is seen by all.
 */
namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using AtenaStudio.Common.Validation;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Settings;
    using System.Collections.Generic;

    public static class BETypeConstants
    {
        #region Fields

        /// <summary>
        /// Starts empty; no default values are registered here.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues =
            new Dictionary<string, object> {
            };

        #endregion

        #region Properties

        #region Eidos Types

        /// <summary>
        /// Fifteen entity types; this same array is offered unchanged in all three supported space
        /// types.
        /// </summary>
        public static EntityDataTypes[] BETypes_2d_3d_Axisymmetric = {
            EntityDataTypes.BEBeamType,
            EntityDataTypes.BEChimneyType,
            EntityDataTypes.BEColumnType,
            EntityDataTypes.BECoveringType,
            EntityDataTypes.BECurtainWallType,
            EntityDataTypes.BEFootingType,
            EntityDataTypes.BEMemberType,
            EntityDataTypes.BEPileType,
            EntityDataTypes.BEPlateType,
            EntityDataTypes.BEProxyType,
            EntityDataTypes.BERailingType,
            EntityDataTypes.BERampFlightType,
            EntityDataTypes.BESlabType,
            EntityDataTypes.BEStairFlightType,
            EntityDataTypes.BEWallType,
        };

        /// <summary>
        /// A 1D beam on curves, a plate or a layered shell on surfaces, and a solid, a 3D beam or
        /// a 3D shell on solids; the 2D spaces have no solids.
        /// </summary>
        public static ElementGeometryType[] ElementGeometryTypes_3d = {
            ElementGeometryType.GeometryBeam1D,
            ElementGeometryType.Geometry2D,
            ElementGeometryType.GeometryShell2D,
            ElementGeometryType.Geometry3D,
            ElementGeometryType.GeometryBeam3D,
            ElementGeometryType.GeometryShell3D,
        };

        /// <summary>
        /// The first three entries of the 3D list, without the solid-based geometry types.
        /// </summary>
        public static ElementGeometryType[] ElementGeometryTypes_2d = {
            ElementGeometryType.GeometryBeam1D,
            ElementGeometryType.Geometry2D,
            ElementGeometryType.GeometryShell2D,
        };

        /// <summary>
        /// Same contents as the 2D list, but a separate array instance.
        /// </summary>
        public static ElementGeometryType[] ElementGeometryTypes_Axisymmetric = {
            ElementGeometryType.GeometryBeam1D,
            ElementGeometryType.Geometry2D,
            ElementGeometryType.GeometryShell2D,
        };

        /// <summary>
        /// Serves both the 2D and the axisymmetric space; the 3D list below adds only Solid.
        /// </summary>
        public static GmObjectType[] GeometryTargetTypes_2d = { GmObjectType.Curve, GmObjectType.Surface };
        public static GmObjectType[] GeometryTargetTypes_3d = { GmObjectType.Curve, GmObjectType.Surface, GmObjectType.Solid };

        #endregion

        #region Rules

        /// <summary>
        /// Empty rules collection.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection() {
        };

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Every handled case returns the same array, so the switch only separates supported space
        /// types from the ones that throw below.
        /// </summary>
        public static EntityDataTypes[] GetAvailableBETypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return BETypes_2d_3d_Axisymmetric;

                case SpaceType.Atena2D:
                    return BETypes_2d_3d_Axisymmetric;

                case SpaceType.Axisymmetric:
                    return BETypes_2d_3d_Axisymmetric;
            }
            // Reached for any SpaceType value that has no case above.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Each supported space gets its own array; for example, Atena2D yields GeometryBeam1D,
        /// Geometry2D and GeometryShell2D.
        /// </summary>
        public static ElementGeometryType[] GetAvailableElementGeometryTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return ElementGeometryTypes_3d;

                case SpaceType.Atena2D:
                    return ElementGeometryTypes_2d;

                case SpaceType.Axisymmetric:
                    return ElementGeometryTypes_Axisymmetric;
            }

            // Reached for any SpaceType value that has no case above.
            throw new System.NotImplementedException();
        }

        public static GmObjectType[] GetAvailableGmTargetTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return GeometryTargetTypes_3d;

                case SpaceType.Atena2D:
                    return GeometryTargetTypes_2d;

                case SpaceType.Axisymmetric:
                    // Axisymmetric reuses the 2D target list, so it yields only Curve and Surface.
                    return GeometryTargetTypes_2d;
            }

            // Reached for any SpaceType value that has no case above.
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
