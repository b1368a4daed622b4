/*
 * Base for the layers of a shell geometry, holding the parent shell and a material. The
 * constructors apply defaults, labels and rules, and the defaults and rules are adjusted to the
 * shell's ReferenceThickness, so the geometry is assigned first. Serialization writes only the
 * material id, as an attribute of the element a subclass has opened. Reading stores that id, and
 * Link resolves it against DataCenter.Instance.Materials.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public abstract class ShellLayer : ValidatedObject, ISerializableObject, ILinked
    {
        /// <summary>
        /// Material id read by DeserializeFrom and resolved by Link; 0 means there is nothing to
        /// look up.
        /// </summary>
        protected int _materialLinkId;

        private Material _material;

        public abstract ShellLayer CreateClone(CloneTypes type);

        /// <summary>
        /// Geometry is assigned before SetDefault and SetRules because both read
        /// Geometry.ReferenceThickness.
        /// </summary>
        protected ShellLayer(GeometryShell shell)
        {
            this.Geometry = shell;
            SetDefault();
            SetLabels();
            SetRules();
        }

        protected ShellLayer(GeometryShell shell, Material material)
        {
            this.Geometry = shell;
            _material = material;
            SetDefault();
            SetLabels();
            SetRules();
        }

        /// <summary>
        /// The copy keeps the source's geometry and material and skips SetDefault, so the values
        /// come from whatever the subclass copy constructor sets.
        /// </summary>
        protected ShellLayer(ShellLayer layer)
        {
            _material = layer.Material;
            this.Geometry = layer.Geometry;

            SetLabels();
            SetRules();
        }

        #region Properties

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

        public GeometryShell Geometry { get; private set; }

        #endregion

        /// <summary>
        /// Applies the shell layer defaults, passes this shell's ReferenceThickness to update their
        /// thickness-dependent parameters, then applies the set again so the updated values take
        /// effect.
        /// </summary>
        protected void SetDefault()
        {
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesShellLayer);
            ElementGeometryConstants.UpdateDefaultValuesShellLayerParams(Geometry.ReferenceThickness);
            this.SetDefaultValues(ElementGeometryConstants.DefaultValuesShellLayer);
        }

        #region ValidatedObject

        protected override void SetRules()
        {
            base.SetRules();
            // Rule parameters are updated with this shell's thickness before the calculator rules
            // are appended.
            ElementGeometryConstants.UpdateDefaultRulesShellLayerParams(Geometry.ReferenceThickness);
            _rules.Append(ElementGeometryConstants.RulesShellCalculator);
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(Material)] = "Material";
        }

        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this;
            var ret = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return ret;
        }

        #endregion

        #region ISerializableObject

        /// <summary>
        /// Writes only an attribute, so it must be called after the subclass opens its element and
        /// before any child content is written.
        /// </summary>
        public virtual void Serialize(XmlWriter writer)
        {
            // Without a material there is no id to write, so the attribute is left out.
            if (Material != null)
                writer.WriteAttributeString("Material", Material.Id.ToString());
        }

        /// <summary>
        /// Only the id is stored here; Material is left as it is until Link runs.
        /// </summary>
        public virtual void DeserializeFrom(XElement element)
        {
            if (element.Attribute("Material") is XAttribute e0 && ParserHelper.TryParse(e0.Value, out int materialId))
            {
                _materialLinkId = materialId;
            }
        }

        #endregion

        #region ILinked

        /// <summary>
        /// A found material is assigned and a missing one clears Material. When the id is 0,
        /// nothing is looked up and Material keeps its current value.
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
        /// Sets the link id from the current Material, or to 0 when there is none.
        /// </summary>
        public void UpdateLinkIds()
        {
            _materialLinkId = this.Material != null ? this.Material.Id : 0;
        }

        #endregion
    }
}
