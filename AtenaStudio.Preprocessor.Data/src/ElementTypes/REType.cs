/*
 * Models a reinforcing element type by layering a bond type, region type, calculator flag and
 * finite-element segment limits on the shared element-type base. The bond type decides the
 * geometry object: changing it through its setter swaps the geometry and carries the old
 * geometry's properties over. The two maximum-segment flags are coupled, so clearing one switches
 * the other on. Cloning, property copying and XML save/load each move these values. Lengths and
 * angles are held in default units and written in user units alongside their unit names.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [ClassDisplayString("Reinforcing element type")]
    public abstract class REType : ElementType
    {
        /// <summary>
        /// Assigned only by the two constructors, and it decides which geometry a perfect-bond
        /// setting gets.
        /// </summary>
        protected REMainType _reMainType;
        protected REBondType _reBondType;
        protected RERegionType _reRegionType;
        protected bool _isCalculator;
        private bool _isUsedMaximumFESegmentsAngle;
        private bool _isUsedMaximumFESegmentLength;

        /// <summary>
        /// The base constructor runs first. The main type is then stored, and SetDefault layers
        /// RETypeConstants.DefaultValues over the base defaults.
        /// </summary>
        public REType(REMainType mainType, ElementGeometryType geometryType, string name = null) :
            base(ElementMainType.REType, geometryType, name)
        {
            _reMainType = mainType;
            SetDefault();
        }

        /// <summary>
        /// Bond type, calculator flag and the two segment flags are written to fields directly.
        /// This skips the geometry rebuild in the ReBondType setter and the flag coupling, so the
        /// clone gets exactly the source's pair of flags, even if both are false.
        /// </summary>
        protected REType(REType reType, CloneTypes cloneType) :
            base(reType, cloneType)
        {
            _reMainType = reType._reMainType;
            _reBondType = reType.ReBondType;
            _isCalculator = reType.IsCalculator;

            MinimumFESegmentLength = reType.MinimumFESegmentLength;
            MinimumFESegmentLengthUnit = reType.MinimumFESegmentLengthUnit;

            _isUsedMaximumFESegmentLength = reType.IsUsedMaximumFESegmentLength;
            _isUsedMaximumFESegmentsAngle = reType.IsUsedMaximumFESegmentsAngle;

            MaximumFESegmentLength = reType.MaximumFESegmentLength;
            MaximumFESegmentLengthUnit = reType.MaximumFESegmentLengthUnit;

            MaximumFESegmentsAngle = reType.MaximumFESegmentsAngle;
            MaximumFESegmentsAngleUnit = reType.MaximumFESegmentsAngleUnit;

            IsEmbeddedReinforcement = reType.IsEmbeddedReinforcement;
            IsEmbedShortBars = reType.IsEmbedShortBars;
        }


        public override string Prototype =>
            "CCReinforcement";

        /// <summary>
        /// Null when the current geometry is not a cable; after a switch to PerfectBond this
        /// returns null, and GeometryTruss or the 2D geometry applies instead.
        /// </summary>
        public GeometryCable GeometryCable =>
            this.Geometry as GeometryCable;

        public GeometryTruss GeometryTruss =>
            this.Geometry as GeometryTruss;

        public REMainType REMainType => _reMainType;
        public REBondType ReBondType
        {
            get => _reBondType;
            set
            {
                // Runs only when the value actually changes, so re-assigning the same bond type
                // keeps the existing geometry.
                if (SetProperty(ref _reBondType, value))
                {
                    var oldGetometry = this.Geometry;
                    // Perfect bond gives membranes a 2D geometry and every other main type a
                    // truss; any other bond gives a cable. Example: a bar going from Bond to
                    // PerfectBond swaps its GeometryCable for a GeometryTruss.
                    if (_reBondType == REBondType.PerfectBond)
                    {
                        if (_reMainType == REMainType.CircumferentialMembrane ||
                            _reMainType == REMainType.RadialMembrane)
                        {
                            this.Geometry = new Geometry2D(this);
                        }
                        else
                        {
                            this.Geometry = new GeometryTruss(this);
                        }
                    }
                    else
                    {
                        this.Geometry = new GeometryCable(this);
                    }

                    // Carries settings from the replaced geometry onto the new one; this is
                    // skipped when no geometry existed before.
                    if (oldGetometry != null)
                    {
                        oldGetometry.CopyPropertiesTo(this.Geometry);
                    }
                }
            }
        }
        public RERegionType ReRegionType
        {
            get => _reRegionType;
            set
            {
                SetProperty(ref _reRegionType, value);
            }
        }

        public virtual bool IsCalculator
        {
            get => _isCalculator;
            set => SetProperty(ref _isCalculator, value);
        }

        public double MinimumFESegmentLength { get; set; }
        public string MinimumFESegmentLengthUnit { get; set; }

        /// <summary>
        /// Clearing this flag forces the length limit on, so these setters never switch both limits
        /// off; setting it true leaves the other flag alone. Unlike the bond and region setters,
        /// these assign the field without SetProperty.
        /// </summary>
        public bool IsUsedMaximumFESegmentsAngle
        {
            get => _isUsedMaximumFESegmentsAngle;
            set
            {
                _isUsedMaximumFESegmentsAngle = value;
                if (!value)
                {
                    _isUsedMaximumFESegmentLength = true;
                }
            }
        }
        /// <summary>
        /// Mirror of the angle flag: clearing the length limit turns the angle limit on.
        /// </summary>
        public bool IsUsedMaximumFESegmentLength
        {
            get => _isUsedMaximumFESegmentLength;
            set
            {
                _isUsedMaximumFESegmentLength = value;
                if (!value)
                {
                    _isUsedMaximumFESegmentsAngle = true;
                }
            }
        }

        public double MaximumFESegmentsAngle { get; set; }
        public string MaximumFESegmentsAngleUnit { get; set; }

        public double MaximumFESegmentLength { get; set; }
        public string MaximumFESegmentLengthUnit { get; set; }

        public bool IsEmbeddedReinforcement { get; set; }

        public bool IsEmbedShortBars { get; set; }

        /// <summary>
        /// Lists the bond types a main type may take. Circumferential bars and both membrane kinds
        /// allow only PerfectBond, which matches what CopyPropertiesTo forces. None and unlisted
        /// values return null rather than an empty array, so callers must check for null.
        /// </summary>
        public static REBondType[] GetAvailableBondTypes(REMainType mainType)
        {
            switch (mainType)
            {
                case REMainType.BarType:
                    return new[]
                    {
                        REBondType.Bond,
                        REBondType.CyclicBond,
                        REBondType.PerfectBond
                    };

                case REMainType.TendonType:
                    return new[]
                    {
                        REBondType.UnbondedTendon,
                        REBondType.Bond,
                        REBondType.ExternalCable,
                        REBondType.CyclicBond,
                        REBondType.PerfectBond
                    };

                case REMainType.CircumferentialBar:
                case REMainType.CircumferentialMembrane:
                case REMainType.RadialMembrane:
                    return new[]
                    {
                        REBondType.PerfectBond
                    };

                case REMainType.None:
                default:
                    return null;
            }
        }

        #region ElementType Members

        /// <summary>
        /// Base rules are built first, so RETypeConstants.Rules are appended to them instead of
        /// replacing them.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(RETypeConstants.Rules);
        }

        /// <summary>
        /// Base labels are set first; the entries here add or overwrite the labels for the
        /// calculator flag and the three segment limits.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(IsCalculator)] = General.Calculator;

            _propertyLabels[nameof(MinimumFESegmentLength)] = AtenaStudio.Localization.ElementTypes.MinSegmentLength;

            _propertyLabels[nameof(MaximumFESegmentsAngle)] = AtenaStudio.Localization.ElementTypes.MaxSegmentAngle;

            _propertyLabels[nameof(MaximumFESegmentLength)] = AtenaStudio.Localization.ElementTypes.MaxSegmentLength;
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(RETypeConstants.DefaultValues);
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            // A target that is not an REType gets only the base copy below.
            var reType = elType as REType;

            if (reType != null)
            {
                // These subtypes are forced to PerfectBond whatever the source holds, since that
                // is their only allowed bond. The setter rebuilds the target's geometry if its
                // bond type changes, before the base copy runs.
                if (reType is RECircumferentialBarType
                    || reType is RECircumferentialMembraneType
                    || reType is RERadialMembraneType)
                {
                    reType.ReBondType = REBondType.PerfectBond;
                }
                else
                {
                    reType.ReBondType = this.ReBondType;
                }

                reType.ReRegionType = this.ReRegionType;
                reType.IsCalculator = this.IsCalculator;

                reType.MinimumFESegmentLength = this.MinimumFESegmentLength;
                reType.MinimumFESegmentLengthUnit = this.MinimumFESegmentLengthUnit;

                reType.MaximumFESegmentsAngle = this.MaximumFESegmentsAngle;
                reType.MaximumFESegmentsAngleUnit = this.MaximumFESegmentsAngleUnit;

                reType.MaximumFESegmentLength = this.MaximumFESegmentLength;
                reType.MaximumFESegmentLengthUnit = this.MaximumFESegmentLengthUnit;

                // Length is copied before angle so the coupled setters end at the source's pair.
                // Source length true, angle false: length is set true, then clearing angle leaves
                // length true. Source length false, angle true: clearing length turns angle on,
                // and the second call keeps it true.
                reType.IsUsedMaximumFESegmentLength = this.IsUsedMaximumFESegmentLength;
                reType.IsUsedMaximumFESegmentsAngle = this.IsUsedMaximumFESegmentsAngle;

                reType.IsEmbeddedReinforcement = this.IsEmbeddedReinforcement;
                reType.IsEmbedShortBars = this.IsEmbedShortBars;
            }

            // The base copy runs last, after the bond-type change may already have replaced the
            // target's geometry.
            base.CopyPropertiesTo(elType, stamp);
        }

        /// <summary>
        /// Every attribute of this element must be written before the first WriteStartElement,
        /// because once a child element opens, further attributes go to that child.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            // Attributes
            writer.WriteAttributeString(nameof(ReBondType), ReBondType.ToString());
            writer.WriteAttributeString(nameof(IsCalculator), IsCalculator.ToString());

            writer.WriteStartElement(nameof(MinimumFESegmentLength));
            // Stored values are in default units. Each is converted to the unit named beside it
            // and written with invariant culture, so the decimal separator does not depend on
            // locale.
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(this.MinimumFESegmentLengthUnit, this.MinimumFESegmentLength).ToInvariantString());
            writer.WriteAttributeString("Unit", this.MinimumFESegmentLengthUnit);
            writer.WriteEndElement();

            writer.WriteStartElement(nameof(MaximumFESegmentsAngle));
            writer.WriteAttributeString("IsUsed", IsUsedMaximumFESegmentsAngle.ToString());
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(this.MaximumFESegmentsAngleUnit, this.MaximumFESegmentsAngle).ToInvariantString());
            writer.WriteAttributeString("Unit", this.MaximumFESegmentsAngleUnit);
            writer.WriteEndElement();

            writer.WriteStartElement(nameof(MaximumFESegmentLength));
            writer.WriteAttributeString("IsUsed", IsUsedMaximumFESegmentLength.ToString());
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(this.MaximumFESegmentLengthUnit, this.MaximumFESegmentLength).ToInvariantString());
            writer.WriteAttributeString("Unit", this.MaximumFESegmentLengthUnit);
            writer.WriteEndElement();

            writer.WriteStartElement(nameof(IsEmbeddedReinforcement));
            writer.WriteAttributeString("Value", IsEmbeddedReinforcement.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement(nameof(IsEmbedShortBars));
            writer.WriteAttributeString("Value", IsEmbedShortBars.ToString());
            writer.WriteEndElement();

            // Geometry is written last inside this element and must be non-null here.
            Geometry.Serialize(writer);

        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // The bond type is set on the field, so loading does not rebuild geometry or copy
            // properties as the setter would.
            if (SerializeHelper.TryLoadAttribProperty(element, nameof(ReBondType), out REBondType bondType))
            {
                _reBondType = bondType;
            }

            if (SerializeHelper.TryLoadAttribProperty(element, nameof(IsCalculator), out bool isCalculator))
            {
                _isCalculator = isCalculator;
            }

            // Unit is read before Value because converting back to default units needs it; if the
            // file has no Unit, the unit already held is used.
            if (SerializeHelper.TryLoadProperty(element, nameof(MinimumFESegmentLength), "Unit", out string minUnit))
            {
                this.MinimumFESegmentLengthUnit = minUnit;
            }
            if (SerializeHelper.TryLoadProperty(element, nameof(MinimumFESegmentLength), "Value", out double minLength))
            {
                this.MinimumFESegmentLength = UnitsConverter.ConvertToDefaultUnits(this.MinimumFESegmentLengthUnit, minLength);
            }

            // Flags go through the coupled setters in angle-then-length order. A file with both
            // IsUsed false ends with angle true and length false: clearing angle turns length on,
            // and clearing length then turns angle back on.
            if (SerializeHelper.TryLoadProperty(element, nameof(MaximumFESegmentsAngle), "IsUsed", out bool isMaxAngleUsed))
            {
                this.IsUsedMaximumFESegmentsAngle = isMaxAngleUsed;
            }
            if (SerializeHelper.TryLoadProperty(element, nameof(MaximumFESegmentsAngle), "Unit", out string maxAngleUnit))
            {
                this.MaximumFESegmentsAngleUnit = maxAngleUnit;
            }
            if (SerializeHelper.TryLoadProperty(element, nameof(MaximumFESegmentsAngle), "Value", out double maxAngle))
            {
                this.MaximumFESegmentsAngle = UnitsConverter.ConvertToDefaultUnits(this.MaximumFESegmentsAngleUnit, maxAngle);
            }


            if (SerializeHelper.TryLoadProperty(element, nameof(MaximumFESegmentLength), "IsUsed", out bool isMaxLengthUsed))
            {
                this.IsUsedMaximumFESegmentLength = isMaxLengthUsed;
            }
            if (SerializeHelper.TryLoadProperty(element, nameof(MaximumFESegmentLength), "Unit", out string maxLengthUnit))
            {
                this.MaximumFESegmentLengthUnit = maxLengthUnit;
            }
            if (SerializeHelper.TryLoadProperty(element, nameof(MaximumFESegmentLength), "Value", out double maxLength))
            {
                this.MaximumFESegmentLength = UnitsConverter.ConvertToDefaultUnits(this.MaximumFESegmentLengthUnit, maxLength);
            }

            // An optional SubtypeInt attribute is passed to RETypeHelper to set the subtype.
            if (SerializeHelper.TryLoadAttribProperty(element, "SubtypeInt", out int subTypeInt))
            {
                RETypeHelper.SetReSubtype(this, subTypeInt);
            }

            if (SerializeHelper.TryLoadProperty(element, nameof(IsEmbeddedReinforcement), "Value", out bool isEmbeded))
            {
                IsEmbeddedReinforcement = isEmbeded;
            }

            // The isEmbeded variable is reused; its value is applied only when this second lookup
            // succeeds.
            if (SerializeHelper.TryLoadProperty(element, nameof(IsEmbedShortBars), "Value", out isEmbeded))
            {
                IsEmbedShortBars = isEmbeded;
            }

        }

        #endregion
    }
}
