/*
 * Holds one insulating layer of a moisture/temperature boundary condition: material name, thermal
 * conductivity, thickness and an enabled flag, with validation and XML save/load. Setting a
 * different Material re-reads Conductivity from the boundary's material library, while loading
 * from XML writes fields directly and keeps the stored conductivity. The full constructor sets up
 * rules and labels; the other two do not.
 */
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
  [SerializeName("InsulatingLayer")]
  public sealed class InsulatingLayer : ValidatedObject, ISerializableObject
  {
    #region Private members

    private string _material;
    private double _conductivity;
    private double _thickness;
    private bool _enabled;

    #endregion Private members

    /// <summary>
    /// Only the parent is recorded; Id stays 0 and the other fields keep their defaults.
    /// </summary>
    public InsulatingLayer(AmMoistureTemperatureBoundary parentCondition) { Condition = parentCondition; }

    public InsulatingLayer(AmMoistureTemperatureBoundary parentCondition, int id, string material, double conductivity,
      double thickness, bool enabled) {
      Condition     = parentCondition;
      Id            = id;
      _material     = material;
      _conductivity = conductivity;
      _thickness    = thickness;
      _enabled      = enabled;
      SetRules();
      SetLabels();
    }

    public InsulatingLayer(InsulatingLayer layer) {
      // Condition is not taken from the source and has a private setter, so the copy's Condition
      // stays null.
      Id            = layer.Id;
      _material     = layer.Material;
      _conductivity = layer.Conductivity;
      _thickness    = layer.Thickness;
      _enabled      = layer.Enabled;
    }

    #region Public properties

    public AmMoistureTemperatureBoundary Condition { get; private set; }

    public int Id { get; private set; }

    /// <summary>
    /// Runs the full validation on every read instead of caching a result.
    /// </summary>
    public bool IsValid => ValidateAll();

    public string Material {
      get => _material;
      set {
        // SetProperty reports whether the value changed, so assigning the same material again
        // skips the library lookup.
        if (SetProperty(ref _material, value, nameof(Material)))
          UpdateConductivity();
      }
    }

    public double Conductivity {
      get => _conductivity;
      set => SetProperty(ref _conductivity, value, nameof(Conductivity));
    }

    public double Thickness {
      get => _thickness;
      set => SetProperty(ref _thickness, value, nameof(Thickness));
    }

    public bool Enabled {
      get => _enabled;
      set => SetProperty(ref _enabled, value, nameof(Enabled));
    }

    #endregion Public properties

    /// <summary>
    /// Goes through the Conductivity setter, so the lookup raises a change notification when the
    /// value differs.
    /// </summary>
    public void UpdateConductivity() { Conductivity = AmMoistureTemperatureBoundary.MaterialLibrary[_material]; }

    #region Class implementation

    protected override void SetRules() { base.SetRules(); }

    protected override void SetLabels() { base.SetLabels(); }

    public override bool ValidateAll() {
      // ValidatedObject points at this layer only for the duration of the base validation and is
      // cleared afterwards.
      ActiveState.ValidatedObject = this;
      var ret                      = base.ValidateAll();
      ActiveState.ValidatedObject = null;
      return ret;
    }

    #endregion Class implementation

    #region ISerializableObject implementation

    public void Serialize(XmlWriter writer) {
      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
      writer.WriteStartElement(attr.Name);
      writer.WriteAttributeString("Id",                  Id.ToString());
      writer.WriteAttributeString("Material",            Material);
      // Numbers are written with invariant formatting so the file reads back the same under any
      // culture; Enabled is written as True or False.
      writer.WriteAttributeString("ThermalConductivity", Conductivity.ToInvariantString());
      writer.WriteAttributeString("Thickness",           Thickness.ToInvariantString());
      writer.WriteAttributeString("Enabled",             Enabled.ToString());
      writer.WriteEndElement();
    }

    public void DeserializeFrom(XElement element) {
      // Every attribute is optional: a missing or unparseable one leaves the current value. Fields
      // are set directly, so no notifications fire and Material does not trigger a conductivity
      // lookup.
      var xattr = element.Attribute("Id");
      if (xattr != null && ParserHelper.TryParse(xattr.Value, out int intValue))
        Id = intValue;
      xattr = element.Attribute("Material");
      if (xattr != null && ParserHelper.TryParse(xattr.Value, out string strValue))
        _material = strValue;
      xattr = element.Attribute("ThermalConductivity");
      if (xattr != null && ParserHelper.TryParse(xattr.Value, out double doubleValue))
        _conductivity = doubleValue;
      xattr = element.Attribute("Thickness");
      // doubleValue is reused from the conductivity parse and is applied only when this parse
      // succeeds.
      if (xattr != null && ParserHelper.TryParse(xattr.Value, out doubleValue))
        _thickness = doubleValue;
      xattr = element.Attribute("Enabled");
      if (xattr != null && ParserHelper.TryParse(xattr.Value, out bool boolValue))
        _enabled = boolValue;
    }

    #endregion ISerializableObject implementation

  }
}
