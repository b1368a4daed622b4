/*
 * Keeps the points together with an index from each distinct location to the ids of the points
 * there, so that coincident and nearby points can be found. Both Add overrides and Remove update
 * the index only after the base call succeeds. Outside undo/redo and deserialization, they also
 * link or unlink the point with a layer. The index is not refreshed when a point's location
 * changes, so UpdateCoordinates or UpdateAllCoordinates must be called to resync it. The search
 * helpers return lists ordered by point id.
 */
namespace AtenaStudio.Preprocessor.Data.Collections
{
    using AtenaStudio.Preprocessor.GlobalParameters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor;
    using CALMENO.GeometryLibrary;
    using AtenaStudio.Localization;

    /// <summary>
    /// Class for collection of preprocessor points.
    /// </summary>
    [SerializeName("Points")]
    [ClassDisplayString("GmPoints", ResourceType = typeof(Collections))]
    public sealed class GmPointsCollection : PreprocessorCollection<GmPoint>, IGlobalParametricCollection
    {
        /// <summary>
        /// Several points may share one location, so each key holds a set of ids. The remove paths
        /// drop a key once its set is empty, and AddCoordinates never stores an empty set.
        /// </summary>
        private SortedDictionary<CcPoint3d, HashSet<int>> _coordinates = new SortedDictionary<CcPoint3d, HashSet<int>>();

        public GmPointsCollection() : base(CollectionDataTypes.GmPoint)
        {
        }

        /// <summary>
        /// The live dictionary is returned, so callers that change it bypass the syncing done by
        /// Add, Remove and Clear.
        /// </summary>
        public SortedDictionary<CcPoint3d, HashSet<int>> Coordinates
        {
            get => _coordinates;
        }

        /// <summary>
        /// Adds point to collection and creates one-to-one link to layer.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="enableUndo"></param>
        /// <returns></returns>
        public override int Add(GmPoint instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            // The demo-mode check runs before anything is stored, and a failure returns 0, the
            // same value the method returns for a point that was not added.
            if (!DataCenter.CheckDemoModeLimits(1)) { return 0; }

            int id = base.Add(instance, enableUndo, commandStamp);
            if (id != 0)
            {
                // Indexing runs only after base.Add reports a nonzero id, so a rejected point
                // never enters the coordinate index.
                AddCoordinates(instance);
                // The layer link is skipped while undo/redo or deserialization is running.
                // Otherwise the new point is attached to the active layer with the same
                // commandStamp.
                if (ActiveState.Layer is Layer layer && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }
            return id;
        }

        /// <summary>
        /// Adds point to collection (with a specific Id) and creates one-to-one link to layer.
        /// </summary>
        /// <param name="id">Point Id.</param>
        /// <param name="instance"></param>
        /// <param name="enableUndo"></param>
        /// <returns></returns>
        public override int Add(int id, GmPoint instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            if (!DataCenter.CheckDemoModeLimits(1)) { return 0; }

            int itemId = base.Add(id, instance, enableUndo, commandStamp);
            if (itemId != 0)
            {
                // As in the other overload, the index and the layer link are touched only when
                // base.Add returned a nonzero id.
                AddCoordinates(instance);
                if (ActiveState.Layer is Layer layer && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    layer.AddGmObject(instance, true, commandStamp);
                }
            }
            return itemId;
        }

        /// <summary>
        /// Removes a point from collection and removes corresponding link from layer.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="enableUndo"></param>
        /// <returns></returns>
        public override bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            // The point is read before base.Remove so that its Id, Location and Layer are still at
            // hand for cleaning up the index and the layer link.
            GmPoint instance = this[id];

            if (base.Remove(id, enableUndo, commandStamp))
            {
                RemoveCoordinates(instance);
                if (instance.Layer != null && !ActiveState.UndoRedoInProcess && !ActiveState.Deserializing)
                {
                    instance.Layer.RemoveGmObject(instance, false, commandStamp);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes all items from the points collection.
        /// </summary>
        public override void Clear()
        {
            // The index is emptied directly, in one step, alongside the items.
            _coordinates.Clear();
            base.Clear();
        }

        /// <summary>
        /// Adds all the supported serializable items types (instances, basic types has no constructor).
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            SerializableItemTypes.Clear();
            AddSerializableItemTypes(EntityDataTypesMap.Convert(GmObjectConstants.GetAvailableGmPointTypes()));
        }

        #region Helper Methods

        /// <summary>
        /// Example: adding point 3 and then point 7, both at (0,0,0), leaves that key mapped to {3,
        /// 7}. Adding the same id twice leaves the set unchanged, because it is a HashSet.
        /// </summary>
        private void AddCoordinates(GmPoint point)
        {
            // if the three coordinates already exist then we need to add it to the other points hash set
            if (_coordinates.ContainsKey(point.Location))
            {
                _coordinates[point.Location].Add(point.Id);
            }
            else // if it doesn't, then we need to add this location as a key to the dictionary and a set with this point id to the value
            {
                _coordinates.Add(point.Location, new HashSet<int>() { point.Id } );
            }
        }

        private void RemoveCoordinates(GmPoint point)
        {
            RemoveCoordinates(point.Id, point.Location);
        }

        /// <summary>
        /// A missing location is ignored. For example, removing 7 from {3, 7} keeps the key with
        /// {3}, and then removing 3 deletes the key.
        /// </summary>
        private void RemoveCoordinates(int id, CcPoint3d location)
        {
            if (!_coordinates.ContainsKey(location))
            {
                return;
            }

            if (_coordinates.TryGetValue(location, out HashSet<int> ids))
            {
                if (ids.Count == 0)
                {
                    _coordinates.Remove(location);
                    return;
                }

                ids.Remove(id);
                if (ids.Count == 0)
                {
                    _coordinates.Remove(location);
                }
            }
        }

        /// <summary>
        /// The old entry is found by searching every set for the id, not by location, because
        /// point.Location may already hold the new value. The point's id must already be in the
        /// index. The point is then re-added under its current location.
        /// </summary>
        public void UpdateCoordinates(GmPoint point)
        {
            // removing from dictionary
            var oldDictionaryItem = _coordinates.FirstOrDefault(pair => pair.Value.Contains(point.Id));
            oldDictionaryItem.Value.Remove(point.Id);

            // if the hashset doesn't have any item on it we remove it from the dictionary
            if (oldDictionaryItem.Value.Count == 0)
            {
                _coordinates.Remove(oldDictionaryItem.Key);
            }

            AddCoordinates(point);
        }

        /// <summary>
        /// Rebuilds the whole index from the current Location of every point, for use after many
        /// points have moved.
        /// </summary>
        public void UpdateAllCoordinates()
        {
            _coordinates.Clear();
            foreach (GmPoint point in this)
            {
                AddCoordinates(point);
            }
        }

        /// <summary>
        /// The match is exact under the dictionary's key comparison, with no tolerance. When
        /// several points share the location, the one returned is whichever id the HashSet
        /// enumerates first, which is not necessarily the lowest.
        /// </summary>
        public GmPoint FindIdenticalPoint(CcPoint3d point)
        {
            if (_coordinates.Count == 0)
            {
                return null;
            }

            if (_coordinates.ContainsKey(point))
            {
                //just return the first ID on the list
                var hashSetID = _coordinates[point].FirstOrDefault();
                return this[hashSetID];
            }

            return null;
        }

        /// <summary>
        /// Every distinct location is scanned, comparing squared distances, which rank points in
        /// the same order as true distances without a square root. On a tie the first key in sorted
        /// order wins, and the first id stored at that key is returned.
        /// </summary>
        public GmPoint FindClosestPoint(CcPoint3d point)
        {
            if (_coordinates.Count == 0)
            {
                return null;
            }

            CcPoint3d closestPoint = CcPoint3d.Unset;
            double minimalDistance = double.MaxValue;

            foreach (CcPoint3d coordinatePoint in _coordinates.Keys)
            {
                double distance = point.DistanceToSquared(coordinatePoint);
                if (distance < minimalDistance)
                {
                    minimalDistance = distance;
                    closestPoint = coordinatePoint;
                }
            }

            int hashSetId = _coordinates[closestPoint].FirstOrDefault();
            return this[hashSetId];
        }

        /// <summary>
        /// When the exact location exists, FindClosePoints returns only the points at that
        /// location, all at distance 0. Since the list is sorted by id and the comparison is a
        /// strict less-than, the lowest id is returned. In general, ties go to the lower id.
        /// </summary>
        public GmPoint FindClosestPoint(CcPoint3d point, double tolerance)
        {
            var closePoints = FindClosePoints(point, tolerance);
            if (closePoints == null)
            {
                return null;
            }

            if (closePoints.Count <= 1)
            {
                return closePoints.FirstOrDefault();
            }

            GmPoint closestPoint = null;
            double minimalDistance = double.MaxValue;
            foreach (var gmPoint in closePoints)
            {
                double distance = point.DistanceToSquared(gmPoint.Location);
                if (distance < minimalDistance)
                {
                    minimalDistance = distance;
                    closestPoint = gmPoint;
                }
            }
            return closestPoint;
        }

        /// <summary>
        /// The test is a box: X, Y and Z must each be within the tolerance. With origin (0,0,0) and
        /// tolerance 1, the point (0.9,0.9,0.9) is included although its distance is about 1.56.
        /// Null is returned when nothing is in range, or when the range holds a single location
        /// with a single id. The origin itself is left out by reference.
        /// </summary>
        public List<GmPoint> FindClosePoints(GmPoint originPoint, double tolerance)
        {
            double xLow = originPoint.X - tolerance;
            double xHigh = originPoint.X + tolerance;

            IEnumerable<KeyValuePair<CcPoint3d, HashSet<int>>> coordinateSubext = _coordinates.Where(p => p.Key.X >= xLow && p.Key.X <= xHigh);
            if (coordinateSubext.Count() == 0 || (coordinateSubext.Count() == 1 && coordinateSubext.First().Value.Count == 1))
            {
                return null;
            }

            IEnumerable<KeyValuePair<CcPoint3d, HashSet<int>>> closePoints = coordinateSubext.Where(p => Math.Abs(p.Key.Y - originPoint.Y) <= tolerance && Math.Abs(p.Key.Z - originPoint.Z) <= tolerance);
            if (closePoints.Count() == 0 || (closePoints.Count() == 1 && closePoints.First().Value.Count == 1))
            {
                return null;
            }

            List<GmPoint> gmList = new List<GmPoint>();
            foreach (KeyValuePair<CcPoint3d, HashSet<int>> coordinate in closePoints)
            {
                foreach (var id in coordinate.Value)
                {
                    GmPoint gmPoint = this[id];
                    if (gmPoint != originPoint)
                    {
                        gmList.Add(gmPoint);
                    }
                }
            }
            gmList.Sort(new GmPointsIdComparer());
            return gmList;
        }

        /// <summary>
        /// When the exact location exists, only the points at that location are returned and the
        /// tolerance is not used. Otherwise the same box test is applied, and an empty result comes
        /// back as null, not as an empty list.
        /// </summary>
        public List<GmPoint> FindClosePoints(CcPoint3d point, double tolerance)
        {
            if (_coordinates.ContainsKey(point))
            {
                return ClosePointsList(_coordinates.Where(p => p.Key == point));
            }
            else
            {
                double xLow = point.X - tolerance;
                double xHigh = point.X + tolerance;

                IEnumerable<KeyValuePair<CcPoint3d, HashSet<int>>> coordinateSubext = _coordinates.Where(p => p.Key.X >= xLow && p.Key.X <= xHigh);
                if (coordinateSubext == null || coordinateSubext.Count() == 0)
                {
                    return null;
                }

                IEnumerable<KeyValuePair<CcPoint3d, HashSet<int>>> closePoints = coordinateSubext.Where(p => Math.Abs(p.Key.Y - point.Y) <= tolerance && Math.Abs(p.Key.Z - point.Z) <= tolerance);
                return ClosePointsList(closePoints);
            }
        }

        /// <summary>
        /// Flattens every id under the matched locations into one list of points, sorted by
        /// ascending id. Null or empty input gives null.
        /// </summary>
        private List<GmPoint> ClosePointsList(IEnumerable<KeyValuePair<CcPoint3d, HashSet<int>>> closePoints)
        {
            if (closePoints == null || closePoints.Count() == 0)
            {
                return null;
            }

            List<GmPoint> gmList = new List<GmPoint>();
            foreach (KeyValuePair<CcPoint3d, HashSet<int>> coordinate in closePoints)
            {
                foreach (var id in coordinate.Value)
                {
                    GmPoint gmPoint = this[id];
                    gmList.Add(gmPoint);
                }
            }
            gmList.Sort(new GmPointsIdComparer());
            return gmList;
        }

        /// <summary>
        /// Updates all points with expression results.
        /// </summary>
        public void UpdateExpressionResults()
        {
            foreach (var item in this)
            {
                item.UpdateExpressionResults();
            }
        }

        //Class to compare two GmPoints just with their ID
        private class GmPointsIdComparer : IComparer<GmPoint>
        {
            /// <summary>
            /// Ordering by Id alone makes the search results independent of HashSet enumeration and
            /// key order.
            /// </summary>
            public int Compare(GmPoint p1, GmPoint p2)
            {
                return p1.Id.CompareTo(p2.Id);
            }
        }

        #endregion
    }
}
