using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that shows or hides the viewport tab whose Id is the parameter.
    /// </summary>
    public sealed class ViewportsTabToggleCommand : BaseCommand
    {
        private static readonly ViewportsTabToggleCommand _instance;

        static ViewportsTabToggleCommand()
        {
            _instance = new ViewportsTabToggleCommand();
        }

        public static ViewportsTabToggleCommand Instance
        {
            get { return _instance; }
        }

        private ViewportsTabToggleCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is int id)
                PreWindowManager.Instance.SwitchModelViewVisibility(id);
        }
    }
}
