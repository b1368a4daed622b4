/*
 * Gathers validation errors for geometry operations into a current CcErrorLogRecord and, in batch
 * mode, keeps those records across many operations. InitMethod or an Init overload opens the
 * current record, the Validate helpers and Add append messages to its Errors list, and HasErrors,
 * ResultString, LogDetails and ErrorDetails report on it. StartBatch, SuspendBatch, ContinueBatch
 * and EndBatch set a static mode that decides whether a replaced or closed record is kept in
 * BatchRecords and counted. All state is static and shared. StartTool sets the tool name copied
 * into each record opened afterwards.
 */
using System.Collections.Generic;
using System.Text;
using System;
using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{ 
    /// <summary>
    /// One operation's log: the context it ran in and the error messages found for it. Context
    /// fields left at their defaults are omitted from LogDetails.
    /// </summary>
    internal class CcErrorLogRecord
    {
        #region Properties
        /// <summary>
        /// Messages in the order they were added. The record counts as failed as soon as this list
        /// is non-empty.
        /// </summary>
        internal List<string> Errors { get; set; } = new List<string>();
        #endregion

        #region Constructors
        /// <summary>
        /// The name passed in is CcErrorLog's tool name at the moment the record is opened, and it
        /// may be null.
        /// </summary>
        internal CcErrorLogRecord(string toolName)
        {
            this.ToolName = toolName;
        }
        #endregion

        #region Properties
        internal string ToolName { get; set; }
        internal int ObjectId { get; set; }
        internal CcObjectType ObjectType { get; set; }
        internal CcCurveType CurveType { get; set; }
        internal CcSurfaceType SurfaceType { get; set; }
        internal CcSolidType SolidType { get; set; }
        internal string CallingMethodName { get; set; }
        internal string MethodName { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// True once any message has been added. ResultString and the errorsOnly filters in the
        /// batch reports depend on this.
        /// </summary>
        internal bool HasErrors => Errors.Count != 0;

        internal string ResultString => Errors.Count == 0 ? CcErrors.OperationSuccessful : CcErrors.OperationFailed;

        /// <summary>
        /// Builds a multi-line report. Each context line is written only when its field differs
        /// from null, None or zero, followed by the indented messages and then the success or
        /// failure text. Curve and surface types both use the label "Type:". Example: a curve
        /// record with Id 5, a method name and one error prints Object, Type, Id, Method,
        /// "Errors:", the indented error and the failure text.
        /// </summary>
        internal string LogDetails()
        {
            StringBuilder sb = new StringBuilder();
            if (ToolName != null) sb.AppendLine($"Tool: {ToolName}");
            if (ObjectType != CcObjectType.None) sb.AppendLine($"Object: {ObjectType.ToString()}");
            if (CurveType != CcCurveType.None) sb.AppendLine($"Type: {CurveType.ToString()}");
            if (SurfaceType != CcSurfaceType.None) sb.AppendLine($"Type: {SurfaceType.ToString()}");
            // Id 0 is treated as unset and is not printed.
            if (ObjectId != 0) sb.AppendLine($"Id: {ObjectId}"); 
            if (CallingMethodName != null) sb.AppendLine($"Calling method: {CallingMethodName}");
            if (MethodName != null) sb.AppendLine($"Method: {MethodName}");

            if (HasErrors)
            {
                sb.AppendLine($"Errors:");
                foreach (string error in Errors)
                {
                    sb.AppendLine($"   {error}");
                }
            }

            // Always the last line, so a record with no errors still ends with the success text.
            sb.AppendLine(this.ResultString);

            return sb.ToString();
        }

        /// <summary>
        /// Joins the messages with line breaks but leaves none after the last one. Errors "a", "b"
        /// and "c" give "a", a break, "b", a break, "c". An empty list gives an empty string.
        /// </summary>
        internal string ErrorDetails()
        {
            StringBuilder sb = new StringBuilder();
            int index = 0;
            int count = Errors.Count;
            foreach (string error in Errors)
            {
                // Only the final message, at index count - 1, is written without a trailing line
                // break.
                if (index != count - 1)
                    sb.AppendLine(error);
                else
                    sb.Append(error);
                index++;
            }
            return sb.ToString(); 
        }
        #endregion
    }
     
    public static class CcErrorLog
    {
        #region Enums
        /// <summary>
        /// In Off, each new record simply replaces the last one. In On, a replaced record is stored
        /// according to LogMode. In Paused, a replaced record is dropped, and the current record's
        /// errors are left out of TotalErrorsCount.
        /// </summary>
        enum CcBatchMode
        {
            Off,
            On,
            Paused
        }
        #endregion

        #region Static fields
        /// <summary>
        /// The record that the Validate helpers and Add write into. It is null until the first
        /// Init, and again after a batch is started, suspended or ended.
        /// </summary>
        static CcErrorLogRecord Record;
        /// <summary>
        /// Null until the first StartBatch. EndBatch does not clear it, so BatchDetails and
        /// BatchErrorDetails still report the last batch after it ends.
        /// </summary>
        static List<CcErrorLogRecord> BatchRecords;
        /// <summary>
        /// Sum of Errors.Count over the records moved into BatchRecords. The current record's
        /// errors are added on top only in TotalErrorsCount.
        /// </summary>
        static int BatchErrorsCount;
        static string ToolName;
        /// <summary>
        /// Value of Active saved by StartBatch and restored by EndBatch.
        /// </summary>
        static bool LastActiveState;
        static CcBatchMode BatchMode = CcBatchMode.Off;
        /// <summary>
        /// With CurrentSessionEvenIfNoErrors every outgoing record is stored; otherwise only
        /// records with errors are stored.
        /// </summary>
        static CcLogMode LogMode;
        #endregion

        #region Static properties
        /// <summary>
        /// Writes are ignored while a batch is On or Paused, so the true value forced by StartBatch
        /// holds until EndBatch restores the saved one.
        /// </summary>
        public static bool Active { get { return _active; } set { if (BatchMode == CcBatchMode.Off) _active = value; } } static bool _active = false;
        
        /// <summary>
        /// Refers to the current record only, not to the stored batch records.
        /// </summary>
        public static bool HasErrors { get { return Record != null ? Record.HasErrors : false; } }

        public static string ResultString { get { return Record != null ? Record.ResultString : CcErrors.NoResult; } }

        public static bool BatchHasErrors => TotalErrorsCount > 0;

        /// <summary>
        /// Example: two stored records with 3 errors in total and a current record with 1 error
        /// give 4 while On, and 3 while Off or Paused.
        /// </summary>
        internal static int TotalErrorsCount => BatchMode == CcBatchMode.Off || BatchMode == CcBatchMode.Paused ? BatchErrorsCount : BatchErrorsCount + (Record != null ? Record.Errors.Count : 0);

        public static string BatchResultString => TotalErrorsCount == 0 ? CcErrors.BatchOperationsSuccessful : CcErrors.BatchOperationsFailed;
        #endregion

        #region Public methods
        /// <summary>
        /// Starts a fresh batch. Earlier stored records and the error count are dropped, and the
        /// current record is discarded without being stored. Active is saved and then forced to
        /// true.
        /// </summary>
        public static void StartBatch(CcLogMode logMode)
        {
            BatchRecords = new List<CcErrorLogRecord>();
            BatchErrorsCount = 0;
            LogMode = logMode;
            LastActiveState = Active;
            _active = true;
            Record = null;
            BatchMode = CcBatchMode.On;
        }

        /// <summary>
        /// Stores the current record by the LogMode rule, then clears it. Records opened while
        /// paused are dropped, not stored, when they are replaced.
        /// </summary>
        public static void SuspendBatch()
        {
            if (Record != null)
            {
                if (LogMode == CcLogMode.CurrentSessionEvenIfNoErrors || Record.HasErrors) 
                {
                    BatchRecords.Add(Record);
                    BatchErrorsCount += Record.Errors.Count;
                }
            }
            Record = null;
            BatchMode = CcBatchMode.Paused;
        }

        /// <summary>
        /// Has an effect only from Paused. A record opened during the pause that is still current
        /// when the batch resumes is stored by the next Init or by EndBatch.
        /// </summary>
        public static void ContinueBatch()
        {
            if (BatchMode == CcBatchMode.Paused) BatchMode = CcBatchMode.On;
        }

        public static void EndBatch()
        {
            // A second EndBatch returns here, so Active is not restored a second time.
            if (BatchMode == CcBatchMode.Off) return;

            _active = LastActiveState;
            // The last current record is stored by the LogMode rule even when the mode is Paused,
            // and then cleared.
            if (Record != null)
            {
                if (LogMode == CcLogMode.CurrentSessionEvenIfNoErrors || Record.HasErrors) 
                {
                    BatchRecords.Add(Record);
                    BatchErrorsCount += Record.Errors.Count;
                }
            }
            Record = null;
            BatchMode = CcBatchMode.Off;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Records opened after this call carry the name. EndTool sets it back to null, but records
        /// already opened keep their copy.
        /// </summary>
        internal static void StartTool(string toolName)
        {
            ToolName = toolName;
        }

        internal static void EndTool()
        {
            ToolName = null;
        }

        /// <summary>
        /// Opens a record for a method with no geometry object. When the batch is On, the outgoing
        /// record is first stored (if LogMode allows) and its errors are counted. In Off or Paused
        /// mode it is simply dropped.
        /// </summary>
        internal static void InitMethod(string methodName)
        {
            if (BatchMode == CcBatchMode.On)
            {
                if (Record != null)
                {
                    if (LogMode == CcLogMode.CurrentSessionEvenIfNoErrors || Record.HasErrors) 
                    {
                        BatchRecords.Add(Record);
                        BatchErrorsCount += Record.Errors.Count;
                    }
                }
            }
            Record = new CcErrorLogRecord(ToolName);
            Record.MethodName = methodName;
        }

        /// <summary>
        /// Uses the same replacement rule as InitMethod and also records the object id, object type
        /// and calling method. The public overloads below call it and then set the subtype.
        /// </summary>
        internal static void Init(int id, CcObjectType objectType, string methodName, string callingMethodName = null)
        {
            if (BatchMode == CcBatchMode.On)
            {
                if (Record != null)
                {
                    if (LogMode == CcLogMode.CurrentSessionEvenIfNoErrors || Record.HasErrors)
                    {
                        BatchRecords.Add(Record);
                        BatchErrorsCount += Record.Errors.Count;
                    }
                }
            }
            Record = new CcErrorLogRecord(ToolName);
            Record.ObjectId = id;
            Record.ObjectType = objectType;
            Record.MethodName = methodName;
            Record.CallingMethodName = callingMethodName;
        }

        public static void Init(int id, CcCurveType curveType, string methodName, string callingMethodName = null)
        {
            // Fixes the object type to Curve before the curve type is set on the new record.
            Init(id, CcObjectType.Curve, methodName, callingMethodName);
            Record.CurveType = curveType;
        }
        
        public static void Init(int id, CcSurfaceType surfaceType, string methodName, string callingMethodName = null)
        {
            Init(id, CcObjectType.Surface, methodName, callingMethodName);
            Record.SurfaceType = surfaceType;
        }
       
        public static void Init(int id, CcSolidType solidType, string methodName, string callingMethodName = null)
        {
            Init(id, CcObjectType.Solid, methodName, callingMethodName);
            Record.SolidType = solidType;
        }

        /// <summary>
        /// The id and object type come from the geometry object. The switch then reads the subtype
        /// through an as cast, so a Curve-typed object must be a CcCurve for the cast to yield an
        /// object, and likewise for Surface and Solid. Other object types leave all three subtype
        /// fields unset.
        /// </summary>
        public static void Init(CcGeometryBase gometryBase, string methodName, string callingMethodName = null)
        {
            Init(gometryBase.Id, gometryBase.ObjectType, methodName, callingMethodName);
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
            }
        }

        /// <summary>
        /// Requires a current record opened by Init or InitMethod. The same precondition holds for
        /// every Validate helper below.
        /// </summary>
        internal static void Add(string message)
        {
            Record.Errors.Add(message);
        }

        public static string LogDetails()
        {
            // Reports on the current record only, or returns the fixed NoLogDetailsAvailable text
            // when none is open.
            return Record == null ? CcErrors.NoLogDetailsAvailable : Record.LogDetails();
        }

        public static string ErrorDetails()
        {
            // Returns null both when no record is open and when the record has no errors, so a
            // null result means there is nothing to report.
            return Record == null || !Record.HasErrors ? null : Record.ErrorDetails();
        }

        /// <summary>
        /// Starts with the overall batch result and a blank line, then adds each stored record's
        /// report. Error-free records are skipped unless errorsOnly is false. The current record is
        /// added only while the mode is On, so a record opened during a pause is not shown.
        /// </summary>
        public static string BatchDetails(bool errorsOnly = true)
        {
            // This is the case only before any batch has ever been started.
            if( BatchRecords==null)
                return CcErrors.NoBatchDetailsAvailable;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Batch result: {BatchResultString}");
            sb.AppendLine();
            foreach (var record in BatchRecords)
            {
                if (record.HasErrors || !errorsOnly)
                    sb.AppendLine(record.LogDetails());
            }
            // While On, the current record is not yet in BatchRecords, so it is appended here,
            // matching what TotalErrorsCount includes.
            if (BatchMode == CcBatchMode.On)
            {
                if (HasErrors || !errorsOnly)
                    sb.AppendLine(LogDetails());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Concatenates the error text of every stored record that has errors, in storage order.
        /// The current record is not included. Returns null before any batch and an empty string
        /// when no stored record has errors.
        /// </summary>
        public static string BatchErrorDetails()
        {
            if (BatchRecords == null) return null;

            StringBuilder sb = new StringBuilder();
            foreach (var record in BatchRecords)
            {
                if (record.HasErrors)
                    sb.Append(record.ErrorDetails());
            }
            return sb.ToString();
        }

        #endregion

        #region Validate
        /// <summary>
        /// Highlight data for the last self-intersecting polyline found. It is static and shared,
        /// and only ValidatePolylineSelfIntersecting clears it.
        /// </summary>
        public static List<HighlightBOData> ErrorBOData = new List<HighlightBOData>();

        /// <summary>
        /// The caller passes in the comparison result; only true adds a message naming both values.
        /// </summary>
        internal static void ValidateDuplicate(string valueName1, string valueName2, bool duplicate)
        {
            if (duplicate)
                Record.Errors.Add(string.Format(CcErrors.DuplicateObjectsFmt, valueName1, valueName2));
        }

        /// <summary>
        /// A null value yields only the null message. The validity check runs only on a non-null
        /// value.
        /// </summary>
        internal static void ValidateOtherObject(string valueName, CcGeometryBase value)
        {
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt, valueName));
            }
            else if (!value.IsValid)
            {
                Record.Errors.Add(string.Format(CcErrors.InvalidObjectFmt, valueName + ".IsValid", value.IsValid));
            }
        }

        internal static void ValidateSurfaceBrep(string valueName, CcSurfaceBrep value)
        {
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt, valueName));
            }
            else if (!value.IsValid)
            {
                Record.Errors.Add(string.Format(CcErrors.InvalidObjectFmt, valueName + ".IsValid", value.IsValid));
            }
        }

        internal static void ValidateSolidBrep(string valueName, CcSolidBrep value)
        {
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt, valueName));
            }
            else if (!value.IsValid)
            {
                Record.Errors.Add(string.Format(CcErrors.InvalidObjectFmt, valueName + ".IsValid", value.IsValid));
            }
        }

        internal static void ValidateNotNull(string valueName, object value)
        {
            if (value == null)
            {
                Record.Errors.Add(string.Format(CcErrors.NullValueFmt, valueName));
            }
        }

        internal static void ValidateAngle(string valueName, double value)
        {
            if (!CcAngle.IsValid(value))
            {
                // Invariant culture keeps the decimal point fixed in the message, whatever the
                // current culture.
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidAngleRadiansFmt, valueName, value));
            }
        }

        internal static void ValidateArcAngle(string valueName, double value)
        {
            if (!CcAngle.IsValidArcAngle(value))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidArcAngleRadiansFmt, valueName, value));
            }
        }

        internal static void ValidateCoordinate(string valueName, double value)
        {
            if (!CcMath.IsValidDouble(value))
            {
                // The coordinate is shown through ToCoordString rather than as the raw double.
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt, valueName, value.ToCoordString()));
            }
        }

        internal static void ValidateDouble(string valueName, double value)
        {
            if (!CcMath.IsValidDouble(value))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidDoubleFmt, valueName, value));
            }
        }

        internal static void ValidateNonNegativeDouble(string valueName, double value)
        {
            if (!CcMath.IsValidNonNegativeDouble(value))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidNonNegativeDoubleFmt, valueName, value));
            }
        }

        internal static void ValidateNonZeroDouble(string valueName, double value)
        {
            if (!CcSettings.IsValidNonZeroDouble(value))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidNonZeroDoubleFmt, valueName, value));
            }
        }

        internal static void ValidatePositiveDouble(string valueName, double value)
        {
            if (!CcSettings.IsValidPositiveDouble(value))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidPositiveDoubleFmt, valueName, value));
            }
        }

        internal static void ValidateCoordinateDouble(string valueName, double value)
        {
            if (!CcSettings.IsValidCoordinateDouble(value))
            {
                // Failures are reported with the InvalidTinyDoubleFmt message, not
                // InvalidCoordinateFmt.
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidTinyDoubleFmt, valueName, value));
            }
        }

        /// <summary>
        /// Each axis is checked on its own, so one point can add up to three messages, each named
        /// with an axis suffix such as "p.X".
        /// </summary>
        internal static void ValidateCcPoint3d(string valueName, CcPoint3d value)
        {
            if (!CcMath.IsValidDouble(value.X))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt, valueName + ".X", value.X.ToCoordString()));
            }

            if (!CcMath.IsValidDouble(value.Y))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt, valueName + ".Y", value.Y.ToCoordString()));
            }

            if (!CcMath.IsValidDouble(value.Z))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidCoordinateFmt, valueName + ".Z", value.Z.ToCoordString()));
            }
        }
        
        /// <summary>
        /// Names are built as paths. A circle named "c" reports failures as "c.Plane.Origin.X" or
        /// "c.Radius".
        /// </summary>
        internal static void ValidateCcCircle(string valueName, CcCircle value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".Radius", value.Radius);
        }

        internal static void ValidateCcCircularArc(string valueName, CcCircularArc value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".Radius", value.Radius);
            ValidateArcDomain(valueName + ".AngleDomain", value.AngleDomain);
        }

        internal static void ValidateCcEllipse(string valueName, CcEllipse value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".SemiaxisX", value.SemiaxisX);
            ValidatePositiveDouble(valueName + ".SemiaxisY", value.SemiaxisY);
        }

        internal static void ValidateCcEllipticArc(string valueName, CcEllipticArc value)
        {
            ValidateCcPlane(valueName + ".Plane", value.Plane);
            ValidatePositiveDouble(valueName + ".SemiaxisX", value.SemiaxisX);
            ValidatePositiveDouble(valueName + ".SemiaxisY", value.SemiaxisY);
            ValidateArcDomain(valueName + ".AngleDomain", value.AngleDomain);
        }

        internal static void ValidateCcLine(string valueName, CcLine value)
        {
            ValidateCcPoint3d(valueName + ".Position", value.Position);
            // The direction must be long enough as well as finite.
            ValidateCcVector3dLength(valueName + ".Direction", value.Direction);
        }

        internal static void ValidateCcLineSegment(string valueName, CcLineSegment value)
        {
            ValidateCcPoint3d(valueName + ".StartPoint", value.StartPoint);
            ValidateCcPoint3d(valueName + ".EndPoint", value.EndPoint);
        }

        /// <summary>
        /// Relies on CcVector3d converting to CcPoint3d. Only the finiteness of X, Y and Z is
        /// checked, not the length.
        /// </summary>
        internal static void ValidateCcVector3d(string valueName, CcVector3d value)
        {
            ValidateCcPoint3d(valueName, value);
        }

        internal static void ValidateCcVector3dLength(string valueName, CcVector3d value)
        {
            ValidateCcPoint3d(valueName, value);
            // HasErrors looks at the whole current record, so any earlier message, even one about
            // another value, skips the length check.
            if (HasErrors)
                return;

            // Lengths below CoordinateTolerance, including zero, are rejected.
            if (value.Length < CcSettings.CoordinateTolerance)
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidVectorLengthFmt, valueName + ".Length", value.Length));
        }

        /// <summary>
        /// Checks each end as an arc angle and then checks their order. The checks add errors
        /// independently, so one domain can add up to three messages.
        /// </summary>
        internal static void ValidateArcDomain(string valueName, CcInterval value)
        {
            if (!CcAngle.IsValidArcAngle(value.T0))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidArcAngleRadiansFmt, valueName + ".T0", value.T0));
            }
            if (!CcAngle.IsValidArcAngle(value.T1))
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidArcAngleRadiansFmt, valueName + ".T1", value.T1));
            }

            // Equal ends are invalid too: T0 = T1 = 1 gives an empty domain and a message.
            if (value.T0 >= value.T1)
            {
                Record.Errors.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, CcErrors.InvalidArcDomainFmt, valueName + ".T1", value.T1, valueName + ".T0", value.T0));
            }
        }

        internal static void ValidateCcPlane(string valueName, CcPlane value)
        {
            ValidateCcPoint3d(valueName + ".Origin", value.Origin);
            ValidateCcVector3dLength(valueName + ".XAxis", value.XAxis);
            ValidateCcVector3dLength(valueName + ".YAxis", value.YAxis);
            ValidateCcVector3dLength(valueName + ".ZAxis", value.ZAxis);
            // Any error already in the record, not only one from these axes, skips the
            // orthonormality test.
            if (HasErrors)
                return;

            if (!CcOrthonormalXYZ.IsOrthonormal(value.XAxis, value.YAxis, value.ZAxis, true))
            {
                Record.Errors.Add(string.Format(CcErrors.NotOrthonormalPlaneFmt, valueName));
            }
        }

        /// <summary>
        /// Adds one message only when the polyline reports self-intersections and returns a
        /// non-null list. A true result with a null list adds nothing.
        /// </summary>
        internal static void ValidatePolylineSelfIntersecting(CcPolyline polyline, bool highlightIntersection)
        {
            if (polyline.SelfIntersects(true, out var intersections))
            {
                string text = "Polyline is self intersecting.";
                if (intersections != null)
                {
                    // Highlights from an earlier call are dropped only here, when a new
                    // intersection list exists.
                    ErrorBOData.Clear();
                    // Example: two intersections give "Polyline is self intersecting. See
                    // highlighted intersections."
                    text += $" See highlighted intersection{(intersections.Count > 1 ? "s" : "")}.";

                    // Each entry holds two segments and the intersection point. All three
                    // highlight items go into ErrorBOData together, or none of them if any mesh or
                    // highlight data is null, so the list length stays a multiple of three.
                    foreach (var tupple in intersections)
                    {
                        CcCurveMesh mesh1 = tupple.Item1.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        CcCurveMesh mesh2 = tupple.Item2.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        HighlightBOData pointBOData = tupple.Item3.CreateHighlightBOData();
                        if (mesh1 != null && mesh2 != null && pointBOData != null)
                        {
                            HighlightBOData boData1 = mesh1.CreateHighlightBOData();
                            HighlightBOData boData2 = mesh2.CreateHighlightBOData();
                            if (boData1 != null && boData2 != null)
                            {
                                ErrorBOData.Add(boData1);
                                ErrorBOData.Add(boData2);
                                ErrorBOData.Add(pointBOData);
                            }
                        }
                    }

                    // The message is added even when no highlight data could be built.
                    Record.Errors.Add(text);
                }
            }
        }
        #endregion
    }
} 
