using System.Collections.Generic;
using System.Linq;
using System.Text;

using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Static class providing a variety of tests for determining whether an object
    /// or list of objects is valid for Geometry library calculations
    /// </summary>
    public static class CcValidator
    {
        /// <summary>
        /// Helper method used to set the name of the method for error reporting purposes
        /// </summary>
        /// <param name="methodName">Name of the validation method being called</param>
        public static void SetErrorLogName(string methodName)
        {
            // Messages added afterwards are filed under this name, so each public test sets it
            // before it logs anything. When the log is inactive nothing is recorded.
            if (CcMessageLog.Active)
            {
                CcMessageLog.InitMethod("CcValidator." + methodName);
            }
        }

        #region Null and empty methods

        /// <summary>
        /// Test whether a list (variable arguments) includes any objects
        /// </summary>
        /// <param name="objects">The list of objects passed to the test</param>
        /// <returns>True if the list is null or the the length of the list is 0</returns>
        public static bool ListNullOrEmpty(params object[] objects)
        {
            // The params array is copied to a list so that the IEnumerable overload does all the
            // checking and logging.
            return CcValidator.ListNullOrEmpty(objects == null ? null : objects.ToList<object>());
        }
        /// <summary>
        /// Test whether an IEnumerable&lt;object&gt; includes any objects
        /// </summary>
        /// <param name="objects">The list of objects passed to the test</param>
        /// <returns>True if the list is null or the the length of the list is 0</returns>
        public static bool ListNullOrEmpty(IEnumerable<object> objects)
        {
            // A null list and an empty list both return true, but each logs its own message so the
            // caller can tell them apart.
            CcValidator.SetErrorLogName("ListNullOrEmpty");
            bool retVal = false;
            if (objects == null)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddError(CcErrors.NullList);
                }
                retVal = true;
            }
            else if (objects.Count() == 0)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddError(CcErrors.EmptyList);
                }
                retVal = true;
            }

            return retVal;
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if any of objects have null values
        /// </summary>
        /// <param name="objects">The list of objects passed to the test</param>
        /// <returns>True if any object is null</returns>
        public static bool IncludesNulls(params object[] objects)
        {
            // An array built from the arguments cannot itself be null here, so this overload
            // checks only the items.
            return CcValidator.IncludesNulls(objects.ToList<object>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;object&gt; to see if any of objects have null values
        /// </summary>
        /// <param name="objects">The list of objects passed to the test</param>
        /// <returns>True if any object is null</returns>
        public static bool IncludesNulls(IEnumerable<object> objects)
        {
            // Every item is checked rather than stopping at the first null, so the log gets one
            // message for each null item. The message gives the item's zero-based position.
            CcValidator.SetErrorLogName("IncludesNulls");
            int numNulls = 0, index = 0;

            // The objects argument must not be null. This loop does not guard against a null
            // sequence.
            foreach (object obj in objects)
            {
                if (obj == null)
                {
                    numNulls++;
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddError(string.Format(CcErrors.NullInListFmt, index));
                    }
                }
                // The index counts every item, not only nulls, so the logged position matches the
                // item's place in the input.
                index++;
            }
            return numNulls > 0;
        }
        #endregion

        #region Valid/Duplicates methods

        /// <summary>
        /// Tests a list (variable arguments) to see if any of objects are not valid
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if any object is not valid</returns>
        public static bool IncludesInvalids(params CcGeometryBase[] gbObjects)
        {
            return CcValidator.IncludesInvalids(gbObjects.ToList<CcGeometryBase>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;T&gt; to see if any of objects are not valid
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if any object is not valid</returns>
        public static bool IncludesInvalids(IEnumerable<CcGeometryBase> gbObjects)
        {
            // Every invalid item is logged with its type name and Id before returning. Items must
            // be non-null because IsValid is read directly.
            CcValidator.SetErrorLogName("IncludesInvalids");
            bool retVal = false;

            foreach (CcGeometryBase gbObject in gbObjects)
            {
                if (!gbObject.IsValid)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddError(string.Format(CcErrors.InvalidInListFmt, gbObject.GetType().Name, gbObject.Id));
                    }
                    retVal = true;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if it contains duplicate objects
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesDuplicates(params CcGeometryBase[] gbObjects)
        {
            return CcValidator.IncludesDuplicates(gbObjects.ToList<CcGeometryBase>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;T&gt; to see if it contains duplicate objects
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesDuplicates(IEnumerable<CcGeometryBase> gbObjects)
        {
            // Uses the library-wide coordinate tolerance from CcSettings.
            return CcValidator.IncludesDuplicates(CcSettings.CoordinateTolerance, gbObjects);
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if it contains duplicate objects,
        /// using the specified tolerance to determine whether two points are geometrically
        /// the same
        /// </summary>
        /// <param name="tolerance">The tolerance to use in comparing points</param>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesDuplicates(double tolerance, params CcGeometryBase[] gbObjects)
        {
            return CcValidator.IncludesDuplicates(tolerance, gbObjects.ToList<CcGeometryBase>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;T&gt; to see if it contains duplicate objects, using the specified
        /// tolerance to determine whether two points are geometrically the same
        /// </summary>
        /// <param name="tolerance">The tolerance to use in comparing points</param>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesDuplicates(double tolerance, IEnumerable<CcGeometryBase> gbObjects)
        {
            // A List is reused as is, while any other sequence is copied once. Both checks below
            // then see the same snapshot and do not enumerate the source twice.
            List<CcGeometryBase> objList = gbObjects as List<CcGeometryBase> ?? gbObjects.ToList();
            // Both checks run before the results are combined, so exact and geometric duplicates
            // are each logged even when the first check already found one.
            bool exactRetVal = CcValidator.IncludesExactDuplicates(objList);
            bool geometricRetVal = CcValidator.IncludesGeometricDuplicates(tolerance, objList);
            return exactRetVal || geometricRetVal;
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if it contains duplicate objects
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesExactDuplicates(params CcGeometryBase[] gbObjects)
        {
            return CcValidator.IncludesExactDuplicates(gbObjects.ToList<CcGeometryBase>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;T&gt; to see if it contains duplicate objects
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesExactDuplicates(IEnumerable<CcGeometryBase> gbObjects)
        {
            CcValidator.SetErrorLogName("IncludesExactDuplicates");
            // Distinct relies on the Equals and GetHashCode of CcGeometryBase to decide which
            // items count as the same object.
            List<CcGeometryBase> objList = gbObjects as List<CcGeometryBase> ?? gbObjects.ToList();
            IEnumerable<CcGeometryBase> distinctList = objList.Distinct();

            // Distinct is lazy, so the sequence is evaluated here and again in the loop below.
            // That is why the list must not change in between.
            if (distinctList.Count() < objList.Count)
            {
                // there are duplicates
                if (CcMessageLog.Active)
                {
                    // look for the duplicates and add the message for them
                    foreach (CcGeometryBase gb in distinctList)
                    {
                        // A value whose first and last positions differ occurs more than once.
                        // Iterating the distinct values gives one message per duplicated value,
                        // not one per extra copy.
                        if (objList.IndexOf(gb) != objList.LastIndexOf(gb))
                        {
                            if (CcMessageLog.Active)
                            {
                                CcMessageLog.AddError(string.Format(CcErrors.DuplicateInListFmt, gb.GetType().Name, gb.Id));
                            }
                        }
                    }
                }
                // someone may wish to see the results for log purposes, even when the
                // log is active
                return true;
            }
            // An empty list or a single item always gets here, because Distinct cannot shrink it.
            return false;
        }

        /// <summary>
        /// Tests a list (variable arguments) to see if it contains geometrically
        /// duplicate objects, using the default coordinate tolerance
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesGeometricDuplicates(params CcGeometryBase[] gbObjects)
        {
            return CcValidator.IncludesGeometricDuplicates(gbObjects.ToList<CcGeometryBase>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;T&gt; to see if it contains geometrically
        /// duplicate objects
        /// </summary>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesGeometricDuplicates(IEnumerable<CcGeometryBase> gbObjects)
        {
            return CcValidator.IncludesGeometricDuplicates(CcSettings.CoordinateTolerance, gbObjects);
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if it contains geometrically
        /// duplicate objects, using the specified tolerance
        /// </summary>
        /// <param name="tolerance">The tolerance to use in comparisons</param>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesGeometricDuplicates(double tolerance, params CcGeometryBase[] gbObjects)
        {
            return CcValidator.IncludesGeometricDuplicates(tolerance, gbObjects.ToList<CcGeometryBase>());
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if it contains geometrically
        /// duplicate objects, using the specified coordinate tolerance
        /// </summary>
        /// <param name="tolerance">The tolerance to use in comparisons</param>
        /// <param name="gbObjects">The list of objects passed to the test</param>
        /// <returns>True if there are any duplicate objects</returns>
        public static bool IncludesGeometricDuplicates(double tolerance, IEnumerable<CcGeometryBase> gbObjects)
        {
            // The comparison is pairwise over every i < j pair, so the cost grows with the square
            // of the count. Items must be non-null.
            CcValidator.SetErrorLogName("IncludesGeometricDuplicates");
            List<CcGeometryBase> objList = gbObjects as List<CcGeometryBase> ?? gbObjects.ToList();

            // Each key is the earlier item of a matching pair. Only the last later item that
            // matches it is kept, so each earlier item produces at most one message.
            Dictionary<CcGeometryBase, CcGeometryBase> duplicateList = new Dictionary<CcGeometryBase, CcGeometryBase>();
            // With fewer than two items the outer loop never runs, and the method returns false.
            for (int i = 0; i < objList.Count - 1; ++i)
            {
                for (int j = i + 1; j < objList.Count; ++j)
                {
                    // Example: if A, B and C all match, the pairs (A,B), (A,C) and (B,C) are
                    // found. The dictionary ends as A->C and B->C, which gives two messages.
                    if (objList[i].IsGeometricallySameAs(objList[j], true))
                    {
                        // something is the same as something
                        duplicateList[objList[i]] = objList[j];
                    }
                }
            }

            // Any match returns true whether or not the log is active. The log only adds detail.
            if (duplicateList.Count > 0)
            {
                // there are duplicates
                if (CcMessageLog.Active)
                {
                    // look for the duplicates and add the message for them
                    foreach (KeyValuePair<CcGeometryBase, CcGeometryBase> kvp in duplicateList)
                    {
                        CcMessageLog.AddError(string.Format(CcErrors.GeometricDuplicateInListFmt,
                            kvp.Key.GetType().Name, kvp.Key.Id, kvp.Value.GetType().Name, kvp.Value.Id));
                    }
                }
                // someone may wish to see the results for log purposes, even when the
                // log is active
                return true;
            }
            return false;
        }
        #endregion

        #region Curve Tests
        /// <summary>
        /// Tests a list (variable arguments) to see if any of the curves are closed
        /// </summary>
        /// <param name="curves">The list of curves passed to the test</param>
        /// <returns>True if any curve is closed</returns>
        public static bool IncludesClosedCurves(params CcCurve[] curves)
        {
            return CcValidator.IncludesClosedCurves(curves.ToList<CcCurve>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;CcCurve&gt; to see if any of the curves are closed
        /// </summary>
        /// <param name="curves">The list of curves passed to the test</param>
        /// <returns>True if any curve is closed</returns>
        public static bool IncludesClosedCurves(IEnumerable<CcCurve> curves)
        {
            CcValidator.SetErrorLogName("IncludesClosedCurves");
            // Every closed curve is collected before anything is logged, so one message can list
            // them all.
            List<CcCurve> closedCurves = curves.Where(c => c.IsClosed).ToList<CcCurve>();
            if (closedCurves.Count == 0)
            {
                return false;
            }
            // add a log message but return true
            string idStr;
            // Each curve adds "TypeName, Id = n;" to the message, so a message with two entries
            // reads like "CcX, Id = 3;CcY, Id = 7;".
            StringBuilder msgStr = new StringBuilder();

            foreach (CcCurve curve in closedCurves)
            {
                msgStr.AppendFormat("{0}, Id = {1};", curve.GetType().Name, curve.Id);
            }
            idStr = msgStr.ToString();
            if (CcMessageLog.Active)
            {
                CcMessageLog.AddError(string.Format(CcErrors.ClosedCurvesNotAllowedFmt, idStr));
            }
            return true;
        }
        /// <summary>
        /// Tests a list (variable arguments) to see if all of the curves are lines
        /// when there are only two curves in the list
        /// </summary>
        /// <param name="curves">The list of curves passed to the test</param>
        /// <returns>True if there are only two and both are lines</returns>
        public static bool IncludesOnlyTwoLines(params CcCurve[] curves)
        {
            return CcValidator.IncludesOnlyTwoLines(curves.ToList<CcCurve>());
        }
        /// <summary>
        /// Tests an IEnumerable&lt;CcCurve&gt; to see if there are only two curves
        /// and they're lines
        /// </summary>
        /// <param name="curves">The list of curves passed to the test</param>
        /// <returns>True if there are only two and both are lines</returns>
        public static bool IncludesOnlyTwoLines(IEnumerable<CcCurve> curves)
        {
            CcValidator.SetErrorLogName("IncludesOnlyTwoLines");
            // The input is enumerated twice, here and in the Where below, so a lazy sequence must
            // give the same items both times.
            int numCurves = curves.Count();
            // A curve counts only if it is a CcSimpleCurve whose IsLine is true. Other curve types
            // never count, even if straight.
            List<CcCurve> lines = curves.Where(c => (c is CcSimpleCurve) && (c as CcSimpleCurve).IsLine).ToList<CcCurve>();
            // True only when there are exactly two curves and both are lines. One line, three
            // lines, or two curves with one not a line all return false.
            if ((numCurves == 2) && (lines.Count == 2))
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddError(string.Format(CcErrors.InsufficientTwoLinesFmt, lines[0].GetType().Name, lines[0].Id, lines[1].GetType().Name, lines[1].Id));
                }
                return true;
            }
            return false;

        }

        #endregion
    }
}
