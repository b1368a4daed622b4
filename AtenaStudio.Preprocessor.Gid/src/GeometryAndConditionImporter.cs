/*
 * Imports a GiD project into the preprocessor's data model. ReadGeoFile creates geometry and
 * registers each object in DataCenter and in an import-id dictionary on this instance. ReadLinFile
 * fills Intervals with per-interval condition values. ReadCndFile then resolves those values
 * against the dictionaries to create conditions, monitors, load cases and construction processes,
 * so it needs both earlier passes. Each reader picks binary or text format from the file's first
 * four bytes and stores the result in the static IsBinary; the loaders use it to choose between
 * the reader that advances byteNumber and the one that advances lineNumber.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// gid files import
    /// </summary>
    public class GeometryAndConditionImporter : GidImport
    {
        #region Public fields (Project info)

        /// <summary>
        /// Binary flag
        /// </summary>
        public static bool IsBinary;

        /// <summary>
        /// GiD Header
        /// </summary>
        public static string Header;

        /// <summary>
        /// GiD Problem Type
        /// </summary>
        public static string ProblemType;

        /// <summary>
        /// Space type
        /// </summary>
        public static SpaceType SpaceType;

        /// <summary>
        /// Analysis type
        /// </summary>
        public static AnalysisType AnalysisType;
        #endregion

        #region Private members
        /// <summary>
        /// Log reporting errors, warnings and messages
        /// </summary>
        private Log _log;
        #endregion

        #region internal members for communication using LinFile (import conditions)

        /// <summary>
        /// Layers
        /// </summary>
        internal Dictionary<int, Layer> Layers;
        /// <summary>
        /// Dictionary of imported mesh data
        /// </summary>
        internal Dictionary<int, GidMesh> GidMesh;

        /// <summary>
        /// Mesh sizes
        /// </summary>
        internal List<FEMeshParams> Mesh;

        /// <summary>
        /// Geometrical points
        /// </summary>
        internal Dictionary<int, GmPoint> Points;

        /// <summary>
        /// Geometrical curves
        /// </summary>
        internal Dictionary<int, GmCurve> Curves;

        /// <summary>
        /// Segments of each polyline that was read as separate curves, keyed by the polyline's
        /// imported id; each value is the PolylineList instance built while that polyline was read.
        /// </summary>
        internal Dictionary<int, List<GmCurve>> Polylines;

        /// <summary>
        /// Collector shared with LoadLineCurve, LoadCircleCurve and LoadNURBSCurve: when they are
        /// called with their polyline flag set they append here, so LoadPolylineCurve assigns a new
        /// list before reading segments; it is null until the first such polyline.
        /// </summary>
        internal List<GmCurve> PolylineList;

        /// <summary>
        /// Surfaces keyed by imported id. Untrimmed surfaces are added under their own id; for
        /// trimmed NURBS surfaces the trim surfaces are added instead. Because an id is added only
        /// once, the first surface registered under an id is the one conditions find.
        /// </summary>
        internal Dictionary<int, GmSurface> Surfaces;

        /// <summary>
        /// Solids keyed by imported id, filled by LoadSolid and searched by GetGeometryObject when
        /// a condition, selection or monitor targets a solid.
        /// </summary>
        private Dictionary<int, GmSolid> Solids;

        /// <summary>
        /// 2D interface
        /// </summary>
        private Dictionary<int, GmInterface2d> Interface2d;

        /// <summary>
        /// 3D interface
        /// </summary>
        private Dictionary<int, GmInterface3d> Interface3d;

        /// <summary>
        /// Intervals with assigned conditions
        /// </summary>
        private List<Dictionary<int, List<string[]>>> Intervals;

        private Dictionary<int, List<string>> GiDConditions;

        /// <summary>
        /// Working record of the cnd condition being parsed. Index 0 is parsed as the condition
        /// number keyed in Intervals, index 1 is the condition type name, and each later entry is a
        /// question name whose position matches the value position in the lin rows; it is cleared
        /// after each end tag.
        /// </summary>
        private List<string> PropertiesList;

        private List<AmLoadCase> LoadCaseList;

        /// <summary>
        /// Last task in DataCenter at the moment a construction-process entry is handled; it is
        /// refreshed for every such entry.
        /// </summary>
        private AmTask task;

        /// <summary>
        /// Only geometry is imported, no element types are assigned
        /// </summary>
        public bool OnlyGeometry;

        /// <summary>
        /// Reader of the binary file
        /// </summary>
        public BinaryReader binary;

        /// <summary>
        /// Reader of the ASCII file
        /// </summary>
        public StreamReader stream;
        #endregion

        #region methods

        /// <summary>
        /// Is axisymmetric variable passed from gid because in binary is always 0 
        /// and can't recognize which problem is axisymmetic or plane stress
        /// </summary>
        public static void GetProjectInfo(string path, bool isAxisymmetric)
        {
            // Becomes true at the first record after the mesh section whose checked value is
            // nonzero; stays false when no such record is scanned.
            bool isSpace3D = false;

            // FileMode.Open throws if the file does not exist. The one stream is shared by the
            // format check and by the reader created for the chosen format, which carries on after
            // the four bytes already consumed.
            using (FileStream fileStream = File.Open(path, FileMode.Open))
            {
                byte[] fourBytes = new byte[4];
                fileStream.Read(fourBytes, 0, 4);
                // A binary file starts with a little-endian int32 whose low byte is the header
                // length and whose other three bytes are zero, e.g. bytes 12,0,0,0; any other four
                // bytes select the text path.
                if (fourBytes[0] != 0 && fourBytes[1] == 0 && fourBytes[2] == 0 && fourBytes[3] == 0)
                {
                    IsBinary = true;

                    using (BinaryReader binary = new BinaryReader(fileStream))
                    {
                        // Fills the static Header and ProblemType; fourBytes[0] gives the number
                        // of header bytes to read.
                        ReadBinaryHeader(binary, fourBytes);

                        GidLayer gidLayer = new GidLayer();
                        // Layers and mesh data are skipped without being stored, which leaves the
                        // reader at the first geometry record.
                        gidLayer.SkipLayers(binary);

                        GidMesh gidMesh = new GidMesh(Header);
                        gidMesh.SkipMeshData(binary);

                        // Records are scanned while their leading int32 is 1; for each one 48
                        // bytes are skipped and the following double is tested, so the first
                        // nonzero value marks the project as 3D and ends the scan.
                        while (binary.ReadInt32() == 1)
                        {
                            binary.ReadBytes(48);
                            if (binary.ReadDouble() != 0)
                            {
                                isSpace3D = true;
                                break;
                            }
                        }
                    }
                }

                else
                {
                    IsBinary = false;
                    using (StreamReader stream = new StreamReader(fileStream))
                    {
                        // The header line is discarded here, whereas ReadGeoFile keeps it; the
                        // second line is the problem type and the third is skipped.
                        stream.ReadLine();
                        ProblemType = stream.ReadLine();

                        stream.ReadLine();

                        // Each loop consumes lines up to and including the next line that is
                        // exactly "0", skipping two sections before the records are scanned.
                        while (stream.ReadLine() != "0") { }
                        while (stream.ReadLine() != "0") { }

                        // Each record line beginning with "1 " is followed by a line whose third
                        // space-separated token is compared as text with "0"; any other text marks
                        // the project as 3D.
                        while (stream.ReadLine().Substring(0, 2) == "1 ")
                        {
                            if (stream.ReadLine().Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[2] != "0")
                            {
                                isSpace3D = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Substring tests run on the lower-cased problem type in this order, so a name holding
            // both "static" and "creep" gives Static, and an unmatched name also gives Static.
            // Example: "X_Dynamic_Y" matches "dynamic".
            if (ProblemType.ToLower().Contains("static")) { AnalysisType = AnalysisType.Static; }
            else if (ProblemType.ToLower().Contains("dynamic")) { AnalysisType = AnalysisType.Dynamic; }
            else if (ProblemType.ToLower().Contains("creep")) { AnalysisType = AnalysisType.Creep; }
            else if (ProblemType.ToLower().Contains("transport")) { AnalysisType = AnalysisType.Transport; }
            else { AnalysisType = AnalysisType.Static; }

            // A 3D finding overrides the caller's axisymmetric flag, which only chooses between
            // axisymmetric and plain 2D when no nonzero value was seen.
            if (isSpace3D) { SpaceType = SpaceType.Atena3D; }
            else if (isAxisymmetric) { SpaceType = SpaceType.Axisymmetric; }
            else { SpaceType = SpaceType.Atena2D; }
        }
        /// <summary>
        /// Creates empty lookup collections for one import. The static SpaceType is overwritten
        /// with spaceType (default Atena3D), replacing any value set earlier by GetProjectInfo
        /// unless the caller passes that value in.
        /// </summary>
        public GeometryAndConditionImporter(Log log, GidImporterManager gidImporterManager, SpaceType spaceType = SpaceType.Atena3D)
        {
            _log = log;
            _gidImporterManager = gidImporterManager;

            Layers = new Dictionary<int, Layer>();
            GidMesh = new Dictionary<int, GidMesh>();
            Mesh = new List<FEMeshParams>();
            Points = new Dictionary<int, GmPoint>();
            Curves = new Dictionary<int, GmCurve>();
            Polylines = new Dictionary<int, List<GmCurve>>();
            Surfaces = new Dictionary<int, GmSurface>();
            Solids = new Dictionary<int, GmSolid>();
            Interface2d = new Dictionary<int, GmInterface2d>();
            Interface3d = new Dictionary<int, GmInterface3d>();
            Solids = new Dictionary<int, GmSolid>();

            LoadCaseList = new List<AmLoadCase>();
            Intervals = new List<Dictionary<int, List<string[]>>>();
            GiDConditions = new Dictionary<int, List<string>>();
            SpaceType = spaceType;
        }

        /// <summary>
        /// Reads *.geo file. Creates points, curves, surfaces and solids.
        /// </summary>
        /// <param name="fileName">geo file path</param>
        public bool ReadGeoFile(string fileName, DoWorkEventArgs e)
        {
            // The line count drives text progress; the binary branch replaces it with the byte
            // length because progress there is tracked in bytes.
            _totalNumber = File.ReadLines(fileName).Count();

            using (FileStream fileStream = File.Open(fileName, FileMode.Open))
            {
                ProgressReporter.StartNumericCustom(0, 100, "Loading layers ...");

                // Counters are reset so progress restarts for this file; the readers receive them
                // by ref and advance them as they consume input.
                lineNumber = 0;
                _lastLineNumber = 0;

                byte[] fourBytes = new byte[4];
                fileStream.Read(fourBytes, 0, 4);
                // The same four-byte test as in GetProjectInfo: a nonzero first byte followed by
                // three zero bytes selects the binary format.
                if (fourBytes[0] != 0 && fourBytes[1] == 0 && fourBytes[2] == 0 && fourBytes[3] == 0)
                {
                    _totalNumber = fileStream.Length;
                    IsBinary = true;
                    
                    using (BinaryReader binary = new BinaryReader(fileStream))
                    {
                        // Published on the instance so the Gid* readers, which are handed this
                        // importer, read from the same BinaryReader; LoadPolylineCurve also reads
                        // from this field directly.
                        this.binary = binary;

                        ReadBinaryHeader(binary, fourBytes);

                        // byteNumber resumes at a fixed value of 30 after the header; the binary
                        // readers add the size of everything they read to it.
                        byteNumber = 30;

                        //layers
                        List<GidLayer> gidLayers = new List<GidLayer>();
                        // Layer records are read until ReadBinary returns false. A cancel request
                        // breaks only this loop, so the mesh and geometry loops each still read
                        // one record before they see the request and stop.
                        bool goOn = true;
                        while (goOn)
                        {
                            GidLayer gidLayer = new GidLayer();
                            goOn = gidLayer.ReadBinary(this, ref byteNumber);
                            if (goOn)
                            {
                                gidLayers.Add(gidLayer);
                            }

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                        // LayerSort turns the collected layers into the Layers dictionary that
                        // SetLayers looks up by layer id.
                        Layers = GidLayer.LayerSort(gidLayers);

                        //report error
                        foreach (var item in Layers.Where(l => l.Value.IsFrozen).ToArray())
                        {
                            var name = item.Value.Name;
                            ActiveState.Log.Warning("The project contains frozen layers", $"Layer \"{name}\" is frozen, no elements from this layer are imported.");
                        }

                        //mesh parameters
                        goOn = true;
                        while (goOn)
                        {
                            // Each mesh record is stored under its NumberID, which geometry
                            // headers refer to through MeshData; a repeated NumberID makes
                            // Dictionary.Add throw.
                            GidMesh gidMesh = new GidMesh(Header);
                            goOn = gidMesh.ReadBinary(this, ref byteNumber);
                            if (goOn)
                            {
                                GidMesh.Add(gidMesh.NumberID, gidMesh);
                            }

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }


                        // One header object is reused for every record. ReadBinary overwrites it
                        // and returns false at the end of the geometry section, and LoadGeometry
                        // then reads the record body that follows the header.
                        GidGeometryHeader geometryHeader = new GidGeometryHeader();
                        while (geometryHeader.ReadBinary(this, ref byteNumber))
                        {
                            //progress
                            SetProgressReporter(geometryHeader.GeometryType, byteNumber, "Creating ...");
                            
                            LoadGeometry(geometryHeader);

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                    }

                }
                else
                {
                    IsBinary = false;

                    using (StreamReader stream = new StreamReader(fileStream))
                    {
                        this.stream = stream;
                        
                        // The four bytes already taken for the format check belong to the first
                        // line, so they are put back in front of the rest of it to rebuild the
                        // header.
                        Header = Encoding.ASCII.GetString(fourBytes) + stream.ReadLine();
                        ProblemType = stream.ReadLine();
                        stream.ReadLine(); //write file

                        // Counts the three header lines just consumed.
                        lineNumber += 3;

                        //layers
                        List<GidLayer> gidLayers = new List<GidLayer>();
                        bool goOn = true;
                        while (goOn)
                        {
                            GidLayer gidLayer = new GidLayer();
                            // Text layers are read straight from the stream, while the mesh and
                            // geometry readers get the importer and use its stream field.
                            goOn = gidLayer.ReadASCII(stream, ref lineNumber);
                            if (goOn)
                            {
                                gidLayers.Add(gidLayer);
                            }

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                        Layers = GidLayer.LayerSort(gidLayers);

                        //mesh parameters
                        goOn = true;
                        while (goOn)
                        {
                            GidMesh gidMesh = new GidMesh(Header);
                            goOn = gidMesh.ReadASCII(this, ref lineNumber);
                            if (goOn)
                            {
                                GidMesh.Add(gidMesh.NumberID, gidMesh);
                            }

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }

                        GidGeometryHeader geometryHeader = new GidGeometryHeader();
                        // The loop ends when ReadASCII reports no further header; progress is
                        // updated by line number before each record is loaded.
                        while (geometryHeader.ReadASCII(this, ref lineNumber))
                        {
                            //progress
                            SetProgressReporter(geometryHeader.GeometryType, lineNumber, "Creating ...");

                            LoadGeometry(geometryHeader);

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                    }

                }
            }
            // Returns true whenever no exception is thrown, including after cancellation, which
            // callers can see only through e.Cancel.
            return true;
        }

        /// <summary>
        /// Reads the binary preamble that follows the four-byte length: fourBytes[0] header bytes,
        /// then an int32 length and that many problem-type bytes (length 0 gives "UNKNOWN 0"), then
        /// 8 further bytes. Example: bytes 5,0,0,0 followed by five header bytes, the int32 4 and
        /// "ABCD" set ProblemType to "ABCD".
        /// </summary>
        private static void ReadBinaryHeader(BinaryReader binary, byte[] fourBytes)
        {
            Header = Encoding.ASCII.GetString(binary.ReadBytes(fourBytes[0]));
            int problemTypeLength = binary.ReadInt32();
            if (problemTypeLength == 0)
            {
                ProblemType = "UNKNOWN 0";
            }
            else
            {
                ProblemType = Encoding.ASCII.GetString(binary.ReadBytes(problemTypeLength));
            }

            // ByteOrder 8
            binary.ReadBytes(8);
        }

        /// <summary>
        /// Dispatches one geometry record to its loader by the type read into the header. Each
        /// loader reads the record body with the binary or text reader chosen by IsBinary, so the
        /// header must already have been read.
        /// </summary>
        private void LoadGeometry(GidGeometryHeader geometryHeader)
        {
            switch (geometryHeader.GeometryType)
            {
                case GidGeometryType.Point:
                    LoadPoint(geometryHeader);
                    break;
                case GidGeometryType.StraightLine:
                    LoadLineCurve(geometryHeader);
                    break;
                case GidGeometryType.Arc:
                    LoadCircleCurve(geometryHeader);
                    break;
                case GidGeometryType.Polyline:
                    LoadPolylineCurve(geometryHeader);
                    break;
                case GidGeometryType.PlanarSurface:
                    LoadPlanarSurface(geometryHeader);
                    break;
                case GidGeometryType.CoonsSurface:
                    System.Diagnostics.Debugger.Break();
                    break;
                case GidGeometryType.ContactSurface:
                    LoadInterface2D(geometryHeader);
                    break;
                case GidGeometryType.Volume:
                    LoadSolid(geometryHeader);
                    break;
                case GidGeometryType.NURBSCurve:
                    LoadNURBSCurve(geometryHeader);
                    break;
                case GidGeometryType.ContactVolume:
                    LoadInterface3D(geometryHeader);
                    break;
                case GidGeometryType.NURBSSurface:
                    LoadNURBSSurface(geometryHeader);
                    break;
                // An unrecognised type is only logged.
                default:
                    ActiveState.Log.Error("Error loading geometry", "Unknown geometry type.");
                    break;
            }
        }

        /// <summary>
        /// Expects to read the text section of .geo file.
        /// </summary>
        /// <param name="binary">BinaryReader</param>
        /// <returns>SubTitle</returns>
        public string ReadString(BinaryReader binary)
        {
            // Reads an int32 length followed by that many bytes and drops the final byte, e.g.
            // length 6 returns the first five characters; byteNumber grows by the length plus 4
            // for the prefix. A length of 0 makes Substring throw.
            int length = binary.ReadInt32();
            byteNumber = byteNumber + length + 4;
            return Encoding.ASCII.GetString(binary.ReadBytes(length)).Substring(0, length - 1);
        }

        #endregion

        #region Geometry loading

        /// <summary>
        /// Reads a point record and registers it. The point map keeps the first point per imported
        /// id, DataCenter receives every point, and an element type is attached when the header's
        /// material id is nonzero and OnlyGeometry is false. A body that does not yield a CcPoint
        /// adds nothing.
        /// </summary>
        private void LoadPoint(GidGeometryHeader geometryHeader)
        {
            GidPoint gidPoint = new GidPoint(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidPoint.ReadBinary(this, ref byteNumber) : gidPoint.ReadASCII(this, ref lineNumber);
            if (geometry is CcPoint point)
            {
                GmPoint gmPoint = new GmPoint(point);
                gmPoint.ImportedId = geometryHeader.ImportedId;

                if (!Points.ContainsKey(geometryHeader.ImportedId))
                {
                    Points.Add(geometryHeader.ImportedId, gmPoint);
                }

                //sets layer to added objects
                SetLayers(geometryHeader.LayerId);

                DataCenter.Instance.GmPoints.Add(gmPoint);

                //set material to added objects
                if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                {
                    SetElementType(gmPoint, geometryHeader.MaterialId);
                }
            }
        }

        /// <summary>
        /// Reads a straight-line record and returns it as a CcLineCurve, or null when the body
        /// produces another type; registration is left to LoadLineCurve.
        /// </summary>
        internal CcLineCurve LoadCcLineCurve(GidGeometryHeader geometryHeader)
        {
            GidLine gidLine = new GidLine(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidLine.ReadBinary(this, ref byteNumber) : gidLine.ReadASCII(this, ref lineNumber);
            if (geometry is CcLineCurve line)
            {
                return line;
            }
            return null;
        }

        /// <summary>
        /// Wraps the line in a GmLineCurve and registers it. Unlike points, curves also receive
        /// mesh parameters when MeshData is nonzero. With isPolylineSegment true the curve is also
        /// appended to PolylineList, which must already exist.
        /// </summary>
        internal void LoadLineCurve(GidGeometryHeader geometryHeader, bool isPolylineSegment = false)
        {
            var line = LoadCcLineCurve(geometryHeader);
            if (line != null)
            {
                GmLineCurve gmLineCurve = new GmLineCurve(line, null, null, false);
                gmLineCurve.ImportedId = geometryHeader.ImportedId;
                // Keeps the first curve per imported id; later curves with the same id still reach
                // DataCenter, but conditions resolve to the first one.
                if (!Curves.ContainsKey(geometryHeader.ImportedId)) { Curves.Add(geometryHeader.ImportedId, gmLineCurve); }

                SetLayers(geometryHeader.LayerId);

                DataCenter.Instance.GmCurves.Add(gmLineCurve, true);

                if (geometryHeader.MeshData != 0)
                {
                    SetMeshData(gmLineCurve, geometryHeader.MeshData);
                }

                if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                {
                    SetElementType(gmLineCurve, geometryHeader.MaterialId); 
                }

                if (isPolylineSegment)
                {
                    PolylineList.Add(gmLineCurve);
                }
            }

        }

        /// <summary>
        /// Reads an arc record and returns the CcSimpleCurve it yields, or null.
        /// </summary>
        internal CcSimpleCurve LoadCcCircleCurve(GidGeometryHeader geometryHeader)
        {
            GidArcCurve gidArcCurve = new GidArcCurve(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidArcCurve.ReadBinary(this, ref byteNumber) : gidArcCurve.ReadASCII(this, ref lineNumber);
            if (geometry is CcSimpleCurve ccSimpleCurve)
            {
                return ccSimpleCurve;
            }
            return null;
        }

        /// <summary>
        /// Registers an arc record as a GmCircularArcCurve or a full GmCircleCurve, depending on
        /// the type the reader produced. Anything else, including null, returns before any
        /// registration or polyline append.
        /// </summary>
        internal void LoadCircleCurve(GidGeometryHeader geometryHeader, bool isPolyline = false)
        {
            var circle = LoadCcCircleCurve(geometryHeader);

            GmCurve gmCurve;
            if (circle is CcCircularArcCurve arcCurve)
            {
                gmCurve = new GmCircularArcCurve(arcCurve, null);
            }

            else if (circle is CcCircleCurve circleCurve)
            {
                gmCurve = new GmCircleCurve(circle as CcCircleCurve, null);
            }
            else
                return;

            gmCurve.ImportedId = geometryHeader.ImportedId;
            if (!Curves.ContainsKey(geometryHeader.ImportedId)) { Curves.Add(geometryHeader.ImportedId, gmCurve); }

            SetLayers(geometryHeader.LayerId);

            DataCenter.Instance.GmCurves.Add(gmCurve, true);

            if (geometryHeader.MeshData != 0)
            {
                SetMeshData(gmCurve, geometryHeader.MeshData);
            }

            if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
            {
                SetElementType(gmCurve, geometryHeader.MaterialId);
            }

            if (isPolyline)
            {
                PolylineList.Add(gmCurve);
            }
        }

        /// <summary>
        /// Imports a polyline in one of two ways. A single polyline whose material is absent or an
        /// REType is read as one CcCompoundCurve; its segments are added to DataCenter and linked
        /// to the new compound curve. Otherwise the polyline's own data is skipped, and its
        /// segments are read as separate line, arc or NURBS records, collected in PolylineList and
        /// stored in Polylines.
        /// </summary>
        private void LoadPolylineCurve(GidGeometryHeader geometryHeader)
        {
            // Element type looked up by the header's material id; null when no element type
            // carries that imported id.
            var elType = DataCenter.Instance.ElementTypes.Where(m => m.ImportedId == geometryHeader.MaterialId).FirstOrDefault();

            // IsSingle comes from the header. A polyline carrying a non-RE element type always
            // takes the segment path, so each segment receives that element type on its own.
            if (geometryHeader.IsSingle && (elType == null || elType is REType))
            {
                GidPolyline gidPolyline = new GidPolyline(geometryHeader);
                CcGeometryBase geometry = IsBinary ? gidPolyline.ReadBinary(this, ref byteNumber) : gidPolyline.ReadASCII(this, ref lineNumber);

                if (geometry != null && geometry is CcCompoundCurve compoundCurve)
                {
                    // Each segment is registered individually before the compound is built; a
                    // segment for which GmSimpleCurve.Create returns null is not added.
                    foreach (CcSimpleCurve simpleCurve in compoundCurve.SegmentCurves)
                    {
                        var gmSimpleCurve = GmSimpleCurve.Create(simpleCurve, null);
                        if (gmSimpleCurve != null)
                        {
                            DataCenter.Instance.GmCurves.Add(gmSimpleCurve, true);
                        }
                    }

                    // A null compound ends the import of this polyline, and the segments already
                    // added stay in DataCenter.
                    GmCompoundCurve gmCompoundCurve = GmCompoundCurve.Create(compoundCurve, null, null, false);
                    if (gmCompoundCurve == null)
                    {
                        return;
                    }
                    // Links each segment back to its compound curve.
                    foreach (var segment in gmCompoundCurve.SegmentCurves)
                    {
                        segment.SetParentCompoundCurve(gmCompoundCurve);
                    }

                    gmCompoundCurve.ImportedId = geometryHeader.ImportedId;

                    if (!Curves.ContainsKey(geometryHeader.ImportedId)) { Curves.Add(geometryHeader.ImportedId, gmCompoundCurve); }

                    SetLayers(geometryHeader.LayerId);

                    DataCenter.Instance.GmCurves.Add(gmCompoundCurve);

                    if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                    {
                        SetElementType(gmCompoundCurve, geometryHeader.MaterialId);
                    }
                }

            }

            else
            {
                if (IsBinary)
                {
                    // Skips the polyline's own body: a count, then 4 and 8 bytes per entity, a
                    // double and four int32s. For a count of 3 that is 4 + 12 + 24 + 8 + 16 = 64
                    // bytes, matching the byteNumber increments of 4, 44 and 16.
                    int geometryCount = binary.ReadInt32();
                    byteNumber = byteNumber + 4;
                    binary.ReadBytes(4 * geometryCount);
                    binary.ReadBytes(8 * geometryCount);
                    binary.ReadDouble();
                    byteNumber = byteNumber + 12 * geometryCount + 8;
                    binary.ReadInt32();
                    binary.ReadInt32();
                    binary.ReadInt32();
                    binary.ReadInt32();
                    byteNumber = byteNumber + 16;

                    // Fresh list for this polyline; the segment loaders append to it, and it then
                    // becomes the Polylines entry.
                    PolylineList = new List<GmCurve>();

                    // One header object is reused: each iteration reads a segment header, and the
                    // matching loader reads the body. Segment types other than line, arc and NURBS
                    // add nothing.
                    GidGeometryHeader gidGeometryHeader = new GidGeometryHeader();
                    for (int i = 0; i < geometryCount; i++)
                    {
                        gidGeometryHeader.ReadBinary(this, ref byteNumber);

                        if (gidGeometryHeader.GeometryType == GidGeometryType.StraightLine)
                        {
                            LoadLineCurve(gidGeometryHeader, true);
                        }
                        else if (gidGeometryHeader.GeometryType == GidGeometryType.Arc)
                        {
                            LoadCircleCurve(gidGeometryHeader, true);
                        }
                        else if (gidGeometryHeader.GeometryType == GidGeometryType.NURBSCurve)
                        {
                            LoadNURBSCurve(gidGeometryHeader, true);
                        }

                    }

                    // The polyline's material is applied to every collected segment. A segment
                    // header with its own nonzero material id has already assigned that one in its
                    // loader, so such a segment can receive both.
                    if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                    {
                        foreach (var item in PolylineList)
                        {
                            SetElementType(item, geometryHeader.MaterialId);
                        }
                    }

                    // Dictionary.Add throws if a polyline id repeats.
                    Polylines.Add(geometryHeader.ImportedId, PolylineList);


                }
                else
                {
                    // A text polyline starts with an info line split on single spaces, and exactly
                    // six tokens are required. Extra inner spaces produce empty tokens, which
                    // changes the count and sends the polyline to the error branch.
                    string[] info = stream.ReadLine().Trim().Split(' ');
                    lineNumber++;

                    if (info.Length == 6)
                    {
                        int geometryId = int.Parse(info[0]);
                        int subType = int.Parse(info[1]);
                        // Token 2 gives the number of segment records that follow the two skipped
                        // lines; int.Parse throws on non-numeric tokens.
                        int numGeometricEntities = int.Parse(info[2]);
                        stream.ReadLine(); // 0 (appears only in Gid16)
                        stream.ReadLine(); // 1 1 1 0
                        lineNumber += 2;

                        PolylineList = new List<GmCurve>();
                        GidGeometryHeader gidGeometryHeader = new GidGeometryHeader();
                        for (int i = 0; i < numGeometricEntities; i++)
                        {
                            gidGeometryHeader.ReadASCII(this, ref lineNumber);
                            if (gidGeometryHeader.GeometryType == GidGeometryType.StraightLine)
                            {
                                LoadLineCurve(gidGeometryHeader, true);
                            }
                            else if (gidGeometryHeader.GeometryType == GidGeometryType.Arc)
                            {
                                LoadCircleCurve(gidGeometryHeader, true);
                            }
                            else if (gidGeometryHeader.GeometryType == GidGeometryType.NURBSCurve)
                            {
                                LoadNURBSCurve(gidGeometryHeader, true);
                            }
                            
                        }

                        if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                        {
                            foreach (var item in PolylineList)
                            {
                                SetElementType(item, geometryHeader.MaterialId);
                            }
                        }

                        Polylines.Add(geometryHeader.ImportedId, PolylineList);
                    }
                    else
                    {
                        ActiveState.Log.Error("Error loading polyline curve", $"The polyline curve (id={geometryHeader.ImportedId}) could not be created.");
                    }
                }
            }
        }

        /// <summary>
        /// Reads a planar record and registers a polygonal or planar surface. A null or invalid
        /// result returns without logging, while a valid result of another type is logged as an
        /// error.
        /// </summary>
        internal void LoadPlanarSurface(GidGeometryHeader geometryHeader)
        {
            var geometry = new GidPlanarSurface(geometryHeader);
            CcGeometryBase ccSurface = IsBinary ? geometry.ReadBinary(this, ref byteNumber) : geometry.ReadASCII(this, ref lineNumber);

            if (ccSurface == null || !ccSurface.IsValid)
            {
                return;
            }

            GmSurface gmSurface;
            // The types are tested in this order, and the first match decides the wrapper.
            if (ccSurface is CcPolygonalSurface polygonal)
            {
                gmSurface = new GmPolygonalSurface(ccSurface as CcPolygonalSurface, null);
            }
            else if (ccSurface is CcPlanarSurface plane)
            {
                gmSurface = new GmPlanarSurface(ccSurface as CcPlanarSurface, null);
            }
            else
            {
                ActiveState.Log.Error("Error loading planar surface", $"The planar surface (id={geometryHeader.ImportedId}) could not be created.");
                return;
            }

            // Only untrimmed surfaces are registered under the imported id here, so a trimmed
            // planar surface is not reachable through Surfaces by that id.
            if (gmSurface!=null && !gmSurface.CcSurface.HasTrimSurfaces)
            {
                SetImportedId(gmSurface, geometryHeader.ImportedId);
            }

            SetLayers(geometryHeader.LayerId);

            DataCenter.Instance.GmSurfaces.Add(gmSurface, false);
        }

        /// <summary>
        /// Reads a NURBS curve record and returns the resulting CcSimpleCurve, or null.
        /// </summary>
        internal CcSimpleCurve LoadCcNurbsCurve(GidGeometryHeader geometryHeader)
        {
            GidNURBSCurve gidNURBSCurve = new GidNURBSCurve(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidNURBSCurve.ReadBinary(this, ref byteNumber) : gidNURBSCurve.ReadASCII(this, ref lineNumber);
            if (geometry is CcSimpleCurve ccSimpleCurve)
            {
                return ccSimpleCurve;
            }
            return null;
        }

        /// <summary>
        /// Registers a NURBS record. A record the reader turns into a straight CcLineCurve is
        /// stored as a GmLineCurve, and anything else is cast to CcNurbsCurve for a GmNurbsCurve. A
        /// null read adds nothing, not even to PolylineList.
        /// </summary>
        internal void LoadNURBSCurve(GidGeometryHeader geometryHeader, bool isPolyline = false)
        {
            var curve = LoadCcNurbsCurve(geometryHeader);

            GmSimpleCurve gmCurve;
            if (curve != null)
            {
                if (curve is CcLineCurve)
                {
                    gmCurve = new GmLineCurve(curve as CcLineCurve, null, null, false);
                }
                else
                {
                    gmCurve = new GmNurbsCurve(curve as CcNurbsCurve, null);
                }

                gmCurve.ImportedId = geometryHeader.ImportedId;
                if (!Curves.ContainsKey(geometryHeader.ImportedId))
                {
                    Curves.Add(geometryHeader.ImportedId, gmCurve);
                }


                SetLayers(geometryHeader.LayerId);

                DataCenter.Instance.GmCurves.Add(gmCurve, true);

                if (geometryHeader.MeshData != 0)
                {
                    SetMeshData(gmCurve, geometryHeader.MeshData);
                }

                if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                {
                    SetElementType(gmCurve, geometryHeader.MaterialId);
                }

                if (isPolyline)
                {
                    PolylineList.Add(gmCurve);
                }

            }
        }

        /// <summary>
        /// Reads a contact-surface record; a CcInterface2d result is wrapped and registered in
        /// Interface2d by imported id and in DataCenter, without mesh data. ReadCndFile uses
        /// interface ids only to explain why a condition could not be assigned.
        /// </summary>
        private void LoadInterface2D(GidGeometryHeader geometryHeader)
        {
            GidContactSurface gidContactSurface = new GidContactSurface(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidContactSurface.ReadBinary(this, ref byteNumber) : gidContactSurface.ReadASCII(this, ref lineNumber);
            if (geometry is CcInterface2d interface2d)
            {
                GmInterface2d gmInterface2d = new GmInterface2d(interface2d, null, true, null, false);
                gmInterface2d.ImportedId = geometryHeader.ImportedId;
                if (!Interface2d.ContainsKey(geometryHeader.ImportedId)) { Interface2d.Add(geometryHeader.ImportedId, gmInterface2d); }

                SetLayers(geometryHeader.LayerId);

                DataCenter.Instance.GmInterfaces2d.Add(gmInterface2d);

                if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                {
                    SetElementType(gmInterface2d, geometryHeader.MaterialId);
                }
            }
        }

        /// <summary>
        /// Works like LoadInterface2D, for contact-volume records that produce a CcInterface3d,
        /// stored in Interface3d.
        /// </summary>
        private void LoadInterface3D(GidGeometryHeader geometryHeader)
        {
            GidContactVolume gidContactVolume = new GidContactVolume(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidContactVolume.ReadBinary(this, ref byteNumber) : gidContactVolume.ReadASCII(this, ref lineNumber);
            if (geometry is CcInterface3d interface3d)
            {
                GmInterface3d gmInterface3d = new GmInterface3d(interface3d, null, true, null, false);
                gmInterface3d.ImportedId = geometryHeader.ImportedId;
                if (!Interface3d.ContainsKey(geometryHeader.ImportedId)) { Interface3d.Add(geometryHeader.ImportedId, gmInterface3d); }

                SetLayers(geometryHeader.LayerId);

                DataCenter.Instance.GmInterfaces3d.Add(gmInterface3d);

                if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                {
                    SetElementType(gmInterface3d, geometryHeader.MaterialId);
                }
            }
        }

        /// <summary>
        /// Reads a NURBS surface record, which the reader may return as a ruled, polygonal, planar,
        /// NURBS or circular surface; the first matching type test decides the wrapper. For trimmed
        /// results the trim and hole surfaces are also created or fetched and added to DataCenter.
        /// Mesh data and element type are applied to the parent surface only.
        /// </summary>
        private void LoadNURBSSurface(GidGeometryHeader geometryHeader)
        {
            GidNURBSSurface gidNURBSSurface = new GidNURBSSurface(geometryHeader);
            CcGeometryBase ccSurface = IsBinary ? gidNURBSSurface.ReadBinary(this, ref byteNumber) : gidNURBSSurface.ReadASCII(this, ref lineNumber);
            if (ccSurface == null || !ccSurface.IsValid)
            {
                return;
            }

            GmSurface gmSurface;
            if (ccSurface is CcRuledSurface ruled)
            {
                gmSurface = new GmRuledSurface(ccSurface as CcRuledSurface, null);
            }
            else if (ccSurface is CcPolygonalSurface polygonal)
            {
                gmSurface = new GmPolygonalSurface(ccSurface as CcPolygonalSurface, null);
            }
            else if (ccSurface is CcPlanarSurface plane)
            {
                gmSurface = new GmPlanarSurface(ccSurface as CcPlanarSurface, null);
            }
            else if (ccSurface is CcNurbsSurface nurbs)
            {
                gmSurface = new GmNurbsSurface(ccSurface as CcNurbsSurface, null, null, true, false);
            }
            else if (ccSurface is CcCircularSurface circular)
            {
                gmSurface = new GmCircularSurface(ccSurface as CcCircularSurface, null);
            }
            else
            {
                ActiveState.Log.Error("Error loading NURBS surface", $"The NURBS surface (id={geometryHeader.ImportedId}) could not be created.");
                return;
            }

            if (gmSurface != null && !gmSurface.CcSurface.HasTrimSurfaces)
            {
                SetImportedId(gmSurface, geometryHeader.ImportedId);
            }

            SetLayers(geometryHeader.LayerId);

            DataCenter.Instance.GmSurfaces.Add(gmSurface, false);

            // For trimmed surfaces the imported id goes to each trim surface instead of the
            // parent, so conditions resolve to the first trim surface registered under that id.
            if (gmSurface != null && gmSurface.CcSurface.HasTrimSurfaces)
            {
                foreach (var ccTrimSurface in gmSurface.CcSurface.TrimSurfaces)
                {
                    // A negative Id marks a trim surface that is not yet in DataCenter, so a new
                    // GmTrimSurface is created; otherwise the existing one is fetched from
                    // DataCenter by Id. A failed cast gives null, and that trim surface is
                    // skipped.
                    GmTrimSurface gmTrimSurface = ccTrimSurface.Id < 0 ? GmSurface.Create(ccTrimSurface, null) as GmTrimSurface :
                                                  DataCenter.Instance.GmSurfaces[ccTrimSurface.Id] as GmTrimSurface;

                    if (gmTrimSurface != null)
                    {
                        SetImportedId(gmTrimSurface, geometryHeader.ImportedId);

                        // Only newly created trim surfaces are attached to the parent and added;
                        // fetched ones are already present.
                        if (gmTrimSurface.Id < 0)
                        {
                            gmSurface.AddTrimSurface(gmTrimSurface, false);
                            DataCenter.Instance.GmSurfaces.Add(gmTrimSurface);
                        }

                        if (ccTrimSurface.HasHoleSurfaces)
                        {
                            foreach (CcHoleSurface ccHoleSurface in ccTrimSurface.HoleSurfaces.OfType<CcHoleSurface>())
                            {
                                // Holes follow the same negative-Id rule: only holes not yet in
                                // DataCenter are created and attached to their trim surface.
                                if (ccHoleSurface.Id < 0)
                                {
                                    GmHoleSurface gmHoleSurface = GmSurface.Create(ccHoleSurface, null) as GmHoleSurface;
                                    if (gmHoleSurface != null)
                                    {
                                        gmTrimSurface.AddHoleSurface(gmHoleSurface, false);
                                        DataCenter.Instance.GmSurfaces.Add(gmHoleSurface);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (gmSurface.HasHoleSurfaces)
            {
                // Without trim surfaces, hole surfaces whose Id is 0 are added to DataCenter.
                foreach (var item in gmSurface.HoleSurfaces.Where(h => h.Id == 0))
                {
                    DataCenter.Instance.GmSurfaces.Add(item);
                }
            }

            if (geometryHeader.MeshData != 0)
            {
                SetMeshData(gmSurface, geometryHeader.MeshData);
            }

            if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
            {
                SetElementType(gmSurface, geometryHeader.MaterialId);
            }
        }

        /// <summary>
        /// Reads a volume record. Faceted and general B-rep solids are wrapped and registered with
        /// mesh data and element type; any other result, including a non-solid, is dropped without
        /// a message.
        /// </summary>
        private void LoadSolid(GidGeometryHeader geometryHeader)
        {
            GidVolume gidVolume = new GidVolume(geometryHeader);
            CcGeometryBase geometry = IsBinary ? gidVolume.ReadBinary(this, ref byteNumber) : gidVolume.ReadASCII(this, ref lineNumber);
            if (geometry is CcSolid solid)
            {
                CcSolid ccSolid = solid;
                GmSolid gmSolid;

                if (ccSolid is CcFacetedBrepSolid facetedBrepSolid)
                {
                    gmSolid = new GmFacetedBrepSolid(facetedBrepSolid, null, null, false);
                }
                else if (ccSolid is CcGeneralBrepSolid generalBrepSolid)
                {
                    gmSolid = new GmGeneralBrepSolid(generalBrepSolid, null, null, false);
                }
                else
                    return;
                gmSolid.ImportedId = geometryHeader.ImportedId;
                if (!Solids.ContainsKey(geometryHeader.ImportedId)) { Solids.Add(geometryHeader.ImportedId, gmSolid); }

                SetLayers(geometryHeader.LayerId);

                DataCenter.Instance.GmSolids.Add(gmSolid);

                if (geometryHeader.MeshData != 0)
                {
                    SetMeshData(gmSolid, geometryHeader.MeshData);
                }

                if (geometryHeader.MaterialId != 0 && !OnlyGeometry)
                {
                    SetElementType(gmSolid, geometryHeader.MaterialId);
                }
            }
        }

        /// <summary>
        /// Stamps the surface with the imported id and adds it to Surfaces unless the id is already
        /// taken, so the first surface stamped with an id is the one conditions resolve to.
        /// </summary>
        private void SetImportedId(GmSurface surface, int importedId)
        {
            surface.ImportedId = importedId;
            if (!Surfaces.ContainsKey(importedId)) { Surfaces.Add(importedId, surface); }
        }

        /// <summary>
        /// Attaches a geometry object to mesh parameters derived from the GiD mesh record meshId;
        /// an id missing from GidMesh leaves the object without any. Curves get size or count
        /// parameters. Surfaces share one structured surface-type set, and solids share one
        /// structured solid-type set plus, for entity code -4, an extrusion set. New sets go into
        /// both Mesh and DataCenter, so later objects reuse them.
        /// </summary>
        private void SetMeshData(GmObject gmObject, int meshId)
        {
            if (GidMesh.TryGetValue(meshId, out GidMesh meshDatum))
            {
                FEMeshParams FEmesh;
                if (gmObject is GmCurve)
                {
                    // Reuses the first entry in Mesh accepted by this predicate, which compares
                    // the datum's division count and size, so curves with equal settings share one
                    // parameter set.
                    FEmesh = Mesh.Where(m => m.TargetGmType == GmObjectType.Curve && (m as FEMeshSizeCurveParams).Count == meshDatum.NumberOfDivisions || (m as FEMeshSizeCurveParams).Size == meshDatum.Size).FirstOrDefault();

                    if (FEmesh == null)
                    {
                        FEmesh = new FEMeshSizeCurveParams($"MeshSizeCurveParams {meshDatum.NumberID}");

                        var feMesh = FEmesh as FEMeshSizeCurveParams;

                        // Entity code -1 gives a size-based, non-equidistant definition, and any
                        // other code gives an equidistant division count. Example: code -1 with
                        // size 0.25 yields Size 0.25, while another code with 10 divisions yields
                        // Count 10.
                        if (meshDatum.EntityCode == -1) //length
                        {
                            feMesh.FEMeshDefinition = FEMeshDefinition.Size;
                            feMesh.Size = meshDatum.Size;
                            feMesh.Equidistant = false;
                        }
                        else //number of element divisions
                        {
                            feMesh.FEMeshDefinition = FEMeshDefinition.Count;
                            feMesh.Count = meshDatum.NumberOfDivisions;
                            feMesh.Equidistant = true;
                        }

                        Mesh.Add(feMesh);
                        DataCenter.Instance.FEMeshSizeParams.Add(feMesh);
                    }

                    FEmesh.AddGmObject(gmObject, true);
                }
                else if (gmObject is GmSurface)
                {
                    // Every surface with mesh data joins the first surface-type set created,
                    // whatever its datum, so only the first datum's number appears in the set's
                    // name.
                    FEmesh = Mesh.Where(m => m.TargetGmType == GmObjectType.Surface).FirstOrDefault();

                    if (FEmesh == null)
                    {
                        var feMesh = new FEMeshTypeSurfaceParams($"MeshTypeSurfaceParams {meshDatum.NumberID}") { StructuredMesh = FEMeshYesNoNotUsedDefinition.Yes };

                        FEmesh = feMesh;

                        Mesh.Add(feMesh);
                        DataCenter.Instance.FEMeshTypeParams.Add(feMesh);
                    }
                    FEmesh.AddGmObject(gmObject, true);
                }
                else if (gmObject is GmSolid)
                {
                    // Solids share the first structured solid-type set in the same way.
                    FEmesh = Mesh.Where(m => m.TargetGmType == GmObjectType.Solid && m is FEMeshTypeSolidParams).FirstOrDefault();

                    if (FEmesh == null)
                    {
                        var feMesh = new FEMeshTypeSolidParams($"MeshTypeSolidParams {meshDatum.NumberID}") { StructuredMesh = FEMeshYesNoNotUsedDefinition.Yes };

                        FEmesh = feMesh;

                        Mesh.Add(feMesh);
                        DataCenter.Instance.FEMeshTypeParams.Add(feMesh);
                    }

                    FEmesh.AddGmObject(gmObject, true);

                    // The extrusion set is separate. It is created only for a datum with entity
                    // code -4, with ExtrudeSurfaceNumber truncated from StartWeight (5.0 gives 5),
                    // and a solid joins it only when its own datum has code -4.
                    FEmesh = Mesh.Where(m => m.TargetGmType == GmObjectType.Solid && m is FEMeshExtrusionSolidParams).FirstOrDefault();

                    if (FEmesh == null && meshDatum.EntityCode == -4)
                    {
                        FEmesh = new FEMeshExtrusionSolidParams($"MeshEtrusionSolidParams {meshDatum.NumberID}");
                        var feMesh = FEmesh as FEMeshExtrusionSolidParams;
                        feMesh.ExtrusionDefinition = FEMeshExtrusionDefinition.SurfaceNumber;
                        feMesh.ExtrudeSurfaceNumber = (int)meshDatum.StartWeight;

                        Mesh.Add(FEmesh);
                        DataCenter.Instance.FEMeshExtrusionParams.Add(feMesh);
                    }

                    if (FEmesh != null && meshDatum.EntityCode == -4)
                    {
                        FEmesh.AddGmObject(gmObject, true);
                    }

                }
            }

        }

        /// <summary>
        /// Assigns the element type whose ImportedId equals elTypeId. A matching target type is
        /// assigned directly; in 2D space a solid-targeted type is first converted to a 2D surface
        /// type; in axisymmetric space any type is assigned; other mismatches produce an error
        /// message. Shell and beam types on solids are then checked for valid topology and local
        /// coordinate systems.
        /// </summary>
        private void SetElementType(GmObject gmObject, int elTypeId)
        {
            var elType = DataCenter.Instance.ElementTypes.Where(m => m.ImportedId == elTypeId).FirstOrDefault();

            if (elType != null)
            {
                // The element type named "Dummy_material" is never assigned.
                if (elType.Name == "Dummy_material")
                {
                    return;
                }

                if (elType.TargetGmType == gmObject.GmObjectType)
                {
                    elType.AddGmObject(gmObject, true);
                }
                else if (SpaceType == SpaceType.Atena2D && elType.TargetGmType == GmObjectType.Solid)
                {
                    // Mutates the shared element type: from here on its target is Surface, so
                    // later surfaces match the first branch directly.
                    elType.Geometry = new Geometry2D(elType);
                    elType.TargetGmType = GmObjectType.Surface;
                    elType.AddGmObject(gmObject, true);

                }
                else if (SpaceType == SpaceType.Axisymmetric)
                {
                    elType.AddGmObject(gmObject, true);
                }
                else
                {
                    RegularMessages.ErrorCannotAssign(elType.Name, gmObject.GmObjectType.ToString(), displayType: MessageDisplayType.MLCenter, gmObject.Id);
                }


                // These checks run even when the assignment above failed; they only log errors and
                // undo nothing.
                if (elType.Geometry is GeometryShell3D && gmObject is GmSolid)
                {
                    GmSolid gmSolid = gmObject as GmSolid;
                    CcShell3dProperties shell3d = gmSolid.CcSolid.ShellProperties;
                    if (shell3d.SolidTopologyStatus == CcSolidTopologyStatus.Invalid)
                    {
                        ActiveState.Log.Error($"Invalid 3D shell topology of solid id={gmSolid.Id}.", "3D shell definition were assigned to given solid, but this solid can't represent valid 3D shell.");
                    }
                    else
                    {
                        if (shell3d.LCSs == null)
                        {
                            ActiveState.Log.Error($"Invalid LCSs of 3D shell assigned to solid id={gmSolid.Id}.", "3D shell definition assigned to given solid isn't valid.");
                        }
                    }
                }

                if (elType.Geometry is GeometryBeam3D && gmObject is GmSolid)
                {
                    GmSolid gmSolid = gmObject as GmSolid;
                    CcBeam3dProperties beam3d = gmSolid.CcSolid.BeamProperties;
                    if (beam3d.SolidTopologyStatus == CcSolidTopologyStatus.Invalid)
                    {
                        ActiveState.Log.Error($"Invalid 3D beam topology of solid id={gmSolid.Id}.", "3D beam definition were assigned to given solid, but this solid can't represent valid 3D beam.");
                    }
                    else
                    {
                        if (beam3d.LCSs == null)
                        {
                            ActiveState.Log.Error($"Invalid LCSs of 3D beam assigned to solid id={gmSolid.Id}.", "3D beam definition assigned to given solid isn't valid.");
                        }
                    }
                }
            }
            else
            {
                ActiveState.Log.Error($"Error assigning element type to {gmObject.GmObjectType}.", $"ElementType (id={elTypeId}) not found.");
            }
        }

        /// <summary>
        /// Makes the layer with this id active through ActiveState; every loader calls it before
        /// adding its object to DataCenter. An id absent from Layers leaves the previously active
        /// layer in place.
        /// </summary>
        private void SetLayers(int layerId)
        {
            if (Layers.TryGetValue(layerId, out Layer layer))
            {
                ActiveState.Layer = layer;
            }
        }

        #endregion

        #region Conditions import

        /// <summary>
        /// Reads the *.lin file. Conditions are assigned to the geometry
        /// </summary>
        /// <param name="fileName">lin file with conditions Path</param>
        /// <returns>Returns if file read was succesfull</returns>
        public bool ReadLinFile(string fileName, DoWorkEventArgs e)
        {
            // Reads the lin file into Intervals: one dictionary per interval, keyed by condition
            // number, whose values are rows of [geometry id, value count, values...]. Load cases
            // are prepared for each interval number before the rows are read. ReadCndFile later
            // pairs these rows with the question names of the same condition.
            _totalNumber = File.ReadLines(fileName).Count();
            SetProgressReporter(GidGeometryType.None, lineNumber, "Reading lin file ...");

            using (FileStream fileStream = File.Open(fileName, FileMode.Open))
            {
                ProgressReporter.StartNumericCustom(0, 100, "Reading lin file ...");

                lineNumber = 0;
                _lastLineNumber = 0;

                byte[] fourBytes = new byte[4];
                fileStream.Read(fourBytes, 0, 4);
                // In binary files the first int32 is the interval count. A text file starts with
                // digits, and a second byte of 10 or more (a digit, space, CR or LF) already makes
                // the little-endian value at least 2560, so values below 1000 are taken as binary.
                int intervals = BitConverter.ToInt32(fourBytes, 0);
                if (intervals < 1_000) // binary check
                {
                    IsBinary = true;

                    using (BinaryReader binary = new BinaryReader(fileStream))
                    {
                        // GetLoadCases runs for each 1-based interval number before any condition
                        // data is read.
                        for (int i = 1; i <= intervals; i++)
                        {
                            GetLoadCases(i);
                        }

                        binary.ReadInt32(); //total magic number 
                        byteNumber += 4;

                        Dictionary<int, List<string[]>> intervalsData = new Dictionary<int, List<string[]>>();

                        for (int i = 1; i <= intervals; i++)
                        {
                            // Each interval gets its own dictionary, added to Intervals at once,
                            // so interval n maps to Intervals[n - 1] even when it holds no
                            // conditions.
                            intervalsData = new Dictionary<int, List<string[]>>();
                            Intervals.Add(intervalsData);

                            // for creating construction processes where are not any conditions associated with them
                            var conditionInfo = new string[] { "0" };

                            int conditionNumber;

                            // Condition blocks are read until a zero condition number or the end
                            // of the stream, where PeekChar returns -1.
                            while (binary.PeekChar() != -1 && (conditionNumber = binary.ReadInt32()) != 0)
                            {
                                byteNumber += 4;

                                List<string[]> conditionsInfo = new List<string[]>();

                                int geometryId;

                                // The geometry entries of a block run until a zero id; each is
                                // followed by a value count and that many length-prefixed strings,
                                // read by GetConditionInfo.
                                while ((geometryId = binary.ReadInt32()) != 0)
                                {
                                    if (_gidImporterManager.BackgroundWorker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        break;
                                    }

                                    byteNumber += 4;

                                    conditionInfo = GetConditionInfo(geometryId, binary);

                                    // Keeps a row only when its declared count equals the number
                                    // of values, e.g. ["12","2","10","0"] has count 2 and length
                                    // 4.
                                    if (int.Parse(conditionInfo[1]) == conditionInfo.Length - 2)
                                    {
                                        conditionsInfo.Add(conditionInfo);
                                    }
                                }

                                byteNumber += 4; //Reads nextID 0 = stop

                                // A condition with no accepted rows is left out of the interval; a
                                // repeated condition number within one interval makes
                                // Dictionary.Add throw.
                                if (conditionsInfo != null && conditionsInfo.Count() > 0)
                                {
                                    intervalsData.Add(conditionNumber, conditionsInfo);
                                }


                                // A second list of condition number, geometry id and values
                                // follows, ending at a zero condition number; these values are
                                // read to advance the reader and are not stored.
                                while ((conditionNumber = binary.ReadInt32()) != 0)
                                {
                                    if (_gidImporterManager.BackgroundWorker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        break;
                                    }

                                    geometryId = binary.ReadInt32();
                                    byteNumber += 8;

                                    GetConditionInfo(geometryId, binary);
                                }


                                // Cancellation is checked at each nesting level because a break
                                // leaves only the innermost loop.
                                if (_gidImporterManager.BackgroundWorker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    break;
                                }


                            }


                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    IsBinary = false;
                    using (StreamReader stream = new StreamReader(fileStream))
                    {
                        // Counts the first line, whose first bytes were consumed by the format
                        // check.
                        lineNumber += 1;

                        // The interval count comes from the first three of those four characters;
                        // int.TryParse accepts surrounding white space, so "5\r\n" gives 5 and
                        // "12\r" gives 12. A non-number reports a corrupt file and returns false.
                        if (int.TryParse(Encoding.ASCII.GetString(fourBytes).Substring(0, 3), out intervals))
                        {
                            for (int i = 1; i <= intervals; i++)
                            {
                                if (_gidImporterManager.BackgroundWorker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    break;
                                }

                                GetLoadCases(i);
                            }
                        }
                        else
                        {
                            RegularMessages.MessageToMLCenterOrShowBox("Unknown number of intervals", "Failed to determine number of intervals, file is corrupt.", MessageDisplayType.Box);
                            return false;
                        }

                        Dictionary<int, List<string[]>> intervalsData = new Dictionary<int, List<string[]>>();
                        string str = stream.ReadLine(); //reads total magic number

                        for (int i = 1; i <= intervals; i++)
                        {
                            intervalsData = new Dictionary<int, List<string[]>>();

                            Intervals.Add(intervalsData);


                            lineNumber++;
                            int subID;
                            // Each condition block begins with a numeric condition id. A line of
                            // exactly "0", a non-numeric line or the end of the file, which
                            // TryParse rejects as null, ends the interval.
                            while ((str = stream.ReadLine()) != "0" && int.TryParse(str, out subID))
                            {
                                lineNumber++;
                                List<string[]> conditionsInfo = new List<string[]>();
                                string[] conditionInfo;

                                // Rows are read until a line with fewer than three tokens, such as
                                // the terminating "0". A row is dropped when its second token does
                                // not equal the number of remaining tokens: "12 2 10 0" is kept,
                                // "12 3 10 0" is not.
                                while ((conditionInfo = GetConditionInfo(stream)).Length >= 3)
                                {
                                    if (int.Parse(conditionInfo[1]) == conditionInfo.Length - 2)
                                    {
                                        conditionsInfo.Add(conditionInfo);
                                    }
                                }

                                // The block is stored only when the row list ended on a "0" line
                                // and at least one row was accepted.
                                if (conditionInfo[0] == "0" && conditionsInfo != null && conditionsInfo.Count() > 0)
                                {
                                    intervalsData.Add(subID, conditionsInfo);
                                }

                                // Skips the block's remaining lines up to the next "0".
                                while (stream.ReadLine() != "0")
                                {
                                    lineNumber++;
                                }
                                lineNumber++;

                                if (_gidImporterManager.BackgroundWorker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    break;
                                }

                            }

                            if (_gidImporterManager.BackgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }

                    }
                }
            }

            // Reached after either format; only an unreadable text interval count returns false.
            return true;
        }


        /// <summary>
        /// Builds a row [geometry id, value count, values...] from the binary reader: an int32
        /// count followed by that many strings read with ReadString, which also advances
        /// byteNumber. Example: id 12 with count 2 and strings "10" and "0" gives
        /// ["12","2","10","0"].
        /// </summary>
        private string[] GetConditionInfo(int geometryId, BinaryReader binary)
        {
            int vectorCount = binary.ReadInt32();
            byteNumber += 4; //reads

            string[] conditionInfo = new string[vectorCount + 2];
            conditionInfo[0] = geometryId.ToString(); //number of Lines, Faces and Volumes ID
            conditionInfo[1] = vectorCount.ToString(); //condition vector count

            for (int j = 0; j < vectorCount; j++)
            {
                conditionInfo[j + 2] = ReadString(binary);
            }

            return conditionInfo;
        }

        /// <summary>
        /// Reads one row and splits it on single spaces, then rejoins each run of tokens from one
        /// that starts with a quote to the next one that ends with a quote, so quoted text
        /// containing spaces stays one value. Example: 12 2 "a b" 3 becomes ["12", "2", "\"a b\"",
        /// "3"].
        /// </summary>
        private string[] GetConditionInfo(StreamReader stream)
        {
            string line = stream.ReadLine();
            lineNumber++;

            string[] strings;
            if (line.Contains("\"")) // text types
            {
                strings = line.Split(' ');
                for (int i = 0; i < strings.Length; i++) //control quotation marks
                {
                    if (strings[i][0] == '"')
                    {
                        for (int j = i; j < strings.Length; j++)
                        {
                            // A lone opening quote (text starting with a space) does not close itself.
                            if (strings[j][strings[j].Length - 1] == '"' && (j > i || strings[j].Length > 1))
                            {
                                string[] beforeQuotation = strings.Take(i).ToArray();
                                string[] conditionInfo = strings.Skip(i).Take(j + 1 - i).ToArray();
                                string[] afterQuotation = strings.Skip(j + 1).ToArray();

                                // The rejoined token replaces the span, and the scan continues at
                                // the next index of the shortened array.
                                strings = beforeQuotation.Concat(new string[] { String.Join(" ", conditionInfo) }).Concat(afterQuotation).ToArray();
                                break;
                            }
                        }
                    }
                }

            }
            else
            {
                strings = line.Split(' ');
            }

            return strings;
        }

        /// <summary>
        /// Reads the *.cnd file. Conditions are assigned to the geometry
        /// </summary>
        /// <param name="fileName">Path of cnd file with conditions</param>
        /// <returns>Returns if file read was succesfull</returns>
        public bool ReadCndFile(string fileName, DoWorkEventArgs e)
        {
            // Walks the cnd file tag by tag: a number-and-name tag starts a condition record,
            // question tags append property names, and the end tag applies the record. For every
            // interval holding rows for that condition number, each row's geometry is resolved and
            // its values are mapped to the question names to create a condition, construction
            // process or monitor, or a warning when the geometry is missing.
            _totalNumber = File.ReadLines(fileName).Count();

            using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
            {
                ProgressReporter.StartNumericCustom(0, 100, "Creating conditions ...");

                lineNumber = 0;
                _lastLineNumber = 0;

                using (StreamReader stream = new StreamReader(fileStream))
                {
                    string line;
                    PropertiesList = new List<string>();
                    while ((line = stream.ReadLine()) != null)
                    {
                        if (_gidImporterManager.BackgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }
                        lineNumber++;
                        // ReadTag classifies the line; tags other than the three handled here are
                        // ignored.
                        var valueType = ReadTag(line);
                        switch (valueType)
                        {
                            case ValueType.NumberAndName:
                                //reads number and name
                                if (!ReadNumberAndCondition(line))
                                {
                                    _log.Error("Read error", $"Condition number or material name on line {lineNumber} could not be read.");
                                }
                                break;
                            case ValueType.Question: //reads properties
                                ReadQuestion(line);
                                break;
                            case ValueType.EndCondition:
                                // Needs a preceding number-and-name line; index 0 must parse as
                                // the condition number and index 1 is the condition type name.
                                int importedId = int.Parse(PropertiesList[0]);
                                string conditionType = PropertiesList[1];

                                //  Intervals with conditionType
                                for (int i = 0; i < Intervals.Count(); i++)
                                {
                                    // i is 0-based, and i + 1 is passed on as the interval number.
                                    if (Intervals[i].TryGetValue(importedId, out List<string[]> condition))
                                    {
                                        foreach (var item in condition)
                                        {
                                            //progress
                                            SetProgressReporter(GidGeometryType.None, lineNumber, "Creating conditions ...");

                                            // Index 0 of a row is the geometry id, read within the
                                            // geometry type that the condition targets.
                                            int geometryId = int.Parse(item[0]);

                                            // Gets the geometry object they are assigned to
                                            GmObject geometryObject = GetGeometryObject(geometryId, conditionType);

                                            if (geometryObject != null)
                                            {
                                                // Assigns the condition to the geometry
                                                var dictionary = Enumerable.Range(0, PropertiesList.Count() - 2).ToDictionary(p => PropertiesList[p + 2], p => item[p + 2]);
                                                // The dictionary above pairs question names with row
                                                // values by position, skipping the two leading
                                                // entries: PropertiesList ["7","Load","Fx","Fy"] and
                                                // row ["12","2","10","0"] give {Fx:"10", Fy:"0"}. It
                                                // requires at least as many values as questions and
                                                // distinct question names.
                                                if (GidCondition.ConditionMap.TryGetValue(conditionType, out Tuple<ConditionType, ConditionSubject> conditionTypeSubject))
                                                {
                                                    // A non-default ConditionType creates a load
                                                    // condition; the default value marks
                                                    // construction-process entries.
                                                    if (conditionTypeSubject.Item1 != default(ConditionType)) //creates condtions
                                                    {
                                                        dictionary.TryGetValue("Apply_in_Subincrement", out string subIncrement);
                                                        // The load case depends on the interval number, the
                                                        // condition type and whether "Apply_in_Subincrement"
                                                        // is "1".
                                                        var loadCase = GetLoadCaseForCondition(i + 1, conditionTypeSubject.Item1, subIncrement == "1" ? true : false);
                                                        var condition1 = new GidCondition(dictionary); //save condition settings
                                                        condition1.CreateCondition(geometryObject, loadCase, conditionType, geometryId, i + 1);
                                                    }
                                                    else //creates constructionproceses
                                                    {
                                                        // Construction processes go to the last task, and
                                                        // its interval i must exist; otherwise the entry is
                                                        // ignored.
                                                        task = DataCenter.Instance.AmTasks.LastOrDefault();
                                                        if (task != null)
                                                        {
                                                            if (task.Intervals.Count() >= i + 1)
                                                            {
                                                                ElementType elType = null;
                                                                // The element type currently assigned to the
                                                                // geometry with this imported id, searched among
                                                                // curves, surfaces or solids according to the
                                                                // subject; it stays null for other subjects or when
                                                                // none is assigned.
                                                                if (conditionTypeSubject.Item2 == ConditionSubject.Curve)
                                                                {
                                                                    elType = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.IsAssignedToGeometry && el.Curves.Any(c => c.ImportedId == geometryId));

                                                                }
                                                                else if (conditionTypeSubject.Item2 == ConditionSubject.Surface)
                                                                {
                                                                    elType = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.IsAssignedToGeometry && el.Surfaces.Any(c => c.ImportedId == geometryId));
                                                                }
                                                                else if (conditionTypeSubject.Item2 == ConditionSubject.Solid)
                                                                {
                                                                    elType = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.IsAssignedToGeometry && el.Solids.Any(c => c.ImportedId == geometryId));
                                                                }
                                                                var amIntervalConstructionProcess = new AmIntervalConstructionProcess(task.Intervals[i], elType);

                                                                dictionary.TryGetValue("Construction", out string action);
                                                                // "INACTIVE" inactivates; any other value, including
                                                                // a missing key, activates.
                                                                amIntervalConstructionProcess.Action = action == "INACTIVE" ? ConstructionProcessType.Inactivate : ConstructionProcessType.Activate;

                                                                if (amIntervalConstructionProcess.Action == ConstructionProcessType.Activate)
                                                                {
                                                                    dictionary.TryGetValue("Different_material", out string differentMaterial);

                                                                    var newElType = elType;
                                                                    bool removeStatedVar = false;
                                                                    // With "Different_material" equal to "1", the
                                                                    // element type named by "Assign_material" becomes
                                                                    // the new type, and "Reset_Material_Points" equal to
                                                                    // "1" sets removeStatedVar. GetAction then turns the
                                                                    // old type, the new type and that flag into the
                                                                    // final action.
                                                                    if (differentMaterial == "1")
                                                                    {
                                                                        dictionary.TryGetValue("Assign_material", out string assignMaterial);
                                                                        newElType = DataCenter.Instance.ElementTypes.Where(n => n.Name == assignMaterial).FirstOrDefault();
                                                                        amIntervalConstructionProcess.AnotherElementType = newElType;

                                                                        dictionary.TryGetValue("Reset_Material_Points", out string resetMaterialPoints);
                                                                        removeStatedVar = resetMaterialPoints == "1" ? true : false;
                                                                    }
                                                                    amIntervalConstructionProcess.Action = GidProblemData.GetAction(elType, newElType, removeStatedVar);
                                                                }

                                                                // Marks the interval as having construction
                                                                // processes and appends the entry.
                                                                task.Intervals[i].ConstructionProcess = true;
                                                                task.Intervals[i].ConstructionProcesses.Add(amIntervalConstructionProcess);
                                                            }

                                                        }

                                                    }
                                                }
                                                else if (!GidCondition.SelectionMap.TryGetValue(conditionType, out _) && GidCondition.MonitorMap.TryGetValue(conditionType, out _))
                                                {
                                                    // A name found in MonitorMap but not in SelectionMap
                                                    // creates a monitor; a name in SelectionMap creates
                                                    // nothing here.
                                                    var monitor = new GidCondition(dictionary);
                                                    monitor.CreateMonitor(geometryObject, conditionType, geometryId, i + 1);
                                                }
                                            }
                                            else if (conditionType != "Reinforcement_Nodes_Identification") //nothing, if ReinforcementNodes are assigned to the Interface
                                            {
                                                // No geometry was found. Reinforcement node
                                                // identification stays silent; otherwise the warning
                                                // names an interface when the id belongs to one, and
                                                // else the target type of the condition or monitor.
                                                if (Interface2d.ContainsKey(geometryId) || Interface3d.ContainsKey(geometryId))
                                                {
                                                    ActiveState.Log.Warning("Conditions cannot be assigned to the interface.", $"Condition \"{conditionType}\" could not be assigned.");
                                                }
                                                else if (GidCondition.ConditionMap.TryGetValue(conditionType, out Tuple<ConditionType, ConditionSubject> geoType))
                                                {
                                                    ActiveState.Log.Warning($"Condition \"{conditionType}\" could not be assigned.", $"{geoType.Item2} (id = {geometryId}) was not found.");
                                                }
                                                else if (GidCondition.MonitorMap.TryGetValue(conditionType, out MonitorSubject monSubject))
                                                {
                                                    ActiveState.Log.Warning($"Monitor \"{conditionType}\" could not be assigned.", $"{monSubject} (id = {geometryId}) was not found.");
                                                }
                                            }
                                        }
                                    }
                                }
                                // Clears the record so the next condition starts empty.
                                PropertiesList.Clear();
                                break;
                            case ValueType.Value:
                                break;
                            case ValueType.Book:
                                break;
                            case ValueType.Help:
                                break;
                            case ValueType.Title:
                                break;
                            case ValueType.Dependencies:
                                break;
                            case ValueType.Image:
                                break;
                            case ValueType.None:
                                break;
                        }
                    }
                    // Returns true even after cancellation or lines that failed to parse, which
                    // are only logged.
                    return true;     //returns succesfull loading
                }
            }

        }

        /// <summary>
        /// Reads one line of *.cnd file. Each condition starts with <Condition type="xxx">
        /// </summary>
        /// <param name="line">Line of *.cnd with condition type</param>
        /// <returns>Returns if the condition type was succesfully read</returns>
        public bool ReadNumberAndCondition(string line)
        {
            // Splits on single spaces and, when there are at least four tokens, restarts
            // PropertiesList with tokens 1 and 3. Example: "A 7 B Load" stores ["7","Load"].
            string[] strings = line.Split(' ');
            if (strings.Length >= 4)
            {
                PropertiesList.Clear();
                PropertiesList.Add(strings[1]); //conditionType
                PropertiesList.Add(strings[3]); //material or conditionType name

                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one line of *.cnd file. Each condition property in GcQuestion.
        /// </summary>
        /// <param name="line">Property line of the condition</param>
        public void ReadQuestion(string line)
        {
            // A line with at least two space-separated tokens loses its first ten characters and
            // is cut at the first "#", or if there is none at the first "(", before it is appended
            // as a question name; after the cut, "Fx#N" becomes "Fx" and "Fy(1)" becomes "Fy".
            string[] strings = line.Split(' ');
            if (strings.Length >= 2)
            {
                line = line.Substring(10); //Cuts out "GcQuestion" at the beginning

                if (line.Contains("#")) //Cuts out trace when rrof is writted.
                {
                    line = line.Substring(0, line.IndexOf("#"));
                }
                else if (line.Contains("(")) //Cuts out trace when rstd is writted
                {
                    line = line.Substring(0, line.IndexOf("("));
                }

                PropertiesList.Add(line); //adds condition property
            }

        }

        /// <summary>
        /// Resolves an imported id to geometry using the subject tied to the condition name.
        /// ConditionMap is consulted first, then SelectionMap, then MonitorMap, and only the first
        /// map holding the name is used, so a wrong subject or an unknown id returns null without
        /// trying the others. Reinforcement conditions resolve to curves.
        /// </summary>
        private GmObject GetGeometryObject(int id, string name)
        {
            // Condition
            if (GidCondition.ConditionMap.TryGetValue(name, out Tuple<ConditionType, ConditionSubject> conditionType))
            {
                ConditionSubject condSubject = conditionType.Item2;

                if (condSubject == ConditionSubject.Point && Points.TryGetValue(id, out GmPoint conPoint))
                {
                    return conPoint;
                }
                else if ((condSubject == ConditionSubject.Curve || condSubject == ConditionSubject.Reinforcement) && Curves.TryGetValue(id, out GmCurve conCurve))
                {
                    return conCurve;
                }
                else if ((condSubject == ConditionSubject.Surface) && Surfaces.TryGetValue(id, out GmSurface conSurface))
                {
                    return conSurface;
                }
                else if ((condSubject == ConditionSubject.Solid) && Solids.TryGetValue(id, out GmSolid conSolid))
                {
                    return conSolid;
                }


            }
            // Selection
            else if (GidCondition.SelectionMap.TryGetValue(name, out ConditionSubject selSubject))
            {
                if (selSubject == ConditionSubject.Point && Points.TryGetValue(id, out GmPoint selPoint))
                {
                    return selPoint;
                }
                else if (selSubject == ConditionSubject.Curve && Curves.TryGetValue(id, out GmCurve selCurve))
                {
                    return selCurve;
                }
                else if (selSubject == ConditionSubject.Surface && Surfaces.TryGetValue(id, out GmSurface selSurface))
                {
                    return selSurface;
                }
                else if (selSubject == ConditionSubject.Solid && Solids.TryGetValue(id, out GmSolid selSolid))
                {
                    return selSolid;
                }
            }
            // Monitor
            else if (GidCondition.MonitorMap.TryGetValue(name, out MonitorSubject monitorSubject))
            {
                if (monitorSubject == MonitorSubject.Point && Points.TryGetValue(id, out GmPoint monitorPoint))
                {
                    return monitorPoint;
                }
                else if (monitorSubject == MonitorSubject.Curve && Curves.TryGetValue(id, out GmCurve monitorCurve))
                {
                    return monitorCurve;
                }
                else if (monitorSubject == MonitorSubject.Surface && Surfaces.TryGetValue(id, out GmSurface monitorSurface))
                {
                    return monitorSurface;
                }
                else if (monitorSubject == MonitorSubject.Solid && Solids.TryGetValue(id, out GmSolid monitorSolid))
                {
                    return monitorSolid;
                }
            }
            return null; //not found
        }

        /// <summary>
        /// Finds or creates the load case for an interval number and condition type; the name
        /// selects an existing case, and each branch fixes the imported id. For interval 2: pore
        /// pressure and the other listed transport conditions give id 610002, support settlement
        /// gives id 10002 plus a rotation case 20002, static or transport analyses give "LC Int 2"
        /// with id 2, and other analyses give "LC Int 2 Fixed" (id 2) with subincrement or "LC Int
        /// 2 Increment" (id 510002) without.
        /// </summary>
        private AmLoadCase GetLoadCaseForCondition(int importedId, ConditionType condType, bool subincrement)
        {
            string name;
            int id;
            LoadType loadType = LoadType.General;
            // All five of these condition types produce Transport load cases named after the
            // condition type.
            if (condType == ConditionType.Pore_Pressure || condType == ConditionType.Water_Sources || condType == ConditionType.Backwater || condType == ConditionType.Outlet_Pressures || condType == ConditionType.Flux_Discharge)
            {
                name = $"LC Int {importedId} {condType.GetName()}";
                id = importedId + 610_000;

                if (condType == ConditionType.Outlet_Pressures)
                {
                    loadType = LoadType.Transport;
                }
                else if (condType == ConditionType.Flux_Discharge)
                {
                    loadType = LoadType.Transport;
                }
                else if (condType == ConditionType.Backwater)
                {
                    loadType = LoadType.Transport;
                }
                else
                {
                    loadType = LoadType.Transport;
                }
            }
            else if (condType == ConditionType.Support_Settlement)
            {
                name = $"LC Int {importedId} {LoadType.PrescribedDeformation.GetName()}";
                loadType = LoadType.PrescribedDeformation;
                id = importedId + 10_000;
            }
            else if (GidImport._analysisType == AnalysisType.Static || GidImport._analysisType == AnalysisType.Transport)
            {
                // Reads the analysis type held by GidImport, not the static AnalysisType of this
                // class.
                name = $"LC Int {importedId}";
                id = importedId;
            }
            else if (subincrement)
            {
                name = $"LC Int {importedId} Fixed";
                id = importedId;
            }
            else
            {
                name = $"LC Int {importedId} Increment";
                id = importedId + 510_000;
            }

            // Reuse is by exact name, so a case created earlier for the same interval and branch
            // is returned unchanged.
            var loadCase = DataCenter.Instance.AmLoadCases.Where(n => n.Name == name).FirstOrDefault();

            if (loadCase == null)
            {
                loadCase = new AmLoadCase(loadType);
                loadCase.ImportedId = id;
                loadCase.AutomaticName = false;
                loadCase.Name = name;
                loadCase.LoadCategory = LoadCategory.Undefined;
                DataCenter.Instance.AmLoadCases.Add(loadCase);
                // For a total case, the case whose imported id is 610000 lower, e.g. 2 for 610002,
                // supplies the intervals: each of its interval load cases gets a matching entry
                // for the new case in the same interval. That lower case has to exist already.
                if (loadCase.IsTotal)
                {
                    foreach (var intLC in DataCenter.Instance.AmLoadCases.Where(lc => lc.ImportedId == loadCase.ImportedId - 610_000).FirstOrDefault().IntervalLoadCases)
                    {
                        var interval = intLC.Interval;
                        interval.IntervalLoadCases.Add(new AmIntervalLoadCase(interval, loadCase));
                    }
                }

                // A prescribed-deformation case gets a companion case built from it, with imported
                // id equal to the interval number plus 20000 and a name ending in "Rotation".
                if (loadCase.LoadType == LoadType.PrescribedDeformation)
                {
                    var rotation = new AmLoadCase(LoadType.PrescribedDeformation, loadCase);
                    rotation.ImportedId = importedId + 20_000;
                    rotation.Name = $"LC Int {importedId} Rotation";
                    DataCenter.Instance.AmLoadCases.Add(rotation);
                }
            }

            return loadCase;
        }
        #endregion
    }
}
