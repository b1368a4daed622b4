/*
 * Models a load condition that sets an initial gap on grouped element selections and stores one
 * step number. Analysis input text is written once per assigned geometry item. XML round-trips
 * through Serialize, which wraps the base attributes plus InitialStepNumber in an element named by
 * the SerializeName attribute. DeserializeFromProject reads the subject type first, builds the
 * object, then fills it through DeserializeFrom.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel;

[SerializeName(nameof(AmInitialGapLoad))]
[ClassDisplayString("Initial gap load condition")]
public sealed class AmInitialGapLoad : AmCondition
{
    public AmInitialGapLoad(AtenaStudio.Preprocessor.Settings.ConditionSubject subjectType) : base(subjectType, ConditionType.InitialGapLoad)
    {
    }

    public AmInitialGapLoad(AmInitialGapLoad load, CloneTypes cloneType) : base(load, cloneType)
    {
        // Copies the backing field directly, so SetProperty is not invoked while the clone is
        // being constructed.
        _initialStepNumber = load.InitialStepNumber;
    }

    #region Properties

    /// <summary>
    /// INIT_STEP_ID
    /// </summary>
    public int InitialStepNumber
    {
        get => _initialStepNumber;
        set => SetProperty(ref _initialStepNumber, value, nameof(InitialStepNumber));
    }

    #endregion

    protected override void SetRules()
    {
        // The gap-load rules are appended after the base rules, so base rules come first in
        // _rules.
        base.SetRules();
        _rules.Append(AmConditionConstants.RulesInitialGapLoad);
    }

    protected override void SetLabels()
    {
        base.SetLabels();

        // Only the one new property needs a label; base labels are filled in by the call above.
        _propertyLabels[nameof(InitialStepNumber)] = Analysis.InitialStepNumber;
    }

    protected override void SetDefault()
    {
        this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialGapLoad);
    }

    public override AmCondition CreateClone(CloneTypes cloneType)
    {
        return new AmInitialGapLoad(this, cloneType);
    }

    public override string InpString()
    {
        var sb = new StringBuilder();

        InpStringHeader(ConditionType, sb);

        // Sorting by Id keeps the output independent of assignment order; items with Id 3 and 1
        // produce the Id 1 block first.
        foreach (var objectInfo in AssignedGeometry.OrderBy(g => g.Id))
        {           
            // Element Type is required
            if (objectInfo.ElementType != null)
            {
                // Each item emits a two-line block: the group and element selection names, then
                // the step number indented under it; every block repeats the same
                // InitialStepNumber.
                sb.FormatInvariantAppendLine("   LOAD INITIAL GAP GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" ", objectInfo.SelectionNameG(CanAssignOnlyToSelection), objectInfo.SelectionNameE(CanAssignOnlyToSelection));
                sb.FormatInvariantAppendLine("      INIT_STEP_ID {0} ", InitialStepNumber);
            }
            else
            {
                // Element Type is missing
                InpStringMissingElType(objectInfo, sb);
            }               
        }
            
        return sb.ToString();
    }

    public override void Serialize(XmlWriter writer)
    {
        var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
        writer.WriteStartElement(attribute.Name);
        base.Serialize(writer);

        // The attribute name here must match the one DeserializeFrom reads, or the step number is
        // lost on reload.
        writer.WriteAttributeString(nameof(InitialStepNumber), InitialStepNumber.ToString());

        writer.WriteEndElement();
    }

    public static AmInitialGapLoad DeserializeFromProject(XElement element)
    {
        // Returns null when the subject type cannot be read, so callers must handle a missing
        // condition.
        if (!TryDeserializeConstructorParameters(element, out var subjectType)) return null;

        var load = new AmInitialGapLoad(subjectType);
        load.DeserializeFrom(element);

        return load;
    }

    public override void DeserializeFrom(XElement element)
    {
        base.DeserializeFrom(element);

        var attrib = element.Attribute(nameof(InitialStepNumber));
        // A missing or unparsable attribute leaves InitialStepNumber unchanged instead of failing
        // the load.
        if (attrib != null && ParserHelper.TryParse(attrib.Value, out int step, MessageDisplayType.None)) InitialStepNumber = step;
    }

    private int _initialStepNumber;
}
