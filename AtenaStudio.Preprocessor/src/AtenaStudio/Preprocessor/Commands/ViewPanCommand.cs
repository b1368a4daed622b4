/*
 * Singleton view command that toggles pan mode on the scene. A first call with null switches
 * ControlMode to Pan and shows the prompt, and a second call exits. Exit puts ControlMode back to
 * None before the base Exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewPanCommand : ViewCommand
    {
        private static readonly ViewPanCommand _instance;

        static ViewPanCommand()
        {
            _instance = new ViewPanCommand();
        }

        public static ViewPanCommand Instance
        {
            get { return _instance; }
        }

        private ViewPanCommand()
            : base()
        {
            _prompt = "Drag in view to pan. " + RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
            // Non-null parameters do nothing.
            if (parameter == null)
            {
                if (Scene.ControlMode != SceneControlMode.Pan)
                {
                    Scene.ControlMode = SceneControlMode.Pan;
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
