/*
 * Collects the errors, warnings and informational messages raised while one tool runs, together
 * with descriptive data about the object being processed. LogDetails renders all of it as a
 * multi-line report that ends with an overall result line. The per-category detail methods each
 * join one list into a single newline-separated string. The enumerator methods expose the error
 * and warning lists item by item.
 */
using CALMENO.GeometryLibrary.Localization;
using System;
using System.Collections.Generic;
using System.Text;
using Rhino.Geometry;
using Point = Rhino.Geometry.Point;

namespace CALMENO.GeometryLibrary
{
    internal class CcMessageLogRecord
    {
        internal List<string> Errors { get; set; } = new List<string>();
        internal List<string> Warnings { get; set; } = new List<string>();
        internal List<string> Informations { get; set; } = new List<string>();


        internal CcMessageLogRecord(string toolName)
        {
            ToolName = toolName;
        }

        internal string ToolName { get; set; }

        internal int ObjectId { get; set; }
        internal CcObjectType ObjectType { get; set; }
        internal CcCurveType CurveType { get; set; }
        internal CcSurfaceType SurfaceType { get; set; }
        internal CcSolidType SolidType { get; set; }
        internal CcInterfaceType InterfaceType { get; set; }
        internal CcProfileType ProfileType { get; set; }
        internal string CallingMethodName { get; set; }
        internal string MethodName { get; set; }


        internal bool HasErrors => Errors.Count > 0;
        internal bool HasWarnings => Warnings.Count > 0;
        internal bool HasInformations => Informations.Count > 0;
        /// <summary>
        /// Errors take precedence over warnings, so a record with both reports failure. A record
        /// holding only informations still reports success.
        /// </summary>
        internal string ResultString =>
            HasErrors ? CcErrors.OperationFailed :
                HasWarnings ? CcErrors.OperationWarning : CcErrors.OperationSuccessful;

        /// <summary>
        /// Each header line is written only when its field is set: null names, Unknown types and an
        /// id of 0 are treated as unset. Curve and surface types both print under the label Type,
        /// so a record with both gets two Type lines. Each message category is listed under its
        /// heading, indented by three spaces, and the result string always closes the report.
        /// </summary>
        internal string LogDetails()
        {
            var stringBuilder = new StringBuilder();
            if (ToolName != null)
            {
                stringBuilder.AppendLine("Tool: " + ToolName);
            }
            if (ObjectType != CcObjectType.Unknown)
            {
                stringBuilder.AppendLine("Object: " + ObjectType);
            }
            if (CurveType != CcCurveType.Unknown)
            {
                stringBuilder.AppendLine("Type: " + CurveType);
            }
            if (SurfaceType != CcSurfaceType.Unknown)
            {
                stringBuilder.AppendLine("Type: " + SurfaceType);
            }
            if (ObjectId != 0)
            {
                stringBuilder.AppendLine("Id: " + ObjectId);
            }
            if (CallingMethodName != null)
            {
                stringBuilder.AppendLine("Calling method: " + CallingMethodName);
            }
            if (MethodName != null)
            {
                stringBuilder.AppendLine("Method: " + MethodName);
            }
            if (HasErrors)
            {
                stringBuilder.AppendLine("Errors:");
                foreach (var error in Errors)
                {
                    stringBuilder.AppendLine("   " + error);
                }
            }
            if (HasWarnings)
            {
                stringBuilder.AppendLine("Warnings:");
                foreach (var warning in Warnings)
                {
                    stringBuilder.AppendLine("   " + warning);
                }
            }
            if (HasInformations)
            {
                stringBuilder.AppendLine("Informations:");
                foreach (var information in Informations)
                {
                    stringBuilder.AppendLine("   " + information);
                }
            }
            stringBuilder.AppendLine(ResultString);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Joins the errors one per line with no trailing newline. For example, errors a and b give
        /// a, a line break, then b, and an empty list gives an empty string.
        /// </summary>
        internal string ErrorDetails()
        {
            var sb = new StringBuilder();
            
            int count = 0;
            int errorsCount = Errors.Count;
            foreach (var e in Errors)
            {
                if (count == errorsCount - 1)
                {
                    sb.Append(e);
                }
                else
                {
                    sb.AppendLine(e);
                }
                count++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Iterates the live list lazily, so adding an error while enumerating makes the
        /// enumeration throw, as List enumerators do.
        /// </summary>
        public IEnumerable<string> GetErrors()
        {
            foreach (var error in Errors)
            {
                yield return error;
            }
        }
        public IEnumerable<string> GetWarnings()
        {
            foreach (var warning in Warnings)
            {
                yield return warning;
            }
        }
        /// <summary>
        /// Joins the warnings one per line with no trailing newline, the same way ErrorDetails
        /// joins the errors.
        /// </summary>
        internal string WarningDetails()
        {
            var sb = new StringBuilder();

            int count = 0;
            int warningsCount = Warnings.Count;
            foreach (var w in Warnings)
            {
                if (count == warningsCount - 1)
                {
                    sb.Append(w);
                }
                else
                {
                    sb.AppendLine(w);
                }
                count++;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Joins the informations the same way, so a single entry comes back unchanged.
        /// </summary>
        internal string InformationDetails()
        {
            var sb = new StringBuilder();

            int count = 0;
            int informationsCount = Informations.Count;
            foreach (var i in Informations)
            {
                if (count == informationsCount - 1)
                {
                    sb.Append(i);
                }
                else
                {
                    sb.AppendLine(i);
                }
                count++;
            }
            return sb.ToString();
        }
    }
}
