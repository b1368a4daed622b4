/*
 * Singleton view command that toggles click-to-zoom-in mode. A first call with null switches
 * ControlMode to ZoomIn and shows the prompt, and a second call exits. Exit resets ControlMode to
 * None before the base Exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewZoomInCommand : ViewCommand
    {
        private static readonly ViewZoomInCommand _instance;

        static ViewZoomInCommand()
        {
            _instance = new ViewZoomInCommand();
        }

        public static ViewZoomInCommand Instance
        {
            get { return _instance; }
        }

        private ViewZoomInCommand()
            : base()
        {
            _prompt = "Click in view to zoom in. " + RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
            // Non-null parameters are ignored.
            if (parameter == null)
            {
                if (Scene.ControlMode != SceneControlMode.ZoomIn)
                {
                    Scene.ControlMode = SceneControlMode.ZoomIn;
                    ShowPrompt();
                }
                else
                    Exit();
            }
        }

        public override void Exit()
        {
            Scene.ControlMode = SceneControlMode.None;

            base.Exit();
        }
    }
}
