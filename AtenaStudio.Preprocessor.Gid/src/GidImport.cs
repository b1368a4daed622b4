/*
 * Shared base for the GID file readers. It turns text fields into numbers with units, builds
 * tabulated functions from whitespace-separated value pairs, classifies tagged lines, reports
 * progress to the manager's background worker, and finds or creates the load cases an imported
 * interval writes into. Number parsing runs from ExtractNumber through ExtractUnit into
 * ConvertToDouble, which converts to default units only when a unit follows the number. Progress
 * state is kept per instance, while _analysisType is static, so every importer sees the same value
 * and GetLoadCases branches on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Localization;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Gid
{
    public abstract class GidImport
    {
        /// <summary>
        /// Static, so the value is shared by all GidImport subclasses and instances; GetLoadCases
        /// picks its branch from whatever value was last assigned.
        /// </summary>
        protected static AnalysisType _analysisType;
        protected int byteNumber;
        protected int lineNumber;
        /// <summary>
        /// Line number at the last progress report; SetProgressReporter reports again only once the
        /// current line is more than 10 past it.
        /// </summary>
        protected long _lastLineNumber; 
        /// <summary>
        /// Denominator of the progress percentage, the total that the current line number is
        /// measured against.
        /// </summary>
        protected long _totalNumber; 
        /// <summary>
        /// Owner whose BackgroundWorker receives the progress reports.
        /// </summary>
        protected GidImporterManager _gidImporterManager;

        /// <summary>
        /// Gets the number from string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string ExtractNumber(string value)
        {
            // The pattern takes the first run of sign, digits and dots with an optional exponent,
            // so "12.5kN" yields "12.5" and "-3e4Pa" yields "-3e4"; when nothing matches the
            // method returns null.
            Regex r = new Regex(@"[-+]?[\d*\.?\d]+([e,E][-+]?[\d]+)?");
            Match m = r.Match(value);
            if (m.Success)
            {
                return m.Value;
            }
            return null;
        }

        /// <summary>
        /// Extracts unit symbol from string and adjusts the temperature and square root symbols
        /// </summary>
        protected string ExtractUnit(string value)
        {
            // Assumes the number sits at the start of the value: its length is cut off the front
            // and the remainder is taken as the unit.
            string number = ExtractNumber(value);
            if (number.Length == value.Length)
            {
                // A bare number such as "250" has no unit, which ConvertToDouble treats as already
                // being in default units.
                return "";
            }

            var output = value.Remove(0, number.Length);

            //if unit is changed need change in the following command
            if (output.Contains("C")) // to replace "C"/"F" for grad C/grad F
            {
                // A degree sign goes before the first C, so "20C" leaves "°C". The checks are
                // exclusive and case-sensitive, so a unit containing C gets neither the F nor the
                // square-root handling.
                output = output.Insert(output.IndexOf("C"), "°");
            }
            else if (output.Contains("F"))
            {
                output = output.Insert(output.IndexOf("F"), "°");
            }
            else if (output.Contains("sqrtSec"))
            {
                // The spelled-out square root is rewritten, so "sqrtSec" becomes "√sec".
                output = output.Replace("sqrtSec", "√sec");
            }

            return output;
        }

        /// <summary>
        /// Converts number from string to double based on the specified number format
        /// </summary>
        protected double ConvertToDouble(string value)
        {
            double outDouble;
            // When the number cannot be parsed the method falls back to 0.0 instead of throwing,
            // so callers cannot tell a zero from an unreadable field.
            if (ParserHelper.TryParse(ExtractNumber(value), out outDouble))
            {
                var unitSymbol = ExtractUnit(value);
                if (unitSymbol == "") // when data (expoents) doesn't have units in value after number
                {
                    return outDouble;
                }
                // Example: "20C" parses to 20 with unit "°C", and both are handed to
                // UnitsConverter to get the value in default units.
                return UnitsConverter.ConvertToDefaultUnits(unitSymbol, outDouble);
            }

            return 0.0;
        }

        /// <summary>
        /// Converts number from file string to integer 
        /// </summary>
        protected int ConvertToInt(string value)
        {
            int val;
            // Only the text before the first dot, comma, semicolon or space is parsed, so "12.7"
            // gives 12 by truncation and "4;5" gives 4; text that fails to parse gives 0.
            if (ParserHelper.TryParse(value.Split(new[] { '.', ',', ';', ' ' })[0], out val))
            {
                return val;
            }
            return 0;
        }


        /// <summary>
        /// Throttles progress updates and picks the status text from the geometry type; the message
        /// argument is used only for types without a case of their own.
        /// </summary>
        public void SetProgressReporter(GidGeometryType type, long lineNumber,string message = "Creating ...")
        {
            if ((lineNumber - _lastLineNumber) > 10)
            {
                _lastLineNumber = lineNumber;
                int prog = (int)((lineNumber * 100) / _totalNumber);
                switch (type)
                {
                    case GidGeometryType.Point:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating points ...");
                        break;
                    case GidGeometryType.StraightLine:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating line curves ...");
                        break;
                    case GidGeometryType.Arc:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating line arcs ...");
                        break;
                    case GidGeometryType.Polyline:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating polylines ...");
                        break;
                    case GidGeometryType.PlanarSurface:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating planar surfaces ...");
                        break;
                    case GidGeometryType.CoonsSurface:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating Coons surfaces ...");
                        break;
                    case GidGeometryType.Volume:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating solids ...");
                        break;
                    case GidGeometryType.NURBSCurve:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating NURBS curves ...");
                        break;
                    case GidGeometryType.ContactVolume:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating interfaces ...");
                        break;
                    case GidGeometryType.NURBSSurface:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, "Creating NURBS surfaces ...");
                        break;
                    default:
                        _gidImporterManager.BackgroundWorker.ReportProgress(prog, message);
                        break;
                }
            }
        }

        /// <summary>
        /// The data line is split on spaces, a run of spaces counting as one. The first two tokens
        /// are skipped, and the rest must alternate x y pairs; an odd count runs past the array.
        /// Values are converted from the given units into user units.
        /// </summary>
        protected AmFunction CreateFunction(string functionName, string data, string labelX = "", string unitX = "", string labelY = "", string unitY = "", bool monotone = true)
        {
            AmFunction function = new AmFunction(functionName);
            function.HorizontalSeries.Name = labelX;
            function.HorizontalSeries.Unit = unitX;
            // The quantity is looked up from the unit before any values are added, because each
            // ConvertToUserUnits call below needs both.
            function.HorizontalSeries.Quantity = UnitsConverter.GetQuantityFor(unitX);
            // Clearing ensures the series holds only the pairs taken from this data line.
            function.HorizontalSeries.Values.Clear();
            function.VerticalSeries[0].Name = labelY;
            function.VerticalSeries[0].Unit = unitY;
            function.VerticalSeries[0].Quantity = UnitsConverter.GetQuantityFor(unitY);
            function.VerticalSeries[0].Values.Clear();
            function.HorizontalSeries.MustBeMonotone = monotone;
            string[] lineParts = data.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int lineSectionCount = lineParts.Count();
            double horizontalValue, verticalValue;
            // The index advances inside the body, two tokens per pass; for data "a b 0 1 2 3" the
            // pairs (0,1) and (2,3) are added.
            for (int ii = 2; ii < lineSectionCount; )
            {
                ParserHelper.TryParse(lineParts[ii++], out horizontalValue);
                function.HorizontalSeries.Values.Add(UnitsConverter.ConvertToUserUnits(unitX, horizontalValue, function.HorizontalSeries.Quantity));

                ParserHelper.TryParse(lineParts[ii++], out verticalValue);
                function.VerticalSeries[0].Values.Add(UnitsConverter.ConvertToUserUnits(unitY, verticalValue, function.VerticalSeries[0].Quantity));
            }
            // Called only after both series are complete, so it sees the whole table.
            function.CheckSimplicity();
            return function;
        }

        /// <summary>
        /// Read tag from string
        /// </summary>
        public ValueType ReadTag(string line)
        {
            // Leading spaces are removed and the prefixes are tested in order. Matching ignores
            // case through StartsWith, so "  value: 3" yields Value, and a line matching no prefix
            // yields None.
            line = line.TrimStart(' ');
            if (StartsWith("NUMBER:", line))
            {
                return ValueType.NumberAndName;
            }
            else if (StartsWith("QUESTION:", line))
            {
                return ValueType.Question;
            }
            else if (StartsWith("VALUE:", line))
            {
                return ValueType.Value;
            }
            else if (StartsWith("BOOK:", line))
            {
                return ValueType.Book;
            }
            else if (StartsWith("HELP:", line))
            {
                return ValueType.Help;
            }
            else if (StartsWith("TITLE:", line))
            {
                return ValueType.Title;
            }
            else if (StartsWith("DEPENDENCIES:", line))
            {
                return ValueType.Dependencies;
            }
            else if (StartsWith("IMAGE:", line))
            {
                return ValueType.Image;
            }
            else if (StartsWith("END MATERIAL", line))
            {
                return ValueType.EndMaterial;
            }
            else if (StartsWith("END PROBLEM DATA", line))
            {
                return ValueType.EndProblemData;
            }
            else if (StartsWith("END INTERVAL DATA", line))
            {
                return ValueType.EndIntervalData;
            }
            else if (StartsWith("END CONDITION", line))
            {
                return ValueType.EndCondition;
            }

            return ValueType.None;
        }

        /// <summary>
        /// returns true if string is starting from 'str'
        /// </summary>
        public bool StartsWith(string str, string line)
        {
            // Upper-cases the line but not the prefix, so the line's case is ignored only when the
            // prefix is given in upper case, as every ReadTag prefix is.
            if (line.ToUpper().StartsWith(str))
            {
                line = line.Remove(0, str.Length);
                return true;
            }
            return false;
        }

		/// <summary>
        /// Gets or creates the load cases of the imported interval based on the analysis type
        /// </summary>
        protected List<AmLoadCase> GetLoadCases(int importedId)
        {
            //Create load case(s)
            List<AmLoadCase> outLoadCases = new List<AmLoadCase>();
            List<AmLoadCase> outLcIncrements;
            //For Thermo-Mechanical Coupled and Fracture analysis no increment load cases are created
            if (_analysisType == AnalysisType.Transport || _analysisType == AnalysisType.Transport)
            {
                // Reuses every existing case already tagged with this imported id, so importing
                // the same interval again adds no new case.
                outLoadCases = DataCenter.Instance.AmLoadCases.Where(lc => lc.ImportedId == importedId).ToList();

                if (outLoadCases.Count() == 0)           // none in project yet
                {
                    AmLoadCase outputInt;
                    outputInt = new AmLoadCase(true);
                    outputInt = new AmLoadCase(true);
                    outputInt.ImportedId = importedId;
                    outputInt.AutomaticName = false;
                    outputInt.Name = string.Format("LC Int {0}", importedId);
                    outputInt.LoadType = LoadType.General;
                    outputInt.LoadCategory = LoadCategory.DeadLoad;
                    // Registering the case in DataCenter lets later calls for the same id find it
                    // instead of creating another.
                    DataCenter.Instance.AmLoadCases.Add(outputInt);
                    outLoadCases.Add(outputInt);
                }
            }
            else
            {
                AmLoadCase lcBase;
                var baseLcProjId = importedId;
                // Takes the last case registered with the id when several exist; if there is none,
                // a fixed case applied in all substeps is created.
                lcBase = DataCenter.Instance.AmLoadCases.Where(lc => lc.ImportedId == baseLcProjId).LastOrDefault();
                if (lcBase == null)
                {
                    lcBase = new AmLoadCase(true);
                    lcBase.ImportedId = baseLcProjId;
                    lcBase.Name = string.Format("LC Int {0} Fixed", importedId);
                    lcBase.AutomaticName = false;
                    lcBase.ApplyInAllSubsteps = true;
                    lcBase.LoadType = LoadType.General;
                    lcBase.LoadCategory = LoadCategory.DeadLoad;
                    DataCenter.Instance.AmLoadCases.Add(lcBase);
                }
                outLoadCases.Add(lcBase);

                AmLoadCase lcIncBase;
                // The increment case is kept under a shifted id: importedId 7 looks it up as
                // 510007, while the fixed case stays at 7.
                var lInIncBaseLcProjId = importedId + 510000;
                lcIncBase = DataCenter.Instance.AmLoadCases.Where(lc => lc.ImportedId == (lInIncBaseLcProjId)).LastOrDefault();
                if (lcIncBase == null)
                {
                    lcIncBase = new AmLoadCase(true);
                    lcIncBase.ImportedId = importedId + 510000;
                    lcIncBase.Name = string.Format("LC Int {0} Increment", importedId);
                    lcIncBase.AutomaticName = false;
                    // Unlike the fixed case, this one is not applied in all substeps.
                    lcIncBase.ApplyInAllSubsteps = false;
                    lcIncBase.LoadType = LoadType.General;
                    lcIncBase.LoadCategory = LoadCategory.DeadLoad;
                    DataCenter.Instance.AmLoadCases.Add(lcIncBase);
                }
                outLoadCases.Add(lcIncBase);
            }

            // In both branches, any cases registered under importedId + 610000 (610007 for id 7)
            // are appended after the cases found or created above. They are looked up but never
            // created here.
            outLcIncrements = DataCenter.Instance.AmLoadCases.Where(lc => lc.ImportedId == (importedId + 610000)).ToList();
            outLoadCases.AddRange(outLcIncrements);

            return outLoadCases;
        }
    }

    //For singular load each coordinates is on the new line so for each coordinate 
    //we need to create new load step for othe consitional forces we put data in one line
    public enum LoadDataType
    {
        None,
        SingularLoad,
        ConcentratedForce,
        UniformLoad,
        BarTemperature,
        HydrostaticPressure,
        SurfaceTemperature,
        SurfaceUniformLoad
    }
}
