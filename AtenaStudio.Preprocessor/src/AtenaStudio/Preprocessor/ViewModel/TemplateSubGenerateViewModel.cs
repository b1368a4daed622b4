/*
 * Lets the user pick and edit the sub-generator chosen for one generator parameter of a templated
 * project entity. Available names come from the parent object's SubGenerators, filtered to the
 * parameter's sub-name and ordered by display priority. After construction, choosing a name runs
 * the Set command that matches the entity kind. Parameter and grid-row edits are turned into
 * script text by the matching Edit command and added to script history.
 * Save/RestoreAvailableSubGenerators snapshot cloned generators so edits can be rolled back, and
 * the validation overrides check only visible parameters of the selected sub-generator.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.XPath;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class TemplateSubGenerateViewModel<T>
        : TemplateAbstractViewModel<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Events

        /// <summary>
        /// Raised with the previously selected name after each selection change, before the
        /// SelectedSubGenerator notification.
        /// </summary>
        public event Action<string> SubGeneratorContentChanged;

        #endregion // Events

        #region Property Fields

        /// <summary>
        /// Snapshot for rollback, keyed by TemplatesManager.GetGenOrSubGenKey(prototype, name) and
        /// holding clones of the parent's sub-generators.
        /// </summary>
        private Dictionary<string, TemplateGenerator<T>> _savedAvailableSubGenerators;
        private GeneratorTemplateParameter<T> _parameter;
        /// <summary>
        /// True only while the constructor assigns the first selection, so the setter stores the
        /// name instead of running a Set command.
        /// </summary>
        private bool _initializing;

        private string _selectedSubGenerator;

        #endregion // Property Fields

        #region Properties

        public T ParentObject
        {
            get => _parameter.ParentObject;
        }
        /// <summary>
        /// Uses "as", so this is null when the parent does not implement
        /// IHasTemplateSubGenerators&lt;T&gt;. Every member below dereferences it.
        /// </summary>
        public IHasTemplateSubGenerators<T> ParentObjectWithSubGenerators
        {
            get => ParentObject as IHasTemplateSubGenerators<T>;
        }

        public string Title
        {
            get
            {
                if (IsMaterial)
                {
                    return "Sub-generate material";
                }
                else if (IsREType)
                {
                    return "Sub-generate reinforcing element type";
                }
                else if (IsBEType)
                {
                    return "Sub-generate building element type";
                }
                else if (IsAmCondition)
                {
                    return "Sub-generate boundary condition";
                }
                else if (IsAmInterval)
                {
                    return "Sub-generate boundary condition";
                }
                else if (IsAmTask)
                {
                    return "Sub-generate task";
                }
                else if (IsPlugin)
                {
                    return "Sub-generate plugin";
                }
                // Reached for any entity kind without a title.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Parts bound to this are hidden for plugins and shown for every other entity kind.
        /// </summary>
        public Visibility CollapsedForPluginVisibility
        {
            get => IsPlugin ? Visibility.Collapsed : Visibility.Visible;
        }

        public string ParameterName
        {
            get => _parameter.Name;
        }

        public string Prototype
        {
            get => _parameter.ParentObject.Prototype;
        }
        public string SubGeneratorSubName
        {
            get => _parameter.GeneratorSubName;
        }

        public string[] AvailableSubGenerators { get; private set; }

        public string SelectedSubGenerator
        {
            get => _selectedSubGenerator;
            set
            {
                // Equal values are ignored. If the parameter's GeneratorName is null at
                // construction, the field is already null, so nothing runs or is raised.
                if (_selectedSubGenerator != value)
                {
                    string oldValue = _selectedSubGenerator;
                    _selectedSubGenerator = value;
                    if (!_initializing)
                    {
                        // The Set command receives the parameter together with the new name. The
                        // first matching kind flag picks the command, and no kind flag throws.
                        Tuple<GeneratorTemplateParameter<T>, string> parameters = new Tuple<GeneratorTemplateParameter<T>, string>(_parameter, SelectedSubGenerator);
                        if (IsMaterial)
                        {
                            MaterialSubGeneratorSetCommand.Instance.Execute(parameters);
                        }
                        else if (IsElementType)
                        {
                            ElementTypeSubGeneratorSetCommand.Instance.Execute(parameters);
                        }
                        else if (IsAmCondition)
                        {
                            BoundaryConditionSubGeneratorSetCommand.Instance.Execute(parameters);
                        }
                        else if (IsAmInterval)
                        {
                            IntervalSubGeneratorSetCommand.Instance.Execute(parameters);
                        }
                        else if (IsAmTask)
                        {
                            TaskSubGeneratorSetCommand.Instance.Execute(parameters);
                        }
                        else if (IsPlugin)
                        {
                            PluginSubGeneratorSetCommand.Instance.Execute(parameters);
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                    else
                    {
                        // During construction the parameter receives back the value it already
                        // supplied.
                        _parameter.GeneratorName = SelectedSubGenerator;
                    }
                    // During construction oldValue is null, and no handler can be attached yet.
                    SubGeneratorContentChanged?.Invoke(oldValue);
                    RaisePropertyChanged(nameof(SelectedSubGenerator), true);
                }
            }
        }

        #endregion // Properties

        #region Methods

        #region Constructor

        public TemplateSubGenerateViewModel(GeneratorTemplateParameter<T> parameter)
        {
            _initializing = true;
            _savedAvailableSubGenerators = new Dictionary<string, TemplateGenerator<T>>();
            _parameter = parameter;
            // Must run between the two flag assignments so the setter takes the initialization
            // branch.
            SelectedSubGenerator = parameter.GeneratorName;
            _initializing = false;

            // Runs after selection and needs a parent that implements
            // IHasTemplateSubGenerators<T>.
            updateAvailableSubGenerators();
        }

        #endregion // Constructor

        #region ViewModel

        private void updateAvailableSubGenerators()
        {
            // Keeps sub-generators whose SubName equals the parameter's sub-name and sorts them on
            // negated priority, giving highest first. E.g. priorities 1, 5, 3 yield the order 5,
            // 3, 1, and equal priorities keep their enumeration order because OrderBy is stable.
            AvailableSubGenerators = ParentObjectWithSubGenerators.SubGenerators.Values.Where(subGen => subGen.SubName == SubGeneratorSubName).OrderBy(g => -g.DisplayPriority).Select(subGen => subGen.Name).ToArray();
            RaisePropertyChanged(nameof(AvailableSubGenerators), true);
        }

        protected override bool HasValidationErrors(out IEnumerable<TemplateParameter<T>> parameters)
        {
            // Looks up the selected sub-generator by the same prototype-and-name key used
            // everywhere in this class.
            string templateGenKey = TemplatesManager.GetGenOrSubGenKey(ParentObject.Prototype, SelectedSubGenerator);
            TemplateGenerator<T> subGenerator = ParentObjectWithSubGenerators.SubGenerators[templateGenKey];
            // A parameter counts only if it is visible, its tab section is visible, and IsValid is
            // false. The result is true when at least one such parameter exists.
            parameters = subGenerator.Parameters.Values.Where(parameter => parameter.Visibility == Visibility.Visible &&
                subGenerator.TabSections[parameter.TabSection].Visibility == Visibility.Visible && parameter.IsValid == false);
            return parameters != null && parameters.Count() > 0;
        }

        protected override bool HasValidationWarnings(out IEnumerable<TemplateParameter<T>> parameters)
        {
            string templateGenKey = TemplatesManager.GetGenOrSubGenKey(ParentObject.Prototype, SelectedSubGenerator);
            TemplateGenerator<T> subGenerator = ParentObjectWithSubGenerators.SubGenerators[templateGenKey];
            // Same filter as the error check, but tests IsStandardValid so standard-range warnings
            // are reported separately from errors.
            parameters = subGenerator.Parameters.Values.Where(parameter => parameter.Visibility == Visibility.Visible &&
                subGenerator.TabSections[parameter.TabSection].Visibility == Visibility.Visible && parameter.IsStandardValid == false);
            return parameters != null && parameters.Count() > 0;
        }

        #endregion // ViewModel

        public void SaveAvailableSubGenerators()
        {
            // With nothing selected, the earlier snapshot is kept untouched.
            if (string.IsNullOrEmpty(SelectedSubGenerator))
            {
                return;
            }
            _savedAvailableSubGenerators.Clear();
            foreach (string availableSubGenerator in AvailableSubGenerators)
            {
                string key = TemplatesManager.GetGenOrSubGenKey(Prototype, availableSubGenerator);
                TemplateGenerator<T> generator = ParentObjectWithSubGenerators.SubGenerators[key];

                // Each clone is made against ParentObject and replaces any earlier snapshot entry
                // under the same key.
                TemplateGenerator<T> clone = generator.Clone(ParentObject);
                _savedAvailableSubGenerators[key] = clone;
            }
        }

        public void RestoreAvailableSubGenerators()
        {
            if (string.IsNullOrEmpty(SelectedSubGenerator))
            {
                return;
            }
            // Writes each saved clone back under its key. Sub-generators absent from the snapshot
            // are left as they are, and the snapshot itself is kept.
            foreach (KeyValuePair<string, TemplateGenerator<T>> availableSubGenerator in _savedAvailableSubGenerators)
            {
                string key = availableSubGenerator.Key;
                ParentObjectWithSubGenerators.SubGenerators[key] = availableSubGenerator.Value;
            }
        }

        public void ReactOnParameterChanged(TemplateParameter<T> parameter, object value, string unit)
        {
            // if we are executing a script, do nothing.
            if (ActiveState.ExecutingScript)
            {
                return;
            }

            string generatorKey = TemplatesManager.GetGenOrSubGenKey(Prototype, SelectedSubGenerator);
            TemplateGenerator<T> generator = ParentObjectWithSubGenerators.SubGenerators[generatorKey];

            string script = null;
            // IsAssignableFrom is true when the listed class is T or derives from or implements T.
            // The first matching branch wins, so branch order matters if T is a shared base type.
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                // Each Edit command receives the generator, the parameter, the value as an
                // invariant string and the unit.
                script = MaterialSubGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>(generator, parameter, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.ElementTypes.ElementType)))
            {
                script = ElementTypeSubGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>(generator, parameter, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmCondition)))
            {
                script = BoundaryConditionSubGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>(generator, parameter, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmInterval)))
            {
                script = IntervalSubGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>(generator, parameter, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmTask)))
            {
                script = TaskSubGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>(generator, parameter, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
            {
                script = PluginSubGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>(generator, parameter, value.ToInvariantString(), unit));
            }
            else
            {
                throw new NotImplementedException();
            }

            // The script is only recorded in history; this method does not execute it.
            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        public void ReactOnGridRowChanged(TemplateParameter<T> parameter, int index, object value, string unit)
        {
            string generatorKey = TemplatesManager.GetGenOrSubGenKey(Prototype, SelectedSubGenerator);
            TemplateGenerator<T> generator = ParentObjectWithSubGenerators.SubGenerators[generatorKey];

            string script = null;
            // Grid-row edits are handled only for materials, plugins and tasks; any other T
            // throws.
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                // Like a parameter edit, but the row index is passed along so the script targets
                // one grid row.
                script = MaterialSubGeneratorGridRowEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, int, string, string>(generator, parameter, index, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
            {
                script = PluginSubGeneratorGridRowEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, int, string, string>(generator, parameter, index, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmTask)))
            {
                script = TaskSubGeneratorGridRowEditCommand.Instance.ToScript(new Tuple<TemplateGenerator<T>, TemplateParameter<T>, int, string, string>(generator, parameter, index, value.ToInvariantString(), unit));
            }
            else
            {
                throw new NotImplementedException();
            }
            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        #endregion // Methods
    }
}
