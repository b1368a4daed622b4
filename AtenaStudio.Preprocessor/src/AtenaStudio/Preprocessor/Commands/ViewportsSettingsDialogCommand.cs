/*
 * Opens the viewport settings dialog for one model view. It builds a settings view model around
 * that view's scene settings. A parameter that is not a ModelViewViewModel does nothing and throws
 * no exception.
 */
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command that show the Viewport settings dialog.
    /// </summary>
    public sealed class ViewportsSettingsDialogCommand : BaseCommand
    {
        #region Singleton Initialization

        private static readonly ViewportsSettingsDialogCommand _instance;

        /// <summary>
        /// Class constructor.
        /// </summary>
        static ViewportsSettingsDialogCommand()
        {
            _instance = new ViewportsSettingsDialogCommand();
        }

        /// <summary>
        /// Access point to singleton instance.
        /// </summary>
        public static ViewportsSettingsDialogCommand Instance { get => _instance; }

        #endregion

        private ViewportsSettingsDialogCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is ModelViewViewModel mvvm)
            {
                // The view model is given the scene's own Settings object together with the
                // "ViewportsGeneral" argument.
                ViewportsSettingsViewModel setVM = new ViewportsSettingsViewModel(mvvm.PreScene.Settings, "ViewportsGeneral");
                PreWindowManager.Instance.ShowDialog(DialogTypes.ViewportSettings, false, setVM, null, null);
            }
        }
    }
}
