/*
 * Describes a reinforcement element type for circumferential bars that is attached to points and
 * meshed as truss geometry, holding bar diameter, bar count and a subtype. The diameter and count
 * setters both recompute the truss cross-section area, so the two must stay consistent. Cloning,
 * copying into another instance, XML writing and project loading go through the base class, with
 * this class adding only its own fields and the element name.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
    [SerializeName("ReinforcingCircumferentialBarType")]
    [ClassDisplayString("Reinforcing circumferential bar type")]
    public sealed class RECircumferentialBarType : RECurveType, ISerializableObject {

        #region Fields
        /// <summary>
        /// Backing value for ProfileDiameter; its setter derives ProfileArea and the truss area
        /// from it.
        /// </summary>
        private double _profileDiameter;
        /// <summary>
        /// Bar count that multiplies the single-bar area into the truss cross-section area; zero
        /// gives an area of zero.
        /// </summary>
        private int _numProfiles;
        private RECircumferentialBarSubtype _subtype;

        #endregion // Fields

        #region Constructors

        public RECircumferentialBarType()
            : base(REMainType.CircumferentialBar, ElementGeometryType.GeometryTruss, null) {
            // Circumferential bars are assigned to point geometry, whereas the membrane types
            // target curves.
            TargetGmType = GmObjectType.Point;
        }
        public RECircumferentialBarType(RECircumferentialBarSubtype subtype, string name = null)
            : base(REMainType.CircumferentialBar, ElementGeometryType.GeometryTruss, name) {
            TargetGmType = GmObjectType.Point;
            _subtype = subtype;
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        public RECircumferentialBarType(RECircumferentialBarType reCircumferentialBarType, CloneTypes cloneType)
            : base(reCircumferentialBarType, cloneType) {
            // Fields are assigned directly rather than through the setters, so this constructor
            // recomputes no cross-section area.
            ProfileArea = reCircumferentialBarType.ProfileArea;
            _numProfiles = reCircumferentialBarType.NumProfiles;
            _profileDiameter = reCircumferentialBarType.ProfileDiameter;
            _subtype = reCircumferentialBarType._subtype;
        }

        #endregion // Constructors

        #region Properties

        public override double ProfileArea { get; set; }

        /// <summary>
        /// Diameter of bars
        /// </summary>
        public override double ProfileDiameter {
            get { return _profileDiameter; }
            set {
                // Unchanged values return early, so neither SetProperty nor the area recomputation
                // runs.
                if (value != _profileDiameter) {
                    SetProperty(ref _profileDiameter, value);
                    // Example: diameter 0.02 gives radius 0.01 and ProfileArea about 3.1416e-4;
                    // with four profiles the truss area becomes about 1.2566e-3.
                    var radius = value / 2.0;
                    ProfileArea = System.Math.PI * radius * radius;
                    GeometryTruss.CrossSectionArea = ProfileArea * _numProfiles;
                }
            }
        }

        /// <summary>
        /// Number of circumferential bars in circular cut.
        /// This is mandatory item to automatic calculation of reinforcing area.
        /// </summary>
        public override int NumProfiles {
            get { return _numProfiles; }
            set {
                if (value != _numProfiles) {
                    SetProperty(ref _numProfiles, value);
                    var radius = _profileDiameter / 2.0;
                    // The area is derived from the stored diameter, not from ProfileArea, so a
                    // ProfileArea assigned through its public setter does not change this result.
                    GeometryTruss.CrossSectionArea = System.Math.PI * radius * radius * value;
                }
            }
        }

        public override bool ValidMaterials {
            // A null material also yields false, because the type test fails before IsValid is
            // read.
            get { return (Material is ReinforcementMaterial) && Material.IsValid; }
        }

        /// <summary>
        /// Info about circumferential bar
        /// </summary>   
        public RECircumferentialBarSubtype Subtype {
            get { return _subtype; }
            set { SetProperty(ref _subtype, value); }
        }
        public override int SubtypeInt {
            get { return (int)Subtype; }
        }
        public override string SubtypeString {
            get { return AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString()); }
        }
        #endregion // Properties

        #region Overrided methods

        protected override void SetRules() {
            base.SetRules();

            // Axisymmetric rules are appended after the base rules.
            _rules.Append(RETypeConstants.RulesAxisymmetricTypes);
        }
        protected override void SetDefault() {
            base.SetDefault();
            this.SetDefaultValues(RETypeConstants.DefaultValuesAxisymmetricTypes);
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
            // Only the same concrete type receives the bar fields, and the count is not copied.
            // ProfileDiameter goes through its setter, which overwrites the copied ProfileArea
            // when the target's diameter differs and recomputes the truss area with the target's
            // own count. The subtype is written to the field, bypassing SetProperty.
            if (elType is RECircumferentialBarType) {
                (elType as RECircumferentialBarType).ProfileArea = ProfileArea;
                (elType as RECircumferentialBarType).ProfileDiameter = ProfileDiameter;
                (elType as RECircumferentialBarType)._subtype = this._subtype;
            }
            base.CopyPropertiesTo(elType, stamp);
        }

        public override void Serialize(XmlWriter writer) {
            SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            // The element name comes from the SerializeName attribute and the base writes the
            // contents; no bar-specific fields are written here.
            writer.WriteStartElement(serializeNameAttribute.Name);
            base.Serialize(writer);
            writer.WriteEndElement();
        }

        public static RECircumferentialBarType DeserializeFromProject(XElement element) {
            // The instance starts in the parameterless constructor's state before DeserializeFrom
            // fills it from the element.
            var retype = new RECircumferentialBarType();
            retype.DeserializeFrom(element);
            return retype;
        }

        public override ElementType CreateClone(CloneTypes type) {
            return new RECircumferentialBarType(this, type);
        }

        #endregion // Overrided methods
    }
}
