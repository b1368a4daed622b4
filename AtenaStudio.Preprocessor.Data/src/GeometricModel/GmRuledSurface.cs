/*
 * Represents a surface spanned between two directrix curves and keeps it linked to those curves in
 * the geometric model. Each curve is held twice: as the FirstCurve or SecondCurve object, and as
 * an id in a private field. UpdateLinkIds, the link-id clone and DeserializeFrom fill those ids,
 * and Link resolves them. Link rebuilds the geometry from the stored outer boundary curves when
 * TryFindEntities finds them, otherwise from the two directrices. Serialize writes each directrix
 * id only when that curve is set.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Represents ruled surface
    /// </summary>
    [SerializeName("RuledSurface")]
    [ClassDisplayString("Ruled surface")]
    public sealed class GmRuledSurface : GmSurface
    {
        /// <summary>
        /// 0 means no link; Link ignores values that are not positive.
        /// </summary>
        int _firstCurveLinkId;
        int _secondCurveLinkId;

        #region Constructors

        GmRuledSurface() : base() { }

        public GmRuledSurface(CcRuledSurface ruledSurface, string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(ruledSurface, name, stamp, convertBrep)
        {
            // Each directrix is linked only if the geometry has it and GmCurves holds a curve with
            // its id. Otherwise the property stays null and its link id becomes 0.
            if (ruledSurface.FirstDirectrix != null && FindHelper.TryFindEntity(ruledSurface.FirstDirectrix.Id, DataCenter.Instance.GmCurves, out var firstCurve))
                FirstCurve = firstCurve;
            if (ruledSurface.SecondDirectrix != null && FindHelper.TryFindEntity(ruledSurface.SecondDirectrix.Id, DataCenter.Instance.GmCurves, out var secondCurve))
                SecondCurve = secondCurve;
            CreateRBO();
            UpdateLinkIds();
        }

        public GmRuledSurface(GmRuledSurface surface, CloneTypes cloneType) : base(surface, cloneType)
        {
            switch (cloneType)
            {
                // WithLinks and WithoutLinks both share the source's curve objects. WithLinkIds
                // copies only the ids, and the properties stay null until Link resolves them.
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    this.FirstCurve = surface.FirstCurve;
                    this.SecondCurve = surface.SecondCurve;
                    break;
                case CloneTypes.WithLinkIds:
                    if (surface.FirstCurve != null)
                        _firstCurveLinkId = surface.FirstCurve.Id;
                    if (surface.SecondCurve != null)
                        _secondCurveLinkId = surface.SecondCurve.Id;
                    break;
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// CcGeometry of the ruled surface
        /// </summary>
        public CcRuledSurface CcRuledSurface => CcGeometry as CcRuledSurface;

        /// <summary>
        /// First curve of the ruled surface
        /// </summary>
        public GmCurve FirstCurve { get; private set; }

        /// <summary>
        /// Second curve of the ruled surface
        /// </summary>
        public GmCurve SecondCurve { get; private set; }
        #endregion

        #region public methods

        /// <summary>
        /// Loads the Links to other GeometricModel items   
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
        {
            // false defers the link-id update to the end, after both directrices have been looked
            // up.
            base.LoadLinksFromCcGeometry(stamp, false);
            if (CcRuledSurface != null)
            {
                // A directrix that is absent or not found keeps the curve already set.
                if (CcRuledSurface.FirstDirectrix != null &&
                    FindHelper.TryFindEntity(CcRuledSurface.FirstDirectrix.Id, DataCenter.Instance.GmCurves, out var firstCurve))
                    FirstCurve = firstCurve;
                if (CcRuledSurface.SecondDirectrix != null &&
                    FindHelper.TryFindEntity(CcRuledSurface.SecondDirectrix.Id, DataCenter.Instance.GmCurves, out var secondCurve))
                    SecondCurve = secondCurve;
            }

            if (updateLinkIds)
                this.UpdateLinkIds();
        }


        public override void Serialize(XmlWriter writer)
        {
            if (!this.CanSerialize())
                return;
            var surfaceName = AttributeHelper.GetSerializeName(this.GetType());
            writer.WriteStartElement(surfaceName);
            base.Serialize(writer);
            // A null curve writes no attribute, which DeserializeFrom reads back as a link id of
            // 0.
            if (FirstCurve != null)
                writer.WriteAttributeString("FirstCurve", FirstCurve.Id.ToString());
            if (SecondCurve != null)
                writer.WriteAttributeString("SecondCurve", SecondCurve.Id.ToString());
            // Shell or hole surface children follow the curve attributes inside the same element.
            this.SerializeShellOrHoleSurfaces(writer);
            writer.WriteEndElement();
        }


        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // A missing attribute leaves its id field untouched, at 0 for a fresh instance.
            if (SerializeHelper.TryLoadAttribProperty(element, "FirstCurve", out int firstPointLinkId))
            {
                _firstCurveLinkId = firstPointLinkId;
            }
            if (SerializeHelper.TryLoadAttribProperty(element, "SecondCurve", out int secondPointLinkId))
            {
                _secondCurveLinkId = secondPointLinkId;
            }
        }

        public static GmRuledSurface DeserializeFromProject(XElement element)
        {
            GmRuledSurface fsDm2DSurface = new GmRuledSurface();
            fsDm2DSurface.DeserializeFrom(element);
            return fsDm2DSurface;
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmRuledSurface(this, cloneType);
        }

        public override void Link()
        {
            // Resolved curves replace the current ones; an id of 0, or one that is not found,
            // keeps the existing property.
            if (_firstCurveLinkId > 0 && FindHelper.TryFindEntity(_firstCurveLinkId, DataCenter.Instance.GmCurves, out var firstCurve))
            {
                this.FirstCurve = firstCurve;
            }
            if (_secondCurveLinkId > 0 &&
                FindHelper.TryFindEntity(_secondCurveLinkId, DataCenter.Instance.GmCurves, out var secondCurve))
            {
                this.SecondCurve = secondCurve;
            }

            if (this.CanDeserializeLink())
            {
                CcMessageLog.Init(this.Id, CcSurfaceType.Ruled, nameof(this.Link));
                // The outer boundary takes precedence and the directrix pair is the fallback. If
                // neither applies, CcGeometry is left as it was.
                if (FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out var outerCurves))
                {
                    // The CcRuledSurface check below handles a result from CcSurfaceCreator that
                    // is not a ruled surface.
                    CcGeometry = CcSurfaceCreator.Create(outerCurves.Select(c => c.CcCurve as CcSimpleCurve));
                }
                else if (FirstCurve != null && SecondCurve != null)
                {
                    CcGeometry = CcRuledSurface.Create(FirstCurve.CcCurve as CcSimpleCurve, SecondCurve.CcCurve as CcSimpleCurve);
                }
                if (CcMessageLog.HasErrors)
                    MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the ruled surface {Id}.", CcMessageLog.ErrorDetails(), false, null);
                if (CcGeometry != null)
                {
                    // A ruled result with outer curves passes its second outer curve. Otherwise
                    // the second edge of the Brep outer boundary is used.
                    if (CcRuledSurface != null && CcRuledSurface.OuterCurves != null)
                    {
                        this.DeserializePostLink(CcRuledSurface.OuterCurves[1]);
                    }
                    else
                    {
                        this.DeserializePostLink(CcSurface.SurfaceBrep.OuterBoundary.Edges[1]);
                    }
                }
            }

            // Runs even when no rebuild happened; the argument is true when there is no RBO yet.
            this.UpdateProperties(RBO == null);
            base.Link();
        }

        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            // 0 stands for an unset curve, which the > 0 checks in Link skip.
            _firstCurveLinkId = this.FirstCurve != null ? this.FirstCurve.Id : 0;
            _secondCurveLinkId = this.SecondCurve != null ? this.SecondCurve.Id : 0;
        }
        #endregion
    }
}
