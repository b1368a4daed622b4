using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Class Preprocessor Circular Surface type <see cref="GmCircularSurface"/>.
    /// </summary>
    [SerializeName("CircularSurface")]
    [ClassDisplayString("Circular surface")]
    public sealed class GmCircularSurface : GmSurface
    {
        /// <summary>
        /// Deserialize Circle curve ID attribute. <see cref="GmCircleCurve"/>.
        /// </summary>
        private int _baseCurveLinkId;

        /// <summary>
        /// Used only by DeserializeFromProject. The base curve id stays 0 until read.
        /// </summary>
        private GmCircularSurface() { }

        #region // Constructors

        /// <summary>
        /// Constructor of <see cref="GmCircularSurface"/>.
        /// </summary>
        /// <param name="surface">Geometrical circular surface to create preprocessor surface.</param>
        /// <param name="name">Preprocessor surface name.</param>
        /// <param name="stamp">Command stamp.</param>
        public GmCircularSurface(CcCircularSurface surface, string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(surface, name, stamp, convertBrep)
        {
            // The base curve is looked up among the shared curves by the geometry curve's id. If
            // it is not found, BaseCurve stays null and IsValid is false.
            if (FindHelper.TryFindEntity(surface.BaseCurve.Id, DataCenter.Instance.GmCurves, out GmCurve gmBaseCurve))
            {
                // A curve found with the wrong type is reported, and the constructor returns
                // early, so no render object is created and link ids are not updated.
                if (gmBaseCurve is not GmCircleCurve circleCurve)
                {
                    RegularMessages.ErrorNotTypeOf(AttributeHelper.GetClassDisplayString(gmBaseCurve.GetType()),
                        AttributeHelper.GetClassDisplayString(typeof(GmCircleCurve)));
                    return;
                }
                BaseCurve = circleCurve;
            }
            CreateRBO();
            UpdateLinkIds();
        }

        /// <summary>
        /// Constructor of <see cref="GmCircularSurface"/>.
        /// </summary>
        /// <param name="surface">Preprocessor circular surface.</param>
        /// <param name="cloneType">Clone type.</param>
        public GmCircularSurface(GmCircularSurface surface, CloneTypes cloneType) : base(surface, cloneType)
        {
            BaseCurve = surface.BaseCurve;
            _baseCurveLinkId = surface._baseCurveLinkId;
        }
        #endregion // Constructors

        #region // Properties and Indexers

        /// <summary>
        /// <see cref="GmCircularSurface"/> geometrical circular surface property.
        /// </summary>
        public CcCircularSurface CcCircularSurface => CcGeometry as CcCircularSurface;
        /// <summary>
        /// <see cref="GmCircularSurface"/> preprocessor base circle curve property.
        /// </summary>
        public GmCircleCurve BaseCurve { get; private set; }
        public override bool IsValid => base.IsValid && BaseCurve is not null
            && CcSurfaceType == CcSurfaceType.Circular;
        #endregion // Properties and Indexers

        #region // Public Methods

        /// <summary>
        /// Serialize <see cref="GmCircularSurface"/> data.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            if (!CanSerialize())
            {
                return;
            }
            string serializeName = AttributeHelper.GetSerializeName(GetType());
            writer.WriteStartElement(serializeName);
            base.Serialize(writer);
            // The base curve is stored by id and needs BaseCurve to be set, since a null value
            // throws here.
            writer.WriteAttributeString("BaseCurve", BaseCurve.Id.ToString());
            // Shell or hole surfaces are written here, unlike the other shapes, which write only
            // hole surfaces.
            SerializeShellOrHoleSurfaces(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize XML element data.
        /// </summary>
        /// <param name="element">XML element to deserialize.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // Only the id is kept, and it is resolved to a curve later.
            if (!SerializeHelper.TryLoadAttribProperty(element, "BaseCurve", out int baseCurveLinkId)) return;
            _baseCurveLinkId = baseCurveLinkId;
        }

        public static GmCircularSurface DeserializeFromProject(XElement element)
        {
            var result= new GmCircularSurface();
            result.DeserializeFrom(element);
            return result;
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmCircularSurface(this, cloneType);
        }
        #endregion // Public Methods
    }
}
