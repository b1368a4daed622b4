/*
 * Wraps a planar geometric surface whose shape is defined only by its boundary curves. Serialize
 * writes the base data and the hole surfaces, with no shape attributes of its own. Loading goes
 * through DeserializeFromProject and the inherited DeserializeFrom. Link later rebuilds the
 * geometry from boundary curves looked up in DataCenter, so it can only do that once those curves
 * are loaded.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Class Preprocessor Planar Surface type <see cref="GmPlanarSurface"/>.
    /// </summary>
    [SerializeName("PlanarSurface")]
    [ClassDisplayString("Planar surface")]
    public sealed class GmPlanarSurface : GmSurface
    {
        /// <summary>
        /// Called only by DeserializeFromProject; the instance has no geometry until Link builds
        /// it.
        /// </summary>
        private GmPlanarSurface()
        {
        }

        #region // Constructors

        /// <summary>
        /// Constructor of <see cref="GmPlanarSurface"/>.
        /// </summary>
        /// <param name="surface">Geometrical planar surface to create preprocessor surface.</param>
        /// <param name="name">Preprocessor surface name.</param>
        /// <param name="stamp">Command stamp.</param>        
        public GmPlanarSurface(CcPlanarSurface surface, string name = null, CommandStamp stamp = null,
            bool convertBrep = false) : base(surface, name, stamp, convertBrep)
        {
            UpdateLinkIds();
            CreateRBO();
        }

        /// <summary>
        /// Constructor of <see cref="GmPlanarSurface"/>.
        /// </summary>
        /// <param name="surface">Preprocessor planar surface.</param>
        /// <param name="cloneType">Clone type.</param>
        public GmPlanarSurface(GmPlanarSurface surface, CloneTypes cloneType) : base(surface, cloneType) { }
        #endregion // Constructors

        #region // Properties and Indexers

        /// <summary>
        /// <see cref="GmPlanarSurface"/> geometrical planar surface property.
        /// </summary>
        public CcPlanarSurface CcPlanarSurface => CcGeometry as CcPlanarSurface;
        /// <summary>
        /// Besides the base checks, the wrapped geometry must report the planar surface type.
        /// </summary>
        public override bool IsValid => base.IsValid && CcSurfaceType == CcSurfaceType.Planar;
        #endregion // Properties and Indexers

        #region // Public Methods

        /// <summary>
        /// Serialize <see cref="GmPlanarSurface"/> data.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            if (!CanSerialize())
            {
                return;
            }         
                                                                                 
            var serializeName = AttributeHelper.GetSerializeName(GetType());      
            writer.WriteStartElement(serializeName);
            base.Serialize(writer);
            // No dimensions or plane are written, because Link re-creates the geometry from the
            // boundary edges.
            SerializeHoleSurfaces(writer);
            writer.WriteEndElement();
        }

        public static GmPlanarSurface DeserializeFromProject(XElement element)
        {
            var result= new GmPlanarSurface();
            result.DeserializeFrom(element);
            return result;
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmPlanarSurface(this, cloneType);
        }

        public override void Link()
        {
            // Geometry is rebuilt only when the base allows a deserialization link and the ids in
            // _outerBoundaryEdgeLinkIds resolve to curves in DataCenter.
            if (CanDeserializeLink() &&
                FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out
                    List<GmCurve> edges))
            {
                var failedMessageStart = "Failed creating geometry of the planar surface " + Id + ".";
                // The message log is initialized for this surface and method before Create runs,
                // and any errors it collects are reported after the failure text.
                CcMessageLog.Init(Id, CcSurfaceType.Planar, nameof(Link));
                var geometry = CcPlanarSurface.Create(edges.Select(e => e.CcCurve as CcSimpleCurve));
                if (CcMessageLog.HasErrors)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(failedMessageStart, CcMessageLog.ErrorDetails());
                }
                // A null result, or a mesh rejected by IsMeshInSpace, leaves the surface with no
                // geometry instead of keeping the previous geometry.
                if (geometry is not null && GmObjectConstants.IsMeshInSpace(geometry.Mesh))
                {
                    CcGeometry = geometry;
                    // The second boundary edge, as a simple curve, is handed to the post-link
                    // step.
                    DeserializePostLink(edges[1].CcSimpleCurve);
                }
                else
                {
                    CcGeometry = null;
                }
            }

            // Runs whether or not geometry was rebuilt; the flag is true only while RBO is still
            // null.
            UpdateProperties(RBO is null);
            // The base link runs last, after this class has set or cleared its geometry.
            base.Link();
        }
        #endregion // Public Methods
    }
}
