using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Elliptical surface.
    /// </summary>
    [SerializeName("EllipticSurface")]
    [ClassDisplayString("Elliptic surface")]
    public sealed class GmEllipticSurface : GmSurface
    {
        #region Private members

        /// <summary>
        /// Link identifier for elliptic geometry base curve.
        /// </summary>
        int _baseCurveLinkId;

        #endregion // Private members

        #region Constructors

        /// <summary>
        /// Default private constructor used for deserialization.
        /// </summary>
        GmEllipticSurface() { }

        /// <summary>
        /// Constructor of an ellipse geometry from a reference type object.
        /// </summary>
        /// <param name="surface"> Elliptical surface CC geometry.</param>
        /// <param name="name"> Name of the geometric model.</param>
        /// <param name="stamp">Command stamp</param>
        /// <param name="convertBrep">Flag to create iCircle, Circle entity from BREP geometry.</param>
        public GmEllipticSurface(CcEllipticSurface surface, string name = null, CommandStamp stamp = null, bool convertBrep = false) :
            base(surface, name, stamp, convertBrep)
        {
            // The base curve is resolved by the ID carried on the CC geometry, so it only links if
            // that curve is already registered in the data center's curve collection.
            if (FindHelper.TryFindEntity(surface.BaseCurve.Id, DataCenter.Instance.GmCurves, out GmCurve baseCurve))
            {
                if (!(baseCurve is GmEllipseCurve))
                {
                    // On a wrong curve type the constructor reports and leaves without building
                    // the RBO or updating link IDs, so BaseCurve stays null and IsValid is false.
                    RegularMessages.ErrorNotTypeOf(AttributeHelper.GetClassDisplayString(baseCurve.GetType()), AttributeHelper.GetClassDisplayString(typeof(GmEllipseCurve)));
                    return;
                }

                BaseCurve = baseCurve as GmEllipseCurve;
            }

            // The RBO is built before link IDs are refreshed, with BaseCurve already set, so the
            // stored link ID reflects the resolved curve.
            CreateRBO(false);
            UpdateLinkIds();
        }

        /// <summary>
        /// Constructor of geometry as elliptic surface to create a clone of the object.
        /// </summary>
        /// <param name="surface">Object to clone.</param>
        /// <param name="cloneType">Create anonymous like-new instance or simple copy.</param>
        public GmEllipticSurface(GmEllipticSurface surface, CloneTypes cloneType) : base(surface, cloneType) { BaseCurve = surface.BaseCurve; }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// CC geometry presentation elliptic surface.
        /// </summary>
        public CcEllipticSurface CcEllipticSurface { get { return CcGeometry as CcEllipticSurface; } }

        /// <summary>
        /// Elliptic curve as a base curve for the elliptic surface.
        /// </summary>
        public GmEllipseCurve BaseCurve { get; private set; }

        /// <summary>
        /// Flag if the geometric surface is defined correctly.
        /// </summary>
        public override bool IsValid { get { return base.IsValid && BaseCurve != null && CcSurfaceType == CcSurfaceType.Elliptic; } }

        #endregion // Properties

        #region Serialization

        /// <summary>
        /// Serialize data to an XML format.
        /// </summary>
        /// <param name="writer"> XMl element serializer</param>
        public override void Serialize(XmlWriter writer)
        {
            // When serialization is refused no element is opened, so the writer is left balanced.
            if (!CanSerialize())
                return;

            string name = AttributeHelper.GetSerializeName(GetType());
            writer.WriteStartElement(name);

            base.Serialize(writer);

            // Written after the base attributes and before the child elements, because XML
            // attributes must precede any child content of the element.
            writer.WriteAttributeString("BaseCurve", BaseCurve.Id.ToString());

            SerializeShellOrHoleSurfaces(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize object from a project item.
        /// </summary>
        /// <param name="element">XML element with project data of the object.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // Deserialize and keep base curve ID for linkage
            if (!SerializeHelper.TryLoadAttribProperty(element, "BaseCurve", out int baseCurveLinkId))
                return;
            // Only the ID is kept here; the curve object itself cannot be resolved until all
            // curves of the project are loaded.
            _baseCurveLinkId = baseCurveLinkId;
        }

        /// <summary>
        /// Deserialize and create elliptic surface geometry from a project item.
        /// </summary>
        /// <param name="element">XML element with project data of the object.</param>
        public static GmEllipticSurface DeserializeFromProject(XElement element)
        {
            // The private constructor skips CC geometry creation; the instance stays unlinked
            // until the link pass runs.
            GmEllipticSurface instance = new GmEllipticSurface();
            instance.DeserializeFrom(element);
            return instance;
        }

        #endregion // Serialization
        #region Create clone

        /// <summary>
        /// Create a clone of elliptical surface object.
        /// </summary>
        /// <param name="cloneType">Clone type.</param>
        public override GmSurface CreateClone(CloneTypes cloneType) { return new GmEllipticSurface(this, cloneType); }

        #endregion // Create clone
    }
}
