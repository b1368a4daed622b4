/*
 * Base for objects whose GL buffers are built once with StaticDraw and then kept. It holds the
 * type tag and the bounding-box line buffers, builds those from one BOData or a merged sequence,
 * and draws them as GL_LINES. Subclasses add their own buffers by overriding GetBufferIds and
 * ResetValues. Clear deletes every id returned by GetBufferIds and only then resets, because
 * resetting first would discard the ids that need deleting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary.Rendering;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public abstract class RBO
    {
        // RBO -> Redundant BO (mostly contain a subset of static data, that live along the entire program lifecycle)

        #region PRIVATE FIELDS
        private BOTypes _type;

        /// <summary>
        /// Bounding-box line vertices and pair indices, drawn by DrawBoundingBoxes.
        /// </summary>
        private BufferMetadata _boundingBoxVerticesBuffer;
        private BufferMetadata _boundingBoxIndicesBuffer;
        #endregion

        #region INTERNAL PROPERTIES
        public BOTypes Type => _type;
        #endregion

        #region CONSTRUCTORS
        protected RBO(BOTypes type)
        {
            _type = type;
        }

        /// <summary>
        /// Copies the type and the bounding-box metadata, so both objects refer to the same GL
        /// buffers.
        /// </summary>
        protected RBO(RBO rbo)
        {
            _type = rbo._type;

            _boundingBoxVerticesBuffer = rbo._boundingBoxVerticesBuffer;
            _boundingBoxIndicesBuffer = rbo._boundingBoxIndicesBuffer;
        }
        #endregion

        #region PRIVATE METHODS
        private void createBuffers_BoundingBoxes(Vector3[] linesVertices, int[] linesIndices)
        {
            _boundingBoxVerticesBuffer = BOHelper.CreateBuffer(linesVertices, BufferUsageHint.StaticDraw);
            _boundingBoxIndicesBuffer = BOHelper.CreateBuffer(linesIndices, BufferUsageHint.StaticDraw);
        }
        #endregion

        #region PROTECTED METHODS
        /// <summary>
        /// Subclass overrides call this first and then reset their own fields.
        /// </summary>
        protected virtual void ResetValues()
        {
            _boundingBoxVerticesBuffer = new BufferMetadata(_boundingBoxVerticesBuffer.Target, _boundingBoxVerticesBuffer.Usage);
            _boundingBoxIndicesBuffer = new BufferMetadata(_boundingBoxIndicesBuffer.Target, _boundingBoxIndicesBuffer.Usage);
        }

        /// <summary>
        /// Ids are collected through the virtual GetBufferIds, so a subclass's buffers are
        /// included, and all of them are deleted in one call.
        /// </summary>
        protected void DeleteBuffers()
        {
            List<int> bufferIds = new List<int>();
            GetBufferIds(ref bufferIds);
            GL.DeleteBuffers(bufferIds.Count, bufferIds.ToArray());
        }
        
        public virtual void GetBufferIds(ref List<int> bufferIds)
        {
            bufferIds.Add(_boundingBoxIndicesBuffer.Id);
            bufferIds.Add(_boundingBoxVerticesBuffer.Id);
        }

        /// <summary>
        /// Builds the boxes only when both arrays are non-null; otherwise the previous metadata
        /// stays.
        /// </summary>
        protected void CreateBuffersFromBOData(BOData boData)
        {
            if(boData.BoundingBoxVertices != null && boData.BoundingBoxIndices != null)
            {
                createBuffers_BoundingBoxes(boData.BoundingBoxVertices, boData.BoundingBoxIndices);
            }
        }

        protected void CreateBuffersFromBOData(IEnumerable<BOData> boData)
        {
            // Joins the box vertices and indices of every item into one list each, and builds one
            // pair of buffers only when both lists are non-empty.
            BOHelper.JoinVerticesAndIndicesArrays(boData.Select(c => c.BoundingBoxVertices), boData.Select(c => c.BoundingBoxIndices), out List<Vector3> linesVertices, out List<int> linesIndices);

            if (linesVertices.Count > 0 && linesIndices.Count > 0)
            {
                createBuffers_BoundingBoxes(linesVertices.ToArray(), linesIndices.ToArray());
            }
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Each index pair is one box edge, so 24 indices draw 12 edges. Both buffers must be
        /// valid, and both targets are unbound afterwards, as in the other draw methods.
        /// </summary>
        public void DrawBoundingBoxes()
        {
            if (_boundingBoxVerticesBuffer.IsValid && _boundingBoxIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _boundingBoxVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _boundingBoxIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _boundingBoxIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        public void Clear()
        {
            DeleteBuffers();
            ResetValues();
        }
        #endregion
    }
}
