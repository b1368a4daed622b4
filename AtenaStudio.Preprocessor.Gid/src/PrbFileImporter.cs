/*
 * Reads a GiD problem file, gathering question and value pairs into a dictionary, and turns them
 * into solution parameters, a task and numbered intervals as end tags appear. Question lines are
 * lowercased, so keys are lowercase, and a repeated key keeps its first value. The
 * end-of-problem-data tag must come before any end-of-interval tag, because the intervals are
 * created on the GidProblemData built there. A separate static method scans a stream for the
 * axisymmetric flag and stores it in a static field.
 */
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace AtenaStudio.Preprocessor.Gid
{
    public class PrbFileImporter : GidImport
    {
        /// <summary>
        /// Static, so one value is shared by every instance; it stays unchanged until
        /// GetAxisymmetric finds the question again.
        /// </summary>
        public static bool IsAxisymmetric = false;

        Log _log;
        Dictionary<string, string> DataFromFile;


        /// <summary>
        /// Reads to the end of the stream, so the last matching question wins. Matching ignores
        /// case but otherwise needs the exact text, and only the value line "value: 1" sets true.
        /// </summary>
        public static void GetAxisymmetric(StreamReader streamReader)
        {
            string line;
            while ((line = streamReader.ReadLine()) != null)
            {
                if (line.ToLower() == "question: axi_symmetric_task#cb#(0,1)")
                {
                    line = streamReader.ReadLine();
                    if (line.ToLower() == "value: 1")
                    {
                        IsAxisymmetric = true;
                    }
                    else
                    {
                        IsAxisymmetric = false;
                    }
                }
            }
        }

        public PrbFileImporter(Log log, GidImporterManager gidImporterManager)
        {
            _log = log;
            _gidImporterManager = gidImporterManager;

        }

        /// <summary>
        /// Works like the material reader, cutting the key at '#' or '(' after the 10-character
        /// prefix. It keeps the first value for a repeated key instead of throwing.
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
                if (DataFromFile.ContainsKey(line) == false)
                {
                    DataFromFile.Add(line, followingLine);
                }
            }
        }

        public bool ReadPrbFile(string fileName, DoWorkEventArgs e)
        {
            _totalNumber = File.ReadLines(fileName).Count();
            using (FileStream prbFileStr = new FileStream(fileName, FileMode.Open))
            {
                ProgressReporter.StartNumericCustom(0, 100, "Creating solution parameters ...");
                lineNumber = 0;
                _lastLineNumber = 0;
                using (StreamReader streamReader = new StreamReader(prbFileStr))
                {
                    DataFromFile = new Dictionary<string, string>();
                    string line;
                    int intervalCount = 0;
                    GidProblemData gidProblemData = null;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        if (_gidImporterManager.BackgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }
                        SetProgressReporter(GidGeometryType.None, lineNumber, "Creating solution parameters ...");
                        lineNumber++;
                        switch (ReadTag(line))
                        {
                            case ValueType.Question:
                                // Only the question line is lowercased, so the "VALUE:" check on
                                // the next line still depends on case.
                                ReadQuestionValueAndUnit(line.ToLower(), streamReader.ReadLine());
                                lineNumber++;
                                break;
                            case ValueType.EndProblemData:
                                gidProblemData = new GidProblemData(DataFromFile);
                                // Problem-level parameters use interval id 0. A failed CreateTask
                                // stops the import and returns false.
                                gidProblemData.CreateSolutionParameters(intervalId: 0);
                                if (gidProblemData.CreateTask() == false)
                                {
                                    return false;
                                }
                                // Clearing keeps one block's answers from leaking into the next.
                                DataFromFile.Clear();
                                break;
                            case ValueType.EndIntervalData:
                                // Intervals are numbered from 1 in file order; for example, two
                                // interval blocks become intervals 1 and 2.
                                intervalCount++;
                                gidProblemData.CreateInterval(intervalCount);
                                DataFromFile.Clear();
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
                    // Also returns true after a cancel, which reaches callers only through
                    // e.Cancel.
                    return true;
                }
            }
        }

    }
}
