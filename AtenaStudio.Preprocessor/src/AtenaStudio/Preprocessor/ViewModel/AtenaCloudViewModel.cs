/*
 * Drives a dialog that runs the current task on a remote analysis service over HTTP and shows the
 * service's output text. The constructor saves the task's input file (and a zip when needed), and
 * only its save callback creates the status timer and sets the validation rules, so starting must
 * wait for that callback. Starting uploads the file as a multipart POST, asks the service to run
 * the returned task id, then polls its status with a one-shot timer whose handler runs on the UI
 * dispatcher and pulls log, output, error and CSV text while running. The shared task id, timer
 * and running flag tie these steps together: finishAnalysis stops polling, interrupts a
 * still-running remote task and, unless an error ended the run, writes the texts beside the input
 * file. Every request failure goes through reportExceptionMessage, which ends the run.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model for the cloud analysis dialog of one AmTask; the downloaded texts and API key are
    /// kept on the task's cloud settings rather than in local fields.
    /// </summary>
    public sealed class AtenaCloudViewModel : PreDialogViewModel
    {
        #region Commands

        /// <summary>
        /// Enabled only while no analysis is running; the two commands are re-queried together
        /// whenever the running state changes.
        /// </summary>
        public RelayCommand StartAnalysisCommand { get; private set; }
        public RelayCommand StopAnalysisCommand { get; private set; }

        #endregion Commands

        #region Fields

        /// <summary>
        /// Service endpoints: the upload one takes a multipart POST body, and the others take
        /// apiKey plus a task, project or file value as query parameters built with string.Format.
        /// </summary>
        readonly string uploadTaskUrl = "https://analysis-cloud.example/api/upload-task";
        readonly string runTaskUrl = "https://analysis-cloud.example/api/run-task";
        readonly string runProjectUrl = "https://analysis-cloud.example/api/run-project";
        readonly string stopProjectUrl = "https://analysis-cloud.example/api/stop-project";
        readonly string stopTaskUrl = "https://analysis-cloud.example/api/stop-task";
        readonly string taskStatusUrl = "https://analysis-cloud.example/api/task";
        readonly string taskFilesUrl = "https://analysis-cloud.example/api/get-task-files";
        readonly string taskFileUrl = "https://analysis-cloud.example/api/get-task-file";
        readonly string taskResultsUrl = "https://analysis-cloud.example/api/task-results";
        readonly string taskResultUrl = "https://analysis-cloud.example/api/task-result";

        /// <summary>
        /// Set in the constructor's save callback; picks whether writeInpFileContent sends the zip
        /// or the plain input file.
        /// </summary>
        bool _needUploadZip;
        /// <summary>
        /// One-shot timer (AutoReset off) that the Elapsed handler re-arms itself for each status
        /// that means the run is still in progress.
        /// </summary>
        System.Timers.Timer _statusTimer;
        string _projectId;
        /// <summary>
        /// Null until an upload succeeds; the timer handler does nothing while it is null.
        /// </summary>
        string _taskId;

        /// <summary>
        /// Server-side names of the last downloaded monitor, output, error and log files;
        /// saveErrMsgOutCsvFiles falls back to a name derived from the input file while they are
        /// null.
        /// </summary>
        string _monitorFileName;
        string _outFileName;
        string _errFileName;
        string _msgFileName;

        /// <summary>
        /// Read directly by both can-execute checks, so it must change together with
        /// RaiseCanExecuteChanged on both commands.
        /// </summary>
        bool _isExecutionRunning;

        AmTask _task;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The input file is saved first, and everything that depends on it runs in the callback
        /// passed to SaveInp: zip creation, timer setup, rule setup and the first validation.
        /// </summary>
        public AtenaCloudViewModel(AmTask task) : base()
        {
            _task = task;

            // Every property change is routed to validation, but OnPropertyChanged ignores changes
            // until SetRules has created the rule set.
            PropertyChanged += OnPropertyChanged;

            StartAnalysisCommand = new RelayCommand(startAnalysisExecute, startAnalysisCanExecute);
            StopAnalysisCommand = new RelayCommand(stopAnalysisExecute, stopAnalysisCanExecute);

            TaskStatusIndeterminate = false;

            Action action = () =>
            {
                // A zip is also produced when at least one macro element solid has an element
                // type; otherwise only the plain input file is uploaded.
                if (DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Where(s => s.ElementType != null).Count() > 0)
                {
                    InpGenerator.Instance.SaveZip(task);
                    _needUploadZip = true;
                }
                else
                    _needUploadZip = false;

                setupTaskStatusTimer();
                SetRules();
                ValidateAll();
            };

            // The callback runs after the input file is saved, so _statusTimer stays null and
            // _rules unset until then.
            InpGenerator.Instance.SaveInp(task, action);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Raises change notification only when the value actually changes.
        /// </summary>
        public bool IsExecutionRunning
        {
            get
            { return _isExecutionRunning; }

            set
            {
                if (_isExecutionRunning != value)
                {
                    _isExecutionRunning = value;
                    RaisePropertyChanged(() => IsExecutionRunning);
                }
            }
        }

        /// <summary>
        /// All text properties below read and write this object, so the last downloaded texts stay
        /// with the task's calculation settings.
        /// </summary>
        public AtenaCloudSettings Settings
        {
            get { return _task.CalculationSettings.CloudSettings; }
        }

        public string TaskName
        {
            get { return _task.Name; }
        }

        public string InpFilePath
        {
            get { return _task.InpFilePath; }
        }

        public string InpDirectoryPath
        {
            get { return _task.InpDirectoryPath; }
        }

        string _cloudStatus;
        public string CloudStatus
        {
            get
            { return _cloudStatus; }

            set
            {
                if (_cloudStatus != value)
                {
                    _cloudStatus = value;
                    RaisePropertyChanged(() => CloudStatus);
                }
            }
        }

        /// <summary>
        /// Constant -1; nothing in this class changes it.
        /// </summary>
        public int TaskStatusLocation
        {
            get
            { return -1; }
        }

        bool _taskStatusIndeterminate;
        public bool TaskStatusIndeterminate
        {
            get
            { return _taskStatusIndeterminate; }

            set
            {
                if (_taskStatusIndeterminate != value)
                {
                    _taskStatusIndeterminate = value;
                    RaisePropertyChanged(() => TaskStatusIndeterminate);
                }
            }
        }

        /// <summary>
        /// Stored on the settings object; a new key also makes the start command re-check whether
        /// it can run.
        /// </summary>
        public string ApiKey
        {
            get
            { return Settings.ApiKey; }

            set
            {
                if (Settings.ApiKey != value)
                {
                    Settings.ApiKey = value;
                    RaisePropertyChanged(() => ApiKey);
                    StartAnalysisCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Text of the downloaded .log file; only this class sets it, via refreshFilesContent or
        /// the reset on start.
        /// </summary>
        public string MsgText
        {
            get
            { return Settings.MsgText; }

            private set
            {
                if (Settings.MsgText != value)
                {
                    Settings.MsgText = value;
                    RaisePropertyChanged(() => MsgText);
                }
            }
        }

        public string ErrText
        {
            get
            { return Settings.ErrText; }

            private set
            {
                if (Settings.ErrText != value)
                {
                    Settings.ErrText = value;
                    RaisePropertyChanged(() => ErrText);
                }
            }
        }

        public string OutText
        {
            get
            { return Settings.OutText; }

            private set
            {
                if (Settings.OutText != value)
                {
                    Settings.OutText = value;
                    RaisePropertyChanged(() => OutText);
                }
            }
        }

        /// <summary>
        /// Text of the downloaded .csv monitor file; unlike the other three texts its setter is
        /// public.
        /// </summary>
        public string MonitorsText
        {
            get
            { return Settings.MonitorsText; }

            set
            {
                if (Settings.MonitorsText != value)
                {
                    Settings.MonitorsText = value;
                    RaisePropertyChanged(() => MonitorsText);
                }
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Lists the task's remote files, keeps only .out, .log, .err and .csv names, downloads
        /// each one except cloud.log and routes its text by extension; for example "model.err"
        /// fills ErrText and remembers "model.err" as _errFileName. When several files share an
        /// extension, the last one listed wins.
        /// </summary>
        void refreshFilesContent()
        {
            string[] files;
            // getTaskFiles can succeed with a null array when the response has no files member, so
            // both results are checked.
            if (getTaskFiles(_taskId, out files) && files != null)
                foreach (var file in files)
                    if (file.EndsWith(".out") || file.EndsWith(".log") || file.EndsWith(".err") || file.EndsWith(".csv"))
                    {
                        string content;
                        // cloud.log matches the .log filter but is skipped, so it never replaces
                        // the message text.
                        if (file != "cloud.log")
                            if (getTaskFile(_taskId, file, out content))
                            {
                                if (file.EndsWith(".out"))
                                {
                                    _outFileName = file;
                                    OutText = content;
                                }
                                else if (file.EndsWith(".log"))
                                {
                                    _msgFileName = file;
                                    MsgText = content;
                                }
                                else if (file.EndsWith(".err"))
                                {
                                    _errFileName = file;
                                    ErrText = content;
                                }
                                else if (file.EndsWith(".csv"))
                                {
                                    _monitorFileName = file;
                                    MonitorsText = content;
                                }
                                else
                                    System.Diagnostics.Debugger.Break();
                            }
                    }

        }

        /// <summary>
        /// Each tick queries the task status and, for the three in-progress states, restarts the
        /// one-shot timer so the next poll comes one second after this one finished. DONE, any
        /// other status string and a failed request leave the timer stopped, which ends polling.
        /// </summary>
        void setupTaskStatusTimer()
        {
            _statusTimer = new System.Timers.Timer();
            _statusTimer.AutoReset = false;
            _statusTimer.Interval = 1000;
            _statusTimer.Elapsed += (s, e) =>
            {
                Action action = () =>
                {
                    // No poll before an upload has produced a task id; the timer is then not
                    // re-armed either.
                    if (_taskId != null)
                    {
                        string status;
                        if (getTaskStatus(_taskId, out status))
                            switch (status)
                            {
                                case "INITIALIZING-CLOUD":
                                    CloudStatus = "Initializing cloud - may take a few minutes";
                                    // Stop followed by Start re-arms the non-repeating timer with
                                    // a fresh one-second interval.
                                    _statusTimer.Stop();
                                    _statusTimer.Start();
                                    break;
                                case "RUNNING":
                                    CloudStatus = "Running analysis";
                                    // While running, every tick re-downloads the output files so
                                    // the dialog shows progress text.
                                    refreshFilesContent();
                                    _statusTimer.Stop();
                                    _statusTimer.Start();
                                    break;
                                case "DONE":
                                    CloudStatus = "Analysis was done";
                                    // Cleared before finishAnalysis so it does not take the
                                    // interrupt branch and send a stop request for a task that has
                                    // already finished.
                                    IsExecutionRunning = false;
                                    finishAnalysis(false);
                                    break;
                                case "READY-TO-RUN":
                                    CloudStatus = "Analysis is ready to run";
                                    _statusTimer.Stop();
                                    _statusTimer.Start();
                                    break;
                            }
                    }
                };

                // Elapsed fires on a pool thread; Invoke runs the poll, including its synchronous
                // HTTP calls, on the UI thread so bound properties are changed there.
                System.Windows.Application.Current.Dispatcher.Invoke(action);
            };
        }

        /// <summary>
        /// Shared end of every run: from DONE, the stop button and dialog close with errorOccured
        /// false, and from reportExceptionMessage with true. A still-running analysis is first
        /// interrupted remotely; files are refreshed and saved only when no error ended the run.
        /// </summary>
        void finishAnalysis(bool errorOccured = false)
        {
            if (IsExecutionRunning)
            {
                CloudStatus = "Interrupting analysis...";
                // Cleared before stopTask, because a failing stopTask calls
                // reportExceptionMessage, which re-enters this method; with the flag already false
                // that nested call skips this branch instead of looping.
                IsExecutionRunning = false;
                stopTask(_taskId);
                CloudStatus = "Analysis was interrupted";
            }

            _statusTimer.Stop();
            TaskStatusIndeterminate = false;
            IsExecutionRunning = false;

            if (!errorOccured)
            {
                refreshFilesContent();
                saveErrMsgOutCsvFiles();
            }

            // Both commands read the running flag, so both must re-query after it changes.
            StartAnalysisCommand.RaiseCanExecuteChanged();
            StopAnalysisCommand.RaiseCanExecuteChanged();

            // Raised unconditionally so bindings refresh even when the setters saw no change.
            RaisePropertyChanged(() => OutText);
            RaisePropertyChanged(() => MsgText);
            RaisePropertyChanged(() => ErrText);
            RaisePropertyChanged(() => MonitorsText);
        }

        /// <summary>
        /// Builds a boundary from the current tick count in hex; the Content-Type header gets the
        /// bare value, while the out value gets the extra "--" prefix that delimiter lines in the
        /// body need.
        /// </summary>
        void writeStartBoundary(WebRequest request, out string boundary)
        {
            boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            boundary = "--" + boundary;
        }

        /// <summary>
        /// Each form field part is the delimiter line, a Content-Disposition line naming the field,
        /// a blank line, the value and a line break, using Environment.NewLine for the breaks.
        /// </summary>
        void writeApiKey(Stream requestStream, string boundary)
        {
            string request = string.Format(
                boundary + Environment.NewLine +
                @"Content-Disposition: form-data; name=""apiKey""" + Environment.NewLine + Environment.NewLine +
                "{0}" + Environment.NewLine
            , ApiKey);

            byte[] bytes = Encoding.UTF8.GetBytes(request);
            requestStream.Write(bytes, 0, bytes.Length);
        }

        void writeProjectId(Stream requestStream, string boundary, string projectId)
        {
            string request = string.Format(
                boundary + Environment.NewLine +
                @"Content-Disposition: form-data; name=""projectId""" + Environment.NewLine + Environment.NewLine +
                "{0}" + Environment.NewLine
            , projectId);

            byte[] bytes = Encoding.UTF8.GetBytes(request);
            requestStream.Write(bytes, 0, bytes.Length);
        }

        void writeTaskId(Stream requestStream, string boundary, string taskId)
        {
            string request = string.Format(
                boundary + Environment.NewLine +
                @"Content-Disposition: form-data; name=""taskId""" + Environment.NewLine + Environment.NewLine +
                "{0}" + Environment.NewLine
            , taskId);

            byte[] bytes = Encoding.UTF8.GetBytes(request);
            requestStream.Write(bytes, 0, bytes.Length);
        }

        void writeTaskFilePath(Stream requestStream, string boundary, string taskFile)
        {
            string request = string.Format(
                boundary + Environment.NewLine +
                @"Content-Disposition: form-data; name=""file""" + Environment.NewLine + Environment.NewLine +
                "{0}" + Environment.NewLine
            , taskFile);

            byte[] bytes = Encoding.UTF8.GetBytes(request);
            requestStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes the file part: a header naming the zip or plain input file by its file name, an
        /// octet-stream content type and a blank line, then the file bytes copied in 1024-byte
        /// chunks.
        /// </summary>
        void writeInpFileContent(Stream requestStream, string boundary)
        {
            string filePath = _needUploadZip ? _task.InpFileZipPath : _task.InpFilePath;

            string requestHeader = string.Format(
                boundary + Environment.NewLine +
                @"Content-Disposition: form-data; name=""file""; filename=""{0}""" + Environment.NewLine +
                "Content-Type: application/octet-stream" + Environment.NewLine + Environment.NewLine
            , Path.GetFileName(filePath));

            byte[] bytes = Encoding.UTF8.GetBytes(requestHeader);
            requestStream.Write(bytes, 0, bytes.Length);

            using (FileStream inpFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[1024];
                int bytesRead = 0;

                while ((bytesRead = inpFileStream.Read(buffer, 0, buffer.Length)) != 0)
                    requestStream.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// The closing delimiter is the prefixed boundary followed by "--", giving "--" + boundary
        /// + "--".
        /// </summary>
        void writeEndBoundary(Stream requestStream, string boundary)
        {
            byte[] endContent = Encoding.ASCII.GetBytes(boundary + "--");
            requestStream.Write(endContent, 0, endContent.Length);
        }

        /// <summary>
        /// Reads the whole response body as text and disposes the response; a failing HTTP status
        /// surfaces as a WebException from GetResponse.
        /// </summary>
        string GetResponse(WebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (Stream urlResponseStream = response.GetResponseStream())
            using (StreamReader readStream = new StreamReader(urlResponseStream))
                return readStream.ReadToEnd();
        }

        /// <summary>
        /// Copies the raw response bytes into a stream the caller opened and still owns.
        /// </summary>
        void SetByteResponse(WebRequest request, FileStream stream)
        {
            using (WebResponse response = request.GetResponse())
            using (Stream urlResponseStream = response.GetResponseStream())
                urlResponseStream.CopyTo(stream);
        }

        /// <summary>
        /// Maps a WebException and any other exception to two status texts, ends the run as failed
        /// and always returns false, so callers can return its result directly. A null exception
        /// changes no status but still ends the run.
        /// </summary>
        bool reportExceptionMessage(Exception e)
        {
            if (e is WebException)
                CloudStatus = "Web connection init failed.";
            else if (e != null)
                CloudStatus = "Connection failed. Unknown error.";

            finishAnalysis(true);

            return false;
        }

        /// <summary>
        /// Sends the API key, then the file part, then the closing boundary in one POST, and reads
        /// projectId, taskId and responseStatus from the JSON reply. The ids are assigned even when
        /// the status is not ok; the comparison ignores case, so "OK" and "ok" both succeed.
        /// </summary>
        bool uploadTask(out string projectId, out string taskId)
        {
            projectId = null;
            taskId = null;

            string responseText = null;
            try
            {
                WebRequest request = WebRequest.Create(uploadTaskUrl);
                request.Method = "POST";
                writeStartBoundary(request, out string boundary);

                // The request stream is closed before GetResponse so the body is complete when the
                // response is requested.
                using (Stream requestStream = request.GetRequestStream())
                {
                    writeApiKey(requestStream, boundary);
                    writeInpFileContent(requestStream, boundary);
                    writeEndBoundary(requestStream, boundary);
                }

                responseText = GetResponse(request);
                dynamic json = JsonConvert.DeserializeObject(responseText);
                projectId = json.projectId;
                taskId = json.taskId;

                return ((string)json.responseStatus).ToLower() == "ok";
            }
            catch (JsonReaderException)
            {
                CloudStatus = responseText;
                return false;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Downloads one result file as bytes into the given stream; success only means that no
        /// exception occurred.
        /// </summary>
        bool setTaskResult(string taskId, string taskFile, FileStream stream)
        {
            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}&file={3}", taskResultUrl, ApiKey, taskId, taskFile));
                request.Method = "GET";

                SetByteResponse(request, stream);

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Downloads one task file as text; on failure content stays null and the run has already
        /// been ended.
        /// </summary>
        bool getTaskFile(string taskId, string taskFile, out string content)
        {
            content = null;

            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}&file={3}", taskFileUrl, ApiKey, taskId, taskFile));
                request.Method = "GET";

                content = GetResponse(request);

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Returns true with a null array when the reply has no files member; refreshFilesContent
        /// checks for that.
        /// </summary>
        bool getTaskFiles(string taskId, out string[] taskFiles)
        {
            taskFiles = null;

            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}", taskFilesUrl, ApiKey, taskId));
                request.Method = "GET";

                dynamic json = JsonConvert.DeserializeObject(GetResponse(request));
                if (json.files != null)
                    taskFiles = json.files.ToObject<string[]>();

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Like getTaskFiles but without the null check on files, so any exception here, including
        /// from a missing files member, is reported and ends the run.
        /// </summary>
        bool getTaskResults(string taskId, out string[] taskFiles)
        {
            taskFiles = null;

            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}", taskResultsUrl, ApiKey, taskId));
                request.Method = "GET";

                dynamic json = JsonConvert.DeserializeObject(GetResponse(request));
                taskFiles = json.files.ToObject<string[]>();

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Returns the raw status string from the reply; the timer handler acts on four specific
        /// values and ignores any other.
        /// </summary>
        bool getTaskStatus(string taskId, out string taskStatus)
        {
            taskStatus = null;

            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}", taskStatusUrl, ApiKey, taskId));
                request.Method = "GET";

                dynamic json = JsonConvert.DeserializeObject(GetResponse(request));
                taskStatus = json.status;

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Project-level stop; the response body is read and discarded.
        /// </summary>
        bool stopProject(string projectId)
        {
            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&projectId={2}", stopProjectUrl, ApiKey, projectId));
                request.Method = "GET";
                GetResponse(request);

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Used by finishAnalysis to interrupt a running task; the reply is not inspected.
        /// </summary>
        bool stopTask(string taskId)
        {
            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}", stopTaskUrl, ApiKey, taskId));
                request.Method = "GET";
                GetResponse(request);

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// The reply text is read but not inspected, so true means only that the request completed
        /// without an exception.
        /// </summary>
        bool runTask(string taskId)
        {
            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&taskId={2}", runTaskUrl, ApiKey, taskId));
                request.Method = "GET";
                string responseText = GetResponse(request);

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        /// <summary>
        /// Project-level run; like runTask, success means only that no exception was thrown.
        /// </summary>
        bool runProject(string projectId)
        {
            try
            {
                WebRequest request = WebRequest.Create(string.Format("{0}?apiKey={1}&projectId={2}", runProjectUrl, ApiKey, projectId));
                request.Method = "GET";
                GetResponse(request);

                return true;
            }
            catch (Exception e)
            {
                return reportExceptionMessage(e);
            }
        }

        #region Analysis Button

        /// <summary>
        /// Runs on the UI thread with synchronous requests: validate, clear ids and the four texts,
        /// upload, run the returned task, then mark the run as started and begin polling. Any
        /// failed step ends the run as failed before polling starts.
        /// </summary>
        void startAnalysisExecute(object param)
        {
            if (!ValidateAllAndShowMessage())
                return;

            _taskId = null;
            _projectId = null;

            OutText = null;
            MsgText = null;
            ErrText = null;
            MonitorsText = null;

            TaskStatusIndeterminate = true;
            CloudStatus = "Uploading task";

            // The out arguments write straight into the fields that the timer handler and stopTask
            // later read.
            if (!uploadTask(out _projectId, out _taskId))
            {
                finishAnalysis(true);
                return;
            }

            CloudStatus = "Running analysis";

            if (!runTask(_taskId))
            {
                finishAnalysis(true);
                return;
            }

            // Set before the first tick so that finishAnalysis treats a later stop or close as an
            // interruption of a live task.
            IsExecutionRunning = true;
            _statusTimer.Start();

            StartAnalysisCommand.RaiseCanExecuteChanged();
            StopAnalysisCommand.RaiseCanExecuteChanged();
        }

        bool startAnalysisCanExecute(object param)
        {
            return !_isExecutionRunning;
        }

        /// <summary>
        /// After confirmation, finishAnalysis sees the running flag, sends the stop request and
        /// then still downloads and saves whatever output exists.
        /// </summary>
        void stopAnalysisExecute(object param)
        {
            if (MessageBoxStd.Show(MessageType.Question, "Interrupt analysis", "Do you want to interrupt an analysis on the ATENA cloud?", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                return;

            finishAnalysis(false);
        }

        bool stopAnalysisCanExecute(object param)
        {
            return _isExecutionRunning;
        }

        #endregion Analysis Button
        #endregion Methods

        #region Save Analysis Results To File

        /// <summary>
        /// Drops any directory part of the server-side name and places the file in the input
        /// directory; for example "results/model.out" becomes InpDirectoryPath + "\model.out".
        /// </summary>
        string resultFilePath(string fileName)
        {
            return InpDirectoryPath + "\\" + Path.GetFileName(fileName);
        }

        /// <summary>
        /// Writes each non-empty text to its file in the input directory, overwriting any existing
        /// file, using the remembered server name or the input name with a new extension; for
        /// example "beam.inp" with no remembered error file gives "beam.err". Log text falls back
        /// to a ".msg" extension.
        /// </summary>
        void saveErrMsgOutCsvFiles()
        {
            bool filesSaved = false;

            if (!string.IsNullOrEmpty(MonitorsText))
            {
                string fileName = _monitorFileName ?? Path.GetFileNameWithoutExtension(_task.InpFileName) + ".csv";
                using (StreamWriter w = File.CreateText(resultFilePath(fileName)))
                    w.Write(MonitorsText);

                filesSaved = true;
            }

            if (!string.IsNullOrEmpty(ErrText))
            {
                string fileName = _errFileName ?? Path.GetFileNameWithoutExtension(_task.InpFileName) + ".err";
                using (StreamWriter w = File.CreateText(resultFilePath(fileName)))
                    w.Write(ErrText);

                filesSaved = true;
            }

            if (!string.IsNullOrEmpty(MsgText))
            {
                string fileName = _msgFileName ?? Path.GetFileNameWithoutExtension(_task.InpFileName) + ".msg";
                using (StreamWriter w = File.CreateText(resultFilePath(fileName)))
                    w.Write(MsgText);

                filesSaved = true;
            }

            if (!string.IsNullOrEmpty(OutText))
            {
                string fileName = _outFileName ?? Path.GetFileNameWithoutExtension(_task.InpFileName) + ".out";
                using (StreamWriter w = File.CreateText(resultFilePath(fileName)))
                    w.Write(OutText);

                filesSaved = true;
            }

            // The note is appended only when at least one file was written, so the final status
            // keeps its earlier wording.
            if (filesSaved)
                CloudStatus += " - output files were saved to INP directory." ;
        }

        /// <summary>
        /// Closing the dialog during a run interrupts the remote task and saves the output fetched
        /// so far.
        /// </summary>
        public void CloseExecute()
        {
            if (IsExecutionRunning)
                finishAnalysis(false);
        }

        #endregion Save Analysis Results To File

        #region Property Changed Methods

        /// <summary>
        /// Skips changes before the rules exist and changes to HasErrors, which validation itself
        /// raises; other properties are validated with Settings set as the validated object only
        /// for the duration of the call.
        /// </summary>
        private void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (_rules == null)
                return;

            if (e.PropertyName == "HasErrors")
                return;

            ActiveState.ValidatedObject = Settings;
            Validate(e.PropertyName, null);
            ActiveState.ValidatedObject = null;
        }

        #endregion Property Changed Methods

        #region Validation

        /// <summary>
        /// Adds the cloud settings rules to the base rule set; _rules is non-null from here on,
        /// which turns on validation in OnPropertyChanged.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AtenaCloudSettingsConstants.Rules);
        }

        /// <summary>
        /// Points validation at Settings for the full check and clears it afterwards, the same
        /// bracketing used in OnPropertyChanged.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = Settings;
            bool ret = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return ret;
        }

        #endregion Validation
    }
}
