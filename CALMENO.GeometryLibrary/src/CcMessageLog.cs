using CALMENO.GeometryLibrary.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents the application wide log during executing functions.
    /// </summary>
    public static class CcMessageLog
    {
        /// <summary>
        /// Gets the currently assigned application wide log record.
        /// </summary>
        private static CcMessageLogRecord Record;

        /// <summary>
        /// Gets the currently assigned batch application wide log error records.
        /// </summary>
        private static List<CcMessageLogRecord> BatchErrorRecords;

        /// <summary>
        /// Gets the currently assigned batch application wide log warning records.
        /// </summary>
        private static List<CcMessageLogRecord> BatchWarningRecords;

        /// <summary>
        /// Gets the currently assigned batch application wide log informations records.
        /// </summary>
        private static List<CcMessageLogRecord> BatchInformationRecords;

        /// <summary>
        /// Gets the total number of encountered log batch errors.
        /// </summary>
        public static int BatchErrorsCount { get; private set; } = 0;

        /// <summary>
        /// Gets the total number of encountered log batch warnings.
        /// </summary>
        public static int BatchWarningsCount { get; private set; } = 0;

        /// <summary>
        /// Gets the total number of encountered log batch information.
        /// </summary>
        public static int BatchInformationsCount { get; private set; } = 0;

        /// <summary>
        /// Gets the tool name of the last executed tool.
        /// </summary>
        private static string ToolName;

        /// <summary>
        /// Gets the last active value.
        /// </summary>
        private static bool LastActiveState;

        /// <summary>
        /// Gets if the log batch is active, off or paused.
        /// </summary>
        private enum CcBatchMode
        {
            Off,
            On,
            Paused,
        }

        /// <summary>
        /// Gets the log batch mode.
        /// </summary>
        private static CcBatchMode BatchMode = CcBatchMode.Off;

        /// <summary>
        /// Gets the log mode.
        /// </summary>
        private static CcLogMode LogMode;

        /// <summary>
        /// Allows to encoutner a global message log during executing functions. Not active by default
        /// </summary>
        private static bool _active = false;

        //highlight curves with errors, used on SelfIntersectiong polyline error
        public static List<HighlightBOData> ErrorBOData = new List<HighlightBOData>();

        /// <summary>
        /// Gets the active value.
        /// </summary>
        public static bool Active
        {
            // Returns the stored flag only. During a batch this stays true, because StartBatch
            // sets the backing field directly.
            get => _active;
            // Writes are ignored while a batch is On or Paused. This keeps the batch from
            // switching logging off halfway; EndBatch later restores the value saved at
            // StartBatch.
            set
            {
                // It is not allowed to modify it if it the log batch is active.
                if (BatchMode == CcBatchMode.Off)
                    _active = value;
            }
        }

        /// <summary>
        /// Gets if there are any entries in the log.
        /// </summary>
        public static bool HasEntries { get => Record != null && (Record.HasErrors || Record.HasWarnings || Record.HasInformations); }

        /// <summary>
        /// Gets if there are any errors in the log.
        /// </summary>
        public static bool HasErrors { get => Record != null && Record.HasErrors; }

        /// <summary>
        /// Gets the total count of errors.
        /// </summary>
        public static int ErrorsCount { get => Record != null ? Record.Errors.Count : 0; }

        /// <summary>
        /// Gets if there are any warnings in the log.
        /// </summary>
        public static bool HasWarnings { get => Record != null && Record.HasWarnings; }

        /// <summary>
        /// Gets the total count of warnings.
        /// </summary>
        public static int WarningsCount { get => Record != null ? Record.Warnings.Count : 0; }

        /// <summary>
        /// Gets if there are any informations in the log.
        /// </summary>
        public static bool HasInformations { get => Record != null && Record.HasInformations; }

        /// <summary>
        /// Gets the result string.
        /// </summary>
        public static string ResultString => Record != null ? Record.ResultString : CcErrors.NoResult;

        /// <summary>
        /// Gets if there are any batch log entries.
        /// </summary>
        public static bool BatchHasEntries { get => BatchHasErrors || BatchHasWarnings || BatchHasInformations; }

        /// <summary>
        /// Gets if there are any batch log errors.
        /// </summary>
        public static bool BatchHasErrors { get => BatchErrorsCount > 0; }

        /// <summary>
        /// Gets the total count of errors.
        /// </summary>
        public static int TotalErrorsCount { get => (BatchMode == CcBatchMode.Off || BatchMode == CcBatchMode.Paused) ? BatchErrorsCount : BatchErrorsCount + (Record != null ? Record.Errors.Count : 0); }

        /// <summary>
        /// Gets if there are any batch warnings in the log.
        /// </summary>
        public static bool BatchHasWarnings { get => BatchWarningsCount > 0; }

        /// <summary>
        /// Gets the total count of warnings.
        /// </summary>
        public static int TotalWarningsCount { get => (BatchMode == CcBatchMode.Off || BatchMode == CcBatchMode.Paused) ? BatchWarningsCount : BatchWarningsCount + (Record != null ? Record.Warnings.Count : 0); }

        /// <summary>
        /// Gets if there are any batch information in the log.
        /// </summary>
        public static bool BatchHasInformations { get => BatchInformationsCount > 0; }

        /// <summary>
        /// Gets the total count of informations.
        /// </summary>
        public static int TotalInformationsCount { get => (BatchMode == CcBatchMode.Off || BatchMode == CcBatchMode.Paused) ? BatchInformationsCount : BatchInformationsCount + (Record != null ? Record.Informations.Count : 0); }

        /// <summary>
        /// Gets the batch result string.
        /// </summary>
        public static string BatchResultString
        {
            get 
            {
                // The error count decides first, so one error gives the failed result even if
                // there are warnings too. For example, 1 error and 5 warnings returns
                // BatchOperationsFailed.
                if (BatchErrorsCount > 0)
                    return CcErrors.BatchOperationsFailed;
                else if(BatchErrorsCount == 0 && BatchWarningsCount > 0)
                    return CcErrors.BatchOperationsWarnings;
                else if(BatchErrorsCount == 0 && BatchWarningsCount == 0)
                    return CcErrors.BatchOperationsSuccessful;
                else
                    return null;
            }
        }

        /// <summary>
        /// Starts a log batch.
        /// </summary>
        public static void StartBatch( CcLogMode logMode)
        {
            // Each call replaces the lists and counters, so calling StartBatch again while a batch
            // is running discards everything gathered so far.
            BatchErrorRecords = new List<CcMessageLogRecord>();
            BatchWarningRecords = new List<CcMessageLogRecord>();
            BatchInformationRecords = new List<CcMessageLogRecord>();
            BatchErrorsCount = 0;
            BatchWarningsCount = 0;
            BatchInformationsCount = 0;
            // The mode is kept for the whole batch. In any mode other than ErrorsAndWarnings, only
            // errors are folded into the batch totals.
            LogMode = logMode;

            // The caller's Active value is saved before it is forced to true. EndBatch puts it
            // back, so it must run after StartBatch for the flag to return to its earlier state.
            LastActiveState = Active;
            // This writes the field and not the property, because the property setter only accepts
            // changes while BatchMode is Off, and the mode is switched to On just below.
            _active = true;
            // Clearing the record here keeps an entry from before the batch out of the batch
            // totals. The next Init would otherwise fold it in.
            Record = null;
            BatchMode = CcBatchMode.On;
            // Highlights left from an earlier run are dropped so the batch shows only its own
            // crossings.
            ErrorBOData.Clear();
        }

        /// <summary>
        /// Suspends a log batch.
        /// </summary>
        public static void SuspendBatch()
        {
            // Add the record to the ones for the batch.
            if (Record != null)
            {
                // A record that has both errors and warnings goes into each list it qualifies for.
                // Each count grows by that record's message count, not by one per record.
                if (Record.HasErrors)
                {
                    BatchErrorRecords.Add(Record);
                    BatchErrorsCount += Record.Errors.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasWarnings)
                {
                    BatchWarningRecords.Add(Record);
                    BatchWarningsCount += Record.Warnings.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasInformations)
                {
                    BatchInformationRecords.Add(Record);
                    BatchInformationsCount += Record.Informations.Count;
                }
            }

            // Record is nulled after folding. While Paused, the Total counts therefore read the
            // batch counters alone and cannot count this record twice.
            Record = null;
            // While Paused, Init still creates records, but they are not folded in. Each new Init
            // replaces the previous record, and only the last one left when SuspendBatch or
            // EndBatch runs gets added.
            BatchMode = CcBatchMode.Paused;
        }

        /// <summary>
        /// Continues a log batch.
        /// </summary>
        public static void ContinueBatch()
        {
            // This only resumes a paused batch. It does nothing when the batch is Off, so it
            // cannot start a batch without StartBatch resetting the lists.
            if (BatchMode == CcBatchMode.Paused)
                BatchMode = CcBatchMode.On;
        }

        /// <summary>
        /// Ends a log batch.
        /// </summary>
        public static void EndBatch()
        {
            // Returning early stops a second EndBatch from restoring a stale LastActiveState or
            // folding a record into lists from a previous batch.
            if (BatchMode == CcBatchMode.Off)
                return;

            // Active is restored before the last record is folded in. Folding does not depend on
            // Active, so the order of these two steps does not change the totals.
            _active = LastActiveState;

            // Add the record to the ones for the batch.
            if (Record != null)
            {
                if (Record.HasErrors)
                {
                    BatchErrorRecords.Add(Record);
                    BatchErrorsCount += Record.Errors.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasWarnings)
                {
                    BatchWarningRecords.Add(Record);
                    BatchWarningsCount += Record.Warnings.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasInformations)
                {
                    BatchInformationRecords.Add(Record);
                    BatchInformationsCount += Record.Informations.Count;
                }
            }

            // After the batch ends, the Batch properties and lists still hold the results until
            // the next StartBatch. Only the current record is cleared.
            Record = null;
            BatchMode = CcBatchMode.Off;
        }

        /// <summary>
        /// Allows to start the log documentation of a called tool.
        /// </summary>
        internal static void StartTool(string toolName)
        {
            // The tool name is copied into each record when the record is created. Changing it
            // later does not rename records that already exist.
            ToolName = toolName;
        }

        /// <summary>
        /// Allows to end the log documentation of a called tool.
        /// </summary>
        internal static void EndTool()
        {
            ToolName = null;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="methodName">The name of the method being executed.</param>
        internal static void InitMethod(string methodName)
        {
            // Add the record to the ones for the batch.
            if (BatchMode == CcBatchMode.On && Record != null)
            {
                if (Record.HasErrors)
                {
                    BatchErrorRecords.Add(Record);
                    BatchErrorsCount += Record.Errors.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasWarnings)
                {
                    BatchWarningRecords.Add(Record);
                    BatchWarningsCount += Record.Warnings.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasInformations)
                {
                    BatchInformationRecords.Add(Record);
                    BatchInformationsCount += Record.Informations.Count;
                }
            }

            // A new record is always created, so the Add and Validate methods after this call
            // write into this entry and not the previous one.
            Record = new CcMessageLogRecord(ToolName);
            Record.MethodName = methodName;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="id">The identifier of the object.</param>
        /// <param name="objectType">The type of object.</param>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        internal static void Init(int id, CcObjectType objectType, string methodName, string callingMethodName = null)
        {
            // Add the record to the ones for the batch.
            if (BatchMode == CcBatchMode.On && Record != null)
            {
                if (Record.HasErrors)
                {
                    BatchErrorRecords.Add(Record);
                    BatchErrorsCount += Record.Errors.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasWarnings)
                {
                    BatchWarningRecords.Add(Record);
                    BatchWarningsCount += Record.Warnings.Count;
                }
                if (LogMode == CcLogMode.Full && Record.HasInformations)
                {
                    BatchInformationRecords.Add(Record);
                    BatchInformationsCount += Record.Informations.Count;
                }
            }

            Record = new CcMessageLogRecord(ToolName);
            Record.ObjectId = id;
            Record.ObjectType = objectType;
            Record.MethodName = methodName;
            Record.CallingMethodName = callingMethodName;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        public static void Init(string methodName, string callingMethodName = null)
        {
            // Id 0 with Unknown marks an entry that is not tied to any geometry object.
            Init(0, CcObjectType.Unknown, methodName, callingMethodName);
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="id">The identifier of the object.</param>
        /// <param name="curveType">The type of curve.</param>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        public static void Init(int id, CcCurveType curveType, string methodName, string callingMethodName = null)
        {
            // The shared Init sets ObjectType and creates the record, so the curve subtype can
            // only be set after it returns.
            Init(id, CcObjectType.Curve, methodName, callingMethodName);
            Record.CurveType = curveType;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="id">The identifier of the object.</param>
        /// <param name="surfaceType">The type of surface.</param>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        public static void Init(int id, CcSurfaceType surfaceType, string methodName, string callingMethodName = null)
        {
            Init(id, CcObjectType.Surface, methodName, callingMethodName);
            Record.SurfaceType = surfaceType;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="id">The identifier of the object.</param>
        /// <param name="solidType">The type of solid.</param>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        public static void Init(int id, CcSolidType solidType, string methodName, string callingMethodName = null)
        {
            Init(id, CcObjectType.Solid, methodName, callingMethodName);
            Record.SolidType = solidType;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="id">The identifier of the object.</param>
        /// <param name="interfaceType">The type of interface.</param>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        public static void Init(int id, CcInterfaceType interfaceType, string methodName, string callingMethodName = null)
        {
            Init(id, CcObjectType.Interface, methodName, callingMethodName);
            Record.InterfaceType = interfaceType;
        }

        /// <summary>
        /// Initialises a method entry.
        /// </summary>
        /// <param name="gometryBase">The geometry base.</param>
        /// <param name="methodName">The name of the method being executed.</param>
        /// <param name="callingMethodName">The name of the calling method. Default is null for public methods.</param>
        public static void Init(CcGeometryBase gometryBase, string methodName, string callingMethodName = null)
        {
            // gometryBase is dereferenced immediately, so it must not be null.
            Init(gometryBase.Id, gometryBase.ObjectType, methodName, callingMethodName);
            // Each cast expects ObjectType to match the runtime class. If an object reports Curve
            // but is not a CcCurve, the cast gives null and reading CurveType throws. Object types
            // with no case here leave every subtype unset.
            switch (Record.ObjectType)
            {
                case CcObjectType.Curve:
                    Record.CurveType = (gometryBase as CcCurve).CurveType;
                    break;
                case CcObjectType.Surface:
                    Record.SurfaceType = (gometryBase as CcSurface).SurfaceType;
                    break;
                case CcObjectType.Solid:
                    Record.SolidType = (gometryBase as CcSolid).SolidType;
                        break;
                case CcObjectType.Interface:
                    Record.InterfaceType = (gometryBase as CcInterface).InterfaceType;
                    break;
                case CcObjectType.Profile:
                    Record.ProfileType = (gometryBase as CcProfile).ProfileType;
                    break;
            }
        }

        /// <summary>
        /// Allow  to make an cc api internal check and add the encountered error.
        /// </summary>
        public static void AddError(string message)
        {
            // A null message is skipped silently. Record must already exist from an Init call, or
            // this line throws.
            if (message != null)
                Record.Errors.Add(message);
        }

        /// <summary>
        /// Allow  to make an cc api internal check and add the encountered warning.
        /// </summary>
        public static void AddWarning(string message)
        {
            if (message != null)
                Record.Warnings.Add(message);
        }

        /// <summary>
        /// Allow  to make an cc api internal check and add the information message.
        /// </summary>
        public static void AddInformation(string message)
        {
            if (message != null)
                Record.Informations.Add(message);
        }

        /// <summary>
        /// Gets all report details.
        /// </summary>
        public static string LogDetails()
        {
            // With no record, this returns a fixed text, while the Error, Warning and Information
            // detail methods return null. Callers must handle both kinds of result.
            if (Record == null)
                return CcErrors.NoLogDetailsAvailable;
            else
                return Record.LogDetails();
        }

        /// <summary>
        /// Gets the error details.
        /// </summary>
        public static string ErrorDetails()
        {
            if (Record == null || !Record.HasErrors)
                return null;
            else
                return Record.ErrorDetails();
        }

        /// <summary>
        /// Gets the warning details.
        /// </summary>
        public static string WarningDetails()
        {
            if (Record == null || !Record.HasWarnings)
                return null;
            else
                return Record.WarningDetails();
        }

        /// <summary>
        /// Gets all errors.
        /// </summary>
        public static IEnumerable<string> GetErrors()
        {
            if (Record == null || !Record.HasErrors)
                return null;
            else
                return Record.GetErrors();
        }

        /// <summary>
        /// Gets all warnings.
        /// </summary>
        public static IEnumerable<string> GetWarnings()
        {
            if (Record == null || !Record.HasWarnings)
                return null;
            else
                return Record.GetWarnings();
        }

        /// <summary>
        /// Gets the information details.
        /// </summary>
        public static string InformationDetails()
        {
            if (Record == null || !Record.HasInformations)
                return null;
            else
                return Record.InformationDetails();
        }

        /// <summary>
        /// Gets the batch details.
        /// </summary>
        public static string BatchDetails(bool errorsOnly = true)
        {
            // A null list means no batch has been started since load. After EndBatch the lists are
            // kept, so the details stay available.
            if (BatchErrorRecords == null)
                return CcErrors.NoBatchDetailsAvailable;

            var sb = new StringBuilder();
            sb.AppendLine("Batch result: " + BatchResultString);
            sb.AppendLine();
            // Only records from the error list are walked. A record that has only warnings or
            // informations is not in this list, even when errorsOnly is false.
            foreach (var record in BatchErrorRecords)
            {
                if (record.HasErrors || !errorsOnly)
                    sb.AppendLine(record.LogDetails());
            }

            // The current record has not been folded yet only while the batch is On. When Paused
            // or Off it is already in the lists or was discarded, so adding it here would either
            // repeat it or show a record from outside the batch.
            if (BatchMode == CcBatchMode.On)
            {
                if (HasErrors || !errorsOnly)
                    sb.AppendLine(LogDetails());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the batch error details.
        /// </summary>
        public static string BatchErrorDetails()
        {
            if (BatchErrorRecords == null)
                return null;

            var sb = new StringBuilder();
            foreach (var record in BatchErrorRecords)
            {
                if (record.HasErrors)
                    sb.AppendLine(record.ErrorDetails());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the batch warning details.
        /// </summary>
        public static string BatchWarningDetails()
        {
            if (BatchWarningRecords == null)
                return null;

            var sb = new StringBuilder();
            foreach (var record in BatchWarningRecords)
            {
                if (record.HasWarnings)
                    sb.AppendLine(record.WarningDetails());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the batch errors.
        /// </summary>
        public static IEnumerable<string> BatchErrors()
        {
            // This is an iterator, so the list is read only when the caller enumerates it. A batch
            // that changes between the call and the enumeration shows its state at enumeration
            // time.
            if (BatchErrorRecords != null)
            {
                foreach (var record in BatchErrorRecords)
                {
                    if (record.HasErrors)
                    {
                        foreach (var message in record.Errors)
                        {
                            yield return message;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the batch warnings.
        /// </summary>
        public static IEnumerable<string> BatchWarnings()
        {
            // Only records that went into the warning list are read. In any mode other than
            // ErrorsAndWarnings this list stays empty.
            if (BatchWarningRecords != null)
            {
                foreach (var record in BatchWarningRecords)
                {
                    if(record.HasWarnings)
                    {
                        foreach (var message in record.Warnings)
                        {
                            yield return message;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates if a value has the same value as another.
        /// </summary>
        internal static void ValidateDuplicate(string valueName1, string valueName2, bool duplicate)
        {
            // The caller decides what counts as a duplicate. This only turns the flag into a
            // message naming both values.
            if (duplicate)
                Record.Errors.Add(string.Format(CcErrors.DuplicateObjectsFmt
                    , valueName1, valueName2));
        }

        /// <summary>
        /// Validates if a value is not null and is valid. [Cannot be perfomed on class CcSurfaceBrep SolidBrep becaus we have internally used it while doing 
        /// an other validation, used for other objects only] 
        /// </summary>
        internal static void ValidateOtherObject(string valueName, CcGeometryBase value)
        {
            // It returns after the null error so IsValid is never read on a null object.
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt
                    , valueName));
                return;
            }

            if (!value.IsValid)
            {
                Record.Errors.Add(string.Format(CcErrors.InvalidObjectFmt
                    , valueName + ".IsValid", value.IsValid));
            }
        }

        /// <summary>
        /// Validates if a Brep surface is not null and is valid.
        /// </summary>
        internal static void ValidateSurfaceBrep(string valueName, CcSurfaceBrep value)
        {
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt
                    , valueName));
                return;
            }

            if (!value.IsValid)
            {
                Record.Errors.Add(string.Format(CcErrors.InvalidObjectFmt
                    , valueName + ".IsValid", value.IsValid));
            }
        }

        /// <summary>
        /// Validates if a Brep surface is not null and is valid.
        /// </summary>
        internal static void ValidateSolidBrep(string valueName, CcSolidBrep value)
        {
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt
                    , valueName));
                return;
            }

            if (!value.IsValid)
            {
                Record.Errors.Add(string.Format(CcErrors.InvalidObjectFmt
                    , valueName + ".IsValid", value.IsValid));
            }
        }

        /// <summary>
        /// Validates if a value is null.
        /// </summary>
        internal static void ValidateNotNull(string valueName, object value)
        {
            if (value == null)
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt
                    , valueName));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateAngle(string valueName, double value)
        {
            // The message is formatted with the invariant culture so the decimal separator in the
            // reported value does not depend on the machine's locale.
            if (!CcAngle.IsValid(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidAngleRadiansFmt
                    , valueName, value));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateArcAngle(string valueName, double value)
        {
            if (!CcAngle.IsValidArcAngle(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidArcAngleRadiansFmt
                    , valueName, value));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCoordinate(string valueName, double value)
        {
            if (!CcMath.IsValidDouble(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt
                    , valueName, value.ToCoordString()));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateDouble(string valueName, double value)
        {
            if (!CcMath.IsValidDouble(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidDoubleFmt
                    , valueName, value));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateNonNegativeDouble(string valueName, double value)
        {
            if (!CcMath.IsValidNonNegativeDouble(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidNonNegativeDoubleFmt
                    , valueName, value));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateNonZeroDouble(string valueName, double value)
        {
            if (!CcSettings.IsValidNonZeroDouble(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidNonZeroDoubleFmt
                    , valueName, value));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidatePositiveDouble(string valueName, double value)
        {
            if (!CcSettings.IsValidPositiveDouble(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidPositiveDoubleFmt
                    , valueName, value));
        }

        /// <summary>
        /// Validates if a tiny value is valid.
        /// </summary>
        internal static void ValidateCoordinateDouble(string valueName, double value)
        {
            if (!CcSettings.IsValidCoordinateDouble(value))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidTinyDoubleFmt
                    , valueName, value));
        }

        #region --------------- CcZero...CcValue ---------------

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcPoint3d(string valueName, CcPoint3d value)
        {
            // Each axis is checked on its own, so a point with NaN in X and Z records two errors,
            // not one.
            if (!CcMath.IsValidDouble(value.X))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt
                    , valueName + ".X", value.X.ToCoordString()));

            if (!CcMath.IsValidDouble(value.Y))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt
                    , valueName + ".Y", value.Y.ToCoordString()));

            if (!CcMath.IsValidDouble(value.Z))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt
                    , valueName + ".Z", value.Z.ToCoordString()));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcCircle(string valueName, CcCircle value)
        {
            // The radius is checked even when the plane fails, so one call can report plane and
            // radius errors together.
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".Radius", value.Radius);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcSpiral(string valueName, CcSpiral value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".Radius", value.Radius);
            ValidatePositiveDouble(valueName + ".Pitch", value.Pitch);
            // TurnCount must be strictly positive, so a spiral with zero turns is rejected here
            // along with a zero radius or pitch.
            ValidatePositiveDouble(valueName + ".TurnCount", value.TurnCount);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcCircularArc(string valueName, CcCircularArc value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".Radius", value.Radius);
            // Both arc limits are checked and their order is tested, so an arc whose start equals
            // its end is reported.
            ValidateArcDomain(valueName + ".AngleDomain", value.AngleDomain);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcEllipse(string valueName, CcEllipse value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".SemiaxisX", value.SemiaxisX);
            ValidatePositiveDouble(valueName + ".SemiaxisY", value.SemiaxisY);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcEllipticArc(string valueName, CcEllipticArc value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".SemiaxisX", value.SemiaxisX);
            ValidatePositiveDouble(valueName + ".SemiaxisY", value.SemiaxisY);
            ValidateArcDomain(valueName + ".AngleDomain", value.AngleDomain);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcLine(string valueName, CcLine value)
        {
            // The direction must have a usable length as well as valid coordinates, because a zero
            // vector gives the line no direction.
            ValidateCcPoint3d(valueName + ".Position", value.Position);
            ValidateCcVector3dLength(valueName + ".Direction", value.Direction);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcLineSegment(string valueName, CcLineSegment value)
        {
            ValidateCcPoint3d(valueName + ".StartPoint", value.StartPoint);
            ValidateCcPoint3d(valueName + ".EndPoint", value.EndPoint);
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcVector3d(string valueName, CcVector3d value)
        {
            // The vector is checked with the point routine, so its messages carry the suffixes .X,
            // .Y and .Z after the given name.
            ValidateCcPoint3d(valueName, new CcPoint3d(value.X, value.Y, value.Z));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcVector3dLength(string valueName, CcVector3d value)
        {
            ValidateCcPoint3d(valueName, new CcPoint3d(value.X, value.Y, value.Z));

            // HasErrors looks at the whole current record, not just this vector. Any earlier error
            // in the same record, even for another value, skips the length check.
            if (HasErrors)
                return;

            // A vector shorter than the zero tolerance counts as having no direction, even if its
            // coordinates are valid.
            if (value.Length < CcSettings.ZeroTolerance)
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidVectorLengthFmt
                    , valueName + ".Length", value.Length));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcTMatrix(string valueName, ref CcTMatrix value)
        {
            // Check if the TMatrix is valid.
            if (!value.IsValid)
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidTMatrix
                    , valueName));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateArcDomain(string valueName, CcInterval value)
        {
            // Both limits are checked even if the first fails, so a domain with two bad ends
            // reports both.
            if (!CcAngle.IsValidArcAngle(value.T0))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidArcAngleRadiansFmt
                    , valueName + ".T0", value.T0));

            if (!CcAngle.IsValidArcAngle(value.T1))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidArcAngleRadiansFmt
                    , valueName + ".T1", value.T1));

            // Equal limits are rejected too. For example, T0 = 1.0 and T1 = 1.0 gives an arc with
            // no span.
            if (value.T0 >= value.T1)
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.InvalidArcDomainFmt
                    , valueName + ".T1", value.T1, valueName + ".T0", value.T0));
        }

        /// <summary>
        /// Validates if a value is valid.
        /// </summary>
        internal static void ValidateCcPlane(string valueName, CcPlane value)
        {
            // The origin and all three axes are checked before returning, so every bad part of the
            // plane is reported in one pass.
            ValidateCcPoint3d(valueName + ".Origin", value.Origin);
            ValidateCcVector3dLength(valueName + ".XAxis", value.XAxis);
            ValidateCcVector3dLength(valueName + ".YAxis", value.YAxis);
            ValidateCcVector3dLength(valueName + ".ZAxis", value.ZAxis);

            // The orthonormal test only runs on valid axes with usable length. As with the vector
            // check, an error recorded earlier in this record also skips it.
            if (HasErrors)
                return;

            if (!CcOrthonormalXYZ.IsOrthonormal(value.XAxis, value.YAxis, value.ZAxis, true))
                Record.Errors.Add(string.Format(CultureInfo.InvariantCulture, CcErrors.NotOrthonormalPlaneFmt
                    , valueName));
        }

        #endregion

        /// <summary>
        /// Validates if the count of Edges in both given surface and ClippingSurface is equal
        /// </summary>
        internal static void ValidateEqualityOfSurfacesEdgesCount(CcSurface baseSurface, CcSurface otherSurface)
        {
            // Only the outer boundary edges are compared. Both surfaces and their SurfaceBrep must
            // be non-null, or this throws.
            if (baseSurface.SurfaceBrep.OuterBoundary.Edges.Count != otherSurface.SurfaceBrep.OuterBoundary.Edges.Count)
            {
                Record.Errors.Add(string.Format(CcErrors.DifferentEdgesCountFmt
                , baseSurface.Id, otherSurface.Id));
            }
        }

        internal static void ValidatePolylineSelfIntersecting(CcPolyline polyline, bool highlightIntersection)
        {
            // SelfIntersects reports a crossing only together with its intersection data, so each
            // self-intersecting polyline gets the error below.
            if (polyline.SelfIntersects(out var polylineSelfIntersectingData))
            {
                var error = "Polyline is self intersecting.";

                if (polylineSelfIntersectingData != null)
                {
                    // Highlights are cleared only when new intersection data arrives. A polyline
                    // that does not cross itself leaves earlier highlights in place.
                    ErrorBOData.Clear();

                    // The plural form is used when there is more than one crossing. For example, 2
                    // crossings give "highlighted intersections".
                    error += $" See highlighted intersection{(polylineSelfIntersectingData.Count > 1 ? "s" : "")}.";

                    //Prepare the highlight for the error log.
                    foreach (var intersectionData in polylineSelfIntersectingData)
                    {
                        var curveBoundaryMesh1 = intersectionData.Item1.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        var curveBoundaryMesh2 = intersectionData.Item2.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        var highlightBOData = intersectionData.Item3.CreateHighlightBOData();

                        // An intersection is highlighted only when both curve meshes and the point
                        // highlight are built. Otherwise it is skipped, but the error text is
                        // still added.
                        if (curveBoundaryMesh1 != null && curveBoundaryMesh2 != null && highlightBOData != null)
                        {
                            var boundary1HighlightBOData = curveBoundaryMesh1.CreateHighlightBOData();
                            var boundary2HighlightBOData = curveBoundaryMesh2.CreateHighlightBOData();

                            if (boundary1HighlightBOData != null && boundary2HighlightBOData != null)
                            {
                                // Entries are added three at a time for each crossing, in this
                                // order: first curve, second curve, intersection. Code reading
                                // ErrorBOData can rely on that grouping.
                                ErrorBOData.Add(boundary1HighlightBOData);
                                ErrorBOData.Add(boundary2HighlightBOData);
                                ErrorBOData.Add(highlightBOData);
                            }
                        }
                    }

                    // The error is added after the highlights are built, so ErrorBOData is already
                    // filled when the error appears in the record.
                    Record.Errors.Add(error);
                }
            }
        }
    }
}
