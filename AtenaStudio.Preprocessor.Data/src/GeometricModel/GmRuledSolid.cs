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
    /// Represents a ruled solid in Atena Studio data.
    /// </summary>
    [SerializeName("RuledSolid")]
    [ClassDisplayString("Ruled solid")]
    public sealed class GmRuledSolid : GmSolid
    {
        #region Variables

        /// <summary>
        /// Surface ids kept between deserializing and Link; 0 means no surface is linked, and Link
        /// only looks up ids greater than 0.
        /// </summary>
        private int _firstSurfaceLinkId;
        private int _secondSurfaceLinkId;

        #endregion
        #region Constructors

        /// <summary>
        /// Used only by DeserializeFromProject, which fills the fields from XML and leaves the
        /// surface links to Link.
        /// </summary>
        private GmRuledSolid()
        {
        }

        /// <summary>
        /// Creates a new instance of the ruled solid from the CC object.
        /// </summary>
        /// <param name="solid">A ruled solid of the the CC system.</param>
        /// <param name="name">Name of the solid.</param>
        /// <param name="stamp">A command stamp.</param>
        /// <param name="convertBrep">If false conversion to the ordinary mesh will be skiped.</param>        
        public GmRuledSolid(CcRuledSolid solid,
            string name = null,
            CommandStamp stamp = null,
            bool convertBrep = false) : base(solid, name, stamp, convertBrep)
        {
            // Each surface is linked only if the CC solid has one and a matching GmSurface is
            // already in DataCenter; otherwise the property stays null.
            if (solid.BaseSurface != null && FindHelper.TryFindEntity(solid.BaseSurface.Id, DataCenter.Instance.GmSurfaces,
                out GmSurface firstSurface))
            {
                FirstSurface = firstSurface;
            }
            if (solid.SecondSurface != null && FindHelper.TryFindEntity(solid.SecondSurface.Id, DataCenter.Instance.GmSurfaces,
                out GmSurface secondSurface))
            {
                SecondSurface = secondSurface;
            }
            // Link ids are taken from the resolved surfaces before CreateRBO runs, so a surface
            // not found in DataCenter is stored as id 0.
            UpdateLinkIds();
            CreateRBO();
        }

        /// <summary>
        /// Creates a new ruled solid by cloning.
        /// </summary>
        /// <param name="solid">A ruled solid to clone.</param>
        /// <param name="cloneType">Type of the cloneing.</param>
        public GmRuledSolid(GmRuledSolid solid, CloneTypes cloneType) : base(solid, cloneType)
        {
            // Reference-keeping clones share the same GmSurface objects. A WithLinkIds clone
            // copies only the ids, and its surfaces stay null until Link resolves them. Any other
            // clone type copies neither.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    FirstSurface = solid.FirstSurface;
                    SecondSurface = solid.SecondSurface;
                    break;
                case CloneTypes.WithLinkIds:
                    if (solid.FirstSurface != null)
                    {
                        _firstSurfaceLinkId = solid.FirstSurface.Id;
                    }
                    if (solid.SecondSurface != null)
                    {
                        _secondSurfaceLinkId = solid.SecondSurface.Id;
                    }
                    break;
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// First surface from the structure (not a hole, no need for normal direction)
        /// </summary>
        public GmSurface FirstSurface { get; private set; }

        /// <summary>
        /// Second surface from the structure (not a hole, no need for normal direction)
        /// </summary>
        public GmSurface SecondSurface { get; private set; }

        /// <summary>
        /// CC object. Use this property carefully if multithreading is used.
        /// </summary>
        public CcRuledSolid CcRuledSolid
        {
            get { return CcGeometry as CcRuledSolid; }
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
            // The base is told not to refresh link ids; this method refreshes them once, after
            // both surfaces are resolved.
            base.LoadLinksFromCcGeometry(stamp, false);
            if (CcRuledSolid != null)
            {
                // A surface that cannot be found keeps its previous value instead of being
                // cleared.
                if (CcRuledSolid.BaseSurface != null && FindHelper.TryFindEntity(CcRuledSolid.BaseSurface.Id,
                    DataCenter.Instance.GmSurfaces, out GmSurface firstSurface))
                {
                    FirstSurface = firstSurface;
                }
                if (CcRuledSolid.SecondSurface != null && FindHelper.TryFindEntity(CcRuledSolid.SecondSurface.Id,
                    DataCenter.Instance.GmSurfaces, out GmSurface secondSurface))
                {
                    SecondSurface = secondSurface;
                }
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
            // The ids written come from the CC geometry, not from FirstSurface or SecondSurface,
            // so they can differ when the links are out of date. A missing CC surface writes no
            // attribute, which reads back as id 0.
            if (CcRuledSolid != null && CcRuledSolid.BaseSurface != null)
            {
                writer.WriteAttributeString("FirstSurface", CcRuledSolid.BaseSurface.Id.ToString());
            }
            if (CcRuledSolid != null && CcRuledSolid.SecondSurface != null)
            {
                writer.WriteAttributeString("SecondSurface", CcRuledSolid.SecondSurface.Id.ToString());
            }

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
            // Both attributes are optional; if one is absent, its link id keeps its current value
            // (0 on a fresh instance).
            if (element.TryLoadAttribProperty(
                "FirstSurface", out int firstSurfaceId, false))
            {
                _firstSurfaceLinkId = firstSurfaceId;
            }
            if (element.TryLoadAttribProperty(
                "SecondSurface", out int secondSurfaceId, false))
            {
                _secondSurfaceLinkId = secondSurfaceId;
            }
        }

        /// <summary>
        /// Deserializes entity from project file - complete.
        /// </summary>
        public static new GmRuledSolid DeserializeFromProject(XElement element)
        {
            GmRuledSolid empty = new GmRuledSolid();
            empty.DeserializeFrom(element);

            return empty;
        }

        /// <summary>
        /// Creates a clone of the ruled solid.
        /// </summary>
        /// <param name="cloneType">Type of the cloneing.</param>
        /// <returns>Clone of the ruled solid.</returns>
        public override GmSolid CreateClone(CloneTypes cloneType)
        {
            return new GmRuledSolid(this, cloneType);
        }

        /// <summary>
        /// Links the entity after deserializing and binds it into data structures.
        /// </summary>
        public override void Link()
        {
            // If an id is 0 or has no match, the existing surface link is kept, not cleared.
            if (_firstSurfaceLinkId > 0 &&
                FindHelper.TryFindEntity(_firstSurfaceLinkId, DataCenter.Instance.GmSurfaces,
                out GmSurface firstSurface))
            {
                FirstSurface = firstSurface;
            }
            if (_secondSurfaceLinkId > 0 &&
                FindHelper.TryFindEntity(_secondSurfaceLinkId, DataCenter.Instance.GmSurfaces,
                out GmSurface secondSurface))
            {
                SecondSurface = secondSurface;
            }

            // The outer surfaces are needed by both construction paths; if their ids are null, the
            // list stays null and no geometry is built.
            List<GmSurface> firstConstructionVectors = null;
            if (_outerSurfacesLinkIds != null)
            {
                FindHelper.TryFindEntities(_outerSurfacesLinkIds, DataCenter.Instance.GmSurfaces,
                    out firstConstructionVectors);
            }
            if (CanDeserializeLink())
            {
                // The log is reset before construction so HasErrors reflects only this solid.
                CcMessageLog.Init(Id, CcSolidType.Ruled, nameof(Link));
                // Both end surfaces must resolve to build the ruled form. Otherwise, if outer
                // surfaces exist, a generic solid is built from those alone. The CC geometry is
                // replaced even when the log reports errors.
                if (FirstSurface != null && SecondSurface != null && firstConstructionVectors != null)
                {
                    CcGeometry = CcRuledSolid.Create(
                            FirstSurface.CcSurface,
                            SecondSurface.CcSurface,
                            firstConstructionVectors.Select(s => s.CcSurface));
                }
                else if (firstConstructionVectors != null)
                {
                    CcGeometry = CcSolidCreator.CreateSolid(firstConstructionVectors.Select(c => c.CcSurface));
                }
                if (CcMessageLog.HasErrors)
                {
                    MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the ruled solid {Id}.",
                        CcMessageLog.ErrorDetails());
                }
                DeserializePostLink();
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
            // A missing surface is recorded as 0, the value Link treats as no link.
            _firstSurfaceLinkId = FirstSurface != null ? FirstSurface.Id : 0;
            _secondSurfaceLinkId = SecondSurface != null ? SecondSurface.Id : 0;
        }

        #endregion
    }
}
