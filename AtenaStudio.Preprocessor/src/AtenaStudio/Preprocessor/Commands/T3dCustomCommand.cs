/*
 * Singleton command that opens the custom command dialog for T3d commands, backed by a new
 * CustomCommandViewModel of type T3d.
 */
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class T3dCustomCommand : BaseCommand
    {
        private static readonly T3dCustomCommand _instance;

        static T3dCustomCommand()
        {
            _instance = new T3dCustomCommand();
        }

        public static T3dCustomCommand Instance
        {
            get { return _instance; }
        }

        private T3dCustomCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // A non-null parameter is ignored and the command does nothing.
            if (parameter == null)
            {
                T3dManager.Instance.DebugEvents = false;

                CustomCommandViewModel vm = new CustomCommandViewModel(CustomCommandType.T3d);
                PreWindowManager.Instance.ShowDialog(DialogTypes.AtenaCustomCommand, false, vm, null, null);
            }
        }

        public override bool CanExecute(object parameter)
        {
            // The view model's constructor subscribes to Analysis.Current, so the command stays
            // disabled while no analysis exists.
            return base.CanExecute(parameter) && AtenaStudio.ObjectModel.Analysis.Current != null;
        }
    }
}
