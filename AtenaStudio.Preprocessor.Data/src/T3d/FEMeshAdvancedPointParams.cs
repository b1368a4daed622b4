using System.Xml;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    /// <summary>
    /// A class with FE mesh size parameters for points
    /// </summary>
    [SerializeName("FEMeshAdvancedPointParams")]
    [ClassDisplayString("FE mesh size parameters for points")]
    public sealed class FEMeshAdvancedPointParams : FEMeshAdvancedParams
    {
        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the FEMeshAdvancedPointParams
        /// </summary>
        /// <param name="name">FE mesh parameters name</param>
        public FEMeshAdvancedPointParams(string name = null) : base(GmObjectType.Point, name) { }

        /// <summary>
        /// Initializes a new instance of the FEMeshAdvancedPointParams
        /// </summary>
        /// <param name="pointParams">The source object from which to perform cloning</param>
        /// <param name="cloneType">Type of cloning</param>
        public FEMeshAdvancedPointParams(FEMeshAdvancedPointParams pointParams, CloneTypes cloneType) :
            base(pointParams, cloneType) { }

        #endregion CONSTRUCTORS

        #region METHODS
        /// <summary>
        /// Creates an instance of system string for T3d
        /// </summary>
        /// <returns>System string</returns>
        public override string T3dString(FeMeshFilter filter)
        {
            // Point parameters carry no settings of their own beyond the shared slave/master part.
            return T3dSlaveMasterString();
        }

        /// <summary>
        /// Serializes the FEMeshAdvancedPointParams to the specified writer
        /// </summary>
        /// <param name="writer">XmlTextWriter for the serialization</param>
        public override void Serialize(XmlWriter writer)
        {
            var classAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());

            // The element name comes from the SerializeName attribute. Only the base attributes
            // are written, and nothing point-specific is added.
            writer.WriteStartElement(classAttribute.Name);
            base.Serialize(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The copy constructor adds no fields, so cloning copies only what the base copies.
        /// </summary>
        public override FEMeshAdvancedParams CreateClone(CloneTypes cloneType)
        {
            return new FEMeshAdvancedPointParams(this, cloneType);
        }
        #endregion METHODS
    }
}
