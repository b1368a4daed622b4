/*
 * Replaces the function attached to one template parameter of a templated entity type T, as an
 * undoable command. DoExecute takes the template parameter, the old function and the new function,
 * then calls SetFunction with the new one and the active script execution stamp. Any other
 * parameter shape throws. Undo and Redo pass the stamp to the base UndoAndLink and RedoAndLink
 * together with the function and material stores.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TemplateFunctionChangeCommand<T> : UndoableCommand where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// This static field belongs to a generic class, so each closed type T has its own
        /// instance, created by that type's static constructor.
        /// </summary>
        private static readonly TemplateFunctionChangeCommand<T> _instance;

        static TemplateFunctionChangeCommand()
        {
            TemplateFunctionChangeCommand<T>._instance = new TemplateFunctionChangeCommand<T>();
        }

        public static TemplateFunctionChangeCommand<T> Instance
        { get { return _instance; } }

        private TemplateFunctionChangeCommand() : base(string.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Old function can be null.
            if (parameter is Tuple<FunctionTemplateParameter<T>, AmFunction, AmFunction>)
            {
                var param = parameter as Tuple<FunctionTemplateParameter<T>, AmFunction, AmFunction>;

                var param1 = param.Item1;
                var param2 = param.Item2;
                var param3 = param.Item3;

                // Item3 is the new function. The stamp may be null when no script execution is
                // active.
                param1.SetFunction(param3, ActiveState.StampOfScriptExecuteCommand);
                return;
            }

            throw new NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials);
        }
    }
}
