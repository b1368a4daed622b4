/*
 * Describes a chimney element type: the shared element-type data plus a chimney subtype, carried
 * through copy, clone and XML save/load. Setting Subtype notifies both it and the derived
 * SubtypeString. Serialize nests the base output inside an element whose name comes from the
 * SerializeName attribute.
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
  [SerializeName("ChimneyType")]
  [ClassDisplayString("Chimney type")]
  public sealed class BEChimneyType : BEType
  {
    #region Private members

    private BEChimneySubtype _subtype;

    #endregion Private members

    #region Public properties

    public BEChimneyType() : this(BEChimneySubtype.NotDefined) { }

    public BEChimneyType(BEChimneySubtype subtype, string name = null) : base(BEMainType.ChimneyType, name) {
      // Goes through the property setter, so a value differing from the field's default raises
      // change notifications during construction.
      Subtype = subtype;
    }

    public BEChimneyType(BEChimneyType beChimneyType, CloneTypes cloneType) : base(beChimneyType, cloneType) {
      // The copy constructor writes the field directly, bypassing notifications, for every clone
      // type.
      _subtype = beChimneyType._subtype;
    }

    public BEChimneySubtype Subtype {
      get => _subtype;
      set {
        if (SetProperty(ref _subtype, value, nameof(Subtype)))
          RaisePropertyChanged(nameof(SubtypeString), true);
      }
    }

    public override int SubtypeInt => (int)_subtype;

    /// <summary>
    /// Display text comes from the attribute on the enum member named by the current subtype.
    /// </summary>
    public override string SubtypeString => AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString());

    #endregion Public properties

    #region Class Implementation

    public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
      // Only a chimney target receives the subtype; the base properties are copied for any target.
      if (elType is BEChimneyType)
        (elType as BEChimneyType).Subtype = Subtype;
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

    public static BEChimneyType DeserializeFromProject(XElement element) {
      // Created as NotDefined, then filled from the element by DeserializeFrom.
      var type = new BEChimneyType();
      type.DeserializeFrom(element);
      return type;
    }

    #endregion ISerializableObject implementation

    #region IClonable implementation

    public override ElementType CreateClone(CloneTypes type) { return new BEChimneyType(this, type); }

    #endregion IClonable implementation
  }
}
