namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using AtenaStudio.Common.Validation;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Settings;
    using System.Collections.Generic;

    /// <summary>
    /// Lookup tables of the types offered for each analysis space. The arrays are public mutable
    /// fields, and the getters return them as they are, not copies.
    /// </summary>
    public static class BETypeConstants
    {
        #region Fields

        public static readonly Dictionary<string, object> DefaultValues;

        #endregion

        #region Properties

        #region Eidos Types

        public static EntityDataTypes[] BETypes_2d_3d_Axisymmetric;

        public static ElementGeometryType[] ElementGeometryTypes_3d;

        public static ElementGeometryType[] ElementGeometryTypes_2d;

        public static ElementGeometryType[] ElementGeometryTypes_Axisymmetric;

        public static GmObjectType[] GeometryTargetTypes_2d;
        public static GmObjectType[] GeometryTargetTypes_3d;

        #endregion

        #region Rules

        public static RulesCollection Rules;

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// All three supported spaces share one element type array, so changing it affects 3D, 2D
        /// and axisymmetric models alike.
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
            // Any space type other than the three listed throws, so a new SpaceType value needs a
            // case here.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Each space has its own geometry array; an unlisted space type throws.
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

                // Axisymmetric models reuse the 2D target list.
                case SpaceType.Axisymmetric:
                    return GeometryTargetTypes_2d;
            }

            // Any space type other than the three listed throws, so a new SpaceType value needs a
            // case here.
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
