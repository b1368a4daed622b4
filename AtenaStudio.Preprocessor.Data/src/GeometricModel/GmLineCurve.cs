/*
 * Represents a straight line segment between two geometric points as a geometric-model curve that
 * wraps a CcLineCurve. It can be built from two points or an existing line, cloned, and written to
 * XML under the element name given by its SerializeName attribute. Reading it back takes two
 * stages: DeserializeFromProject fills the object, then Link rebuilds the geometry from the linked
 * start and end points.
 */
namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Helpers;
    using CALMENO.GeometryLibrary;
    using System.Xml;

    [SerializeName("LineSegment")]
    [ClassDisplayString("Line segment")]
    public sealed class GmLineCurve : GmSimpleCurve
    {
        /// <summary>
        /// Needed for deserializing 
        /// </summary>
        private GmLineCurve() { }

        public GmLineCurve(GmPoint startPoint, GmPoint endPoint, string name = null, AtenaStudio.Preprocessor.Commands.CommandStamp stamp = null, bool convertBrep = false)
            : this(CcLineCurve.Create(startPoint.CcPoint, endPoint.CcPoint), name, stamp, convertBrep) { }

        public GmLineCurve(CcLineCurve line, string name = null, AtenaStudio.Preprocessor.Commands.CommandStamp stamp = null, bool convertBrep = false)
            : base(line, name, stamp, convertBrep) { }

        public GmLineCurve(GmLineCurve lineCurve, CloneTypes cloneType) : base(lineCurve, cloneType)
        {
            // For these two clone types the copy registers itself as a parent curve of its
            // endpoints and then refreshes link ids and properties. Other clone types skip this
            // step.
            if (cloneType == CloneTypes.WithLinks || cloneType == CloneTypes.WithoutLinks)
            {
                StartPoint.AddParentCurve(this, null);
                EndPoint.AddParentCurve(this, null);
                UpdateLinkIds();
                UpdateProperties(true);
            }
        }

        public CcLineCurve CcLineCurve { get { return this.CcCurve as CcLineCurve; } }

        public override void Serialize(XmlWriter writer)
        {
            //Не сериализувай кривите от съставна крива. Те ще бъдат записани в кривата от тип съставна крива.
            if (ParentCompoundCurve != null && !Settings.ActiveState.SerializingSegmentCurvesOrPoints)
                return;

            // The element name comes from the SerializeName attribute, which gives LineSegment
            // here, and the base class writes the content inside that element.
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static GmLineCurve DeserializeFromProject(System.Xml.Linq.XElement element)
        {
            // The private constructor leaves the geometry unset; Link builds it later from the
            // linked endpoints.
            var line = new GmLineCurve();
            line.DeserializeFrom(element);

            return line;
        }

        public override GmCurve CreateClone(CloneTypes cloneType)
        {            
            return new GmLineCurve(this, cloneType);
        }

        public override void Link()
        {
            base.Link();

            if (CanDeserializeLink())
            {
                CcMessageLog.Init(Id, CcCurveType.Line, "Link");
                CcLineCurve cl = new CcLineCurve(this._startPoint.CcPoint, this._endPoint.CcPoint, Id);
                // The new geometry is kept only when it is valid and its mesh passes the space
                // check. Otherwise the geometry is cleared, and any logged errors are reported
                // below.
                if (cl.IsValid && GmObjectConstants.IsMeshInSpace(cl.Mesh))
                {
                    CcGeometry = cl;
                    DeserializePostLink();
                }
                else
                    CcGeometry = null;

                if (CcMessageLog.HasErrors)
                    Messaging.MessageLoggingCenter.Instance.ErrorMessage(string.Format("Failed creating geometry of the line curve {0}.", Id), CcMessageLog.ErrorDetails());
            }
            UpdateProperties(RBO == null);
        }
    }
}
