/*
 * Defines the Beam3D and Beam1D element geometries, which build on GeometryBeam by choosing their
 * geometry type, default values, validation rules and XML form. Each Serialize wraps the base
 * output in an element named by the class's SerializeName attribute, followed by fiber raster,
 * fiber coordinate and reinforcement bar sections. Beam3D alone carries a local x-axis vector,
 * which it writes, reads back, clones and copies. Beam1D adds no state and passes deserializing
 * and copying to the base.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Common;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Geometry for Beam3D element type.
    /// </summary>
    [ClassDisplayString("Beam3D geometry")]
    [SerializeName("GeometryBeam3D")]
    public sealed class GeometryBeam3D : GeometryBeam
    {
        public GeometryBeam3D(ElementType elType) : base(ElementGeometryType.GeometryBeam3D, elType) { }
        
        /// <summary>
        /// Clone constructor: after the base constructor handles the shared state, the local x-axis
        /// is taken from the source field directly rather than through the setter.
        /// </summary>
        public GeometryBeam3D(GeometryBeam3D geometry, CloneTypes type) : base(geometry, type) 
        {
            _localAxisX = geometry._localAxisX;
        }

        private CcVector3d _localAxisX;
        /// <summary>
        /// Geometry property representing the local axis in the x-direction.
        /// </summary>
        public CcVector3d LocalAxisX
        {
            get { return _localAxisX; }
            // SetProperty receives the field by reference. The clone constructor and
            // CopyPropertiesTo assign the field directly and skip this setter.
            set { SetProperty(ref _localAxisX, value); }
        }

        protected override void SetDefault()
        {
            // Base defaults are applied first and the Beam3D table second, so the Beam3D values
            // are set last.
            base.SetDefault();
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesBeam3D);
        }

        protected override void SetRules()
        {
            base.SetRules();
            // Appending after base.SetRules keeps the shared beam rules ahead of the
            // Beam3D-specific ones.
            _rules.Append(ElementGeometryConstants.RulesBeam3D);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            // Keyed by nameof so the label follows the property if it is renamed; it is set after
            // the base labels.
            _propertyLabels[nameof(LocalAxisX)] = "Vector V1";
        }

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute of the runtime type, which
            // is GeometryBeam3D for this class.
            SerializeNameAttribute serializeNameAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(serializeNameAttr.Name);

            base.Serialize(writer);
            
            //Serialize V1
            writer.WriteStartElement("LocalAxisX");
            // The three components, at indexes 0 to 2, go into a single Value attribute, which
            // DeserializeFrom reads back.
            writer.WriteAttributeString("Value", ConvertHelper.ToStringSeparatedByComma(new double[] { LocalAxisX[0], LocalAxisX[1], LocalAxisX[2] }));
            writer.WriteEndElement();

            // These sections follow LocalAxisX and come before the closing element, so they nest
            // inside the GeometryBeam3D element.
            SerializeFiberRaster(writer);
            SerializeFiberCoords(writer);
            SerializeREBars(writer);

            writer.WriteEndElement();
        }
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            double[] array;
            // If the Value attribute cannot be loaded or does not hold exactly three numbers,
            // LocalAxisX keeps its current value and no error is raised.
            if (SerializeHelper.TryLoadArrayAttribProperty<double>(element, "LocalAxisX", "Value", out array))
            {
                if (array.Length == 3)
                    LocalAxisX = new CcVector3d(array[0], array[1], array[2]);
            }
        }

        public override ElementGeometry CreateClone(CloneTypes type)
        {
            return new GeometryBeam3D(this, type);
        }

        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);

            // Only a Beam3D target receives the axis fields, and any other geometry gets just the
            // base properties. The fields are assigned directly, so SetProperty is not called on
            // the target.
            if (elGeometry is GeometryBeam3D)
            {
                (elGeometry as GeometryBeam3D)._localAxisX = this._localAxisX;
                (elGeometry as GeometryBeam3D)._localAxisZ = this._localAxisZ;
            }
        }
    }

    /// <summary>
    /// Geometry for Beam1D element type.
    /// </summary>
    [ClassDisplayString("Beam1D geometry")]
    [SerializeName("GeometryBeam1D")]
    public sealed class GeometryBeam1D : GeometryBeam
    {
        public GeometryBeam1D(ElementType elType) : base(ElementGeometryType.GeometryBeam1D, elType) { }

        public GeometryBeam1D(GeometryBeam1D geometry, CloneTypes type) : base(geometry, type) { }

        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesBeam1D);
        }

        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(ElementGeometryConstants.RulesBeam1D);
        }

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute serializeNameAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            // Same layout as Beam3D, but with no LocalAxisX element between the base content and
            // the fiber and reinforcement sections.
            writer.WriteStartElement(serializeNameAttr.Name);

            base.Serialize(writer);

            SerializeFiberRaster(writer);
            SerializeFiberCoords(writer);
            SerializeREBars(writer);

            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            // Beam1D has no state of its own to read, so the base handles the whole element.
            base.DeserializeFrom(element);
        }

        public override ElementGeometry CreateClone(CloneTypes type)
        {
            return new GeometryBeam1D(this, type);
        }

        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
        }
    }
}
