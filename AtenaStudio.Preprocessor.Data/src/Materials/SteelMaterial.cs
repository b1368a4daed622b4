/*
 * Describes the steel kind of material. The constructors pass MaterialType.Steel or copy an
 * existing steel material, CreateClone returns a new SteelMaterial, and Serialize writes the base
 * class content inside an XML element named by the SerializeName attribute.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using System.Xml;

namespace AtenaStudio.Preprocessor.Data.Materials
{
    [SerializeName("SteelMaterial")]
    [ClassDisplayString("Steel material")]
    public sealed class SteelMaterial : Material
    {
        public SteelMaterial(string name, bool isMine = false) : base(MaterialType.Steel, name, isMine)
        {
        }

        /// <summary>
        /// Copy constructor behind CreateClone; what is copied for each cloneType is up to the base
        /// constructor.
        /// </summary>
        public SteelMaterial(SteelMaterial steel, CloneTypes cloneType)
            : base(steel, cloneType)
        {
        }

        public override Material CreateClone(CloneTypes cloneType)
        {
            return new SteelMaterial(this, cloneType);
        }

        public override void Serialize(XmlWriter writer)
        {
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attr.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }
    }
}
