/*
 * Models a plane in 3D space with a square grid laid on it. The plane gives position and
 * orientation, while spacing, line count and major-line interval define the grid's frame segments
 * in the plane's own 2D coordinates. setupGridPoints rebuilds the segment lists whenever a grid
 * setting changes, and updateTransformMatrices rebuilds the cached matrices whenever the plane is
 * replaced. The two stay independent because grid points hold only plane-local X and Y. Settings
 * round-trip as attributes of a WorkingPlane element, and FindClosestPoint snaps a plane-local
 * point to the grid spacing.
 */
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.WorkingPlane
{
    public class GridPlane
    {
        #region Private Fields
        private CcPlane plane;
        /// <summary>
        /// Endpoint pairs for lines at multiples of the major interval, counted from the centre
        /// line, plus the corner step's segments. Rebuilt from scratch by setupGridPoints.
        /// </summary>
        private List<Tuple<GridPoint, GridPoint>> boundaryMainPoints;
        /// <summary>
        /// Same layout as boundaryMainPoints, holding every other line's segments.
        /// </summary>
        private List<Tuple<GridPoint, GridPoint>> boundaryInnerPoints;
        /// <summary>
        /// Sets the frame's half-extent in steps: half of it, rounded up when odd.
        /// </summary>
        private int gridLinesCount;
        private float gridLinesDistance;
        private int majorLinesEveryMinorCount;
        /// <summary>
        /// Stored, copied and serialized only; nothing else in the class reads it.
        /// </summary>
        private double originOffset;
        /// <summary>
        /// Like originOffset, only stored, copied and serialized here.
        /// </summary>
        private bool automaticAdjustmentForPredefinedViews;
        private Matrix4d transformMatrixToPlane;
        /// <summary>
        /// Exposed only through GetTransformMatrixToPlaneTransposed.
        /// </summary>
        private Matrix4d transformMatrixToPlaneTransposed;
        private Matrix4d transformMatrixToWorld;
        private Matrix4d transformMatrixToPlane3x3;
        private Matrix4d transformMatrixToWorld3x3;
        #endregion //Private Fields
        #region Public Properties
        public CcPlane Plane
        {
            get { return plane; }
        }

        public Matrix4d TransformMatrixToPlane
        {
            get { return transformMatrixToPlane; }
        }

        public Matrix4d TransformMatrixToWorld
        {
            get { return transformMatrixToWorld; }
        }

        public Matrix4d TransformMatrixToPlane3x3
        {
            get { return transformMatrixToPlane3x3; }
        }

        public Matrix4d TransformMatrixToWorld3x3
        {
            get { return transformMatrixToWorld3x3; }
        }

        public List<Tuple<GridPoint, GridPoint>> BoundaryMainPoints
        {
            get { return boundaryMainPoints; }
        }

        public List<Tuple<GridPoint, GridPoint>> BoundaryInnerPoints
        {
            get { return boundaryInnerPoints; }
        }

        /// <summary>
        /// Integer division: 200 lines with a major line every 10 gives 20, and 205 also gives 20.
        /// MajorLinesEveryMinorCount must be non-zero here.
        /// </summary>
        public int MajorCellsCount
        {
            get { return gridLinesCount / majorLinesEveryMinorCount; }
        }

        public bool AutomaticAdjustmentForPredefinedViews
        {
            get { return automaticAdjustmentForPredefinedViews; }
            set
            {
                if (automaticAdjustmentForPredefinedViews != value)
                {
                    automaticAdjustmentForPredefinedViews = value;
                }
            }
        }

        /// <summary>
        /// A different value rebuilds the boundary lists at once; the same value does nothing.
        /// </summary>
        public int GridLinesCount
        {
            get { return gridLinesCount; }
            set
            {
                if (gridLinesCount != value)
                {
                    gridLinesCount = value;
                    setupGridPoints();
                }
            }
        }

        public float GridLinesDistance
        {
            get { return gridLinesDistance; }
            set
            {
                if (gridLinesDistance != value)
                {
                    gridLinesDistance = value;
                    setupGridPoints();
                }
            }
        }

        /// <summary>
        /// Also a modulo divisor in setupGridPoints, so zero makes the rebuild throw.
        /// </summary>
        public int MajorLinesEveryMinorCount
        {
            get { return majorLinesEveryMinorCount; }
            set
            {
                if (majorLinesEveryMinorCount != value)
                {
                    majorLinesEveryMinorCount = value;
                    setupGridPoints();
                }
            }
        }

        /// <summary>
        /// Changing it triggers no rebuild.
        /// </summary>
        public double OriginOffset
        {
            get { return originOffset; }
            set
            {
                if (originOffset != value)
                {
                    originOffset = value;
                }
            }
        }
        #endregion //Public Properties
        #region Constructor
        /// <summary>
        /// Fields are set directly so setupGridPoints runs once. The defaults of 200 lines at 0.1
        /// give a frame of about ±10 on each axis, with a major line every 10 steps.
        /// </summary>
        public GridPlane(CcPlane plane)
        {
            this.plane = plane;

            boundaryMainPoints = new List<Tuple<GridPoint, GridPoint>>();
            boundaryInnerPoints = new List<Tuple<GridPoint, GridPoint>>();

            gridLinesDistance = 0.1f;
            majorLinesEveryMinorCount = 10;
            gridLinesCount = 200;
            originOffset = 0.1d;
            automaticAdjustmentForPredefinedViews = true;

            setupGridPoints();
            updateTransformMatrices();
        }

        /// <summary>
        /// Builds a new CcPlane from the source's origin and normal and creates fresh lists, so the
        /// copy shares neither with the source. Points and matrices are recomputed, not copied.
        /// </summary>
        public GridPlane(GridPlane gridPlane)
        {
            plane = new CcPlane(gridPlane.Plane.Origin, gridPlane.Plane.Normal);
            gridLinesDistance = gridPlane.GridLinesDistance;
            majorLinesEveryMinorCount = gridPlane.MajorLinesEveryMinorCount;
            gridLinesCount = gridPlane.GridLinesCount;
            originOffset = gridPlane.OriginOffset;
            automaticAdjustmentForPredefinedViews = gridPlane.AutomaticAdjustmentForPredefinedViews;

            boundaryMainPoints = new List<Tuple<GridPoint, GridPoint>>();
            boundaryInnerPoints = new List<Tuple<GridPoint, GridPoint>>();

            setupGridPoints();
            updateTransformMatrices();
        }
        #endregion //Constructor
        #region Private Methods
       

        /// <summary>
        /// Walks one quadrant of step indices, n and m from 0 to half, and mirrors each point into
        /// the other three quadrants by sign, giving every created point a sequential id starting
        /// at 1. Only steps with n or m equal to half, which lie on the frame, store segments. At m
        /// == half, (p0m, pMm) and (pMM, p0M) are the full lines x = ±n·d. At n == half, (p0m, p0M)
        /// and (pMM, pMm) are the full lines y = ±m·d. The remaining pairs lie along the frame
        /// edge.
        /// </summary>
        private void setupGridPoints()
        {
            boundaryMainPoints.Clear();
            boundaryInnerPoints.Clear();

            // Ids advance for every created point, kept or not, so stored ids are unique but have
            // gaps.
            int index = 1;
            // Example: 200 lines gives half = 100 and 201 gives 101; with a spacing of 0.1 the
            // frame sits at about ±10 or ±10.1.
            for (int n = 0; n <= ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2)); n++)
            {
                float iDiff = n * gridLinesDistance;
                float Idiff = -n * gridLinesDistance;

                for (int m = 0; m <= ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2)); m++)
                {
                    float jDiff = m * gridLinesDistance;
                    float Jdiff = -m * gridLinesDistance;

                    GridPoint p0m = new GridPoint(index, iDiff, jDiff);
                    GridPoint pMm = null;
                    GridPoint p0M = null;
                    GridPoint pMM = null;

                    // Mirrors are skipped on the zero row or column, where they would coincide
                    // with p0m.
                    if (m != 0)
                    {
                        pMm = new GridPoint(++index, iDiff, Jdiff);
                    }

                    if (n != 0)
                    {
                        p0M = new GridPoint(++index, Idiff, jDiff);
                    }

                    if (n != 0 && m != 0)
                    {
                        pMM = new GridPoint(++index, Idiff, Jdiff);
                    }


                    #region Points to visualize the frame around the grid
                    // Points strictly inside the frame are created, numbered and then dropped.
                    if (n == ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2)) || m == ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2)))
                    {
                        List<Tuple<GridPoint, GridPoint>> boundaryPointsToUpdate = null;

                        // With an interval of 10, steps 0, 10, 20 and so on are major. The corner
                        // step, where n and m both equal half, goes to the main list.
                        if (n % MajorLinesEveryMinorCount == 0 && m == ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2))
                            || m % MajorLinesEveryMinorCount == 0 && n == ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2))
                            || (n == ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2)) && m == ((gridLinesCount % 2 != 0) ? ((gridLinesCount + 1) / 2) : (gridLinesCount / 2))))
                        {
                            boundaryPointsToUpdate = boundaryMainPoints;
                        }
                        else
                        {
                            boundaryPointsToUpdate = boundaryInnerPoints;
                        }

                        if (pMm != null)
                        {
                            boundaryPointsToUpdate.Add(new Tuple<GridPoint, GridPoint>(p0m, pMm));
                        }

                        if (p0M != null)
                        {
                            boundaryPointsToUpdate.Add(new Tuple<GridPoint, GridPoint>(p0m, p0M));
                        }

                        if (pMM != null)
                        {
                            // Both mirrored segments start at the point (−n·d, −m·d).
                            boundaryPointsToUpdate.Add(new Tuple<GridPoint, GridPoint>(pMM, pMm));
                            boundaryPointsToUpdate.Add(new Tuple<GridPoint, GridPoint>(pMM, p0M));
                        }

                    }
                    #endregion

                    // Steps past the last id used, so the next step starts on a fresh number.
                    index++;
                }
            }
        }

        /// <summary>
        /// Both ToPlane matrices carry the plane's X, Y and Z axes in their first three columns.
        /// The full one puts the origin in the last column; the 3x3 one leaves it out, so it turns
        /// directions without moving them. The ToWorld matrices are the inverses. The matrices are
        /// cached, so this must run after every plane replacement.
        /// </summary>
        private void updateTransformMatrices()
        {
            transformMatrixToPlane = new Matrix4d(
                plane.XAxis.X, plane.YAxis.X, plane.ZAxis.X, plane.Origin.X,
                plane.XAxis.Y, plane.YAxis.Y, plane.ZAxis.Y, plane.Origin.Y,
                plane.XAxis.Z, plane.YAxis.Z, plane.ZAxis.Z, plane.Origin.Z,
                0, 0, 0, 1);
            transformMatrixToPlane3x3 = new Matrix4d(
            plane.XAxis.X, plane.YAxis.X, plane.ZAxis.X, 0,
            plane.XAxis.Y, plane.YAxis.Y, plane.ZAxis.Y, 0,
            plane.XAxis.Z, plane.YAxis.Z, plane.ZAxis.Z, 0,
            0, 0, 0, 1);

            transformMatrixToWorld = transformMatrixToPlane.Inverted();
            transformMatrixToWorld3x3 = transformMatrixToPlane3x3.Inverted();
            // Equals transformMatrixToPlane transposed: axes as rows and the origin in the bottom
            // row.
            transformMatrixToPlaneTransposed = new Matrix4d(
                plane.XAxis.X, plane.XAxis.Y, plane.XAxis.Z, 0,
                plane.YAxis.X, plane.YAxis.Y, plane.YAxis.Z, 0,
                plane.ZAxis.X, plane.ZAxis.Y, plane.ZAxis.Z, 0,
                plane.OriginX, plane.OriginY, plane.OriginZ, 1);

        }
        #endregion //Private Methods
        #region Serialize, Deserialize
        /// <summary>
        /// Writes the origin and normal but no axes, so on load the CcPlane(origin, normal)
        /// constructor rebuilds the axes. Floating values go through ToInvariantString; the
        /// integers and the bool use ToString, which gives True or False for the bool.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("WorkingPlane");
            writer.WriteAttributeString("OriginX", plane.OriginX.ToInvariantString());
            writer.WriteAttributeString("OriginY", plane.OriginY.ToInvariantString());
            writer.WriteAttributeString("OriginZ", plane.OriginZ.ToInvariantString());
            writer.WriteAttributeString("NormalX", plane.Normal.X.ToInvariantString());
            writer.WriteAttributeString("NormalY", plane.Normal.Y.ToInvariantString());
            writer.WriteAttributeString("NormalZ", plane.Normal.Z.ToInvariantString());
            writer.WriteAttributeString("LinesDistance", GridLinesDistance.ToInvariantString());
            writer.WriteAttributeString("MajorLinesEveryMinorCount", MajorLinesEveryMinorCount.ToString());
            writer.WriteAttributeString("LinesCount", GridLinesCount.ToString());
            writer.WriteAttributeString("OriginOffset", OriginOffset.ToInvariantString());
            writer.WriteAttributeString("AutomaticAdjustmentForPredefinedViews", AutomaticAdjustmentForPredefinedViews.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the parent of the WorkingPlane element; without that child, nothing changes.
        /// ActiveState.ActiveXElement points at the parent during the read and is reset to null
        /// afterwards.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            var subElement = element.Element("WorkingPlane");
            Settings.ActiveState.ActiveXElement = element;
            if (subElement != null)
            {
                // A missing or unparsable origin or normal component falls back to zero or the Z
                // axis, not to the current plane. The other settings keep their current values.
                CcPoint3d origin = CcPoint3d.Zero;
                CcVector3d normal = CcVector3d.ZAxis;

                var attribute = subElement.Attribute("OriginX");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        origin.X = value;
                    }
                }

                attribute = subElement.Attribute("OriginY");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        origin.Y = value;
                    }
                }
                
                attribute = subElement.Attribute("OriginZ");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        origin.Z = value;
                    }
                }

                attribute = subElement.Attribute("NormalX");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        normal.X = value;
                    }
                }

                attribute = subElement.Attribute("NormalY");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        normal.Y = value;
                    }
                }

                attribute = subElement.Attribute("NormalZ");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        normal.Z = value;
                    }
                }


                // Assigned to the field directly, so the matrices stay stale until
                // updateTransformMatrices below.
                this.plane = new CcPlane(origin, normal);

                attribute = subElement.Attribute("LinesDistance");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<float>(out float value))
                    {
                        // Each setter that sees a new value rebuilds the lists immediately, so
                        // in-between rebuilds mix new and old settings.
                        this.GridLinesDistance = value;
                    }
                }

                attribute = subElement.Attribute("MajorLinesEveryMinorCount");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<int>(out int value))
                    {
                        this.MajorLinesEveryMinorCount = value;
                    }
                }

                attribute = subElement.Attribute("LinesCount");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<int>(out int value))
                    {
                        this.GridLinesCount = value;
                    }
                }

                attribute = subElement.Attribute("OriginOffset");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<double>(out double value))
                    {
                        this.OriginOffset = value;
                    }
                }

                attribute = subElement.Attribute("AutomaticAdjustmentForPredefinedViews");
                if (attribute != null)
                {
                    if (attribute.Value.TryParse<bool>(out bool value))
                    {
                        AutomaticAdjustmentForPredefinedViews = value;
                    }
                }


                // Brings the lists and matrices in line with the final loaded state, even when no
                // setter fired.
                setupGridPoints();
                updateTransformMatrices();
            }
            Settings.ActiveState.ActiveXElement = null;
        }
        #endregion //Serialize, Deserialize
        /// <summary>
        /// Rounds X and Y separately to the nearest multiple of gridLinesDistance and ignores Z.
        /// With a spacing of 0.1, x = 0.237 lies between about 0.2 and 0.3 and snaps to about 0.2.
        /// An exact tie takes the ceiling value, and results aren't clamped to the frame. Id −1
        /// keeps the result apart from generated points, whose ids start at 1.
        /// </summary>
        public GridPoint FindClosestPoint(CcPoint3d pointInWorkingPlane)
        {
            double xRat = pointInWorkingPlane.X / gridLinesDistance;
            double yRat = pointInWorkingPlane.Y / gridLinesDistance;
           
            double l = Math.Floor(xRat) * gridLinesDistance;
            double d = Math.Floor(yRat) * gridLinesDistance;
            double r = Math.Ceiling(xRat) * gridLinesDistance;
            double u = Math.Ceiling(yRat) * gridLinesDistance;

            double closestX = Math.Abs(pointInWorkingPlane.X - l) < Math.Abs(pointInWorkingPlane.X - r) ? l : r;
            double closestY = Math.Abs(pointInWorkingPlane.Y - d) < Math.Abs(pointInWorkingPlane.Y - u) ? d : u;

            return new GridPoint(-1, (float)closestX, (float)closestY);
        }

        /// <summary>
        /// Only the matrices are rebuilt; boundary points are plane-local and stay valid.
        /// </summary>
        public void SetPlane(CcPoint3d origin, CcVector3d normal)
        {
            plane = new CcPlane(origin, normal);
            updateTransformMatrices();
        }

        /// <summary>
        /// These explicit axes aren't serialized, so a reload rebuilds the axes from the normal.
        /// </summary>
        public void SetPlane(CcPoint3d origin, CcVector3d xAxis, CcVector3d yAxis)
        {
            plane = new CcPlane(origin, xAxis, yAxis);
            updateTransformMatrices();
        }

        public Matrix4d GetTransformMatrixToPlaneTransposed()
        {
            return transformMatrixToPlaneTransposed;
        }
    }
}
