/*
 * Describes a fixed contact condition identified by a contact name, with a master-or-other type,
 * per-axis connection flags and advanced options. It writes no INP text itself. Its distance,
 * radius and outside-element values are looked up in ProjectSettings by contact name, so
 * conditions sharing a name share those values. Values go to and from XML attributes named after
 * the properties, and BaseParameters shows the name, the type and, for masters, the connected
 * axes.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Common;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AMC = AtenaStudio.Preprocessor.Data.AnalyticModel.AmConditionConstants;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [SerializeName(nameof(AmFixedContact))]
    [ClassDisplayString("Fixed contact condition")]
    public sealed class AmFixedContact : AmCondition
    {
        private BcMasterSlave _typeOfCondition;
        /// <summary>
        /// Key for the ProjectSettings lookups and GetUsedNames; Serialize skips it when null.
        /// </summary>
        private string _contactName;
        private bool _connectX;
        private bool _connectY;
        private bool _connectZ;
        private bool _activateAdvancedParameters;
        private bool _useCurrentCoordinates;
        private CopyDeformation _copyDeformation;

        /// <summary>
        /// Collects each distinct contact name across every fixed contact in the project, which can
        /// include null for an unnamed contact.
        /// </summary>
        public static IEnumerable<string> GetUsedNames()
        {
            return DataCenter.Instance.AmConditions.OfType<AmFixedContact>().Select(c => c.ContactName).Distinct();
        }

        public AmFixedContact(ConditionSubject subjectType) : base(subjectType, ConditionType.FixedContact)
        {
            SymbolType = GraphicsSymbolType.FixedContact;
        }

        /// <summary>
        /// Copies every value straight into the fields, so no change notifications fire; the clone
        /// type only reaches the base constructor.
        /// </summary>
        public AmFixedContact(AmFixedContact contact, CloneTypes cloneType) : base(contact, cloneType)
        {
            _typeOfCondition = contact.TypeOfCondition;
            _contactName = contact.ContactName;
            _connectX = contact.ConnectX;
            _connectY = contact.ConnectY;
            _connectZ = contact.ConnectZ;
            _activateAdvancedParameters = contact.ActivateAdvancedParameters;
            _useCurrentCoordinates = contact.UseCurrentCoordinates;
            _copyDeformation = contact.CopyDeformation;
        }

        public BcMasterSlave TypeOfCondition
        {
            get => _typeOfCondition;
            // Changes to type, name and axes refresh BaseParameters, which shows them; the
            // advanced options below do not.
            set { if (SetProperty(ref _typeOfCondition, value, () => TypeOfCondition)) RaisePropertyChanged(() => BaseParameters); }
        }
        public string ContactName
        {
            get => _contactName;
            set
            {
                if (SetProperty(ref _contactName, value, () => ContactName)) RaisePropertyChanged(() => BaseParameters);
            }
        }
        public bool ConnectX
        {
            get => _connectX;
            set { if (SetProperty(ref _connectX, value, () => ConnectX)) RaisePropertyChanged(() => BaseParameters); }
        }
        public bool ConnectY
        {
            get => _connectY;
            set { if (SetProperty(ref _connectY, value, () => ConnectY)) RaisePropertyChanged(() => BaseParameters); }
        }
        public bool ConnectZ
        {
            get => _connectZ;
            set { if (SetProperty(ref _connectZ, value, () => ConnectZ)) RaisePropertyChanged(() => BaseParameters); }
        }
        public bool ActivateAdvancedParameters
        {
            get => _activateAdvancedParameters;
            set => SetProperty(ref _activateAdvancedParameters, value, () => ActivateAdvancedParameters);
        }
        public bool UseCurrentCoordinates
        {
            get => _useCurrentCoordinates;
            set => SetProperty(ref _useCurrentCoordinates, value, () => UseCurrentCoordinates);
        }
        public CopyDeformation CopyDeformation
        {
            get => _copyDeformation;
            set => SetProperty(ref _copyDeformation, value, () => CopyDeformation);
        }

        public override string BaseParameters
        {
            get
            {
                // Example: name C1 with X and Y on and Z off gives "C1 (Master) X, Y, "; Trim and
                // TrimEnd(',') turn it into "C1 (Master) X, Y". With no axis set, only the
                // trailing space is trimmed.
                if (TypeOfCondition == BcMasterSlave.Master)
                {
                    return string.Format("{0} ({1}) {2}{3}{4}", ContactName, TypeOfCondition, ConnectX ? "X, " : string.Empty, ConnectY ? "Y, " : string.Empty, ConnectZ ? "Z" : string.Empty).Trim().TrimEnd(',');
                }
                // Any other type shows only name and type, since axes are listed just for masters.
                return string.Format("{0} ({1})", ContactName, TypeOfCondition);
            }
        }


        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AMC.RulesFixedContact);
        }

        /// <summary>
        /// Adds no labels beyond those the base class sets.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AMC.DefaultValuesFixedContact);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmFixedContact(this, cloneType);
        }

        /// <summary>
        /// This condition produces no INP text; callers receive null, not an empty string.
        /// </summary>
        public override string InpString()
        {
             return null;
        }

        /// <summary>
        /// Looks the value up by ContactName, so every contact with the same name gets the same
        /// distance; the radius and outside-element methods below work the same way.
        /// </summary>
        public double FixedContactDistance()
        {
            return ProjectSettings.Instance.GetFixedContactDistance(ContactName); 
        }

        public double FixedContactRadius()
        {
            return ProjectSettings.Instance.GetFixedContactRadius(ContactName);
        }

        public double FixedContactOutsideElement()
        {
            return ProjectSettings.Instance.GetFixedContactOutsideElement(ContactName);
        }

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(serializeNameAttribute.Name);

            base.Serialize(writer);

            // Enums and bools are written by their ToString names, which DeserializeFrom parses
            // back.
            writer.WriteAttributeString(nameof(TypeOfCondition), TypeOfCondition.ToString());
            // A contact without a name writes none and opens without one.
            if (ContactName != null)
                writer.WriteAttributeString(nameof(ContactName), ContactName);
            writer.WriteAttributeString(nameof(ConnectX), ConnectX.ToString());
            writer.WriteAttributeString(nameof(ConnectY), ConnectY.ToString());
            writer.WriteAttributeString(nameof(ConnectZ), ConnectZ.ToString());

            writer.WriteAttributeString(nameof(ActivateAdvancedParameters), ActivateAdvancedParameters.ToString());
            writer.WriteAttributeString(nameof(UseCurrentCoordinates), UseCurrentCoordinates.ToString());
            writer.WriteAttributeString(nameof(CopyDeformation), CopyDeformation.ToString());

            writer.WriteEndElement();
        }

        public static AmFixedContact DeserializeFromProject(XElement element)
        {
            // Returns null when the subject type cannot be read; otherwise builds a new contact
            // and fills it from the element.
            bool isModelCopyOne = TryDeserializeConstructorParameters(element, out ConditionSubject subjectType);
            if (!isModelCopyOne)
            {
                return null;
            }
            AmFixedContact result = new AmFixedContact(subjectType);
            result.DeserializeFrom(element);
            return result;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // Each attribute is optional: a missing or unparsable one leaves the current value,
            // and the remaining attributes are still read.
            var attribute = element.Attribute(nameof(TypeOfCondition));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out BcMasterSlave typeOfCondition, MessageDisplayType.MLCenter))
                TypeOfCondition = typeOfCondition;

            attribute = element.Attribute(nameof(ContactName));
            // The name is taken as written, without parsing; an absent attribute leaves
            // ContactName as it was.
            if (attribute != null)
                ContactName = attribute.Value;

            attribute = element.Attribute(nameof(ConnectX));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out bool connectX, MessageDisplayType.MLCenter))
                ConnectX = connectX;

            attribute = element.Attribute(nameof(ConnectY));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out bool connectY, MessageDisplayType.MLCenter))
                ConnectY = connectY;

            attribute = element.Attribute(nameof(ConnectZ));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out bool connectZ, MessageDisplayType.MLCenter))
                ConnectZ = connectZ;

            attribute = element.Attribute(nameof(ActivateAdvancedParameters));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out bool activateAdvancedParameters, MessageDisplayType.MLCenter))
                ActivateAdvancedParameters = activateAdvancedParameters;

            attribute = element.Attribute(nameof(UseCurrentCoordinates));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out bool useCurrentCoordinates, MessageDisplayType.MLCenter))
                UseCurrentCoordinates = useCurrentCoordinates;

            attribute = element.Attribute(nameof(CopyDeformation));
            if ((attribute != null) && ParserHelper.TryParse(attribute.Value, out CopyDeformation copyDeformation, MessageDisplayType.MLCenter))
                CopyDeformation = copyDeformation;
        }

    }
}
