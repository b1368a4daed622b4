/*
 * Holds the regression settings of one task: an active flag, an angular velocity, a damping value
 * and a weight, stored as attributes of one XML element. Constructing with an id applies the
 * defaults from AmRegressionConstants and sets labels. The task-only constructor leaves the
 * settings unset for DeserializeFromProject to fill from an element. Validation rules also come
 * from AmRegressionConstants, and ValidateAll publishes this object through ActiveState while the
 * base checks run.
 */
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [SerializeName("Regression"),
    ClassDisplayString("Regression")]
    public sealed class AmRegression : AmObject, ISerializableObject
    {
        private AmTask _task;
        private bool _isActive;
        private double _angularVelocity;
        private double _damping;
        private double _weight;


        /// <summary>
        /// No defaults are applied here, so an attribute missing from the loaded element leaves its
        /// field at false or 0.
        /// </summary>
        public AmRegression(AmTask task) : base(true)
        {
            _task = task;
        }

        public AmRegression(AmTask task, int regressionId) : base(false)
        {
            _task = task;
            _id = regressionId;
            SetDefault();
            SetLabels();
        }

        /// <summary>
        /// Values go straight into the fields, so no change notifications fire. The task is not
        /// copied, and the clone has none until SetTask is called.
        /// </summary>
        public AmRegression(AmRegression regression, CloneTypes cloneType) : base(regression, cloneType)
        {
            _id = regression.Id;

            _isActive = regression.IsActive;
            _angularVelocity = regression.AngularVelocity;
            _damping = regression.Damping;
            _weight = regression.Weight;
        }

        #region Properties

        public AmTask Task { get => _task; }

        public bool IsActive 
        { 
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public double AngularVelocity
        { 
            get => _angularVelocity;
            set => SetProperty(ref _angularVelocity, value);
        }

        public double Damping
        {
            get => _damping;
            set => SetProperty(ref _damping, value);
        }

        public double Weight
        {
            get => _weight;
            set => SetProperty(ref _weight, value);
        }
        #endregion


        public override string GetAutomaticName() => string.Empty;

        protected override void SetLabels()
        {
            base.SetLabels();
        }

        public AmRegression CreateClone(CloneTypes cloneType)
        {
            return new AmRegression(this, cloneType);
        }

        public void SetTask(AmTask task, CommandStamp stamp = null)
        {
            _task = task;
            RaisePropertyChanged(() => Task);
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AmRegressionConstants.DefaultValues);
        }

        /// <summary>
        /// A fresh collection is built on each call, so only AmRegressionConstants.Rules apply
        /// afterwards.
        /// </summary>
        protected override void SetRules()
        {
            _rules=new RulesCollection();
            _rules.Append(AmRegressionConstants.Rules);
        }


        /// <summary>
        /// ValidatedObject is set for the duration of the base checks and cleared to null
        /// afterwards, so anything reading ActiveState during base.ValidateAll finds this
        /// regression.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this;
            bool result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return result;
        }

        /// <summary>
        /// Writes the regression settings, including IsActive, as attributes of one element.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var nameAttribute = this.GetType().GetAttribute<SerializeNameAttribute>(true);
            writer.WriteStartElement(nameAttribute.Name);

            // XmlWriter accepts attributes only before element content, so this call and the four
            // attribute writes below must come before any child content is written.
            IProjectExtensions.Serialize(AsIProjectEntity, writer);

            // XmlConvert writes true or false in lower case, which bool.TryParse in
            // DeserializeFrom reads back because it ignores case.
            writer.WriteAttributeString("IsActive", XmlConvert.ToString(IsActive));
            writer.WriteAttributeString("AngularVelocity", AngularVelocity.ToInvariantString());
            writer.WriteAttributeString("Damping", Damping.ToInvariantString());
            writer.WriteAttributeString("Weight", Weight.ToInvariantString());

            writer.WriteEndElement();
        }

        public static AmRegression DeserializeFromProject(XElement element, AmTask parentTask)
        {
            AmRegression obj = new AmRegression(parentTask);
            obj.DeserializeFrom(element);
            return obj;
        }

        public override void DeserializeFrom(XElement element)
        {
            // Regression serialization

            IProjectExtensions.DeserializeFrom(AsIProjectEntity, element);

            // Each attribute is optional: a missing or unparseable one leaves its field as it was.
            // Fields are set directly, so loading raises no change notifications. An IsActive
            // value of 1 is rejected by bool.TryParse and leaves the flag unchanged.
            XAttribute attr = element.Attribute("IsActive");
            if (attr != null && bool.TryParse(attr.Value, out bool isActive))
            {
                _isActive = isActive;
            }

            attr = element.Attribute("AngularVelocity");
            if (attr != null && ParserHelper.TryParse(attr.Value, out double angularVelocity, MessageDisplayType.MLCenter, true))
            {
                _angularVelocity = angularVelocity;
            }

            attr = element.Attribute("Damping");
            if (attr != null && ParserHelper.TryParse(attr.Value, out double damping, MessageDisplayType.MLCenter, true))
            {
                _damping = damping;
            }

            attr = element.Attribute("Weight");
            if (attr != null && ParserHelper.TryParse(attr.Value, out double weight, MessageDisplayType.MLCenter, true))
            {
                _weight = weight;
            }
        }

    }
}
