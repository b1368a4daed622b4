/*
 * Saves the project under a file the user picks and keeps its relative g-code trajectory files
 * reachable from the new folder. When the folder changes, the relative trajectory paths of macro
 * element solids and of CSV-defined construction processes are gathered before the settings take
 * the new name and folder. The project is then written through serializer callbacks under a wait
 * cursor. The user may then have the gathered files copied from the old folder to the same
 * relative place under the new one. The save ends by clearing the pending-changes flag and
 * recording the file among recent projects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

using Microsoft.Win32;

using AtenaStudio.Preprocessor.Data.Scripting;

using AtenaStudio.Utils;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ProjectSaveAsCommand : BaseCommand
    {
        #region Singleton

        private static readonly ProjectSaveAsCommand _instance;

        static ProjectSaveAsCommand()
        {
            _instance = new ProjectSaveAsCommand();
        }

        private ProjectSaveAsCommand() { }

        public static ProjectSaveAsCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Singleton

        protected override void DoExecute(Object parameter)
        {
            // The dialog starts with the current project file name.
            SaveFileDialog ofd = new SaveFileDialog
            {
                Filter = string.Format("Atena Preprocessor project file (*{0})|*{0}", ".pre"),
                FileName = PreProject.Instance.ProjectFileName
            };

            if (ofd.ShowDialog() == true)
            {
                // Read before the settings are overwritten below, as the source folder for
                // copying.
                String oldProjectPath = ProjectSettings.Instance.ProjectDirectoryPath;
                String newProjectPath = Path.GetDirectoryName(ofd.FileName);

                // A set, so a trajectory path shared by several solids or processes is copied only
                // once; it stays empty when the folder is unchanged.
                HashSet<String> filePaths = new HashSet<string>();
                // A plain string comparison: folders differing only in letter case or a trailing
                // backslash count as different.
                if(oldProjectPath != newProjectPath)
                {
                    IEnumerable<GmMacroElementSolid> relativeSolids =
                        from s in DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>()
                        where s.Printer3dSettings.CommonProperties.IsRelativeTrajectoryPath()
                        select s;

                    // Only construction processes whose trajectory is defined by a CSV file are
                    // considered.
                    IEnumerable<AmConstructionProcess> relativeCPs =
                        from cp in DataCenter.Instance.AmConstructionProcesses
                        where cp.CommonProperties.TrajectoryDefinition == TrajectoryDefinition.CSV
                            && cp.CommonProperties.IsRelativeTrajectoryPath()
                        select cp;

                    foreach(GmMacroElementSolid solid in relativeSolids)
                    {
                        filePaths.Add(solid.Printer3dSettings.CommonProperties.TrajectoryPath);
                    }

                    foreach(AmConstructionProcess cp in relativeCPs)
                    {
                        filePaths.Add(cp.CommonProperties.TrajectoryPath);
                    }
                }

                // The name is the chosen file name without extension, e.g. "work\Beam.pre" gives
                // "Beam", and the folder is its directory.
                ProjectSettings.Instance.ProjectName = Path.GetFileNameWithoutExtension(ofd.FileName);
                ProjectSettings.Instance.ProjectDirectoryPath = newProjectPath;

                using (new WaitCursor())
                {
                    PreProject.Instance.SaveToFile(ofd.FileName
                        , DataCenter.Instance.Serialize
                        , PreWindowManager.Instance.SerializeScenes
                        , T3dGlobalOptions.Instance.Serialize
                        , PreWindowManager.Instance.SaveLayout
                        , ScriptManager.Instance.Serialize);

                    // Pending user preferences are written along with the project.
                    if (UserPreferences.Instance.NeedToBeSaved)
                        UserPreferences.Instance.SaveToFile();
                }

                // The question is asked only when there are paths to copy.
                if (filePaths.Count > 0 &&
                    MessageBoxStd.Question("Solids or construction processes have a relative path to g-code models.\n" +
                        "Do you want to copy the g-code models relatively to a saved project?") == MessageBoxResult.Yes)
                {
                    foreach (String filePath in filePaths)
                    {
                        // Paths are joined with a backslash. For example, old folder "A", new
                        // folder "B" and relative path "gcode\part.gcode" copy
                        // "A\gcode\part.gcode" to "B\gcode\part.gcode". A missing source file is
                        // skipped.
                        String oldFile = oldProjectPath + "\\" + filePath;
                        String newFile = newProjectPath + "\\" + filePath;

                        if (File.Exists(oldFile))
                        {
                            // An existing target is overwritten only after a separate Yes for that
                            // file.
                            if (!File.Exists(newFile) ||
                                MessageBoxStd.Question($"Do you want to override an existing g-code file: \"{newFile}\"?") == MessageBoxResult.Yes)
                            {
                                // Creates the relative subfolders under the new folder; nothing
                                // happens for those that exist.
                                Directory.CreateDirectory(Path.GetDirectoryName(newFile));
                                File.Copy(oldFile, newFile, true);
                            }
                        }
                    }
                }

                MessageCenter.Instance.SuccessMessage($"Project saved in \"{PreProject.Instance.ProjectFilePath}\"");

                // The project counts as saved whether or not the files were copied.
                PreProject.Instance.NeedToSave = false;


                AnalysisType analysisType = PreProject.Instance.AnalysisType;
                DataCenter.Instance.RecentProjects.Add(ofd.FileName, analysisType);
                
                PreWindowManager.Instance.SaveRecentProjects();
            }
        }
    }
}
