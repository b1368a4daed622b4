/*
 * Models a shell-solid contact condition that carries one free-text surface identifier. Rules and
 * labels are added on top of the base ones, and defaults come from a constants table. Cloning
 * copies the identifier. XML serialization stores it under the attribute name SurfaceName rather
 * than the property name.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel;

[SerializeName(nameof(AmShellSolidContact))]
[ClassDisplayString("Shell solid contact condition")]
public sealed class AmShellSolidContact : AmCondition
{
    public AmShellSolidContact(AtenaStudio.Preprocessor.Settings.ConditionSubject subjectType) : base(subjectType, ConditionType.ShellSolidContact)
    {
    }

    public AmShellSolidContact(AmShellSolidContact  contact, CloneTypes cloneType) : base(contact, cloneType)
    {
        // Strings are immutable, so sharing the reference is enough: later changes to either
        // object do not affect the other.
        SurfaceNameIdentifier = contact.SurfaceNameIdentifier;
    }

    #region Properties

    /// <summary>
    /// A plain auto-property with no SetProperty call, unlike InitialStepNumber on the gap load, so
    /// assigning it only stores the value.
    /// </summary>
    public string SurfaceNameIdentifier { get; set; }

    #endregion

    protected override void SetRules()
    {
        base.SetRules();
        
        _rules.Append(AmConditionConstants.RulesShellSolidContact);
    }

    protected override void SetLabels()
    {
        base.SetLabels();

        _propertyLabels[nameof(SurfaceNameIdentifier)] = Analysis.SurfaceNameIdentifier;
    }

    protected override void SetDefault()
    {
        this.SetDefaultValues(AmConditionConstants.DefaultValuesShellSolidContact);
    }

    public override AmCondition CreateClone(CloneTypes cloneType)
    {
        return new AmShellSolidContact(this, cloneType);
    }

    public override string InpString()
    {
        var sb = new StringBuilder();

        return sb.ToString();
    }

    public override void Serialize(XmlWriter writer)
    {
        var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
        writer.WriteStartElement(attribute.Name);
        base.Serialize(writer);
        // Written under the key SurfaceName; DeserializeFrom must use the same key or the value is
        // lost on reload.
        writer.WriteAttributeString("SurfaceName", SurfaceNameIdentifier);
        writer.WriteEndElement();
    }

    public static AmShellSolidContact DeserializeFromProject(XElement element)
    {
        // Null signals an unreadable subject type, and no object is built.
        if (!TryDeserializeConstructorParameters(element, out var subjectType)) return null;

        var contact = new AmShellSolidContact(subjectType);
        contact.DeserializeFrom(element);

        return contact;
    }

    public override void DeserializeFrom(XElement element)
    {
        base.DeserializeFrom(element);

        var attrib = element.Attribute("SurfaceName");
        // If the attribute is absent, the identifier keeps whatever value the constructor left.
        if (attrib != null) SurfaceNameIdentifier = attrib.Value;
    }
}
