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
/// Initial acceleration analytical model condition.
/// </summary>
[SerializeName("AmInitialAcceleration")]
[ClassDisplayString("Initial acceleration condition")]
public sealed class AmInitialAcceleration : AmCondition
{
    /// <summary>
    /// Backing field for property <c>ActivateInitialAccelerationX</c>.
    /// </summary>
    private bool _activateInitialAccelerationX;

    /// <summary>
    /// Backing field for property <c>ActivateInitialAccelerationY</c>.
    /// </summary>
    private bool _activateInitialAccelerationY;
        
    /// <summary>
    /// Backing field for property <c>ActivateInitialAccelerationZ</c>.
    /// </summary>
    private bool _activateInitialAccelerationZ;
        
    /// <summary>
    /// Backing field for property <c>InitialAccelerationX</c>.
    /// </summary>
    private double _initialAccelerationX;

    /// <summary>
    /// Backing field for property <c>InitialAccelerationY</c>.
    /// </summary>
    private double _initialAccelerationY;
        
    /// <summary>
    /// Backing field for property <c>InitialAccelerationZ</c>.
    /// </summary>
    private double _initialAccelerationZ;

    /// <summary>
    /// Initializes a new instance of the <see cref="AmInitialAcceleration"/> class.<br/>
    /// Used in XML deserialization, in serialization, for deep copy.
    /// </summary>
    /// <remarks>Public constructor necessary for deserialization.</remarks>
    /// <param name="subjectType">Subject type of the initial acceleration condition.</param>
    public AmInitialAcceleration(ConditionSubject subjectType)
        : base(subjectType, ConditionType.InitialAcceleration)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AmInitialAcceleration"/> class for deep copy.
    /// </summary>
    /// <param name="acceleration">Copied <see cref="AmInitialAcceleration"/> object.</param>
    /// <param name="cloneType">Determines the type of data to be copied.</param>
    public AmInitialAcceleration(AmInitialAcceleration acceleration, CloneTypes cloneType)
        : base(acceleration, cloneType)
    {
        // Fields are assigned directly so cloning raises no property-change notifications.
        _activateInitialAccelerationX = acceleration.ActivateInitialAccelerationX;
        _activateInitialAccelerationY = acceleration.ActivateInitialAccelerationY;
        _activateInitialAccelerationZ = acceleration.ActivateInitialAccelerationZ;
        
        _initialAccelerationX = acceleration.InitialAccelerationX;
        _initialAccelerationY = acceleration.InitialAccelerationY;
        _initialAccelerationZ = acceleration.InitialAccelerationZ;
        
        // The units are taken as they are; values and units stay paired, so the clone serializes
        // the same way as the source.
        InitialAccelerationXUnit = acceleration.InitialAccelerationXUnit;
        InitialAccelerationYUnit = acceleration.InitialAccelerationYUnit;
        InitialAccelerationZUnit = acceleration.InitialAccelerationZUnit;
    }

    /// <summary>
    /// Gets the default unit for acceleration.
    /// </summary>
    public string DefaultAccelerationUnit { get { return UnitsConverter.GetDefaultUnitsFor("ACCELERATION"); } }

    /// <summary>
    /// Gets or sets a value indicating whether the initial vertical acceleration condition is active.
    /// </summary>
    /// <value>Vertical initial acceleration condition activation.</value>
    public bool ActivateInitialAccelerationX
    {
        get { return _activateInitialAccelerationX; }
        set {SetProperty(ref _activateInitialAccelerationX, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the initial horizontal acceleration condition is active.
    /// </summary>
    /// <value>Horizontal initial acceleration condition activation.</value>
    public bool ActivateInitialAccelerationY
    {
        get { return _activateInitialAccelerationY; }
        set { SetProperty(ref _activateInitialAccelerationY, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the initial depth acceleration condition is active.
    /// </summary>
    /// <value>Depth initial acceleration condition activation.</value>
    public bool ActivateInitialAccelerationZ
    {
        get { return _activateInitialAccelerationZ; }
        set { SetProperty(ref _activateInitialAccelerationZ, value); }
    }
        
    /// <summary>
    /// Gets or sets the initial vertical acceleration condition.
    /// </summary>
    /// <value>Vertical initial acceleration.</value>
    public double InitialAccelerationX
    {
        // The stored value is in default units; InitialAccelerationXUnit is only for display and
        // for the saved file.
        get { return _initialAccelerationX; }
        set { SetProperty(ref _initialAccelerationX, value); }
    }
        
    /// <summary>
    /// Gets or sets the initial horizontal acceleration condition.
    /// </summary>
    /// <value>Horizontal initial acceleration.</value>
    public double InitialAccelerationY
    {
        get { return _initialAccelerationY; }
        set { SetProperty(ref _initialAccelerationY, value); }
    }
        
    /// <summary>
    /// Gets or sets the initial depth acceleration condition.
    /// </summary>
    /// <value>Depth initial acceleration.</value>
    public double InitialAccelerationZ
    {
        get { return _initialAccelerationZ; }
        set { SetProperty(ref _initialAccelerationZ, value); }
    }
        
    /// <summary>
    /// Gets or sets the vertical acceleration condition unit.
    /// </summary>
    /// <value>The condition unit.</value>
    public string InitialAccelerationXUnit { get; set; }

    /// <summary>
    /// Gets the value of the vertical acceleration to be entered into the INP file.
    /// </summary>
    /// <value>Vertical initial acceleration value to be entered into the INP file.</value>
    public double InitialAccelerationXInpUnits
    {
        get
        {
            // Converts from the default acceleration unit into the project's base unit system.
            // InpString does not use this property; it calls ConvertToInp directly.
            return UnitsConverter.Convert("ACCELERATION", DefaultAccelerationUnit, InitialAccelerationX,
                PreProject.Instance.UnitsBaseSystem);
        }
    }

    /// <summary>
    /// Gets or sets the horizontal acceleration condition unit.
    /// </summary>
    /// <value>The condition unit.</value>
    public string InitialAccelerationYUnit { get; set; }

    /// <summary>
    /// Gets the value of the horizontal acceleration to be entered into the INP file.
    /// </summary>
    /// <value>Horizontal initial acceleration value to be entered into the INP file.</value>
    public double InitialAccelerationYInpUnits
    {
        get
        {
            return UnitsConverter.Convert("ACCELERATION", DefaultAccelerationUnit, InitialAccelerationY,
                PreProject.Instance.UnitsBaseSystem);
        }
    }

    /// <summary>
    /// Gets or sets the depth acceleration condition unit.
    /// </summary>
    /// <value>The condition unit.</value>
    public string InitialAccelerationZUnit { get; set; }

    /// <summary>
    /// Gets the value of the depth acceleration to be entered into the INP file.
    /// </summary>
    /// <value>Depth initial acceleration value to be entered into the INP file.</value>
    public double InitialAccelerationZInpUnits
    {
        get
        {
            return UnitsConverter.Convert("ACCELERATION", DefaultAccelerationUnit, InitialAccelerationZ,
                PreProject.Instance.UnitsBaseSystem);
        }
    }
    
    /// <summary>
    /// Returns irections of the acceleration vector.<br/>
    /// After it has been multiplied by the magnitude of the acceleration vector.
    /// </summary>
    /// <returns><see cref="List{T}"/> of <see cref="CcVector3d"/>.</returns>
    public override List<CcVector3d> VectorDirections => SetupVectorDirections(ActivateInitialAccelerationX,
        ActivateInitialAccelerationY, ActivateInitialAccelerationZ, InitialAccelerationX, InitialAccelerationY, InitialAccelerationZ);

    /// <summary>
    /// Set object specific validation rules:<br/>
    ///     - <see cref="AmConditionConstants.RulesInitialAcceleration"/>.
    /// </summary>
    protected override void SetRules()
    {
        // Base rules come first; the acceleration rules are appended, not substituted.
        base.SetRules();

        _rules.Append(AmConditionConstants.RulesInitialAcceleration);
    }

    /// <summary>
    /// Gets the display string of a property whose string does not match the property name.
    /// </summary>
    protected override void SetLabels()
    {
        base.SetLabels();
        // Each value and its activation flag share one label, so the flag and the value for a
        // direction appear under the same display string.
        _propertyLabels[nameof(InitialAccelerationX)] = Analysis.InitialAccelerationX;
        _propertyLabels[nameof(InitialAccelerationY)] = Analysis.InitialAccelerationY;
        _propertyLabels[nameof(InitialAccelerationZ)] = Analysis.InitialAccelerationZ;
        _propertyLabels[nameof(ActivateInitialAccelerationX)] = Analysis.InitialAccelerationX;
        _propertyLabels[nameof(ActivateInitialAccelerationY)] = Analysis.InitialAccelerationY;
        _propertyLabels[nameof(ActivateInitialAccelerationZ)] = Analysis.InitialAccelerationZ;
    }
        
    /// <summary>
    /// Sets the default value of the properties.<br/>
    /// For each properties that has an set attribute that contains <see cref="DefaultValueAttribute"/>.
    /// </summary>
    /// <remarks>Setting the default values is can be done based on attributes or by initializing the return value.</remarks>
    protected override void SetDefault()
    {
        // Defaults come from a shared constant table keyed for acceleration.
        this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialAcceleration);
    }

    /// <summary>
    /// Creates the deep copy of this object.
    /// </summary>
    /// <param name="cloneType">Determines the type of data to be copied.</param>
    /// <returns>Deep copy of the object.</returns>
    public override AmCondition CreateClone(CloneTypes cloneType)
    {
        return new AmInitialAcceleration(this, cloneType);
    }

    /// <summary>
    /// Returns the INP string of the object.
    /// </summary>
    /// <returns>INP string of the object.</returns>
    public override string InpString()
    {
        var stringBuilder = new StringBuilder();
        // The header precedes all selection lines, as the solver expects the condition type first.
        InpStringHeader(ConditionType, stringBuilder);
        var format = ProjectSettings.Instance.InpValuesFormat;

        // Sorting by Id keeps the INP output stable between exports of the same model.
        foreach (var gm in AssignedGeometry.OrderBy(g => g.Id))
        {
            // Doubled braces become format placeholders after interpolation, so the numbers are
            // formatted in invariant culture with the project format. The trailing space lets the
            // Z value follow.
            stringBuilder.FormatInvariantAppend($"   NODAL SETTING SELECTION \"{{0}}\" " +
                                                $"ACCEL {{1:{format}}} {{2:{format}}} ", gm.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("ACCELERATION", InitialAccelerationX), UnitsConverter.ConvertToInp("ACCELERATION", InitialAccelerationY));

            // The Z component is written only in three-dimensional models; two-dimensional lines
            // end after Y.
            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                stringBuilder.FormatInvariantAppend($"{{0:{format}}}", UnitsConverter.ConvertToInp("ACCELERATION", InitialAccelerationZ));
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
        // The element name comes from the SerializeName attribute and must stay
        // "AmInitialAcceleration" for older project files to load.
        var serializeName = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType()!);
        writer.WriteStartElement(serializeName.Name);

        base.Serialize(writer);

        writer.WriteAttributeString("ActivateX", ActivateInitialAccelerationX.ToString());
        // Saved in the user's unit next to its unit name, so loading can convert it back.
        // Invariant formatting keeps the file readable in any locale.
        writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(InitialAccelerationXUnit, InitialAccelerationX, null).ToInvariantString());
        // Calling ToString on a null unit throws, so units must be set before saving.
        writer.WriteAttributeString("UnitX", InitialAccelerationXUnit.ToString());

        writer.WriteAttributeString("ActivateY", ActivateInitialAccelerationY.ToString());
        writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(InitialAccelerationYUnit, InitialAccelerationY, null).ToInvariantString());
        writer.WriteAttributeString("UnitY", InitialAccelerationYUnit.ToString());

        writer.WriteAttributeString("ActivateZ", ActivateInitialAccelerationZ.ToString());
        writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(InitialAccelerationZUnit, InitialAccelerationZ, null).ToInvariantString());
        writer.WriteAttributeString("UnitZ", InitialAccelerationZUnit.ToString());

        writer.WriteEndElement();
    }

    /// <summary>
    /// Deserialize from project XML.
    /// </summary>
    /// <param name="element"><see cref="XElement"/> to deserialize from.</param>
    /// <returns>Deserialized object; null if fails.</returns>
    public static AmInitialAcceleration? DeserializeFromProject(XElement element)
    {
        // Null is returned when the constructor parameters are missing, and no partial object is
        // built.
        if (!TryDeserializeConstructorParameters(element, out var subjectType))
            return null;

        var am = new AmInitialAcceleration(subjectType);
        // Constructor defaults remain for any attribute the element does not hold.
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

        // A missing or unparsable attribute keeps the current value, and parse errors only go to
        // the log.
        var attribute = element.Attribute("ActivateX");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bActiveX, MessageDisplayType.MLCenter, true))
            ActivateInitialAccelerationX = bActiveX;
        // The unit must be read before its value; the conversion below uses whatever unit is
        // current at that moment.
        attribute = element.Attribute("UnitX");
        if (attribute != null)
            InitialAccelerationXUnit = attribute.Value;
        attribute = element.Attribute("X");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out double aX, MessageDisplayType.MLCenter, true))
            InitialAccelerationX = UnitsConverter.ConvertToDefaultUnits(InitialAccelerationXUnit, aX);

        attribute = element.Attribute("ActivateY");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bActiveY, MessageDisplayType.MLCenter, true))
            ActivateInitialAccelerationY = bActiveY;
        attribute = element.Attribute("UnitY");
        if (attribute != null)
            InitialAccelerationYUnit = attribute.Value;
        attribute = element.Attribute("Y");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out double aY, MessageDisplayType.MLCenter, true))
            InitialAccelerationY = UnitsConverter.ConvertToDefaultUnits(InitialAccelerationYUnit, aY);

        attribute = element.Attribute("ActivateZ");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool bActiveZ, MessageDisplayType.MLCenter, true))
            ActivateInitialAccelerationZ = bActiveZ;
        attribute = element.Attribute("UnitZ");
        if (attribute != null)
            InitialAccelerationZUnit = attribute.Value;
        attribute = element.Attribute("Z");
        if (attribute != null && ParserHelper.TryParse(attribute.Value, out double aZ, MessageDisplayType.MLCenter, true))
            InitialAccelerationZ = UnitsConverter.ConvertToDefaultUnits(InitialAccelerationZUnit, aZ);
    }
}
