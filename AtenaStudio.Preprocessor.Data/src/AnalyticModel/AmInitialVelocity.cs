using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel;

/// <summary>
/// Initial velocity analytical model condition.
/// </summary>
[SerializeName("AmInitialVelocity")]
[ClassDisplayString("Initial velocity condition")]
public sealed class AmInitialVelocity : AmCondition
{
    /// <summary>
    /// Backing field for property <c>ActivateInitialVelocityX</c>.
    /// </summary>
    private bool _activateInitialVelocityX;

    /// <summary>
    /// Backing field for property <c>ActivateInitialVelocityY</c>.
    /// </summary>
    private bool _activateInitialVelocityY;

    /// <summary>
    /// Backing field for property <c>ActivateInitialVelocityZ</c>.
    /// </summary>
    private bool _activateInitialVelocityZ;

    /// <summary>
    /// Backing field for property <c>InitialVelocityX</c>.
    /// </summary>
    private double _initialVelocityX;

    /// <summary>
    /// Backing field for property <c>InitialVelocityY</c>.
    /// </summary>
    private double _initialVelocityY;

    /// <summary>
    /// Backing field for property <c>InitialVelocityZ</c>.
    /// </summary>
    private double _initialVelocityZ;

    /// <summary>
    /// Initializes a new instance of the <see cref="AmInitialVelocity"/> class.<br/>
    /// Used in XML deserialization, in serialization, for deep copy.
    /// </summary>
    /// <remarks>Public constructor necessary for deserialization.</remarks>
    /// <param name="subjectType">Subject type of the initial velocity condition.</param>
    public AmInitialVelocity(ConditionSubject subjectType)
        : base(subjectType, ConditionType.InitialVelocity)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AmInitialVelocity"/> class for deep copy.
    /// </summary>
    /// <param name="velocity">Copied <see cref="AmInitialVelocity"/> object.</param>
    /// <param name="cloneType">Determines the type of data to be copied.</param>
    public AmInitialVelocity(AmInitialVelocity velocity, CloneTypes cloneType)
        : base(velocity, cloneType)
    {
        // Fields are copied directly rather than through the properties, so building a clone
        // raises no property-change notifications from SetProperty.
        _activateInitialVelocityX = velocity.ActivateInitialVelocityX;
        _activateInitialVelocityY = velocity.ActivateInitialVelocityY;
        _activateInitialVelocityZ = velocity.ActivateInitialVelocityZ;
        _initialVelocityX = velocity.InitialVelocityX;
        _initialVelocityY = velocity.InitialVelocityY;
        _initialVelocityZ = velocity.InitialVelocityZ;

        // Unit strings are copied as references; they are not converted, so the clone keeps the
        // same user unit for each direction as the source.
        InitialVelocityXUnit = velocity.InitialVelocityXUnit;
        InitialVelocityYUnit = velocity.InitialVelocityYUnit;
        InitialVelocityZUnit = velocity.InitialVelocityZUnit;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the initial vertical velocity condition is active.
    /// </summary>
    /// <value>Vertical initial velocity condition activation.</value>
    public bool ActivateInitialVelocityX
    {
        // Values are held in default units; conversion to the user unit happens only on serialize
        // and conversion back only on deserialize.
        get { return _activateInitialVelocityX; }
        // SetProperty is used so that a change in the activation flag is announced to bound views;
        // the unit properties below are auto-properties and announce nothing.
        set { SetProperty(ref _activateInitialVelocityX, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the initial horizontal velocity condition is active.
    /// </summary>
    /// <value>Horizontal initial velocity condition activation.</value>
    public bool ActivateInitialVelocityY
    {
        get { return _activateInitialVelocityY; }
        set { SetProperty(ref _activateInitialVelocityY, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the initial depth velocity condition is active.
    /// </summary>
    /// <value>Depth initial velocity condition activation.</value>
    public bool ActivateInitialVelocityZ
    {
        get { return _activateInitialVelocityZ; }
        set { SetProperty(ref _activateInitialVelocityZ, value); }
    }

    /// <summary>
    /// Gets or sets the initial vertical velocity condition.
    /// </summary>
    /// <value>Vertical initial velocity.</value>
    public double InitialVelocityX
    {
        // The stored value is in default units, not in the unit named by InitialVelocityXUnit.
        get { return _initialVelocityX; }
        set { SetProperty(ref _initialVelocityX, value); }
    }

    /// <summary>
    /// Gets or sets the initial horizontal velocity condition.
    /// </summary>
    /// <value>Horizontal initial velocity.</value>
    public double InitialVelocityY
    {
        get { return _initialVelocityY; }
        set { SetProperty(ref _initialVelocityY, value); }
    }

    /// <summary>
    /// Gets or sets the initial depth velocity condition.
    /// </summary>
    /// <value>Depth initial velocity.</value>
    public double InitialVelocityZ
    {
        get { return _initialVelocityZ; }
        set { SetProperty(ref _initialVelocityZ, value); }
    }

    /// <summary>
    /// Gets or sets the vertical velocity condition unit.
    /// </summary>
    /// <value>The condition unit.</value>
    public string InitialVelocityXUnit { get; set; }

    /// <summary>
    /// Gets or sets the horizontal velocity condition unit.
    /// </summary>
    /// <value>The condition unit.</value>
    public string InitialVelocityYUnit { get; set; }

    /// <summary>
    /// Gets or sets the depth velocity condition unit.
    /// </summary>
    /// <value>The condition unit.</value>
    public string InitialVelocityZUnit { get; set; }

    /// <summary>
    /// Returns irections of the velocity vector.<br/>
    /// After it has been multiplied by the magnitude of the velocity vector.
    /// </summary>
    /// <returns><see cref="List{T}"/> of <see cref="CcVector3d"/>.</returns>
    public override List<CcVector3d> VectorDirections => SetupVectorDirections(ActivateInitialVelocityX, ActivateInitialVelocityY,
        ActivateInitialVelocityZ, InitialVelocityX, InitialVelocityY, InitialVelocityZ);

    /// <summary>
    /// Set object specific validation rules:<br/>
    ///     - <see cref="AmConditionConstants.RulesInitialVelocity"/>.
    /// </summary>
    protected override void SetRules()
    {
        // The base rules are set first so the velocity-specific rules are appended after them and
        // do not replace them.
        base.SetRules();

        _rules.Append(AmConditionConstants.RulesInitialVelocity);
    }

    /// <summary>
    /// Gets the display string of a property whose string does not match the property name.
    /// </summary>
    protected override void SetLabels()
    {
        base.SetLabels();
        // Each direction is given its own label here, so X, Y and Z show distinct display strings.
        _propertyLabels[nameof(InitialVelocityX)] = Analysis.InitialVelocityX;
        _propertyLabels[nameof(InitialVelocityY)] = Analysis.InitialVelocityY;
        _propertyLabels[nameof(InitialVelocityZ)] = Analysis.InitialVelocityZ;
    }

    /// <summary>
    /// Sets the default value of the properties.<br/>
    /// For each properties that has an set attribute that contains <see cref="DefaultValueAttribute"/>.
    /// </summary>
    /// <remarks>Setting the default values is can be done based on attributes or by initializing the return value.</remarks>
    protected override void SetDefault()
    {
        // Defaults come from a shared constant table rather than from attributes on these
        // properties.
        this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialVelocity);
    }

    /// <summary>
    /// Creates the deep copy of this object.
    /// </summary>
    /// <param name="cloneType">Determines the type of data to be copied.</param>
    /// <returns>Deep copy of the object.</returns>
    public override AmCondition CreateClone(CloneTypes cloneType)
    {
        return new AmInitialVelocity(this, cloneType);
    }

    /// <summary>
    /// Returns the INP string of the object.
    /// </summary>
    /// <returns>INP string of the object.</returns>
    public override string InpString()
    {
        var stringBuilder = new StringBuilder();
        // The header is written once, before any node lines, so the solver reads the condition
        // type ahead of its selections.
        InpStringHeader(ConditionType, stringBuilder);

        // One format string is used for every value so that X, Y and Z columns match; it is read
        // per call, so a settings change applies to the next export.
        var format = ProjectSettings.Instance.InpValuesFormat;

        // Geometry is sorted by Id so that the same model always yields the same line order in the
        // INP file.
        foreach (var gm in AssignedGeometry.OrderBy(g => g.Id))
        {
            // Doubled braces survive interpolation as format placeholders, so only the numeric
            // format is fixed here and the values are filled in invariant culture. The line ends
            // with a space so that a Z value can follow directly.
            stringBuilder.FormatInvariantAppend($"   NODAL SETTING SELECTION \"{{0}}\" " +
                                                $"VEL {{1:{format}}} {{2:{format}}} ", gm.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("VELOCITY", InitialVelocityX), UnitsConverter.ConvertToInp("VELOCITY", InitialVelocityY));

            // Z is written only for three-dimensional models; a two-dimensional model gets only X
            // and Y, with a trailing space before the line break.
            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                stringBuilder.FormatInvariantAppend($"{{0:{format}}}", UnitsConverter.ConvertToInp("VELOCITY", InitialVelocityZ));
            // Every selection gets its own line, including two-dimensional ones without a Z value.
            stringBuilder.AppendLine();
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Writes the serialize XML of the object.<br/>
    /// Called when serializing.
    /// </summary>
    /// <param name="writer">Object XML serialization writer.</param>
    public override void Serialize(XmlWriter writer)
    {
        // The element name comes from the SerializeName attribute, so it must match the name the
        // project loader looks for, "AmInitialVelocity".
        var serializeName = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType()!);
        writer.WriteStartElement(serializeName.Name);

        // Base attributes are written inside the element just opened, before the velocity
        // attributes.
        base.Serialize(writer);

        writer.WriteAttributeString("ActivateX", ActivateInitialVelocityX.ToString());
        // The value is saved in the user's unit together with that unit name, so DeserializeFrom
        // can convert it back to default units. Invariant culture keeps the decimal separator
        // fixed across locales.
        writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(InitialVelocityXUnit, InitialVelocityX, null).ToInvariantString());
        // A null unit throws here, so each unit must be set, for example by the defaults, before
        // saving.
        writer.WriteAttributeString("UnitX", InitialVelocityXUnit.ToString());

        writer.WriteAttributeString("ActivateY", ActivateInitialVelocityY.ToString());
        writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(InitialVelocityYUnit, InitialVelocityY, null).ToInvariantString());
        writer.WriteAttributeString("UnitY", InitialVelocityYUnit.ToString());

        writer.WriteAttributeString("ActivateZ", ActivateInitialVelocityZ.ToString());
        writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(InitialVelocityZUnit, InitialVelocityZ, null).ToInvariantString());
        writer.WriteAttributeString("UnitZ", InitialVelocityZUnit.ToString());

        writer.WriteEndElement();
    }

    /// <summary>
    /// Deserialize from project XML.
    /// </summary>
    /// <param name="element"><see cref="XElement"/> to deserialize from.</param>
    /// <returns>Deserialized object; null if fails.</returns>
    public static AmInitialVelocity? DeserializeFromProject(XElement element)
    {
        // Returns null when the subject type cannot be read, and no object is built.
        if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType))
            return null;

        var am = new AmInitialVelocity(subjectType);
        // DeserializeFrom runs after construction so the constructor's defaults are present for
        // any attribute missing from the element.
        am.DeserializeFrom(element);

        return am;
    }

    /// <summary>
    /// Deserialize from <see cref="XElement"/>. 
    /// </summary>
    /// <param name="element">Element to deserialize from.</param>
    public override void DeserializeFrom(XElement element)
    {
        base.DeserializeFrom(element);

        // Each attribute is optional; a missing or unparsable one leaves the current value
        // unchanged, and parse failures are only logged.
        var attribute = element.Attribute("ActivateX");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bActiveX, MessageDisplayType.MLCenter, true))
            ActivateInitialVelocityX = bActiveX;
        // The unit is read before the value because converting the value depends on it; swapping
        // these would convert with the old or default unit.
        attribute = element.Attribute("UnitX");
        if (attribute != null)
            InitialVelocityXUnit = attribute.Value;
        attribute = element.Attribute("X");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out double vX, MessageDisplayType.MLCenter, true))
            InitialVelocityX = UnitsConverter.ConvertToDefaultUnits(InitialVelocityXUnit, vX);

        attribute = element.Attribute("ActivateY");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bActiveY, MessageDisplayType.MLCenter, true))
            ActivateInitialVelocityY = bActiveY;
        attribute = element.Attribute("UnitY");
        if (attribute != null)
            InitialVelocityYUnit = attribute.Value;
        attribute = element.Attribute("Y");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out double vY, MessageDisplayType.MLCenter, true))
            InitialVelocityY = UnitsConverter.ConvertToDefaultUnits(InitialVelocityYUnit, vY);

        attribute = element.Attribute("ActivateZ");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bActiveZ, MessageDisplayType.MLCenter, true))
            ActivateInitialVelocityZ = bActiveZ;
        attribute = element.Attribute("UnitZ");
        if (attribute != null)
            InitialVelocityZUnit = attribute.Value;
        attribute = element.Attribute("Z");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out double vZ, MessageDisplayType.MLCenter, true))
            InitialVelocityZ = UnitsConverter.ConvertToDefaultUnits(InitialVelocityZUnit, vZ);
    }

}
