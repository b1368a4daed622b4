/*
 * Singleton view command that only supplies the scroll-to-zoom prompt. DoExecute does nothing, and
 * Exit defers to the base class without changing ControlMode, unlike the other view commands here.
 */
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ViewZoomCommand : ViewCommand
    {
        private static readonly ViewZoomCommand _instance;

        static ViewZoomCommand()
        {
            _instance = new ViewZoomCommand();
        }

        public static ViewZoomCommand Instance
        {
            get { return _instance; }
        }

        private ViewZoomCommand()
            : base()
        {
            _prompt = "Scroll in view to zoom in or out. " + RegularMessages.EscapeToLeave;
        }

        protected override void DoExecute(object parameter)
        {
        }

        public override void Exit()
        {
            base.Exit();
        }
    }
}
