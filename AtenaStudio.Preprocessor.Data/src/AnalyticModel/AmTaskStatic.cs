/*
 * Holds a static analysis task that adds no settings of its own to AmTask. Its defaults come from
 * the base defaults followed by the static default table. Serialize writes an element named by the
 * SerializeName attribute containing the base content and the shared sections, with no settings
 * child and no regressions; DeserializeFrom reads those same sections. Cloning only runs the base
 * copy constructor.
 */
using AtenaStudio;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data;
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
    [SerializeName("AmTaskStatic")]
    [ClassDisplayString("Static task")]
    public sealed class AmTaskStatic : AmTask
    {
        public AmTaskStatic()
        {
        }

        public AmTaskStatic(AmTaskStatic task, CloneTypes cloneType) : base(task, cloneType)
        {
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(AmTaskConstants.DefaultValuesStatic);
        }

        public override string Prototype
        {
            get { return "CcStaticTask"; }
        }

        /// <summary>
        /// Compared with the dynamic task, this writes no settings element and no regression
        /// section.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var node = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(node.Name);

            base.Serialize(writer);
            serializeTransportSection(writer);
            serializeRestartAnalysis(writer);
            serializeCalculationSettings(writer);
            serializeIntervals(writer);
            serializeGeneratorAndSubGenerators(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors Serialize, so regression or settings elements in the XML are not read by this
        /// type.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            deserializeTransportSection(element);
            deserializeRestartAnalysis(element);
            deserializeCalculationSettings(element);
            deserializeIntervals(element);
            deserializeGeneratorAndSubGenerators(element);
        }

        /// <summary>
        /// Creates an empty task and applies the XML to it.
        /// </summary>
        public static AmTaskStatic DeserializeFromProject(XElement element)
        {
            var obj = new AmTaskStatic();
            obj.DeserializeFrom(element);
            return obj;
        }

        public override AmTask CreateClone(CloneTypes cloneType)
        {
            return new AmTaskStatic(this, cloneType);
        }
    }
}
