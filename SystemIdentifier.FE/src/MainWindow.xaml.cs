/*
 * Runs the main window of a project: the user imports an .inp input file, and the code looks for
 * monitors.csv beside it or runs the initial model to produce it. It then restores any settings
 * saved for that input and offers to delete or resume earlier Iteration folders. After each input
 * change, EnableFrc enables the FRC button only when the shared ProjectModel reports IsReady. That
 * model is also the window's DataContext, and Init replaces it on reset. Export copies the files
 * of Iteration folders to a chosen folder, and the help items open the examples folder or the
 * manual through the shell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using SystemIdentifier.DTO;
using SystemIdentifier.Utils;
using System.Threading.Tasks;
using SystemIdentifier.FE.ViewModels;
using SystemIdentifier.FE.ControlHelpers;
using System.Diagnostics;

namespace SystemIdentifier.FE {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// Relative path; ClickExamples joins it to the machine's common documents folder.
        /// </summary>
        private static readonly String ExamplesDirectoryPath = @"ATENA Examples\Science\GiD\APIS FRC";

        /// <summary>
        /// Absolute path; ClickUserManual opens it only when the file exists there, and does
        /// nothing otherwise.
        /// </summary>
        private static readonly String UserManualFilePath = @"C:\Program Files (x86)\CervenkaConsulting\AtenaV5\Documentation\ATENA Science\APIS_FRC_Users_Manual.pdf";
        /// <summary>
        /// Init replaces this with a new instance, so code must not hold a reference to it across a
        /// reset.
        /// </summary>
        public ProjectModel Project { get; private set; }

        public MainWindow() {
            InitializeComponent();
            // Sets a static, process-wide chart palette before Init, so every chart uses these
            // colours.
            LiveCharts.Wpf.Charts.Base.Chart.Colors = ChartColors.ColorCollection;
            Init();
        }

        private void ValidateDate() {
            var date = new DateTime(2020, 7, 20);
            if(date <= DateTime.Today) {
                System.Windows.MessageBox.Show("Evaluation version has expired", "APIS FRC", MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
            }
        }

        #region Event handlers
       
        /// <summary>
        /// Restores the start state: a new FRC project bound as DataContext, only the general panel
        /// visible and the FRC button disabled. The constructor calls it, and so does a reset.
        /// </summary>
        void Init() {
            Logo.Source = new BitmapImage(new Uri(@"/Resources/eurostars_logo.png", UriKind.Relative));
            Project = new ProjectModel() { ProjectType = ProjectType.FRC };
            DataContext = Project;
            general.Visibility = Visibility.Visible;
            frc.Visibility = run.Visibility = Visibility.Collapsed;
            frcButton.IsEnabled = false;
            frc.Reset();
        }

        void ClickAbout(object sender, System.Windows.RoutedEventArgs e) {
            Views.AboutBox aboutBox = new Views.AboutBox();
            aboutBox.ShowDialog();
            return;
        }

        /// <summary>
        /// Switches to the FRC panel only if frc.Init succeeds. On an exception the general panel
        /// stays visible and the message is shown in the error text.
        /// </summary>
        void ClickFrcButton(object sender, System.Windows.RoutedEventArgs e) {
            try {
                frc.Init(Project); 
                frc.Visibility = Visibility.Visible;
                general.Visibility = Visibility.Hidden;
            } catch(Exception ex) {
                error.Text = String.Format("Error: {0} Please check your files and try again.", ex.Message);
            }
        }

        /// <summary>
        /// Returns the configuration stored for this input file. It returns null both when nothing
        /// is stored and when reading throws, so callers cannot tell the two cases apart.
        /// </summary>
        public ProjectConfiguration PrevContent(string inpPath) {
            try {
                return Configuration.CheckPrevContent(inpPath)?.Value;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// The lower bound is first reset to 1, so a bound raised by an earlier resume does not
        /// carry over to a new import.
        /// </summary>
        void CreateOrResume() {
            iterUpDown.MinValue = 1;
            var prev = PrevContent(Project.InpPath);
            // Saved settings are applied only when the external data file they point to still
            // exists. The target error is taken from Item2 of the first targetError entry.
            if (prev != null&& File.Exists(prev.extPath)) {
                Project.ExternalCsv = prev.extPath;
                Project.TargetError = prev.targetError[0].Item2;
                Project.MaxIter = prev.maxIterations;
            }
            // Earlier results are the iteration folders of this input; if any exist, the user is
            // asked whether to discard them.
            var prevRes = Impl.Iteration.SortedIterationPaths(Project.InpPath);
            if (prevRes.Length > 0)
                ClearProjectYesNo(prevRes);

            EnableFrc();
        }

        void ClearProjectYesNo(string[] prevRes) {
            
            // Yes deletes the folders on a background task that is not awaited, so EnableFrc runs
            // before the deletion has finished.
            if (System.Windows.MessageBoxResult.Yes == System.Windows.MessageBox.Show(String.Format("Click 'Yes' to create new project or 'No' to resume from itertion {0}.", prevRes.Length), "Create new project?", MessageBoxButton.YesNo, MessageBoxImage.Asterisk)) {
                Task.Run(() => ClearProjectFiles(prevRes));
            } else {
                // No resumes after the existing results: with 3 iteration folders, the lowest
                // selectable iteration becomes 4.
                iterUpDown.MinValue = Math.Max(1, prevRes.Length + 1);

            }
        }

        void ClearProjectFiles(string[] dirs) {
            foreach (var i in dirs) {
                // Deletes each folder recursively, including all its contents.
                Directory.Delete(i, true);
            }
        }

        void EnableFrc() {
            // Re-evaluated after every input change, because IsReady depends on the paths set so
            // far.
            frcButton.IsEnabled = Project.IsReady;
        }

        void ClickImportInpButton(object sender, System.Windows.RoutedEventArgs e) {
            var openFileDialog = FileDialog(new[] { "inp" });
            if (openFileDialog.ShowDialog() == true) {
                // The order matters: the monitors check sets MonitorsPath before CreateOrResume
                // restores settings and calls EnableFrc.
                Project.InpPath = openFileDialog.FileName;
                CheckMonitors();
                CreateOrResume();
            }
        }

        void CheckMonitors() {
            // monitors.csv is expected in the same directory as the .inp file.
            string expectedPath = Path.Combine(Path.GetDirectoryName(Project.InpPath), "monitors.csv");
            if (File.Exists(expectedPath)) { 
                Project.MonitorsPath = expectedPath;
                run.Visibility = Visibility.Hidden;
                EnableFrc();
            } else {
                // When the file is missing, MonitorsPath holds a status text instead of a path,
                // and the run button is offered so the initial model can produce the file.
                Project.MonitorsPath = "monitors.csv not found";
                run.Content = " Run initial model ";
                run.IsEnabled = true;
                run.Visibility = Visibility.Visible;
            }
                
        }

        /// <summary>
        /// Builds a dialog filter from extensions; for example, { "csv", "xlsx" } gives
        /// "Files|*.csv;*.xlsx".
        /// </summary>
        private static string FileFilter(string[] types) => $"Files|{String.Join(";", types.Select(t => $"*.{t}"))}";

        /// <summary>
        /// RestoreDirectory makes the dialog put the process's current directory back after it
        /// closes.
        /// </summary>
        private static Microsoft.Win32.OpenFileDialog FileDialog(string[] types) => new Microsoft.Win32.OpenFileDialog() {
            Title = "Open",
            Filter = FileFilter(types),
            RestoreDirectory = true
        };

        void ClickImportExternalCsvButton(object sender, System.Windows.RoutedEventArgs e) {
            var openFileDialog = FileDialog(new[] { "csv", "xlsx" });
            if (openFileDialog.ShowDialog() == true){
                Project.ExternalCsv = openFileDialog.FileName;
                EnableFrc();
                
            }
        }

        void ClickResetProject(object sender, System.Windows.RoutedEventArgs e) {
            Init();
            error.Text = string.Empty;
        }

        /// <summary>
        /// Disables the run button and shows a wait text while the model runs off the UI thread.
        /// CheckMonitors runs afterwards whether the run succeeded or not, and re-offers the button
        /// if monitors.csv is still absent.
        /// </summary>
        async void ClickRunButton(object sender, System.Windows.RoutedEventArgs e) {
            run.Content = " Running initial model";
            Project.MonitorsPath = "Please wait";
            run.IsEnabled = false;
            try {
                await RunAtenaTask();
            } catch(Exception ex) {
                error.Text = String.Format("Error: {0}", ex.Message);
            }
            CheckMonitors();
        }
        #endregion

        #region Export
        void ClickExportAllVariants(object sender, System.Windows.RoutedEventArgs e) {
            var fbd = new FolderBrowserDialog {
                Description = "Select destination folder"
            };

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                string dest = fbd.SelectedPath;

                // Before any input is imported there are no variants to look for, and the folder
                // search is skipped.
                string[] iterations = String.IsNullOrEmpty(Project.InpPath) ? new string[0] : Directory.GetDirectories(Path.GetDirectoryName(Project.InpPath), "Iteration*");

                if (iterations.Length == 0) {
                    System.Windows.MessageBox.Show("Run FRC analysis before exporting results", "No variants found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                // With no folders this loop does nothing, so only the message appears.
                foreach (var iteration in iterations) {
                    ExportIteration(iteration, dest);
                }
            }
        }

        void ClickExportSpecific(object sender, System.Windows.RoutedEventArgs e) {
            // The clicked menu item's DataContext is expected to be a ModelResults, and the folder
            // containing its path is exported.
            var selectedResults = (e.OriginalSource as System.Windows.Controls.MenuItem).DataContext as ModelResults;
            string source = Path.GetDirectoryName(selectedResults.path);
            var fbd = new FolderBrowserDialog {
                Description = "Select destination folder"
            };
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                ExportIteration(source, fbd.SelectedPath);
            }
        }

        void ClickExamples(object sender, System.Windows.RoutedEventArgs e) {
            string examples = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), ExamplesDirectoryPath);

            if(Directory.Exists(examples)) {
                // UseShellExecute lets the shell open the folder or document with its default
                // handler.
                Process.Start(new ProcessStartInfo(examples) { UseShellExecute = true });
            }
        }

        void ClickUserManual(object sender, System.Windows.RoutedEventArgs e) {
            if(File.Exists(UserManualFilePath)) {
                Process.Start(new ProcessStartInfo(UserManualFilePath) { UseShellExecute = true });
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Waits on a thread-pool thread for the process started by RunAtenaInp to exit, so the
        /// awaiting handler resumes only when the run is finished.
        /// </summary>
        private Task RunAtenaTask() => Task.Run(() => Atena.RunAtenaInp(Project.InpPath).WaitForExit());


        /// <summary>
        /// Copies only the top-level files of copyFrom into copyTo under a folder with the same
        /// name; subfolders are not copied. If that folder already exists, the user is asked first.
        /// Yes overwrites files with the same names and leaves other files in place, while No
        /// copies nothing.
        /// </summary>
        private void ExportIteration(string copyFrom, string copyTo) {
            var dir = new DirectoryInfo(copyFrom);
            FileInfo[] files = dir.GetFiles();

            if (!Directory.Exists(Path.Combine(copyTo, dir.Name))) {
                Directory.CreateDirectory(Path.Combine(copyTo, dir.Name));
                foreach (var file in files) {
                    string destFilePath = Path.Combine(copyTo, dir.Name, file.Name);
                    file.CopyTo(destFilePath, true);
                }
            }
            else {
                var result = System.Windows.MessageBox.Show("Overwrite?", String.Format("Folder {0} already exists in chosen directory", dir.Name), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Yes) {
                    foreach (var file in files) {
                        string destFilePath = Path.Combine(copyTo, dir.Name, file.Name);
                        file.CopyTo(destFilePath, true);
                    }
                }
            }
        
        }
        #endregion

    }
}
