/*
 * Wraps a rectangular geometric surface described by a plane and two side lengths. Serialize
 * writes DimU and DimV attributes and a Plane child holding origin and axis triples.
 * DeserializeFrom reads the same values into the _d fields without building any geometry. Link
 * then turns those fields into a CcRectangularSurface, so a loaded surface goes through
 * DeserializeFromProject and then Link before its geometry exists.
 */
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Class Preprocessor Rectangular Surface type <see cref="GmRectangularSurface"/>.
    /// </summary>
    [SerializeName("RectangularSurface")]
    [ClassDisplayString("Rectangular surface")]
    public sealed class GmRectangularSurface : GmSurface
    {
        /// <summary>
        /// Deserialize DimU attribute.
        /// </summary>
        private double _dDimU;
        /// <summary>
        /// Deserialize DimV attribute.
        /// </summary>
        private double _dDimV;
        /// <summary>
        /// Deserialize plane origin, x and y axis attribute.
        /// </summary>
        private CcPlane _dPlane = CcPlane.Unset;

        /// <summary>
        /// Used by DeserializeFromProject, so the fields can be filled from XML before Link creates
        /// geometry.
        /// </summary>
        private GmRectangularSurface() { }

        #region // Constructors

        /// <summary>
        /// Constructor of <see cref="GmRectangularSurface"/>.
        /// </summary>
        /// <param name="surface">Geometrical rectangular surface to create preprocessor surface.</param>
        /// <param name="name">Preprocessor surface name.</param>
        /// <param name="stamp">Command stamp.</param>
        public GmRectangularSurface(CcRectangularSurface surface, string name = null, CommandStamp stamp = null,
            bool convertBrep = false) : base(surface, name, stamp, convertBrep)
        {
            CreateRBO();
            UpdateLinkIds();
        }

        /// <summary>
        /// Constructor of <see cref="GmRectangularSurface"/>.
        /// </summary>
        /// <param name="surface">Preprocessor rectangular surface.</param>
        /// <param name="cloneType">Clone type.</param>
        public GmRectangularSurface(GmRectangularSurface surface, CloneTypes cloneType) : base(surface, cloneType) { }
        #endregion // Constructors

        #region // Properties and Indexers

        /// <summary>
        /// <see cref="GmRectangularSurface"/> geometrical rectangular surface property.
        /// </summary>
        public CcRectangularSurface CcRectangularSurface => CcGeometry as CcRectangularSurface;
        /// <summary>
        /// <see cref="GmRectangularSurface"/> geometrical plane property.
        /// </summary>
        public CcPlane Plane => CcRectangularSurface?.Plane ?? CcPlane.Unset;
        /// <summary>
        /// <see cref="GmRectangularSurface"/> validation property.
        /// </summary>
        public override bool IsValid => base.IsValid && CcSurfaceType == CcSurfaceType.Rectangular;
        #endregion // Properties and Indexers

        #region // Public Methods

        /// <summary>
        /// Serialize <see cref="GmRectangularSurface"/> data.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            if (!CanSerialize())
            {
                return;
            }
            string serializeName = AttributeHelper.GetSerializeName(GetType());
            writer.WriteStartElement(serializeName);
            base.Serialize(writer);
            writer.WriteAttributeString("DimU", CcRectangularSurface.DimU.ToInvariantString());
            writer.WriteAttributeString("DimV", CcRectangularSurface.DimV.ToInvariantString());
            // The Plane child mirrors what DeserializeFrom reads: Origin, XAxis and YAxis, each as
            // three comma-separated components.
            writer.WriteStartElement("Plane");
            writer.WriteAttributeString("Origin", ConvertHelper.ToStringSeparatedByComma([
                Plane.Origin.X, Plane.Origin.Y, Plane.Origin.Z]));
            writer.WriteAttributeString("XAxis", ConvertHelper.ToStringSeparatedByComma([
                Plane.XAxis.X, Plane.XAxis.Y, Plane.XAxis.Z]));
            writer.WriteAttributeString("YAxis", ConvertHelper.ToStringSeparatedByComma([
                Plane.YAxis.X, Plane.YAxis.Y, Plane.YAxis.Z]));
            writer.WriteEndElement();
            // Hole surfaces are written after the Plane element, still inside the surface element.
            SerializeHoleSurfaces(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize XML element data.
        /// </summary>
        /// <param name="element">XML element to deserialize.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // Each failed read returns at once and leaves the later fields at their defaults. For
            // example, a missing DimV keeps _dDimV at 0 and _dPlane at CcPlane.Unset, while _dDimU
            // already holds its loaded value.
            if (!SerializeHelper.TryLoadAttribProperty(element, "DimU", out double dimU)) return;
            _dDimU = dimU;
            if (!SerializeHelper.TryLoadAttribProperty(element, "DimV", out double dimV)) return;
            _dDimV = dimV;
            XElement planeElem = element.Element("Plane");
            if (planeElem is null)
            {
                // A missing Plane child is reported to the message center, and the plane stays
                // unset.
                RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Plane",
                    MessageDisplayType.MLCenter);
                return;
            }
            // Three components are indexed from each array below, and 3 is passed to the loader as
            // the expected count.
            if (!SerializeHelper.TryLoadArrayAttribProperty(planeElem, "Origin", out double[] origin, true, 3)) return;
            if (!SerializeHelper.TryLoadArrayAttribProperty(planeElem, "XAxis", out double[] xAxis, true, 3)) return;
            if (!SerializeHelper.TryLoadArrayAttribProperty(planeElem, "YAxis", out double[] yAxis, true, 3)) return;
            CcPoint3d ccPoint = new CcPoint3d(origin[0], origin[1], origin[2]);
            CcVector3d ccXAxis = new CcVector3d(xAxis[0], xAxis[1], xAxis[2]);
            CcVector3d ccYAxis = new CcVector3d(yAxis[0], yAxis[1], yAxis[2]);
            CcPlane plane = new CcPlane(ccPoint, ccXAxis, ccYAxis);
            // A plane that fails its own validity check is reported in its text form and not
            // stored, so _dPlane stays Unset.
            if (!plane.IsValid)
            {
                RegularMessages.ErrorInvalidObject("plane", plane.ToString(), MessageDisplayType.MLCenter);
                return;
            }
            _dPlane = plane;
        }

        public static GmRectangularSurface DeserializeFromProject(XElement element)
        {
            var result= new GmRectangularSurface();
            result.DeserializeFrom(element);
            return result;
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmRectangularSurface(this, cloneType);
        }

        public override void Link()
        {
            if (CanDeserializeLink())
            {
                // With DimU=2 and DimV=3 loaded, this builds a 2 by 3 rectangle on _dPlane. If
                // loading stopped early, the zero or unset values are passed to Create as they
                // are.
                CcGeometry = CcRectangularSurface.Create(_dPlane, _dDimU, _dDimV);
                // The post-link step receives the second edge of the new geometry's outer
                // boundary.
                DeserializePostLink(CcSurface.SurfaceBrep.OuterBoundary.Edges[1]);
            }
            // Property updates run even when no geometry was rebuilt; the argument is true when
            // RBO is still null.
            UpdateProperties(RBO is null);
            // The base link is called only after this class has put its geometry in place.
            base.Link();
        }
        #endregion // Public Methods
    }
}
