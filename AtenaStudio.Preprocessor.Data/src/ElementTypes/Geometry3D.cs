/*
 * Describes a three-dimensional element geometry: new instances take the 3D default values,
 * validation adds the 3D rules to the inherited ones, and output wraps or extends what the base
 * geometry produces. XML writing nests the base content inside its own element, cloning goes
 * through the copy constructor, and the input-file text appends a 3D type marker.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [ClassDisplayString("3D geometry")]
    [SerializeName("Geometry3D")]
    public sealed class Geometry3D : ElementGeometry
    {

        public Geometry3D(ElementType elType) : base(ElementGeometryType.Geometry3D, elType)
        {
            // Only this constructor applies the 3D defaults; the copy constructor leaves values to
            // the base copy.
            SetDefault();
        }

        public Geometry3D(Geometry3D geometry, CloneTypes type) : base(geometry, type)
        {
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(ElementGeometryConstants.DefaultValues3D);
        }

        protected override void SetRules()
        {
            // Inherited rules come first and the 3D rules are appended after them.
            base.SetRules();
            _rules.Append(ElementGeometryConstants.Rules3D);
        }

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the class, here
            // "Geometry3D".
            var serializeAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);

            writer.WriteStartElement(serializeAttribute.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public override ElementGeometry CreateClone(CloneTypes type)
        {
            return new Geometry3D(this, type);
        }


        public override string InpString(int id)
        {
            StringBuilder sb = new StringBuilder();

            // For id 5 the result is the base text for 5, then TYPE "3D" ; and a line break.
            sb.AppendLine(base.InpString(id) + " TYPE \"3D\" ;");

            return sb.ToString();
        }


        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
        }
    }
}
