/*
 * Holds a transport analysis task: its time-integration scheme, a theta value and the export
 * settings, on top of the shared AmTask state. Both path setters escape low control characters
 * before storing. Serialize writes a TransportSettings child after the base content and before the
 * shared sections; it writes no transport section and no regressions. DeserializeFrom reads the
 * sections in the same order. Cloning copies the five settings after the base copy constructor.
 */
using AtenaStudio;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using Attribute = System.Attribute;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [SerializeName("AmTaskTransport")]
    [ClassDisplayString("Transport task")]
    public sealed class AmTaskTransport : AmTask
    {
        /// <summary>
        /// Backing fields for the properties below, written only through SetProperty in their
        /// setters.
        /// </summary>
        private TransientTimeIntegration _transientTimeIntegration;
        private double _crankNicholsonTheta;
        private bool _exportTransportResults;
        private string _exportResultsTo;
        private string _exportGeometryTo;

        public AmTaskTransport()
        {
        }

        /// <summary>
        /// Each setting is copied through its setter, so the paths pass through the escaping again;
        /// text that is already escaped has no control characters left and stays the same.
        /// </summary>
        public AmTaskTransport(AmTaskTransport task, CloneTypes cloneType) : base(task, cloneType)
        {
            TransientTimeIntegration = task.TransientTimeIntegration;
            CrankNicholsonTheta = task.CrankNicholsonTheta;
            ExportTransportResults = task.ExportTransportResults;
            ExportResultsTo = task.ExportResultsTo;
            ExportGeometryTo = task.ExportGeometryTo;
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(AmTaskConstants.DefaultValuesTransport);
        }

        public override string Prototype
        {
            get { return "CcTransportTask"; }
        }

        public TransientTimeIntegration TransientTimeIntegration
        {
            get { return _transientTimeIntegration; }
            set { SetProperty(ref _transientTimeIntegration, value); }
        }

        public double CrankNicholsonTheta
        {
            get { return _crankNicholsonTheta; }
            set { SetProperty(ref _crankNicholsonTheta, value); }
        }

        public bool ExportTransportResults
        {
            get { return _exportTransportResults; }
            set { SetProperty(ref _exportTransportResults, value); }
        }

        public string ExportResultsTo
        {
            get => _exportResultsTo;
            // Replaces each character from U+0000 to U+0009 with a backslash followed by its
            // decimal code, so a tab (U+0009) becomes \9 and U+0000 becomes \0. A null value makes
            // Regex.Replace throw ArgumentNullException.
            set => SetProperty(ref _exportResultsTo, System.Text.RegularExpressions.Regex.Replace(value, @"[\x00-\x09]", m => @"\" + (int)m.Value[0]));
        }

        public string ExportGeometryTo
        {
            get => _exportGeometryTo;
            set => SetProperty(ref _exportGeometryTo, System.Text.RegularExpressions.Regex.Replace(value, @"[\x00-\x09]", m => @"\" + (int)m.Value[0]));
        }

        /// <summary>
        /// Writes the TransportSettings child right after the base content, so it comes before the
        /// restart, calculation, interval and generator sections.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var node = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(node.Name);

            base.Serialize(writer);
            serializeSettings(writer);
            serializeRestartAnalysis(writer);
            serializeCalculationSettings(writer);
            serializeIntervals(writer);
            serializeGeneratorAndSubGenerators(writer);
            writer.WriteEndElement();
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            deserializeSettings(element);
            deserializeRestartAnalysis(element);
            deserializeCalculationSettings(element);
            deserializeIntervals(element);
            deserializeGeneratorAndSubGenerators(element);
        }

        /// <summary>
        /// Paths are written as stored, with any escaping already applied. The enum and bool are
        /// written with ToString, and theta is written with ToInvariantString.
        /// </summary>
        private void serializeSettings(XmlWriter writer)
        {
            writer.WriteStartElement("TransportSettings");
            writer.WriteAttributeString(nameof(TransientTimeIntegration), TransientTimeIntegration.ToString());
            writer.WriteAttributeString(nameof(CrankNicholsonTheta), CrankNicholsonTheta.ToInvariantString());
            writer.WriteAttributeString(nameof(ExportTransportResults), ExportTransportResults.ToString());
            writer.WriteAttributeString(nameof(ExportResultsTo), ExportResultsTo.ToString());
            writer.WriteAttributeString(nameof(ExportGeometryTo), ExportGeometryTo.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// If the TransportSettings child is missing, every value stays as it is. An enum, double
        /// or bool attribute that is absent or fails TryParse also leaves its property unchanged.
        /// The paths are taken as raw text and go through the setter escaping again.
        /// </summary>
        private void deserializeSettings(XElement element)
        {
            var rootNode = element.Element("TransportSettings");
            if (rootNode is null)
                return;

            // This literal must stay equal to the attribute name that serializeSettings writes, or
            // the setting will not be read back.
            var attribute = rootNode.Attribute("TransientTimeIntegration");

            if (attribute is not null && attribute.Value.TryParse(out TransientTimeIntegration parsedTransientTimeIntegration))
                TransientTimeIntegration = parsedTransientTimeIntegration;

            attribute = rootNode.Attribute(nameof(CrankNicholsonTheta));
            if (attribute is not null && attribute.Value.TryParse(out double parsedCrankNicholsonTheta))
                CrankNicholsonTheta = parsedCrankNicholsonTheta;

            attribute = rootNode.Attribute(nameof(ExportTransportResults));
            if (attribute is not null && attribute.Value.TryParse(out bool parsedExportTransportResults))
                ExportTransportResults = parsedExportTransportResults;

            attribute = rootNode.Attribute(nameof(ExportResultsTo));
            if (attribute is not null)
                ExportResultsTo = attribute.Value;

            attribute = rootNode.Attribute(nameof(ExportGeometryTo));
            if (attribute is not null)
                ExportGeometryTo = attribute.Value;
        }

        /// <summary>
        /// Creates a task with the parameterless constructor and applies the XML to it.
        /// </summary>
        public static AmTaskTransport DeserializeFromProject(XElement element)
        {
            var obj = new AmTaskTransport();
            obj.DeserializeFrom(element);
            return obj;
        }

        /// <summary>
        /// Delegates to the copy constructor, so the clone has the same runtime type and the same
        /// transport settings.
        /// </summary>
        public override AmTask CreateClone(CloneTypes cloneType)
        {
            return new AmTaskTransport(this, cloneType);
        }
    }
}
