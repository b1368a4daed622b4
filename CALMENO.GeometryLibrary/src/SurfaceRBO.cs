/*
 * Uploads the geometry of one or more surface data objects into OpenGL buffers and draws it with
 * the fixed-function client-state vertex and normal arrays. Construction or a call to
 * CreateBuffersFromBOData fills twelve buffer metadata fields. For a sequence of data objects, the
 * per-object arrays are first joined, so each category becomes one vertex buffer and one index
 * buffer. Each Draw method binds its buffers, issues one draw call and unbinds, and does nothing
 * when a buffer it needs is not valid. GetBufferIds and ResetValues extend the base class to cover
 * all twelve fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OpenTK;
using OpenTK.Graphics.OpenGL;
using Boolean = System.Boolean;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Surface variant of RBO whose buffers are grouped by what they draw: triangles with optional
    /// normals, mesh wireframe, contour, surface, selection and control lines, plus control points
    /// drawn from the control line vertices.
    /// </summary>
    public class SurfaceRBO: RBO
    {
        #region ATTRIBUTES

        /// <summary>
        /// Triangle vertex positions, read as three floats per vertex. DrawMeshLines also indexes
        /// into this buffer, since mesh lines have no vertex buffer of their own.
        /// </summary>
        BufferMetadata _triasVerticesBuffer;
        BufferMetadata _triasIndicesBuffer;
        /// <summary>
        /// Per-vertex normals read as half floats. They are optional, so triangles still draw
        /// without a normal array when this buffer is not valid.
        /// </summary>
        BufferMetadata _triasNormalsBuffer;
        /// <summary>
        /// Index pairs into the triangle vertex buffer, one pair per wireframe segment.
        /// </summary>
        BufferMetadata _linesMeshIndicesBuffer;
        /// <summary>
        /// The line categories below come in vertex/index pairs, and a category draws only when
        /// both buffers of its pair are valid.
        /// </summary>
        BufferMetadata _linesContourVerticesBuffer;
        BufferMetadata _linesContourIndicesBuffer;
        BufferMetadata _linesSurfaceVerticesBuffer;
        BufferMetadata _linesSurfaceIndicesBuffer;
        BufferMetadata _linesSelectionVerticesBuffer;
        BufferMetadata _linesSelectionIndicesBuffer;
        BufferMetadata _linesControlVerticesBuffer;
        BufferMetadata _linesControlIndicesBuffer;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Passes BOTypes.Surface to the base class and creates no buffers, so the fields keep
        /// their defaults until CreateBuffersFromBOData runs.
        /// </summary>
        public SurfaceRBO()
            : base(BOTypes.Surface)
        {

        }

        /// <summary>
        /// The single object is wrapped in a one-element array, so it goes through the sequence
        /// overload and its joining step rather than the single-object overload.
        /// </summary>
        public SurfaceRBO(SurfaceBOData data)
            : this()
        {
            CreateBuffersFromBOData(new SurfaceBOData[] { data });
        }

        public SurfaceRBO(IEnumerable<SurfaceBOData> data)
            : this()
        {
            CreateBuffersFromBOData(data);
        }

        /// <summary>
        /// Takes over the buffer metadata of rbo, so both objects refer to the same OpenGL buffer
        /// Ids and no new buffers are created.
        /// </summary>
        public SurfaceRBO(SurfaceRBO rbo)
            : base(rbo)
        {
            _triasVerticesBuffer = rbo._triasVerticesBuffer;
            _triasIndicesBuffer = rbo._triasIndicesBuffer;
            _triasNormalsBuffer = rbo._triasNormalsBuffer;
            _linesMeshIndicesBuffer = rbo._linesMeshIndicesBuffer;
            _linesContourVerticesBuffer = rbo._linesContourVerticesBuffer;
            _linesContourIndicesBuffer = rbo._linesContourIndicesBuffer;
            _linesSurfaceVerticesBuffer = rbo._linesSurfaceVerticesBuffer;
            _linesSurfaceIndicesBuffer = rbo._linesSurfaceIndicesBuffer;
            _linesSelectionVerticesBuffer = rbo._linesSelectionVerticesBuffer;
            _linesSelectionIndicesBuffer = rbo._linesSelectionIndicesBuffer;
            _linesControlVerticesBuffer = rbo._linesControlVerticesBuffer;
            _linesControlIndicesBuffer = rbo._linesControlIndicesBuffer;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Draws the triangle list with DrawElements, using the index buffer's Length as the index
        /// count, so three indices make one triangle; for example, 6 indices draw 2 triangles.
        /// Normals are bound only when requested and available.
        /// </summary>
        public void DrawTrias(Boolean bindNormals)
        {
            if (_triasVerticesBuffer.IsValid && _triasIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _triasVerticesBuffer.Id);
                // A stride of 0 means tightly packed positions, and offset 0 reads from the start
                // of the array buffer bound just above.
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                if (bindNormals && _triasNormalsBuffer.IsValid)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _triasNormalsBuffer.Id);
                    // The normal pointer is tied to the normals buffer bound just above. The
                    // vertex pointer stays tied to the vertex buffer, because rebinding
                    // ArrayBuffer does not change pointers already set.
                    GL.NormalPointer(NormalPointerType.HalfFloat, 0, 0);
                    GL.EnableClientState(ArrayCap.NormalArray);
                }
                // The element buffer is bound last, so DrawElements reads indices from it;
                // IntPtr.Zero is an offset into that buffer here, not a client pointer.
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _triasIndicesBuffer.Id);
                // Indices are uploaded from int arrays and read as UnsignedInt; both are 32-bit,
                // so non-negative indices are read unchanged.
                GL.DrawElements(PrimitiveType.Triangles, _triasIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                // The normal array is disabled whether or not it was enabled above, so the next
                // draw call starts without it.
                GL.DisableClientState(ArrayCap.NormalArray);
                // Unbinding both targets keeps later client-side array or element calls from
                // reading these buffers.
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Draws the wireframe as GL Lines, which consume indices two at a time; for example,
        /// [0,1,1,2] draws segments 0-1 and 1-2 of the triangle vertices. No normals are bound.
        /// </summary>
        public void DrawMeshLines()
        {
            if (_triasVerticesBuffer.IsValid && _linesMeshIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _triasVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesMeshIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesMeshIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Same pattern as DrawMeshLines but with the contour's own vertex buffer. The next three
        /// methods repeat it for surface, selection and control lines.
        /// </summary>
        public void DrawContourLines()
        {
            if (_linesContourVerticesBuffer.IsValid && _linesContourIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesContourVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesContourIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesContourIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        public void DrawSurfaceLines()
        {
            if (_linesSurfaceVerticesBuffer.IsValid && _linesSurfaceIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesSurfaceVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesSurfaceIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesSurfaceIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        public void DrawSelectionLines()
        {
            if (_linesSelectionVerticesBuffer.IsValid && _linesSelectionIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesSelectionVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesSelectionIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesSelectionIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        public void DrawControlLines()
        {
            if (_linesControlVerticesBuffer.IsValid && _linesControlIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesControlVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesControlIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesControlIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Needs only the control vertex buffer and ignores the control index buffer.
        /// </summary>
        public void DrawControlPoints()
        {
            if (_linesControlVerticesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesControlVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                // The vertex buffer's Length is the vertex count, so every control vertex from
                // index 0 onward is drawn as one point.
                GL.DrawArrays(PrimitiveType.Points, 0, _linesControlVerticesBuffer.Length);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Builds buffers from one object's arrays directly, without joining. The base class
        /// handles its own part first. A category is created only when its required arrays are
        /// non-null; otherwise its fields keep whatever metadata they held before.
        /// </summary>
        public void CreateBuffersFromBOData(SurfaceBOData boData)
        {
            base.CreateBuffersFromBOData(boData);

            // Normals are not part of this condition: they may be null, and createBuffers_Trias
            // then skips the normals buffer.
            if (boData.TriasVertices != null && boData.TriasIndices != null)
                createBuffers_Trias(boData.TriasVertices, boData.TriasIndices, boData.TriasNormals);
            // Mesh lines need only indices because they reference the triangle vertices, but
            // DrawMeshLines still requires the triangle vertex buffer.
            if (boData.LinesMeshIndices != null)
                createBuffers_MeshLines(boData.LinesMeshIndices);
            if (boData.LinesContourVertices != null && boData.LinesContourIndices != null)
                createBuffers_ContourLines(boData.LinesContourVertices, boData.LinesContourIndices);
            if (boData.LinesSurfaceVertices != null && boData.LinesSurfaceIndices != null)
                createBuffers_SurfaceLines(boData.LinesSurfaceVertices, boData.LinesSurfaceIndices);
            if (boData.LinesSelectionVertices != null && boData.LinesSelectionIndices != null)
                createBuffers_SelectionLines(boData.LinesSelectionVertices, boData.LinesSelectionIndices);
            if (boData.LinesControlVertices != null && boData.LinesControlIndices != null)
                createBuffers_ControlLines(boData.LinesControlVertices, boData.LinesControlIndices);
        }

        /// <summary>
        /// Merges all objects into one set of buffers per category. surfaceBOData is enumerated
        /// again by the Cast and by each Select, so it must yield the same items every time.
        /// </summary>
        public void CreateBuffersFromBOData(IEnumerable<SurfaceBOData> surfaceBOData)
        {
            base.CreateBuffersFromBOData(surfaceBOData.Cast<BOData>());

            #region Contourn vertices and indices arrays to arrive in one array of vertices and its indices

            List<Vector3> triasVertices;
            List<int> triasIndices, lineMeshIndices;
            // Triangle indices and mesh line indices are joined against the same vertex list,
            // since both are drawn from one vertex buffer. The draw methods use the joined indices
            // as they are, so those indices must address positions in the joined vertex list.
            BOHelper.JoinVerticesAndDualIndicesArrays(surfaceBOData.Select(s => s.TriasVertices), surfaceBOData.Select(s => s.TriasIndices), surfaceBOData.Select(s => s.LinesMeshIndices), out triasVertices, out triasIndices, out lineMeshIndices);
            List<Vector3h> triangleNormals;
            // GL reads one normal per vertex index, so the joined normals must match triasVertices
            // in order and count for shading to line up.
            BOHelper.JoinNormalsArray(surfaceBOData.Select(c => c.TriasNormals), out triangleNormals);
            List<Vector3> contourVertices;
            List<int> contourIndices;
            // Each line category is joined on its own, giving it a separate vertex list and index
            // list.
            BOHelper.JoinVerticesAndIndicesArrays(surfaceBOData.Select(s => s.LinesContourVertices), surfaceBOData.Select(s => s.LinesContourIndices), out contourVertices, out contourIndices);
            List<Vector3> surfaceVertices;
            List<int> surfaceIndices;
            BOHelper.JoinVerticesAndIndicesArrays(surfaceBOData.Select(s => s.LinesSurfaceVertices), surfaceBOData.Select(s => s.LinesSurfaceIndices), out surfaceVertices, out surfaceIndices);
            List<Vector3> selectionVertices;
            List<int> selectionIndices;
            BOHelper.JoinVerticesAndIndicesArrays(surfaceBOData.Select(s => s.LinesSelectionVertices), surfaceBOData.Select(s => s.LinesSelectionIndices), out selectionVertices, out selectionIndices);
            List<Vector3> controlVertices;
            List<int> controlIndices;
            BOHelper.JoinVerticesAndIndicesArrays(surfaceBOData.Select(s => s.LinesControlVertices), surfaceBOData.Select(s => s.LinesControlIndices), out controlVertices, out controlIndices);

            #endregion

            #region Buffer creation            

            // An empty joined list creates no buffer, so a category absent from every input object
            // keeps its prior metadata. An empty normals list is passed through and skipped inside
            // createBuffers_Trias.
            if (triasVertices.Count > 0 && triasIndices.Count > 0)
                createBuffers_Trias(triasVertices.ToArray(), triasIndices.ToArray(), triangleNormals.ToArray());
            // Mesh indices may exist here without triangle indices, but DrawMeshLines still checks
            // the triangle vertex buffer before drawing.
            if (lineMeshIndices.Count > 0)
                createBuffers_MeshLines(lineMeshIndices.ToArray());
            if (contourVertices.Count > 0 && contourIndices.Count > 0)
                createBuffers_ContourLines(contourVertices.ToArray(), contourIndices.ToArray());
            if (surfaceVertices.Count > 0 && surfaceIndices.Count > 0)
                createBuffers_SurfaceLines(surfaceVertices.ToArray(), surfaceIndices.ToArray());
            if(selectionVertices.Count > 0 && selectionIndices.Count > 0)
                createBuffers_SelectionLines(selectionVertices.ToArray(), selectionIndices.ToArray());
            if (controlVertices.Count > 0 && controlIndices.Count > 0)
                createBuffers_ControlLines(controlVertices.ToArray(), controlIndices.ToArray());

            #endregion       
     
        }

        /// <summary>
        /// Appends the twelve Ids after the base class's Ids, in field order and with no validity
        /// check. Fields that were never created contribute whatever Id their metadata holds.
        /// </summary>
        public override void GetBufferIds(ref List<int> bufferIds)
        {
            base.GetBufferIds(ref bufferIds);
            bufferIds.AddRange(new int[] {
                _triasVerticesBuffer.Id,
                _triasIndicesBuffer.Id,
                _triasNormalsBuffer.Id,
                _linesMeshIndicesBuffer.Id,
                _linesContourVerticesBuffer.Id,
                _linesContourIndicesBuffer.Id,
                _linesSurfaceVerticesBuffer.Id,
                _linesSurfaceIndicesBuffer.Id,
                _linesSelectionVerticesBuffer.Id,
                _linesSelectionIndicesBuffer.Id,
                _linesControlVerticesBuffer.Id,
                _linesControlIndicesBuffer.Id
            });
        }

        /// <summary>
        /// Replaces every field with new metadata built from only the old Target and Usage, so no
        /// other part of the old metadata, such as Id or Length, is passed on. The OpenGL buffers
        /// themselves are not touched here.
        /// </summary>
        protected override void ResetValues()
        {
            base.ResetValues();
            _triasVerticesBuffer = new BufferMetadata(_triasVerticesBuffer.Target, _triasVerticesBuffer.Usage);
            _triasIndicesBuffer = new BufferMetadata(_triasIndicesBuffer.Target, _triasIndicesBuffer.Usage);
            _triasNormalsBuffer = new BufferMetadata(_triasNormalsBuffer.Target, _triasNormalsBuffer.Usage);
            _linesMeshIndicesBuffer = new BufferMetadata(_linesMeshIndicesBuffer.Target, _linesMeshIndicesBuffer.Usage);
            _linesContourVerticesBuffer = new BufferMetadata(_linesContourVerticesBuffer.Target, _linesContourVerticesBuffer.Usage);
            _linesContourIndicesBuffer = new BufferMetadata(_linesContourIndicesBuffer.Target, _linesContourIndicesBuffer.Usage);
            _linesSurfaceVerticesBuffer = new BufferMetadata(_linesSurfaceVerticesBuffer.Target, _linesSurfaceVerticesBuffer.Usage);
            _linesSurfaceIndicesBuffer = new BufferMetadata(_linesSurfaceIndicesBuffer.Target, _linesSurfaceIndicesBuffer.Usage);
            _linesSelectionVerticesBuffer = new BufferMetadata(_linesSelectionVerticesBuffer.Target, _linesSelectionVerticesBuffer.Usage);
            _linesSelectionIndicesBuffer = new BufferMetadata(_linesSelectionIndicesBuffer.Target, _linesSelectionIndicesBuffer.Usage);
            _linesControlVerticesBuffer = new BufferMetadata(_linesControlVerticesBuffer.Target, _linesControlVerticesBuffer.Usage);
            _linesControlIndicesBuffer = new BufferMetadata(_linesControlIndicesBuffer.Target, _linesControlIndicesBuffer.Usage);            
        }

        #region BUFFER CREATIONS

        /// <summary>
        /// StaticDraw marks the data as uploaded once and drawn many times. Each call replaces the
        /// fields with the metadata returned by BOHelper.CreateBuffer.
        /// </summary>
        void createBuffers_Trias(Vector3[] triasVertices, int[] triasIndices, Vector3h[] triasNormals)
        {
            _triasVerticesBuffer = BOHelper.CreateBuffer<Vector3>(triasVertices, BufferUsageHint.StaticDraw);
            _triasIndicesBuffer = BOHelper.CreateBuffer<int>(triasIndices, BufferUsageHint.StaticDraw);
            // A null or empty normals array leaves _triasNormalsBuffer as it was, so DrawTrias may
            // still bind a normals buffer set by an earlier call.
            if(triasNormals != null && triasNormals.Length > 0)
                _triasNormalsBuffer = BOHelper.CreateBuffer<Vector3h>(triasNormals, BufferUsageHint.StaticDraw);
        }

        void createBuffers_MeshLines(int[] linesMeshIndices)
        {
            _linesMeshIndicesBuffer = BOHelper.CreateBuffer<int>(linesMeshIndices, BufferUsageHint.StaticDraw);
        }

        /// <summary>
        /// Contour, surface, selection and control lines all follow this pattern: positions as
        /// Vector3 and indices as int, both with StaticDraw.
        /// </summary>
        void createBuffers_ContourLines(Vector3[] contourVertices, int[] contourIndices)
        {
            _linesContourVerticesBuffer = BOHelper.CreateBuffer<Vector3>(contourVertices, BufferUsageHint.StaticDraw);
            _linesContourIndicesBuffer = BOHelper.CreateBuffer<int>(contourIndices, BufferUsageHint.StaticDraw);
        }

        void createBuffers_SurfaceLines(Vector3[] surfaceVertices, int[] surfaceIndices)
        {
            _linesSurfaceVerticesBuffer = BOHelper.CreateBuffer<Vector3>(surfaceVertices, BufferUsageHint.StaticDraw);
            _linesSurfaceIndicesBuffer = BOHelper.CreateBuffer<int>(surfaceIndices, BufferUsageHint.StaticDraw);
        }

        void createBuffers_SelectionLines(Vector3[] selectionVertices, int[] selectionIndices)
        {
            _linesSelectionVerticesBuffer = BOHelper.CreateBuffer<Vector3>(selectionVertices, BufferUsageHint.StaticDraw);
            _linesSelectionIndicesBuffer = BOHelper.CreateBuffer<int>(selectionIndices, BufferUsageHint.StaticDraw);
        }

        void createBuffers_ControlLines(Vector3[] controlVertices, int[] controlIndices)
        {
            _linesControlVerticesBuffer = BOHelper.CreateBuffer<Vector3>(controlVertices, BufferUsageHint.StaticDraw);
            _linesControlIndicesBuffer = BOHelper.CreateBuffer<int>(controlIndices, BufferUsageHint.StaticDraw);
        }        

        #endregion
        
        #endregion
    }
}
