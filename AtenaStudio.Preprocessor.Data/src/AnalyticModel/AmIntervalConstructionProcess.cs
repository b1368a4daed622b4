/*
 * Represents one construction-process row of an analytic-model interval: an action with a base
 * ElementType, a second ElementType, a DoBeforeStep value and an ActivateRow flag. Setting the
 * base type picks a matching second type automatically from DataCenter.Instance.ElementTypes. Both
 * types are written to XML by Id; DeserializeFromProject and DeserializeFrom fill in the ids, and
 * Link later resolves them against DataCenter.Instance.ElementTypes, so element types must be
 * loaded first. Warnings and Errors are formatted from the messages that base validation leaves in
 * _propertyErrors, with DoBeforeStep given its own label.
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
    [SerializeName("IntervalConstructionProcess")]
    [ClassDisplayString("IntervalConstructionProcess")]
    public sealed class AmIntervalConstructionProcess : AmObject, ISerializableObject, ILinked, ICreateClone<AmIntervalConstructionProcess>
    {
        #region Internal serialization linking ids

        /// <summary>
        /// Ids of the two element types from XML, from a WithLinkIds clone or from UpdateLinkIds,
        /// with 0 meaning none. Link resolves them into _baseElementType and _anotherElementType.
        /// </summary>
        private int _baseElementTypeLinkId;
        private int _anotherElementTypeLinkId;

        #endregion

        private AmInterval _interval;
        private bool _activateRow;
        private ElementType _baseElementType;
        private ConstructionProcessType _action;
        private ElementType _anotherElementType;
        private int _doBeforeStep;

        /// <summary>
        /// Used only by DeserializeFromProject. It assigns the stored id without SetId and keeps
        /// the base element-type id for Link; the second type's id comes later from
        /// DeserializeFrom.
        /// </summary>
        private AmIntervalConstructionProcess(AmInterval parentInterval, int constructionProcessId, int elementTypeId)
            : base(true)
        {
            _id = constructionProcessId;

            _baseElementTypeLinkId = elementTypeId;

            _interval = parentInterval;
        }

        /// <summary>
        /// Sets BaseElementType through its property, which also chooses AnotherElementType. Only
        /// after that does UpdateLinkIds record both ids.
        /// </summary>
        public AmIntervalConstructionProcess(AmInterval parentInterval, ElementType baseElementType)
            : base(true)
        {
            _interval = parentInterval;
            BaseElementType = baseElementType;
            // SetId runs while IdLock holds AccessLocks.EntityIdLock, and the lock value is reset
            // to 0 right after.
            IdLock = AccessLocks.EntityIdLock;
            // One past the highest existing id: ids 2 and 7 give 8, and an empty list gives 1.
            int newId = parentInterval.ConstructionProcesses.Count() == 0 ? 0 : parentInterval.ConstructionProcesses.Max(i => i.Id);
            SetId(newId + 1);
            IdLock = 0;
            UpdateLinkIds();
        }

        /// <summary>
        /// Action and DoBeforeStep are copied as plain values. WithLinks and WithoutLinks share the
        /// two ElementType objects, while WithLinkIds keeps only their ids (0 for null), so the
        /// clone needs Link. Any other clone type copies neither.
        /// </summary>
        public AmIntervalConstructionProcess(AmIntervalConstructionProcess constructionProcess, CloneTypes cloneType)
            : base(constructionProcess, cloneType)
        {
            _interval = constructionProcess.Interval;
            _activateRow = constructionProcess.ActivateRow;
            _action = constructionProcess.Action;
            _doBeforeStep = constructionProcess.DoBeforeStep;
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    _baseElementType = constructionProcess.BaseElementType;
                    _anotherElementType = constructionProcess.AnotherElementType;
                    break;

                case CloneTypes.WithLinkIds:
                    _baseElementTypeLinkId = constructionProcess.BaseElementType != null ? constructionProcess.BaseElementType.Id : 0;
                    _anotherElementTypeLinkId = constructionProcess.AnotherElementType != null ? constructionProcess.AnotherElementType.Id : 0;
                    break;
            }
        }

        /// <summary>
        /// Each read runs a full validation.
        /// </summary>
        public override bool IsValid => ValidateAll();

        /// <summary>
        /// Builds the full warning list on every read just to count it.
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

        /// <summary>
        /// Changing the base type also replaces AnotherElementType, and any earlier choice is lost.
        /// Assigning the same object does nothing.
        /// </summary>
        public ElementType BaseElementType
        {
            get { return _baseElementType; }
            set
            {
                if (_baseElementType != value)
                {
                    _baseElementType = value;
                    if (_baseElementType != null)
                    {
                        // Picks the first type that has a different Name but the same
                        // ElementMainType and Geometry.GeometryType. For example, a base "Beam1"
                        // finds "Beam2" when both share main and geometry types, or null when no
                        // such type exists. Because AnotherElementType is set before the change
                        // for BaseElementType is raised, listeners already see the new pair.
                        AnotherElementType = DataCenter.Instance.ElementTypes.FirstOrDefault(
                            e => e.Name != _baseElementType.Name &&
                                e.ElementMainType == _baseElementType.ElementMainType &&
                                e.Geometry.GeometryType == _baseElementType.Geometry.GeometryType);
                    }
                    else
                    {
                        AnotherElementType = null;
                    }
                    RaisePropertyChanged();
                }
            }
        }

        public ConstructionProcessType Action
        {
            get { return _action; }
            set
            {
                if (_action != value)
                {
                    _action = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ElementType AnotherElementType
        {
            get { return _anotherElementType; }
            set
            {
                if (_anotherElementType != value)
                {
                    _anotherElementType = value;
                    RaisePropertyChanged();
                }
            }
        }

        public int DoBeforeStep
        {
            get { return _doBeforeStep; }
            set
            {
                if (_doBeforeStep != value)
                {
                    _doBeforeStep = value;
                    RaisePropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Defaults are shared with the interval through AmIntervalConstants.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmIntervalConstants.DefaultValues);
        }

        /// <summary>
        /// A new collection each call, filled only with the construction-process rules.
        /// </summary>
        protected override void SetRules()
        {
            _rules = new RulesCollection();
            _rules.Append(AmIntervalConstants.RulesConstructionProcess);
        }

        /// <summary>
        /// Exposes this object as ActiveState.ValidatedObject while the base validation runs, then
        /// resets it to null.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this;
            var result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return result;
        }

        /// <summary>
        /// For each property key and each stored message of the requested severity, produces "Name
        /// - label: content". The raw key is used when there is no label, so a DoBeforeStep message
        /// shows the Analysis.DoBeforeStep label set in SetLabels.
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

        /// <summary>
        /// The label entered here replaces the raw key "DoBeforeStep" in the warning and error
        /// text.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["DoBeforeStep"] = Analysis.DoBeforeStep;
        }
        /// <summary>
        /// Moves the row to another interval and raises a change for Interval.
        /// </summary>
        public void SetInterval(AmInterval interval)
        {
            _interval = interval;
            RaisePropertyChanged(() => Interval);
        }


        /// <summary>
        /// Writes the entity attributes, ActivateRow as "True" or "False", Action as its enum name
        /// and DoBeforeStep as an integer. The two element-type ids are written only when the types
        /// are set, and Link turns them back into objects after loading.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            AsIProjectEntity.Serialize(writer);
            writer.WriteAttributeString("ActivateRow", ActivateRow.ToString());
            if (BaseElementType != null)
            {
                writer.WriteAttributeString("ElementType", BaseElementType.Id.ToString());
            }
            writer.WriteAttributeString("Action", Action.ToString());
            if (AnotherElementType != null)
            {
                writer.WriteAttributeString("AnotherElementType", AnotherElementType.Id.ToString());
            }
            writer.WriteAttributeString("DoBeforeStep", DoBeforeStep.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Id and ElementType are required: a missing one is reported and gives null, and one that
        /// cannot be parsed gives null without a message. The element-type id goes into the private
        /// constructor, so no ElementType object exists until Link.
        /// </summary>
        public static AmIntervalConstructionProcess DeserializeFromProject(XElement element, AmInterval parentInterval)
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

            //Deserialize elementType id
            var elementTypeIdAttribute = element.Attribute("ElementType");
            if (elementTypeIdAttribute == null)
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("ElementType", element.Name.LocalName);
                return null;
            }
            int elementTypeId;
            if (!ParserHelper.TryParse(elementTypeIdAttribute.Value, out elementTypeId))
            {
                return null;
            }

            var deserializedElementGroup = new AmIntervalConstructionProcess(parentInterval, id, elementTypeId);
            deserializedElementGroup.DeserializeFrom(element);

            return deserializedElementGroup;
        }

        /// <summary>
        /// Each optional attribute changes state only when present and parseable. Action,
        /// DoBeforeStep and the second type's id are written to fields directly, without change
        /// notifications; ActivateRow goes through its property and does raise one.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element);

            //Deserialize attributes
            var activateRowAttribute = element.Attribute("ActivateRow");
            bool activateRow;
            if (activateRowAttribute != null && ParserHelper.TryParse(activateRowAttribute.Value, out activateRow))
            {
                ActivateRow = activateRow;
            }

            var actionAttribute = element.Attribute("Action");
            ConstructionProcessType constructionProcessType;
            // Action is parsed from the enum name that Serialize writes.
            if (actionAttribute != null && ParserHelper.TryParse(actionAttribute.Value, out constructionProcessType))
            {
                _action = constructionProcessType;
            }

            var anotherElementTypeAttribute = element.Attribute("AnotherElementType");
            int anotherElementTypeLink;
            if (anotherElementTypeAttribute != null && ParserHelper.TryParse(anotherElementTypeAttribute.Value, out anotherElementTypeLink))
            {
                _anotherElementTypeLinkId = anotherElementTypeLink;
            }
            var doBeforeStepAttribute = element.Attribute("DoBeforeStep");
            int doBeforeStep;
            if (doBeforeStepAttribute != null && ParserHelper.TryParse(doBeforeStepAttribute.Value, out doBeforeStep))
            {
                _doBeforeStep = doBeforeStep;
            }
        }

        /// <summary>
        /// Resolves both ids separately, and an id that isn't found, including 0, gives null.
        /// Fields are assigned directly rather than through the BaseElementType setter, so the
        /// loaded AnotherElementType is kept instead of being replaced by the automatic pick.
        /// </summary>
        public void Link()
        {
            ElementType baseElementType;
            if (FindHelper.TryFindEntity(_baseElementTypeLinkId, DataCenter.Instance.ElementTypes, out baseElementType))
            {
                _baseElementType = baseElementType;
            }
            else
            {
                _baseElementType = null;
            }
            ElementType anotherElementType;

            if (FindHelper.TryFindEntity(_anotherElementTypeLinkId, DataCenter.Instance.ElementTypes, out anotherElementType))
            {
                _anotherElementType = anotherElementType;
            }
            else
            {
                _anotherElementType = null;
            }

        }
        /// <summary>
        /// Brings both stored ids in line with the current types, with 0 for a missing type.
        /// </summary>
        public void UpdateLinkIds()
        {

            _baseElementTypeLinkId = BaseElementType != null ? BaseElementType.Id : 0;
            _anotherElementTypeLinkId = AnotherElementType != null ? AnotherElementType.Id : 0;
        }
        /// <summary>
        /// Delegates to the copy constructor, so cloneType decides whether the clone shares the
        /// element types or only keeps their ids.
        /// </summary>
        public AmIntervalConstructionProcess CreateClone(CloneTypes cloneType)
        {
            return new AmIntervalConstructionProcess(this, cloneType);
        }
    }
}
