/*
 * Defines the abstract base for extrusion FE mesh parameters. Its constructor applies defaults,
 * colour, rules and labels in that order. It carries no settings of its own, produces no mesh
 * command text at this level, and raises its own static selection event. Loading from a project
 * always creates the solid variant and lets it read the element.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    [SerializeName("FEMeshExtrusionParams")]
    [ClassDisplayString("FE mesh extrusion parameters")]
    public abstract class FEMeshExtrusionParams : FEMeshParams, ICreateClone<FEMeshExtrusionParams>
    {
        public static readonly string RootName = "FEMeshExtrusion";

        #region Events

        /// <summary>
        /// Separate from the advanced parameters' event. It is static, so one handler list covers
        /// every extrusion instance, and the event args are null.
        /// </summary>
        public static event System.EventHandler IsSelectedChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// The virtual SetDefault and SetRules run here, before any subclass constructor body.
        /// </summary>
        protected FEMeshExtrusionParams(GmObjectType targetGmType, string name = null)
        {
            _targetGmType = targetGmType;
            _name = name;

            SetDefault();
            SetDefaultColor();
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Adds nothing to the base copy; the base constructor takes the source and clone type.
        /// </summary>
        public FEMeshExtrusionParams(FEMeshExtrusionParams feMeshExtrusionParams, CloneTypes cloneType) : base(feMeshExtrusionParams, cloneType)
        {
        }

        #endregion Constructors

        #region Properties

        public override FEMeshParamsType FEMeshParamsType => FEMeshParamsType.Extrusion;

        #endregion Properties

        #region IsSelected

        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // Raised only when the stored selection state actually changes.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        #endregion IsSelected

        #region Methods

        protected override void SetDefault()
        {
            // Applies the extrusion defaults table as it stands; unlike the advanced base, no
            // refresh call comes first.
            this.SetDefaultValues(FEMeshParamsConstants.DefaultValuesExtrusionParams);
        }

        public override string CmdString()
        {
            return $"FE mesh extrusion parameters {Id}";
        }

        public override string T3dString(FeMeshFilter filter)
        {
            // Always empty at this level.
            return string.Empty;
        }

        #endregion Methods

        #region Serialization

        public static FEMeshExtrusionParams DeserializeFromProject(XElement element)
        {
            // The element's target geometry type is not checked, so every loaded extrusion set
            // becomes the solid variant.
            FEMeshExtrusionParams output = new FEMeshExtrusionSolidParams();
            output.DeserializeFrom(element);

            return output;
        }

        #endregion Serialization

        #region ICreateClone<FEMeshExtrusionParams> Members

        public abstract FEMeshExtrusionParams CreateClone(CloneTypes cloneType);

        #endregion
    }
}
