/*
 * Holds one load case's entry in an interval: whether it is active, its own multiplier, which
 * steps it applies to, and optionally a function. The entry keeps both object references and
 * numeric link ids. DeserializeFromProject and DeserializeFrom fill only the ids, Link turns the
 * ids into objects, and the Set methods and UpdateLinkIds keep the ids in step with the
 * references. Validation goes through static rules in AmIntervalLoadCaseConstants. Their callbacks
 * reach the entry through ActiveState.ValidatedObject, which ValidateAll sets for the duration of
 * the check. Warnings and Errors then format the messages collected per property.
 */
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
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [ClassDisplayString("Interval load case")]
    [SerializeName("IntervalLoadCase")]
    public sealed class AmIntervalLoadCase: AmObject, ISerializableObject, ILinked, ICreateClone<AmIntervalLoadCase>
    {
        /// <summary>
        /// The owning interval. Its NumberOfSteps bounds the step numbers, and its multiplier
        /// settings decide how FinalMultiplier is formed.
        /// </summary>
        private AmInterval _interval;
        private AmLoadCase _loadCase;
        private AmFunction _function;
        private bool _isActive;
        private double _multiplier;
        private string _stepNumbersText;
        /// <summary>
        /// Stored function id, 0 when there is none. Link resolves it against
        /// DataCenter.Instance.AmFunctions.
        /// </summary>
        private int _functionLinkId;
        /// <summary>
        /// Stored load case id, 0 when there is none. Link resolves it against
        /// DataCenter.Instance.AmLoadCases.
        /// </summary>
        private int _loadCaseLinkId;

        /// <summary>
        /// Used only by DeserializeFromProject. It records just the load case id and sets no Id, so
        /// LoadCase stays null until Link runs.
        /// </summary>
        private AmIntervalLoadCase(AmInterval parentInterval, int loadCaseId) : base(true)
        {
            _interval = parentInterval;
            _loadCaseLinkId = loadCaseId;
        }

        public AmIntervalLoadCase(AmInterval parentInterval, AmLoadCase parentLoadCase) : base(true)
        {
            _interval = parentInterval;
            _loadCase = parentLoadCase;

            // The id is set under EntityIdLock and the lock is then reset to None, so the entry
            // ends up with the same Id as its load case.
            IdLock = AccessLocks.EntityIdLock;
            SetId(parentLoadCase.Id);
            IdLock = AccessLocks.None;

            UpdateLinkIds();
        }

        /// <summary>
        /// Clones copy state, multiplier, step numbers text and interval.
        /// </summary>
        public AmIntervalLoadCase(AmIntervalLoadCase loadCase, CloneTypes cloneType):base(loadCase, cloneType)
        {
            _isActive = loadCase.IsActive;
            _multiplier = loadCase.Multiplier;
            _stepNumbersText = loadCase.StepNumbersText;
            _interval = loadCase.Interval;
            // WithLinks and WithoutLinks share the source's load case and function objects and
            // then refresh the ids. WithLinkIds copies only the ids, leaving both references null
            // until Link. Any other clone type sets neither, so both ids stay 0.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    _loadCase = loadCase.LoadCase;
                    _function = loadCase.Function;
                    UpdateLinkIds();
                    return;
                case CloneTypes.WithLinkIds:
                    _functionLinkId = loadCase.Function == null ? 0 : loadCase.Function.Id;
                    _loadCaseLinkId = loadCase.LoadCase == null ? 0 : loadCase.LoadCase.Id;
                    return;
            }
        }

        /// <summary>
        /// The name lives on the linked load case. It reads as null while unlinked, a set is
        /// dropped when there is no load case, and the load case is written only when the value
        /// differs.
        /// </summary>
        public override string Name
        {
            get
            {
                if (LoadCase == null)
                    return null;
                return LoadCase.Name;
            }
            set
            {
                if (LoadCase != null)
                {
                    if (LoadCase.Name != value)
                        LoadCase.Name = value;
                }
            }
        }

        /// <summary>
        /// Both flags rebuild the formatted message list on each read.
        /// </summary>
        public override bool HasWarnings => Warnings.Count() > 0;

        public override bool HasTrueErrors => Errors.Count() > 0;

        public override IEnumerable<string> Warnings
        {
            get
            {
                var warnings = new List<string>();
                warnings.AddRange(getIlcWarningsOrErrors(ErrorType.Warning));
                return warnings;
            }
        }

        public override IEnumerable<string> Errors
        {
            get
            {
                var warnings = new List<string>();
                warnings.AddRange(getIlcWarningsOrErrors(ErrorType.Error));
                return warnings;
            }
        }

        public AmInterval Interval => _interval;

        public AmLoadCase LoadCase => _loadCase;

        public AmFunction Function => _function;

        public bool IsActive 
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public double Multiplier
        {
            get => _multiplier;
            set
            {
                // FinalMultiplier depends on Multiplier, so it is announced only when Multiplier
                // actually changed.
                if (SetProperty(ref _multiplier, value))
                    RaisePropertyChanged(() => FinalMultiplier);
            }
        }

        public string StepNumbersText 
        {
            get => _stepNumbersText;
            set
            {
                // Whitespace is stripped before storing, so " 1 - 3, 5 " is kept as "1-3,5".
                // StepNumbers is announced even when the text did not change.
                SetProperty(ref _stepNumbersText, value.RemoveWhitespace());
                RaisePropertyChanged(() => StepNumbers);
            }
        }

        /// <summary>
        /// Parses the text on every read and sorts it ascending, for example "5,1-3" gives 1, 2, 3,
        /// 5. It is null only when the text is null. For invalid text it returns the steps gathered
        /// before the first bad part. Each read also clears and rebuilds the Validator messages.
        /// </summary>
        public IEnumerable<int> StepNumbers
        {
            get
            {
                AmIntervalLoadCaseConstants.ValidateStepNumbersText(ErrorType.Error, this, out var stepNumbersSet);
                if (stepNumbersSet == null)
                    return null;
                else
                    return stepNumbersSet.OrderBy(n => n);
            }
        }

        public double FinalMultiplier => FinalMultiplierResult();

        /// <summary>
        /// An entry without a linked load case, or whose load case is invalid, is never valid,
        /// whatever its own rules say.
        /// </summary>
        public override bool IsValid
        {
            get => ValidateAll() && LoadCase != null && LoadCase.IsValid;
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(IsActive)] = General.IsActive;
            _propertyLabels[nameof(Id)] = General.Id;
            _propertyLabels[nameof(Multiplier)] = Analysis.Multiplier;
            _propertyLabels[nameof(StepNumbersText)] = Analysis.StepNumbersText;
        }

        protected override void SetRules()
        {
            _rules = new RulesCollection();
            _rules.Append(AmIntervalLoadCaseConstants.Rules);
        }

        public override bool ValidateAll()
        {
            // The static rule callbacks find this instance through ValidatedObject. It is cleared
            // afterwards so later validations do not see a stale entry.
            ActiveState.ValidatedObject = this;
            var result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return result;
        }

        /// <summary>
        /// Walks _propertyErrors and keeps only messages of the requested kind. Each becomes
        /// "{Name} - {label}: {content}", using the label registered in SetLabels, or the raw
        /// property key when no label exists.
        /// </summary>
        private IEnumerable<string> getIlcWarningsOrErrors(ErrorType errorType)
        {
            var errors = new List<string>();

            foreach (var i in _propertyErrors)
            {
                foreach (var msg in i.Value)
                {
                    if (((errorType == ErrorType.Warning) && Validator.IsWarningMessage(msg)) || 
                        ((errorType == ErrorType.Error) && Validator.IsErrorMessage(msg)))
                    {
                        var error = Validator.GetErrorContent(msg);
                        var name = GetLabel(i.Key);
                        string line;
                        if (name != null)
                            line = string.Format("{0} - {1}: {2}", Name, name, error);
                        else
                            line = string.Format("{0} - {1}: {2}", Name, i.Key, error);
                        errors.Add(line);
                    }
                }
            }
            return errors;
        }

        public override string GetAutomaticName()
        {
            // No automatic name is produced, because Name comes from the load case.
            return string.Empty;
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AmIntervalLoadCaseConstants.DefaultValues);
        }

        public void SetLoadCase(AmLoadCase lc)
        {
            _loadCase = lc;
            RaisePropertyChanged(nameof(LoadCase), true);
            // Keeps _loadCaseLinkId matching the new object, so a later Link or WithLinkIds clone
            // refers to the same load case.
            UpdateLinkIds();
        }

        public void SetFunction(AmFunction function)
        {
            _function = function;
            RaisePropertyChanged(nameof(Function), true);
            UpdateLinkIds();
        }

        /// <summary>
        /// Returns 0 while loading, importing or running undo or redo, when the interval or load
        /// case may not be linked yet, and when no load case is linked. This 0 fails the
        /// FinalMultiplier rule, whose ranges exclude zero.
        /// </summary>
        private double FinalMultiplierResult()
        {
            // The interval and load case must both be linked here, since they are dereferenced
            // below.
            if (ActiveState.Deserializing || ActiveState.Importing || ActiveState.UndoRedoInProcess || LoadCase == null)
                return 0;

            // With a function-defined interval multiplier, the interval factor is left out. For
            // example, Multiplier 2, load case multiplier 1.5 and IntervalMultiplier 3 give 3.0 in
            // that case and 9.0 otherwise.
            if (Interval.MultiplierDefinitionByFunction)
                return Multiplier * LoadCase.Multiplier;
            else
                return Multiplier * LoadCase.Multiplier * Interval.IntervalMultiplier;
        }

        /// <summary>
        /// The interval is not a link, so no link ids change here.
        /// </summary>
        public void SetInterval(AmInterval interval)
        {
            _interval = interval;
            RaisePropertyChanged(() => Interval);
        }

        /// <summary>
        /// Entries of NATM and spring load cases are never written, nor an entry whose load case
        /// was not found. The spring load case is not written either; on loading,
        /// AddLoadCaseForSpring makes it again with its entry in every interval.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            if (LoadCase == null || LoadCase.LoadType == LoadType.NATMSupportForces || LoadCase.LoadType == LoadType.NATMSupport || LoadCase.LoadType == LoadType.Spring)
                return;

            // The element name comes from the SerializeName attribute on this class.
            var attrib = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);

            writer.WriteStartElement(attrib.Name);
            (AsIProjectEntity).Serialize(writer);

            writer.WriteAttributeString(nameof(IsActive), IsActive.ToString());
            writer.WriteAttributeString(nameof(LoadCase), LoadCase.Id.ToString());
            // Invariant formatting, so the value reads back the same under any culture.
            writer.WriteAttributeString(nameof(Multiplier), Multiplier.ToInvariantString());
            // A blank step text is omitted. On loading, the field then stays at its default.
            if (!string.IsNullOrWhiteSpace(StepNumbersText))
                writer.WriteAttributeString(nameof(StepNumbersText), StepNumbersText);

            // Without a Function attribute, _functionLinkId stays 0 when the file is read back.
            if (Function != null)
                writer.WriteAttributeString(nameof(Function), Function.Id.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The LoadCase attribute is not read here; DeserializeFromProject handles it. A missing or
        /// unparsable attribute leaves the current value. IsActive and Multiplier go through their
        /// setters and raise change notifications. The step text is stored raw, skipping whitespace
        /// removal, and the function id waits for Link.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            (AsIProjectEntity).DeserializeFrom(element);

            XAttribute xAttribute = element.Attribute(nameof(IsActive));
            if ((xAttribute != null) && ParserHelper.TryParse(xAttribute.Value, out bool value, MessageDisplayType.MLCenter, showErrorMessage: true))
            {
                IsActive = value;
            }
            xAttribute = element.Attribute(nameof(Multiplier));
            if ((xAttribute != null) && ParserHelper.TryParse(xAttribute.Value, out double result, MessageDisplayType.MLCenter, showErrorMessage: true))
            {
                Multiplier = result;
            }
            xAttribute = element.Attribute(nameof(Function));
            if ((xAttribute != null) && ParserHelper.TryParse(xAttribute.Value, out int functionId, MessageDisplayType.MLCenter, showErrorMessage: true))
            {
                _functionLinkId = functionId;
            }
            xAttribute = element.Attribute(nameof(StepNumbersText));
            if (xAttribute != null)
            {
                _stepNumbersText = xAttribute.Value;
            }
        }

        /// <summary>
        /// Returns null when the LoadCase attribute is missing or not an integer, after reporting
        /// the problem.
        /// </summary>
        public static AmIntervalLoadCase DeserializeFromProject(XElement element, AmInterval parentInterval)
        {
            XAttribute xAttribute = element.Attribute(nameof(LoadCase));
            if (xAttribute == null)
            {
                RegularMessages.ErrorNotFoundSerializeAttribName(nameof(LoadCase), element.Name.LocalName, MessageDisplayType.MLCenter);
                return null;
            }
            if (!ParserHelper.TryParse(xAttribute.Value, out int value, MessageDisplayType.MLCenter, showErrorMessage: true))
            {
                return null;
            }
            var ilc = new AmIntervalLoadCase(parentInterval, value);
            ilc.DeserializeFrom(element);
            return ilc;
        }

        /// <summary>
        /// Resolves each id independently. A load case or function that is not found clears that
        /// reference to null instead of keeping the old one.
        /// </summary>
        public void Link()
        {
            if (FindHelper.TryFindEntity(_loadCaseLinkId, DataCenter.Instance.AmLoadCases, out AmLoadCase lc, MessageDisplayType.MLCenter, checkZeroId: false))
            {
                _loadCase = lc;
            }
            else
            {
                _loadCase = null;
            }
            if (FindHelper.TryFindEntity(_functionLinkId, DataCenter.Instance.AmFunctions, out AmFunction function, MessageDisplayType.MLCenter, checkZeroId: false))
            {
                _function = function;
            }
            else
            {
                _function = null;
            }
        }

        public void UpdateLinkIds()
        {
            // 0 stands for "no link" in both ids.
            _loadCaseLinkId = LoadCase == null ? 0 : LoadCase.Id;
            _functionLinkId = Function == null ? 0 : Function.Id;
        }

        public AmIntervalLoadCase CreateClone(CloneTypes cloneType)
        {
            return new AmIntervalLoadCase(this, cloneType);
        }
    }

    /// <summary>
    /// Defaults, validation rules and the step-list parser for interval load case entries. The
    /// private callbacks read ActiveState.ValidatedObject as an AmIntervalLoadCase, so they rely on
    /// ValidateAll having set it.
    /// </summary>
    public static class AmIntervalLoadCaseConstants
    {
        /// <summary>
        /// Applied by SetDefault: a new entry is active with multiplier 1.0.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>()
        {
            { nameof(AmIntervalLoadCase.IsActive), true },
            { nameof(AmIntervalLoadCase.Multiplier), 1.0 }
        };

        /// <summary>
        /// Multiplier is an error outside [-1e12, 1e12]. It is a warning when not inside ±[1e-6,
        /// 1e6], for example 1e7 or 0; that rule is given isActive, which reports the entry's
        /// IsActive flag. FinalMultiplier must lie in ±[1e-5, 1e8], so 0 and 2e8 both fail.
        /// StepNumbersText is checked by the parser below.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection
        {
            {nameof(AmIntervalLoadCase.Multiplier), new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-1e12, 1e12)),
                Rule.Record(ErrorType.Warning, Rule<double>.DistinctIntervals(Interval<double>.Closed(-1e6, -1e-6), Interval<double>.Closed(1e-6, 1e6), isActive))
            }},
            {nameof(AmIntervalLoadCase.FinalMultiplier), new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<double>.DistinctIntervals(Interval<double>.Closed(-1e8, -1e-5), Interval<double>.Closed(1e-5, 1e8), isActive))
            }},
            { nameof(AmIntervalLoadCase.StepNumbersText), new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule.MethodCall(validateStepNumbersText))
            }}
        };

        /// <summary>
        /// Parses comma-separated step numbers and "a-b" ranges, all 1-based and at most
        /// Interval.NumberOfSteps. It stops with one message and false at the first bad part. With
        /// 10 steps, "8-6,2,7" gives {2,6,7,8}; the duplicate 7 merges, and 11 fails. A null text
        /// passes with a null set, and an empty text passes with an empty set.
        /// </summary>
        public static bool ValidateStepNumbersText(ErrorType errorType, AmIntervalLoadCase ilc, out HashSet<int> stepNumbers)
        {
            // Clears earlier messages so only this check's message, if any, remains.
            Validator.ClearMessages();
            stepNumbers = null;
            if (ilc.StepNumbersText == null)
            {
                return true;
            }

            stepNumbers = new HashSet<int>();
            var parts = ilc.StepNumbersText.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                if (part.Contains("-"))
                {
                    // Empty pieces are dropped, so "-3" yields one subpart and fails the two-part
                    // check, and "1-2-3" yields three. Negative numbers can therefore never be
                    // written.
                    var subparts = part.Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (subparts.Length != 2)
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeEqualFmt, "Number of interval parts", 2));
                        return false;
                    }

                    int nLower;
                    if (!int.TryParse(subparts[0], out nLower))
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeIntegerFmt, subparts[0]));
                        return false;
                    }

                    int nUpper;
                    if (!int.TryParse(subparts[1], out nUpper))
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeIntegerFmt, subparts[1]));
                        return false;
                    }

                    if (nLower < 1 || nLower > ilc.Interval.NumberOfSteps)
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeInIntervalFmt, nLower, 1, ilc.Interval.NumberOfSteps));
                        return false;
                    }
                    if (nUpper < 1 || nUpper > ilc.Interval.NumberOfSteps)
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeInIntervalFmt, nUpper, 1, ilc.Interval.NumberOfSteps));
                        return false;
                    }

                    // Reversed ranges are accepted: "6-4" becomes 4 to 6.
                    if (nLower > nUpper)
                    {
                        int help = nLower;
                        nLower = nUpper;
                        nUpper = help;
                    }
                    for (int n = nLower; n <= nUpper; n++)
                    {
                        stepNumbers.Add(n);
                    }
                }
                else
                {
                    if (!int.TryParse(part, out int n))
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeIntegerFmt, part));
                        return false;
                    }
                    if (n < 1 || n > ilc.Interval.NumberOfSteps)
                    {
                        Validator.BuildMessages(errorType, string.Format(Validation.MustBeInIntervalFmt, n, 1, ilc.Interval.NumberOfSteps));
                        return false;
                    }
                    stepNumbers.Add(n);
                }
            }
            return true;
        }

        /// <summary>
        /// Adapts the parser to the rule callback signature and discards the parsed set.
        /// </summary>
        private static bool validateStepNumbersText(ErrorType errorType, object param)
        {
            return ValidateStepNumbersText(errorType, ActiveState.ValidatedObject as AmIntervalLoadCase, out var _);
        }

        private static bool isActive(ErrorType errorType, object param)
        {
            // Clears messages so this condition check leaves none behind.
            Validator.ClearMessages();
            return (ActiveState.ValidatedObject as AmIntervalLoadCase).IsActive;
        }
    }
}
