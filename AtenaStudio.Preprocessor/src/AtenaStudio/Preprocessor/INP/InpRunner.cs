using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using RennoVex;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace AtenaStudio.Preprocessor.INP
{
    /// <summary>
    /// Runs a task's analysis: writes the task's INP file, the batch files that run the calculator on it,
    /// and starts the calculator program (ATENA Studio, AtenaWin or ATENA Console) through the batch file.
    /// </summary>
    public sealed class InpRunner
    {
        private static readonly InpRunner _instance = new InpRunner();

        public static InpRunner Instance => _instance;

        private InpRunner()
        {
        }

        /// <summary>
        /// Raised when a run of the task has ended, whether it finished or failed.
        /// </summary>
        public event Action<AmTask> CalculationWasExited;

        /// <summary>
        /// Solver module of the project's analysis type, e.g. "CCStructures" for a static analysis.
        /// </summary>
        public static string GetStructuresModule()
        {
            return Analysis.GetAtenaModelNameString(CmdHelperFunctions.GetAtenaModule(ProjectSettings.Instance.AnalysisType));
        }

        /// <summary>
        /// Writes the task's INP file into its calculation folder, with the batch files beside it, and
        /// starts the analysis once the file is written.
        /// </summary>
        public void RunInp(AmTask task)
        {
            InpGenerator.Instance.SaveInp(task, () =>
            {
                CreateBatFiles(task, task.InpDirectoryPath);
                startProgram(task);
            });
        }

        /// <summary>
        /// Writes two batch files for the task's INP file into the directory: "name.bat" runs the task
        /// with the task's calculation settings, "name_batch.bat" runs it unattended (silent, closing
        /// when finished).
        /// </summary>
        public void CreateBatFiles(AmTask task, string directory)
        {
            string name = task.InpFileNameWithoutExtension;
            var settings = task.CalculationSettings;

            try
            {
                Directory.CreateDirectory(directory);
                File.WriteAllText(Path.Combine(directory, name + ".bat"),
                    batText(task, getArguments(task, name, settings.CloseAfterExecutionFinished, settings.RunInSilentMode)));
                File.WriteAllText(Path.Combine(directory, name + "_batch.bat"),
                    batText(task, getArguments(task, name, true, true)));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageCenter.Instance.ErrorMessage($"Unable to write the batch files into \"{directory}\"", ex.Message);
            }
        }

        #region Private methods

        /// <summary>
        /// Runs the task's batch file, which starts the calculator program.
        /// </summary>
        private void startProgram(AmTask task)
        {
            string program = getProgramPath(task);
            if (string.IsNullOrEmpty(program) || !File.Exists(program))
            {
                MessageCenter.Instance.ErrorMessage($"Analysis of the task \"{task.Name}\" could not be started",
                    $"The calculator program \"{program}\" was not found.", true);
                CalculationWasExited?.Invoke(task);
                return;
            }

            var info = new ProcessStartInfo(Path.Combine(task.InpDirectoryPath, task.InpFileNameWithoutExtension + ".bat"))
            {
                WorkingDirectory = task.InpDirectoryPath,
                UseShellExecute = true
            };

            try
            {
                var process = Process.Start(info);
                process.EnableRaisingEvents = true;
                process.Exited += (s, e) => onUiThread(() => CalculationWasExited?.Invoke(task));
                MessageCenter.Instance.InfoMessage($"Analysis of the task \"{task.Name}\" started", program);
            }
            catch (Exception ex)
            {
                MessageCenter.Instance.ErrorMessage($"Analysis of the task \"{task.Name}\" could not be started", ex.Message, true);
                CalculationWasExited?.Invoke(task);
            }
        }

        private static string batText(AmTask task, string arguments)
        {
            var sb = new StringBuilder();
            sb.AppendLine("@echo off");
            sb.AppendLine("cd /d \"%~dp0\"");
            sb.AppendLine($"\"{getProgramPath(task, true)}\" {arguments}");
            return sb.ToString();
        }

        /// <summary>
        /// The command line of the calculator, as the studio reads it: module, run switches and the
        /// input, output, message and error files named after the INP file (or, for the studio, the
        /// task's existing project).
        /// </summary>
        private static string getArguments(AmTask task, string name, bool close, bool silent)
        {
            var settings = task.CalculationSettings;
            var sb = new StringBuilder();
            bool studio = settings.Calculator == CalculatorEnum.AtenaStudio;
            sb.Append($"/M {GetStructuresModule()}");
            // The studio starts the analysis only when the task asks for it; the other calculators always run it.
            if (close)
                sb.Append(" /batch_execute");
            else if (!studio || settings.Execute)
                sb.Append(" /execute");
            if (settings.OverwriteProtocolFiles)
                sb.Append(" /o");
            if (settings.CatchFPInstructs)
                sb.Append(" /catch_fp_instructs");
            if (silent)
                sb.Append(" /silent");
            // Turbo mode belongs to a run: without one the studio would open with its panes closed.
            if (studio && settings.RunInTurboMode && (close || settings.Execute))
                sb.Append(" /turbo");
            sb.Append($" /threads {getNumberOfThreads(settings.NumberOfThreads)}");
            // The studio can open the task's existing project instead of making one from the INP file.
            if (studio && settings.UseExistingCcsFile && !string.IsNullOrEmpty(settings.ExistingCcsFilePath))
                sb.Append($" \"{settings.ExistingCcsFilePath}\"");
            else
                sb.Append($" /inp \"{name}.inp\" \"{name}.out\" \"{name}.msg\" \"{name}.err\"");
            return sb.ToString();
        }

        /// <summary>
        /// The calculator program: the manual path when set, else the program in the installation folder
        /// named by the environment variable "Atena2026". In a batch file the variable is written as is.
        /// </summary>
        private static string getProgramPath(AmTask task, bool forBatFile = false)
        {
            var settings = task.CalculationSettings;
            if (settings.UseManualCalculateInPath && !string.IsNullOrEmpty(settings.ManualCalculateInPath))
                return settings.ManualCalculateInPath;

            const string variable = "Atena2026";
            string name;
            switch (settings.Calculator)
            {
                case CalculatorEnum.AtenaWin:
                    name = "AtenaWin64.exe";
                    break;
                case CalculatorEnum.AtenaConsole:
                    name = "AtenaConsole64.exe";
                    break;
                default:
                    name = "AtenaStudio.exe";
                    break;
            }

            if (forBatFile)
                return $"%{variable}%{name}";
            string folder = Environment.GetEnvironmentVariable(variable);
            return folder == null ? null : folder + name;
        }

        /// <summary>
        /// The thread count as the studio's /threads switch reads it: a negative count leaves that many
        /// processors unused, 0 uses all of them.
        /// </summary>
        private static int getNumberOfThreads(NumberOfThreadsEnum threads)
        {
            switch (threads)
            {
                case NumberOfThreadsEnum.Minus4: return -4;
                case NumberOfThreadsEnum.Minus3: return -3;
                case NumberOfThreadsEnum.Minus2: return -2;
                case NumberOfThreadsEnum.Minus1: return -1;
                case NumberOfThreadsEnum.All: return 0;
                default: return threads - NumberOfThreadsEnum.One + 1;
            }
        }

        private static void onUiThread(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action);
        }

        #endregion
    }
}
