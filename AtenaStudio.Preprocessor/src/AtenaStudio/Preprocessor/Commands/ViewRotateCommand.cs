/*
 * Singleton view command that toggles rotate mode on the scene. A first call with null switches
 * ControlMode to Rotate and shows the prompt, and a second call exits. Exit resets ControlMode to
 * None before the base Exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewRotateCommand : ViewCommand
    {
        private static readonly ViewRotateCommand _instance;

        static ViewRotateCommand()
        {
            _instance = new ViewRotateCommand();
        }

        public static ViewRotateCommand Instance
        {
            get { return _instance; }
        }

        private ViewRotateCommand()
            : base()
        {
            _prompt = "Drag in view to rotate. " + RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
            // Non-null parameters are ignored.
            if (parameter == null)
            {
                if (Scene.ControlMode != SceneControlMode.Rotate)
                {
                    Scene.ControlMode = SceneControlMode.Rotate;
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
