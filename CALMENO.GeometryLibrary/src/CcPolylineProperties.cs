/*
 * Computes a polyline's plane fit and self-intersection once, in the constructor, and exposes them
 * as read-only results; IsPolygon combines these stored flags with the polyline's current validity
 * and closure.
 */
namespace CALMENO.GeometryLibrary
{
    public class CcPolylineProperties
    {
        protected CcPolyline _polyline;
        protected CcPlane _plane = CcPlane.Unset;
        protected double _maxPlaneDistance;

        public CcPolylineProperties(CcPolyline polyline)
            : this(polyline, CcSettings.PlanarityTolerance)
        {
        }

        public CcPolylineProperties(CcPolyline polyline, double planarityTolerance)
        {
            _polyline = polyline;
            PlanarityTolerance = planarityTolerance;

            // A valid CcPolygon takes its plane and distance from the polygon itself and is marked
            // planar and not self-intersecting, so TryGetPlane and SelfIntersects are skipped and
            // the stored tolerance is not applied.
            if (polyline is CcPolygon polygon && polygon.IsValid)
            {
                IsSelfIntersecting = false;
                IsPlanar = true;
                _plane = polygon.Plane;
                _maxPlaneDistance = polygon.MaxPlaneDistance;
                return;
            }
            // TryGetPlane must assign both out fields, so the Unset initial plane is always
            // replaced here.
            IsPlanar = polyline.TryGetPlane(out _plane, out _maxPlaneDistance, planarityTolerance);
            IsSelfIntersecting = polyline.SelfIntersects();
        }

        public bool IsPolygon
        {
            get { return _polyline.IsValid && _polyline.IsClosed && IsPlanar && !IsSelfIntersecting; }
        }

        public bool IsPlanar
        {
            get;
            protected set;
        }

        public bool IsSelfIntersecting
        {
            get;
            protected set;
        }

        public double PlanarityTolerance
        {
            get;
            protected set;
        }

        public CcPlane Plane
        {
            get { return _plane; }
        }

        public double MaxPlaneDistance
        {
            get { return _maxPlaneDistance; }
        }
    }
}
