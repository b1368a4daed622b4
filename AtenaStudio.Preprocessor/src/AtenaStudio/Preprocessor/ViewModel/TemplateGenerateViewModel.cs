/*
 * Lets the user pick a prototype and a generator for a material or analysis task and edit the
 * generator's parameters. Choosing either one runs the matching generator-set command.
 * ParentObject is then re-read from ActiveState.TemplatedObject and GeneratorContentChanged is
 * raised. The generator list depends on the selected prototype, so a prototype change rebuilds it
 * first. Parameter and grid edits are turned into script text and added to the script history. OK
 * checks validation and asks for confirmation before modified data would be overwritten.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using AtenaStudio.Preprocessor.Data.Scripting;

using ContextMenu = System.Windows.Controls.ContextMenu;
using CheckBox = System.Windows.Controls.CheckBox;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;
using CheckBoxesControl = System.Windows.Controls.CheckBox;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Only Material and AmTask are handled; any other T throws NotImplementedException in the
    /// type-dependent members.
    /// </summary>
    public class TemplateGenerateViewModel<T> : TemplateAbstractViewModel<T>
        where T : IProjectEntity, ITemplated<T>
    {
        private string _selectedPrototype;
        private string _selectedGenerator;

        public event Action GeneratorContentChanged;

        /// <summary>
        /// Order matters: _selectedGenerator and _selectedPrototype are set before
        /// updateAvailableGenerators. That method filters by the prototype and keeps the current
        /// generator if it is listed.
        /// </summary>
        public TemplateGenerateViewModel(TemplateGenerator<T> generator)
        {
            this.ParentObject = generator.ParentObject;
            this._selectedPrototype = this.ParentObject.Prototype;
            this._selectedGenerator = generator.Name;
            this.updateAvailableGenerators();
            this.updateAvailablePrototypes();
        }

        public T ParentObject { get; private set; }

        /// <summary>
        /// IsAssignableFrom makes these checks true when T is the class itself or one of its base
        /// types.
        /// </summary>
        public string Title
        {
            get
            {
                if (typeof(T).IsAssignableFrom(typeof(Material)))
                {
                    return "Generate material";
                }
                else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
                {
                    return "Generate task";
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }
        public IHasTemplateGenerator<T> ParentObjectWithGenerator
        {
            get
            {
                return this.ParentObject as IHasTemplateGenerator<T>;
            }
        }

        /// <summary>
        /// Collapsed when there is no real choice, that is zero or one prototype.
        /// </summary>
        public Visibility PrototypeCheckBoxVisibility
        {
            get
            {
                if (AvailablePrototypes.Length <= 1)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public string[] AvailablePrototypes { get; private set; }
        public string[] AvailableGenerators { get; private set; }

        public string SelectedPrototype
        {
            get
            {
                return this._selectedPrototype;
            }
            // Ignored while no generator is selected. A prototype change first rebuilds the
            // generator list, which may replace the selected generator. The set command then runs
            // with the new pair, and the generator name is read back from the regenerated object.
            set
            {
                if (this._selectedPrototype != value && this._selectedGenerator != null)
                {
                    this._selectedPrototype = value;
                    this.updateAvailableGenerators();
                    if(IsMaterial)
                    {
                        MaterialGeneratorSetCommand.Instance.Execute(new Tuple<string, string, string>(this.ParentObject.Name, SelectedPrototype, SelectedGenerator));
                    }
                    else if(IsAmTask)
                    {
                        TaskGeneratorSetCommand.Instance.Execute(new Tuple<string, string, string>(this.ParentObject.Name, SelectedPrototype, SelectedGenerator));
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    // The command replaces the templated object, so the reference held here must
                    // be refreshed before listeners run.
                    this.ParentObject = (T)ActiveState.TemplatedObject;
                    GeneratorContentChanged?.Invoke();
                    this._selectedGenerator = this.ParentObjectWithGenerator.Generator.Name;
                    RaisePropertyChanged(() => this.SelectedGenerator);
                }
            }
        }
        /// <summary>
        /// Null is ignored. Unlike the prototype setter, the list of generators is not rebuilt
        /// here.
        /// </summary>
        public string SelectedGenerator
        {
            get
            {
                return this._selectedGenerator;
            }
            set
            {
                if (this._selectedGenerator != value)
                {
                    if (value != null)
                    {
                        this._selectedGenerator = value;
                        if(IsMaterial)
                        {
                            MaterialGeneratorSetCommand.Instance.Execute(new Tuple<string, string, string>(ParentObject.Name, SelectedPrototype, SelectedGenerator));
                        }
                        else if(IsAmTask)
                        {
                            TaskGeneratorSetCommand.Instance.Execute(new Tuple<string, string, string>(ParentObject.Name, SelectedPrototype, SelectedGenerator));
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                        this.ParentObject = (T)ActiveState.TemplatedObject;
                        this.GeneratorContentChanged?.Invoke();
                        RaisePropertyChanged(() => this.SelectedGenerator);
                    }
                }
            }
        }

        private void updateAvailablePrototypes()
        {
            if(IsMaterial)
            {
                // Materials offer every prototype whose generator matches the material's type and
                // includes the project's current analysis type.
                var material = this.ParentObject as Material;

                // The second OrderBy is a stable sort. The order is therefore by descending
                // DisplayPriority, with ties kept in the earlier order.
                this.AvailablePrototypes = TemplatesManager.MaterialGenerators.
                    Where(g => (g.ParentObject.Type == material.Type) && g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType)).OrderBy(g => g.Prototype).OrderBy(g => -g.DisplayPriority).Select(g => g.Prototype).Distinct().ToArray();
                RaisePropertyChanged(() => this.AvailablePrototypes);
            }
            else if(IsAmTask)
            {
                var task = this.ParentObject as AmTask;

                // Only generators whose prototype equals the task's own are kept. After Distinct
                // this leaves at most one entry, so the prototype checkbox stays collapsed for
                // tasks.
                this.AvailablePrototypes = TemplatesManager.AmTaskGenerators.
                    Where(g => g.Prototype == task.Prototype).OrderBy(g => g.Prototype).OrderBy(g => -g.DisplayPriority).Select(g => g.Prototype).Distinct().ToArray();
                RaisePropertyChanged(() => this.AvailablePrototypes);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Lists generator names for the selected prototype, by descending DisplayPriority and then
        /// by name. The current generator is kept if it is still listed, otherwise the first one is
        /// taken. For current "A" and list ["B", "C"] the result is "B"; an empty list gives null.
        /// </summary>
        private void updateAvailableGenerators()
        {
            this.AvailableGenerators = TemplatesManager.GetGenerators<T>().Where(g => g.Prototype == this._selectedPrototype)
                .OrderBy(g => g.Name).OrderBy(g => -g.DisplayPriority).Select(g => g.Name).Distinct().ToArray();
            this.RaisePropertyChanged(() => this.AvailableGenerators);
            this._selectedGenerator = this.AvailableGenerators.FirstOrDefault(g => g == this.SelectedGenerator) ?? this.AvailableGenerators.FirstOrDefault();
            this.RaisePropertyChanged(() => this.SelectedGenerator);
        }
        /// <summary>
        /// Only parameters that are visible and sit in a visible tab section are checked; hidden
        /// ones never block OK.
        /// </summary>
        protected override bool HasValidationErrors(out IEnumerable<TemplateParameter<T>> parameters)
        {
            parameters = this.ParentObjectWithGenerator.Generator.Parameters.Values.Where(parameter => parameter.Visibility == Visibility.Visible && this.ParentObjectWithGenerator.Generator.TabSections[parameter.TabSection].Visibility == Visibility.Visible && !parameter.IsValid);
            return parameters != null && parameters.Count() > 0;
        }
        /// <summary>
        /// Same filter as the error check, but it tests IsStandardValid instead of IsValid.
        /// </summary>
        protected override bool HasValidationWarnings(out IEnumerable<TemplateParameter<T>> parameters)
        {
            parameters = this.ParentObjectWithGenerator.Generator.Parameters.Values.Where(parameter => parameter.Visibility == Visibility.Visible && this.ParentObjectWithGenerator.Generator.TabSections[parameter.TabSection].Visibility == Visibility.Visible && !parameter.IsStandardValid);
            return parameters != null && parameters.Count() > 0;
        }

        /// <summary>
        /// A base check that fails is returned as is. If it passes and the object is modified, the
        /// user must confirm with OK, or false is returned.
        /// </summary>
        public override bool ResponseOnOKClick()
        {
            bool valid = base.ResponseOnOKClick();
            if (valid && this.ParentObject.IsModified)
            {
                var result = MessageBoxStd.Show(MessageType.Question, "Changes will be lost", "If you run a generator, previous changes will be lost.\n Do you really want it?", MessageBoxButton.OKCancel, MessageBoxDefaultButton.OK);
                if (result != MessageBoxResult.OK)
                {
                    return false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Returns without recording while a script is executing. Otherwise it builds the edit as
        /// script text through the edit command for T and adds it to the script history.
        /// </summary>
        public void ReactOnParameterChanged(TemplateParameter<T> parameter, object value, string unit)
        {
            if (ActiveState.ExecutingScript)
            {
                return;
            }
            string script = null;
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                // The value is converted with ToInvariantString before it is put into the script
                // text.
                script = MaterialGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, string, string>(parameter, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                script = TaskGeneratorEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, string, string>(parameter, value.ToInvariantString(), unit));
            }
            else
            {
                throw new NotImplementedException();
            }

            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Same pattern as ReactOnParameterChanged for one row of a grid parameter, with the row
        /// index passed into the script.
        /// </summary>
        public void ReactOnGridRowChanged(TemplateParameter<T> parameter, int index, object value, string unit)
        {
            string script = null;

            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                script = MaterialGeneratorGridRowEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, int, string, string>(parameter, index, value.ToInvariantString(), unit));
            }
            else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                script = TaskGeneratorGridRowEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, int, string, string>(parameter, index, value.ToInvariantString(), unit));
            }
            else
            {
                throw new NotImplementedException();
            }

            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
    }
}
