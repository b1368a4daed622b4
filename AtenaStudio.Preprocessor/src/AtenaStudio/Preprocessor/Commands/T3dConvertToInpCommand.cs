/*
 * Singleton command that asks the user for one or more T3D input files with the .in extension and
 * converts each of them to INP with a T3dToInpConverter.
 */
using AtenaStudio.Preprocessor.T3d;
using Microsoft.Win32;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class T3dConvertToInpCommand : BaseCommand
    {
        private static readonly T3dConvertToInpCommand _instance;

        static T3dConvertToInpCommand()
        {
            _instance = new T3dConvertToInpCommand();
        }

        public static T3dConvertToInpCommand Instance
        {
            get { return _instance; }
        }

        private T3dConvertToInpCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            OpenFileDialog t3dDialog = new OpenFileDialog();
            t3dDialog.Title = "Select T3D input file(s) to convert";
            t3dDialog.Filter = "T3D input files|*.in";
            t3dDialog.Multiselect = true;
            t3dDialog.CheckFileExists = true;
            // ShowDialog returns a nullable bool; cancelling yields false or null, and then
            // nothing is converted.
            bool? result = t3dDialog.ShowDialog();
            if (result != true)
                return;

            T3dToInpConverter converter = new T3dToInpConverter();

            // One converter instance handles all selected files, in the order FileNames lists
            // them.
            foreach (string fileName in t3dDialog.FileNames)
            {
                converter.Convert(fileName);
            }
        }
    }
}
