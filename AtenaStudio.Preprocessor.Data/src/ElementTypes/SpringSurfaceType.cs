/*
 * Sealed spring element type for surfaces of the geometric model. It passes the surface main type
 * and surface spring geometry to SpringType, then applies the surface spring defaults after the
 * base ones. Serialize wraps the base XML in an element named by the SerializeName attribute.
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
    [SerializeName("SpringSurfaceType")]
    [ClassDisplayString("Spring surface type")]
    public sealed class SpringSurfaceType : SpringType, ISerializableObject
    {
        public SpringSurfaceType(string name = null) : base(SpringMainType.SpringSurfaceType, ElementGeometryType.GeometrySurfaceSpring, name)
        {
            this.SetDefault();
            // Surface is the single target object kind.
            _targetGmType = GmObjectType.Surface;
        }
        public SpringSurfaceType(SpringSurfaceType type, CloneTypes cloneType) : base(type, cloneType)
        {

        }
        protected override void SetDefault()
        {
            base.SetDefault();
            // The surface table has the same six keys as the curve table, each with a default
            // component.
            this.SetDefaultValues(SpringTypeConstants.DefaultValuesSurfaceSpring);
        }
        public override void Serialize(XmlWriter writer)
        {
            var atr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(atr.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static SpringSurfaceType DeserializeFromProject(XElement element)
        {
            var el = new SpringSurfaceType();
            // Reading starts from an instance whose defaults the parameterless constructor has
            // already applied.
            el.DeserializeFrom(element);

            return el;
        }

        /// <summary>
        /// The copy constructor keeps the surface-specific class on the clone.
        /// </summary>
        public override ElementType CreateClone(CloneTypes type) => new SpringSurfaceType(this, type);
    }
}
