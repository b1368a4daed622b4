/*
 * Models an ellipse as a plane plus two semiaxis lengths, placing PointAt(t) at (semiaxisX·cos t,
 * semiaxisY·sin t) in the plane's coordinates for t in [0, 2π]. Derivatives, tangents, normals,
 * sampled point arrays, the bounding box and the mesh builders are all built on that one
 * parameterization. The property setters and Transform mark the cached validity as stale, and
 * IsValid re-runs GetIsValid on its next read. Most queries on an invalid ellipse return null, an
 * unset value or InvalidValue. Rigid motions go to the plane, while scaling and offsetting change
 * the semiaxes directly.
 */
using CALMENO.GeometryLibrary.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using OpenTK;
namespace CALMENO.GeometryLibrary;

/// <summary>
/// A value type, so assignment copies the plane, both semiaxes and the validity cache together.
/// </summary>
public struct CcEllipse : IEquatable<CcEllipse>, 
    IEpsilonEquatable<CcEllipse>, IValidated, ITransformableGeometry
{
    /// <summary>
    /// Returned by scalar queries on an invalid ellipse, and used as both semiaxes of Unset.
    /// </summary>
    private const double InvalidValue = CcMath.UnsetDouble;

    /// <summary>
    /// The origin is the centre and the x and y axes carry the two semiaxes. Code that writes these
    /// internal fields directly, instead of using the properties, leaves NeedToValidate unchanged.
    /// </summary>
    internal CcPlane _plane;
    internal double _semiaxisX;
    internal double _semiaxisY;

    /// <summary>
    /// semiaxisX maps to Radius1 and semiaxisY to Radius2, in both directions.
    /// </summary>
    public static implicit operator Rhino.Geometry.Ellipse(CcEllipse other) 
        => new(other._plane, other._semiaxisX, other._semiaxisY);
    public static implicit operator CcEllipse(Rhino.Geometry.Ellipse other)
        => new(other.Plane, other.Radius1, other.Radius2);
    public Rhino.Geometry.NurbsCurve ToNurbsCurve() => ((Rhino.Geometry.Ellipse)this).ToNurbsCurve();

    internal Vector3h[]? Normals3h(SmoothingQuality smoothingQuality)
    {
        if (!IsValid)
            return null;
        return Normals3h(ApproximationSegmentsCount(smoothingQuality));
    }
    /// <summary>
    /// Samples the normal at numSegments evenly spaced parameters from 0, then appends the first
    /// normal again, giving numSegments + 1 entries. For example, 4 segments sample t = 0, π/2, π,
    /// 3π/2 and then repeat t = 0. A single invalid normal makes the whole result null.
    /// </summary>
    internal Vector3h[]? Normals3h(int numSegments)
    {
        if (!IsValid)
            return null;
        List<Vector3h> normals = new();
        double angleDiff = CcAngle.DoublePI / numSegments;

        var normal = NormalAt(0);
        if (!normal.IsValid)
            return null;
        normals.Add(normal.ToVector3h());
        for (int i = 1; i < numSegments; ++i)
        {
            var nextNormal = NormalAt(i * angleDiff);
            if (nextNormal.IsValid)
                normals.Add(nextNormal.ToVector3h());
            else
                return null;
        }
        // Reusing the first normal, rather than evaluating at 2π, makes the closing entry match
        // the first one exactly.
        normals.Add(normal.ToVector3h());
        return normals.ToArray();
    }
    /// <summary>
    /// The sample count is Ceiling(scalingFactor * range / 2 * Math.PI), evaluated left to right.
    /// For example, factor 8 and range π give Ceiling(39.48) = 40 samples spaced π/40 apart. When
    /// t0 equals t1 the count is 0 and the result is an empty array.
    /// </summary>
    internal Vector3h[]? Normals3h(double t0, double t1, SmoothingQuality smoothingQuality)
    {
        if (!IsValid || !CcMath.IsValidDouble(t0) || !CcMath.IsValidDouble(t1))
            return null;
        List<Vector3h> normals = new();
        int scalingFactor = SmoothingFactor.ConstantCurvature(smoothingQuality);
        double range = Math.Abs(t1 - t0);
        int numSegment = (int)Math.Ceiling(scalingFactor * range / 2 * Math.PI);
        double angleDiff = range / numSegment;
        for (int i = 0; i < numSegment; ++i)
        {
            // Parameters are taken as t0 + i * angleDiff, counted from t0, and t1 itself is not
            // sampled.
            var normal = NormalAt(t0 + i * angleDiff);
            if (normal.IsValid)
                normals.Add(normal.ToVector3h());
            else
                return null;
        }

        return normals.ToArray();
    }

    /// <summary>
    /// The count depends only on the quality setting, not on the ellipse's size or shape; an
    /// invalid ellipse gives 0.
    /// </summary>
    public int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
    {
        if (!IsValid)
            return 0;
        return SmoothingFactor.ConstantCurvature(smoothingQuality);
    }
    public CcPoint3d[]? Approximate(SmoothingQuality smoothingQuality, bool reversed = false)
    {
        if (!IsValid)
            return null;
        return Approximate(ApproximationSegmentsCount(smoothingQuality), reversed);
    }
    /// <summary>
    /// Both branches return numSegments + 1 points that start at t = 0; counts of 248 and above are
    /// evaluated in parallel. This overload does not check validity itself, because both callees
    /// do.
    /// </summary>
    public CcPoint3d[]? Approximate(int numSegments, bool reversed = false)
    {
        if (numSegments < 248)
            return ApproximateSequential(numSegments, reversed);
        else
            return ApproximateParallel(numSegments, reversed);
    }
    /// <summary>
    /// Reversed walks i downward from numSegments - 1 to 1, so 4 segments give t = 0, 3π/2, π, π/2
    /// and then 0 again. The start point stays the same and only the direction of travel changes.
    /// </summary>
    public CcPoint3d[]? ApproximateSequential(int numSegments, bool reversed = false)
    {
        if (!IsValid || numSegments <= 0)
            return null;
        List<CcPoint3d> approx = new(numSegments + 1);
        double angleDiff = CcAngle.DoublePI / numSegments;

        // Equal to PointAt(0), and added again at the end so the polyline closes exactly.
        CcPoint3d point = _plane.PointAt(_semiaxisX, 0);
        if (!point.IsValid)
            return null;
        approx.Add(point);
        int startingI = (reversed) ? numSegments - 1 : 1;
        Predicate<int> continueBool = (index) => (reversed) ? index > 0 : index < numSegments;
        int increment = (reversed) ? -1 : 1;

        for (int i = startingI; continueBool(i); i += increment)
        {
            CcPoint3d nextPoint = PointAt(i * angleDiff);
            if (nextPoint.IsValid)
                approx.Add(nextPoint);
            else
                return null;
        }
        approx.Add(point);

        return approx.ToArray();
    }
    /// <summary>
    /// Evaluates every index from 0 to numSegments, so the last point comes from t = 2π instead of
    /// reusing the first. When reversed, the output runs from 2π down to 0, while the sequential
    /// version starts and ends at t = 0. Any invalid point returns null, but only after the whole
    /// loop finishes.
    /// </summary>
    public CcPoint3d[]? ApproximateParallel(int numSegments, bool reversed = false)
    {
        if (!IsValid || numSegments <= 0)
            return null;
        bool res = true;
        // Anonymous functions inside a struct cannot capture this, so the lambda works on a local
        // copy.
        CcEllipse curve = this;
        double angleDiff = CcAngle.DoublePI / numSegments;
        // Each key is a parameter value i * angleDiff, and these are distinct for distinct i.
        // Sorting by key at the end restores the order, because Parallel.For finishes its
        // iterations in no fixed order.
        ConcurrentDictionary<double, CcPoint3d> cDict = new(8, numSegments + 1);
        Parallel.For(0, numSegments + 1, (i) =>
        {
            double t = i * angleDiff;
            CcPoint3d pt = curve.PointAt(t);
            if (pt.IsValid)
                cDict.TryAdd(t, pt);
            else
            {
                res = false;
            }
        });
        if (!res)
            return null;
        return (from p in ((reversed) ? cDict.OrderByDescending(p => p.Key) : cDict.OrderBy(p => p.Key)) select p.Value).ToArray();
    }

    /// <summary>
    /// This overload and the surface-mesh one below take the smoothing quality from the global
    /// CcSettings.
    /// </summary>
    public CcCurveMesh CreateCurveMesh( CcCurveMeshLevel level)
    {
        return CreateCurveMesh(CcSettings.SmoothingQuality, level);
    }
    public CcCurveMesh CreateCurveMesh(SmoothingQuality smoothingQuality, CcCurveMeshLevel level)
    {
        return CcCurveMeshCreator.CreateEllipseCurveMesh(this, smoothingQuality, level);
    }
    public CcSurfaceMesh CreateSurfaceMesh(CcSurfaceMeshLevel level)
    {
        return CreateSurfaceMesh(CcSettings.SmoothingQuality, level);
    }
    public CcSurfaceMesh CreateSurfaceMesh(SmoothingQuality smoothingQuality, CcSurfaceMeshLevel level)
    {
        return CcSurfaceMeshCreator.CreateEllipticSurfaceMesh(this, smoothingQuality, level);
    }

    /// <summary>
    /// None of the constructors check their values; validity is computed on the first read of
    /// IsValid. This one places the ellipse in the world XY plane.
    /// </summary>
    public CcEllipse(double semiaxisX, double semiaxisY)
    {
        _plane = CcPlane.WorldXY;
        _semiaxisX = semiaxisX;
        _semiaxisY = semiaxisY;
        _isValid = false;
        NeedToValidate = true;
    }
    public CcEllipse(CcPlane plane, double semiaxisX, double semiaxisY)
    {
        _plane = plane;
        _semiaxisX = semiaxisX;
        _semiaxisY = semiaxisY;
        _isValid = false;
        NeedToValidate = true;
    }
    public CcEllipse(CcPoint3d center, double semiaxisX, double semiaxisY)
    {
        _plane = new CcPlane(center);
        _semiaxisX = semiaxisX;
        _semiaxisY = semiaxisY;
        _isValid = false;
        NeedToValidate = true;
    }
    /// <summary>
    /// Keeps the axes of the given plane and replaces only its origin with center.
    /// </summary>
    public CcEllipse(CcPlane plane, CcPoint3d center, double semiaxisX, double semiaxisY)
    {
        _plane = plane;
        _plane.Origin = center;
        _semiaxisX = semiaxisX;
        _semiaxisY = semiaxisY;
        _isValid = false;
        NeedToValidate = true;
    }
    /// <summary>
    /// The semiaxes are the distances from center to the other two points. For example, center
    /// (0,0,0), second (3,0,0) and third (0,2,0) give semiaxes 3 and 2.
    /// </summary>
    public CcEllipse(CcPoint3d center, CcPoint3d second, CcPoint3d third)
    {
        _plane = new CcPlane(center, second, third);
        _semiaxisX = center.DistanceTo(second);
        _semiaxisY = center.DistanceTo(third);
        _isValid = false;
        NeedToValidate = true;
    }


    public CcPlane Plane
    {
        get
        {
            return _plane;
        }
        set
        {
            _plane = value;
            NeedToValidate = true;
        }
    }
    public double SemiaxisX
    {
        get
        {
            return _semiaxisX;
        }
        set
        {
            _semiaxisX = value;
            NeedToValidate = true;
        }
    }
    public double SemiaxisY
    {
        get
        {
            return _semiaxisY;
        }
        set
        {
            _semiaxisY = value;
            NeedToValidate = true;
        }
    }
    /// <summary>
    /// Center and Origin read and write the same field, the plane's _origin.
    /// </summary>
    public CcPoint3d Center
    {
        get
        {
            return _plane._origin;
        }
        set
        {
            _plane._origin = value;
            NeedToValidate = true;
        }
    }
    public CcPoint3d Origin
    {
        get
        {
            return _plane._origin;
        }
        set
        {
            _plane._origin = value;
            NeedToValidate = true;
        }
    }
    /// <summary>
    /// For semiaxes 5 and 3 this gives sqrt(1 - 9/25) = 0.8. Equal semiaxes short-circuit to
    /// exactly 0.
    /// </summary>
    public double Eccentricity
    {
        get
        {
            if (!IsValid)
                return InvalidValue;
            if (_semiaxisX == _semiaxisY) return 0;
            double maj = Math.Max(_semiaxisX, _semiaxisY);
            double min = Math.Min(_semiaxisX, _semiaxisY);
            return Math.Sqrt(1 - (min * min) / (maj * maj));
        }
    }
    /// <summary>
    /// Gives the centre-to-focus distance c = sqrt(max² - min²); for semiaxes 5 and 3, c = 4.
    /// </summary>
    public double FocalLength
    {
        get
        {
            if (!IsValid)
                return InvalidValue;
            double max = Math.Max(_semiaxisX, _semiaxisY);
            double min = Math.Min(_semiaxisX, _semiaxisY);
            return Math.Sqrt(Math.Abs(max * max - min * min));
        }
    }
    /// <summary>
    /// The focus lies on the positive side of the major axis; for semiaxes 5 and 3 it sits at (4,
    /// 0) in plane coordinates. Focus2 is its mirror through the centre, and a circle returns the
    /// centre for both.
    /// </summary>
    public CcPoint3d Focus1
    {
        get
        {
            if (!IsValid)
                return CcPoint3d.Unset;
            if (_semiaxisX == _semiaxisY)
                return _plane._origin;
            else if (_semiaxisX > _semiaxisY)
                return _plane.PointAt(FocalLength, 0);
            else
                return _plane.PointAt(0, FocalLength);
        }
    }
    public CcPoint3d Focus2
    {
        get
        {
            if (!IsValid)
                return CcPoint3d.Unset;
            if (_semiaxisX == _semiaxisY)
                return _plane._origin;
            else if (_semiaxisX > _semiaxisY)
                return _plane.PointAt(-FocalLength, 0);
            else
                return _plane.PointAt(0, -FocalLength);
        }
    }
    public bool IsCircle
    {
        get
        {
            if (!IsValid)
                return false;
            // Exact comparison without tolerance, so 1.0 and 1.0000001 do not count as a circle.
            return _semiaxisX == _semiaxisY;
        }
    }
    public double Circumference => GetCircumference();
    public CcVector3d Normal => _plane.Normal;
    public CcPoint3d[] QuarterPoints => Vertices;
    /// <summary>
    /// The four points are in parameter order: t = 0, π/2, π and 3π/2.
    /// </summary>
    public CcPoint3d[]? Vertices
    {
        get
        {
            if (!IsValid)
                return null;
            return new CcPoint3d[]{
                _plane.PointAt(_semiaxisX, 0),//zero deg
                _plane.PointAt(0,_semiaxisY),//90 deg
                _plane.PointAt(-_semiaxisX, 0),//180 deg
                _plane.PointAt(0, -_semiaxisY) //270deg 
            };
        }
    }
    public bool IsUnset
    {
        get
        {
            // True only when all three parts are unset, which matches the value Unset produces.
            return (_plane.IsUnset && _semiaxisX == InvalidValue && _semiaxisY == InvalidValue);
        }
    }

    private bool _isValid;
    public bool IsValid
    {
        get
        {
            // The struct caches validity and refreshes it lazily after any setter marks it stale.
            // On a copy, the refreshed cache is written only to that copy. Changes made through
            // _plane methods such as Rotate do not clear the flag.
            if (NeedToValidate)
            {
                _isValid = GetIsValid();
                NeedToValidate = false;
            }
            return _isValid;
        }
    }
    /// <summary>
    /// The public getter lets callers see whether the cached validity is stale.
    /// </summary>
    public bool NeedToValidate { get; private set; }
    public bool Is2d
    {
        get
        {
            return _plane.Is2d;
        }
    }
    /// <summary>
    /// Matches the full turn of the cos/sin parameterization.
    /// </summary>
    public CcInterval Domain => new(0, CcAngle.DoublePI);
    public static CcEllipse Unset => new(CcPlane.Unset, InvalidValue, InvalidValue);
    /// <summary>
    /// Uses the angle atan2(_y, _x) of the point projected into the plane, so t falls in [-π, π]
    /// rather than in Domain. Returns false with t = 0 when the test point or its projection is
    /// invalid.
    /// </summary>
    public bool ClosestParameter(CcPoint3d testPoint, out double t)
    {
        t = 0;
        if (!testPoint.IsValid)
            return false;
        CcPoint3d proj = _plane.PointToPlane(testPoint);
        if (!proj.IsValid)
            return false;
        t = Math.Atan2(proj._y, proj._x);
        return true;
    }
    public CcPoint3d ClosestPoint(CcPoint3d testPoint)
    {
        if (!ClosestParameter(testPoint, out double t))
            return CcPoint3d.Unset;
        return PointAt(t);
    }
    public CcVector3d CurvatureAt(double t)
    {
        if (!IsValid)
            return CcVector3d.Unset;
        CcVector3d firstDerivative = DerivativeAt(1, t);
        CcVector3d secondDerivative = DerivativeAt(2, t);
        return CcGeom.CurvatureVector(firstDerivative, secondDerivative);
    }
    /// <summary>
    /// Derivatives of (a cos t, b sin t) repeat every four orders, so derivative % 4 selects the
    /// case. Order 2 gives (-a cos t, -b sin t), the negated offset from the centre. Abs makes -1
    /// behave like 1, and order 0 returns the position relative to the centre.
    /// </summary>
    public CcVector3d DerivativeAt(int derivative, double t)
    {
        if (!IsValid)
            return CcVector3d.Unset;
        double x = _semiaxisX, y = _semiaxisY;
        switch (Math.Abs(derivative) % 4)
        {
            case 0:
                x *= Math.Cos(t);
                y *= Math.Sin(t);
                break;
            case 1:
                x *= -Math.Sin(t);
                y *= Math.Cos(t);
                break;
            case 2:
                x *= -Math.Cos(t);
                y *= -Math.Sin(t);
                break;
            case 3:
                x *= Math.Sin(t);
                y *= -Math.Cos(t);
                break;
        }
        return x * _plane._xAxis + y * _plane._yAxis; // because the plane is correctly oriented (orthonormal)
    }
    public double GetArea()
    {
        if (!IsValid)
            return InvalidValue;
        // For semiaxes 5 and 3 the area is 15π ≈ 47.12.
        return Math.PI * _semiaxisX * _semiaxisY;
    }
    /// <summary>
    /// The box comes from points sampled on the ellipse, so it can sit slightly inside the true
    /// extrema that fall between samples. It is Empty when the FastMode NoBoundingBox flag is set.
    /// </summary>
    public CcBoundingBox GetBoundingBox(bool accurate)
    {
        if (!IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            return CcBoundingBox.Empty;
        int numSegments = accurate ? CcSettings.AccurateNumSegments : CcSettings.InaccurateNumSegments;
        return new(Approximate(numSegments));
    }
    public double GetCircumference()
    {
        if (!IsValid)
            return InvalidValue;
        // Uses Ramanujan's formula.
        return GetCircumferenceR();
    }
    /// <summary>
    /// Runs the arithmetic and geometric means together until their relative gap is below eps,
    /// accumulating weighted squared differences in A. For a circle the loop never runs, A stays 0,
    /// and the result is π(2r)²/(2r) = 2πr.
    /// </summary>
    internal double GetCircumferenceA()
    {
        // Arithmetic-geometric mean approximation
        double A = 0;
        double M = 1;
        double eps = 7.450580596923828e-09;
        double sx = _semiaxisX, sy = _semiaxisY;
        double a = Math.Max(_semiaxisX, _semiaxisY), b = Math.Min(_semiaxisX, _semiaxisY);
        while (a - b > eps * b)
        {
            double next_a = (a + b) / 2;
            b = Math.Sqrt(a * b);
            a = next_a;
            M *= 2;
            A += M * (a - b) * (a - b);
        }
        return Math.PI * ((sx + sy) * (sx + sy) - A) / (a + b);
    }
    internal double GetCircumferenceR()
    {
        // Ramanujan's second approximation
        double sx = _semiaxisX, sy = _semiaxisY;
        // h is ((a - b)/(a + b))². For semiaxes 5 and 3, h = 0.0625, and the result is about
        // 25.527.
        double h = (sx - sy) * (sx - sy) / ((sx + sy) * (sx + sy));
        return Math.PI * (sx + sy) * (1.0 + 3.0 * h / (10.0 + Math.Sqrt(4.0 - 3.0 * h)));
    }
    /// <summary>
    /// Midpoint-rule sum of 4a times the integral of sqrt(1 - e² sin²φ) over [0, π/2]. It uses n =
    /// (int)(10·a/b) slices, but at least 5; semiaxes 5 and 3 give n = 16.
    /// </summary>
    internal double GetCircumferenceI()
    {
        // Elliptic Integral
        double a = Math.Max(_semiaxisX, _semiaxisY), b = Math.Min(_semiaxisX, _semiaxisY);
        double e = Math.Sqrt(1 - (b * b) / (a * a) );
        int n = (int)((a / b) * 10);
        n = n < 5 ? 5 : n;
        var op = 0d;
        var interval = (Math.PI / 2) / n;

        for (int i = 0; i < n; i++)
        {
            double fi = Math.Sin((Math.PI / 2) * (i + 0.5) / n);

            op += Math.Sqrt(1 - e * e * fi * fi) * interval;
        }
        return op * 4 * a;
    }
    /// <summary>
    /// The second arc uses a copy of the plane turned by π about its z-axis. That negates both
    /// in-plane axes, so the same sweep from the copy covers the other half. Validity is not
    /// checked here.
    /// </summary>
    public CcEllipticArc[] GetHalfArcs()
    {
        CcEllipticArc first = new(_plane, _semiaxisX, _semiaxisY, Math.PI);
        CcPlane second = _plane;
        second.Rotate(Math.PI, _plane._zAxis);
        CcEllipticArc second2 = new(second, _semiaxisX, _semiaxisY, Math.PI);
        return new CcEllipticArc[] { first, second2 };
    }
    public bool IsInPlane(CcPlane plane)
    {
        return IsInPlane(plane, CcSettings.CoordinateTolerance);
    }
    /// <summary>
    /// Checks the cheapest points first: the centre, then the four quarter points, then a
    /// Rawest-quality sample of the curve. An invalid ellipse yields no sample array and returns
    /// false.
    /// </summary>
    public bool IsInPlane(CcPlane plane, double tolerance)
    {
        //check center
        if (plane.DistanceTo(_plane._origin) > tolerance)
            return false;
        //check axis points
        foreach(var point in QuarterPoints ?? Array.Empty<CcPoint3d>())
        {
            if(plane.DistanceTo(point) > tolerance)
                return false;
        }
        //Inaccurate check, checks all the other points
        var ptArray = Approximate(SmoothingQuality.Rawest);
        if (ptArray == null)
            return false;
        foreach(var point in ptArray)
        {
            if (plane.DistanceTo(point) > tolerance)
                return false;
        }
        return true;

    }
    /// <summary>
    /// No validity check; PointAt(0) is the same point as StartPoint and EndPoint.
    /// </summary>
    public CcPoint3d PointAt(double t)
    {
        double x = _semiaxisX * Math.Cos(t);
        double y = _semiaxisY * Math.Sin(t);
        return _plane.PointAt(x, y);
    }
    /// <summary>
    /// Proportional mapping from length to angle; half of Length maps to π.
    /// </summary>
    public double ParameterAtLength(double length) => length / Length * CcAngle.DoublePI;
    /// <summary>
    /// The negated unit vector of CcGeom.CurvatureVector built from the first and second
    /// derivatives.
    /// </summary>
    public CcVector3d NormalAt(double t)
    {
        return -CcGeom.CurvatureVector(DerivativeAt(1,t), DerivativeAt(2,t)).ToUnitVector();
    }
    /// <summary>
    /// Same computation, with the parameter taken from ClosestParameter, so an unprojectable point
    /// yields Unset.
    /// </summary>
    internal CcVector3d NormalAt(CcPoint3d point)
    {
        if (!ClosestParameter(point, out double t))
            return CcVector3d.Unset;
        return -CcGeom.CurvatureVector(DerivativeAt(1, t), DerivativeAt(2, t)).ToUnitVector();
    }
    /// <summary>
    /// At t = 0 the first derivative is (0, semiaxisY), so the tangent points along the plane's
    /// y-axis.
    /// </summary>
    public CcVector3d TangentAt(double t)
    {
        return DerivativeAt(1, t).ToUnitVector();
    }
    /// <summary>
    /// MoveTo, Reverse, Rotate and Translate only change the plane, and leave NeedToValidate as it
    /// was.
    /// </summary>
    public bool MoveTo(CcPoint3d newCenter)
    {
        return  _plane.MoveTo(newCenter);
    }
    public void Reverse()
    {
        _plane.Reverse();
    }
    internal bool Rotate(double sinAngle, double cosAngle, CcVector3d axis)
    {
        return _plane.Rotate(sinAngle, cosAngle, axis);
    }
    internal bool Rotate(double sinAngle, double cosAngle, CcVector3d axis, CcPoint3d point)
    {
        return _plane.Rotate(sinAngle, cosAngle, axis, point);
    }
    public bool Rotate(double angle, CcVector3d axis)
    {
        return _plane.Rotate(angle, axis);
    }
    public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
    {
        return _plane.Rotate(angle, axis, point);
    }
    public bool Translate(ref CcVector3d delta)
    {
        return _plane.Translate(ref delta);
    }
    /// <summary>
    /// Scales about the centre by changing only the semiaxes. Factors at or below ZeroTolerance,
    /// including negative ones, return false with no change.
    /// </summary>
    public bool Scale(double scale)
    {
        if (scale <= CcSettings.ZeroTolerance)
            return false;
        _semiaxisX *= scale;
        _semiaxisY *= scale;
        return true;
    }
    /// <summary>
    /// Accepts only a vector whose three components are equal, and hands its x component to the
    /// uniform overload.
    /// </summary>
    public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
    {
        if (scaleFactor.X != scaleFactor.Y || scaleFactor.Y != scaleFactor.Z)
            return false;
        return Scale(scaleCenter, scaleFactor.X);
    }
    public bool Scale(CcPoint3d scaleCenter, double scaleFactor)
    {
        if (scaleFactor <= CcSettings.ZeroTolerance)
            return false;
        // The new origin is scaleCenter + f·(origin - scaleCenter). For example, origin (2,0,0),
        // centre (0,0,0) and f = 3 give a delta of (4,0,0) and a new origin of (6,0,0).
        CcVector3d directionVec = (scaleFactor - 1) * (_plane.Origin - scaleCenter);
        bool res = _plane.Translate(ref directionVec);
        // The semiaxes are scaled even when Translate returns false; that result is passed back.
        _semiaxisX *= scaleFactor;
        _semiaxisY *= scaleFactor;
        return res;
    }

    public bool Transform(ref CcTMatrix tMatrix)
    {
        // The plane and the ends of both semiaxes are transformed; the plane axes are made unit
        // again and the semiaxes become the new distances of those points from the centre.
        CcPoint3d xPoint = _plane.PointAt(_semiaxisX, 0d), yPoint = _plane.PointAt(0d, _semiaxisY);
        if (!_plane.Transform(ref tMatrix) || !xPoint.Transform(ref tMatrix) || !yPoint.Transform(ref tMatrix))
            return false;
        _plane = new CcPlane(_plane._origin, _plane._xAxis, _plane._yAxis);
        _semiaxisX = _plane._origin.DistanceTo(xPoint);
        _semiaxisY = _plane._origin.DistanceTo(yPoint);
        NeedToValidate = true;
        return true;
    }

    public CcEllipse CopyParallel(CcVector3d vec)
    {
        if (!IsValid || !vec.IsValid)
            return Unset;
        return new(_plane.CopyParallel(vec), _semiaxisX, _semiaxisY);
    }
    /// <summary>
    /// Adds the same distance to both semiaxes. Semiaxes 5 and 3 with offset -2 give 3 and 1. An
    /// offset of -3 or less would leave one semiaxis at zero or below, so it returns Unset.
    /// </summary>
    public CcEllipse Offset(double offset)
    {
        if ((offset <= -_semiaxisX) || (offset <= -_semiaxisY))
            return Unset;
        return new(_plane, _semiaxisX + offset, _semiaxisY + offset);
    }

    public bool IsClosed
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// StartPoint and EndPoint are both the point at t = 0; MidPoint is the point at t = π.
    /// </summary>
    public CcPoint3d StartPoint
    {
        get => _plane.PointAt(_semiaxisX, 0);
    }
    public CcPoint3d EndPoint
    {
        get => _plane.PointAt(_semiaxisX, 0);
    }
    public CcPoint3d MidPoint
    {
        get => _plane.PointAt(-_semiaxisX, 0);
    }
    public double Length
    {
        get
        {
            // NaN when the FastMode NoLength flag is set, otherwise the circumference, which is
            // InvalidValue for an invalid ellipse.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
                return GetCircumference();
            return double.NaN;
        }
    }
    public bool EpsilonEquals(CcEllipse other)
    {
        return EpsilonEquals(other, CcSettings.ZeroTolerance);
    }
    /// <summary>
    /// Compares the whole plane through its own EpsilonEquals, unlike ==, which checks only the
    /// origin and normal. Two invalid ellipses, such as two Unset values, are never epsilon-equal.
    /// </summary>
    public bool EpsilonEquals(CcEllipse other, double tolerance)
    {
        if (!IsValid || !other.IsValid)
            return false;
        return _plane.EpsilonEquals(other._plane, tolerance) &&
            CcMath.EpsilonEquals(_semiaxisX, other._semiaxisX, tolerance) &&
            CcMath.EpsilonEquals(_semiaxisY, other._semiaxisY, tolerance);
    }
    public bool GetIsValid()
    {
        // Validity requires a valid plane and two semiaxes accepted by IsValidPositiveDouble.
        return _plane.IsValid && CcSettings.IsValidPositiveDouble(_semiaxisX) && CcSettings.IsValidPositiveDouble(_semiaxisY);
    }
    /// <summary>
    /// Exact comparison through ==, with no tolerance.
    /// </summary>
    public bool Equals(CcEllipse other)
    {
        return this == other;
    }
    public static bool operator ==(CcEllipse a, CcEllipse b)
    {
        // Plane x-axis direction is not compared, so two ellipses rotated within the same plane
        // count as equal. GetHashCode uses only the compared parts, so equal values hash alike.
        return a.SemiaxisX == b.SemiaxisX && a.SemiaxisY == b.SemiaxisY && a.Origin == b.Origin && a.Plane.Normal == b.Plane.Normal;
    }
    public static bool operator !=(CcEllipse a, CcEllipse b)
    {
        return !(a == b);
    }
    public override int GetHashCode()
    {
        // XOR is order-independent, so swapping the two semiaxes gives the same hash, although ==
        // tells those ellipses apart.
        return Origin.GetHashCode() ^ Plane.Normal.GetHashCode() ^ _semiaxisX.GetHashCode() ^ _semiaxisY.GetHashCode();
    }
    public override bool Equals(object? obj)
    {
        // Only boxed CcEllipse values can compare equal; any other type, or null, gives false.
        return obj is CcEllipse && this == (CcEllipse)obj;
    }
    public override string ToString()
    {
        return String.Format("O = {0}, rX = {1}, rY = {2}, N = {3}", Origin.ToString(), SemiaxisX.ToString(), SemiaxisY.ToString(), Plane.Normal.ToString());
    }
}
