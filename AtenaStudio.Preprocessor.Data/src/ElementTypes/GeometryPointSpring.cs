/*
 * Describes a point spring made of up to three springs, each with its own activation flag,
 * material, direction vector and vector length from the base class, plus a cross-section area and
 * a shared area unit kept here. Serialize writes one named element with a child per spring and
 * converts lengths and areas into user units. DeserializeFrom reads the same children back through
 * deserializeSpringSection and converts the values into default units. The copy constructor and
 * CopyPropertiesTo copy the base members first and then this class's areas and unit.
 * ThicknessAreaInpString emits an AREA line for one spring chosen by index.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Serialize reads the SerializeName value at run time and uses it as the XML element name, so
    /// renaming it changes the stored format.
    /// </summary>
    [ClassDisplayString("Point spring geometry")]
    [SerializeName("GeometryPointSpring")]
    public sealed class GeometryPointSpring: GeometrySpring
    {

        #region Private members

        /// <summary>
        /// Holds the area of spring 1, 2 and 3 in default units, since DeserializeFrom converts
        /// incoming values with ConvertToDefaultUnits before storing them.
        /// </summary>
        private double _crossSectionArea1;
        private double _crossSectionArea2;
        private double _crossSectionArea3;

        #endregion

        #region Constructors

        public GeometryPointSpring(ElementType type): base(ElementGeometryType.GeometryPointSpring, type)
        {
            
        }
        
        /// <summary>
        /// The base copies the inherited members. The areas are then assigned straight to the
        /// fields, so SetProperty does not run for them during cloning.
        /// </summary>
        public GeometryPointSpring(GeometryPointSpring geometry, CloneTypes type) : base(geometry, type)
        {
            _crossSectionArea1 = geometry.CrossSectionArea1;
            _crossSectionArea2 = geometry.CrossSectionArea2;
            _crossSectionArea3 = geometry.CrossSectionArea3;
            CrossSectionAreaUnit = geometry.CrossSectionAreaUnit;
        }

        #endregion
        
        #region Public properties

        /// <summary>
        /// This and the matching overrides for vectors 2 and 3 always return false for this
        /// geometry.
        /// </summary>
        public override bool IsVectorLocal1 => false;

        public double CrossSectionArea1
        {
            get => _crossSectionArea1;
            set => SetProperty(ref _crossSectionArea1, value);
        }

        public override bool IsVectorLocal2 => false;

        public double CrossSectionArea2
        {
            get => _crossSectionArea2;
            set => SetProperty(ref _crossSectionArea2, value);
        }

        public override bool IsVectorLocal3 => false;

        public double CrossSectionArea3
        {
            get => _crossSectionArea3;
            set => SetProperty(ref _crossSectionArea3, value);
        }

        /// <summary>
        /// Is used to convert areas in both directions during serialization. As a plain
        /// auto-property it raises no change notification, unlike the area setters.
        /// </summary>
        public string CrossSectionAreaUnit { get; set; }
        
        #endregion
        
        #region Public methods

        /// <summary>
        /// Copies the base members first. If the target is not a GeometryPointSpring, only those
        /// base members are copied. Otherwise the areas go through the target's setters, so its
        /// SetProperty logic runs.
        /// </summary>
        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
            var geometry = elGeometry as GeometryPointSpring;
            if (geometry == null) return;
            geometry.CrossSectionArea1 = CrossSectionArea1;
            geometry.CrossSectionArea2 = CrossSectionArea2;
            geometry.CrossSectionArea3 = CrossSectionArea3;
            geometry.CrossSectionAreaUnit = CrossSectionAreaUnit;
        }
        
        #endregion

        #region Protected methods

        /// <summary>
        /// The point-spring default values are applied after the base defaults.
        /// </summary>
        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesPointSpring);
        }

        /// <summary>
        /// Appends the point-spring rules after the base rules rather than replacing them.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(ElementGeometryConstants.RulesPointSpring);
        }

        /// <summary>
        /// Adds labels for the three area properties on top of the labels set by the base class.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["CrossSectionArea1"] = "Cross section area 1";
            _propertyLabels["CrossSectionArea2"] = "Cross section area 2";
            _propertyLabels["CrossSectionArea3"] = "Cross section area 3";
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Opens the element named by SerializeName and lets the base write its content into it.
        /// Each spring child then gets: Activate as the bool text; Material as the linked id, or
        /// "0" when no material is set; DirectionVector as three comma-separated components; and
        /// VectorLength and CrossSectionArea converted to user units in invariant format.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var serializeName = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(serializeName.Name);
            base.Serialize(writer);
            writer.WriteAttributeString("CrossSectionAreaUnit", CrossSectionAreaUnit);
            
            writer.WriteStartElement("Spring1");  
            writer.WriteAttributeString("Activate", ActivateSpring1.ToString());
            writer.WriteAttributeString("Material", Material1 == null ? "0" : Material1.Id.ToString()); 
            writer.WriteAttributeString("DirectionVector", ConvertHelper.ToStringSeparatedByComma(
                new []
                {
                    DirectionVector1[0], 
                    DirectionVector1[1], 
                    DirectionVector1[2],                    
                }, null, null, true));
            // All three springs share VectorLengthUnit for their lengths, just as they share
            // CrossSectionAreaUnit for their areas.
            writer.WriteAttributeString("VectorLength",    
                UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength1).ToInvariantString());    
            
            writer.WriteAttributeString("CrossSectionArea",    
                UnitsConverter.ConvertToUserUnits(CrossSectionAreaUnit, CrossSectionArea1).ToInvariantString() ); 
            
            writer.WriteEndElement();
            
            writer.WriteStartElement("Spring2");  
            writer.WriteAttributeString("Activate", ActivateSpring2.ToString());
            writer.WriteAttributeString("Material", Material2 == null ? "0" : Material2.Id.ToString());  
            writer.WriteAttributeString("DirectionVector", ConvertHelper.ToStringSeparatedByComma(
                new []
                {
                    DirectionVector2[0], 
                    DirectionVector2[1], 
                    DirectionVector2[2],                    
                }, null, null, true));
            writer.WriteAttributeString("VectorLength",  
                UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength2).ToInvariantString());  
            writer.WriteAttributeString("CrossSectionArea",      
                UnitsConverter.ConvertToUserUnits(CrossSectionAreaUnit, CrossSectionArea2).ToInvariantString() );   
            writer.WriteEndElement();
            
            writer.WriteStartElement("Spring3");  
            writer.WriteAttributeString("Activate", ActivateSpring3.ToString());
            writer.WriteAttributeString("Material", Material3 == null ? "0" : Material3.Id.ToString()); 
            
            writer.WriteAttributeString("DirectionVector", ConvertHelper.ToStringSeparatedByComma(
                new []
                {
                    DirectionVector3[0], 
                    DirectionVector3[1], 
                    DirectionVector3[2],                    
                }, null, null, true));
            writer.WriteAttributeString("VectorLength", 
                UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength3).ToInvariantString()); 
            writer.WriteAttributeString("CrossSectionArea",   
                UnitsConverter.ConvertToUserUnits(CrossSectionAreaUnit, CrossSectionArea3).ToInvariantString() ); 
            writer.WriteEndElement();
						
            // Closes the outer element opened with the SerializeName value. The three spring
            // elements are its children.
            writer.WriteEndElement();
        }

        /// <summary>
        /// CrossSectionAreaUnit must be read before the spring sections. Their area conversion uses
        /// it, and reading it afterwards would convert with the previous unit.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            
            var attribute = element.Attribute("CrossSectionAreaUnit");
            if (attribute!= null)
                CrossSectionAreaUnit = attribute.Value;
            // The inherited backing fields are passed by ref, so parsed values are written
            // directly into them without going through the property setters.
            deserializeSpringSection(element, "Spring1", ref _activateSpring1, ref _material1LinkId, ref _directionVector1, ref _vectorLength1, ref _crossSectionArea1);
            deserializeSpringSection(element, "Spring2", ref _activateSpring2, ref _material2LinkId, ref _directionVector2, ref _vectorLength2, ref _crossSectionArea2);
            deserializeSpringSection(element, "Spring3", ref _activateSpring3, ref _material3LinkId, ref _directionVector3, ref _vectorLength3, ref _crossSectionArea3);
        }

        /// <summary>
        /// Parses one spring child into the given fields. If the child is missing, every field
        /// keeps its value. Each attribute is applied only when it is present and parses, so a
        /// missing or malformed attribute leaves its field unchanged.
        /// </summary>
        private void deserializeSpringSection(XElement element, string springElementName, ref bool activate, 
            ref int materialId, ref CALMENO.GeometryLibrary.CcVector3d directionVector, ref double vectorLength, 
            ref double crossSectionArea)
        {
            var spring = element.Element(springElementName); 
            if (spring!= null)
            {
                var attribute = spring.Attribute("Activate");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool act))
                {
                    activate = act;
                }
               
                attribute = spring.Attribute("Material");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out int matId))
                {
                    materialId = matId;
                }
                
                attribute = spring.Attribute("DirectionVector");
                if (attribute != null && 
                    ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out double[] direction))
                {
                    // A count other than three shows an error and keeps the current vector. For
                    // example, "1,0" parses to two values and reports 2 against the expected 3.
                    if (direction.Length != 3) 
                        RegularMessages.ErrorWrongNumberOfValues(direction.Length, 3, MessageDisplayType.MLCenter);
                    else
                        directionVector = new CALMENO.GeometryLibrary.CcVector3d(direction[0], direction[1], direction[2]);
                }
                
                attribute = spring.Attribute("VectorLength");
                if (attribute != null && 
                    ParserHelper.TryParse(attribute.Value, out double vecLength))
                {
                    // Turns a length stored in user units back into default units, the reverse of
                    // the conversion in Serialize.
                    vectorLength = UnitsConverter.ConvertToDefaultUnits(VectorLengthUnit, vecLength);
                }
                
                attribute = spring.Attribute("CrossSectionArea");
                if (attribute != null && 
                    ParserHelper.TryParse(attribute.Value, out double crossSecArea))
                {
                    // Uses the CrossSectionAreaUnit already read by DeserializeFrom, or the
                    // existing unit if the attribute was absent.
                    crossSectionArea = UnitsConverter.ConvertToDefaultUnits(CrossSectionAreaUnit, crossSecArea);
                }
            }
        }
        
        #endregion

        #region IDuplicable members implementation

        /// <summary>
        /// Clones through the copy constructor, so base members and areas are copied in the same
        /// way.
        /// </summary>
        public override ElementGeometry CreateClone(CloneTypes type)
        {
            return new GeometryPointSpring(this, type);
        }

        #endregion

        #region Gettings preprocessor data

        /// <summary>
        /// Index 1 to 3 selects the spring's area. Any other index leaves the area at 0 and yields
        /// an "AREA" line with zero. For example, i = 2 reads CrossSectionArea2, converts it from
        /// the default AREA units into the project's base unit system, and formats it as a line
        /// starting with three spaces.
        /// </summary>
        public override string ThicknessAreaInpString(int i)
        {
            var sbArea = new StringBuilder();
            double crossSectionArea = 0;
            switch (i)
            {
                case 1:
                    crossSectionArea = CrossSectionArea1;
                    break;
                case 2:
                    crossSectionArea = CrossSectionArea2;
                    break;
                case 3:
                    crossSectionArea = CrossSectionArea3;
                    break;
            }

            // The project's number format is spliced into the composite format item, so the value
            // is written as "{0:<format>}" using invariant culture.
            var inpValuesFormat = ProjectSettings.Instance.InpValuesFormat;
            sbArea.FormatInvariantAppendLine(
                "   AREA {0:" + inpValuesFormat + "}", 
                UnitsConverter.Convert("AREA", UnitsConverter.GetDefaultUnitsFor("AREA"), crossSectionArea, PreProject.Instance.UnitsBaseSystem));
            
            return sbArea.ToString();

        }

        #endregion
    }
}
