/*
 * Holds a temperature-increment condition for assigned geometry, with an option to vary the
 * increment linearly with the coordinates. Values are stored in default units. BaseParameters and
 * Serialize convert them to the user unit named by TemperatureUnit, and DeserializeFrom converts
 * them back after reading that unit first. InpString writes one LOAD TEMPERATURE command per
 * assigned object, taken in Id order. Each command adds the linear-array terms when they are
 * enabled and always ends with VALUE. The copy constructor and CreateClone are the cloning path,
 * and DeserializeFromProject builds a fresh instance and then fills it through DeserializeFrom.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using AtenaStudio.Common;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor;
    using CALMENO.GeometryLibrary;

    /// <summary>
    /// Temperature condition.
    /// </summary>
    [SerializeNameAttribute(nameof(AmTemperature))]
    [ClassDisplayStringAttribute("Temperature condition")]
    public sealed class AmTemperature : AmCondition
    {
        #region Fields

        /// <summary>
        /// Increment in default units; Serialize and BaseParameters convert it with
        /// TemperatureUnit, and DeserializeFrom converts it back with the same unit.
        /// </summary>
        private double _temperature;
        private bool _activateLinearArray;
        /// <summary>
        /// Constant term of the linear distribution; InpString writes it only while
        /// ActivateLinearArray is true, converted as a temperature difference.
        /// </summary>
        private double _constant;
        /// <summary>
        /// Per-axis gradients, read as values per CoordinateUnits; the Z gradient reaches the input
        /// file only in a 3D project.
        /// </summary>
        private double _coefficientX;
        private double _coefficientY;
        private double _coefficientZ;
        /// <summary>
        /// Unit name used to convert Temperature, Constant and all three coefficients between
        /// stored and user values, so changing it changes how those values are shown and saved.
        /// </summary>
        private string _temperatureUnit;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AmTemperature" /> class.
        /// </summary>
        /// <param name="subjectType">Subject type.</param>
        public AmTemperature(ConditionSubject subjectType) : base(subjectType, ConditionType.Temperature)
        {
            // Chooses the graphics symbol drawn for this condition; the copy constructor leaves
            // this to the base copy.
            this.SymbolType = GraphicsSymbolType.Temperature;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmTemperature" /> class.
        /// </summary>
        /// <param name="temperature">Copied temperature.</param>
        /// <param name="cloneType">Specifies type of clone.</param>
        public AmTemperature(AmTemperature temperature, CloneTypes cloneType) : base(temperature, cloneType)
        {
            // Values are written straight to the backing fields, so cloning raises no change
            // notifications for them; only the TemperatureUnit setter can notify, and only when
            // the unit differs.
            this._temperature = temperature.Temperature;
            this._activateLinearArray = temperature.ActivateLinearArray;
            this._constant = temperature.Constant;
            this._coefficientX = temperature.CoefficientX;
            this._coefficientY = temperature.CoefficientY;
            this._coefficientZ = temperature.CoefficientZ;
            this.TemperatureUnit = temperature.TemperatureUnit;
            // CoordinateUnits is an auto-property, so copying it raises no notification.
            this.CoordinateUnits = temperature.CoordinateUnits;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a value indicating whether keeps front view of symbol when rotated.
        /// </summary>
        /// <value><c>true</c> if [keep front view of symbol]; otherwise, <c>false</c>.</value>
        public override bool KeepFrontViewOfSymbol
        {
            get
            {
                // Returns true for every temperature condition, whatever the view.
                return true;
            }
        }
        /// <summary>
        /// Gets or sets the temperature.
        /// </summary>
        /// <value>
        /// The temperature.
        /// </value>
        public double Temperature
        {
            get
            {
                return this._temperature;
            }

            set
            {
                // The extra notification fires only when SetProperty reports that the stored value
                // changed, so setting an equal value leaves BaseParameters alone.
                if (this.SetProperty(ref this._temperature, value))
                {
                    // BaseParameters is computed from Temperature and TemperatureUnit, so views
                    // bound to it must be told to re-read it.
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether activate linear array.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate linear array]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateLinearArray
        {
            get
            {
                return this._activateLinearArray;
            }

            set
            {
                // No BaseParameters notification is raised here because the summary text shows
                // only the temperature.
                this.SetProperty(ref this._activateLinearArray, value);
            }
        }

        /// <summary>
        /// Gets or sets the constant.
        /// </summary>
        /// <value>
        /// The constant.
        /// </value>
        public double Constant
        {
            get
            {
                return this._constant;
            }

            set
            {
                this.SetProperty(ref this._constant, value);
            }
        }

        /// <summary>
        /// Gets or sets the coefficient X.
        /// </summary>
        /// <value>
        /// The coefficient X.
        /// </value>
        public double CoefficientX
        {
            get
            {
                return this._coefficientX;
            }

            set
            {
                this.SetProperty(ref this._coefficientX, value);
            }
        }

        /// <summary>
        /// Gets or sets the coefficient Y.
        /// </summary>
        /// <value>
        /// The coefficient Y.
        /// </value>
        public double CoefficientY
        {
            get
            {
                return this._coefficientY;
            }

            set
            {
                this.SetProperty(ref this._coefficientY, value);
            }
        }

        /// <summary>
        /// Gets or sets the coefficient Z.
        /// </summary>
        /// <value>
        /// The coefficient Z.
        /// </value>
        public double CoefficientZ
        {
            get
            {
                return this._coefficientZ;
            }

            set
            {
                this.SetProperty(ref this._coefficientZ, value);
            }
        }

        /// <summary>
        /// Gets or sets the temperature unit.
        /// </summary>
        /// <value>
        /// The temperature unit.
        /// </value>
        public string TemperatureUnit
        {
            get
            {
                return this._temperatureUnit;
            }

            set
            {
                // A new unit changes both the converted number and the unit text in
                // BaseParameters.
                if (this.SetProperty(ref this._temperatureUnit, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the coordinate units.
        /// </summary>
        /// <value>
        /// The coordinate units.
        /// </value>
        public string CoordinateUnits { get; set; }

        /// <summary>
        /// The base condition parameters.
        /// </summary>
        /// <value>
        /// The base parameters.
        /// </value>
        public override string BaseParameters
        {
            get
            {
                // Example: if the conversion gives 20 and TemperatureUnit is "K", the result is
                // "ΔT=20 K", with the number formatted by ViewValuesFormat in invariant culture.
                string temperature = UnitsConverter.ConvertToUserUnits(this.TemperatureUnit, this.Temperature).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + 
                    " " + this.TemperatureUnit;
                return "ΔT=" + temperature;
            }
        }
        #endregion Properties

        #region Methods

        #region Override Methods

        /// <summary>
        /// Sets the rules.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            // The temperature rules are appended after the base rules, so both sets apply.
            this._rules.Append(AmConditionConstants.RulesTemperature);
        }

        /// <summary>
        /// Sets the labels.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            // Labels are keyed by property name, so renaming a property also requires changing the
            // key here.
            this._propertyLabels[nameof(this.Temperature)] = Localization.Analysis.TemperatureIncrement;
            this._propertyLabels[nameof(this.ActivateLinearArray)] = Localization.Analysis.LinearArray;
            this._propertyLabels[nameof(this.Constant)] = Localization.Analysis.Constant;
            this._propertyLabels[nameof(this.CoordinateUnits)] = Localization.Analysis.CoordinateUnits;
        }

        /// <summary>
        /// Sets the default values.
        /// </summary>
        protected override void SetDefault()
        {
            // The temperature default set is used instead of calling the base method.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesTemperature);
        }

        /// <summary>
        /// Creates the clone.
        /// </summary>
        /// <param name="cloneType">Specifies type of clone.</param>
        /// <returns>Clone instance.</returns>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // Delegates to the copy constructor so that all temperature fields and units travel
            // with the clone.
            return new AmTemperature(this, cloneType);
        }

        /// <summary>
        /// Get condition in inp format.
        /// </summary>
        /// <returns>Inp string.</returns>
        public override string InpString()
        {
            StringBuilder sb = new StringBuilder();
            // The header goes first, and each assigned object then adds its own command line below
            // it.
            this.InpStringHeader(this.ConditionType, sb);

            // Output
            string inpFormat = ProjectSettings.Instance.InpValuesFormat;
            // Sorting by Id keeps the command order stable between exports, whatever the order of
            // the assigned collection.
            foreach (GmObject go in this.AssignedGeometry.OrderBy(g => g.Id))
            {
                // Without an element type, and unless the condition may target selections only,
                // the object gets a missing-type entry and no load line.
                if (!this.CanAssignOnlyToSelection && go.ElementType == null)
                {
                    this.InpStringMissingElType(go, sb);
                    continue;
                }

                // Objects with an REType element type are addressed by element group range; all
                // other objects are addressed by their geometry and element selection names.
                if (go.ElementType is REType)
                {
                    sb.FormatInvariantAppend("   LOAD TEMPERATURE GROUP {0}", this.GetElementGroupRange(go));
                }
                else
                {
                    sb.FormatInvariantAppend("   LOAD TEMPERATURE GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" ", go.SelectionNameG(this.CanAssignOnlyToSelection), go.SelectionNameE(this.CanAssignOnlyToSelection));
                }

                // With the linear array on, the line carries const, coeff_x and coeff_y (plus
                // coeff_z in 3D) before VALUE.
                if (this.ActivateLinearArray)
                {
                    // Converts one inverse coordinate unit into the base unit system. If this
                    // factor were 1000, a gradient of 0.002 per coordinate unit would be written
                    // as 2 per base length, after the temperature-difference conversion.
                    double coordinateUnitsFactor = UnitsConverter.Convert("LENGTH_DEPENDENCY", this.CoordinateUnits + "^-1", 1, PreProject.Instance.UnitsBaseSystem);
                    // Uses the temperature-difference quantity, so the constant is scaled like the
                    // increment itself; it is not multiplied by the coordinate factor.
                    double constant = UnitsConverter.ConvertToInp("DELTA_UNIT_TEMPERATURE", this.Constant);
                    double coefficientX = coordinateUnitsFactor * UnitsConverter.ConvertToInp("DELTA_UNIT_TEMPERATURE", this.CoefficientX);
                    double coefficientY = coordinateUnitsFactor * UnitsConverter.ConvertToInp("DELTA_UNIT_TEMPERATURE", this.CoefficientY);

                    // inpFormat is spliced into each placeholder, so one format string governs all
                    // three numbers.
                    sb.FormatInvariantAppend(
                        " const {0:" + inpFormat + "} coeff_x {1:" + inpFormat + "} coeff_y {2:" + inpFormat + "} ",
                        constant,
                        coefficientX,
                        coefficientY);

                    // The Z gradient is written only for a 3D project; a 2D export leaves it out
                    // even when it is nonzero.
                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                    {
                        double coefficientZ = coordinateUnitsFactor * UnitsConverter.ConvertToInp("DELTA_UNIT_TEMPERATURE", this.CoefficientZ);
                        // The doubled braces in the interpolated string leave a literal
                        // "{0:format}" placeholder, which FormatInvariantAppend then fills with
                        // coefficientZ.
                        sb.FormatInvariantAppend($"coeff_z {{0:{inpFormat}}}", coefficientZ);
                    }
                }

                // Every emitted command ends with VALUE and a line break, whether the linear array
                // is on or off.
                sb.FormatInvariantAppendLine(" VALUE {0:" + inpFormat + "}", UnitsConverter.ConvertToInp("DELTA_UNIT_TEMPERATURE", this.Temperature));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serializes object to XML.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type, here
            // AmTemperature, which must match what the loader expects.
            SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(sna.Name);

            base.Serialize(writer);
            // Values are written in user units, so the unit written next is needed to read them
            // back.
            writer.WriteAttributeString("Temperature", UnitsConverter.ConvertToUserUnits(this.TemperatureUnit, this.Temperature).ToInvariantString());
            // Calling ToString requires TemperatureUnit, and CoordinateUnits below, to be non-null
            // when saving.
            writer.WriteAttributeString("TemperatureUnit", this.TemperatureUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArray", this.ActivateLinearArray.ToString());
            // The constant and the coefficients are converted with TemperatureUnit just as
            // Temperature is, and DeserializeFrom reverses them with the same unit.
            writer.WriteAttributeString("Constant", UnitsConverter.ConvertToUserUnits(this.TemperatureUnit, this.Constant).ToInvariantString());
            writer.WriteAttributeString("CoefficientX", UnitsConverter.ConvertToUserUnits(this.TemperatureUnit, this.CoefficientX).ToInvariantString());
            writer.WriteAttributeString("CoefficientY", UnitsConverter.ConvertToUserUnits(this.TemperatureUnit, this.CoefficientY).ToInvariantString());
            writer.WriteAttributeString("CoefficientZ", UnitsConverter.ConvertToUserUnits(this.TemperatureUnit, this.CoefficientZ).ToInvariantString());
            writer.WriteAttributeString("CoordinateUnits", this.CoordinateUnits.ToString());

            writer.WriteEndElement();
        }
        #endregion Override Methods
        #region Static Methods

        /// <summary>
        /// Deserializes the specified node.
        /// </summary>
        /// <param name="element">XElement node.</param>
        /// <returns>Deserialized instance.</returns>
        public static AmTemperature DeserializeFromProject(XElement element)
        {
            ConditionSubject subject;
            // Returns null, and creates no instance, when the constructor arguments cannot be read
            // from the element.
            if (!TryDeserializeConstructorParameters(element, out subject))
            {
                return null;
            }

            AmTemperature instance = new AmTemperature(subject);
            // The subject-only constructor runs first, and then every stored attribute is applied
            // through DeserializeFrom.
            instance.DeserializeFrom(element);
            return instance;
        }

        /// <summary>
        /// Deserializes the specified node.
        /// </summary>
        /// <param name="element">XElement node.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // The unit is read before any value because each value below is converted from that
            // unit. When the unit attribute is missing, the unit already on the instance is used.
            XAttribute attribute = element.Attribute("TemperatureUnit");
            if (attribute != null)
            {
                this.TemperatureUnit = attribute.Value;
            }

            attribute = element.Attribute("Temperature");
            double val;
            // A missing or unparsable attribute leaves the current value unchanged instead of
            // failing.
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out val))
            {
                this.Temperature = UnitsConverter.ConvertToDefaultUnits(this.TemperatureUnit, val);
            }
            attribute = element.Attribute("ActivateLinearArray");
            bool boolVal;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out boolVal))
            {
                this.ActivateLinearArray = boolVal;
            }
            attribute = element.Attribute("Constant");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out val))
            {
                this.Constant = UnitsConverter.ConvertToDefaultUnits(this.TemperatureUnit, val);
            }
            attribute = element.Attribute("CoefficientX");
            double vX;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out vX))
            {
                this.CoefficientX = UnitsConverter.ConvertToDefaultUnits(this.TemperatureUnit, vX);
            }
            attribute = element.Attribute("CoefficientY");
            double vY;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out vY))
            {
                this.CoefficientY = UnitsConverter.ConvertToDefaultUnits(this.TemperatureUnit, vY);
            }
            attribute = element.Attribute("CoefficientZ");
            double vZ;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out vZ))
            {
                this.CoefficientZ = UnitsConverter.ConvertToDefaultUnits(this.TemperatureUnit, vZ);
            }

            // CoordinateUnits is taken as the raw string, with no conversion.
            attribute = element.Attribute("CoordinateUnits");
            if (attribute != null)
            {
                this.CoordinateUnits = attribute.Value;
            }
        }

        #endregion Static Methods
        #endregion Methods
    }
}
