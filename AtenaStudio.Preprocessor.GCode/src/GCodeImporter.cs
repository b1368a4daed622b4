/*
 * Reads a G-Code text file line by line on a background worker, turns each G01 move into a
 * straight segment paired with its elapsed time, and adds the valid segments to the shared curve
 * store. BackgroundWorker_DoWork first counts the lines for progress reporting, then load parses
 * the file into resultPath, then convert publishes the result. While parsing, load keeps the
 * current point, the absolute or incremental mode and the previous time, and tryParseCoordLine
 * scales each coordinate by _lengthScale, which G20 and G21 change for later lines. Cancellation
 * or an error inside the line loop clears the collected segments, so convert adds nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

using CALMENO.GeometryLibrary;

using static AtenaStudio.Preprocessor.Common.UnitsConverter;

namespace AtenaStudio.Preprocessor.GCode {
    public sealed class GCodeImporter : Importer {
        #region Definitions - constants of {X, Y, Z, T:} coordinates symbols and constants of G-Code commands which are used by GCodeImporter}

        //Constants
        public const string
            XCoordCode = "X",  //String const which indicates a X-coordinate
            YCoordCode = "Y",  //String const which indicates a Y-coordinate
            ZCoordCode = "Z",  //String const which indicates a Z-coordinate
            TimeCode = "T:",   //String const which indicates a time value of a line in pdf-generated G-Code
            StartMovingWithoutPrintingCode = "M41",  //String const of a G-Code command for starting moving without printing
            StartMovingWithPrintingCode = "M40",     //String const of a G-Code command for starting moving with printing
            CoordsStartWithoutPrintingCode = "G00",  //String const of a G-Code command indicating line parameters
            CoordsStartWithPrintingCode = "G01",     //String const of a G-Code command indicating line parameters
            DontUseIncrementalCoordsCode = "G90",    //String const of a G-Code command indicating that incremental coordinates will be not used
            UseIncrementalCoordsCode = "G91",        //String const of a G-Code command indicating that incremental coordinates will be used
            LoadLengthScaleInInchesCode = "G20",     //String const of a G-Code command indicating that G-Code lengths are in inches
            LoadLengthScaleInMilimetersCode = "G21"  //String const of a G-Code command indicating that G-Code lengths are in milimeters
        ;

        #endregion

        /// <summary>
        /// Counts every line, blank and comment lines included, so that it matches the final value
        /// of the line counter in load and can serve as the progress maximum.
        /// </summary>
        private int _lineTotalNumber;

        /// <summary>
        /// Filled by load and read by convert. Each entry pairs a segment with its duration: the
        /// time on its G01 line minus the time on the previous coordinate line.
        /// </summary>
        private List<(CcLineCurve path, double time)> resultPath = new List<(CcLineCurve path, double time)>();
        /// <summary>
        /// Multiplier applied to every parsed coordinate. Until a G20 or G21 line replaces it, a
        /// coordinate such as X250 becomes 0.25.
        /// </summary>
        private double _lengthScale = 1e-3;

        public GCodeImporter(Log log) : base(log) { }

        public override void BackgroundWorker_DoWork(Object sender, DoWorkEventArgs e) {
            // The file is read once here only to count lines, and load reads it again. The count
            // must exist before load starts because it sets the progress range.
            _lineTotalNumber = File.ReadLines(_path).Count();
            load(e);
            // Runs even after a cancelled or failed load. In those cases resultPath was cleared,
            // so nothing is added.
            convert();
        }

        private void convert() {
            foreach (var line in resultPath) {
                // Segments that CcLineCurve reports as invalid are skipped rather than added to
                // the store.
                if (line.path.IsValid) {
                    GmLineCurve gmLine = new GmLineCurve(line.path);
                    DataCenter.Instance.GmCurves.Add(gmLine, true);
                }
            }
        }

        private void load(DoWorkEventArgs args) {

            bool incremental = false;
            CcPoint prevResultPoint = null;
            double prevTime = 0;

            try {
                Log.StartEvent("Start loading...");
                ProgressReporter.StartNumericCustom(0, _lineTotalNumber, "Loading...");

                using (TextReader reader = new StreamReader(_path)) {
                    var i = 0;
                    string line;
                    while ((line = reader.ReadLine()) != null) {
                        // Checked before each line. Clearing the collected segments keeps a partly
                        // read file from being imported.
                        if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending) {
                            args.Cancel = true;
                            resultPath.Clear();
                            break;
                        }

                        // 1-based file line number, advanced before blank and comment lines are
                        // skipped, so log messages and progress refer to real file lines.
                        i++;

                        try {
                            if (string.IsNullOrWhiteSpace(line)) {
                                continue;
                            }

                            line = line.TrimStart();

                            // Skip commented line
                            if (line.StartsWith("(")) {
                                continue;
                            }

                            // Splitting line on parts
                            var lineParts = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (lineParts.Length == 0) {
                                continue;
                            }

                            // Remove parts that are only parentheses
                            lineParts = lineParts.Where(p => p != "(" && p != ")")
                                .ToArray();

                            // The first token is matched exactly. Any other command, including M40
                            // and M41, passes through with no effect.
                            switch (lineParts[0]) {
                                case CoordsStartWithoutPrintingCode: //=Coordinates before moving (point start))
                                    // When parsing fails, the error is already logged and the line
                                    // is ignored, leaving point and time unchanged.
                                    if (!tryParseCoordLine(lineParts, i, out CcPoint3d possiblePoint, out var time)) { //parsing coordinates with time
                                        break;
                                    }

                                    // In incremental mode with no earlier point, the G00 offset is
                                    // taken as an absolute position.
                                    prevResultPoint = new CcPoint(incremental && prevResultPoint != null
                                                                      ? prevResultPoint.Location + possiblePoint
                                                                      : possiblePoint);
                                    // Storing the time here means the next G01 measures its
                                    // duration from this move.
                                    prevTime = time;

                                    break;
                                case CoordsStartWithPrintingCode:
                                    if (!tryParseCoordLine(lineParts, i, out CcPoint3d parsedPoint, out var time1)) { //parsing coordinates
                                        break;
                                    }

                                    // In incremental mode this needs a previous point. If no
                                    // earlier G00 or G01 exists, the access throws, and the catch
                                    // below logs the error and clears all segments. Example:
                                    // previous point (0.01, 0, 0) plus parsed (0.005, 0, 0) gives
                                    // (0.015, 0, 0).
                                    var curPoint = new CcPoint(incremental
                                                                   ? prevResultPoint.Location + parsedPoint
                                                                   : parsedPoint); //if absolute coordinates used, we should use current coordinate, else - add prev coord and current

                                    var curve = new CcLineCurve(prevResultPoint, curPoint);
                                    // The duration is a difference of times. A previous T:2.0
                                    // followed by T:3.5 stores 1.5.
                                    resultPath.Add((curve, time1 - prevTime));

                                    // The end of this segment becomes the start of the next, so
                                    // consecutive G01 lines form a connected chain.
                                    prevResultPoint = curPoint;
                                    prevTime = time1;

                                    break;
                                case DontUseIncrementalCoordsCode: //absolute coordinates
                                    incremental = false;
                                    break;
                                case UseIncrementalCoordsCode: //incremental coordinates
                                    incremental = true;
                                    break;
                                // Affects only coordinates parsed after this line. Points already
                                // parsed keep the old scale.
                                case LoadLengthScaleInInchesCode: //Om import - inches
                                    _lengthScale = UnitsConverter.GetRatioBetweenGivenAndDefaultUnits("in");
                                    break;
                                case LoadLengthScaleInMilimetersCode: //Om import - mm
                                    _lengthScale = UnitsConverter.GetRatioBetweenGivenAndDefaultUnits("mm");
                                    break;
                            }
                        }
                        catch (Exception ex) {
                            // Only the inner exception's message is logged as detail. The break
                            // stops reading, and the cleared list means no curves are imported.
                            Log.Record(MessageType.Error, string.Format("Fatal error was occured on line {0}.", i), ex.InnerException?.Message);
                            resultPath.Clear();
                            break;
                        }

                        ProgressReporter.Value(i);
                        ProgressReporter.Update();
                    }
                }
                // Sets progress to its maximum even when the loop ended early through cancellation
                // or an error.
                ProgressReporter.Value(_lineTotalNumber);
                ProgressReporter.Update();
            }
            catch (Exception ex) {
                // Handles failures outside the per-line handler, such as opening or reading the
                // file.
                var innerMessage = ex.InnerException != null ? ex.InnerException.Message : null;
                Log.Error(ex.Message, innerMessage);
            }
            finally {
                // Runs whether loading succeeded, was cancelled or threw, so every started log
                // event is closed.
                Log.EndEvent("Finished loading", null, 1);
            }
        }

        /// <summary>
        /// Accepts "command X Y time" or "command X Y Z time". Each rule it checks logs an error
        /// and returns false, leaving resultPoint Unset and time 0.
        /// </summary>
        private bool tryParseCoordLine(string[] parts, int lineNumber, out CcPoint3d resultPoint, out double time) {
            resultPoint = CcPoint3d.Unset;
            time = 0;

            // Counts parts after lone parentheses were removed. For example, "G00 X1 Y2 Z3 (T:4)"
            // has five parts.
            if (parts.Length != 5 && parts.Length != 4) {
                Log.Error($"Wrong number of parameters on line {lineNumber}. Expected 4 or 5 parameters.");
                return false;
            }

            if (!parts[1].StartsWith(XCoordCode)) {
                Log.Error($"Second part of line {lineNumber} must starts with \"{XCoordCode}\".");
                return false;
            }

            // Substring(1) drops the axis letter. Invariant culture makes the dot the decimal
            // separator whatever the system locale is.
            if (!double.TryParse(parts[1].Substring(1),
                                 NumberStyles.Any,
                                 CultureInfo.InvariantCulture,
                                 out var x)) {
                Log.Error($"Second part of line {lineNumber} doesn't contain coordinate after \"{XCoordCode}\".");
                return false;
            }

            if (!parts[2].StartsWith(YCoordCode)) {
                Log.Error($"Third part of line {lineNumber} must starts with \"{YCoordCode}\".");
                return false;
            }

            if (!double.TryParse(parts[2].Substring(1),
                                 NumberStyles.Any,
                                 CultureInfo.InvariantCulture,
                                 out var y)) {
                Log.Error($"Third part of line {lineNumber} doesn't contain coordinate after \"{YCoordCode}\".");
                return false;
            }

            var z = 0.0; //if no z, z=0.0
            if (parts.Length == 5) {
                if (!parts[3].StartsWith(ZCoordCode)) {
                    Log.Error($"Fourth part of line {lineNumber} must starts with \"{ZCoordCode}\".");
                    return false;
                }

                if (!double.TryParse(parts[3].Substring(1),
                                     NumberStyles.Any,
                                     CultureInfo.InvariantCulture,
                                     out z)) {
                    Log.Error($"Fourth part of line {lineNumber} doesn't contain coordinate after \"{ZCoordCode}\".");
                    return false;
                }
            }

            // The time always comes from the last part. In a four-part line that is parts[3],
            // right after Y.
            var lastPart = parts.Last();
            // Strips parentheses attached to the token, so "(T:3.5)" becomes "T:3.5".
            lastPart = lastPart.TrimStart('(');
            lastPart = lastPart.TrimStart();
            lastPart = lastPart.TrimEnd(')');

            // The "T:" prefix is optional, so a bare number in the last part is accepted as the
            // time.
            if (lastPart.StartsWith(TimeCode)) {
                lastPart = lastPart.Substring(2); //removing "T:"
            }

            if (!double.TryParse(lastPart,
                                 NumberStyles.Any,
                                 CultureInfo.InvariantCulture,
                                 out time)) {
                Log.Error($"Last part of line {lineNumber} doesn't contain number after \"{TimeCode}\".");
                return false;
            }

            // All three coordinates are scaled, and the time is not.
            resultPoint = new CcPoint3d(x * _lengthScale, y * _lengthScale, z * _lengthScale); //apply scale
            return true;
        }
    }
}
