using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProfileResource;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    internal static class XbimProfilesExtension
    {
        #region public methods of the class

        /// <summary>
        /// Returns the corresponding value for the specified IFC profile type enumeration.
        /// </summary>
        /// <param name="ifcType">Profile type as an enumeration.</param>
        internal static CcProfileResultingType ToCcResultingType(this IfcProfileTypeEnum ifcType)
        {
            // Note that resulting profiles can only be either area or curve types. 
            var resultingType = CcProfileResultingType.Area;
            // Every profile type other than CURVE, including AREA, maps to an area result.
            if (ifcType == IfcProfileTypeEnum.CURVE)
            {
                resultingType = CcProfileResultingType.Curve;
            }

            return resultingType;
        }

        /// <summary>
        /// In IFC there are basically 3 options to define an external profile:
        /// <para>1. IfcPolyline with at least 3 points. Returns the CCGL polygon.</para>
        /// <para>2. IfcIndexedPolyCurve, which can be a:</para>
        /// <para>   - Line of 2 points. Nothing to return.</para>
        /// <para>   - Polyline with more than 2 points. Returns the CCGL polygon.</para>
        /// <para>   - Complex polycurve with arc segments. Returns the CCGL outer polycurve.</para>
        /// <para>3. IfcCompositeCurve with segments (IfcCompositeCurveSegment) which can be either lines or arcs (IfcArcIndexPolyCurve).</para>
        /// </summary>
        /// <param name="ifcOuterCurve">The external profile curve.</param>
        internal static void GetProfileOuterGeometry(IIfcCurve ifcOuterCurve,
            out CcPolygon outerPoints, out List<CcSimpleCurve> outerCurves)
        {
            // Both outputs start as null, and at most one of them is set. The caller takes the
            // polygon when it is present and otherwise the curve list, and treats two nulls as a
            // boundary that cannot be imported.
            outerPoints = null;
            outerCurves = null;

            if (ifcOuterCurve is IIfcPolyline)
            {
                outerPoints = (ifcOuterCurve as IIfcPolyline).ToCcPolygon();
            }
            else if (ifcOuterCurve is IIfcIndexedPolyCurve)
            {
                IndexedPolyCurve indexedPolyCurve = new IndexedPolyCurve(ifcOuterCurve as IIfcIndexedPolyCurve);

                if (indexedPolyCurve == null)
                {
                    return;
                }

                // Note that 2-points segments do not require creating a line. 
                if (indexedPolyCurve.IsLine)
                {
                    return;
                }

                // Straight-only indexed curves become a polygon rather than a curve list, so the
                // caller uses the polygon overload of the profile factory.
                if (indexedPolyCurve.IsPolyline)
                {
                    outerPoints = new CcPolygon(indexedPolyCurve.Points);
                    return;
                }

                CcCurve outerPolyCurve = indexedPolyCurve.ToCcCurve();
                // Only a compound result gives separate segments. Any other curve type leaves both
                // outputs null.
                if (outerPolyCurve != null && outerPolyCurve is CcCompoundCurve)
                {
                    outerCurves = (outerPolyCurve as CcCompoundCurve).SegmentCurves;

                    // Ensure that there are not more than 2 parents for each vertex.
                    List<CcGeometryBase> toRemove = new List<CcGeometryBase>();
                    // A vertex of the compound curve may also list the compound curve itself as a
                    // parent, besides the two segments that meet at it. Only simple-curve parents
                    // are kept, so each vertex ends up tied to the segments alone, and the
                    // segments can be handed to the profile without the compound curve that
                    // produced them.
                    foreach (CcPoint vertex in (outerPolyCurve as CcCompoundCurve).SegmentVertices)
                    {
                        // The removal list is reused for every vertex and must be cleared first,
                        // or parents collected for an earlier vertex would be removed from this
                        // one too.
                        toRemove.Clear();
                        foreach (CcGeometryBase parent in vertex.Parents)
                        {
                            if (!(parent is CcSimpleCurve))
                            {
                                toRemove.Add(parent);
                            }
                        }

                        // Parents are removed in a second pass because removing them while looping
                        // over vertex.Parents would change the collection being enumerated, which
                        // throws during enumeration.
                        foreach (CcGeometryBase parent in toRemove)
                        {
                            vertex.RemoveParent(parent);
                        }
                    }
                }
            }
            else if (ifcOuterCurve is IIfcCompositeCurve)
            {
                CcCompoundCurve outerPolyCurve = (ifcOuterCurve as IIfcCompositeCurve).ToCcPolyCurve();

                if (outerPolyCurve != null)
                {
                    outerCurves = outerPolyCurve.SegmentCurves;

                    // Ensure that there are not more than 2 parents for each vertex.
                    List<CcGeometryBase> toRemove = new List<CcGeometryBase>();
                    // Same parent clean-up as for the indexed poly curve: only simple-curve
                    // parents stay, so each vertex is shared just by the segments on either side
                    // of it.
                    foreach (CcPoint vertex in outerPolyCurve.SegmentVertices)
                    {
                        toRemove.Clear();
                        foreach (CcGeometryBase parent in vertex.Parents)
                        {
                            if (!(parent is CcSimpleCurve))
                            {
                                toRemove.Add(parent);
                            }
                        }

                        foreach (CcGeometryBase parent in toRemove)
                        {
                            vertex.RemoveParent(parent);
                        }
                    }
                }
                else
                {
                    System.Diagnostics.Debugger.Break();
                    return;
                }
            }
            else
            {
                // Curve types other than polylines, indexed poly curves and composite curves are
                // not converted, so both outputs remain null.
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// In IFC there are basically 3 options to define a hole profile:
        /// <para>1. IfcPolyline with 3 or more than 3 points.</para>
        /// <para>2. IfcIndexedPolyCurve, however, for holes it only makes sense for:</para>
        /// <para>   - Polyline with 3 or more than 3 points.</para>
        /// <para>   - Complex polycurve with arc segments. Returns the list of curve segments.</para>
        /// <para>3. IfcCompositeCurve with segments (IfcCompositeCurveSegment) which can be either lines or arcs (IfcArcIndexPolyCurve).</para>
        /// </summary>
        /// <param name="ifcHoleCurve">The internal profile curve.</param>
        internal static void GetProfileHoleGeometry(IIfcCurve ifcHoleCurve, out List<CcSimpleCurve> holeCurves)
        {
            // Stays null when the hole curve is a two-point line or an unsupported type, or when
            // the conversion fails. The caller then rejects the profile.
            holeCurves = null;
            if (ifcHoleCurve is IIfcPolyline)
            {
                // Create a CCGL curve from the polyline instead of using the ToCcCurve method below, 
                // which will return a polygon (the result is the same, but is interpreted as a line). 
                CcPolylineCurve polyline = (ifcHoleCurve as IIfcPolyline).ToCcPolylineCurve();
                if (polyline != null)
                {
                    holeCurves = polyline.SegmentCurves;
                    // The segments are returned without their polyline, so each vertex is detached
                    // from the polyline to leave it owned only by its segments.
                    foreach (CcPoint vertex in polyline.SegmentVertices)
                    {
                        vertex.RemoveParent(polyline);
                    }
                }
                else
                {
                    System.Diagnostics.Debugger.Break();
                    return;
                }
            }
            else if (ifcHoleCurve is IIfcIndexedPolyCurve)
            {
                IndexedPolyCurve indexedPolyCurve = new IndexedPolyCurve(ifcHoleCurve as IIfcIndexedPolyCurve);

                if (indexedPolyCurve == null)
                {
                    return;
                }

                // Note that 2-points segments do not require creating a line. 
                if (indexedPolyCurve.IsLine)
                {
                    return;
                }

                if (indexedPolyCurve.IsPolyline)
                {
                    // As for an IfcPolyline hole, each vertex is detached from the polyline that
                    // carried the segments.
                    CcCompoundCurve holePolyline = indexedPolyCurve.ToCcCurve() as CcCompoundCurve;
                    holeCurves = holePolyline?.SegmentCurves;
                    holePolyline?.SegmentVertices.ForEach(vertex => vertex.RemoveParent(holePolyline));
                    return;
                }

                CcCurve holePolyCurve = indexedPolyCurve.ToCcCurve();
                if (holePolyCurve != null && holePolyCurve is CcCompoundCurve)
                {
                    holeCurves = (holePolyCurve as CcCompoundCurve).SegmentCurves;

                    // Each vertex is detached only from this compound curve, not from every
                    // non-simple parent as for the outer boundary.
                    foreach (CcPoint vertex in (holePolyCurve as CcCompoundCurve).SegmentVertices)
                    {
                        vertex.RemoveParent(holePolyCurve);
                    }
                }
            }
            else if (ifcHoleCurve is IIfcCompositeCurve)
            {
                CcCompoundCurve holePolyCurve = (ifcHoleCurve as IIfcCompositeCurve).ToCcPolyCurve();
                if (holePolyCurve != null)
                {
                    holeCurves = holePolyCurve.SegmentCurves;

                    // Same detaching as above, leaving the segments as the only parents of their
                    // vertices.
                    foreach (CcPoint vertex in holePolyCurve.SegmentVertices)
                    {
                        vertex.RemoveParent(holePolyCurve);
                    }
                }
                else
                {
                    System.Diagnostics.Debugger.Break();
                    return;
                }
            }
            else
            {
                // Unsupported hole curve types leave the output null.
                System.Diagnostics.Debugger.Break();
            }
        }

        #endregion

        #region profile definition methods

        /// <summary>
        /// Creates a CCGL arbitrary closed profile with a specified outer curve from an IFC Arbitrary Closed Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Arbitrary Closed Profile Definition.</param>
        internal static CcArbitraryClosedProfile ToCcProfile(this IIfcArbitraryClosedProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            // Without an outer curve there is nothing to build, so null is returned here without
            // writing to the log.
            if (ifcProfile.OuterCurve == null)
            {
                return null;
            }

            CcArbitraryClosedProfile ccProfile = null;
            // The entity label identifies the IFC instance in the log, so a failed profile can be
            // found in the source model.
            var msg = String.Format("IfcArbitraryClosedProfileDef profile ID={0} cannot be imported", ifcProfile.EntityLabel);

            // The curve of the outer boundary. We can only retrieve the points of the polyline.
            CcPolygon outerPoints;
            List<CcSimpleCurve> outerCurves;
            GetProfileOuterGeometry(ifcProfile.OuterCurve, out outerPoints, out outerCurves);

            // The polygon is checked first. GetProfileOuterGeometry sets at most one of the two
            // outputs, so the order only decides which factory overload is used.
            if (outerPoints != null)
            {
                ccProfile = CcArbitraryClosedProfile.Create(
                    ifcProfile.ProfileType.ToCcResultingType(),
                    outerPoints,
                    ifcProfile.ProfileName);
            }
            else if (outerCurves != null)
            {
                ccProfile = CcArbitraryClosedProfile.Create(
                    ifcProfile.ProfileType.ToCcResultingType(),
                    outerCurves,
                    ifcProfile.ProfileName);
            }
            else
            {
                // This branch logs twice: once here for the missing boundary, and again below
                // because the profile is still null.
                Settings.ActiveState.Log.Error(msg, "Outer curve is either invalid or null.");
                System.Diagnostics.Debugger.Break();
            }

            // A null profile at this point means either that no boundary was found or that the
            // geometry library refused to create one. The library's collected error details are
            // added to the log to tell the two apart.
            if (ccProfile == null)
            {
                string errMsg = CcMessageLog.BatchErrorDetails();
                Settings.ActiveState.Log.Error(msg, "CCGL: " + errMsg);
                System.Diagnostics.Debugger.Break();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL arbitrary profile with voids from an IFC Arbitrary Profile Definition With Voids.
        /// </summary>
        /// <param name="ifcProfile">IFC Arbitrary Profile Definition With Voids.</param>
        internal static CcArbitraryProfileWithVoids ToCcProfile(this IIfcArbitraryProfileDefWithVoids ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            if (ifcProfile.OuterCurve == null)
            {
                return null;
            }

            // A profile with voids but no inner curves is rejected and returns null. It is not
            // converted to a closed profile instead.
            if (ifcProfile.InnerCurves == null || !ifcProfile.InnerCurves.Any())
            {
                return null;
            }

            // The curve of the outer boundary. We can only retrieve the points of the polyline.
            CcPolygon outerPoints;
            List<CcSimpleCurve> outerCurves;
            GetProfileOuterGeometry(ifcProfile.OuterCurve, out outerPoints, out outerCurves);

            // List of the curves for each hole, identified by their IfcCurves.
            List<List<CcSimpleCurve>> holeCurves = new List<List<CcSimpleCurve>>();
            // One entry is added per inner curve, in input order. An inner curve that cannot be
            // converted rejects the profile, as an outer boundary that cannot be converted does.
            foreach (IIfcCurve innerCurve in ifcProfile.InnerCurves)
            {
                List<CcSimpleCurve> holeCurve;
                GetProfileHoleGeometry(innerCurve, out holeCurve);
                if (holeCurve == null)
                {
                    return null;
                }
                holeCurves.Add(holeCurve);
            }

            if (outerPoints != null)
            {
                return CcArbitraryProfileWithVoids.Create(
                    ifcProfile.ProfileType.ToCcResultingType(),
                    outerPoints,
                    holeCurves,
                    ifcProfile.ProfileName);
            }
            else if (outerCurves != null)
            {
                return CcArbitraryProfileWithVoids.Create(
                    ifcProfile.ProfileType.ToCcResultingType(),
                    outerCurves,
                    holeCurves,
                    ifcProfile.ProfileName);
            }

            // Both outer outputs null means the outer boundary could not be converted. Unlike the
            // closed profile, this case returns null without logging.
            return null;
        }

        /// <summary>
        /// Creates a CCGL arbitrary open profile from an IFC Arbitrary Open Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Arbitrary Open Profile Definition.</param>
        internal static CcArbitraryOpenProfile ToCcProfile(this IIfcArbitraryOpenProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            if (ifcProfile.Curve == null)
            {
                return null;
            }

            // Only ProfileType and ProfileName are passed to the constructor. The curve is set
            // afterwards and is not unit-scaled here.
            CcProfileResultingType resultingType = ifcProfile.ProfileType.ToCcResultingType();
            CcArbitraryOpenProfile ccProfile = new CcArbitraryOpenProfile(resultingType, ifcProfile.ProfileName)
            {
                Curve = (ifcProfile.Curve as IIfcCurve).ToCcCurve(),
            };

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL CenterLine profile from an IFC CenterLine Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC CenterLine Profile Definition.</param>
        internal static CcCenterLineProfile ToCcProfile(this IIfcCenterLineProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            if (ifcProfile.Curve == null)
            {
                return null;
            }

            // A zero or negative thickness gives no usable band around the centre line, so no
            // profile is created.
            if (ifcProfile.Thickness <= 0)
            {
                return null;
            }

            CcProfileResultingType resultingType = ifcProfile.ProfileType.ToCcResultingType();
            CcCenterLineProfile ccProfile = new CcCenterLineProfile(resultingType, ifcProfile.ProfileName)
            {
                Curve = (ifcProfile.Curve as IIfcCurve).ToCcCurve(),
                Thickness = ifcProfile.Thickness * IfcImportParams.LengthFactor
            };

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Asymmetric IShape profile from an IFC Asymmetric IShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Asymmetric IShape Profile Definition.</param>
        internal static CcAsymmetricIShapeProfile ToCcProfile(this IIfcAsymmetricIShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            // Every length is multiplied by LengthFactor to get project units. For example, a
            // width of 0.3 with a factor of 1000 becomes 300.
            double bottomFlangeWidth = ifcProfile.BottomFlangeWidth * IfcImportParams.LengthFactor;
            double overallDepth = ifcProfile.OverallDepth * IfcImportParams.LengthFactor;
            double webThickness = ifcProfile.WebThickness * IfcImportParams.LengthFactor;
            double bottomFlangeThickness = ifcProfile.BottomFlangeThickness * IfcImportParams.LengthFactor;
            // An absent optional radius becomes 0, meaning no fillet.
            double bottomFlangeFilletRadius = ifcProfile.BottomFlangeFilletRadius.HasValue ?
                ifcProfile.BottomFlangeFilletRadius.Value * IfcImportParams.LengthFactor : 0;
            double topFlangeWidth = ifcProfile.TopFlangeWidth * IfcImportParams.LengthFactor;
            // When the top flange thickness is omitted, the bottom flange thickness, already
            // scaled, is used instead.
            double topFlangeThickness = ifcProfile.TopFlangeThickness.HasValue ?
                ifcProfile.TopFlangeThickness.Value * IfcImportParams.LengthFactor : bottomFlangeThickness;

            // The constructor takes only the required dimensions. Optional radii and slopes are
            // set afterwards, once the position is known.
            CcAsymmetricIShapeProfile ccProfile = new CcAsymmetricIShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                bottomFlangeWidth,
                overallDepth,
                webThickness,
                bottomFlangeThickness,
                bottomFlangeFilletRadius,
                topFlangeWidth,
                topFlangeThickness,
                ifcProfile.ProfileName);

            // Position stays at the profile's default when the IFC placement is absent.
            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            ccProfile.TopFlangeFilletRadius = ifcProfile.TopFlangeFilletRadius.HasValue ?
                ifcProfile.TopFlangeFilletRadius.Value * IfcImportParams.LengthFactor : 0;
            ccProfile.BottomFlangeEdgeRadius = ifcProfile.BottomFlangeEdgeRadius.HasValue ?
                ifcProfile.BottomFlangeEdgeRadius.Value * IfcImportParams.LengthFactor : 0;
            ccProfile.TopFlangeEdgeRadius = ifcProfile.TopFlangeEdgeRadius.HasValue ?
                ifcProfile.TopFlangeEdgeRadius.Value * IfcImportParams.LengthFactor : 0;
            // Slopes are scaled by AngleFactor, not LengthFactor, since they are angles. An absent
            // slope becomes 0, meaning parallel flange faces.
            ccProfile.BottomFlangeSlope = ifcProfile.BottomFlangeSlope.HasValue ?
                ifcProfile.BottomFlangeSlope.Value * IfcImportParams.AngleFactor : 0;
            ccProfile.TopFlangeSlope = ifcProfile.TopFlangeSlope.HasValue ?
                ifcProfile.TopFlangeSlope.Value * IfcImportParams.AngleFactor : 0;

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Circle Hollow profile from an IFC Circle Hollow Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Circle Hollow Profile Definition.</param>
        internal static CcCircleHollowProfile ToCcProfile(this IIfcCircleHollowProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            // Radius and wall thickness are both scaled by the same LengthFactor, so their ratio
            // is kept.
            double radius = ifcProfile.Radius * IfcImportParams.LengthFactor;
            double wallThickness = ifcProfile.WallThickness * IfcImportParams.LengthFactor;

            CcCircleHollowProfile ccProfile = new CcCircleHollowProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                radius,
                wallThickness,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Circle profile from an IFC Circle Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Circle Profile Definition.</param>
        internal static CcCircleProfile ToCcProfile(this IIfcCircleProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double radius = ifcProfile.Radius * IfcImportParams.LengthFactor;

            CcCircleProfile ccProfile = new CcCircleProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                radius,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL CShape profile from an IFC CShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC CShape Profile Definition.</param>
        internal static CcCShapeProfile ToCcProfile(this IIfcCShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double depth = ifcProfile.Depth * IfcImportParams.LengthFactor;
            double width = ifcProfile.Width * IfcImportParams.LengthFactor;
            double wallThickness = ifcProfile.WallThickness * IfcImportParams.LengthFactor;
            double girth = ifcProfile.Girth * IfcImportParams.LengthFactor;

            CcCShapeProfile ccProfile = new CcCShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                depth,
                width,
                wallThickness,
                girth,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            // An absent internal fillet radius becomes 0, meaning sharp inner corners.
            ccProfile.InternalFilletRadius = ifcProfile.InternalFilletRadius.HasValue ?
                ifcProfile.InternalFilletRadius.Value * IfcImportParams.LengthFactor : 0;

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Ellipse profile from an IFC Ellipse Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Ellipse Profile Definition.</param>
        internal static CcEllipseProfile ToCcProfile(this IIfcEllipseProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            // Both semi-axes are scaled alike, so the ellipse keeps its proportions.
            double semiAxis1 = ifcProfile.SemiAxis1 * IfcImportParams.LengthFactor;
            double semiAxis2 = ifcProfile.SemiAxis2 * IfcImportParams.LengthFactor;

            CcEllipseProfile ccProfile = new CcEllipseProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                semiAxis1,
                semiAxis2,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL IShape profile from an IFC IShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC IShape Profile Definition.</param>
        internal static CcIShapeProfile ToCcProfile(this IIfcIShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            // The constructor receives width before depth. Keep this argument order if the calls
            // are changed.
            var width = ifcProfile.OverallWidth * IfcImportParams.LengthFactor;
            var depth = ifcProfile.OverallDepth * IfcImportParams.LengthFactor;
            var web = ifcProfile.WebThickness * IfcImportParams.LengthFactor;
            var flange = ifcProfile.FlangeThickness * IfcImportParams.LengthFactor;

            CcIShapeProfile ccProfile = new CcIShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                width,
                depth,
                web,
                flange,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            ccProfile.FilletRadius = ifcProfile.FilletRadius.HasValue ?
                ifcProfile.FilletRadius.Value * IfcImportParams.LengthFactor : 0;

            ccProfile.FlangeEdgeRadius = ifcProfile.FlangeEdgeRadius.HasValue ?
                ifcProfile.FlangeEdgeRadius.Value * IfcImportParams.LengthFactor : 0;

            // The flange slope is an angle, so it is converted with AngleFactor.
            ccProfile.FlangeSlope = ifcProfile.FlangeSlope.HasValue ? ifcProfile.FlangeSlope.Value * IfcImportParams.AngleFactor : 0;

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL LShape profile from an IFC LShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC LShape Profile Definition.</param>
        internal static CcLShapeProfile ToCcProfile(this IIfcLShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double depth = ifcProfile.Depth * IfcImportParams.LengthFactor;
            // When the width is omitted, the leg lengths are taken as equal and the scaled depth
            // is reused. For example, a depth of 0.1 with a factor of 1000 gives a width of 100.
            double width = ifcProfile.Width.HasValue ? ifcProfile.Width.Value * IfcImportParams.LengthFactor : depth;
            double thickness = ifcProfile.Thickness * IfcImportParams.LengthFactor;

            // Width is passed before depth here, although depth is computed first.
            CcLShapeProfile ccProfile = new CcLShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                width,
                depth,
                thickness,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            ccProfile.FilletRadius = ifcProfile.FilletRadius.HasValue ? ifcProfile.FilletRadius.Value * IfcImportParams.LengthFactor : 0;
            ccProfile.EdgeRadius = ifcProfile.EdgeRadius.HasValue ? ifcProfile.EdgeRadius.Value * IfcImportParams.LengthFactor : 0;
            // The leg slope is an angle, scaled by AngleFactor, and defaults to 0.
            ccProfile.LegSlope = ifcProfile.LegSlope.HasValue ? ifcProfile.LegSlope.Value * IfcImportParams.AngleFactor : 0;

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Rectangle Hollow profile from an IFC Rectangle Hollow Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Rectangle Hollow Profile Definition.</param>
        internal static CcRectangleHollowProfile ToCcProfile(this IIfcRectangleHollowProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double xDim = ifcProfile.XDim * IfcImportParams.LengthFactor;
            double yDim = ifcProfile.YDim * IfcImportParams.LengthFactor;
            double wallThickness = ifcProfile.WallThickness * IfcImportParams.LengthFactor;

            // Both fillet radii default to 0 when absent and are passed to the constructor, not
            // set afterwards.
            double innerFilletRadius = ifcProfile.InnerFilletRadius.HasValue ?
                ifcProfile.InnerFilletRadius.Value * IfcImportParams.LengthFactor : 0;
            double outerFilletRadius = ifcProfile.OuterFilletRadius.HasValue ?
                ifcProfile.OuterFilletRadius.Value * IfcImportParams.LengthFactor : 0;

            CcRectangleHollowProfile ccProfile = new CcRectangleHollowProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                xDim,
                yDim,
                wallThickness,
                innerFilletRadius,
                outerFilletRadius,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Rectangle profile from an IFC Rectangle Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Rectangle Profile Definition.</param>
        internal static CcRectangleProfile ToCcProfile(this IIfcRectangleProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double xDim = ifcProfile.XDim * IfcImportParams.LengthFactor;
            double yDim = ifcProfile.YDim * IfcImportParams.LengthFactor;

            CcRectangleProfile ccProfile = new CcRectangleProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                xDim,
                yDim,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL Rounded Rectangle profile from an IFC Rounded Rectangle Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC Rounded Rectangle Profile Definition.</param>
        internal static CcRoundedRectangleProfile ToCcProfile(this IIfcRoundedRectangleProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double xDim = ifcProfile.XDim * IfcImportParams.LengthFactor;
            double yDim = ifcProfile.YDim * IfcImportParams.LengthFactor;
            // The rounding radius is required by this IFC type, so it is scaled without a default.
            double radius = ifcProfile.RoundingRadius * IfcImportParams.LengthFactor;

            CcRoundedRectangleProfile ccProfile = new CcRoundedRectangleProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                xDim,
                yDim,
                radius,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL TShape profile from an IFC TShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC TShape Profile Definition.</param>
        internal static CcTShapeProfile ToCcProfile(this IIfcTShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double flangeWidth = ifcProfile.FlangeWidth * IfcImportParams.LengthFactor;
            double depth = ifcProfile.Depth * IfcImportParams.LengthFactor;
            double webThickness = ifcProfile.WebThickness * IfcImportParams.LengthFactor;
            double flangeThickness = ifcProfile.FlangeThickness * IfcImportParams.LengthFactor;

            // Arguments are passed in the order flange width, depth, web thickness, flange
            // thickness.
            CcTShapeProfile ccProfile = new CcTShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                flangeWidth,
                depth,
                webThickness,
                flangeThickness,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            ccProfile.FilletRadius = ifcProfile.FilletRadius.HasValue ?
                ifcProfile.FilletRadius.Value * IfcImportParams.LengthFactor : 0;

            ccProfile.FlangeEdgeRadius = ifcProfile.FlangeEdgeRadius.HasValue ?
                ifcProfile.FlangeEdgeRadius.Value * IfcImportParams.LengthFactor : 0;

            ccProfile.WebEdgeRadius = ifcProfile.WebEdgeRadius.HasValue ?
                ifcProfile.WebEdgeRadius.Value * IfcImportParams.LengthFactor : 0;

            // Web and flange slopes are angles, both scaled with AngleFactor and defaulting to 0.
            ccProfile.WebSlope = ifcProfile.WebSlope.HasValue ?
                ifcProfile.WebSlope.Value * IfcImportParams.AngleFactor : 0;

            ccProfile.FlangeSlope = ifcProfile.FlangeSlope.HasValue ?
                ifcProfile.FlangeSlope.Value * IfcImportParams.AngleFactor : 0;

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL UShape profile from an IFC UShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC UShape Profile Definition.</param>
        internal static CcUShapeProfile ToCcProfile(this IIfcUShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double flangeWidth = ifcProfile.FlangeWidth * IfcImportParams.LengthFactor;
            double depth = ifcProfile.Depth * IfcImportParams.LengthFactor;
            double webThickness = ifcProfile.WebThickness * IfcImportParams.LengthFactor;
            double flangeThickness = ifcProfile.FlangeThickness * IfcImportParams.LengthFactor;

            CcUShapeProfile ccProfile = new CcUShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                flangeWidth,
                depth,
                webThickness,
                flangeThickness,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            ccProfile.FilletRadius = ifcProfile.FilletRadius.HasValue ?
                ifcProfile.FilletRadius.Value * IfcImportParams.LengthFactor : 0;

            ccProfile.EdgeRadius = ifcProfile.EdgeRadius.HasValue ?
                ifcProfile.EdgeRadius.Value * IfcImportParams.LengthFactor : 0;

            ccProfile.FlangeSlope = ifcProfile.FlangeSlope.HasValue ?
                ifcProfile.FlangeSlope.Value * IfcImportParams.AngleFactor : 0;

            return ccProfile;
        }

        /// <summary>
        /// Creates a CCGL ZShape profile from an IFC ZShape Profile Definition.
        /// </summary>
        /// <param name="ifcProfile">IFC ZShape Profile Definition.</param>
        internal static CcZShapeProfile ToCcProfile(this IIfcZShapeProfileDef ifcProfile)
        {
            if (ifcProfile == null)
            {
                return null;
            }

            double depth = ifcProfile.Depth * IfcImportParams.LengthFactor;
            double flangeWidth = ifcProfile.FlangeWidth * IfcImportParams.LengthFactor;
            double webThickness = ifcProfile.WebThickness * IfcImportParams.LengthFactor;
            double flangeThickness = ifcProfile.FlangeThickness * IfcImportParams.LengthFactor;

            // The Z shape takes depth first and flange width second, the reverse of the T and U
            // shapes.
            CcZShapeProfile ccProfile = new CcZShapeProfile(
                ifcProfile.ProfileType.ToCcResultingType(),
                depth,
                flangeWidth,
                webThickness,
                flangeThickness,
                ifcProfile.ProfileName);

            if (ifcProfile.Position != null)
            {
                ccProfile.Position = ifcProfile.Position.ToCcPlane();
            }

            ccProfile.FilletRadius = ifcProfile.FilletRadius.HasValue ?
                ifcProfile.FilletRadius.Value * IfcImportParams.LengthFactor : 0;

            ccProfile.EdgeRadius = ifcProfile.EdgeRadius.HasValue ?
                ifcProfile.EdgeRadius.Value * IfcImportParams.LengthFactor : 0;

            return ccProfile;
        }

        #endregion
    }
}
