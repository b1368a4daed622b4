/*
 * Holds the advanced mesh options for a curve: a mirror reference with optional equidistancing and
 * octree choices, a duplicate reference, and a pair of transition settings. Each group has its own
 * IsUsed flag, and T3dString and Serialize write a group's values only while that flag is true.
 * DeserializeFrom reads every attribute on its own, so a missing or unparsable value leaves that
 * field as it was. SetRules rebuilds the shared curve rule set from the current curves before
 * appending it, so the id limits follow the model as it is when rules are set.
 */
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    /// <summary>
    /// A class with FE mesh size parameters for curves
    /// </summary>
    [SerializeName("FEMeshAdvancedCurveParams")]
    [ClassDisplayString("FE mesh size parameters for curves")]
    public sealed class FEMeshAdvancedCurveParams : FEMeshAdvancedParams
    {
        /// <summary>
        /// Mirror group: MirrorId names another curve, and the two choice fields affect the output
        /// only while the mirror flag is set.
        /// </summary>
        private bool _isUsedMirror;
        private int _mirrorId;
        private FEMeshWeakSimpleDefinition _mirrorWeakSimple;
        private FEMeshYesNoNotUsedDefinition _mirrorOctree;

        /// <summary>
        /// Duplicate group: DuplicateId is written only while the flag is set.
        /// </summary>
        private bool _isUsedDuplicate;
        private int _duplicateId;

        /// <summary>
        /// Transition group: each end has a definition that picks either the default keyword or its
        /// own factor, and a factor is written to T3d only when its definition is UserDefined.
        /// </summary>
        private bool _isUsedTransition;
        private FEMeshUserDefaultDefinition _transitionDefinition1;
        private double _transitionFactor1;
        private FEMeshUserDefaultDefinition _transitionDefinition2;
        private double _transitionFactor2;

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the FEMeshAdvancedCurveParams
        /// </summary>
        /// <param name="name">FE mesh parameters name</param>
        public FEMeshAdvancedCurveParams(string name = null) : base(GmObjectType.Curve, name) { }

        /// <summary>
        /// Initializes a new instance of the FEMeshAdvancedCurveParams
        /// </summary>
        /// <param name="curveParams">The source object from which to perform cloning</param>
        /// <param name="cloneType">Type of cloning</param>
        public FEMeshAdvancedCurveParams(FEMeshAdvancedCurveParams curveParams, CloneTypes cloneType) :
            base(curveParams, cloneType)
        {
            // The base constructor runs first with the clone type. This class then copies every
            // one of its own values from the source's properties, whatever the clone type.
            _isUsedMirror = curveParams.IsUsedMirror;
            _mirrorId = curveParams.MirrorId;
            _mirrorWeakSimple = curveParams.MirrorWeakSimple;
            _mirrorOctree = curveParams.MirrorOctree;

            _isUsedDuplicate = curveParams.IsUsedDuplicate;
            _duplicateId = curveParams.DuplicateId;

            _isUsedTransition = curveParams.IsUsedTransition;
            _transitionDefinition1 = curveParams.TransitionDefinition1;
            _transitionFactor1 = curveParams.TransitionFactor1;
            _transitionDefinition2 = curveParams.TransitionDefinition2;
            _transitionFactor2 = curveParams.TransitionFactor2;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES
        /// <summary>
        /// Gets or sets whether the user has used a definition of mirror
        /// </summary>
        public bool IsUsedMirror
        {
            get { return _isUsedMirror; }
            set { SetProperty(ref _isUsedMirror, value); }
        }

        /// <summary>
        /// Gets or sets the reference to the mirror curve
        /// </summary>
        public int MirrorId
        {
            get { return _mirrorId; }
            set { SetProperty(ref _mirrorId, value); }
        }

        /// <summary>
        /// Gets or sets whether to use weak or simple equidistancing
        /// </summary>
        public FEMeshWeakSimpleDefinition MirrorWeakSimple
        {
            get { return _mirrorWeakSimple; }
            set { SetProperty(ref _mirrorWeakSimple, value); }
        }

        /// <summary>
        /// Gets or sets whether to use octree
        /// </summary>
        public FEMeshYesNoNotUsedDefinition MirrorOctree
        {
            get { return _mirrorOctree; }
            set { SetProperty(ref _mirrorOctree, value); }
        }

        /// <summary>
        /// Gets or sets whether the user has used a duplicate definition
        /// </summary>
        public bool IsUsedDuplicate
        {
            get { return _isUsedDuplicate; }
            set { SetProperty(ref _isUsedDuplicate, value); }
        }

        /// <summary>
        /// Gets or sets the reference to the duplicate curve
        /// </summary>
        public int DuplicateId
        {
            get { return _duplicateId; }
            set { SetProperty(ref _duplicateId, value); }
        }

        /// <summary>
        /// Gets or sets whether the user has used a transition definition
        /// </summary>
        public bool IsUsedTransition
        {
            get { return _isUsedTransition; }
            set { SetProperty(ref _isUsedTransition, value); }
        }

        /// <summary>
        /// Gets or sets the transition definition 1
        /// </summary>
        public FEMeshUserDefaultDefinition TransitionDefinition1
        {
            get { return _transitionDefinition1; }
            set { SetProperty(ref _transitionDefinition1, value); }
        }

        /// <summary>
        /// Gets or sets the transition factor 1
        /// </summary>
        public double TransitionFactor1
        {
            get { return _transitionFactor1; }
            set { SetProperty(ref _transitionFactor1, value); }
        }

        /// <summary>
        /// Gets or sets the transition definition 2
        /// </summary>
        public FEMeshUserDefaultDefinition TransitionDefinition2
        {
            get { return _transitionDefinition2; }
            set { SetProperty(ref _transitionDefinition2, value); }
        }

        /// <summary>
        /// Gets or sets the transition factor 2
        /// </summary>
        public double TransitionFactor2
        {
            get { return _transitionFactor2; }
            set { SetProperty(ref _transitionFactor2, value); }
        }
        #endregion PROPERTIES

        #region METHODS
        /// <summary>
        /// Creates an instance of system string for T3d
        /// </summary>
        /// <returns>System string</returns>
        public override string T3dString(FeMeshFilter filter)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The slave/master text from the base class always comes first. Each option after it
            // begins with a space.
            sb.Append(T3dSlaveMasterString());

            // Example: mirror on with id 4, Simple and octree No gives " mirror 4 simple octree
            // no". A choice value other than the ones tested writes no keyword, so only the id is
            // left.
            if (IsUsedMirror)
            {
                sb.AppendFormat(" mirror {0}", MirrorId);

                if (MirrorWeakSimple == FEMeshWeakSimpleDefinition.Simple)
                    sb.Append(" simple");
                else if (MirrorWeakSimple == FEMeshWeakSimpleDefinition.Weak)
                    sb.Append(" weak");

                if (MirrorOctree == FEMeshYesNoNotUsedDefinition.Yes)
                    sb.Append(" octree yes");
                else if (MirrorOctree == FEMeshYesNoNotUsedDefinition.No)
                    sb.Append(" octree no");
            }

            // Example: duplicate on with id 9 appends " duplicate 9".
            if (IsUsedDuplicate)
                sb.AppendFormat(" duplicate {0}", DuplicateId);

            // Both ends are written in order. Example: end 1 Default and end 2 UserDefined with
            // factor 0.75 give " transition def 0.750". An end whose definition is neither value
            // writes nothing, so fewer than two values can follow the keyword.
            if (IsUsedTransition)
            {
                sb.Append(" transition");

                // The factor is formatted with the invariant culture and three decimals, so a
                // point is the separator in every locale; 1.23456 becomes 1.235.
                if (TransitionDefinition1 == FEMeshUserDefaultDefinition.Default)
                    sb.Append(" def");
                else if (TransitionDefinition1 == FEMeshUserDefaultDefinition.UserDefined)
                    sb.AppendFormat(CultureInfo.InvariantCulture, " {0:F3}", TransitionFactor1);

                if (TransitionDefinition2 == FEMeshUserDefaultDefinition.Default)
                    sb.Append(" def");
                else if (TransitionDefinition2 == FEMeshUserDefaultDefinition.UserDefined)
                    sb.AppendFormat(CultureInfo.InvariantCulture, " {0:F3}", TransitionFactor2);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serializes the FEMeshAdvancedCurveParams to the specified writer
        /// </summary>
        /// <param name="writer">XmlTextWriter for the serialization</param>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type, which
            // is always this class because it is sealed.
            var classAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());

            writer.WriteStartElement(classAttribute.Name);
            // The base output is written inside this element, ahead of this class's attributes.
            base.Serialize(writer);

            // Flags are always written. The values they guard are written only when the flag is
            // true, so a file saved with mirror off holds no MirrorId.
            writer.WriteAttributeString("IsUsedMirror", IsUsedMirror.ToString());

            if (IsUsedMirror)
            {
                writer.WriteAttributeString("MirrorId", MirrorId.ToString());
                writer.WriteAttributeString("MirrorWeakSimple", MirrorWeakSimple.ToString());
                writer.WriteAttributeString("MirrorOctree", MirrorOctree.ToString());
            }

            writer.WriteAttributeString("IsUsedDuplicate", IsUsedDuplicate.ToString());
            if (IsUsedDuplicate)
                writer.WriteAttributeString("DuplicateId", DuplicateId.ToString());

            writer.WriteAttributeString("IsUsedTransition", IsUsedTransition.ToString());

            if (IsUsedTransition)
            {
                // Definitions and factors are saved as pairs, even a factor whose definition is
                // Default, so a stored user factor survives a round trip.
                writer.WriteAttributeString("TransitionDefinition1", TransitionDefinition1.ToString());
                writer.WriteAttributeString("TransitionFactor1", TransitionFactor1.ToInvariantString());
                writer.WriteAttributeString("TransitionDefinition2", TransitionDefinition2.ToString());
                writer.WriteAttributeString("TransitionFactor2", TransitionFactor2.ToInvariantString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes the specifed xml element to the instance of the FEMeshAdvancedCurveParams
        /// </summary>
        /// <param name="element">Serialized xml element</param>
        public override void DeserializeFrom(XElement element)
        {
            // Base fields are restored first. If an attribute below is absent or fails to parse,
            // its field keeps its current value, which in a new instance is the type's zero value.
            // The values are assigned straight to the fields, so SetProperty is not called during
            // loading.
            base.DeserializeFrom(element);

            var attribute = element.Attribute("IsUsedMirror");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isUsedMirror))
                _isUsedMirror = isUsedMirror;

            // MirrorId is read even when the mirror flag is false or absent. Serialize leaves it
            // out in that case, so it normally stays unchanged.
            attribute = element.Attribute("MirrorId");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int mirrorId))
                _mirrorId = mirrorId;

            attribute = element.Attribute("MirrorWeakSimple");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshWeakSimpleDefinition mirrorWeakSimple))
                _mirrorWeakSimple = mirrorWeakSimple;

            attribute = element.Attribute("MirrorOctree");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshYesNoNotUsedDefinition mirrorOctree))
                _mirrorOctree = mirrorOctree;

            attribute = element.Attribute("IsUsedDuplicate");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isUsedDuplicate))
                _isUsedDuplicate = isUsedDuplicate;

            attribute = element.Attribute("DuplicateId");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int duplicateId))
                _duplicateId = duplicateId;

            attribute = element.Attribute("IsUsedTransition");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isUsedTransition))
                _isUsedTransition = isUsedTransition;

            attribute = element.Attribute("TransitionDefinition1");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshUserDefaultDefinition transitionDefinition1))
                _transitionDefinition1 = transitionDefinition1;

            attribute = element.Attribute("TransitionFactor1");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double transitionFactor1))
                _transitionFactor1 = transitionFactor1;

            attribute = element.Attribute("TransitionDefinition2");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshUserDefaultDefinition transitionDefinition2))
                _transitionDefinition2 = transitionDefinition2;

            attribute = element.Attribute("TransitionFactor2");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double transitionFactor2))
                _transitionFactor2 = transitionFactor2;
        }

        /// <summary>
        /// Rules are rebuilt on every call. The base rules come first, then the shared static curve
        /// rule set is refreshed from the current model and appended.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            // The refresh uses the largest curve id. With curves 3, 7 and 12, MirrorId and
            // DuplicateId must lie in 1..12, and each rule applies only while IsUsedMirror or
            // IsUsedDuplicate is true on the object being validated. If no curve has a positive
            // id, the set is left as it was.
            FEMeshParamsConstants.UpdateRulesFEMeshAdvancedCurveParams();
            _rules.Append(FEMeshParamsConstants.RulesFEMeshAdvancedCurveParams);
        }

        /// <summary>
        /// Returns a new instance made by the copy constructor, typed as the base class so callers
        /// can clone it without knowing the subtype.
        /// </summary>
        public override FEMeshAdvancedParams CreateClone(CloneTypes cloneType)
        {
            return new FEMeshAdvancedCurveParams(this, cloneType);
        }
        #endregion METHODS
    }
}
