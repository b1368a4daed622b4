/*
 * Models a concentrated moment load as an analytic-model condition, with its own on/off flag,
 * value and unit string for each of the X, Y and Z axes. Values are stored in default moment
 * units. They are converted to each axis's user unit for the BaseParameters summary and for
 * saving, and to the project base unit system when the input file is written. Every value, flag
 * and unit setter that reports a change also raises a notification for BaseParameters, so the
 * displayed summary tracks edits. DeserializeFromProject builds the object from the subject type
 * and then fills it through DeserializeFrom, while CreateClone goes through the copy constructor.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
  [SerializeName("AmLoadMoment")]
  [ClassDisplayString("Load moment condition")]
  public sealed class AmLoadMoment : AmCondition
  {
    /// <summary>
    /// The flags decide which axes appear in the summary, the direction arrows and the input file;
    /// switching a flag off leaves its value and unit untouched.
    /// </summary>
    private bool _activateMomentX;
    private bool _activateMomentY;
    private bool _activateMomentZ;
    /// <summary>
    /// Held in default moment units; DeserializeFrom converts into them and the InpUnits properties
    /// convert out of them.
    /// </summary>
    private double _momentX;
    private double _momentY;
    private double _momentZ;
    /// <summary>
    /// Each axis has its own user unit, used for display and for the saved number.
    /// </summary>
    private string _momentXUnit;
    private string _momentYUnit;
    private string _momentZUnit;

    public AmLoadMoment(ConditionSubject subjectType) : base(subjectType, ConditionType.LoadMoment)
    {
      // Picks the graphics symbol drawn for this condition.
      SymbolType = GraphicsSymbolType.LoadMoment;
    }
    public AmLoadMoment(AmLoadMoment moment, CloneTypes cloneType) : base(moment, cloneType)
    {
      // Backing fields are set directly so that cloning raises no change notifications for the
      // values.
      _activateMomentX = moment.ActivateMomentX;
      _activateMomentY = moment.ActivateMomentY;
      _activateMomentZ = moment.ActivateMomentZ;
      _momentX = moment.MomentX;
      _momentY = moment.MomentY;
      _momentZ = moment.MomentZ;
      // Units go through their setters, so the clone can raise notifications for any unit that
      // differs from its current field.
      MomentXUnit = moment.MomentXUnit;
      MomentYUnit = moment.MomentYUnit;
      MomentZUnit = moment.MomentZUnit;
      // CoordinateUnits is copied the same way whatever the clone type, and is neither serialized
      // nor deserialized in this class.
      CoordinateUnits = moment.CoordinateUnits;
    }

    #region Properties
    
    /// <summary>
    /// Looked up on every call from the quantity name "MOMENT"; it is the source unit for the three
    /// InpUnits conversions.
    /// </summary>
    public string DefaultMomentUnit { get { return UnitsConverter.GetDefaultUnitsFor("MOMENT"); } }

    public bool ActivateMomentX
    {
      get { return _activateMomentX; }
      set
      {
        // BaseParameters is refreshed only when SetProperty reports a change, so assigning the
        // same flag again raises nothing for the summary.
        if (SetProperty(ref _activateMomentX, value, nameof(ActivateMomentX)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public bool ActivateMomentY
    {
      get { return _activateMomentY; }
      set
      {
        if (SetProperty(ref _activateMomentY, value, nameof(ActivateMomentY)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public bool ActivateMomentZ
    {
      get { return _activateMomentZ; }
      set
      {
        if (SetProperty(ref _activateMomentZ, value, nameof(ActivateMomentZ)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public double MomentX
    {
      get { return _momentX; }
      set
      {
        // The summary is rebuilt from this value, converted into MomentXUnit.
        if (SetProperty(ref _momentX, value, nameof(MomentX)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public double MomentY
    {
      get { return _momentY; }
      set
      {
        if (SetProperty(ref _momentY, value, nameof(MomentY)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public double MomentZ
    {
      get { return _momentZ; }
      set
      {
        if (SetProperty(ref _momentZ, value, nameof(MomentZ)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public string MomentXUnit
    {
      get { return _momentXUnit; }
      set
      {
        // Changing only the unit still changes the summary text, because BaseParameters converts
        // the unchanged default-unit value into the new unit.
        if (SetProperty(ref _momentXUnit, value, nameof(MomentXUnit)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public string MomentYUnit
    {
      get { return _momentYUnit; }
      set
      {
        if (SetProperty(ref _momentYUnit, value, nameof(MomentYUnit)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public string MomentZUnit
    {
      get { return _momentZUnit; }
      set
      {
        if (SetProperty(ref _momentZUnit, value, nameof(MomentZUnit)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    /// <summary>
    /// A plain auto-property: setting it raises no notification and does not affect BaseParameters,
    /// though SetLabels gives it a label.
    /// </summary>
    public string CoordinateUnits { get; set; }

    /// <summary>
    /// Moments are held in default units and converted to the project base unit system only when
    /// the input file is written.
    /// </summary>
    public double MomentXInpUnits { get { return UnitsConverter.Convert("MOMENT", DefaultMomentUnit, MomentX, PreProject.Instance.UnitsBaseSystem); } }
    public double MomentYInpUnits { get { return UnitsConverter.Convert("MOMENT", DefaultMomentUnit, MomentY, PreProject.Instance.UnitsBaseSystem); } }
    public double MomentZInpUnits{ get { return UnitsConverter.Convert("MOMENT", DefaultMomentUnit, MomentZ, PreProject.Instance.UnitsBaseSystem); } }

    public override List<CALMENO.GeometryLibrary.CcVector3d> VectorDirections
    {
      // Direction arrows are shown only for the axes whose moment is active.
      get { return SetupVectorDirections(_activateMomentX, _activateMomentY, _activateMomentZ); }
    }

    public override bool RepresentVectorDirectionWithMoreSymbols { get { return true; } }

    public override string BaseParameters
    {
      get
      {
        // Each axis is converted from default units to its own unit and formatted with the view
        // format. When no axis is active, all three parts are empty and the result is an empty
        // string.
        var xVs = UnitsConverter.ConvertToUserUnits(MomentXUnit, MomentX).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(MomentXUnit);
        var yVs = UnitsConverter.ConvertToUserUnits(MomentYUnit, MomentY).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(MomentYUnit);
        var zVs = UnitsConverter.ConvertToUserUnits(MomentZUnit, MomentZ).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(MomentZUnit);
        // Only active components are listed. Trim and TrimEnd remove the trailing ", " left when Z
        // is off, e.g. X and Y active gives "X=…, Y=…".
        return
          $"{(ActivateMomentX ? "X=" + xVs + ", " : string.Empty)}{(ActivateMomentY ? "Y=" + yVs + ", " : string.Empty)}{(ActivateMomentZ ? "Z=" + zVs : string.Empty)}"
        .Trim().TrimEnd(',');
      }
    }
    #endregion
    #region Template overrides

    protected override void SetRules()
    {
      base.SetRules();
      // Base rules are appended first, so the load-moment rules follow them.
      _rules.Append(AmConditionConstants.RulesLoadMoment);
    }

    protected override void SetLabels()
    {
      base.SetLabels();
      // Labels are keyed by property name; the activation flags and unit properties get none here.
      _propertyLabels[nameof(MomentX)] = Analysis.MomentX;
      _propertyLabels[nameof(MomentY)] = Analysis.MomentY;
      _propertyLabels[nameof(MomentZ)] = Analysis.MomentZ;
      _propertyLabels[nameof(CoordinateUnits)] = Analysis.CoordinateUnits;
    }

    protected override void SetDefault()
    {
      // Initial values come from a shared constant table rather than from field initializers.
      this.SetDefaultValues(AmConditionConstants.DefaultValuesLoadMoment);
    }
    #endregion
    #region AmCondition methods

    public override AmCondition CreateClone(CloneTypes cloneType)
    {
      // The clone type reaches only the base constructor; this class copies its own values the
      // same way for every clone type.
      return new AmLoadMoment(this, cloneType);
    }

    public override string InpString()
    {
      StringBuilder sb = new StringBuilder();
      // The header is written even when no axis is active or no geometry is assigned, in which
      // case nothing follows it.
      InpStringHeader(ConditionType, sb);
      var valuesFormat = ProjectSettings.Instance.InpValuesFormat;
      // Ordering by id keeps the output stable between runs.
      foreach (var item in AssignedGeometry.OrderBy(g => g.Id))
      {
        if (ActivateMomentX)
        {
          // Degrees of freedom 4, 5 and 6 carry the rotations about X, Y and Z. Each active
          // component writes its own line for every assigned geometry item, so inactive axes write
          // nothing.
          sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof 4 VALUE {1:" + valuesFormat + "}",
            item.SelectionName(CanAssignOnlyToSelection, true, false), MomentXInpUnits);
        }
        if (ActivateMomentY)
        {
          sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof 5 VALUE {1:" + valuesFormat + "}",
            item.SelectionName(CanAssignOnlyToSelection, true, false), MomentYInpUnits);
        }
        if (ActivateMomentZ)
        {
          sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof 6 VALUE {1:" + valuesFormat + "}",
            item.SelectionName(CanAssignOnlyToSelection, true, false), MomentZInpUnits);
        }
      }
      return sb.ToString();
    }
    #endregion
    #region Serialization and Deserialization methods 

    public override void Serialize(XmlWriter writer)
    {
      // The element name comes from the SerializeName attribute on the runtime type.
      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
      writer.WriteStartElement(attr.Name);
      // Own attributes are written after base.Serialize. This works only while the base writes no
      // child content, since XmlWriter accepts attributes only before element content.
      base.Serialize(writer);
      writer.WriteAttributeString("ActivateX", ActivateMomentX.ToString());
      // Each value is written in its own user unit, and the matching Unit attribute is needed to
      // read it back.
      writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(MomentXUnit, MomentX).ToInvariantString());
      // ToString is called on the unit, so a unit must be set, for example by the defaults, before
      // saving.
      writer.WriteAttributeString("UnitX", MomentXUnit.ToString());
      writer.WriteAttributeString("ActivateY", ActivateMomentY.ToString());
      writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(MomentYUnit, MomentY).ToInvariantString());
      writer.WriteAttributeString("UnitY", MomentYUnit.ToString());
      writer.WriteAttributeString("ActivateZ", ActivateMomentZ.ToString());
      writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(MomentZUnit, MomentZ).ToInvariantString());
      writer.WriteAttributeString("UnitZ", MomentZUnit.ToString());
      writer.WriteEndElement();
    }

    /// <summary>
    /// Returns null when the base constructor parameters cannot be read, so callers must handle a
    /// missing condition.
    /// </summary>
    public static new AmLoadMoment DeserializeFromProject(XElement element)
    {
      // The subject type needed by the constructor is read from the element by the base helper.
      if (!AmCondition.TryDeserializeConstructorParameters(element, out var subjectType))
      {
        return null;
      }
      // The constructor runs before DeserializeFrom, so attributes absent from the XML keep the
      // values the constructor left.
      var cond = new AmLoadMoment(subjectType);
      cond.DeserializeFrom(element);
      return cond;
    }

    public override void DeserializeFrom(XElement element)
    {
      // Base attributes are read first, before this class's own.
      base.DeserializeFrom(element);

      var attr = element.Attribute("ActivateX");
      // A missing or unparsable attribute leaves the value set by the constructor and base
      // deserialization unchanged.
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out bool activateMomentX)) ActivateMomentX = activateMomentX;

      // Each unit must be read before its value, because the value is converted from that unit to
      // default units; swapping the order would use the previous unit.
      attr = element.Attribute("UnitX");
      if (attr != null)
      {
        // The setter is used here, so loading raises change notifications, unlike cloning.
        MomentXUnit = attr.Value;
      }
      attr = element.Attribute("X");
      // If UnitX is missing, the conversion uses whatever MomentXUnit held before. Otherwise a
      // stored 5 in unit U becomes 5 converted from U into the default moment unit.
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out double momentX)) MomentX = UnitsConverter.ConvertToDefaultUnits(MomentXUnit, momentX);

      attr = element.Attribute("ActivateY");
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out bool activateMomentY)) ActivateMomentY = activateMomentY;

      attr = element.Attribute("UnitY");
      if (attr != null)
      {
        MomentYUnit = attr.Value;
      }
      attr = element.Attribute("Y");
      // The Y axis repeats the X pattern with its own attributes, so each axis loads independently
      // of the others.
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out double momentY)) MomentY = UnitsConverter.ConvertToDefaultUnits(MomentYUnit, momentY);

      attr = element.Attribute("ActivateZ");
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out bool activateMomentZ)) ActivateMomentZ = activateMomentZ;

      attr = element.Attribute("UnitZ");
      if (attr != null)
      {
        MomentZUnit = attr.Value;
      }
      attr = element.Attribute("Z");
      // Z is read last; a failed parse on any axis affects only that axis.
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out double momentZ)) MomentZ = UnitsConverter.ConvertToDefaultUnits(MomentZUnit, momentZ);
    }
    #endregion
  }
}
