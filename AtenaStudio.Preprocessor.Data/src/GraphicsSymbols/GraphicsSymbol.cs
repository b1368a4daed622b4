/*
 * Loads OBJ models from disk and turns them into OpenGL buffer objects, keeping one loaded symbol
 * per symbol type. GraphicsSymbol parses its OBJ file in the constructor and at once calls
 * GenerateBuffers. That method fills a vertex buffer, an optional normal buffer, and triangle and
 * line index buffers, then adds a cube built from the model's extent; drawing code reads the
 * buffer ids and index counts through the properties. GraphicsSymbolsManager is reached through
 * one static instance. It maps each GraphicsSymbolType to a fixed file under the roaming models
 * folder, loads it on first request and keeps the result, even a failed null one. Because OpenGL
 * calls run inside the constructor, a symbol has to be requested while an OpenGL context is
 * current.
 */
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary.ObjParser;
using CALMENO.GeometryLibrary.ObjParser.Types;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.GraphicsSymbols
{
    /// <summary>
    /// Holds the OpenGL buffer ids and index counts for one OBJ model; an id of 0 means that buffer
    /// was never created.
    /// </summary>
    public class GraphicsSymbol
    {
        /// <summary>
        /// Position buffer: tightly packed floats, three (x, y, z) per vertex, which the triangle
        /// and line index buffers point into.
        /// </summary>
        private int vertexBufferId;
        private int triangleIndexBufferId;
        /// <summary>
        /// Number of ints in the triangle index buffer, three per triangle; it stays 0 when no
        /// triangle buffer is made.
        /// </summary>
        private int triangleIBOCount;
        private int lineIndexBufferId;
        /// <summary>
        /// Number of ints in the line index buffer, two per line segment.
        /// </summary>
        private int lineIBOCount;
        /// <summary>
        /// Per-vertex normals in the same vertex order as the position buffer; only the normals
        /// path of GenerateBuffers creates it, otherwise it stays 0.
        /// </summary>
        private int normalBufferId;

        /// <summary>
        /// The bounding-box pair holds eight corner positions and 36 triangle indices built from
        /// Size.
        /// </summary>
        private int bbBufferId;
        private int ibbBufferId;
        private int boundingBoxIBOCount;

        /// <summary>
        /// Parsed model, the source for every buffer and for Size.
        /// </summary>
        private Obj obj;

        /// <summary>
        /// Any exception from parsing or buffer creation is not caught here; it passes to the
        /// caller, and GetSymbol catches it.
        /// </summary>
        public GraphicsSymbol(string objPath)
        {
            obj = new Obj(objPath);

            vertexBufferId = 0;
            triangleIndexBufferId = 0;
            lineIndexBufferId = 0;
            triangleIBOCount = 0;
            lineIBOCount = 0;
            normalBufferId = 0;

            bbBufferId = 0;
            ibbBufferId = 0;
            // Runs last so that the zeros above still mark missing buffers when GenerateBuffers
            // returns early; boundingBoxIBOCount keeps its default 0 in that case.
            GenerateBuffers();
        }

        public int VertexBufferId { get => vertexBufferId; }

        public int TriangleIndexBufferId { get => triangleIndexBufferId; }

        public int TriangleIBOCount { get => triangleIBOCount; }

        public int LineIndexBufferId { get => lineIndexBufferId; }

        public int LineIBOCount { get => lineIBOCount; }

        public int NormalBufferId { get => normalBufferId; }


        public int BoundingBoxBufferId { get => bbBufferId; }

        public int BoundingBoxIndexBufferId { get => ibbBufferId; }

        /// <summary>
        /// 36 once buffers exist, 0 when GenerateBuffers returned early.
        /// </summary>
        public int BoundingBoxIBoCount { get => boundingBoxIBOCount; }

        /// <summary>
        /// Extent of the parsed model; the bounding-box corners are read from it.
        /// </summary>
        public Extent Size { get => obj.Size; }


        /// <summary>
        /// Uploads the model in one of two layouts, chosen by whether the OBJ has normals, then
        /// adds the bounding box and unbinds both buffer targets.
        /// </summary>
        public void GenerateBuffers()
        {
            // Nothing can be drawn without positions, or without any lines or faces. Returning
            // here also skips the bounding box, so every id and count stays 0.
            if (obj == null || obj.VertexList.Count == 0 || (obj.LineList.Count == 0 && obj.FaceList.Count == 0))
            {
                return;
            }

            // An OBJ corner indexes positions and normals separately, but OpenGL draws with one
            // index per vertex. So each distinct (position, normal) pair becomes its own output
            // vertex.
            if (obj.NormalList.Count > 0)
            {
                // Maps a (position index, normal index) pair to its output vertex. Example:
                // corners (5,2), (7,2), (5,3) give outputs 0, 1, 2, and a later (5,2) reuses 0.
                var firstTupleIndex = new Dictionary<Tuple<int, int>, int>();
                int vtnIndex;

                var vtnIndices = new List<int>();
                var vertices = new List<float>();
                var normals = new List<float>();

                // Maps an OBJ position to the first output vertex that uses it, so line ends can
                // be pointed at the remapped buffer.
                var firstPositionIndex = new Dictionary<int, int>();
                var lineIndices = new List<int>();

                // Next free output vertex index, which is also the number of vertices written so
                // far.
                int currentIndex = 0;
                foreach (var face in obj.FaceList)
                {
                    // Reads exactly three corners of each face; any further corners are not used.
                    for (int i = 0; i < 3; ++i)
                    {
                        // These values are used directly as zero-based positions in VertexList and
                        // NormalList.
                        var vertexIndex = face.VertexIndexList[i];
                        var normalIndex = face.NormalIndexList[i];

                        var t = new Tuple<int, int>(vertexIndex, normalIndex);
                        if (firstTupleIndex.ContainsKey(t))
                        {
                            vtnIndex = firstTupleIndex[t];
                        }
                        else
                        {
                            vtnIndex = currentIndex;
                            firstTupleIndex[t] = vtnIndex;
                            currentIndex++;
                            // Keeps only the first output vertex made for a position. A line end
                            // at a position that has several normals attaches to whichever vertex
                            // appeared first.
                            if (!firstPositionIndex.ContainsKey(vertexIndex))
                            {
                                firstPositionIndex[vertexIndex] = vtnIndex;
                            }

                            // Positions and normals are appended together, so output vertex k has
                            // its xyz at floats 3k to 3k+2 in both lists.
                            vertices.Add((float)obj.VertexList[vertexIndex].X);
                            vertices.Add((float)obj.VertexList[vertexIndex].Y);
                            vertices.Add((float)obj.VertexList[vertexIndex].Z);

                            normals.Add((float)obj.NormalList[normalIndex].X);
                            normals.Add((float)obj.NormalList[normalIndex].Y);
                            normals.Add((float)obj.NormalList[normalIndex].Z);
                        }

                        // One index per corner, so the count is three times the number of faces.
                        vtnIndices.Add(vtnIndex);
                    }
                }

                // Line ends reuse a remapped vertex at the same position, or get a new vertex with
                // a zero normal when no face uses that position.
                foreach (var line in obj.LineList)
                {
                    // Start then end of each segment, so lineIndices holds consecutive pairs.
                    foreach (var p in new[] { line.StartVertexIndex, line.EndVertexIndex })
                    {
                        // Example: a line using position 9 that no face uses adds a new vertex
                        // after all face vertices, with a zero normal. A second line using 9 finds
                        // it in firstPositionIndex and reuses it.
                        if (!firstPositionIndex.TryGetValue(p, out vtnIndex))
                        {
                            vtnIndex = currentIndex++;
                            firstPositionIndex[p] = vtnIndex;

                            vertices.Add((float)obj.VertexList[p].X);
                            vertices.Add((float)obj.VertexList[p].Y);
                            vertices.Add((float)obj.VertexList[p].Z);

                            normals.Add(0f);
                            normals.Add(0f);
                            normals.Add(0f);
                        }
                        lineIndices.Add(vtnIndex);
                    }
                }

                // BufferData takes byte sizes, so float and int counts are multiplied by the
                // element size.
                GL.GenBuffers(1, out vertexBufferId);
                GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
                GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(vertices.Count * sizeof(float)), vertices.ToArray(), BufferUsageHint.StaticDraw);

                GL.GenBuffers(1, out normalBufferId);
                GL.BindBuffer(BufferTarget.ArrayBuffer, normalBufferId);
                GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(normals.Count * sizeof(float)), normals.ToArray(), BufferUsageHint.StaticDraw);

                // Created even when the model has only lines, in which case it is empty and
                // triangleIBOCount is 0.
                GL.GenBuffers(1, out triangleIndexBufferId);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, triangleIndexBufferId);
                GL.BufferData(BufferTarget.ElementArrayBuffer, new IntPtr(vtnIndices.Count * sizeof(int)), vtnIndices.ToArray(), BufferUsageHint.StaticDraw);
                triangleIBOCount = vtnIndices.Count;

                // Line indices were remapped above to point into the remapped vertex buffer.
                if (obj.LineList.Count > 0)
                {
                    var indices = lineIndices;

                    GL.GenBuffers(1, out lineIndexBufferId);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, lineIndexBufferId);
                    GL.BufferData(BufferTarget.ElementArrayBuffer, new IntPtr(indices.Count * sizeof(int)), indices.ToArray(), BufferUsageHint.StaticDraw);

                    lineIBOCount = indices.Count;
                }
            }
            else
            {
                // Without normals, the OBJ positions go up unchanged, so face and line indices can
                // be copied straight into the index buffers. No normal buffer is created here.
                var vertices = new float[obj.VertexList.Count * 3];
                int index = 0;
                foreach (var vertex in obj.VertexList)
                {
                    vertices[index++] = (float)vertex.X;
                    vertices[index++] = (float)vertex.Y;
                    vertices[index++] = (float)vertex.Z;
                }

                GL.GenBuffers(1, out vertexBufferId);
                GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
                GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * sizeof(float)), vertices, BufferUsageHint.StaticDraw);

                if (obj.FaceList.Count > 0)
                {
                    var indices = new List<int>();
                    foreach (var face in obj.FaceList)
                    {
                        // Adds every corner of each face, unlike the normals path, so the count is
                        // three per face only when all faces are triangles.
                        indices.AddRange(face.VertexIndexList);
                    }

                    GL.GenBuffers(1, out triangleIndexBufferId);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, triangleIndexBufferId);
                    GL.BufferData(BufferTarget.ElementArrayBuffer, new IntPtr(indices.Count * sizeof(int)), indices.ToArray(), BufferUsageHint.StaticDraw);
                    triangleIBOCount = indices.Count;
                }

                if (obj.LineList.Count > 0)
                {
                    var indices = new List<int>();
                    foreach (var line in obj.LineList)
                    {
                        indices.Add(line.StartVertexIndex);
                        indices.Add(line.EndVertexIndex);
                    }

                    GL.GenBuffers(1, out lineIndexBufferId);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, lineIndexBufferId);
                    GL.BufferData(BufferTarget.ElementArrayBuffer, new IntPtr(indices.Count * sizeof(int)), indices.ToArray(), BufferUsageHint.StaticDraw);

                    lineIBOCount = indices.Count;
                }
            }

            // Runs on both paths, after the model geometry.
            generateBoundingBoxBuffers();

            // Unbinds both targets so later buffer calls elsewhere cannot change these buffers by
            // accident.
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        /// <summary>
        /// Builds an axis-aligned box from Size. Corners 0 to 3 lie at YMin and corners 4 to 7
        /// repeat the same XZ order at YMax; for example, corner 2 is (XMax, YMin, ZMax) and corner
        /// 6 is (XMax, YMax, ZMax).
        /// </summary>
        private void generateBoundingBoxBuffers()
        {
            var vertices = new float[]
            {
                (float)Size.XMin, (float)Size.YMin, (float)Size.ZMin,
                (float)Size.XMax, (float)Size.YMin, (float)Size.ZMin,
                (float)Size.XMax, (float)Size.YMin, (float)Size.ZMax,
                (float)Size.XMin, (float)Size.YMin, (float)Size.ZMax,

                (float)Size.XMin, (float)Size.YMax, (float)Size.ZMin,
                (float)Size.XMax, (float)Size.YMax, (float)Size.ZMin,
                (float)Size.XMax, (float)Size.YMax, (float)Size.ZMax,
                (float)Size.XMin, (float)Size.YMax, (float)Size.ZMax
            };

            // Six box faces, each split into two triangles, giving twelve triangles and 36
            // indices.
            var indices = new int[]
            {
                0, 3, 1, 3, 2, 1,
                0, 1, 4, 1, 5, 4,
                1, 2, 5, 2, 6, 5,
                0, 3, 4, 3, 7, 4,
                3, 7, 2, 2, 6, 7,
                4, 5, 7, 5, 6, 7
            };

            // Has to match the length of indices above.
            boundingBoxIBOCount = 36;

            GL.GenBuffers(1, out bbBufferId);
            GL.BindBuffer(BufferTarget.ArrayBuffer, bbBufferId);
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * sizeof(float)), vertices, BufferUsageHint.StaticDraw);

            GL.GenBuffers(1, out ibbBufferId);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, ibbBufferId);
            GL.BufferData(BufferTarget.ElementArrayBuffer, new IntPtr(indices.Length * sizeof(int)), indices, BufferUsageHint.StaticDraw);
        }
    }

    /// <summary>
    /// Caches loaded symbols by type and reaches them through a single shared instance.
    /// </summary>
    public class GraphicsSymbolsManager
    {
        /// <summary>
        /// The static constructor creates the instance that Instance returns.
        /// </summary>
        static GraphicsSymbolsManager()
        {
            _instance = new GraphicsSymbolsManager();
        }

        /// <summary>
        /// Public, so a separately made manager has its own empty cache apart from Instance.
        /// </summary>
        public GraphicsSymbolsManager()
        {
        }

        /// <summary>
        /// Type to loaded symbol, or to null when loading failed; entries are only added, never
        /// removed.
        /// </summary>
        private Dictionary<GraphicsSymbolType, GraphicsSymbol> symbolsCollection = new Dictionary<GraphicsSymbolType, GraphicsSymbol>();

        /// <summary>
        /// Each path is the roaming models folder joined by plain string concatenation, so the
        /// folder value has to end with a separator for these to name files inside it.
        /// </summary>
        private readonly string BadgePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"badge.obj";

        private readonly string MonitorPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"monitor.obj";

        private readonly string ArrowWithOriginAtTopPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"arrow_origin_at_top.obj";

        private readonly string ArrowWithOriginAtStartPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"arrow_origin_at_start.obj";

        private readonly string ArrowOpossiteWithOriginAtStartPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"arrow_opposite_origin_at_start.obj";

        private readonly string SpiralPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"spiral.obj";

        private readonly string CylinderPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"cylinder.obj";

        private readonly string SpherePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"sphere.obj";

        private readonly string BadgeWithTorusPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"badge_with_torus.obj";
        
        private readonly string SphereWithArrowsOutPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"sphere_with_arrows_out.obj";
        
        private readonly string SphereWithArrowsInPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"sphere_with_arrows_in.obj";

        private readonly string LoadForcePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"load_force.obj";

        private readonly string LoadMomentPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"load_moment.obj";

        private readonly string DisplacementPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"displacement.obj";

        private readonly string WeightPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"weight.obj";

        private readonly string FixedContactPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"fixed_contact.obj";

        /// <summary>
        /// The file name here differs from the field name; the switch below pairs the field with
        /// GraphicsSymbolType.Temperature.
        /// </summary>
        private readonly string TemperaturePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"sun.obj";

        private readonly string HumidityPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"humidity.obj";

        private readonly string NeumannTemperaturePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"heat_flux.obj";

        private readonly string NeumannHumidityPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"moisture_flux.obj";

        private readonly string InitialTemperaturePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"initial_temperature.obj";

        private readonly string InitialHumidityPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"initial_humidity.obj";

        private readonly string ChloridesPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"chlorides.obj";

        private readonly string CarbonationPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"carbonation.obj";

        private readonly string ASRPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"ASR.obj";

        private readonly string LumpedMassPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"lumped_mass.obj";

        private readonly string MassAccelerationPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"mass_acceleration.obj";

        private readonly string AccelerationPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"acceleration.obj";

        private readonly string VelocityPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"velocity.obj";

        private readonly string FirePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"fire.obj";

        private readonly string InternalTemperatureSourcePath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"internal_source.obj";

        private readonly string MoistureTemperatureBoundaryPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"moisture_temperature.obj";

        private readonly string GlobalShellNodesPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"global_shell_nodes.obj";

        private readonly string ImportPath = AppFoldersHelper.PreprocessorObjModelsRoamingFolder + @"import.obj";

        static GraphicsSymbolsManager _instance;


        /// <summary>
        /// Returns the instance made in the static constructor.
        /// </summary>
        public static GraphicsSymbolsManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Returns null for None without caching it. Otherwise the first request for a type loads
        /// and stores its symbol, and later requests return the stored value, even a stored null.
        /// </summary>
        public GraphicsSymbol GetSymbol(GraphicsSymbolType type)
        {
            if (type == GraphicsSymbolType.None)
            {
                return null;
            }

            GraphicsSymbol gs = null;

            if (!symbolsCollection.TryGetValue(type, out gs))
            {
                string path;
                // Each case pairs one symbol type with one path field; a type with no case here
                // falls to default with a null path.
                switch (type)
                {
                    case GraphicsSymbolType.Badge:
                        path = BadgePath;
                        break;
                    case GraphicsSymbolType.Monitor:
                        path = MonitorPath;
                        break;
                    case GraphicsSymbolType.Arrow_OriginAtTop:
                        path = ArrowWithOriginAtTopPath;
                        break;
                    case GraphicsSymbolType.Arrow_OriginAtStart:
                        path = ArrowWithOriginAtStartPath;
                        break;
                    case GraphicsSymbolType.ArrowOpposite_OriginAtStart:
                        path = ArrowOpossiteWithOriginAtStartPath;
                        break;
                    case GraphicsSymbolType.Spiral:
                        path = SpiralPath;
                        break;
                    case GraphicsSymbolType.FixedContact:
                        path = FixedContactPath;
                        break;
                    case GraphicsSymbolType.Cylinder:
                        path = CylinderPath;
                        break;
                    case GraphicsSymbolType.LoadForce:
                        path = LoadForcePath;
                        break;
                    case GraphicsSymbolType.Displacement:
                        path = DisplacementPath;
                        break;
                    case GraphicsSymbolType.Weight:
                        path = WeightPath;
                        break;
                    case GraphicsSymbolType.Temperature:
                        path = TemperaturePath;
                        break;
                    case GraphicsSymbolType.Humidity:
                        path = HumidityPath;
                        break;
                    case GraphicsSymbolType.NeumannTemperature:
                        path = NeumannTemperaturePath;
                        break;
                    case GraphicsSymbolType.NeumannHumidity:
                        path = NeumannHumidityPath;
                        break;
                    case GraphicsSymbolType.InitialTemperature:
                        path = InitialTemperaturePath;
                        break;
                    case GraphicsSymbolType.InitialHumidity:
                        path = InitialHumidityPath;
                        break;
                    case GraphicsSymbolType.Chlorides:
                        path = ChloridesPath;
                        break;
                    case GraphicsSymbolType.Carbonation:
                        path = CarbonationPath;
                        break;
                    case GraphicsSymbolType.ASR:
                        path = ASRPath;
                        break;
                    case GraphicsSymbolType.Fire:
                        path = FirePath;
                        break;
                    case GraphicsSymbolType.LumpedMass:
                        path = LumpedMassPath;
                        break;
                    case GraphicsSymbolType.MassAcceleration:
                        path = MassAccelerationPath;
                        break;
                    case GraphicsSymbolType.Acceleration:
                        path = AccelerationPath;
                        break;
                    case GraphicsSymbolType.Velocity:
                        path = VelocityPath;
                        break;
                    case GraphicsSymbolType.InternalTemperatureSource:
                        path = InternalTemperatureSourcePath;
                        break;
                    case GraphicsSymbolType.MoistureTemperatureBoundary:
                        path = MoistureTemperatureBoundaryPath;
                        break;
                        case GraphicsSymbolType.Sphere:
                        path = SpherePath;
                        break;
                    case GraphicsSymbolType.Badge_WithTorus:
                        path = BadgeWithTorusPath;
                        break;
                    case GraphicsSymbolType.LoadMoment:
                        path = LoadMomentPath;
                        break;
                    case GraphicsSymbolType.SphereWithArrows_Out:
                        path = SphereWithArrowsOutPath;
                        break;
                    case GraphicsSymbolType.SphereWithArrows_In:
                        path = SphereWithArrowsInPath;
                        break;

                    case GraphicsSymbolType.GlobalShellNodes:
                        path = GlobalShellNodesPath;
                        break;

                    case GraphicsSymbolType.Import:
                        path = ImportPath;
                        break;

                    default:
                        path = null;
                        break;
                }
                // Any exception during parsing or buffer creation is logged with the path and
                // treated as a missing symbol.
                try
                {
                    gs = new GraphicsSymbol(path);
                }
                catch (Exception ex)
                {
                    Messaging.MessageLoggingCenter.Instance.ErrorMessage(String.Format("Graphic symbol \"{0}\" could not be loaded.", path), ex.Message);
                    gs = null;
                }

                // The entry is stored even when gs is null, so a failed type is not loaded again;
                // later calls return null without logging.
                symbolsCollection[type] = gs;
            }

            return gs;
        }
    }
}
