/*
 * Runs a list of file imports one after another through a chain of callbacks rather than a loop.
 * For each entry, the importer reads the file. On completion, the model is saved as a project
 * beside the imported file, an INP file is written for each task in DataCenter.AmTasks one at a
 * time, and the saved project is reopened; that reopen's completion starts the next entry.
 * _activeIndex, _inpFilesForOneImporter and the logs collected by LoggingCenter carry state across
 * these steps. After the last entry, each importer's log, project-loading log and INP logs are
 * written to completeReport.txt in the import folder.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor
{
    public class ImportBatchRunner
    {
        #region Fields

        /// <summary>
        /// Each entry holds the importer, the path of the file it imports, and a second string
        /// passed to ImportFromFile with that path; a null importer stops the chain when its turn
        /// comes.
        /// </summary>
        private readonly List<Tuple<Importer, string, string>> _importers;

        private Tuple<Importer, string, string> _activeImporter;
        private int _activeIndex;
        private string _importPath;

        /// <summary>
        /// Index of the task whose INP file is being written; it is -1 before the first task
        /// because each step increments it before use.
        /// </summary>
        private int _activeTaskToSaveIndex;

        /// <summary>
        /// The number of INP logs before the active importer's task files are written.
        /// </summary>
        private int _inpLogsBeforeActiveImporter;
        
        /// <summary>
        /// Maps an importer's position in _importers to how many INP logs belong to it in the
        /// report; a position without an entry counts as none.
        /// </summary>
        private Dictionary<int, int> _inpFilesForOneImporter;

        #endregion


        #region Constructors

        /// <summary>
        /// Keeps the list reference it is given, so each entry is read at the moment its turn
        /// comes.
        /// </summary>
        public ImportBatchRunner(List<Tuple<Importer, string, string>> importers, string importPath)
        {
            _importers = importers;
            _importPath = importPath;
            _inpFilesForOneImporter = new Dictionary<int, int>();
        }

        #endregion


        /// <summary>
        /// Does nothing for an empty list; otherwise starts entry 0, and the remaining entries are
        /// started from completion callbacks.
        /// </summary>
        public void StartRunImporters()
        {
            if (_importers.Count == 0)
                return;

            _activeIndex = 0;
            _activeTaskToSaveIndex = -1;

            _activeImporter = _importers[_activeIndex];
            runActiveImporter();
        }

        private void runActiveImporter()
        {
            // A null importer redraws the viewports and ends the chain: no later entry is started
            // and no report is written.
            if (_activeImporter.Item1 == null)
            {
                PreWindowManager.Instance.RedrawAllViewports();
                return;
            }

            // The file name serves as the provisional project name until runProjectDeserializer
            // replaces it with the name without extension.
            ActiveState.Importing = true;
            ActiveState.ImportFileName = Path.GetFileName(_activeImporter.Item2);
            ProjectSettings.Instance.ProjectName = ActiveState.ImportFileName;
            ActiveState.ImportFilePath = _activeImporter.Item2;

            string msg = string.Format("Import of \"{0}\" started...", Path.GetFileNameWithoutExtension(ActiveState.ImportFileName));
            Messaging.MessageCenter.Instance.StartEventMessage(msg);

            ActiveState.Log = _activeImporter.Item1.Log;
            ActiveState.Log.StartEvent(msg);

            // Completion continues with runProjectDeserializer, which drives the rest of this
            // entry.
            _activeImporter.Item1.RunWorkerCompleted += runProjectDeserializer;
            _activeImporter.Item1.ImportFromFile(_activeImporter.Item2, _activeImporter.Item3);
        }

        private void runProjectDeserializer()
        {
            // E.g. an import of "beam.dxf" becomes "beam" plus the project extension, saved in the
            // folder the imported file came from.
            string projectFileName = Path.GetFileNameWithoutExtension(ActiveState.ImportFileName) + PreProject.ProjectFileExtension; ;
            string projectDirectoryPath = Path.GetDirectoryName(ActiveState.ImportFilePath);

            ProjectSettings.Instance.ProjectName = Path.GetFileNameWithoutExtension(projectFileName);
            ProjectSettings.Instance.ProjectDirectoryPath = projectDirectoryPath;

            // The project is saved first; saveFilesAndClear then writes its task files from this
            // model and only after that reopens the saved project.
            PreProject.Instance.SaveToFile(projectDirectoryPath + @"\" + projectFileName, DataCenter.Instance.Serialize, PreWindowManager.Instance.SerializeScenes, T3dGlobalOptions.Instance.Serialize,
                            PreWindowManager.Instance.SaveLayout, AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.Instance.Serialize);
            saveFilesAndClear();
        }

        /// <summary>
        /// Reopens the project just saved, once its task files are written from its own model.
        /// </summary>
        private void reopenProject()
        {
            string prjDeserMsg = String.Format("Loading project \"{0}\" started...", ProjectSettings.Instance.ProjectName);
            Messaging.MessageCenter.Instance.StartEventMessage(prjDeserMsg);
            var worker = ProjectOpenCommand.OpenProject(PreProject.Instance.ProjectFilePath, false, false);
     
            worker.RunWorkerCompleted += runNextImporter;

            try
            {
                ActiveState.StartBusyState();
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ActiveState.Log.FatalError("Error processing file.", ex.Message);
                runNextImporter(null, null);
            }
        }

        /// <summary>
        /// The header and its separator are written only when the header has text; the records then
        /// follow, one per line.
        /// </summary>
        private void writeLog(Log log, StreamWriter file)
        {
            if (!string.IsNullOrWhiteSpace(log.Header))
            {
                file.WriteLine(log.Header);
                file.WriteLine("----------------------------------------------------------------------------------------------------------------------------------------------");
            }

            foreach (var message in log.Records)
            {
                file.WriteLine(message.ToString());
            }
        }

        private void runNextImporter(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Called both when a reopen completes and directly when the reopen could not start; in
            // the second case sender and e are null, and they are not used.
            _activeImporter?.Item1?.Dispose();

            _activeIndex++;

            // Reaching the count means every entry has run, so the batch flags are cleared and the
            // report is written.
            if (_activeIndex == _importers.Count)
            {
                ActiveState.BatchImporting = false;
                ActiveState.ImportSilentMode = false;

                // OpenOrCreate followed by SetLength(0) replaces any earlier report with this
                // batch's.
                using (FileStream fileStream = File.Open(_importPath + "\\completeReport.txt", FileMode.OpenOrCreate))
                {
                    fileStream.SetLength(0);
                    fileStream.Flush();
                    using (StreamWriter file = new StreamWriter(fileStream))
                    {
                        
                        int inpLogIndex = 0;
                        // Iterates the import logs of this batch's importers (GiD or ATENA);
                        // deserializing logs are paired by the same index and skipped when fewer
                        // exist.
                        for (int i = 0; i < _importers.Count; i++)
                        {
                            file.WriteLine("==============================================================================================================================================");
                            file.WriteLine("==============================================================================================================================================");
                            file.WriteLine();
                            writeLog(_importers[i].Item1.Log, file);
                            if(i < LoggingCenter.Instance.ProjectDeserializingLogs.Count)
                            {
                                file.WriteLine();
                                writeLog(LoggingCenter.Instance.ProjectDeserializingLogs[i], file);
                            }
                            // A missing entry gives 0. INP logs are read consecutively from one
                            // running index, e.g. counts 2 and 3 put importer 0 on InpLogs 0 to 1
                            // and importer 1 on InpLogs 2 to 4.
                            _inpFilesForOneImporter.TryGetValue(i, out int inpFilesCount);
                            for (int j = 0; j < inpFilesCount; j++)
                            {
                                file.WriteLine();
                                writeLog(LoggingCenter.Instance.InpLogs[j + inpLogIndex], file);
                                file.WriteLine();
                            }
                            inpLogIndex += inpFilesCount;
                        }
                        file.WriteLine("==============================================================================================================================================");
                        file.WriteLine("==============================================================================================================================================");
                    }
                }
                
                // The model is cleared once more after the report, so the batch ends with an empty
                // application.
                ProjectHelper.ClearAll(true, true);
                PreWindowManager.Instance.RedrawAllViewports();
                return;
            }

            // Close and load next project
            ProjectHelper.ClearAll(true, true);

            _activeImporter = _importers[_activeIndex];
            runActiveImporter();
        }

        /// <summary>
        /// Each call writes one task and passes itself as the success callback, so tasks are saved
        /// strictly one after another; the task list is read afresh on every step.
        /// </summary>
        private void saveRecursiveNextTaskInp()
        {
            _activeTaskToSaveIndex++;

            var tasks = DataCenter.Instance.AmTasks.ToList();

            // After the last task has been saved, the project is reopened (opening discards the
            // model itself, and keeps the logs the report is written from).
            if (tasks.Count == _activeTaskToSaveIndex)
            {
                reopenProject();
                return;
            }

            // inpNotWritten is the failure callback and ends the sequence for this entry.
            InpGenerator.Instance.SaveInp(tasks[_activeTaskToSaveIndex], saveRecursiveNextTaskInp, inpNotWritten);
        }

        /// <summary>
        /// A task file that could not be written ends this file's task files: the report counts the
        /// INP logs written so far, and the batch goes on with the reopen.
        /// </summary>
        private void inpNotWritten()
        {
            // E.g. with 10 INP logs before this entry and 12 now, the entry is credited with 2
            // logs instead of its task count.
            _inpFilesForOneImporter[_activeIndex] = LoggingCenter.Instance.InpLogs.Count - _inpLogsBeforeActiveImporter;
            reopenProject();
        }

        /// <summary>
        /// Records the task count as the expected number of INP logs and saves the current log
        /// count, so that inpNotWritten can correct it; -1 makes the first increment select task 0.
        /// With no tasks, the project is reopened straight away and no INP count is recorded.
        /// </summary>
        private void saveFilesAndClear()
        {
            if (DataCenter.Instance.AmTasks.Count > 0)
            {
                _inpFilesForOneImporter[_activeIndex] = DataCenter.Instance.AmTasks.Count;
                _inpLogsBeforeActiveImporter = LoggingCenter.Instance.InpLogs.Count;
                _activeTaskToSaveIndex = -1;
                saveRecursiveNextTaskInp();
            }
            else
                reopenProject();
        }
    }
}
