/*
 * Writes the open project to its current ProjectFilePath by handing PreProject.SaveToFile the
 * serializers for data, scenes, T3d options, window layout and scripts, in the same order
 * ProjectSaveAsCommand uses. Changed user preferences are saved as well, a success message is
 * posted and the project is marked unchanged. ProjectNewCommand and ProjectOpenCommand run it
 * through Instance when the user chooses to save first.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Saves the project to its current ProjectFilePath without asking for a file name.
    /// </summary>
    public sealed class ProjectSaveCommand : BaseCommand
    {
        #region Singleton

        private static readonly ProjectSaveCommand _instance;

        static ProjectSaveCommand()
        {
            _instance = new ProjectSaveCommand();
        }

        private ProjectSaveCommand() { }

        public static ProjectSaveCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Singleton

        protected override void DoExecute(Object parameter)
        {
            // The wait cursor covers the project serialization and the user preferences save.
            using (new WaitCursor())
            {
                // The path is the current one, so nothing here changes the project name or
                // directory.
                PreProject.Instance.SaveToFile(PreProject.Instance.ProjectFilePath
                    , DataCenter.Instance.Serialize
                    , PreWindowManager.Instance.SerializeScenes
                    , T3dGlobalOptions.Instance.Serialize
                    , PreWindowManager.Instance.SaveLayout
                    , ScriptManager.Instance.Serialize);

                // Preferences are written only when they are flagged as changed.
                if (UserPreferences.Instance.NeedToBeSaved)
                    UserPreferences.Instance.SaveToFile();
            }
            

            MessageCenter.Instance.SuccessMessage($"Project saved in \"{PreProject.Instance.ProjectFilePath}\"");

            // If SaveToFile throws, this line is not reached and the project stays marked as
            // needing a save.
            PreProject.Instance.NeedToSave = false;
        }
    }
}
