/*
 * Defines the slab kind of building-element type: a sealed BEType fixed to BEMainType.SlabType
 * that adds one BESlabSubtype value. DeserializeFromProject builds a blank instance and has the
 * inherited DeserializeFrom fill it from XML. CreateClone duplicates an instance through the copy
 * constructor. Serialize wraps the base content in an element named by the SerializeName
 * attribute.
 */
namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Helpers;
    using System.Xml;
    using System.Xml.Linq;

    [SerializeName("SlabType")]
    [ClassDisplayString("Slab type")]
    public sealed class BESlabType : BEType
    {
        #region Fields

        /// <summary>
        /// Backing store for Subtype; the clone constructor and both derived properties read it
        /// directly.
        /// </summary>
        private BESlabSubtype _subtype;

        #endregion

        #region Constructors

        public BESlabType() : this(BESlabSubtype.NotDefined, null) { }

        public BESlabType(BESlabSubtype subtype, string name = null)
            : base(BEMainType.SlabType, name)
        {
            // Set through the property, so SetProperty's change path also runs during
            // construction.
            Subtype = subtype;
        }

        public BESlabType(BESlabType beSlabType, Base.CloneTypes cloneType)
            : base(beSlabType, cloneType)
        {
            // Field-level copy; the clone raises no notification for it.
            _subtype = beSlabType._subtype;
        }

        #endregion

        #region Properties

        public BESlabSubtype Subtype
        {
            get => _subtype;
            set
            {
                // SubtypeString depends on _subtype, so it is announced only when SetProperty
                // reports a changed value.
                if (SetProperty(ref _subtype, value))
                    RaisePropertyChanged(nameof(SubtypeString), true);
            }
        }

        /// <summary>
        /// Casts the enum to its underlying int.
        /// </summary>
        public override int SubtypeInt => (int)_subtype;

        public override string SubtypeString => _subtype.GetType().GetFieldDisplayString(_subtype.ToString());
        #endregion

        #region Override Methods

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            // The subtype is copied only between BESlabType instances; the base copy runs for any
            // target.
            if (elType is BESlabType)
                (elType as BESlabType).Subtype = Subtype;

            base.CopyPropertiesTo(elType, stamp);
        }
        public override void Serialize(XmlWriter writer)
        {
            // Runtime-type lookup with inheritance enabled, giving the element name SlabType.
            var att = GetType().GetAttribute<SerializeNameAttribute>(true);

            writer.WriteStartElement(att.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        #endregion

        #region Static Methods

        public static BESlabType DeserializeFromProject(XElement element)
        {
            // Begins at NotDefined with no name before the inherited DeserializeFrom reads the
            // element.
            var res = new BESlabType();
            res.DeserializeFrom(element);

            return res;
        }

        #endregion

        #region Pulbic Methods (override)

        public override ElementType CreateClone(CloneTypes type)
        {
            return new BESlabType(this, type);
        }

        #endregion
    }
}
