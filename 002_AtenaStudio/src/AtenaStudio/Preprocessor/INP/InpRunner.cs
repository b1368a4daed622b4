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
    /// Runs a task's analysis: writes the task's INP file, the batch files that run the solver on it,
    /// and starts the run. The ATENA Studio calculator runs in this process through the solver
    /// interface (RennoVex.Execution); AtenaWin and ATENA Console run as programs through the batch file.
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
                start(task);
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

        private void start(AmTask task)
        {
            if (task.CalculationSettings.Calculator == CalculatorEnum.AtenaStudio)
            {
                startExecution(task);
            }
            else
            {
                startProgram(task);
            }
        }

        /// <summary>
        /// Runs the analysis in this process through the solver interface. Failures end in the error
        /// message and the exit event.
        /// </summary>
        private void startExecution(AmTask task)
        {
            var settings = task.CalculationSettings;
            var parameters = new ExecutionInpParameters
            {
                ModelName = GetStructuresModule(),
                InpFile = task.InpFilePath,
                CatchFPInstructs = settings.CatchFPInstructs,
                NumberOfThreads = getNumberOfThreads(settings.NumberOfThreads)
            };

            var execution = Execution.CreateNew(parameters);
            string error = null;
            execution.ErrorOccured += (message, isUrgent) => error = message;
            execution.Finished += (s, e) => onUiThread(() =>
            {
                if (execution.FinishedThroughError || error != null)
                {
                    MessageCenter.Instance.ErrorMessage($"Analysis of the task \"{task.Name}\" failed", error, !settings.RunInSilentMode);
                }
                else
                {
                    MessageCenter.Instance.SuccessMessage($"Analysis of the task \"{task.Name}\" finished");
                }
                CalculationWasExited?.Invoke(task);
            });

            try
            {
                MessageCenter.Instance.InfoMessage($"Analysis of the task \"{task.Name}\" started", task.InpFilePath);
                execution.Start(true);
            }
            catch (Exception ex)
            {
                MessageCenter.Instance.ErrorMessage($"Analysis of the task \"{task.Name}\" could not be started", ex.Message, !settings.RunInSilentMode);
                CalculationWasExited?.Invoke(task);
            }
        }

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
        /// input, output, message and error files named after the INP file.
        /// </summary>
        private static string getArguments(AmTask task, string name, bool close, bool silent)
        {
            var settings = task.CalculationSettings;
            var sb = new StringBuilder();
            sb.Append($"/M {GetStructuresModule()}");
            sb.Append(close ? " /batch_execute" : " /execute");
            if (settings.OverwriteProtocolFiles)
                sb.Append(" /o");
            if (settings.CatchFPInstructs)
                sb.Append(" /catch_fp_instructs");
            if (silent)
                sb.Append(" /silent");
            sb.Append($" /threads {getNumberOfThreads(settings.NumberOfThreads)}");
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
