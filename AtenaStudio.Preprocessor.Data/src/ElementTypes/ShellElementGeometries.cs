/*
 * Defines the Shell3D and Shell2D element geometries on top of GeometryShell. The two differ only
 * in the geometry type passed to the base and in the default and rule tables they apply. Neither
 * adds state, so cloning, deserializing and copying go straight to the base. Serialize only wraps
 * the base output in an element named by the class's SerializeName attribute, with no fiber or
 * reinforcement sections.
 */
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Geometry for Shell3D element type.
    /// </summary>
    [ClassDisplayString("Shell3D geometry")]
    [SerializeName("GeometryShell3D")]
    public sealed class GeometryShell3D : GeometryShell
    {
        public GeometryShell3D(ElementType elType) : base(ElementGeometryType.GeometryShell3D, elType) { }
        
        public GeometryShell3D(GeometryShell3D geometry, CloneTypes type) : base(geometry, type) { }

        protected override void SetDefault()
        {
            base.SetDefault();
            // The Shell3D table is applied after the base defaults.
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesShell3D);
        }

        protected override void SetRules()
        {
            base.SetRules();
            // Shell3D rules are appended after the shared shell rules.
            _rules.Append(ElementGeometryConstants.RulesShell3D);
        }

        public override void Serialize(XmlWriter writer)
        {
            // The element name is read from the SerializeName attribute of the runtime type, so it
            // is GeometryShell3D for this class.
            SerializeNameAttribute serializeNameAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(serializeNameAttr.Name);

            // Only the base content is written inside; unlike the beam geometries, there are no
            // fiber or reinforcement sections.
            base.Serialize(writer);
            
            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public override ElementGeometry CreateClone(CloneTypes type)
        {
            return new GeometryShell3D(this, type);
        }

        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
        }
    }

    /// <summary>
    /// Geometry for Shell2D element type.
    /// </summary>
    [ClassDisplayString("Shell2D geometry")]
    [SerializeName("GeometryShell2D")]
    public sealed class GeometryShell2D : GeometryShell
    {
        /// <summary>
        /// Apart from its default and rule tables, passing GeometryShell2D here is what separates
        /// this class from Shell3D.
        /// </summary>
        public GeometryShell2D(ElementType elType) : base(ElementGeometryType.GeometryShell2D, elType) { }
        
        public GeometryShell2D(GeometryShell2D geometry, CloneTypes type) : base(geometry, type) { }

        protected override void SetDefault()
        {
            base.SetDefault();
            // The Shell2D defaults are applied after the base ones.
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesShell2D);
        }

        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(ElementGeometryConstants.RulesShell2D);
        }

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute serializeNameAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            // The element name here resolves to GeometryShell2D from the attribute on this class.
            writer.WriteStartElement(serializeNameAttr.Name);

            base.Serialize(writer);
            
            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public override ElementGeometry CreateClone(CloneTypes type)
        {
            // The copy is built through the clone constructor, so it keeps the Shell2D type.
            return new GeometryShell2D(this, type);
        }

        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
        }
    }
}
