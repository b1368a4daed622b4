/*
 * Holds the finite-element mesh type settings for a surface or solid target: use of iso, a yes/no
 * iso choice, iso direction and structured-mesh mode. It follows the same pattern as the size
 * parameters, with a constructor that applies defaults, colour, rules and labels, and a copy
 * constructor that copies the four fields. T3dString returns an empty string, so these settings
 * reach only the project XML, through Serialize and DeserializeFrom. DeserializeFromProject
 * creates the surface subclass for a Surface target and the solid subclass for every other type.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    [SerializeName("FEMeshTypeParams")]
    [ClassDisplayString("FE mesh type parameters")]
    public abstract class FEMeshTypeParams : FEMeshParams, ICreateClone<FEMeshTypeParams>
    {
        public static readonly string RootName = "FEMeshType";

        protected bool _isUsedIso;
        protected FEMeshYesNoDefinition _isoYesNo;
        protected bool _isUsedIsoDir;
        protected FEMeshYesNoNotUsedDefinition _structuredMesh;

        public abstract FEMeshTypeParams CreateClone(CloneTypes cloneType);

        /// <summary>
        /// Static and separate from the size parameters' event, so a handler here hears only
        /// type-parameter selection changes, from every instance.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        /// <summary>
        /// The setup calls are virtual, so subclass overrides run here, before the subclass
        /// constructor body.
        /// </summary>
        protected FEMeshTypeParams(GmObjectType targetGmType, string name = null)
        {
            _targetGmType = targetGmType;
            _name = name;

            SetDefault();
            SetDefaultColor();
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Fields are set directly, so copying raises no change notifications.
        /// </summary>
        public FEMeshTypeParams(FEMeshTypeParams typeParams, CloneTypes cloneType) : base(typeParams, cloneType)
        {
            _isUsedIso = typeParams.IsUsedIso;
            _isoYesNo= typeParams.IsoYesNo;
            _isUsedIsoDir = typeParams.IsUsedIsoDir;
            _structuredMesh = typeParams.StructuredMesh;
        }

        public override FEMeshParamsType FEMeshParamsType => FEMeshParamsType.Type;

        /// <summary>
        /// Oznacava da li se koristi    iso
        /// </summary>
        public bool IsUsedIso
        {
            get => _isUsedIso;
            set => SetProperty(ref _isUsedIso, value);
        }

        /// <summary>
        /// Oznacava da li se koristi Iso
        /// </summary>
        public FEMeshYesNoDefinition IsoYesNo
        {
            get => _isoYesNo;
            set => SetProperty(ref _isoYesNo, value);
        }

        /// <summary>
        /// Oznacava da li se koristi Isodir
        /// </summary>
        public bool IsUsedIsoDir
        {
            get => _isUsedIsoDir;
            set => SetProperty(ref _isUsedIsoDir, value);
        }

        public FEMeshYesNoNotUsedDefinition StructuredMesh
        {
            get => _structuredMesh;
            set => SetProperty(ref _structuredMesh, value);
        }

        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // Subscribers are notified only when SetProperty returns true, with null event
                // arguments.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            // Only these two properties get labels here. IsoYesNo and StructuredMesh keep whatever
            // the base class assigns.
            _propertyLabels["IsUsedIso"] = Localization.FEMeshParameters.IsUsedIso;
            _propertyLabels["IsUsedIsoDir"] = Localization.FEMeshParameters.IsUsedIsoDir;
        }

        protected override void SetDefault()
        {
            // Unlike the size parameters, the default table is applied as it is, without being
            // refreshed first.
            PropertiesExtensions.SetDefaultValues(this, FEMeshParamsConstants.DefaultValuesTypeParams);
        }

        public override string CmdString()
        {
            return $"FE mesh type parameters {Id}";
        }

        /// <summary>
        /// This class adds no command text, whatever the filter.
        /// </summary>
        public override string T3dString(FeMeshFilter filter)
        {
            return string.Empty;
        }

        /// <summary>
        /// All four settings are written as their ToString text, which DeserializeFrom parses back
        /// with TryParse.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            // Attributes
            writer.WriteAttributeString("StructuredMesh", StructuredMesh.ToString());
            writer.WriteAttributeString("IsoYesNo", IsoYesNo.ToString());
            writer.WriteAttributeString("IsUsedIso", IsUsedIso.ToString());
            writer.WriteAttributeString("IsUsedIsoDir", IsUsedIsoDir.ToString());
        }

        public static FEMeshTypeParams DeserializeFromProject(XElement element)
        {
            FEMeshTypeParams feMeshTypeParams;

            GmObjectType targetGmType = GetTargetGmType(element);
            // Every target type other than Surface, Point and Curve included, yields the solid
            // subclass.
            if (targetGmType == GmObjectType.Surface)
            {
                feMeshTypeParams = new FEMeshTypeSurfaceParams();
            }
            else
            {
                feMeshTypeParams = new FEMeshTypeSolidParams();
            }

            // Deserialize
            feMeshTypeParams.DeserializeFrom(element);

            return feMeshTypeParams;
        }

        /// <summary>
        /// Each attribute that is missing or unparsable leaves the field at its constructor
        /// default. Values go straight into the fields, so loading raises no notifications.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // Attributes
            if (element.Attribute("StructuredMesh") is XAttribute structuredMeshAttribute
                && structuredMeshAttribute.Value.TryParse(out FEMeshYesNoNotUsedDefinition structuredMesh))
            {
                _structuredMesh = structuredMesh;
            }

            if (element.Attribute("IsoYesNo") is XAttribute isoYesNoAttribute
                && isoYesNoAttribute.Value.TryParse(out FEMeshYesNoDefinition isoYesNo))
            {
                _isoYesNo = isoYesNo;
            }

            if (element.Attribute("IsUsedIso") is XAttribute isUsedisoAttribute
                && isUsedisoAttribute.Value.TryParse(out bool isUsedIso))
            {
                _isUsedIso = isUsedIso;
            }

            if (element.Attribute("IsUsedIsoDir") is XAttribute isUsedIsoDirAttribute
                && isUsedIsoDirAttribute.Value.TryParse(out bool isUsedIsoDir))
            {
                _isUsedIsoDir = isUsedIsoDir;
            }
        }
    }
}
