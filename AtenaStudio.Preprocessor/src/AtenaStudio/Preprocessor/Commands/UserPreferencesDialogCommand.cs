/*
 * A single shared instance opens the user preferences dialog through the window manager, each time
 * with a new view model. A null parameter opens the general form, and a string opens the viewport
 * page.
 */
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Opens the user preferences dialog, either in general form or at the viewport page.
    /// </summary>
    public sealed class UserPreferencesDialogCommand : BaseCommand
    {
        private static readonly UserPreferencesDialogCommand _instance;

        static UserPreferencesDialogCommand()
        {
            UserPreferencesDialogCommand._instance = new UserPreferencesDialogCommand();
        }

        private UserPreferencesDialogCommand() : base()
        {
        }

        public static UserPreferencesDialogCommand Instance
        { get { return _instance; } }

        protected override void DoExecute(object parameter)
        {
            // A parameter of any other type matches neither branch, so no dialog opens.
            if (parameter == null)
            {
                UserPreferencesViewModel vm = new UserPreferencesViewModel(false, null);
                PreWindowManager.Instance.ShowDialog(DialogTypes.UserPreferences, false, vm);
            }
            else if (parameter is string)
            {
                // Only the parameter's type is checked here; its text is not passed on, so every
                // string opens the ViewportsGeneral page.
                UserPreferencesViewModel vm = new UserPreferencesViewModel(true, "ViewportsGeneral");
                PreWindowManager.Instance.ShowDialog(DialogTypes.UserPreferences, false, vm);
            }
        }
    }
}
