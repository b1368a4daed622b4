using System.Collections.ObjectModel;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// View model of the steps window: the steps of the current analysis. The window manager makes
    /// a new one whenever the program mode or the analysis changes; without a window manager the
    /// list is empty.
    /// </summary>
    public class StepsViewModel : ViewModelBase
    {
        private readonly WindowManager windowManager;

        public StepsViewModel(WindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        public ProgramMode ProgramMode => windowManager != null ? windowManager.ProgramMode : ProgramMode.None;

        public ObservableCollection<AnalysisStep> Steps => windowManager != null && Analysis.Current != null ? Analysis.Current.Steps : null;

        /// <summary>
        /// Another step can be made active only while the analysis is not running.
        /// </summary>
        public bool IsEnabledStepSelection => windowManager != null && Analysis.Current != null
            && Analysis.Current.ExecutionState != RennoVex.ExecutionState.Running;
    }
}
