/*
 * Singleton, scriptable command that zooms model views to fit their content, optionally recording
 * the previous camera state for undo first. A null or bool parameter applies to every
 * ModelViewViewModel among the anchorables, while a tuple applies to one view with its own undo
 * flag. ToScript and TryParseScript represent the command as its type name with no arguments.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewFitAllCommand : ViewCommand, IScriptable
    {
        private static readonly ViewFitAllCommand _instance;

        static ViewFitAllCommand()
        {
            _instance = new ViewFitAllCommand();
        }

        public static ViewFitAllCommand Instance
        {
            get { return _instance; }
        }

        private ViewFitAllCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Null always records undo; a bool decides it, with true recording and false only
            // zooming.
            if (parameter == null || parameter is bool)
            {
                foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
                {
                    if (parameter is bool)
                    {
                        if ((bool)parameter)
                            vm.PreScene.Camera.SendUndo();
                    }
                    else
                        vm.PreScene.Camera.SendUndo();

                    vm.PreScene.Camera.ZoomToFit();
                }

                // Exit runs once after the loop, even when no model view is open.
                Exit();
            }
            else if (parameter is Tuple<ModelViewViewModel, bool>)
            {
                var parameters = parameter as Tuple<ModelViewViewModel, bool>;
                ModelViewViewModel vm = parameters.Item1;

                // Item2 plays the same role as the bool form.
                if (parameters.Item2)
                    vm.PreScene.Camera.SendUndo();

                vm.PreScene.Camera.ZoomToFit();

                Exit();
            }
            else
                throw new NotImplementedException();
        }

        // Scripting
        public string ToScript(object parameter)
        {
            // Only the type name is written, so neither a bool nor a tuple parameter survives in
            // the script.
            return ScriptManager.CreateScript(this.GetType().Name, string.Empty);
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Only an empty argument list parses, and it yields a null result.
            return args.Length == 0;
        }
    }
}
