/*
 * Sealed interface element type for 3D geometry, built like the 2D type. Its constructor layers
 * the shared, interface and 3D defaults and rules, and sets a combined target of solids and 3D
 * interfaces. Serialize wraps the base XML in an element named by the SerializeName attribute.
 * DeserializeFromProject reads an element into a default-constructed instance, and CreateClone
 * copies through the clone constructor.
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
    [SerializeName("Interface3DType")]
    [ClassDisplayString("Interface 3D type")]
    public sealed class Interface3DType : InterfaceType, ISerializableObject
    {
        public Interface3DType(string name = null) : base(InterfaceMainType.Interface3D, ElementGeometryType.Geometry3D, name)
        {
            // The InterfaceType constructor has already reached this virtual override once, so the
            // defaults are applied a second time here.
            this.SetDefault();
            // Combines Solid and Interface3d with bitwise OR, so one value covers both object
            // kinds, unlike the single kind set by the 2D type.
            _targetGmType = GmObjectType.Solid | GmObjectType.Interface3d;
        }

        public Interface3DType(Interface3DType interface3DType, CloneTypes cloneType) : base(interface3DType, cloneType)
        {

        }

        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(InterfaceTypeConstants.RulesInterface3D);
        }
        protected override void SetDefault()
        {
            base.SetDefault();
            // The 3D values come after the generic and interface defaults.
            this.SetDefaultValues(InterfaceTypeConstants.DefaultValuesInterface3D);
        }

        public override void Serialize(XmlWriter writer)
        {
            var atr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(atr.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static Interface3DType DeserializeFromProject(XElement element)
        {
            var el = new Interface3DType();
            // DeserializeFrom reads on top of an instance whose defaults the parameterless
            // constructor has already set.
            el.DeserializeFrom(element);

            return el;
        }

        public override ElementType CreateClone(CloneTypes type) => new Interface3DType(this, type);
    }
}
