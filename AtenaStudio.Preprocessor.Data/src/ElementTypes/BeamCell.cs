/*
 * Holds one cell of a beam geometry: a point at coordinates S and T, with an area, a material, a
 * rebar or solid flag and an enabled flag. Values are kept in default units. When written to or
 * read from XML they are converted to the parent geometry's reference unit, and the area uses that
 * unit squared. Reading a cell stores only a material id. Link later resolves that id against
 * DataCenter.Instance.Materials, and UpdateLinkIds records the current material's id again.
 * Validation uses the rebar or the solid cell rule set, chosen by the rebar flag.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [SerializeName("BeamCell")]
    public sealed class BeamCell : ValidatedObject, ISerializableObject, ILinked
    {
        /// <summary>
        /// Chooses the rule set in SetRules. It is set only through the constructors and Serialize
        /// does not write it, so reading from XML does not restore it.
        /// </summary>
        private bool _isRebar;
        /// <summary>
        /// Material id read by DeserializeFrom and kept until Link turns it into a Material; 0
        /// means there is no material to look up.
        /// </summary>
        private int _materialLinkId;
        private Material _material;
        private double _areaST;
        private double _coordS;
        private double _coordT;
        private bool _enabled;


        /// <summary>
        /// Sets only the parent geometry. The other values keep their field defaults until
        /// DeserializeFrom or the setters change them.
        /// </summary>
        public BeamCell(GeometryBeam parentGeometry)
        {
            Geometry = parentGeometry;
        }

        public BeamCell(GeometryBeam parentGeometry, bool isRebar, int id, Material material, double areaST, double coordS, double coordT, bool enabled)
        {
            Geometry = parentGeometry;
            _isRebar = isRebar;
            Id = id;
            _material = material;
            _areaST = areaST;
            _coordS = coordS;
            _coordT = coordT;
            _enabled = enabled;

            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Copies the values of another cell under a new parent geometry. The Material reference is
        /// shared with the source, and the pending material link id is not copied.
        /// </summary>
        public BeamCell(BeamCell cell, GeometryBeam parentGeometry)
        {
            _isRebar = cell._isRebar;
            Geometry = parentGeometry;
            Id = cell.Id;
            _material = cell.Material;
            _areaST = cell.AreaST;
            _coordS = cell.CoordS;
            _coordT = cell.CoordT;
            _enabled = cell.Enabled;

            SetRules();
            SetLabels();
        }

        #region Properties

        public int Id { get; private set; }

        public GeometryBeam Geometry { get; private set; }

        /// <summary>
        /// Runs the full validation each time it is read.
        /// </summary>
        public bool IsValid => ValidateAll();

        public int MaterialLinkId => _materialLinkId;

        /// <summary>
        /// This setter and the other value setters raise PropertyChanged only when the new value
        /// differs from the stored one.
        /// </summary>
        public Material Material
        {
            get => _material;
            set
            {
                if (_material != value)
                {
                    _material = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double AreaST
        {
            get => _areaST;
            set
            {
                if (_areaST != value)
                {
                    _areaST = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double CoordS
        {
            get => _coordS;
            set
            {
                if (_coordS != value)
                {
                    _coordS = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double CoordT
        {
            get => _coordT;
            set
            {
                if (_coordT != value)
                {
                    _coordT = value;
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

        #region ISerializaebleObject

        public void Serialize(XmlWriter writer)
        {
            var attribute = GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(attribute.Name);
            writer.WriteAttributeString("Id", Id.ToString());
            // Without a material the id written is 0.
            writer.WriteAttributeString("MaterialId", (Material != null ? Material.Id : 0).ToString());
            // Coordinates are converted from default units to the geometry's reference unit and
            // written in invariant format with up to 15 significant digits.
            writer.WriteAttributeString("CoordS", UnitsConverter.ConvertToUserUnits(Geometry.ReferenceUnit, CoordS).ToInvariantString("G15"));
            writer.WriteAttributeString("CoordT", UnitsConverter.ConvertToUserUnits(Geometry.ReferenceUnit, CoordT).ToInvariantString("G15"));
            // The area is converted with the reference unit squared, so a reference unit of m
            // gives the unit string m^2.
            writer.WriteAttributeString("AreaST", UnitsConverter.ConvertToUserUnits(Geometry.ReferenceUnit + "^2", AreaST).ToInvariantString("G15"));
            writer.WriteAttributeString("Enabled", Enabled.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each attribute is applied only when it is present and parses; otherwise the current
        /// value stays. Fields are set directly, so no PropertyChanged is raised. Geometry must
        /// already be set, because the conversions read its ReferenceUnit.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            if (element.Attribute("Id") is XAttribute e0 && ParserHelper.TryParse(e0.Value, out int id))
                Id = id;

            // Only the id is stored here. Material stays as it is until Link is called.
            if (element.Attribute("MaterialId") is XAttribute e1 && ParserHelper.TryParse(e1.Value, out int materialId))
                _materialLinkId = materialId;

            if (element.Attribute("CoordS") is XAttribute e2 && ParserHelper.TryParse(e2.Value, out double coordS))
                _coordS = UnitsConverter.ConvertToDefaultUnits(Geometry.ReferenceUnit, coordS);

            if (element.Attribute("CoordT") is XAttribute e3 && ParserHelper.TryParse(e3.Value, out double coordT))
                _coordT = UnitsConverter.ConvertToDefaultUnits(Geometry.ReferenceUnit, coordT);

            if (element.Attribute("AreaST") is XAttribute e4 && ParserHelper.TryParse(e4.Value, out double areaST))
                _areaST = UnitsConverter.ConvertToDefaultUnits(Geometry.ReferenceUnit + "^2", areaST);

            if (element.Attribute("Enabled") is XAttribute e5 && ParserHelper.TryParse(e5.Value, out bool enabled))
                _enabled = enabled;
        }

        #endregion

        #region IValidatable

        protected override void SetRules()
        {
            base.SetRules();
            // Rebar cells and solid cells are validated against different rule sets.
            if (_isRebar)
                _rules.Append(ElementGeometryConstants.RulesBeamRebarCell);
            else
                _rules.Append(ElementGeometryConstants.RulesBeamSolidCell);


        }

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(AreaST)] = "Area";
        }

        public override bool ValidateAll()
        {
            // ActiveState.ValidatedObject points at this cell while the base rules run and is
            // cleared once they return.
            ActiveState.ValidatedObject = this;
            var ret = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return ret;
        }

        #endregion


        #region ILinked

        /// <summary>
        /// Resolves the stored material id: a found material is assigned and a missing one clears
        /// Material. With an id of 0 nothing is looked up and Material is left unchanged, so a cell
        /// written with MaterialId 0 keeps whatever material it already holds.
        /// </summary>
        public void Link()
        {
            if (_materialLinkId != 0)
            {
                if (FindHelper.TryFindEntity(_materialLinkId, DataCenter.Instance.Materials, out Material m))
                    this.Material = m;
                else
                    this.Material = null;
            }
        }

        /// <summary>
        /// Brings the link id back in line with the current Material, or 0 when there is none; this
        /// is the same value that Serialize writes as MaterialId.
        /// </summary>
        public void UpdateLinkIds()
        {
            _materialLinkId = this.Material != null ? this.Material.Id : 0;
        }
        #endregion
    }
}
