using AtenaStudio.Common;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// INITIAL_TEMPERATURE condition.
    /// </summary>
    /// <remarks>
    /// May be applied to geometry object (GmObject) only and depends on DimensionalityType of the object.
    /// </remarks>
    [SerializeName("AmInitialTemperature")]
    [ClassDisplayString("Initial temperature condition")]
    public sealed class AmInitialTemperature : AmCondition
    {
        #region Fields
        /// <summary>
        /// The temperature, constant and coefficients are held in default units. The unit strings
        /// only govern display and storage.
        /// </summary>
        private double _initialTemperature;
        private bool _activateLinearArray;
        private double _constant;
        private double _coefficientX;
        private double _coefficientY;
        private double _coefficientZ;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AmInitialTemperature class.
        /// </summary>
        public AmInitialTemperature(ConditionSubject subjectType)
            : base(subjectType, ConditionType.InitialTemperature)
        {
            // The graphics symbol type is fixed by the condition type and does not depend on the
            // subject.
            SymbolType = GraphicsSymbols.GraphicsSymbolType.InitialTemperature;
        }

        /// <summary>
        /// Initializes a new instance of the AmInitialTemperature class as a copy of the specified condition.
        /// </summary>
        public AmInitialTemperature(AmInitialTemperature initialTemperature, CloneTypes cloneType)
            : base(initialTemperature, cloneType)
        {
            // Field copy from the source condition. The unit strings are copied as well, because
            // display and serialization convert through them.
            this._initialTemperature = initialTemperature.InitialTemperature;
            this._activateLinearArray = initialTemperature.ActivateLinearArray;
            this._constant = initialTemperature.Constant;
            this._coefficientX = initialTemperature.CoefficientX;
            this._coefficientY = initialTemperature.CoefficientY;
            this._coefficientZ = initialTemperature.CoefficientZ;

            InitialTemperatureUnit = initialTemperature.InitialTemperatureUnit;
            CoordinateUnits = initialTemperature.CoordinateUnits;
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
        public override bool KeepFrontViewOfSymbol => true;
        /// <summary>
        /// Gets or sets the initial temperature.
        /// </summary>
        public double InitialTemperature
        {
            get { return _initialTemperature; }
            set
            {
                // BaseParameters shows the temperature, so a change is raised for it only when the
                // value actually changed.
                if (SetProperty(ref _initialTemperature, value, () => InitialTemperature))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        /// <summary>
        /// Gets or sets the condition ActivateLinearArray.
        /// </summary>
        public bool ActivateLinearArray
        {
            get { return _activateLinearArray; }
            set { SetProperty(ref _activateLinearArray, value, () => ActivateLinearArray); }
        }
        /// <summary>
        /// Gets or sets the condition Constant.
        /// </summary>
        public double Constant
        {
            get { return _constant; }
            set { SetProperty(ref _constant, value, () => Constant); }
        }
        /// <summary>
        /// Gets or sets the condition CoefficientX.
        /// </summary>
        public double CoefficientX
        {
            get { return _coefficientX; }
            set { SetProperty(ref _coefficientX, value, () => CoefficientX); }
        }
        /// <summary>
        /// Gets or sets the condition CoefficientY.
        /// </summary>
        public double CoefficientY
        {
            get { return _coefficientY; }
            set { SetProperty(ref _coefficientY, value, () => CoefficientY); }
        }
        /// <summary>
        /// Gets or sets the condition CoefficientZ.
        /// </summary>
        public double CoefficientZ
        {
            get { return _coefficientZ; }
            set { SetProperty(ref _coefficientZ, value, () => CoefficientZ); }
        }

        /// <summary>
        /// Gets or sets the initial temperature units.
        /// </summary>
        public string InitialTemperatureUnit { get; set; }

        /// <summary>
        /// Gets or sets the units of coordinates.
        /// </summary>
        public string CoordinateUnits { get; set; }


        /// <inheritdoc/>
        public override string BaseParameters
        {
            get
            {
                // Shown as "T=<value> <unit>": the value is in the user's temperature unit and
                // uses the view number format, not the input format.
                string iT = UnitsConverter.ConvertToUserUnits(InitialTemperatureUnit, InitialTemperature).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + InitialTemperatureUnit;
                return "T=" + iT;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets initial validation rules.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            // The base rules are set first, and this condition's rules are appended after them.
            _rules.Append(AmConditionConstants.RulesInitialTemperature);
        }

        /// <summary>
        /// Sets localized labels associated with data model properties.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

            // Labels are registered only for these three properties. The others keep whatever
            // labels the base class provides.
            _propertyLabels[nameof(InitialTemperature)] = Localization.Analysis.InitialTemperature;

            _propertyLabels[nameof(ActivateLinearArray)] = Localization.Analysis.LinearArray;

            _propertyLabels[nameof(CoordinateUnits)] = Localization.Analysis.CoordinateUnits;
        }

        /// <summary>
        /// Sets default property values.
        /// </summary>
        protected override void SetDefault()
        {
            // All defaults come from one set, whatever the subject type.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialTemperature);
        }

        /// <summary>
        /// Creates deep copy of the current instance.
        /// </summary>
        /// <returns>The exact copy of the current instance.</returns>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmInitialTemperature(this, cloneType);
        }

        /// <summary>
        /// Generates formatted condition parameters.
        /// </summary>
        /// <returns>The generated data in .inp format.</returns>
        public override string InpString()
        {
            // The load-case section gets nothing from this condition. Its commands are written by
            // InpStringBeforeLC instead.
            return "";

        }

        public override string InpStringBeforeLC() {
            // Builds the text written ahead of the load cases.
            var sb = new StringBuilder();

            // The comment line carries the condition name to identify the block in the generated
            // input.
            sb.FormatAppendLine("// Initial condition \"{0}\"", Name);

            string format = ProjectSettings.Instance.InpValuesFormat;       // Using invariant due to the formatting: (sInitTemp == 80)

            // Geometry is ordered by Id, so the generated text does not depend on the order of
            // assignment.
            foreach (var gmObject in AssignedGeometry.OrderBy(g => g.Id))
            {

                // A selection-only condition, or an object that has an element type, gets a
                // temperature command. Anything else gets the missing-element-type output instead.
                if (this.CanAssignOnlyToSelection || gmObject.ElementType != null)
                {
                    // RE element types are selected through an element group range; all other
                    // objects use their selection name.
                    if (gmObject.ElementType is ElementTypes.REType)
                    {
                        sb.FormatInvariantAppend("NODAL TEMPERATURE SETTING SELECTION \"$N$ME{0}\"",
                            GetElementGroupRange(gmObject));
                    }
                    else
                    { 
                        sb.FormatInvariantAppend("NODAL TEMPERATURE SETTING SELECTION \"{0}\"",
                        gmObject.SelectionNameT(CanAssignOnlyToSelection));
                    }
                    // The base temperature is converted to input units once and reused by every
                    // term below.
                    double initTemp = UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", InitialTemperature);

                    if (ActivateLinearArray)
                    {
                        // Factor for one inverse coordinate unit in the base system. It turns a
                        // per-coordinate-unit coefficient into a per-base-length one.
                        double units = UnitsConverter.Convert("LENGTH_DEPENDENCY", CoordinateUnits + "^-1", 1, PreProject.Instance.UnitsBaseSystem);
                        // Each term is scaled by initTemp. For example, with initTemp 20, Constant
                        // 1, CoefficientX 0.5 and a factor of 1, this writes const 20 and coeff_x
                        // 10.
                        double dConst = initTemp * UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", Constant);
                        double dCoefX = (units * initTemp) * UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", CoefficientX);
                        double dCoefY = (units * initTemp) * UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", CoefficientY);
                        sb.FormatInvariantAppend(" const {0:" + format + "} coeff_x {1:" + format + "} coeff_y {2:" + format + "} ",
                            dConst,
                            dCoefX,
                            dCoefY);

                        // coeff_z is written only in 3D. The line is terminated in either case.
                        if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        {
                            double dCoefZ = (units * initTemp) * UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", CoefficientZ);
                            sb.FormatInvariantAppendLine("coeff_z {0:" + format + "}",
                                dCoefZ);
                        }
                        else
                        {
                            sb.AppendLine();
                        }
                    }
                    else
                    {
                        // Without the linear array, only the constant temperature is written and
                        // the line ends.
                        sb.FormatInvariantAppendLine(" const {0:" + format + "}", initTemp);
                    }
                    // The generate command keyword depends on the analysis type: coupled thermal
                    // sequence analysis uses GENERATE_TEMP.
                    if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
                    {
                        sb.AppendLine("GENERATE_TEMP ; ");
                    }
                    else
                    {
                        sb.AppendLine("GENERATE_TEMPERATURE ; ");
                    }
                }
                else
                {
                    // Objects with no element type are reported through the shared
                    // missing-element-type output, not skipped silently.
                    InpStringMissingElType(gmObject, sb, true);
                }
            }


            return sb.ToString();
        }

        /// <summary>
        /// Performs serialization to the output stream using the specified XML writer.
        /// </summary>
        /// <param name="writer">The XML writer to use.</param>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from SerializeName, so the saved files keep
            // "AmInitialTemperature" whatever the class is called.
            var nameAttrib = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), inherit: true);
            writer.WriteStartElement(nameAttrib.Name);

            // The base attributes are written inside the same element, ahead of this condition's
            // own attributes.
            base.Serialize(writer);

            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("InitialTemperature", UnitsConverter.ConvertToUserUnits(InitialTemperatureUnit, InitialTemperature).ToInvariantString());
            writer.WriteAttributeString("InitialTemperatureUnit", InitialTemperatureUnit.ToString());
            writer.WriteAttributeString("ActivateLinearArray", ActivateLinearArray.ToString());

            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("Constant", UnitsConverter.ConvertToUserUnits(InitialTemperatureUnit, Constant).ToInvariantString());


            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("CoefficientX", UnitsConverter.ConvertToUserUnits(InitialTemperatureUnit, CoefficientX).ToInvariantString());

            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("CoefficientY", UnitsConverter.ConvertToUserUnits(InitialTemperatureUnit, CoefficientY).ToInvariantString());

            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("CoefficientZ", UnitsConverter.ConvertToUserUnits(InitialTemperatureUnit, CoefficientZ).ToInvariantString());


            // The coordinate unit is saved as text, with no conversion.
            writer.WriteAttributeString("CoordinateUnits", CoordinateUnits.ToString());



            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a new instance from the specified xml element.
        /// </summary>
        /// <param name="element">The xml element to read data from.</param>
        /// <returns>If succeeds, a new instance with the loaded data. Otherwise returns <c>null</c>.</returns>
        public static AmInitialTemperature DeserializeFromProject(XElement element)
        {
            // A missing or unreadable subject type yields null rather than a partly built
            // condition.
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType))
            {
                return null;
            }

            var condition = new AmInitialTemperature(subjectType);
            // The new instance gets its defaults first. Attributes found in the XML then overwrite
            // them.
            condition.DeserializeFrom(element);

            return condition;
        }

        /// <summary>
        /// Performs deserialization of the instance from the specified xml element.
        /// </summary>
        /// <param name="element">The xml element to read data from.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attr;

            #region InitialTemperature

            // Deserialize InitialTemperature units.
            attr = element.Attribute("InitialTemperatureUnit");
            // The temperature unit must be read first, because every temperature-valued attribute
            // below is converted from it.
            if (attr != null)
            {
                InitialTemperatureUnit = attr.Value;
            }

            // Deserialize InitialTemperature. This data is stored only in user units and later re-calculates on load to default units:
            attr = element.Attribute("InitialTemperature");
            // A missing attribute, or one that fails to parse, leaves the default value. Parse
            // failures are only logged.
            if (attr != null && attr.Value.TryParse(out double valInitTemp, MessageDisplayType.MLCenter))
            {
                // The stored value is in user units and is converted back to default units here.
                InitialTemperature = UnitsConverter.ConvertToDefaultUnits(this.InitialTemperatureUnit, valInitTemp);
            }

            //Deserialize LinearArray flag
            attr = element.Attribute("ActivateLinearArray");
            if (attr != null && attr.Value.TryParse(out bool flagLA, MessageDisplayType.MLCenter, true))
            {
                ActivateLinearArray = flagLA;
            }

            //DeserializeConstant
            attr = element.Attribute("Constant");
            if (attr != null && attr.Value.TryParse(out double valConst, MessageDisplayType.MLCenter))
            {
                // Constant and all three coefficients are converted through the temperature unit,
                // matching how Serialize wrote them.
                Constant = UnitsConverter.ConvertToDefaultUnits(this.InitialTemperatureUnit, valConst);
            }

            //Deserialize CoefX
            attr = element.Attribute("CoefficientX");
            if (attr != null && attr.Value.TryParse(out double valCoefX, MessageDisplayType.MLCenter))
            {
                CoefficientX = UnitsConverter.ConvertToDefaultUnits(this.InitialTemperatureUnit, valCoefX);
            }

            //Deserialize CoefY
            attr = element.Attribute("CoefficientY");
            if (attr != null && attr.Value.TryParse(out double valCoefY, MessageDisplayType.MLCenter))
            {
                CoefficientY = UnitsConverter.ConvertToDefaultUnits(this.InitialTemperatureUnit, valCoefY);
            }

            //Deserialize CoefZ
            attr = element.Attribute("CoefficientZ");
            if (attr != null && attr.Value.TryParse(out double valCoefZ, MessageDisplayType.MLCenter))
            {
                CoefficientZ = UnitsConverter.ConvertToDefaultUnits(this.InitialTemperatureUnit, valCoefZ);
            }

            //Deserialize Coord units
            attr = element.Attribute("CoordinateUnits");
            if (attr != null)
            {
                // The coordinate unit is read last because none of the conversions in this method
                // depend on it.
                this.CoordinateUnits = attr.Value;
            }

            #endregion
        }
        #endregion
    }
}
