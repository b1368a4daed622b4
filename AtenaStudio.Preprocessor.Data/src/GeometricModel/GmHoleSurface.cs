/*
 * Wraps a hole cut into a parent trim surface so it can sit in the geometric model, be saved to
 * and loaded from project XML, and be rebuilt from its boundary curves. A loaded instance starts
 * empty from the private constructor and takes its data from the base DeserializeFrom. It gets
 * geometry only when Link runs: Link looks up the stored outer boundary curve ids, asks
 * CcTrimHoleTool to cut the hole in the parent's surface, and adopts the resulting hole geometry.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Represents hole surface from curved Polygon.
    /// </summary>
    [SerializeName("HoleSurface")]
    [OldSerializeNames(new[] { "SubShellSurface" })]
    [ClassDisplayString("Hole surface")]
    public sealed class GmHoleSurface : GmSurface
    {
        #region Constructors
        // Used by DeserializeFromProject; the instance has no geometry until Link runs.
        GmHoleSurface() : base() { }
        /// <summary>
        /// Creates a new instance of <see cref="GmHoleSurface"/>
        /// </summary>
        /// <param name="holeSurface"></param>
        /// <param name="name"></param>
        public GmHoleSurface(CcHoleSurface holeSurface, string name = null,CommandStamp stamp = null, bool convertBrep = false)
            : base(holeSurface, name, stamp, convertBrep)
        {
            // Link ids are refreshed from the given geometry before the RBO is built.
            this.UpdateLinkIds();
            CreateRBO();
        }

        // Adds nothing beyond the base constructor, for every clone type.
        public GmHoleSurface(GmHoleSurface surface, CloneTypes cloneType)
            : base(surface, cloneType)
        {

        }
        #endregion

        #region public properties
        public CcHoleSurface CcHoleSurface => CcGeometry as CcHoleSurface;
        #endregion

        #region public methods
        public override void Serialize(XmlWriter writer)
        {
            // When CanSerialize is false nothing is written, not even an empty element.
            if (!this.CanSerialize())
                return;
            // The element name is looked up from the runtime type, and the base writes all content
            // inside it.
            var surfaceName = AttributeHelper.GetSerializeName(this.GetType());
            writer.WriteStartElement(surfaceName);
            base.Serialize(writer);
            writer.WriteEndElement();
        }


        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public static GmHoleSurface DeserializeFromProject(XElement element)
        {
            GmHoleSurface holeSurface2D = new GmHoleSurface();
            holeSurface2D.DeserializeFrom(element);
            return holeSurface2D;
        }

        /// <summary>
        /// Creates clone of instance
        /// </summary>
        /// <param name="cloneType"></param>
        /// <returns></returns>
        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmHoleSurface(this, cloneType);
        }

        /// <summary>
        /// Links the hole surface with its boundary curves and parent surface
        /// </summary>
        public override void Link()
        {
            if (CanDeserializeLink() && FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out var curveList))
            {
                CcMessageLog.Init(this.Id, CcSurfaceType.Hole, nameof(this.Link));
                // Meshing is requested at triangle level. Errors go to CcMessageLog, which was
                // reset for this surface just above, and they are reported as one message.
                bool ok = CcTrimHoleTool.Hole(ParentHoleSurface.CcSurface as CcTrimSurface, curveList.Select(e => e.CcSimpleCurve).ToList(), CcSurfaceMeshLevel.Triangles, out CcTrimSurface newTrimSurface);
                if (CcMessageLog.HasErrors)
                    MessageLoggingCenter.Instance.ErrorMessage($"Failed creating the hole surface {Id}.", CcMessageLog.ErrorDetails(), false, null);
                if (ok)
                {
                    // On success the geometry is the last entry in the parent surface's
                    // HoleSurfaces, not newTrimSurface. An inner curve is passed on only when at
                    // least two boundary curves were found.
                    CcGeometry = ParentHoleSurface.CcSurface.HoleSurfaces.Last();
                    var curveInner = curveList.Count > 1 ? curveList[1].CcSimpleCurve : null;
                    this.DeserializePostLink(curveInner);
                }
            }

            // Runs whether or not the hole was rebuilt; the argument is true when no RBO exists
            // yet.
            this.UpdateProperties(RBO == null);
            base.Link();
        }
        #endregion
    }
}
