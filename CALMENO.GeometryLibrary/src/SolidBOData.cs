/*
 * Holds a solid's line geometry as three pairs of vertex and index arrays (selection, contour and
 * surface), plus an optional surface sequence that is used only to derive a centroid. Duplicate
 * copies an instance, and Join merges another solid's arrays into this one. Translate, Rotate and
 * Scale pass each non-null vertex array to BOHelper. SolidDBO in this document reads the selection
 * and contour pairs when it uploads line geometry to GPU buffers.
 */
using CALMENO.GeometryLibrary;
using OpenTK;
using System.Collections.Generic;
using System.Linq;
using Matrix4 = OpenTK.Matrix4;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Each Lines*Vertices array goes with the Lines*Indices array of the same name, and the copy
    /// constructor and Join assign both fields of a pair together.
    /// </summary>
    public class SolidBOData : BOData
    {
        /// <summary>
        /// Source for Centroid. It is null after the parameterless constructor, and the copy
        /// constructor shares the same reference with the copy.
        /// </summary>
        private IEnumerable<SurfaceBOData> _surfaceBOData;

        #region Properties

        /// <summary>
        /// The first Vector3 set of lines that align selection to depth buffer
        /// </summary>
        public Vector3[]? LinesSelectionVertices;
        /// <summary>
        /// The first index array of lines that align selection to depth buffer
        /// </summary>
        public int[]? LinesSelectionIndices;

        /// <summary>
        /// The first Vector3 set of lines that align contour to depth buffer
        /// </summary>
        public Vector3[]? LinesContourVertices;
        /// <summary>
        /// The first index array of lines that align contour to depth buffer
        /// </summary>
        public int[]? LinesContourIndices;

        /// <summary>
        /// The first Vector3 set of lines that align surface to depth buffer
        /// </summary>
        public Vector3[]? LinesSurfaceVertices;
        /// <summary>
        /// The first index array of lines that align surface to depth buffer
        /// </summary>
        public int[]? LinesSurfaceIndices;

        /// <summary>
        /// Unweighted mean of the surface centroids: it sums each surface's Centroid starting from
        /// Zero, then divides by the surface count, so every surface weighs the same whatever its
        /// size. Example: centroids (0,0,0) and (2,4,0) sum to (2,4,0), and dividing by 2 gives
        /// (1,2,0). The sequence is enumerated twice, once by foreach and once by Count.
        /// </summary>
        public CcPoint3d Centroid
        {
            get
            {
                if (this._surfaceBOData == null) return CcPoint3d.Unset;
                var result = CcPoint3d.Zero;
                foreach (var item in this._surfaceBOData)
                {
                    result += item.Centroid;
                }
                return result / this._surfaceBOData.Count();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// With no surface sequence, Centroid on such an instance returns CcPoint3d.Unset.
        /// </summary>
        public SolidBOData() : base(BODataTypes.Solid)
        {
            _surfaceBOData = null;
        }

        /// <summary>
        /// Stores the sequence itself, not a snapshot, so a lazy query is re-run on each Centroid
        /// read.
        /// </summary>
        public SolidBOData(IEnumerable<SurfaceBOData> surfaceBOData) : base(BODataTypes.Solid)
        {
            this._surfaceBOData = surfaceBOData;
        }

        /// <summary>
        /// Used by Duplicate. Each non-null line array gets a fresh array via ToArray, so changing
        /// elements of the copy leaves the source's arrays unchanged, and null arrays stay null.
        /// </summary>
        public SolidBOData(SolidBOData boData) : base(boData)
        {
            this._surfaceBOData = boData._surfaceBOData;
            LinesSelectionVertices = boData.LinesSelectionVertices != null
                                     ? boData.LinesSelectionVertices.ToArray()
                                     : null;
            LinesSelectionIndices = boData.LinesSelectionIndices != null
                                     ? boData.LinesSelectionIndices.ToArray()
                                     : null;
            LinesContourVertices = boData.LinesContourVertices != null
                                     ? boData.LinesContourVertices.ToArray()
                                     : null;
            LinesContourIndices = boData.LinesContourIndices != null
                                     ? boData.LinesContourIndices.ToArray()
                                     : null;
            LinesSurfaceVertices = boData.LinesSurfaceVertices != null
                                     ? boData.LinesSurfaceVertices.ToArray()
                                     : null;
            LinesSurfaceIndices = boData.LinesSurfaceIndices != null
                                     ? boData.LinesSurfaceIndices.ToArray()
                                     : null;
        }

        #endregion

        #region Public Override Methods

        /// <summary>
        /// Create a new copy of SolidBOData
        /// </summary>
        /// <returns></returns>
        public override BOData Duplicate()
        {
            // The result is typed as BOData, so a caller that needs Join must cast it back to
            // SolidBOData.
            return new SolidBOData(this);
        }

        /// <summary>
        /// Merges boData's lines into this instance in the order contour, surface, selection. A
        /// pair whose vertex array is null in boData is left as it is. A pair that is missing here
        /// takes copies of boData's arrays. When both sides have data,
        /// BOHelper.JoinVerticesAndIndicesArrays combines them and the results replace both fields.
        /// </summary>
        public void Join(SolidBOData boData)
        {
            if (boData.LinesContourVertices != null)
            {
                if (this.LinesContourVertices == null)
                {
                    this.LinesContourVertices = boData.LinesContourVertices.ToArray();
                    this.LinesContourIndices = boData.LinesContourIndices.ToArray();
                }
                else
                {
                    // This instance's arrays come first in both inputs, so the merged arrays list
                    // this solid's lines before those of boData.
                    BOHelper.JoinVerticesAndIndicesArrays(
                        new[] { this.LinesContourVertices, boData.LinesContourVertices },
                        new[] { this.LinesContourIndices, boData.LinesContourIndices },
                        out var verticesList, out var indicesList);
                    this.LinesContourVertices = verticesList.ToArray();
                    this.LinesContourIndices = indicesList.ToArray();
                }
            }

            if (boData.LinesSurfaceVertices != null)
            {
                if (this.LinesSurfaceVertices == null)
                {
                    this.LinesSurfaceVertices = boData.LinesSurfaceVertices.ToArray();
                    this.LinesSurfaceIndices = boData.LinesSurfaceIndices.ToArray();
                }
                else
                {
                    BOHelper.JoinVerticesAndIndicesArrays(
                         new[] { this.LinesSurfaceVertices, boData.LinesSurfaceVertices },
                        new[] { this.LinesSurfaceIndices, boData.LinesSurfaceIndices },
                        out var verticesList, out var indicesList);
                    this.LinesSurfaceVertices = verticesList.ToArray();
                    this.LinesSurfaceIndices = indicesList.ToArray();
                }
            }

            if (boData.LinesSelectionVertices != null)
            {
                if (this.LinesSelectionVertices == null)
                {
                    this.LinesSelectionVertices = boData.LinesSelectionVertices.ToArray();
                    this.LinesSelectionIndices = boData.LinesSelectionIndices.ToArray();
                    // This return only skips the selection join below; selection is the last pair,
                    // so no other merge is bypassed.
                    return;
                }

                BOHelper.JoinVerticesAndIndicesArrays(
                    new[] { this.LinesSelectionVertices, boData.LinesSelectionVertices },
                    new[] { this.LinesSelectionIndices, boData.LinesSelectionIndices },
                    out var verticesList, out var indicesList);
                this.LinesSelectionVertices = verticesList.ToArray();
                this.LinesSelectionIndices = indicesList.ToArray();
            }
        }

        /// <summary>
        /// Only the vertex arrays are passed on, since index arrays hold integers that point at
        /// vertices rather than positions.
        /// </summary>
        public override void Translate(ref Vector3 transVector)
        {
            if (LinesSelectionVertices != null) BOHelper.Translate(this.LinesSelectionVertices, ref transVector);
            if (LinesContourVertices != null) BOHelper.Translate(this.LinesContourVertices, ref transVector);
            if (LinesSurfaceVertices != null) BOHelper.Translate(this.LinesSurfaceVertices, ref transVector);
        }

        /// <summary>
        /// Applies verticesRotMatrix to each non-null vertex array through BOHelper.RotateVertices;
        /// normalsRotMatrix is not read here.
        /// </summary>
        public override void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix)
        {
            if (LinesSelectionVertices != null) BOHelper.RotateVertices(this.LinesSelectionVertices, ref verticesRotMatrix);
            if (LinesContourVertices != null) BOHelper.RotateVertices(this.LinesContourVertices, ref verticesRotMatrix);
            if (LinesSurfaceVertices != null) BOHelper.RotateVertices(this.LinesSurfaceVertices, ref verticesRotMatrix);
        }

        /// <summary>
        /// Each non-null vertex array is scaled about scaleCenter by scaleFactor through
        /// BOHelper.ScaleVertices.
        /// </summary>
        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if(LinesSelectionVertices != null)
                BOHelper.ScaleVertices(this.LinesSelectionVertices, scaleCenter, scaleFactor);
            if(LinesContourVertices != null)
                BOHelper.ScaleVertices(this.LinesContourVertices, scaleCenter, scaleFactor);
            if(LinesSurfaceVertices != null)
                BOHelper.ScaleVertices(this.LinesSurfaceVertices, scaleCenter, scaleFactor);
        }

        #endregion
    }
}
