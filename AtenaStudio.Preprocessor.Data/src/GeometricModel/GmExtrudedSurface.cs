using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Extruded surface.
    /// </summary>
    [SerializeName("ExtrudedSurface")]
    [ClassDisplayString("Extruded surface")]
    public class GmExtrudedSurface : GmSurface
    {
        #region Private members

        /// <summary>
        /// Link identifier for extruded base curve.
        /// </summary>
        int _baseCurveLinkId;

        /// <summary>
        /// Extruded curve vector.
        /// </summary>
        CcVector3d _dExtrusionVector = CcVector3d.Unset;

        #endregion // Private members
        #region Constructors

        /// <summary>
        /// Private constructor used for deserialization.
        /// </summary>
        GmExtrudedSurface() { }

        /// <summary>
        /// Constructor of an extruded surface geometry from a reference type object.
        /// </summary>
        /// <param name="surface"> Extruded surface CC geometry.</param>
        /// <param name="name"> Name of the geometric model.</param>
        /// <param name="stamp">Command stamp</param>
        /// <param name="convertBrep">Flag to create iCircle, Circle entity from BREP geometry.</param>
        public GmExtrudedSurface(CcExtrudedSurface surface, string name = null, CommandStamp stamp = null, bool convertBrep = false) :
            base(surface, name, stamp, convertBrep)
        {
            // Base curve stored to be used in Reassign()
            if (FindHelper.TryFindEntity<GmCurve>(surface.BaseCurve.Id, DataCenter.Instance.GmCurves, out GmCurve baseCurve))
                BaseCurve = baseCurve;

            // RBO creation follows the base curve lookup so UpdateLinkIds below stores the found
            // curve's ID, or 0 when none was found.
            CreateRBO(false);
            UpdateLinkIds();
        }

        /// <summary>
        /// Constructor of geometry as extruded surface to create a clone of the object.
        /// </summary>
        /// <param name="surface">Object to clone.</param>
        /// <param name="cloneType">Create anonymous like-new instance or simple copy.</param>
        public GmExtrudedSurface(GmExtrudedSurface surface, CloneTypes cloneType) : base(surface, cloneType)
        {
            // Only a project clone keeps the base curve link ID, so it can be relinked to the same
            // curve; other clone types leave it at 0.
            if (cloneType == CloneTypes.WithLinkIds)
                _baseCurveLinkId = surface.BaseCurve.Id;
        }
        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Flag if the geometric surface is defined correctly.
        /// </summary>
        public override bool IsValid { get { return base.IsValid && (BaseCurve != null); } }

        /// <summary>
        /// CC geometry presentation extruded surface.
        /// </summary>
        public CcExtrudedSurface CcExtrudedSurface { get { return CcGeometry as CcExtrudedSurface; } }


        /// <summary>
        /// Extrude vector curve.
        /// </summary>
        public CcVector3d ExtrusionVector { get { return CcExtrudedSurface.ExtrusionVector; } }

        /// <summary>
        /// Base curve in plane XY.
        /// </summary>
        public GmCurve BaseCurve { get; private set; }

        #endregion // Properties
        #region Methods

        /// <summary>
        /// Update object name and properties based on RBO if exists.
        /// </summary>
        /// <param name="createRBO">Create RBO flag if updating inside Link().</param>
        protected override void UpdateProperties(bool createRBO = true)
        {
            base.UpdateProperties(createRBO);
        }
        #endregion // Methods

        #region Load, update methods
        /// <summary>
        /// Create CC geometry using currently loaded geometry links.
        /// </summary>
        /// <param name="updateLinkIds">Update link IDs for all CC geometry children.</param>
        /// <param name="stamp">Command stamp</param>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
        {
            // Link IDs are not refreshed in the base call, so that they are updated once below,
            // after BaseCurve is reassigned.
            base.LoadLinksFromCcGeometry(stamp, false);

            // Update base curve
            if (CcExtrudedSurface != null && CcExtrudedSurface.BaseCurve != null && FindHelper.TryFindEntity<GmCurve>(CcExtrudedSurface.BaseCurve.Id, DataCenter.Instance.GmCurves, out GmCurve baseCurve))
                BaseCurve = baseCurve;

            if (updateLinkIds)
                UpdateLinkIds();
        }

        /// <summary>
        /// Create a clone of extruded surface object.
        /// </summary>
        /// <param name="cloneType">Clone type.</param>
        public override GmSurface CreateClone(CloneTypes cloneType) { return new GmExtrudedSurface(this, cloneType); }
        #endregion // Load, update methods

        #region Link methods

        /// <summary>
        /// Create geometry links for all child objects. Link links object to its parents
        /// </summary>
        public override void Link()
        {
            // Geometry is rebuilt only when every outer boundary curve ID resolves; otherwise the
            // previous CC geometry is kept untouched.
            if (CanDeserializeLink()
                && FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out List<GmCurve> outerBoundaryCurves))
            {
                // Initialize geometry message log
                CcMessageLog.Init(Id, CcSurfaceType.Extruded, "Link");

                // Create CC surface
                CcExtrudedSurface surface = CcExtrudedSurface.Create(outerBoundaryCurves.Select(e => e.CcCurve as CcSimpleCurve).ToArray(), _dExtrusionVector);

                // Log messages to console
                if (CcMessageLog.HasErrors)
                    MessageLoggingCenter.Instance.ErrorMessage(
                        string.Format("Failed creating geometry of the extruded surface {0}.", Id),
                        CcMessageLog.ErrorDetails());

                // A null result or a mesh not lying in space is treated as a failed build and
                // clears the CC geometry, making the surface invalid.
                if (surface != null && GmObjectConstants.IsMeshInSpace(surface.Mesh))
                {
                    // Connect base curve
                    BaseCurve = outerBoundaryCurves.FirstOrDefault(e => e.Id == surface.BaseCurve.Id);
                    // The link ID is taken from the new surface rather than from BaseCurve, so it
                    // is kept even if the curve is not among the boundary curves.
                    _baseCurveLinkId = surface.BaseCurve.Id;

                    CcGeometry = surface;

                    // Post-link routines related to the geometry.
                    DeserializePostLink(outerBoundaryCurves[1].CcSimpleCurve);
                }
                else
                    CcGeometry = null;
            }

            // If in undo-redo, reassign links without attempt to create geometry
            if (ActiveState.UndoRedoInProcess)
            {
                // During undo or redo the stored link ID takes priority; a curve missing from the
                // collection clears BaseCurve instead of keeping a stale reference.
                if (FindHelper.TryFindEntity(_baseCurveLinkId, DataCenter.Instance.GmCurves, out GmCurve baseCurve))
                    BaseCurve = baseCurve;
                else BaseCurve = null;
            }

            // A new RBO is requested only when none exists yet, so an existing one is updated
            // rather than replaced.
            UpdateProperties(RBO == null);

            // The base link runs last, after the base curve and geometry have been settled.
            base.Link();
        }

        /// <summary>
        /// Update all child link IDs with current state of project.
        /// Update IDs for all parents on serialization.
        /// </summary>
        public override void UpdateLinkIds()
        {
            // 0 stands for no linked base curve.
            _baseCurveLinkId = BaseCurve != null ? BaseCurve.Id : 0;

            base.UpdateLinkIds();
        }
        #endregion // Link methods

        #region Serialization

        /// <summary>
        /// Serialize data to XML format.
        /// </summary>
        /// <param name="writer">XML element serializer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // When serialization is refused no element is opened, so the writer is left balanced.
            if (!CanSerialize())
                return;

            SerializeNameAttribute commandAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(commandAttribute.Name);

            base.Serialize(writer);

            // The vector is read from the current CC geometry, not from the deserialized field, so
            // a surface without CC geometry fails here; the three components are saved as one
            // comma-separated attribute, e.g. "0,0,2.5".
            writer.WriteAttributeString("ExtrusionVector", ConvertHelper.ToStringSeparatedByComma(new[] { ExtrusionVector[0], ExtrusionVector[1], ExtrusionVector[2] }));

            SerializeShellOrHoleSurfaces(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize object from project item.
        /// </summary>
        /// <param name="element">XML element with project data of the object.</param>
        public override void DeserializeFrom(XElement element)
        {
            // Base data is loaded first so boundary edge link IDs are available for Link().
            base.DeserializeFrom(element);

            // Deserialize extruded vector
            if (!SerializeHelper.TryLoadArrayAttribProperty(element, "ExtrusionVector", out double[] dExtrusionVector, exactValuesCount: 3))
                return;

            // A missing or malformed vector leaves the field Unset, which is then passed as is to
            // the extrusion in Link().
            _dExtrusionVector = new CcVector3d(dExtrusionVector[0], dExtrusionVector[1], dExtrusionVector[2]);
        }

        /// <summary>
        /// Deserialize and create a new extruded surface from a project item.
        /// </summary>
        /// <param name="element">XML element with project data of the object.</param>
        public static GmExtrudedSurface DeserializeFromProject(XElement element)
        {
            GmExtrudedSurface instance = new GmExtrudedSurface();
            instance.DeserializeFrom(element);
            return instance;
        }

        #endregion // Serialization
    }
}
