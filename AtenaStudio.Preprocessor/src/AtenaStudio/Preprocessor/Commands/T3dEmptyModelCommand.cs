/*
 * Singleton command that runs three steps in a fixed order: write an empty INP, create a statics
 * project from the resulting T3D file, and execute it.
 */
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.ObjectModel;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Builds an empty INP, creates a static project from it and runs it.
    /// </summary>
    public sealed class T3dEmptyModelCommand : BaseCommand
    {
        private static readonly T3dEmptyModelCommand _instance;

        static T3dEmptyModelCommand()
        {
            _instance = new T3dEmptyModelCommand();
        }

        public static T3dEmptyModelCommand Instance
        {
            get { return _instance; }
        }

        private T3dEmptyModelCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            InpGenerator.Instance.CreateEmptyInp();

            // T3dFileName is read only after CreateEmptyInp has run.
            string fileT3d = InpGenerator.Instance.T3dFileName;

            T3dManager.Instance.DebugEvents = false;
            // The module is fixed to AtenaModule.Statics, whereas the preview command derives it
            // from project settings.
            T3dManager.Instance.CreateAtenaProjectFromINP(fileT3d, AtenaModule.Statics, null);
            T3dManager.Instance.RunExecution(false, false, null);
        }
    }
}
