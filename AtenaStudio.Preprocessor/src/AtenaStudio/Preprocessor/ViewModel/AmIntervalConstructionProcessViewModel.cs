/*
 * Binds one AmIntervalConstructionProcess of an interval to the UI, letting the user pick a base
 * element type, an action and, for type-changing actions, a second element type. Choices are kept
 * consistent by recomputation: the alternative types are rebuilt from DataCenter whenever the base
 * type or action changes. The offered actions shrink to a short list when the base type has no
 * alternatives. Every setter writes the model, appends a script line through
 * IntervalConstructionProcessEditCommand to the ScriptManager history and raises notifications,
 * which the view model's own handler turns into validation against the model's rules.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmIntervalConstructionProcessViewModel: ValidatedObject
    {
        /// <summary>
        /// Action values offered when the base type has no alternative to switch to; any other
        /// action is then set to Deactivate through the setter of Action.
        /// </summary>
        private static List<int> ConstructionProcessFiltr = new List<int>() { (int)ConstructionProcessType.Inactivate, (int)ConstructionProcessType.Activate, 4 };

        #region Constructors

        /// <summary>
        /// Builds a new process from the element type that GetAvailableAllElementTypes selects.
        /// Order matters: BaseElementType reads the model, so the model must exist before the
        /// alternatives are built, and the action list needs those alternatives. A possible Action
        /// reset during GetConstructionProcess happens before the handler is attached, so it
        /// records a script line but triggers no validation.
        /// </summary>
        public AmIntervalConstructionProcessViewModel(AmIntervalViewModel parentIntervalVM)
        {
            IntervalVM = parentIntervalVM;

            AvailableBaseElementTypes = ElementType.GetAvailableAllElementTypes(out ElementType SelectedElementType);
            ConstructionProcess = new AmIntervalConstructionProcess(parentIntervalVM.Interval, SelectedElementType);
            AvailableAnotherElementTypes = GetAvailableAnotherElementType(BaseElementType);

            AvailableActions = GetConstructionProcess();
            SetRules();
            SetLabels();

            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Wraps an existing process and discards the type selected by GetAvailableAllElementTypes,
        /// since the model already has its base type. The stored Action can still be reset here
        /// when its base type has no alternatives.
        /// </summary>
        public AmIntervalConstructionProcessViewModel(AmIntervalViewModel parentIntervalVM, AmIntervalConstructionProcess cp)
        {
            IntervalVM = parentIntervalVM;
            ConstructionProcess = cp;
            AvailableBaseElementTypes = ElementType.GetAvailableAllElementTypes(out ElementType selectElType);
            AvailableAnotherElementTypes = GetAvailableAnotherElementType(BaseElementType);
            AvailableActions = GetConstructionProcess();
            SetRules();
            SetLabels();

            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Properties

        public AmIntervalViewModel IntervalVM { get; private set; }
        public AmIntervalConstructionProcess ConstructionProcess { get; private set; }

        public bool ActivateRow
        {
            get { return ConstructionProcess.ActivateRow; }
            set
            {
                if (ConstructionProcess.ActivateRow != value)
                {
                    ConstructionProcess.ActivateRow = value;
                    // The script stores the target, property name and value as a tuple. For
                    // element types only the Name goes in, for actions the enum value, and for the
                    // flag and step the plain value.
                    string script = IntervalConstructionProcessEditCommand.Instance.ToScript(
                             new Tuple<AmIntervalConstructionProcess, string, object>(
                                 ConstructionProcess, "ActivateRow", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The dependent properties are re-announced so their bindings re-read after
                    // the row is switched.
                    RaisePropertyChanged(() => BaseElementType);
                    RaisePropertyChanged(() => AnotherElementType);
                    RaisePropertyChanged(() => DoBeforeStep);
                    RaisePropertyChanged(() => ActivateRow);
                }
            }
        }

        public List<object> AvailableBaseElementTypes { get; private set; }

        public ElementType BaseElementType
        {
            get { return ConstructionProcess.BaseElementType; }
            set
            {
                // Null selections are ignored, so this setter never gives the model a null base
                // type.
                if ((ConstructionProcess.BaseElementType != value) && (value != null))
                {
                    ConstructionProcess.BaseElementType = value;
                    // Alternatives are rebuilt before actions because GetConstructionProcess
                    // counts them. If the new type has none, Action may be set to Inactivate here,
                    // which writes its own script line before the base type line below.
                    AvailableAnotherElementTypes = GetAvailableAnotherElementType(BaseElementType);
                    AvailableActions = GetConstructionProcess();
                    string script = IntervalConstructionProcessEditCommand.Instance.ToScript(
                                    new Tuple<AmIntervalConstructionProcess, string, object>(
                                        ConstructionProcess, "BaseElementType", value.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // AvailableAnotherElementTypes and AvailableActions were replaced with new
                    // lists, so they and the values chosen from them are re-announced.
                    RaisePropertyChanged(() => BaseElementType);
                    RaisePropertyChanged(() => AvailableAnotherElementTypes);
                    RaisePropertyChanged(() => AnotherElementType);
                    RaisePropertyChanged(() => AvailableActions);
                    RaisePropertyChanged(() => Action);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableActions { get; private set; }

        public ConstructionProcessType Action
        {
            get { return ConstructionProcess.Action; }
            set
            {
                if (ConstructionProcess.Action != value)
                {
                    ConstructionProcess.Action = value;
                    // The alternatives list is rebuilt from the unchanged base type, giving a
                    // fresh list instance. The action list is not recomputed here.
                    AvailableAnotherElementTypes = GetAvailableAnotherElementType(BaseElementType);
                    string script = IntervalConstructionProcessEditCommand.Instance.ToScript(
                                    new Tuple<AmIntervalConstructionProcess, string, object>(
                                        ConstructionProcess, "Action", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => BaseElementType);
                    RaisePropertyChanged(() => AnotherElementType);
                    // AnotherElementTypeVisibility depends on Action, so it must be re-announced
                    // for the second type to show or hide.
                    RaisePropertyChanged(() => AnotherElementTypeVisibility);
                    RaisePropertyChanged(() => AvailableAnotherElementTypes);
                    RaisePropertyChanged(() => Action);
                }
            }
        }

        public List<object> AvailableAnotherElementTypes { get; private set; }

        public ElementType AnotherElementType
        {
            get { return ConstructionProcess.AnotherElementType; }
            set
            {
                // Ignores null like the base type setter. The chosen type is not checked against
                // AvailableAnotherElementTypes.
                if ((ConstructionProcess.AnotherElementType != value) && (value != null))
                {
                    ConstructionProcess.AnotherElementType = value;
                    string script = IntervalConstructionProcessEditCommand.Instance.ToScript(
                                    new Tuple<AmIntervalConstructionProcess, string, object>(
                                        ConstructionProcess, "AnotherElementType", value.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => AnotherElementType);
                }
            }
        }

        public int DoBeforeStep
        {
            get { return ConstructionProcess.DoBeforeStep; }
            set
            {
                // The setter enforces no range itself; any check comes from the model's rules
                // during validation.
                if (ConstructionProcess.DoBeforeStep != value)
                {
                    ConstructionProcess.DoBeforeStep = value;
                    string script = IntervalConstructionProcessEditCommand.Instance.ToScript(
                             new Tuple<AmIntervalConstructionProcess, string, object>(
                                 ConstructionProcess, "DoBeforeStep", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => AnotherElementType);
                    RaisePropertyChanged(() => BaseElementType);
                    RaisePropertyChanged(() => DoBeforeStep);
                }
            }
        }

        /// <summary>
        /// The second element type only applies to ChangeElementType and ChangeElementTypeAndReset
        /// (the actions the INP writer takes it for); every other action hides it.
        /// </summary>
        public Visibility AnotherElementTypeVisibility
        {
            get
            {
                if ((Action == ConstructionProcessType.ChangeElementType) || (Action == ConstructionProcessType.ChangeElementTypeAndReset))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Needs AvailableAnotherElementTypes already filled for the current base type, so callers
        /// must compute that list first. The count includes the group label when one was added, so
        /// with a label at least one real alternative type is needed to get the full action list.
        /// Otherwise an action outside the short list is reset through its setter, which records a
        /// script line and raises notifications as a side effect of building the list.
        /// </summary>
        private List<LocalizedEnumItem> GetConstructionProcess()
        {
            if (AvailableAnotherElementTypes?.Count() > 1)
                return typeof(ConstructionProcessType).GetLocalized().ToList();
            else
            {
                // Runs through the Action setter, so even a constructor call can add a script
                // entry when the current action is not in the short list.
                if (!ConstructionProcessFiltr.Contains((int)Action))
                    Action = ConstructionProcessType.Inactivate;
                return typeof(ConstructionProcessType).GetLocalized(ConstructionProcessFiltr.AsEnumerable()).ToList();
            }
        }

        /// <summary>
        /// Starts the list with a group label for the base type's kind, tested in the order BEType,
        /// REType, SpringType, InterfaceType. It then adds every DataCenter type with a different
        /// Name but the same main type and geometry type. Example: a BEType base with two matching
        /// types gives three entries, enough for the full action list, while with no match only the
        /// label remains. A base of none of these kinds gets no label. The local list shadows the
        /// property, which this method never writes.
        /// </summary>
        private List<object> GetAvailableAnotherElementType(ElementType SelectedBaseElementType)
        {
            var AvailableAnotherElementTypes = new List<object>();

            if (SelectedBaseElementType is BEType)
                AvailableAnotherElementTypes.Add(new ElementTypeGroupLabel("__/BETypes/__"));
            else if (SelectedBaseElementType is REType)
                AvailableAnotherElementTypes.Add(new ElementTypeGroupLabel("__/REType/__"));
            else if (SelectedBaseElementType is SpringType)
                AvailableAnotherElementTypes.Add(new ElementTypeGroupLabel("__/SpringTypes/__"));
            else if (SelectedBaseElementType is InterfaceType)
                AvailableAnotherElementTypes.Add(new ElementTypeGroupLabel("__/InterfaceTypes/__"));

            AvailableAnotherElementTypes.AddRange(
                                        DataCenter.Instance.ElementTypes.
                                        Where(elType => elType.Name != SelectedBaseElementType.Name &&
                                                        elType.ElementMainType == SelectedBaseElementType.ElementMainType &&
                                                        elType.Geometry.GeometryType == SelectedBaseElementType.Geometry.GeometryType).
                                        Cast<object>().ToList());

            return AvailableAnotherElementTypes;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasErrors notifications are skipped so that reporting errors starts no further
            // validation.
            if (e.PropertyName == "HasErrors")
                return;
            Validate(e.PropertyName);
        }

        /// <summary>
        /// ActiveState.ValidatedObject points at the model only while the base check runs. This
        /// lets the rules read the construction process instead of this view model.
        /// </summary>
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            ActiveState.ValidatedObject = ConstructionProcess;
            var res = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;
            return res;
        }

        /// <summary>
        /// Rules and labels come from the model, so validation follows the process's own
        /// definitions.
        /// </summary>
        protected override void SetRules()
        {
            _rules = ConstructionProcess.Rules;
        }

        protected override void SetLabels()
        {
            _propertyLabels = ConstructionProcess.PropertyLabels;
        }

        #endregion

    }
}
