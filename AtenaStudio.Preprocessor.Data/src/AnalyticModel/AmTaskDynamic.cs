/*
 * Holds the settings of a dynamic analysis task on top of the shared AmTask state: an integration
 * method, four integration parameters and the damping settings, each stored through SetProperty. A
 * new instance created outside deserialization starts with two regressions, and SetDefault layers
 * the dynamic default table over the base defaults. Serialize opens an element named by the
 * class's SerializeName attribute, then writes the base content, a DynamicSettings child and the
 * shared sections, ending with the regressions and generators. DeserializeFrom reads the same
 * sections in the same order. Cloning runs the base copy constructor and then copies the eight
 * dynamic settings.
 */
using AtenaStudio;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using Attribute = System.Attribute;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [SerializeName("AmTaskDynamic")]
    [ClassDisplayString("Dynamic task")]
    public sealed class AmTaskDynamic : AmTask
    {
        /// <summary>
        /// Backing fields for the public properties below, written only through SetProperty in
        /// their setters.
        /// </summary>
        private DynamicAnalysisMethod _dynamicAnalysisMethod;
        private double _parameterAlpha;
        private double _parameterBeta;
        private double _parameterGamma;
        private double _parameterTheta;
        private bool _isDampingByCoeff;
        private double _dampingMassCoeff;
        private double _dampingStiffnessCoeff;

        /// <summary>
        /// Seeds two regressions only when ActiveState.Deserializing is false, so a task being
        /// loaded keeps only the regressions that DeserializeFrom reads.
        /// </summary>
        public AmTaskDynamic()
        {
            if (!ActiveState.Deserializing)
            {
                // With an empty regression list, this call gets Id 1 and the next call gets Id 2.
                CreateRegression(2.0, .002);
                CreateRegression(3.0, .03);
            }
        }

        /// <summary>
        /// The base constructor copies the shared state according to cloneType, then each dynamic
        /// setting is copied through its setter.
        /// </summary>
        public AmTaskDynamic(AmTaskDynamic task, CloneTypes cloneType) : base(task, cloneType)
        {
            DynamicAnalysisMethod = task.DynamicAnalysisMethod;
            ParameterAlpha = task.ParameterAlpha;
            ParameterBeta = task.ParameterBeta;
            ParameterGamma = task.ParameterGamma;
            ParameterTheta = task.ParameterTheta;
            IsDampingByCoeff = task.IsDampingByCoeff;
            DampingMassCoeff = task.DampingMassCoeff;
            DampingStiffnessCoeff = task.DampingStiffnessCoeff;
        }

        /// <summary>
        /// Takes the next Id as one more than the largest existing Id, or 1 when the list is null
        /// or empty; for example, existing Ids 1 and 4 give 5, so a new Id never repeats an
        /// existing one.
        /// </summary>
        private void CreateRegression(double angularVelocity, double damping)
        {
            var id = (Regressions?.Count() ?? 0) > 0 ? Regressions.Max(r => r.Id) + 1 : 1;
            var regression = new AmRegression(this, id);
            regression.AngularVelocity = angularVelocity;
            regression.Damping = damping;
            Regressions.Add(regression);
        }

        /// <summary>
        /// Base defaults are applied first, so the dynamic table is written last and wins for any
        /// value both tables set.
        /// </summary>
        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(AmTaskConstants.DefaultValuesDynamic);
        }

        /// <summary>
        /// Adds display labels keyed by property name for six of the dynamic properties;
        /// DynamicAnalysisMethod and IsDampingByCoeff get no label here.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(ParameterAlpha)] = Analysis.ParameterAlpha;
            _propertyLabels[nameof(ParameterBeta)] = Analysis.ParameterBeta;
            _propertyLabels[nameof(ParameterGamma)] = Analysis.ParameterGamma;
            _propertyLabels[nameof(ParameterTheta)] = Analysis.ParameterTheta;
            _propertyLabels[nameof(DampingMassCoeff)] = Analysis.DampingMassCoeff;
            _propertyLabels[nameof(DampingStiffnessCoeff)] = Analysis.DampingStiffnessCoeff;
        }

        public override string Prototype
        {
            get => "CcDynamicTask";
        }

        public DynamicAnalysisMethod DynamicAnalysisMethod
        {
            get { return _dynamicAnalysisMethod; }
            set { SetProperty(ref _dynamicAnalysisMethod, value); }
        }

        public double ParameterAlpha
        {
            get { return _parameterAlpha; }
            set { SetProperty(ref _parameterAlpha, value); }
        }

        public double ParameterBeta
        {
            get { return _parameterBeta; }
            set { SetProperty(ref _parameterBeta, value); }
        }

        public double ParameterGamma
        {
            get { return _parameterGamma; }
            set { SetProperty(ref _parameterGamma, value); }
        }

        public double ParameterTheta
        {
            get { return _parameterTheta; }
            set { SetProperty(ref _parameterTheta, value); }
        }

        public bool IsDampingByCoeff
        {
            get { return _isDampingByCoeff; }
            set { SetProperty(ref _isDampingByCoeff, value); }
        }

        public double DampingMassCoeff
        {
            get { return _dampingMassCoeff; }
            set { SetProperty(ref _dampingMassCoeff, value); }
        }

        public double DampingStiffnessCoeff
        {
            get { return _dampingStiffnessCoeff; }
            set { SetProperty(ref _dampingStiffnessCoeff, value); }
        }

        /// <summary>
        /// The element name comes from the SerializeName attribute on the runtime type, here
        /// AmTaskDynamic. Every section is written before WriteEndElement, so each one is a child
        /// of that element.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var node = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(node.Name);

            base.Serialize(writer);
            serializeSettings(writer);
            serializeTransportSection(writer);
            serializeRestartAnalysis(writer);
            serializeCalculationSettings(writer);
            serializeIntervals(writer);
            serializeRegressions(writer);
            serializeGeneratorAndSubGenerators(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the same sections that Serialize writes, passing the task element to each reader
        /// so it can find its own child.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            deserializeSettings(element);
            deserializeTransportSection(element);
            deserializeRestartAnalysis(element);
            deserializeCalculationSettings(element);
            deserializeIntervals(element);
            deserializeRegressions(element);
            deserializeGeneratorAndSubGenerators(element);
        }

        /// <summary>
        /// Writes one attribute per setting. Doubles use ToInvariantString, and the enum and bool
        /// use ToString, so a bool is stored as True or False.
        /// </summary>
        private void serializeSettings(XmlWriter writer)
        {
            writer.WriteStartElement("DynamicSettings");
            writer.WriteAttributeString(nameof(DynamicAnalysisMethod), DynamicAnalysisMethod.ToString());
            writer.WriteAttributeString(nameof(ParameterAlpha), ParameterAlpha.ToInvariantString());
            writer.WriteAttributeString(nameof(ParameterBeta), ParameterBeta.ToInvariantString());
            writer.WriteAttributeString(nameof(ParameterGamma), ParameterGamma.ToInvariantString());
            writer.WriteAttributeString(nameof(ParameterTheta), ParameterTheta.ToInvariantString());
            writer.WriteAttributeString(nameof(IsDampingByCoeff), IsDampingByCoeff.ToString());
            writer.WriteAttributeString(nameof(DampingMassCoeff), DampingMassCoeff.ToInvariantString());
            writer.WriteAttributeString(nameof(DampingStiffnessCoeff), DampingStiffnessCoeff.ToInvariantString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// If the DynamicSettings child is missing, all eight values stay as they are. Each
        /// attribute is applied separately, and one that is absent or fails TryParse leaves its
        /// property unchanged.
        /// </summary>
        private void deserializeSettings(XElement element)
        {
            var rootNode = element.Element("DynamicSettings");
            if (rootNode is null)
                return;

            var attribute = rootNode.Attribute(nameof(DynamicAnalysisMethod));

            if (attribute is not null && attribute.Value.TryParse(out DynamicAnalysisMethod parsedDynamicAnalysisMethod))
                DynamicAnalysisMethod = parsedDynamicAnalysisMethod;

            attribute = rootNode.Attribute(nameof(ParameterAlpha));
            if (attribute is not null && attribute.Value.TryParse(out double parsedParameterAlpha))
                ParameterAlpha = parsedParameterAlpha;

            attribute = rootNode.Attribute(nameof(ParameterBeta));
            if (attribute is not null && attribute.Value.TryParse(out double parsedParameterBeta))
                ParameterBeta = parsedParameterBeta;

            attribute = rootNode.Attribute(nameof(ParameterGamma));
            if (attribute is not null && attribute.Value.TryParse(out double parsedParameterGamma))
                ParameterGamma = parsedParameterGamma;

            attribute = rootNode.Attribute(nameof(ParameterTheta));
            if (attribute is not null && attribute.Value.TryParse(out double parsedParameterTheta))
                ParameterTheta = parsedParameterTheta;

            attribute = rootNode.Attribute(nameof(IsDampingByCoeff));
            if (attribute is not null && attribute.Value.TryParse(out bool parsedIsDampingByCoeff))
                IsDampingByCoeff = parsedIsDampingByCoeff;

            attribute = rootNode.Attribute(nameof(DampingMassCoeff));
            if (attribute is not null && attribute.Value.TryParse(out double parsedDampingMassCoeff))
                DampingMassCoeff = parsedDampingMassCoeff;

            attribute = rootNode.Attribute(nameof(DampingStiffnessCoeff));
            if (attribute is not null && attribute.Value.TryParse(out double parsedDampingStiffnessCoeff))
                DampingStiffnessCoeff = parsedDampingStiffnessCoeff;
        }

        /// <summary>
        /// Builds the task with the parameterless constructor, so whether the two default
        /// regressions are seeded depends on ActiveState.Deserializing at this moment; the loaded
        /// content is then applied.
        /// </summary>
        public static AmTaskDynamic DeserializeFromProject(XElement element)
        {
            var obj = new AmTaskDynamic();
            obj.DeserializeFrom(element);
            return obj;
        }

        /// <summary>
        /// Delegates to the copy constructor, so the clone has the same runtime type and the same
        /// dynamic settings.
        /// </summary>
        public override AmTask CreateClone(CloneTypes cloneType)
        {
            return new AmTaskDynamic(this, cloneType);
        }
    }
}
