using System;
using System.Diagnostics;
using System.IO;

namespace SystemIdentifier.Utils
{
    /// <summary>
    /// Runs the ATENA solver on an .inp file. The solver writes its monitors into monitors.csv beside the
    /// .inp (the model's PRINT commands). The command goes through the command shell, as the
    /// pre-processor's batch files do, so a missing solver ends in a shell error and no monitors.csv.
    /// </summary>
    public static class Atena
    {
        /// <summary>Environment variable naming the ATENA installation folder (ending with a separator).</summary>
        public const string InstallationVariable = "Atena2026";

        /// <summary>ATENA Console in the installation folder; without the variable, the program found on the PATH.</summary>
        public static string SolverPath { get; set; } =
            (Environment.GetEnvironmentVariable(InstallationVariable) ?? string.Empty) + "AtenaConsole64.exe";

        /// <summary>The solver's command line for the .inp: unattended run writing name.out/.msg/.err beside it.</summary>
        public static ProcessStartInfo SolverStartInfo(string inpPath)
        {
            var name = Path.GetFileNameWithoutExtension(inpPath);
            var command = $"\"{SolverPath}\" /M CCStructures /batch_execute /silent /inp \"{name}.inp\" \"{name}.out\" \"{name}.msg\" \"{name}.err\"";
            var info = new ProcessStartInfo { WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(inpPath)), UseShellExecute = false };
            if (OperatingSystem.IsWindows())
            {
                info.FileName = Environment.GetEnvironmentVariable("ComSpec") ?? "cmd.exe";
                info.Arguments = $"/c \"{command}\"";
            }
            else
            {
                info.FileName = "/bin/sh";
                info.ArgumentList.Add("-c");
                info.ArgumentList.Add(command);
            }
            return info;
        }

        public static Process RunAtenaInp(string inpPath) => Process.Start(SolverStartInfo(inpPath));
    }
}
