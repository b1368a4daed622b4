/*
 * Runs a parameterless command that opens the Atena custom-command dialog. It keeps a single
 * shared instance, created once by the static constructor and reached through Instance. A null
 * parameter turns off T3d debug events, then shows the dialog with a view model built for the
 * Atena command type. Any other parameter does nothing.
 */
using AtenaStudio.Preprocessor.Interfaces;
using RennoVex;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;

using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class AtenaCustomCommand : BaseCommand
    {
        #region Private

        private static readonly AtenaCustomCommand _instance;

        /// <summary>
        /// Creating the instance here is the only construction, because the instance constructor is
        /// private.
        /// </summary>
        static AtenaCustomCommand()
        {
            _instance = new AtenaCustomCommand();
        }

        #endregion //Private

        #region Public

        public static AtenaCustomCommand Instance
        {
            get { return _instance; }
        }

        private AtenaCustomCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Only a null parameter opens the dialog; a non-null one leaves DoExecute with no
            // effect.
            if (parameter == null)
            {
                T3dManager.Instance.DebugEvents = false;
                CustomCommandViewModel vm = new CustomCommandViewModel(CustomCommandType.Atena);
                PreWindowManager.Instance.ShowDialog(DialogTypes.AtenaCustomCommand, false, vm);
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Adds a second condition to the base check: the command stays disabled while
            // Analysis.Current is null.
            return base.CanExecute(parameter)
                && Analysis.Current != null;
        }

        #endregion //Public

    }
}
