/*
 * Holds a weight (body load) condition with separate X, Y and Z specific-weight components. Each
 * component has its own enable flag and its own unit. The components are stored in default units
 * and are converted to the matching unit for the BaseParameters summary and for XML.
 * DeserializeFrom reads each unit before its value so that it can convert back. VectorDirections
 * builds the displayed arrows from the flags and values. InpString writes one LOAD BODY line per
 * enabled axis for each assigned object, in Id order. Each line uses either an element-group range
 * or named selections, and Z is written only in 3D projects.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    using System;
    using System.Collections.Generic;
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
    using Python.Runtime;
    using CALMENO.GeometryLibrary;

    /// <summary>
    /// Weight condition.
    /// </summary>
    [SerializeNameAttribute(nameof(AmWeight))]
    [ClassDisplayStringAttribute("Weight condition")]
    public sealed class AmWeight : AmCondition
    {
        #region Fields

        /// <summary>
        /// Each flag controls whether its axis appears in the summary text, in the visual vectors
        /// and in the input file.
        /// </summary>
        private bool _activateWeightX;
        private bool _activateWeightY;
        private bool _activateWeightZ;
        /// <summary>
        /// Components are stored in default units; each is converted with its own WeightXUnit,
        /// WeightYUnit or WeightZUnit.
        /// </summary>
        private double _weightX;
        private double _weightY;
        private double _weightZ;
        private string _direction_for_BODY_LOAD;
        private string _weightXUnit;
        private string _weightYUnit;
        private string _weightZUnit;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AmWeight" /> class.
        /// </summary>
        /// <param name="subjectType">Subject type.</param>
        public AmWeight(ConditionSubject subjectType) : base(subjectType, ConditionType.Weight)
        {
            // Chooses the graphics symbol drawn for this condition.
            this.SymbolType = GraphicsSymbolType.Weight;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmWeight" /> class.
        /// </summary>
        /// <param name="weight">Copied weight.</param>
        /// <param name="cloneType">Specifies type of clone.</param>
        public AmWeight(AmWeight weight, CloneTypes cloneType) : base(weight, cloneType)
        {
            // Flags and values are copied straight into fields, so cloning raises no notifications
            // for them; the unit setters notify BaseParameters only when a unit actually changes.
            this._activateWeightX = weight.ActivateWeightX;
            this._activateWeightY = weight.ActivateWeightY;
            this._activateWeightZ = weight.ActivateWeightZ;
            this._weightX = weight.WeightX;
            this._weightY = weight.WeightY;
            this._weightZ = weight.WeightZ;
            this.WeightXUnit = weight.WeightXUnit;
            this.WeightYUnit = weight.WeightYUnit;
            this.WeightZUnit = weight.WeightZUnit;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether activate weight X.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate weight X]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateWeightX
        {
            get
            {
                return this._activateWeightX;
            }

            set
            {
                // Turning an axis on or off adds or removes its entry in BaseParameters, so views
                // bound to that summary are notified.
                if (this.SetProperty(ref this._activateWeightX, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether activate weight Y.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate weight Y]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateWeightY
        {
            get
            {
                return this._activateWeightY;
            }

            set
            {
                if (this.SetProperty(ref this._activateWeightY, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether activate weight Z.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate weight Z]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateWeightZ
        {
            get
            {
                return this._activateWeightZ;
            }

            set
            {
                if (this.SetProperty(ref this._activateWeightZ, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight X.
        /// </summary>
        /// <value>
        /// The weight X.
        /// </value>
        public double WeightX
        {
            get
            {
                return this._weightX;
            }

            set
            {
                // A changed component changes its number in the summary, so BaseParameters is
                // re-announced only when SetProperty reports a change.
                if (this.SetProperty(ref this._weightX, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight Y.
        /// </summary>
        /// <value>
        /// The weight Y.
        /// </value>
        public double WeightY
        {
            get
            {
                return this._weightY;
            }

            set
            {
                if (this.SetProperty(ref this._weightY, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight Z.
        /// </summary>
        /// <value>
        /// The weight Z.
        /// </value>
        public double WeightZ
        {
            get
            {
                return this._weightZ;
            }

            set
            {
                if (this.SetProperty(ref this._weightZ, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the direction_for_BODY_LOAD.
        /// </summary>
        /// <value>
        /// The direction_for_BODY_LOAD.
        /// </value>
        public string Direction_for_BODY_LOAD
        {
            get
            {
                return this._direction_for_BODY_LOAD;
            }

            set
            {
                // This setter only stores the value; no summary notification is raised.
                this.SetProperty(ref this._direction_for_BODY_LOAD, value);
            }
        }

        /// <summary>
        /// Gets or sets the weight X unit.
        /// </summary>
        /// <value>
        /// The weight X unit.
        /// </value>
        public string WeightXUnit
        {
            get
            {
                return this._weightXUnit;
            }

            set
            {
                // A unit change alters both the converted number and the unit text for this axis
                // in the summary.
                if (this.SetProperty(ref this._weightXUnit, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight Y unit.
        /// </summary>
        /// <value>
        /// The weight Y unit.
        /// </value>
        public string WeightYUnit
        {
            get
            {
                return this._weightYUnit;
            }

            set
            {
                if (this.SetProperty(ref this._weightYUnit, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight Z unit.
        /// </summary>
        /// <value>
        /// The weight Z unit.
        /// </value>
        public string WeightZUnit
        {
            get
            {
                return this._weightZUnit;
            }

            set
            {
                if (this.SetProperty(ref this._weightZUnit, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// List of vectors to be visualized.
        /// </summary>
        /// <value>
        /// The vector directions.
        /// </value>
        public override List<CcVector3d> VectorDirections
        {
            get
            {
                // Rebuilt on every read from the current flags and values, so the list follows
                // edits without being cached.
                return this.SetupVectorDirections(this.ActivateWeightX, this.ActivateWeightY, this.ActivateWeightZ, this.WeightX, this.WeightY, this.WeightZ);
            }
        }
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
                // Each axis is converted to its own unit and suffixed with its unit text, after
                // ConvertHelper rewrites the power notation; all three strings are built even for
                // inactive axes.
                string x = UnitsConverter.ConvertToUserUnits(this.WeightXUnit, this.WeightX).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)
                    + " " + ConvertHelper.ReplacePowerOfBySpecialChar(this.WeightXUnit);
                string y = UnitsConverter.ConvertToUserUnits(this.WeightYUnit, this.WeightY).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)
                    + " " + ConvertHelper.ReplacePowerOfBySpecialChar(this.WeightYUnit);
                string z = UnitsConverter.ConvertToUserUnits(this.WeightZUnit, this.WeightZ).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)
                    + " " + ConvertHelper.ReplacePowerOfBySpecialChar(this.WeightZUnit);

                // Only active axes are included. With Y and Z active, giving "Y=-10 u, " and "Z=5
                // u,", TrimEnd strips the trailing comma and space, leaving "Y=-10 u, Z=5 u"; with
                // no axis active the result is empty.
                return string.Format("{0}{1}{2}",
                    this.ActivateWeightX ? "X=" + x + ", " : string.Empty,
                    this.ActivateWeightY ? "Y=" + y + ", " : string.Empty,
                    this.ActivateWeightZ ? "Z=" + z + "," : string.Empty).TrimEnd(',', ' ');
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
            // The weight rules are appended after the base rules, so both sets apply.
            this._rules.Append(AmConditionConstants.RulesWeight);
        }

        /// <summary>
        /// Sets the labels.
        /// </summary>
        protected override void SetLabels()
        {
            // Adds no labels beyond those set by the base class.
            base.SetLabels();
        }

        /// <summary>
        /// Sets the default values.
        /// </summary>
        protected override void SetDefault()
        {
            // The weight default set is used instead of calling the base method.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesWeight);
        }

        /// <summary>
        /// Creates the clone.
        /// </summary>
        /// <param name="cloneType">Specifies type of clone.</param>
        /// <returns>Clone instance.</returns>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // Delegates to the copy constructor so that the flags, values and units travel with
            // the clone.
            return new AmWeight(this, cloneType);
        }

        /// <summary>
        /// Get condition in inp format.
        /// </summary>
        /// <returns>Inp string.</returns>
        public override string InpString()
        {
            StringBuilder sb = new StringBuilder();
            // The header is written once, and each object then adds zero to three load lines.
            this.InpStringHeader(this.ConditionType, sb);

            string inpFormat = ProjectSettings.Instance.InpValuesFormat;
            // Sorting by Id keeps the line order stable between exports.
            foreach (GmObject go in this.AssignedGeometry.OrderBy(g => g.Id))
            {
                // Without an element type, and unless selection-only assignment is allowed, the
                // object gets a missing-type entry and no load lines.
                if (!this.CanAssignOnlyToSelection && go.ElementType == null)
                {
                    this.InpStringMissingElType(go, sb);
                    continue;
                }

                // The group range spans four groups after the element type's base id; for a base
                // id of 100 it becomes GROUP 101 TO 104. Both ends fall back to 0 when there is no
                // element type, which can happen here only in selection-only mode.
                int fromGroupId = go.ElementType != null ? go.ElementType.BaseInpGroupId + 1 : 0;
                int toGroupId = go.ElementType != null ? go.ElementType.BaseInpGroupId + 4 : 0;
                // Selection-based lines get INSIDE_T_TDT_ONLY only when the object has a
                // construction process, while the group-range form below always includes it.
                string insideString = go.ConstructionProcess != null ? "INSIDE_T_TDT_ONLY " : string.Empty;

                // Each active axis produces its own line, written in the order X, Y, Z.
                if (this.ActivateWeightX)
                {
                    // A solid macro element without an analytic selection is addressed by group
                    // range; every other object is addressed by its geometry and element selection
                    // names.
                    if (go is GmMacroElementSolid && go.AmSelection == null)
                    {
                        // The value is converted as a specific weight into input-file units, then
                        // formatted with inpFormat.
                        sb.FormatInvariantAppendLine("   LOAD BODY GROUP {0} TO {1} INSIDE_T_TDT_ONLY VALUE {2} {3:" + inpFormat + "}", fromGroupId, toGroupId, "X", UnitsConverter.ConvertToInp("SPECIFIC_WEIGHT", this.WeightX));
                    }
                    else
                    {
                        // Placeholder {4} (the optional INSIDE_T_TDT_ONLY text) sits before VALUE,
                        // although it is the last argument; its own trailing space separates it
                        // from VALUE.
                        sb.FormatInvariantAppendLine("   LOAD BODY GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {4}VALUE {2} {3:" + inpFormat + "}",
                            go.SelectionNameG(this.CanAssignOnlyToSelection), go.SelectionNameE(this.CanAssignOnlyToSelection), "X", UnitsConverter.ConvertToInp("SPECIFIC_WEIGHT", this.WeightX), insideString);
                    }
                }

                if (this.ActivateWeightY)
                {
                    if (go is GmMacroElementSolid && go.AmSelection == null)
                    {
                        sb.FormatInvariantAppendLine("   LOAD BODY GROUP {0} TO {1} INSIDE_T_TDT_ONLY VALUE {2} {3:" + inpFormat + "}", fromGroupId, toGroupId, "Y", UnitsConverter.ConvertToInp("SPECIFIC_WEIGHT", this.WeightY));
                    }
                    else
                    {
                        sb.FormatInvariantAppendLine("   LOAD BODY GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {4}VALUE {2} {3:" + inpFormat + "}",
                            go.SelectionNameG(this.CanAssignOnlyToSelection), go.SelectionNameE(this.CanAssignOnlyToSelection), "Y", UnitsConverter.ConvertToInp("SPECIFIC_WEIGHT", this.WeightY), insideString);
                    }
                }

                // Z is exported only for 3D projects; in 2D an active Z component still shows in
                // the summary and in the vectors, but it produces no line.
                if (this.ActivateWeightZ && PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    if (go is GmMacroElementSolid && go.AmSelection == null)
                    {
                        sb.FormatInvariantAppendLine("   LOAD BODY GROUP {0} TO {1} INSIDE_T_TDT_ONLY VALUE {2} {3:" + inpFormat + "}", fromGroupId, toGroupId, "Z", UnitsConverter.ConvertToInp("SPECIFIC_WEIGHT", this.WeightZ));
                    }
                    else
                    {
                        sb.FormatInvariantAppendLine("   LOAD BODY GROUP SELECTION \"{0}\" ELEMENT SELECTION \"{1}\" {4}VALUE {2} {3:" + inpFormat + "}",
                            go.SelectionNameG(this.CanAssignOnlyToSelection), go.SelectionNameE(this.CanAssignOnlyToSelection), "Z", UnitsConverter.ConvertToInp("SPECIFIC_WEIGHT", this.WeightZ), insideString);
                    }
                }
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
            // AmWeight.
            SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(sna.Name);

            base.Serialize(writer);
            // Attributes use short names (ActivateX, X, UnitX and so on), and DeserializeFrom must
            // read exactly these names.
            writer.WriteAttributeString("ActivateX", this.ActivateWeightX.ToString());
            // Values are saved in user units, and the unit beside each value is what lets
            // DeserializeFrom convert it back.
            writer.WriteAttributeString("X", UnitsConverter.ConvertToUserUnits(this.WeightXUnit, this.WeightX).ToInvariantString());
            // Calling ToString requires every axis unit to be non-null when saving, including the
            // units of inactive axes.
            writer.WriteAttributeString("UnitX", this.WeightXUnit.ToString());
            writer.WriteAttributeString("ActivateY", this.ActivateWeightY.ToString());
            writer.WriteAttributeString("Y", UnitsConverter.ConvertToUserUnits(this.WeightYUnit, this.WeightY).ToInvariantString());
            writer.WriteAttributeString("UnitY", this.WeightYUnit.ToString());
            writer.WriteAttributeString("ActivateZ", this.ActivateWeightZ.ToString());
            writer.WriteAttributeString("Z", UnitsConverter.ConvertToUserUnits(this.WeightZUnit, this.WeightZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ", this.WeightZUnit.ToString());

            writer.WriteEndElement();
        }
        #endregion Override Methods

        #region Static Methods

        /// <summary>
        /// Deserializes the specified node.
        /// </summary>
        /// <param name="element">XElement node.</param>
        /// <returns>Deserialized instance.</returns>
        public static AmWeight DeserializeFromProject(XElement element)
        {
            ConditionSubject subject;
            // Returns null, and creates no instance, when the constructor arguments cannot be
            // read.
            if (!TryDeserializeConstructorParameters(element, out subject))
            {
                return null;
            }

            AmWeight instance = new AmWeight(subject);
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

            // A missing or unparsable flag leaves the current activation unchanged.
            XAttribute attribute = element.Attribute("ActivateX");
            bool val;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out val))
            {
                this.ActivateWeightX = val;
            }
            // Each unit is read before its value because the value is converted from that unit;
            // when the unit is absent, the unit already on the instance is used.
            attribute = element.Attribute("UnitX");
            if (attribute != null)
            {
                this.WeightXUnit = attribute.Value;
            }
            attribute = element.Attribute("X");
            double valX;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out valX))
            {
                // The file holds user units, so the value is converted back to default units
                // before it is stored.
                this.WeightX = UnitsConverter.ConvertToDefaultUnits(this.WeightXUnit, valX);
            }
            attribute = element.Attribute("ActivateY");
            bool valY;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out valY))
            {
                this.ActivateWeightY = valY;
            }
            attribute = element.Attribute("UnitY");
            if (attribute != null)
            {
                this.WeightYUnit = attribute.Value;
            }
            // The Y value follows the same order as X: unit first, then the value converted from
            // it.
            attribute = element.Attribute("Y");
            double vY;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out vY))
            {
                this.WeightY = UnitsConverter.ConvertToDefaultUnits(this.WeightYUnit, vY);
            }
            attribute = element.Attribute("ActivateZ");
            bool valZ;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out valZ))
            {
                this.ActivateWeightZ = valZ;
            }
            attribute = element.Attribute("UnitZ");
            if (attribute != null)
            {
                this.WeightZUnit = attribute.Value;
            }
            attribute = element.Attribute("Z");
            double vZ;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out vZ))
            {
                // Z is restored even in 2D projects; the 2D filter applies only when InpString
                // writes the input file.
                this.WeightZ = UnitsConverter.ConvertToDefaultUnits(this.WeightZUnit, vZ);
            }
        }

        #endregion Static Methods
        #endregion Methods
    }
}
