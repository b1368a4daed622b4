/*
 * Runs one sub-generator on a templated object, taking the object and the generator as a pair.
 * During a script run the object is first saved under the script's stamp in the collection for its
 * type, so the script's undo step holds its earlier state; this command has no Undo of its own.
 * The object's RunSubGenerator then does the generation.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command to run a template sub-generator
    /// </summary>
    /// <typeparam name="T"> An object which derives from templated object (ex. ElementType and Material). </typeparam>
    public sealed class TemplateSubGeneratorRunCommand<T> : BaseCommand where T : IProjectEntity, ITemplated<T>, IHasTemplateSubGenerators<T>
    {
        #region Singleton

        private static readonly TemplateSubGeneratorRunCommand<T> _instance;

        static TemplateSubGeneratorRunCommand()
        {
            _instance = new TemplateSubGeneratorRunCommand<T>();
        }

        public static TemplateSubGeneratorRunCommand<T> Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region CTOR

        private TemplateSubGeneratorRunCommand()
        {
        }

        #endregion

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<T, TemplateGenerator<T>>)
            {
                var ta = parameter as Tuple<T, TemplateGenerator<T>>;

                // A null stamp means an interactive call, which skips saving.
                CommandStamp stamp = ActiveState.StampOfScriptExecuteCommand;
                if (stamp != null)
                {
                    // Save the object before running template command when triggered by script if it does not come from temlate generator set
                    if (ta.Item1.Id > 0)
                    {

                        // The first matching test wins; for AmInterval the owning task is saved to
                        // AmTasks instead.
                        if (typeof(T).IsAssignableFrom(typeof(Material)))
                        {
                            DataCenter.Instance.Materials.Save(ta.Item1 as Material, stamp);
                        }
                        else if (typeof(T).IsAssignableFrom(typeof(ElementType)))
                        {
                            DataCenter.Instance.ElementTypes.Save(ta.Item1 as ElementType, stamp);
                        }
                        else if (typeof(T).IsAssignableFrom(typeof(AmCondition)))
                        {
                            DataCenter.Instance.AmConditions.Save(ta.Item1 as AmCondition, stamp);
                        }
                        else if (typeof(T).IsAssignableFrom(typeof(AmInterval)))
                        {
                            var task = (ta.Item1 as AmInterval).Task;
                            DataCenter.Instance.AmTasks.Save(task, stamp);
                        }
                        else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                        {
                            DataCenter.Instance.Plugins.Save(ta.Item1 as Plugin, stamp);
                        }
                        else
                        {
                            // Throws only during a script run for an object with a positive Id;
                            // otherwise any T meeting the constraints goes straight to the
                            // generator.
                            throw new NotImplementedException();
                        }

                    }
                }

                // Generate the remaining subgenerator
                ta.Item1.RunSubGenerator(ta.Item2);


            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }
}
