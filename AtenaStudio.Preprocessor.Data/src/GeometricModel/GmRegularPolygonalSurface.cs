/*
 * Wraps a regular polygon surface defined by a base plane, a circumradius and a vertex count.
 * Serialize writes Radius and NumberOfVertices attributes and a Plane child with origin and axis
 * triples, and DeserializeFrom reads them back into the _d fields. Link builds the polygon from
 * those fields only while ActiveState reports deserialization. Outside loading, Link just
 * refreshes properties and calls the base.
 */
using AtenaStudio.Preprocessor.Extensions;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Class Preprocessor Regular Polygonal Surface type <see cref="GmRegularPolygonalSurface"/>.
    /// </summary>
    [SerializeName("RegularPolygonalSurface")]
    [ClassDisplayString("Regular polygonal surface")]
    public sealed class GmRegularPolygonalSurface : GmSurface
    {
        /// <summary>
        /// Deserialize Circumradius attribute.
        /// </summary>
        private double _dRadius;
        /// <summary>
        /// Deserialize Number of vertices attribute.
        /// </summary>
        private int _dNumberOfVertices;
        /// <summary>
        /// Deserialize plane origin, x and y axis attribute.
        /// </summary>
        private CcPlane _dPlane = CcPlane.Unset;

        /// <summary>
        /// Called only by DeserializeFromProject; the geometry stays unset until Link runs.
        /// </summary>
        private GmRegularPolygonalSurface() 
        { }

        #region // Constructors

        /// <summary>
        /// Constructor of <see cref="GmRegularPolygonalSurface"/>.
        /// </summary>
        /// <param name="surface">Geometrical regular polygonal surface to create preprocessor surface.</param>
        /// <param name="name">Preprocessor surface name.</param>
        /// <param name="stamp">Command stamp.</param>
        public GmRegularPolygonalSurface(CcRegularPolygonalSurface surface, string name = null, CommandStamp stamp = null,
            bool convertBrep = false) : base(surface, name, stamp, convertBrep)
        {
            CreateRBO();
            UpdateLinkIds();
        }

        /// <summary>
        /// Constructor of <see cref="GmRegularPolygonalSurface"/>.
        /// </summary>
        /// <param name="surface">Preprocessor regular polygonal surface.</param>
        /// <param name="cloneType">Clone type.</param>
        public GmRegularPolygonalSurface(GmRegularPolygonalSurface surface, CloneTypes cloneType) : base(surface, cloneType) { }
        #endregion // Constructors

        #region // Properties and Indexers

        /// <summary>
        /// <see cref="GmRegularPolygonalSurface"/> geometrical regular polygonal surface property.
        /// </summary>
        public CcRegularPolygonalSurface CcRegularPolygonalSurface => CcGeometry as CcRegularPolygonalSurface;
        /// <summary>
        /// <see cref="GmRegularPolygonalSurface"/> geometrical plane property.
        /// </summary>
        public CcPlane Plane => CcRegularPolygonalSurface?.BasePlane ?? CcPlane.Unset;
        /// <summary>
        /// Valid only when the base checks pass and the wrapped geometry reports the regular
        /// polygonal type.
        /// </summary>
        public override bool IsValid => base.IsValid && CcSurfaceType == CcSurfaceType.RegularPolygonal;
        #endregion // Properties and Indexers

        #region // Public Methods

        /// <summary>
        /// Serialize <see cref="GmRegularPolygonalSurface"/> data.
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
            // Radius is taken from CircumRadius, so the value written is the distance from the
            // polygon centre to a vertex, not to an edge midpoint.
            writer.WriteAttributeString("Radius", CcRegularPolygonalSurface.CircumRadius.ToInvariantString());
            writer.WriteAttributeString("NumberOfVertices", CcRegularPolygonalSurface.NumberOfVertices.ToInvariantString());
            writer.WriteStartElement("Plane");
            // Origin and axes are written as comma-separated X, Y, Z triples taken from the
            // geometry's BasePlane.
            writer.WriteAttributeString("Origin", ConvertHelper.ToStringSeparatedByComma([
                Plane.Origin.X, Plane.Origin.Y, Plane.Origin.Z]));
            writer.WriteAttributeString("XAxis", ConvertHelper.ToStringSeparatedByComma([
                Plane.XAxis.X, Plane.XAxis.Y, Plane.XAxis.Z]));
            writer.WriteAttributeString("YAxis", ConvertHelper.ToStringSeparatedByComma([
                Plane.YAxis.X, Plane.YAxis.Y, Plane.YAxis.Z]));
            writer.WriteEndElement();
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
            // Reads stop at the first failure. A missing NumberOfVertices leaves
            // _dNumberOfVertices at 0 and _dPlane unset, while _dRadius keeps its loaded value.
            if (!SerializeHelper.TryLoadAttribProperty(element, "Radius", out double dRadius)) return;
            _dRadius = dRadius;
            if (!SerializeHelper.TryLoadAttribProperty(element, "NumberOfVertices", out int numberOfVertices)) return;
            _dNumberOfVertices = numberOfVertices;
            // The plane is read from a child element, not from attributes on the surface element.
            XElement planeElem = element.Element("Plane");
            if (planeElem is null)
            {
                RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Plane", 
                    MessageDisplayType.MLCenter);
                return;
            }
            // Each array must supply the three entries indexed below; 3 is passed to the loader as
            // the count.
            if (!SerializeHelper.TryLoadArrayAttribProperty(planeElem, "Origin", out double[] origin, true, 3)) return;
            if (!SerializeHelper.TryLoadArrayAttribProperty(planeElem, "XAxis", out double[] xAxis, true, 3)) return;
            if (!SerializeHelper.TryLoadArrayAttribProperty(planeElem, "YAxis", out double[] yAxis, true, 3)) return;
            CcPoint3d ccPoint = new CcPoint3d(origin[0], origin[1], origin[2]);
            CcVector3d ccXAxis = new CcVector3d(xAxis[0], xAxis[1], xAxis[2]);
            CcVector3d ccYAxis = new CcVector3d(yAxis[0], yAxis[1], yAxis[2]);
            CcPlane plane = new CcPlane(ccPoint, ccXAxis, ccYAxis);
            // A plane that fails its validity check is reported and dropped, leaving _dPlane as
            // CcPlane.Unset.
            if (!plane.IsValid)
            {
                RegularMessages.ErrorInvalidObject("plane", plane.ToString(), MessageDisplayType.MLCenter);
                return;
            }
            _dPlane = plane;
        }

        /// <summary>
        /// Creates an empty instance and fills it from XML; the caller must still call Link to get
        /// geometry.
        /// </summary>
        public static GmRegularPolygonalSurface DeserializeFromProject(XElement element)
        {
            var result= new GmRegularPolygonalSurface();
            result.DeserializeFrom(element);
            return result;
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmRegularPolygonalSurface(this, cloneType);
        }

        public override void Link()
        {
            // Rebuilding happens only during deserialization and when the base permits linking;
            // otherwise the current geometry is kept.
            if (ActiveState.Deserializing && CanDeserializeLink())
            {
                // For example, Radius=1 and NumberOfVertices=6 give a six-vertex polygon of
                // circumradius 1 on _dPlane.
                CcGeometry = CcRegularPolygonalSurface.Create(_dPlane, _dRadius, _dNumberOfVertices);
                // The second edge of the new outer boundary is passed to the post-link step.
                DeserializePostLink(CcSurface.SurfaceBrep.OuterBoundary.Edges[1]);
            }

            // Runs on every call; true is passed when RBO has not been created yet.
            UpdateProperties(RBO is null);
            base.Link();
        }
        #endregion // Public Methods
    }
}
