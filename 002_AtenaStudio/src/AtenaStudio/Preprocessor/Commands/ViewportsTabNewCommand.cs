namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that uses only the base behaviour for a new viewports tab.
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
    }
}
