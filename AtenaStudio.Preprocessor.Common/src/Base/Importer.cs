/*
 * Runs a file import on a BackgroundWorker whose DoWork is supplied by derived classes.
 * ImportFromFile stores the path, enters the busy state and starts the worker with an optional
 * argument. Progress reports are forwarded to ProgressReporter, and on completion any error is
 * logged before RunWorkerCompleted is raised for subscribers. The worker is also stored in
 * ActiveState.DeserializingImportingWorker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Base
{
    public abstract class Importer: IDisposable
    {
        protected string _path;

        /// <summary>
        /// Bound to the worker's DoWork in the constructor, so it runs off the calling thread;
        /// e.Argument carries the argument passed to ImportFromFile.
        /// </summary>
        public abstract void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e);
        public event Action RunWorkerCompleted;
        
        private BackgroundWorker _backgroundWorker;
        public BackgroundWorker BackgroundWorker { get { return _backgroundWorker; } }

        public Log Log { get; protected set; }

        public SpaceType SpaceType { get; set; }

        public Importer(Log log)
        {
            Log = log;
            // One worker is created per importer and reused for every import; RunWorkerAsync
            // throws if a previous run is still busy.
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            _backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            // Each new importer overwrites this shared reference, so it always points at the most
            // recently constructed worker.
            ActiveState.DeserializingImportingWorker = _backgroundWorker;
        }

        public void SetPath(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Failures to start, such as starting while busy, are caught here and shown; failures
        /// inside DoWork arrive later through BackgroundWorker_RunWorkerCompleted.
        /// </summary>
        public void ImportFromFile(string path, string argument = null)
        {
            _path = path;
            
            try
            {
                ActiveState.StartBusyState();
                BackgroundWorker.RunWorkerAsync(argument);
            }
            catch (Exception ex)
            {
                Log.FatalError("Error processing file.", ex.Message);
                
                MessageBoxExt.Error("Error processing file", ex.Message);
            }
        }

        /// <summary>
        /// Default for importers that do not read these values from the file: the path is ignored,
        /// and a static analysis in Atena3D space with no missing files is reported.
        /// </summary>
        public virtual void GetAnalysisAndSpaceTypeFromFile(string path, out AnalysisType analysisType, out SpaceType spaceType, out List<string> missingFiles)
        {
            analysisType = AnalysisType.Static;
            spaceType = SpaceType.Atena3D;
            missingFiles = null;
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The event carries no arguments, so a failed import is reported here, in a batch or
            // silent import only to the log, so an unattended run does not wait on a dialog.
            // Subscribers still run to finish the import; a cancel reaches them through
            // ActiveState.CancellingImportDeserialization.
            if (e.Error != null)
            {
                Log.FatalError("Error processing file.", e.Error.Message);

                if (!ActiveState.BatchImporting && !ActiveState.ImportSilentMode)
                    MessageBoxExt.Error("Error processing file", e.Error.Message);
            }

            RunWorkerCompleted?.Invoke();
        }

        /// <summary>
        /// Raised on the thread that started the worker when that thread has a synchronization
        /// context, such as the UI thread; the text is updated only when a UserState is supplied.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
			if (e.UserState != null)
				ProgressReporter.Text(e.UserState.ToString());
			
			ProgressReporter.Value(e.ProgressPercentage);
        }

        /// <summary>
        /// Only suppresses finalization; overrides add any further cleanup.
        /// </summary>
        public virtual void Dispose()
        {
	        GC.SuppressFinalize(this);
        }
    }
}
