using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Reinforcing element type.
    /// </summary>
    [ClassDisplayString("Reinforcing element solid type")]
    public abstract class RESolidType : REType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESolidType"/> class.
        /// </summary>
        public RESolidType(REMainType mainType, string name = null) : base(mainType, ElementGeometryType.Geometry3D, name)
        {
            // Solid reinforcement is assigned only to solid geometric objects.
            TargetGmType = GmObjectType.Solid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RESolidType"/> class.
        /// </summary>
        /// <param name="reSolidType">The element type to copy.</param>
        /// <param name="cloneType">Type of the clone.</param>
        public RESolidType(RECurveType reSolidType, CloneTypes cloneType) : base(reSolidType, cloneType) { }

        /// <summary>
        /// Gets value whether is valid materialType.
        /// </summary>
        public override bool ValidMaterials
        {
            get
            {
                // As for curve types, a solid reinforcement type needs a reinforcement material.
                return _material != null && _material is ReinforcementMaterial;
            }
        }
    }
}
