/*
 * Models an initial humidity condition assigned to geometry, built on AmCondition with
 * ConditionType.InitialHumidity. Its input-file text comes from InpStringBeforeLC, which writes a
 * NODAL HUMIDITY SETTING line and a generate command for each assigned item, while InpString
 * returns an empty string. With ActivateLinearArray set, the constant and the coordinate
 * coefficients are all multiplied by the converted initial humidity. Serialize and DeserializeFrom
 * round-trip values through user units of InitialHumidityUnit, and on load the unit is read before
 * any number.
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
    [SerializeName("AmInitialHumidity")]
    [ClassDisplayString("Initial humidity condition")]
    public sealed class AmInitialHumidity : AmCondition
    {
        /// <summary>
        /// Held in default units; it is converted to user units only for display and for saving.
        /// </summary>
        private double _initialHumidity;
        private bool _activateLinearArray;
        private double _constant;
        private double _coefficientX;
        private double _coefficientY;
        private double _coefficientZ;
        /// <summary>
        /// Unit name used to display and convert InitialHumidity, Constant and all three
        /// coefficients when saving and loading.
        /// </summary>
        private string _initialHumidityUnit;


        #region Constructor

        public AmInitialHumidity(ConditionSubject subjectType)
            : base(subjectType, ConditionType.InitialHumidity)
        {
            SymbolType = GraphicsSymbolType.InitialHumidity;
        }

        /// <summary>
        /// Backing fields are copied directly without notifications. Only InitialHumidityUnit goes
        /// through its setter, and CoordinateUnits is copied as is.
        /// </summary>
        public AmInitialHumidity(AmInitialHumidity initialHumidity, CloneTypes cloneType)
            : base(initialHumidity, cloneType)
        {
            _initialHumidity = initialHumidity.InitialHumidity;
            _activateLinearArray = initialHumidity.ActivateLinearArray;
            _constant = initialHumidity.Constant;
            _coefficientX = initialHumidity.CoefficientX;
            _coefficientY = initialHumidity.CoefficientY;
            _coefficientZ = initialHumidity.CoefficientZ;
            InitialHumidityUnit = initialHumidity.InitialHumidityUnit;
            CoordinateUnits = initialHumidity.CoordinateUnits;

        }

        #endregion


        /// <summary>
        /// Overridden to true for this condition; what that means for the drawn symbol is decided
        /// by the base.
        /// </summary>
        public override bool KeepFrontViewOfSymbol => true;

        public double InitialHumidity
        {
            get => _initialHumidity;
            set
            {
                // BaseParameters is built from InitialHumidity, so it is refreshed only when
                // SetProperty reports a real change.
                if (SetProperty(ref _initialHumidity, value,nameof(InitialHumidity)))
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
                SetProperty(ref _constant, value,nameof(Constant));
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
        public string InitialHumidityUnit
        {
            get => _initialHumidityUnit;
            set
            {
                if (SetProperty(ref _initialHumidityUnit, value, nameof(InitialHumidityUnit)))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Length unit the coefficients refer to; InpStringBeforeLC turns it into an inverse-length
        /// factor. It raises no change notification.
        /// </summary>
        public string CoordinateUnits { get; set; }

        public override string BaseParameters
        {
            get
            {
                // Same pattern as the humidity load but with the prefix "h="; e.g. a value
                // converting to 60 with unit U reads "h=60 U".
                string humidity = $"{UnitsConverter.ConvertToUserUnits(InitialHumidityUnit, InitialHumidity).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)} {InitialHumidityUnit}";
                return $"h={humidity}";
            }
        }


        protected override void SetRules()
        {
            base.SetRules();
            // Initial humidity rules are appended after the base condition's rules.
            _rules.Append(AmConditionConstants.RulesInitialHumidity);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(InitialHumidity)] = Analysis.InitialHumidity;
            _propertyLabels[nameof(ActivateLinearArray)] = Analysis.LinearArray;
            _propertyLabels[nameof(CoordinateUnits)] = Analysis.CoordinateUnits;
        }

        protected override void SetDefault()
        {
            // Defaults come from the shared initial humidity default table.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesInitialHumidity);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmInitialHumidity(this, cloneType);
        }

        /// <summary>
        /// Returns an empty string, so this condition adds no text through InpString; its output is
        /// built in InpStringBeforeLC.
        /// </summary>
        public override string InpString()
        {
            return "";
        }

        public override string InpStringBeforeLC()
        {
            var gm = new StringBuilder();
            // A comment line naming the condition is written once, before the per-item lines.
            gm.FormatAppendLine("// Initial condition \"{0}\"", Name);
            string nodalHumidityFormat = ProjectSettings.Instance.InpValuesFormat;

            // Ordering by Id gives the same output whatever order the geometry was assigned in.
            foreach (var item in AssignedGeometry.OrderBy(g => g.Id))
            {
                if (item.ElementType != null)
                {
                    // The selection name comes from SelectionNameT with a true flag, not the group
                    // and element names used by the humidity load.
                    gm.FormatInvariantAppend("NODAL HUMIDITY SETTING SELECTION \"{0}\" ", item.SelectionNameT(CanAssignOnlyToSelection, true));
                    // Converted once and reused: it is the plain const value and the multiplier of
                    // every linear term.
                    double iniHum = UnitsConverter.ConvertToInp("PERCENT", InitialHumidity);
                    if (ActivateLinearArray)
                    {
                        // Factor converting one unit of CoordinateUnits^-1 into the project base
                        // system; it scales each coordinate coefficient, not the constant.
                        var coefConversion = UnitsConverter.Convert("LENGTH_DEPENDENCY", $"{CoordinateUnits}^-1", 1, PreProject.Instance.UnitsBaseSystem);
                        // Linear terms are relative to the initial humidity. E.g. iniHum 0.8 with
                        // a converted Constant of 1 gives const 0.8, and with a factor of 1 a
                        // converted CoefficientX of 0.5 gives coeff_x 0.4.
                        double con = iniHum * UnitsConverter.ConvertToInp("PERCENT", Constant);
                        double coefx = coefConversion * iniHum * UnitsConverter.ConvertToInp("PERCENT", CoefficientX);
                        double coefy = coefConversion * iniHum * UnitsConverter.ConvertToInp("PERCENT", CoefficientY);
                        // Append is used here, not AppendLine, so the line stays open for coeff_z
                        // in 3D. In 2D the line is ended below.
                        gm.FormatInvariantAppend($"const {{0:{nodalHumidityFormat}}} coeff_x {{1:{nodalHumidityFormat}}} coeff_y {{2:{nodalHumidityFormat}}} ", con, coefx, coefy);

                        if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        {
                            double coefz = coefConversion * iniHum * UnitsConverter.ConvertToInp("PERCENT", CoefficientZ);
                            gm.FormatInvariantAppendLine($"coeff_z {{0:{nodalHumidityFormat}}}", coefz);
                        }
                        else
                        {
                            gm.AppendLine();
                        }
                    }
                    else
                    {
                        // Without the linear array, the initial humidity itself is written as the
                        // constant and the line is ended.
                        gm.FormatInvariantAppendLine($"const {{0:{nodalHumidityFormat}}}", iniHum);
                    }

                    // A generate command follows each setting line: GENERATE_H for a transport
                    // analysis, GENERATE_HUMIDITY for any other analysis type.
                    if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
                        gm.AppendLine("GENERATE_H ; ");
                    else
                        gm.AppendLine("GENERATE_HUMIDITY ; ");
                }
                else
                {
                    // Items without an element type get the output of InpStringMissingElType and
                    // no setting or generate line.
                    InpStringMissingElType(item, gm);
                }
            }
            return gm.ToString();
        }

        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            // Values are stored in user units of InitialHumidityUnit, matching the
            // ConvertToDefaultUnits calls in DeserializeFrom. The coefficients use the humidity
            // unit as well.
            writer.WriteAttributeString(nameof(InitialHumidity),UnitsConverter.ConvertToUserUnits(InitialHumidityUnit, InitialHumidity).ToInvariantString());
            writer.WriteAttributeString(nameof(InitialHumidityUnit), InitialHumidityUnit.ToString());
            writer.WriteAttributeString(nameof(ActivateLinearArray), ActivateLinearArray.ToString());
            writer.WriteAttributeString(nameof(Constant), UnitsConverter.ConvertToUserUnits(InitialHumidityUnit, Constant).ToInvariantString());
            writer.WriteAttributeString(nameof(CoefficientX), UnitsConverter.ConvertToUserUnits(InitialHumidityUnit, CoefficientX).ToInvariantString());
            writer.WriteAttributeString(nameof(CoefficientY), UnitsConverter.ConvertToUserUnits(InitialHumidityUnit, CoefficientY).ToInvariantString());
            writer.WriteAttributeString(nameof(CoefficientZ), UnitsConverter.ConvertToUserUnits(InitialHumidityUnit, CoefficientZ).ToInvariantString());
            writer.WriteAttributeString(nameof(CoordinateUnits), CoordinateUnits.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the subject cannot be read; otherwise the new object is built from the
        /// subject and then filled from the same element.
        /// </summary>
        public new static AmInitialHumidity DeserializeFromProject(XElement element)
        {
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subject))
            {
                return null;
            }
            var ih = new AmInitialHumidity(subject);
            ih.DeserializeFrom(element);
            return ih;
        }

        /// <summary>
        /// Missing or unparsable attributes leave the current value, e.g. a default, unchanged.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // The unit must be read first because every numeric value below is converted with it.
            var attribute = element.Attribute(nameof(InitialHumidityUnit));
            if (attribute != null)
            {
                InitialHumidityUnit = attribute.Value;
            }
            attribute = element.Attribute(nameof(InitialHumidity));
            if (attribute != null && attribute.Value.TryParse(out double initialHumidity))
            {
                InitialHumidity = UnitsConverter.ConvertToDefaultUnits(InitialHumidityUnit,initialHumidity);
            }
            attribute = element.Attribute(nameof(ActivateLinearArray));
            if (attribute != null && attribute.Value.TryParse(out bool activateLinearArray))
            {
                ActivateLinearArray = activateLinearArray;
            }
            attribute = element.Attribute(nameof(Constant));
            if (attribute != null && attribute.Value.TryParse(out double constant))
            {
                Constant = UnitsConverter.ConvertToDefaultUnits(InitialHumidityUnit, constant);
            }
            attribute = element.Attribute(nameof(CoefficientX));
            if (attribute != null && attribute.Value.TryParse(out double coefficientX))
            {
                CoefficientX = UnitsConverter.ConvertToDefaultUnits(InitialHumidityUnit, coefficientX);
            }
            attribute = element.Attribute(nameof(CoefficientY));
            if (attribute != null && attribute.Value.TryParse(out double coefficientY))
            {
                CoefficientY = UnitsConverter.ConvertToDefaultUnits(InitialHumidityUnit, coefficientY);
            }
            attribute = element.Attribute(nameof(CoefficientZ));
            if (attribute != null && attribute.Value.TryParse(out double coefficientZ))
            {
                CoefficientZ = UnitsConverter.ConvertToDefaultUnits(InitialHumidityUnit, coefficientZ);
            }
            attribute = element.Attribute(nameof(CoordinateUnits));
            if (attribute != null)
            {
                CoordinateUnits = attribute.Value;
            }
        }
    }
}
