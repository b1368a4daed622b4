/*
 * Models a humidity increment applied as a condition to assigned geometry, built on AmCondition
 * with ConditionType.Humidity. Property setters go through SetProperty, and the Humidity and
 * HumidityUnit setters also refresh BaseParameters so the summary text follows the value and its
 * unit. InpString writes one LOAD HUMIDITY line per assigned geometry item. When
 * ActivateLinearArray is set, that line also carries a constant and per-coordinate coefficients.
 * Serialize writes values in user units of HumidityUnit, and DeserializeFrom reads that unit first
 * and converts back, so both sides must agree on attribute names and unit handling.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Serialize reads this SerializeName attribute at run time to name the XML element it writes.
    /// </summary>
    [SerializeName("AmHumidity")]
    [ClassDisplayString("Humidity condition")]
    public sealed class AmHumidity : AmCondition
    {
        /// <summary>
        /// Held in default units; it is converted to user units only for display and for saving.
        /// </summary>
        private double _humidity;
        /// <summary>
        /// When true, InpString writes const and coeff_x/coeff_y (and coeff_z in 3D) before VALUE.
        /// </summary>
        private bool _activateLinearArray;
        private double _constant;
        private double _coefficientX;
        private double _coefficientY;
        private double _coefficientZ;
        /// <summary>
        /// Unit name used to display and convert Humidity, Constant and all three coefficients when
        /// saving and loading.
        /// </summary>
        private string _humidityUnit;


        #region Constructor

        public AmHumidity(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Humidity)
        {
            SymbolType = GraphicsSymbolType.Humidity;
        }

        /// <summary>
        /// Backing fields are copied directly, so these assignments raise no change notifications.
        /// Only HumidityUnit goes through its setter, which can also refresh BaseParameters.
        /// CoordinateUnits is an auto-property and is copied as is.
        /// </summary>
        public AmHumidity(AmHumidity humidity, CloneTypes cloneType)
            : base(humidity, cloneType)
        {
            _humidity = humidity.Humidity;
            _activateLinearArray = humidity.ActivateLinearArray;
            _constant = humidity.Constant;
            _coefficientX = humidity.CoefficientX;
            _coefficientY = humidity.CoefficientY;
            _coefficientZ = humidity.CoefficientZ;
            HumidityUnit = humidity.HumidityUnit;
            CoordinateUnits = humidity.CoordinateUnits;
        }

        #endregion

        public double Humidity
        {
            get => _humidity;
            set
            {
                // BaseParameters is built from Humidity, so its change is raised only when
                // SetProperty reports that the value actually changed.
                if (SetProperty(ref _humidity, value, nameof(Humidity)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        public bool ActivateLinearArray
        {
            get => _activateLinearArray;
            set
            {
                SetProperty(ref _activateLinearArray, value, nameof(ActivateLinearArray));
            }
        }

        public double Constant
        {
            get => _constant;
            set
            {
                SetProperty(ref _constant, value, nameof(Constant));
            }
        }

        public double CoefficientX
        {
            get => _coefficientX;
            set
            {
                SetProperty(ref _coefficientX, value, nameof(CoefficientX));
            }
        }

        public double CoefficientY
        {
            get => _coefficientY;
            set
            {
                SetProperty(ref _coefficientY, value, nameof(CoefficientY));
            }
        }

        public double CoefficientZ
        {
            get => _coefficientZ;
            set
            {
                SetProperty(ref _coefficientZ, value, nameof(CoefficientZ));
            }
        }
        public string HumidityUnit
        {
            get => _humidityUnit;
            set
            {
                // The unit appears in BaseParameters and drives its conversion, so the summary is
                // refreshed on a unit change as well.
                if (SetProperty(ref _humidityUnit, value, nameof(HumidityUnit)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Length unit the coefficients refer to; InpString turns it into an inverse-length
        /// conversion factor. As an auto-property it raises no change notification.
        /// </summary>
        public string CoordinateUnits { get; set; }

        public override string BaseParameters
        {
            get
            {
                // The value is shown in user units of HumidityUnit with the view format, then the
                // unit name; e.g. a value converting to 5 with unit U reads "Δh=5 U".
                string humidity = $"{UnitsConverter.ConvertToUserUnits(HumidityUnit, Humidity).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)} {HumidityUnit}";
               
                return $"Δh={humidity}";
            }
        }

        protected override void SetRules()
        {
            base.SetRules();
            // Humidity rules are appended after the base condition's rules, so the base rules come
            // first.
            _rules.Append(AmConditionConstants.RulesHumidity);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(Humidity)] = Analysis.HumidityIncrement;
            _propertyLabels[nameof(ActivateLinearArray)] = Analysis.LinearArray;
            _propertyLabels[nameof(Constant)] = Analysis.Constant;
            _propertyLabels[nameof(CoordinateUnits)] = Analysis.CoordinateUnits;
        }

        protected override void SetDefault()
        {
            // Defaults come from the shared humidity default table rather than from field
            // initializers.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesHumidity);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmHumidity(this, cloneType);
        }

        public override string InpString()
        {
            var gm = new StringBuilder();
            // The header is written first, then one line per assigned item.
            InpStringHeader(ConditionType,gm);
            string loadHumidityFormat = ProjectSettings.Instance.InpValuesFormat;
            // Ordering by Id gives the same output whatever order the geometry was assigned in.
            foreach (var item in AssignedGeometry.OrderBy(g => g.Id))
            {
                // Items without an element type get the output of InpStringMissingElType instead
                // of a load line.
                if (item.ElementType != null)
                {
                    gm.FormatInvariantAppend("   LOAD HUMIDITY GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" ", item.SelectionNameG(CanAssignOnlyToSelection), item.SelectionNameE(CanAssignOnlyToSelection));
                    if (ActivateLinearArray)
                    {
                        // Factor converting one unit of CoordinateUnits^-1 into the project base
                        // system; the coefficients are per length, so each is scaled by it after
                        // the percent conversion. E.g. a factor of 0.01 and a converted
                        // CoefficientX of 2 give coeff_x 0.02.
                        var coefConversion = UnitsConverter.Convert("LENGTH_DEPENDENCY", $"{CoordinateUnits}^-1", 1, PreProject.Instance.UnitsBaseSystem);

                        // The constant has no length dependency, so it gets no coordinate factor.
                        double con = UnitsConverter.ConvertToInp("PERCENT", Constant);
                        double coefx = coefConversion * UnitsConverter.ConvertToInp("PERCENT", CoefficientX);
                        double coefy = coefConversion * UnitsConverter.ConvertToInp("PERCENT", CoefficientY);
                        // Doubled braces survive interpolation as placeholders, so with a format
                        // F3 the text becomes "const {0:F3} ..." before FormatInvariantAppend
                        // fills it. The trailing space separates the next token.
                        gm.FormatInvariantAppend($"const {{0:{loadHumidityFormat}}} coeff_x {{1:{loadHumidityFormat}}} coeff_y {{2:{loadHumidityFormat}}} ", con, coefx, coefy);

                        // coeff_z is added only in 3D. It has no trailing space, but the VALUE
                        // text below starts with one.
                        if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        {
                            double coefz = coefConversion * UnitsConverter.ConvertToInp("PERCENT", CoefficientZ);
                            gm.FormatInvariantAppend($"coeff_z {{0:{loadHumidityFormat}}}", coefz);
                        }
                    }
                    // Written for every item with an element type, and it ends the line, so any
                    // linear terms sit between the selections and VALUE.
                    gm.FormatInvariantAppendLine($" VALUE {{0:{loadHumidityFormat}}}", UnitsConverter.ConvertToInp("PERCENT", Humidity));
                }
                else
                {
                    InpStringMissingElType(item, gm);
                }
            }
            return gm.ToString();
        }

        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            // Base attributes are written inside this element before the humidity-specific ones.
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            // Values are stored in user units of HumidityUnit, matching the ConvertToDefaultUnits
            // calls in DeserializeFrom. The coefficients use the humidity unit too, not a length
            // unit.
            writer.WriteAttributeString(nameof(Humidity),UnitsConverter.ConvertToUserUnits(HumidityUnit, Humidity).ToInvariantString());
            writer.WriteAttributeString(nameof(HumidityUnit), HumidityUnit.ToString());
            writer.WriteAttributeString(nameof(ActivateLinearArray), ActivateLinearArray.ToString());
            writer.WriteAttributeString(nameof(Constant), UnitsConverter.ConvertToUserUnits(HumidityUnit, Constant).ToInvariantString());
            writer.WriteAttributeString(nameof(CoefficientX), UnitsConverter.ConvertToUserUnits(HumidityUnit, CoefficientX).ToInvariantString());
            writer.WriteAttributeString(nameof(CoefficientY), UnitsConverter.ConvertToUserUnits(HumidityUnit, CoefficientY).ToInvariantString());
            writer.WriteAttributeString(nameof(CoefficientZ), UnitsConverter.ConvertToUserUnits(HumidityUnit, CoefficientZ).ToInvariantString());
            writer.WriteAttributeString(nameof(CoordinateUnits), CoordinateUnits.ToString());
            writer.WriteEndElement();
        }

        public new static AmHumidity DeserializeFromProject(XElement element)
        {
            // Returns null when the subject cannot be read, so callers must handle a null result.
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subject))
            {
                return null;
            }
            var humidity = new AmHumidity(subject);
            humidity.DeserializeFrom(element);
            return humidity;
        }

        /// <summary>
        /// Missing or unparsable attributes leave the current value, e.g. a default, unchanged.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // The unit must be read first because every numeric value below is converted with it.
            // Reading it later would convert with the previous unit.
            var attribute = element.Attribute(nameof(HumidityUnit));
            if (attribute != null)
            {
                HumidityUnit = attribute.Value;
            }
            attribute = element.Attribute(nameof(Humidity));
            if (attribute != null && attribute.Value.TryParse(out double humidity))
            {
                Humidity = UnitsConverter.ConvertToDefaultUnits(HumidityUnit,humidity);
            }
            attribute = element.Attribute(nameof(ActivateLinearArray));
            if (attribute != null && attribute.Value.TryParse(out bool activateLinearArray))
            {
                ActivateLinearArray = activateLinearArray;
            }
            attribute = element.Attribute(nameof(Constant));
            if (attribute != null && attribute.Value.TryParse(out double constant))
            {
                Constant = UnitsConverter.ConvertToDefaultUnits(HumidityUnit,constant);
            }
            attribute = element.Attribute(nameof(CoefficientX));
            if (attribute != null && attribute.Value.TryParse(out double coefficientX))
            {
                CoefficientX = UnitsConverter.ConvertToDefaultUnits(HumidityUnit,coefficientX);
            }
            attribute = element.Attribute(nameof(CoefficientY));
            if (attribute != null && attribute.Value.TryParse(out double coefficientY))
            {
                CoefficientY = UnitsConverter.ConvertToDefaultUnits(HumidityUnit,coefficientY);
            }
            attribute = element.Attribute(nameof(CoefficientZ));
            if (attribute != null && attribute.Value.TryParse(out double coefficientZ))
            {
                CoefficientZ = UnitsConverter.ConvertToDefaultUnits(HumidityUnit,coefficientZ);
            }
            attribute = element.Attribute(nameof(CoordinateUnits));
            if (attribute != null)
            {
                CoordinateUnits = attribute.Value;
            }
        }
    }
}
