/*
 * Uploads a solid's selection and contour lines into OpenGL buffer objects and draws each set as
 * indexed line primitives. Each of the four buffer kinds is kept twice, in a Dictionary keyed by
 * bool, and the inherited _drawCycle flag picks the active slot. UpdateBuffers flips the flag,
 * clears the now-inactive slot and fills the active one, and the Draw methods read only the active
 * slot, so an update must come before anything can be drawn. ResetValues and DeleteBuffers act on
 * both slots of all four buffers.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix4 = OpenTK.Matrix4;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// GPU counterpart of SolidBOData; the LinesSurface arrays of that data are not uploaded here.
    /// </summary>
    public class SolidDBO : DBO
    {
        #region Private members

        /// <summary>
        /// One metadata entry per _drawCycle value. All four dictionaries hold exactly the keys
        /// true and false, set in the constructor and only overwritten afterwards.
        /// </summary>
        private Dictionary<bool, BufferMetadata> _linesContourVerticesBuffer;
        private Dictionary<bool, BufferMetadata> _linesContourIndicesBuffer;
        private Dictionary<bool, BufferMetadata> _linesSelectionVerticesBuffer;
        private Dictionary<bool, BufferMetadata> _linesSelectionIndicesBuffer;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds metadata for both slots of every buffer. Vertex buffers target ArrayBuffer and
        /// index buffers target ElementArrayBuffer, all with the StreamDraw usage hint.
        /// </summary>
        public SolidDBO() : base(BOTypes.Solid)
        {
            this._linesContourVerticesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
            };
            this._linesContourIndicesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
            };
            this._linesSelectionVerticesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
            };
            this._linesSelectionIndicesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
            };
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Update buffers
        /// </summary>
        /// <param name="solidData"></param>
        public void UpdateBuffers(SolidBOData solidData)
        {
            // A null solid leads to Clear, defined on DBO, instead of an upload.
            if (solidData == null)
            {
                Clear();
                return;
            }

            // The flip must come before the helpers, because they fill the slot named by the new
            // _drawCycle value and clear the slot the Draw methods were reading until now.
            this._drawCycle = !this._drawCycle;

            // Selection and contour uploads are independent, and each touches only its own two
            // dictionaries.
            updateBuffers_SelectionLines(solidData.LinesSelectionVertices, solidData.LinesSelectionIndices);
            updateBuffers_ContourLines(solidData.LinesContourVertices, solidData.LinesContourIndices);
        }



        /// <summary>
        /// Update buffers
        /// </summary>
        /// <param name="solidData"></param>
        public void UpdateBuffers(IEnumerable<SolidBOData> solidData)
        {
            // Count() walks the whole sequence; a null or empty input clears the buffers, as in
            // the single-solid overload.
            if (solidData == null || solidData.Count() == 0)
            {
                Clear();
                return;
            }

            this._drawCycle = !this._drawCycle;

            // The selection arrays of all solids are joined into one vertex list and one index
            // list, so a single DrawSelectionLines call covers every solid. Arrays are paired by
            // position in the two Select sequences.
            BOHelper.JoinVerticesAndIndicesArrays(
                   solidData.Select(s => s.LinesSelectionVertices),
                   solidData.Select(s => s.LinesSelectionIndices),
                   out var verticesList1, out var indicesList1);

            // Contour lines are joined the same way but kept apart from selection, so each set can
            // be drawn on its own.
            BOHelper.JoinVerticesAndIndicesArrays(
                   solidData.Select(s => s.LinesContourVertices),
                   solidData.Select(s => s.LinesContourIndices),
                   out var verticesList2, out var indicesList2);


            updateBuffers_SelectionLines(verticesList1.ToArray(), indicesList1.ToArray());
            updateBuffers_ContourLines(verticesList2.ToArray(), indicesList2.ToArray());
        }

        /// <summary>
        /// Draw lines
        /// </summary>
        public void DrawContourLines()
        {
            // Nothing is drawn unless both the vertex buffer and the index buffer of the active
            // slot report IsValid.
            if (!_linesContourVerticesBuffer[_drawCycle].IsValid)
                return;
            if (!_linesContourIndicesBuffer[_drawCycle].IsValid)
                return;

            GL.BindBuffer(BufferTarget.ArrayBuffer,
                          _linesContourVerticesBuffer[_drawCycle].Id);
            // With a buffer bound to ArrayBuffer, the last argument is a byte offset into that
            // buffer. Three floats per vertex, tightly packed (stride 0) and starting at 0, match
            // the Vector3 layout.
            GL.VertexPointer(3, VertexPointerType.Float, 0,
                              0);
            GL.EnableClientState(ArrayCap.VertexArray);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer,
                          _linesContourIndicesBuffer[_drawCycle].Id);
            // Every consecutive pair of indices forms one segment, so 6 indices draw 3 lines. The
            // metadata's Length is passed as the index count, and indices are read as unsigned
            // 32-bit ints from the start of the bound element buffer.
            GL.DrawElements(PrimitiveType.Lines,
                             _linesContourIndicesBuffer[_drawCycle].Length,
                             DrawElementsType.UnsignedInt,
                             IntPtr.Zero);
            // Client state and both bindings are reset, so draws that follow do not pick up these
            // buffers.
            GL.DisableClientState(ArrayCap.VertexArray);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        /// <summary>
        /// Draw lines
        /// </summary>
        public void DrawSelectionLines()
        {
            // Same steps as DrawContourLines, but using the selection buffers of the active slot.
            if (!_linesSelectionVerticesBuffer[_drawCycle].IsValid)
                return;
            if (!_linesSelectionIndicesBuffer[_drawCycle].IsValid)
                return;

            GL.BindBuffer(BufferTarget.ArrayBuffer,
                          _linesSelectionVerticesBuffer[_drawCycle].Id);
            GL.VertexPointer(3, VertexPointerType.Float, 0,
                              0);
            GL.EnableClientState(ArrayCap.VertexArray);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer,
                          _linesSelectionIndicesBuffer[_drawCycle].Id);
            GL.DrawElements(PrimitiveType.Lines,
                             _linesSelectionIndicesBuffer[_drawCycle].Length,
                             DrawElementsType.UnsignedInt,
                             IntPtr.Zero);
            GL.DisableClientState(ArrayCap.VertexArray);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        #endregion

        #region Protected Override Methods
        /// <summary>
        /// Replaces all eight entries with new metadata built only from each old Target and Usage,
        /// so no other per-buffer value, such as Id or Length, is carried over.
        /// </summary>
        protected override void ResetValues()
        {
            this._linesContourVerticesBuffer[true] = new BufferMetadata(_linesContourVerticesBuffer[true].Target,
                                                                         _linesContourVerticesBuffer[true].Usage);
            this._linesContourVerticesBuffer[false] = new BufferMetadata(_linesContourVerticesBuffer[false].Target,
                                                                          _linesContourVerticesBuffer[false].Usage);
            this._linesContourIndicesBuffer[true] = new BufferMetadata(_linesContourIndicesBuffer[true].Target,
                                                                         _linesContourIndicesBuffer[true].Usage);
            this._linesContourIndicesBuffer[false] = new BufferMetadata(_linesContourIndicesBuffer[false].Target,
                                                                          _linesContourIndicesBuffer[false].Usage);

            this._linesSelectionVerticesBuffer[true] = new BufferMetadata(_linesSelectionVerticesBuffer[true].Target,
                                                                           _linesSelectionVerticesBuffer[true].Usage);
            this._linesSelectionVerticesBuffer[false] = new BufferMetadata(_linesSelectionVerticesBuffer[false].Target,
                                                                            _linesSelectionVerticesBuffer[false].Usage);
            this._linesSelectionIndicesBuffer[true] = new BufferMetadata(_linesSelectionIndicesBuffer[true].Target,
                                                                           _linesSelectionIndicesBuffer[true].Usage);
            this._linesSelectionIndicesBuffer[false] = new BufferMetadata(_linesSelectionIndicesBuffer[false].Target,
                                                                            _linesSelectionIndicesBuffer[false].Usage);
        }

        /// <summary>
        /// Gathers the Ids of both slots of all four buffers and deletes them in one GL call;
        /// OpenGL ignores any Id of 0 in that list.
        /// </summary>
        protected override void DeleteBuffers()
        {
            int[] vboArrays = new int[]
            {
                this._linesContourVerticesBuffer[true].Id,
                this._linesContourVerticesBuffer[false].Id,
                this._linesContourIndicesBuffer[true].Id,
                this._linesContourIndicesBuffer[false].Id,
                this._linesSelectionVerticesBuffer[true].Id,
                this._linesSelectionVerticesBuffer[false].Id,
                this._linesSelectionIndicesBuffer[true].Id,
                this._linesSelectionIndicesBuffer[false].Id
            };
            GL.DeleteBuffers(vboArrays.Length, vboArrays);

        }
        #endregion

        #region Private Member Methods
        /// <summary>
        /// Relies on _drawCycle having been flipped by UpdateBuffers: the inactive contour slot is
        /// cleared and the active slot is filled. Each BOHelper call returns metadata that is
        /// written back into the dictionary.
        /// </summary>
        private void updateBuffers_ContourLines(Vector3[]? linesParameterVertices,
                                          int[]? linesParameterIndices)
        {
            this._linesContourVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(this._linesContourVerticesBuffer[!_drawCycle]);
            this._linesContourVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(this._linesContourVerticesBuffer[_drawCycle], linesParameterVertices);
            this._linesContourIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(this._linesContourIndicesBuffer[!_drawCycle]);
            this._linesContourIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(this._linesContourIndicesBuffer[_drawCycle], linesParameterIndices);
        }
        /// <summary>
        /// Same clear-then-fill sequence as the contour helper, applied to the selection
        /// dictionaries.
        /// </summary>
        private void updateBuffers_SelectionLines(Vector3[]? linesSelectionVertices,
                                          int[]? linesSelectionIndices)
        {
            this._linesSelectionVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(this._linesSelectionVerticesBuffer[!_drawCycle]);
            this._linesSelectionVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(this._linesSelectionVerticesBuffer[_drawCycle], linesSelectionVertices);
            this._linesSelectionIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(this._linesSelectionIndicesBuffer[!_drawCycle]);
            this._linesSelectionIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(this._linesSelectionIndicesBuffer[_drawCycle], linesSelectionIndices);
        }
        #endregion
    }
}
