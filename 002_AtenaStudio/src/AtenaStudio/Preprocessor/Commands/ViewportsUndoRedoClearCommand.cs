using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton view command for clearing viewport undo and redo; it uses only the base behaviour.
    /// </summary>
    public sealed class ViewportsUndoRedoClearCommand : ViewCommand
    {
        private static readonly ViewportsUndoRedoClearCommand _instance;

        static ViewportsUndoRedoClearCommand()
        {
            _instance = new ViewportsUndoRedoClearCommand();
        }

        public static ViewportsUndoRedoClearCommand Instance
        {
            get { return _instance; }
        }

        private ViewportsUndoRedoClearCommand()
            : base()
        {
        }
    }
}
