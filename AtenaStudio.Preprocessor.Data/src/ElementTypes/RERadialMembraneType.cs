/*
 * Describes a reinforcement element type for radial membranes that is attached to curves and
 * meshed as 2D geometry, adding a subtype to the base reinforcement type. Validation rules and
 * defaults are the base ones extended with the axisymmetric sets. Cloning, copying, XML output and
 * project loading are delegated to the base class, with only the subtype and the element name
 * handled here.
 */
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
    [SerializeName("ReinforcingRadialMembraneType")]
    [ClassDisplayString("Reinforcing radial membrane type")]
    public sealed class RERadialMembraneType : REType, ISerializableObject {

        #region Fields

        private RERadialMembraneSubtype _subtype;

        #endregion // Fields

        #region Constructors

        public RERadialMembraneType()
            : base(REMainType.RadialMembrane, ElementGeometryType.Geometry2D, null) {
            // Radial membranes, like circumferential ones, are placed on curves.
            TargetGmType = GmObjectType.Curve;
        }
        public RERadialMembraneType(RERadialMembraneSubtype subtype, string name = null)
            : base(REMainType.RadialMembrane, ElementGeometryType.Geometry2D, name) {
            TargetGmType = GmObjectType.Curve;
            _subtype = subtype;
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        public RERadialMembraneType(RERadialMembraneType reRadialMembraneType, CloneTypes cloneType)
            : base(reRadialMembraneType, cloneType) {
            // The subtype is copied from the source field without going through SetProperty.
            _subtype = reRadialMembraneType._subtype;
        }

        #endregion // Constructors

        #region Properties

        public override bool ValidMaterials {
            // False unless the material is a reinforcement material that is itself valid, and
            // false for a null material.
            get { return (Material is ReinforcementMaterial) && Material.IsValid; }
        }
        /// <summary>
        /// Info about radial membrane
        /// </summary> 
        public RERadialMembraneSubtype Subtype {
            get { return _subtype; }
            set { SetProperty(ref _subtype, value); }
        }
        public override int SubtypeInt {
            get { return (int)Subtype; }
        }
        public override string SubtypeString {
            // Reads the display string declared on the enum member rather than its identifier.
            get { return AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString()); }
        }
        #endregion // Properties

        #region Overrided methods

        protected override void SetRules() {
            base.SetRules();

            // The axisymmetric rule set follows the base rules.
            _rules.Append(RETypeConstants.RulesAxisymmetricTypes);
        }
        protected override void SetDefault() {
            base.SetDefault();
            // Axisymmetric default values overlay the base defaults.
            this.SetDefaultValues(RETypeConstants.DefaultValuesAxisymmetricTypes);
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
            // A target of another concrete type receives only the base properties; a matching one
            // also gets the subtype, set directly on its field.
            if (elType is RERadialMembraneType) {
                (elType as RERadialMembraneType)._subtype = _subtype;
            }
            base.CopyPropertiesTo(elType, stamp);
        }

        public override void Serialize(XmlWriter writer) {
            SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            // The wrapping element takes its name from the SerializeName attribute, and the base
            // writes everything inside it.
            writer.WriteStartElement(serializeNameAttribute.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static RERadialMembraneType DeserializeFromProject(XElement element) {
            // The parameterless constructor supplies the starting state that DeserializeFrom then
            // fills from the element.
            var retype = new RERadialMembraneType();
            retype.DeserializeFrom(element);
            return retype;
        }

        public override ElementType CreateClone(CloneTypes type) {
            return new RERadialMembraneType(this, type);
        }

        #endregion // Overrided methods
    }
}
