/*
 * Builds three kinds of input-script text from the shared singletons DataCenter.Instance,
 * T3dGlobalOptions.Instance and ProjectSettings.Instance: monitor definitions followed by two
 * fixed output commands, per-monitor output commands, and the T3D mesh generator block.
 * CreateT3dDataBlock puts the T3D block together. In FEMesh mode it first builds the macro joint
 * selections. It then adds the expand-selection and T3D_GENERATE lines and the geometry sections
 * in a fixed order, closes the generator, and adds PREPARE_CALCULATION lines for 3D beam element
 * types, with the macro joint selections last. Progress goes to an optional BackgroundWorker; each
 * call checks it for null.
 */
using AtenaStudio.Preprocessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Tools;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.INP
{
    public sealed partial class InpGenerator : ObservableObject
    {
        #region ScriptString-Monitors

        /// <summary>
        /// Vytvori kod pro monitory
        /// </summary>
        /// <returns>Kod pro definici monitoru</returns>
        private string CreateMonitors(BackgroundWorker worker)
        {
            StringBuilder resultStr = new StringBuilder();

            resultStr.AppendLine(InsertTitle("Monitors definitions"));

            const string WORKER_INFO = "Writing monitors";

            worker?.ReportProgress(0, WORKER_INFO);
            // The count includes monitors that are later skipped for lacking geometry. With no
            // monitors the loop body never runs, so the division below is never reached.
            int count = DataCenter.Instance.AmMonitors.Count;
            int i = 0;

            foreach (AmMonitor mon in DataCenter.Instance.AmMonitors)
            {
                // A monitor without geometry is reported through RegularMessages and left out of
                // the script, and writing goes on with the next monitor. It also does not advance
                // the progress counter.
                if (mon.AssignedGeometry == null)
                {
                    RegularMessages.WarnNotAssignedEntity(mon, "geometry");
                    continue;
                }

                resultStr.AppendLine(mon.InpString());

                i++;
                // Progress is the share of written monitors out of all monitors. For example, with
                // 4 monitors the values are 25, 50, 75 and 100 when none is skipped.
                worker?.ReportProgress((int)(100.0 * (double)i / (double)count), WORKER_INFO);
            }

            // Both output commands are always appended, even when no monitor was written. They
            // differ only in the SUMMATION keyword, and both take only item 2 of the
            // LOAD_CASES_CONTRIBUTION list at each step.
            resultStr.AppendLine("");
            resultStr.AppendLine("OUTPUT NAME \"% of load in interval\"");
            resultStr.AppendLine("   MONITOR_2 EACH STEP");
            resultStr.AppendLine("   LOCATION OUTPUT_DATA");
            resultStr.AppendLine("   DATA LIST \"LOAD_CASES_CONTRIBUTION\" ITEM FROM 2 TO 2 END");
            resultStr.AppendLine("   TRACK ;");

            resultStr.AppendLine("");
            resultStr.AppendLine("OUTPUT NAME \"summation % of load in interval\" SUMMATION");
            resultStr.AppendLine("   MONITOR_2 EACH STEP");
            resultStr.AppendLine("   LOCATION OUTPUT_DATA");
            resultStr.AppendLine("   DATA LIST \"LOAD_CASES_CONTRIBUTION\" ITEM FROM 2 TO 2 END");
            resultStr.AppendLine("   TRACK ;");

            return resultStr.ToString();
        }

        #endregion // CreateMonitors

        #region ScriptString-OutputCommands

        /// <summary>
        /// Vytvori kod pro prikazy vystupu
        /// </summary>
        /// <returns>kod pro prikazy vystupu</returns>
        private string CreateOutputCommands(BackgroundWorker worker)
        {
            StringBuilder resultStr = new StringBuilder();

            // This header is a plain comment line, unlike the titled block that InsertTitle gives
            // the monitor definitions.
            resultStr.AppendLine("// Output commands");

            const string WORKER_INFO = "Writing output commands";

            worker?.ReportProgress(0, WORKER_INFO);
            int count = DataCenter.Instance.AmMonitors.Count;
            int i = 0;

            // This uses the same geometry filter as CreateMonitors, so an output command is
            // written only for a monitor whose definition was also written.
            foreach (AmMonitor mon in DataCenter.Instance.AmMonitors)
            {
                if (mon.AssignedGeometry == null)
                {
                    RegularMessages.WarnNotAssignedEntity(mon, "geometry");
                    continue;
                }

                resultStr.AppendLine(mon.OutputCommandString());

                i++;
                worker?.ReportProgress((int)(100.0 * (double)i / (double)count), WORKER_INFO);
            }

            return resultStr.ToString();
        }

        #endregion // CreateOutputCommands

        #region ScriptString-T3d
        private string CreateT3dExpandSelections()
        {
            StringBuilder resultStr = new StringBuilder();

            // The policy line is written only when the option is enabled. The stored value is cast
            // to T3dMidNodesConflict, and GetInpName gives the keyword. The trailing \n in the
            // format, together with AppendLine, leaves a blank line after it.
            if (T3dGlobalOptions.Instance.MidNodesConflict.IsEnabled)
            {
                resultStr.FormatInvariantAppendLine("REMOVE_NLIN_NODES_POLICY {0}   // T3D Mid nodes conflicts\n", ((T3dMidNodesConflict)T3dGlobalOptions.Instance.MidNodesConflict.Value).GetInpName());
            }

            // The expand-selections command is written every time this method runs.
            // CreateT3dDataBlock calls it only in FEMesh mode.
            resultStr.AppendLine("T3D_EXPAND_SELECTIONS PROP_GENERATION AUTOMATIC   // T3D expand selections definition");

            return resultStr.ToString();
        }

        /// <summary>
        /// Creates script block with T3D macro joint selections.
        /// </summary>
        /// <returns>T3D macro joint selections script string</returns>
        private string CreateMacroJointSelections(BackgroundWorker worker)
        {
            StringBuilder resultString = new StringBuilder();

            // This query is deferred, so Count() and both foreach loops below each evaluate the
            // IsUsed filter again.
            var selections = DataCenter.Instance.AmSelections.Where(s => s.IsUsed);

            // When no selection is used, the result is an empty string with no title and no
            // progress report. CreateT3dDataBlock treats that as "nothing to write".
            if (selections.Count() == 0) { return string.Empty; } // No macro joint selection

            const string WORKER_INFO = "Creating macro joint selections";

            worker?.ReportProgress(0, WORKER_INFO);

            resultString.AppendLine(InsertTitle("Macro joint selections"));
            // The format string from the project settings is spliced into each coordinate
            // placeholder, so X, Y and Z all share one numeric format.
            string coordinateFormat = ProjectSettings.Instance.InpCoordinatesFormat;

            // Write GmCoordinates
            var points = new List<GmPoint>();

            foreach (var sel in selections)
            {
                points.AddRange(sel.GetGmPoints());
            }

            // Points shared by several selections are written once. Duplicates are judged by
            // GmPoint's own equality.
            points = points.Distinct().ToList(); // Remove duplicities

            resultString.AppendLine("MACRO_JOINT COORDINATES");

            // Ordering by Id keeps the coordinate table in a stable order, whatever the order of
            // the selections.
            foreach (var point in points.OrderBy(p => p.Id))
            {
                resultString.FormatInvariantAppendLine("    {0}   {1:" + coordinateFormat + "}   {2:" + coordinateFormat + "}   {3:" + coordinateFormat + "}", point.Id, point.X, point.Y, point.Z);
            }

            resultString.AppendLine();

            // Write AmSelections
            foreach (var sel in selections)
            {
                // Each selection's text is appended with no extra line break between selections.
                resultString.Append(sel.InpString());
            }

            // Only 0 and 100 are reported for this block.
            worker?.ReportProgress(100, WORKER_INFO);

            return resultString.ToString();
        }

        /// <summary>
        /// Vytvori kod pro T3D
        /// </summary>
        /// <returns></returns>
        private string CreateT3dDataBlock(T3dMeshModes meshMode, BackgroundWorker worker)
        {
            // The macro joint selections are built before the T3D check and only in FEMesh mode.
            // In other modes this is null, so nothing is written for them.
            string macroJointSelections = (meshMode == T3dMeshModes.FEMesh ? CreateMacroJointSelections(worker) : null);
            bool existsAnyT3D = ExistsAnyT3dGeometry;

            // With no T3D geometry the generator block is left out entirely, but any macro joint
            // selections are still returned, followed by a newline.
            if (!existsAnyT3D) // Nebyla definovana zadna T3D trida
            {
                if (!string.IsNullOrEmpty(macroJointSelections))
                {
                    return macroJointSelections + Environment.NewLine;
                }
                else
                {
                    return string.Empty;
                }
            }

            StringBuilder resultStr = new StringBuilder();

            resultStr.AppendLine(InsertTitle("T3D data block"));

            if (meshMode == T3dMeshModes.FEMesh)
            {
                // Expand selections and the mid-node policy are written only in FEMesh mode, and
                // they come before T3D_GENERATE.
                resultStr.AppendLine(CreateT3dExpandSelections());
            }

            resultStr.AppendLine(T3dGenerate(meshMode));
            resultStr.AppendLine();

            // The sections are appended in this fixed order: vertices, curves and 2D interfaces,
            // faces and surfaces, then 3D interfaces and regions. Each call reports its own
            // progress to the worker, and moving a call changes where its section appears in the
            // script.
            resultStr.Append(T3dVerticesVirtual(worker));
            resultStr.Append(T3dVertices(worker));
            resultStr.Append(T3dVerticesFixedOnVertices(worker));
            resultStr.Append(T3dVerticesFixedOnT3dPatchesShells(worker));
            resultStr.Append(T3dVerticesFixedOnRegions(worker));
            resultStr.Append(T3dCurvesVirtual(worker));
            resultStr.Append(T3dCurves(worker));
            resultStr.Append(T3dCurvesFixedOnCurves(worker));
            resultStr.Append(T3dVerticesFixedOnCurves(worker));
            resultStr.Append(T3dCurvesPostVertices(worker));
            resultStr.Append(T3dCurvesFixedOnT3dPatchesShells(worker));
            resultStr.Append(T3dInterfaces2d(worker));

            resultStr.Append(T3dFacesVirtual(worker));
            resultStr.Append(T3dFacesHoles(worker));
            resultStr.Append(T3dFaces(worker));
            resultStr.Append(T3dFacesFixed(worker));
            resultStr.Append(T3dVerticesFixedOnT3dSurfaces(worker));
            resultStr.Append(T3dCurvesFixedOnT3dSurfaces(worker));

            resultStr.Append(T3dInterfaces3d(worker));
            resultStr.Append(T3dRegionsHoles(worker));
            resultStr.Append(T3dRegions(worker));

            // An FEMesh block is closed with T3D_END, and any other mode closes with RETURN.
            if (meshMode == T3dMeshModes.FEMesh)
            {
                resultStr.AppendLine("T3D_END");
            }
            else
            {
                resultStr.AppendLine("RETURN");
            }

            resultStr.AppendLine();

            #region Preparation element type
            // These commands go after the generator block is closed and before the macro joint
            // selections, and they are written only for 3D beam element types that are written.
            var elementTypes = DataCenter.Instance.ElementTypes.BETypes.Where(w => w.Geometry.GeometryType == ElementGeometryType.GeometryBeam3D && w.IsAssignedToGeometry).ToArray();

            if (elementTypes.Length != 0)
            {
                resultStr.FormatAppendLine("// Prepare element type");

                foreach (var eType in elementTypes)
                {
                    // Each 3D beam element type writes two PREPARE_CALCULATION commands, at base
                    // id + 2 and base id + 4. For example, a base id of 100 gives ids 102 and 104.
                    resultStr.FormatInvariantAppendLine("ELEMENT TYPE ID {0} PREPARE_CALCULATION", eType.BaseInpTypeId + 2);
                    resultStr.FormatInvariantAppendLine("ELEMENT TYPE ID {0} PREPARE_CALCULATION", eType.BaseInpTypeId + 4);
                }

                // The blank line separates the prepare commands from the macro joint selections
                // that follow.
                resultStr.FormatAppendLine("");
            }
            #endregion

            if (!string.IsNullOrEmpty(macroJointSelections))
            {
                // The macro joint selections are appended last, after the generator block and the
                // prepare commands.
                resultStr.FormatAppendLine(macroJointSelections);
            }

            return resultStr.ToString();
        }

        /// <summary>
        /// Vytvori kod pro T3d genereni.
        /// </summary>
        /// <param name="meshMode">Mod generovani site</param>
        /// <returns>Kod pro T3d generovani</returns>
        private string T3dGenerate(T3dMeshModes meshMode)
        {
            var options = T3dGlobalOptions.Instance;

            // Each flag is appended with a leading space, and the final Trim removes the first
            // one.
            string generateParameters = "";

            // SilentMode and SuppressWarnings are applied in every mesh mode.
            if (options.SilentMode.Value == true)
            {
                generateParameters += " -Q";
            }

            if (options.SuppressWarnings.Value == true)
            {
                generateParameters += " -W";
            }

            // All flags in this branch apply only to FEMesh mode.
            if (meshMode == T3dMeshModes.FEMesh)
            {
                if (options.IncludeVirtualEntities.Value == true)
                {
                    generateParameters += " -V";
                }

                if (options.EnableCurvatureViolation.Value == true)
                {
                    generateParameters += " -C";
                }

                // -B is written only when boundary conforming is on and the element degree is
                // above 1. With a degree of 1 the option is ignored.
                if (options.BoundaryConforming.Value == true && options.ElementDegree.Value > 1)
                {
                    generateParameters += " -B";
                }

                if (options.DisableDefaultDesignation.Value == true)
                {
                    generateParameters += " -A";
                }

                if (options.DisableNodalSmoothing.Value == true)
                {
                    generateParameters += " -S";
                }

                if (options.DisableQuadAndHexa.Value == true)
                {
                    generateParameters += " -H";
                }

                if (options.EnableConvexityCheck.Value == true)
                {
                    generateParameters += " -K";
                }

                // -k is written only when the degree is exactly 2, so this always gives "-k 2".
                if (options.ElementDegree.IsEnabled && options.ElementDegree.Value == 2)
                {
                    generateParameters += " -k " + options.ElementDegree.Value.ToString();
                }

                if (options.DefaultMeshSize.IsEnabled)
                {
                    // Invariant culture keeps the decimal point as a period. For example, 0.5 is
                    // written as "0.5" and not "0,5" under a culture that uses a comma.
                    generateParameters += " -d " + options.DefaultMeshSize.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                if (options.UniformMeshSize.IsEnabled)
                {
                    generateParameters += " -u " + options.UniformMeshSize.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                if (options.DefaultCurvatureRate.IsEnabled)
                {
                    generateParameters += " -c " + options.DefaultCurvatureRate.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                if (options.CurvatureRateMultFactor.IsEnabled)
                {
                    generateParameters += " -w " + options.CurvatureRateMultFactor.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                if (options.DefaultCurveDensity.IsEnabled)
                {
                    generateParameters += " -t " + options.DefaultCurveDensity.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                if (options.MeshSizeMultFactor.IsEnabled)
                {
                    generateParameters += " -v " + options.MeshSizeMultFactor.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                // MeshQualityReport and Weighting are written as integers, and only when they
                // differ from their default.
                if (!options.MeshQualityReport.IsDefault)
                {
                    generateParameters += " -q " + options.MeshQualityReport.IntValue.ToString();
                }

                if (!options.Weighting.IsDefault)
                {
                    generateParameters += " -s " + options.Weighting.IntValue.ToString();
                }
            }

            // The epsilon flag is written in every mesh mode, so the parameter string is never
            // empty.
            generateParameters += " -e " + options.UserDefinedEpsilon.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Example: with only SilentMode set, FEMesh flags all off and an epsilon of 0.001, the
            // result is T3D_GENERATE "-Q -e 0.001".
            return "T3D_GENERATE \"" + generateParameters.Trim() + "\"";
        }

        #endregion // CreateT3D

    }
}
