/*
 * Runs the start window: it binds a new ProjectModel as DataContext and shows a ProjectConfig view
 * for the chosen module type, FRC or SA. A new project from the menu resets through Init and then
 * selects the module, which rebuilds the config view with the new type. Export copies the
 * top-level files of Iteration folders beside the imported input file into a user-chosen folder,
 * asking before writing into an existing one. The help items open the examples folder or the
 * manual through the shell when they exist.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
using SystemIdentifier.DTO;
using SystemIdentifier.FE.ViewModels;
using SystemIdentifier.FE.ControlHelpers;
using System.Diagnostics;
using System.Windows.Forms;

namespace SystemIdentifier.FE
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : Window
    {
        /// <summary>
        /// Relative path; ClickExamples joins it to the machine's common documents folder.
        /// </summary>
        private static readonly String ExamplesDirectoryPath = @"ATENA Examples\Science\GiD\APIS FRC";

        /// <summary>
        /// Absolute path; ClickUserManual opens it only if the file exists.
        /// </summary>
        private static readonly String UserManualFilePath = @"C:\Program Files (x86)\CervenkaConsulting\AtenaV5\Documentation\ATENA Science\APIS_FRC_Users_Manual.pdf";

        /// <summary>
        /// Replaced by each Init; the same instance is passed to the config view.
        /// </summary>
        public ProjectModel Project { get; private set; }

        /// <summary>
        /// Init has handler-style parameters with defaults, so it serves both as the start-up call
        /// and as an event handler.
        /// </summary>
        public Welcome() {
            InitializeComponent();
            LiveCharts.Wpf.Charts.Base.Chart.Colors = ChartColors.ColorCollection;
            Init(null, null);
        }

        /// <summary>
        /// Makes the module selector visible, but ShowConfigView at the end hides it again. The
        /// result is a fresh FRC project with its config view shown and the new-project menu items
        /// collapsed.
        /// </summary>
        private void Init(object sender = null, RoutedEventArgs e = null) {
            moduleSelect.Visibility = Visibility.Visible;
            projectConfig.Visibility = Visibility.Collapsed;
            // Project and DataContext get the same new instance, so bindings and the code see one
            // model.
            DataContext = Project = new ProjectModel();
            MenuNewFRCProject.Visibility = Visibility.Collapsed;
            MenuNewSAProject.Visibility = Visibility.Collapsed;

            Project.ProjectType = ProjectType.FRC;
            ShowConfigView();
        }

        private void ShowConfigView() {
            // A new config view is built for the current Project on each call, replacing the
            // previous content.
            var config = new Views.ProjectConfig(Project);
            projectConfig.Content = config;
            projectConfig.Visibility = Visibility.Visible;
            moduleSelect.Visibility = Visibility.Hidden;
        }

        private void FrcModule(object sender, RoutedEventArgs e) {
            // The type is set before the view is built, so the new view is created for this
            // module.
            Project.ProjectType = ProjectType.FRC;
            ShowConfigView();
        }


        private void SaModule(object sender, RoutedEventArgs e) {
            Project.ProjectType = ProjectType.SA;
            ShowConfigView();
        }



        private void ClickExportAllVariants(object sender, RoutedEventArgs e) {
            var fbd = new FolderBrowserDialog {
                Description = "Select destination folder"
            };

            if(fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                string dest = fbd.SelectedPath;

                // Variants are the "Iteration*" folders next to the imported input file; before an
                // import there are none.
                string[] iterations = String.IsNullOrEmpty(Project.InpPath) ? new string[0] : Directory.GetDirectories(Path.GetDirectoryName(Project.InpPath), "Iteration*");

                if(iterations.Length == 0) {
                    System.Windows.MessageBox.Show("Run FRC analysis before exporting results", "No variants found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                foreach(string iteration in iterations) {
                    ExportIteration(iteration, dest);
                }
            }
        }

        /// <summary>
        /// The clicked menu item's DataContext is expected to be a ModelResults, and the folder
        /// containing its path is exported.
        /// </summary>
        private void ClickExportSpecific(object sender, RoutedEventArgs e) {
            ModelResults selectedResults = (e.OriginalSource as System.Windows.Controls.MenuItem).DataContext as ModelResults;
            string source = Path.GetDirectoryName(selectedResults.path);
            var fbd = new FolderBrowserDialog {
                Description = "Select destination folder"
            };
            if(fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                ExportIteration(source, fbd.SelectedPath);
            }
        }

        private void ClickExamples(object sender, RoutedEventArgs e) {
            string examples = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), ExamplesDirectoryPath);

            if(Directory.Exists(examples)) {
                // UseShellExecute opens the folder with the shell's default handler.
                Process.Start(new ProcessStartInfo(examples) { UseShellExecute = true });
            }
        }

        private void ClickAbout(object sender, RoutedEventArgs e) {
            Views.AboutBox aboutBox = new Views.AboutBox();
            aboutBox.ShowDialog();
            return;
        }

        private void ClickNewFrcProject(object sender, RoutedEventArgs e) {
            // Init already shows an FRC config view, so FrcModule builds it a second time for the
            // fresh project.
            Init();
            FrcModule(sender, e);
        }

        private void ClickNewSaProject(object sender, RoutedEventArgs e) {
            // Init first builds an FRC view; SaModule then switches the type to SA and replaces
            // the view.
            Init();
            SaModule(sender, e);
        }

        private void ClickUserManual(object sender, RoutedEventArgs e) {
            if(File.Exists(UserManualFilePath)) {
                Process.Start(new ProcessStartInfo(UserManualFilePath) { UseShellExecute = true });
            }
        }


        /// <summary>
        /// Copies only the top-level files of copyFrom into copyTo under a folder with the same
        /// name; subfolders are skipped. If that folder exists, Yes overwrites files with the same
        /// names and keeps the rest, and No copies nothing.
        /// </summary>
        private void ExportIteration(string copyFrom, string copyTo) {
            var dir = new DirectoryInfo(copyFrom);
            FileInfo[] files = dir.GetFiles();

            if(!Directory.Exists(Path.Combine(copyTo, dir.Name))) {
                Directory.CreateDirectory(Path.Combine(copyTo, dir.Name));
                foreach(var file in files) {
                    string destFilePath = Path.Combine(copyTo, dir.Name, file.Name);
                    file.CopyTo(destFilePath, true);
                }
            } else {
                var result = System.Windows.MessageBox.Show("Overwrite?", String.Format("Folder {0} already exists in chosen directory", dir.Name), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if(result == MessageBoxResult.Yes) {
                    foreach(var file in files) {
                        string destFilePath = Path.Combine(copyTo, dir.Name, file.Name);
                        file.CopyTo(destFilePath, true);
                    }
                }
            }

        }
    }
}
