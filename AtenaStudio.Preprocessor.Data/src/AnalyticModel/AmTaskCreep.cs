/*
 * Defines a creep analysis task that adds retardation-time bounds and sampling densities to the
 * shared task base. Each retardation bound is either a stored value or, while its automatic flag
 * is set, is derived from the task's start or end time. Toggling a flag raises a change notice for
 * the bound that depends on it. Saving writes the base data, then a CreepSettings element with the
 * bounds converted to their user units, then the other sections. Loading reads everything back in
 * the same order, and the copy constructor and CreateClone carry the settings over to a new
 * instance.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [SerializeName("AmTaskCreep")]
    [ClassDisplayString("Creep task")]
    public sealed class AmTaskCreep : AmTask
    {
        #region Private fields

        /// <summary>
        /// Stored bounds are kept in default time units, and the stored value survives while the
        /// automatic flag hides it, so turning the flag off brings it back.
        /// </summary>
        private int _retardationTimesPerDecade;
        private bool _retardationTimesFromAutomatic;
        private double _retardationTimesFrom;
        private bool _retardationTimesToAutomatic;
        private double _retardationTimesTo;
        private int _sampleTimesPerDecade;

        #endregion
        #region Constructors

        public AmTaskCreep()
        {

        }

        /// <summary>
        /// Copies the creep settings after the base copy. The bound getters return the derived
        /// value while the source's flag is set, so in that case the copy's stored bound receives
        /// the derived number rather than the source's stored one.
        /// </summary>
        public AmTaskCreep(AmTaskCreep task, CloneTypes cloneType)
            : base(task, cloneType)
        {
            RetardationTimesPerDecade = task.RetardationTimesPerDecade;
            RetardationTimesFromAutomatic = task.RetardationTimesFromAutomatic;
            RetardationTimesFromUnit = task.RetardationTimesFromUnit;
            RetardationTimesFrom = task.RetardationTimesFrom;
            RetardationTimesToAutomatic = task.RetardationTimesToAutomatic;
            RetardationTimesToUnit = task.RetardationTimesToUnit;
            RetardationTimesTo = task.RetardationTimesTo;
            SampleTimesPerDecade = task.SampleTimesPerDecade;
        }

        #endregion
        #region Public properties

        public override string Prototype
        {
            get { return "CcCreepTask"; }
        }

        public int RetardationTimesPerDecade
        {
            get { return _retardationTimesPerDecade; }
            set { SetProperty(ref _retardationTimesPerDecade, value); }
        }

        public bool RetardationTimesFromAutomatic
        {
            get { return _retardationTimesFromAutomatic; }
            set
            {
                // SetProperty's result gates the notice, so only a real change of the flag tells
                // listeners that the derived RetardationTimesFrom may now differ.
                if (SetProperty(ref _retardationTimesFromAutomatic, value))
                    RaisePropertyChanged("RetardationTimesFrom", true);
            }
        }

        public string RetardationTimesFromUnit { get; set; }

        public double RetardationTimesFrom
        {
            // With the flag set and StartTime 10, the lower bound reads as 10 * 0.8 = 8, whatever
            // was stored.
            get { return _retardationTimesFromAutomatic ? StartTime * 0.8 : _retardationTimesFrom; }
            set { SetProperty(ref _retardationTimesFrom, value); }
        }

        /// <summary>
        /// Converts the effective bound, which is the derived value while the flag is set, from
        /// DefaultTimeUnit into the project's base unit system as a TIME quantity.
        /// </summary>
        public double RetardationTimesFromInpUnits => UnitsConverter.Convert("TIME", DefaultTimeUnit, RetardationTimesFrom, PreProject.Instance.UnitsBaseSystem);

        public double RetardationTimesToInpUnits => UnitsConverter.Convert("TIME", DefaultTimeUnit, RetardationTimesTo, PreProject.Instance.UnitsBaseSystem);

        public bool RetardationTimesToAutomatic
        {
            get { return _retardationTimesToAutomatic; }
            set
            {
                // Same pattern as the lower bound: RetardationTimesTo is re-announced only when
                // this flag actually changes.
                if (SetProperty(ref _retardationTimesToAutomatic, value))
                    RaisePropertyChanged("RetardationTimesTo", true);
            }
        }

        public string RetardationTimesToUnit { get; set; }

        public double RetardationTimesTo
        {
            // With the flag set and EndTime 100, the upper bound reads as 1.2 * 100 = 120.
            get { return _retardationTimesToAutomatic ? 1.2 * EndTime : _retardationTimesTo; }
            set { SetProperty(ref _retardationTimesTo, value); }
        }

        public int SampleTimesPerDecade
        {
            get { return _sampleTimesPerDecade; }
            set { SetProperty(ref _sampleTimesPerDecade, value); }
        }

        #endregion
        #region Protected methods

        /// <summary>
        /// Base labels are set first, and then the four creep settings get localized display labels
        /// keyed by property name.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels[nameof(RetardationTimesFrom)] = Analysis.RetardationTimesFrom;
            _propertyLabels[nameof(RetardationTimesTo)] = Analysis.RetardationTimesTo;
            _propertyLabels[nameof(RetardationTimesPerDecade)] = Analysis.RetardationTimesPerDecade;
            _propertyLabels[nameof(SampleTimesPerDecade)] = Analysis.SampleTimesPerDecade;
        }

        /// <summary>
        /// Creep defaults are applied after the base defaults, so any key present in both ends up
        /// with the creep value.
        /// </summary>
        protected override void SetDefault()
        {
            base.SetDefault();

            this.SetDefaultValues(AmTaskConstants.DefaultValuesCreep);
        }

        #endregion
        #region Methods - file

        public override void Serialize(XmlWriter writer)
        {
            // The wrapper element name comes from the class's SerializeName attribute, and all
            // sections, the base data included, are nested inside it.
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            serializeSettings(writer);
            serializeTransportSection(writer);
            serializeRestartAnalysis(writer);
            serializeCalculationSettings(writer);
            serializeIntervals(writer);
            serializeGeneratorAndSubGenerators(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the task's own element, with no wrapper to step into, and reads the sections in
        /// the same order that Serialize writes them.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            deserializeSettings(element);
            deserializeTransportSection(element);
            deserializeRestartAnalysis(element);
            deserializeCalculationSettings(element);
            deserializeIntervals(element);
            deserializeGeneratorAndSubGenerators(element);
        }

        private void serializeSettings(XmlWriter writer)
        {
            writer.WriteStartElement("CreepSettings");
            writer.WriteAttributeString("RetardationTimesPerDecade", RetardationTimesPerDecade.ToString());
            writer.WriteAttributeString("RetardationTimesFromAutomatic", RetardationTimesFromAutomatic.ToString());
            // The bound is held in default units and is converted to the unit named by
            // RetardationTimesFromUnit before being written in invariant culture; when automatic,
            // the derived value is what gets written.
            writer.WriteAttributeString("RetardationTimesFrom", UnitsConverter.ConvertToUserUnits(RetardationTimesFromUnit, RetardationTimesFrom).ToInvariantString());
            writer.WriteAttributeString("RetardationTimesFromUnit", RetardationTimesFromUnit.ToString());
            writer.WriteAttributeString("RetardationTimesToAutomatic", RetardationTimesToAutomatic.ToString());
            writer.WriteAttributeString("RetardationTimesTo", UnitsConverter.ConvertToUserUnits(RetardationTimesToUnit, RetardationTimesTo).ToInvariantString());
            writer.WriteAttributeString("RetardationTimesToUnit", RetardationTimesToUnit.ToString());
            writer.WriteAttributeString("SampleTimesPerDecade", SampleTimesPerDecade.ToString());
            writer.WriteEndElement();
        }

        private void deserializeSettings(XElement element)
        {
            // Without a CreepSettings element, every creep setting keeps its current value.
            var subElement = element.Element("CreepSettings");
            if (subElement == null)
                return;

            // Each attribute is optional: a missing or unparsable one leaves the property as it
            // was.
            var attribute = subElement.Attribute("RetardationTimesPerDecade");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int retardationTimesPerDecade))
                RetardationTimesPerDecade = retardationTimesPerDecade;

            attribute = subElement.Attribute("RetardationTimesFromAutomatic");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool retardationTimesFromAutomatic))
                RetardationTimesFromAutomatic = retardationTimesFromAutomatic;

            // The unit must be read before the bound, because converting the bound back to default
            // units uses the unit just loaded.
            attribute = subElement.Attribute("RetardationTimesFromUnit");
            if (attribute != null)
                RetardationTimesFromUnit = attribute.Value;

            attribute = subElement.Attribute("RetardationTimesFrom");
            // The bound reaches the field through the setter even while the automatic flag is on,
            // so it is kept for when the flag is turned off.
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double retardationTimesFrom))
                RetardationTimesFrom = UnitsConverter.ConvertToDefaultUnits(RetardationTimesFromUnit, retardationTimesFrom);

            attribute = subElement.Attribute("RetardationTimesToAutomatic");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool retardationTimesToAutomatic))
                RetardationTimesToAutomatic = retardationTimesToAutomatic;

            attribute = subElement.Attribute("RetardationTimesToUnit");
            if (attribute != null)
                RetardationTimesToUnit = attribute.Value;

            attribute = subElement.Attribute("RetardationTimesTo");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out double retardationTimesTo))
                RetardationTimesTo = UnitsConverter.ConvertToDefaultUnits(RetardationTimesToUnit, retardationTimesTo);

            attribute = subElement.Attribute("SampleTimesPerDecade");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int sampleTimesPerDecade))
                SampleTimesPerDecade = sampleTimesPerDecade;
        }

        /// <summary>
        /// Starts from a default-constructed task, so any creep attribute absent from the element
        /// keeps the value that construction gave it.
        /// </summary>
        public static AmTaskCreep DeserializeFromProject(XElement element)
        {
            var task = new AmTaskCreep();
            task.DeserializeFrom(element);
            return task;
        }

        #endregion
        #region Clone

        /// <summary>
        /// Delegates to the copy constructor, so the clone gets both the base copy and the creep
        /// settings for the given clone type.
        /// </summary>
        public override AmTask CreateClone(CloneTypes cloneType)
        {
            return new AmTaskCreep(this, cloneType);
        }

        #endregion
    }
}
