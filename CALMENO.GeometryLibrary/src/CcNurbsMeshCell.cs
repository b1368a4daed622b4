using GShark.ExtensionMethods;
using GShark.Geometry;
using GShark.Interface;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents the elementary cell used for meshening and trimming a Nurbs surface.
    /// </summary>
    public class CcNurbsMeshCell
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcNurbsMeshCell"/> class.
        /// </summary>
        /// <param name="minU">U coordinate of the lower-left corner of the cell.</param>
        /// <param name="minV">V coordinate of the lower-left corner of the cell.</param>
        /// <param name="maxU">U coordinate of the upper-right corner of the cell.</param>
        /// <param name="maxV">V coordinate of the upper-right corner of the cell.</param>
        /// <param name="v1Global">The global coordinates of the lower-left vertex.</param>
        /// <param name="v2Global">The global coordinates of the lower-right vertex.</param>
        /// <param name="v3Global">The global coordinates of the upper-right vertex.</param>
        /// <param name="v4Global">The global coordinates of the upper-left vertex.</param>
        public CcNurbsMeshCell(double minU, double minV, double maxU, double maxV, CcPoint3d v1Global, CcPoint3d v2Global, 
            CcPoint3d v3Global, CcPoint3d v4Global)
        {
            // The UV corners go counter-clockwise from (minU, minV), matching the order of V1 to
            // V4 in global space.
            var uv1 = new CcPoint3d(minU, minV, 0);
            var uv2 = new CcPoint3d(maxU, minV, 0);
            var uv3 = new CcPoint3d(maxU, maxV, 0);
            var uv4 = new CcPoint3d(minU, maxV, 0);
            var points = new CcPoint3d[] { uv1, uv2, uv3, uv4 };
            // The same array is passed to both polygons; they start equal, and ResultPolygon_UV is
            // the one that changes after trimming.
            ResultPolygon_UV = new CcPolygon(points);
            OuterPolygon_UV = new CcPolygon(points);
            // Null, not an empty list, means there is no trimming or holing yet; the copy
            // constructor keeps that distinction.
            TrimPolygons_UV = null;
            HolePolygons_UV = null;
            V1_Global = v1Global;
            V2_Global = v2Global;
            V3_Global = v3Global;
            V4_Global = v4Global;
            // The quad is split along V2-V4, the same diagonal as Diagonal_UV; the trailing
            // indices are the corner positions 0 to 3.
            Triangle1_Global = new CcTriangle(V1_Global, V2_Global, V4_Global, 0, 1, 3);
            Triangle2_Global = new CcTriangle(V2_Global, V3_Global, V4_Global, 1, 2, 3);
            Diagonal_UV = new CcLineSegment(uv2, uv4);
        }

        /// <summary>
        /// Initializes a nex instance of <see cref="CcNurbsMeshCell"/> on the basis of another one.
        /// </summary>
        /// <param name="cell">The cell to duplicate.</param>
        public CcNurbsMeshCell(CcNurbsMeshCell cell)
        {
            // The corner points and Diagonal_UV are assigned directly, while polygons and
            // triangles are copied with Duplicate.
            V1_Global = cell.V1_Global;
            V2_Global = cell.V2_Global;
            V3_Global = cell.V3_Global;
            V4_Global = cell.V4_Global;
            // Each member is copied only when not null, so null members stay null in the copy.
            if (cell.Triangle1_Global != null)
                Triangle1_Global = cell.Triangle1_Global.Duplicate();
            if (cell.Triangle2_Global != null)
                Triangle2_Global = cell.Triangle2_Global.Duplicate();
            if (cell.ResultPolygon_UV != null)
                ResultPolygon_UV = cell.ResultPolygon_UV.Duplicate() as CcPolygon;
            if (cell.HolePolygons_UV != null)
            {
                HolePolygons_UV = new List<CcPolygon>();
                foreach (var hp in cell.HolePolygons_UV)
                    HolePolygons_UV.Add(hp.Duplicate() as CcPolygon);
            }

            if (cell.TrimPolygons_UV != null)
            {
                TrimPolygons_UV = new List<CcPolygon>();
                foreach (var hp in cell.TrimPolygons_UV)
                    TrimPolygons_UV.Add(hp.Duplicate() as CcPolygon);
            }

            if (cell.OuterPolygon_UV != null)
                OuterPolygon_UV = cell.OuterPolygon_UV.Duplicate() as CcPolygon;
            Diagonal_UV = cell.Diagonal_UV;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// The global coordinates of the lower-left vertex.
        /// </summary>
        public CcPoint3d V1_Global { get; private set; }

        /// <summary>
        /// The global coordinates of the lower-right vertex.
        /// </summary>
        public CcPoint3d V2_Global { get; private set; }

        /// <summary>
        /// The global coordinates of the upper-right vertex.
        /// </summary>
        public CcPoint3d V3_Global { get; private set; }

        /// <summary>
        /// The global coordinates of the upper-left vertex.
        /// </summary>
        public CcPoint3d V4_Global { get; private set; }

        /// <summary>
        /// Gets the triangle defined by V1, V2 and V4 points in global 3D space.
        /// </summary>
        /// <value>
        /// The triangle1.
        /// </value>
        public CcTriangle Triangle1_Global { get; private set; }

        /// <summary>
        /// Gets the triangle defined by V2, V3 and V4 points in global 3D space.
        /// </summary>
        /// <value>
        /// The triangle2.
        /// </value>
        public CcTriangle Triangle2_Global { get; private set; }

        /// <summary>
        /// Gets the bounding box of the cell in global 3D space.
        /// </summary>
        public CcBoundingBox BoundingBox_Global
        {
            get
            {
                // This box is rebuilt from the four corners on every call, so it follows any
                // translation.
                return new CcBoundingBox(new[] { V1_Global, V2_Global, V3_Global, V4_Global });
            }
        }

        /// <summary>
        /// Gets or sets the perimeter (in UV space) of the cell resulting after applaying trimming and holing.
        /// </summary>
        public CcPolygon ResultPolygon_UV { get; set; }

        /// <summary>
        /// Gets or sets the list of holing polygons of the cell resulting after applaying trimming and holing.
        /// </summary>
        public List<CcPolygon> HolePolygons_UV { get; set; }

        /// <summary>
        /// Gets or sets the list of trimming polygons of the cell resulting after applaying trimming and holing.
        /// </summary>
        public List<CcPolygon> TrimPolygons_UV { get; set; }

        /// <summary>
        /// Gets or sets the outer polygon of the cell.
        /// </summary>
        public CcPolygon OuterPolygon_UV { get; set; }

        /// <summary>
        /// Gets the bounding box of the cell in UV space.
        /// </summary>
        public CcBoundingBox BoundingBox_UV
        {
            get
            {
                // A cell with no result polygon reports CcBoundingBox.Unset instead of throwing.
                if (ResultPolygon_UV == null) return CcBoundingBox.Unset;
                return ResultPolygon_UV.BoundingBox;
            }
        }

        /// <summary>
        /// The diagonal of the cell in UV space.
        /// </summary>
        public CcLineSegment Diagonal_UV { get; set; }

        #endregion properties

        #region methods 

        /// <summary>
        /// Duplicates this instance.
        /// </summary>
        /// <returns></returns>
        public CcNurbsMeshCell Duplicate()
        {
            return new CcNurbsMeshCell(this);
        }

        /// <summary>
        /// Translates the cell by the given vector.
        /// </summary>
        /// <param name="transVector">The vector ralated to translation.</param>
        public void Translate(ref CcVector3d transVector)
        {
            // Each point is copied into a local, translated and written back, because the
            // properties cannot be changed in place through their getters.
            var tempTransalte = this.V1_Global;
            tempTransalte.Translate(ref transVector);
            this.V1_Global = tempTransalte;
            tempTransalte = this.V2_Global;
            tempTransalte.Translate(ref transVector);
            this.V2_Global = tempTransalte;
            tempTransalte = this.V3_Global;
            tempTransalte.Translate(ref transVector);
            this.V3_Global = tempTransalte;
            tempTransalte = this.V4_Global;
            tempTransalte.Translate(ref transVector);
            this.V4_Global = tempTransalte;
            // Only the global geometry moves; the UV polygons and Diagonal_UV are left unchanged.
            if (Triangle1_Global != null) Triangle1_Global.Translate(ref transVector);
            if (Triangle2_Global != null) Triangle2_Global.Translate(ref transVector);
        }


        #endregion methods

    }


}
