/*
 * Opens an IFC file through xBIM's IfcStore on a background worker and logs its version, schema
 * and model view definition. It then runs the shared importer only for the schema versions it
 * handles. Before the import it copies the model's conversion factors, precision and file base
 * name into IfcImportParams, and imports units through the Units class that matches the version.
 * CcSettings.ImportInProgress is raised around the import. _ifcStore is assigned only by LoadFile,
 * so that call must succeed before the logging, factor and unit steps read it.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Ifc.Import;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xbim.Common.Step21;
using Xbim.Ifc;

namespace AtenaStudio.Preprocessor.Ifc
{
    public sealed class IfcImporter : Importer
    {
        /// <summary>
        /// Assigned by a successful LoadFile and closed at the end of BackgroundWorker_DoWork.
        /// </summary>
        private IfcStore _ifcStore;

        public IfcImporter(Log log) : base(log)
        {
        }

        /// <summary>
        /// If LoadFile fails, it has already logged a fatal error and nothing else runs.
        /// </summary>
        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (LoadFile(_path))
            {
                // The version comes from the opened store, but the schema text is read from the
                // raw file by GetIfcSchema(false).
                Log.StartEvent("Loading IFC file...", "IFC file: " + _path + "\nIFC version: " + _ifcStore.SchemaVersion.ToString().ToUpperInvariant() + "\nIFC schema: " + GetIfcSchema(false) + "\nIFC MVD: " + GetViewDefinition());
                switch (_ifcStore.SchemaVersion)
                {
                    // Ifc4x2 is rejected like Unsupported, and the store is still closed
                    // afterwards.
                    case XbimSchemaVersion.Unsupported:
                    case XbimSchemaVersion.Ifc4x2:
                        Log.Error("Unsupported IFC version.", "IFC version of given file is unknown or unsupported.");
                        break;
                    case XbimSchemaVersion.Ifc2X3:
                    case XbimSchemaVersion.Ifc4:
                    case XbimSchemaVersion.Ifc4Add2Tc1:
                    case XbimSchemaVersion.Ifc4x3Add2:
                        {
                            Log.EndEvent("IFC file loaded", null, 1, MessageType.Success);
                            Log.StartEvent("Importing IFC data...", null);
                            // The flag is raised only while the shared importer runs and is
                            // cleared after it.
                            CcSettings.ImportInProgress = true;
                            using (IfcSharedImporter import = new IfcSharedImporter(_ifcStore, Log))
                            {
                                // Factors and units are set inside the using block, before
                                // import.Import() is called.
                                SetImportFactors();
                                import.Import();
                            }
                            CcSettings.ImportInProgress = false;
                            Log.EndEvent("IFC data imported", null, 1, MessageType.Success);
                            break;
                        }
                }
                _ifcStore.Close();
            }
        }

        /// <summary>
        /// Snapshots the opened model's settings into the static IfcImportParams.
        /// </summary>
        private void SetImportFactors()
        {
            IfcImportParams.IfcSchemaVersion = _ifcStore.SchemaVersion;
            IfcImportParams.AngleFactor = _ifcStore.ModelFactors.AngleToRadiansConversionFactor;
            IfcImportParams.LengthFactor = _ifcStore.ModelFactors.LengthToMetresConversionFactor;
            IfcImportParams.Precision = _ifcStore.ModelFactors.Precision;
            // For "wall.v2.ifc", Split('.').First() gives "wall", so everything after the first
            // dot is dropped.
            IfcImportParams.FileName = new FileInfo(_path).Name.Split('.').First();
            SetUnits();
        }
        
        /// <summary>
        /// Ifc4 and Ifc4Add2Tc1 share the Ifc4 units importer; any other version imports no units.
        /// </summary>
        private void SetUnits()
        {
            if (_ifcStore.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                Import.Ifc2x3.Units.Import(_ifcStore, Log);
                return;
            }
            if (_ifcStore.SchemaVersion == XbimSchemaVersion.Ifc4 || _ifcStore.SchemaVersion == XbimSchemaVersion.Ifc4Add2Tc1)
            {
                Import.Ifc4.Units.Import(_ifcStore, Log);
                return;
            }
            if (_ifcStore.SchemaVersion == XbimSchemaVersion.Ifc4x3Add2)
            {
                Import.Ifc4x3.Units.Import(_ifcStore, Log);
            }
        }
        
        /// <summary>
        /// Each catch builds the exception message, adds the inner exception's message after a
        /// blank line, and logs it as one fatal error before returning false.
        /// </summary>
        private bool LoadFile(string fileName)
        {
            string message = null;
            try
            {
                _ifcStore = IfcStore.Open(fileName);
                return true;
            }
            catch (DirectoryNotFoundException e)
            {
                message = e.Message;
                if (e.InnerException != null)
                {
                    message = message + "\n\n" + e.InnerException.Message;
                }
            }
            catch (FileNotFoundException e2)
            {
                message = e2.Message;
                if (e2.InnerException != null)
                {
                    message = message + "\n\n" + e2.InnerException.Message;
                }
            }
            catch (FileLoadException e3)
            {
                // The store did not open, so the schema name is read from the file text; a name
                // starting with IFC4X2 gets its own message.
                string schema = GetIfcSchema(false);
                if (schema != null && schema.ToUpper().StartsWith("IFC4X2"))
                {
                    message = "IFC version " + schema + " is not official and therefore is not supported.";
                }
                else
                {
                    message = e3.Message;
                    if (e3.InnerException != null)
                    {
                        message = message + "\n\n" + e3.InnerException.Message;
                    }
                }
            }
            catch (Exception e4)
            {
                message = e4.Message;
                if (e4.InnerException != null)
                {
                    message = message + "\n\n" + e4.InnerException.Message;
                }
            }
            Log.FatalError("Fatal error occured when loading file", message);
            return false;
        }

        /// <summary>
        /// Returns the enum name when asked and the version is handled; otherwise it scans a .ifc
        /// file for FILE_SCHEMA and returns the first quoted token in upper case. For example,
        /// FILE_SCHEMA(('IFC2X3')); splits on quotes into split[1] = "IFC2X3". Non-.ifc paths give
        /// null.
        /// </summary>
        private string GetIfcSchema(bool checkSchemaVersion)
        {
            if (checkSchemaVersion && (_ifcStore.SchemaVersion == XbimSchemaVersion.Ifc2X3 || _ifcStore.SchemaVersion == XbimSchemaVersion.Ifc4 || _ifcStore.SchemaVersion == XbimSchemaVersion.Ifc4Add2Tc1 || _ifcStore.SchemaVersion == XbimSchemaVersion.Ifc4x3Add2))
            {
                return _ifcStore.SchemaVersion.ToString();
            }
            if (_path.ToLower().EndsWith(".ifc"))
            {
                try
                {
                    StreamReader reader = new StreamReader(_path);
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        // The first line read before the loop is never checked against
                        // FILE_SCHEMA.
                        line = reader.ReadLine().Trim();
                        if (line.StartsWith("FILE_SCHEMA"))
                        {
                            string[] split = line.Split('\'');
                            reader.Close();
                            if (split.Length > 1)
                            {
                                return split[1].ToUpperInvariant();
                            }
                            return "NOT AN IFC FILE";
                        }
                    }
                }
                catch (Exception e)
                {
                    return "ERROR " + e.Message;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the text between the first '[' and ']' of the header's view definition, so
        /// "ViewDefinition [CoordinationView]" gives "CoordinationView"; otherwise returns "Not
        /// set".
        /// </summary>
        private string GetViewDefinition()
        {
            string ivd = _ifcStore.Header.ModelViewDefinition;
            if (ivd.ToUpper().Contains("VIEWDEFINITION"))
            {
                int start = ivd.IndexOf('[');
                int end = ivd.IndexOf(']');
                if (start == -1 || end == -1)
                {
                    return "Not set";
                }
                return ivd.Substring(start + 1, end - start - 1).Trim();
            }
            return "Not set";
        }
    }
}
