/*
 * Backs the dialog that creates a new load case or edits an existing one, working on an AmLoadCase
 * held in the base class's Model. The parameterless constructor builds a fresh load case and
 * records a create script, while the other constructor wraps a given load case and validates it at
 * once. Each editable property writes into the load case, appends a matching edit script to the
 * ScriptManager history and raises change notifications for itself and for any property derived
 * from it. The lists of load types, load categories and application methods for the combo boxes
 * depend on the project's analysis type. When editing, the load types are further narrowed by the
 * conditions already attached to the load case.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Most state lives in the wrapped load case, not in this class, so the view model adds only
    /// the combo lists, the derived visibility and enabled flags, and the script recording.
    /// </summary>
    public sealed class AmLoadCaseViewModel : AmViewModel
    {
        #region Private fields

        /// <summary>
        /// Stays null if the analysis type matches no case in PrepareLoadTypes and, when editing,
        /// the load case has no conditions.
        /// </summary>
        private List<LocalizedEnumItem> _loadTypes;
        /// <summary>
        /// Stays null if the analysis type matches no case in PrepareLoadCategories.
        /// </summary>
        private List<LocalizedEnumItem> _loadCategories;
        /// <summary>
        /// Every localized ApplicationMethod value, with no filtering by analysis type.
        /// </summary>
        private List<LocalizedEnumItem> _applicationMethods;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creation constructor; it passes false to the base constructor, where the editing
        /// constructor passes true.
        /// </summary>
        public AmLoadCaseViewModel()
            : base(false)
        {
            // ViewModel is used for load case creation
            Model = new AmLoadCase(true);

            // LoadCase reads Model, so Model must be assigned before the create script is
            // generated from it.
            string script = LoadCaseCreateCommand.Instance.ToScript(LoadCase);

            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            DialogTitle = Analysis.NewLoadCaseHdr;
            // A new load case has no conditions yet, so only the analysis-type filter limits its
            // load types.
            PrepareLoadTypes();
            PrepareLoadCategories();
            _applicationMethods = typeof(ApplicationMethod).GetLocalized().ToList();

            // SetRules and SetLabels read from LoadCase, so they must run after Model is assigned.
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Editing constructor; unlike the creation path, it records no create script.
        /// </summary>
        public AmLoadCaseViewModel(AmLoadCase loadCase)
            : base(true)
        {
            // ViewModel is used for load case editing
            Model = loadCase;

            DialogTitle = string.Format(Analysis.EditLoadCaseHdrFmt, loadCase.Id);
            // Uses the conditions already attached to this load case to restrict which load types
            // can be chosen.
            PrepareEnumsForEditing();
            PrepareLoadCategories();

            _applicationMethods = typeof(ApplicationMethod).GetLocalized().ToList();

            SetRules();
            SetLabels();

            // Runs after SetRules so that an existing load case shows its validation state as soon
            // as the dialog opens.
            ValidateAll();
        }

        #endregion

        #region Properties

        public AmLoadCase LoadCase
        {
            // The as cast yields null, not an exception, when Model is not an AmLoadCase, and
            // every other property dereferences this result.
            get { return Model as AmLoadCase; }
        }

        public List<LocalizedEnumItem> LoadTypes
        {
            get { return _loadTypes; }
        }

        public List<LocalizedEnumItem> LoadCategories
        {
            get { return _loadCategories; }
        }

        public List<LocalizedEnumItem> ApplicationMethods
        {
            get { return _applicationMethods; }
        }

        public bool AutomaticName
        {
            get { return LoadCase.AutomaticName; }
            set
            {
                if (LoadCase.AutomaticName != value)
                {
                    LoadCase.AutomaticName = value;

                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "AutomaticName", value));

                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Turning the flag on assigns through the Name setter, so the generated name
                    // is still validated and records its own script after the AutomaticName
                    // script.
                    if (value)
                    {
                        Name = LoadCase.GetAutomaticName();
                    }

                    RaisePropertyChanged();
                }
            }
        }

        public string Name
        {
            get { return LoadCase.Name; }
            set
            {
                // Unchanged names record nothing, so re-entering the current value adds no script.
                if (LoadCase.Name != value)
                {
                    // A rejected name leaves the load case untouched and records no script, so the
                    // getter keeps returning the previous name.
                    if (!ValidateName(value, DataCenter.Instance.AmLoadCases))
                    {
                        return;
                    }

                    // Here the script is built before the name is stored, the reverse of the order
                    // in the other setters.
                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "Name", value));

                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    LoadCase.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public string Description
        {
            get { return LoadCase.Description; }
            set
            {
                if (LoadCase.Description != value)
                {
                    LoadCase.Description = value;

                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "Description", value));

                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// Shown only for Dynamic and Creep analyses, and collapsed for every other analysis type.
        /// </summary>
        public Visibility SubstepsVisibility
        {
            get
            {
                return PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Dynamic || PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Creep ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Both this and MultiplierVisibility collapse only for the InitialCondition load type.
        /// </summary>
        public Visibility InitialConditionsVisibility
        {
            get
            {
                return (LoadType == LoadType.InitialCondition) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility MultiplierVisibility
        {
            get
            {
                return (LoadType == LoadType.InitialCondition) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Disabled only for Prestressing; every other load type allows the setting.
        /// </summary>
        public bool ApplyInSubstepEnabled
        {
            get
            {
                return !(LoadType == LoadType.Prestressing);
            }
        }

        /// <summary>
        /// Enabled only while the load case has no conditions, and then only for Prestressing in
        /// any analysis, Temperature in a Static analysis or Forces in a Dynamic analysis. For
        /// example, Forces in a Static analysis gives false, and so does Prestressing once one
        /// condition is attached.
        /// </summary>
        public bool ApplicationMethodEnabled
        {
            get
            {
                var conditions = LoadCase.AllConditions;

                if (conditions.Count() == 0)
                {
                    if (LoadType == LoadType.Prestressing)
                    {
                        return true;
                    }
                    else
                    {
                        if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Static)
                        {
                            if (LoadType == LoadType.Temperature)
                            {
                                return true;
                            }
                        }
                        else if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Dynamic)
                        {
                            if (LoadType == LoadType.Forces)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The multiplier is editable only when the application method is Incremental, which is why
        /// the ApplicationMethod and LoadType setters also raise this property.
        /// </summary>
        public bool MultiplierEnabled
        {
            get
            {
                return ApplicationMethod == ApplicationMethod.Incremental;
            }
        }

        public int Id
        {
            get { return LoadCase.Id; }
        }

        /// <summary>
        /// Setting a load type may trigger up to three scripts in this order: a rename through
        /// Name, the LoadType edit, then a category change through LoadCategory.
        /// </summary>
        public LoadType LoadType
        {
            get { return LoadCase.LoadType; }
            set
            {
                if (LoadCase.LoadType != value)
                {
                    LoadCase.LoadType = value;

                    // The new name is built from the load type's name and the names of all
                    // existing load cases, and it passes through the Name setter, so its
                    // validation and script apply too.
                    if (AutomaticName)
                    {
                        Name = NamesHelper.GetSuitableName(value.GetName(),
                            DataCenter.Instance.AmLoadCases.Select(lc => lc.Name));
                    }

                    string script = LoadCaseEditCommand.Instance.ToScript(
                        new Tuple<AmLoadCase, string, object>(LoadCase, "LoadType", value));

                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Goes through the LoadCategory setter, so a script is recorded only when the
                    // suggested category differs from the current one.
                    LoadCategory = AmLoadCaseConstants.SuggestedCategory(value);

                    // Refreshes every binding whose value or enabled and visible state is read
                    // from LoadType, while ApplicationMethod, ApplyInAllSubsteps and Multiplier
                    // are also re-read from the load case.
                    RaisePropertyChanged(() => LoadType);
                    RaisePropertyChanged(() => ApplicationMethod);
                    RaisePropertyChanged(() => ApplicationMethodEnabled);
                    RaisePropertyChanged(() => InitialConditionsVisibility);
                    RaisePropertyChanged(() => MultiplierVisibility);
                    RaisePropertyChanged(() => ApplyInAllSubsteps);
                    RaisePropertyChanged(() => ApplyInSubstepEnabled);
                    RaisePropertyChanged(() => Multiplier);
                    RaisePropertyChanged(() => MultiplierEnabled);
                }
            }
        }

        public LoadCategory LoadCategory
        {
            get { return LoadCase.LoadCategory; }
            set
            {
                if (LoadCase.LoadCategory != value)
                {
                    LoadCase.LoadCategory = value;

                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "LoadCategory", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => LoadCategory);
                }
            }
        }

        public ApplicationMethod ApplicationMethod
        {
            get { return LoadCase.ApplicationMethod; }
            set
            {
                if (LoadCase.ApplicationMethod != value)
                {
                    LoadCase.ApplicationMethod = value;

                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "ApplicationMethod", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // MultiplierEnabled depends on this value, so it is raised together with
                    // Multiplier.
                    RaisePropertyChanged(() => ApplicationMethod);
                    RaisePropertyChanged(() => Multiplier);
                    RaisePropertyChanged(() => MultiplierEnabled);
                }
            }
        }

        public double Multiplier
        {
            get { return LoadCase.Multiplier; }
            set
            {
                // Values are compared with exact double equality, so any value that differs in any
                // bit is stored and scripted.
                if (LoadCase.Multiplier != value)
                {
                    LoadCase.Multiplier = value;

                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "Multiplier", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Multiplier);
                }
            }
        }

        public bool ApplyInAllSubsteps
        {
            get { return LoadCase.ApplyInAllSubsteps; }
            set
            {
                if (LoadCase.ApplyInAllSubsteps != value)
                {
                    LoadCase.ApplyInAllSubsteps = value;

                    string script = LoadCaseEditCommand.Instance.ToScript(new Tuple<AmLoadCase, string, object>(LoadCase, "ApplyInAllSubsteps", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ApplyInAllSubsteps);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Picks the load type filter for the current analysis type; an unmatched analysis type
        /// leaves _loadTypes as it was.
        /// </summary>
        private void PrepareLoadTypes()
        {
            switch (PreProject.Instance.AnalysisType)
            {
                case AtenaStudio.Common.AnalysisType.Static:
                    _loadTypes = typeof(LoadType).GetLocalized(AmLoadCaseConstants.LoadTypesFilterStatic).ToList();
                    break;
                case AtenaStudio.Common.AnalysisType.Dynamic:
                    _loadTypes = typeof(LoadType).GetLocalized(AmLoadCaseConstants.LoadTypesFilterDynamic).ToList();
                    break;
                case AtenaStudio.Common.AnalysisType.Creep:
                    _loadTypes = typeof(LoadType).GetLocalized(AmLoadCaseConstants.LoadTypesFilterCreep).ToList();
                    break;
                case AtenaStudio.Common.AnalysisType.Transport:
                    _loadTypes = typeof(LoadType).GetLocalized(AmLoadCaseConstants.LoadTypesFilterTransport).ToList();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With no conditions, this falls back to the plain analysis-type filter. Otherwise it
        /// offers Prestressing plus the first load type whose filter contains the type of every
        /// attached condition. If all conditions fit the body force filter, the list is
        /// Prestressing and BodyForce.
        /// </summary>
        private void PrepareEnumsForEditing()
        {
            // Conditions are matched to this load case with ==. ToList runs the query once, so the
            // chain of All checks below does not re-scan DataCenter each time.
            var conditions = DataCenter.Instance.AmConditions.Where(c => (c.LoadCase == LoadCase)).ToList();

            if (conditions.Count() == 0)
            {
                PrepareLoadTypes();
                return;
            }

            var values = new List<LoadType> { LoadType.Prestressing };

            // The filters hold integers, so each ConditionType is cast to int before the lookup.
            // The checks run in a fixed order and the first full match wins, so condition types
            // that fit several filters resolve to the earliest one.
            if (conditions.All(c => AmConditionConstants.ConditionTypeFilterBodyForce.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.BodyForce);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterSupports.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Supports);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterForcesIncremental.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Forces);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterPrescribedDeformation.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.PrescribedDeformation);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterTemperatureIncremental.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Temperature);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterShrinkage.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Shrinkage);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterPrestressing.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Prestressing);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterHumidity.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Humidity);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterASR.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.ASR);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterCorrosion.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Corrosion);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterFire.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Fire);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterTemperatureBoundary.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.TemperatureBoundary);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterSnow.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Snow);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterWind.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.Wind);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterInitialCondition.Contains((int)c.ConditionType)))
            {
                values.Add(LoadType.InitialCondition);
            }
            else if (conditions.All(c => AmConditionConstants.ConditionTypeFilterNATM.Contains((int)c.ConditionType)))
            {
                // NATM conditions open two load types at once, ULS and SLS.
                values.AddRange(new LoadType[] { LoadType.ULS, LoadType.SLS });
            }

            // If no filter matched, the list holds only Prestressing.
            _loadTypes = typeof(LoadType).GetLocalized(values).ToList();
        }

        /// <summary>
        /// Same switch as PrepareLoadTypes but over load categories, and it is not narrowed by
        /// conditions when editing; an unmatched analysis type leaves _loadCategories unchanged.
        /// </summary>
        private void PrepareLoadCategories()
        {
            switch (PreProject.Instance.AnalysisType)
            {
                case AtenaStudio.Common.AnalysisType.Dynamic:
                    _loadCategories = typeof(LoadCategory).GetLocalized(AmLoadCaseConstants.LoadCategoriesFilterDynamic).ToList();
                    break;
                case AtenaStudio.Common.AnalysisType.Static:
                    _loadCategories = typeof(LoadCategory).GetLocalized(AmLoadCaseConstants.LoadCategoriesFilterStatic).ToList();
                    break;
                case AtenaStudio.Common.AnalysisType.Transport:
                    _loadCategories = typeof(LoadCategory).GetLocalized(AmLoadCaseConstants.LoadCategoriesFilterTransport).ToList();
                    break;
                case AtenaStudio.Common.AnalysisType.Creep:
                    _loadCategories = typeof(LoadCategory).GetLocalized(AmLoadCaseConstants.LoadCategoriesFilterCreep).ToList();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The base class validates against the load case's own Rules, so these rules must be set
        /// before ValidateAll runs.
        /// </summary>
        protected override void SetRules()
        {
            _rules = LoadCase.Rules;
        }

        /// <summary>
        /// Property labels also come from the load case itself.
        /// </summary>
        protected override void SetLabels()
        {
            _propertyLabels = LoadCase.PropertyLabels;
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// Only forwards to the base handler and adds no behaviour of its own.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
        }

        #endregion
    }
}
