/*
 * Edits one templated entity, a material or a plugin, held as ParentObject inside a property
 * dialog. Each user change is turned into script text by the matching command's ToScript and added
 * to the shared ScriptManager history. The entity is then flagged modified, and Title is re-raised
 * so the heading shows the modified marker. Validation looks only at parameters the user can see.
 * For materials, OK adds a duplicate-name check on top of the base error and warning prompts.
 * Entity kinds other than material and plugin throw NotImplementedException.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class TemplateEditViewModel<T> : TemplateAbstractViewModel<T> where T : IProjectEntity, ITemplated<T>
    {
        #region Constructor

        public TemplateEditViewModel(T parentObject)
        {
            ParentObject = parentObject;
        }

        #endregion

        #region Public properties

        public T ParentObject { get; private set; }

        /// <summary>
        /// Only materials show the name editor, which matches the Name setter accepting changes
        /// only for materials.
        /// </summary>
        public Visibility NameSectionVisibility
        {
            get
            {
                if (IsMaterial)
                    return Visibility.Visible;
                
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Null when ParentObject does not implement IHasTemplateParameters&lt;T&gt;. The
        /// validation methods use it without a null check, so an entity reaching OK must implement
        /// that interface.
        /// </summary>
        public IHasTemplateParameters<T> ParentObjectWithParameters => ParentObject as IHasTemplateParameters<T>;

        public int Id => ParentObject.Id;

        public bool IsModified => ParentObject.IsModified;

        /// <summary>
        /// Traced examples: material 12, modified, gives "Material 12 - modif. Properties".
        /// Material with Id 0 gives "Material Properties". An unmodified plugin named Foo gives
        /// Plugin "Foo" followed by a space and no Properties suffix.
        /// </summary>
        public string Title
        {
            get
            {
                string title; 

                if (IsMaterial)
                    title = "Material ";
                else if (IsPlugin)
                    title = "Plugin ";
                else
                    throw new NotImplementedException();

                if (Id > 0 && !IsPlugin)
                    title += $"{Id.ToString()} ";
                else if (IsPlugin)
                    title += $"\"{Name}\" ";
                
                if (IsModified)
                    title += "- modif. ";

                if (!IsPlugin)
                    title += "Properties";

                return title;
            }
        }

        public string Name
        {
            get
            {
                return ParentObject.Name;
            }
            set
            {
                // An unchanged name returns at once, so re-setting the same value records no
                // script.
                if (ParentObject.Name != value)
                {
                    string runCode;
                    
                    if (IsMaterial)
                    {
                        // A rejected name still raises the notification, so the bound text box
                        // reverts to the unchanged ParentObject.Name.
                        if (string.IsNullOrEmpty(value))
                        {
                            RegularMessages.ErrorNameCannotBeEmpty(ParentObject.Name, MessageDisplayType.MLCenter);
                            RaisePropertyChanged(() => Name);
                            return;
                        }

                        IProjectEntity actingMaterial;
                        // The current entity's Id is passed so the entity is not counted as its
                        // own duplicate.
                        if (DataCenter.Instance.Materials.ExistsSameNameAs(value, out actingMaterial, ParentObject.Id))
                        {
                            RegularMessages.ErrorNameAlreadyExists(value, actingMaterial.Id, MessageDisplayType.MLCenter);
                            RaisePropertyChanged(() => Name);
                            return;
                        }

                        // The script carries both the old and the new name, so it has to be built
                        // before ParentObject.Name is overwritten.
                        runCode = MaterialNameSetCommand.Instance.ToScript(new Tuple<string, string>(ParentObject.Name, value));
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }

                    // The history entry is added before the name is assigned on the entity.
                    ScriptManager.Instance.ScriptHistory.AddScript(runCode, true);

                    ParentObject.Name = value;

                    RaisePropertyChanged(() => Name);
                }
            }
        }

        #endregion

        #region Private methods

        protected override bool HasValidationErrors(out IEnumerable<TemplateParameter<T>> parameters)
        {
            // Where is lazy, so this predicate runs again each time the sequence is enumerated, by
            // Count below and later by GetErrorResponse. A parameter counts only if it is Visible
            // and is either a group parameter or in a visible tab section. Hidden parameters never
            // block OK.
            parameters = ParentObjectWithParameters.Parameters.Values.Where(parameter =>
            {
                if (parameter.Visibility == Visibility.Visible &&
                    (parameter is GroupTemplateParameter<T> ||
                    ParentObjectWithParameters.TabSections[parameter.TabSection].Visibility == Visibility.Visible))
                    return !parameter.IsValid;

                return false;
            });

            // Where never returns null, so the result rests on the count alone.
            return parameters != null && parameters.Count() > 0;
        }

        /// <summary>
        /// Uses the same visibility filter as the error check but tests IsStandardValid. The base
        /// runs this only after the error check found nothing, so every parameter listed here has
        /// already passed IsValid.
        /// </summary>
        protected override bool HasValidationWarnings(out IEnumerable<TemplateParameter<T>> parameters)
        {
            parameters = ParentObjectWithParameters.Parameters.Values.Where(parameter =>
            {
                if (parameter.Visibility == Visibility.Visible &&
                    (parameter is GroupTemplateParameter<T> ||
                    ParentObjectWithParameters.TabSections[parameter.TabSection].Visibility == Visibility.Visible))
                    return !parameter.IsStandardValid;

                return false;
            });

            return parameters != null && parameters.Count() > 0;
        }

        public void ReactOnParameterChanged(TemplateParameter<T> parameter, object value, string unit)
        {
            // While ActiveState.ExecutingScript is set, a change is neither recorded nor marks the
            // entity modified.
            if (ActiveState.ExecutingScript)
                return;

            string runCode = null;

            if (IsMaterial)
            {
                runCode = MaterialEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, string, string>(parameter, value.ToInvariantString(), unit));
            }
            else if (IsPlugin)
            {
                runCode = PluginEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, string, string>(parameter, value.ToInvariantString(), unit));
            }
            else
            {
                throw new NotImplementedException();
            }

            ScriptManager.Instance.ScriptHistory.AddScript(runCode, true);
            // Title reads IsModified, which is why the Title notification follows.
            ParentObject.IsModified = true;

            RaisePropertyChanged("Title");
        }

        /// <summary>
        /// index selects the grid row and columnParameter the column. Both go into the script text
        /// along with the value and unit.
        /// </summary>
        public void ReactOnGridRowChanged(TemplateParameter<T> columnParameter, int index, object value, string unit)
        {
            string runCode = null;

            if (IsMaterial)
            {
                runCode = MaterialGridRowEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, int, string, string>(columnParameter, index, value.ToInvariantString(), unit));
            }
            else if (IsPlugin)
            {
                runCode = PluginGridRowEditCommand.Instance.ToScript(new Tuple<TemplateParameter<T>, int, string, string>(columnParameter, index, value.ToInvariantString(), unit));
            }
            else
            {
                throw new NotImplementedException();
            }

            ScriptManager.Instance.ScriptHistory.AddScript(runCode, true);
            ParentObject.IsModified = true;

            RaisePropertyChanged("Title");
        }

        /// <summary>
        /// The base prompts run first. For a material, the duplicate-name check is then repeated
        /// against the materials present at the moment of confirmation.
        /// </summary>
        public override bool ResponseOnOKClick()
        {
            if (!base.ResponseOnOKClick())
                return false;

            if (IsMaterial)
            {
                IProjectEntity actingMaterial;
                if (DataCenter.Instance.Materials.ExistsSameNameAs(ParentObject.Name, out actingMaterial, ParentObject.Id))
                {
                    RegularMessages.ErrorNameAlreadyExists(ParentObject.Name, actingMaterial.Id, MessageDisplayType.MLCenter);
                    return false;
                }
            }
            else if (IsPlugin)
            {
                // Plugins need no name check and are accepted as soon as the base validation
                // passes.
                return true;
            }
            else
            {
                throw new NotImplementedException();
            }

            return true;
        }

        #endregion
    }
}
