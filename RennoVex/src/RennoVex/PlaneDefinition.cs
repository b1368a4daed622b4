/*
 * Describes one cut plane either by a point and a normal or by three points, and derives a unit
 * normal, an in-plane unit tangent and an up vector from either form. GetNormalVector picks its
 * source by PlaneDefinitionType. GetTangentVector projects the stored tangent onto the plane using
 * that normal, and GetUpVector crosses the two, so each builds on the one before. Within the class
 * only the constructors set the state flags. The private normalize helper leaves a zero vector at
 * exactly zero, so callers can test the results for zero.
 */
using System;

namespace RennoVex
{
    /// <summary>
    /// A cut plane. By origin and normal: the point PointOnPlane and the normal running from
    /// NormalOrigin to NormalDirection. By three points: Point1, Point2, Point3. The tangent runs from
    /// TangentOrigin to TangentDirection.
    /// </summary>
    public class PlaneDefinition
    {
        public PlaneDefinition(int id)
        {
            // A new plane is enabled, shown, valid, and marked changed and needing an update. All
            // its coordinates are zero, so it has neither a normal nor a tangent until they are
            // set.
            ID = id;
            IsEnabled = true;
            IsShown = true;
            WasDefinitionChanged = true;
            UpdateNeeded = true;
            IsValid = true;
            PlaneDefinitionType = PlaneDefinitionTypes.ByOriginAndNormal;
        }

        /// <summary>Copy with another ID; used for the planes a generator places.</summary>
        public PlaneDefinition(PlaneDefinition plane, int id)
        {
            // The copy is always marked changed and needing an update, whatever the source says.
            // WasVisibilityChanged is not copied, so it starts false.
            ID = id;
            IsEnabled = plane.IsEnabled;
            IsShown = plane.IsShown;
            WasDefinitionChanged = true;
            UpdateNeeded = true;
            IsValid = plane.IsValid;
            PlaneDefinitionType = plane.PlaneDefinitionType;
            PointOnPlaneX = plane.PointOnPlaneX; PointOnPlaneY = plane.PointOnPlaneY; PointOnPlaneZ = plane.PointOnPlaneZ;
            NormalOriginX = plane.NormalOriginX; NormalOriginY = plane.NormalOriginY; NormalOriginZ = plane.NormalOriginZ;
            NormalDirectionX = plane.NormalDirectionX; NormalDirectionY = plane.NormalDirectionY; NormalDirectionZ = plane.NormalDirectionZ;
            Point1X = plane.Point1X; Point1Y = plane.Point1Y; Point1Z = plane.Point1Z;
            Point2X = plane.Point2X; Point2Y = plane.Point2Y; Point2Z = plane.Point2Z;
            Point3X = plane.Point3X; Point3Y = plane.Point3Y; Point3Z = plane.Point3Z;
            TangentOriginX = plane.TangentOriginX; TangentOriginY = plane.TangentOriginY; TangentOriginZ = plane.TangentOriginZ;
            TangentDirectionX = plane.TangentDirectionX; TangentDirectionY = plane.TangentDirectionY; TangentDirectionZ = plane.TangentDirectionZ;
            PlaneCenterX = plane.PlaneCenterX; PlaneCenterY = plane.PlaneCenterY; PlaneCenterZ = plane.PlaneCenterZ;
            DeformedPlaneCenterX = plane.DeformedPlaneCenterX; DeformedPlaneCenterY = plane.DeformedPlaneCenterY; DeformedPlaneCenterZ = plane.DeformedPlaneCenterZ;
        }

        public int ID { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsShown { get; set; }
        public bool WasDefinitionChanged { get; set; }
        public bool WasVisibilityChanged { get; set; }
        public bool IsValid { get; set; }
        public bool UpdateNeeded { get; set; }
        public PlaneDefinitionTypes PlaneDefinitionType { get; set; }

        public double PointOnPlaneX { get; set; }
        public double PointOnPlaneY { get; set; }
        public double PointOnPlaneZ { get; set; }
        public double NormalOriginX { get; set; }
        public double NormalOriginY { get; set; }
        public double NormalOriginZ { get; set; }
        public double NormalDirectionX { get; set; }
        public double NormalDirectionY { get; set; }
        public double NormalDirectionZ { get; set; }
        public double Point1X { get; set; }
        public double Point1Y { get; set; }
        public double Point1Z { get; set; }
        public double Point2X { get; set; }
        public double Point2Y { get; set; }
        public double Point2Z { get; set; }
        public double Point3X { get; set; }
        public double Point3Y { get; set; }
        public double Point3Z { get; set; }
        public double TangentOriginX { get; set; }
        public double TangentOriginY { get; set; }
        public double TangentOriginZ { get; set; }
        public double TangentDirectionX { get; set; }
        public double TangentDirectionY { get; set; }
        public double TangentDirectionZ { get; set; }

        /// <summary>Centre of the drawn plane within the model, set by the post-processor.</summary>
        public double PlaneCenterX { get; set; }
        public double PlaneCenterY { get; set; }
        public double PlaneCenterZ { get; set; }
        public double DeformedPlaneCenterX { get; set; }
        public double DeformedPlaneCenterY { get; set; }
        public double DeformedPlaneCenterZ { get; set; }

        /// <summary>A point of the plane.</summary>
        public void GetOrigin(out double x, out double y, out double z)
        {
            if (PlaneDefinitionType == PlaneDefinitionTypes.ByThreePoints)
            {
                // Three-point planes use Point1 and ignore PointOnPlane, just as origin-and-normal
                // planes ignore Point1.
                x = Point1X; y = Point1Y; z = Point1Z;
            }
            else
            {
                x = PointOnPlaneX; y = PointOnPlaneY; z = PointOnPlaneZ;
            }
        }

        /// <summary>Unit normal; zero when the definition gives none.</summary>
        public void GetNormalVector(out double x, out double y, out double z)
        {
            if (PlaneDefinitionType == PlaneDefinitionTypes.ByThreePoints)
            {
                // The normal is (P2-P1)×(P3-P1), so its side follows the order of the points:
                // P1=(0,0,0), P2=(1,0,0), P3=(0,1,0) give (0,0,1), and swapping P2 and P3 gives
                // (0,0,-1).
                cross(Point2X - Point1X, Point2Y - Point1Y, Point2Z - Point1Z,
                      Point3X - Point1X, Point3Y - Point1Y, Point3Z - Point1Z, out x, out y, out z);
            }
            else
            {
                // Only the difference of the two normal points counts: NormalOrigin (0,0,5) with
                // NormalDirection (0,0,7) gives the same unit normal (0,0,1) as (0,0,0) with
                // (0,0,2).
                x = NormalDirectionX - NormalOriginX;
                y = NormalDirectionY - NormalOriginY;
                z = NormalDirectionZ - NormalOriginZ;
            }
            normalize(ref x, ref y, ref z);
        }

        /// <summary>Unit tangent within the plane (the given tangent less its normal part).</summary>
        public void GetTangentVector(out double x, out double y, out double z)
        {
            GetNormalVector(out double nx, out double ny, out double nz);
            // Subtracting d times the unit normal removes the part along the normal: normal
            // (0,0,1) and tangent (1,0,1) give d = 1 and (1,0,0). A tangent parallel to the normal
            // comes out zero, and a zero normal leaves the tangent as given before normalising.
            x = TangentDirectionX - TangentOriginX;
            y = TangentDirectionY - TangentOriginY;
            z = TangentDirectionZ - TangentOriginZ;
            double d = x * nx + y * ny + z * nz;
            x -= d * nx; y -= d * ny; z -= d * nz;
            normalize(ref x, ref y, ref z);
        }

        /// <summary>Unit vector within the plane, normal to the tangent (normal x tangent).</summary>
        public void GetUpVector(out double x, out double y, out double z)
        {
            GetNormalVector(out double nx, out double ny, out double nz);
            GetTangentVector(out double tx, out double ty, out double tz);
            // With normal (0,0,1) and tangent (1,0,0) the up vector is (0,1,0); if either input is
            // zero, the result is zero too.
            cross(nx, ny, nz, tx, ty, tz, out x, out y, out z);
            normalize(ref x, ref y, ref z);
        }

        /// <summary>Distance of the second plane's point from the first plane.</summary>
        public static double GetDistanceBetweenPlanes(PlaneDefinition first, PlaneDefinition second)
        {
            // Only the first plane's normal is used, so the planes need not be parallel. A first
            // origin (0,0,0) with normal (0,0,2) and a second origin (3,4,5) give |5| = 5; a zero
            // normal on the first plane gives 0.
            first.GetNormalVector(out double nx, out double ny, out double nz);
            first.GetOrigin(out double x1, out double y1, out double z1);
            second.GetOrigin(out double x2, out double y2, out double z2);
            return Math.Abs((x2 - x1) * nx + (y2 - y1) * ny + (z2 - z1) * nz);
        }

        private static void cross(double ax, double ay, double az, double bx, double by, double bz, out double x, out double y, out double z)
        {
            // The usual right-handed cross product: (1,0,0)×(0,1,0) = (0,0,1).
            x = ay * bz - az * by;
            y = az * bx - ax * bz;
            z = ax * by - ay * bx;
        }

        private static void normalize(ref double x, ref double y, ref double z)
        {
            double length = Math.Sqrt(x * x + y * y + z * z);
            // A zero-length vector is left as it is rather than divided by zero, which would give
            // NaN in every component.
            if (length > 0)
            {
                x /= length; y /= length; z /= length;
            }
        }
    }
}
