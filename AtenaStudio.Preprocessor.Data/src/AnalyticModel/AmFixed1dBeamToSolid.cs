/*
 * Holds the settings of one fixed-contact condition in the analytic model and saves them to and
 * loads them from project XML. Each setting sits in a private field behind a property that raises
 * change notifications. The settings that feed the BaseParameters summary also raise a change for
 * BaseParameters, so the displayed text stays current. Serialize writes one element holding the
 * base attributes followed by this type's attributes. DeserializeFromProject builds an instance
 * from the constructor parameters, then applies every attribute that is present and parses.
 * Distance, radius and outside-element values are not stored here; they are read from project
 * settings under ContactName.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Serialize reads SerializeName by reflection on the runtime type, so changing it changes the
    /// element name written to project files.
    /// </summary>
    [SerializeName("AmFixed1dBeamToSolid")]
    [ClassDisplayString("Fixed 1d beam to solid")]
    public sealed class AmFixed1dBeamToSolid : AmCondition
    {
        /// <summary>
        /// When true, BaseParameters shows only the name and the solid label and ignores all six
        /// connect flags.
        /// </summary>
        private bool _solidCondition;
        private string _contactName;

        private bool _connectDisplacementX;
        private bool _connectDisplacementY;
        private bool _connectDisplacementZ;

        private bool _connectRotationX;
        private bool _connectRotationY;
        private bool _connectRotationZ;

        private int _rotationArms;
        private FixRotationVertically _fixRotationVertically;
        private FixRotationHorizontally _fixRotationHorizontally;

        private bool _activateAdvancedParameters;
        private bool _useCurrentCoordinates;
        private CopyDeformation _copyDeformation;

        /// <summary>
        /// Returns the distinct ContactName values of every condition of this exact type held by
        /// DataCenter, because the class is sealed. A condition with no name adds a single null
        /// entry, and names used only by other condition types are left out.
        /// </summary>
        public static IEnumerable<string> GetUsedNames()
        {
            return DataCenter.Instance.AmConditions.OfType<AmFixed1dBeamToSolid>().Select(c => c.ContactName).Distinct();
        }

        /// <summary>
        /// Only the subject varies between instances, because the condition type passed to the base
        /// is fixed. The graphics symbol is set to the fixed-contact symbol.
        /// </summary>
        public AmFixed1dBeamToSolid(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Fixed1dBeamToSolid)
        {
            SymbolType = GraphicsSymbolType.FixedContact;
        }
        /// <summary>
        /// Used by CreateClone: the base copies its own state according to cloneType, and the
        /// values here go straight into the backing fields, so cloning raises no change
        /// notifications. Any field added to this type must also be copied here, or clones will
        /// lose it.
        /// </summary>
        public AmFixed1dBeamToSolid(AmFixed1dBeamToSolid contact, CloneTypes cloneType) : base(contact, cloneType)
        {
            _solidCondition = contact.SolidCondition;
            _contactName = contact.ContactName;
            _connectDisplacementX = contact.ConnectDisplacementX;
            _connectDisplacementY = contact.ConnectDisplacementY;
            _connectDisplacementZ = contact.ConnectDisplacementZ;
            _connectRotationX = contact.ConnectRotationX;
            _connectRotationY = contact.ConnectRotationY;
            _connectRotationZ = contact.ConnectRotationZ;
            _rotationArms = contact.RotationArms;
            _fixRotationVertically = contact.FixRotationVertically;
            _fixRotationHorizontally = contact.FixRotationHorizontally;
            _activateAdvancedParameters = contact.ActivateAdvancedParameters;
            _useCurrentCoordinates = contact.UseCurrentCoordinates;
            _copyDeformation = contact.CopyDeformation;
        }

        public bool SolidCondition
        {
            get { return _solidCondition; }
            set
            {
                // When SetProperty reports a change, BaseParameters is notified as well, because
                // it is computed from this value and has no field of its own to raise the change.
                if (SetProperty(ref _solidCondition, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public string ContactName
        {
            get { return _contactName; }
            set
            {
                if (SetProperty(ref _contactName, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public bool ConnectDisplacementX
        {
            get { return _connectDisplacementX; }
            set
            {
                if (SetProperty(ref _connectDisplacementX, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public bool ConnectDisplacementY
        {
            get { return _connectDisplacementY; }
            set
            {
                if (SetProperty(ref _connectDisplacementY, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public bool ConnectDisplacementZ
        {
            get { return _connectDisplacementZ; }
            set
            {
                if (SetProperty(ref _connectDisplacementZ, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public bool ConnectRotationX
        {
            get { return _connectRotationX; }
            set
            {
                if (SetProperty(ref _connectRotationX, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public bool ConnectRotationY
        {
            get { return _connectRotationY; }
            set
            {
                if (SetProperty(ref _connectRotationY, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        public bool ConnectRotationZ
        {
            get { return _connectRotationZ; }
            set
            {
                if (SetProperty(ref _connectRotationZ, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        /// <summary>
        /// The summary does not use these settings, so their setters notify only for themselves.
        /// </summary>
        public int RotationArms
        {
            get { return _rotationArms; }
            set { SetProperty(ref _rotationArms, value); }
        }

        public FixRotationVertically FixRotationVertically
        {
            get { return _fixRotationVertically; }
            set { SetProperty(ref _fixRotationVertically, value); }
        }

        public FixRotationHorizontally FixRotationHorizontally
        {
            get { return _fixRotationHorizontally; }
            set { SetProperty(ref _fixRotationHorizontally, value); }
        }

        public bool ActivateAdvancedParameters
        {
            get { return _activateAdvancedParameters; }
            set { SetProperty(ref _activateAdvancedParameters, value); }
        }

        public bool UseCurrentCoordinates
        {
            get { return _useCurrentCoordinates; }
            set { SetProperty(ref _useCurrentCoordinates, value); }
        }

        public CopyDeformation CopyDeformation
        {
            get { return _copyDeformation; }
            set { SetProperty(ref _copyDeformation, value); }
        }

        public override string BaseParameters
        {
            get
            {
                if (SolidCondition == false)
                {
                    // Example: ContactName "C1" with only ConnectDisplacementX and
                    // ConnectRotationY set joins to "C1 (label) X, y, ". Trim drops the trailing
                    // space and TrimEnd drops the comma, giving "C1 (label) X, y". "z" carries no
                    // comma, and with no flags set the result is just the name and label.
                    return ($"{ContactName} ({Localization.General.Beam1d}) {(ConnectDisplacementX ? "X, " : string.Empty)}" +
                        $"{(ConnectDisplacementY ? "Y, " : string.Empty)}{(ConnectDisplacementZ ? "Z, " : string.Empty)}" +
                        $"{(ConnectRotationX ? "x, " : string.Empty)}{(ConnectRotationY ? "y, " : string.Empty)}{(ConnectRotationZ ? "z" : string.Empty)}")
                        .Trim().TrimEnd(',');
                }

                // In the solid form the connect flags play no part in the text.
                return $"{ContactName} ({Localization.General.Solid})";
            }
        }

        protected override void SetRules()
        {
            base.SetRules();
            // The base rules come first, and this type's rule text is appended after them in
            // _rules.
            _rules.Append(AmConditionConstants.RulesFixed1dBeamToSolid);
        }

        protected override void SetLabels()
        {
            base.SetLabels();
        }

        /// <summary>
        /// These three read per-name values from ProjectSettings, so every condition sharing a
        /// ContactName gets the same distance, radius and outside-element value.
        /// </summary>
        public double Fixed1dBeamContactDistance()
        {
            return ProjectSettings.Instance.GetFixed1d2dContactDistance(ContactName);
        }
        public double Fixed1d2dContactRadius()
        {
            return ProjectSettings.Instance.GetFixed1d2dContactRadius(ContactName);
        }
        public double Fixed1d2dContactOutsideElement()
        {
            return ProjectSettings.Instance.GetFixed1d2dContactOutsideElement(ContactName);
        }

        /// <summary>
        /// Applies this condition type's table of default values.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesFixed1dBeamToSolid);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmFixed1dBeamToSolid(this, cloneType);
        }
        /// <summary>
        /// Returns null, so this condition gives no text through this method.
        /// </summary>
        public override string InpString()
        {
            return null;
        }

        public override void Serialize(XmlWriter writer)
        {
            // The attribute is looked up on the runtime type with inherit set to true.
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(attribute.Name);

            // The base writes into the element just opened, before this type's values. XmlWriter
            // accepts attributes only before child content, so if the base wrote child elements,
            // the attribute writes below would throw.
            base.Serialize(writer);

            // bool.ToString writes "True"/"False" and enums are written by member name;
            // DeserializeFrom reads each one back with ParserHelper.TryParse.
            writer.WriteAttributeString("SolidCondition", SolidCondition.ToString());
            // A null name writes no attribute; on load, ContactName then keeps whatever value the
            // new instance already had.
            if (ContactName != null)
                writer.WriteAttributeString("ContactName", ContactName);
            writer.WriteAttributeString("ConnectDisplacementX", ConnectDisplacementX.ToString());
            writer.WriteAttributeString("ConnectDisplacementY", ConnectDisplacementY.ToString());
            writer.WriteAttributeString("ConnectDisplacementZ", ConnectDisplacementZ.ToString());
            writer.WriteAttributeString("ConnectRotationX", ConnectRotationX.ToString());
            writer.WriteAttributeString("ConnectRotationY", ConnectRotationY.ToString());
            writer.WriteAttributeString("ConnectRotationZ", ConnectRotationZ.ToString());
            writer.WriteAttributeString("RotationArms", RotationArms.ToString());
            writer.WriteAttributeString("FixRotationVertically", FixRotationVertically.ToString());
            writer.WriteAttributeString("FixRotationHorizontally", FixRotationHorizontally.ToString());
            writer.WriteAttributeString("ActivateAdvancedParameters", ActivateAdvancedParameters.ToString());
            writer.WriteAttributeString("UseCurrentCoordinates", UseCurrentCoordinates.ToString());
            writer.WriteAttributeString("CopyDeformation", CopyDeformation.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the base constructor parameters cannot be read from the element, so
        /// callers must handle a null result. Otherwise it builds the instance for the subject
        /// type, and DeserializeFrom fills in everything else.
        /// </summary>
        public static AmFixed1dBeamToSolid DeserializeFromProject(XElement element)
        {
            ConditionSubject subjectType;
            if (!TryDeserializeConstructorParameters(element, out subjectType))
                return null;

            var result = new AmFixed1dBeamToSolid(subjectType);
            result.DeserializeFrom(element);

            return result;
        }

        /// <summary>
        /// The base state is read first. A missing attribute, or one that fails to parse, leaves
        /// the current value unchanged instead of throwing or resetting it. Values pass through the
        /// property setters, so change notifications, including those for BaseParameters, fire
        /// while loading.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute ele = element.Attribute("SolidCondition");
            bool solidCondition;
            if (ele != null && ParserHelper.TryParse(ele.Value, out solidCondition))
                SolidCondition = solidCondition;

            // The name is taken as-is without parsing, so an empty attribute gives an empty name.
            ele = element.Attribute("ContactName");
            if (ele != null)
                ContactName = ele.Value;

            ele = element.Attribute("ConnectDisplacementX");
            bool connectDisplacementX;
            if (ele != null && ParserHelper.TryParse(ele.Value, out connectDisplacementX))
                ConnectDisplacementX = connectDisplacementX;

            ele = element.Attribute("ConnectDisplacementY");
            bool connectDisplacementY;
            if (ele != null && ParserHelper.TryParse(ele.Value, out connectDisplacementY))
                ConnectDisplacementY = connectDisplacementY;

            ele = element.Attribute("ConnectDisplacementZ");
            bool connectDisplacementZ;
            if (ele != null && ParserHelper.TryParse(ele.Value, out connectDisplacementZ))
                ConnectDisplacementZ = connectDisplacementZ;

            ele = element.Attribute("ConnectRotationX");
            bool connectRotationX;
            if (ele != null && ParserHelper.TryParse(ele.Value, out connectRotationX))
                ConnectRotationX = connectRotationX;

            ele = element.Attribute("ConnectRotationY");
            bool connectRotationY;
            if (ele != null && ParserHelper.TryParse(ele.Value, out connectRotationY))
                ConnectRotationY = connectRotationY;

            ele = element.Attribute("ConnectRotationZ");
            bool connectRotationZ;
            if (ele != null && ParserHelper.TryParse(ele.Value, out connectRotationZ))
                ConnectRotationZ = connectRotationZ;


            // Any value that parses as an int is accepted; nothing checks its range.
            ele = element.Attribute("RotationArms");
            int rotationArms;
            if (ele != null && ParserHelper.TryParse(ele.Value, out rotationArms))
                RotationArms = rotationArms;

            ele = element.Attribute("FixRotationVertically");
            FixRotationVertically fixRotationVertically;
            if (ele != null && ParserHelper.TryParse(ele.Value, out fixRotationVertically))
                FixRotationVertically = fixRotationVertically;

            ele = element.Attribute("FixRotationHorizontally");
            FixRotationHorizontally fixRotationHorizontally;
            if (ele != null && ParserHelper.TryParse(ele.Value, out fixRotationHorizontally))
                FixRotationHorizontally = fixRotationHorizontally;

            ele = element.Attribute("ActivateAdvancedParameters");
            bool activateAdvancedParameters;
            if (ele != null && ParserHelper.TryParse(ele.Value, out activateAdvancedParameters))
                ActivateAdvancedParameters = activateAdvancedParameters;

            ele = element.Attribute("UseCurrentCoordinates");
            bool useCurrentCoordinates;
            if (ele != null && ParserHelper.TryParse(ele.Value, out useCurrentCoordinates))
                UseCurrentCoordinates = useCurrentCoordinates;

            ele = element.Attribute("CopyDeformation");
            CopyDeformation copyDeformation;
            if (ele != null && ParserHelper.TryParse(ele.Value, out copyDeformation))
                CopyDeformation = copyDeformation;
        }
    }
}
