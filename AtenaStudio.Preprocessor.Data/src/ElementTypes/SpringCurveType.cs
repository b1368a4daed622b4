/*
 * Sealed spring element type for curves of the geometric model. It passes the curve main type and
 * curve spring geometry to SpringType, then applies the curve spring defaults after the base ones.
 * Serialize writes its XML inside an element named by its SerializeName attribute.
 * DeserializeFromProject loads by reading an element into a freshly built default instance.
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
    [SerializeName("SpringCurveType")]
    [ClassDisplayString("Spring curve type")]
    public sealed class SpringCurveType : SpringType, ISerializableObject
    {
        public SpringCurveType(string name = null) : base(SpringMainType.SpringCurveType, ElementGeometryType.GeometryCurveSpring, name)
        {
            this.SetDefault();
            // Curve is the only geometric-model object kind recorded as this type's target.
            _targetGmType = GmObjectType.Curve;
        }
        public SpringCurveType(SpringCurveType type, CloneTypes cloneType) : base(type, cloneType)
        {

        }
        protected override void SetDefault()
        {
            base.SetDefault();
            // Six force entries, all with default components, applied after base.SetDefault.
            this.SetDefaultValues(SpringTypeConstants.DefaultValuesCurveSpring);
        }
        public override void Serialize(XmlWriter writer)
        {
            var atr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(atr.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static SpringCurveType DeserializeFromProject(XElement element)
        {
            var el = new SpringCurveType();
            el.DeserializeFrom(element);

            return el;
        }

        /// <summary>
        /// The copy constructor keeps the curve-specific class on the clone.
        /// </summary>
        public override ElementType CreateClone(CloneTypes type) => new SpringCurveType(this, type);
    }
}
