/*
 * Builds a multi-line text description of one picked geometric object and shows it as the cursor
 * message. Running the command with no argument limits selection to a single geometry entity and
 * stores the Predicate delegate in ActiveState.SelectPredicate. When that delegate is called with
 * a GmObject, it writes a one-line header, then type-specific details for points, curves,
 * surfaces, solids and 2D or 3D interfaces, then links shared by all geometry (mesh parameters,
 * element type, monitors, conditions) into one StringBuilder. addSplitter then puts a dashed line
 * under the header, and the text goes to ActiveState.CursorMessage. start sets the header flag on
 * ActiveState and Exit clears it again.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Graphics;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command that only reads geometry and writes selection and message state, which is
    /// why Undo and Redo are empty.
    /// </summary>
    public sealed class GeometryInformationGetCommand : CADCommand
    {
        #region Singleton
        /// <summary>
        /// Private so that the static constructor's object is the only instance; it also sets the
        /// text that start shows when the command begins.
        /// </summary>
        private GeometryInformationGetCommand() : base("Inform about geometry")
        {
            _startInformation = "Start focusing geometry to get information about it...";
        }
        /// <summary>
        /// Runs once before Instance is first read, so Instance never returns null.
        /// </summary>
        static GeometryInformationGetCommand()
		{
            _instance = new GeometryInformationGetCommand();
        }

        private static readonly GeometryInformationGetCommand _instance;
        public static GeometryInformationGetCommand Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Standard .NET "G" format with at most five significant digits, passed to
        /// ToInvariantString for every number shown; for example 3.14159265 appears as "3.1416".
        /// </summary>
        private readonly string _decimalFormat = "G5";
        /// <summary>
        /// Width limit used by addItemsSeparatedByComma to decide when a comma list wraps onto an
        /// indented new line.
        /// </summary>
        private readonly int _maxNumberOfCharsPerLine = 120;
        #endregion

        #region Properties
        /// <summary>
        /// Each get builds a new delegate. It returns false for anything that is not a GmObject and
        /// leaves the cursor message untouched. For geometry it replaces the cursor message with
        /// the object's description and returns true.
        /// </summary>
        public Predicate<IProjectEntity> Predicate
        {
            get
            {
                return new Predicate<IProjectEntity>(
                    e =>
                    {
                        if (e is not GmObject)
                        {
                            return false;
                        }
                        GmObject geometry = e as GmObject;
                        System.Text.StringBuilder sb = new();

                        // The header must come first and take exactly one line, because
                        // addSplitter inserts the dashed line before the second line.
                        addGeometryHeader(geometry, sb);

                        // Any other GmObjectType falls to default and gets only the header and the
                        // common lines.
                        switch (geometry.GmObjectType)
                        {
                            case GmObjectType.Point:
                                setupPointInfo(e as GmPoint, sb);
                                break;
                            case GmObjectType.Curve:
                                setupCurveInfo(e as GmCurve, sb);
                                break;
                            case GmObjectType.Surface:
                                setupSurfaceInfo(e as GmSurface, sb);
                                break;
                            case GmObjectType.Solid:
                                setupSolidInfo(e as GmSolid, sb);
                                break;
                            case GmObjectType.Interface2d:
                                setupInterface2dInfo(e as GmInterface2d, sb);
                                break;
                            case GmObjectType.Interface3d:
                                setupInterface3dInfo(e as GmInterface3d, sb);
                                break;
                            default:
                                break;
                        }
                        
                        // Common links come after the type-specific lines, so every object's
                        // description ends with the same group of entries.
                        addCommonText(e as GmObject, sb);

                        // addSplitter splits on "\n" and appends the lines back without it. Lines
                        // that ended in "\r\n" keep their "\r", so the dashed line and the
                        // original line breaks sit between them.
                        addSplitter(sb, out StringBuilder newSb);
                        string result = newSb.ToString();
                        // Drops the final character of the rebuilt text, which is the leftover
                        // "\r" of the last line's break when lines end in "\r\n". This cannot hit
                        // an empty string here because the header line is always present.
                        result = result.Remove(result.Length - 1);

                        // The text is shown as information. Because start set
                        // CursorMessage_FirstLineIsHeader, its first line (id and type) is treated
                        // as a header.
                        ActiveState.CursorMessage = new Tuple<MessageType, string>(
                            MessageType.Information,
                            result
                            );

                        return true;
                    }
                    );
            }
        }
        #endregion

        /// <summary>
        /// Only a null or whitespace-only parameter starts the command; any other parameter makes
        /// the call do nothing.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null || string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                start();
            }
        }

        /// <summary>
        /// Escape behaves exactly like Exit, so cancelling also resets the header flag.
        /// </summary>
        public override void Escape()
        {
            Exit();
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Undoes the header flag set by start before the base class ends the command; without
        /// this, later cursor messages would have their first line treated as a header.
        /// </summary>
        public override void Exit()
        {
            ActiveState.CursorMessage_FirstLineIsHeader = false;
            base.Exit();
        }

        /// <summary>
        /// Empty because the command changes no model data.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {

        }

        public override void Redo(CommandStamp stamp)
        {

        }

        #region Private methods
        /// <summary>
        /// Shows the start message, restricts selection to one geometry entity that may change
        /// entity type, then installs the predicate and turns on header display for the cursor
        /// message.
        /// </summary>
        private void start()
        {
            MessageCenter.Instance.InfoMessage(
                _startInformation,
                null,
                false,
                null
                );

            // Limiting selection to one entity means each message describes exactly one object.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
            SelectionManager.Instance.SelectOnlyGeometry();
            SelectionManager.Instance.SetCanChangeSelectionEntityType(true);

            // Reading the Predicate property here creates the delegate that is stored for the
            // selection to call.
            ActiveState.SelectPredicate = Predicate;
            ActiveState.CursorMessage_FirstLineIsHeader = true;
        }

        /// <summary>
        /// Rebuilds the text with a row of dashes before the second line. Blank lines are dropped
        /// by RemoveEmptyEntries, and the dash count is the longest line length plus four, counting
        /// any trailing "\r". For example, "Point 5" (7 chars) followed by "Location: 1, 2, 3" (17
        /// chars) gives a max of 17 and 21 dashes. A text with only one line gets no dashes.
        /// </summary>
        private void addSplitter(StringBuilder sb, out System.Text.StringBuilder newSb)
        {
            string[] lines = sb.ToString().Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            int max = lines.Max(s => s.Length);
            newSb = new System.Text.StringBuilder();
            for(int i = 0; i < lines.Length; i++)
            {
                if(i == 1) // first information line after geometry id and type
                {
                    System.Text.StringBuilder splitterLineBuild = new System.Text.StringBuilder();
                    // The four extra dashes make the rule a little wider than the longest line.
                    for(int j = 0; j < (max + 4); j++)
                    {
                        splitterLineBuild.Append("-");
                    }
                    newSb.AppendLine(splitterLineBuild.ToString());
                }

                newSb.Append(lines[i]);
            }
        }

        /// <summary>
        /// Appends lines shared by every geometry type, each written only when its link is set or
        /// its collection is non-empty. The fixed-to line is the only one indented with a tab.
        /// </summary>
        private void addCommonText(GmObject geometry, StringBuilder sb)
        {
            if (geometry.FixedToGeometryMesh != null)
            {
                // The mesh object's type name is lower-cased, so a surface mesh prints as "Fixed
                // to surface: <id>".
                sb.FormatAppendLine("\tFixed to {0}: {1}", geometry.FixedToGeometryMesh.GmObjectType.ToString().ToLower(), geometry.FixedToGeometryMesh.Id);
            }

            if (geometry.ElementType != null)
            {
                string typeString = string.Empty;
                // Any ElementMainType not listed leaves typeString empty, and the line then reads
                // ": <id>".
                switch (geometry.ElementType!.ElementMainType)
                {
                    case ElementMainType.BEType:
                        typeString = "BE type";
                        break;
                    case ElementMainType.REType:
                        typeString = "RE type";
                        break;
                    case ElementMainType.InterfaceType:
                        typeString = "Interface type";
                        break;
                }

                sb.FormatAppendLine("{0}: {1}", typeString, geometry.ElementType.Id);
            }

            if (geometry.FEMeshTypeParams != null)
            {
                sb.FormatAppendLine("FE mesh type params: {0}", geometry.FEMeshTypeParams.Id);
            }

            if (geometry.FEMeshSizeParams != null)
            {
                sb.FormatAppendLine("FE mesh size params: {0}", geometry.FEMeshSizeParams.Id);
            }

            if (geometry.FEMeshAdvancedParams != null)
            {
                sb.FormatAppendLine("FE mesh advanced params: {0}", geometry.FEMeshAdvancedParams.Id);
            }

            if (geometry.FEMeshExtrusionParams != null)
            {
                sb.FormatAppendLine("FE mesh extrusion params: {0}", geometry.FEMeshExtrusionParams.Id);
            }

            // Count() > 0 skips the whole line when there are no monitors; the same check guards
            // boundary conditions below.
            if (geometry.AmMonitors.Count() > 0)
            {
                addItemsSeparatedByComma(
                    "Monitors: ", 
                    geometry.AmMonitors.Select(a => a.Id), 
                    sb
                    );
            }

            if (geometry.AmConditions.Count() > 0)
            {
                addItemsSeparatedByComma(
                    "Boundary conditions: ",
                    geometry.AmConditions.Select(a => a.Id),
                    sb
                    );
            }
        }

        /// <summary>
        /// Writes the class display name and Id on one line, ended by AppendLine. A "(CcId = ...)"
        /// part is added only when the geometry has a CcGeometry whose SavedCcId is negative.
        /// </summary>
        private void addGeometryHeader(GmObject geometry, StringBuilder sb) 
        {
            sb.FormatAppend("{0} {1}", AttributeHelper.GetClassDisplayString(geometry.GetType(), true), geometry.Id);
            if (geometry.CcGeometry != null && geometry.CcGeometry.SavedCcId < 0)
            {
                sb.FormatAppend(" (CcId = {0})", geometry.CcGeometry.SavedCcId);
            }
            sb.AppendLine();
        }

        /// <summary>
        /// Prints the coordinates, then the parent curve list.
        /// </summary>
        private void setupPointInfo(GmPoint point, StringBuilder sb)
        {
            sb.FormatAppendLine(
                "Location: {0}, {1}, {2}",
                point.X.ToInvariantString(_decimalFormat),
                point.Y.ToInvariantString(_decimalFormat),
                point.Z.ToInvariantString(_decimalFormat)
                );

            // Unlike most lists here this one has no count check, so a point with no parent curves
            // still gets a line holding only the label.
            addItemsSeparatedByComma(
                "Parent curves: ",
                point.ParentCurves.Select(c => c.Id),
                sb);
        }

        /// <summary>
        /// Writes label and items on one line, separated by ", ", wrapping when an item would push
        /// the running width past _maxNumberOfCharsPerLine. The counter adds each item's length
        /// plus 2 for the separator, but the test ignores the separator of the item being placed,
        /// so a line can run two characters past the limit. For example, with the counter at 115,
        /// an 8-char item gives 123 &gt; 120; the line wraps, three spaces are written, and the
        /// counter becomes 3 + 10 = 13. An empty sequence writes the label and a newline.
        /// </summary>
        private void addItemsSeparatedByComma<T>(string label, IEnumerable<T> items, StringBuilder sb)
        {
            sb.Append(label);
            int charsPerLineCounter = label.Length;
            int counter = 0;
            // items is enumerated twice, once here and once by the foreach, so a LINQ Select
            // passed in runs its projection twice.
            int totalItemsCount = items.Count();
            foreach(T item in items)
            {
                // Strings are used as they are, so callers pass pre-formatted text such as quoted
                // coordinate tuples; any other item, such as an Id or a knot value, is formatted
                // with _decimalFormat.
                string toAppend = item as string ?? item.ToInvariantString(_decimalFormat);
                if(charsPerLineCounter + toAppend.Length > _maxNumberOfCharsPerLine)
                {
                    sb.AppendLine();
                    sb.Append("   ");
                    charsPerLineCounter = 3;
                }
                // The last item gets no trailing separator; this relies on the count taken above
                // matching the foreach.
                if (counter == totalItemsCount - 1)
                {
                    sb.AppendFormat("{0}", toAppend);
                }
                else
                {
                    sb.AppendFormat("{0}, ", toAppend);
                }

                charsPerLineCounter += toAppend.Length + 2;
                counter++;
            }
            sb.AppendLine();
        }

        /// <summary>
        /// Pairs each segment curve with the orientation at the same index, writing "id-1" for true
        /// and "id-0" for false. SegmentOrientations therefore needs at least as many entries as
        /// SegmentCurves. Segment vertex Ids follow on their own line.
        /// </summary>
        private void addSegmentsAndOrientation(CcCompoundCurve curve, StringBuilder sb)
        {
            List<string> segmentCurveOrientationStrings = new List<string>();
            for (int i = 0; i < curve.SegmentCurves.Count; i++)
            {
                var segmentCurve = curve.SegmentCurves[i];
                var segmentOrientation = curve.SegmentOrientations[i];
                segmentCurveOrientationStrings.Add(
                    $"{segmentCurve.Id}-{(segmentOrientation ? "1" : "0")}"
                    );
            }
            addItemsSeparatedByComma("Segment curves & orient.: ", segmentCurveOrientationStrings, sb);
            addItemsSeparatedByComma(
                "Segment vertices: ",
                curve.SegmentVertices.Select(
                    v => v.Id
                    ),
                sb
                );
        }

        /// <summary>
        /// Writes end points and length for every curve, then details chosen by CcCurveType, then
        /// extra links that only GmSimpleCurve has. simpleCurve is null for other curve classes,
        /// and those extras are skipped.
        /// </summary>
        private void setupCurveInfo(GmCurve curve, StringBuilder sb)
        {
            GmSimpleCurve simpleCurve = curve as GmSimpleCurve;

            sb.FormatAppendLine(
                "Start & end points: {0}, {1}",
                curve.StartPoint.Id,
                curve.EndPoint.Id
                );

            // Parent surfaces are listed only for simple curves that have at least one.
            if (simpleCurve is not null && simpleCurve.ParentSurfaces.Count() > 0)
            {
                addItemsSeparatedByComma(
                    "Parent surfaces: ",
                    ((GmSimpleCurve)curve).ParentSurfaces.Select(s => s.Id),
                    sb
                    );
            }

            sb.FormatAppendLine(
                "Length: {0}",
                curve.Length.ToInvariantString(_decimalFormat)
                );
            // Each case casts to the class that matches the curve type; a curve whose type value
            // and class disagree throws InvalidCastException.
            switch (curve.CcCurveType)
            {
                case CcCurveType.Circle:
                    GmCircleCurve circleCurve = (GmCircleCurve)curve;
                    sb.FormatAppendLine(
                        "Radius: {0}",
                        circleCurve.Radius.ToInvariantString(_decimalFormat)
                        );
                    break;
                case CcCurveType.CircularArc:
                    GmCircularArcCurve circularArcCurve = (GmCircularArcCurve)curve;
                    sb.FormatAppendLine(
                        "Radius: {0}",
                        circularArcCurve.Radius.ToInvariantString(_decimalFormat)
                        );
                    sb.FormatAppendLine(
                        "Angle: {0}°",
                        circularArcCurve.CcCircularArcCurve.AngleDegrees.ToInvariantString(_decimalFormat)
                        );
                    sb.FormatAppendLine(
                        "Center: ({0}, {1}, {2})",
                        circularArcCurve.CcCircularArcCurve.CircularArc.Center.X.ToInvariantString(_decimalFormat),
                        circularArcCurve.CcCircularArcCurve.CircularArc.Center.Y.ToInvariantString(_decimalFormat),
                        circularArcCurve.CcCircularArcCurve.CircularArc.Center.Z.ToInvariantString(_decimalFormat)
                        );
                    sb.FormatAppendLine(
                        "Domain: ({0}, {1})",
                        circularArcCurve.CcCircularArcCurve.Domain.T0.ToInvariantString(_decimalFormat),
                        circularArcCurve.CcCircularArcCurve.Domain.T1.ToInvariantString(_decimalFormat)
                        );
                    break;
                case CcCurveType.Ellipse:
                    GmEllipseCurve ellipse = (GmEllipseCurve)curve;
                    sb.FormatAppendLine(
                            "Semiaxis X: {0}",
                            ellipse.SemiaxisX.ToInvariantString(_decimalFormat)
                            );
                    sb.FormatAppendLine(
                            "Semiaxis Y: {0}",
                            ellipse.SemiaxisY.ToInvariantString(_decimalFormat)
                            );
                    break;
                case CcCurveType.EllipticArc:
                    GmEllipticArcCurve ellipticArc = (GmEllipticArcCurve)curve;
                    sb.FormatAppendLine(
                            "Semiaxis X: {0}",
                            ellipticArc.SemiaxisX.ToInvariantString(_decimalFormat)
                            );
                    sb.FormatAppendLine(
                            "Semiaxis Y: {0}",
                            ellipticArc.SemiaxisY.ToInvariantString(_decimalFormat)
                            );
                    break;
                case CcCurveType.Spiral:
                    // Spiral curves, like Unknown and unlisted types below, throw. The exception
                    // leaves the predicate before the cursor message is set.
                    throw new NotImplementedException();
                case CcCurveType.NurbsCurve:
                    GmNurbsCurve nurbsCurve = (GmNurbsCurve)curve;
                    sb.FormatAppendLine(
                            "Is planar: {0}",
                            nurbsCurve.IsPlanar
                            );
                    sb.FormatAppendLine(
                            "Degree: {0}",
                            nurbsCurve.CcNurbsCurve.Degree
                            );
                    addItemsSeparatedByComma(
                        "Knot vector: ",
                        nurbsCurve.CcNurbsCurve.Knots,
                        sb
                        );
                    // Each control point becomes a quoted "(x, y, z, weight)" string, so
                    // addItemsSeparatedByComma uses it as it is and never wraps inside a point.
                    List<string> nurbsControlPointStrings = new List<string>();
                    foreach (CcControlPoint nurbsControlPoint in nurbsCurve.CcNurbsCurve.ControlPoints)
                    {
                        nurbsControlPointStrings.Add(
                            $"\"({nurbsControlPoint.X.ToInvariantString(_decimalFormat)}, " +
                            $"{nurbsControlPoint.Y.ToInvariantString(_decimalFormat)}, " +
                            $"{nurbsControlPoint.Z.ToInvariantString(_decimalFormat)}, " +
                            $"{nurbsControlPoint.Weight.ToInvariantString(_decimalFormat)})\""
                            );
                    }
                    addItemsSeparatedByComma(
                        $"Control points ({nurbsControlPointStrings.Count}): ",
                        nurbsControlPointStrings,
                        sb
                        );
                    break;
                case CcCurveType.Polycurve:
                    GmPolyCurve polyCurve = (GmPolyCurve)curve;

                    // Polycurves show only their segments and orientations.
                    addSegmentsAndOrientation(polyCurve.CcPolyCurve, sb);

                    break;
                case CcCurveType.Polyline:
                    GmPolylineCurve polyline = (GmPolylineCurve)curve;

                    // Polylines show segments first, then the vertex coordinates as quoted tuples.
                    addSegmentsAndOrientation(polyline.CcPolylineCurve, sb);
                    
                    List<string> polylineVertexStrings = new List<string>();
                    foreach (var vertex in polyline.CcPolylineCurve.Polyline)
                    {
                        polylineVertexStrings.Add(
                            $"\"({vertex.X.ToInvariantString(_decimalFormat)}, " +
                            $"{vertex.Y.ToInvariantString(_decimalFormat)}, " +
                            $"{vertex.Z.ToInvariantString(_decimalFormat)})\""
                            );
                    }
                    addItemsSeparatedByComma($"Polyline vertices ({polyline.CcPolylineCurve.Polyline.Count}):", polylineVertexStrings, sb);
                    break;
                case CcCurveType.RoundedPolyline:
                    GmRoundedPolylineCurve roundedPolyline = (GmRoundedPolylineCurve)curve;
                    
                    addSegmentsAndOrientation(roundedPolyline.CcRoundedPolylineCurve, sb);

                    List<string> rPolylineVertexStrings = new List<string>();
                    foreach (var vertex in roundedPolyline.CcRoundedPolylineCurve.Polyline)
                    {
                        rPolylineVertexStrings.Add(
                            $"\"({vertex.X.ToInvariantString(_decimalFormat)}, " +
                            $"{vertex.Y.ToInvariantString(_decimalFormat)}, " +
                            $"{vertex.Z.ToInvariantString(_decimalFormat)})\""
                            );
                    }
                    addItemsSeparatedByComma(
                        $"Polyline vertices ({roundedPolyline.CcRoundedPolylineCurve.Polyline.Count}):", 
                        rPolylineVertexStrings, 
                        sb
                        );

                    // Radii appear only for a rounded polyline: the per-vertex list when Radiuses
                    // is set, otherwise the single Radius value.
                    if (roundedPolyline.CcRoundedPolylineCurve.IsRounded)
                    {
                        if (roundedPolyline.CcRoundedPolylineCurve.Radiuses != null)
                        {
                            addItemsSeparatedByComma(
                                $"Radiuses ({roundedPolyline.CcRoundedPolylineCurve.Radiuses.Count}):", 
                                roundedPolyline.CcRoundedPolylineCurve.Radiuses, 
                                sb
                                );
                        }
                        else
                        {
                            sb.FormatAppendLine(
                                "Radius: {0}",
                                roundedPolyline.CcRoundedPolylineCurve.Radius.ToInvariantString(_decimalFormat)
                                );
                        }
                    }
                    break;
                case CcCurveType.Unknown:
                default:
                    throw new NotImplementedException();
                // Lines and polygons add nothing beyond the general curve lines.
                case CcCurveType.Line:
                case CcCurveType.Polygon:
                    break;
            }

            // Interface, spring and beam vector links exist only on simple curves, and each is
            // written only when set.
            if (simpleCurve is not null)
            {
                if (simpleCurve.ParentInterface is not null)
                {
                    sb.FormatAppendLine(
                        "Parent interface 2d: {0}",
                        simpleCurve.ParentInterface.Id
                        );
                }

                if (simpleCurve.SpringType is not null)
                {
                    sb.FormatAppendLine(
                        "Spring type: {0}",
                        simpleCurve.SpringType.Id
                        );
                }

                if (simpleCurve.HasBeamVector)
                {
                    sb.FormatAppendLine(
                        "Beam vector V3: {0}",
                        simpleCurve.BeamVectorV3Text
                        );
                }
            }
        }

        /// <summary>
        /// Writes boundary, parent and hole links, then general measures (brep type, bound type,
        /// area, bounding box, centroid, normal), then details by surface type, then parent solids,
        /// spring type and shell vector data.
        /// </summary>
        private void setupSurfaceInfo(GmSurface surface, StringBuilder sb)
        {
            List<string> edgeStrings = new List<string>();
            int edgeOrientationIndex = 0;
            // EdgesOrientations is read by a running index, so it must hold an entry for each edge
            // in the same order.
            foreach (var edge in surface.OuterBoundary.Edges)
            {
                edgeStrings.Add(
                    $"{edge.Id}-{(surface.OuterBoundary.EdgesOrientations[edgeOrientationIndex] ? "1" : "0")}"
                    );
                edgeOrientationIndex++;
            }
            addItemsSeparatedByComma($"Edges & orient. ({surface.OuterBoundary.Edges.Count}): ", edgeStrings, sb);
            if (surface.ParentSolids.Count() > 0)
            {
                addItemsSeparatedByComma(
                    "Parent solids: ",
                    surface.ParentSolids.Select(s => s.Id),
                    sb
                    );
            }
            if (surface.HasHoleSurfaces)
            {
                addItemsSeparatedByComma(
                    $"Hole surfaces ({surface.HoleSurfaces.Count()}): ", 
                    surface.HoleSurfaces.Select(h => h.Id), 
                    sb
                    );
            }
            // Trim surfaces also name the background surface they are cut from.
            if (surface is GmTrimSurface)
            {
                sb.FormatAppendLine(
                        "Trim background surface: {0}",
                        (surface as GmTrimSurface)!.BackgroundSurface.Id
                        );
            }
            sb.FormatAppendLine(
                "Brep type: {0}" ,
                surface.CcSurface.SurfaceBrep.SurfaceBrepType.ToString()
                );
            sb.FormatAppendLine(
                "Bound type: {0}", 
                surface.BoundType
                );
            sb.FormatAppendLine(
                "Area: {0}", 
                surface.Area.ToInvariantString(_decimalFormat)
                );
            sb.FormatAppendLine(
                "Bounding box: {0}", 
                surface.BoundingBox.ToString()
                );
            sb.FormatAppendLine(
                "Centroid: {0}", 
                surface.CenterPoint.ToInvariantString()
                );
            sb.FormatAppendLine(
                "Normal at centroid: {0}", 
                surface.CcSurface.NormalAtCentroid.ToString()
                );

            // Polygonal surfaces and unknown surface types show only the general lines above.
            switch (surface.CcSurface.SurfaceType)
            {
                case CcSurfaceType.Circular:
                    GmCircularSurface circularSurface = (GmCircularSurface)surface;
                    sb.FormatAppendLine(
                        "Base curve: {0}",
                        circularSurface.BaseCurve.Id
                        );
                    break;
                case CcSurfaceType.Elliptic:
                    GmEllipticSurface ellipticSurface = (GmEllipticSurface)surface;
                    sb.FormatAppendLine(
                        "Base curve: {0}",
                        ellipticSurface.BaseCurve.Id
                        );
                    break;
                case CcSurfaceType.Extruded:
                    GmExtrudedSurface extrudedSurface = (GmExtrudedSurface)surface;
                    sb.FormatAppendLine(
                        "Base curve: {0}",
                        extrudedSurface.BaseCurve.Id
                        );
                    sb.FormatAppendLine(
                        "Extrusion vector: {0}, {1}, {2}",
                        extrudedSurface.ExtrusionVector.X.ToInvariantString(_decimalFormat),
                        extrudedSurface.ExtrusionVector.Y.ToInvariantString(_decimalFormat),
                        extrudedSurface.ExtrusionVector.Z.ToInvariantString(_decimalFormat)
                        );
                    break;
                case CcSurfaceType.Nurbs:
                    GmNurbsSurface nurbsSurface = (GmNurbsSurface)surface;
                    // Evaluates the surface at parameters (0,0), (1,0) and (0,1). The edges that
                    // join the first point to each of the other two are reported as the origin
                    // curves.
                    CcPoint3d originPoint = nurbsSurface.CcNurbsSurface.PointAt(0.0, 0.0);
                    CcPoint3d firstPoint = nurbsSurface.CcNurbsSurface.PointAt(1.0, 0.0);
                    CcPoint3d secondPoint = nurbsSurface.CcNurbsSurface.PointAt(0.0, 1.0);

                    // An edge matches when each of its ends lies at either firstPoint or
                    // originPoint, in either order. The origin test uses
                    // CcSettings.CoordinateTolerance, while the firstPoint test uses EpsilonEquals
                    // without a tolerance argument; the second search below does the same with
                    // secondPoint.
                    GmSimpleCurve firstAlignedCurve = nurbsSurface.OuterBoundary.Edges.FirstOrDefault(
                        e =>
                            (e.StartPoint.Location.EpsilonEquals(firstPoint) || e.StartPoint.Location.EpsilonEquals(originPoint, CcSettings.CoordinateTolerance))
                            &&
                            (e.EndPoint.Location.EpsilonEquals(firstPoint) || e.EndPoint.Location.EpsilonEquals(originPoint, CcSettings.CoordinateTolerance))
                        );
                    GmSimpleCurve secondAlignedCurve = nurbsSurface.OuterBoundary.Edges.FirstOrDefault(
                        e =>
                            (e.StartPoint.Location.EpsilonEquals(secondPoint) || e.StartPoint.Location.EpsilonEquals(originPoint, CcSettings.CoordinateTolerance))
                            &&
                            (e.EndPoint.Location.EpsilonEquals(secondPoint) || e.EndPoint.Location.EpsilonEquals(originPoint, CcSettings.CoordinateTolerance))
                        );

                    sb.FormatAppendLine(
                        "Origin point: {0}",
                        originPoint
                        );
                    // The origin curves line is written only when both edges are found.
                    if (firstAlignedCurve != null && secondAlignedCurve != null)
                    {
                        sb.FormatAppendLine(
                            "Origin curves: {0}, {1}",
                            firstAlignedCurve.Id,
                            secondAlignedCurve.Id
                            );
                    }
                    sb.FormatAppendLine(
                        "Degree U, V : {0}, {1}",
                        nurbsSurface.CcNurbsSurface.DegreeU,
                        nurbsSurface.CcNurbsSurface.DegreeV
                        );
                    addItemsSeparatedByComma(
                        "Knot vector U: ",
                        nurbsSurface.CcNurbsSurface.KnotsU,
                        sb
                        );
                    addItemsSeparatedByComma(
                        "Knot vector V: ",
                        nurbsSurface.CcNurbsSurface.KnotsV,
                        sb
                        );
                    List<string> nurbsControlPointStrings = new List<string>();
                    foreach (CcControlPoint nurbsControlPoint in nurbsSurface.CcNurbsSurface.ControlPoints)
                    {
                        nurbsControlPointStrings.Add(
                            $"\"({nurbsControlPoint.X.ToInvariantString(_decimalFormat)}, " +
                            $"{nurbsControlPoint.Y.ToInvariantString(_decimalFormat)}, " +
                            $"{nurbsControlPoint.Z.ToInvariantString(_decimalFormat)}, " +
                            $"{nurbsControlPoint.Weight.ToInvariantString(_decimalFormat)})\" "
                            );
                    }
                    // The label gives the control point counts in U and V rather than the total.
                    addItemsSeparatedByComma(
                        $"Control points ({nurbsSurface.CcNurbsSurface.ControlPointsCountU}, {nurbsSurface.CcNurbsSurface.ControlPointsCountV}): ",
                        nurbsControlPointStrings,
                        sb
                        );
                    break;
                // Polygonal and hole surfaces add no type-specific lines.
                case CcSurfaceType.Polygonal:
                case CcSurfaceType.Hole:
                    break;
                case CcSurfaceType.Revolved:
                    // Revolved surfaces show the angle and the axis as a position and a direction.
                    GmRevolvedSurface revolvedSurface = (GmRevolvedSurface)surface;
                    sb.FormatAppendLine(
                        "Rotation angle: {0}",
                        revolvedSurface.Angle.ToInvariantString(_decimalFormat)
                        );
                    sb.FormatAppendLine(
                        "Rotation axis origin: {0}, {1}, {2}",
                        revolvedSurface.AxisOfRevolution.Position.X.ToInvariantString(_decimalFormat),
                        revolvedSurface.AxisOfRevolution.Position.Y.ToInvariantString(_decimalFormat),
                        revolvedSurface.AxisOfRevolution.Position.Z.ToInvariantString(_decimalFormat)
                        );
                    sb.FormatAppendLine(
                        "Rotation axis direction: {0}, {1}, {2}",
                        revolvedSurface.AxisOfRevolution.Direction.X.ToInvariantString(_decimalFormat),
                        revolvedSurface.AxisOfRevolution.Direction.Y.ToInvariantString(_decimalFormat),
                        revolvedSurface.AxisOfRevolution.Direction.Z.ToInvariantString(_decimalFormat)
                        );
                    break;
                case CcSurfaceType.Ruled:
                    GmRuledSurface ruledSurface = (GmRuledSurface)surface;
                    sb.FormatAppendLine(
                        "Ruled type: {0}",
                        ruledSurface.CcRuledSurface.SurfaceBrep.SurfaceBrepType
                        );
                    sb.FormatAppendLine(
                        "First curve directrix: {0}",
                        ruledSurface.CcRuledSurface.FirstDirectrix.Id
                        );
                    sb.FormatAppendLine(
                        "Second curve directrix: {0}",
                        ruledSurface.CcRuledSurface.SecondDirectrix.Id
                        );

                    break;
                case CcSurfaceType.Unknown:
                default:
                    break;
            }
            // Parent beam and shell solids and the spring type are written only when set.
            if (surface.ParentBeamSolid != null)
            {
                sb.FormatAppendLine(
                        "Parent beam solid: {0}",
                        surface.ParentBeamSolid.Id
                        );
            }
            if (surface.ParentShellSolid != null)
            {
                sb.FormatAppendLine(
                        "Parent shell solid: {0}",
                        surface.ParentShellSolid.Id
                        );
            }
            if (surface.SpringType != null)
            {
                sb.FormatAppendLine(
                        "Spring type: {0}",
                        surface.SpringType.Id
                        );
            }
            // The three shell vector lines are written together, and only when the surface has a
            // shell vector.
            if (surface.HasShellVector)
            {
                sb.FormatAppendLine(
                    "Shell vector V1 def: {0}",
                    surface.ShellVectorV1Def
                    );
                sb.FormatAppendLine(
                    "Shell vector V1: {0}",
                    surface.ShellVectorV1Text
                    );
                sb.FormatAppendLine(
                    "Shell orient. reversed: {0}",
                    surface.ShellOrientationReversed
                    );
            }
        }

        /// <summary>
        /// Lists faces with orientations, read by matching index from Faces and FacesOrientations,
        /// then bound type, any shell or beam reference surfaces, and V1/V3 vector data when the
        /// solid has beam or shell properties.
        /// </summary>
        private void setupSolidInfo(GmSolid solid, StringBuilder sb)
        {
            List<string> faceStrings = new List<string>();
            for (int i = 0; i < solid.OuterBoundary.Faces.Count; i++)
            {
                faceStrings.Add(
                    $"{solid.OuterBoundary.Faces[i].Id}-{(solid.OuterBoundary.FacesOrientations[i] ? "1" : "0")}"
                    );
            }
            addItemsSeparatedByComma($"Faces & orient. ({solid.OuterBoundary.Faces.Count}): ", faceStrings, sb);
            sb.FormatAppendLine(
                "Bound type: {0}",
                solid.BoundType
                );
            if (solid.ShellTopSurface != null)
            {
                sb.FormatAppendLine(
                    "Shell top surface: {0}",
                    solid.ShellTopSurface.Id
                    );
            }
            if (solid.BeamFrontSurface != null)
            {
                sb.FormatAppendLine(
                    "Beam front surface: {0}",
                    solid.BeamFrontSurface.Id
                    );
            }
            if (solid.BeamTopSurface != null)
            {
                sb.FormatAppendLine(
                    "Beam top surface: {0}",
                    solid.BeamTopSurface.Id
                    );
            }
            if (solid.HasBeamProperties || solid.HasShellProperties)
            {
                // When both flags are true the lines are labelled "Beam", since HasBeamProperties
                // is tested first.
                string elementType = solid.HasBeamProperties ? "Beam" : "Shell";
                sb.FormatAppendLine(
                    "{0} vector V1 def: {1}",
                    elementType,
                    solid.VectorV1Def
                    );
                sb.FormatAppendLine(
                    "{0} vector V1: {1}",
                    elementType,
                    solid.VectorV1Text
                    );
                sb.FormatAppendLine(
                    "{0} vector V3 def: {1}",
                    elementType,
                    solid.VectorV3Def
                    );
                sb.FormatAppendLine(
                    "{0} vector V3: {1}",
                    elementType,
                    solid.VectorV3Text
                    );
            }
        }

        /// <summary>
        /// Shows each bounding curve with its orientation in the same "id-1" or "id-0" form as
        /// segments and edges.
        /// </summary>
        private void setupInterface2dInfo(GmInterface2d interface2d, StringBuilder sb)
        {
            sb.FormatAppendLine(
                "First curve - orient.: {0}-{1}",
                interface2d.FirstCurve.Id,
                interface2d.FirstCurveOrientation ? "1" : "0"
                );
            sb.FormatAppendLine(
                "Second curve - orient.: {0}-{1}",
                interface2d.SecondCurve.Id,
                interface2d.SecondCurveOrientation ? "1" : "0"
                );
        }

        /// <summary>
        /// Same layout as the 2D interface, but for the two bounding surfaces.
        /// </summary>
        private void setupInterface3dInfo(GmInterface3d interface3d, StringBuilder sb)
        {
            sb.FormatAppendLine(
                "First surface - orient.: {0}-{1}",
                interface3d.FirstSurface.Id,
                interface3d.FirstSurfaceOrientation ? "1" : "0"
                ) ;
            sb.FormatAppendLine(
                "Second surface - orient.: {0}-{1}",
                interface3d.SecondSurface.Id,
                interface3d.SecondSurfaceOrientation ? "1" : "0"
                );
        }
        #endregion
    }
}
