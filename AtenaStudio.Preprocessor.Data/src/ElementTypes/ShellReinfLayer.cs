/*
 * Models one reinforcement layer of a shell. It holds a material, a bar count and diameter, a
 * cover, the resulting distance from the shell face and cross-section area, a side, a vector and
 * flags. In calculator mode, changing the count, diameter or cover, or switching the mode on,
 * recomputes the distance and area from them; otherwise both values are set directly. Position
 * turns the distance into an offset from the mid-plane for a given thickness. Lengths and the area
 * are stored in default units and converted to their own units when written to and read from XML.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [SerializeName("ShellReinfLayer")]
    public sealed class ShellReinfLayer : ShellLayer, ISerializableObject
    {
        private double _distance;
        private double _crossSectionArea;
        private string _crossSectionAreaUnit;
        /// <summary>
        /// When true, Distance and CrossSectionArea follow from the cover, the diameter and the
        /// number of profiles through UpdateDistanceAndArea.
        /// </summary>
        private bool _isCalculator;
        private int _numberOfProfiles;
        private double _diameter;
        /// <summary>
        /// Unit in which Diameter, Cover and Distance are written to XML; the area uses
        /// CrossSectionAreaUnit instead.
        /// </summary>
        private string _referenceUnit;
        private double _cover;
        private bool _activeInCompression;
        private CcVector3d _vector;
        public ReinforcementLocation _location;
        /// <summary>
        /// Starts as true, so a layer read from XML without an Enabled attribute stays enabled.
        /// </summary>
        private bool _enabled = true;

        public ShellReinfLayer(GeometryShell geometry) : base(geometry)
        {
        }

        /// <summary>
        /// The base constructor applies defaults, labels and rules before the Id is set here.
        /// </summary>
        public ShellReinfLayer(GeometryShell geometry, int id, Materials.Material material) : base(geometry, material)
        {
            Id = id;
        }

        /// <summary>
        /// Copies every value field, Id included. Because the fields are set directly, calculator
        /// mode does not recompute anything and the source's distance and area are kept exactly.
        /// </summary>
        public ShellReinfLayer(ShellReinfLayer layer) : base(layer)
        {
            Id = layer.Id;
            _distance = layer.Distance;
            _crossSectionArea = layer.CrossSectionArea;
            _crossSectionAreaUnit = layer.CrossSectionAreaUnit;
            _isCalculator = layer.IsCalculator;
            _numberOfProfiles = layer.NumberOfProfiles;
            _diameter = layer.Diameter;
            _referenceUnit = layer.ReferenceUnit;
            _cover = layer.Cover;
            _activeInCompression = layer.ActiveInCompression;
            _vector = layer.Vector; 
            _location = layer.Location;
            _enabled = layer.Enabled;
        }

        #region Properties

        public int Id { get; private set; }

        public double Distance
        {
            get => _distance;
            set
            {
                if (_distance != value)
                {
                    _distance = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double CrossSectionArea
        {
            get => _crossSectionArea;
            set
            {
                if (_crossSectionArea != value)
                {
                    _crossSectionArea = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string CrossSectionAreaUnit
        {
            get => _crossSectionAreaUnit;
            set
            {
                if (_crossSectionAreaUnit != value)
                {
                    _crossSectionAreaUnit = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool IsCalculator
        {
            get => _isCalculator;
            set
            {
                if (_isCalculator != value)
                {
                    _isCalculator = value;

                    // Only switching on recomputes; switching off leaves the last computed
                    // distance and area in place.
                    if (value)
                    {
                        UpdateDistanceAndArea();
                    }

                    RaisePropertyChanged();
                }
            }
        }

        public int NumberOfProfiles
        {
            get => _numberOfProfiles;
            set
            {
                if (_numberOfProfiles != value)
                {
                    _numberOfProfiles = value;
                    // Like Diameter, a change here recomputes the distance and area only in
                    // calculator mode.
                    if (IsCalculator)
                        UpdateDistanceAndArea();
                    RaisePropertyChanged();
                }
            }
        }

        public double Diameter
        {
            get => _diameter;
            set
            {
                if (_diameter != value)
                {
                    _diameter = value;

                    if (IsCalculator)
                    {
                        UpdateDistanceAndArea();
                    }

                    RaisePropertyChanged();
                }
            }
        }

        public string ReferenceUnit
        {
            get => _referenceUnit;
            set
            {
                if (_referenceUnit != value)
                {
                    _referenceUnit = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double Cover
        {
            get => _cover;
            set
            {
                if (_cover != value)
                {
                    _cover = value;

                    // The cover recomputes the values only in calculator mode.
                    if (IsCalculator)
                        UpdateDistanceAndArea();

                    RaisePropertyChanged();
                }
            }
        }

        public bool ActiveInCompression
        {
            get => _activeInCompression;
            set
            {
                if (_activeInCompression != value)
                {
                    _activeInCompression = value;
                    RaisePropertyChanged();
                }
            }
        }

        public CcVector3d Vector
        {
            get => _vector;
            set
            {
                if (_vector != value)
                {
                    _vector = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ReinforcementLocation Location
        {
            get => _location;
            set
            {
                if (_location != value)
                {
                    _location = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged();
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Returns the layer's offset from the mid-plane: positive for any location other than
        /// Bottom, negative for Bottom. For a thickness of 0.2 and a distance of 0.03 the result is
        /// 0.07, or -0.07 when the location is Bottom.
        /// </summary>
        public double Position(double thicknes)
        {
            if (_location == ReinforcementLocation.Bottom)
            {
                return -(thicknes / 2 - _distance);
            }
            else
            {
                return thicknes / 2 - _distance;
            }
        }

        /// <summary>
        /// Distance is the cover plus half a bar diameter, and the area is n·π·d²/4. With cover
        /// 0.03, diameter 0.01 and 4 profiles, the distance is 0.035 and the area is about
        /// 3.1416e-4. Both values go through their setters, which raise PropertyChanged but do not
        /// call back into this method.
        /// </summary>
        private void UpdateDistanceAndArea()
        {
            Distance = Cover + Diameter / 2;
            CrossSectionArea = NumberOfProfiles * Diameter * Diameter * Math.PI / 4;
        }


        #region ValidatedObject

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(IsCalculator)] = General.Calculator;
            _propertyLabels[nameof(Distance)] = "Distance";
            _propertyLabels[nameof(CrossSectionArea)] = "Cross section area";
            _propertyLabels[nameof(NumberOfProfiles)] = "Number of profiles";
            _propertyLabels[nameof(Diameter)] = "Profile diameter";
            _propertyLabels[nameof(Cover)] = "Cover";
        }

        #endregion

        #region ISeriable

        /// <summary>
        /// Opens the element before calling base.Serialize, because the base adds the Material
        /// attribute to the current element. Lengths are written converted to ReferenceUnit and the
        /// area converted to CrossSectionAreaUnit, each with up to 15 significant digits.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(attribute.Name);

            writer.WriteAttributeString("Id", Id.ToString());
            base.Serialize(writer);

            writer.WriteAttributeString("Enabled", Enabled.ToString());
            writer.WriteAttributeString("Location", Location.ToString());
            writer.WriteAttributeString("IsCalculator", IsCalculator.ToString());
            writer.WriteAttributeString("Diameter", UnitsConverter.ConvertToUserUnits(ReferenceUnit, Diameter).ToInvariantString("G15"));
            writer.WriteAttributeString("NumberOfProfiles", NumberOfProfiles.ToString());
            writer.WriteAttributeString("Cover", UnitsConverter.ConvertToUserUnits(ReferenceUnit, Cover).ToInvariantString("G15"));
            writer.WriteAttributeString("Distance", UnitsConverter.ConvertToUserUnits(ReferenceUnit, Distance).ToInvariantString("G15"));
            writer.WriteAttributeString("Unit", ReferenceUnit);
            writer.WriteAttributeString("CrossSectionArea", UnitsConverter.ConvertToUserUnits(CrossSectionAreaUnit, CrossSectionArea).ToInvariantString("G15"));
            writer.WriteAttributeString("CrossSectionAreaUnit", CrossSectionAreaUnit);
            writer.WriteAttributeString("ActiveInCompression", ActiveInCompression.ToString());
            writer.WriteAttributeString("Vector", Vector.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Most values are written to fields, so calculator mode does not recompute the stored
        /// distance and area and no notification is raised. The exceptions are ReferenceUnit,
        /// CrossSectionAreaUnit and Vector, which go through their setters. A missing or
        /// unparseable attribute leaves the current value.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);


            if (element.Attribute("Id") is XAttribute e0 && ParserHelper.TryParse(e0.Value, out int id))
                this.Id = id;

            if (element.Attribute("Enabled") is XAttribute e1 && ParserHelper.TryParse(e1.Value, out bool isActive))
                _enabled = isActive;

            if (element.Attribute("Location") is XAttribute e2 && ParserHelper.TryParse(e2.Value, out ReinforcementLocation location))
                _location = location;
            
            if (element.Attribute("IsCalculator") is XAttribute e3 && ParserHelper.TryParse(e3.Value, out bool isCalculator))
                _isCalculator = isCalculator;

            // The unit is read before Diameter, Cover and Distance because their conversions use
            // it.
            if (element.Attribute("Unit") is XAttribute e4 && ParserHelper.TryParse(e4.Value, out string referenceUnit))
                this.ReferenceUnit = referenceUnit;

            if (element.Attribute("Diameter") is XAttribute e5 && ParserHelper.TryParse(e5.Value, out double diameter))
                _diameter = UnitsConverter.ConvertToDefaultUnits(this.ReferenceUnit, diameter);

            if (element.Attribute("NumberOfProfiles") is XAttribute e6 && ParserHelper.TryParse(e6.Value, out int numberOfProfiles))
                _numberOfProfiles = numberOfProfiles;

            if (element.Attribute("Cover") is XAttribute e7 && ParserHelper.TryParse(e7.Value, out double cover))
                _cover = UnitsConverter.ConvertToDefaultUnits(this.ReferenceUnit, cover);

            if (element.Attribute("Distance") is XAttribute e8 && ParserHelper.TryParse(e8.Value, out double distance))
                _distance = UnitsConverter.ConvertToDefaultUnits(this.ReferenceUnit, distance);

            // The area unit is read before the area value, which is converted from it.
            if (element.Attribute("CrossSectionAreaUnit") is XAttribute e9 && ParserHelper.TryParse(e9.Value, out string crossSectionAreaUnit))
                this.CrossSectionAreaUnit = crossSectionAreaUnit;

            if (element.Attribute("CrossSectionArea") is XAttribute e10 && ParserHelper.TryParse(e10.Value, out double crossSectionArea))
                _crossSectionArea = UnitsConverter.ConvertToDefaultUnits(this.CrossSectionAreaUnit, crossSectionArea);

            if (element.Attribute("ActiveInCompression") is XAttribute e11 && ParserHelper.TryParse(e11.Value, out bool activeInCompression))
                _activeInCompression = activeInCompression;

            // The vector is replaced only when the text parses to exactly three comma-separated
            // numbers.
            if (element.Attribute("Vector") is XAttribute e12 && ParserHelper.TryParseArraySeparatedByComma(e12.Value, out double[] vectorArray) && vectorArray.Length == 3)
                Vector = new CcVector3d(vectorArray[0], vectorArray[1], vectorArray[2]);
        }

        #endregion

        #region ICloneable

        public override ShellLayer CreateClone(CloneTypes type)
        {
            return new ShellReinfLayer(this);
        }

        #endregion
    }
}
