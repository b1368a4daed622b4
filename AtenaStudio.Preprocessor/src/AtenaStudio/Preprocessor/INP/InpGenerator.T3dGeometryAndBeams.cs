/*
 * Builds text blocks for the INP/T3d output and prepares the data that later generation steps
 * read. T3dGeometryCommon is the shared writer: each wrapper passes one of the generator's id
 * lists, a section title and a lookup into DataCenter, and gets back a titled section with one T3d
 * line per object, or an empty string when the list is empty. The beam helpers write beam 3d and
 * 1d geometries and their element groups, and record which solids or curves belong to each group
 * in static ElementType dictionaries. The remaining public methods write a printer preview file,
 * pack the INP and trajectory files into a zip, and rebuild the reinforcement maps before
 * AddReinforcedSolids runs.
 */
using RennoVex;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.INP
{
    /// <summary>
    /// For generating INP from T3d.
    /// </summary>
    public sealed partial class InpGenerator : ObservableObject
    {
        /// <summary>
        /// Each id is resolved through getItem, and the object's T3d string is written on its own
        /// line after a subtitle, with progress reported per item.
        /// </summary>
        private string T3dGeometryCommon(List<int> ids, string title, Func<int, GmObject> getItem, BackgroundWorker worker)
        {
            // An empty list returns an empty string, so the caller gets no subtitle and no
            // trailing blank line for that section.
            if (ids.Count == 0)
                return string.Empty;

            string titleLower = string.Format("Writing T3d {0}", title.ToLower());
            worker?.ReportProgress(0, titleLower);

            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(InsertSubTitle(title));

            int count = ids.Count;
            int i = 0;
            // Iterating a copy of the id list means a change to the field list during the loop
            // cannot break the enumeration.
            foreach (var item in ids.ToArray())
            {
                stringBuilder.AppendLine(getItem(item).T3dString(false));
                i++;
                // Progress is the share of items done, scaled to 0–100; with 4 ids the reports are
                // 25, 50, 75 and 100.
                worker?.ReportProgress((int)(100 * ((double)i / count)), titleLower);
            }

            // The trailing blank line separates this section from whatever the caller appends
            // next.
            stringBuilder.AppendLine();

            return stringBuilder.ToString();
        }

        private string T3dVertices(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesIds, "Vertices", id => DataCenter.Instance.GmPoints[id], worker);
        }
        private string T3dVerticesFixedOnVertices(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesFixedOnVerticesIds, "Fixed vertices on vertices", id => DataCenter.Instance.GmPoints[id], worker);
        }
        private string T3dVerticesFixedOnCurves(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesFixedOnCurvesIds, "Fixed vertices on curves", id => DataCenter.Instance.GmPoints[id], worker);
        }
        private string T3dVerticesFixedOnT3dSurfaces(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesFixedOnSurfacesIds, "Fixed vertices on surfaces", id => DataCenter.Instance.GmPoints[id], worker);
        }
        private string T3dVerticesFixedOnT3dPatchesShells(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesFixedOnPatchesShellsIds, "Fixed vertices on patches and shells", id => DataCenter.Instance.GmPoints[id], worker);
        }
        private string T3dVerticesFixedOnRegions(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesFixedOnRegionsIds, "Fixed vertices on regions", id => DataCenter.Instance.GmPoints[id], worker);
        }
        private string T3dVerticesVirtual(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_verticesVirtualIds, "Virtual vertices", id => DataCenter.Instance.GmPoints[id], worker);
        }

        private string T3dCurves(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_curvesIds, "Curves", id => DataCenter.Instance.GmCurves[id], worker);
        }
        private string T3dCurvesPostVertices(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_curvesPostVerticesIds, "Curves post vertices", id => DataCenter.Instance.GmCurves[id], worker);
        }
        private string T3dCurvesFixedOnCurves(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_curvesFixedOnCurvesIds, "Fixed curves on curves", id => DataCenter.Instance.GmCurves[id], worker);
        }
        private string T3dCurvesFixedOnT3dPatchesShells(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_curvesFixedOnPatchesShellsIds, "Fixed curves on patches and shells", id => DataCenter.Instance.GmCurves[id], worker);
        }
        private string T3dCurvesFixedOnT3dSurfaces(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_curvesFixedOnSurfacesIds, "Fixed curves on surfaces", id => DataCenter.Instance.GmCurves[id], worker);
        }
        private string T3dCurvesVirtual(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_curvesVirtualIds, "Virtual curves", id => DataCenter.Instance.GmCurves[id], worker);
        }

        private string T3dFaces(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_facesIds, "Faces", id => DataCenter.Instance.GmSurfaces[id], worker);
        }
        private string T3dFacesFixed(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_facesFixedIds, "Fixed faces", id => DataCenter.Instance.GmSurfaces[id], worker);
        }
        private string T3dFacesHoles(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_facesHoleIds, "Hole faces", id => DataCenter.Instance.GmSurfaces[id], worker);
        }
        private string T3dFacesVirtual(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_facesVirtualIds, "Virtual faces", id => DataCenter.Instance.GmSurfaces[id], worker);
        }

        private string T3dRegions(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_regionsIds, "Regions", id => DataCenter.Instance.GmSolids[id], worker);
        }
        private string T3dRegionsHoles(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_regionsHoleIds, "Hole regions", id => DataCenter.Instance.GmSolids[id], worker);
        }

        private string T3dInterfaces2d(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_interfaces2dIds, "Interfaces 2d", id => DataCenter.Instance.GmInterfaces2d[id], worker);
        }
        private string T3dInterfaces3d(BackgroundWorker worker)
        {
            return T3dGeometryCommon(_interfaces3dIds, "Interfaces 3d", id => DataCenter.Instance.GmInterfaces3d[id], worker);
        }

        /// <summary>
        /// For each entry in _beam3DGeometries, writes the beam geometry and then four element
        /// groups numbered from the geometry id. It also maps every solid of the type that uses
        /// that geometry to the group base.
        /// </summary>
        private void AppendBeam3dGeometriesAndGroups(StringBuilder sb, ElementType elType)
        {
            // With no geometries, a user message is raised and a warning comment is written into
            // the output in place of the geometry. The method returns, so no groups are written.
            if (_beam3DGeometries.Count == 0)
            {
                RegularMessages.ErrorNotFoundGeometryToElType(
                    elType.Name,
                    elType.Geometry.GeometryType.GetDisplayName(),
                    MessageDisplayType.MLCenter);

                // The explicit \n plus the line ending leaves a blank line after the warning.
                sb.FormatInvariantAppendLine("// Warning!: Missing geometries for element type {0}\n", elType.Name);
                return;
            }

            // Shared placeholder passed for both points when a geometry is defined by curves,
            // where the start and end vectors are not used to orient it.
            var dummyStartPoint = CcVector3d.Unset;

            foreach (var geom in _beam3DGeometries)
            {
                int id = geom.Key;

                // Entries are written only when the element type's geometry is a GeometryBeam3D;
                // for any other geometry the loop writes nothing.
                if (elType.Geometry is GeometryBeam3D geomBeam)
                {
                    string geomString;
                    // Curve-defined beams refer to the selection names that CreateBeam3dSelections
                    // writes for typeId. The two line up when that method is called with
                    // elType.Id.
                    if (geom.Value.DefinedByCurves)
                        geomString = geomBeam.InpString(id, ref dummyStartPoint, ref dummyStartPoint, true, SelectionNameBeamCurvesRT + elType.Id, SelectionNameBeamCurvesRB + elType.Id);
                    else
                        geomString = geomBeam.InpString(id, ref geom.Value.V1, ref geom.Value.V3, false, null, null);

                    sb.Append(geomString);

                    // Only the first material is used for every group, and First throws when the
                    // type has no materials.
                    var mat = elType.AllMaterials.First();

                    sb.AppendLine();

                    // Group and type ids are bases derived from the geometry id and the element
                    // type id. The groups written below take the next four ids after each base.
                    int grStart = id * ElementType.GroupIdMultiplier;
                    int typStart = elType.Id * ElementType.TypeIdMultiplier;

                    // Solids with an id below 1 are skipped.
                    foreach (var compId in elType.Solids.Where(solid => solid.Id >= 1 && solid.ElementGeometryId == id).Select(x => x.Id))
                    {
                        // Only the solids that carry this geometry. The dictionary is static on
                        // ElementType, so it has to be emptied between runs.
                        ElementType.ElementGroupSolidDictionary.Add(compId, grStart);
                    }

                    // The loop runs for c = 1 to 4, giving four groups per 3d beam geometry. Group
                    // grStart + c is paired with type typStart + c, and all four share one
                    // material and this geometry id.
                    for (int c = 1; c < 5; c++)
                    {
                        sb.FormatAppendLine(
                            "ELEMENT GROUP ID {0} NAME \"{1}\" TYPE {2} MATERIAL {3} GEOMETRY {4} ;",
                            grStart + c,
                            elType.Name,
                            typStart + c,
                            mat.GetInpId(IdealisationType.THREE_D),
                            id);
                    }

                    sb.AppendLine();
                }
            }
        }

        /// <summary>
        /// Writes two named selections listing the right-top and right-bottom beam curves; the
        /// names end with typeId.
        /// </summary>
        private void CreateBeam3dSelections(StringBuilder sb, BackgroundWorker worker, int typeId)
        {
            // Both curve lists must be non-null and non-empty. Otherwise nothing is written at
            // all, not even an empty selection.
            if (_rightTopBeamCurves != null && _rightTopBeamCurves.Count > 0
                && _rightBottomBeamCurves != null && _rightBottomBeamCurves.Count > 0)
            {
                string title = "Writing beam 3d selections";
                worker?.ReportProgress(0, title);

                // The total spans both lists, and i is not reset between them, so a single
                // progress run goes from 0 to 100 across both selections.
                int countAll = _rightTopBeamCurves.Count + _rightBottomBeamCurves.Count;
                int i = 0;

                sb.FormatAppendLine("SELECTION \"{0}\"", SelectionNameBeamCurvesRT + typeId);
                int j = 0;
                foreach (var curvId in _rightTopBeamCurves)
                {
                    // Each curve id is written as a quoted include with the "$N$C" prefix.
                    var stringCurvId = "$N$C" + curvId.ToString();
                    sb.AppendFormat("   include \"{0}\"", stringCurvId);
                    j++;
                    // A line break is inserted after every tenth include to keep lines short. With
                    // 23 curves, lines hold 10, 10 and 3 includes.
                    if (j == 10)
                    {
                        j = 0;
                        sb.AppendLine();
                    }
                    i++;
                    worker?.ReportProgress((int)(100 * ((double)i / countAll)), title);
                }
                // The line break ends any partly filled row, and the lone ";" closes the
                // selection.
                sb.AppendLine();
                sb.AppendLine("   ;");
                sb.AppendLine();

                // Only the per-line counter restarts for the second selection.
                j = 0;
                sb.FormatAppendLine("SELECTION \"{0}\"", SelectionNameBeamCurvesRB + typeId);
                foreach (var curvId in _rightBottomBeamCurves)
                {
                    var stringCurvId = "$N$C" + curvId.ToString();
                    sb.AppendFormat("   include \"{0}\"", stringCurvId);
                    j++;
                    if (j == 10)
                    {
                        j = 0;
                        sb.AppendLine();
                    }
                    i++;
                    worker?.ReportProgress((int)(100 * ((double)i / countAll)), title);
                }
                sb.AppendLine();
                sb.AppendLine("   ;");
                sb.AppendLine();
            }
        }

        /// <summary>
        /// Writes each beam 1d geometry with one element group and maps the type's matching curves
        /// to that group's base id.
        /// </summary>
        private void AppendBeam1dGeometriesAndGroups(StringBuilder sb, ElementType elType)
        {
            if (_beam1dGeometries.Count == 0)
            {
                RegularMessages.ErrorNotFoundGeometryToElType(
                    elType.Name,
                    elType.Geometry.GeometryType.GetDisplayName(),
                    MessageDisplayType.MLCenter);

                sb.FormatInvariantAppendLine("// Warning!: Missing geometries for element type {0}\n", elType.Name);

                return;
            }

            var dummyStartPoint = CcVector3d.Unset;

            foreach (var geom in _beam1dGeometries)
            {
                // The sign of the key carries the direction: a key of -7 gives geometry id 7 with
                // inversed set to true, while 7 gives id 7 with inversed false.
                int id = Math.Abs(geom.Key);
                // The stored vector is passed by reference as the end position; the start is the
                // Unset placeholder.
                CcVector3d endPos = geom.Value;
                bool inversed = geom.Key < 0;

                if (elType.Geometry is GeometryBeam1D geomBeam)
                {
                    string geomString = geomBeam.InpString(id, ref dummyStartPoint, ref endPos, inversed, null, null);
                    sb.Append(geomString);

                    var mat = elType.AllMaterials.First();

                    sb.AppendLine();

                    int grStart = id * ElementType.GroupIdMultiplier;
                    int typStart = elType.Id * ElementType.TypeIdMultiplier;

                    // Only the curves with CurveOrder 0 that carry this geometry are mapped to
                    // its group.
                    foreach (var curveId in elType.Curves.Where(c => c.CurveOrder == 0 && c.ElementGeometryId == id).Select(x => x.Id))
                    {
                        // Keys are curve ids, so each curve is expected to be mapped only once
                        // across runs.
                        ElementType.ElementGroupCurveDictionary.Add(curveId, grStart);
                    }

                    // A beam 1d geometry gets a single group at offset 1, and its material id
                    // follows the geometry's own idealisation rather than the fixed 3D one
                    // used for 3d beams.
                    sb.FormatAppendLine(
                        "ELEMENT GROUP ID {0} NAME \"{1}\" TYPE {2} MATERIAL {3} GEOMETRY {4} ;",
                        grStart + 1,
                        elType.Name,
                        typStart + 1,
                        mat.GetInpId(elType.Geometry.Idealisation),
                        id);

                    sb.AppendLine();
                }
            }
        }

        /// <summary>
        /// Writes a task and units header plus, when settings are given, one printer macro element,
        /// then saves the text to _t3dFileName.
        /// </summary>
        public void CreatePrinterPreviewInp(Printer3dSettings settings, GmMacroElementSolid parentSolid = null)
        {
            // The flag is cleared before InitializeData, so that setup runs for a preview rather
            // than a full INP.
            _fullInp = false;
            InitializeData();

            var writer = new StringBuilder();
            writer.AppendLine(CreateTask(null));
            writer.AppendLine(CreateUnits(null));

            if (settings != null)
            {
                // Without a parent solid, the id is one past the number of existing macro solids;
                // with 3 macro solids the preview uses id 4.
                int parentSolidId = parentSolid != null ? parentSolid.Id : DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Count() + 1;
                WritePrinterMacroElement(writer, parentSolidId, settings);
            }

            // Output is set before the write, so it holds the text even when saving the file
            // fails.
            Output = writer.ToString();

            try
            {
                File.WriteAllText(_t3dFileName, Output);
            }
            catch(Exception e)
            {
                // A write failure is reported to the user instead of being thrown, and the finally
                // block still calls ClearData.
                MessageCenter.Instance.ErrorMessage(e.Message);
            }
            finally
            {
                ClearData();
            }
        }

        /// <summary>
        /// Packs the task's INP file and the trajectory files of every macro solid that has an
        /// element type into the task's zip path.
        /// </summary>
        public void SaveZip(AmTask task)
        {
            // The query is deferred, so the trajectory paths are read when the loop below runs.
            var filesForZip = DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Where(s => s.ElementType != null)
                .Select(g => g.Printer3dSettings.CommonProperties.AbsoluteTrajectoryPath);
            string inputFilePath = task.InpFilePath;
            string outputFilePath = task.InpFileZipPath;
            // An existing archive is deleted first, because opening a zip in Create mode fails
            // when the file already exists.
            if (File.Exists(outputFilePath))
                File.Delete(outputFilePath);

            using (var archive = ZipFile.Open(outputFilePath, ZipArchiveMode.Create))
            {
                // Entries are stored under the file name only, so folder paths are dropped inside
                // the archive.
                archive.CreateEntryFromFile(inputFilePath, Path.GetFileName(inputFilePath));

                foreach (var trajectory in filesForZip)
                    archive.CreateEntryFromFile(trajectory, Path.GetFileName(trajectory));
            }
        }

        /// <summary>
        /// Appends the macro element's preview T3d text, built with dummy materials, followed by a
        /// blank line.
        /// </summary>
        public static void WritePrinterMacroElement(StringBuilder writer, int macroElementId, Printer3dSettings settings)
        {
            writer.AppendLine(GmMacroElementSolid.T3dStringPreviewWithDummyMaterials(macroElementId, settings, false));
            writer.AppendLine();
        }

        /// <summary>
        /// Read-only views of the maps from each reinforcement curve id to a set of ids. A curve
        /// appears in the surface map for 2D and axisymmetric projects and in the solid map
        /// otherwise.
        /// </summary>
        public IReadOnlyDictionary<int, HashSet<int>> ReinforcedSolids => _reinforcedSolids;
        public IReadOnlyDictionary<int, HashSet<int>> ReinforcedSurfaces => _reinforcedSurfaces;

        /// <summary>
        /// Rebuilds the reinforcement maps from the current curves, then calls AddReinforcedSolids.
        /// </summary>
        public void CreateReinforcementDictionaries(BackgroundWorker worker)
        {
            // All maps are cleared first, so repeated calls start from an empty state instead of
            // failing on existing keys.
            _reinforcementCurvesToMElementsMap.Clear();
            _reinforcementPointsToMElementsMap.Clear();
            _reinforcementCurves.Clear();
            _reinforcedSurfaces.Clear();
            _reinforcedSolids.Clear();
            _reinforcementPoints.Clear();

            // Only curves whose element type is a reinforcement type are approximated. The query
            // is evaluated again each time it is counted or iterated.
            var curves = DataCenter.Instance.GmCurves.Where(c => c.ElementType != null && c.ElementType.ElementMainType == ElementMainType.REType);

            if (curves.Count() != 0)
            {
                string title = "Approximating reinforcement curves";
                worker?.ReportProgress(0, title);

                int count = curves.Count();
                int i = 0;

                foreach (GmCurve curve in curves)
                {
                    var reType = curve.ElementType as REType;

                    double minL = reType.MinimumFESegmentLength;
                    // The optional maximum length and angle are passed only when their flags are
                    // on; otherwise null is passed for them.
                    var maxL = reType.IsUsedMaximumFESegmentLength ? (double?)reType.MaximumFESegmentLength : null;
                    var maxAng = reType.IsUsedMaximumFESegmentsAngle ? (double?)reType.MaximumFESegmentsAngle : null;

                    // Each curve id gets its approximation, and Add expects every id only once per
                    // run.
                    _reinforcementCurves.Add(curve.Id, curve.CcCurve.ApproximateReinforcement(true, minL, maxL, maxAng));
                    // The space type chooses which map gets the curve, each starting with an empty
                    // set.
                    if (ProjectSettings.Instance.SpaceType == SpaceType.Atena2D || ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric)
                        _reinforcedSurfaces.Add(curve.Id, new HashSet<int>());
                    else _reinforcedSolids.Add(curve.Id, new HashSet<int>());

                    i++;
                    worker?.ReportProgress((int)(100 * ((double)i / count)), title);
                }
            }

            // This call is made even when no reinforcement curves exist.
            AddReinforcedSolids(worker);
        }
    }
}
