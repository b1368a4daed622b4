/*
 * Generates INP text for an analysis task and shows it in the INP preview window. DoExecute takes
 * the task id as an int, finds the task among DataCenter's AmTasks and asks InpGenerator to create
 * the INP, passing callbackAfterCreatedInp as the callback. The callback then reads the
 * generator's Output, T3dErrors and T3dWarnings, so it relies on the generator still holding the
 * results of that run.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class InpPreviewOutputCommand : BaseCommand
    {
        private static readonly InpPreviewOutputCommand _instance;

        static InpPreviewOutputCommand()
        {
            InpPreviewOutputCommand._instance = new InpPreviewOutputCommand();
        }

        public static InpPreviewOutputCommand Instance
        { get { return _instance; } }

        private InpPreviewOutputCommand() : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is int)
            {
                AmTask amTask;
                // An id that matches no task ends the command without output. A parameter that is
                // not an int also does nothing.
                if (!FindHelper.TryFindEntity<AmTask>((int)parameter, DataCenter.Instance.AmTasks, out amTask)) return;
                InpGenerator.Instance.CreateInp(amTask, this.callbackAfterCreatedInp);
            }
        }

        private void callbackAfterCreatedInp()
        {
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.InpPreview);
            PreWindowManager.Instance.InputPreviewVM.Text = InpGenerator.Instance.Output;

            if (InpGenerator.Instance.T3dWarnings > 0 || InpGenerator.Instance.T3dErrors > 0)
            {
                // Builds the message wording from the two counters. Errors only gives "See error
                // messages for details.", warnings only gives "See warning messages for details.",
                // and both give "See error and warning messages for details.".
                string err = InpGenerator.Instance.T3dErrors > 0 ? " error" : "";
                string war = InpGenerator.Instance.T3dWarnings > 0 ? (InpGenerator.Instance.T3dErrors > 0 ? " and warning" : " warning") : "";
                MessageBoxStd.Show(MessageType.Warning, "INP file is not correct", "See" + err + war + " messages for details.");
            }
        }
    }
}
