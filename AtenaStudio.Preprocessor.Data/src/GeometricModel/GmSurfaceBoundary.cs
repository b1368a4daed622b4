/*
 * Wraps a geometry-library surface boundary and mirrors its edges and vertices as the
 * application's curve and point objects, found by Id in DataCenter.Instance. The constructor
 * stores the boundary and resolves these links at once. InsertEdge and RemoveEdge change the
 * mirrored edge list and the library's edge and orientation lists at the same index, so all three
 * stay aligned. They then have the library recompute its vertices and rebuild the local vertex
 * list from edge endpoints. Property-change notifications let bound views refresh.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Collections;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Collections.ObjectModel;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    public sealed class GmSurfaceBoundary : ObservableObject
    {
        /// <summary>
        /// These lists stay null until a lookup in LoadLinksFromCcGeometry succeeds.
        /// </summary>
        GmSurface _parentSurface;
        List<GmPoint> _vertices;
        List<GmSimpleCurve> _edges;

        public GmSurfaceBoundary(CcSurfaceBoundary boundary, GmSurface parentSurface)
        {
            CcSurfaceBoundary = boundary;
            _parentSurface = parentSurface;
            // Must come after CcSurfaceBoundary is assigned, because the lookup reads its Edges
            // and Vertices.
            LoadLinksFromCcGeometry();
        }


        public CcSurfaceBoundary CcSurfaceBoundary { get; private set; }
        public GmSurface ParentSurface { get => _parentSurface; }

        public List<GmPoint> Vertices { get => _vertices; }
        public List<GmSimpleCurve> Edges { get => _edges; }
        /// <summary>
        /// Position i holds the orientation of Edges[i].
        /// </summary>
        public ReadOnlyCollection<bool> EdgesOrientations { get => CcSurfaceBoundary.EdgesOrientations.AsReadOnly(); }
        public string EdgesOrientationsText
        {
            get
            {
                if (_edges != null)
                {
                    List<string> edgeStateList = new List<string>();
                    for (int i = 0; i < _edges.Count; i++)
                    {
                        // An edge with Id 5 and orientation true gives "5-1".
                        edgeStateList.Add($"{_edges[i].Id}-{(EdgesOrientations[i] ? "1" : "0")}");
                    }
                    return $"({edgeStateList.Count}): {edgeStateList.ToArray().ToStringSeparatedByComma()}";
                }

                return string.Format($"Unknown edges orientation");
            }
        }
        public string VerticesText { get => _vertices is null ? string.Empty : $"({_vertices.Count}): {_vertices.Select(v => v.Id).ToArray().ToStringSeparatedByComma()}"; }


        /// <summary>
        /// The same index is used in all three lists, which keeps them parallel.
        /// </summary>
        public void InsertEdge(int index, GmSimpleCurve curve, bool orientation)
        {
            Edges.Insert(index, curve);
            CcSurfaceBoundary.Edges.Insert(index, curve.CcSimpleCurve);
            CcSurfaceBoundary.EdgesOrientations.Insert(index, orientation);
            CcSurfaceBoundary.LoadVerticesFromEdges();

            UpdateGmVertices();
            RaisePropertyChanged(() => EdgesOrientationsText);
            RaisePropertyChanged(() => Edges);
        }
        public void RemoveEdge(GmSimpleCurve curve)
        {
            // The curve must be in Edges; otherwise IndexOf gives -1 and RemoveAt throws.
            int index = Edges.IndexOf(curve);
            Edges.RemoveAt(index);
            CcSurfaceBoundary.Edges.RemoveAt(index);
            CcSurfaceBoundary.EdgesOrientations.RemoveAt(index);
            CcSurfaceBoundary.LoadVerticesFromEdges();

            UpdateGmVertices();
            RaisePropertyChanged(() => EdgesOrientationsText);
            RaisePropertyChanged(() => Edges);
        }

        public void LoadLinksFromCcGeometry()
        {
            // If the lookup fails, _edges keeps its previous value, which is null right after
            // construction.
            if (FindHelper.TryFindEntities(CcSurfaceBoundary.Edges.Select(e => e.Id).ToArray(),
                                           DataCenter.Instance.GmCurves,
                                           out List<GmCurve> edges,
                                           MessageDisplayType.None))
            {
                // Only simple curves are kept.
                _edges = edges.OfType<GmSimpleCurve>().ToList();
            }

            if (FindHelper.TryFindEntities(CcSurfaceBoundary.Vertices.Select(v => v.Id).ToArray(),
                                           DataCenter.Instance.GmPoints,
                                           out List<GmPoint> vertices,
                                           MessageDisplayType.None))
            {
                _vertices = vertices;
            }

            RaisePropertyChanged(() => Vertices);
            RaisePropertyChanged(() => VerticesText);
            RaisePropertyChanged(() => Edges);
            RaisePropertyChanged(() => EdgesOrientations);
            RaisePropertyChanged(() => EdgesOrientationsText);

        }

        public void UpdateGmVertices()
        {
            if (_vertices == null)
                _vertices = new List<GmPoint>();
            _vertices.Clear();
            // With no edges, the vertex list stays empty and the method returns before raising
            // notifications.
            if (_edges.Count == 0)
            {
                return;
            }
            // The set drops shared endpoints, so a closed triangle of three edges gives three
            // vertices, not six.
            HashSet<GmPoint> v = new HashSet<GmPoint>();
            foreach (var item in Edges)
            {
                v.Add(item.StartPoint);
                v.Add(item.EndPoint);
            }

            // This assigns a new list object, so callers holding the old Vertices reference must
            // re-read it after the notification.
            _vertices = v.ToList();

            RaisePropertyChanged(() => Vertices);
            RaisePropertyChanged(() => VerticesText);
        }

    }
}
