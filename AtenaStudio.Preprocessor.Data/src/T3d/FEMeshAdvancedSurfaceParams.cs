/*
 * Holds surface-specific advanced mesh options: mirroring another surface with optional
 * weak/simple, octree and smooth modifiers, a duplicate id, and a patch origin and epsilon. Each
 * group has an IsUsed flag that decides whether its values appear in the generated command text
 * and in the saved XML. T3dString builds the slave/master and mirror part of the command, while
 * T3dPatchString builds the origin and epsilon part using the project's number format. Saving
 * always writes the flags but writes values only when their flag is on. Loading reads every
 * attribute independently, so absent ones keep their defaults.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    [SerializeName("FEMeshAdvancedSurfaceParams")]
    [ClassDisplayString("FE mesh size parameters for surfaces")]
    public sealed class FEMeshAdvancedSurfaceParams : FEMeshAdvancedParams
    {
        #region Fields

        /// <summary>
        /// Each IsUsed flag gates its group. Values behind a false flag stay in memory and are
        /// copied by cloning, but Serialize does not write them.
        /// </summary>
        private bool _isUsedMirror;
        private int _mirrorId;
        private FEMeshWeakSimpleDefinition _mirrorWeakSimple;
        private FEMeshYesNoNotUsedDefinition _mirrorOctree;
        private FEMeshYesNoNotUsedDefinition _mirrorSmooth;
        private bool _isUsedDuplicate;
        private int _duplicateId;
        private bool _isUsedOrigin;
        private double _originX;
        private double _originY;
        private double _originZ;
        private bool _isUsedEpsilon;
        private double _epsilon;

        #endregion Fields

        #region Constructors

        public FEMeshAdvancedSurfaceParams(string name = null) : base(GmObjectType.Surface, name)
        {
        }

        /// <summary>
        /// Copies each surface field from the source through its public getters, after the base
        /// copy has run.
        /// </summary>
        public FEMeshAdvancedSurfaceParams(FEMeshAdvancedSurfaceParams surfaceParams, CloneTypes cloneType) : base(surfaceParams, cloneType)
        {
            _isUsedMirror = surfaceParams.IsUsedMirror;
            _mirrorId = surfaceParams.MirrorId;
            _mirrorWeakSimple = surfaceParams.MirrorWeakSimple;
            _mirrorOctree = surfaceParams.MirrorOctree;
            _mirrorSmooth = surfaceParams.MirrorSmooth;
            _isUsedDuplicate = surfaceParams.IsUsedDuplicate;
            _duplicateId = surfaceParams.DuplicateId;
            _isUsedOrigin = surfaceParams.IsUsedOrigin;
            _originX = surfaceParams.OriginX;
            _originY = surfaceParams.OriginY;
            _originZ = surfaceParams.OriginZ;
            _isUsedEpsilon = surfaceParams.IsUsedEpsilon;
            _epsilon = surfaceParams.Epsilon;
        }

        #endregion Constructors

        #region Properties

        #region Mirror

        public bool IsUsedMirror
        {
            get => _isUsedMirror;
            set => SetProperty(ref _isUsedMirror, value);
        }

        public int MirrorId
        {
            get => _mirrorId;
            set => SetProperty(ref _mirrorId, value);
        }

        public FEMeshWeakSimpleDefinition MirrorWeakSimple
        {
            get => _mirrorWeakSimple;
            set => SetProperty(ref _mirrorWeakSimple, value);
        }

        public FEMeshYesNoNotUsedDefinition MirrorOctree
        {
            get => _mirrorOctree;
            set => SetProperty(ref _mirrorOctree, value);
        }

        public FEMeshYesNoNotUsedDefinition MirrorSmooth
        {
            get => _mirrorSmooth;
            set => SetProperty(ref _mirrorSmooth, value);
        }

        #endregion Mirror

        #region Duplicate

        public bool IsUsedDuplicate
        {
            get => _isUsedDuplicate;
            set => SetProperty(ref _isUsedDuplicate, value);
        }

        public int DuplicateId
        {
            get => _duplicateId;
            set => SetProperty(ref _duplicateId, value);
        }

        #endregion Duplicate

        #region PatchOrigin

        public bool IsUsedOrigin
        {
            get => _isUsedOrigin;
            set => SetProperty(ref _isUsedOrigin, value);
        }

        public double OriginX
        {
            get => _originX;
            set => SetProperty(ref _originX, value);
        }

        public double OriginY
        {
            get => _originY;
            set => SetProperty(ref _originY, value);
        }

        public double OriginZ
        {
            get => _originZ;
            set => SetProperty(ref _originZ, value);
        }

        #endregion PatchOrigin

        #region PatchEpsilon

        public bool IsUsedEpsilon
        {
            get => _isUsedEpsilon;
            set => SetProperty(ref _isUsedEpsilon, value);
        }

        public double Epsilon
        {
            get => _epsilon;
            set
            {
                // Calls SetRules after every assignment, even when SetProperty finds the value
                // unchanged.
                SetProperty(ref _epsilon, value);
                SetRules();
            }
        }

        public string EpsilonUserUnit { get; set; }
        #endregion PatchEpsilon

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the origin and epsilon fragments, each with a leading space, or "" when neither
        /// flag is on.
        /// </summary>
        public string T3dPatchString()
        {
            StringBuilder output = new StringBuilder();
            
            // A .NET numeric format string taken from the project settings and spliced into each
            // placeholder. For example, a format of "F3" with origin (1, 2, 0.5) gives " origin
            // 1.000 2.000 0.500".
            var format = ProjectSettings.Instance.InpValuesFormat;
            
            if (IsUsedOrigin)
            {
                // The invariant culture keeps a dot as the decimal separator whatever the user's
                // locale.
                output.AppendFormat(CultureInfo.InvariantCulture, " origin {0:" + format + "} {1:" + format + "} {2:" + format + "}", OriginX, OriginY, OriginZ);
            }

            if (IsUsedEpsilon)
            {
                output.AppendFormat(CultureInfo.InvariantCulture, " epsilon {0:" + format + "}", Epsilon);
            }

            return output.ToString();
        }

        /// <summary>
        /// Starts with the inherited slave/master fragment and adds the mirror block; origin and
        /// epsilon come from T3dPatchString, not from here. Example: Slave, mirror 5 with Weak,
        /// octree Yes, smooth NotUsed and duplicate 7 gives " slave mirror 5 weak octree yes
        /// duplicate 7".
        /// </summary>
        public override string T3dString(FeMeshFilter filter)
        {
            StringBuilder output = new StringBuilder();

            output.Append(T3dSlaveMasterString());

            if (IsUsedMirror)
            {
                output.AppendFormat(" mirror {0}", MirrorId);
                // NotUsed, or any other unhandled value of a modifier, writes nothing, so only
                // explicit choices appear in the text.
                if (MirrorWeakSimple == FEMeshWeakSimpleDefinition.Simple)
                {
                    output.Append(" simple");
                }
                else if (MirrorWeakSimple == FEMeshWeakSimpleDefinition.Weak)
                {
                    output.Append(" weak");
                }

                if (MirrorOctree == FEMeshYesNoNotUsedDefinition.Yes)
                {
                    output.Append(" octree yes");
                }
                else if (MirrorOctree == FEMeshYesNoNotUsedDefinition.No)
                {
                    output.Append(" octree no");
                }

                if (MirrorSmooth == FEMeshYesNoNotUsedDefinition.Yes)
                {
                    output.Append(" smooth yes");
                }
                else if (MirrorSmooth == FEMeshYesNoNotUsedDefinition.No)
                {
                    output.Append(" smooth no");
                }

                // Duplicate sits inside the mirror block, so when mirroring is off the duplicate
                // id is not emitted even if its flag is set.
                if (IsUsedDuplicate)
                {
                    output.AppendFormat(" duplicate {0}", DuplicateId);
                }
            }

            return output.ToString();
        }

        #endregion Methods

        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute of the runtime type, which
            // here is FEMeshAdvancedSurfaceParams.
            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);
            // Base attributes, including SlaveMasterDef, must be written right after the start
            // element and before any child content; only attributes follow in this method.
            base.Serialize(writer);

            // Booleans are written as "True" or "False" through bool.ToString.
            writer.WriteAttributeString("IsUsedMirror", IsUsedMirror.ToString());
            if (IsUsedMirror)
            {
                writer.WriteAttributeString("MirrorId", MirrorId.ToString());
                writer.WriteAttributeString("MirrorWeakSimple", MirrorWeakSimple.ToString());
                writer.WriteAttributeString("MirrorOctree", MirrorOctree.ToString());
                writer.WriteAttributeString("MirrorSmooth", MirrorSmooth.ToString());
            }

            writer.WriteAttributeString("IsUsedDuplicate", IsUsedDuplicate.ToString());
            if (IsUsedDuplicate)
            {
                writer.WriteAttributeString("DuplicateId", DuplicateId.ToString());
            }

            writer.WriteAttributeString("IsUsedOrigin", IsUsedOrigin.ToString());
            if (IsUsedOrigin)
            {
                writer.WriteAttributeString("OriginX", OriginX.ToInvariantString());
                writer.WriteAttributeString("OriginY", OriginY.ToInvariantString());
                writer.WriteAttributeString("OriginZ", OriginZ.ToInvariantString());
            }

            writer.WriteAttributeString("IsUsedEpsilon", IsUsedEpsilon.ToString());
            if (IsUsedEpsilon)
            {
                writer.WriteAttributeString("Epsilon", Epsilon.ToInvariantString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Assigns the backing fields directly. No property change notifications fire, and setting
        /// the epsilon here does not run SetRules again.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attribute;

            attribute = element.Attribute("IsUsedMirror");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool value, MessageDisplayType.None))
            {
                _isUsedMirror = value;
            }

            // Value attributes are read whatever their flags say. Serialize omits them when the
            // flag was off, so in that case they keep the constructor defaults.
            attribute = element.Attribute("MirrorId");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int mirrorId, MessageDisplayType.None))
            {
                _mirrorId = mirrorId;
            }

            attribute = element.Attribute("MirrorWeakSimple");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshWeakSimpleDefinition mirrorWeakSimple, MessageDisplayType.None))
            {
                _mirrorWeakSimple = mirrorWeakSimple;
            }

            attribute = element.Attribute("MirrorOctree");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshYesNoNotUsedDefinition mirrorOctree, MessageDisplayType.None))
            {
                _mirrorOctree = mirrorOctree;
            }

            attribute = element.Attribute("MirrorSmooth");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshYesNoNotUsedDefinition mirrorSmooth, MessageDisplayType.None))
            {
                _mirrorSmooth = mirrorSmooth;
            }

            attribute = element.Attribute("IsUsedDuplicate");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isUsedDuplicate, MessageDisplayType.None))
            {
                _isUsedDuplicate = isUsedDuplicate;
            }

            attribute = element.Attribute("DuplicateId");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int duplicateId, MessageDisplayType.None))
            {
                _duplicateId = duplicateId;
            }

            attribute = element.Attribute("IsUsedOrigin");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isUsedOrigin, MessageDisplayType.None))
            {
                _isUsedOrigin = isUsedOrigin;
            }

            attribute = element.Attribute("OriginX");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double originX, MessageDisplayType.None))
            {
                _originX = originX;
            }

            attribute = element.Attribute("OriginY");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double originY, MessageDisplayType.None))
            {
                _originY = originY;
            }

            attribute = element.Attribute("OriginZ");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double originZ, MessageDisplayType.None))
            {
                _originZ = originZ;
            }

            attribute = element.Attribute("IsUsedEpsilon");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isUsedEpsilon, MessageDisplayType.None))
            {
                _isUsedEpsilon = isUsedEpsilon;
            }

            attribute = element.Attribute("Epsilon");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double epsilon, MessageDisplayType.None))
            {
                _epsilon = epsilon;
            }
        }

        #endregion Serialization

        #region Rules

        /// <summary>
        /// Adds the surface rule set after the inherited rules, refreshing the shared rule table
        /// first so the appended rules are current. It runs from the base constructor and again on
        /// every Epsilon assignment.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            FEMeshParamsConstants.UpdateRulesFEMeshAdvancedSurfaceParams();

            _rules.Append(FEMeshParamsConstants.RulesFEMeshAdvancedSurfaceParams);
        }

        #endregion Rules

        #region ICreateClone<FEMeshAdvancedParams> Members

        /// <summary>
        /// Clones through the copy constructor so the result stays a surface variant.
        /// </summary>
        public override FEMeshAdvancedParams CreateClone(CloneTypes cloneType)
        {
            return new FEMeshAdvancedSurfaceParams(this, cloneType);
        }

        #endregion
    }
}
