/*
 * Models an acceleration boundary condition with three independent axes, each having an on/off
 * flag, a scalar value with its unit, and an optional AmFunction tied to it by an activate flag. A
 * new condition gets three default sin(x) functions from its constructor. Project loading runs
 * DeserializeFromProject, then DeserializeFrom, which stores function Ids in the link-id fields,
 * and Link later resolves those Ids against DataCenter functions or rebuilds defaults. InpString
 * writes solver input lines only for activated axes, and Serialize/DeserializeFrom move values
 * through XML in each axis's stored unit. UpdateLinkIds refreshes the link ids from the current
 * functions before a later Link.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ConditionSubject = AtenaStudio.Preprocessor.Settings.ConditionSubject;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
  /// <summary>
  /// Acceleration boundary condition.
  /// </summary>
  [SerializeName("AmAcceleration")]
  [ClassDisplayString("Acceleration condition")]
  public sealed class AmAcceleration : AmCondition
  {
    /// <summary>
    /// Function Ids waiting to be resolved by Link; DeserializeFrom, the WithLinkIds copy and
    /// UpdateLinkIds write them, and 0 stands for "no function".
    /// </summary>
    private int _function1LinkId;
    private int _function2LinkId;
    private int _function3LinkId;

    /// <summary>
    /// These flags decide which axes produce lines in InpString and which components
    /// SetupVectorDirections receives.
    /// </summary>
    private bool _activateAccelerationX;
    private bool _activateAccelerationY;
    private bool _activateAccelerationZ;

    /// <summary>
    /// Held in default units: DeserializeFrom converts from the stored unit with
    /// ConvertToDefaultUnits, and Serialize converts back with ConvertToUserUnits.
    /// </summary>
    private double _accelerationX;
    private double _accelerationY;
    private double _accelerationZ;

    /// <summary>
    /// When set, InpString adds a FUNCTION clause with the matching function's Id to that axis's
    /// line.
    /// </summary>
    private bool _activateFunction1;
    private bool _activateFunction2;
    private bool _activateFunction3;

    /// <summary>
    /// Function1, Function2 and Function3 belong to the X, Y and Z axes, as the labels, generated
    /// names and dof numbers in InpString show.
    /// </summary>
    private AmFunction _function1;
    private AmFunction _function2;
    private AmFunction _function3;

    /// <summary>
    /// Each SetupFunction call reads ActiveState and DataCenter.Instance, so both must be usable
    /// before a condition is constructed; DeserializeFromProject also uses this constructor, and
    /// Link later replaces these functions when the stored Ids resolve.
    /// </summary>
    public AmAcceleration(ConditionSubject subjectType) : base(subjectType, ConditionType.Acceleration)
    {
      SymbolType = Data.GraphicsSymbols.GraphicsSymbolType.Acceleration;
      SetupFunction1();
      SetupFunction2();
      SetupFunction3();
    }

    /// <summary>
    /// Copies flags, values and unit strings directly; how the three functions are carried over
    /// depends on cloneType, and any cloneType outside the three handled cases leaves both the
    /// functions and the link ids unset.
    /// </summary>
    public AmAcceleration(
        AmAcceleration acceleration,
        CloneTypes cloneType) : base(acceleration, cloneType)
    {
      _activateAccelerationX = acceleration.ActivateAccelerationX;
      _activateAccelerationY = acceleration.ActivateAccelerationY;
      _activateAccelerationZ = acceleration.ActivateAccelerationZ;

      _accelerationX = acceleration.AccelerationX;
      _accelerationY = acceleration.AccelerationY;
      _accelerationZ = acceleration.AccelerationZ;

      AccelerationXUnit = acceleration.AccelerationXUnit;
      AccelerationYUnit = acceleration.AccelerationYUnit;
      AccelerationZUnit = acceleration.AccelerationZUnit;

      _activateFunction1 = acceleration.ActivateFunction1;
      _activateFunction2 = acceleration.ActivateFunction2;
      _activateFunction3 = acceleration.ActivateFunction3;

      switch (cloneType)
      {
        // WithLinks and WithoutLinks share the same AmFunction instances with the source, so editing a
        // function through the clone also changes it for the original.
        case CloneTypes.WithLinks:
        case CloneTypes.WithoutLinks:
          Function1 = acceleration.Function1;
          Function2 = acceleration.Function2;
          Function3 = acceleration.Function3;
          break;

        // Only the Ids are copied, 0 for a missing function; Function1..3 stay null until Link
        // runs, so AllFunctions yields nulls in the meantime.
        case CloneTypes.WithLinkIds:
          _function1LinkId = acceleration.Function1 != null ? acceleration.Function1.Id : 0;
          _function2LinkId = acceleration.Function2 != null ? acceleration.Function2.Id : 0;
          _function3LinkId = acceleration.Function3 != null ? acceleration.Function3.Id : 0;
          break;
      }
    }

    /// <summary>
    /// Always yields exactly three items in X, Y, Z order, and any of them may be null, for example
    /// after a WithLinkIds copy before Link.
    /// </summary>
    public override IEnumerable<AmFunction> AllFunctions
    {
      get
      {
        yield return Function1;
        yield return Function2;
        yield return Function3;
      }
    }

    public string DefaultAccelerationUnit
    {
      get { return UnitsConverter.GetDefaultUnitsFor("ACCELERATION"); }
    }

    public bool ActivateAccelerationX
    {
      get { return _activateAccelerationX; }
      set { SetProperty(ref _activateAccelerationX, value); }
    }

    public bool ActivateAccelerationY
    {
      get { return _activateAccelerationY; }
      set { SetProperty(ref _activateAccelerationY, value); }
    }

    public bool ActivateAccelerationZ
    {
      get { return _activateAccelerationZ; }
      set { SetProperty(ref _activateAccelerationZ, value); }
    }

    public double AccelerationX
    {
      get { return _accelerationX; }
      set { SetProperty(ref _accelerationX, value); }
    }

    /// <summary>
    /// Plain auto-properties with no default set here; Serialize calls ToString on each unit, so it
    /// must hold a value before saving.
    /// </summary>
    public string AccelerationXUnit { get; set; }

    public double AccelerationY
    {
      get { return _accelerationY; }
      set { SetProperty(ref _accelerationY, value); }
    }

    public string AccelerationYUnit { get; set; }

    public double AccelerationZ
    {
      get { return _accelerationZ; }
      set { SetProperty(ref _accelerationZ, value); }
    }

    public string AccelerationZUnit { get; set; }

    public bool ActivateFunction1
    {
      get { return _activateFunction1; }
      set { SetProperty(ref _activateFunction1, value); }
    }

    public bool ActivateFunction2
    {
      get { return _activateFunction2; }
      set { SetProperty(ref _activateFunction2, value); }
    }

    public bool ActivateFunction3
    {
      get { return _activateFunction3; }
      set { SetProperty(ref _activateFunction3, value); }
    }

    public AmFunction Function1
    {
      get { return _function1; }
      set { SetProperty(ref _function1, value); }
    }

    public AmFunction Function2
    {
      get { return _function2; }
      set { SetProperty(ref _function2, value); }
    }

    public AmFunction Function3
    {
      get { return _function3; }
      set { SetProperty(ref _function3, value); }
    }

    /// <summary>
    /// Recomputed on every read from the current flags and values through the base
    /// SetupVectorDirections helper.
    /// </summary>
    public override List<CcVector3d> VectorDirections
        => SetupVectorDirections(ActivateAccelerationX, ActivateAccelerationY, ActivateAccelerationZ, AccelerationX, AccelerationY, AccelerationZ);

    /// <summary>
    /// Base rules are appended first so the acceleration-specific rules follow them in the same
    /// builder.
    /// </summary>
    protected override void SetRules()
    {
      base.SetRules();

      // Rules specific to this type of boundary condition
      _rules.Append(AmConditionConstants.RulesAcceleration);
    }

    /// <summary>
    /// The value names and the Activate names map to the same text, so any message about either one
    /// shows the same axis label.
    /// </summary>
    protected override void SetLabels()
    {
      base.SetLabels();

      // Specific labels for acceleration condition
      _propertyLabels["AccelerationX"] = Analysis.AccelerationX;
      _propertyLabels["AccelerationY"] = Analysis.AccelerationY;
      _propertyLabels["AccelerationZ"] = Analysis.AccelerationZ;

      _propertyLabels[nameof(ActivateAccelerationX)] = Analysis.AccelerationX;
      _propertyLabels[nameof(ActivateAccelerationY)] = Analysis.AccelerationY;
      _propertyLabels[nameof(ActivateAccelerationZ)] = Analysis.AccelerationZ;

      _propertyLabels[nameof(Function1)] = Analysis.FunctionForAccelerationX;
      _propertyLabels[nameof(Function2)] = Analysis.FunctionForAccelerationY;
      _propertyLabels[nameof(Function3)] = Analysis.FunctionForAccelerationZ;
    }

    /// <summary>
    /// The name starts from the active boundary condition's Id if there is one, otherwise from the
    /// next free condition Id; with no active condition and NextId 7 the base name is
    /// "7_Function_for_Acceleration_X", passed to GetSuitableName along with every existing
    /// function name. The default is an equation function, sin(x) sampled 20 times from 0 to 2*PI,
    /// not multiplied by a constant.
    /// </summary>
    private void SetupFunction1()
    {
      int conditionId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
      var name = NamesHelper.GetSuitableName($"{conditionId}_Function_for_Acceleration_X", from c in DataCenter.Instance.AmFunctions select c.Name);
      Function1 = new AmFunction(name);
      Function1.IsDefinedByListOfCoords = false;
      Function1.IsMultipliedByConstant = false;
      Function1.CanChangeFunctionType = true;
      Function1.Equation = @"sin(x)";
      Function1.EquationSamplesCount = 20;
      Function1.EquationFrom = "0";
      Function1.EquationTo = "2*PI";
    }

    /// <summary>
    /// Same steps as SetupFunction1, with the base name ending in "_Acceleration_Y".
    /// </summary>
    private void SetupFunction2()
    {
      int conditionId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
      var name = NamesHelper.GetSuitableName($"{conditionId}_Function_for_Acceleration_Y", from c in DataCenter.Instance.AmFunctions select c.Name);
      Function2 = new AmFunction(name);
      Function2.IsDefinedByListOfCoords = false;
      Function2.IsMultipliedByConstant = false;
      Function2.CanChangeFunctionType = true;
      Function2.Equation = @"sin(x)";
      Function2.EquationSamplesCount = 20;
      Function2.EquationFrom = "0";
      Function2.EquationTo = "2*PI";
    }

    /// <summary>
    /// Same steps as SetupFunction1, with the base name ending in "_Acceleration_Z".
    /// </summary>
    private void SetupFunction3()
    {
      int conditionId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
      var name = NamesHelper.GetSuitableName($"{conditionId}_Function_for_Acceleration_Z", from c in DataCenter.Instance.AmFunctions select c.Name);
      Function3 = new AmFunction(name);
      Function3.IsDefinedByListOfCoords = false;
      Function3.IsMultipliedByConstant = false;
      Function3.CanChangeFunctionType = true;
      Function3.Equation = @"sin(x)";
      Function3.EquationSamplesCount = 20;
      Function3.EquationFrom = "0";
      Function3.EquationTo = "2*PI";
    }

    /// <summary>
    /// Default values come from the acceleration set in AmConditionConstants.
    /// </summary>
    protected override void SetDefault()
    {
      this.SetDefaultValues(AmConditionConstants.DefaultValuesAcceleration);
    }

    /// <summary>
    /// Delegates to the copy constructor, so its cloneType rules for sharing functions or copying
    /// Ids apply here too.
    /// </summary>
    public override AmCondition CreateClone(CloneTypes cloneType)
    {
      return new AmAcceleration(this, cloneType);
    }

    /// <summary>
    /// After the header, each assigned geometry gives between zero and three lines, one per
    /// activated axis, with dof 1, 2 and 3 for X, Y and Z. Example: X and Z active, a function only
    /// on X, two geometries gives four lines; each X line reads "SUPPORT TYPE ACCELERATION
    /// &lt;type&gt; FUNCTION &lt;id&gt; SIMPLE SELECTION "&lt;name&gt;" dof 1 VALUE &lt;v&gt;".
    /// </summary>
    public override string InpString()
    {
      StringBuilder builder = new StringBuilder();
      InpStringHeader(ConditionType, builder);

      // The project's numeric format is spliced into the composite format string, so every VALUE
      // uses the same precision.
      string valFormat = ProjectSettings.Instance.InpValuesFormat;

      // Sorting by Id keeps the line order the same between exports, whatever order the assigned
      // geometry is stored in.
      foreach (var geometry in AssignedGeometry.OrderBy(g => g.Id))
      {
        // Only activated axes produce a line; the Activate flags decide which accelerations go
        // into the solver input.
        if(ActivateAccelerationX)
        {
          // The prefix and the optional function clause go out without a line break, so the SIMPLE
          // SELECTION part below completes the same line.
          builder.FormatInvariantAppend("   SUPPORT TYPE ACCELERATION ");
          if (ActivateFunction1)
            builder.FormatInvariantAppend("{0} FUNCTION {1} ", Function1.FunctionType.GetInpName(), Function1.Id);

          // The value is converted from the default units to the solver's units before it is
          // formatted.
          builder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}\" dof 1 VALUE {1:" + valFormat + "}",
            geometry.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", AccelerationX));
        }

        if(ActivateAccelerationY)
        {
          builder.FormatInvariantAppend("   SUPPORT TYPE ACCELERATION ");
          if (ActivateFunction2)
            builder.FormatInvariantAppend("{0} FUNCTION {1} ", Function2.FunctionType.GetInpName(), Function2.Id);

          builder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}\" dof 2 VALUE {1:" + valFormat + "}",
            geometry.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", AccelerationY));
        }

        if(ActivateAccelerationZ)
        {
          builder.FormatInvariantAppend("   SUPPORT TYPE ACCELERATION ");
          if (ActivateFunction3)
            builder.FormatInvariantAppend("{0} FUNCTION {1} ", Function3.FunctionType.GetInpName(), Function3.Id);

          builder.FormatInvariantAppendLine("SIMPLE SELECTION \"{0}\" dof 3 VALUE {1:" + valFormat + "}",
            geometry.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", AccelerationZ));
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// The element name comes from the SerializeName attribute on the runtime type. Base attributes
    /// are written first, then each axis writes its flag, value, unit and function flag;
    /// FunctionX/Y/Z appears only when a function exists, and a missing attribute leaves the link
    /// id unchanged on load.
    /// </summary>
    public override void Serialize(XmlWriter writer)
    {
      SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
      writer.WriteStartElement(serializeNameAttribute.Name);

      base.Serialize(writer);

      writer.WriteAttributeString("ActivateX", ActivateAccelerationX.ToString());
      // The value is converted into the axis's own unit so the file holds the number the user
      // sees, and it is written in invariant culture.
      writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(AccelerationXUnit, AccelerationX).ToInvariantString());
      writer.WriteAttributeString("UnitX", AccelerationXUnit.ToString());
      writer.WriteAttributeString("ActivateFunctionX", ActivateFunction1.ToString());
      if (Function1 != null)
        writer.WriteAttributeString("FunctionX", Function1.Id.ToString());

      writer.WriteAttributeString("ActivateY", ActivateAccelerationY.ToString());
      writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(AccelerationYUnit, AccelerationY).ToInvariantString());
      writer.WriteAttributeString("UnitY", AccelerationYUnit.ToString());
      writer.WriteAttributeString("ActivateFunctionY", ActivateFunction2.ToString());
      if (Function2 != null)
        writer.WriteAttributeString("FunctionY", Function2.Id.ToString());

      writer.WriteAttributeString("ActivateZ", ActivateAccelerationZ.ToString());
      writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(AccelerationZUnit, AccelerationZ).ToInvariantString());
      writer.WriteAttributeString("UnitZ", AccelerationZUnit.ToString());
      writer.WriteAttributeString("ActivateFunctionZ", ActivateFunction3.ToString());
      if (Function3 != null)
        writer.WriteAttributeString("FunctionZ", Function3.Id.ToString());

      writer.WriteEndElement();
    }

    /// <summary>
    /// Returns null when the base constructor parameters cannot be read. Otherwise the new object
    /// already has default functions, and the caller still has to run Link to attach the saved
    /// functions by Id.
    /// </summary>
    public static AmAcceleration DeserializeFromProject(XElement element)
    {
      if (!TryDeserializeConstructorParameters(element, out ConditionSubject conditionSubject))
        return null;

      AmAcceleration boundaryCondition = new AmAcceleration(conditionSubject);
      boundaryCondition.DeserializeFrom(element);

      return boundaryCondition;
    }

    /// <summary>
    /// Every attribute is optional, and a missing or unparsable attribute keeps the current value.
    /// Per axis, the unit is read before the value because the value is converted from that unit;
    /// for example, X="2" with UnitX set gives AccelerationX = ConvertToDefaultUnits(unit, 2).
    /// </summary>
    public override void DeserializeFrom(XElement element)
    {
      base.DeserializeFrom(element);

      XAttribute attribute;

      if ((attribute = element.Attribute("ActivateX")) != null &&
         ParserHelper.TryParse(attribute.Value, out bool actX, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        ActivateAccelerationX = actX;
      }

      // This has to come before reading "X"; reversing the order would convert the value with the
      // previous unit.
      if ((attribute = element.Attribute("UnitX")) != null)
      {
        AccelerationXUnit = attribute.Value;
      }

      if ((attribute = element.Attribute("X")) != null &&
         ParserHelper.TryParse(attribute.Value, out double accX, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        AccelerationX = UnitsConverter.ConvertToDefaultUnits(AccelerationXUnit, accX);
      }

      if ((attribute = element.Attribute("ActivateFunctionX")) != null &&
         ParserHelper.TryParse(attribute.Value, out bool activateFunctionX, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        ActivateFunction1 = activateFunctionX;
      }

      // Only the Id is kept here, and Link resolves it against DataCenter functions after all
      // entities have been loaded.
      if ((attribute = element.Attribute("FunctionX")) != null &&
         ParserHelper.TryParse(attribute.Value, out int functionIdX, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        _function1LinkId = functionIdX;
      }

      if ((attribute = element.Attribute("ActivateY")) != null &&
         ParserHelper.TryParse(attribute.Value, out bool actY, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        ActivateAccelerationY = actY;
      }

      if ((attribute = element.Attribute("UnitY")) != null)
      {
        AccelerationYUnit = attribute.Value;
      }

      if ((attribute = element.Attribute("Y")) != null &&
         ParserHelper.TryParse(attribute.Value, out double accY, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        AccelerationY = UnitsConverter.ConvertToDefaultUnits(AccelerationYUnit, accY);
      }

      if ((attribute = element.Attribute("ActivateFunctionY")) != null &&
         ParserHelper.TryParse(attribute.Value, out bool activateFunctionY, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        ActivateFunction2 = activateFunctionY;
      }

      if ((attribute = element.Attribute("FunctionY")) != null &&
         ParserHelper.TryParse(attribute.Value, out int functionIdY, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        _function2LinkId = functionIdY;
      }

      if ((attribute = element.Attribute("ActivateZ")) != null &&
         ParserHelper.TryParse(attribute.Value, out bool actZ, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        ActivateAccelerationZ = actZ;
      }

      if ((attribute = element.Attribute("UnitZ")) != null)
      {
        AccelerationZUnit = attribute.Value;
      }

      if ((attribute = element.Attribute("Z")) != null &&
         ParserHelper.TryParse(attribute.Value, out double accZ, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        AccelerationZ = UnitsConverter.ConvertToDefaultUnits(AccelerationZUnit, accZ);
      }

      if ((attribute = element.Attribute("ActivateFunctionZ")) != null &&
         ParserHelper.TryParse(attribute.Value, out bool activateFunctionZ, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        ActivateFunction3 = activateFunctionZ;
      }

      if ((attribute = element.Attribute("FunctionZ")) != null &&
         ParserHelper.TryParse(attribute.Value, out int functionIdZ, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
      {
        _function3LinkId = functionIdZ;
      }
    }

    /// <summary>
    /// For each axis, the stored Id is looked up among DataCenter functions; when the lookup fails,
    /// a fresh default function replaces the current one, so all three functions are non-null
    /// afterwards.
    /// </summary>
    public override void Link()
    {
      base.Link();

      if (FindHelper.TryFindEntity(
        _function1LinkId, DataCenter.Instance.AmFunctions, out AmFunction function, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
      {
        Function1 = function;
      }
      else
      {
        SetupFunction1();
      }
      if (FindHelper.TryFindEntity(
        _function2LinkId, DataCenter.Instance.AmFunctions, out function, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
      {
        Function2 = function;
      }
      else
      {
        SetupFunction2();
      }
      if (FindHelper.TryFindEntity(
        _function3LinkId, DataCenter.Instance.AmFunctions, out function, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
      {
        Function3 = function;
      }
      else
      {
        SetupFunction3();
      }
    }

    /// <summary>
    /// Reading the Ids from the current functions, with 0 for null, lets a later Link reattach the
    /// same functions.
    /// </summary>
    public override void UpdateLinkIds()
    {
      base.UpdateLinkIds();

      _function1LinkId = Function1 is null ? 0 : Function1.Id;
      _function2LinkId = Function2 is null ? 0 : Function2.Id;
      _function3LinkId = Function3 is null ? 0 : Function3.Id;
    }
  }
}
