/*
 * Sets up an optimization project in a WPF page: the user picks a model input file and a target
 * data file, and the page looks for a monitors file next to the model, offering to run the initial
 * model when it is missing. The project type decides which help texts are shown and which handler
 * the launch button gets; that handler passes the project to the frc or sa panel and hides the
 * general panel. Picking an input file also loads any saved configuration and earlier iteration
 * folders, so the user can resume or start over. All state lives in the shared ProjectModel.
 */
namespace SystemIdentifier.FE.Views
{
    using LiveCharts;
    using LiveCharts.Wpf;
    using Microsoft.Win32;
    using System;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using SystemIdentifier.DTO;
    using SystemIdentifier.FE.ViewModels;
    using SystemIdentifier.Impl;
    using SystemIdentifier.Utils;
    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for ProjectConfig.xaml
    /// </summary>
    public partial class ProjectConfig : Page
    {
        public ProjectConfig(ProjectModel project)
        {
            InitializeComponent();
            // DataContext and Project are the same object, so bindings show the changes the
            // handlers make to Project; Init has to run after this because SetModule reads
            // Project.ProjectType.
            this.DataContext = this.Project = project;
            this.Init();
        }

        public ProjectModel Project { get; private set; }

        private readonly string inpTxtFrc = "Select a model to optimize. The model should include a max crack monitor, a displacement monitor and a load/reaction monitor which may be compared to target values.";

        private readonly string exTxtFrc = "Select a csv/xlsx file containing the target load-displacement values. The file should have displacement values in the first column and load values in the second column, units and signs matching the modeled monitors.";

        private readonly string inpTxtSa = "Select a model to optimize. Material parameters marked with a special string before their numerical value are considered input variables to be optimized. Example: E /*# E*/ 3.872e+04.";

        private readonly string exTxtSa = "Select a csv/xlsx file containing the target values as a two column (x,y) data set, units and signs matching the modeled monitors.";

        private void Init()
        {
            // Set generic configuration
            this.SetModule();
            this.Logo.Source = new BitmapImage(new Uri("/Resources/eurostars_logo.png", UriKind.Relative));

            this.general.Visibility = Visibility.Visible;
            this.frc.Visibility = this.sa.Visibility = this.run.Visibility = Visibility.Collapsed;

            // Launch stays disabled until EnableLaunchButton finds Project.IsReady true.
            this.launchButton.IsEnabled = false;
            this.error.Text = string.Empty;
            this.frc.Reset();
            this.sa.Reset();
        }

        private void SetModule()
        {
            // Each call adds another Click handler, and Init calls this once from the constructor;
            // a project type other than FRC or SA attaches no handler, so launch does nothing.
            switch (Project.ProjectType)
            {
                case ProjectType.FRC:
                    this.inpTxt.Text = this.inpTxtFrc;
                    this.exTxt.Text = this.exTxtFrc;
                    this.launchButton.Click += ClickFrcButton;
                    return;
                case ProjectType.SA:
                    this.inpTxt.Text = this.inpTxtSa;
                    this.exTxt.Text = this.exTxtSa;
                    this.launchButton.Click += ClickSaButton;
                    return;
            }
        }

        private void ClickFrcButton(object sender, RoutedEventArgs e)
        {
            try
            {
                // If Init throws, the visibility lines below are skipped, so the general panel
                // stays in view next to the error text.
                this.frc.Init(Project);
                this.frc.Visibility = Visibility.Visible;
                this.general.Visibility = Visibility.Collapsed;
            }
            catch (Exception err)
            {
                error.Text = $"Error: {err.Message} Please check your files and try again.";
            }
        }

        private void ClickSaButton(object sender, RoutedEventArgs e)
        {
            try
            {
                this.sa.Init(Project);
                this.sa.Visibility = Visibility.Visible;
                this.general.Visibility = Visibility.Collapsed;
            }
            catch (Exception err)
            {
                error.Text = $"Error: {err.Message} Please check your files and try again.";
            }
        }

        private void CreateOrResume()
        {
            // Resets the resume limit before each newly chosen input file, so a limit from an
            // earlier file does not carry over.
            this.iterUpDown.MinValue = 1;
            var config = this.PrevContent(Project.InpPath);

            // If a config was found, the csv is confirmed to exist, thus just extract/assign config
            if (config != null)
            {
                // Saved settings are restored only when the stored external file path still exists
                // on disk; the target error is taken from Item2 of the first targetError entry.
                if (System.IO.File.Exists(config.extPath))
                {
                    this.Project.ExternalCsv = config.extPath;
                    this.Project.TargetError = config.targetError[0].Item2;
                    this.Project.MaxIter = config.maxIterations;
                }
            }

            // Each returned path is an earlier iteration folder, so the array length is the number
            // of completed iterations.
            var prevRes = Iteration.SortedIterationPaths(Project.InpPath);
            if (prevRes.Length > 0)
            {
                this.ClearProjectYesNo(prevRes);
            }
            this.EnableLaunchButton();
            return;
        }

        public ProjectConfiguration PrevContent(string inpPath)
        {
            try
            {
                // Any exception, or a missing result, becomes null, which CreateOrResume treats as
                // "no saved configuration".
                return Configuration.CheckPrevContent(inpPath)?.Value;
            }
            catch
            {
                return null;
            }
        }

        private void ClearProjectYesNo(string[] prevRes)
        {
            if (MessageBoxResult.Yes == MessageBox.Show($"Click 'Yes' to create new project or 'No' to resume from itertion {prevRes.Length}.", "Create new project?", MessageBoxButton.YesNo, MessageBoxImage.Asterisk))
            {
                // Deletion runs on a background thread and is not awaited, so CreateOrResume goes
                // on to EnableLaunchButton while the folders are still being removed.
                Task.Run(() => this.ClearProjectFiles(prevRes));
            }
            else
            {
                // Example: with 3 earlier iteration folders the minimum becomes 4, so a resumed
                // run continues after the last finished iteration.
                this.iterUpDown.MinValue = Math.Max(1, prevRes.Length + 1);
            }
        }

        private void ClearProjectFiles(string[] dirs)
        {
            foreach (var dir in dirs)
            {
                // The recursive flag removes each folder together with everything inside it.
                System.IO.Directory.Delete(dir, true);
            }
        }

        private void EnableLaunchButton()
        {
            this.launchButton.IsEnabled = Project.IsReady;
        }

        private void ClickImportInpButton(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = this.FileDialog(new string[] { "inp" });
            if (dialog.ShowDialog().Value)
            {
                Project.InpPath = dialog.FileName;
                this.CheckMonitors();
                this.CreateOrResume();
                return;
            }
        }

        private void CheckMonitors()
        {
            // monitors.csv is looked for in the same directory as the chosen input file.
            var monitorsPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Project.InpPath), "monitors.csv");
            if (System.IO.File.Exists(monitorsPath))
            {
                Project.MonitorsPath = monitorsPath;
                // Hidden keeps the button's layout space, unlike Collapsed.
                this.run.Visibility = Visibility.Hidden;
                this.EnableLaunchButton();
            }
            else
            {
                // The message is stored in MonitorsPath so that it appears where the path would be
                // displayed.
                Project.MonitorsPath = "monitors.csv not found";
                this.run.Content = " Run initial model ";
                this.run.IsEnabled = true;
                this.run.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Example: {"csv", "xlsx"} gives "Files|*.csv;*.xlsx".
        /// </summary>
        private string FileFilter(string[] types) => $"Files|{string.Join(";", types.Select(t => $"*.{t}"))}";

        private OpenFileDialog FileDialog(string[] types) => new OpenFileDialog()
        {
            Title = "Open",
            Filter = this.FileFilter(types),
            RestoreDirectory = true
        };

        private void ClickImportExternalCsvButton(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = this.FileDialog(new string[] { "csv", "xlsx" });
            if (dialog.ShowDialog().Value)
            {
                Project.ExternalCsv = dialog.FileName;
                this.EnableLaunchButton();
            }
        }

        /// <summary>
        /// Awaiting the background run keeps the UI responsive; whether it succeeds or fails,
        /// CheckMonitors then checks again for monitors.csv and either hides the run button or
        /// re-enables it.
        /// </summary>
        private async void ClickRunButton(object sender, RoutedEventArgs e)
        {
            this.run.Content = " Running initial model";
            Project.MonitorsPath = "Please wait";
            this.run.IsEnabled = false;
            try
            {
                await this.RunAtenaTask();
            }
            catch (Exception err)
            {
                error.Text = $"Error: {err.Message}";
            }
            this.CheckMonitors();
        }

        private Task RunAtenaTask()
        {
            return Task.Run(() =>
            {
                // Blocks the worker thread until the external process exits, so the awaiting
                // handler resumes only after the run has finished.
                Atena.RunAtenaInp(Project.InpPath).WaitForExit();
            });
        }
    }
}
