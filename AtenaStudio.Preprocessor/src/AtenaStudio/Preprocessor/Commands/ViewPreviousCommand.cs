/*
 * Singleton command that undoes one step in the camera history of the model view whose integer id
 * is the parameter.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewPreviousCommand : ViewCommand
    {
        private static readonly ViewPreviousCommand _instance;

        static ViewPreviousCommand()
        {
            _instance = new ViewPreviousCommand();
        }

        public static ViewPreviousCommand Instance
        {
            get { return _instance; }
        }

        private ViewPreviousCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is int)
                PreWindowManager.Instance.UndoModelView((int)parameter);

            // Exit runs whether or not the parameter was an int.
            Exit();
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled only for an int parameter that has an undo step available.
            return parameter is int && PreWindowManager.Instance.CanUndoModelView((int)parameter);
        }
    }
}
