using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;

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
    /// Represents a revolved solid in Atena Studio data.
    /// </summary>
    [SerializeName("RevolvedSolid")]
    [ClassDisplayString("Revolved solid")]
    public sealed class GmRevolvedSolid : GmSolid
    {
        #region Variables

        /// <summary>
        /// The axis and angle read from XML are kept only to rebuild the geometry in Link. Once
        /// geometry exists, the public Angle and AxisOfRevolution come from the CC object.
        /// </summary>
        private int _baseSurfaceLinkId;
        private double _dAngle;
        private CcLine _dAxisOfRevolution = CcLine.Unset;
        #endregion 
        #region Constructors

        private GmRevolvedSolid()
        {
        }

        /// <summary>
        /// Creates a new instance of the revolved solid from the CC object.
        /// </summary>
        /// <param name="solid">A revolved solid of the the CC system.</param>
        /// <param name="name">Name of the solid.</param>
        /// <param name="stamp">A command stamp.</param>
        /// <param name="convertBrep">If false conversion to the ordinary mesh will be skiped.</param>        
        public GmRevolvedSolid(CcRevolvedSolid solid,
            string name = null,
            CommandStamp stamp = null,
            bool convertBrep = false) : base(solid, name, stamp, convertBrep)
        {
            // BaseSurface is assumed non-null on the CC solid. This is unlike the ruled solid,
            // which checks each surface for null first.
            if (FindHelper.TryFindEntity(solid.BaseSurface.Id, DataCenter.Instance.GmSurfaces,
                out GmSurface baseSurface))
            {
                BaseSurface = baseSurface;
            }
            // Here the render object is created before the link ids are refreshed, the reverse of
            // the ruled solid's order.
            CreateRBO();
            UpdateLinkIds();
        }

        /// <summary>
        /// Creates a new revolved solid by cloning.
        /// </summary>
        /// <param name="solid">A revolved solid to clone.</param>
        /// <param name="cloneType">Type of the cloneing.</param>
        public GmRevolvedSolid(GmRevolvedSolid solid, CloneTypes cloneType) : base(solid, cloneType)
        {
            // Only the WithLinkIds clone is supported; any other clone type throws. The source
            // must already have a BaseSurface, since its Id is read directly.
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
        /// Angle of the revolution.
        /// </summary>
        public double Angle
        {
            get
            {
                // Without CC geometry these report 0 and CcLine.Unset, so serializing a solid that
                // was never built writes those values.
                if (CcRevolvedSolid == null)
                {
                    return 0;
                }
                return CcRevolvedSolid.Angle;
            }
        }

        /// <summary>
        /// Line around which revolution is performed.
        /// </summary>
        public CcLine AxisOfRevolution
        {
            get
            {
                if (CcRevolvedSolid == null)
                {
                    return CcLine.Unset;
                }
                return CcRevolvedSolid.AxisOfRevolution;
            }
        }

        /// <summary>
        /// Base surface of the revolved entity.
        /// </summary>
        public GmSurface BaseSurface { get; private set; }

        /// <summary>
        /// CC object. Use this property carefully if multithreading is used.
        /// </summary>
        public CcRevolvedSolid CcRevolvedSolid
        {
            get { return CcGeometry as CcRevolvedSolid; }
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
            // The base skips refreshing link ids so that it can be done once, after BaseSurface is
            // resolved.
            base.LoadLinksFromCcGeometry(stamp, false);

            if (CcRevolvedSolid != null && CcRevolvedSolid.BaseSurface != null &&
                FindHelper.TryFindEntity(CcRevolvedSolid.BaseSurface.Id, DataCenter.Instance.GmSurfaces,
                out GmSurface baseSurface))
            {
                BaseSurface = baseSurface;
            }
            if (updateLinkIds)
            {
                UpdateLinkIds();
            }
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
            // BaseSurface must be linked at this point; it is dereferenced without a check.
            writer.WriteAttributeString("BaseSurface", BaseSurface.Id.ToString());

            writer.WriteAttributeString("AxisOfRevolution_Position", ConvertHelper.ToStringSeparatedByComma(
                new double[] { AxisOfRevolution.Position.X, AxisOfRevolution.Position.Y, AxisOfRevolution.Position.Z }));
            writer.WriteAttributeString("AxisOfRevolution_Direction", ConvertHelper.ToStringSeparatedByComma(
                new double[] { AxisOfRevolution.Direction.X, AxisOfRevolution.Direction.Y, AxisOfRevolution.Direction.Z }));

            writer.WriteAttributeString("Angle", Angle.ToInvariantString());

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
            // The attributes are read in order and the method stops at the first mandatory one
            // missing. Later fields then keep their defaults: axis Unset, angle 0.
            if (!element.TryLoadAttribProperty("BaseSurface",
                    out int baseSurface, true)) //mandatory
            {
                return;
            }
            _baseSurfaceLinkId = baseSurface;
            if (!element.TryLoadArrayAttribProperty(
                    "AxisOfRevolution_Position", out double[] pos, true, 3)) //mandatory
            {
                return;
            }
            CcPoint3d position = new CcPoint3d(pos[0], pos[1], pos[2]);
            if (!element.TryLoadArrayAttribProperty(
                    "AxisOfRevolution_Direction", out double[] dir, true, 3)) //mandatory
            {
                return;
            }
            CcVector3d direction = new CcVector3d(dir[0], dir[1], dir[2]);
            _dAxisOfRevolution = new CcLine(position, direction);

            // The angle is optional; if it is absent, _dAngle stays 0.
            if (!element.TryLoadAttribProperty("Angle", out double angle, false))
            {
                return;
            }
            _dAngle = angle;
        }

        /// <summary>
        /// Deserializes entity from project file - complete.
        /// </summary>
        public static new GmRevolvedSolid DeserializeFromProject(XElement element)
        {
            GmRevolvedSolid empty = new GmRevolvedSolid();
            empty.DeserializeFrom(element);

            return empty;
        }

        /// <summary>
        /// Creates a clone of the revolved solid.
        /// </summary>
        /// <param name="cloneType">Type of the cloneing.</param>
        /// <returns>Clone of the revolved solid.</returns>
        public override GmSolid CreateClone(CloneTypes cloneType)
        {
            return new GmRevolvedSolid(this, cloneType);
        }

        /// <summary>
        /// Links the entity after deserializing and binds it into data structures.
        /// </summary>
        public override void Link()
        {
            // Unlike the ruled solid, a lookup that fails clears BaseSurface, so a stale link does
            // not survive.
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
                // Geometry is cleared first, so it stays null unless the rebuild gives a mesh that
                // passes IsMeshInSpace.
                CcGeometry = null;
                if (BaseSurface != null && FindHelper.TryFindEntities(_outerSurfacesLinkIds, DataCenter.Instance.GmSurfaces,
                    out List<GmSurface> firstConstructionVectors))
                {
                    CcMessageLog.Init(Id, CcSolidType.Revolved, nameof(Link));
                    var rs = CcRevolvedSolid.Create(
                        firstConstructionVectors.Select(s => s.CcSurface).ToArray(),
                        BaseSurface.CcSurface, _dAxisOfRevolution, _dAngle);
                    // Errors are logged, but the result is still used if it is non-null and its
                    // mesh lies in space.
                    if (CcMessageLog.HasErrors)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the revolved solid {Id}.",
                            CcMessageLog.ErrorDetails());
                    }
                    if (rs != null && GmObjectConstants.IsMeshInSpace(rs.Mesh))
                    {
                        CcGeometry = rs;
                        // Post-link processing runs only when new geometry was accepted.
                        DeserializePostLink();
                    }
                }

            }
            UpdateProperties(RBO == null);
            base.Link();
        }

        /// <summary>
        /// Updates link ids to be in accordance with current links.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            // A missing base surface is recorded as 0.
            _baseSurfaceLinkId = BaseSurface != null ? BaseSurface.Id : 0;
        }

        #endregion
    }
}
