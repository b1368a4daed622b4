/*
 * Describes a prestressing tendon on cable geometry that targets curve objects. The diameters a
 * user can pick come from a list held in a static field and shared by every instance. That list is
 * read once from tendon_diameters.xml, or from built-in defaults when the file yields nothing.
 * Picking an entry copies its diameter and area. When IsCalculator is set, it also recomputes the
 * element's cross-section and derives TendonDiameter, the diameter of one circle with the same
 * total area, which in turn sets the cable perimeter. Only the index of the picked entry is saved,
 * so loading depends on the list having the same order.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Reinforcing tendon element type.
    /// </summary>
    [SerializeName("ReinforcingTendonType")]
    [ClassDisplayString("Reinforcing tendon type")]
    public sealed class RETendonType : RECurveType, ISerializableObject
    {
        #region Fields
        RETendonSubtype _subtype;
        private double _nominalDiameter;
        private double _tendonDiameter;
        private RETendonDiameter _selectedProfileDiameter;
        
        private int _numProfiles;
        /// <summary>
        /// Shared by every instance; each ProfileDiameters refers to this same list object.
        /// </summary>
        static List<RETendonDiameter> _diameters;
        /// <summary>
        /// Appended to the element type directory path when the diameter list is first loaded.
        /// </summary>
        private readonly string tendonDiametersFileName = "tendon_diameters.xml";
        #endregion

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="RETendonType"/> class.
        /// </summary>
        public RETendonType() : base(REMainType.TendonType, ElementGeometryType.GeometryCable)
        {
            TargetGmType = GmObjectType.Curve;
            // Also selects the first diameter, which sets ProfileDiameter and ProfileArea through
            // the SelectedProfileDiameter setter.
            setupProfileDiameters();
        }

        public RETendonType(RETendonSubtype subtype, string name = null) : base(REMainType.TendonType, ElementGeometryType.GeometryCable, name)
        {
            TargetGmType = GmObjectType.Curve;
            _subtype = subtype;
            setupProfileDiameters();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RETendonType"/> class.
        /// </summary>
        /// <param name="reTendonType">The tendon element type.</param>
        public RETendonType(RETendonType reTendonType, CloneTypes cloneType)
            : base(reTendonType, cloneType)
        {
            // Written to the field, so the NumProfiles setter's recalculation and change
            // notification are skipped.
            this._numProfiles = reTendonType.NumProfiles;
            
            // Only the list reference is copied, so the clone shares the source's list.
            this.ProfileDiameters = reTendonType.ProfileDiameters;
            this.ProfileArea = reTendonType.ProfileArea;
            // Assigned through the setter, so the diameter and area are applied again and, with
            // IsCalculator set, the cross-section is recomputed.
            this.SelectedProfileDiameter = reTendonType.SelectedProfileDiameter;
            _nominalDiameter = reTendonType.NominalDiameter;
            _subtype = reTendonType.Subtype;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets subtype of tendon.
        /// </summary>
        public RETendonSubtype Subtype
        {
            get
            {
                return _subtype;
            }
            set
            {
                SetProperty(ref _subtype, value);
            }
        }
        /// <summary>
        /// Gets int subtype of element type.
        /// </summary>
        public override int SubtypeInt
        {
            get
            {
                return (int)Subtype;
            }
        }
        /// <summary>
        /// Gets string subtype of element type.
        /// </summary>
        public override string SubtypeString
        {
            get
            {
                return AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString());
            }
        }
        /// <summary>
        /// Gets or sets the profile diameter.
        /// </summary>
        public double NominalDiameter
        {
            get
            {
                return _nominalDiameter;
            }
            set
            {
                SetProperty(ref _nominalDiameter, value);
            }
        }
        /// <summary>
        /// Gets value of tendon radius.
        /// </summary>
        public double Radius
        {
            get
            {
                return _nominalDiameter / 2;
            }
        }

        /// <summary>
        /// Gets value whether is valid materialType.
        /// </summary>
        public override bool ValidMaterials
        {
            get
            {
                return Material is ReinforcementMaterial && Material.IsValid;
            }
        }

        /// <summary>
        /// Gets or sets the profile diameter.
        /// </summary>
        public override double ProfileDiameter { get; set; }
        /// <summary>
        /// Gets or sets value representing the area of a tendon profile.
        /// </summary>
        public override double ProfileArea { get; set; }
        /// <summary>
        /// Gets or sets value representing the diameter of a tendon.
        /// </summary>
        public double TendonDiameter
        {
            get
            {
                return _tendonDiameter;
            }
            set
            {
                // The perimeter is updated only when the value actually changes and cable geometry
                // exists. It is the circumference of one circle: a tendon diameter of 0.02 gives
                // about 0.0628.
                if (SetProperty(ref _tendonDiameter, value))
                    if (GeometryCable != null)
                        GeometryCable.ReinforcementPerimeter = value * Math.PI;
            }
        }

        /// <summary>
        /// Gets or sets selected profile diameter.
        /// </summary>
        public RETendonDiameter SelectedProfileDiameter
        {
            get
            {
                return _selectedProfileDiameter;
            }
            set
            {
                if (SetProperty(ref _selectedProfileDiameter, value))
                {
                    // Diameter and area come from the list entry and overwrite any values set by
                    // hand.
                    ProfileDiameter = _selectedProfileDiameter.Diameter;
                    ProfileArea = _selectedProfileDiameter.Area;
                    if (IsCalculator)
                    {
                        // This first sets the cable perimeter to NumProfiles·π·ProfileDiameter. If
                        // TendonDiameter then changes, its setter replaces that perimeter with
                        // π·TendonDiameter.
                        CalculateCrossSectionAreaAndPerimeter();
                        // The equivalent diameter is d = 2√(A/π): a total area of 400 gives about
                        // 22.57. The truss area is used when truss geometry exists, otherwise the
                        // cable area.
                        if (GeometryTruss != null)
                            TendonDiameter = 2 * Math.Sqrt(GeometryTruss.CrossSectionArea / Math.PI);
                        else
                            TendonDiameter = 2 * Math.Sqrt(GeometryCable.CrossSectionArea / Math.PI);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets selected index of profile diameter from list.
        /// </summary>
        public int SelectedProfileDiameterIndex
        {
            get
            {
                // Returns -1 when the selected entry is not found in the list.
                return ProfileDiameters.IndexOf(SelectedProfileDiameter);
            }
            set
            {
                // With 5 entries, only 0 to 4 are accepted. Any other value shows an error with
                // that range and leaves the selection unchanged.
                if (value < 0 || value >= ProfileDiameters.Count)
                {
                    RegularMessages.ErrorIndexIsOutOfRange(Name, value, 0, ProfileDiameters.Count - 1, MessageDisplayType.MLCenter);
                    return;
                }
                SelectedProfileDiameter = ProfileDiameters[value];
                // Raised after every accepted index, even one that selects the same entry.
                RaisePropertyChanged(() => BaseParameters);
            }
        }

        /// <summary>
        /// Gets list of diameters of tendon.
        /// </summary>
        public List<RETendonDiameter> ProfileDiameters { get; private set; }
        /// <summary>
        /// Gets or sets number of tendons.
        /// </summary>
        public override int NumProfiles
        {
            get
            {
                return _numProfiles;
            }
            set
            {
                // When IsCalculator is set, a changed count recomputes the cross-section and the
                // equivalent tendon diameter. For example, 3 profiles of area 150 give 450 in
                // total and d = 2√(450/π), about 23.94.
                if (value != _numProfiles)
                {
                    if (value != _numProfiles)
                    {
                        _numProfiles = value;
                        if (IsCalculator)
                        {
                            CalculateCrossSectionAreaAndPerimeter();
                            TendonDiameter = 2 * Math.Sqrt(_numProfiles * ProfileArea / Math.PI);
                        }
                    }
                }
                // Raised whether or not the count changed.
                RaisePropertyChanged(() => BaseParameters);
            }
        }
        #endregion

        #region Methods (public)
        protected override void SetRules()
        {
            base.SetRules();
            // Tendon rules are added after those collected by the base classes.
            _rules.Append(RETypeConstants.RulesTendon);
        }

        /// <summary>
        /// Create labels to display and serialize.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["TendonDiameter"] = AtenaStudio.Localization.ElementTypes.TendonDiameter;
        }
        private void setupProfileDiameters()
        {
            // Read from disk only by the first instance; later instances reuse the static list.
            if (_diameters == null)                  
                _diameters = RETendonDiameter.DeserializeFrom(TemplatesManager.GetElementTypeDirectoryPath(false) + tendonDiametersFileName);
            // If the file yields no entries, the defaults replace the static list. Later instances
            // then use the defaults without reading the file again.
            if (_diameters.Count() > 0)
                ProfileDiameters = _diameters;
            else
            {
                _diameters = RETendonDiameter.LoadDefaultDiameters();
                ProfileDiameters = _diameters;
            }
            // Each new instance starts with the first diameter in the list selected.
            SelectedProfileDiameter = ProfileDiameters[0];
        }
        protected override void SetDefault()
        {
            base.SetDefault();
            // Tendon default values are applied after the base defaults.
            this.SetDefaultValues(RETypeConstants.DefaultValuesTendon);
        }
        public override void CopyPropertiesTo(ElementType elType, Commands.CommandStamp stamp)
        {
            // The base copy runs first (count, diameter unit, embedding flags, bond-law
            // parameter). The selected diameter then goes through its setter, while the nominal
            // diameter and subtype are written straight to the target's fields.
            base.CopyPropertiesTo(elType, stamp);
            if (elType is RETendonType)
            {
                (elType as RETendonType).SelectedProfileDiameter = this.SelectedProfileDiameter;
                (elType as RETendonType)._nominalDiameter = this.NominalDiameter;
                (elType as RETendonType)._subtype = this.Subtype;
            }
        }
        public override void Serialize(XmlWriter writer)
        {
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);
            writer.WriteStartElement("ProfileDiameterIndex");
            // Stores the position in the shared list, not the diameter value itself.
            writer.WriteAttributeString("Value", SelectedProfileDiameterIndex.ToString());
            writer.WriteEndElement();
            
            // Closes the ReinforcingTendonType element opened above.
            writer.WriteEndElement();            
        }

        /// <summary>
        /// Deserialize this type from element
        /// </summary>
        /// <param name="element">Element to deserialize</param>
        public static RETendonType DeserializeFromProject(XElement element)
        {
            // The constructor has already loaded the diameter list and selected the first entry;
            // the saved data is then loaded over it.
            var reTendonType = new RETendonType();
            reTendonType.DeserializeFrom(element);
            return reTendonType;
        }
        /// <summary>
        /// Deserialize this type from element
        /// </summary>
        /// <param name="element">Element to deserialize</param>
        public override void DeserializeFrom(XElement element)
        {
            // Loads the base data (count, profile diameter and its unit, bond-law generator)
            // first. If the saved index picks a different entry, the setter then replaces
            // ProfileDiameter and ProfileArea with that entry's values.
            base.DeserializeFrom(element);

            int reinforcementDiameterIndex;
            if (SerializeHelper.TryLoadProperty(element, "ProfileDiameterIndex", "Value", out reinforcementDiameterIndex))
                SelectedProfileDiameterIndex = reinforcementDiameterIndex;
        }
        public override ElementType CreateClone(CloneTypes type)
        {
            // The copy constructor shares the diameter list and copies the selection, count,
            // nominal diameter and subtype.
            return new RETendonType(this, type);
        }
        #endregion
    }
}
