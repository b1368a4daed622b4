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
    [SerializeName("FEMeshSizePointParams")]
    [ClassDisplayString("FE mesh size parameters for points")]
    public sealed class FEMeshSizePointParams : FEMeshSizeParams
    {
        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the FEMeshSizePointParams
        /// </summary>
        /// <param name="name">FE mesh parameters name</param>
        public FEMeshSizePointParams(string name = null) : base(GmObjectType.Point, name) { }

        /// <summary>
        /// Initializes a new instance of the FEMeshSizePointParams
        /// </summary>
        /// <param name="pointParams">The source object from which to perform cloning</param>
        /// <param name="cloneType">Type of cloning</param>
        public FEMeshSizePointParams(FEMeshSizePointParams pointParams, CloneTypes cloneType) :
            base(pointParams, cloneType) { }

        #endregion CONSTRUCTORS

        #region PROPERTIES
        /// <summary>
        /// Gets an equidistant (like ogerr2, ogerr3)
        /// </summary>
        public override bool Equidistant
        {
            // Point size parameters always report non-equidistant, because a point has no length
            // to divide.
            get { return false; }
        }
        #endregion PROPERTIES

        #region METHODS
        /// <summary>
        /// Creates an instance of system string for T3d
        /// </summary>
        /// <returns>System string</returns>
        public override string T3dString(FeMeshFilter filter)
        {
            // Point size output is the base size text, with nothing added for points.
            return base.T3dString(filter);
        }

        /// <summary>
        /// Serializes the FEMeshSizePointParams to the specified writer
        /// </summary>
        /// <param name="writer">XmlTextWriter for the serialization</param>
        public override void Serialize(XmlWriter writer)
        {
            var classAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());

            // The element name comes from the SerializeName attribute. Renaming it breaks loading
            // of saved files.
            writer.WriteStartElement(classAttribute.Name);
            base.Serialize(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The copy constructor adds no fields, so the clone holds only what the base copies.
        /// </summary>
        public override FEMeshSizeParams CreateClone(CloneTypes cloneType)
        {
            return new FEMeshSizePointParams(this, cloneType);
        }
        #endregion METHODS
    }
}
