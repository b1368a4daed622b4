using System.Xml;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.Data.Materials
{
    /// <summary>
    /// The SerializeName value is the XML element name that Serialize writes for this material.
    /// Changing it alters the saved project format.
    /// </summary>
    [SerializeName("TransportMaterial")]
    [ClassDisplayString("Transport material")]
    public sealed class TransportMaterial : Material
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransportMaterial"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="isMine">Indicating whether the instance is mine.</param>
        public TransportMaterial(string name, bool isMine = false)
            : base(MaterialType.Transport, name, isMine)
        {
        }

        /// <summary>
        /// Copying constructor
        /// </summary>
        /// <param name="transport"></param>
        /// <param name="cloneType"></param>
        public TransportMaterial(TransportMaterial transport, CloneTypes cloneType)
            : base(transport, cloneType)
        { }

        /// <summary>
        /// Keeps the transport subtype on copy; cloneType is passed on to the base copy
        /// constructor.
        /// </summary>
        public override Material CreateClone(CloneTypes cloneType)
        {
            return new TransportMaterial(this, cloneType);
        }
        

        #region Methods

        /// <summary>
        /// Serialize instance to the XML file.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // Reads the element name from the runtime type's SerializeName attribute, so the base
            // data is wrapped in a "TransportMaterial" element.
            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(attribute.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }
        #endregion
    }
}
