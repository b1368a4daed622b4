/*
 * Describes the soil-rock kind of material. The constructors pass MaterialType.SoilRock or copy an
 * existing one, CreateClone returns a new SoilRockMaterial, and Serialize writes the base class
 * content inside an XML element named by the SerializeName attribute.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using System.Xml;

namespace AtenaStudio.Preprocessor.Data.Materials
{
    [SerializeName("SoilRockMaterial")]
    [ClassDisplayString("Soil-rock material")]
    public sealed class SoilRockMaterial : Material
    {
        public SoilRockMaterial(string name, bool isMine = false) : base(MaterialType.SoilRock, name, isMine)
        {
        }

        /// <summary>
        /// Copy constructor behind CreateClone; what is copied for each cloneType is up to the base
        /// constructor.
        /// </summary>
        public SoilRockMaterial(SoilRockMaterial soilRock, CloneTypes cloneType)
            : base(soilRock, cloneType)
        {
        }

        public override Material CreateClone(CloneTypes cloneType)
        {
            return new SoilRockMaterial(this, cloneType);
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
