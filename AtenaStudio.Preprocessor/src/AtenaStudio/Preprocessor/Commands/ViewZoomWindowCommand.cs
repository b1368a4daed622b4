/*
 * Toggles the scene's zoom-window mouse mode. A null parameter switches Scene.ControlMode to
 * ZoomWindow and shows the drag prompt. A second call while already in that mode leaves it through
 * Exit, which resets the mode to None before the base ViewCommand exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewZoomWindowCommand : ViewCommand
    {
        private static readonly ViewZoomWindowCommand _instance;

        static ViewZoomWindowCommand()
        {
            ViewZoomWindowCommand._instance = new ViewZoomWindowCommand();
        }

        public static ViewZoomWindowCommand Instance
        { get { return _instance; } }

        private ViewZoomWindowCommand() : base()
        {
            // Stored in _prompt so that ShowPrompt can display it when the mode is entered.
            this._prompt = "Drag in view to fit into window. "+ RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
            //  Mouse mode
            if (parameter == null)
            {
                if (Scene.ControlMode != SceneControlMode.ZoomWindow)
                {
                    Scene.ControlMode = SceneControlMode.ZoomWindow;
                    ShowPrompt();
                }
                else
                {
                    this.Exit();
                }
            }
        }

        public override void Exit()
        {
            Scene.ControlMode = SceneControlMode.None;

            base.Exit();
        }
    }
}
