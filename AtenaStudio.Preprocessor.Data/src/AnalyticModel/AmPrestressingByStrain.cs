/*
 * Models a condition that prestresses the assigned geometry by an initial strain, given either as
 * one constant value or as a function of distance along the element. A new condition builds a
 * default function at once. The copy constructor copies the settings and, depending on the clone
 * type, either reuses the same function object or keeps only its id. Loading goes through
 * DeserializeFromProject, which reads the attributes and keeps the function id; Link then resolves
 * that id against the data center's functions and builds a fresh default function when no match is
 * found. InpString writes one load line for each assigned geometry item that has an element type,
 * in id order.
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
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
  [SerializeName("AmPrestressingByStrain")]
  [ClassDisplayString("Prestressing by strain condition")]
  [OldSerializeNames(new[] { "AmReinfInitialStrain" })]
  public sealed class AmPrestressingByStrain : AmCondition
  {
    // Holds the function id between deserialization or an id-only clone and Link; 0 stands for no
    // function.
    private int _function1LinkId;
    // Kept in default units; it is converted to InitialStrainUnit for display, for serialization
    // and when seeding the default function.
    private double _initialStrain;
    private bool _activateFunction1;
    private AmFunction _function1;
    private StressStrainDirection _direction;
    private string _initialStrainUnit;

    public AmPrestressingByStrain(ConditionSubject subjectType) : base(subjectType, ConditionType.PrestressingByStrain)
    {
      SymbolType = GraphicsSymbolType.SphereWithArrows_Out;
      // Gives a new condition a ready function, because InpString reads Function1.Id whenever
      // ActivateFunction1 is set.
      SetupFunction1();
    }

    public AmPrestressingByStrain(AmPrestressingByStrain reinfStrain, CloneTypes cloneType) : base(reinfStrain, cloneType)
    {
      _initialStrain = reinfStrain.InitialStrain;
      InitialStrainUnit = reinfStrain.InitialStrainUnit;
      _direction = reinfStrain.Direction;
      _activateFunction1 = reinfStrain.ActivateFunction1;
      // WithLinks and WithoutLinks both reuse the source's function object. WithLinkIds stores
      // only its id for a later Link. Any other clone type copies no function link.
      switch (cloneType)
      {
        case CloneTypes.WithLinks:
        case CloneTypes.WithoutLinks:
          Function1 = reinfStrain.Function1;
          break;
        case CloneTypes.WithLinkIds:
          _function1LinkId = reinfStrain.Function1 != null ? reinfStrain.Function1.Id : 0;
          break;
        default:
          break;
      }
    }

    #region Properties

    // Yields Function1 even when ActivateFunction1 is false, and it yields null if no function is
    // set.
    public override IEnumerable<AmFunction> AllFunctions
    {
      get { yield return Function1; }
    }

    public double InitialStrain
    {
      get { return _initialStrain; }
      set
      {
        // BaseParameters is built from the strain and the unit, so it is refreshed only when one
        // of them really changes.
        if (SetProperty(ref _initialStrain, value, nameof(InitialStrain)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public bool ActivateFunction1
    {
      get { return _activateFunction1; }
      set { SetProperty(ref _activateFunction1, value, nameof(ActivateFunction1)); }
    }
    public AmFunction Function1
    {
      get { return _function1; }
      set { SetProperty(ref _function1, value, nameof(Function1)); }
    }

    public StressStrainDirection Direction
    {
      get { return _direction; }
      set { SetProperty(ref _direction, value, nameof(Direction)); }
    }

    public string InitialStrainUnit
    {
      get { return _initialStrainUnit; }
      set
      {
        if (SetProperty(ref _initialStrainUnit, value, nameof(InitialStrainUnit)))
        {
          RaisePropertyChanged(() => BaseParameters);
        }
      }
    }

    public override string BaseParameters
    {
      get
      {
        // Converts the stored default-unit value into the chosen unit, formats it with the view
        // format and appends the unit name.
        var v1 = UnitsConverter.ConvertToUserUnits(InitialStrainUnit, InitialStrain).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + InitialStrainUnit;
        return "ε_ini=" + v1;
      }
    }

    public override bool IsInLCS { get { return true; } }

    #endregion
    #region Template methods

    protected override void SetRules()
    {
      base.SetRules();
      _rules.Append(AmConditionConstants.RulesPrestressingByStrain);
    }

    protected override void SetLabels()
    {
      base.SetLabels();
      _propertyLabels[nameof(InitialStrain)] = Analysis.PrestressingByStrain;
      _propertyLabels[nameof(Direction)] = Analysis.Direction;
      _propertyLabels[nameof(Function1)] = Analysis.FunctionForPrestressingByStrain;
    }

    protected override void SetDefault()
    {
      this.SetDefaultValues(AmConditionConstants.DefaultValuesPrestressingByStrain);
    }
    #endregion
    #region AmCondition abstract methods

    public override AmCondition CreateClone(CloneTypes cloneType)
    {
      return new AmPrestressingByStrain(this, cloneType);
    }

    // When the function is active, each group gets a FIXED_PRESTRAINING line with the direction
    // and the function id. Otherwise it gets an INITIAL STRAIN line with only an X value,
    // converted to the PERCENT quantity, and Direction is not written. Items with no element type
    // are passed to InpStringMissingElType instead.
    public override string InpString()
    {
      StringBuilder sb = new StringBuilder();
      InpStringHeader(ConditionType, sb);
      var valuesFormat = ProjectSettings.Instance.InpValuesFormat;
      foreach (var item in AssignedGeometry.OrderBy(g => g.Id))
      {
        if (item.ElementType != null)
        {
          var eG = GetElementGroupRange(item);
          if (ActivateFunction1)
          {
            sb.FormatInvariantAppendLine("   LOAD FIXED_PRESTRAINING GROUP {0} DIRECTION {1} VALUE_FNC {2}",
              eG,
              Direction.GetInpName(),
              Function1.Id);
          }
          else
          {
            sb.FormatInvariantAppendLine("   LOAD INITIAL STRAIN GROUP {0} VALUE X {1:" + valuesFormat + "} ",
              eG,
              UnitsConverter.ConvertToInp("PERCENT", InitialStrain));
          }
        }
        else
        {
          InpStringMissingElType(item, sb, true);
        }
      }
      return sb.ToString();
    }
    #endregion

    private void SetupFunction1()
    {
      // The name prefix is the id of the condition being edited in ActiveState, or else the next
      // free condition id. GetSuitableName then steers clear of the names of existing functions.
      var id = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;

      var name = NamesHelper.GetSuitableName($"{id}_Function_for_Initial_Strain", DataCenter.Instance.AmFunctions.Select(c => c.Name));
      Function1 = new AmFunction(name);
      Function1.FunctionType = AmFunctionType.Total;
      Function1.CanChangeFunctionType = true;
      Function1.IsMultipliedByConstant = false;

      Function1.HorizontalSeries.Name = "Distance from start";
      Function1.HorizontalSeries.Quantity = "LENGTH";
      Function1.HorizontalSeries.Unit = "m";
      Function1.HorizontalSeries.MustBeMonotone = true;
      Function1.HorizontalSeries.IsMonotone = true;
      // The horizontal axis is reset to the two points 0 and 1 m, which are monotone as
      // MustBeMonotone requires.
      Function1.HorizontalSeries.Values.Clear();
      Function1.HorizontalSeries.Values.Add(0);
      Function1.HorizontalSeries.Values.Add(1);

      Function1.VerticalSeries[0].Name = "Initial strain";
      Function1.VerticalSeries[0].Quantity = "PERCENT";
      Function1.VerticalSeries[0].Unit = "-";
      Function1.VerticalSeries[0].Values.Clear();
      // A zero strain seeds the values -0.001 and -0.002. A strain of v in user units seeds v and
      // 2v.
      double val = _initialStrain == 0 ? -0.001 : UnitsConverter.ConvertToUserUnits(InitialStrainUnit, _initialStrain);
      Function1.VerticalSeries[0].Values.Add(val);
      Function1.VerticalSeries[0].Values.Add(val * 2);
    }

    public override void Serialize(XmlWriter writer)
    {
      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
      writer.WriteStartElement(attr.Name);
      base.Serialize(writer);
      // The strain is written in user units next to its unit name, so reading it back must use the
      // same unit.
      writer.WriteAttributeString("Strain", UnitsConverter.ConvertToUserUnits(InitialStrainUnit, InitialStrain).ToInvariantString());
      writer.WriteAttributeString("Unit", InitialStrainUnit.ToString());
      writer.WriteAttributeString("Direction", Direction.ToString());
      writer.WriteAttributeString("ActivateFunction", ActivateFunction1.ToString());

      if (Function1 != null)
      {
        // Only the id is written; Link maps it back to a function object after loading.
        writer.WriteAttributeString("Function", Function1.Id.ToString());
      }
      writer.WriteEndElement();
    }

    public static new AmPrestressingByStrain DeserializeFromProject(XElement element)
    {
      if (!AmCondition.TryDeserializeConstructorParameters(element, out var subjectType))
      {
        return null;
      }
      // The constructor's default function stays in place only if Link cannot find the stored id.
      var cond = new AmPrestressingByStrain(subjectType);
      cond.DeserializeFrom(element);
      return cond;
    }

    public override void DeserializeFrom(XElement element)
    {
      base.DeserializeFrom(element);

      // The unit is read first because the strain conversion below depends on it.
      var attr = element.Attribute("Unit");
      if (attr != null)
      {
        InitialStrainUnit = attr.Value;
      }

      attr = element.Attribute("Strain");
      // A missing or unparsable attribute leaves the current value unchanged; the same holds for
      // the attributes that follow.
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out double strain)) InitialStrain = UnitsConverter.ConvertToDefaultUnits(InitialStrainUnit, strain);

      attr = element.Attribute("Direction");
      // Sets the field directly, so no change notification is raised.
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out StressStrainDirection direction)) _direction = direction;

      attr = element.Attribute("ActivateFunction");
      if (attr != null) if (ParserHelper.TryParse(attr.Value, out bool func)) ActivateFunction1 = func;

      attr = element.Attribute("Function");
      // Only the id is stored here; Link resolves it to the function.
      if (attr != null)
        if (ParserHelper.TryParse(attr.Value, out int function1Id))
          _function1LinkId = function1Id;

    }

    public override void Link()
    {
      base.Link();
      // If no function has the stored id, a new default function replaces any previous one.
      if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out var function1))
      {
        Function1 = function1;
      }
      else SetupFunction1();
    }

    public override void UpdateLinkIds()
    {
      base.UpdateLinkIds();
      // Refreshes the stored id from the current function before anything reads link ids; 0 when
      // there is no function.
      _function1LinkId = Function1 != null ? Function1.Id : 0;
    }
  }
}
