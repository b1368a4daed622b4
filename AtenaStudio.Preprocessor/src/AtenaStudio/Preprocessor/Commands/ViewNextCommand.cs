/*
 * Singleton command that redoes the camera history of the model view whose integer id is the
 * parameter.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewNextCommand : ViewCommand
    {
        private static readonly ViewNextCommand _instance;

        static ViewNextCommand()
        {
            _instance = new ViewNextCommand();
        }

        public static ViewNextCommand Instance
        {
            get { return _instance; }
        }

        private ViewNextCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is int)
                PreWindowManager.Instance.RedoModelView((int)parameter);

            // Exit runs whether or not the parameter was an int.
            Exit();
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled only for an int parameter that has a redo step available.
            return parameter is int && PreWindowManager.Instance.CanRedoModelView((int)parameter);
        }
    }
}
