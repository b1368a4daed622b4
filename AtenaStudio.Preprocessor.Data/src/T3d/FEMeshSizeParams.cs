/*
 * Holds the finite-element mesh size settings for one geometric target and moves them between the
 * object, the project XML and the T3d command text. A new instance gets defaults, colour,
 * validation rules and labels in that order, while the copy constructor takes every setting from
 * another instance. Serialize writes the attributes that DeserializeFrom reads back, with Size
 * stored in its own unit and converted to the default unit on load. DeserializeFromProject picks
 * the concrete subclass from the target geometry type and then fills it. A change to IsSelected on
 * any instance raises one static event.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    [SerializeName("FEMeshSizeParams")]
    [ClassDisplayString("FE mesh size parameters")]
    public abstract class FEMeshSizeParams : FEMeshParams, ICreateClone<FEMeshSizeParams>
    {
        public static readonly string RootName = "FEMeshSize";

        protected FEMeshDefinition          _feMeshDefinition;
        protected FEMeshSizeDefinition      _sizeDefinition;
        protected double                    _size;
        protected bool                      _isUsedFactor;
        protected double                    _factor;
        protected bool  _equidistant;

        public abstract FEMeshSizeParams CreateClone(CloneTypes cloneType);

        /// <summary>
        /// Static, so one subscription hears selection changes from every size-parameter instance,
        /// subclasses included, and each handler stays referenced until it unsubscribes.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        /// <summary>
        /// The four setup calls are virtual, so subclass overrides run here, before the subclass
        /// constructor body.
        /// </summary>
        protected FEMeshSizeParams(GmObjectType targetGmType, string name = null)
        {
            _targetGmType = targetGmType;
            _name         = name;

            SetDefault();
            SetDefaultColor();
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so copying raises no
        /// property-change notifications.
        /// </summary>
        public FEMeshSizeParams(FEMeshSizeParams sizeParams, CloneTypes cloneType) : base(sizeParams, cloneType)
        {
            _feMeshDefinition = sizeParams.FEMeshDefinition;
            _sizeDefinition = sizeParams.SizeDefinition;
            _size = sizeParams.Size;
            SizeUnit = sizeParams.SizeUnit;
            _isUsedFactor = sizeParams.IsUsedFactor;
            _factor = sizeParams.Factor;
            _equidistant = sizeParams.Equidistant;
        }

        public override FEMeshParamsType FEMeshParamsType => FEMeshParamsType.Size;

        public FEMeshDefinition FEMeshDefinition
        {
            get => _feMeshDefinition;
            set => SetProperty(ref _feMeshDefinition, value);
        }

        /// <summary>
        /// Definicija velicine
        /// </summary>
        public FEMeshSizeDefinition SizeDefinition
        {
            get => _sizeDefinition;
            set => SetProperty(ref _sizeDefinition, value);
        }

        /// <summary>
        /// Definicija velicine
        /// </summary>
        public double Size
        {
            get => _size;
            set => SetProperty(ref _size, value);
        }

        /// <summary>
        /// Jedinica velicine
        /// </summary>
        public string SizeUnit { get; set; }

        /// <summary>
        /// Faktor
        /// </summary>
        public bool IsUsedFactor
        {
            get => _isUsedFactor;
            set => SetProperty(ref _isUsedFactor, value);
        }

        /// <summary>
        /// Faktor velicine konacnog elementa
        /// </summary>
        public double Factor
        {
            get => _factor;
            set => SetProperty(ref _factor, value);
        }

        /// <summary>
        /// Equidistant
        /// </summary>
        public virtual bool Equidistant
        {
            get => _equidistant;
            set => SetProperty(ref _equidistant, value);
        }

        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // The event fires only when SetProperty returns true, and it passes null as the
                // event arguments.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels["SizeDefinition"] = Localization.FEMeshParameters.SizeDefinition;
            _propertyLabels["Size"] = Localization.FEMeshParameters.Size;
            _propertyLabels["Factor"] = Localization.FEMeshParameters.Factor;
            _propertyLabels["Equidistant"] = Localization.FEMeshParameters.Equidistant;
        }

        protected override void SetDefault()
        {
            // The shared default table is refreshed on every call and then applied, so each new
            // instance takes the table's values at the time it is created.
            FEMeshParamsConstants.UpdateDefaultValuesSizeParams();
            PropertiesExtensions.SetDefaultValues(this, FEMeshParamsConstants.DefaultValuesSizeParams);
        }

        public override string CmdString()
        {
            return $"FE mesh size parameters {Id}";
        }

        /// <summary>
        /// Builds space-prefixed fragments in a fixed order: size, then equidistant, then factor.
        /// For example, Size definition with Uniform, Equidistant true and factor 1.5 in use gives
        /// " size uni equidistant factor 1.500". With nothing set it returns an empty string.
        /// </summary>
        public override string T3dString(FeMeshFilter filter)
        {
            StringBuilder builder = new StringBuilder();

            // Size definition
            if (FEMeshDefinition == FEMeshDefinition.Size && SizeDefinition != FEMeshSizeDefinition.Default)
            {
                // Any other size definition appends nothing, even when FEMeshDefinition is Size.
                if (SizeDefinition == FEMeshSizeDefinition.Uniform)
                {
                    builder.Append(" size uni");
                }
                else if (SizeDefinition == FEMeshSizeDefinition.UserDefined)
                {
                    // Size is held in the default length unit and converted to the project's base
                    // unit system. The invariant culture and F3 always give a dot and three
                    // decimals, so a converted 0.05 is written as "0.050".
                    builder.AppendFormat(CultureInfo.InvariantCulture, " size {0:F3}", UnitsConverter.Convert("LENGTH", UnitsConverter.GetDefaultUnitsFor("LENGTH"), Size, PreProject.Instance.UnitsBaseSystem));
                }
            }

            if (Equidistant)
            {
                builder.Append(" equidistant");
            }

            // Factor
            if (IsUsedFactor)
            {
                // Factor is written as stored, with no unit conversion.
                builder.AppendFormat(CultureInfo.InvariantCulture, " factor {0:F3}", Factor);
            }

            return builder.ToString();
        }

        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            // Attributes
            writer.WriteAttributeString("FEMeshDefinition", FEMeshDefinition.ToString());
            writer.WriteAttributeString("SizeDefinition", SizeDefinition.ToString());
            // Size and its unit are written only for user-defined sizes. On load, Default and
            // Uniform take their size from the global options instead.
            if (SizeDefinition == FEMeshSizeDefinition.UserDefined)
            {
                // Written in SizeUnit rather than the default unit. DeserializeFrom reverses this
                // with ConvertToDefaultUnits, which needs the same SizeUnit.
                writer.WriteAttributeString("Size", UnitsConverter.ConvertToUserUnits(SizeUnit, Size).ToInvariantString());
                writer.WriteAttributeString("SizeUnit", SizeUnit.ToString());
            }
            writer.WriteAttributeString("Equidistant", Equidistant.ToString());
            writer.WriteAttributeString("IsUsedFactor", IsUsedFactor.ToString());
            writer.WriteAttributeString("Factor", Factor.ToInvariantString());
        }

        public static FEMeshSizeParams DeserializeFromProject(XElement element)
        {
            FEMeshSizeParams feMeshSizeParams;

            GmObjectType targetGmType = GetTargetGmType(element);
            // Any target type other than Point, Curve or Surface falls through to the solid
            // subclass.
            if (targetGmType == GmObjectType.Point)
            {
                feMeshSizeParams = new FEMeshSizePointParams();
            }
            else if (targetGmType == GmObjectType.Curve)
            {
                feMeshSizeParams = new FEMeshSizeCurveParams();
            }
            else if (targetGmType == GmObjectType.Surface)
            {
                feMeshSizeParams = new FEMeshSizeSurfaceParams();
            }
            else
            {
                feMeshSizeParams = new FEMeshSizeSolidParams();
            }

            // Deserialize
            feMeshSizeParams.DeserializeFrom(element);

            return feMeshSizeParams;
        }

        public override void DeserializeFrom(XElement element)
        {
            // Attributes are parsed into the fields directly, bypassing the setters, so loading
            // raises no change notifications.
            base.DeserializeFrom(element);

            // Attributes
            if (element.Attribute("FEMeshDefinition") is XAttribute feMeshDefinitionAttribute
                && feMeshDefinitionAttribute.Value.TryParse(out FEMeshDefinition feMeshDefinition))
            {
                _feMeshDefinition = feMeshDefinition;
            }

            if (element.Attribute("SizeDefinition") is XAttribute sizeDefinitionAttribute
                && sizeDefinitionAttribute.Value.TryParse(out FEMeshSizeDefinition sizeDefinition))
            {
                _sizeDefinition = sizeDefinition;
            }

            // SizeUnit has to be read before Size, because the Size conversion uses it.
            if (element.Attribute("SizeUnit") is XAttribute sizeUnitAttribute)
            {
                SizeUnit = sizeUnitAttribute.Value;
            }

            if (element.Attribute("Size") is XAttribute sizeAttribute
                && sizeAttribute.Value.TryParse(out double size))
            {
                _size = UnitsConverter.ConvertToDefaultUnits(SizeUnit, size);
            }
            else if (_sizeDefinition == FEMeshSizeDefinition.Default)
            {
                _size = T3dGlobalOptions.Instance.DefaultMeshSize.Value;
            }
            else if (_sizeDefinition == FEMeshSizeDefinition.Uniform)
            {
                _size = T3dGlobalOptions.Instance.UniformMeshSize.Value;
            }

            if (element.Attribute("Equidistant") is XAttribute EquidistantAttribute
                && EquidistantAttribute.Value.TryParse(out bool equidistant))
            {
                _equidistant = equidistant;
            }

            if (element.Attribute("IsUsedFactor") is XAttribute isUsedFactorAttribute
                && isUsedFactorAttribute.Value.TryParse(out bool isUsedFactor))
            {
                _isUsedFactor = isUsedFactor;
            }

            if (element.Attribute("Factor") is XAttribute factorAttribute
                && factorAttribute.Value.TryParse(out double factor))
            {
                _factor = factor;
            }
        }

        protected override void SetRules()
        {
            base.SetRules();

            // Size rules are appended after the base rules, so the base rules keep their earlier
            // position.
            _rules.Append(FEMeshParamsConstants.RulesFEMeshSizeParams);
        }
    }
}
