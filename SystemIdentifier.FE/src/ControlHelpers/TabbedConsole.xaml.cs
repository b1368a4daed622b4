/*
 * A control that runs a batch of external processes, each in its own console tab, and removes a
 * tab when its process exits. A bounded number of processes run at once. It also sends Console
 * output from the whole process into the status text box. All UI work goes through the Dispatcher,
 * while the waiting happens on pool threads.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Controls;
using ConsoleControl.WPF;
using Microsoft.FSharp.Collections;

namespace SystemIdentifier.FE.ControlHelpers
{
    /// <summary>
    /// Interaction logic for TabbedConsole.xaml
    /// </summary>
    public partial class TabbedConsole : UserControl
    {
        public TabbedConsole()
        {
            InitializeComponent();
            // Console.SetOut is process-wide, so Console.Write calls from anywhere in the
            // application show up in this control's status box.
            Console.SetOut(new ConsoleWriter(status, Dispatcher));
        }

        public Task RunAllInQueue(FSharpList<ProcessStartInfo> tasks, int maxParallel)
        {
            // Task.Run keeps the blocking Parallel.ForEach off the UI thread. Each worker holds
            // one of the maxParallel slots until its process exits. Only after that is the next
            // ProcessStartInfo started.
            return Task.Run(() => Parallel.ForEach(tasks, new ParallelOptions { MaxDegreeOfParallelism = maxParallel }, task =>
            {
                var (tab, p) = RunConsoleTask(task);
                p.WaitForExit();
                // The tab is removed only after WaitForExit returns, so a tab stays visible for
                // the whole life of its process.
                RemoveCompletedTaskTab(tab);
            }));
        }

        private void RemoveCompletedTaskTab(TabItem tab)
        {
            Dispatcher.Invoke(() =>
            {
                tabs.Items.Remove(tab);
            });
        }

        /// <summary>
        /// The console control has to be made and started on the UI thread. Invoke blocks until
        /// that is done, so tab and p are already set when the tuple is returned.
        /// </summary>
        private Tuple<TabItem, Process> RunConsoleTask(ProcessStartInfo task)
        {
            Process p = null;
            TabItem tab = null;
            Dispatcher.Invoke(() =>
            {
                tab = new TabItem { Header = $"ATENA {task.PasswordInClearText}" };
                var console = new ConsoleControl.WPF.ConsoleControl();
                tab.Content = console;
                tabs.Items.Add(tab);
                console.StartProcess(task);
                p = console.ProcessInterface.Process;

            });
            return Tuple.Create(tab, p);
        }
    }
}
