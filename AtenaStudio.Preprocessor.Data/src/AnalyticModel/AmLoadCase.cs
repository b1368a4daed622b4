/*
 * Models one load case of the analytic model: its multiplier, load type, category, application
 * method, color and display flags, plus the conditions it groups and an optional connected load
 * case. Setting LoadType resets the substep flag, color and application method, and display
 * changes fan out to member conditions and to static events shared by all load cases. Links are
 * kept both as references and as id arrays. DeserializeFromProject and WithLinkIds clones fill
 * only the ids, and Link must run later, once DataCenter holds the targets. InpString,
 * InpForSpring and InpForTransport build the solver input text.
 */
#region usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio;
using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

#endregion

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    [SerializeName("AmLoadCase")]
    [ClassDisplayString("Load case")]
    public sealed class AmLoadCase : AmObject, ISerializableObject, IDrawable, ILinked, ICreateClone<AmLoadCase>, ITemplated<AmLoadCase>
    {
        #region Fields

        /// <summary>
        /// Maps each load type to the prototype key that Prototype returns. Prototype uses First,
        /// so a load type with no row here makes it throw. NATMSupport and NATMSupportForces share
        /// one key.
        /// </summary>
        public static Tuple<LoadType, string>[] PrototypesConst =
        {
            new Tuple<LoadType, string>(LoadType.BodyForce, "CcBodyForce"),
            new Tuple<LoadType, string>(LoadType.LumpedMass, "CcLumpedMass"),
            new Tuple<LoadType, string>(LoadType.Supports, "CcSupports"),
            new Tuple<LoadType, string>(LoadType.Forces, "CcForces"),
            new Tuple<LoadType, string>(LoadType.PrescribedDeformation, "CcPrescribedDeformation"),
            new Tuple<LoadType, string>(LoadType.Temperature, "CcTemperature"),
            new Tuple<LoadType, string>(LoadType.Shrinkage, "CcShrinkage"),
            new Tuple<LoadType, string>(LoadType.Prestressing, "CcPrestressing"),
            new Tuple<LoadType, string>(LoadType.Humidity, "CcHumidity"),
            new Tuple<LoadType, string>(LoadType.ASR, "CcASR"),
            new Tuple<LoadType, string>(LoadType.Corrosion, "CcCorrosion"),
            new Tuple<LoadType, string>(LoadType.Fire, "CcFire"),
            new Tuple<LoadType, string>(LoadType.TemperatureBoundary, "CcTemperatureBoundary"),
            new Tuple<LoadType, string>(LoadType.Snow, "CcSnow"),
            new Tuple<LoadType, string>(LoadType.Wind, "CcWind"),
            new Tuple<LoadType, string>(LoadType.InitialCondition, "CcInitialCondition"),
            new Tuple<LoadType, string>(LoadType.NATMSupport, "CcNATM"),
            new Tuple<LoadType, string>(LoadType.NATMSupportForces, "CcNATM"),
            new Tuple<LoadType, string>(LoadType.Spring, "CcSpring"),
            new Tuple<LoadType, string>(LoadType.Transport, "CcTransport"),
            new Tuple<LoadType, string>(LoadType.General, "CcGeneral")
        };

        /// <summary>
        /// The three static events are shared by every load case. The sender is the load case that
        /// changed and the event args are null, so a handler has to look at the sender to learn
        /// which case changed.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        public static event EventHandler IsVisibleChanged;

        public static event EventHandler ColorChanged;

        private double _multiplier;
        private LoadType _loadType;
        /// <summary>
        /// Read only by GetAutomaticName, which names a case that has a parent after
        /// NATMSupportForces.
        /// </summary>
        private AmLoadCase _parentNATMLoadCase;
        private LoadCategory _loadCategory;
        private ApplicationMethod _applicationMethod;
        private bool _applyInAllSubsteps;
        private Color _color;
        /// <summary>
        /// Starts as an empty list, never null from this class. It may hold the same condition
        /// twice, because AddCondition does not check for duplicates.
        /// </summary>
        private List<AmCondition> _allConditions = new List<AmCondition>();
        /// <summary>
        /// Set by SetConnectedLoadCase, by Link and by a WithLinks clone. UpdateLinkIds copies its
        /// Id into _connectedLoadCaseId.
        /// </summary>
        private AmLoadCase _connectedLoadCase;
        private bool _isVisible = true;
        private bool _isFocused;
        private bool _isHiglighted;
        private bool _isShownLabel;

        // For template purposes (condition ids are serialized).
        private int[] _conditionLinkIds;

        // For template purposes (connected load case id is serialized).
        private int _connectedLoadCaseId;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new case whose type depends on which load cases already exist in DataCenter,
        /// chosen by setupLoadTypeAndCategory. With autoName false no name is given here.
        /// DeserializeFromProject uses the default true and then overwrites what the XML holds.
        /// </summary>
        public AmLoadCase(bool autoName = true) : base(true)
        {
            _automaticName = autoName;
            // setupLoadTypeAndCategory assigns LoadType through its setter. SetDefaultColor and
            // SetApplicationMethod are still called afterwards, because the setter runs them only
            // when the new type differs from the field's current value.
            setupLoadTypeAndCategory();
            SetDefaultColor();
            SetApplicationMethod();

            if (autoName)
            {
                // The load type's display name, made unique against every name already present in
                // DataCenter.Instance.AmLoadCases.
                Name = NamesHelper.GetSuitableName(
                    LoadType.GetName(),
                    DataCenter.Instance.AmLoadCases.Select(lc => lc.Name)
                );
            }
        }

        /// <summary>
        /// Creates a case of a given type. The type is written straight to _loadType, so the
        /// setter's cascade does not run: color and method are set explicitly below, and
        /// ApplyInAllSubsteps keeps its default of false instead of the per-type default.
        /// </summary>
        public AmLoadCase(LoadType loadType, AmLoadCase parentNATMLoadCase = null) : base(true)
        {
            _loadType = loadType;
            _parentNATMLoadCase = parentNATMLoadCase;
            // Written to the field, not to Name. With a parent, GetAutomaticName uses the
            // NATMSupportForces name, whatever loadType was passed.
            _name = GetAutomaticName();

            if (parentNATMLoadCase != null)
            {
                // Only the parent records the link: its _connectedLoadCase becomes this new
                // instance. A null stamp means nothing is saved for undo. The child is locked.
                parentNATMLoadCase.SetConnectedLoadCase(this, null);
                IsLocked = true;
            }

            SetDefaultColor();
            SetApplicationMethod();
            // The category is derived from the type given to this constructor.
            LoadCategory = AmLoadCaseConstants.SuggestedCategory(LoadType);
        }

        /// <summary>
        /// Copy constructor behind CreateClone. Plain state is copied field by field; cloneType
        /// decides how the links come across.
        /// </summary>
        public AmLoadCase(AmLoadCase loadCase, CloneTypes cloneType) : base(loadCase, cloneType)
        {
            _isVisible = loadCase.IsVisible;
            _isFrozen = loadCase.IsFrozen;
            _isShownLabel = loadCase.IsShownLabel;
            _isHiglighted = loadCase.IsHighlighted;
            _multiplier = loadCase.Multiplier;
            _loadType = loadCase.LoadType;
            _loadCategory = loadCase.LoadCategory;
            _applicationMethod = loadCase.ApplicationMethod;
            _applyInAllSubsteps = loadCase.ApplyInAllSubsteps;
            _color = loadCase.Color;
            IsModified = loadCase.IsModified;
            IsMine = loadCase.IsMine;

            // Although default is listed first, it only runs for values not named by another case.
            // Such a clone keeps an empty condition list, no connected case and no link ids.
            switch (cloneType)
            {
                default:
                    break;
                case CloneTypes.WithLinks:
                    // ToList creates a new list, so later adds and removes on the clone do not
                    // touch the source's list. Both still hold the same condition objects and the
                    // same connected load case.
                    _allConditions = loadCase.AllConditions.ToList();
                    _connectedLoadCase = loadCase.ConnectedLoadCase;
                    UpdateLinkIds();
                    break;
                case CloneTypes.WithLinkIds:
                    // Only ids are kept and the reference fields stay empty until Link resolves
                    // them. A missing connected case is stored as 0.
                    _conditionLinkIds = loadCase.AllConditions.Select(c => c.Id).ToArray();
                    _connectedLoadCaseId = loadCase.ConnectedLoadCase != null ? loadCase.ConnectedLoadCase.Id : 0;
                    break;
                case CloneTypes.WithoutLinks:
                    // Runs on the still-empty list and null reference, so the clone ends up with
                    // an empty id array and a connected id of 0.
                    UpdateLinkIds();
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Looks up the current LoadType in PrototypesConst. For example, Supports gives
        /// "CcSupports".
        /// </summary>
        public string Prototype => PrototypesConst.First(p => p.Item1 == LoadType).Item2;

        public bool IsModified { get; set; }
        public bool IsMine { get; set; }

        /// <summary>
        ///     Returns true if load case is complete (contains resultant forces).
        /// </summary>
        public bool IsTotal
        {
            get
            {
                // && binds tighter than ||, so the Resultant check applies only to Forces,
                // Prestressing, Temperature and General. The other listed types are always total.
                if (LoadType == LoadType.Supports
                    || LoadType == LoadType.LumpedMass
                    || LoadType == LoadType.ASR
                    || LoadType == LoadType.Corrosion
                    || LoadType == LoadType.Fire
                    || LoadType == LoadType.TemperatureBoundary
                    || LoadType == LoadType.Forces && ApplicationMethod == ApplicationMethod.Total
                    || LoadType == LoadType.Prestressing && ApplicationMethod == ApplicationMethod.Total
                    || LoadType == LoadType.Temperature && ApplicationMethod == ApplicationMethod.Total
                    || LoadType == LoadType.General && ApplicationMethod == ApplicationMethod.Total
                )
                    return true;

                return false;
            }
        }

        public double Multiplier
        {
            get => _multiplier;
            set => SetProperty(ref _multiplier, value);
        }

        /// <summary>
        /// MultiplierText and ApplicationMethodText are computed, not stored. The LoadType and
        /// ApplicationMethod setters therefore raise their change notifications by hand. Both texts
        /// are empty for InitialCondition.
        /// </summary>
        public string MultiplierText
        {
            get
            {
                if (LoadType == LoadType.InitialCondition)
                {
                    return string.Empty;
                }
                return Multiplier.ToString();
            }
        }

        public LoadType LoadType
        {
            get => _loadType;
            set
            {
                // SetProperty returns true only on a real change, so assigning the same type again
                // leaves the color, method and substep flag untouched.
                if (SetProperty(ref _loadType, value))
                {
                    // A type change overwrites the substep flag, color and application method with
                    // the new type's defaults, discarding earlier user choices. SetDefaultColor
                    // writes _color directly, so ColorChanged is not raised by this path.
                    ApplyInAllSubsteps = AmLoadCaseConstants.DefaultValuesSubsteps[LoadType];
                    SetDefaultColor();
                    SetApplicationMethod();
                    RaisePropertyChanged(() => ApplicationMethodText);
                    RaisePropertyChanged(() => MultiplierText);
                }
            }
        }

        public LoadCategory LoadCategory
        {
            get => _loadCategory;
            set => SetProperty(ref _loadCategory, value);
        }

        public ApplicationMethod ApplicationMethod
        {
            get => _applicationMethod;
            set
            {
                if (SetProperty(ref _applicationMethod, value))
                {
                    // For General, switching to Total forces Multiplier to 1. Switching back to
                    // Incremental leaves the multiplier as it is, and other types never touch it
                    // here.
                    if (LoadType == LoadType.General)
                    {
                        if (value == ApplicationMethod.Total)
                        {
                            Multiplier = 1d;
                        }
                    }
                    RaisePropertyChanged(() => ApplicationMethodText);
                    RaisePropertyChanged(() => MultiplierText);
                }
            }
        }

        public string ApplicationMethodText
        {
            get
            {
                if (LoadType == LoadType.InitialCondition)
                {
                    return string.Empty;
                }
                return ApplicationMethod.ToString();
            }
        }

        public bool ApplyInAllSubsteps
        {
            get => _applyInAllSubsteps;
            set => SetProperty(ref _applyInAllSubsteps, value);
        }

        public Color Color
        {
            get => _color;
            set
            {
                if (SetProperty(ref _color, value))
                {
                    // Raised only when the value differs. SetDefaultColor writes _color directly
                    // and bypasses both this event and the property notification.
                    ColorChanged?.Invoke(this, null);
                }
            }
        }

        public ObservableCollection<Xceed.Wpf.Toolkit.ColorItem> StandardColors => ColorScale.StandardColors;

        public AmLoadCase ConnectedLoadCase => _connectedLoadCase;

        public IEnumerable<AmCondition> AllConditions => _allConditions;

        /// <summary>
        /// Every read scans each interval of each task in DataCenter and returns a new list.
        /// Matching is by Name, not by reference, so interval load cases that point at another case
        /// with the same name are included too.
        /// </summary>
        public List<AmIntervalLoadCase> IntervalLoadCases
        {
            get
            {
                var loadCases = new List<AmIntervalLoadCase>();
                foreach (var task in DataCenter.Instance.AmTasks)
                {
                    foreach (var interval in task.Intervals)
                    {
                        loadCases.AddRange(interval.IntervalLoadCases.Where(ilc => ilc.LoadCase.Name == Name));
                    }
                }
                return loadCases;
            }
        }

        /// <summary>
        /// A change selects or deselects each member condition through SetSelected, and only then
        /// raises the static IsSelectedChanged. Nothing happens when the value is unchanged.
        /// </summary>
        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                if (value != _isSelected)
                {
                    base.IsSelected = value;
                    if (AllConditions != null)
                    {
                        foreach (var condition in AllConditions)
                        {
                            condition.SetSelected(value);
                        }
                    }
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// IsVisibleChanged fires only on a real change. SetVisible, Show and Hide all go through
        /// this setter.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// The setter is private and is reached only through SetFocused, Focus and Unfocus. A
        /// change is pushed to each member condition through its SetFocused.
        /// </summary>
        public bool IsFocused
        {
            get => _isFocused;
            private set
            {
                if (SetProperty(ref _isFocused, value))
                {
                    if (AllConditions != null)
                    {
                        foreach (var condition in AllConditions)
                        {
                            condition.SetFocused(value);
                        }
                    }
                }
            }
        }

        public bool IsHighlighted
        {
            get => _isHiglighted;
            set => SetProperty(ref _isHiglighted, value);
        }

        public bool IsShownLabel
        {
            get => _isShownLabel;
            set => SetProperty(ref _isShownLabel, value);
        }

        public IDrawable AsIDrawable => this;

        #endregion

        #region Methods

        /// <summary>
        /// Adds labels for Multiplier and ApplyInAllSubsteps on top of the labels set by the base
        /// class; base entries with the same key are replaced.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels["Multiplier"] = Analysis.LoadCaseMultiplier;
            _propertyLabels["ApplyInAllSubsteps"] = Analysis.ApplyInAllSubsteps;
        }

        /// <summary>
        /// The load case rules are appended after the base rules, so the base rules stay in place.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AmLoadCaseConstants.Rules);
        }

        /// <summary>
        /// Builds a unique name from the type's display name. The list of taken names leaves out
        /// this instance, so the case's current name does not count as a clash with itself when it
        /// is renamed automatically.
        /// </summary>
        public override string GetAutomaticName()
        {
            if (_parentNATMLoadCase != null)
            {
                return NamesHelper.GetSuitableName(LoadType.NATMSupportForces.GetName(),
                    DataCenter.Instance.AmLoadCases.Where(c => c != this).Select(lc => lc.Name));
            }
            return NamesHelper.GetSuitableName(_loadType.GetName(),
                DataCenter.Instance.AmLoadCases.Where(c => c != this).Select(lc => lc.Name));
        }

        /// <summary>
        /// Static, Dynamic and Creep analyses share one set of defaults and Transport uses another.
        /// Any other analysis type leaves the values as they are.
        /// </summary>
        protected override void SetDefault()
        {
            switch (PreProject.Instance.AnalysisType)
            {
                case AnalysisType.Static:
                case AnalysisType.Dynamic:
                case AnalysisType.Creep:
                    this.SetDefaultValues(AmLoadCaseConstants.DefaultValuesCDS);
                    break;
                case AnalysisType.Transport:
                    this.SetDefaultValues(AmLoadCaseConstants.DefaultValuesT);
                    break;
            }
        }

        /// <summary>
        ///     Adds condition to load case conditions and adds itself to condition loadcase.
        /// </summary>
        /// <param name="condition">Condition that should be added.</param>
        /// <param name="crossLink">Determines if cross-link (condition <-> load case) should be made.</param>
        /// <param name="stamp">CommandStamp that owns this operation.</param>
        public void AddCondition(AmCondition condition, bool crossLink, CommandStamp stamp = null)
        {
            // With a stamp, the load case is saved to its collection before the change, so the
            // command tied to the stamp can restore the earlier state. Without a stamp no save is
            // made.
            if (stamp != null)
            {
                DataCenter.Instance.AmLoadCases.Save(this, stamp);
            }
            // There is no duplicate check: adding a condition that is already present stores it a
            // second time. Serialize later writes only distinct ids.
            _allConditions.Add(condition);

            // With crossLink false, only this side changes and the condition's own load case is
            // left as it was. With crossLink true, the condition is pointed at this case under the
            // same stamp.
            if (crossLink)
            {
                condition.SetLoadCase(this, false, false, stamp);
            }

            RaisePropertyChanged(nameof(AllConditions), true);

            // For outer relations -> templates.
            UpdateLinkIds();
      
        }

        public void RemoveCondition(AmCondition condition, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmLoadCases.Save(this, stamp);
            }
            // List.Remove drops only the first occurrence and does nothing if the condition is
            // absent. With crossLink, the condition's load case is cleared to null in either case.
            _allConditions.Remove(condition);
            
            if (crossLink)
            {
                condition.SetLoadCase(null, false, false, stamp);
            }

            RaisePropertyChanged(nameof(AllConditions), true);

            // For outer relations -> templates.
            UpdateLinkIds();
        }

        /// <summary>
        /// Tests membership in the internal list only; no lookup in DataCenter is made.
        /// </summary>
        public bool HasCondition(AmCondition condition)
        {
            return _allConditions.Contains(condition);
        }

        /// <summary>
        /// Chooses the color for the current LoadType and writes _color directly, so neither the
        /// Color property notification nor ColorChanged is raised. Callers that need notification
        /// have to set Color themselves.
        /// </summary>
        public void SetDefaultColor()
        {
            switch (LoadType)
            {
                case LoadType.BodyForce:
                    _color = Colors.Yellow;
                    break;

                case LoadType.Supports:
                    // Alternates two colors by counting the Supports load cases already in
                    // DataCenter. An even count (0, 2, …) gives Orange and an odd count gives
                    // Green. For example, the first Supports case is Orange and the second is
                    // Green, provided each is added before the next one is created.
                    if (DataCenter.Instance.AmLoadCases.Where(lc => lc.LoadType == LoadType.Supports).Count() % 2 ==
                        0)
                    {
                        _color = Colors.Orange;
                    }
                    else
                    {
                        _color = Colors.Green;
                    }
                    break;

                case LoadType.Forces:
                    _color = Colors.Blue;
                    break;

                case LoadType.PrescribedDeformation:
                    _color = Colors.DodgerBlue;
                    break;

                case LoadType.Temperature:
                    _color = Colors.Gold;
                    break;

                case LoadType.Shrinkage:
                    _color = Colors.GreenYellow;
                    break;

                case LoadType.Prestressing:
                    _color = Colors.MediumVioletRed;
                    break;

                case LoadType.Humidity:
                    _color = Colors.Lime;
                    break;

                case LoadType.ASR:
                    _color = Colors.SaddleBrown;
                    break;

                case LoadType.Corrosion:
                    _color = Colors.DarkKhaki;
                    break;

                case LoadType.Fire:
                case LoadType.TemperatureBoundary:
                    _color = Colors.Magenta;
                    break;

                case LoadType.Snow:
                case LoadType.Wind:
                    _color = Colors.LightGray;
                    break;

                case LoadType.InitialCondition:
                    _color = Colors.Pink;
                    break;

                case LoadType.NATMSupport:
                case LoadType.NATMSupportForces:
                    _color = Colors.LightGray;
                    break;
                case LoadType.Spring:
                case LoadType.Transport:
                    _color = Colors.White;
                    break;

                default:
                    _color = Colors.Gray;
                    break;
            }
        }

        /// <summary>
        /// Sets ApplicationMethod through the property, so the General multiplier rule and the text
        /// notifications apply. Types in the Total group also reset Multiplier to 1. General keeps
        /// its method and resets the multiplier only when it is already Total. A type not named in
        /// the switch leaves both unchanged.
        /// </summary>
        private void SetApplicationMethod()
        {
            switch (LoadType)
            {
                case LoadType.BodyForce:
                case LoadType.LumpedMass:
                case LoadType.Forces:
                case LoadType.PrescribedDeformation:
                case LoadType.Temperature:
                case LoadType.Shrinkage:
                case LoadType.Prestressing:
                case LoadType.Humidity:
                case LoadType.Snow:
                case LoadType.Wind:
                case LoadType.InitialCondition:
                case LoadType.NATMSupport:
                case LoadType.NATMSupportForces:
                case LoadType.Spring:
                case LoadType.Transport:
                    ApplicationMethod = ApplicationMethod.Incremental;
                    break;

                case LoadType.Supports:
                case LoadType.ASR:
                case LoadType.Corrosion:
                case LoadType.Fire:
                case LoadType.TemperatureBoundary:
                    ApplicationMethod = ApplicationMethod.Total;
                    Multiplier = 1;
                    break;

                case LoadType.General:
                    if (ApplicationMethod == ApplicationMethod.Total)
                    {
                        Multiplier = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Chooses the type for a new case: BodyForce while none exists, then Supports while none
        /// exists, otherwise Forces. For example, with one BodyForce case and no Supports case, the
        /// new case becomes Supports.
        /// </summary>
        private void setupLoadTypeAndCategory()
        {
            bool hasBodyForces = DataCenter.Instance.AmLoadCases
                                     .Where(lc => lc.LoadType == LoadType.BodyForce).Count() > 0;
            bool hasSupports =
                DataCenter.Instance.AmLoadCases.Where(lc => lc.LoadType == LoadType.Supports).Count() >
                0;

            if (!hasBodyForces)
            {
                LoadType = LoadType.BodyForce;
            }
            else if (!hasSupports)
            {
                LoadType = LoadType.Supports;
            }
            else
            {
                LoadType = LoadType.Forces;
            }

            // The chosen type is then checked against the types allowed for the project's analysis
            // type. If it is not allowed, the first allowed type is taken. An empty list makes
            // FirstOrDefault return 0, which is cast to LoadType.
            var possibleLoadTypes = AmLoadCaseConstants.GetAvailableLoadTypes(PreProject.Instance.AnalysisType);

            if (!possibleLoadTypes.Contains((int)LoadType))
            {
                LoadType = (LoadType)possibleLoadTypes.FirstOrDefault();
            }

            // The category is derived last, from the final type.
            LoadCategory = AmLoadCaseConstants.SuggestedCategory(LoadType);
        }

        /// <summary>
        /// Only this side's reference changes; the other load case is not told. A null stamp skips
        /// the undo save, as the NATM constructor does.
        /// </summary>
        public void SetConnectedLoadCase(AmLoadCase lc, CommandStamp stamp)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmLoadCases.Save(this, stamp);
            }
            _connectedLoadCase = lc;

            // For outer relations -> templates.
            UpdateLinkIds();
      
        }

        /// <summary>
        /// Returns true only when the field actually changed. For example, Show on a case that is
        /// already visible returns false. SetFocused, SetHighlighted and SetShownLabel follow the
        /// same before/after pattern.
        /// </summary>
        public bool SetVisible(bool visibilityStatus)
        {
            var before = _isVisible;
            IsVisible = visibilityStatus;
            var after = _isVisible;
            return !(before == after);
        }

        /// <summary>
        ///     Shows object (sets visibility).
        /// </summary>
        /// <returns>True if visibility has changed, otherwise false.</returns>
        public bool Show()
        {
            return SetVisible(true);
        }

        /// <summary>
        ///     Hides object (sets invisibility).
        /// </summary>
        /// <returns>True if visibility has changed, otherwise false.</returns>
        public bool Hide()
        {
            return SetVisible(false);
        }

        public bool SetFocused(bool focusStatus)
        {
            var before = _isFocused;
            IsFocused = focusStatus;
            var after = _isFocused;
            return !(before == after);
        }

        public bool Focus()
        {
            return SetFocused(true);
        }

        public bool Unfocus()
        {
            return SetFocused(false);
        }

        public bool Highlight()
        {
            return SetHighlighted(true);
        }

        public bool Unhighlight()
        {
            return SetHighlighted(false);
        }

        public bool SetHighlighted(bool highlightStatus)
        {
            var before = _isHiglighted;
            IsHighlighted = highlightStatus;
            var after = _isHiglighted;
            return !(before == after);
        }

        public bool ShowLabel()
        {
            return SetShownLabel(true);
        }

        public bool HideLabel()
        {
            return SetShownLabel(false);
        }

        public bool SetShownLabel(bool showLabelStatus)
        {
            var before = _isShownLabel;
            IsShownLabel = showLabelStatus;
            var after = _isShownLabel;
            return !(before == after);
        }

        /// <summary>
        /// Runs only when at least one SpringType element type exists. It then creates a single
        /// locked Spring load case if none exists yet. The initializer runs after the constructor,
        /// so the automatic name is replaced by "Spring LC", and the LoadType setter turns the
        /// color White and the method Incremental.
        /// </summary>
        public static void AddLoadCaseForSpring(bool enableUndo, CommandStamp commandStamp)
        {
            if (DataCenter.Instance.ElementTypes.OfType<SpringType>().Count() > 0)
            {
                if (DataCenter.Instance.AmLoadCases.Count(s => s.LoadType == LoadType.Spring) == 0)
                {
                    var springLoadCase = new AmLoadCase(true)
                    {
                        Name = "Spring LC",
                        IsLocked = true,
                        LoadType = LoadType.Spring,
                        LoadCategory = LoadCategory.Undefined
                    };
                    DataCenter.Instance.AmLoadCases.Add(springLoadCase, enableUndo, commandStamp);
                }
            }

            // The interval pass runs whenever tasks exist, independent of the spring-type check
            // above.
            if (DataCenter.Instance.AmTasks.Count > 0)
            {
                foreach (var task in DataCenter.Instance.AmTasks)
                {
                    foreach (var interval in task.Intervals)
                    {
                        // Every interval that has no Spring interval load case gets one, even when
                        // the spring load case was not created above; the task is saved first so
                        // that undo takes the entry out again.
                        if (!interval.IntervalLoadCases.Any(ilc => ilc.LoadCase?.LoadType == LoadType.Spring))
                        {
                            if (enableUndo) DataCenter.Instance.AmTasks.Save(task, commandStamp);
                            interval.SetSpringLoadCase();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Transport load case when the analysis is Transport and none exists. Otherwise it
        /// removes the first one it found when the analysis is not Transport. Neither change is
        /// recorded for undo, because enableUndo is false and no stamp is passed.
        /// </summary>
        public static void AddOrRemoveTransportLoadCase()
        {
            var transportLoadCase = DataCenter.Instance.AmLoadCases.FirstOrDefault(t => t.LoadType == LoadType.Transport);

            if (transportLoadCase == null && PreProject.Instance.AnalysisType == AnalysisType.Transport)
            {
                // The next id is refreshed before the add and again after the remove.
                DataCenter.Instance.AmLoadCases.UpdateNextId();
                var newLoadCase = new AmLoadCase(true)
                {
                    Name = "Transport LC",
                    IsLocked = true,
                    LoadType = LoadType.Transport,
                    LoadCategory = LoadCategory.Undefined
                };
                DataCenter.Instance.AmLoadCases.Add(newLoadCase, false, null);
                return;
            }

            if (transportLoadCase != null && PreProject.Instance.AnalysisType != AnalysisType.Transport)
            {
                DataCenter.Instance.AmLoadCases.Remove(transportLoadCase.Id, false, null);
                DataCenter.Instance.AmLoadCases.UpdateNextId();
            }
        }

        /// <summary>
        /// Only intervals flagged OnlyTemperature or OnlyMoisture get a transport interval load
        /// case; all other intervals are left untouched. Nothing is saved for undo.
        /// </summary>
        public static void AddLoadCaseForTransportToTask()
        {
            if (DataCenter.Instance.AmTasks.Count > 0)
            {
                foreach (var task in DataCenter.Instance.AmTasks)
                {
                    foreach (var interval in task.Intervals)
                    {
                        if (interval.OnlyTemperature || interval.OnlyMoisture)
                        {
                            interval.SetTransportLoadCase();
                        }
                    }
                }
            }
        }

        #endregion

        #region Input file

        /// <summary>
        /// Builds this case's solver input in two parts. First come the named selections:
        /// fixed-contact master and slave lists, beam- and shell-to-solid lists, shell-solid
        /// surfaces, macro joints for universally applied forces, fire ETK curves and imported
        /// temperature lists. Then follow the "Load CASE" header, the contact commands that name
        /// those selections, each remaining condition's own text, and a closing "   ;". Conditions
        /// come from DataCenter by matching LoadCase.Id to Id, not from AllConditions.
        /// </summary>
        public string InpString()
        {
            var sb = new StringBuilder();

            // Fixed contacts selections
            IEnumerable<AmFixedContact> fixedContacts = DataCenter.Instance.AmConditions
                .OfType<AmFixedContact>()
                .Where(fc => fc.LoadCase.Id == Id)
                .ToArray();
            // The names are distinct, so each contact name gets exactly one master and one slave
            // selection, however many contacts share it.
            string[] fixedContactNames = fixedContacts.Select(fc => fc.ContactName).Distinct().ToArray();

            foreach (var contactName in fixedContactNames)
            {
                // The selection is named "Master_" plus the contact name. For example, contact
                // name "A" gives SELECTION "Master_A".
                sb.FormatAppendLine("SELECTION \"Master_{0}\"", contactName);
                bool isEmpty = true;
                foreach (var contact in fixedContacts)
                {
                    // Every fixed contact of this case is visited for each name and each side, so
                    // a contact without geometry is warned about in every pass. The SELECTION line
                    // is written even when nothing follows it, and an empty-selection warning is
                    // then raised.
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.ContactName == contactName && contact.TypeOfCondition == BcMasterSlave.Master)
                    {
                        foreach (var geometry in contact.AssignedGeometry)
                        {
                            // Each geometry is inserted by its selection name plus GetSuffix. For
                            // example, a curve on a condition that is not selection-only gets
                            // "_&T" appended.
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"",
                                geometry.SelectionName(contact.CanAssignOnlyToSelection, true, false),
                                GetSuffix(geometry, contact));
                        }
                        isEmpty = false;
                    }
                }
                if (isEmpty)
                {
                    RegularMessages.WarnEmptySelectionFixed(string.Format("Master_{0}", contactName), MessageDisplayType.MLCenter);
                }

                sb.FormatAppendLine("SELECTION \"Slave_{0}\"", contactName);
                isEmpty = true;
                foreach (var contact in fixedContacts)
                {
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.ContactName == contactName && contact.TypeOfCondition == BcMasterSlave.Slave)
                    {
                        foreach (var geometry in contact.AssignedGeometry)
                        {
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"",
                                geometry.SelectionName(contact.CanAssignOnlyToSelection, true, false),
                                GetSuffix(geometry, contact));
                        }
                        isEmpty = false;
                    }
                }
                sb.AppendLine("");
                if (isEmpty)
                {
                    RegularMessages.WarnEmptySelectionFixed(string.Format("Slave_{0}", contactName), MessageDisplayType.MLCenter);
                }
            }

            // Beam to solid selections
            IEnumerable<AmFixed1dBeamToSolid> beamContacts = DataCenter.Instance.AmConditions
                .OfType<AmFixed1dBeamToSolid>()
                .Where(bc => bc.LoadCase.Id == Id)
                .ToArray();
            // Follows the same two-sided pattern as fixed contacts, but SolidCondition splits the
            // sides: true goes to "<name>_Solid" and false to "<name>_Beam".
            string[] beamContactNames = beamContacts.Select(bc => bc.ContactName).Distinct().ToArray();

            foreach (var contactName in beamContactNames)
            {
                sb.FormatAppendLine("SELECTION \"{0}_Solid\"", contactName);
                bool isEmpty = true;
                foreach (var contact in beamContacts)
                {
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.ContactName == contactName && contact.SolidCondition)
                    {
                        foreach (var geometry in contact.AssignedGeometry)
                        {
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"",
                                geometry.SelectionName(contact.CanAssignOnlyToSelection, true, false),
                                GetSuffix(geometry, contact));
                        }
                        isEmpty = false;
                    }
                }
                if (isEmpty)
                {
                    RegularMessages.WarnEmptySelection1D(string.Format("{0}_Solid", contactName), MessageDisplayType.MLCenter);
                }

                sb.FormatAppendLine("SELECTION \"{0}_Beam\"", contactName);
                isEmpty = true;
                foreach (var contact in beamContacts)
                {
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.ContactName == contactName && !contact.SolidCondition)
                    {
                        foreach (var geometry in contact.AssignedGeometry)
                        {
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"",
                                geometry.SelectionName(contact.CanAssignOnlyToSelection, true, false),
                                GetSuffix(geometry, contact));
                        }
                        isEmpty = false;
                    }
                }
                if (isEmpty)
                {
                    RegularMessages.WarnEmptySelection1D(string.Format("{0}_Beam", contactName), MessageDisplayType.MLCenter);
                }
            }

            // Shell to solid selections
            IEnumerable<AmFixed2dShellToSolid> shellContacts = DataCenter.Instance.AmConditions
                .OfType<AmFixed2dShellToSolid>()
                .Where(sc => sc.LoadCase.Id == Id)
                .ToArray();
            // Uses the lists "<name>_Solid" and "<name>_Shell", split by SolidCondition in the
            // same way as the beam contacts.
            string[] shellContactNames = shellContacts.Select(sc => sc.ContactName).Distinct().ToArray();

            foreach (var contactName in shellContactNames)
            {
                sb.FormatAppendLine("SELECTION \"{0}_Solid\"", contactName);
                bool isEmpty = true;
                foreach (var contact in shellContacts)
                {
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.ContactName == contactName && contact.SolidCondition)
                    {
                        foreach (var geometry in contact.AssignedGeometry)
                        {
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"",
                                geometry.SelectionName(contact.CanAssignOnlyToSelection, true, false),
                                GetSuffix(geometry, contact));
                        }
                        isEmpty = false;
                    }
                }
                if (isEmpty)
                {
                    RegularMessages.WarnEmptySelection2D(string.Format("{0}_Solid", contactName), MessageDisplayType.MLCenter);
                }

                sb.FormatAppendLine("SELECTION \"{0}_Shell\"", contactName);
                isEmpty = true;
                foreach (var contact in shellContacts)
                {
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.ContactName == contactName && !contact.SolidCondition)
                    {
                        foreach (var geometry in contact.AssignedGeometry)
                        {
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"",
                                geometry.SelectionName(contact.CanAssignOnlyToSelection, true, false),
                                GetSuffix(geometry, contact));
                        }
                        isEmpty = false;
                    }
                }
                if (isEmpty)
                {
                    RegularMessages.WarnEmptySelection2D(string.Format("{0}_Shell", contactName), MessageDisplayType.MLCenter);
                }
            }

            // Shell-solid contacts selections
            var shellSolidContacts = DataCenter.Instance.AmConditions
                .OfType<AmShellSolidContact>()
                .Where(ssc => ssc.LoadCase.Id == Id)
                .ToArray();

            // Grouped by SurfaceNameIdentifier, and that identifier itself is used as the
            // selection name.
            foreach (var surfaceName in shellSolidContacts.Select(ssc => ssc.SurfaceNameIdentifier).Distinct())
            {
                sb.FormatAppendLine("SELECTION \"{0}\"", surfaceName);
                bool isEmpty = true;
                foreach (var contact in shellSolidContacts)
                {
                    if (contact.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(contact, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if (contact.SurfaceNameIdentifier == surfaceName)
                    {
                        // Only contacts whose subject is a surface add SOFT INSERT lines. These
                        // use SelectionNameT and have no suffix. A matching contact with another
                        // subject still clears isEmpty, so no warning is raised for it.
                        if (contact.SubjectType == ConditionSubject.Surface)
                        {
                            foreach (var geometry in contact.AssignedGeometry)
                            {
                                sb.FormatAppendLine("   SOFT INSERT \"{0}\"",
                                    geometry.SelectionNameT(contact.CanAssignOnlyToSelection, true, false));
                            }
                        }
                        isEmpty = false;
                    }
                }
                if (isEmpty)
                {
                    RegularMessages.WarnInputWrite(
                        string.Format("Selection {0} ShellSolidContacts has zero size", surfaceName),
                        MessageDisplayType.MLCenter);
                }
            }

            // Universally applied forces
            var universalLoads = DataCenter.Instance.AmConditions
                .OfType<AmLoadForceUniversally>()
                .Where(ul => ul.LoadCase.Id == Id)
                .Distinct();
            // The number format comes from project settings. Only the per-vertex surface forces
            // use it; point and curve forces are written with the default formatting.
            string valuesFormat = ProjectSettings.Instance.InpValuesFormat;

            // Distinct removes repeated references to the same load condition. Geometries are then
            // visited in ascending Id order.
            foreach (var load in universalLoads)
            {
                foreach (var geometry in load.AssignedGeometry.OrderBy(g => g.Id))
                {
                    var selection = new StringBuilder();
                    var selectionLoad = new StringBuilder();
                    // Every assigned point, curve or surface gets its own MACRO_JOINT block with
                    // coordinates keyed by point id. Ordering by Id keeps the output stable
                    // between writes.
                    sb.FormatInvariantAppendLine("MACRO_JOINT COORDINATES ");

                    // For a point, the point's id is the joint id. For example, point 5 with force
                    // F gives LIST 5 on the SELECTION line and LIST F on the SELECTION_REAL line.
                    if (geometry is GmPoint point)
                    {
                        // A point gets its one force value.
                        sb.FormatInvariantAppendLine("{0} {1} {2} {3}", point.Id, point.X, point.Y, point.Z);
                        selection.FormatInvariantAppend("SELECTION \"LOAD_UNIVERSALLY_{0}_{1}_Interval2\" LIST {1}",
                            geometry.GmObjectType.ToString(), geometry.Id);
                        selectionLoad.FormatInvariantAppend("SELECTION_REAL \"LOAD_UNIVERSALLY_{0}_{1}_Interval2_Load\" LIST {2}",
                            geometry.GmObjectType.ToString(), geometry.Id, load.ForceInpUnits);
                    }
                    else if (geometry.GmObjectType == GmObjectType.Curve)
                    {
                        // For a curve, two joints come from its end points and the force is listed
                        // once per end. For example, ends 3 and 7 give LIST 3 7, and the same
                        // force appears twice.
                        var curve = geometry as GmCurve;
                        sb.FormatInvariantAppendLine("{0} {1} {2} {3}",
                            curve.StartPoint.Id,
                            curve.StartPoint.Location.X,
                            curve.StartPoint.Location.Y,
                            curve.StartPoint.Location.Z);
                        sb.FormatInvariantAppendLine("{0} {1} {2} {3}",
                            curve.EndPoint.Id,
                            curve.EndPoint.Location.X,
                            curve.EndPoint.Location.Y,
                            curve.EndPoint.Location.Z);
                        selection.FormatInvariantAppend("SELECTION \"LOAD_UNIVERSALLY_{0}_{1}_Interval2\" LIST {2} {3}",
                            geometry.GmObjectType.ToString(), geometry.Id, curve.StartPoint.Id, curve.EndPoint.Id);
                        selectionLoad.FormatInvariantAppend("SELECTION_REAL \"LOAD_UNIVERSALLY_{0}_{1}_Interval2_Load\" LIST {2} {3}",
                            geometry.GmObjectType.ToString(), geometry.Id, load.ForceInpUnits, load.ForceInpUnits);
                    }
                    else if (geometry.GmObjectType == GmObjectType.Surface)
                    {
                        selection.FormatInvariantAppend("SELECTION \"LOAD_UNIVERSALLY_{0}_{1}_Interval2\" LIST ",
                            geometry.GmObjectType.ToString(), geometry.Id);
                        selectionLoad.FormatInvariantAppend("SELECTION_REAL \"LOAD_UNIVERSALLY_{0}_{1}_Interval2_Load\" LIST ",
                            geometry.GmObjectType.ToString(), geometry.Id);

                        // For a surface, one joint is written per outer-boundary vertex in
                        // boundary order. The selection lists the vertex ids and the load list
                        // repeats the force once per vertex, each entry followed by a space.
                        foreach (GmPoint vertex in (geometry as GmSurface).OuterBoundary.Vertices)
                        {
                            sb.FormatInvariantAppendLine("{0} {1} {2} {3}", vertex.Id, vertex.X, vertex.Y, vertex.Z);
                            selection.FormatInvariantAppend("{0} ", vertex.Id);
                            selectionLoad.FormatInvariantAppend("{0:" + valuesFormat + "} ", load.ForceInpUnits);
                        }
                    }

                    // A blank line separates the joint coordinates from the two selection lines,
                    // and another blank line ends the block.
                    sb.AppendLine();
                    sb.FormatInvariantAppendLine("{0}", selection.ToString());
                    sb.FormatInvariantAppendLine("{0}", selectionLoad.ToString());
                    sb.AppendLine();
                }
            }

            // Fire boundary curves
            foreach (var condition in DataCenter.Instance.AmConditions)
            {
                // The ETK curve text of each FireBoundary condition of this case is written among
                // the selections, before the load case header.
                if (condition.LoadCase.Id == Id && condition.ConditionType == ConditionType.FireBoundary)
                {
                    sb.AppendLine((condition as AmFireBoundary).InpStringETKCurve());
                }
            }

            // Imported temperatures
            foreach (var temperature in DataCenter.Instance.AmConditions.OfType<AmImportTemperature>())
            {
                // Writes selections only for an imported temperature that is limited to its own
                // geometry and has more than one geometry entity. A temperature with a single
                // entity, or one applied to all geometry, writes nothing here.
                if (temperature.LoadCase.Id == Id
                    && !temperature.ApplyTemperatureToAllGeometry
                    && temperature.AssignedGeometry.Count() > 1)
                {
                    // Both lists are named from this case's Id; for example, Id 4 gives
                    // "TempLC4_&G" and "TempLC4". The first list inserts each geometry's T3d name
                    // with "_&G", the second without it.
                    sb.FormatInvariantAppendLine("SELECTION \"TempLC{0}_&G\"", Id);
                    sb.AppendLine("   KEEP_DUPLICATES");
                    foreach (var geometry in temperature.AssignedGeometry.OrderBy(g => g.Id))
                    {
                        if (geometry.ElementType != null)
                        {
                            sb.FormatInvariantAppendLine("   SOFT INSERT \"{0}_&G\"", geometry.T3dSelectionName(false, false));
                        }
                        else
                        {
                            // Geometry without an element type is passed to the condition's
                            // InpStringMissingElType together with the builder, instead of getting
                            // a SOFT INSERT line.
                            temperature.InpStringMissingElType(geometry, sb, true);
                        }
                    }
                    sb.AppendLine("");

                    sb.FormatInvariantAppendLine("SELECTION \"TempLC{0}\"", Id);
                    sb.AppendLine("   KEEP_DUPLICATES");
                    foreach (var geometry in temperature.AssignedGeometry.OrderBy(g => g.Id))
                    {
                        if (geometry.ElementType != null)
                        {
                            sb.FormatInvariantAppendLine("   SOFT INSERT \"{0}\"", geometry.T3dSelectionName(false, false));
                        }
                        else
                        {
                            temperature.InpStringMissingElType(geometry, sb, true);
                        }
                    }
                    sb.AppendLine("");
                }
            }

            // The selections above are written before this header, and the commands that follow
            // refer to them by name.
            sb.FormatAppendLine("Load CASE ID {0} NAME \"{1}\" ", Id, Name);

            // Fixed contacts
            foreach (var contactName in fixedContactNames)
            {
                sb.FormatAppendLine("   // Condition Fixed contacts");
                sb.FormatAppendLine("   SOLID_TO_SOLID NODAL LISTS \"Master_{0}\" \"Slave_{0}\" ", contactName);
                // Distance, search radius and outside-element acceptance come from project
                // settings keyed by the contact name, and are written in invariant culture.
                double distance = ProjectSettings.Instance.GetFixedContactDistanceToInp(contactName);
                sb.FormatAppendLine("      DISTANCE {0} ", distance.ToInvariantString());
                double searchRadius = ProjectSettings.Instance.GetFixedContactRadiusToInp(contactName);
                sb.FormatAppendLine("      SEARCH_RADIUS {0} ", searchRadius.ToInvariantString());
                double outsideElement = ProjectSettings.Instance.GetFixedContactOutsideElementToInp(contactName);
                sb.FormatAppendLine("      ACCEPT_OUTSIDE_ELEMENT {0} ", outsideElement.ToInvariantString());

                // Scans the FixedContact conditions for the first Slave of this case with this
                // name. Only that contact supplies PROCESS_FLAG and the mask, and the break stops
                // the scan there. If no such slave exists, neither line is written.
                foreach (var condition in DataCenter.Instance.AmConditions.Where(fc => fc.ConditionType == ConditionType.FixedContact))
                {
                    if (condition.LoadCase.Id != Id)
                    {
                        continue;
                    }

                    var contact = condition as AmFixedContact;
                    if (contact.TypeOfCondition == BcMasterSlave.Slave && contact.ContactName == contactName)
                    {
                        sb.FormatAppend("      PROCESS_FLAG");
                        if (contact.UseCurrentCoordinates)
                        {
                            sb.FormatAppend(" USE_CURRENT_COORDS");
                        }
                        sb.FormatAppendLine(" {0}", contact.CopyDeformation.GetInpName());

                        // 56 is 8 + 16 + 32, the bit values that the beam and shell blocks below
                        // use for the three rotations. Bits 1, 2 and 4 are added for each
                        // unconnected direction. For example, ConnectY false with X and Z
                        // connected gives 56 + 2 = 58.
                        int skipDofsMask = 56;
                        if (!contact.ConnectX)
                        {
                            skipDofsMask += 1;
                        }
                        if (!contact.ConnectY)
                        {
                            skipDofsMask += 2;
                        }
                        if (!contact.ConnectZ)
                        {
                            skipDofsMask += 4;
                        }
                        // Written without a line break; the beam and shell blocks each begin with
                        // an empty line that ends it.
                        sb.FormatAppend("   SKIP_DOFS_MASK {0}", skipDofsMask);
                        break;
                    }
                }
            }

            // Beam to solid contacts
            foreach (var contactName in beamContactNames)
            {
                sb.FormatAppendLine("");
                sb.FormatAppendLine("   BEAM_1D_TO_SOLID");
                sb.FormatAppendLine("   LIST_BEAM_NODES \"{0}_Beam\" ", contactName);
                sb.FormatAppendLine("   LIST_SOLID_NODES \"{0}_Solid\" ", contactName);
                double maxDistance = ProjectSettings.Instance.GetFixed1d2dContactDistanceToInp(contactName);
                sb.FormatAppendLine("   MAX_DISTANCE {0} ", maxDistance.ToInvariantString());
                double searchRadius = ProjectSettings.Instance.GetFixed1d2dContactRadiusToInp(contactName);
                sb.FormatAppendLine("   SEARCH_RADIUS {0} ", searchRadius.ToInvariantString());
                double outsideElement = ProjectSettings.Instance.GetFixed1d2dContactOutsideElementToInp(contactName);
                sb.FormatAppendLine("   ACCEPT_OUTSIDE_ELEMENT {0} ", outsideElement.ToInvariantString());

                foreach (var condition in DataCenter.Instance.AmConditions)
                {
                    // Only the first contact of this case with this name and type writes the
                    // rotation arms, fixes, process flag and mask; the break at the end stops the
                    // scan.
                    if (condition.LoadCase.Id == Id
                        && condition.ConditionType == ConditionType.Fixed1dBeamToSolid
                        && (condition as AmFixed1dBeamToSolid).ContactName == contactName)
                    {
                        var contact = condition as AmFixed1dBeamToSolid;
                        sb.FormatAppendLine("   ROTATION_ARMS {0}", contact.RotationArms);

                        // Each horizontal choice, and below each vertical choice, maps to one
                        // FIX_ROTATION keyword. Any other value writes nothing.
                        if (contact.FixRotationHorizontally == FixRotationHorizontally.LeftMiddle)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_LM");
                        }
                        else if (contact.FixRotationHorizontally == FixRotationHorizontally.LeftRight)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_LR");
                        }
                        else if (contact.FixRotationHorizontally == FixRotationHorizontally.MiddleRight)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_MR");
                        }

                        if (contact.FixRotationVertically == FixRotationVertically.BottomMiddle)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_BM");
                        }
                        else if (contact.FixRotationVertically == FixRotationVertically.BottomTop)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_BT");
                        }
                        else if (contact.FixRotationVertically == FixRotationVertically.MiddleTop)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_MT");
                        }

                        sb.FormatAppend("   PROCESS_FLAG");
                        if (contact.UseCurrentCoordinates)
                        {
                            sb.FormatAppend(" USE_CURRENT_COORDS");
                        }
                        sb.FormatAppendLine(" {0}", contact.CopyDeformation.GetInpName());

                        // When all six degrees are connected, the loop ends before the mask, so no
                        // SKIP_DOFS_MASK line is written at all.
                        if (contact.ConnectDisplacementX && contact.ConnectDisplacementY && contact.ConnectDisplacementZ
                            && contact.ConnectRotationX && contact.ConnectRotationY && contact.ConnectRotationZ)
                        {
                            break;
                        }

                        // One bit per unconnected degree: 1, 2 and 4 for displacements X, Y and Z,
                        // and 8, 16 and 32 for rotations X, Y and Z. For example, free
                        // displacement Z and free rotation X give 4 + 8 = 12.
                        int skipDofsMask = 0;
                        if (!contact.ConnectDisplacementX)
                        {
                            skipDofsMask += 1;
                        }
                        if (!contact.ConnectDisplacementY)
                        {
                            skipDofsMask += 2;
                        }
                        if (!contact.ConnectDisplacementZ)
                        {
                            skipDofsMask += 4;
                        }
                        if (!contact.ConnectRotationX)
                        {
                            skipDofsMask += 8;
                        }
                        if (!contact.ConnectRotationY)
                        {
                            skipDofsMask += 16;
                        }
                        if (!contact.ConnectRotationZ)
                        {
                            skipDofsMask += 32;
                        }
                        sb.FormatAppend("   SKIP_DOFS_MASK {0}", skipDofsMask);
                        break;
                    }
                }
            }

            // Shell to solid contacts
            foreach (var contactName in shellContactNames)
            {
                sb.FormatAppendLine("");
                // Same layout as the beam block, but only vertical rotation fixes are written.
                sb.FormatAppendLine("SHELL_2D_TO_SOLID");
                sb.FormatAppendLine("   LIST_SHELL_NODES \"{0}_Shell\" ", contactName);
                sb.FormatAppendLine("   LIST_SOLID_NODES \"{0}_Solid\" ", contactName);
                double maxDistance = ProjectSettings.Instance.GetFixed1d2dContactDistanceToInp(contactName);
                sb.FormatAppendLine("   MAX_DISTANCE {0} ", maxDistance.ToInvariantString());
                double searchRadius = ProjectSettings.Instance.GetFixed1d2dContactRadiusToInp(contactName);
                sb.FormatAppendLine("   SEARCH_RADIUS {0} ", searchRadius.ToInvariantString());
                double outsideElement = ProjectSettings.Instance.GetFixed1d2dContactOutsideElementToInp(contactName);
                sb.FormatAppendLine("   ACCEPT_OUTSIDE_ELEMENT {0} ", outsideElement.ToInvariantString());

                foreach (var condition in DataCenter.Instance.AmConditions)
                {
                    if (condition.LoadCase.Id == Id
                        && condition.ConditionType == ConditionType.Fixed2dShellToSolid
                        && (condition as AmFixed2dShellToSolid).ContactName == contactName)
                    {
                        var contact = condition as AmFixed2dShellToSolid;
                        sb.FormatAppendLine("   ROTATION_ARMS {0}", contact.RotationArms);

                        if (contact.FixRotationVertically == FixRotationVertically.BottomMiddle)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_BM");
                        }
                        else if (contact.FixRotationVertically == FixRotationVertically.BottomTop)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_BT");
                        }
                        else if (contact.FixRotationVertically == FixRotationVertically.MiddleTop)
                        {
                            sb.FormatAppendLine("   FIX_ROTATION_MT");
                        }

                        sb.FormatAppend("   PROCESS_FLAG");
                        if (contact.UseCurrentCoordinates)
                        {
                            sb.FormatAppend(" USE_CURRENT_COORDS");
                        }
                        sb.FormatAppendLine(" {0}", contact.CopyDeformation.GetInpName());

                        if (contact.ConnectDisplacementX && contact.ConnectDisplacementY && contact.ConnectDisplacementZ
                            && contact.ConnectRotationX && contact.ConnectRotationY && contact.ConnectRotationZ)
                        {
                            break;
                        }

                        int skipDofsMask = 0;
                        if (!contact.ConnectDisplacementX)
                        {
                            skipDofsMask += 1;
                        }
                        if (!contact.ConnectDisplacementY)
                        {
                            skipDofsMask += 2;
                        }
                        if (!contact.ConnectDisplacementZ)
                        {
                            skipDofsMask += 4;
                        }
                        if (!contact.ConnectRotationX)
                        {
                            skipDofsMask += 8;
                        }
                        if (!contact.ConnectRotationY)
                        {
                            skipDofsMask += 16;
                        }
                        if (!contact.ConnectRotationZ)
                        {
                            skipDofsMask += 32;
                        }
                        sb.FormatAppend("   SKIP_DOFS_MASK {0}", skipDofsMask);
                        break;
                    }
                }
            }

            // Remaining conditions
            foreach (var condition in DataCenter.Instance.AmConditions)
            {
                // For a NATMSupportForces case, this case's own conditions are not written.
                // Instead, each condition is checked against the load cases whose stored connected
                // id equals this Id. A condition that belongs to one of them is written through
                // InpString2 if it is ForcesForNATM or MomentsForNATM. The continue skips the
                // general path below.
                if (LoadType == LoadType.NATMSupportForces)
                {
                    // The test reads _connectedLoadCaseId, the id mirror. It therefore reflects
                    // the last UpdateLinkIds or deserialization rather than the live reference.
                    foreach (var childLoadCase in DataCenter.Instance.AmLoadCases.Where(clc => clc._connectedLoadCaseId == Id))
                    {
                        if (condition.LoadCase.Id != childLoadCase.Id)
                        {
                            continue;
                        }

                        if (condition.AssignedGeometry == null)
                        {
                            RegularMessages.WarnNotAssignedEntity(condition, "geometry", MessageDisplayType.MLCenter);
                        }
                        else
                        {
                            if (condition.ConditionType == ConditionType.ForcesForNATM)
                            {
                                sb.AppendLine((condition as AmForcesForNATM).InpString2());
                            }
                            if (condition.ConditionType == ConditionType.MomentsForNATM)
                            {
                                sb.AppendLine((condition as AmMomentsForNATM).InpString2());
                            }
                        }
                    }
                    continue;
                }

                // FixedContact conditions are excluded here because their command was already
                // written above.
                if (condition.LoadCase.Id == Id && condition.ConditionType != ConditionType.FixedContact)
                {
                    // A null geometry list raises a warning. An imported temperature not applied
                    // to all geometry also warns when its list is empty. For any other condition
                    // the null-conditional yields null, which is not equal to false, so an empty
                    // list still reaches InpString.
                    if (condition.AssignedGeometry == null)
                    {
                        RegularMessages.WarnNotAssignedEntity(condition, "geometry", MessageDisplayType.MLCenter);
                    }
                    else if ((condition as AmImportTemperature)?.ApplyTemperatureToAllGeometry == false
                             && condition.AssignedGeometry.Count == 0)
                    {
                        RegularMessages.WarnNotAssignedEntity(condition, "geometry", MessageDisplayType.MLCenter);
                    }
                    else
                    {
                        sb.AppendLine(condition.InpString());
                    }
                }
            }

            // Closes the load case block; the returned text has no trailing line break.
            sb.Append("   ;");
            return sb.ToString();
        }

        /// <summary>
        /// Writes the spring load case block. Only a Spring case writes the master and slave
        /// selections. For any type, the header and the SOLID_TO_SOLID command pairing
        /// "Master_spring" with "Slave_spring" are written.
        /// </summary>
        public string InpForSpring()
        {
            var sb = new StringBuilder();

            if (LoadType == LoadType.Spring)
            {
                IEnumerable<SpringType> springTypes = DataCenter.Instance.ElementTypes.OfType<SpringType>().ToArray();
                if (springTypes.Count() > 0)
                {
                    sb.FormatAppendLine("SELECTION \"Master_spring\"");
                    foreach (var springType in springTypes)
                    {
                        foreach (var geometry in springType.GeometryEntities)
                        {
                            // In the master list, point entities are inserted by name alone;
                            // curves and surfaces get "_&T" added.
                            string suffix = geometry is GmPoint ? "" : "_&T";
                            sb.FormatAppendLine("   SOFT INSERT \"{0}{1}\"", geometry.T3dSelectionName(true, false), suffix);
                        }
                    }
                    sb.AppendLine();

                    sb.FormatAppendLine("SELECTION \"Slave_spring\"");
                    foreach (var springType in springTypes)
                    {
                        // The index restarts at 1 for each spring type and advances once per
                        // activated spring across that type's entities. For example, if entity A
                        // has springs 1 and 3 active, it uses MacroElementId(1) and
                        // MacroElementId(2), and entity B then starts at 3.
                        int springIndex = 1;
                        var springGeometry = springType.Geometry as GeometrySpring;
                        foreach (var geometry in springType.GeometryEntities)
                        {
                            string macroPrefix;
                            switch (geometry.GmObjectType)
                            {
                                case GmObjectType.Point:
                                    macroPrefix = "JS";
                                    break;
                                case GmObjectType.Curve:
                                    macroPrefix = "CS";
                                    break;
                                case GmObjectType.Surface:
                                    macroPrefix = "SS";
                                    break;
                                // Inside this switch, continue moves on to the next entity.
                                // Geometry that is not a point, curve or surface therefore adds
                                // nothing and does not advance the index.
                                default:
                                    continue;
                            }

                            // Each activated spring inserts "$N$" plus the JS, CS or SS prefix
                            // plus its macro element id.
                            if (springGeometry.ActivateSpring1)
                            {
                                sb.FormatAppendLine("   SOFT INSERT \"$N${0}{1}\"", macroPrefix, springGeometry.MacroElementId(springIndex++));
                            }
                            if (springGeometry.ActivateSpring2)
                            {
                                sb.FormatAppendLine("   SOFT INSERT \"$N${0}{1}\"", macroPrefix, springGeometry.MacroElementId(springIndex++));
                            }
                            if (springGeometry.ActivateSpring3)
                            {
                                sb.FormatAppendLine("   SOFT INSERT \"$N${0}{1}\"", macroPrefix, springGeometry.MacroElementId(springIndex++));
                            }
                        }
                    }
                    sb.AppendLine();
                }
            }

            sb.FormatAppendLine("Load CASE ID {0} NAME \"{1}\" ", Id, Name);
            sb.FormatAppendLine("   // Condition Fixed contacts");
            sb.FormatAppendLine("   SOLID_TO_SOLID NODAL LISTS \"Master_spring\" \"Slave_spring\"");
            sb.Append("   ;");
            return sb.ToString();
        }

        /// <summary>
        /// Writes the transport load case for one interval: a macro joint at the origin, a
        /// generated selection of all nodes within a large distance of it, and a simple support on
        /// one DOF. The joint id appears in both lines and in the selection name, so they have to
        /// change together.
        /// </summary>
        public string InpForTransport(AmInterval interval)
        {
            var sb = new StringBuilder();
            sb.FormatAppendLine("MACRO_JOINT COORDINATES 988800 0.0 0.0 0.0");
            sb.FormatAppendLine("SELECTION \"all_nodes# 988800\" GENERATE NODES WITHIN DISTANCE 1000000.0 FROM POINT MACRO NODES 988800 Execute\n");
            sb.FormatAppendLine("Load CASE ID {0} NAME \"{1}\" ", Id, Name);

            // OnlyMoisture is checked first, so an interval flagged both ways gets only the DOF 2
            // support. With neither flag set, no support line is written.
            if (interval.OnlyMoisture)
            {
                sb.FormatAppendLine("   // Only moisture");
                sb.FormatAppendLine("   SUPPORT SIMPLE SELECTION \"all_nodes# 988800\" DOF 2 VALUE 0.0");
            }
            else if (interval.OnlyTemperature)
            {
                sb.FormatAppendLine("   // Only temperature");
                sb.FormatAppendLine("   SUPPORT SIMPLE SELECTION \"all_nodes# 988800\" DOF 1 VALUE 0.0");
            }

            sb.AppendLine("   ;");
            return sb.ToString();
        }

        /// <summary>
        /// Chooses the suffix appended to a contact selection name. It is empty when the condition
        /// is selection-only and the geometry has a selection, when the geometry is a point, or
        /// when it is a surface with a macro element selection name. Otherwise it is "_&amp;T". For
        /// example, a curve on a condition that is not selection-only gets "_&amp;T".
        /// </summary>
        private string GetSuffix(GmObject geometry, AmCondition condition)
        {
            if (condition.CanAssignOnlyToSelection && geometry.AmSelection != null)
            {
                return string.Empty;
            }

            if (geometry.GmObjectType == GmObjectType.Point
                || geometry is GmSurface surface && surface.MacroElementSelectionName != null)
            {
                return string.Empty;
            }

            return "_&T";
        }

        #endregion

        #region Implemented interfaces:

        #region IDrawable:

        /// <summary>
        ///     Property that tells if Layer of object is visible.
        /// </summary>
        public bool IsLayerVisible => true;

        #endregion

        #region ISerializableObject:

        /// <summary>
        /// Spring load cases write no element, so they never appear in the saved project. Every
        /// other case writes one element named by the class's SerializeName attribute, with the
        /// base attributes before this class's own.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            if (LoadType == LoadType.Spring)
            {
                return;
            }
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);
            base.Serialize(writer);
            // Multiplier uses invariant formatting, so reading it back does not depend on culture.
            // The enum, bool and color values are written through ToString.
            writer.WriteAttributeString("Multiplier", Multiplier.ToInvariantString());
            writer.WriteAttributeString("LoadType", LoadType.ToString());
            writer.WriteAttributeString("LoadCategory", LoadCategory.ToString());
            writer.WriteAttributeString("ApplicationMethod", ApplicationMethod.ToString());
            writer.WriteAttributeString("ApplyInAllSubsteps", ApplyInAllSubsteps.ToString());
            writer.WriteAttributeString("Color", Color.ToString());

            // Conditions are written as comma-separated distinct ids and are omitted when there
            // are none. ConnectedLoadCase is likewise omitted when null. Only ids are stored, so
            // Link has to run after loading.
            if (_allConditions.Count > 0)
            {
                writer.WriteAttributeString(
                    "Conditions",
                    _allConditions.Select(c => c.Id)
                        .Distinct()
                        .ToArray()
                        .ToStringSeparatedByComma()
                );
            }

            if (ConnectedLoadCase != null)
            {
                writer.WriteAttributeString("ConnectedLoadCase", ConnectedLoadCase.Id.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a case written by Serialize. The parameterless constructor first picks a type and
        /// automatic name from DataCenter. DeserializeFrom and the attributes below then overwrite
        /// what they find. A missing or unparsable attribute leaves the constructor's value in
        /// place.
        /// </summary>
        public static AmLoadCase DeserializeFromProject(XElement element)
        {
            var loadCase = new AmLoadCase();
            loadCase.DeserializeFrom(element);

            var att = element.Attribute("LoadType");
            if (att != null && att.Value.TryParse(out LoadType loadType))
            {
                // LoadType is applied first, because its setter resets the substep flag, color and
                // application method. The saved values for those are read afterwards and take
                // precedence. Transport cases are locked on load.
                loadCase.LoadType = loadType;
                if (loadType == LoadType.Transport)
                {
                    loadCase.IsLocked = true;
                }
            }

            att = element.Attribute("Multiplier");
            if (att != null && att.Value.TryParse(out double m))
            {
                loadCase.Multiplier = m;
            }

            att = element.Attribute("LoadCategory");
            if (att != null && att.Value.TryParse(out LoadCategory loadCategory))
            {
                loadCase.LoadCategory = loadCategory;
            }

            att = element.Attribute("ApplicationMethod");
            if (att != null && att.Value.TryParse(out ApplicationMethod am))
            {
                // On a General case, a change to Total sets Multiplier to 1, replacing the value
                // read above.
                loadCase.ApplicationMethod = am;
            }

            att = element.Attribute("ApplyInAllSubsteps");
            if (att != null && att.Value.TryParse(out bool aias))
            {
                loadCase.ApplyInAllSubsteps = aias;
            }

            att = element.Attribute("Color");
            if (att != null && att.Value.TryParse(out Color color))
            {
                loadCase.Color = color;
            }

            // Conditions and the connected case are stored only as ids here; the references stay
            // empty until Link runs.
            att = element.Attribute("Conditions");
            if (att != null && att.Value.TryParseArraySeparatedByComma(out int[] cl))
            {
                loadCase._conditionLinkIds = cl;
            }

            att = element.Attribute("ConnectedLoadCase");
            if (att != null && att.Value.TryParse(out int clcid))
            {
                loadCase._connectedLoadCaseId = clcid;
            }

            return loadCase;
        }

        #endregion

        #region ILinked:

        /// <summary>
        ///     Links all outer relations (children + parents + brothers) of this instance.
        /// </summary>
        public void Link()
        {
            // Rebuilds the references from the id arrays. The list is cleared first, so when
            // TryFindEntities reports failure it stays empty instead of keeping old entries.
            _allConditions.Clear();
            if (FindHelper.TryFindEntities(_conditionLinkIds, DataCenter.Instance.AmConditions, out List<AmCondition> cl))
            {
                _allConditions = cl;
            }

            // The connected case is reset to null and set again only when its id is found.
            _connectedLoadCase = null;
            if (FindHelper.TryFindEntity(_connectedLoadCaseId, DataCenter.Instance.AmLoadCases, out AmLoadCase lc, MessageDisplayType.MLCenter, false))
            {
                _connectedLoadCase = lc;
            }

            // Both notifications are raised whether or not anything changed.
            RaisePropertyChanged(() => AllConditions);
            RaisePropertyChanged(() => ConnectedLoadCase);
   
        }

        /// <summary>
        ///     Updates id links that require updating. Should be called if some outer relation has changed.
        /// </summary>
        public void UpdateLinkIds()
        {
            // Copies the live references into the id fields, with 0 when there is no connected
            // case. Call it after any link change so that WithLinkIds clones and templates see the
            // current links.
            _conditionLinkIds = _allConditions.Select(c => c.Id).ToArray();
            _connectedLoadCaseId = _connectedLoadCase != null ? _connectedLoadCase.Id : 0;
        }

        #endregion

        #region ICreateClone<>:

        /// <summary>
        /// Delegates to the copy constructor. cloneType decides whether conditions and the
        /// connected case come along as references, as ids, or not at all.
        /// </summary>
        public AmLoadCase CreateClone(CloneTypes cloneType)
        {
            return new AmLoadCase(this, cloneType);
        }

        #endregion

        #endregion
    }
}
