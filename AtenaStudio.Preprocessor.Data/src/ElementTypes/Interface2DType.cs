/*
 * Sealed interface element type for 2D geometry. Building one layers the shared, interface and 2D
 * defaults and rules. Saving wraps the base XML in an element named by the SerializeName
 * attribute. Loading fills a default-constructed instance from the element, and copying goes
 * through CreateClone and the clone constructor.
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
    [SerializeName("Interface2DType")]
    [ClassDisplayString("Interface 2D type")]
    public sealed class Interface2DType : InterfaceType, ISerializableObject
    {
        public Interface2DType(string name = null) : base(InterfaceMainType.Interface2D, ElementGeometryType.Geometry2D, name)
        {
            // This runs after the InterfaceType constructor, which has already reached this
            // virtual override once. This call applies the layered defaults again after the base
            // constructor finishes.
            this.SetDefault();
            // Records Interface2d as the only geometric-model object kind this type targets.
            _targetGmType = GmObjectType.Interface2d;
        }

        public Interface2DType(Interface2DType type, CloneTypes cloneType) : base(type, cloneType)
        {

        }

        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(InterfaceTypeConstants.RulesInterface2D);
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            // The 2D values are applied after the generic and interface defaults that
            // base.SetDefault sets.
            this.SetDefaultValues(InterfaceTypeConstants.DefaultValuesInterface2D);
        }

        public override void Serialize(XmlWriter writer)
        {
            // Reads the tag name from the attribute on the runtime type, here "Interface2DType".
            var atr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(atr.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static Interface2DType DeserializeFromProject(XElement element)
        {
            var el = new Interface2DType();
            el.DeserializeFrom(element);

            return el;
        }

        /// <summary>
        /// The copy constructor keeps the concrete 2D class on the clone.
        /// </summary>
        public override ElementType CreateClone(CloneTypes type) => new Interface2DType(this, type);
    }
}
