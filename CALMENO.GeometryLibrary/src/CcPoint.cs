/*
 * Represents a point entity that carries an id, a location, optional parent geometries, and a brep
 * and mesh built from that location. Each Create factory and MoveTo has two validation paths. When
 * CcMessageLog is active, inputs are checked through the log so errors are recorded; otherwise
 * they are checked silently. Invalid input gives null or false, and the point is never partly
 * changed. The text methods write the id and coordinates in invariant culture using the global
 * number formats and space mode. When a vertex is fixed to a surface, T3dVertex writes surface uv
 * parameters instead of coordinates.
 */
using CALMENO.GeometryLibrary.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Point Id = {" + nameof(Id) + "}, CurvesCount = {Parents.Count}, Location = {" + nameof(Location) + "}")]
    public sealed class CcPoint : CcGeometryBase
    {
        /// <summary>
        /// Typed views over the base BOData and Mesh: an `as` cast yields null when the base holds
        /// an object of another type.
        /// </summary>
        public PointBOData PointBOData { get => BOData as PointBOData; set => BOData = value; }
        public CcPointMesh PointMesh { get => Mesh as CcPointMesh; set => Mesh = value; }

        public CcPointMesh CreatePointMesh() => new CcPointMesh(Location);

        /// <summary>
        /// Starts as Unset, so a point counts as invalid until a constructor assigns a valid
        /// location.
        /// </summary>
        public CcPoint3d Location { get; private set; } = CcPoint3d.Unset;

        #region Constructors
        public CcPoint(CcPoint3d location) : this(location, CcGlobals.NewVertexId(), null) { }

        /// <summary>
        /// A null params array becomes a null list and an empty array becomes an empty list; the
        /// main constructor ignores both.
        /// </summary>
        public CcPoint(CcPoint3d location, int id, params CcGeometryBase[] parentCurvesIds) : this(location, id, parentCurvesIds is null ? null : new List<CcGeometryBase>(parentCurvesIds)) { }

        public CcPoint(CcPoint3d location, int id, IEnumerable<CcGeometryBase> parentCurvesIds = null)
        {
            Id = id;
            Location = location;
            // A HashSet removes duplicate parents; a null or empty sequence leaves parents unset,
            // and CreateGeometry runs only after Id and Location are assigned.
            if (parentCurvesIds != null && parentCurvesIds.Count() != 0) SetParents(new HashSet<CcGeometryBase>(parentCurvesIds));
            CreateGeometry();
        }

        public CcPoint(CcPoint3d location, IEnumerable<CcGeometryBase> parentCurvesIds) : this(location, CcGlobals.NewVertexId(), parentCurvesIds) { }
        #endregion Constructors

        #region Copy

        /// <summary>
        /// The copy takes a new vertex id instead of other's id, so a duplicate never shares an id
        /// with its source.
        /// </summary>
        private CcPoint(CcPoint other) : base(other)
        {
            Id = CcGlobals.NewVertexId();
            Location = other.Location;
        }
        #endregion Copy

        #region Create

        /// <summary>
        /// Builds a planar point with z = 0.
        /// </summary>
        public static CcPoint Create(double x, double y)
        {
            if (CcMessageLog.Active)
            {
                // Id 0 is passed because no point exists yet to report against.
                CcMessageLog.Init(0, CcObjectType.Point, nameof(Create), null);
                CcMessageLog.ValidateCoordinate(nameof(x), x);
                CcMessageLog.ValidateCoordinate(nameof(y), y);
                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if (!CcMath.IsValidDouble(x) || !CcMath.IsValidDouble(y)) return null;
            }
            return new CcPoint(new CcPoint3d(x, y, 0));
        }
        public static CcPoint Create(double x, double y, double z)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Point, nameof(Create), null);
                CcMessageLog.ValidateCoordinate(nameof(x), x);
                CcMessageLog.ValidateCoordinate(nameof(y), y);
                CcMessageLog.ValidateCoordinate(nameof(z), z);
                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if (!CcMath.IsValidDouble(x) || !CcMath.IsValidDouble(y) || !CcMath.IsValidDouble(z)) return null;
            }
            return new CcPoint(new CcPoint3d(x, y, z));
        }

        public static CcPoint Create(CcPoint3d location)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Point, nameof(Create), null);
                CcMessageLog.ValidateCcPoint3d(nameof(location), location);
                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if (!location.IsValid) return null;
            }
            return new CcPoint(location);
        }

        /// <summary>
        /// Copies only the location, so the result gets a new id and no parents; DuplicatePoint
        /// instead goes through the private copy constructor and its base copy.
        /// </summary>
        public static CcPoint Create(CcPoint other)
        {
            if(CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Point, nameof(Create), null);
                CcMessageLog.ValidateOtherObject(nameof(other), other);
                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if (other == null || !other.IsValid) return null;
            }
            return new CcPoint(other.Location);
        }
        #endregion Create

        /// <summary>
        /// The setter casts to CcPoint3d, so assigning any other ITransformableGeometry throws
        /// InvalidCastException.
        /// </summary>
        public override ITransformableGeometry UnderlyingGeometry { get => Location; protected set => Location = (CcPoint3d)value; }
        public override CcObjectType ObjectType => CcObjectType.Point;
        public CcPointBrep PointBrep => Brep as CcPointBrep;
        public bool IsInPlane(CcPlane testPlane) => IsInPlane(testPlane, CcSettings.PlanarityTolerance);
        /// <summary>
        /// Returns false when the point or plane is invalid or the tolerance is negative. Otherwise
        /// it compares the absolute signed distance, e.g. a distance of -0.001 with tolerance 0.01
        /// gives true.
        /// </summary>
        public bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            if (!IsValid || !testPlane.IsValid || tolerance < 0) return false;
            return Math.Abs(testPlane.DistanceTo(Location)) <= tolerance;
        }
        public bool MoveTo(double x, double y, double z)
        {
            if (CcMessageLog.Active)
            {
                // The point's own validity is checked before the coordinate arguments are logged.
                if (!ValidateObject(nameof(MoveTo))) return false;
                CcMessageLog.Init(Id, ObjectType, nameof(MoveTo), null);
                CcMessageLog.ValidateCoordinate(nameof(x), x);
                CcMessageLog.ValidateCoordinate(nameof(y), y);
                CcMessageLog.ValidateCoordinate(nameof(z), z);
                if (CcMessageLog.HasErrors) return false;
            }
            else
            {
                if (!IsValid || !CcMath.IsValidDouble(x) || !CcMath.IsValidDouble(y) || !CcMath.IsValidDouble(z)) return false;
            }
            Location = new CcPoint3d(x, y, z);
            // Runs only after Location has been replaced, so the update sees the new position.
            UpdateGeometry();
            return true;
        }
        public bool MoveTo(CcPoint3d newLocation)
        {
            if (CcMessageLog.Active)
            {
                if (!ValidateObject(nameof(MoveTo))) return false;
                CcMessageLog.Init(Id, ObjectType, nameof(MoveTo), null);
                CcMessageLog.ValidateCcPoint3d(nameof(newLocation), newLocation);
                if (CcMessageLog.HasErrors) return false;
            }
            else
            {
                if (!IsValid || !newLocation.IsValid) return false;
            }
            Location = newLocation;
            UpdateGeometry();
            return true;
        }
        /// <summary>
        /// Returns null when the point is invalid instead of copying a bad location.
        /// </summary>
        public CcPoint DuplicatePoint() => IsValid ? new CcPoint(this) : null;

        #region IGeometry
        internal override CcBrep CreateBrep()
        {
            // No brep is built for an invalid location, so callers get null.
            if (!Location.IsValid) return null;
            return new CcPointBrep(this);
        }
        public override bool UpdateBrep(CcBrep brep)
        {
            // Precondition: brep must be a CcPointBrep with an owner, otherwise the `as` cast
            // gives null and this line throws NullReferenceException.
            Location = (brep as CcPointBrep).PointOwner.Location;
            return true;
        }
        /// <summary>
        /// Gives a box of zero size at the location; the accurate flag makes no difference for a
        /// point.
        /// </summary>
        public override CcBoundingBox GetBoundingBox(bool accurate) => IsValid ? new CcBoundingBox(Location) : CcBoundingBox.Empty;
        #endregion

        #region IValidated
        protected override bool GetIsValid() => Location.IsValid;
        protected override void ValidateObject() => CcMessageLog.ValidateCcPoint3d(nameof(Location), Location);
        #endregion

        #region Text output

        /// <summary>
        /// Writes "vertex &lt;Id&gt;", the common T3d fields, then coordinates unless the vertex is
        /// fixed to a point, and finally " virtual" when flagged.
        /// </summary>
        public string T3dVertex()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("vertex {0}", Id);
            T3dStringCommon(sb);

            if (FixedGeometry == null || FixedGeometry.ObjectType != CcObjectType.Point)
            {
                string frmt = CcGlobals.InpCoordinatesFormat;
                if (FixedGeometry != null && FixedGeometry.ObjectType == CcObjectType.Surface && (FixedGeometry as CcSurface).T3dFaceType == T3dFaceType.Surface)
                {
                    CcSurface patchSurface = FixedGeometry as CcSurface;
                    // Non-NURBS surfaces are converted first, because the closest-parameter search
                    // works on the GShark NURBS form.
                    if (!(patchSurface is CcNurbsSurface)) patchSurface = (patchSurface as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);
                    (patchSurface as CcNurbsSurface).GetClosestParameter((GShark.Geometry.NurbsSurface)(patchSurface as CcNurbsSurface), Location, out var uv, out var tolerance);

                    // Only uv is written; the tolerance returned by the search is not used.
                    sb.AppendFormat(CultureInfo.InvariantCulture, " uv {0:" + frmt + "} {1:" + frmt + "}", uv.U, uv.V);
                }
                else
                {
                    sb.Append(" xyz ");
                    // Planar and axisymmetric models write X and Y only, and any other space mode
                    // also writes Z.
                    if (CcGlobals.SpaceMode == CcSpaceMode.Space2D || CcGlobals.SpaceMode == CcSpaceMode.Axisymmetric)
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:" + frmt + "} {1:" + frmt + "}", Location.X, Location.Y));
                    else
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:" + frmt + "} {1:" + frmt + "} {2:" + frmt + "}", Location.X, Location.Y, Location.Z));
                }
            }
            if (IsT3dVirtual) sb.Append(" virtual");

            return sb.ToString();
        }

        /// <summary>
        /// Always writes three coordinates, "&lt;Id&gt; xyz X Y Z", whatever the space mode.
        /// </summary>
        public string InpJoint()
        {
            string frmt = CcGlobals.InpCoordinatesFormat;

            return String.Format(CultureInfo.InvariantCulture, "{0} xyz {1:" + frmt + "} {2:" + frmt + "} {3:" + frmt + "}",
                Id,
                Location.X,
                Location.Y,
                Location.Z);
        }

        /// <summary>
        /// Only Space3D shows Z; every other mode prints X and Y.
        /// </summary>
        public override string ToString()
        {
            string frmt = CcGlobals.ViewCoordinatesFormat;
            if (CcGlobals.SpaceMode == CcSpaceMode.Space3D)
                return string.Format(CultureInfo.InvariantCulture, "Point ID={0} ({1:" + frmt + "}, {2:" + frmt + "}, {3:" + frmt + "})", Id, Location.X, Location.Y, Location.Z);
            return string.Format(CultureInfo.InvariantCulture, "Point ID={0} ({1:" + frmt + "}, {2:" + frmt + "})", Id, Location.X, Location.Y);
        }
        #endregion Text output 
    }
}
