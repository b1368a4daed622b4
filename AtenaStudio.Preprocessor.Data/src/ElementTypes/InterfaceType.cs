/*
 * Abstract base for the 2D and 3D interface element types, sitting between ElementType and those
 * subclasses. It records which interface main type the instance is, and adds the interface layer
 * of rules and defaults on top of the base layer. It accepts only an interface material as valid.
 * When saving, it appends the geometry's XML after the base content, inside the element each
 * subclass opens.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Materials;
using System.Xml.Linq;
namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [ClassDisplayString("Interface type")]
    public abstract class InterfaceType : ElementType
    {
        protected InterfaceMainType _interfaceMainType;
        protected InterfaceType(InterfaceMainType mainType, ElementGeometryType geometryType, string name = null) : base(ElementMainType.InterfaceType, geometryType)
        {
            _interfaceMainType = mainType;
            _name = name;
            // SetDefault is virtual, so this reaches the most derived override. That override runs
            // before the derived constructor body, so fields set there, such as the target object
            // kind, are not yet assigned.
            this.SetDefault();
        }
        public InterfaceType(InterfaceType type, CloneTypes cloneType) : base(type, cloneType)
        {
            _interfaceMainType = type._interfaceMainType;
        }

        public InterfaceMainType InterfaceMainType => _interfaceMainType;
        /// <summary>
        /// False when there is no material, when the material is not an InterfaceMaterial, or when
        /// its IsValid is false.
        /// </summary>
        public override bool ValidMaterials => _material is not null && _material is InterfaceMaterial && _material.IsValid;
        /// <summary>
        /// Interface types have no subtype, so the string is empty and the number is 0.
        /// </summary>
        public override string SubtypeString => "";
        public override int SubtypeInt => default;
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(InterfaceTypeConstants.RulesInterface);
        }
        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(InterfaceTypeConstants.DefaultValuesInterface);
        }
        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            base.CopyPropertiesTo(elType, stamp);
        }
        public override void Serialize(System.Xml.XmlWriter writer)
        {
            // Base content is written first, and the geometry follows it.
            base.Serialize(writer);
            this.Geometry.Serialize(writer);
        }
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

        }
    }
}
