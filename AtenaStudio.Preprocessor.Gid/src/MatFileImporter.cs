/*
 * Reads a GiD material file line by line, collecting each material's question and value pairs into
 * a dictionary. At every end-of-material tag it builds the material and an element type from that
 * dictionary. ReadTag classifies each line, and a question line also consumes the following line
 * as its value. Materials that name a base material are copied into a list and finished after the
 * whole file is read, so their base can be found by name no matter where it appears. With
 * OnlyFunction set, only functions are created and no element types.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.Gid
{
    public class MatFileImporter : GidImport
    {
        Log _log;
        /// <summary>
        /// Holds the current material's data. ReadMatFile creates it, so the helper methods below
        /// need ReadMatFile to run first.
        /// </summary>
        Dictionary<string, string> DataFromFile;
        /// <summary>
        /// When true, each material block produces only a function; no material, element type or
        /// deferred base-material handling takes place.
        /// </summary>
        public bool OnlyFunction = false;

        public MatFileImporter(Log log, GidImporterManager gidImporterManager)
        {
            _log = log;
            _gidImporterManager = gidImporterManager;
        }

        /// <summary>
        /// Splits into at most four parts, so the name keeps its spaces. For example, "A 5 B My
        /// name" gives Id "5" and MaterialName "My name". Clearing the dictionary starts a fresh
        /// data set for the new material.
        /// </summary>
        public bool ReadNumberAndMaterial(string line)
        {
            string[] splitLine = line.Split(new char[] { ' ' }, 4);
            if (splitLine.Length == 4)
            {
                DataFromFile.Clear();
                DataFromFile.Add("Id", splitLine[1]);
                DataFromFile.Add("MaterialName", splitLine[3]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips the pair when the next line is not a "VALUE:" line or contains "!!!".
        /// Substring(10) strips the 10-character tag prefix and Substring(7) strips "VALUE: ". The
        /// key is then cut at the first '#', or else at the first '('. For example, "question:
        /// axi_symmetric_task#cb#(0,1)" becomes the key "axi_symmetric_task". Keys must be unique
        /// within one material, because Dictionary.Add throws on a duplicate.
        /// </summary>
        public void ReadQuestionValueAndUnit(string line, string followingLine)
        {
            if (!followingLine.StartsWith("VALUE:") || followingLine.Contains("!!!"))
            {
                return;
            }
            string[] splitLine = line.Split(' ');
            if (splitLine.Length >= 2)
            {
                line = line.Substring(10);
                followingLine = followingLine.Substring(7);
                if (line.Contains("#"))
                {
                    line = line.Substring(0, line.IndexOf("#"));
                }
                else if (line.Contains("("))
                {
                    line = line.Substring(0, line.IndexOf("("));
                }
                DataFromFile.Add(line, followingLine);
            }
        }

        public bool ReadMatFile(string fileName, DoWorkEventArgs e, SpaceType spaceType = SpaceType.Atena2D)
        {
            // Counts the lines in a separate pass first, to give the progress reporter its total.
            _totalNumber = File.ReadLines(fileName).Count();
            using (FileStream matFileStr = new FileStream(fileName, FileMode.Open))
            {
                ProgressReporter.StartNumericCustom(0, 100, "Creating materials...");
                lineNumber = 0;
                _lastLineNumber = 0;
                using (StreamReader streamReader = new StreamReader(matFileStr))
                {
                    DataFromFile = new Dictionary<string, string>();
                    string line;
                    List<Dictionary<string, string>> useBaseList = new List<Dictionary<string, string>>();
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        if (_gidImporterManager.BackgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }
                        SetProgressReporter(GidGeometryType.None, lineNumber, "Creating materials ...");
                        lineNumber++;
                        ValueType valueType = ReadTag(line);
                        switch (valueType)
                        {
                            case ValueType.NumberAndName:
                                if (!ReadNumberAndMaterial(line))
                                {
                                    ActiveState.Log.Error("Read error", $"Material number or material name on line {lineNumber} could not be read.");
                                }
                                break;

                            case ValueType.Question:
                                // The value line is read here, so lineNumber is bumped again to
                                // stay in step with the file.
                                ReadQuestionValueAndUnit(line, streamReader.ReadLine());
                                lineNumber++;
                                break;
                            case ValueType.EndMaterial:
                                GidMaterial gidMaterial = new GidMaterial(DataFromFile);
                                if (OnlyFunction == true)
                                {
                                    gidMaterial.CreateFunction();
                                }
                                else if (gidMaterial.CreateMaterial())
                                {
                                    // The data is copied because the next material's
                                    // ReadNumberAndMaterial clears the shared dictionary.
                                    if (DataFromFile.ContainsKey("Use_Base_Material"))
                                    {
                                        useBaseList.Add(new Dictionary<string, string>(DataFromFile));
                                    }
                                    else
                                    {
                                        GidElementType gidElementType = new GidElementType(DataFromFile);
                                        gidElementType.CreateElementType(spaceType);
                                        // The element type gets a material only when
                                        // CreateMaterial left a preMaterial.
                                        if (gidMaterial.preMaterial != null)
                                            gidElementType.AssignMaterial(gidMaterial.preMaterial);
                                    }
                                }
                                break;
                            case ValueType.EndProblemData:
                                break;
                            case ValueType.EndIntervalData:
                                break;
                            case ValueType.EndCondition:
                                break;
                            case ValueType.Value:
                                break;
                            case ValueType.Book:
                                break;
                            case ValueType.Help:
                                break;
                            case ValueType.Title:
                                break;
                            case ValueType.Dependencies:
                                break;
                            case ValueType.Image:
                                break;
                            case ValueType.None:
                                break;
                            default:
                                break;
                        }
                    }
                    // A cancel breaks only the read loop, so any deferred materials gathered so
                    // far are still processed here.
                    foreach (var item in useBaseList)
                    {
                        GidElementType gidElementType = new GidElementType(item);
                        gidElementType.CreateElementType(spaceType);
                        // The base is found by name among all created materials; FirstOrDefault
                        // gives null when no name matches.
                        Material mTemp = DataCenter.Instance.Materials.Where(m => m.Name == item["Use_Base_Material"]).FirstOrDefault();
                        string functionType = item["Material_Prototype"];
                        // For these four prototypes, the material itself is looked up by its own
                        // name, linked to its base and assigned. Every other prototype assigns the
                        // base material directly.
                        if (functionType == "CCModelFIB_MC2010" ||
                            functionType == "CCModelEN1992" ||
                            functionType == "CCModelB3Improved" ||
                            functionType == "CCModelACI78")
                        {
                            Material mTemp1 = DataCenter.Instance.Materials.Where(m => m.Name == item["MaterialName"]).FirstOrDefault();
                            GidMaterial.SetBaseMaterial(mTemp1, mTemp);
                            gidElementType.AssignMaterial(mTemp1);
                        }
                        else
                            gidElementType.AssignMaterial(mTemp);
                    }
                    // Returns true even after a cancel; callers learn of the cancel through
                    // e.Cancel.
                    return true;
                }
            }
        }

    }
}
