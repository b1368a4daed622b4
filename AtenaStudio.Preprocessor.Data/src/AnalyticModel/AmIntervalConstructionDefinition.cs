/*
 * Represents one construction-definition row of an analytic-model interval: a reference to an
 * AmConstructionProcess plus a start time held relative to the interval's start. It is written to
 * XML with the process stored by its Id. Loading goes through DeserializeFromProject, which builds
 * the object with that id, and a later Link call resolves it against
 * DataCenter.Instance.AmConstructionProcesses, so the processes must be loaded before Link runs.
 * Warnings and Errors read no live state; they format whatever messages base validation has left
 * in _propertyErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// The SerializeName value is read back by Serialize through AttributeHelper to name the XML
    /// element.
    /// </summary>
    [SerializeName("IntervalConstructionDefinition")]
    [ClassDisplayString("IntervalConstructionDefinition")]
    public sealed class AmIntervalConstructionDefinition : AmObject, ISerializableObject, ILinked, ICreateClone<AmIntervalConstructionDefinition>
    {
        #region Internal serialization linking ids

        /// <summary>
        /// The process id taken from XML, from a WithLinkIds clone or from UpdateLinkIds, with 0
        /// meaning none. Link turns it into _baseConstructionProcess.
        /// </summary>
        private int _baseConstructionProcessLinkId;

        #endregion

        private AmInterval _interval;
        private bool _activateRow;
        private AmConstructionProcess _baseConstructionProcess;
        /// <summary>
        /// Kept in default time units; Serialize and DeserializeFrom convert it to and from the
        /// interval's TimeUnit.
        /// </summary>
        private double _relativeStartTime;

        /// <summary>
        /// Used only by DeserializeFromProject. It assigns the stored id directly, without SetId,
        /// and leaves the process reference null until Link resolves the link id.
        /// </summary>
        private AmIntervalConstructionDefinition(AmInterval parentInterval, int constructionDefinitionId, int constructionProcessId)
            : base(true)
        {
            _id = constructionDefinitionId;

            _baseConstructionProcessLinkId = constructionProcessId;

            _interval = parentInterval;
        }

        /// <summary>
        /// Creates a new row whose id is one more than the highest id among the parent interval's
        /// definitions. UpdateLinkIds then records the id of the process just assigned.
        /// </summary>
        public AmIntervalConstructionDefinition(AmInterval parentInterval, AmConstructionProcess baseConstructionProcess)
            : base(true)
        {
            _interval = parentInterval;
            BaseConstructionProcess = baseConstructionProcess;
            // SetId is called while IdLock holds AccessLocks.EntityIdLock, and the lock value is
            // reset to 0 right afterwards.
            IdLock = AccessLocks.EntityIdLock;
            // With existing ids 1 and 4 the new id is 5; with no definitions the base is 0, so the
            // first row gets 1.
            int newId = parentInterval.ConstructionDefinitions.Count() == 0 ? 0 : parentInterval.ConstructionDefinitions.Max(i => i.Id);
            SetId(newId + 1);
            IdLock = 0;
            UpdateLinkIds();
        }

        /// <summary>
        /// WithLinks and WithoutLinks both share the same process object. WithLinkIds stores only
        /// its id (0 if null), so the clone needs Link before BaseConstructionProcess is set. Any
        /// other clone type copies neither.
        /// </summary>
        public AmIntervalConstructionDefinition(AmIntervalConstructionDefinition constructionProcess, CloneTypes cloneType)
            : base(constructionProcess, cloneType)
        {
            _interval = constructionProcess.Interval;
            _activateRow = constructionProcess.ActivateRow;
            // Assigned through the property, so the clone raises change notifications for
            // RelativeStartTime and AbsoluteStartTime.
            RelativeStartTime = constructionProcess.RelativeStartTime;
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    _baseConstructionProcess = constructionProcess.BaseConstructionProcess;
                    break;

                case CloneTypes.WithLinkIds:
                    _baseConstructionProcessLinkId = constructionProcess.BaseConstructionProcess != null ? constructionProcess.BaseConstructionProcess.Id : 0;
                    break;
            }
        }

        /// <summary>
        /// Each read runs a full validation.
        /// </summary>
        public override bool IsValid => ValidateAll();

        /// <summary>
        /// Rebuilds the whole warning list on every read, only to count it.
        /// </summary>
        public override bool HasWarnings => Warnings.Count() > 0;

        public override bool HasTrueErrors => Errors.Count() > 0;

        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> warnings = new List<string>();

                warnings.AddRange(getICpWarningsOrErrors(ErrorType.Warning));

                return warnings;
            }
        }

        public override IEnumerable<string> Errors
        {
            get
            {
                List<string> errors = new List<string>();

                errors.AddRange(getICpWarningsOrErrors(ErrorType.Error));

                return errors;
            }
        }

        #region Public properties

        public AmInterval Interval => _interval;

        public bool ActivateRow
        {
            get { return _activateRow; }
            set
            {
                if (_activateRow != value)
                {
                    _activateRow = value;
                    RaisePropertyChanged();
                }
            }
        }

        public AmConstructionProcess BaseConstructionProcess
        {
            get { return _baseConstructionProcess; }
            set
            {
                if (_baseConstructionProcess != value)
                {
                    _baseConstructionProcess = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// AbsoluteStartTime is derived from this value, so listeners are told that it changed too.
        /// </summary>
        public double RelativeStartTime
        {
            get { return _relativeStartTime; }
            set
            {
                if (_relativeStartTime != value)
                {
                    _relativeStartTime = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged("AbsoluteStartTime");
                }
            }
        }

        /// <summary>
        /// Example: with Interval.StartTime 10 and a relative time of 2.5 this gives 12.5; it needs
        /// Interval to be set.
        /// </summary>
        public double AbsoluteStartTime => Interval.StartTime + _relativeStartTime;

        #endregion

        /// <summary>
        /// Defaults come from the interval's shared constants rather than from a set of their own.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmIntervalConstants.DefaultValues);
        }

        /// <summary>
        /// Starts from a new collection each time, so only the construction-definition rules apply.
        /// </summary>
        protected override void SetRules()
        {
            _rules = new RulesCollection();
            _rules.Append(AmIntervalConstants.RulesConstructionDefinition);
        }

        /// <summary>
        /// For the length of the base validation this object is exposed as
        /// ActiveState.ValidatedObject, which is reset to null afterwards.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this;
            var result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return result;
        }

        /// <summary>
        /// Walks every property key and every message recorded for it, keeping those of the
        /// requested severity. Each kept message becomes "Name - label: content", and the raw
        /// property key stands in when there is no label. For example, row "D1" with an unlabelled
        /// key "X" and content "too low" yields "D1 - X: too low".
        /// </summary>
        IEnumerable<string> getICpWarningsOrErrors(ErrorType errorType)
        {
            List<string> errors = new List<string>();
            foreach (var pair in _propertyErrors)
            {
                foreach (var pairData in pair.Value)
                {
                    if (errorType == ErrorType.Warning && Validator.IsWarningMessage(pairData) || errorType == ErrorType.Error && Validator.IsErrorMessage(pairData))
                    {
                        var content = Validator.GetErrorContent(pairData);
                        string label = GetLabel(pair.Key);
                        string properyName;
                        if (label != null)
                        {
                            properyName = string.Format("{0} - {1}: {2}", Name, label, content);
                        }
                        else
                        {
                            properyName = string.Format("{0} - {1}: {2}", Name, pair.Key, content);
                        }
                        errors.Add(properyName);
                    }
                }
            }
            return errors;
        }

        public override string GetAutomaticName()
        {
            return string.Empty;
        }

        protected override void SetLabels()
        {
            base.SetLabels();
        }
        /// <summary>
        /// Moves the row to another interval and notifies listeners; AbsoluteStartTime will then
        /// follow the new interval's StartTime.
        /// </summary>
        public void SetInterval(AmInterval interval)
        {
            _interval = interval;
            RaisePropertyChanged(() => Interval);
        }


        /// <summary>
        /// Writes the common entity attributes first, then ActivateRow as "True" or "False". The
        /// ConstructionProcess attribute is written only when a process is set. StartTime is
        /// converted to the interval's user time unit and written in invariant format, so the file
        /// does not depend on the current culture.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            AsIProjectEntity.Serialize(writer);
            writer.WriteAttributeString("ActivateRow", ActivateRow.ToString());
            if (BaseConstructionProcess != null)
            {
                writer.WriteAttributeString("ConstructionProcess", BaseConstructionProcess.Id.ToString());
            }
            writer.WriteAttributeString("StartTime", UnitsConverter.ConvertToUserUnits(Interval.TimeUnit, RelativeStartTime).ToInvariantString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when Id or ConstructionProcess is missing, in which case a message is
        /// reported, or when either cannot be parsed, which fails silently. On success the result
        /// still has no process until Link runs.
        /// </summary>
        public static AmIntervalConstructionDefinition DeserializeFromProject(XElement element, AmInterval parentInterval)
        {
            var idAttribute = element.Attribute("Id");
            if (idAttribute == null)
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("Id", element.Name.LocalName);
                return null;
            }
            int id;
            if (!ParserHelper.TryParse(idAttribute.Value, out id))
            {
                return null;
            }

            //Deserialize constructionProcess id
            var constructionProcessIdAttribute = element.Attribute("ConstructionProcess");
            if (constructionProcessIdAttribute == null)
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("ConstructionProcess", element.Name.LocalName);
                return null;
            }
            int constructionProcessId;
            if (!ParserHelper.TryParse(constructionProcessIdAttribute.Value, out constructionProcessId))
            {
                return null;
            }

            var deserializedConstructionDefinition = new AmIntervalConstructionDefinition(parentInterval, id, constructionProcessId);
            deserializedConstructionDefinition.DeserializeFrom(element);

            return deserializedConstructionDefinition;
        }

        /// <summary>
        /// The optional attributes keep the current value when they are missing or cannot be
        /// parsed. StartTime goes back from the interval's user unit to default units, so Interval
        /// must already be set, as it is by DeserializeFromProject.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element);

            var activateRowAttribute = element.Attribute("ActivateRow");
            bool activateRow;
            if (activateRowAttribute != null && ParserHelper.TryParse(activateRowAttribute.Value, out activateRow))
            {
                ActivateRow = activateRow;
            }

            var startTimeAttribute = element.Attribute("StartTime");
            double startTime;
            if (startTimeAttribute != null && ParserHelper.TryParse(startTimeAttribute.Value, out startTime))
            {
                RelativeStartTime = UnitsConverter.ConvertToDefaultUnits(Interval.TimeUnit, startTime);
            }
        }

        /// <summary>
        /// An id that isn't found, including 0, sets the process to null instead of keeping the old
        /// reference.
        /// </summary>
        public void Link()
        {
            AmConstructionProcess constructionProcess;
            if (FindHelper.TryFindEntity(_baseConstructionProcessLinkId, DataCenter.Instance.AmConstructionProcesses, out constructionProcess))
            {
                _baseConstructionProcess = constructionProcess;
            }
            else
            {
                _baseConstructionProcess = null;
            }
        }
        /// <summary>
        /// Call after BaseConstructionProcess changes so that the stored id matches it; 0 is stored
        /// when no process is set.
        /// </summary>
        public void UpdateLinkIds()
        {
            _baseConstructionProcessLinkId = BaseConstructionProcess != null ? BaseConstructionProcess.Id : 0;
        }

        public AmIntervalConstructionDefinition CreateClone(CloneTypes cloneType)
        {
            return new AmIntervalConstructionDefinition(this, cloneType);
        }
    }
}
