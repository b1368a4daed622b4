using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Reinforcing element type.
    /// </summary>
    [ClassDisplayString("Reinforcing element curve type")]
    public abstract class RECurveType : REType
    {
        private string _profileDiameterUnit;

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="RECurveType"/> class.
        /// </summary>
        /// <param name="mainType">Main type of reinforcement.</param>
        /// <param name="geometryType">Geometry type of element.</param>
        /// <param name="name">Name of element type.</param>
        public RECurveType(REMainType mainType, ElementGeometryType geometryType, string name = null)
            : base(mainType, geometryType, name)
        {
            // Bond-law sub-generators must exist before the generate parameter is set up, because
            // the parameter takes the first registered sub-generator's name as its default.
            setupSubGenerators();
            setupGenerateParameters();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RECurveType"/> class.
        /// </summary>
        /// <param name="reCurveType">The curve element type.</param>
        /// <param name="cloneType">Type of the clone.</param>
        public RECurveType(RECurveType reCurveType, CloneTypes cloneType)
            : base(reCurveType, cloneType)
        {
            ProfileDiameterUnit = reCurveType.ProfileDiameterUnit;
            // Sub-generators are rebuilt for this instance and then the source's bond-law
            // selection is copied over the fresh default, so the copy keeps the chosen generator.
            setupSubGenerators();
            // The parameter is cloned with this instance as its owner rather than shared, so
            // changing the copy's selection leaves the source untouched.
            GenerateBondLawParameter = reCurveType.GenerateBondLawParameter.Clone(reCurveType.GenerateBondLawParameter.Name, this, null) as GeneratorTemplateParameter<ElementType>;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets value representing number of bars or wires.
        /// </summary>
        public abstract int NumProfiles { get; set; }
        /// <summary>
        /// Gets or sets value representing the area of a mesh profile (wires or bar).
        /// </summary>
        public abstract double ProfileArea { get; set; }
        /// <summary>
        /// Gets or sets the diameter of profile (of tendon, wires).
        /// </summary>
        public abstract double ProfileDiameter { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to use calculation based on cross-section
        /// and reinforcement diameter.
        /// </summary>
        public override bool IsCalculator
        {
            get
            {
                return _isCalculator;
            }
            set
            {
                if (_isCalculator != value)
                {
                    _isCalculator = value;
                    // Turning the calculator on recomputes area and perimeter at once; turning it
                    // off keeps the last values so they can be edited by hand.
                    if (value)
                        CalculateCrossSectionAreaAndPerimeter();
                    // The change is raised on BaseParameters, not on IsCalculator, so the
                    // parameter grid rebuilds which fields it shows.
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        /// <summary>
        /// Gets or sets profile diameter unit.
        /// </summary>
        public string ProfileDiameterUnit
        {
            get
            {
                return _profileDiameterUnit;
            }
            set
            {
                if (_profileDiameterUnit != value)
                {
                    _profileDiameterUnit = value;
                }
                // The change is raised even when the unit is unchanged, so a repeated assignment
                // still refreshes the displayed parameters.
                RaisePropertyChanged(() => BaseParameters);
            }
        }
        /// <summary>
        /// Gets subname of bond law generator.
        /// </summary>
        public string GenerateBondLawSubName
        {
            get
            {
                return "Bond";
            }
        }
        /// <summary>
        /// Gets generate parameter of bond law generator.
        /// </summary>
        public GeneratorTemplateParameter<ElementType> GenerateBondLawParameter { get; private set; }
        /// <summary>
        /// Gets value whether is valid materialType.
        /// </summary>
        public override bool ValidMaterials
        {
            get
            {
                // Curve reinforcement needs a reinforcement material; any other material, or none,
                // fails validation.
                return _material != null && _material is ReinforcementMaterial;
            }
        }
        /// <summary>
        /// Set labels to display and serialize.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["ProfileDiameter"] = AtenaStudio.Localization.ElementTypes.BarDiameter;
            _propertyLabels["NumProfiles"] = AtenaStudio.Localization.ElementTypes.NumProfiles;
            _propertyLabels["IsEmbeddedReinforcement"] = AtenaStudio.Localization.ElementTypes.EmbeddedReinf;
            _propertyLabels["IsEmbedShortBars"] = AtenaStudio.Localization.ElementTypes.EmbedShortBars;
        }
        /// <summary>
        /// Serialize neutral part as reinforcement xml element data.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            writer.WriteStartElement("NumProfiles");
            writer.WriteAttributeString("Value", NumProfiles.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("ProfileDiameter");
            // The diameter is held in default units and written in the user's unit with invariant
            // culture, so the file reads the same on any locale.
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(ProfileDiameterUnit, ProfileDiameter).ToInvariantString());
            writer.WriteAttributeString("Unit", ProfileDiameterUnit);
            writer.WriteEndElement();
            
            // Only a bond-law generator that has been selected is written; an empty generator name
            // writes no element.
            foreach (var genParam in new[] { Tuple.Create(GenerateBondLawParameter, "BondLawGenerator") })
            {
                if (!string.IsNullOrEmpty(genParam.Item1.GeneratorName))
                {
                    writer.WriteStartElement(genParam.Item2);
                    // The generator name alone is not the dictionary key; the key is built from
                    // Prototype and the name, and the same rule is used on load.
                    string genKey = TemplatesManager.GetGenOrSubGenKey(Prototype, genParam.Item1.GeneratorName);
                    SubGenerators[genKey].Serialize(writer);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Deserialize this type from element
        /// </summary>
        /// <param name="element">Element to deserialize</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            int numProfiles;
            if (SerializeHelper.TryLoadProperty(element, "NumProfiles", "Value", out numProfiles))
                NumProfiles = numProfiles;

            string profileDiameterUnit;
            // The unit must be read before the value, because the value is converted to default
            // units with ProfileDiameterUnit.
            if (SerializeHelper.TryLoadProperty(element, "ProfileDiameter", "Unit", out profileDiameterUnit))
                ProfileDiameterUnit = profileDiameterUnit;
            double profileDiameter;
            if (SerializeHelper.TryLoadProperty(element, "ProfileDiameter", "Value", out profileDiameter))
                ProfileDiameter = UnitsConverter.ConvertToDefaultUnits(ProfileDiameterUnit, profileDiameter);
                        
            foreach (var genParam in new[] { Tuple.Create(GenerateBondLawParameter, "BondLawGenerator") })
            {
                var genElem = element.Element(genParam.Item2);
                if (genElem != null)
                {
                    var genNameAttribute = genElem.Attribute("Name");
                    if (genNameAttribute != null)
                    {
                        var genName = genNameAttribute.Value;
                        var genKey = TemplatesManager.GetGenOrSubGenKey(Prototype, genName);
                        // The generator name is taken from the file when the generator body can be
                        // read or a sub-generator is already set up for that key; in the latter
                        // case that sub-generator stays in place.
                        var generator = TemplateGenerator<ElementType>.DeserializeFromProject(genElem, this);
                        if (generator != null)
                            SubGenerators[genKey] = generator;
                        if (SubGenerators.ContainsKey(genKey))
                            genParam.Item1.GeneratorName = genName;
                    }
                }
            }
        }

        private void setupSubGenerators()
        {            
            // Only sub-generator templates whose SubName is "Bond" are cloned; each clone is owned
            // by this element type.
            foreach (var subGen in TemplatesManager.ElementTypeSubGeneratorTemplates.Values.Where(sg => sg.SubName == this.GenerateBondLawSubName))
            {
                var key = TemplatesManager.GetGenOrSubGenKey(Prototype, subGen.Name);
                SubGenerators[key] = subGen.Clone(this);
            }
        }

        private void setupGenerateParameters()
        {
            GenerateBondLawParameter = new GeneratorTemplateParameter<ElementType>("Generate bond law", "Generate bond law", this, null, GenerateBondLawSubName);

            // With no bond sub-generator template present, the generator name stays empty and
            // Serialize writes no bond-law element.
            var firstSubgen = SubGenerators.Values.FirstOrDefault();
            if (firstSubgen != null)
                GenerateBondLawParameter.GeneratorName = firstSubgen.Name;
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            var reCurveType = elType as RECurveType;
            if (reCurveType != null)
            {
                reCurveType.NumProfiles = NumProfiles;
                reCurveType.ProfileDiameterUnit = this.ProfileDiameterUnit;
                reCurveType.IsEmbeddedReinforcement = this.IsEmbeddedReinforcement;
                reCurveType.IsEmbedShortBars = this.IsEmbedShortBars;
                // The bond-law parameter is cloned for the target so the two types do not share
                // one parameter object.
                reCurveType.GenerateBondLawParameter = GenerateBondLawParameter.Clone(GenerateBondLawParameter.Name, reCurveType, null) as GeneratorTemplateParameter<ElementType>;
            }
            base.CopyPropertiesTo(elType, stamp);
        }
        #endregion

        /// <summary>
        /// Calculate corss-section area. Call this only if IsCalculator = true. Otherwise it works on wrong values.
        /// </summary>
        public void CalculateCrossSectionAreaAndPerimeter()
        {
            // Example: 4 profiles of area 1.5e-4 give a cross-section area of 6e-4. A truss
            // geometry gets only the area; a cable gets both area and perimeter.
            double crossSectionArea = NumProfiles * ProfileArea;
            if (GeometryTruss != null)
                GeometryTruss.CrossSectionArea = crossSectionArea;
            else if (GeometryCable != null)
            {
                GeometryCable.CrossSectionArea = crossSectionArea;
                // The perimeter is the total surface of all profiles, for example 4 × π × 0.014 ≈
                // 0.176.
                GeometryCable.ReinforcementPerimeter = NumProfiles * Math.PI * ProfileDiameter;
            }
        }
    }
}
