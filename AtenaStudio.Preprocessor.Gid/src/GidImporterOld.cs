/*
 * Importer whose background work hands the stored path to Program.ReadFile with false as the
 * second argument, without using the worker's arguments or result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// Imports data from gid file (original)
    /// </summary>
    public sealed class GidImporterOld : Importer
    {
        public GidImporterOld(Logging.Log log)
           : base(log)
        {
        }

        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Program.ReadFile(_path,false);
        }

        /// <summary>
        /// Loads the specified GID file.
        /// </summary>
        /// <returns>True, if file successfully loaded, otherwise false.</returns>
        private bool LoadFile(string fileName)
        {
            // Each caught exception only supplies its message. Every path past the try ends in the
            // same fatal log entry and fatal message box, then returns false.
            string message = null;
            try
            {
                
                return true;
            }
            catch (DirectoryNotFoundException dnfEx)
            {
                message = dnfEx.Message;
            }
            catch (FileNotFoundException fnfEx)
            {
                message = fnfEx.Message;
            }
            catch (FileLoadException flEx)
            {
                message = flEx.Message;
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }

            Log.FatalError("Fatal error occured when loading file", message);
            MessageBoxExt.Fatal("Fatal error occured", message);
            
            return false;
        }
    }
}
