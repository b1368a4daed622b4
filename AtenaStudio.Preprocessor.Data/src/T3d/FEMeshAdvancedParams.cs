/*
 * Defines the abstract base for advanced FE mesh parameter sets, with one subclass per target
 * geometry type. Construction applies refreshed defaults, then colour, rules and labels, in that
 * order. Cloning copies the slave/master setting on top of the base copy. The shared slave/master
 * option becomes a text fragment with a leading space, which subclasses put in front of their own
 * mesh command text. Loading from a project picks the subclass from the element's target geometry
 * type and then lets that subclass read its attributes.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    [SerializeName("FEMeshAdvancedParams")]
    [ClassDisplayString("FE mesh advanced parameters")]
    public abstract class FEMeshAdvancedParams : FEMeshParams, ICreateClone<FEMeshAdvancedParams>
    {
        public static readonly string RootName = "FEMeshAdvanced";

        /// <summary>
        /// Backing field for SlaveMasterDef. Deserialization writes it directly, so no change
        /// notification is raised there.
        /// </summary>
        protected FEMeshSlaveMasterDefinition _slaveMasterDef;

        #region Events

        /// <summary>
        /// Static, so every advanced parameter instance of any geometry type shares one handler
        /// list. The sender identifies the instance, and the event args are always null.
        /// </summary>
        public static event System.EventHandler IsSelectedChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Only subclasses call this, and each passes its own fixed geometry type.
        /// </summary>
        protected FEMeshAdvancedParams(GmObjectType targetGmType, string name = null)
        {
            _targetGmType = targetGmType;
            _name = name;

            // SetDefault and SetRules are virtual, so a subclass override such as the surface
            // rules runs here, before the subclass constructor body.
            SetDefault();
            SetDefaultColor();
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Copy path used by CreateClone. It does not run SetDefault or SetRules at this level; it
        /// only takes the source's slave/master setting after the base constructor has handled the
        /// source and clone type.
        /// </summary>
        public FEMeshAdvancedParams(FEMeshAdvancedParams advancedParams, CloneTypes cloneType) : base(advancedParams, cloneType)
        {
            _slaveMasterDef = advancedParams.SlaveMasterDef;
        }

        #endregion Constructors

        #region Properties

        public override FEMeshParamsType FEMeshParamsType => FEMeshParamsType.Advanced;

        public virtual FEMeshSlaveMasterDefinition SlaveMasterDef
        {
            get => _slaveMasterDef;
            set => SetProperty(ref _slaveMasterDef, value);
        }

        #endregion Properties

        #region IsSelected

        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // The event fires only when SetProperty reports a change, so setting the same
                // selection state twice raises it once.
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
            // The shared default table is refreshed first so that the values applied on the next
            // line are current.
            FEMeshParamsConstants.UpdateDefaultValuesAdvancedParams();

            this.SetDefaultValues(FEMeshParamsConstants.DefaultValuesAdvancedParams);
        }

        public override string CmdString()
        {
            return $"FE mesh advanced parameters {Id}";
        }

        /// <summary>
        /// Returns "" for NotUsed and for any value outside the four handled ones. Otherwise it
        /// returns a fragment with a leading space, ready to append after other command text:
        /// Master gives " master" and SlaveNoMaster gives " slave nomaster".
        /// </summary>
        protected string T3dSlaveMasterString()
        {
            if (SlaveMasterDef == FEMeshSlaveMasterDefinition.NotUsed)
            {
                return string.Empty;
            }

            StringBuilder output = new StringBuilder();
            if (SlaveMasterDef == FEMeshSlaveMasterDefinition.Master)
            {
                output.Append(" master");
            }
            else if (SlaveMasterDef == FEMeshSlaveMasterDefinition.MasterNoSlave)
            {
                output.Append(" master noslave");
            }
            else if (SlaveMasterDef == FEMeshSlaveMasterDefinition.Slave)
            {
                output.Append(" slave");
            }
            else if (SlaveMasterDef == FEMeshSlaveMasterDefinition.SlaveNoMaster)
            {
                output.Append(" slave nomaster");
            }

            return output.ToString();
        }

        public override string T3dString(FeMeshFilter filter)
        {
            StringBuilder output = new StringBuilder();

            return output.ToString();
        }

        #endregion Methods

        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            // Stored as the enum name so that DeserializeFrom can parse it back with
            // ParserHelper.TryParse.
            writer.WriteAttributeString("SlaveMasterDef", SlaveMasterDef.ToString());
        }

        /// <summary>
        /// Creates the subclass that matches the element's target geometry type, which runs its
        /// constructor defaults, then overwrites those defaults from the element's attributes.
        /// </summary>
        public static FEMeshAdvancedParams DeserializeFromProject(XElement element)
        {
            GmObjectType gmObjectType = GetTargetGmType(element);

            FEMeshAdvancedParams output;
            if (gmObjectType == GmObjectType.Point)
            {
                output = new FEMeshAdvancedPointParams();
            }
            else if (gmObjectType == GmObjectType.Curve)
            {
                output = new FEMeshAdvancedCurveParams();
            }
            else if (gmObjectType == GmObjectType.Surface)
            {
                output = new FEMeshAdvancedSurfaceParams();
            }
            else
            {
                // Any type other than point, curve or surface, including unexpected values, yields
                // the solid variant.
                output = new FEMeshAdvancedSolidParams();
            }

            // Virtual call, so the chosen subclass's override reads its own attributes after the
            // base ones.
            output.DeserializeFrom(element);

            return output;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attribute;

            attribute = element.Attribute("SlaveMasterDef");
            // A missing or unparsable attribute leaves the value set by the constructor defaults.
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out FEMeshSlaveMasterDefinition value, MessageDisplayType.None))
            {
                _slaveMasterDef = value;
            }
        }

        #endregion Serialization

        #region Rules

        protected override void SetRules()
        {
            base.SetRules();
        }

        #endregion Rules

        #region ICreateClone<FEMeshAdvancedParams> Members

        public abstract FEMeshAdvancedParams CreateClone(CloneTypes cloneType);

        #endregion
    }
}
