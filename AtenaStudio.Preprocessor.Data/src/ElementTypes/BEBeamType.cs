/*
 * Describes a beam element type, adding a subtype enum to the shared element-type data and
 * carrying it through copy, clone and XML save/load. Changing Subtype also announces
 * SubtypeString, since the display text is derived from the enum. Serialization wraps the base
 * output in an element named by the class's SerializeName attribute.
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
  [SerializeName("BeamType")]
  [ClassDisplayString("Beam type")]
  public sealed class BEBeamType : BEType
  {
    #region Private members

    private BEBeamSubtype _subtype;

    #endregion Private members

    public BEBeamType() : this(BEBeamSubtype.NotDefined) { }

    public BEBeamType(BEBeamSubtype subtype, string name = null) : base(BEMainType.BeamType, name) {
      // Assigns the field directly, so construction raises no change notifications.
      _subtype = subtype;
    }

    public BEBeamType(BEBeamType beBeamType, CloneTypes cloneType) : base(beBeamType, cloneType) {
      // The subtype is copied whatever clone type is requested; the rest is left to the base copy
      // constructor.
      _subtype = beBeamType._subtype;
    }

    #region Public properties

    public BEBeamSubtype Subtype {
      get => _subtype;
      set {
        if (SetProperty(ref _subtype, value, nameof(Subtype)))
          RaisePropertyChanged(nameof(SubtypeString), true);
      }
    }

    public override int SubtypeInt => (int)_subtype;

    /// <summary>
    /// Built from the enum type and the member name, so renaming a member changes the lookup key.
    /// </summary>
    public override string SubtypeString => AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString());

    #endregion Public properties

    #region Class Implementation

    public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
      // A target of another element type keeps its own subtype, but the base copy still runs.
      if (elType is BEBeamType)
        (elType as BEBeamType).Subtype = Subtype;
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

    public static BEBeamType DeserializeFromProject(XElement element) {
      // Starts as NotDefined; DeserializeFrom then fills it from the element.
      var type = new BEBeamType();
      type.DeserializeFrom(element);
      return type;
    }

    #endregion ISerializableObject implementation

    #region IClonable implementation

    public override ElementType CreateClone(CloneTypes type) { return new BEBeamType(this, type); }

    #endregion IClonable implementation
  }
}
