/*
 * Sealed compound curve for the geometry library's polylines. It adds typed access to the library
 * curve, wraps its XML in its own element, provides a static deserialization factory and clones
 * itself, and otherwise relies on GmCompoundCurve.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Common;
using CALMENO.GeometryLibrary;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    [SerializeName("PolylineCurve")]
    [ClassDisplayString("Polyline curve")]
    public sealed class GmPolylineCurve : GmCompoundCurve
    {
        private GmPolylineCurve()
        {
        }

        public GmPolylineCurve(CcPolylineCurve polylineCurve, string name = null,
            AtenaStudio.Preprocessor.Commands.CommandStamp stamp = null, bool convertBrep = false)
            : base(polylineCurve, name, stamp, convertBrep)
        {
        }

        public GmPolylineCurve(GmPolylineCurve polylineCurve, CloneTypes cloneType)
            : base(polylineCurve, cloneType) { }

        /// <summary>
        /// Null when CcGeometry is missing or is a different library type.
        /// </summary>
        public CcPolylineCurve CcPolylineCurve => CcGeometry as CcPolylineCurve;

        public override string T3dString(bool useParams)
        {
            return null;
        }

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the class's SerializeName attribute, so the base content
            // is nested inside a PolylineCurve element.
            SerializeNameAttribute className = AtenaStudio.Preprocessor.Helpers.AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(className.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds an empty instance through the private constructor and fills it from the element;
        /// the instance is returned even if DeserializeFrom stops early.
        /// </summary>
        public static GmPolylineCurve DeserializeFromProject(XElement element)
        {
            GmPolylineCurve newCurve = new GmPolylineCurve();
            newCurve.DeserializeFrom(element);
            return newCurve;
        }

        /// <summary>
        /// The clone type decides whether the clone records the segment ids for relinking.
        /// </summary>
        public override GmCurve CreateClone(CloneTypes cloneType)
        {
            return new GmPolylineCurve(this, cloneType);
        }
    }
}
