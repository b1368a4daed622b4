/*
 * Describes a reinforcement element type for circumferential membranes that is attached to curves
 * and meshed as 2D geometry, carrying only a subtype beyond what the base type holds. Rules and
 * defaults extend the base ones with the axisymmetric sets. Cloning, copying, XML writing and
 * project loading rely on the base class, with this class handling the subtype and the element
 * name.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
    [SerializeName("ReinforcingCircumferentialMembraneType")]
    [ClassDisplayString("Reinforcing circumferential membrane type")]
    public sealed class RECircumferentialMembraneType : REType, ISerializableObject {

        #region Fields

        private RECircumferentialMembraneSubtype _subtype;

        #endregion // Fields

        #region Constructors

        public RECircumferentialMembraneType()
            : base(REMainType.CircumferentialMembrane, ElementGeometryType.Geometry2D, null) {
            // Membranes are attached to curves in the geometric model.
            TargetGmType = GmObjectType.Curve;
        }
        public RECircumferentialMembraneType(RECircumferentialMembraneSubtype subtype, string name = null)
            : base(REMainType.CircumferentialMembrane, ElementGeometryType.Geometry2D, name) {
            TargetGmType = GmObjectType.Curve;
            _subtype = subtype;
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        public RECircumferentialMembraneType(RECircumferentialMembraneType reCircumferentialMembraneType, CloneTypes cloneType)
            : base(reCircumferentialMembraneType, cloneType) {
            // Copied straight from the source field, so SetProperty is not called while cloning.
            _subtype = reCircumferentialMembraneType._subtype;
        }

        #endregion // Constructors

        #region Properties

        public override bool ValidMaterials {
            // Counts only a reinforcement material that reports itself valid; a null material
            // yields false.
            get { return (Material is ReinforcementMaterial) && Material.IsValid; }
        }

        /// <summary>
        /// Info about circumferential membrane
        /// </summary>    
        public RECircumferentialMembraneSubtype Subtype {
            get { return _subtype; }
            set { SetProperty(ref _subtype, value); }
        }
        public override int SubtypeInt {
            get { return (int)Subtype; }
        }
        public override string SubtypeString {
            // Returns the display string attached to the enum member instead of its raw name.
            get { return AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString()); }
        }
        #endregion // Properties

        #region Overrided methods

        protected override void SetRules() {
            base.SetRules();

            // Appended after the base rules, which stay first.
            _rules.Append(RETypeConstants.RulesAxisymmetricTypes);
        }
        protected override void SetDefault() {
            base.SetDefault();
            // Base defaults apply first, then the axisymmetric values are set over them.
            this.SetDefaultValues(RETypeConstants.DefaultValuesAxisymmetricTypes);
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
            // Only a target of the same concrete type takes the subtype, assigned to the field
            // without SetProperty; any other target gets only the base properties.
            if (elType is RECircumferentialMembraneType) {
                (elType as RECircumferentialMembraneType)._subtype = _subtype;
            }
            base.CopyPropertiesTo(elType, stamp);
        }

        public override void Serialize(XmlWriter writer) {
            SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            // The SerializeName attribute names the wrapping element around the base output; the
            // subtype is not written here.
            writer.WriteStartElement(serializeNameAttribute.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static RECircumferentialMembraneType DeserializeFromProject(XElement element) {
            // Built with the parameterless constructor, so the subtype holds the enum default
            // unless DeserializeFrom assigns it.
            var retype = new RECircumferentialMembraneType();
            retype.DeserializeFrom(element);
            return retype;
        }

        public override ElementType CreateClone(CloneTypes type) {
            return new RECircumferentialMembraneType(this, type);
        }

        #endregion // Overrided methods
    }
}
