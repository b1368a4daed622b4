/*
 * Imports an IGES file in its fixed 80-column layout and turns it into preprocessor geometry. load
 * reads the file line by line and switches on the section letter: the global record sets
 * separators and header values, each pair of directory lines creates an Entity keyed by its
 * sequence number in entityPointers, and each joined parameter record becomes points, curves,
 * NURBS surfaces, vertex and edge lists, loops, faces, shells or volumes in _model. Parameter
 * records reach other entities only through entityPointers, so directory entries must come first.
 * A failed type in _errorFlags blocks its dependants. validate then logs defects, and convert
 * builds surfaces, holes and solids in DataCenter.
 */
namespace AtenaStudio.Preprocessor.Iges
{
    using AtenaStudio.Preprocessor.Helpers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using CALMENO.GeometryLibrary;

    using AtenaStudio.Preprocessor.Logging;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.UserInterface;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor.Base;

    using Diacritics.Extensions;

    #region Enums
    #endregion

    #region Delegates and Events
    #endregion

    #region Structures
    #endregion

    /// <summary>
    /// Class of iges importer
    /// </summary>
    public sealed class IgesImporter : Importer
    {
        #region Constants and Fields

        /// <summary>
        /// Section letters found in column 73 of each line; load switches on this character to
        /// decide how the line is read, and start-section lines are ignored.
        /// </summary>
        public const char StartSectionCode = 'S';
        public const char GlobalSectionCode = 'G';
        public const char DirectoryEntrySectionCode = 'D';
        public const char ParameterDataSectionCode = 'P';
        public const char TerminateSectionCode = 'T';

        /// <summary>
        /// Separators and header values from the global record. Every later split of parameter data
        /// uses the separators held here, so the global record must be processed before any
        /// parameter record is parsed.
        /// </summary>
        private GlobalSection _globalSection;
        /// <summary>
        /// Number of the file line being read, counted from one and including skipped lines. Parse
        /// helpers put it into exceptions and into model entities, so an entity records the line on
        /// which its parameter record ended.
        /// </summary>
        private int _lineNumber;
        /// <summary>
        /// Total line count of the file, used as the upper bound of the loading progress bar.
        /// </summary>
        private int _lineTotalNumber;
        /// <summary>
        /// Entity types that failed to parse. Only the presence of a key matters: processParameters
        /// then skips and flags every later entity of a dependent type for the rest of the file.
        /// </summary>
        private Dictionary<EntityTypes, bool> _errorFlags;
        /// <summary>
        /// Model being filled by processParameters, then checked by validate and read by convert.
        /// </summary>
        private Model _model;

        // Internal variables
        Dictionary<int, Entity> entityPointers;

        #endregion

        #region Constructor

        public IgesImporter(Log log)
            : base(log)
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        #region IWorker Implementation

        /// <summary>
        /// Runs on the background worker; _path is the file being imported and the model is named
        /// after its file name without extension.
        /// </summary>
        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Initialize with default values.
            _model = new Model(Path.GetFileNameWithoutExtension(_path));
            // ReadLines streams the whole file just to count its lines for progress; load then
            // reads the file a second time.
            _lineTotalNumber = File.ReadLines(_path).Count();

            // Import Iges according to specification

            load(e);
            // A cancelled import adds nothing to the project.
            if (e.Cancel)
            {
                return;
            }

            // Performs basic validation of import mesh model.
            validate();

            // Convert import entites to preprocessor data
            convert();
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the file once, keeping partial state across lines: the global buffer, the
        /// parameter buffer with its directory pointer, and the entity between its two directory
        /// lines. Errors are handled per line, and anything thrown outside the line loop is logged
        /// rather than passed on, so DoWork goes on to validate and convert whatever was loaded.
        /// </summary>
        private void load(DoWorkEventArgs args)
        {
            try
            {
                this.Log.StartEvent("Start loading...");
                ProgressReporter.StartNumericCustom(0, _lineTotalNumber, "Loading...");

                using (TextReader reader = new StreamReader(this._path))
                {
                    // All per-load state is reset here, so a second load with the same instance
                    // starts with empty pointers, flags and default separators.
                    _lineNumber = 0;
                    this._globalSection = new GlobalSection();
                    this._errorFlags = new Dictionary<EntityTypes, bool>();
                    StringBuilder globalSectionString = new StringBuilder();
                    StringBuilder parameterSectionString = new StringBuilder();
                    // Directory pointer of the parameter record being joined; it is read only from
                    // the first line of each record.
                    int parameterSectionStringEntityDE = 0;
                    // Holds an entity between the two lines of its directory entry: non-null means
                    // the next directory line is its second line.
                    Entity entity = null;
                    entityPointers = new Dictionary<int, Entity>();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Cancellation is checked before each line. It leaves a partly loaded
                        // model, which validate and convert then skip.
                        if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
                        {
                            args.Cancel = true;
                            break;
                        }
                        _lineNumber++;
                        try
                        {
                            // Each character with diacritics counts as two columns, matching
                            // ColSubstring, so a string shorter than 80 characters can still be a
                            // full line. Example: 79 characters with one 'é' count as 80.
                            int lineLength = line.Length + GetNumberOfDiacritics(line);
                            if (lineLength != 80)
                            {
                                Log.Warning(string.Format("Line is too short. Must be exactly 80 characters long. (ln: {0}, chars count: {1})", _lineNumber, lineLength));
                                // A line that is not exactly 80 columns, a blank line included, is
                                // skipped entirely after a warning.
                                continue;
                            }

                            bool eof = false;
                            // Column 73 holds the section letter and columns 74 to 80 the sequence
                            // number; indexing eight from the end finds the letter even when
                            // diacritics make the string shorter than 80.
                            switch (line[line.Length - 8])
                            {
                                case GlobalSectionCode:
                                    ProgressReporter.Text("Loading global section ...");
                                    // Only the first global line can declare separators, so the
                                    // check runs only while nothing has been buffered yet.
                                    if (globalSectionString.Length == 0)
                                    {
                                        // Look at Parameter lines 3 and 4
                                        if (line[0] == '1' && line[1] == 'H' && line[4] == '1' && line[5] == 'H')
                                        {
                                            // The global record can open with both separators as
                                            // Hollerith strings, e.g. "1H,,1H;," so characters 2
                                            // and 6 are the declared parameter and record
                                            // separators. Without both prefixes the defaults stay
                                            // and processGlobalSection expects empty first fields.
                                            _globalSection.ParameterSeparator = line[2];
                                            _globalSection.RecordSeparator = line[6];
                                            _globalSection.IsDefaultParameterSeparator = false;
                                            _globalSection.IsDefaultRecordSeparator = false;
                                        }
                                    }
                                    {
                                        // Columns 1 to 72 carry data. The record is complete when
                                        // its trimmed data ends with the record separator; the
                                        // whole buffer is then parsed at once and cleared.
                                        string line_part = ColSubstring(line, 0, 72);
                                        string line_part_trimmed = line_part.Trim();
                                        globalSectionString.Append(ColSubstring(line, 0, 72));
                                        if (line_part_trimmed.Length > 0 && line_part_trimmed[line_part_trimmed.Length - 1] == _globalSection.RecordSeparator)
                                        {
                                            processGlobalSection(globalSectionString.ToString());
                                            globalSectionString.Clear();
                                        }
                                    }
                                    break;
                                case DirectoryEntrySectionCode:
                                    ProgressReporter.Text("Loading directory section ...");
                                    // A null slot means this is the first directory line of a new
                                    // entity.
                                    if (entity == null)
                                    {
                                        entity = new Entity();
                                        // Each field is eight columns wide and a blank field
                                        // parses as 0. The status is read from columns 66 to 72
                                        // and the sequence number from columns 74 to 80.
                                        entity.Type = (EntityTypes)parseInteger(ColSubstring(line, 0, 8).TrimStart());
                                        entity.ParameterPointer = parseInteger(ColSubstring(line, 8, 8).TrimStart());
                                        entity.Structure = parseInteger(ColSubstring(line, 16, 8).TrimStart());
                                        entity.LineFontPattern = (LineFontPatterns)parseInteger(ColSubstring(line, 24, 8).TrimStart());
                                        entity.Level = parseInteger(ColSubstring(line, 32, 8).TrimStart());
                                        entity.View = parseInteger(ColSubstring(line, 40, 8).TrimStart());
                                        entity.Transform = parseInteger(ColSubstring(line, 48, 8).TrimStart());
                                        entity.LabelAssoc = parseInteger(ColSubstring(line, 56, 8).TrimStart());
                                        entity.StatusNumber = parseInteger(ColSubstring(line, 65, 7).TrimStart());
                                        entity.Index = parseInteger(ColSubstring(line, 73, 7).TrimStart());

                                        // The sequence number is the key that parameter records
                                        // and other entities use to refer to this entity; a
                                        // repeated number replaces the earlier entry.
                                        entityPointers[entity.Index] = entity;
                                    }
                                    else
                                    {
                                        // On the second line the first field and columns 41 to 56
                                        // are not read; the label is kept as text and not parsed.
                                        entity.LineWeightNumber = parseInteger(ColSubstring(line, 8, 8).TrimStart());
                                        entity.ColorNumber = parseInteger(ColSubstring(line, 16, 8).TrimStart());
                                        entity.ParamLineCount = parseInteger(ColSubstring(line, 24, 8).TrimStart());
                                        entity.FormNumber = parseInteger(ColSubstring(line, 32, 8).TrimStart());
                                        entity.EntityLabel = ColSubstring(line, 56, 8).TrimStart();
                                        entity.EntitySubsNumber = parseInteger(ColSubstring(line, 64, 8).TrimStart());

                                        // Clearing the slot makes the next directory line start a
                                        // new entity.
                                        entity = null;
                                    }
                                    break;
                                case ParameterDataSectionCode:
                                    // The first line of a parameter record names its directory
                                    // entry in columns 65 to 72.
                                    if (parameterSectionString.Length == 0)
                                    {
                                        // Look at Parameter Data Section (64: 8) - DE Pointer (Directory Entries)
                                        parameterSectionStringEntityDE = parseInteger(ColSubstring(line, 64, 8).TrimStart());
                                    }
                                    {
                                        // Only columns 1 to 64 carry parameter data. TrimEnd makes
                                        // the test look at the last real data character, so a
                                        // record that ends in mid-line is still closed.
                                        string line_part = ColSubstring(line, 0, 64);
                                        parameterSectionString.Append(line_part);
                                        string line_part_trimmed = line_part.TrimEnd();
                                        if (line_part_trimmed.Length > 0 && line_part_trimmed[line_part_trimmed.Length - 1] == _globalSection.RecordSeparator)
                                        {
                                            // The lookup throws KeyNotFoundException when the
                                            // pointer names no directory entry read so far; the
                                            // general catch below logs that as fatal and ends
                                            // loading.
                                            processParameters(entityPointers[parameterSectionStringEntityDE], parameterSectionString.ToString());
                                            parameterSectionString.Clear();
                                        }
                                    }
                                    break;
                                case TerminateSectionCode:
                                    ProgressReporter.Text("Loading terminate section ...");
                                    // Reading stops at the first terminate line; nothing after it
                                    // is read.
                                    eof = true;
                                    break;
                                default:
                                    // The message reports line[72], which is a different char from
                                    // the one switched on when the line contains diacritics. The
                                    // severity is FatalError, so the catch below stops loading.
                                    throw new IgesImportException("Unknown section code (" + line[72] + ")", this._lineNumber, MessageType.FatalError);
                                case StartSectionCode:
                                    break;
                            }
                            if (eof)
                                break;
                            ProgressReporter.Value(_lineNumber);
                            ProgressReporter.Update();
                        }
                        catch (IgesImportException argException)
                        {
                            // IgesImportException from any parse helper lands here. Information
                            // severity abandons only the current line and reading goes on with the
                            // next one, while FatalError stops reading. Exceptions rethrown by
                            // processParameters have already flagged their entity type.
                            Log.Record(argException.Severity, argException.Message + ": " + argException.LineNumber, string.Empty);
                            if (argException.Severity == MessageType.FatalError)
                                break;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // Any other exception, such as an index past the end of the parts
                            // array, ends loading; only the inner exception's message is kept as
                            // detail.
                            Log.Record(MessageType.FatalError, string.Format("Fatal error was occured on line {0}.", _lineNumber), ex.InnerException != null ? ex.InnerException.Message : null);
                            break; // the worst exception => break
                        }
                    }
                }
                // Progress is set to full even when loading stopped early.
                ProgressReporter.Value(_lineTotalNumber);
                ProgressReporter.Update();
            }
            catch (Exception ex)
            {
                string innerExceptionMessage = ex.InnerException != null ? ex.InnerException.Message : null;
                Log.Error(ex.Message, innerExceptionMessage);
            }
            finally
            {
                Log.EndEvent("Finished loading");
            }
        }

        /// <summary>
        /// Checks the loaded model in five passes (points, edges, curves, faces with their loops
        /// and segments, volumes) and logs an error for each defect. Nothing is removed or
        /// repaired, so convert still sees every item. Each pass restarts the progress bar with its
        /// own count.
        /// </summary>
        private void validate()
        {
            try
            {
                Log.StartEvent("Start validating iges model...", string.Empty);
                ProgressReporter.StartNumericCustom(0, _model.PointCount, "Validating vertices...");

                int j = 0;
                foreach (var point in _model.Points)
                {
                    // A NaN or infinite value in any coordinate is reported with the file line the
                    // vertex came from.
                    if (double.IsNaN(point.X) || double.IsInfinity(point.X) ||
                        double.IsNaN(point.Y) || double.IsInfinity(point.Y) ||
                        double.IsNaN(point.Z) || double.IsInfinity(point.Z))
                    {
                        Log.Error(string.Format("Vertex (ln: {0}) has an invalid coord", point.LineNumber), string.Empty);
                    }

                    j++;
                    ProgressReporter.Value(j);
                    ProgressReporter.Update();
                }

                ProgressReporter.StartNumericCustom(0, _model.EdgeCount, "Validating edges...");

                int k = 0;
                foreach (var edge in _model.Edges)
                {
                    // An edge needs both end vertices; parseEdge takes them from vertex lists by
                    // index.
                    if (edge.V1 == null || edge.V2 == null)
                    {
                        Log.Error(string.Format("Edge (ln: {0}) has a undefined boundary vertex or vertices", edge.LineNumber), string.Empty);
                    }

                    k++;
                    ProgressReporter.Value(k);
                    ProgressReporter.Update();
                }

                ProgressReporter.StartNumericCustom(0, _model.CurveCount, "Validating curves...");

                int L = 0;
                foreach (var curve in _model.Curves)
                {
                    // Curves are kept as pairs of the curve and the file line it came from.
                    if (!curve.Item1.IsValid)
                    {
                        Log.Error(string.Format("Curve (ln: {0}) is invalid", curve.Item2), string.Empty);
                    }

                    L++;
                    ProgressReporter.Value(L);
                    ProgressReporter.Update();
                }

                ProgressReporter.StartNumericCustom(0, _model.FaceCount, "Validating faces...");

                int m = 0;
                foreach (var face in _model.Faces)
                {
                    if (face.Loops == null || face.Loops.Count == 0)
                    {
                        Log.Error(string.Format("Face (ln: {0}) has not defined boundary vertex or vertices", face.LineNumber), string.Empty);
                    }
                    else
                    {
                        foreach (var loop in face.Loops)
                        {
                            // Face loops are Entity references whose ModelEntity is cast to Loop.
                            if ((loop.ModelEntity as Loop).Segments.Count == 0)
                            {
                                Log.Error(string.Format("Loop (ln: {0}) has any loop segment.", (loop.ModelEntity as Loop).LineNumber), string.Empty);
                            }
                            else
                            {
                                foreach (var segment in (loop.ModelEntity as Loop).Segments)
                                {
                                    if (segment.Edge == null && segment.Vertex == null)
                                    {
                                        Log.Error(string.Format("Loop segment (ln: {0}) has not defined vertex nor edge", (loop.ModelEntity as Loop).LineNumber), string.Empty);
                                    }
                                    // Edge segments must carry a curve, because convert reads
                                    // Edge.Curve on every segment with IsSetEdge.
                                    if (segment.IsSetEdge && segment.Edge.Curve == null)
                                    {
                                        Log.Error(string.Format("Loop segment edge (ln: {0}) has not defined underlying curve", (loop.ModelEntity as Loop).LineNumber), string.Empty);
                                    }
                                }
                            }
                        }
                    }

                    m++;
                    ProgressReporter.Value(m);
                    ProgressReporter.Update();
                }

                ProgressReporter.StartNumericCustom(0, _model.VolumeCount, "Validating volumes...");

                int n = 0;
                foreach (var volume in _model.Volumes)
                {
                    if (volume.UnderlyingShell == null)
                    {
                        Log.Error(string.Format("Volume (ln: {0}) has not underlying shell", volume.LineNumber), string.Empty);
                    }
                    else if ((volume.UnderlyingShell.ModelEntity as Shell).FaceCount == 0)
                    {
                        Log.Error(string.Format("Volume (ln: {0}) has any faces", volume.LineNumber), string.Empty);
                    }

                    n++;
                    ProgressReporter.Value(n);
                    ProgressReporter.Update();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the remaining passes; it is logged and the loaded model is
                // kept.
                string innerExceptionMessage = ex.InnerException != null ? ex.InnerException.Message : null;
                Log.Error(ex.Message, innerExceptionMessage);
            }
            finally
            {
                Log.EndEvent("Finish validating");
            }
        }

        /// <summary>
        /// Turns the model into DataCenter geometry in a fixed order: snap edge curves to their
        /// vertices, build a library surface for each face, add stand-alone points and curves,
        /// create face surfaces with holes, then solids from the converted faces. Batch mode is on
        /// for the whole run and switched off in finally whatever happens.
        /// </summary>
        private void convert()
        {
            try
            {
                Log.StartEvent("Start converting IGES to ATENA Studio Preprocessor data...", string.Empty);

                // Activates the library's message log so that failures below can be reported with
                // CcMessageLog.ErrorDetails.
                CcMessageLog.Active = true;

                // Estimate duration
                // 1) Edges
                int totalEdgesNumber = _model.Faces.Sum(f => f.Loops.Sum(l => (l.ModelEntity as Loop).Segments.Count));
                // The total counts every loop segment of every face, vertex segments included,
                // matching the one increment per segment in the loop below.
                ProgressReporter.StartNumericCustom(0, totalEdgesNumber, "Converting face edges...");
                int evalMeasure = 0;

                ActiveState.DataCenterBatchMode = true;
                double coordinateToleranceOriginal = CcSettings.CoordinateTolerance;
                double planarityToleranceOriginal = CcSettings.PlanarityTolerance;
                // Planarity tolerance is loosened fivefold, e.g. 0.001 becomes 0.005, only while
                // face surfaces are built; both saved tolerances are written back right after the
                // face loop.
                CcSettings.PlanarityTolerance *= 5.0;
                foreach (Face fce in _model.Faces)
                {
                    foreach (Entity loop in fce.Loops)
                    {
                        // Evaluate all the edges in the loop
                        foreach (LoopSegment segment in (loop.ModelEntity as Loop).Segments)
                        {
                            // Vertex segments carry no curve and are only counted.
                            if (segment.IsSetEdge)
                            {
                                Edge edge = segment.Edge;
                                // Edge coherency to faces
                                double squaredDistance1 = edge.Curve.PointAtStart.DistanceToSquared(edge.V1.Point.Location);
                                double squaredDistance2 = edge.Curve.PointAtStart.DistanceToSquared(edge.V2.Point.Location);
                                // The vertex nearer the curve's current start becomes its start
                                // point and the other its end. Example: start (0,0,0), V1 at
                                // (10,0,0), V2 at (0,0,0.001) give squared distances 100 and
                                // 0.000001, so V2 becomes the start.
                                if (squaredDistance1 < squaredDistance2)
                                    edge.Curve.ReplaceEndPoints(edge.V1.Point, edge.V2.Point, true, 0.0);
                                else
                                    edge.Curve.ReplaceEndPoints(edge.V2.Point, edge.V1.Point, true, 0.0);
                            }
                            evalMeasure++;
                            ProgressReporter.Value(evalMeasure);
                            ProgressReporter.Update();
                        } // for each LoopSegment in Loop
                    } // for each Loop in Face
                } // for each Face in Model

                // Evaluate surface
                Dictionary<CcSimpleCurve, CcSimpleCurve[]> ccCurveDivisions = new Dictionary<CcSimpleCurve, CcSimpleCurve[]>();
                // Closed boundary curves are cut into two pieces, so a full circle becomes two
                // arcs.
                CcSubdivisionParameters_Curves subdivisionParameters = new CcSubdivisionParameters_Curves()
                {
                    Divisions = 2,
                    Method = CcSubdivisionMethod_Curves.Divisions,
                };

                int faceCount = _model.Faces.Count();
                ProgressReporter.StartNumericCustom(0, faceCount, "Converting faces (normal and trimmed) to geometry library...");
                evalMeasure = 0;

                // Only faces whose surface has a brep with an outer boundary are built here; the
                // later face-and-hole pass converts only faces whose ResultSurfaces is non-null.
                foreach (Face fce in _model.Faces.Where(f => f.UnderlyingSurface.SurfaceBrep != null && f.UnderlyingSurface.SurfaceBrep.OuterBoundary != null))
                {
                    // The first loop is the outer boundary; only its edge segments contribute
                    // curves, and vertex segments are dropped.
                    CcSurface ccSurface = fce.UnderlyingSurface;

                    // Evaluate boundaris
                    List<CcSimpleCurve> ccFaceBounaries = (fce.Loops.First().ModelEntity as Loop)
                        .Segments.Where(s => s.IsSetEdge).Select(s => s.Edge.Curve).ToList();

                    // Subdivide
                    List<CcSimpleCurve> faceCcClosedCurve = new List<CcSimpleCurve>();
                    foreach (CcSimpleCurve ccbnd in ccFaceBounaries)
                    {
                        if (ccbnd.IsClosed)
                        {
                            // The cache is keyed on the curve object, so a closed curve shared by
                            // several faces, or used later as a hole edge, is split once and every
                            // user gets the same pieces.
                            if (!ccCurveDivisions.ContainsKey(ccbnd))
                            {
                                List<CcCurve> crvs = ccbnd.Subdivide(subdivisionParameters);
                                ccCurveDivisions[ccbnd] = crvs.OfType<CcSimpleCurve>().ToArray();
                            }
                            faceCcClosedCurve.AddRange(ccCurveDivisions[ccbnd]);
                        }
                        else
                        {
                            // Open curves are used as they are.
                            faceCcClosedCurve.Add(ccbnd);
                        }
                    }

                    CcPlane ccSurfacePlane = fce.UnderlyingSurface.Plane;
                    // A set plane selects the planar branch, where a new surface is built from the
                    // boundary curves alone and the original surface is not kept.
                    if (!ccSurfacePlane.IsUnset)
                    {
                        // Create surface from boundaries
                        CcSurface ccResultSurface = CcSurfaceCreator.Create(faceCcClosedCurve);
                        if (ccResultSurface != null)
                        {
                            fce.ResultSurfaces = new CcSurface[] { ccResultSurface };
                        }
                        else
                        {
                            // The face is left without result surfaces, so the later passes skip
                            // it.
                            Log.Error("Surface could not be created.", CcMessageLog.ErrorDetails());
                            continue;
                        }
                    }
                    else
                    {
                        CcNurbsSurface nurbsSurface = ccSurface as CcNurbsSurface;
                        // A closed NURBS surface is split into two halves. The outer boundary
                        // curves, then the edge curves of each inner loop from index 1, are passed
                        // to Collapse against the halves, and finally the two halves against each
                        // other.
                        if (nurbsSurface != null && nurbsSurface.IsClosed)
                        {
                            CcNurbsSurface[] splittedNurbsSurface = nurbsSurface.SplitClosed();
                            if (splittedNurbsSurface != null)
                            {
                                CcGeometryOrganizer.Collapse(faceCcClosedCurve, splittedNurbsSurface, out _, out _);
                                for (int r = 1; r < fce.Loops.Count; r++)
                                    CcGeometryOrganizer.Collapse((fce.Loops[r].ModelEntity as Loop).Segments.Where(s => s.IsSetEdge).Select(s => s.Edge.Curve), splittedNurbsSurface, out _, out _);
                                CcGeometryOrganizer.Collapse(new CcGeometryBase[] { splittedNurbsSurface[0] }, new CcGeometryBase[] { splittedNurbsSurface[1] }, out _, out _); // complete collapse

                                // Both halves become the face's result, so this face later
                                // converts into two surfaces.
                                fce.ResultSurfaces = splittedNurbsSurface;
                            }
                            else
                            {
                                Log.Error(string.Format("Cannot split closed NURBS surface {0}.", ccSurface.Id), CcMessageLog.ErrorDetails());
                                continue;
                            }
                        }
                        else
                        {
                            // Compares the surface's own outer boundary with one set up from the
                            // face's boundary curves.
                            CcSurfaceBoundary bSrfOuterBndry = ccSurface.SurfaceBrep.OuterBoundary;
                            CcSurfaceBoundary bOuterBndry = CcTrimHoleTool.SetupSurfaceBoundary(faceCcClosedCurve.ToList());
                            if (bSrfOuterBndry.IsGeometricallySameAs(bOuterBndry.Edges, true))
                            {
                                // Each surface boundary edge is replaced by the face edge of the
                                // same shape: same direction keeps its orientation flag, reverse
                                // direction flips it, and the first match wins.
                                for (int e = 0; e < bSrfOuterBndry.Edges.Count; e++)
                                {
                                    CcSimpleCurve osEdge = bSrfOuterBndry.Edges[e];
                                    bool osOrient = bSrfOuterBndry.EdgesOrientations[e];

                                    bool edgeFound = false;
                                    for (int f = 0; f < bOuterBndry.Edges.Count; f++)
                                    {
                                        CcSimpleCurve iccEdge = bOuterBndry.Edges[f];

                                        if (osEdge.IsGeometricallySameAs(iccEdge, false))
                                        {
                                            ccSurface.ReplaceOuterBoundaryEdge(iccEdge, e, osOrient);
                                            edgeFound = true;
                                            break;
                                        }
                                        else if (osEdge.IsGeometricallySameAs(iccEdge, true))
                                        {
                                            ccSurface.ReplaceOuterBoundaryEdge(iccEdge, e, !osOrient);
                                            edgeFound = true;
                                            break;
                                        }
                                    } // foreach File Edge

                                    if (!edgeFound)
                                    {
                                        Debugger.Break();
                                    }
                                }

                                // Geometry is refreshed once after all edges are replaced, and the
                                // original surface object itself becomes the result.
                                ccSurface.UpdateGeometry();
                                fce.ResultSurfaces = new CcSurface[] { ccSurface };
                            }
                            else
                            {
                                // When the boundaries differ, the untrimmed surface is registered
                                // as a background surface and a trim surface is cut from it along
                                // the face's boundary curves.
                                GmSurface gmSurface = GmSurface.Create(ccSurface);
                                if (gmSurface != null)
                                {
                                    // DataCenter mandatorily because trimming tool
                                    DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);

                                    CcTrimSurface trim = CcTrimSurface.Create(ccSurface, bOuterBndry, CcSurfaceMeshLevel.All);
                                    // A null trim leaves ResultSurfaces unset, which the check
                                    // after this branch reports.
                                    if (trim != null)
                                    {
                                        fce.ResultSurfaces = new CcSurface[] { trim };
                                    }
                                }
                                else
                                {
                                    Log.Error("Background surface of trim surface could not be created.", null);
                                }
                            }
                        }

                        // This check covers all three non-planar outcomes.
                        if (fce.ResultSurfaces == null)
                        {
                            Log.Error("Surface could not be created.", CcMessageLog.ErrorDetails());
                            continue;
                        }
                    }

                    evalMeasure++;
                    ProgressReporter.Value(evalMeasure);
                    ProgressReporter.Update();
                } // for each Face in Model
                CcSettings.CoordinateTolerance = coordinateToleranceOriginal;
                CcSettings.PlanarityTolerance = planarityToleranceOriginal;

                // Process unconnected vertices
                evalMeasure = 0;
                // Selects vertices whose point has a negative Id and no parents, and adds each as
                // a GmPoint.
                IEnumerable<Vertex> standAloneVertices = _model.Points.Where(p => p.Point != null && p.Point.Id < 0 && p.Point.Parents.Count == 0);
                ProgressReporter.StartNumericCustom(0, standAloneVertices.Count(), "Converting stand-alone vertices...");
                foreach (Vertex p in standAloneVertices)
                {
                    GmPoint point = new GmPoint(p.Point);
                    DataCenter.Instance.GmPoints.Add(point);
                    evalMeasure++;
                    ProgressReporter.Value(evalMeasure);
                    ProgressReporter.Update();
                }

                // Process unconnected curves

                IEnumerable<CcSimpleCurve> standAloneCurves = _model.Curves
                    .Select(c => c.Item1)
                    .Where(c => c.Id < 0 && c.Parents.Count == 0)
                    .OfType<CcSimpleCurve>();

                // Only simple curves with a negative Id and no parents become stand-alone
                // GmSimpleCurves; a null result from Create is dropped without a message.
                int linesCount = standAloneCurves.Count();
                ProgressReporter.StartNumericCustom(0, linesCount, "Converting stand-alone curves...");
                evalMeasure = 0;
                foreach (CcSimpleCurve resultCurve in standAloneCurves)
                {
                    // Create GmCurve
                    GmSimpleCurve gmResultCurve = GmSimpleCurve.Create(resultCurve);
                    if (gmResultCurve != null)
                    {
                        DataCenter.Instance.GmCurves.Add(gmResultCurve, false, null);
                    }

                    evalMeasure++;
                    ProgressReporter.Value(evalMeasure);
                    ProgressReporter.Update();
                }

                // Maps each converted face to its GmSurfaces; solids are assembled from this map,
                // so a face missing here is left out of every solid.
                Dictionary<Face, List<GmSurface>> facesDictionary = new Dictionary<Face, List<GmSurface>>();

                // Process faces. Holes in faces must be treated differenty.
                ProgressReporter.StartNumericCustom(0, _model.Faces.Count(), "Converting faces and creating holes...");
                // Starts at -1 because the counter is raised before each face's work, so the first
                // face reports 0.
                evalMeasure = -1;
                foreach (Face f in _model.Faces)
                {
                    evalMeasure++;
                    ProgressReporter.Value(evalMeasure);
                    ProgressReporter.Update();

                    CcSurface[] ccResultSurfaces = f.ResultSurfaces;

                    if (ccResultSurfaces != null)
                    {
                        // The entry is made before any surface is created, so a face whose
                        // surfaces all fail still maps to an empty list.
                        facesDictionary[f] = new List<GmSurface>();

                        foreach (CcSurface ccResultSurface in ccResultSurfaces)
                        {
                            GmSurface gmResultSurface = GmSurface.Create(ccResultSurface);
                            if (gmResultSurface == null)
                            {
                                Log.Error(string.Format("Cannot create GmSurface from CcSurface: {0} type of {1}", ccResultSurface.Id, ccResultSurface.GetType()), CcMessageLog.ErrorDetails());
                                continue;
                            }

                            // Make hole only with trimmed surface
                            if (gmResultSurface is GmTrimSurface)
                            {
                                // A trim surface is attached to its background surface before any
                                // holes are cut.
                                GmTrimSurface gmTrimResultSurface = (GmTrimSurface)gmResultSurface;
                                gmTrimResultSurface.BackgroundSurface.AddTrimSurface(gmTrimResultSurface, false);
                            }

                            List<List<CcSimpleCurve>> ccHoles = null;
                            // Loops after the first are holes, each turned into one list of
                            // curves; a face with a single loop gets no holes.
                            if (f.Loops.Count > 1)
                            {
                                ccHoles = new List<List<CcSimpleCurve>>();
                                for (int ln = 1; ln < f.Loops.Count; ln++)
                                {
                                    List<CcSimpleCurve> ccHole = new List<CcSimpleCurve>();
                                    foreach (LoopSegment segment in (f.Loops[ln].ModelEntity as Loop)
                                        .Segments.Where(s => s.IsSetEdge))
                                    {
                                        // Subdivide edge if it was subdivided for face
                                        if (segment.Edge.Curve.IsClosed)
                                        {
                                            // Closed hole curves go through the same cache as
                                            // outer boundaries, so a curve already split for a
                                            // face reuses those pieces.
                                            if (!ccCurveDivisions.ContainsKey(segment.Edge.Curve))
                                            {
                                                List<CcCurve> crvs = segment.Edge.Curve.Subdivide(subdivisionParameters);
                                                ccCurveDivisions[segment.Edge.Curve] = crvs.OfType<CcSimpleCurve>().ToArray();
                                            }

                                            foreach (CcSimpleCurve crv in ccCurveDivisions[segment.Edge.Curve])
                                            {
                                                // Each curve with a negative Id is registered in
                                                // DataCenter before it is used as a hole edge.
                                                if (crv.Id < 0)
                                                {
                                                    GmSimpleCurve gmCurve = GmSimpleCurve.Create(crv);
                                                    if (gmCurve != null)
                                                        DataCenter.Instance.GmCurves.Add(gmCurve, true, null);
                                                }
                                                ccHole.Add(crv);
                                            }
                                        }
                                        else
                                        {
                                            if (segment.Edge.Curve.Id < 0)
                                            {
                                                GmSimpleCurve gmCurve = GmSimpleCurve.Create(segment.Edge.Curve);
                                                if (gmCurve != null)
                                                    DataCenter.Instance.GmCurves.Add(gmCurve, true, null);
                                            }
                                            ccHole.Add(segment.Edge.Curve);
                                        }
                                    } // for each edge LoopSegment
                                    ccHoles.Add(ccHole);
                                }
                            }

                            // Cut the holes if any
                            if (ccHoles != null)
                            {
                                // DataCenter mandatorily because trimming tool
                                CcTrimSurface trim;
                                // Holes are cut from the converted surface. When a trim surface
                                // comes back, the cut surface is registered and its trimmed
                                // version replaces it as the face's result.
                                gmResultSurface.Hole(ccHoles, true, CcSurfaceMeshLevel.All, out trim);
                                if (trim != null)
                                {
                                    DataCenter.Instance.GmSurfaces.Add(gmResultSurface, true);
                                    gmResultSurface = new GmTrimSurface(trim);
                                }
                            }

                            // Surface must be added finally to preserve geometry organizer and datacenter in sync
                            facesDictionary[f].Add(gmResultSurface);
                            DataCenter.Instance.GmSurfaces.Add(gmResultSurface, false);
                        }
                    }
                }

                // Create solids using faces
                ProgressReporter.StartNumericCustom(0, _model.Volumes.Count(), "Converting solids...");
                evalMeasure = 0;
                foreach (Volume volume in _model.Volumes)
                {
                    // Collects the GmSurfaces of the faces in the volume's underlying shell; the
                    // error message lists their Ids.
                    var solidSurfaces = getSurfacesFromVolume(volume, facesDictionary);
                    // A null result means these surfaces could not form a solid; the volume is
                    // logged and skipped.
                    GmSolid gmSolid = GmSolid.Create(solidSurfaces);
                    if (gmSolid != null)
                    {
                        DataCenter.Instance.GmSolids.Add(gmSolid);
                    }
                    else
                    {
                        Log.Error(string.Format("Cannot create solid from surfaces: {0}", solidSurfaces.Select(s => s.Id).ToArray().ToStringSeparatedByComma()), CcMessageLog.ErrorDetails());
                    }

                    evalMeasure++;
                    ProgressReporter.Value(evalMeasure);
                    ProgressReporter.Update();
                }

                // Geometry was added in batch mode, so the bounding box is marked for
                // recomputation.
                DataCenter.Instance.NeedToUpdateBoundingBox = true;
            }
            catch (Exception ex)
            {
                // An exception abandons the rest of the conversion; geometry already added to
                // DataCenter stays.
                string innerExceptionMessage = ex.InnerException != null ? ex.InnerException.Message : null;
                Log.Error(ex.Message, innerExceptionMessage);
            }
            finally
            {
                // Batch mode is switched off even after an exception.
                ActiveState.DataCenterBatchMode = false;
                Log.EndEvent("Finish converting IGES to ATENA Studio Preprocessor data");
            }
        }

        /// <summary>
        /// Lazily yields, in segment order, the GmCurve mapped to each edge segment's curve; vertex
        /// segments yield nothing, and a curve missing from the map throws KeyNotFoundException
        /// during enumeration.
        /// </summary>
        private IEnumerable<GmCurve> getCurvesFromLoop(Loop loop, Dictionary<CcCurve, GmCurve> curvesDictionary)
        {
            foreach (LoopSegment segment in loop.Segments)
            {
                if (segment.IsSetEdge == true)
                {
                    yield return curvesDictionary[segment.Edge.Curve];
                }
            }
        }

        /// <summary>
        /// Lazily yields the GmSurfaces of each face in the volume's underlying shell, two for a
        /// face split into halves; faces with no entry in the map are skipped.
        /// </summary>
        private IEnumerable<GmSurface> getSurfacesFromVolume(Volume volume, Dictionary<Face, List<GmSurface>> facesDictionary)
        {
            foreach (Entity faceEntity in (volume.UnderlyingShell.ModelEntity as Shell).Faces)
            {
                if (facesDictionary.ContainsKey(faceEntity.ModelEntity as Face))
                {
                    foreach (var face in facesDictionary[faceEntity.ModelEntity as Face])
                    {
                        yield return face;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one Hollerith field from the front of text and cuts it off together with the
        /// separator after it. An empty field gives length 0, so only the separator is cut and
        /// defaultValue is returned. Example: "4HABCD,..." gives "ABCD" with length 6, so seven
        /// characters are cut.
        /// </summary>
        private string parseHStringInGlobalSection(string defaultValue, ref string text)
        {
            string value = defaultValue;
            int length;
            string v = parseHollerithString(text, out length);
            if (v != null)
            {
                value = v; // null is allowed value for separators
            }
            text = text.Remove(0, length + 1);
            return value;
        }

        /// <summary>
        /// Reads the integer before the next parameter separator, or before the record separator
        /// when no parameter separator is left, and cuts it off with its separator. A separator at
        /// position 0 is an empty field: one character is cut and defaultValue returned. Example:
        /// "11,32,..." gives 11 and leaves "32,...".
        /// </summary>
        private int parseIntegerInGlobalSection(int defaultValue, ref string text)
        {
            int index = text.IndexOf(_globalSection.ParameterSeparator);
            if (index < 0)
                index = text.IndexOf(_globalSection.RecordSeparator);
            if (index == 0)
            {
                text = text.Remove(0, 1);
                return defaultValue;
            }
            int value = parseInteger(text.Substring(0, index));
            text = text.Remove(0, index + 1);
            return value;
        }

        /// <summary>
        /// Works like the integer reader but parses through parseDouble, so D exponents are
        /// accepted: "1.0D-3," gives 0.001.
        /// </summary>
        private double parseDoubleInGlobalSection(double defaultValue, ref string text)
        {
            int index = text.IndexOf(_globalSection.ParameterSeparator);
            if (index < 0)
                index = text.IndexOf(_globalSection.RecordSeparator);
            if (index == 0)
            {
                text = text.Remove(0, 1);
                return defaultValue;
            }
            string substring = text.Substring(0, index);
            defaultValue = parseDouble(substring);
            text = text.Remove(0, index + 1);
            return defaultValue;
        }

        /// <summary>
        /// Consumes the global record field by field in the fixed order of the global section, each
        /// helper cutting its field off the front of value. The loop stops after field 26 or as
        /// soon as only whitespace remains, so a short record leaves the later fields at their
        /// earlier values.
        /// </summary>
        private void processGlobalSection(string sectionString)
        {
            var value = sectionString.ToString();
            for (int i = 1; !string.IsNullOrWhiteSpace(value) && i <= 26; ++i)
            {
                switch (i)
                {
                    case 1:
                        {
                            // A declared parameter separator takes four characters, "1H," plus the
                            // separator that follows it; a default one is an empty field, so only
                            // that separator is cut.
                            if (!_globalSection.IsDefaultParameterSeparator)
                            {
                                value = value.Remove(0, 4);
                            }
                            else
                            {
                                value = value.Remove(0, 1);
                            }
                        }
                        break;
                    case 2:
                        {
                            // A declared record separator also takes four characters, "1H;" plus
                            // the following parameter separator.
                            if (!_globalSection.IsDefaultRecordSeparator)
                            {
                                value = value.Remove(0, 4);
                            }
                            else
                            {
                                value = value.Remove(0, 1);
                            }
                        }
                        break;
                    case 3:
                        _globalSection.CreatedBySoftware = parseHStringInGlobalSection(_globalSection.CreatedBySoftware, ref value);
                        break;
                    case 4:
                        _globalSection.FileName = parseHStringInGlobalSection(_globalSection.FileName, ref value);
                        break;
                    case 5:
                        _globalSection.NativeSystemID = parseHStringInGlobalSection(_globalSection.NativeSystemID, ref value);
                        break;
                    case 6:
                        _globalSection.PreprocessorVersion = parseHStringInGlobalSection(_globalSection.PreprocessorVersion, ref value);
                        break;
                    case 7:
                        _globalSection.NumberBitsForInteger = parseIntegerInGlobalSection(_globalSection.NumberBitsForInteger, ref value);
                        break;
                    case 8:
                        _globalSection.MaxPowerOfTenInFloat = parseIntegerInGlobalSection(_globalSection.MaxPowerOfTenInFloat, ref value);
                        break;
                    case 9:
                        _globalSection.MaxSignificantDigitsInFloat = parseIntegerInGlobalSection(_globalSection.MaxSignificantDigitsInFloat, ref value);
                        break;
                    case 10:
                        _globalSection.MaxPowerOfTenInDouble = parseIntegerInGlobalSection(_globalSection.MaxPowerOfTenInDouble, ref value);
                        break;
                    case 11:
                        _globalSection.MaxSignificantDigitsInDouble = parseIntegerInGlobalSection(_globalSection.MaxSignificantDigitsInDouble, ref value);
                        break;
                    case 12:
                        _globalSection.IdentificationOfCreatingSofware = parseHStringInGlobalSection(_globalSection.IdentificationOfCreatingSofware, ref value);
                        // An empty field with no earlier value falls back to the software name
                        // from field 3.
                        if (_globalSection.IdentificationOfCreatingSofware == null)
                        {
                            _globalSection.IdentificationOfCreatingSofware = _globalSection.CreatedBySoftware;
                        }
                        break;
                    case 13:
                        _globalSection.ModelScale = parseDoubleInGlobalSection(_globalSection.ModelScale, ref value);
                        break;
                    case 14:
                        _globalSection.UnitsFlag = parseIntegerInGlobalSection(_globalSection.UnitsFlag, ref value);
                        break;
                    case 15:
                        _globalSection.UnitsName = parseHStringInGlobalSection(_globalSection.UnitsName, ref value);
                        break;
                    case 16:
                        _globalSection.MaxSubdivisionsOfLineThickness = parseIntegerInGlobalSection(_globalSection.MaxSubdivisionsOfLineThickness, ref value);
                        break;
                    case 17:
                        _globalSection.MaxCurrentThickness = parseDoubleInGlobalSection(_globalSection.MaxCurrentThickness, ref value);
                        break;
                    case 18:
                        _globalSection.TimeOfGeneration = parseHStringInGlobalSection(_globalSection.TimeOfGeneration, ref value);
                        break;
                    case 19:
                        _globalSection.MaxCoordPrecision = parseDoubleInGlobalSection(_globalSection.MaxCoordPrecision, ref value);
                        break;
                    case 20:
                        _globalSection.MaxCoordRoundedByMaxPrecision = parseDoubleInGlobalSection(_globalSection.MaxCoordRoundedByMaxPrecision, ref value);
                        break;
                    case 21:
                        _globalSection.Author = parseHStringInGlobalSection(_globalSection.Author, ref value);
                        break;
                    case 22:
                        _globalSection.AuthorsOrganization = parseHStringInGlobalSection(_globalSection.AuthorsOrganization, ref value);
                        break;
                    case 23:
                        _globalSection.SpecificationFlag = parseIntegerInGlobalSection(_globalSection.SpecificationFlag, ref value);
                        break;
                    case 24:
                        _globalSection.DraftingStandardFlag = parseIntegerInGlobalSection(_globalSection.DraftingStandardFlag, ref value);
                        break;
                    case 25:
                        _globalSection.TimeOfLastModification = parseHStringInGlobalSection(_globalSection.TimeOfLastModification, ref value);
                        break;
                    case 26:
                        _globalSection.ProtocolDescription = parseHStringInGlobalSection(_globalSection.ProtocolDescription, ref value);
                        break;
                }
            }
        }

        /// <summary>
        /// Splits one complete parameter record and builds the model object for its entity type,
        /// linked to its directory entity. Blanks and the record separator are trimmed from both
        /// ends first, so the last field is not joined to the separator. parts[0] is the entity
        /// type; fields that refer to other entities hold directory sequence numbers, resolved
        /// through entityPointers.
        /// </summary>
        private void processParameters(Entity entity, string parametersString)
        {
            string[] parts = parametersString
                .Trim(' ', '\t', _globalSection.RecordSeparator)
                .Split(_globalSection.ParameterSeparator);
            EntityTypes entityType = (EntityTypes)parseInteger(parts[0]);
            try
            {
                switch (entityType)
                {
                    case EntityTypes.Point:
                        ProgressReporter.Text("Loading point ...");
                        // Point ids follow the model's point count, starting from 1.
                        Vertex vertex = new Vertex(_model.PointCount + 1, parsePoint(parts, 1, 0), _lineNumber);
                        _model.AddPoint(vertex, entity);
                        break;
                    case EntityTypes.Line:
                        ProgressReporter.Text("Loading line ...");
                        // A line record holds start x, y, z in parts 1 to 3 and end x, y, z in
                        // parts 4 to 6.
                        CcPoint v1 = new CcPoint(new CcPoint3d(parseDouble(parts[1]), parseDouble(parts[2]), parseDouble(parts[3])));
                        CcPoint v2 = new CcPoint(new CcPoint3d(parseDouble(parts[4]), parseDouble(parts[5]), parseDouble(parts[6])));
                        CcLineCurve line = new CcLineCurve(v1, v2);
                        _model.AddCurve(line, this._lineNumber, entity);
                        break;
                    case EntityTypes.RationalBSplineCurve:
                        ProgressReporter.Text("Loading rational b-spline curve ...");
                        CcCurve curve = parseCurve(entity, parts);
                        if (curve != null)
                        {
                            _model.AddCurve(curve, this._lineNumber, entity);
                        }
                        else
                        {
                            // Flagging the type blocks later edge lists, and through them loops,
                            // faces, shells and solids.
                            _errorFlags[entityType] = true;
                            Log.Error(string.Format("Cannot create NURBS curve (ln {0})", _lineNumber));
                        }
                        break;
                    case EntityTypes.RationalBSplineSurface:
                        ProgressReporter.Text("Loading rational b-spline surface ...");
                        CcSurface surface = parseSurface(entity, parts);
                        if (surface != null)
                        {
                            _model.AddSurface(surface, _lineNumber, entity);
                        }
                        else
                        {
                            _errorFlags[entityType] = true;
                            Log.Error(string.Format("Cannot create NURBS surface (ln {0})", _lineNumber));
                        }
                        break;
                    case EntityTypes.VertexList:
                        ProgressReporter.Text("Loading vertex list ...");
                        // Vertices in a list are numbered after the existing points; coordinates
                        // start at parts[2], three per vertex, so vertex 2 (i = 1) reads parts[5]
                        // to parts[7].
                        int vertexCount = parseInteger(parts[1]);
                        VertexList vertexList = new VertexList(this._lineNumber);
                        for (int i = 0; i < vertexCount; ++i)
                        {
                            vertexList.Add(new Vertex(_model.PointCount + i + 1, parsePoint(parts, 2, i), _lineNumber));
                        }
                        _model.AddVertexList(vertexList, entity);
                        break;
                    case EntityTypes.EdgeList:
                        // Edge lists depend on vertex lists and curves. Once either type has
                        // failed anywhere earlier in the file, every later edge list is skipped
                        // and flagged, which in turn blocks loops, faces, shells and solids.
                        if (_errorFlags.ContainsKey(EntityTypes.VertexList)
                            || _errorFlags.ContainsKey(EntityTypes.RationalBSplineCurve))
                        {
                            // Either data aren't present or contains error
                            _errorFlags[entityType] = true;
                            break;
                        }
                        ProgressReporter.Text("Loading edge list ...");
                        // The edge count is followed by five fields per edge, read by parseEdge.
                        int edgeCount = parseInteger(parts[1]);
                        EdgeList edgeList = new EdgeList(_lineNumber);
                        for (int i = 0; i < edgeCount; ++i)
                        {
                            edgeList.Add(parseEdge(parts, i));
                        }
                        _model.AddEdgeList(edgeList, entity);
                        break;
                    case EntityTypes.Loop:
                        if (_errorFlags.ContainsKey(EntityTypes.EdgeList)
                            || _errorFlags.ContainsKey(EntityTypes.VertexList))
                        {
                            // Either data aren't present or contains error
                            _errorFlags[entityType] = true;
                            break;
                        }
                        ProgressReporter.Text("Loading loop ...");
                        int nIn = parseInteger(parts[1]);
                        Loop loop = new Loop(_lineNumber);
                        // curPartIndex moves through variable-length segments, since
                        // parseLoopSegment leaves it just past each segment it reads.
                        int curPartIndex = 2;
                        bool loopContainsError = false;
                        for (int i = 0; i < nIn; ++i)
                        {
                            LoopSegment segment = parseLoopSegment(parts, ref curPartIndex);
                            if (segment != null)
                            {
                                loop.Segments.Add(segment);
                            }
                            else
                            {
                                _errorFlags[entityType] = true;
                                loopContainsError = true;
                                Log.Error(string.Format("Cannot create a loop segment (ln {0})", _lineNumber));
                                break;
                            }
                        }
                        // A loop with a failed segment is not added to the model at all.
                        if (loopContainsError)
                        {
                            break;
                        }
                        _model.AddLoop(loop, entity);
                        break;
                    case EntityTypes.Face:
                        // Faces need loops; a failed loop type skips and flags every later face.
                        if (_errorFlags.ContainsKey(EntityTypes.Loop))
                        {
                            // Either data aren't present or contains error
                            _errorFlags[entityType] = true;
                            break;
                        }
                        ProgressReporter.Text("Loading face ...");
                        Face face = parseFace(parts);
                        if (face != null)
                        {
                            _model.AddFace(face, entity);
                        }
                        else
                        {
                            _errorFlags[entityType] = true;
                            Log.Error(string.Format("Cannot create a loop segment (ln {0})", _lineNumber));
                        }
                        break;
                    case EntityTypes.Shell:
                        if (_errorFlags.ContainsKey(EntityTypes.Face))
                        {
                            // Either data aren't present or contains error
                            _errorFlags[entityType] = true;
                            break;
                        }
                        ProgressReporter.Text("Loading shell ...");
                        Shell shell = parseShell(entity, parts);
                        if (shell != null)
                        {
                            _model.AddShell(shell, entity);
                        }
                        else
                        {
                            _errorFlags[entityType] = true;
                            Log.Error(string.Format("Cannot create a shell (ln {0})", _lineNumber));
                        }
                        break;
                    case EntityTypes.ManifoldBoundaryRepresentation:
                        if (_errorFlags.ContainsKey(EntityTypes.Shell))
                        {
                            // Either data aren't present or contains error
                            _errorFlags[entityType] = true;
                            break;
                        }
                        ProgressReporter.Text("Loading manifold boundary representation (volume) ...");
                        Volume solid = parseSolid(parts);
                        if (solid != null)
                        {
                            _model.AddVolume(solid, entity);
                        }
                        else
                        {
                            _errorFlags[entityType] = true;
                            Log.Error(string.Format("Cannot create a solid from boundary surfaces (ln {0})", _lineNumber));
                        }
                        break;
                    // Color and property entities are accepted and ignored; any other unhandled
                    // type only logs a warning.
                    case EntityTypes.ColorDefinition:
                        break;
                    case EntityTypes.Property:
                        break;

                    default:
                        Log.Warning(string.Format("Unsupported entity type: {0}", entityType.ToString()));
                        break;
                }
            }
            catch (IgesImportException ex)
            {
                // The type is flagged before rethrowing so dependent entities later in the file
                // are skipped; load then logs the exception.
                _errorFlags[entityType] = true;
                throw ex;
            }
        }

        /// <summary>
        /// Reads the outer shell pointer and its orientation flag, then a count of void shells
        /// followed by pointer and flag pairs from parts[4]; a count of 2 reads parts[4] to
        /// parts[7]. Pointers must name directory entries already read.
        /// </summary>
        private Volume parseSolid(string[] parts)
        {
            int outerShellDirectoryEntry = parseInteger(parts[1]);
            Entity outerShellEntity = entityPointers[outerShellDirectoryEntry];
            bool outerShellOrientationFlag = parseBool(parts[2]);
            Volume solid = new Volume(_model.VolumeCount + 1, outerShellEntity,
                outerShellOrientationFlag, _lineNumber);
            int n = parseInteger(parts[3]);
            for (int i = 0; i < n; ++i)
            {
                int innerShellDirectoryEntry = parseInteger(parts[4 + i * 2]);
                bool innerShellOrientationFlag = parseBool(parts[5 + i * 2]);
                Entity innerShellEntity = entityPointers[innerShellDirectoryEntry];
                solid.AddVoidShell(innerShellEntity, innerShellOrientationFlag);
            }
            return solid;
        }

        /// <summary>
        /// Reads a face count and then one face pointer and orientation flag pair per face from
        /// parts[2]; face 3 (i = 2) reads parts[6] and parts[7]. The Shell's first constructor
        /// argument is true only when the second directory line gave form number 1.
        /// </summary>
        private Shell parseShell(Entity entity, string[] parts)
        {
            int n = parseInteger(parts[1]);
            Shell shell = new Shell((entity.FormNumber == 1), _lineNumber);
            for (int i = 0; i < n; ++i)
            {
                int faceDirectoryEntry = parseInteger(parts[2 + i * 2]);
                bool orientationFlag = parseBool(parts[3 + i * 2]);
                Entity faceEntity = entityPointers[faceDirectoryEntry];
                shell.AddFace(faceEntity, orientationFlag);
            }
            return shell;
        }

        /// <summary>
        /// parts[1] is the surface pointer, parts[2] the loop count and parts[3] a flag, with one
        /// loop pointer per loop from parts[4]. The first loop is the one convert treats as the
        /// outer boundary and the rest as holes. Face ids follow the model's face count.
        /// </summary>
        private Face parseFace(string[] parts)
        {
            int surfaceDE = parseInteger(parts[1]);
            int n = parseInteger(parts[2]);
            bool orientationFlag = parseBool(parts[3]);
            List<Entity> loopEntities = new List<Entity>();
            for (int i = 0; i < n; ++i)
            {
                int loopDirectoryEntry = parseInteger(parts[4 + i]);
                Entity loopEntity = entityPointers[loopDirectoryEntry];
                loopEntities.Add(loopEntity);
            }
            Entity surfaceEntity = entityPointers[surfaceDE];
            return new Face(_model.FaceCount + 1, surfaceEntity,
                orientationFlag, loopEntities, _lineNumber);
        }

        /// <summary>
        /// Reads one segment from baseIndex and leaves baseIndex just past it: type, pointer to an
        /// edge or vertex list, 1-based index into it, orientation flag, count n1, then n1 pairs of
        /// flag and curve pointer. A segment with n1 = 0 takes five fields, one with n1 = 2 takes
        /// nine.
        /// </summary>
        private LoopSegment parseLoopSegment(string[] parts, ref int baseIndex)
        {
            int edgeType = parseInteger(parts[baseIndex++]);
            int edgeDE = parseInteger(parts[baseIndex++]);
            int index = parseInteger(parts[baseIndex++]);
            bool orientationFlag = parseBool(parts[baseIndex++]);
            int n1 = parseInteger(parts[baseIndex++]);

            LoopSegment segment;
            // Type 0 makes an edge segment and type 1 a vertex segment; any other type throws with
            // Information severity, so the loop type is flagged and the rest of the line skipped.
            if (edgeType == 0 || edgeType == 1)
            {
                bool isEdge = edgeType == 0;
                segment = new LoopSegment(edgeDE, index - 1, entityPointers, orientationFlag, isEdge);
            }
            else
            {
                throw new IgesImportException(string.Format("Type {0} for type of loop segment edge is not supported.", edgeType), _lineNumber, MessageType.Information);
            }

            for (int i = 0; i < n1; ++i)
            {
                bool curveOrientationFlag = parseBool(parts[baseIndex++]);
                int entityDE = parseInteger(parts[baseIndex++]);
                Entity edgeGeometricEntity = entityPointers[entityDE];
                segment.AddCurve(edgeGeometricEntity, curveOrientationFlag);
            }

            return segment;
        }

        /// <summary>
        /// Edges follow the count in parts[1] with five fields each: curve pointer, start vertex
        /// list pointer, start vertex index, end vertex list pointer, end vertex index. The base
        /// (edgeIndex + 1) * 5 - 3 equals 5 * edgeIndex + 2, so edge 0 reads parts[2] to parts[6]
        /// and edge 1 reads parts[7] to parts[11].
        /// </summary>
        private Edge parseEdge(string[] parts, int edgeIndex)
        {
            int baseIndex = (edgeIndex + 1) * 5 - 3;
            int z = parseInteger(parts[baseIndex]);
            int entityDE = parseInteger(parts[baseIndex + 1]);
            int v1Index = parseInteger(parts[baseIndex + 2]);
            int p = parseInteger(parts[baseIndex + 3]);
            int v2Index = parseInteger(parts[baseIndex + 4]);
            Entity z2Entity = entityPointers[z];
            Entity vertexListEntity1 = entityPointers[entityDE];
            Entity vertexListEntity2 = entityPointers[p];
            VertexList vertexList1 = vertexListEntity1.ModelEntity as VertexList;
            VertexList vertexList2 = vertexListEntity2.ModelEntity as VertexList;
            // A curve entity whose model object is not a CcSimpleCurve gives a null curve, which
            // validate reports for segments using this edge.
            CcSimpleCurve curve = z2Entity.ModelEntity as CcSimpleCurve;
            // Vertex indices in the file are 1-based. Ids follow the model's edge count, which
            // stays fixed while one list is parsed because the list is added only after all its
            // edges are read.
            return new Edge(_model.EdgeCount + edgeIndex + 1, curve,
                vertexList1[v1Index - 1], vertexList2[v2Index - 1], this._lineNumber);
        }

        /// <summary>
        /// Reads the index-th x, y, z triple counted from parts[baseIndex].
        /// </summary>
        private CcPoint3d parsePoint(string[] parts, int baseIndex, int index)
        {
            double x = parseDouble(parts[baseIndex + index * 3]);
            double y = parseDouble(parts[baseIndex + index * 3 + 1]);
            double z = parseDouble(parts[baseIndex + index * 3 + 2]);
            return new CcPoint3d(x, y, z);
        }

        /// <summary>
        /// Reads a rational B-spline surface: degrees-related counts k1, k2, m1, m2 in parts[1] to
        /// parts[4], five property flags, then u knots, v knots, weights and control points, each
        /// located from the counts.
        /// </summary>
        private CcSurface parseSurface(Entity entity, string[] parts)
        {
            int k1 = parseInteger(parts[1]);
            int k2 = parseInteger(parts[2]);
            int m1 = parseInteger(parts[3]);
            int m2 = parseInteger(parts[4]);

            // Flags that are thrown away are still parsed, so a malformed value throws; only the
            // third property (parts[7]) is used.
            parseBool(parts[5]);
            parseBool(parts[6]);
            bool prop3 = parseBool(parts[7]);
            parseBool(parts[8]);
            parseBool(parts[9]);

            // With A = 1 + k1 - m1 + 2 * m1 = k1 + m1 + 1 (and B likewise for v), the file stores
            // the u knots in parts[10] to parts[10 + A] and the v knots in parts[11 + A] to
            // parts[11 + A + B].
            int boundI = 1 + k1 - m1;
            int boundJ = 1 + k2 - m2;
            int uKnotsAndWeightsEndIndex = boundI + 2 * m1;
            int vKnotsAndWeightsEndIndex = boundJ + 2 * m2;

            int cpCount = (1 + k1) * (1 + k2);

            // Only k1 + m1 u knots are read, parts[11] to parts[9 + A], leaving out the first and
            // last stored values; the v loop does the same starting at parts[12 + A].
            double[] uKnots = new double[uKnotsAndWeightsEndIndex - 1];
            for (int i = 1; i < uKnotsAndWeightsEndIndex; ++i)
            {
                uKnots[i - 1] = parseDouble(parts[10 + i], false);
            }

            double[] vKnots = new double[vKnotsAndWeightsEndIndex - 1];
            for (int j = 1; j < vKnotsAndWeightsEndIndex; ++j)
            {
                vKnots[j - 1] = parseDouble(parts[11 + uKnotsAndWeightsEndIndex + j], false);
            }

            // Weights start at parts[12 + A + B] with i varying fastest, and the points follow the
            // cpCount weights with three values each. Example: a bicubic 4 by 4 surface (k1 = k2 =
            // m1 = m2 = 3) has A = B = 7, so u knots are parts[11] to parts[16], v knots parts[19]
            // to parts[24], weights parts[26] to parts[41] and points start at parts[42].
            double[,] weights = new double[k1 + 1, k2 + 1];
            CcPoint3d[,] points = new CcPoint3d[k1 + 1, k2 + 1];
            for (int j = 0; j <= k2; ++j)
            {
                for (int i = 0; i <= k1; ++i)
                {
                    int index = j * (k1 + 1) + i;
                    weights[i, j] = parseDouble(parts[12 + uKnotsAndWeightsEndIndex + vKnotsAndWeightsEndIndex + index], false);
                }
            }
            for (int j = 0; j <= k2; ++j)
            {
                for (int i = 0; i <= k1; ++i)
                {
                    int index = j * (k1 + 1) + i;
                    double x = parseDouble(parts[12 + uKnotsAndWeightsEndIndex + vKnotsAndWeightsEndIndex + cpCount + index * 3], false);
                    double y = parseDouble(parts[12 + uKnotsAndWeightsEndIndex + vKnotsAndWeightsEndIndex + cpCount + index * 3 + 1], false);
                    double z = parseDouble(parts[12 + uKnotsAndWeightsEndIndex + vKnotsAndWeightsEndIndex + cpCount + index * 3 + 2], false);
                    points[i, j] = new CcPoint3d(x, y, z);
                }
            }

            // Control points are listed with i outer and j inner, unlike the file's j-major order;
            // for a 4 by 4 net, point (i, j) goes to list position 4i + j.
            List<CcControlPoint> controlPoints = new List<CcControlPoint>();
            for (int i = 0; i <= k1; i++)
            {
                for (int j = 0; j <= k2; j++)
                {
                    var controlPoint = new CcControlPoint(points[i, j], weights[i, j]);
                    controlPoints.Add(controlPoint);
                }
            }
            uKnots = CcNurbsCurve.NormalizeKnotVector(uKnots);
            vKnots = CcNurbsCurve.NormalizeKnotVector(vKnots);

            uKnots = CcNurbsCurve.FixToleranceErrorsInKnotVector(uKnots);
            vKnots = CcNurbsCurve.FixToleranceErrorsInKnotVector(vKnots);

            // Orders are degree plus one and counts are k plus one; the first argument is the
            // negation of the third property flag.
            return CcNurbsSurface.Create(!prop3, (m1 + 1), (m2 + 1), (k1 + 1), (k2 + 1), controlPoints, uKnots, vKnots);
        }

        /// <summary>
        /// Reads a rational B-spline curve with the one-direction form of the surface layout. With
        /// A = k + m + 1, knots are read from parts[8] to parts[6 + A], weights from parts[8 + A],
        /// points from parts[9 + A + k] and the parameter range from parts[12 + A + 4k] and
        /// parts[13 + A + 4k]. Example: k = m = 3 gives knots parts[8] to parts[13], weights
        /// parts[15] to parts[18], points parts[19] to parts[30], range parts[31] and parts[32].
        /// </summary>
        private CcCurve parseCurve(Entity entity, string[] parts)
        {
            int k = parseInteger(parts[1]);
            int m = parseInteger(parts[2]);
            parseBool(parts[3]);
            parseBool(parts[4]);
            parseBool(parts[5]);
            parseBool(parts[6]);
            int boundIndex = 1 + k - m + 2 * m;

            double[] knots = new double[boundIndex - 1];
            for (int i = 1; i < boundIndex; ++i)
            {
                knots[i - 1] = parseDouble(parts[7 + i], false);
            }

            double[] weights = new double[k + 1];
            CcPoint3d[] points = new CcPoint3d[k + 1];
            for (int i = 0; i <= k; ++i)
            {
                weights[i] = parseDouble(parts[8 + boundIndex + i], false);
            }
            for (int i = 0; i <= k; ++i)
            {
                double x = parseDouble(parts[9 + boundIndex + k + i * 3], false);
                double y = parseDouble(parts[9 + boundIndex + k + i * 3 + 1], false);
                double z = parseDouble(parts[9 + boundIndex + k + i * 3 + 2], false);
                points[i] = new CcPoint3d(x, y, z);
            }
            // A degree-1 curve with two control points becomes a straight line at once, without
            // building a NURBS curve or reading the range.
            if (m == 1 && points.Length == 2)
            {
                return CcLineCurve.Create(new CcLineSegment(points[0], points[1]));
            }

            CcNurbsCurve curve = CcNurbsCurve.Create(m, points, knots, weights);
            if (curve != null)
            {
                // The domain is read only when the NURBS curve was created.
                double vStart = parseDouble(parts[12 + boundIndex + 4 * k], false);
                double vEnd = parseDouble(parts[13 + boundIndex + 4 * k], false);
                curve.SetDomain(new CcInterval(vStart, vEnd));
            }

            // A NURBS curve that the library reports as straight is replaced by a line between its
            // end points.
            if (curve != null && curve.IsLine)
            {
                return CcLineCurve.Create(new CcLineSegment(curve.PointAtStart, curve.PointAtEnd));
            }
            return curve;
        }

        private int parseInteger(string s)
        {
            // A blank field means 0; text that is not an integer throws with Information severity,
            // which load treats as skipping the line.
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0;
            }
            int value;
            if (!int.TryParse(s, out value))
            {
                throw new IgesImportException("Integer expected", this._lineNumber, MessageType.Information);
            }
            return value;
        }

        /// <summary>
        /// A blank field gives 0.0. With round set and a positive MaxCoordPrecision, the value is
        /// cut to a whole number of steps toward zero: 1.237 with step 0.01 gives 1.23, and -1.237
        /// gives -1.23.
        /// </summary>
        private double parseDouble(string s, bool round = false)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0.0;
            }
            // IGES double exponents use D: "2.1D0" becomes "2.1E0".
            s = s.Replace("D", "E");
            double value;
            if (!ParserHelper.TryParse(s, out value, MessageDisplayType.None))
            {
                throw new IgesImportException("Floating-point number expected", _lineNumber, MessageType.Information);
            }

            if (round && _globalSection.MaxCoordPrecision > 0)
            {
                double step = _globalSection.MaxCoordPrecision;
                double stepDivision = value / step;
                value = (int)stepDivision * step;
            }

            return value;
        }

        /// <summary>
        /// Works like parseDouble for float values, but parses with float.TryParse and without the
        /// D-exponent replacement.
        /// </summary>
        private float parseFloat(string s, bool round = false)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0.0f;
            }
            float value;
            if (!float.TryParse(s, out value))
            {
                throw new IgesImportException("Floating-point number expected", _lineNumber, MessageType.Information);
            }

            if (round && _globalSection.MaxCoordPrecision > 0)
            {
                float step = (float)_globalSection.MaxCoordPrecision;
                value = (int)(value / step) * step;
            }

            return value;
        }

        /// <summary>
        /// Accepts "true" or "false" text, otherwise an integer where any nonzero value is true;
        /// blank gives false, and text that is neither throws through parseInteger.
        /// </summary>
        private bool parseBool(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            bool value;
            if (!bool.TryParse(s, out value))
            {
                return parseInteger(s) != 0;
            }
            return value;
        }

        /// <summary>
        /// Returns null with length 0 when s is blank, starts with a separator (an empty field) or
        /// contains no H. Otherwise the number before the first H is the declared length, which
        /// counts each diacritic as two columns, so Substring takes too many characters; the extra
        /// ones are removed and length reduced. Example: "5Hcafé," takes "café,", finds one
        /// diacritic and returns "café" with length 6.
        /// </summary>
        private string parseHollerithString(string s, out int length)
        {
            length = 0;
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }
            if (s.StartsWith(_globalSection.ParameterSeparator.ToString()) || s.StartsWith(_globalSection.RecordSeparator.ToString()))
            {
                return null;
            }
            int indexOfLetterH = s.IndexOf("H");
            if (indexOfLetterH < 0)
            {
                return null;
            }
            int parsedLength = parseInteger(s.Substring(0, indexOfLetterH));
            string value = s.Substring(indexOfLetterH + 1, parsedLength);

            int numberOfDiacritics = GetNumberOfDiacritics(value);

            length = 1 + indexOfLetterH + parsedLength - numberOfDiacritics;

            if (numberOfDiacritics > 0)
                value = value.Remove(value.Length - numberOfDiacritics, numberOfDiacritics);

            return value;
        }

        /// <summary>
        /// Gets number of diacritic characters in text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int GetNumberOfDiacritics(string text)
        {
            // Each character is tested alone, so text with two accented letters counts 2; load and
            // the Hollerith parser use this count as the number of extra columns.
            int count = 0;

            foreach (char ch in text)
            {
                if (new string(ch, 1).HasDiacritics()) count++;
            }

            return count;
        }

        /// <summary>
        /// Substring by bytes not chars.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="byteStart"></param>
        /// <param name="byteLength"></param>
        /// <returns></returns>
        private static string ColSubstring(string line, int byteStart, int byteLength)
        {
            // Counts two columns for each character with diacritics and one otherwise, skips
            // characters until byteStart columns are reached, then takes characters until
            // byteStart + byteLength is reached. A double-width character that starts before the
            // first column is left out, one that starts before the stop is kept whole. Example:
            // "é12345" with start 1 and length 3 gives "12"; a line that is too short gives a
            // shorter or empty result.
            int count = 0;
            int i = 0;
            for (; i < line.Length && count < byteStart; i++)
                count += new string(line[i], 1).HasDiacritics() ? 2 : 1;
            int byteStop = byteStart + byteLength;
            int j = i;
            for (; j < line.Length && count < byteStop; j++)
                count += new string(line[j], 1).HasDiacritics() ? 2 : 1;
            string res = line.Substring(i, j - i);
            return res;
        }

        #endregion

        #endregion
    }

}
