/*
 * Empties the camera undo and redo history of each viewport the window manager lists, then calls
 * Exit. One shared instance comes from the static constructor.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton view command that clears the view undo and redo history (previous/next view) of
    /// every viewport.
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

        protected override void DoExecute(object parameter)
        {
            // Every viewport in AllViewports is cleared, not only one chosen by index, so no view
            // keeps earlier camera steps to go back or forward to.
            foreach (var viewport in PreWindowManager.Instance.AllViewports)
                viewport.PreScene.Camera.ClearUndoRedo();

            Exit();
        }
    }
}
