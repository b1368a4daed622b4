#region

using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command to run when a Template Generator has changed one or more of its template parameter values
    /// </summary>
    /// <typeparam name="T"> A templated object which has a template generator (ex. Element Type and Template).</typeparam>
    public sealed class TemplateGeneratorRunCommand<T> : UndoableCommand where T : IProjectEntity, ICreateClone<T>, ISerializableObject, ITemplated<T>, IHasTemplateGenerator<T>
    {
        #region Singleton

        /// <summary>
        /// One shared instance per closed type T, so each templated kind gets its own command
        /// object and its own state.
        /// </summary>
        private static readonly TemplateGeneratorRunCommand<T> _instance;

        static TemplateGeneratorRunCommand()
        {
            _instance = new TemplateGeneratorRunCommand<T>();
        }

        public static TemplateGeneratorRunCommand<T> Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region CTOR

        private TemplateGeneratorRunCommand()
            : base(string.Empty)
        {
        }

        #endregion
        /// <summary>
        /// Accepts either the templated object itself or, from a script, its name; any other
        /// parameter type throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // A direct object run does not touch ExecuteSuccess or save anything for undo, so only
            // the script path is undoable here.
            if (parameter is T)
            {
                // The templated object was passed as parameter from the program (do not good for scripting)
                var templatedObject = (T)parameter;

                // Run the template generator
                templatedObject.RunGenerator();
            }
            else if (parameter is string)
            {
                // When entered from the script we receive the name of the object to run the generator
                var objectName = parameter.ToString();

                // Define the object to be executed
                T templatedObject = default(T);

                // Set the specific object if it is a material or task
                if (typeof(T).IsAssignableFrom(typeof(Material)))
                {

                    // Only Material and AmTask can be resolved by name; any other T reaching the
                    // string path throws.
                    Material material;

                    // Find the material
                    var tryFindMaterial = FindHelper.TryFindEntity(objectName, DataCenter.Instance.Materials, out material);

                    if (tryFindMaterial)
                    {

                        // The dynamic cast lets a concrete Material be assigned to the generic T,
                        // which the compiler cannot check statically.
                        templatedObject = material as dynamic;

                        // Save current object before running templategenerator when activated by script
                        if (ActiveState.StampOfScriptExecuteCommand != null)
                            DataCenter.Instance.Materials.Save(material, ActiveState.StampOfScriptExecuteCommand);
                    }
                    else
                    {
                        // A name that is not found marks the run as failed and leaves the
                        // collections untouched.
                        ExecuteSuccess = false;

                        // Exit and do not continue if the material is not found
                        return;
                    }


                }
                else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
                {

                    AmTask task;

                    // Find the task
                    var tryFindTask = FindHelper.TryFindEntity(objectName, DataCenter.Instance.AmTasks, out task);

                    if (tryFindTask)
                    {

                        // Same dynamic conversion as for materials, here from AmTask to T.
                        templatedObject = task as dynamic;

                        // Save current object before running templategenerator when activated by script
                        if (ActiveState.StampOfScriptExecuteCommand != null)
                            DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand);
                    }
                    else
                    {
                        ExecuteSuccess = false;

                        // Exit and do not continue if the task is not found
                        return;
                    }


                }
                else
                {
                    throw new NotImplementedException();
                }

                // Run the template generator
                templatedObject.RunGenerator();

                // Move all analytic model functions existing inside a template to AM Functions
                if (templatedObject is IHasTemplateParameters<T>)
                {

                    // Only visible function parameters are collected, so functions on hidden
                    // sub-generator branches are never promoted.
                    var funcParameters = (templatedObject as IHasTemplateParameters<T>).Parameters.Select(p => p.Value).OfType<FunctionTemplateParameter<T>>().Where(f => f.IsVisible()).Select(fmp => fmp.Function);
                    foreach (var templateParamFunc in funcParameters)
                    {

                        // Only move functions that are not inside the AM Functions
                        if (!DataCenter.Instance.AmFunctions.ContainsKey(templateParamFunc.Id))
                        {

                            // Generate new name based on data stored on the template as the templated object can already have same name accross multiple templates
                            var templateFunctionName = templatedObject.Id + "_" + templateParamFunc.Name;

                            // If a function with the same name is not found, add the template function to the functions
                            AmFunction dummyFunc;
                            // The check passes MessageDisplayType.None because a miss is the
                            // expected case here and should not show a message.
                            if (!FindHelper.TryFindEntity(templateFunctionName, DataCenter.Instance.AmFunctions, out dummyFunc, MessageDisplayType.None))
                            {

                                // Rename the function with the generated name
                                templateParamFunc.Name = templateFunctionName;

                                // Add the function and add undo hook if executed by script (command stamp is not null)
                                DataCenter.Instance.AmFunctions.Add(templateParamFunc, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                            }
                        }
                    }
                }
                // Reached only after a successful name lookup and generator run.
                ExecuteSuccess = true;
                return;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Undo and redo cover functions and materials only, even when the run targeted a task.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials);
        }
    }
}
