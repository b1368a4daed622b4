/*
 * Coordinates a GID import on a background worker. From the chosen file it derives the .mat, .geo,
 * .lin, .cnd and .prb names that share its base path, then runs the matching readers in an order
 * set by the worker argument. The readers receive this manager so they can report progress through
 * its worker. A second entry point checks that all five companion files exist, then reads the
 * problem and geometry files to determine the analysis and space type before import.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.Gid
{
    public class GidImporterManager : Importer
    {
        public GidImporterManager(Log log)
          : base(log)
        {
        }

        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Log.StartEvent("Start loading ...");

                string extension = Path.GetExtension(_path);
                // Removes the extension text from the path, so "beam.geo" becomes "beam" and each
                // companion name is built by appending its own extension.
                _path = _path.Replace(extension, "");

                string matFileName = _path + ".mat";
                string geoFileName = _path + ".geo";
                string linFileName = _path + ".lin";
                string cndFileName = _path + ".cnd";
                string prbFileName = _path + ".prb";

                // "all" uses the detected space type and reads materials first, then geometry and
                // problem data; the .lin and .cnd files go through the same geometry importer
                // instance that read the .geo file.
                if (e.Argument.ToString() == "all")
                {
                    var geo = new GeometryAndConditionImporter(Log, this, SpaceType);
                    var mat = new MatFileImporter(Log, this);
                    var prb = new PrbFileImporter(Log, this);

                    mat.ReadMatFile(matFileName, e, SpaceType);
                    geo.ReadGeoFile(geoFileName, e);
                    prb.ReadPrbFile(prbFileName, e);
                   
                    geo.ReadLinFile(linFileName, e);
                    geo.ReadCndFile(cndFileName, e);                    
                }
                else if (e.Argument.ToString() == "cond")
                {
                    var geo = new GeometryAndConditionImporter(Log, this, SpaceType.Atena3D);
                    var mat = new MatFileImporter(Log, this);
                    geo.ReadGeoFile(geoFileName, e);
                    geo.ReadLinFile(linFileName, e);

                    // For "cond" the space type is fixed to Atena3D, and the material file is read
                    // with OnlyFunction set, after the geometry and lines but before the
                    // conditions.
                    mat.OnlyFunction = true;
                    mat.ReadMatFile(matFileName, e, SpaceType.Atena3D);

                    geo.ReadCndFile(cndFileName, e);
                }

                else if (e.Argument.ToString() == "oneFile")
                {
                    // "oneFile" reads only the file whose extension was selected. The comparison
                    // is case-sensitive, and any other extension, including .lin or .cnd, reads
                    // nothing.
                    if (extension == ".mat")
                    {
                        var mat = new MatFileImporter(Log, this);
                        mat.ReadMatFile(matFileName, e, SpaceType.Atena3D);
                    }
                    else if (extension == ".prb")
                    {
                        var prb = new PrbFileImporter(Log, this);
                        prb.ReadPrbFile(prbFileName, e);
                    }
                    else if (extension == ".geo")
                    {
                        // OnlyGeometry is set so this reader handles the .geo file alone.
                        var geoGometryImporter = new GeometryAndConditionImporter(Log, this, SpaceType.Atena3D) { OnlyGeometry = true };
                        geoGometryImporter.ReadGeoFile(geoFileName, e);
                    }
                }
            }
            catch (Exception exception)
            {
                // When an inner exception exists, its message is logged as the detail beside the
                // outer message. Errors are logged rather than rethrown, so the worker completes
                // normally.
                string message = (exception.InnerException != null) ? exception.InnerException.Message : null;
                Log.Error(exception.Message, message);
              
            }
            finally
            {
                // Runs on success and on failure alike, so the log event started above is always
                // closed.
                Log.EndEvent("Finished loading");
                
            }
        }

        public override void GetAnalysisAndSpaceTypeFromFile(string fileName, out AnalysisType analysisType, out SpaceType spaceType, out List<string> missingFiles)
        {
            // These defaults are what callers receive whenever a companion file is missing.
            analysisType = AnalysisType.Transport;
            spaceType = SpaceType.Atena3D;

            string extension = Path.GetExtension(fileName);
            string baseName = Path.GetFileNameWithoutExtension(fileName);

            string geoFile = fileName.Replace(extension, ".geo");
            string cndFile = fileName.Replace(extension, ".cnd");
            string linFile = fileName.Replace(extension, ".lin");
            string matFile = fileName.Replace(extension, ".mat");
            string prbFile = fileName.Replace(extension, ".prb");

            missingFiles = new List<string>();
            // Missing files are reported by base name only, for example "beam.cnd", and every
            // missing one is listed before the early return.
            if (File.Exists(geoFile) == false)
                missingFiles.Add(baseName + ".geo");
            if (File.Exists(cndFile) == false)
                missingFiles.Add(baseName + ".cnd");
            if (File.Exists(linFile) == false)
                missingFiles.Add(baseName + ".lin");
            if (File.Exists(matFile) == false)
                missingFiles.Add(baseName + ".mat");
            if (File.Exists(prbFile) == false)
                missingFiles.Add(baseName + ".prb");
            if (missingFiles.Count > 0)
                return;
            // The problem file is read first because its axisymmetric flag is passed into the
            // geometry scan that decides the analysis and space type.
            using (StreamReader reader = new StreamReader(prbFile))
            {
               
                PrbFileImporter.GetAxisymmetric(reader);
            }
            GeometryAndConditionImporter.GetProjectInfo(geoFile, PrbFileImporter.IsAxisymmetric);
            // The results come from static members of the importer class, so they reflect the most
            // recent scan.
            analysisType = GeometryAndConditionImporter.AnalysisType;
            spaceType = GeometryAndConditionImporter.SpaceType;
        }
    }
}
