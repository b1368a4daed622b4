/*
 * Represents a trimmed surface cut from a background surface by boundary curves. Links to other
 * model items are held both as objects and as ids: BackgroundSurface with
 * _backgroundSurfaceLinkId, and the inherited outer boundary ids. Link rebuilds the geometry by
 * calling CcTrimHoleTool.Trim with the found boundary curves and the background surface. During
 * undo or redo, Link restores the background link from its id before trimming, and afterwards sets
 * it on the trimmed geometry too.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Represents shell surface from NURBSSurface type.
    /// </summary>
    [SerializeName("TrimSurface")]
    [OldSerializeNames(new[] { "ShellSurface" })]
    [ClassDisplayString("Trim surface")]
    public sealed class GmTrimSurface : GmSurface
    {
        // 0 when there is no background surface. UpdateLinkIds and the link-id clone write it, and
        // Link reads it only during undo or redo.
        int _backgroundSurfaceLinkId;

        #region Constructors

        // Used by DeserializeFromProject; geometry comes only from a later Link.
        GmTrimSurface() : base() { }

        public GmTrimSurface(CcTrimSurface trimSurface, string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(trimSurface, name, stamp, convertBrep)
        {
            CreateRBO();
            this.UpdateLinkIds();
        }

        public GmTrimSurface(GmTrimSurface surface, CloneTypes cloneType)
            : base(surface, cloneType)
        {
            // Other clone types leave BackgroundSurface unset, though its public setter lets
            // callers assign it afterwards.
            if (cloneType == CloneTypes.WithLinkIds)
            {
                _backgroundSurfaceLinkId = surface.BackgroundSurface != null ? surface.BackgroundSurface.Id : 0;
            }
        }

        #endregion

        #region public properties
        public CcTrimSurface CcTrimSurface => CcGeometry as CcTrimSurface;

        public GmSurface BackgroundSurface { get; set; }
        #endregion

        #region public methods
        /// <summary>
        /// Loads the Links to other GeomericModel items   
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool needToUpdateLinkIds = true)
        {
            base.LoadLinksFromCcGeometry(stamp, false);
            // Only a positive background id is looked up, in GmSurfaces rather than GmCurves. A
            // failed lookup keeps the current BackgroundSurface.
            if (CcTrimSurface.BackgroundSurface.Id > 0
                && FindHelper.TryFindEntity(CcTrimSurface.BackgroundSurface.Id, DataCenter.Instance.GmSurfaces, out var backgroundSurface))
            {
                BackgroundSurface = backgroundSurface;
            }

            if (needToUpdateLinkIds)
                this.UpdateLinkIds();
        }

        public override void Serialize(XmlWriter writer)
        {
            if (!this.CanSerialize())
                return;
            var surfaceName = AttributeHelper.GetSerializeName(this.GetType());
            writer.WriteStartElement(surfaceName);
            base.Serialize(writer);
            // Hole surfaces are written as children; no background id is written here.
            this.SerializeHoleSurfaces(writer);
            writer.WriteEndElement();
        }


        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public static GmTrimSurface DeserializeFromProject(XElement element)
        {
            GmTrimSurface fsDm2DSurface = new GmTrimSurface();
            fsDm2DSurface.DeserializeFrom(element);
            return fsDm2DSurface;
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmTrimSurface(this, cloneType);
        }

        public override void Link()
        {
            // During undo or redo, the background link is restored first so that trimming can use it.
            if (ActiveState.UndoRedoInProcess &&
                FindHelper.TryFindEntity(_backgroundSurfaceLinkId, DataCenter.Instance.GmSurfaces, out var restoredBackgroundSurface, MessageDisplayType.None))
                this.BackgroundSurface = restoredBackgroundSurface;

            // Trimming needs all three: CanDeserializeLink, a background surface and the found
            // boundary curves. Otherwise the current geometry is kept.
            if (CanDeserializeLink() &&
                this.BackgroundSurface != null &&
                FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out var curveList))
            {
                CcMessageLog.Init(this.Id, CcSurfaceType.Trim, nameof(this.Link));
                // The result of Trim replaces CcGeometry even when errors were logged.
                CcGeometry = CcTrimHoleTool.Trim(curveList.Select(e => e.CcSimpleCurve).ToList(), this.BackgroundSurface.CcSurface, CcSurfaceMeshLevel.Triangles);
                if (CcMessageLog.HasErrors)
                    MessageLoggingCenter.Instance.ErrorMessage($"Failed creating the trim surface {Id}.", CcMessageLog.ErrorDetails(), false, null);
                // The second boundary curve goes to DeserializePostLink, or null when fewer than
                // two were found. This call happens whether or not the trim succeeded.
                DeserializePostLink(curveList.Count > 1 ? curveList[1].CcSimpleCurve : null);
            }

            // This second lookup uses the default message display, unlike the first, and also
            // points the trimmed geometry at the background's CcSurface.
            if (ActiveState.UndoRedoInProcess &&
                FindHelper.TryFindEntity(_backgroundSurfaceLinkId, DataCenter.Instance.GmSurfaces, out var backgroundSurface))
            {
                this.BackgroundSurface = backgroundSurface;
                // If the trim above failed or was skipped, CcTrimSurface is null and is left as is.
                if (this.CcTrimSurface != null)
                    this.CcTrimSurface.BackgroundSurface = backgroundSurface.CcSurface;
            }

            // Runs in every case; the argument is true when there is no RBO yet.
            this.UpdateProperties(RBO == null);
            base.Link();
        }

        public override void UpdateLinkIds()
        {
            // 0 marks no background surface.
            _backgroundSurfaceLinkId = this.BackgroundSurface != null ? this.BackgroundSurface.Id : 0;
            base.UpdateLinkIds();
        }
        #endregion
    }
}
