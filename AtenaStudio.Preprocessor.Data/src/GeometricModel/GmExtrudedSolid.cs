using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;

using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Represents an extruded solid in Atena Studio data.
    /// </summary>
    [SerializeName("ExtrudedSolid")]
    [ClassDisplayString("Extruded solid")]
    public sealed class GmExtrudedSolid : GmSolid
    {
        #region Variables
        
        private int _baseSurfaceLinkId;
        /// <summary>
        /// The vector read from XML is kept only to rebuild the geometry in Link. It stays Unset if
        /// the attribute is missing.
        /// </summary>
        private CcVector3d _dExtrusionVector = CcVector3d.Unset;
        #endregion 
        #region Constructors

        private GmExtrudedSolid()
        {
        }

        /// <summary>
        /// Creates a new instance of the extruded solid from the CC object.
        /// </summary>
        /// <param name="solid">An extruded solid of the the CC system.</param>
        /// <param name="name">Name of the solid.</param>
        /// <param name="stamp">A command stamp.</param>
        /// <param name="convertBrep">If false conversion to the ordinary mesh will be skiped.</param>        
        public GmExtrudedSolid(CcExtrudedSolid solid,
            string name = null,
            CommandStamp stamp = null,
            bool convertBrep = false) : base(solid, name, stamp, convertBrep)
        {
            // BaseSurface is assumed non-null on the CC solid. If no GmSurface matches, the link
            // stays null and its id is recorded as 0.
            if (FindHelper.TryFindEntity(solid.BaseSurface.Id, DataCenter.Instance.GmSurfaces,
                out GmSurface baseSurface))
            {
                BaseSurface = baseSurface;
            }
            CreateRBO();
            UpdateLinkIds();
        }

        /// <summary>
        /// Creates a new extruded solid by cloning.
        /// </summary>
        /// <param name="solid">An extruded solid to clone.</param>
        /// <param name="cloneType">Type of the cloneing.</param>
        public GmExtrudedSolid(GmExtrudedSolid solid, CloneTypes cloneType) : base(solid, cloneType)
        {
            // Only the WithLinkIds clone is supported; any other clone type throws. The source's
            // BaseSurface must be set.
            if (cloneType == CloneTypes.WithLinkIds)
            {
                _baseSurfaceLinkId = solid.BaseSurface.Id;
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        #endregion 
        #region Properties

        /// <summary>
        /// Extrusion vector.
        /// </summary>
        public CcVector3d ExtrusionVector
        {
            get
            {
                // Without CC geometry this returns Unset, and that value is what Serialize writes.
                if (CcExtrudedSolid == null)
                {
                    return CcVector3d.Unset;
                }
                return CcExtrudedSolid.ExtrusionVector;
            }
        }

        /// <summary>
        /// Base surface of the extruded entity.
        /// </summary>
        public GmSurface BaseSurface { get; private set; }

         /// <summary>
        /// CC object. Use this property carefully if multithreading is used.
        /// </summary>
        public CcExtrudedSolid CcExtrudedSolid
        {
            get { return CcGeometry as CcExtrudedSolid; }
        }

        #endregion 
        #region Methods

        /// <summary>
        /// Loads ids of other entities from CC geoemtry.
        /// </summary>
        /// <param name="stamp">A command stamp.</param>
        /// <param name="updateLinkIds">If true update link ids to be in accordance with current links.</param>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
        {
            base.LoadLinksFromCcGeometry(stamp, false);
            if (CcExtrudedSolid != null && CcExtrudedSolid.BaseSurface != null &&
                FindHelper.TryFindEntity(CcExtrudedSolid.BaseSurface.Id, DataCenter.Instance.GmSurfaces,
                out GmSurface baseSurface))
            {
                BaseSurface = baseSurface;
            }
            // This ignores the updateLinkIds argument and always refreshes the ids.
            UpdateLinkIds(); //base extrusion vector is not set here
        }

        /// <summary>
        /// Serializes entity to xml.
        /// </summary>
        /// <param name="writer">XML writer where data are written.</param>
        public override void Serialize(XmlWriter writer)
        {
            if (!CanSerialize())
            {
                return;
            }
            string className = AttributeHelper.GetSerializeName(GetType());
            writer.WriteStartElement(className);

            base.Serialize(writer);
            // BaseSurface must be linked here; it is dereferenced without a check.
            writer.WriteAttributeString("BaseSurface", BaseSurface.Id.ToString());

            writer.WriteAttributeString("ExtrusionVector", ConvertHelper.ToStringSeparatedByComma(
                new double[] { ExtrusionVector[0], ExtrusionVector[1], ExtrusionVector[2] }));

            SerializeHoleSolids(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes entity from xml.
        /// </summary>
        /// <param name="element">XML element from where data are read.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // If BaseSurface is missing, the method returns before reading the vector, which then
            // stays Unset.
            if (!element.TryLoadAttribProperty("BaseSurface", out int baseSurface, true))
            {
                return;
            }
            _baseSurfaceLinkId = baseSurface;
            if (!element.TryLoadArrayAttribProperty(
                    "ExtrusionVector", out double[] vec, true, 3)) //mandatory
            {
                return;
            }
            _dExtrusionVector = new CcVector3d(vec[0], vec[1], vec[2]);
        }

        /// <summary>
        /// Deserializes entity from project file - complete.
        /// </summary>
        public static new GmExtrudedSolid DeserializeFromProject(XElement element)
        {
            GmExtrudedSolid empty = new GmExtrudedSolid();
            empty.DeserializeFrom(element);

            return empty;
        }

        /// <summary>
        /// Creates a clone of the extruded solid.
        /// </summary>
        /// <param name="cloneType">Type of the cloneing.</param>
        /// <returns>Clone of the extruded solid.</returns>
        public override GmSolid CreateClone(CloneTypes cloneType)
        {
            return new GmExtrudedSolid(this, cloneType);
        }

        /// <summary>
        /// Links the entity after deserializing and binds it into data structures.
        /// </summary>
        public override void Link()
        {
            // A lookup that fails clears BaseSurface, so a stale link is dropped.
            if (FindHelper.TryFindEntity(_baseSurfaceLinkId, DataCenter.Instance.GmSurfaces, out GmSurface baseSurface))
            {
                BaseSurface = baseSurface;
            }
            else
            {
                BaseSurface = null;
            }

            if (CanDeserializeLink())
            {
                // Geometry is cleared first; it stays null unless the rebuilt solid's mesh passes
                // IsMeshInSpace.
                CcGeometry = null;
                if (BaseSurface != null && FindHelper.TryFindEntities(_outerSurfacesLinkIds, DataCenter.Instance.GmSurfaces,
                    out List<GmSurface> firstConstructionVectors))
                {
                    CcMessageLog.Init(Id, CcSolidType.Extruded, nameof(Link));
                    var es = CcExtrudedSolid.Create(
                        firstConstructionVectors.Select(s => s.CcSurface).ToArray(),
                        BaseSurface.CcSurface, _dExtrusionVector);
                    // Errors are logged, but a non-null result whose mesh lies in space is still
                    // accepted.
                    if (CcMessageLog.HasErrors)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the extruded solid {Id}.",
                            CcMessageLog.ErrorDetails());
                    }
                    if (es != null && GmObjectConstants.IsMeshInSpace(es.Mesh))
                    {
                        CcGeometry = es;
                        DeserializePostLink();
                    }
                }
            }
            // Properties are updated with a flag that is true when no RBO exists yet.
            UpdateProperties(RBO == null);
            base.Link();
        }

        /// <summary>
        /// Updates link ids to be in accordance with current links.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _baseSurfaceLinkId = BaseSurface != null ? BaseSurface.Id : 0;
        }

        #endregion
    }
}
