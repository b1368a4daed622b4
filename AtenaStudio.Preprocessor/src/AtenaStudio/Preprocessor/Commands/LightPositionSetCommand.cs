/*
 * Toggles the scene's light-positioning mouse mode. A null parameter switches Scene.ControlMode to
 * LightPosition and shows the prompt. A second call while already in that mode leaves it through
 * Exit, which resets the mode to None before the base ViewCommand exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LightPositionSetCommand : ViewCommand
    {
        private static readonly LightPositionSetCommand _instance;

        static LightPositionSetCommand()
        {
            LightPositionSetCommand._instance = new LightPositionSetCommand();
        }

        public static LightPositionSetCommand Instance
        { get { return _instance; } }

        private LightPositionSetCommand() : base()
        {
            // Stored in _prompt so that ShowPrompt can display it when the mode is entered.
            this._prompt = "Set light position. " + RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                if (Scene.ControlMode != SceneControlMode.LightPosition)
                {
                    Scene.ControlMode = SceneControlMode.LightPosition;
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
