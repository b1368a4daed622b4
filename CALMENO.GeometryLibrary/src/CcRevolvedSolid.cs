/*
 * Builds a solid by sweeping a base surface around an axis through an angle in radians. The public
 * Create overloads check their inputs and then either build the geometry from the stored base
 * surface, axis and angle, or adopt faces or a brep supplied by the caller. CreateBrep makes a
 * rotated copy of the base surface and shares one coinciding edge between the two. It then calls
 * TryCreateRevolvedFaces for the outer boundary and for each hole, linking matching vertices with
 * arcs and adding one side surface per edge. The transform overrides move the stored axis along
 * with the solid, so later rebuilds revolve about the moved axis.
 */
using GShark;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// The debugger view shows the number of faces in the outer boundary, which is the base
    /// surface, its rotated copy and the side surfaces.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Revolved solid Id = {Id}, Surfaces = {SolidBrep.OuterBoundary.Faces.Count}")]
    public sealed class CcRevolvedSolid : CcSolid
    {
        #region Class private methods
        /// <summary>
        /// Each new solid takes a fresh volume Id, so every creation path starts here.
        /// </summary>
        private CcRevolvedSolid() :
          base(CcGlobals.NewVolumeId())
        {
        }
        /// <summary>
        /// The base constructor copies the source solid, with or without holes, before the revolve
        /// parameters are taken over.
        /// </summary>
        private CcRevolvedSolid(CcRevolvedSolid other, bool copyHoles) :
          base(other, copyHoles)
        {
            // The base surface is taken from the copy's own brep rather than from other, relying
            // on it being face 0 as CreateBrep places it.
            BaseSurface = SolidBrep.OuterBoundary.Faces[0];
            AxisOfRevolution = other.AxisOfRevolution;
            Angle = other.Angle;
        }

        #endregion
        #region Class static methods (private - because Create methods return null for null surface argument).
        /// <summary>
        /// The properties must be set before CreateGeometry runs, because the geometry is derived
        /// from them.
        /// </summary>
        private static CcRevolvedSolid CreateSolid(CcSurface baseSurface, CcLine axisOfRevolution, double angleRadians)
        {
            CcRevolvedSolid result = new CcRevolvedSolid()
            {
                BaseSurface = baseSurface,
                AxisOfRevolution = axisOfRevolution,
                Angle = angleRadians
            };
            result.CreateGeometry();

            // A solid whose geometry did not come out valid is discarded, so callers receive null
            // instead of a half-built object.
            return result.IsValid ? result : null;
        }

        #endregion
        #region Class creation methods
        /// <summary>
        /// Revolves through a full turn. With logging active, problems are recorded in the message
        /// log and reported through HasErrors; otherwise plain checks return null silently.
        /// </summary>
        public static CcRevolvedSolid Create(CcSurface baseSurface, CcLine axisOfRevolution)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSolidType.Revolved, "Create", null);
                CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
                CcMessageLog.ValidateCcLine("axisOfRevolution", axisOfRevolution);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                if (baseSurface == null || !baseSurface.IsValid || !axisOfRevolution.IsValid)
                    return null;
            }

            // 2π is a full turn, so the rotated copy lands on the base surface itself.
            return CreateSolid(baseSurface, axisOfRevolution, 2 * Math.PI);
        }
        /// <summary>
        /// Like the full-turn overload, except that the caller's angle is checked as well.
        /// </summary>
        public static CcRevolvedSolid Create(CcSurface baseSurface, CcLine axisOfRevolution, double angleRadians)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSolidType.Revolved, "Create", null);
                CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
                CcMessageLog.ValidateCcLine("axisOfRevolution", axisOfRevolution);
                CcMessageLog.ValidateAngle("angleRadians", angleRadians);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                if (baseSurface == null || !baseSurface.IsValid || !axisOfRevolution.IsValid || !CcAngle.IsValid(angleRadians))
                    return null;
            }

            return CreateSolid(baseSurface, axisOfRevolution, angleRadians);
        }

        /// <summary>
        /// Adopts ready-made outer faces instead of building them, so CreateBrep is never called.
        /// Base surface, axis and angle are stored as given, and the only check made is that no
        /// face is null.
        /// </summary>
        public static CcRevolvedSolid Create(CcSurface[] outerSurfaces, CcSurface baseSurface, CcLine axisOfRevolution, double angle)
        {
            if (CcMessageLog.Active)
                CcMessageLog.Init(0, CcSurfaceType.Revolved, "Create", null);

            if (outerSurfaces.Any(c => c is null))
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError("Revolved solid cannot have null surface.");

                return null;
            }

            CcRevolvedSolid result = new CcRevolvedSolid();
            result.BaseSurface = baseSurface;
            result.AxisOfRevolution = axisOfRevolution;
            result.Angle = angle;

            // The faces are kept in the caller's order, and UpdateBrep reads BaseSurface to place
            // the centroid, so the properties above must already be set.
            CcSolidBrep brep = new CcSolidBrep(result);
            brep.SolidBrepType = CcSolidBrepType.Revolved;
            brep.OuterBoundary.Faces = outerSurfaces.ToList();

            if (!result.UpdateBrep(brep))
                return null;

            LinkGeometryWithBrep(result, brep);

            // Orientations are computed only after the brep is linked and its faces are final.
            brep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(brep.OuterBoundary.Faces);

            if (!CreateMeshAndBOData(result, CcSolidType.Revolved, "Create"))
                return null;

            FinishCreatingGeometryFromBrep(result, brep);

            return result;
        }

        /// <summary>
        /// Wraps a brep that has already been validated. It takes face 0 as the base surface, which
        /// matches the layout CreateBrep produces.
        /// </summary>
        internal static CcRevolvedSolid Create(CcSolidBrep brep, CcLine axisOrRevolution, double angle)
        {
            if (!ValidateBrep(brep, CcSolidType.Revolved, "Create"))
                return null;

            CcRevolvedSolid result = new CcRevolvedSolid();

            CcGeometryBase.LinkGeometryWithBrep(result, brep);

            result.BaseSurface = brep.OuterBoundary.Faces[0];
            result.AxisOfRevolution = axisOrRevolution;
            result.Angle = angle;

            if (!CreateMeshAndBOData(result, CcSolidType.Revolved, "Create"))
                return null;

            FinishCreatingGeometryFromBrep(result, brep);

            return result;
        }

        #endregion
        #region Class properties
        public CcSurface BaseSurface { get; internal set; }
        public CcLine AxisOfRevolution { get; internal set; }
        /// <summary>
        /// The sweep angle in radians, used both for the full rotation and, halved, for arc
        /// midpoints and the centroid.
        /// </summary>
        public double Angle { get; internal set; }

        public override CcSolidType SolidType
        {
            get { return CcSolidType.Revolved; }
        }

        /// <summary>
        /// Reports the solid as not faceted whatever the base surface is.
        /// </summary>
        public override bool IsFaceted
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region Class private methods
        /// <summary>
        /// Pairs vertex i of the base boundary with vertex i of the rotated boundary, so both must
        /// list vertices and edges in the same order, as a duplicated surface does. On failure, any
        /// faces already made stay in the output list for the caller to clean up.
        /// </summary>
        private bool TryCreateRevolvedFaces(CcSurfaceBoundary baseBoundary, CcSurfaceBoundary transBoundary, out List<CcSurface> faces)
        {
            faces = new List<CcSurface>();
            int n = baseBoundary.Edges.Count;

            // Create revolved curves.
            List<CcCircularArcCurve> revCrvs = new List<CcCircularArcCurve>(n);
            for (int i = 0; i < n; i++)
            {
                // Rotating the base vertex by half the angle gives the arc's middle point. For
                // Angle = π, a vertex at radius r is joined to its image by a half circle through
                // the quarter-turn point.
                CcPoint3d midPoint = baseBoundary.Vertices[i].Location;
                midPoint.Rotate(Angle / 2, AxisOfRevolution.Direction, AxisOfRevolution.Position);
                CcPoint baseVertex = baseBoundary.Vertices[i];
                CcPoint tranVertex = transBoundary.Vertices[i];

                CcCircularArcCurve revCrv;
                // A vertex on the axis does not move, so all three points coincide and a
                // three-point arc cannot be defined. The overload taking a vertex and an angle is
                // used instead.
                if (baseVertex.Location.EpsilonEquals(midPoint) && midPoint.EpsilonEquals(tranVertex.Location))
                    revCrv = CcCircularArcCurve.Create(baseVertex, Angle);
                else
                    revCrv = CcCircularArcCurve.Create(baseBoundary.Vertices[i], midPoint, transBoundary.Vertices[i]);
                if (revCrv is null)
                {
                    // Each arc made so far added itself as the last parent of its vertices. That
                    // link is removed, and only once when start and end are the same vertex, so
                    // failed attempts leave no dangling parents.
                    foreach (var item in revCrvs)
                    {
                        item.VertexAtStart.RemoveParent(item.VertexAtStart.Parents.Last());
                        if (!object.ReferenceEquals(item.VertexAtStart, item.VertexAtEnd))
                            item.VertexAtEnd.RemoveParent(item.VertexAtEnd.Parents.Last());
                    }

                    return false; // creation of revolved curve failed..
                }
                else
                    revCrvs.Add(revCrv);
            }

            // Create surfaces.
            for (int i = 0; i < n; i++)
            {
                // Wraps around so that the last edge pairs with arc 0; for n = 4, i = 3 gives next
                // = 0.
                int next = i < n - 1 ? i + 1 : 0;
                // When the edge does not end where arc next starts, it runs against the vertex
                // order. The curves are then listed so the loop still closes: edge, the arc at its
                // end, rotated edge, the arc at its start.
                bool flip = baseBoundary.Edges[i].VertexAtEnd != revCrvs[next].VertexAtStart;
                // An edge shared by both boundaries is the one CreateBrep merged. It sweeps no
                // area, so it gets no side surface.
                if (!object.ReferenceEquals(baseBoundary.Edges[i], transBoundary.Edges[i]))
                {
                    CcRevolvedSurface revSrf;
                    if (flip)
                        revSrf = CcRevolvedSurface.Create(new CcSimpleCurve[] { baseBoundary.Edges[i], revCrvs[i], transBoundary.Edges[i], revCrvs[next] }, AxisOfRevolution, Angle);
                    else
                        revSrf = CcRevolvedSurface.Create(new CcSimpleCurve[] { baseBoundary.Edges[i], revCrvs[next], transBoundary.Edges[i], revCrvs[i] }, AxisOfRevolution, Angle);
                    if (revSrf is null || !revSrf.IsValid)
                    {
                        foreach (CcCircularArcCurve item in revCrvs)
                        {
                            item.VertexAtStart.RemoveParent(item.VertexAtStart.Parents.Last());
                            if (!object.ReferenceEquals(item.VertexAtStart, item.VertexAtEnd))
                                item.VertexAtEnd.RemoveParent(item.VertexAtEnd.Parents.Last());
                        }

                        return false; // creation of revolved surface failed...
                    }
                    else
                    {
                        faces.Add(revSrf);
                    }
                }
            }

            return true;
        }

        #endregion
        #region Class method overrides
        public override bool ReplaceOuterBoundaryFace(CcSurface newSurface, int index, bool newOrientation)
        {
            // This must be checked before the base call, because afterwards the face at index is
            // already the new surface.
            bool isBaseSurface = ReferenceEquals(BaseSurface, SolidBrep.OuterBoundary.Faces[index]);
            if (!base.ReplaceOuterBoundaryFace(newSurface, index, newOrientation))
                return false;

            if (isBaseSurface)
                BaseSurface = newSurface;

            return true;
        }
        internal override CcBrep CreateBrep()
        {
            CcSolidBrep brep = new CcSolidBrep(this);
            // The rotated copy, with holes, becomes the closing face. The list keeps BaseSurface
            // first, which the other Create overload and the copy constructor rely on.
            CcSurface transSurface = BaseSurface.DuplicateSurface(true);
            transSurface.Rotate(Angle, AxisOfRevolution.Direction, AxisOfRevolution.Position);
            transSurface.Brep.SetResolved();
            brep.OuterBoundary.Faces = new List<CcSurface>() { BaseSurface, transSurface };

            // Finds the first base edge that coincides with an edge of the rotated copy, for
            // example a side lying on the axis, and makes the copy use the base edge. The break
            // ensures that only one edge is merged.
            int surfaceEdgeIndex = 0;
            bool found = false;
            foreach (var baseSurfaceEdge in BaseSurface.SurfaceBrep.OuterBoundary.Edges.ToArray())
            {
                foreach (var transSurfaceEdge in transSurface.SurfaceBrep.OuterBoundary.Edges.ToArray())
                {
                    if (baseSurfaceEdge.IsGeometricallySameAs(transSurfaceEdge, false))
                    {
                        // Curves that used the copy's vertices are moved onto the base edge's
                        // vertices, so that the arcs and edges meeting there share one vertex.
                        foreach (CcSimpleCurve item in transSurfaceEdge.VertexAtStart.Parents.OfType<CcSimpleCurve>().ToArray())
                        {
                            if (!ReferenceEquals(item, transSurfaceEdge))
                            {
                                if (ReferenceEquals(item.VertexAtStart, transSurfaceEdge.VertexAtStart))
                                    item.ReplaceStartPoint(baseSurfaceEdge.VertexAtStart, true, 0.0);
                                else
                                    item.ReplaceEndPoint(baseSurfaceEdge.VertexAtStart, true, 0.0);
                            }
                        }
                        foreach (CcSimpleCurve item in transSurfaceEdge.VertexAtEnd.Parents.OfType<CcSimpleCurve>().ToArray())
                        {
                            if (!ReferenceEquals(item, transSurfaceEdge))
                            {
                                if (ReferenceEquals(item.VertexAtStart, transSurfaceEdge.VertexAtEnd))
                                    item.ReplaceStartPoint(baseSurfaceEdge.VertexAtEnd, true, 0.0);
                                else
                                    item.ReplaceEndPoint(baseSurfaceEdge.VertexAtEnd, true, 0.0);
                            }
                        }
                        // The base edge's index is used on the copy, relying on the duplicate
                        // keeping the base surface's edge order. The base edge's orientation is
                        // kept as well.
                        transSurface.ReplaceOuterBoundaryEdge(baseSurfaceEdge, surfaceEdgeIndex, BaseSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[surfaceEdgeIndex]);
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;

                surfaceEdgeIndex += 1;
            }

            // Undoes the links made while building. For every face after the base surface, each
            // edge is detached from that face, and edges with a negative Id are also detached from
            // their vertices.
            Action removeRSurfaces = new Action(() =>
            {
                for (int i = 1; i < brep.OuterBoundary.Faces.Count; i++)
                {
                    CcSurface item = brep.OuterBoundary.Faces[i];
                    foreach (var edge in item.SurfaceBrep.OuterBoundary.Edges)
                    {
                        edge.RemoveParent(item);
                        if (edge.Id < 0)
                        {
                            edge.VertexAtStart.RemoveParent(edge);
                            edge.VertexAtEnd.RemoveParent(edge);
                        }
                    }
                }

                return;
            });

            // Create revolved surfaces for base and transformed boundaries.
            bool created = TryCreateRevolvedFaces(BaseSurface.SurfaceBrep.OuterBoundary, transSurface.SurfaceBrep.OuterBoundary, out var faces);
            // Partial faces are added even on failure, so removeRSurfaces also reaches the ones
            // that were made.
            brep.OuterBoundary.Faces.AddRange(faces);
            if (!created)
            {
                // Remove created revolved surfaces.
                removeRSurfaces();

                return null; // creation of revolved surface failed...
            }

            // Create revolved surfaces for holes.
            if (BaseSurface.HasHoleSurfaces)
            {
                // Holes are matched by position, assuming the rotated copy lists its hole surfaces
                // in the same order as the base surface.
                for (int i = 0; i < BaseSurface.HoleSurfaces.Count(); i++)
                {
                    bool holeCreated = TryCreateRevolvedFaces(BaseSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary, transSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary, out var holefaces);
                    brep.OuterBoundary.Faces.AddRange(holefaces);
                    if (!holeCreated)
                    {
                        // Remove created revolved surfaces.
                        removeRSurfaces();

                        return null; // creation of revolved surface failed..
                    }
                }
            }

            if (!UpdateBrep(brep))
            {
                // Remove created revolved surfaces.
                removeRSurfaces();

                return null;
            }
            // The brep type and face orientations are set only once the face list is complete.
            brep.SolidBrepType = CcSolidBrepType.Revolved;
            brep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(brep.OuterBoundary.Faces);

            return brep;
        }

        /// <summary>
        /// The base result is ignored and true is always returned. The centroid is the base surface
        /// centroid rotated by half the angle; for Angle = π/2 that is a rotation of π/4.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            base.UpdateBrep(brep);
            CcPoint3d centroid = BaseSurface.Centroid;
            centroid.Rotate(Angle / 2, AxisOfRevolution.Direction, AxisOfRevolution.Position);
            brep.Centroid = centroid;
            return true;
        }
        /// <summary>
        /// Invalid solids are not copied; null is returned instead.
        /// </summary>
        public override CcSolid DuplicateSolid(bool copyHoles)
        {
            return IsValid ? new CcRevolvedSolid(this, copyHoles) : null;
        }
        /// <summary>
        /// Returns null, so this type offers no brep-solid conversion.
        /// </summary>
        public override CcSolid ConvertToBrepSolid()
        {
            return null;
        }
        /// <summary>
        /// Validity depends only on the revolve parameters, not on the state of the brep.
        /// </summary>
        protected override bool GetIsValid()
        {
            return BaseSurface != null && BaseSurface.IsValid && AxisOfRevolution.IsValid && CcAngle.IsValid(Angle);
        }

        protected override void ValidateObject()
        {
            
        }

        /// <summary>
        /// After the base transform, the axis is turned by the same rotation. If that fails or
        /// gives an invalid axis, the stored axis is left as it was.
        /// </summary>
        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);
            CcLine axis = AxisOfRevolution;
            if (!axis.Rotate(angleRadians, rotationAxis, rotationCenter) || !axis.IsValid)
                return;

            AxisOfRevolution = axis;
        }
        /// <summary>
        /// Moves the axis by the same vector, keeping the old axis if the translation fails or is
        /// invalid.
        /// </summary>
        protected override void TranslateObject(CcVector3d translationVector)
        {
            base.TranslateObject(translationVector);
            CcLine axis = AxisOfRevolution;
            if (!axis.Translate(translationVector) || !axis.IsValid)
                return;

            AxisOfRevolution = axis;
        }
        /// <summary>
        /// Scales the axis about the same center, keeping the old axis on failure.
        /// </summary>
        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            base.ScaleObject(scaleCenter, scaleVector);
            CcLine axis = AxisOfRevolution;
            if (!axis.Scale(scaleCenter, scaleVector) || !axis.IsValid)
                return;

            AxisOfRevolution = axis;
        }
        /// <summary>
        /// Applies the same matrix to the axis, keeping the old axis on failure.
        /// </summary>
        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            base.TransformObject(ref tMatrix);
            CcLine axis = AxisOfRevolution;
            if (!axis.Transform(ref tMatrix) || !axis.IsValid)
                return;

            AxisOfRevolution = axis;
        }
        public override string ToString()
        {
            // The invariant culture gives the same decimal separator on every system.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Revolved solid ID={0} (base surface={1}, angle={2}, " +
              "axis position=({3}, {4}, {5}), axis direction=({6}, {7}, {8}))", Id, BaseSurface.Id, Angle,
              AxisOfRevolution.Position.X, AxisOfRevolution.Position.Y, AxisOfRevolution.Position.Z,
              AxisOfRevolution.Direction.X, AxisOfRevolution.Direction.Y, AxisOfRevolution.Direction.Z
            );
        }
        #endregion
    }
}
