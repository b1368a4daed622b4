/*
 * Collects the objects built from one import: vertices, edges, loops, faces, shells and volumes,
 * plus curves and surfaces stored with their line numbers. Each Add method appends to its
 * collection and then sets the given Entity's ModelEntity to the added object. That link is how
 * Face, LoopSegment, Shell and Volume, which hold only Entity references, later reach what was
 * built. Collections are exposed as IEnumerable with separate counts. ClearAll empties the
 * collections but leaves every Entity's ModelEntity as it was.
 */
using System;
using System.Collections.Generic;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class Model
    {
        private VertexList _points;
        private EdgeList _edges;
        private List<Loop> _loops;
        private List<Face> _faces;
        private List<Shell> _shells;
        private List<Volume> _volumes;

        private List<Tuple<CcCurve, int>> _curves;
        private List<Tuple<CcSurface, int>> _surfaces;

        public Model(string name)
        {
            Name = name;
            // These aggregate lists take null as their line number, because they stand for the
            // whole model rather than one source record.
            _points = new VertexList(null);
            _edges = new EdgeList(null);
            _loops = new List<Loop>();
            _faces = new List<Face>();
            _shells = new List<Shell>();
            _volumes = new List<Volume>();
            _curves = new List<Tuple<CcCurve, int>>();
            _surfaces = new List<Tuple<CcSurface, int>>();
        }

        public string Name { get; set; }
        public IEnumerable<Vertex> Points { get { return _points; } }
        public IEnumerable<Edge> Edges { get { return _edges; } }
        public IEnumerable<Loop> Loops { get { return _loops; } }
        public IEnumerable<Face> Faces { get { return _faces; } }
        public IEnumerable<Shell> Shells { get { return _shells; } }
        public IEnumerable<Volume> Volumes { get { return _volumes; } }
        public IEnumerable<Tuple<CcCurve, int>> Curves { get { return _curves; } }
        public IEnumerable<Tuple<CcSurface, int>> Surfaces { get { return _surfaces; } }

        public int PointCount { get { return _points.Count; } }
        public int EdgeCount { get { return _edges.Count; } }
        public int LoopCount { get { return _loops.Count; } }
        public int FaceCount { get { return _faces.Count; } }
        public int ShellCount { get { return _shells.Count; } }
        public int VolumeCount { get { return _volumes.Count; } }
        public int CurveCount { get { return _curves.Count; } }
        public int SurfaceCount { get { return _surfaces.Count; } }

        public void ClearAll()
        {
            _points.Clear();
            _edges.Clear();
            _loops.Clear();
            _faces.Clear();
            _shells.Clear();
            _volumes.Clear();
            _curves.Clear();
            _surfaces.Clear();
        }
        #region Update

        /// <summary>
        /// This overwrites any object already linked to the entity. If two objects are added for
        /// the same Entity, only the last one stays reachable through it.
        /// </summary>
        private void connectEntityWithGeometry(object geometry, Entity parentEntity)
        {
            parentEntity.ModelEntity = geometry;
        }

        public void AddPoint(Vertex vertex, Entity parentEntity)
        {
            _points.Add(vertex);
            connectEntityWithGeometry(vertex, parentEntity);
        }

        /// <summary>
        /// Each vertex joins the flat points list, but the entity links to the whole VertexList,
        /// which LoopSegment.Vertex indexes into. For example, a list entity with three vertices
        /// adds three points and one link.
        /// </summary>
        public void AddVertexList(VertexList vertexList, Entity parentEntity)
        {
            _points.AddRange(vertexList);
            connectEntityWithGeometry(vertexList, parentEntity);
        }

        /// <summary>
        /// Same pattern as AddVertexList: each edge joins the flat edge list, while the entity
        /// links to the EdgeList that LoopSegment.Edge indexes into.
        /// </summary>
        public void AddEdgeList(EdgeList edgeList, Entity parentEntity)
        {
            _edges.AddRange(edgeList);
            connectEntityWithGeometry(edgeList, parentEntity);
        }

        public void AddEdge(Edge edge, Entity parentEntity)
        {
            _edges.Add(edge);
            connectEntityWithGeometry(edge, parentEntity);
        }

        public void AddLoop(Loop loop, Entity parentEntity)
        {
            _loops.Add(loop);
            connectEntityWithGeometry(loop, parentEntity);
        }

        public void AddFace(Face face, Entity parentEntity)
        {
            _faces.Add(face);
            connectEntityWithGeometry(face, parentEntity);
        }

        public void AddShell(Shell shell, Entity parentEntity)
        {
            _shells.Add(shell);
            connectEntityWithGeometry(shell, parentEntity);
        }

        public void AddVolume(Volume volume, Entity parentEntity)
        {
            _volumes.Add(volume);
            connectEntityWithGeometry(volume, parentEntity);
        }

        /// <summary>
        /// Curves and surfaces keep a plain int line number in the tuple's Item2 next to the
        /// geometry. The topology objects use a nullable LineNumber instead.
        /// </summary>
        public void AddCurve(CcCurve curve, int lineNumber, Entity entity)
        {
            _curves.Add(new Tuple<CcCurve, int>(curve, lineNumber));
            connectEntityWithGeometry(curve, entity);
        }

        public void AddSurface(CcSurface surface, int lineNumber, Entity entity)
        {
            _surfaces.Add(new Tuple<CcSurface, int>(surface, lineNumber));
            connectEntityWithGeometry(surface, entity);
        }
        #endregion
    }
}
