/*
 * Describes the resource kind of material. The constructors pass MaterialType.Resource or copy an
 * existing resource according to cloneType, CreateClone returns a new ResourceMaterial, and
 * Serialize wraps the base class output in an XML element named by the SerializeName attribute.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using System.Xml;

namespace AtenaStudio.Preprocessor.Data.Materials
{
    [ClassDisplayString("Resource material")]
    [SerializeName("ResourceMaterial")]
    public class ResourceMaterial : Material
    {
        public ResourceMaterial(string name, bool isMine = false) : base(MaterialType.Resource, name, isMine)
        {
        }

        public ResourceMaterial(ResourceMaterial resource, CloneTypes cloneType)
            : base(resource, cloneType)
        {
        }

        public override Material CreateClone(CloneTypes cloneType)
        {
            return new ResourceMaterial(this, cloneType);
        }

        public override void Serialize(XmlWriter writer)
        {
            // Uses GetType rather than a fixed type, since this class is not sealed and may have
            // subclasses.
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attr.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }
    }
}
