/*
 * Models a surface made by turning a base curve about an axis through an angle, and keeps a link
 * to that base curve in the geometric model. New instances take their base curve from the given
 * geometry. Loaded instances read the axis and angle from XML into private fields, and Link
 * rebuilds the geometry from the stored outer boundary curve ids. The base curve is held both as
 * an object and as the id in _baseCurveLinkId. UpdateLinkIds copies the object to the id, and Link
 * during undo or redo copies the id back to the object.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Represents revolve surface
    /// </summary>
    [SerializeName("RevolvedSurface")]
    [ClassDisplayString("Revolved surface")]
    public class GmRevolvedSurface : GmSurface
    {
        /// <summary>
        /// Id of the base curve, 0 when there is none. UpdateLinkIds and the link-id clone write
        /// it; Link reads it back during undo or redo.
        /// </summary>
        int _baseCurveLinkId;
        /// <summary>
        /// Axis and angle read by DeserializeFrom and used only when Link rebuilds the geometry.
        /// The public Angle and AxisOfRevolution read the live geometry instead.
        /// </summary>
        double _dAngle;
        CcLine _dAxisOfRevolution = CcLine.Unset;

        #region Constructors

        GmRevolvedSurface() : base()
        {
        }

        public GmRevolvedSurface(CcRevolvedSurface surface,
            string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(surface, name, stamp, convertBrep)
        {
            // If the base curve is not in GmCurves, BaseCurve stays null and the stored link id
            // becomes 0.
            if (FindHelper.TryFindEntity(surface.BaseCurve.Id, DataCenter.Instance.GmCurves, out var curve))
            {
                BaseCurve = curve;
            }
            CreateRBO();
            UpdateLinkIds();
        }

        public GmRevolvedSurface(GmRevolvedSurface surface, CloneTypes cloneType)
            : base(surface, cloneType)
        {
            // Only the link-id clone carries the base curve, as an id for a later Link to resolve.
            // Other clone types leave BaseCurve null, since only this class can set it.
            if (cloneType == CloneTypes.WithLinkIds)
            {
                _baseCurveLinkId = surface.BaseCurve != null ? surface.BaseCurve.Id : 0;
            }
        }
        #endregion

        #region public properties

        public CcRevolvedSurface CcRevolvedSurface => CcGeometry as CcRevolvedSurface;

        /// <summary>
        /// Without revolved geometry these fall back to CcLine.Unset and an angle of 0, and
        /// Serialize then writes those values.
        /// </summary>
        public CcLine AxisOfRevolution => CcRevolvedSurface?.AxisOfRevolution ?? CcLine.Unset;

        public double Angle => CcRevolvedSurface?.Angle ?? 0;

        public GmCurve BaseCurve { get; private set; }

        /// <summary>
        /// Overrides the prefix of the shell surface with "S"
        /// </summary>
        public override string T3dPrefixWithId => "S" + Id.ToString();

        #endregion

        #region public methods

        /// <summary>
        /// Loads the Links to other GeomericModel items   
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
        {
            // false keeps the base from updating link ids, so the single UpdateLinkIds below runs
            // after BaseCurve has been resolved.
            base.LoadLinksFromCcGeometry(stamp, false);

            if (CcRevolvedSurface != null)
            {
                // A base curve that is missing or not found leaves the previous BaseCurve in
                // place.
                if (CcRevolvedSurface.BaseCurve != null && FindHelper.TryFindEntity(CcRevolvedSurface.BaseCurve.Id, DataCenter.Instance.GmCurves, out var curve))
                {
                    BaseCurve = curve;
                }
            }

            if (updateLinkIds)
                this.UpdateLinkIds();
        }

        /// <summary>
        /// Creates clone of instance
        /// </summary>
        /// <param name="cloneType"></param>
        /// <returns></returns>
        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmRevolvedSurface(this, cloneType);
        }

        /// <summary>
        /// Links the revolved surface with its boundary curves and base curve
        /// </summary>
        public override void Link()
        {
            if (CanDeserializeLink() &&
            FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out var curveList))
            {
                CcMessageLog.Init(this.Id, CcSurfaceType.Revolved, nameof(this.Link));
                // The boundary curves, the stored axis and the stored angle all go to Create. The
                // log reset just above collects its errors.
                var geometry = CcRevolvedSurface.Create(curveList.Select(e => e.CcCurve as CcSimpleCurve).ToArray(), _dAxisOfRevolution, _dAngle);
                if (CcMessageLog.HasErrors)
                    MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the revolved surface {Id}.", CcMessageLog.ErrorDetails(), false, null);
                // The new geometry is kept only when it exists and its mesh passes IsMeshInSpace.
                // Otherwise CcGeometry is cleared, so a failed rebuild leaves the surface with no
                // geometry.
                if (geometry != null && GmObjectConstants.IsMeshInSpace(geometry.Mesh))
                {
                    // The base curve is picked by matching the id the new geometry reports against
                    // the boundary curves found, and the link id is synced to it at once.
                    BaseCurve = curveList.FirstOrDefault(e => e.Id == geometry.BaseCurve.Id);
                    _baseCurveLinkId = BaseCurve.Id;
                    CcGeometry = geometry;
                    // The second boundary curve is handed on to DeserializePostLink.
                    DeserializePostLink(curveList[1].CcSimpleCurve);
                }
                else
                {
                    CcGeometry = null;
                }
            }

            // During undo or redo BaseCurve is reset from the stored id, and becomes null if that
            // curve no longer exists. This overrides whatever the rebuild above chose.
            if (ActiveState.UndoRedoInProcess)
            {
                if (FindHelper.TryFindEntity(_baseCurveLinkId, DataCenter.Instance.GmCurves, out var baseCurve))
                {
                    BaseCurve = baseCurve;
                }
                else
                {
                    BaseCurve = null;
                }
            }
            this.UpdateProperties(RBO == null);
            base.Link();
        }

        public override void UpdateLinkIds()
        {
            // 0 marks no base curve, as in the link-id clone.
            _baseCurveLinkId = BaseCurve != null ? BaseCurve.Id : 0;
            base.UpdateLinkIds();
        }

        /// <summary>
        ///  Writes the instance content to Project xml
        /// </summary>
        /// <param name="writer"></param>
        public override void Serialize(XmlWriter writer)
        {
            if (!this.CanSerialize())
                return;
            var surfaceName = AttributeHelper.GetSerializeName(this.GetType());
            writer.WriteStartElement(surfaceName);
            base.Serialize(writer);
            // Position and direction are each written as their X, Y and Z components joined by
            // commas, and the angle uses invariant formatting so it reads back the same under any
            // culture.
            writer.WriteAttributeString("AxisOfRevolution_Position",
                ConvertHelper.ToStringSeparatedByComma(new[]
                {
                        AxisOfRevolution.Position.X, AxisOfRevolution.Position.Y, AxisOfRevolution.Position.Z
                }));
            writer.WriteAttributeString("AxisOfRevolution_Direction",
                ConvertHelper.ToStringSeparatedByComma(new[]
                {
                        AxisOfRevolution.Direction.X, AxisOfRevolution.Direction.Y, AxisOfRevolution.Direction.Z
                }));
            writer.WriteAttributeString("Angle", Angle.ToInvariantString());

            // Shell or hole surface children are written after the attributes and before the
            // element closes.
            this.SerializeShellOrHoleSurfaces(writer);
            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // Each step returns at the first missing or invalid attribute, which leaves later
            // fields at their defaults. For example, if the direction is absent, the axis stays
            // CcLine.Unset and the angle stays 0, even when Angle is present.
            if (!SerializeHelper.TryLoadArrayAttribProperty(element, "AxisOfRevolution_Position", out double[] position, true, 3))
                return;
            var pt = new CcPoint3d(position[0], position[1], position[2]);

            if (!SerializeHelper.TryLoadArrayAttribProperty(element, "AxisOfRevolution_Direction", out double[] direction, true, 3))
                return;
            var vec = new CcVector3d(direction[0], direction[1], direction[2]);
            // For example, position 0,0,0 with direction 0,0,1 gives an axis along z through the
            // origin.
            _dAxisOfRevolution = new CcLine(pt, vec);
            if (!SerializeHelper.TryLoadAttribProperty(element, "Angle", out double angle, false))
                return;
            _dAngle = angle;
        }

        public static GmRevolvedSurface DeserializeFromProject(XElement element)
        {
            // An empty instance from the private constructor, filled by DeserializeFrom; its
            // geometry comes only from a later Link.
            GmRevolvedSurface fsdmCoonsCurvedPolygon = new GmRevolvedSurface();
            fsdmCoonsCurvedPolygon.DeserializeFrom(element);
            return fsdmCoonsCurvedPolygon;
        }

        #endregion
    }
}
