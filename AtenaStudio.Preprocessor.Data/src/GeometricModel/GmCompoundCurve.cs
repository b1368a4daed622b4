/*
 * Represents a curve made of ordered simple segment curves joined at segment vertices, kept in
 * step with a geometry-library compound curve. Create picks the Gm subclass from the library
 * curve's type, and LoadLinksFromCcGeometry builds SegmentVertices and SegmentCurves from that
 * library curve, reusing data-center entities by id and registering new ones. Serialize writes the
 * inner vertices and segments as nested XML, DeserializeFrom reads and registers them, and Link
 * then restores the end points and rebuilds the library geometry. On undo or redo, Link instead
 * fetches the segments back through ids captured by UpdateLinkIds or a WithLinkIds clone.
 * Subdivide and Decompose replace the compound curve with its parts and remove it from the data
 * center.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    [ClassDisplayString("Compound curve")]
    public abstract class GmCompoundCurve : GmCurve
    {
        /// <summary>
        /// Ids of the segment curves, captured by UpdateLinkIds or a WithLinkIds clone; during undo
        /// or redo, Link uses them to fetch the segment curves back from the data center.
        /// </summary>
        private int[] _dSegmentCurveLinkIds;

        /// <summary>
        /// Returns null for a null or invalid library curve and for any curve type other than the
        /// three handled; each case casts the curve to the matching library type.
        /// </summary>
        public static GmCompoundCurve Create(CcCompoundCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false)
        {
            if (curve == null || !curve.IsValid)
                return null;

            switch (curve.CurveType)
            {
                case CcCurveType.Polyline:
                    return new GmPolylineCurve(curve as CcPolylineCurve, name, stamp, convertBrep);
                case CcCurveType.Polycurve:
                    return new GmPolyCurve(curve as CcPolyCurve, name, stamp, convertBrep);
                case CcCurveType.RoundedPolyline:
                    return new GmRoundedPolylineCurve(curve as CcRoundedPolylineCurve, name, stamp, convertBrep);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Parameterless constructor used by the subclasses' private constructors, which
        /// DeserializeFromProject calls before filling the object from XML.
        /// </summary>
        protected GmCompoundCurve() { }

        public GmCompoundCurve(CcCompoundCurve compoundCurve, string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(compoundCurve, name, stamp, convertBrep)
        {
        }

        /// <summary>
        /// Copies the LCS display flag; with WithLinkIds it also records the source's segment curve
        /// ids, so the clone can relink to the same segments later.
        /// </summary>
        public GmCompoundCurve(GmCompoundCurve compoundCurve, CloneTypes cloneType) : base(compoundCurve, cloneType)
        {
            IsShownLCSs = compoundCurve.IsShownLCSs;

            if (cloneType == CloneTypes.WithLinkIds)
                _dSegmentCurveLinkIds =
                    compoundCurve.SegmentCurves.Select(c => c.Id).ToArray();
        }

        #region Properties

        public CcCompoundCurve CcCompoundCurve => CcGeometry as CcCompoundCurve;

        /// <summary>
        /// Ordered segment curves; null until LoadLinksFromCcGeometry or DeserializeFrom fills the
        /// list.
        /// </summary>
        public List<GmSimpleCurve> SegmentCurves { get; private set; }

        /// <summary>
        /// Vertices in order along the curve; after Link on load the list starts with StartPoint
        /// and ends with EndPoint, with the inner vertices between them.
        /// </summary>
        public List<GmPoint> SegmentVertices { get; private set; }

        // Get inner subdivision points within a compound curve. 
        public IEnumerable<GmPoint> InnerSegmentVertices => SegmentVertices.Except(new[] { StartPoint, EndPoint });

        public bool HasInvalidBeamVector => false;

        public bool HasBeamVector => false;

        public bool IsShownLCSs { get; set; }

        #endregion

        #region Methods

        public override IEnumerable<GmObject> GetHighestGeometryParents()
        {
            return null;
        }

        /// <summary>
        /// Collects the RBOs of the curve itself, of every segment curve and of each inner vertex;
        /// the start and end points are left out, and either list may be null.
        /// </summary>
        public override IEnumerable<RBO> GetAllRBOs()
        {
            foreach (RBO rbo in base.GetAllRBOs())
                yield return rbo;

            if (SegmentCurves != null)
            {
                foreach (GmSimpleCurve subCurve in SegmentCurves)
                    foreach (RBO rbo in subCurve.GetAllRBOs())
                        yield return rbo;
            }

            if (SegmentVertices != null)
            {
                foreach (GmPoint point in SegmentVertices)
                    if (point != StartPoint && point != EndPoint)
                        foreach (RBO rbo in point.GetAllRBOs())
                            yield return rbo;
            }
        }

        /// <summary>
        /// Saves each segment curve under the same stamp before the compound curve itself;
        /// SegmentCurves must be non-null here.
        /// </summary>
        public override void SaveToDataCenter(CommandStamp stamp)
        {
            foreach (GmSimpleCurve subCurve in SegmentCurves)
                subCurve.SaveToDataCenter(stamp);

            base.SaveToDataCenter(stamp);
        }

        /// <summary>
        /// Rebuilds both lists from the library curve, vertices first and then segments, and calls
        /// the base only after both are filled; undo is recorded only when a stamp is given.
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
        {
            // Update topology of segment vertices
            SegmentVertices = new List<GmPoint>();

            foreach (var segVertex in CcCompoundCurve.SegmentVertices)
            {
                // If cached id is actually new temporary id, create new vertex
                GmPoint gmVertex;
                if (segVertex.Id < 0)
                {
                    gmVertex = new GmPoint(segVertex);
                    DataCenter.Instance.GmPoints.Add(gmVertex, enableUndo: stamp != null, commandStamp: stamp);
                }

                // Else, reuse or update
                else if (FindHelper.TryFindEntity(
                    segVertex.Id, DataCenter.Instance.GmPoints, out gmVertex, errorDisplay: MessageDisplayType.None)
                    && stamp != null)
                    DataCenter.Instance.GmPoints.Save(gmVertex, stamp, true);

                // A non-negative id with no matching point leaves gmVertex null, so the vertex is
                // skipped and the list ends up shorter than the library's vertex list.
                if (gmVertex == null) continue;

                SegmentVertices.Add(gmVertex);

                // Hide all internal subdivision points in the SegmentVertices 
                if (segVertex != CcCompoundCurve.VertexAtStart && segVertex != CcCompoundCurve.VertexAtEnd)
                    gmVertex.IsVisibleInCollection = false;
            }

            // Update topology of segment curves
            SegmentCurves = new List<GmSimpleCurve>();
            foreach (var segCurve in CcCompoundCurve.SegmentCurves)
            {
                if (segCurve.Id < 0)
                {
                    // The segment curve is newly created and need to be assigned due to its new id
                    var newGmSegmentCurve = GmSimpleCurve.Create(segCurve, stamp: stamp);
                    // The new segment is tied to this compound curve before it is registered in
                    // the data center.
                    newGmSegmentCurve.SetParentCompoundCurve(this);
                    DataCenter.Instance.GmCurves.Add(newGmSegmentCurve, enableUndo: stamp != null, commandStamp: stamp);
                    SegmentCurves.Add(newGmSegmentCurve);
                    continue;
                }

                // The segment curve is supposed already to exist in datacenter
                if (FindHelper.TryFindEntity(
                    segCurve.Id, DataCenter.Instance.GmCurves, out GmCurve gmSegmentCurve, errorDisplay: MessageDisplayType.None))
                {
                    if (stamp != null)
                        DataCenter.Instance.GmCurves.Save(gmSegmentCurve, stamp, true);
                    SegmentCurves.Add(gmSegmentCurve as GmSimpleCurve);
                }
            }
            // The base link update runs last, after both lists have been rebuilt.
            base.LoadLinksFromCcGeometry(stamp, updateLinkIds);
        }

        public override void GetHigherGeometry(ref GeometryGroup group)
        {
        }

        /// <summary>
        /// Records undo state before any change, reverses the library curve, then resolves the new
        /// end points by their library vertex ids and returns false if either point is not in the
        /// data center. Both lists are reversed last so that their order follows the library curve;
        /// for example, segments A, B, C with vertices p0 to p3 become C, B, A with p3 to p0.
        /// </summary>
        public override bool Reverse(CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp, true);

            // Reverse Cc geometry
            CcCompoundCurve.Reverse();

            // Reverse Gm links
            if (!FindHelper.TryFindEntity(CcCurve.VertexAtStart.Id,
                DataCenter.Instance.GmPoints, out GmPoint newStartPoint, errorDisplay: MessageDisplayType.None))
                return false;

            if (!FindHelper.TryFindEntity(CcCurve.VertexAtEnd.Id,
                DataCenter.Instance.GmPoints, out GmPoint newEndPoint, errorDisplay: MessageDisplayType.None))
                return false;

            _startPoint = newStartPoint;
            _endPoint = newEndPoint;

            // Reverse others
            SegmentCurves.Reverse();
            SegmentVertices.Reverse();

            RaisePropertyChanged(() => StartPoint);
            RaisePropertyChanged(() => EndPoint);

            return true;
        }

        /// <summary>
        /// Turns the segments into standalone curves: each takes over the compound curve's element
        /// type when it has one and loses its parent link, and every segment vertex becomes
        /// visible. The compound curve then drops its element type, monitors and conditions,
        /// detaches from its end points and is removed from the data center, all under the stamp.
        /// </summary>
        public void Decompose(CommandStamp stamp)
        {
            // Fix exported segment curves
            foreach (GmSimpleCurve curve in SegmentCurves)
            {
                if (ElementType != null)
                    curve.SetElementType(ElementType, true, true, stamp);

                curve.SetParentCompoundCurve(null);
            }
            foreach (GmPoint point in SegmentVertices)
                point.IsVisibleInCollection = true;

            // Fix exported compound curve
            if (ElementType != null) SetElementType(null, true, true, stamp);
            // ToArray copies each collection first, because every removal changes the collection
            // being iterated.
            if (AmMonitors != null)
                foreach (AmMonitor monitor in AmMonitors.ToArray()) RemoveMonitor(monitor, crossLink: true, stamp: stamp);
            if (AmConditions != null)
                foreach (AmCondition condtion in AmConditions.ToArray()) RemoveCondition(condtion, crossLink: true, stamp: stamp);
            // Remove this condition from start and end points
            SegmentVertices.First().RemoveParentCurve(this, stamp);
            // On a closed curve the first and last vertex are the same point, so that point is
            // detached only once.
            if (SegmentVertices.First() != SegmentVertices.Last())
                SegmentVertices.Last().RemoveParentCurve(this, stamp);
            // Remove from datacenter
            DataCenter.Instance.GmCurves.Remove(Id, enableUndo: stamp != null, commandStamp: stamp);
        }

        /// <summary>
        /// Returns false with subGmCurves null if the predicate fails, and returns false if the
        /// topology split fails. On success it resolves links onto the new curves, reloads the
        /// end-point links, and removes the old segments, the old vertices and finally this curve,
        /// recording each removal for undo.
        /// </summary>
        public override bool Subdivide(CcSubdivisionParameters_Curves parameters, bool showBox, CommandStamp stamp, out List<GmCurve> subGmCurves)
        {
            subGmCurves = null;
            // Check predicate
            if (!GmObjectConstants.Curve_SubdividePredicate(this))
                return false;

            // Save self
            if (stamp != null && DataCenter.Instance.GmCurves.ContainsKey(Id))
                SaveToDataCenter(stamp);

            // Clear 
            if (CcMessageLog.Active) CcMessageLog.Init("Subdivide", null);

            // Create subcurves
            if (!TopologyModifier.SubdivideCurve(this, parameters, showBox, stamp, out subGmCurves))
                return false;

            // Update links
            TopologyModifier.ResolveLinksAfterSubdivision(this, subGmCurves, stamp);
            // When StartPoint and EndPoint are the same point, as on a closed curve, its links are
            // reloaded only once.
            StartPoint.LoadLinksFromCcGeometry(stamp);
            if (StartPoint != EndPoint)
                EndPoint.LoadLinksFromCcGeometry(stamp);

            // Remove obsolete vertices and subcurves
            foreach (GmSimpleCurve segCurve in SegmentCurves.ToArray())
                if (!subGmCurves.Any(s => (s is GmSimpleCurve && s == segCurve)
                    || (s is GmCompoundCurve && ((s as GmCompoundCurve).SegmentCurves.Contains(segCurve)))))
                    DataCenter.Instance.GmCurves.Remove(segCurve.Id, enableUndo: true, commandStamp: stamp);
            // A vertex is kept only if some resulting curve lists it in AllVertices. In the loop
            // above, a segment is kept only if it is itself one of the results or belongs to a
            // resulting compound curve.
            foreach (GmPoint segVertex in SegmentVertices.ToArray())
                if (!subGmCurves.Any(s => s.AllVertices.Contains(segVertex)))
                    DataCenter.Instance.GmPoints.Remove(segVertex.Id, enableUndo: true, commandStamp: stamp);

            // Remove this compound curve
            DataCenter.Instance.GmCurves.Remove(Id, enableUndo: true, commandStamp: stamp);
            return true;
        }

        public override string T3dString(bool useParams)
        {
            return null;
        }

        #endregion

        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            SuffixSerialization(writer);

            // A curve without segments writes neither element; DeserializeFrom then reports the
            // missing element and stops after the base part.
            if (SegmentCurves != null && SegmentCurves.Count != 0)
            {
                // The flag stays set while the nested points and segments are written and is
                // cleared afterwards.
                ActiveState.SerializingSegmentCurvesOrPoints = true;

                writer.WriteStartElement(nameof(SegmentVertices));
                // Only the inner vertices are written, because Link inserts StartPoint and appends
                // EndPoint again; for example, with 5 vertices, entries 1 to 3 are written. At
                // least two vertices are required.
                foreach (GmPoint point in SegmentVertices.GetRange(1, SegmentVertices.Count - 2))
                    point.Serialize(writer);
                writer.WriteEndElement();

                writer.WriteStartElement(nameof(SegmentCurves));
                foreach (GmSimpleCurve subcurve in SegmentCurves)
                    subcurve.Serialize(writer);
                writer.WriteEndElement();

                ActiveState.SerializingSegmentCurvesOrPoints = false;
            }
        }

        /// <summary>
        /// Reads the inner vertices before the segment curves and registers both in the data
        /// center. Each element is set as ActiveXElement while it is read and cleared afterwards.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // Deserialize geometry items - gmpoints at first
            var segmentVerticesElement = element.Element(nameof(SegmentVertices));
            // When an element is missing, it is reported and the method returns after the base
            // part, leaving both lists unset.
            if (segmentVerticesElement == null)
            {
                RegularMessages.ErrorNotFoundSerializeElementName(
                    element.Name.LocalName, nameof(SegmentVertices));
                return;
            }

            // Deserialize geometry items - gmcurves at second
            var segmentCurvesElement = element.Element(nameof(SegmentCurves));
            if (segmentCurvesElement == null)
            {
                RegularMessages.ErrorNotFoundSerializeElementName(
                    element.Name.LocalName, nameof(SegmentCurves));
                return;
            }

            SegmentVertices = new List<GmPoint>();
            bool needRefreshNextId = false;
            foreach (XElement elem in segmentVerticesElement.Elements())
            {
                ActiveState.ActiveXElement = elem;
                GmPoint gmPoint = GmPoint.DeserializeFromProject(elem);
                if (gmPoint != null)
                {
                    // A loaded id at or above NextId means the counter is behind, so it is
                    // refreshed once after the loop; for example, NextId 10 and a loaded point
                    // with id 12 lead to UpdateNextId.
                    if (gmPoint.Id >= DataCenter.Instance.GmPoints.NextId)
                        needRefreshNextId = true;

                    // Inner vertices are hidden, as LoadLinksFromCcGeometry also does. If the id
                    // is already registered, the data center keeps its existing entry, while the
                    // loaded object still goes into SegmentVertices.
                    gmPoint.IsVisibleInCollection = false;
                    if (!DataCenter.Instance.GmPoints.ContainsKey(gmPoint.Id))
                        DataCenter.Instance.GmPoints.Add(gmPoint.Id, gmPoint);

                    SegmentVertices.Add(gmPoint);
                }
                ActiveState.ActiveXElement = null;
            }
            if (needRefreshNextId)
                DataCenter.Instance.GmPoints.UpdateNextId();

            // then, gmcurves
            SegmentCurves = new List<GmSimpleCurve>();
            foreach (XElement elem in segmentCurvesElement.Elements())
            {
                ActiveState.ActiveXElement = elem;
                // The element name selects the curve type; an unknown name is reported and that
                // element is skipped.
                if (!DataCenter.Instance.GmCurves.SerializableItemTypes.TryGetValue(
                    elem.Name.LocalName, out Type itemType))
                {
                    RegularMessages.ErrorNotSupportedSerializeElementName(elem.Name.LocalName);
                    continue;
                }

                // Finds a public static DeserializeFromProject, including one declared on a base
                // type, and calls it with the element; the result must be a GmSimpleCurve for the
                // cast.
                var method = itemType.GetMethod("DeserializeFromProject",
                    System.Reflection.BindingFlags.FlattenHierarchy
                    | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                object[] parameters = new object[] { elem };

                var gmCurve = (GmSimpleCurve)method.Invoke(null, parameters);
                if (gmCurve != null)
                {
                    gmCurve.SetParentCompoundCurve(this);
                    DataCenter.Instance.GmCurves.Add(gmCurve.Id, gmCurve);
                    SegmentCurves.Add(gmCurve);
                }
            }

            ActiveState.ActiveXElement = null;
        }

        /// <summary>
        /// Has two paths. While deserializing, it links the loaded parts and rebuilds the library
        /// curve from the segments. During undo or redo with existing geometry, it refetches the
        /// segments by their stored ids and reattaches them.
        /// </summary>
        public override void Link()
        {
            base.Link();

            // Recreate Cc geometry from serialized items
            if (ActiveState.Deserializing && SegmentCurves != null)
            {
                ActiveState.LinkingSegmentCurvesVertices = true;

                // GetRange iterates over a copy, so the loop is not disturbed if SegmentCurves
                // changes while a segment links.
                foreach (GmSimpleCurve curve in SegmentCurves.GetRange(0, SegmentCurves.Count))
                    curve.Link();
                foreach (GmPoint pt in SegmentVertices)
                    pt.Link();

                ActiveState.LinkingSegmentCurvesVertices = false;

                // Insert and append so that the start vertex and end vertex are a part of the vertices
                SegmentVertices.Insert(0, StartPoint);
                SegmentVertices.Add(EndPoint);

                // Create cc geometry. Rounded curve is also created within the procedure.
                CcMessageLog.Init(Id, CcCurveType.Polycurve, "Link");
                // The library curve is rebuilt from the segments' simple curves, and any errors
                // are logged under this curve's id.
                CcCompoundCurve newCcCompoundCurve =
                    CcCompoundCurveCreator.Create(SegmentCurves.Select(c => c.CcSimpleCurve));

                // Replace cc geometry
                if (newCcCompoundCurve != null && GmObjectConstants.IsMeshInSpace(newCcCompoundCurve.Mesh))
                {
                    // Reached only when a curve was created and its mesh lies in space; otherwise
                    // CcGeometry is cleared. The new geometry takes this curve's id and layer, and
                    // vertices whose parent count differs from the library's reload their links.
                    CcGeometry = newCcCompoundCurve;
                    CcGeometry.Id = Id;
                    SetLayerToCcGeometry();

                    // Fix topology for all vertices
                    foreach (GmPoint vertex in SegmentVertices)
                        if (vertex.ParentCurves.Count() != vertex.CcPoint.Parents.Count)
                            vertex.LoadLinksFromCcGeometry(needToUpdateLinkIds: true);
                }
                else
                    CcGeometry = null;

                if (CcMessageLog.HasErrors)
                    MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the compound curve {Id}.", CcMessageLog.ErrorDetails());
            }

            // Rebuild links from Cc geometry on undo/redo
            else if (ActiveState.UndoRedoInProcess && CcGeometry != null)
            {
                // Segments found by the stored ids replace the library segments only when the
                // counts match, and the existing segment orientations are kept.
                bool segmentCurvesFound = FindHelper.TryFindEntities(
                    _dSegmentCurveLinkIds, DataCenter.Instance.GmCurves, out List<GmCurve> dcSegmentCurves);

                if (segmentCurvesFound)
                {
                    if (dcSegmentCurves.Count == CcCompoundCurve.SegmentCurves.Count)
                    {
                        CcCompoundCurve.ReplaceAllSegmentCurves(
                            dcSegmentCurves.OfType<GmSimpleCurve>().Select(c => c.CcSimpleCurve).ToList(),
                            CcCompoundCurve.SegmentOrientations);
                    }

                    // check points are in order
                    if (_startPoint.Location.EpsilonEquals(CcCurve.VertexAtStart.Location))
                        CcCurve.ReplaceEndPoints(_startPoint.CcPoint, _endPoint.CcPoint, true, 0);
                    else
                        CcCurve.ReplaceEndPoints(_endPoint.CcPoint, _startPoint.CcPoint, true, 0);

                    // The end points were reattached above in the orientation that matches the
                    // library start vertex; links are now reloaded from the library geometry.
                    LoadLinksFromCcGeometry(updateLinkIds: true);
                }
            }

            // Runs on every path, including when neither branch applies.
            UpdateProperties(RBO == null);
        }

        /// <summary>
        /// Refreshes the stored segment ids from the current list and cascades the update to each
        /// segment, so a later undo or redo relinks the segments present now.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            _dSegmentCurveLinkIds = SegmentCurves.Select(c => c.Id).ToArray();
            foreach (GmSimpleCurve curve in SegmentCurves)
                curve.UpdateLinkIds();
        }

        #endregion
    }
}
