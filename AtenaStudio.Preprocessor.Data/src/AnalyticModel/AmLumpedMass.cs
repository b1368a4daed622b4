using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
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
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Class with Analyses Model - Lumped Mass Condition data
    /// </summary>
    [SerializeName("AmLumpedMass")]
    [ClassDisplayString("Lumped mass condition")]
    public sealed class AmLumpedMass : AmCondition
    {
        #region Private fields

        private bool _activateLumpedMassX;
        private bool _activateLumpedMassY;
        private bool _activateLumpedMassZ;
        private double _lumpedMassX;
        private double _lumpedMassY;
        private double _lumpedMassZ;
        private string _lumpedMassXUnit;
        private string _lumpedMassYUnit;
        private string _lumpedMassZUnit;

        #endregion

        #region Constructor
        /// <summary>
        /// Create a new instance of AmLumpedMass
        /// </summary>
        public AmLumpedMass(ConditionSubject subjectType)
            : base(subjectType, ConditionType.LumpedMass)
        {
            // Every new instance is drawn with the lumped-mass symbol, whatever its subject type.
            SymbolType = GraphicsSymbolType.LumpedMass;
        }

        /// <summary>
        /// Create a copy of the specific lumped mass object
        /// </summary>
        public AmLumpedMass(AmLumpedMass lumpedMass, CloneTypes cloneType)
            : base(lumpedMass, cloneType)
        {
            // Fields are set directly, so copying the values and flags raises no change
            // notification.
            _activateLumpedMassX = lumpedMass.ActivateLumpedMassX;
            _activateLumpedMassY = lumpedMass.ActivateLumpedMassY;
            _activateLumpedMassZ = lumpedMass.ActivateLumpedMassZ;
            _lumpedMassX = lumpedMass.LumpedMassX;
            _lumpedMassY = lumpedMass.LumpedMassY;
            _lumpedMassZ = lumpedMass.LumpedMassZ;
            // Units go through their setters instead, so each one that changes raises
            // notifications for itself and for BaseParameters.
            LumpedMassXUnit = lumpedMass.LumpedMassXUnit;
            LumpedMassYUnit = lumpedMass.LumpedMassYUnit;
            LumpedMassZUnit = lumpedMass.LumpedMassZUnit;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Get the default unit of the lumped mass
        /// </summary>
        public string DefaultMassUnit => UnitsConverter.GetDefaultUnitsFor("MASS");

        /// <summary>
        /// The flag for the lumped mass on X
        /// </summary>
        public bool ActivateLumpedMassX
        {
            get => _activateLumpedMassX;
            set
            {
                // SetProperty returns true only when the value actually changed, so the summary is
                // refreshed only on a real change.
                if (SetProperty(ref _activateLumpedMassX, value))
                {
                    // BaseParameters is built from every flag, value and unit, so any change to
                    // one of them must refresh it.
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The flag for the lumped mass on Y
        /// </summary>
        public bool ActivateLumpedMassY
        {
            get => _activateLumpedMassY;
            set
            {
                if (SetProperty(ref _activateLumpedMassY, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The flag for the lumped mass on Z
        /// </summary>
        public bool ActivateLumpedMassZ
        {
            get => _activateLumpedMassZ;
            set
            {
                if (SetProperty(ref _activateLumpedMassZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The lumped mass in the x-direction
        /// </summary>
        public double LumpedMassX
        {
            get => _lumpedMassX;
            set
            {
                if (SetProperty(ref _lumpedMassX, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The lumped mass in the y-direction
        /// </summary>
        public double LumpedMassY
        {
            get => _lumpedMassY;
            set
            {
                if (SetProperty(ref _lumpedMassY, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The lumped mass in the z-direction
        /// </summary>
        public double LumpedMassZ
        {
            get => _lumpedMassZ;
            set
            {
                if (SetProperty(ref _lumpedMassZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The unit for the lumped mass in the x-direction
        /// </summary>
        public string LumpedMassXUnit
        {
            get => _lumpedMassXUnit;
            set
            {
                if (SetProperty(ref _lumpedMassXUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The unit for the lumped mass in the y-direction
        /// </summary>
        public string LumpedMassYUnit
        {
            get => _lumpedMassYUnit;
            set
            {
                if (SetProperty(ref _lumpedMassYUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// The unit for the lumped mass in the z-direction
        /// </summary>
        public string LumpedMassZUnit
        {
            get => _lumpedMassZUnit;
            set
            {
                if (SetProperty(ref _lumpedMassZUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Get the vectors in the direction of the lumped mass
        /// </summary>
        public override List<CcVector3d> VectorDirections =>
            SetupVectorDirections(ActivateLumpedMassX, ActivateLumpedMassY, ActivateLumpedMassZ, LumpedMassX, LumpedMassY, LumpedMassZ);

        /// <summary>
        /// Returns the base parameters of LumpedMassX, LumpedMassY, LumpedMassZ with values and units
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                // Values are kept in default units and converted to the user's unit of that axis
                // only for display.
                var massX = UnitsConverter.ConvertToUserUnits(LumpedMassXUnit, LumpedMassX).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(LumpedMassXUnit);
                var massY = UnitsConverter.ConvertToUserUnits(LumpedMassYUnit, LumpedMassY).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(LumpedMassYUnit);
                var massZ = UnitsConverter.ConvertToUserUnits(LumpedMassZUnit, LumpedMassZ).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + ConvertHelper.ReplacePowerOfBySpecialChar(LumpedMassZUnit);

                // Only active axes appear. With X and Y active the result is "X=2 kg, Y=3 kg, "
                // and the trim below removes the trailing separator. With no axis active the
                // result is an empty string.
                var s = $"{(ActivateLumpedMassX ? "X=" + massX + ", " : string.Empty)}{(ActivateLumpedMassY ? "Y=" + massY + ", " : string.Empty)}{(ActivateLumpedMassZ ? "Z=" + massZ + "," : string.Empty)}";

                // Removes whatever mix of trailing commas and spaces is left by the last active
                // axis, whichever axis that is.
                s = s.TrimEnd(',', ' ');

                return s;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Setup rules for this condition
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            // Lumped-mass rules are appended after the base rules, so the base rules must be set
            // first.
            _rules.Append(AmConditionConstants.RulesLumpedMass);
        }

        /// <summary>
        /// Setup labels for the different properties in the <see cref="AmLumpedMass"/> object.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(LumpedMassX)] = Analysis.LumpedMassX;
            _propertyLabels[nameof(LumpedMassY)] = Analysis.LumpedMassY;
            _propertyLabels[nameof(LumpedMassZ)] = Analysis.LumpedMassZ;
        }

        /// <summary>
        /// Assign default values
        /// </summary>
        protected override void SetDefault()
        {
            // Defaults come from the lumped-mass default table rather than from the field initial
            // values.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesLumpedMass);
        }

        /// <summary>
        /// Creates a copy of the <see cref="AmLumpedMass"/> object.
        /// </summary>
        /// <param name="cloneType"> The type of a clone to be created <see cref="CloneTypes"/> </param>
        /// <returns>Cloned object of the current instance of <see cref="AmLumpedMass"/> </returns>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmLumpedMass(this, cloneType);
        }

        /// <summary>
        /// Gets the string that is in the input file for the current object
        /// </summary>
        /// <returns>A Lumped Mass Condition command in the input file</returns>
        public override string InpString()
        {
            var sb = new StringBuilder();
            // The header is written even when no geometry is assigned, so the result is never
            // empty.
            InpStringHeader(ConditionType, sb);
            var format = ProjectSettings.Instance.InpValuesFormat;

            // Ordering by Id keeps the generated input stable between runs for the same model.
            foreach (var element in AssignedGeometry.OrderBy(g => g.Id))
            {
                // Lines are produced only for vertex subjects. Any other subject type contributes
                // only the header.
                if (SubjectType == ConditionSubject.Point)
                {
                    // An inactive axis or a zero value writes no line. dof 1, 2 and 3 correspond to X, Y and Z.
                    if (ActivateLumpedMassX && LumpedMassX != default)
                    {
                        // The stored value is in default MASS units, so it is converted with the
                        // MASS quantity and not with the per-axis unit.
                        sb.FormatInvariantAppendLine("   LOAD TYPE LUMPED_MASS SIMPLE SELECTION \"{0}\" dof 1 VALUE {1:" + format + "}", element.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("MASS", LumpedMassX));
                    }

                    if (ActivateLumpedMassY && LumpedMassY != default)
                    {
                        sb.FormatInvariantAppendLine("   LOAD TYPE LUMPED_MASS SIMPLE SELECTION \"{0}\" dof 2 VALUE {1:" + format + "}", element.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("MASS", LumpedMassY));
                    }

                    if (ActivateLumpedMassZ && LumpedMassZ != default)
                    {
                        sb.FormatInvariantAppendLine("   LOAD TYPE LUMPED_MASS SIMPLE SELECTION \"{0}\" dof 3 VALUE {1:" + format + "}", element.SelectionName(CanAssignOnlyToSelection), UnitsConverter.ConvertToInp("MASS", LumpedMassZ));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Serialize the given input into the XML-document
        /// </summary>
        /// <param name="writer"></param>
        public override void Serialize(XmlWriter writer)
        {
            //create start tag for the object
            var serializeAtt = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            // The element name comes from the SerializeName attribute on the class, and
            // DeserializeFromProject must read that same name back.
            writer.WriteStartElement(serializeAtt.Name);

            //add the common items name and id
            base.Serialize(writer);

            // All three axes are written whether or not they are active, so inactive values are
            // kept in the file too.
            writer.WriteAttributeString("ActivateX", ActivateLumpedMassX.ToString());
            // Values are written in the axis's own unit and in invariant culture. DeserializeFrom
            // converts them back using the UnitX attribute written next to them.
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(LumpedMassXUnit, LumpedMassX).ToInvariantString());
            writer.WriteAttributeString("UnitX", LumpedMassXUnit.ToString());

            writer.WriteAttributeString("ActivateY", ActivateLumpedMassY.ToString());
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(LumpedMassYUnit, LumpedMassY).ToInvariantString());
            writer.WriteAttributeString("UnitY", LumpedMassYUnit.ToString());

            writer.WriteAttributeString("ActivateZ", ActivateLumpedMassZ.ToString());
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(LumpedMassZUnit, LumpedMassZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", LumpedMassZUnit.ToString());
            //close the object tag
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize element from XLinqDocument into a LumpedMass object.
        /// </summary>
        public static AmLumpedMass DeserializeFromProject(XElement element)
        {
            // An element without a subject type gives null instead of a half-built condition, so
            // callers must check for null.
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType))
            {
                // No type has been defined in the deserialization element.
                return null;
            }

            // The constructor only sets the subject and symbol. Everything else comes from
            // DeserializeFrom.
            var lm = new AmLumpedMass(subjectType);

            lm.DeserializeFrom(element);

            return lm;
        }

        /// <summary>
        /// Deserialize from serialized element.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            // Common items such as name and id are read first, which matches the order in
            // Serialize.
            base.DeserializeFrom(element);

            var att = element.Attribute("ActivateX");
            // When the flag is missing or cannot be parsed, the current flag is kept and any parse
            // failure is logged.
            if (att != null && ParserHelper.TryParse(att.Value, out bool ActivateX, MessageDisplayType.MLCenter))
            {
                ActivateLumpedMassX = ActivateX;
            }

            // A value and unit are read only for an active axis. An inactive axis keeps its
            // default value and unit.
            if (ActivateLumpedMassX)
            {
                // The unit has to be read before the value, because the value is converted from
                // this unit. When UnitX is missing, the current X unit is used for the conversion.
                att = element.Attribute("UnitX");
                if (att != null)
                {
                    LumpedMassXUnit = att.Value;
                }

                att = element.Attribute("X");
                if (att != null && ParserHelper.TryParse(att.Value, out double lumpedMassX, MessageDisplayType.MLCenter))
                {
                    // This is the reverse of the conversion in Serialize. For example, a value
                    // written as 2 in the user's unit is stored back as the equivalent amount in
                    // default MASS units.
                    LumpedMassX = UnitsConverter.ConvertToDefaultUnits(LumpedMassXUnit, lumpedMassX);
                }
            }

            att = element.Attribute("ActivateY");
            if (att != null && ParserHelper.TryParse(att.Value, out bool ActivateY, MessageDisplayType.MLCenter))
            {
                ActivateLumpedMassY = ActivateY;
            }

            // Same order as for X: flag, then unit, then value.
            if (ActivateLumpedMassY)
            {
                att = element.Attribute("UnitY");
                if (att != null)
                {
                    LumpedMassYUnit = att.Value;
                }

                att = element.Attribute("Y");
                if (att != null && ParserHelper.TryParse(att.Value, out double lumpedMassY, MessageDisplayType.MLCenter))
                {
                    LumpedMassY = UnitsConverter.ConvertToDefaultUnits(LumpedMassYUnit, lumpedMassY);
                }
            }

            att = element.Attribute("ActivateZ");
            if (att != null && ParserHelper.TryParse(att.Value, out bool ActivateZ, MessageDisplayType.MLCenter))
            {
                ActivateLumpedMassZ = ActivateZ;
            }

            // Same order as for X: flag, then unit, then value.
            if (ActivateLumpedMassZ)
            {
                att = element.Attribute("UnitZ");
                if (att != null)
                {
                    LumpedMassZUnit = att.Value;
                }

                att = element.Attribute("Z");
                if (att != null && ParserHelper.TryParse(att.Value, out double lumpedMassZ, MessageDisplayType.MLCenter))
                {
                    LumpedMassZ = UnitsConverter.ConvertToDefaultUnits(LumpedMassZUnit, lumpedMassZ);
                }
            }
        }
        #endregion
    }
}
