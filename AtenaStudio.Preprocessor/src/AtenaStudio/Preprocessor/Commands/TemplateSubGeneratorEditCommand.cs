/*
 * Sets one template parameter of a templated object from text supplied by the user or by a script.
 * The parameter arrives as a tuple of generator, template parameter, new value and unit text.
 * During a script run, the parameter's parent object is first saved under the script's stamp in
 * the collection for its type; this command has no Undo of its own. The value is then handled as
 * an activate or deactivate keyword, which shows or hides the following parameters, as a number
 * with a unit for real parameters, or as plain text passed to SetValue.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using System;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command to edit a template parameter
    /// </summary>
    /// <typeparam name="T"> An object which derives from templated object (ex. ElementType and Material). </typeparam>
    public sealed class TemplateSubGeneratorEditCommand<T> : BaseCommand where T : IProjectEntity, ITemplated<T>
    {
        #region Singleton

        /// <summary>
        /// Created once per closed type T by the static constructor.
        /// </summary>
        private static readonly TemplateSubGeneratorEditCommand<T> _instance;

        static TemplateSubGeneratorEditCommand()
        {
            _instance = new TemplateSubGeneratorEditCommand<T>();
        }

        public static TemplateSubGeneratorEditCommand<T> Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region CTOR

        private TemplateSubGeneratorEditCommand()
        {
        }

        #endregion

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>)
            {
                Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string> temTemplateParameterUndoSet = parameter as Tuple<TemplateGenerator<T>, TemplateParameter<T>, string, string>;
                var templateParameter = temTemplateParameterUndoSet.Item2;
                var newValue = temTemplateParameterUndoSet.Item3;
                var templateParameterType = temTemplateParameterUndoSet.Item4;

                // A non-null stamp means the command runs inside a script execute command;
                // interactive edits skip the save.
                CommandStamp stamp = ActiveState.StampOfScriptExecuteCommand;
                if (stamp != null)
                {

                    // Save the object before running template command when triggered by script
                    if (typeof(T).IsAssignableFrom(typeof(Material)))
                    {
                        DataCenter.Instance.Materials.Save(templateParameter.ParentObject as Material, stamp);
                    }
                    else if (typeof(T).IsAssignableFrom(typeof(ElementType)))
                    {
                        DataCenter.Instance.ElementTypes.Save(templateParameter.ParentObject as ElementType, stamp);
                    }
                    else if (typeof(T).IsAssignableFrom(typeof(AmCondition)))
                    {
                        DataCenter.Instance.AmConditions.Save(templateParameter.ParentObject as AmCondition, stamp);
                    }
                    else if (typeof(T).IsAssignableFrom(typeof(AmInterval)))
                    {
                        // For an interval, the owning task is saved to AmTasks instead of the
                        // interval itself.
                        var task = (templateParameter.ParentObject as AmInterval).Task;
                        DataCenter.Instance.AmTasks.Save(task, stamp);
                    }
                    else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                    {
                        DataCenter.Instance.Plugins.Save(templateParameter.ParentObject as Plugin, stamp);
                    }
                    else
                    {
                        // Throws only during a script run; an interactive edit for any other T
                        // goes on to set the value.
                        throw new NotImplementedException();
                    }

                }

                // Show or Hide Template sub-generator parameters and return for further srpt execution
                if (newValue == TemplateParameter<T>.ActivateKeyword || newValue == TemplateParameter<T>.DeactivateKeyword)
                {
                    if (newValue == TemplateParameter<T>.ActivateKeyword)
                    {
                        // Show next parameters or sub-generators
                        templateParameter.Activate();
                        return;
                    }
                    if (newValue == TemplateParameter<T>.DeactivateKeyword)
                    {
                        // Hide next parameters or sub-generators
                        templateParameter.Deactivate();
                        return;
                    }

                }

                // Set parameter value
                if (templateParameter is RealTemplateParameter<T> && !string.IsNullOrEmpty(templateParameterType))
                {

                    // Convert the value to double
                    double parameterValue;
                    // For newValue "2.5", parameterValue becomes 2.5; the unit text is stored
                    // first and then ConvertedValue is set to 2.5.
                    var isParsed = ParserHelper.TryParse(newValue, out parameterValue, MessageDisplayType.Box);

                    if (!isParsed)
                    {
                        // On a parse failure a message box is shown and the parameter keeps its
                        // value and unit, although the parent may already have been saved above.
                        return;
                    }

                    // Set the template parameter value with unit
                    (templateParameter as RealTemplateParameter<T>).Unit = templateParameterType;
                    (templateParameter as RealTemplateParameter<T>).ConvertedValue = parameterValue;
                }
                else // Normal parameter set of value
                {
                    templateParameter.SetValue(newValue);
                }

                return;

            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }

}
