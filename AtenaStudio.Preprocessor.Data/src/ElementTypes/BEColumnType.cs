/*
 * Describes a column element type, pairing the shared element-type data with a column subtype that
 * survives copying, cloning and XML round trips. Any real change to Subtype is followed by a
 * notification for SubtypeString, whose text is looked up from the enum. Serialize writes the base
 * content inside an element named by the class's SerializeName attribute.
 */
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
  [SerializeName("ColumnType")]
  [ClassDisplayString("Column type")]
  public sealed class BEColumnType : BEType
  {
    #region Private members

    private BEColumnSubtype _subtype;

    #endregion Private members

    public BEColumnType() : this(BEColumnSubtype.NotDefined) { }

    public BEColumnType(BEColumnSubtype subtype, string name = null) : base(BEMainType.ColumnType, name) {
      // Uses the setter rather than the field, so construction with a non-default subtype fires
      // change notifications.
      Subtype = subtype;
    }

    public BEColumnType(BEColumnType beColumnType, CloneTypes cloneType) : base(beColumnType, cloneType) {
      // The subtype is taken from the source as is, regardless of the clone type.
      _subtype = beColumnType._subtype;
    }

    #region Public properties

    public BEColumnSubtype Subtype {
      get => _subtype;
      set {
        if (SetProperty(ref _subtype, value, nameof(Subtype)))
          RaisePropertyChanged(nameof(SubtypeString), true);
      }
    }

    public override int SubtypeInt => (int)_subtype;

    /// <summary>
    /// Resolved from the enum type and the member's name through its display attribute.
    /// </summary>
    public override string SubtypeString => AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString());

    #endregion Public properties

    #region Class Implementation

    public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
      // Targets of any other type are left with their subtype; base properties are copied either
      // way.
      if (elType is BEColumnType)
        (elType as BEColumnType).Subtype = Subtype;
      base.CopyPropertiesTo(elType, stamp);
    }


    #endregion Class Implementation

    #region ISerializableObject implementation

    public override void Serialize(XmlWriter writer) {
      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
      writer.WriteStartElement(attr.Name);
      base.Serialize(writer);
      writer.WriteEndElement();
    }

    public static BEColumnType DeserializeFromProject(XElement element) {
      // Begins with NotDefined before DeserializeFrom reads the element.
      var type = new BEColumnType();
      type.DeserializeFrom(element);
      return type;
    }

    #endregion ISerializableObject implementation

    #region IClonable implementation

    public override ElementType CreateClone(CloneTypes type) { return new BEColumnType(this, type); }

    #endregion IClonable implementation
  }
}
