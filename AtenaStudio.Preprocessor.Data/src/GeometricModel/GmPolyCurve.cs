/*
 * Sealed compound curve for the geometry library's poly curves. It adds typed access to the
 * library curve, wraps its XML in its own element, provides a static deserialization factory and
 * clones itself, and otherwise relies on GmCompoundCurve.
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
    [SerializeName("PolyCurve")]
    [ClassDisplayString("Poly curve")]
    public sealed class GmPolyCurve : GmCompoundCurve
    {
        private GmPolyCurve()
        {
        }

        public GmPolyCurve(CcPolyCurve polyCurve, string name = null,
            AtenaStudio.Preprocessor.Commands.CommandStamp stamp = null, bool convertBrep = false)
            : base(polyCurve, name, stamp, convertBrep)
        {
        }

        public GmPolyCurve(GmPolyCurve polyCurve, CloneTypes cloneType)
            : base(polyCurve, cloneType) { }

        public CcPolyCurve CcPolyCurve => CcGeometry as CcPolyCurve;

        public override string T3dString(bool useParams)
        {
            return null;
        }

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the class's SerializeName attribute, so the base content
            // is nested inside a PolyCurve element.
            SerializeNameAttribute className = AtenaStudio.Preprocessor.Helpers.AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(className.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds an empty instance through the private constructor and fills it from the element;
        /// the instance is returned even if DeserializeFrom stops early.
        /// </summary>
        public static GmPolyCurve DeserializeFromProject(XElement element)
        {
            GmPolyCurve newCurve = new GmPolyCurve();
            newCurve.DeserializeFrom(element);
            return newCurve;
        }

        /// <summary>
        /// The clone type decides whether the clone records the segment ids for relinking.
        /// </summary>
        public override GmCurve CreateClone(CloneTypes cloneType)
        {
            return new GmPolyCurve(this, cloneType);
        }
    }
}
