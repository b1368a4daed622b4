// Stand-in for ConsoleControl.WPF.ConsoleControl and ConsoleControlAPI.ProcessInterface: starts a process
// with redirected output and shows its output and error text in a read-only text box.
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media;

namespace ConsoleControlAPI
{
    public class ProcessInterface
    {
        public Process Process { get; internal set; }
    }
}

namespace ConsoleControl.WPF
{
    public class ConsoleControl : UserControl
    {
        private readonly TextBox output = new TextBox
        {
            IsReadOnly = true, FontFamily = new FontFamily("Consolas"), Background = Brushes.Black, Foreground = Brushes.LightGray,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto, TextWrapping = System.Windows.TextWrapping.Wrap
        };

        public ConsoleControlAPI.ProcessInterface ProcessInterface { get; } = new ConsoleControlAPI.ProcessInterface();

        public ConsoleControl()
        {
            Content = output;
        }

        private void Write(string text)
        {
            if (text == null) return;
            Dispatcher.BeginInvoke(new Action(() => { output.AppendText(text + Environment.NewLine); output.ScrollToEnd(); }));
        }

        /// <summary>Starts the process; a start failure is written into the console.</summary>
        public void StartProcess(ProcessStartInfo info)
        {
            info.UseShellExecute = false;
            // Standard input is not redirected and the text box is read-only, so nothing can be
            // typed to the process here, unlike ConsoleControl, which passes typed input to it.
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            info.CreateNoWindow = true;
            var process = new Process { StartInfo = info, EnableRaisingEvents = true };
            process.OutputDataReceived += (s, e) => Write(e.Data);
            process.ErrorDataReceived += (s, e) => Write(e.Data);
            ProcessInterface.Process = process;
            try
            {
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
            catch (Exception e)
            {
                Write($"Failed to start process {info.FileName}: {e.Message}");
            }
        }
    }
}
