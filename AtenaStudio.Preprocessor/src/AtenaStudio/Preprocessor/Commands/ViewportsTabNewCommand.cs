/*
 * Creates a new model view through the window manager and then focuses it. One shared instance is
 * built in the static constructor, and the private constructor keeps other code from creating
 * more.
 */
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that opens a new viewport tab and focuses it.
    /// </summary>
    public sealed class ViewportsTabNewCommand : BaseCommand
    {
        private static readonly ViewportsTabNewCommand _instance;

        static ViewportsTabNewCommand()
        {
            _instance = new ViewportsTabNewCommand();
        }

        public static ViewportsTabNewCommand Instance
        {
            get { return _instance; }
        }

        private ViewportsTabNewCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            var viewport = PreWindowManager.Instance.CreateModelViewVM();
            // The viewport returned by CreateModelViewVM is what gets focused, so the new tab
            // comes to the front.
            PreWindowManager.Instance.FocusAnchorableWindow(viewport);
        }
    }
}
