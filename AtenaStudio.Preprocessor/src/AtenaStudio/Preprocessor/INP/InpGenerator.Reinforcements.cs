/*
 * Produces the reinforcement part of the INP input text. AddReinforcedSolids runs first: it fills
 * the curve-to-host sets by testing each reinforcement curve against every surface (2D and
 * axisymmetric) or every solid (3D), and in axisymmetric space it maps point reinforcements to a
 * surface. CreateReinforcements then collects macro joint coordinates through
 * CreateReinforcementMacroJoints, writes the RE element types through WriteRETypes, and writes one
 * element group and one macro element for each reinforcement curve or point. Each macro element is
 * embedded in the group ranges of its hosts, which it looks up in the ElementType group
 * dictionaries. Those dictionaries must already be filled; a missing entry gives a "FROM ?? TO ??"
 * range and a logged error.
 */
#nullable disable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;

using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using MaterialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType;

namespace AtenaStudio.Preprocessor.INP;

public sealed partial class InpGenerator : ObservableObject
{
    #region private region

    /// <summary>
    /// Fills the curve-to-host maps with the surfaces (2D and axisymmetric) or solids (3D) that
    /// contain each reinforcement curve, and in axisymmetric space also maps reinforcement points
    /// to one surface. Only the value sets of existing keys are filled, so the maps must already hold
    /// every reinforcement curve id.
    /// </summary>
    private void AddReinforcedSolids(BackgroundWorker worker)
    {
        // 2D and axisymmetric spaces use surfaces as hosts; 3D uses solids.
        if (ProjectSettings.Instance.SpaceType == SpaceType.Atena2D || ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric)
        {
            var surfacesCount = DataCenter.Instance.GmSurfaces.Count;
            if (surfacesCount != 0)
            {
                var curvesCount = _reinforcedSurfaces.Count;
                // The number of curve and surface pairs sets the progress scale; for example, 4
                // curves and 5 surfaces give 20, so after 10 pairs the report is 50.
                var reqOperations = curvesCount * surfacesCount;
                var msg = "Detecting embedded surfaces by reinforcements";
                worker?.ReportProgress(0, msg);
                var cnt = 0;
                foreach (var surfaceItem in DataCenter.Instance.GmSurfaces)
                {
                    foreach (var curveId in _reinforcedSurfaces.Keys)
                    {
                        var curveAccess = DataCenter.Instance.GmCurves;
                        var curve = curveAccess[curveId];
                        // A curve is looked up by its id in GmCurves, so every key of the map must
                        // be an existing curve id.
                        var spaceCurve = surfaceItem.CcSurface.SurfaceMesh.GetCurveRelation(curve.CcCurve, CcSettings.CoordinateTolerance);
                        // Only the Inside relation adds the surface as a host, and a curve can
                        // collect several hosts.
                        if (spaceCurve == CurveRelation.Inside || spaceCurve == CurveRelation.Inside)
                        {
                            _reinforcedSurfaces[curveId].Add(surfaceItem.Id);
                        }

                        // report
                        cnt += 1;
                        // The cast to double keeps the division fractional; integer division would
                        // report 0 until the last pair.
                        worker?.ReportProgress((int)(100.0 * (cnt / (double)reqOperations)), msg);
                    }
                }
            }
        }
        else
        {
            var solidsCount = DataCenter.Instance.GmSolids.Count;
            // With no solids this returns at once, so the axisymmetric point section below is never
            // reached; that cannot happen here, because axisymmetric space takes the surface branch.
            if (solidsCount == 0)
                return;
            var curvesCount = _reinforcedSolids.Count;
            var reqOperations = curvesCount * solidsCount;
            var msg = "Detecting embedded solids by reinforcements";
            worker?.ReportProgress(0, msg);
            var cnt = 0;
            foreach (var solidItem in DataCenter.Instance.GmSolids)
            {
                foreach (var curveId in _reinforcedSolids.Keys)
                {
                    var curveAccess = DataCenter.Instance.GmCurves;
                    var curve = curveAccess[curveId];
                    // The test is the same as for surfaces, but against the solid mesh, and it
                    // fills the solid map.
                    var spaceCurve = solidItem.CcSolid.SolidMesh.GetCurveRelation(curve.CcCurve, CcSettings.CoordinateTolerance);
                    if (spaceCurve == CurveRelation.Inside || spaceCurve == CurveRelation.Inside)
                    {
                        _reinforcedSolids[curveId].Add(solidItem.Id);
                    }

                    // report
                    cnt += 1;
                    worker?.ReportProgress((int)(100.0 * ((double)cnt / reqOperations)), msg);
                }
            }
        }

        // Runs after the surface branch, because axisymmetric space never takes the solid branch.
        if (ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric)
        {
            // Point reinforcements
            var gmPoints = DataCenter.Instance.GmPoints
                .Where(c => c.ElementType != null && c.ElementType.ElementMainType == ElementMainType.REType);
            // With no point reinforcements the point map stays empty, as CreateReinforcementDictionaries
            // cleared it.
            if (gmPoints.Count() == 0)
                return;
            // gmPoints is a lazy query, so each Count() and foreach evaluates the filter over
            // GmPoints again.
            var reqOps = DataCenter.Instance.GmSurfaces.Count() * gmPoints.Count();
            var msg = "Detecting embedded surfaces by point reinforcements";
            worker?.ReportProgress(0, msg);
            // The point map is rebuilt from empty, so every entry comes from this pass.
            _reinforcementPoints.Clear();
            var processed = 0;
            foreach (var surface in DataCenter.Instance.GmSurfaces)
            {
                foreach (var gmPoint in gmPoints)
                {
                    var loc = gmPoint.CcPoint.Location;
                    var spacePointRelation = surface.CcSurface.SurfaceMesh.GetPointRelation(ref loc, CcSettings.CoordinateTolerance);
                    // Points on an edge or a vertex count as embedded as well. A later matching
                    // surface overwrites an earlier one, so a point that lies on a shared edge
                    // ends up mapped to the last matching surface in enumeration order.
                    switch (spacePointRelation)
                    {
                        case PointRelation.OnEdge:
                        case PointRelation.Inside:
                        case PointRelation.OnVertex:
                            _reinforcementPoints[gmPoint.Id] = surface.Id;
                            break;
                    }

                    processed++;
                    worker?.ReportProgress((int)(100.0 * (processed / (double)reqOps)), msg);
                }
            }
        }
    }

    /// <summary>
    /// Builds the id-sorted joint table from the (id, ptOffset) tuples of each reinforcement curve
    /// and from the point entities of circumferential bar types. For a repeated id, the first
    /// coordinate found is kept.
    /// </summary>
    private SortedDictionary<int, CcPoint3d> CreateReinforcementMacroJoints(BackgroundWorker worker)
    {
        const string msg = "Creating reinforcement macro joints";
        // The progress scale has one step for each curve entry and one for each circumferential
        // bar type.
        var number = _reinforcementCurves.Count + DataCenter.Instance.ElementTypes.RETypes.OfType<RECircumferentialBarType>().Count();
        worker?.ReportProgress(0, msg);

        var ret = new SortedDictionary<int, CcPoint3d>();
        var cnt = 0;
        foreach (var item in _reinforcementCurves)
        {
            foreach (var valueTuple in item.Value)
            {
                // A joint shared by two curves is added once, keeping the offset point of the
                // first curve that lists it.
                if (!ret.ContainsKey(valueTuple.id))
                {
                    ret.Add(valueTuple.id, valueTuple.ptOffset);
                }
            }

            cnt += 1;
            worker?.ReportProgress((int)(100.0 * (cnt / (double)number)), msg);
        }

        foreach (var reinf in DataCenter.Instance.ElementTypes.RETypes.OfType<RECircumferentialBarType>())
        {
            foreach (var segment in reinf.GeometryEntities.ToList())
            {
                // Circumferential bar entities are read as points, and their location is stored
                // without an offset.
                if (!ret.ContainsKey(segment.Id))
                    ret.Add(segment.Id, (segment as GmPoint).CcPoint.Location);
            }

            cnt += 1;
            worker?.ReportProgress((int)(100.0 * ((double)cnt / number)), msg);
        }

        return ret;
    }

    /// <summary>
    /// Returns the whole reinforcement text, or an empty string when there are no macro joints, in
    /// which case no title or types are written.
    /// </summary>
    private string CreateReinforcements(BackgroundWorker worker)
    {
        var sb = new StringBuilder();

        var reinfMacroJoints = CreateReinforcementMacroJoints(worker);
        if (reinfMacroJoints.Count == 0)
            return sb.ToString();

        sb.AppendLine(InsertTitle("Reinforcements definitions"));

        // Macro joint coordinates
        var msg = "Writing macro joint coordinates";
        worker?.ReportProgress(0, msg);
        sb.AppendLine("MACRO_JOINT COORDINATES");
        // 3D writes X Y Z for each joint; 2D and axisymmetric spaces write only X Y.
        if (ProjectSettings.Instance.SpaceType == SpaceType.Atena3D)
        {
            foreach (var c in reinfMacroJoints)
            {
                sb.FormatInvariantAppendLine("   {0} {1} {2} {3}",
                    c.Key, c.Value.X, c.Value.Y, c.Value.Z);
            }
        }
        else
        {
            foreach (var c in reinfMacroJoints)
            {
                sb.FormatInvariantAppendLine("   {0} {1} {2}",
                    c.Key, c.Value.X, c.Value.Y);
            }
        }

        // The "   ;" line ends the coordinate list, and the embedded newline plus AppendLine
        // leaves a blank line after it.
        sb.AppendLine("   ;\n");
        worker?.ReportProgress(100, msg);

        // MACRO ELEMENT RE TYPES
        msg = "Writing RE types section";
        worker?.ReportProgress(0, msg);

        // This lazy query is enumerated again by WriteRETypes, by the loop and by Count() in each
        // progress report.
        var rETypes = DataCenter.Instance.ElementTypes.RETypes
            .Where(item => item.ElementMainType == ElementMainType.REType && item.IsAssignedToGeometry);

        WriteRETypes(rETypes, sb);

        // groupID and counter carry numbering across curves, points and types. For a type with id
        // 3 and multiplier M, the first curve gets counter 3M (group 3M+1), the next curve of the
        // same type gets 3M+1 (group 3M+2), and points of that type continue the same sequence.
        var groupID = 0;
        var counter = 0;
        var processedItems = 0;
        foreach (var reinf in rETypes)
        {
            // Only curves assigned to this RE type that have at least one joint in the joint table
            // are written.
            foreach (var item in _reinforcementCurves
                         .Where(item => DataCenter.Instance.GmCurves[item.Key].ElementType == reinf && item.Value.Any(v => reinfMacroJoints.ContainsKey(v.id))))
            {
                if (reinf.Id == groupID)
                {
                    counter += 1;
                }
                else
                {
                    counter = reinf.Id * ElementType.MacroElementIdMultiplierReinf;
                }

                groupID = reinf.Id;
                // Each curve is written once, under the RE type assigned to it.
                ElementType.ElementGroupCurveDictionary.Add(item.Key, counter);

                // FormatAppend leaves the line open, so the optional incidences and the ";" at the
                // end complete this ELEMENT GROUP command.
                sb.FormatAppend(
                    "ELEMENT GROUP ID {0} NAME \"{1}\" TYPE {2} MATERIAL {3} GEOMETRY {4} ",
                    counter + 1, reinf.Name, reinf.BaseInpTypeId, reinf.Material.GetInpId(reinf.Geometry.Idealisation),
                    reinf.GeometryInpId);


                // For an axisymmetric circumferential bar type, the incidences list the points of
                // every circumferential bar type. localID keeps counting across types: bar types A
                // with 2 points and B with 1 point give A.Id*M+1, A.Id*M+2 and B.Id*M+3.
                if (ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric && reinf is RECircumferentialBarType)
                {
                    var reinfCircBars = DataCenter.Instance.ElementTypes.RETypes.OfType<RECircumferentialBarType>().ToList();
                    if (reinfCircBars.Count > 0)
                    {
                        sb.FormatAppendLine("ELEMENT INCIDENCES");
                        var localID = 0;
                        foreach (var cb in reinfCircBars)
                        {
                            foreach (var segment in cb.GeometryEntities.ToList())
                            {
                                localID++;
                                var meID = cb.Id * ElementType.MacroElementIdMultiplierReinf + localID;
                                sb.FormatAppendLine("   {0}   {1}",
                                    meID, segment.Id);
                            }
                        }
                    }
                }

                sb.FormatAppendLine(";");
                sb.AppendLine();

                // Each joint id is prefixed with a space, so joints 10, 11 and 12 become " 10 11
                // 12". For this reason the format string has no space after NODES.
                var elementsString = string.Empty;
                foreach (var i in item.Value.Select(x => x.id))
                    elementsString += " " + i.ToString();
                var gmElID = counter + 1;
                // The macro element id equals the group id written above and is recorded for the
                // curve in the shared map.
                _reinforcementCurvesToMElementsMap[item.Key] = gmElID;
                sb.FormatAppendLine("MACRO_ELEMENT {0} GENERATE TYPE \"CCDiscreteReinforcementME\" THROUGH NODES{1} ",
                    gmElID, elementsString);
                // The set merges identical ranges, so two hosts without a known group add "FROM ??
                // TO ??" only once.
                var addToSolid = new HashSet<string>();
                if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
                {
                    // The curve must have been a key when hosts were detected; a curve with no
                    // host writes an empty embedding list.
                    var surfaceRef = _reinforcedSurfaces[item.Key];
                    if (surfaceRef.Count > 0)
                    {
                        foreach (var surface in surfaceRef)
                        {
                            if (ElementType.ElementGroupSurfaceDictionary.TryGetValue(surface, out var groupIdOfSurface))
                            {
                                // A surface host is written as the range from its stored group id
                                // + 1 to + 2.
                                addToSolid.Add($"FROM {groupIdOfSurface + 1} TO {groupIdOfSurface + 2} ");
                            }
                            else
                            {
                                addToSolid.Add("FROM ?? TO ?? ");
                                ActiveState.Log.Error("Error writing reinforcement to INP file",
                                    $"Writing MACRO_ELEMENT ended with an error due to unknown GROUP ID for surface (id={surface}).");
                            }
                        }
                    }
                }
                else
                {
                    var solidRef = _reinforcedSolids[item.Key];
                    if (solidRef.Count > 0)
                    {
                        foreach (var solidId in solidRef)
                        {
                            if (ElementType.ElementGroupSolidDictionary.TryGetValue(solidId, out var groupIdOfSolid))
                            {
                                // A solid host is written as the range from its stored group id +
                                // 1 to + 4.
                                addToSolid.Add($"FROM {groupIdOfSolid + 1} TO {groupIdOfSolid + 4} ");
                            }
                            else
                            {
                                addToSolid.Add("FROM ?? TO ?? ");
                                ActiveState.Log.Error("Error writing reinforcement to INP file",
                                    $"Writing MACRO_ELEMENT ended with an error due to unknown GROUP ID for solid (id={solidId}).");
                            }
                        }
                    }
                }

                // The minimum FE segment length is converted to the INP length unit before it is
                // written.
                var minimumFESegmentLength = UnitsConverter.ConvertToInp("LENGTH", reinf.MinimumFESegmentLength);
                sb.FormatInvariantAppendLine(
                    "  NAME \"{0} (Curve {1})\" MINIMUM {2} GROUP {3} EMBEDDED IN SOLIDS {4}",
                    reinf.Name, item.Key, minimumFESegmentLength, counter + 1, string.Join(" ", addToSolid));
                sb.AppendLine("  TINY PROCESS_FLAG USE_REFERENCE_COORDS COPY_DEFORMATION_ONCE ");
                sb.AppendLine("Execute ;");
                sb.AppendLine();

                // Monitors
                if (DataCenter.Instance.AmMonitors.Where(monitor => monitor.SubjectType == MonitorSubject.Reinforcement && monitor.AssignedGeometry.Any(g => g.ElementType != null && g.ElementType.Id == reinf.Id)).Count() > 0)
                {
                    var neighbouringPointString = $"$N$BR{counter + 1}";
                    sb.FormatAppendLine("SELECTION \"{0}\"", neighbouringPointString);
                    // A curve with n joints gets n−1 entries; for example, 4 joints give L1, L2
                    // and L3 under "$N$BR" plus the group id.
                    for (var i = 1; i < item.Value.Count(); i++)
                        sb.FormatAppendLine("   SOFT INSERT \"{0}L{1}\"", neighbouringPointString, i);
                    sb.FormatAppendLine("");
                }
            }

            // The point map is filled only by the axisymmetric branch of AddReinforcedSolids. A
            // point is written only when its element type is this RE type and its id is in the
            // joint table, as circumferential bar points are.
            foreach (var item in _reinforcementPoints
                         .Where(item => DataCenter.Instance.GmPoints[item.Key].ElementType == reinf && reinfMacroJoints.ContainsKey(item.Key)))
            {
                if (reinf.Id == groupID)
                {
                    counter += 1;
                }
                else
                {
                    counter = reinf.Id * ElementType.MacroElementIdMultiplierReinf;
                }

                groupID = reinf.Id;
                // Each point is written once, under the RE type assigned to it.
                ElementType.ElementGroupPointDictionary.Add(item.Key, counter);
                // Unlike the curve groups, a point group has no NAME and is closed on the same
                // line.
                sb.FormatAppendLine("ELEMENT GROUP ID {0} TYPE {1} MATERIAL {2} GEOMETRY {3};",
                    counter + 1, reinf.BaseInpTypeId, reinf.Material.GetInpId(reinf.Geometry.Idealisation),
                    reinf.GeometryInpId);
                sb.AppendLine();

                var gmElID = counter + 1;
                _reinforcementPointsToMElementsMap[item.Key] = gmElID;
                // A point macro element runs through a single node, which is the point's own id
                // used as a joint id.
                sb.FormatAppendLine("MACRO_ELEMENT {0} GENERATE TYPE \"CCDiscreteReinforcementME\" THROUGH NODES {1} ",
                    gmElID, item.Key);
                // The placeholder stays when the host surface has no known group, and the error is
                // logged below.
                var addToSolid = $"FROM ?? TO ??";
                if (ElementType.ElementGroupSurfaceDictionary.TryGetValue(item.Value, out var groupIdOfSurface))
                {
                    addToSolid = $"FROM {groupIdOfSurface + 1} TO {groupIdOfSurface + 2}";
                }
                else
                {
                    ActiveState.Log.Error("Error writing reinforcement to INP file",
                        $"Writing MACRO_ELEMENT ended with an error due to unknown GROUP ID for surface (id={item.Value}).");
                }

                var minimumFESegmentLength = UnitsConverter.ConvertToInp("LENGTH", reinf.MinimumFESegmentLength);
                sb.FormatInvariantAppendLine(
                    "  NAME \"{0} (Point {1})\" MINIMUM {2} GROUP {3} EMBEDDED IN SOLIDS {4}",
                    reinf.Name, item.Key, minimumFESegmentLength, counter + 1, addToSolid);
                sb.AppendLine("  TINY PROCESS_FLAG USE_REFERENCE_COORDS COPY_DEFORMATION_ONCE ");
                sb.AppendLine("Execute ;");
                sb.AppendLine();
            }

            sb.AppendLine();

            processedItems++;
            // Progress advances once per RE type, after both its curves and its points are
            // written.
            worker?.ReportProgress((int)(100.0 * (processedItems / (double)rETypes.Count())), msg);
        }

        return sb.ToString();
    }

    /// <summary>
    /// For each given type, writes a comment header, an ELEMENT TYPE line named "Reinf# " plus the
    /// id, and the type's geometry text, followed by a blank line.
    /// </summary>
    public void WriteRETypes(IEnumerable<REType> assignedRETypes, StringBuilder sb, bool constructionProcess = false)
    {
        foreach (var type in assignedRETypes)
        {
            // First() requires at least one available FE type and uses only the first one.
            var feType = type.GetAvailableFETypes().First().GetInpName();
            var linearity = type.Linearity.GetInpName();
            // The optional flags carry their own leading space and are empty when switched off, so
            // the format string places them directly after the linearity.
            var ignoreElementTypeException = type.IgnoreElementTypeException ? " IGNORE_ELEMENT_TYPE_EXCEPTION" : "";
            var ignoreNegativeJacobian = type.IgnoreNegativeJacobian ? " IGNORE_NEGATIVE_JACOBIAN" : "";

            // The embedded newline leaves a blank line between the comment header and the type
            // command.
            sb.FormatAppendLine("// Reinforcing type #{0} {1}\n", type.Id, type.Name);
            sb.FormatAppendLine(
                "ELEMENT TYPE ID {0} NAME \"{1}\" TYPE \"{2}\" {3}{4}{5} ;",
                type.BaseInpTypeId, "Reinf# " + type.Id, feType, linearity, ignoreElementTypeException, ignoreNegativeJacobian);

            // The geometry text is built by the type's geometry for its own GeometryInpId, which
            // also links it to the ELEMENT GROUP lines.
            sb.FormatAppendLine(type.Geometry.InpString(type.GeometryInpId));
            sb.AppendLine();
        }
    }

    #endregion
}
