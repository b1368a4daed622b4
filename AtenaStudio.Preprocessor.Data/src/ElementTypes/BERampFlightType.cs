/*
 * Defines the ramp-flight kind of building-element type: a sealed BEType fixed to
 * BEMainType.RampFlightType that adds one BERampFlightSubtype value. DeserializeFromProject builds
 * a blank instance and has the inherited DeserializeFrom fill it from XML. CreateClone duplicates
 * an instance through the copy constructor. Serialize wraps the base content in an element named
 * by the SerializeName attribute.
 */
namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Helpers;
    using System.Xml;
    using System.Xml.Linq;

    [SerializeName("RampFlightType")]
    [ClassDisplayString("Ramp flight type")]
    public sealed class BERampFlightType : BEType
    {
        #region Fields

        /// <summary>
        /// Backing store for Subtype, read directly by the clone constructor and by SubtypeInt and
        /// SubtypeString.
        /// </summary>
        private BERampFlightSubtype _subtype;

        #endregion

        #region Constructors

        public BERampFlightType() : this(BERampFlightSubtype.NotDefined, null) { }

        public BERampFlightType(BERampFlightSubtype subtype, string name = null)
            : base(BEMainType.RampFlightType, name)
        {
            // Goes through the property, so change notification runs even while the object is
            // constructed.
            Subtype = subtype;
        }

        public BERampFlightType(BERampFlightType beRampFlightType, Base.CloneTypes cloneType)
            : base(beRampFlightType, cloneType)
        {
            // Direct field copy that bypasses the setter's notifications.
            _subtype = beRampFlightType._subtype;
        }

        #endregion

        #region Properties

        public BERampFlightSubtype Subtype
        {
            get => _subtype;
            set
            {
                // SubtypeString is re-announced only when SetProperty reports a real change, as it
                // is derived from _subtype.
                if (SetProperty(ref _subtype, value))
                    RaisePropertyChanged(nameof(SubtypeString), true);
            }
        }

        public override int SubtypeInt => (int)_subtype;

        /// <summary>
        /// Takes the field named by the value's ToString and returns its display string via
        /// GetFieldDisplayString.
        /// </summary>
        public override string SubtypeString => _subtype.GetType().GetFieldDisplayString(_subtype.ToString());
        #endregion

        #region Override Methods

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            // Only a BERampFlightType target takes the subtype, through its setter; other targets
            // still get the base properties.
            if (elType is BERampFlightType)
                (elType as BERampFlightType).Subtype = Subtype;

            base.CopyPropertiesTo(elType, stamp);
        }
        public override void Serialize(XmlWriter writer)
        {
            // With inheritance enabled, this yields the element name RampFlightType.
            var att = GetType().GetAttribute<SerializeNameAttribute>(true);

            writer.WriteStartElement(att.Name);

            // Base content is nested between the start and end tags of the RampFlightType element.
            base.Serialize(writer);

            writer.WriteEndElement();
        }

        #endregion

        #region Static Methods

        public static BERampFlightType DeserializeFromProject(XElement element)
        {
            var res = new BERampFlightType();
            res.DeserializeFrom(element);

            return res;
        }

        #endregion

        #region Pulbic Methods (override)

        public override ElementType CreateClone(CloneTypes type)
        {
            return new BERampFlightType(this, type);
        }

        #endregion
    }
}
