/*
 * Holds geometric-model objects split by kind into six hash sets: points, curves, surfaces,
 * solids, 2D interfaces and 3D interfaces. AddGmObject and RemoveGmObject read an object's
 * GmObjectType tag to choose its set. AllGeometry walks the sets in that same order, and
 * EntitiesCount adds up their sizes. The sets are also exposed directly, so callers can edit them
 * without going through the routing methods.
 */
using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    public class GeometryGroup
    {
        /// <summary>
        /// Each set keeps an object at most once, by the element type's equality, so adding the
        /// same object twice still leaves a single entry.
        /// </summary>
        private HashSet<GmPoint> _points;
        private HashSet<GmCurve> _curves;
        private HashSet<GmSurface> _surfaces;
        private HashSet<GmSolid> _solids;
        private HashSet<GmInterface2d> _interfaces2d;
        private HashSet<GmInterface3d> _interfaces3d;

        public GeometryGroup()
        {
            _points = new HashSet<GmPoint>();
            _curves = new HashSet<GmCurve>();
            _surfaces = new HashSet<GmSurface>();
            _solids = new HashSet<GmSolid>();
            _interfaces2d = new HashSet<GmInterface2d>();
            _interfaces3d = new HashSet<GmInterface3d>();
            // Defaults to false; nothing in this class reads the flag, so it only carries a
            // setting for whoever uses the group.
            OnlyUnlockedGeometry = false;
        }

        public bool OnlyUnlockedGeometry { get; set; }
        /// <summary>
        /// Lazy iterator: items are produced only while the caller enumerates. Changing the set
        /// currently being walked makes the HashSet enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<GmObject> AllGeometry
        {
            get
            {
                foreach (GmPoint point in _points)
                {
                    yield return point;
                }
                foreach (GmCurve curve in _curves)
                {
                    yield return curve;
                }
                foreach (GmSurface surf in _surfaces)
                {
                    yield return surf;
                }
                foreach (GmSolid solid in _solids)
                {
                    yield return solid;
                }
                foreach (GmInterface2d interfaces2d in _interfaces2d)
                {
                    yield return interfaces2d;
                }
                foreach (GmInterface3d interfaces3d in _interfaces3d)
                {
                    yield return interfaces3d;
                }
            }
        }
        /// <summary>
        /// Returns the live set, not a copy, so adding or removing here changes the group directly
        /// and skips the switch in AddGmObject.
        /// </summary>
        public HashSet<GmPoint> Points { get { return _points; } }
        public HashSet<GmCurve> Curves { get { return _curves; } }
        public HashSet<GmSurface> Surfaces { get { return _surfaces; } }
        public HashSet<GmSolid> Solids { get { return _solids; } }
        public HashSet<GmInterface2d> Interfaces2d { get { return _interfaces2d; } }
        public HashSet<GmInterface3d> Interfaces3d { get { return _interfaces3d; } }
        /// <summary>
        /// Sums the six set sizes; for example, 4 points, 3 curves and 1 surface give 8.
        /// </summary>
        public int EntitiesCount
        {
            get
            {
                return _points.Count + _curves.Count + _surfaces.Count + _solids.Count +
                        _interfaces2d.Count + _interfaces3d.Count;
            }
        }

        /// <summary>
        /// Routes by the object's GmObjectType tag rather than its runtime class. A null argument
        /// fails when the tag is read, and any tag outside the six kinds throws
        /// NotImplementedException.
        /// </summary>
        public void AddGmObject(GmObject geometry)
        {
            switch (geometry.GmObjectType)
            {
                case GmObjectType.Point:
                    Points.Add(geometry as GmPoint);
                    break;
                case GmObjectType.Curve:
                    Curves.Add(geometry as GmCurve);
                    break;
                case GmObjectType.Surface:
                    Surfaces.Add(geometry as GmSurface);
                    break;
                case GmObjectType.Solid:
                    Solids.Add(geometry as GmSolid);
                    break;
                case GmObjectType.Interface2d:
                    Interfaces2d.Add(geometry as GmInterface2d);
                    break;
                case GmObjectType.Interface3d:
                    Interfaces3d.Add(geometry as GmInterface3d);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Mirrors AddGmObject's routing; removing an object that is not in the group changes
        /// nothing, because the false result of HashSet.Remove is ignored.
        /// </summary>
        public void RemoveGmObject(GmObject geometry)
        {
            switch (geometry.GmObjectType)
            {
                case GmObjectType.Point:
                    Points.Remove(geometry as GmPoint);
                    break;
                case GmObjectType.Curve:
                    Curves.Remove(geometry as GmCurve);
                    break;
                case GmObjectType.Surface:
                    Surfaces.Remove(geometry as GmSurface);
                    break;
                case GmObjectType.Solid:
                    Solids.Remove(geometry as GmSolid);
                    break;
                case GmObjectType.Interface2d:
                    Interfaces2d.Remove(geometry as GmInterface2d);
                    break;
                case GmObjectType.Interface3d:
                    Interfaces3d.Remove(geometry as GmInterface3d);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
