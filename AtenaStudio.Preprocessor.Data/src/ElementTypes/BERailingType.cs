/*
 * Defines the railing kind of building-element type: a sealed BEType fixed to
 * BEMainType.RailingType that adds one BERailingSubtype value. DeserializeFromProject builds a
 * blank instance and has the inherited DeserializeFrom fill it from XML. CreateClone duplicates an
 * instance through the copy constructor. Serialize wraps the base content in an element named by
 * the SerializeName attribute.
 */
namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Helpers;
    using System.Xml;
    using System.Xml.Linq;

    [SerializeName("RailingType")]
    [ClassDisplayString("Railing type")]
    public sealed class BERailingType : BEType
    {
        #region Fields

        /// <summary>
        /// Backing store for Subtype; the clone constructor and both derived properties read it
        /// directly.
        /// </summary>
        private BERailingSubtype _subtype;

        #endregion

        #region Constructors

        public BERailingType() : this(BERailingSubtype.NotDefined, null) { }

        public BERailingType(BERailingSubtype subtype, string name = null)
            : base(BEMainType.RailingType, name)
        {
            // Assigned through the setter, so SetProperty's change path runs during construction
            // too.
            Subtype = subtype;
        }

        public BERailingType(BERailingType beRailingType, Base.CloneTypes cloneType)
            : base(beRailingType, cloneType)
        {
            // Copies the field directly, raising no change notification on the clone.
            _subtype = beRailingType._subtype;
        }

        #endregion

        #region Properties

        public BERailingSubtype Subtype
        {
            get => _subtype;
            set
            {
                // Because SubtypeString is computed from _subtype, it is announced only when
                // SetProperty reports a changed value.
                if (SetProperty(ref _subtype, value))
                    RaisePropertyChanged(nameof(SubtypeString), true);
            }
        }

        public override int SubtypeInt => (int)_subtype;

        /// <summary>
        /// Looks up the enum field named by the value's ToString and returns its display string.
        /// </summary>
        public override string SubtypeString => _subtype.GetType().GetFieldDisplayString(_subtype.ToString());
        #endregion

        #region Override Methods

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            // A target of another class skips the subtype, but the base properties are still
            // copied below.
            if (elType is BERailingType)
                (elType as BERailingType).Subtype = Subtype;

            base.CopyPropertiesTo(elType, stamp);
        }
        public override void Serialize(XmlWriter writer)
        {
            // Runtime-type lookup with inheritance enabled; for this class the element name is
            // RailingType.
            var att = GetType().GetAttribute<SerializeNameAttribute>(true);

            writer.WriteStartElement(att.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        #endregion

        #region Static Methods

        public static BERailingType DeserializeFromProject(XElement element)
        {
            var res = new BERailingType();
            res.DeserializeFrom(element);

            return res;
        }

        #endregion

        #region Pulbic Methods (override)

        public override ElementType CreateClone(CloneTypes type)
        {
            // The copy constructor passes the clone type to the base and copies the subtype field.
            return new BERailingType(this, type);
        }

        #endregion
    }
}
