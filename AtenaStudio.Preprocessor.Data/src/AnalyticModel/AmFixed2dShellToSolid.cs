/*
 * Holds the settings of one fixed-contact condition in the analytic model, with a single vertical
 * rotation-fixing option, and round-trips them through project XML. Private fields sit behind
 * properties that raise change notifications. The connect flags, the name and the solid switch
 * also notify BaseParameters, so the summary text refreshes. Serialize writes the base attributes
 * and then this type's attributes into one element. DeserializeFromProject constructs from the
 * subject type and then applies each readable attribute. Contact geometry values come from project
 * settings keyed by ContactName.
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
    /// The SerializeName value is the element name that Serialize writes, read from the runtime
    /// type.
    /// </summary>
    [SerializeName("AmFixed2dShellToSolid")]
    [ClassDisplayString("Fixed 2d shell to solid")]
    public sealed class AmFixed2dShellToSolid : AmCondition
    {
        /// <summary>
        /// Switches BaseParameters between the solid form and the form that lists the connect
        /// flags.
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

        private bool _activateAdvancedParameters;
        private bool _useCurrentCoordinates;
        private CopyDeformation _copyDeformation;

        /// <summary>
        /// Collects the distinct names across every condition of this exact sealed type in
        /// DataCenter. An unnamed condition contributes one null entry, and other condition types
        /// are ignored.
        /// </summary>
        public static IEnumerable<string> GetUsedNames()
        {
            return DataCenter.Instance.AmConditions.OfType<AmFixed2dShellToSolid>().Select(c => c.ContactName).Distinct();
        }

        /// <summary>
        /// The condition type is fixed for this class and the symbol is the fixed-contact one; only
        /// the subject is chosen by the caller.
        /// </summary>
        public AmFixed2dShellToSolid(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Fixed2dShellToSolid)
        {
            SymbolType = GraphicsSymbolType.FixedContact;
        }
        /// <summary>
        /// Copy constructor behind CreateClone. The base deals with cloneType, and these
        /// assignments bypass the setters, so no notifications fire. A field that is not copied
        /// here is lost in clones.
        /// </summary>
        public AmFixed2dShellToSolid(AmFixed2dShellToSolid contact, CloneTypes cloneType) : base(contact, cloneType)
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
            _activateAdvancedParameters = contact.ActivateAdvancedParameters;
            _useCurrentCoordinates = contact.UseCurrentCoordinates;
            _copyDeformation = contact.CopyDeformation;
        }

        public bool SolidCondition
        {
            get { return _solidCondition; }
            set
            {
                // A change reported by SetProperty also notifies BaseParameters, which is derived
                // from this value and would otherwise show stale text.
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
        /// These settings are absent from the summary, so their setters notify only for themselves.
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

        /// <summary>
        /// These values are looked up by ContactName through the same ProjectSettings getters the
        /// beam-to-solid condition uses, so conditions of either type with one name share the same
        /// distance, radius and outside-element value.
        /// </summary>
        public double FixedContactDistance()
        {
            return ProjectSettings.Instance.GetFixed1d2dContactDistance(ContactName);
        }
        public double FixedContactRadius()
        {
            return ProjectSettings.Instance.GetFixed1d2dContactRadius(ContactName);
        }
        public double FixedContactOutsideElement()
        {
            return ProjectSettings.Instance.GetFixed1d2dContactOutsideElement(ContactName);
        }

        public override string BaseParameters
        {
            get
            {
                if (SolidCondition == false)
                {
                    // Example: name "S" with ConnectDisplacementY and ConnectDisplacementZ set
                    // gives "S (label) Y, Z, ". Trim removes the space and TrimEnd the comma,
                    // leaving "S (label) Y, Z". With ConnectRotationZ last, "z" adds no comma, and
                    // with no flags only "S (label)" remains.
                    return ($"{ContactName} ({Localization.General.Shell2d}) {(ConnectDisplacementX ? "X, " : string.Empty)}" +
                        $"{(ConnectDisplacementY ? "Y, " : string.Empty)}{(ConnectDisplacementZ ? "Z, " : string.Empty)}" +
                        $"{(ConnectRotationX ? "x, " : string.Empty)}{(ConnectRotationY ? "y, " : string.Empty)}{(ConnectRotationZ ? "z" : string.Empty)}")
                        .Trim().TrimEnd(',');
                }

                // The solid form lists no flags.
                return $"{ContactName} ({Localization.General.Solid})";
            }
        }

        protected override void SetRules()
        {
            base.SetRules();
            // Base rules first, then this type's rule text is appended.
            _rules.Append(AmConditionConstants.RulesFixed2dShellToSolid);
        }
        protected override void SetLabels()
        {
            base.SetLabels();
        }
        protected override void SetDefault()
        {
            // Fills the properties from this condition type's default table.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesFixed2dShellToSolid);
        }

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmFixed2dShellToSolid(this, cloneType);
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
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(attribute.Name);

            // The base attributes go into the element just opened. These writes must come before
            // any child content, because XmlWriter rejects attributes after it.
            base.Serialize(writer);

            // bool values are written as "True"/"False" and enums by name; DeserializeFrom reads
            // them back with ParserHelper.TryParse.
            writer.WriteAttributeString("SolidCondition", SolidCondition.ToString());
            // No attribute is written for a null name, so after loading, ContactName keeps the
            // value the new instance started with.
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
            writer.WriteAttributeString("ActivateAdvancedParameters", ActivateAdvancedParameters.ToString());
            writer.WriteAttributeString("UseCurrentCoordinates", UseCurrentCoordinates.ToString());
            writer.WriteAttributeString("CopyDeformation", CopyDeformation.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Null means the constructor parameters could not be read from the element and no
        /// condition was created; callers must check for it.
        /// </summary>
        public static AmFixed2dShellToSolid DeserializeFromProject(XElement element)
        {
            ConditionSubject subjectType;
            if (!TryDeserializeConstructorParameters(element, out subjectType))
                return null;

            var result = new AmFixed2dShellToSolid(subjectType);
            result.DeserializeFrom(element);

            return result;
        }

        public override void DeserializeFrom(XElement element)
        {
            // After the base state, each attribute is applied only when it exists and parses;
            // otherwise the property keeps its current value. Assignments go through the setters,
            // so loading raises the same notifications as edits.
            base.DeserializeFrom(element);

            XAttribute ele = element.Attribute("SolidCondition");
            bool solidCondition;
            if (ele != null && ParserHelper.TryParse(ele.Value, out solidCondition))
                SolidCondition = solidCondition;

            // The name needs no parsing; an empty attribute gives an empty name.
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


            // Any parsed int is stored with no range check.
            ele = element.Attribute("RotationArms");
            int rotationArms;
            if (ele != null && ParserHelper.TryParse(ele.Value, out rotationArms))
                RotationArms = rotationArms;

            ele = element.Attribute("FixRotationVertically");
            FixRotationVertically fixRotationVertically;
            if (ele != null && ParserHelper.TryParse(ele.Value, out fixRotationVertically))
                FixRotationVertically = fixRotationVertically;

            ele = element.Attribute("ActivateAdvancedParameters");
            bool activateAdvancedParameters;
            if (ele != null && ParserHelper.TryParse(ele.Value, out activateAdvancedParameters))
                ActivateAdvancedParameters = activateAdvancedParameters;

            ele = element.Attribute("UseCurrentCoordinates");
            bool useCurrentCoordinates;
            if (ele != null && ParserHelper.TryParse(ele.Value, out useCurrentCoordinates))
                UseCurrentCoordinates = useCurrentCoordinates;

            // An unparsable enum name leaves CopyDeformation unchanged.
            ele = element.Attribute("CopyDeformation");
            CopyDeformation copyDeformation;
            if (ele != null && ParserHelper.TryParse(ele.Value, out copyDeformation))
                CopyDeformation = copyDeformation;
        }
    }
}
