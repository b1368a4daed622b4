namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that uses only the base behaviour for toggling the viewports tab.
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
    }
}
