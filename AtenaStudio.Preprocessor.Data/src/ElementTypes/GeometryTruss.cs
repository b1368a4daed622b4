/*
 * Describes truss element geometry by a single cross-section area with its unit, and derives from
 * it the radius of a circle with the same area. Setting the area or its unit tells the owning
 * element type that its base parameters changed. The area is kept in default units. In XML it is
 * stored converted to its own unit, and in the input text it is converted to the project's base
 * unit system. CopyPropertiesTo carries the area to another truss or to a cable geometry.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [ClassDisplayString("Truss geometry")]
    [SerializeName("GeometryTruss")]
    public sealed class GeometryTruss : ElementGeometry
    {
        private double _crossSectionArea;
        private string _crossSectionAreaUnit;
        /// <summary>
        /// Radius of a circle whose area equals the cross-section area; it is set only by the
        /// CrossSectionArea setter and by copying.
        /// </summary>
        private double _overallRadius;

        #region Ctors

        public GeometryTruss(ElementType type)
            : base(ElementGeometryType.GeometryTruss, type)
        {
        }

        /// <summary>
        /// Copies the area, unit and radius fields directly, so none of the setter side effects or
        /// notifications run.
        /// </summary>
        public GeometryTruss(GeometryTruss truss, CloneTypes type)
            : base(truss, type)
        {
            _crossSectionArea = truss.CrossSectionArea;
            _crossSectionAreaUnit = truss.CrossSectionAreaUnit;
            _overallRadius = truss.OverallRadius;
        }

        #endregion

        #region Properties

        public double CrossSectionArea
        {
            get => _crossSectionArea;
            set
            {
                SetProperty(ref _crossSectionArea, value);
                // Recomputed on every set as sqrt(A / π); an area of 3.1416e-4 gives a radius of
                // 0.01.
                OverallRadius = Math.Sqrt(value / Math.PI);
                // This line runs on every set, so the element type is notified even when the area
                // value is unchanged.
                ElementType.RaisePropertyChanged(() => ElementType.BaseParameters);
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
                }
                // Notification is raised on every set, even when the unit stays the same.
                ElementType.RaisePropertyChanged(() => ElementType.BaseParameters);
            }
        }

        public double OverallRadius
        {
            get => _overallRadius;
            private set => SetProperty(ref _overallRadius, value);
        }

        #endregion

        #region Methods

        #region Protected

        protected override void SetRules()
        {
            // Starts a fresh rule collection instead of calling base.SetRules, so only the truss
            // rules apply.
            _rules = new RulesCollection();
            _rules.Append(ElementGeometryConstants.RulesTruss);
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesTruss);
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(CrossSectionArea)] = Geometry.CrossSectionArea;
        }

        #endregion

        #region ISeriable

        public override void Serialize(XmlWriter writer)
        {
            var attribute = GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(attribute.Name);
            base.Serialize(writer);

            // After the base content, the area goes into a child element that holds the value
            // converted to CrossSectionAreaUnit together with that unit.
            writer.WriteStartElement(nameof(CrossSectionArea));
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(CrossSectionAreaUnit, CrossSectionArea).ToInvariantString());
            writer.WriteAttributeString("Unit", CrossSectionAreaUnit);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // The unit is read first because the value below is converted from it; if no unit is
            // stored, the conversion uses the unit already held. Both values go through their
            // setters, so OverallRadius is recomputed and the element type is notified.
            if (element.TryLoadProperty(nameof(CrossSectionArea), "Unit", out string crossSectionAreaUnit))
                CrossSectionAreaUnit = crossSectionAreaUnit;

            if (element.TryLoadProperty(nameof(CrossSectionArea), "Value", out double crossSectionArea))
                CrossSectionArea = UnitsConverter.ConvertToDefaultUnits(CrossSectionAreaUnit, crossSectionArea);
        }

        #endregion

        #region ICloneable

        public override ElementGeometry CreateClone(CloneTypes type)
        {
            return new GeometryTruss(this, type);
        }

        #endregion

        #region IInputString

        public override string InpString(int id)
        {
            StringBuilder sb = new StringBuilder(base.InpString(id));
            var format = ProjectSettings.Instance.InpValuesFormat;
            // Appends a block with TYPE "Truss" and an AREA value. The value is converted from the
            // default area unit to the project's base unit system and formatted with the project's
            // number format.
            sb.FormatInvariantAppendLine(" TYPE \"Truss\"\n   AREA {0:" + format + "}\n   ;",
                UnitsConverter.Convert("AREA", UnitsConverter.GetDefaultUnitsFor("AREA"), CrossSectionArea,
                PreProject.Instance.UnitsBaseSystem));

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// A truss target receives the area, unit and radius; a cable target receives only the area
        /// and unit; any other target gets just the base properties.
        /// </summary>
        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
            if (elGeometry is GeometryTruss)
            {
                (elGeometry as GeometryTruss).CrossSectionArea = CrossSectionArea;
                (elGeometry as GeometryTruss).CrossSectionAreaUnit = CrossSectionAreaUnit;

                (elGeometry as GeometryTruss).OverallRadius = OverallRadius;
            }
            else if (elGeometry is GeometryCable)
            {
                (elGeometry as GeometryCable).CrossSectionArea = CrossSectionArea;
                (elGeometry as GeometryCable).CrossSectionAreaUnit = CrossSectionAreaUnit;
            }
        }

        #endregion
    }
}
