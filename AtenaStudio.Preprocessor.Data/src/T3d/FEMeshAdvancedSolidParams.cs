/*
 * Provides the solid-geometry variant of the advanced mesh parameters, which adds no settings of
 * its own. It wraps the inherited attributes in an XML element named from its SerializeName
 * attribute and clones itself through the copy constructor.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using System.Text;
using System.Xml;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    [SerializeName("FEMeshAdvancedSolidParams")]
    [ClassDisplayString("FE mesh advanced parameters for solids")]
    public sealed class FEMeshAdvancedSolidParams : FEMeshAdvancedParams
    {
        #region Constructors

        public FEMeshAdvancedSolidParams(string name = null) : base(GmObjectType.Solid, name)
        {
        }

        public FEMeshAdvancedSolidParams(FEMeshAdvancedSolidParams solidParams, CloneTypes cloneType) : base(solidParams, cloneType)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Emits no text for solids, not even the slave/master fragment.
        /// </summary>
        public override string T3dString(FeMeshFilter filter)
        {
            StringBuilder output = new StringBuilder();

            return output.ToString();
        }

        #endregion Methods

        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            // The element is opened before base.Serialize because the base writes only attributes,
            // and attributes need an open element to attach to.
            writer.WriteStartElement(attribute.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        #endregion Serialization

        #region ICreateClone<FEMeshAdvancedParams> Members

        /// <summary>
        /// Returns a new instance built by the copy constructor, so the clone keeps this type.
        /// </summary>
        public override FEMeshAdvancedParams CreateClone(CloneTypes cloneType)
        {
            return new FEMeshAdvancedSolidParams(this, cloneType);
        }

        #endregion
    }
}
