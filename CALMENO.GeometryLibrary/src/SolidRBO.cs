/*
 * Keeps three kinds of indexed line geometry (selection, contour and surface) as pairs of GL
 * buffers on top of the triangle data held by the base RBO. Every constructor except the copy
 * constructor ends in CreateBuffersFromBOData, which first lets the base class build its buffers
 * and then uploads each line kind whose data is present. Each Draw method binds one vertex and
 * index pair, draws it as GL lines through the fixed-function client-state vertex array, and then
 * unbinds. ResetValues and GetBufferIds extend the base versions so that the six line buffers are
 * cleared and reported together with the base buffers.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Fixed line buffers created once with StaticDraw, with no double buffering. Unlike the
    /// streaming class, this one also holds surface lines.
    /// </summary>
    public class SolidRBO : RBO
    {
        #region Private members

        /// <summary>
        /// Each kind uses two buffers: a vertex buffer of Vector3 positions and an index buffer of
        /// ints that point into it. The index buffer's Length later serves as the element count for
        /// DrawElements.
        /// </summary>
        private BufferMetadata _linesSelectionVerticesBuffer;
        private BufferMetadata _linesSelectionIndicesBuffer;
        private BufferMetadata _linesContourVerticesBuffer;
        private BufferMetadata _linesContourIndicesBuffer;
        private BufferMetadata _linesSurfaceVerticesBuffer;
        private BufferMetadata _linesSurfaceIndicesBuffer;

        #endregion

        #region Constructors
        
        /// <summary>
        /// The other constructors chain here, except the copy constructor, which chains to
        /// base(rbo) and so takes its type from the source.
        /// </summary>
        public SolidRBO() : base(BOTypes.Solid){}

        /// <summary>
        /// Create SolidRBO with single Solid
        /// </summary>
        /// <param name="data"></param>
        public SolidRBO(SolidBOData data) : this()
        {
            // Wrapping the single solid in an array sends it through the merging overload rather
            // than CreateBuffersFromBOData(SolidBOData). A kind is then created only when its
            // joined lists are non-empty.
            CreateBuffersFromBOData(new[] { data });
        }

        /// <summary>
        /// Create SolidRBO with multiple Solids
        /// </summary>
        /// <param name="data"></param>
        public SolidRBO(IEnumerable<SolidBOData> data) : this()
        {
            CreateBuffersFromBOData(data);
        }

        /// <summary>
        /// Duplicate SolidRBO
        /// </summary>
        /// <param name="rbo"></param>
        public SolidRBO(SolidRBO rbo) : base(rbo)
        {
            // Shares the same GL buffer names with the source, so deleting buffers through either
            // object affects both.
            _linesSelectionVerticesBuffer = rbo._linesSelectionVerticesBuffer;
            _linesSelectionIndicesBuffer = rbo._linesSelectionIndicesBuffer;
            _linesContourVerticesBuffer = rbo._linesContourVerticesBuffer;
            _linesContourIndicesBuffer = rbo._linesContourIndicesBuffer;
            _linesSurfaceVerticesBuffer = rbo._linesSurfaceVerticesBuffer;
            _linesSurfaceIndicesBuffer = rbo._linesSurfaceIndicesBuffer;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Draw lines
        /// </summary>
        public void DrawContourLines()
        {
            // Contour, selection and surface drawing follow the same bind, point, draw and unbind
            // steps; only the buffer pair differs.
            if (this._linesContourVerticesBuffer.IsValid && this._linesContourIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer,
                              _linesContourVerticesBuffer.Id);
                // Three floats per vertex with stride 0 means tightly packed positions read from
                // offset 0 of the bound array buffer, matching the Vector3 arrays uploaded in
                // createBuffers_ContourLines.
                GL.VertexPointer(3, VertexPointerType.Float, 0,
                                  0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer,
                              _linesContourIndicesBuffer.Id);
                // The count is the number of indices, not lines; with PrimitiveType.Lines each
                // consecutive pair forms one segment, so 6 indices draw 3 segments. UnsignedInt
                // matches the 4-byte int[] indices, and IntPtr.Zero is an offset into the bound
                // element buffer.
                GL.DrawElements(PrimitiveType.Lines,
                                 _linesContourIndicesBuffer.Length,
                                 DrawElementsType.UnsignedInt,
                                 IntPtr.Zero);
                // The client state is disabled and both targets are set back to 0 so that later
                // draw calls do not read from this object's buffers.
                GL.DisableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Draw lines
        /// </summary>
        public void DrawSelectionLines()
        {
            // A missing selection kind is skipped without error, so calling this on a solid that
            // has no selection data draws nothing.
            if (this._linesSelectionVerticesBuffer.IsValid && this._linesSelectionIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer,
                              _linesSelectionVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0,
                                  0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer,
                              _linesSelectionIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines,
                                 _linesSelectionIndicesBuffer.Length,
                                 DrawElementsType.UnsignedInt,
                                 IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        public void DrawSurfaceLines()
        {
            // Both buffers of a kind must exist. A kind whose data was null or empty is never
            // created and is skipped silently.
            if (this._linesSurfaceVerticesBuffer.IsValid && this._linesSurfaceIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer,
                              _linesSurfaceVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0,
                                  0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer,
                              _linesSurfaceIndicesBuffer.Id);
                // Surface lines share the vertex layout and index type of the other two kinds, so
                // their data must also be Vector3 positions and int indices.
                GL.DrawElements(PrimitiveType.Lines,
                                 _linesSurfaceIndicesBuffer.Length,
                                 DrawElementsType.UnsignedInt,
                                 IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        public void CreateBuffersFromBOData(SolidBOData boData)
        {
            // The base buffers are created first, and the line kinds are then added independently
            // of them.
            base.CreateBuffersFromBOData(boData);

            // A kind is uploaded only when both of its arrays are present. Otherwise its buffers
            // stay as they were.
            if (boData.LinesSelectionVertices != null && boData.LinesSelectionIndices != null)
            {
                createBuffers_SelectionLines(boData.LinesSelectionVertices, boData.LinesSelectionIndices);
            }

            // The three checks are independent, so a call can replace one kind while leaving the
            // other two kinds' buffers untouched.
            if (boData.LinesContourVertices != null && boData.LinesContourIndices != null)
            {
                createBuffers_ContourLines(boData.LinesContourVertices, boData.LinesContourIndices);
            }

            if (boData.LinesSurfaceVertices != null && boData.LinesSurfaceIndices != null)
            {
                createBuffers_SurfaceLines(boData.LinesSurfaceVertices, boData.LinesSurfaceIndices);
            }
        }

        /// <summary>
        /// Each kind is merged across all solids, and buffers are created only when the merged
        /// lists are not empty.
        /// </summary>
        public void CreateBuffersFromBOData(IEnumerable<SolidBOData> solidBOData)
        {
            // The sequence is enumerated several times: once here and twice per line kind below. A
            // lazily computed sequence is therefore evaluated on every pass and must yield the
            // same solids in the same order each time.
            base.CreateBuffersFromBOData(solidBOData.Cast<BOData>());

            // The vertex and index selections come from the same sequence, so the nth vertex array
            // and the nth index array belong to the same solid when they are joined.
            BOHelper.JoinVerticesAndIndicesArrays(
                solidBOData.Select(s => s.LinesSelectionVertices),
                solidBOData.Select(s => s.LinesSelectionIndices),
                out var verticesList1, out var indicesList1);

            BOHelper.JoinVerticesAndIndicesArrays(
                solidBOData.Select(s => s.LinesContourVertices),
                solidBOData.Select(s => s.LinesContourIndices),
                out var verticesList2, out var indicesList2);

            BOHelper.JoinVerticesAndIndicesArrays(
                solidBOData.Select(s => s.LinesSurfaceVertices),
                solidBOData.Select(s => s.LinesSurfaceIndices),
                out var verticesList3, out var indicesList3);

            // If every solid lacks a kind, or all of its arrays are empty, that kind's existing
            // buffers are kept as they were rather than invalidated.
            if (verticesList1.Count > 0 && indicesList1.Count > 0)
            {
                createBuffers_SelectionLines(verticesList1.ToArray(), indicesList1.ToArray());
            }

            if (verticesList2.Count > 0 && indicesList2.Count > 0)
            {
                createBuffers_ContourLines(verticesList2.ToArray(), indicesList2.ToArray());
            }

            if (verticesList3.Count > 0 && indicesList3.Count > 0)
            {
                createBuffers_SurfaceLines(verticesList3.ToArray(), indicesList3.ToArray());
            }
        }

        /// <summary>
        /// Appends all six names, including those for kinds that were never created.
        /// </summary>
        public override void GetBufferIds(ref List<int> bufferIds)
        {
            // The base names come first in the list, followed by the six line names.
            base.GetBufferIds(ref bufferIds);

            // The order is fixed: selection, contour, surface, each as vertices and then indices.
            // Code that reads positions in this list depends on that order.
            bufferIds.AddRange(new int[]
            {
                _linesSelectionVerticesBuffer.Id,
                _linesSelectionIndicesBuffer.Id,
                _linesContourVerticesBuffer.Id,
                _linesContourIndicesBuffer.Id,
                _linesSurfaceVerticesBuffer.Id,
                _linesSurfaceIndicesBuffer.Id
            });
        }

        #endregion

        #region Protected Override Methods
        /// <summary>
        /// All line buffers, including the surface buffers, are reset here.
        /// </summary>
        protected override void ResetValues()
        {
            base.ResetValues();
            // Only the metadata is replaced. Target and Usage carry over from the old value, and
            // the rest takes whatever the two-argument BufferMetadata constructor gives it. No GL
            // buffer is deleted in this method.
            this._linesSelectionVerticesBuffer = new BufferMetadata(_linesSelectionVerticesBuffer.Target,
                                                                     _linesSelectionVerticesBuffer.Usage);
            this._linesSelectionIndicesBuffer = new BufferMetadata(_linesSelectionIndicesBuffer.Target,
                                                                    _linesSelectionIndicesBuffer.Usage);
            this._linesContourVerticesBuffer = new BufferMetadata(_linesContourVerticesBuffer.Target,
                                                                   _linesContourVerticesBuffer.Usage);
            this._linesContourIndicesBuffer = new BufferMetadata(_linesContourIndicesBuffer.Target,
                                                                  _linesContourIndicesBuffer.Usage);
            this._linesSurfaceVerticesBuffer = new BufferMetadata(_linesSurfaceVerticesBuffer.Target,
                                                                   _linesSurfaceVerticesBuffer.Usage);
            this._linesSurfaceIndicesBuffer = new BufferMetadata(_linesSurfaceIndicesBuffer.Target,
                                                                  _linesSurfaceIndicesBuffer.Usage);

        }
        #endregion

        #region Private Member Methods
        /// <summary>
        /// Each call makes new buffers and overwrites the stored metadata, so buffers made earlier
        /// are no longer referenced by this object.
        /// </summary>
        private void createBuffers_SelectionLines(Vector3[] selectionVertices, int[] selectionIndices)
        {
            // StaticDraw signals data that is uploaded once and drawn many times, which matches
            // these buffers being rebuilt only through CreateBuffersFromBOData.
            this._linesSelectionVerticesBuffer = BOHelper.CreateBuffer(selectionVertices,
                                                                       BufferUsageHint.StaticDraw);
            this._linesSelectionIndicesBuffer = BOHelper.CreateBuffer(selectionIndices,
                                                                      BufferUsageHint.StaticDraw);
        }
        private void createBuffers_ContourLines(Vector3[] contourVertices, int[] contourIndices)
        {
            // As with selection lines, the earlier contour buffer names are replaced here without
            // being deleted in this method.
            this._linesContourVerticesBuffer = BOHelper.CreateBuffer(contourVertices, BufferUsageHint.StaticDraw);
            this._linesContourIndicesBuffer = BOHelper.CreateBuffer(contourIndices, BufferUsageHint.StaticDraw);
        }

        private void createBuffers_SurfaceLines(Vector3[] SurfaceVertices, int[] SurfaceIndices)
        {
            // The surface pair is created the same way. DrawSurfaceLines needs both fields set by
            // this method before it draws anything.
            this._linesSurfaceVerticesBuffer = BOHelper.CreateBuffer(SurfaceVertices, BufferUsageHint.StaticDraw);
            this._linesSurfaceIndicesBuffer = BOHelper.CreateBuffer(SurfaceIndices, BufferUsageHint.StaticDraw);
        }
        #endregion
    }
}
