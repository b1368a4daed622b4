/*
 * Opens the project settings dialog through PreWindowManager with a new ProjectSettingsViewModel,
 * whose two constructor arguments depend on the parameter. Null passes neither. A
 * ModelViewViewModel is passed together with the fixed string "ViewportsGeneral". A string is
 * passed on as the first argument. Any other parameter type opens nothing.
 */
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ProjectSettingsDialogCommand : BaseCommand
    {
        private static readonly ProjectSettingsDialogCommand _instance;

        static ProjectSettingsDialogCommand()
        {
            ProjectSettingsDialogCommand._instance = new ProjectSettingsDialogCommand();
        }

        public static ProjectSettingsDialogCommand Instance
        { get { return _instance; } }

        private ProjectSettingsDialogCommand() : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                ProjectSettingsViewModel vm = new ProjectSettingsViewModel(null, null);
                PreWindowManager.Instance.ShowDialog(DialogTypes.ProjectSettings, false, vm);
            }
            else if (parameter is ModelViewViewModel)
            {
                ProjectSettingsViewModel vm = new ProjectSettingsViewModel("ViewportsGeneral", parameter as ModelViewViewModel);
                PreWindowManager.Instance.ShowDialog(DialogTypes.ProjectSettings, false, vm);
            }
            else if (parameter is string)
            {
                // The is check above makes ToString return the string itself, so the caller's text
                // reaches the view model unchanged.
                ProjectSettingsViewModel vm = new ProjectSettingsViewModel(parameter.ToString(), null);
                PreWindowManager.Instance.ShowDialog(DialogTypes.ProjectSettings, false, vm);
            }
        }
    }
}
