/*
 * Sealed spring element type for points of the geometric model. It passes the point main type and
 * point spring geometry to SpringType, then applies the point spring defaults after the base ones.
 * Serialize wraps the base XML in an element named by the SerializeName attribute.
 * DeserializeFromProject reads an element into a default-constructed instance.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [SerializeName("SpringPointType")]
    [ClassDisplayString("Spring point type")]
    public sealed class SpringPointType : SpringType, ISerializableObject
    {
        public SpringPointType(string name = null) : base(SpringMainType.SpringPointType, ElementGeometryType.GeometryPointSpring, name)
        {
            this.SetDefault();
            // Point is the single target object kind.
            _targetGmType = GmObjectType.Point;
        }
        public SpringPointType(SpringPointType type, CloneTypes cloneType) : base(type, cloneType)
        {

        }
        protected override void SetDefault()
        {
            base.SetDefault();
            // Unlike curve and surface springs, these defaults set local directions 1 to 4 to a
            // component of 1 in ConcentratedForce_F units. They also add global and rotational
            // entries.
            this.SetDefaultValues(SpringTypeConstants.DefaultValuesPointSpring);
        }
        public override void Serialize(XmlWriter writer)
        {
            var atr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(atr.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static SpringPointType DeserializeFromProject(XElement element)
        {
            var el = new SpringPointType();
            // The parameterless constructor has set defaults before the element is read.
            el.DeserializeFrom(element);

            return el;
        }

        /// <summary>
        /// The copy constructor keeps the point-specific class on the clone.
        /// </summary>
        public override ElementType CreateClone(CloneTypes type) => new SpringPointType(this, type);
    }
}
