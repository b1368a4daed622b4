using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.ComponentModel;
using System.IO;

namespace AtenaStudio.Preprocessor.AtenaEngineering
{
    /// <summary>
    /// Importer of Atena 3D format.
    /// </summary>
    public sealed class Atena3dImporter : Importer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Atena3dImporter"/> class.
        /// </summary>
        /// <param name="log">Input data log.</param>
        public Atena3dImporter(Log log) : base(log)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Does the work.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Log.StartEvent("Start loading...");
                // The file is only handed to the reader when the load check succeeds; on failure
                // the user has already been told and nothing is cleared.
                if (LoadFile(_path))
                {
                    Import.Import.ReadFile(_path, false);
                }
            }
            catch (Exception exp)
            {
                // Only the first inner exception's message is kept; deeper causes are not logged.
                string inner = (exp.InnerException != null ? exp.InnerException.Message : null);
                Log.Error(exp.Message, inner);
                return;
            }
            finally
            {
                // Runs on success, on failure and after the early return, so every started log
                // event is closed.
                Log.EndEvent("Finished loading");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <param name="fileName">Input file path.</param>
        /// <returns>TRUE if file was correctly loaded, otherwise FALSE.</returns>
        private bool LoadFile(string fileName)
        {
            // Stays null unless one of the handlers below sets it, and is passed to the log and
            // message box as the detail text.
            string msg = null;
            try
            {
                return true;
            }
            catch (DirectoryNotFoundException excp)
            {
                msg = excp.Message;
            }
            catch (FileNotFoundException excp)
            {
                msg = excp.Message;
            }
            catch (FileLoadException excp)
            {
                msg = excp.Message;
            }
            catch (Exception excp)
            {
                msg = excp.Message;
            }

            // Reached only from a catch block, because the try block always returns true.
            Log.FatalError("Fatal error occured when loading file", msg);
            MessageBoxExt.Fatal("Fatal error occured", msg);
            return false;
        }

        #endregion
    }
}
