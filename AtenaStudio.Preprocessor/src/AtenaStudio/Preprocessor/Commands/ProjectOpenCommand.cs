/*
 * Opens a project file in place of the current one, or imports one into it, through a background
 * load. A null command parameter asks to save pending changes and lets the user pick a .pre file;
 * a Boolean parameter reloads the file named by the project settings. OpenProject sets the
 * ActiveState flags and log and locks the data center. It then clears all data or, for an import,
 * activates a helping data instance. Its worker reads the file through PreProject.LoadFromFile,
 * and its completion handler merges imports, validates, resets the flags and records the file as
 * recent.
 */
using System;
using System.Windows;

using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;

using Microsoft.Win32;

using System.ComponentModel;
using AtenaStudio.Common;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows.Media;
using System.Threading;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command reached through Instance; OpenProject and ReloadProject are static and
    /// need no instance.
    /// </summary>
    public sealed class ProjectOpenCommand : BaseCommand
    {
        #region Singleton

        private static readonly ProjectOpenCommand _instance;

        static ProjectOpenCommand()
        {
            _instance = new ProjectOpenCommand();
        }

        private ProjectOpenCommand() { }

        public static ProjectOpenCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Singleton

        /// <summary>
        /// A null parameter opens interactively and any Boolean, true or false, reloads, since only
        /// the type is tested; a parameter of any other type does nothing.
        /// </summary>
        protected override void DoExecute(Object parameter)
        {
            if (parameter == null)
            {
                // Stays false when the save prompt returns neither Yes nor No, such as Cancel, so
                // no file dialog is shown.
                Boolean cont = false;

                if (PreProject.Instance.NeedToSave)
                {
                    MessageBoxResult result = RegularMessages.AskToSaveProject();
                    if (result == MessageBoxResult.Yes)
                    {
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
                    OpenFileDialog ofd = new OpenFileDialog
                    {
                        Filter = string.Format("Atena project file (*{0})|*{0}", ".pre")
                    };

                    if (ofd.ShowDialog() == true)
                    {
                        // Open the project
                        OpenProject(ofd.FileName);
                    }
                }
            }
            else if (parameter is Boolean)
            {
                ReloadProject();
            }
        }

        /// <summary>
        /// Rebuilds the path from the settings, so folder "Projects" and name "Beam" give
        /// "Projects\Beam.pre". It then opens that file without the save prompt that DoExecute
        /// shows for a null parameter.
        /// </summary>
        public static void ReloadProject()
        {
            OpenProject(ProjectSettings.Instance.ProjectDirectoryPath + "\\" + ProjectSettings.Instance.ProjectName + ".pre");
        }

        /// <summary>
        /// With run false, the worker is returned with its handlers attached but not started, and
        /// the busy state is not entered. With import true, the file is read into a helping
        /// instance and merged into the current data instead of replacing it.
        /// </summary>
        public static BackgroundWorker OpenProject(String projectFile, Boolean run = true, Boolean import = false)
        {
            #region Global variables

            Boolean openingOrImporting = import;
            String projectFileNameToOpenOrImport = projectFile;
            Log operationLog = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing, string.Format("Project {0} log\nFile: {1} ", openingOrImporting ? "importing" : "opening", projectFileNameToOpenOrImport));
            // The log becomes ActiveState.Log for the whole load and is detached again near the
            // end of the completion handler.
            ActiveState.Log = operationLog;

            String startEventMessage = String.Format("Project \"{0}\" {1} started...", projectFileNameToOpenOrImport, openingOrImporting ? "importing" : "opening");
            MessageCenter.Instance.StartEventMessage(startEventMessage);
            operationLog.StartEvent(startEventMessage);

            // Deserializing and Importing stay set until the completion handler clears them,
            // together with CancellingImportDeserialization.
            ActiveState.Deserializing = true;
            if (openingOrImporting)
            {
                ActiveState.Importing = true;
            }

            // Batch mode is switched on and the data center locked before any data is cleared or
            // read.
            ActiveState.DataCenterBatchMode = true;
            DataCenter.Instance.Lock();

            #region Inicializace (cteni ze souboru)

            // Opening discards everything first: T3d objects are disposed, then the data, windows,
            // project and T3d options are reset and the message list emptied.
            if (!openingOrImporting)
            {
                T3dManager.Instance.DisposeAll();
                // No default layer: the project's own layers and active layer are read in.
                DataCenter.Instance.Clear(false);
                PreWindowManager.Instance.Clear();
                PreProject.Instance.SetDefault();
                T3dGlobalOptions.Instance.SetDefault();

                MessageCenter.Instance.Clear();

                // Timhle se vyprazdni seznam celkove historie vsech commandu. 
                // To ma za nasledek, ze jiz nelze zobrazit v tomto oknu vubec zadny command a ani informace o prbehlem ulozeni projektu,
                // respektive jeho znovunacteni (pri otevreni novyho projektu).
                ScriptManager.Instance.ClearHistory();
            }
            else
            {
                // Importing keeps the current data. The file is read while this helping instance
                // is active, and the completion handler pushes its data into the main instance and
                // deactivates it.
                DataCenter.ActivateHelpingInstance();
            }

            // Refreshed after the state flags change, and again after they are reset at
            // completion, so the cancel command is refreshed against the current flags.
            ProgressReporterController.Instance.RefreshCancelCommand();
            operationLog.StartEvent("Start loading from file...");

            #endregion Inicializace (cteni ze souboru)


            #endregion Global variables

            #region Xml reading

            // Cancellation is supported, and the worker is published in ActiveState so code
            // outside this method can reach it.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            ActiveState.DeserializingImportingWorker = worker;

            // Runs on a worker thread. An import passes only the data-center deserializer, so the
            // file's T3d options and scripts are not read and the current ones stay. The
            // DoWorkEventArgs are handed to LoadFromFile as well.
            worker.DoWork += (s, e) =>
            {
                CcMessageLog.StartBatch(CcLogMode.Full);
                CcMessageLog.Init("OpenProject");
                if(import)
                {
                    PreProject.Instance.LoadFromFile(projectFileNameToOpenOrImport
                        , DataCenter.Instance.Deserialize
                        , null
                        , null
                        , null, e);
                }
                else
                {
                    PreProject.Instance.LoadFromFile(projectFileNameToOpenOrImport
                        , DataCenter.Instance.Deserialize
                        , T3dGlobalOptions.Instance.DeserializeFrom
                        , null
                        , ScriptManager.Instance.DeserializeFrom, e);
                }

                CcMessageLog.EndBatch();
            };

            // Forwards progress reported during the load: the optional text in UserState, then the
            // percentage.
            worker.ProgressChanged += (s, e) =>
            {
                if (e.UserState != null)
                    ProgressReporter.Text(e.UserState.ToString());
                ProgressReporter.Value(e.ProgressPercentage);
            };

            // Runs on the thread that started the worker. When opening, the project file is parsed
            // a second time here so the window layout can be restored on the UI thread. A file
            // without a root "Project" element keeps the current layout, and so does a file that
            // cannot be read, whose error the load has logged. Such a file, or an open the user
            // cancelled, is not recorded as opened.
            worker.RunWorkerCompleted += (s, e) =>
            {
                // Starts true only for an open that was not cancelled.
                Boolean opened = !import && !e.Cancelled;
                if(!import)
                {
                    XElement projectElement = null;
                    try
                    {
                        projectElement = XDocument.Load(projectFileNameToOpenOrImport, LoadOptions.SetLineInfo).Element("Project");
                    }
                    catch (Exception)
                    {
                    }
                    if (projectElement != null)
                    {
                        PreWindowManager.Instance.LoadLayout(projectElement);
                    }
                    else
                    {
                        opened = false;
                    }
                }

                #region Importing - propojeni novych s jiz existujicimi, tak jak bylo v puvodnim projektu

                // Moves the helping instance's data into the main data center and refreshes
                // rendering properties in the windows.
                if (import)
                {
                    DataCenter.PushHelpingDataToInstanceAndDeactivate(null);
                    PreWindowManager.Instance.UpdateAllRenderingProperties();
                }

                #endregion

                // An open cancelled before the project's layers were read gets the default layer.
                if (!import && DataCenter.Instance.Layers.Count == 0)
                    Data.DataHelper.AddDefaultLayer();

                // Runs after the merge or the default layer, so it sees the final set of data.
                DataCenter.Instance.FinalizeImportingOrDeserializing();

                PreWindowManager.Instance.ElementsTreeVM?.GeometryTreeVM.UpdatePropertiesCount();
                PreWindowManager.Instance.ElementsTreeVM?.BETypesTreeVM.UpdateProperties();

                #region Finalize xml reading

                operationLog.EndEvent("End loading");
                operationLog.StartEvent("Start validating ATENA Studio Preprocessor data...");

                // Validation writes into the same log before the result message and its type are
                // taken from it.
                DataCenter.Instance.ValidateAllEntities(operationLog);

                operationLog.EndEvent("Finish validating");

                // Ends the busy state entered before RunWorkerAsync and clears the flags set when
                // the load began.
                ActiveState.StopBusyState();
                ActiveState.Deserializing = false;
                ActiveState.Importing = false;
                ActiveState.CancellingImportDeserialization = false;
                ProgressReporterController.Instance.RefreshCancelCommand();

                #endregion

                String resultMessage = operationLog.GetResultMessage(string.Format("Project {0}", openingOrImporting ? "importing" : "opening"));
                MessageType resultMessageType = operationLog.ResultMessageType;
                // The result goes to the message center without a message box and carries the log
                // for viewing.
                MessageCenter.Instance.EndEventMessage(resultMessage, null, showBox: false, seeLog: operationLog, messageType: resultMessageType);

                operationLog.EndEvent(resultMessage, null, messageType: resultMessageType);

                if (!import)
                {
                    // After an open, the main window icon follows the project's analysis type,
                    // converted to an image by the shared converter.
                    Application.Current.MainWindow.Icon =
                        AnalysisTypeToImageSourceConverter.Instance.Convert(ProjectSettings.Instance.AnalysisType,
                            typeof(ImageSource), null, Thread.CurrentThread.CurrentUICulture) as ImageSource;
                }

                ActiveState.Log = null;

                ProgressReporter.Stop();
                
                if (PreWindowManager.Instance.CollectionVM != null)
                {
                    PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
                }
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                // Auto-save is restarted or stopped and the recent list saved even when the file
                // was not recorded as opened.
                if(!import)
                {
                    AnalysisType analysisType = PreProject.Instance.AnalysisType;
                    if (opened)
                        DataCenter.Instance.RecentProjects.Add(projectFileNameToOpenOrImport, analysisType);
                    ProjectAutoSaveUSViewModel.RestartOrStopAutoSave();
                    
                    PreWindowManager.Instance.SaveRecentProjects();

                    #region Close preview and activate 3d model view

                    // If the input preview is the active window and a referenced model view
                    // exists, the preview is closed and the model view focused; otherwise both
                    // stay as they are.
                    if(PreWindowManager.Instance.InputPreviewVM != null && PreWindowManager.Instance.InputPreviewVM.IsActive)
                    {
                        ModelViewViewModel mvVM = PreWindowManager.Instance.GetReferencedModelViewVM();

                        if(mvVM != null)
                        {
                            PreWindowManager.Instance.CloseAnchorableWindow(PreWindowManager.Instance.InputPreviewVM);
                            PreWindowManager.Instance.FocusAnchorableWindow(mvVM);
                        }
                    }

                    #endregion
                }
                else
                {
                    // Imports are listed separately, tagged "PRE".
                    DataCenter.Instance.RecentImports.Add(projectFileNameToOpenOrImport, "PRE");
                    
                    PreWindowManager.Instance.SaveRecentImports();
                }
                
                // An opened project is unchanged; a merged one has changed and asks to be saved.
                PreProject.Instance.NeedToSave = import;
            };


            // The busy state starts before the worker does. If RunWorkerAsync throws, the error is
            // logged as fatal and shown in a box, and the worker is still returned.
            if (run)
            {
                try
                {
                    ActiveState.StartBusyState();
                    worker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    operationLog.FatalError("Error processing file.", ex.Message);
                    MessageBoxExt.Error("Error processing file", ex.Message);
                }
            }

            #endregion Xml reading
            return worker;
        }
    }
}
