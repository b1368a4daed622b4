/*
 * Starts a new project after the user settles any unsaved changes and confirms the new-project
 * dialog. The save prompt lets Yes save first and No discard. Any other answer ends the command
 * with nothing changed, and so does closing the dialog without confirming. The settings the dialog
 * collected then replace the current project, and the result is saved at once so it begins with no
 * pending changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command: the private constructor leaves Instance as the only way to reach it.
    /// </summary>
    public sealed class ProjectNewCommand : BaseCommand
    {
        #region Singleton

        private static readonly ProjectNewCommand _instance;

        /// <summary>
        /// The static constructor runs once, before the type is first used, so _instance is set
        /// before Instance is read.
        /// </summary>
        static ProjectNewCommand()
        {
            _instance = new ProjectNewCommand();
        }

        private ProjectNewCommand() { }

        public static ProjectNewCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Singleton

        protected override void DoExecute(Object parameter)
        {
            // Stays false when the prompt returns neither Yes nor No, such as Cancel, which skips
            // the dialog.
            Boolean cont = false;

            if (PreProject.Instance.NeedToSave)
            {
                MessageBoxResult result = RegularMessages.AskToSaveProject();
                if (result == MessageBoxResult.Yes)
                {
                    // The old project is saved here, before ProjectSettings take the new values
                    // below, so it is written under its current name and folder.
                    ProjectSaveCommand.Instance.Execute(this);
                    cont = true;
                }
                else if (result == MessageBoxResult.No)
                {
                    cont = true;
                }
            }
            else
            {
                cont = true;
            }

            if (cont)
            {
                NewPreProjectDialog dlg = new NewPreProjectDialog();
                // ShowDialog returns a nullable Boolean; both false and null end the command
                // before any data is touched.
                if (dlg.ShowDialog() != true)
                    return;

                // All data is cleared only after the dialog is confirmed. The project settings go
                // back to their defaults first and then take the dialog's name, folder, analysis,
                // space and units. The windows are then reinitialized, the new project is saved
                // over the file the dialog wrote, and it is marked unchanged before the redraw.
                var dialogVM = (ViewModel.NewPreProjectViewModel)dlg.DataContext;
                ProjectSettings.Instance.SetDefault(false);
                ProjectSettings.Instance.ProjectName = dialogVM.ProjectName;
                ProjectSettings.Instance.ProjectDirectoryPath = dialogVM.ProjectDirectoryPath;
                ProjectSettings.Instance.AnalysisType = dialogVM.AnalysisType;
                ProjectSettings.Instance.SpaceType = dialogVM.SpaceType;
                ProjectSettings.Instance.UnitsBaseSystem = dialogVM.UnitsBaseSystem;
                ProjectHelper.ClearAll(false, false);
                ViewModel.ProjectAutoSaveUSViewModel.RestartOrStopAutoSave();

                PreWindowManager.Instance.Initialize();
                if (PreWindowManager.Instance.CollectionVM != null)
                    PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();

                ProjectSaveCommand.Instance.Execute(null);
                PreProject.Instance.NeedToSave = false;

                PreWindowManager.Instance.RedrawAllViewports(true, true);
            }
        }
    }
}
