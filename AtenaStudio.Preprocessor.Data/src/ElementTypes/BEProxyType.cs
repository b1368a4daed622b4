/*
 * Defines the proxy kind of building-element type: a sealed BEType fixed to BEMainType.ProxyType
 * that adds one BEProxySubtype value. DeserializeFromProject builds a blank instance and has the
 * inherited DeserializeFrom fill it from XML. CreateClone duplicates an instance through the copy
 * constructor. Serialize writes it under the element name UnspecifiedType, not ProxyType, with the
 * base class producing the content.
 */
namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Helpers;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// This name, not the class name, is the XML element name that Serialize writes.
    /// </summary>
    [SerializeName("UnspecifiedType")]
    [ClassDisplayString("Unspecified type")]
    public sealed class BEProxyType : BEType
    {
        #region Fields

        /// <summary>
        /// Backing store for Subtype, read directly by the clone constructor and both derived
        /// properties.
        /// </summary>
        private BEProxySubtype _subtype;

        #endregion

        #region Constructors

        public BEProxyType() : this(BEProxySubtype.NotDefined, null) { }

        public BEProxyType(BEProxySubtype subtype, string name = null)
            : base(BEMainType.ProxyType, name)
        {
            // Set through the property, so change notification also runs during construction.
            Subtype = subtype;
        }

        public BEProxyType(BEProxyType beProxyType, Base.CloneTypes cloneType)
            : base(beProxyType, cloneType)
        {
            // Field-level copy; no notification is raised on the clone.
            _subtype = beProxyType._subtype;
        }

        #endregion

        #region Properties

        public BEProxySubtype Subtype
        {
            get => _subtype;
            set
            {
                // The SubtypeString notification fires only when SetProperty reports a real
                // change, since the string is derived from _subtype.
                if (SetProperty(ref _subtype, value))
                    RaisePropertyChanged(nameof(SubtypeString), true);
            }
        }

        public override int SubtypeInt => (int)_subtype;

        /// <summary>
        /// Turns the value into a field name with ToString and returns that field's display string.
        /// </summary>
        public override string SubtypeString => _subtype.GetType().GetFieldDisplayString(_subtype.ToString());
        #endregion

        #region Override Methods

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            // The subtype is copied only to another BEProxyType; the base copy runs for every
            // target.
            if (elType is BEProxyType)
                (elType as BEProxyType).Subtype = Subtype;

            base.CopyPropertiesTo(elType, stamp);
        }
        public override void Serialize(XmlWriter writer)
        {
            // Lookup with inheritance enabled on the runtime type; for this class it gives
            // UnspecifiedType.
            var att = GetType().GetAttribute<SerializeNameAttribute>(true);

            writer.WriteStartElement(att.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        #endregion

        #region Static Methods

        public static BEProxyType DeserializeFromProject(XElement element)
        {
            var res = new BEProxyType();
            res.DeserializeFrom(element);

            return res;
        }

        #endregion

        #region Pulbic Methods (override)

        public override ElementType CreateClone(CloneTypes type)
        {
            return new BEProxyType(this, type);
        }

        #endregion
    }
}
