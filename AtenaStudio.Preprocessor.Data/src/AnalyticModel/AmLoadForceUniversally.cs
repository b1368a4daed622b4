using AtenaStudio.Common;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Universally distributed load force condition.
    /// </summary>
    [SerializeName("AmLoadUniversally")]
    [ClassDisplayString("Load force universally condition")]
    public sealed class AmLoadForceUniversally : AmCondition
    {
        #region Fields
        /// <summary>
        /// Force and Distance are held in default units; the unit strings below only control how
        /// they are shown and stored.
        /// </summary>
        private bool _activateForceX;
        private bool _activateForceY;
        private bool _activateForceZ;
        private double _force;
        private int _aDivision;
        private int _bDivision;
        private double _distance;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AmLoadForceUniversally class.
        /// </summary>
        public AmLoadForceUniversally(ConditionSubject subjectType)
            : base(subjectType, ConditionType.LoadForceUniversally)
        {
            SymbolType = GraphicsSymbols.GraphicsSymbolType.LoadForce;
        }

        /// <summary>
        /// Initializes a new instance of the AmLoadForceUniversally class as a copy of the specified condition.
        /// </summary>
        public AmLoadForceUniversally(AmLoadForceUniversally force, CloneTypes cloneType)
            : base(force, cloneType)
        {
            // Field-for-field copy from the source condition. The unit strings are copied too,
            // because serialization converts through them.
            this._activateForceX = force.ActivateForceX;
            this._activateForceY = force.ActivateForceY;
            this._activateForceZ = force.ActivateForceZ;
            this._force = force.Force;
            this._distance = force.Distance;
            this._aDivision = force.ADivision;
            this._bDivision = force.BDivision;
            this._distance = force.Distance;

            // Without these unit strings, a clone would save its Force and Distance through null
            // unit names.
            ForceUnit = force.ForceUnit;
            DistanceUnit = force.DistanceUnit;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Enables or disables the force in X axis.
        /// </summary>
        public bool ActivateForceX
        {
            get { return _activateForceX; }
            set { SetProperty(ref _activateForceX, value, () => ActivateForceX); }
        }
        /// <summary>
        /// Enables or disables the force in Y axis.
        /// </summary>
        public bool ActivateForceY
        {
            get { return _activateForceY; }
            set { SetProperty(ref _activateForceY, value, () => ActivateForceY); }
        }
        /// <summary>
        /// Enables or disables the force in Z axis.
        /// </summary>
        public bool ActivateForceZ
        {
            get { return _activateForceZ; }
            set { SetProperty(ref _activateForceZ, value, () => ActivateForceZ); }
        }
        /// <summary>
        /// Gets or sets the force.
        /// </summary>
        public double Force
        {
            get { return _force; }
            set { SetProperty(ref _force, value, () => Force); }
        }
        /// <summary>
        /// Gets the force value in input units.
        /// </summary>
        public double ForceInpUnits
        {
            get
            {
                // Converts Force from its default units into the project's base unit system, so
                // the solver receives it in input units.
                return UnitsConverter.Convert("FORCE",
                    UnitsConverter.GetDefaultUnitsFor("FORCE"),
                    this.Force,
                    PreProject.Instance.UnitsBaseSystem);
            }
        }
        /// <summary>
        /// Gets or sets the number of divisions in the first direction.
        /// </summary>
        public int ADivision
        {
            get { return _aDivision; }
            set { SetProperty(ref _aDivision, value, () => ADivision); }
        }
        /// <summary>
        /// Gets or sets the number of divisions in the second direction.
        /// </summary>
        public int BDivision
        {
            get { return _bDivision; }
            set { SetProperty(ref _bDivision, value, () => BDivision); }
        }
        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            set { SetProperty(ref _distance, value, () => Distance); }
        }
        /// <summary>
        /// Gets the distance value in input units.
        /// </summary>
        public double DistanceInpUnits
        {
            get
            {
                // Same conversion as ForceInpUnits, but for Distance, using the length quantity
                // key as spelled here.
                return UnitsConverter.Convert("LENGHT",
                    UnitsConverter.GetDefaultUnitsFor("LENGHT"),
                    this.Distance,
                    PreProject.Instance.UnitsBaseSystem);
            }
        }
        /// <summary>
        /// Gets or sets the force units.
        /// </summary>
        public string ForceUnit { get; set; }

        /// <summary>
        /// Gets or sets the distance units.
        /// </summary>
        public string DistanceUnit { get; set; }

        /// <summary>
        /// Gets the activated force directions as vectors.
        /// </summary>
        public override List<CcVector3d> VectorDirections
        {
            // Only the activated axes produce direction vectors. With all three flags off, the
            // symbol has no directions.
            get { return SetupVectorDirections(ActivateForceX, ActivateForceY, ActivateForceZ); }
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
            _rules.Append(AmConditionConstants.RulesLoadForceUniversally);
        }

        /// <summary>
        /// Sets localized labels associated with data model properties.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

        }

        /// <summary>
        /// Sets default property values.
        /// </summary>
        protected override void SetDefault()
        {
            // The general defaults are applied first. When the subject is Element, the surface
            // defaults are applied next and override any values both sets share.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesLoadForceUniversally);
            if(SubjectType == ConditionSubject.Surface)
            {
                this.SetDefaultValues(AmConditionConstants.DefaultValuesLoadForceUniversallySurface);

            }
        }

        /// <summary>
        /// Creates deep copy of the current instance.
        /// </summary>
        /// <returns>The exact copy of the current instance.</returns>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmLoadForceUniversally(this, cloneType);
        }

        /// <summary>
        /// Generates formatted condition parameters.
        /// </summary>
        /// <returns>The generated data in .inp format.</returns>
        public override string InpString()
        {
            // The header is written once. The rest of the text is one LOAD BODY block for each
            // assigned geometry object.
            var sb = new StringBuilder();
            InpStringHeader(ConditionType, sb);

            var format = ProjectSettings.Instance.InpValuesFormat; // Using invariant due to the formatting: (sValForce == 1.2e-008)
            // The last object marks where to stop adding blank separator lines. With no assigned
            // geometry, only the header is returned.
            var endGmObj = AssignedGeometry.LastOrDefault();

            foreach (var assignedGmObject in AssignedGeometry)
            {
                sb.FormatInvariantAppendLine("   LOAD BODY");
                sb.FormatInvariantAppendLine("   MNODE_IDS \"LOAD_UNIVERSALLY_{0}_{1}_Interval2\" ", assignedGmObject.GmObjectType.ToString(), assignedGmObject.Id);
                sb.FormatInvariantAppendLine("   MNODE_LOADS \"LOAD_UNIVERSALLY_{0}_{1}_Interval2_Load\" ", assignedGmObject.GmObjectType.ToString(), assignedGmObject.Id);
                // The direction mask adds X=1, Y=2 and Z=4. For example, X and Z active gives 5,
                // and no axis active gives 0.
                int bit = 0;
                if (ActivateForceX) bit++;
                if (ActivateForceY) bit+=2;
                if (ActivateForceZ) bit+=4;
                sb.FormatInvariantAppendLine("   MNODE_DOFS_MASK {0}", bit);
                // Distance is written in input units, using the project's numeric format.
                sb.FormatInvariantAppendLine("   MNODE_MAX_DISTANCE {0:" + format + "}", DistanceInpUnits);

                // DIM1 always comes from ADivision, whatever the geometry type.
                sb.FormatInvariantAppendLine("   MNODE_DIM1 {0}", ADivision);
                // A surface uses BDivision for DIM2 and a curve uses 1. Any other geometry type
                // gets no DIM2 line.
                if (assignedGmObject.GmObjectType == GmObjectType.Surface)
                {
                    sb.FormatInvariantAppendLine("   MNODE_DIM2 {0}", BDivision);

                }
                else if (assignedGmObject.GmObjectType == GmObjectType.Curve)
                {
                    sb.FormatInvariantAppendLine("   MNODE_DIM2 {0}", 1);
                }
                // The third dimension is always 1.
                sb.FormatInvariantAppendLine("   MNODE_DIM3 {0}", 1);

                // Blocks are separated by one blank line, with none after the last. This is a
                // reference comparison against the last object.
                if (assignedGmObject != endGmObj)
                {
                    sb.AppendLine();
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
            // The XML element name comes from SerializeName ("AmLoadUniversally"), not from the
            // class name. Renaming the class does not change saved files.
            var nameAttrib = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), inherit: true);
            writer.WriteStartElement(nameAttrib.Name);

            // The base attributes are written inside the same element, ahead of this condition's
            // own attributes.
            base.Serialize(writer);

            writer.WriteAttributeString("ActivateX", ActivateForceX.ToString());
            writer.WriteAttributeString("ActivateY", ActivateForceY.ToString());
            writer.WriteAttributeString("ActivateZ", ActivateForceZ.ToString());
            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("Force", UnitsConverter.ConvertToUserUnits(ForceUnit, Force).ToInvariantString());
            writer.WriteAttributeString("ForceUnit", ForceUnit);
            // Division counts are integers and are stored without any unit conversion.
            writer.WriteAttributeString("ADivision", ADivision.ToInvariantString());
            writer.WriteAttributeString("BDivision", BDivision.ToInvariantString());
            // stores values only in user units and later re-calculates on load:
            writer.WriteAttributeString("Distance", UnitsConverter.ConvertToUserUnits(DistanceUnit, Distance).ToInvariantString());
            writer.WriteAttributeString("DistanceUnit", DistanceUnit);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a new instance from the specified xml element.
        /// </summary>
        /// <param name="element">The xml element to read data from.</param>
        /// <returns>If succeeds, a new instance with the loaded data. Otherwise returns <c>null</c>.</returns>
        public static AmLoadForceUniversally DeserializeFromProject(XElement element)
        {
            // A missing or unreadable subject type yields null rather than a partly built
            // condition.
            if (!TryDeserializeConstructorParameters(element, out ConditionSubject subjectType))
            {
                return null;
            }

            var condition = new AmLoadForceUniversally(subjectType);
            // The instance built from the subject type gets its defaults first. Attributes found
            // in the XML then overwrite them.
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

            #region Activate

            // Deserialize force direction flags.
            attr = element.Attribute("ActivateX");
            // A missing attribute, or one that fails to parse, leaves the current (default) value.
            // Parse failures are only logged.
            if (attr != null && attr.Value.TryParse(out bool activateFF, MessageDisplayType.MLCenter, true))
            {
                ActivateForceX = activateFF;
            }

            attr = element.Attribute("ActivateY");
            if (attr != null && attr.Value.TryParse(out bool activateYY, MessageDisplayType.MLCenter, true))
            {
                ActivateForceY = activateYY;
            }

            attr = element.Attribute("ActivateZ");
            if (attr != null && attr.Value.TryParse(out bool activateZZ, MessageDisplayType.MLCenter, true))
            {
                ActivateForceZ = activateZZ;
            }

            #endregion

            #region Force

            

            // Deserialize force units.
            attr = element.Attribute("ForceUnit");
            // The unit must be read before the value, because the value below is converted from
            // this unit into default units.
            if (attr != null)
            {
                this.ForceUnit = attr.Value;
            }

            // Deserialize force. This data is stored only in user units and later re-calculates on load to default units:
            attr = element.Attribute("Force");
            if (attr != null && attr.Value.TryParse(out double forceVal, MessageDisplayType.MLCenter))
            {
                // The stored number is in user units. It becomes default units here, so Force
                // keeps the same units as in memory.
                this.Force = UnitsConverter.ConvertToDefaultUnits(this.ForceUnit, forceVal);
            }

            #endregion

            #region Division

            // Deserialize ADivision.
            attr = element.Attribute("ADivision");
            // The division counts are read as plain integers, with no unit conversion.
            if (attr != null && attr.Value.TryParse(out int aDivision, MessageDisplayType.MLCenter, true))
            {
                this.ADivision = aDivision;
            }

            // Deserialize BDivision.
            attr = element.Attribute("BDivision");
            if (attr != null && attr.Value.TryParse(out int bDivision, MessageDisplayType.MLCenter, true))
            {
                this.BDivision = bDivision;
            }

            #endregion

            #region Distance

            // Deserialize distance units.
            attr = element.Attribute("DistanceUnit");
            // As with Force, DistanceUnit is read before Distance so the conversion uses the saved
            // unit.
            if (attr != null)
            {
                this.DistanceUnit = attr.Value;
            }
            // Deserialize distance. This data is stored only in user units and later re-calculates on load to default units:
            attr = element.Attribute("Distance");
            if (attr != null && attr.Value.TryParse(out double distanceVal, MessageDisplayType.MLCenter))
            {
                // If DistanceUnit is missing from the XML, the conversion uses whatever
                // DistanceUnit the instance already holds.
                this.Distance = UnitsConverter.ConvertToDefaultUnits(this.DistanceUnit, distanceVal);
            }

            #endregion

        }
        #endregion
    }
}
