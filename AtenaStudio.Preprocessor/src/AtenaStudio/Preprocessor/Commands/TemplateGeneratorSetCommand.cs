/*
 * Applies a template, chosen by group item, category and template label, to the templated object
 * held in ActiveState. For Material it builds a new object from the template and stores it as
 * ActiveState.TemplatedObject. For AmTask it keeps the active object and gives it a clone of the
 * template's generator. Other types and parameter shapes throw NotImplementedException, and Undo
 * and Redo pass the stamp to the AM functions and materials collections together.
 */
#region

using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command to create a template
    /// </summary>
    /// <typeparam name="T"> An object which derives from templated object (ex. ElementType and Material). </typeparam>
    public sealed class TemplateGeneratorSetCommand<T> : UndoableCommand where T : IProjectEntity, ITemplated<T>, IHasTemplateGenerator<T>, ISerializableObject, ICreateClone<T>
    {
        #region Singleton

        /// <summary>
        /// Created once per closed type T by the static constructor.
        /// </summary>
        private static readonly TemplateGeneratorSetCommand<T> _instance;

        static TemplateGeneratorSetCommand()
        {
            TemplateGeneratorSetCommand<T>._instance = new TemplateGeneratorSetCommand<T>();
        }

        public static TemplateGeneratorSetCommand<T> Instance
        {
            get
            {
                return TemplateGeneratorSetCommand<T>._instance;
            }
        }
        #endregion
        #region CTOR

        private TemplateGeneratorSetCommand()
            : base(string.Empty)
        {
        }

        #endregion

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<string, string, string>)
            {
                Tuple<string, string, string> tupleParams = parameter as Tuple<string, string, string>;
                string templateGroupItemLabel = tupleParams.Item1;
                string categoryName = tupleParams.Item2;
                string templateLabel = tupleParams.Item3;

                // Create Template Material
                if (typeof(T).IsAssignableFrom(typeof(Material)))
                {
                    ActiveState.TemplatedObject = TemplatesManager.CreateFromTemplate<T>(templateGroupItemLabel, categoryName, templateLabel);
                }
                // Create Template AM Task
                else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
                {
                    var templateGenerator = TemplatesManager.GetGeneratorTemplate<T>(categoryName, templateLabel);

                    // Nothing changes when no generator matches, no templated object is active or
                    // it is not an AmTask; ExecuteSuccess is still set to true below.
                    if (templateGenerator != null && ActiveState.TemplatedObject != null)
                    {
                        AmTask templatedObjectTask = ActiveState.TemplatedObject as AmTask;
                        if (templatedObjectTask != null)
                        {
                            // The task receives a clone made with the task as its argument rather
                            // than the template's own generator.
                            templatedObjectTask.Generator = (templateGenerator as TemplateGenerator<AmTask>).Clone(templatedObjectTask);
                        }

                    }

                }
                else
                {
                    throw new NotImplementedException();
                }

            }
            else
            {
                throw new NotImplementedException();
            }

            // Reached only from the Material and AmTask branches, since every other path throws.
            ExecuteSuccess = true;
            return;
        }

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
