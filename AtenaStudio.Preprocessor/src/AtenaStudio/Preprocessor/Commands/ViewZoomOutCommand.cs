/*
 * Singleton view command that toggles click-to-zoom-out mode. A first call with null switches
 * ControlMode to ZoomOut and shows the prompt, and a second call exits. Exit resets ControlMode to
 * None before the base Exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewZoomOutCommand : ViewCommand
    {
        private static readonly ViewZoomOutCommand _instance;

        static ViewZoomOutCommand()
        {
            _instance = new ViewZoomOutCommand();
        }

        public static ViewZoomOutCommand Instance
        {
            get { return _instance; }
        }

        private ViewZoomOutCommand()
            : base()
        {
            _prompt = "Click in view to zoom out. " + RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
            // Non-null parameters are ignored.
            if (parameter == null)
            {
                if (Scene.ControlMode != SceneControlMode.ZoomOut)
                {
                    Scene.ControlMode = SceneControlMode.ZoomOut;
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
