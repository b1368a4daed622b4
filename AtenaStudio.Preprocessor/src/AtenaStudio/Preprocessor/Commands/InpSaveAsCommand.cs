/*
 * Exports the INP file of an analysis task selected by an integer id and writes its batch files
 * next to it. A save dialog offers a default path built from the project directory, the project
 * name, the task id and the task name. The generator's output is written to the chosen path. The
 * task's manual INP file name settings are then overridden for the duration of the batch file
 * creation, so that the batch files use the chosen file name, and are restored afterwards.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.Win32;
using System.IO;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class InpSaveAsCommand : BaseCommand
    {
        private static readonly InpSaveAsCommand _instance;

        static InpSaveAsCommand()
        {
            _instance = new InpSaveAsCommand();
        }

        #region Public Properties

        public static InpSaveAsCommand Instance => _instance;

        #endregion

        #region Ctor

        private InpSaveAsCommand()
        {

        }
        #endregion Ctor

        protected override void DoExecute(object parameter)
        {
            // A parameter that is not an int does nothing; the id is used as the key into AmTasks.
            if (parameter is int id)
            {
                var task = DataCenter.Instance.AmTasks[id];

                var dialog = new SaveFileDialog();
                dialog.Title = "Save INP file";
                dialog.Filter = "Input file (*.inp)|*.inp";
                var directory = Path.GetDirectoryName(PreProject.Instance.ProjectFileName);
                // TrimEnd avoids a doubled separator. For example, directory D:\work, project Beam
                // and task 3 named Load give D:\work\Beam_3_Load.inp. An empty directory gives
                // just the file name.
                dialog.FileName = (string.IsNullOrEmpty(directory) ? string.Empty : directory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) +
                        $@"{ProjectSettings.Instance.ProjectName}_{task.Id}_{task.Name}.inp";

                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    // The file is written only inside the callback handed to the generator, from
                    // its Output.
                    InpGenerator.Instance.CreateInp(task, () =>
                    {
                        File.WriteAllText(dialog.FileName, InpGenerator.Instance.Output);
                    });

                    // The old values are kept so that the override on the next lines only lasts
                    // for the CreateBatFiles call.
                    var isManualInpFileName = task.IsManualInpFileName;
                    var inpManualFileNameWithoutExtension = task.InpManualFileNameWithoutExtension;
                    task.IsManualInpFileName = true;
                    task.InpManualFileNameWithoutExtension = Path.GetFileNameWithoutExtension(dialog.FileName);

                    InpRunner.Instance.CreateBatFiles(task, Path.GetDirectoryName(dialog.FileName));

                    task.IsManualInpFileName = isManualInpFileName;
                    task.InpManualFileNameWithoutExtension = inpManualFileNameWithoutExtension;
                }
            }
        }
    }
}
