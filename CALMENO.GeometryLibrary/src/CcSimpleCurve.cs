/*
 * Base for curves made of one parametric piece, supplying shared behaviour on top of a few
 * abstract primitives: tangent, normal, reversal, NURBS conversion and approximation.
 * Default-tolerance overloads forward to the abstract ones with values from CcSettings, and
 * normalized-parameter helpers map [0, 1] linearly onto Domain. Beam data lives in BeamProperties;
 * every path that sets or transforms it runs CreateBeamData, which validates VectorV3 before
 * CreateLCSs builds the local systems. Reverse flips the curve, then FinishReversing repairs
 * parent surfaces and solids. The T3d methods write the curve as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Class representing Simple curve - a single NURBS curve
    /// </summary>
    public abstract class CcSimpleCurve : CcCurve
    {
        public abstract int ApproximationSegmentsCount(SmoothingQuality smoothingQuality);

        public abstract CcPoint3d[] Approximate(int numSegments, bool reversed = false);

        internal abstract Vector3h[] Normals3h(int numSegments);

        public abstract int T3dDegree { get; internal set; }
        public abstract bool IsInPlane(CcPlane testPlane, double tolerance);
        public abstract bool IsPlanar(double tolerance);

        protected abstract void DoReverse();

        public abstract bool TryGetPlane(out CcPlane plane, double tolerance);

        public abstract bool IsArc(double tolerance);

        public abstract bool IsLinear(double tolerance);

        public abstract CcVector3d NormalAt(double t);

        public abstract CcVector3d TangentAt(double t);

        public abstract CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints);

        protected abstract void CreateLCSs(CcBeam1dProperties beamProperties);

        /// <summary>
        /// Uses the global smoothing quality from CcSettings.
        /// </summary>
        public virtual int ApproximationSegmentsCount()
        {
            return ApproximationSegmentsCount(CcSettings.SmoothingQuality);
        }

        public virtual CcPoint3d[] Approximate(SmoothingQuality smoothingQuality, bool reversed = false)
        {
            return Approximate(ApproximationSegmentsCount(smoothingQuality), reversed);
        }

        internal virtual Vector3h[] Normals3h(SmoothingQuality smoothingQuality)
        {
            return Normals3h(ApproximationSegmentsCount(smoothingQuality));
        }

        /// <summary>
        /// Returns division points in the order set by orientation. The first and last entries are
        /// the curve's own end vertices with their ids, and interior points get fresh ids from
        /// InpExport.NewVertexId. With neither maxSegmentLength nor maxSegmentsAngle set, only the
        /// two end vertices are returned.
        /// </summary>
        public override List<(int, CcPoint3d)> ApproximateReinforcement(
            bool orientation,
            double minSegmentLength,
            double? maxSegmentLength,
            double? maxSegmentsAngle)
        {
            // The cached Length is used when set; GetLength runs only when Length is NaN.
            var len = double.IsNaN(Length) ? GetLength() : Length;
            var limitedByMaxSegmentLength = maxSegmentLength.HasValue;
            var limitedByMaxSegmentsAngle = maxSegmentsAngle.HasValue;
            var resultLocations = new List<(int, CcPoint3d)>();

            // Steps t by minSegmentLength across (0, len), forward from minSegmentLength or
            // backward from len - minSegmentLength. With len 10 and min 2, the candidates are t =
            // 2, 4, 6, 8 forward and 8, 6, 4, 2 backward. Each t becomes t / len, which the
            // normalized helpers map linearly onto Domain, not by arc length.
            void AddElements(bool reversed)
            {
                // dir is the reference for the angle rule. It starts as the tangent at the end the
                // walk begins from and becomes the tangent at each newly placed point.
                var dir = reversed? TangentAtEnd : TangentAtStart;
                var actualLength = 0.0;
                var startPoint = reversed
                    ? len - minSegmentLength
                    : minSegmentLength;
                Predicate<double> assertLength = d => reversed
                    ? d > 0
                    : d < len;
                var minSegmentLen = reversed
                    ? -minSegmentLength
                    : minSegmentLength;
                // The loop ends only for a positive minSegmentLength; zero or a negative step
                // keeps t inside the range forever.
                for (var t = startPoint; assertLength(t); t += minSegmentLen)
                {
                    // actualLength is the run since the last placed point, counted in steps of
                    // minSegmentLength.
                    actualLength += minSegmentLength;

                    // The maximum length takes precedence over the angle rule. The point is placed
                    // at the start of the current run plus maxSegmentLength. For example, with min
                    // 1, max 2.5 and len 10, the first hit is at t=3, giving (3 - 3 + 2.5)/10
                    // = 0.25.
                    if (limitedByMaxSegmentLength && actualLength > maxSegmentLength)
                    {
                        var normalizedT = reversed
                            ? (t + actualLength - (double)maxSegmentLength) / len
                            : (t - actualLength + (double)maxSegmentLength) / len;
                        var nPt = PointAtNormalized(normalizedT);
                        dir = TangentAtNormalized(normalizedT);
                        var vxId = InpExport.NewVertexId();
                        resultLocations.Add((vxId, nPt));
                        // The next run starts at the new point, which lies behind t.
                        actualLength -= (double)maxSegmentLength;
                    }
                    else if (limitedByMaxSegmentsAngle)
                    {
                        // The angle rule is tried only when the length rule did not fire at this
                        // t. A point is placed at t itself once the tangent has turned more than
                        // maxSegmentsAngle from dir, and the run restarts at zero.
                        var normalizedT = t / len;
                        var tangent = TangentAtNormalized(normalizedT);
                        var angle = CcVector3d.Angle(dir, tangent);
                        if (angle > maxSegmentsAngle)
                        {
                            var nPt = PointAtNormalized(normalizedT);
                            var vxId = InpExport.NewVertexId();
                            resultLocations.Add((vxId, nPt));
                            actualLength = 0.0;
                            dir = tangent;
                        }
                    }
                }
            }

            // With orientation false the walk starts at VertexAtEnd, so the list runs from end to
            // start.
            if (orientation)
            {
                resultLocations.Add((VertexAtStart.Id, VertexAtStart.Location));
                AddElements(false);
                resultLocations.Add((VertexAtEnd.Id, VertexAtEnd.Location));
            }
            else
            {
                resultLocations.Add((VertexAtEnd.Id, VertexAtEnd.Location));
                AddElements(true);
                resultLocations.Add((VertexAtStart.Id, VertexAtStart.Location));
            }

            return resultLocations;
        }

        #region Constructors

        /// <summary>
        /// Creates new instance
        /// </summary>
        /// <param name="startVertex">object of startVertex start <see cref="CcVertex"/></param>
        /// <param name="endVertex">object of startVertex end <see cref="CcVertex"/></param>
        /// <param name="id">Id of the curve</param>
        private CcSimpleCurve(CcPoint startVertex, CcPoint endVertex, int id)
            : base(startVertex, endVertex, id)
        {
        }

        /// <summary>
        /// A null params array passes null on, which leaves the parents unset.
        /// </summary>
        protected CcSimpleCurve(CcPoint startVertex, CcPoint endVertex, int id, params CcGeometryBase[] parentSurfacesIds)
            : this(startVertex, endVertex, id, parentSurfacesIds?.ToList())
        { }

        protected CcSimpleCurve(CcPoint startVertex, CcPoint endVertex, int id, IEnumerable<CcGeometryBase> parentSurfacesIds)
            : this(startVertex, endVertex, id)
        {
            // Parents are set only for a non-null, non-empty collection; duplicates collapse in
            // the HashSet.
            if (parentSurfacesIds != null
                && parentSurfacesIds.Count() > 0)
            {
                SetParents(new HashSet<CcGeometryBase>(parentSurfacesIds));
            }
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="curve">Copied curve</param>
        protected CcSimpleCurve(CcSimpleCurve curve) : base(curve)
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the ordinal number of parametric directions.
        /// </summary>
        public virtual int Order => Degree + 1;
        public virtual bool IsDegenerate => false;
        public virtual bool IsLine => false;

        /// <summary>
        /// Gets value whether curve is edge of the surface
        /// </summary>
        public bool IsEdge
        {
            // True when the curve has at least one parent.
            get { return Parents != null && Parents.Count > 0; }
        }

        public CcInterface2d ParentInterface { get; set; }
        public override CcPoint3d PointAtEnd
        {
            // Evaluates the curve at Domain.T1 rather than reading VertexAtEnd.Location, so it
            // reports the geometry itself.
            get { return PointAt(Domain.T1); }
        }
        public virtual CcPoint3d PointAtMid => PointAt(Domain.Mid);

        public override CcPoint3d PointAtStart
        {
            get { return PointAt(Domain.T0); }
        }
        
        public override CcVector3d TangentAtEnd => TangentAt(Domain.T1);

        public virtual CcVector3d TangentAtMid => TangentAt(Domain.Mid);
        
        public override CcVector3d TangentAtStart => TangentAt(Domain.T0);

        public virtual CcBeam1dProperties BeamProperties { get; protected set; }
        public bool IsBeam => BeamProperties != null && BeamProperties.IsValid;
        #endregion // Properties

        /// <summary>
        /// Rotates VectorV3 only when it is set, then rebuilds the beam data; LCS origins are not
        /// moved by a rotation here. Nothing happens without a beam or an LCS list.
        /// </summary>
        protected override void RotateShellBeamProperties(double angleRadians, CcVector3d rotationAxis)
        {
            if (BeamProperties == null || BeamProperties.LCSs == null)
                return;

            if (!BeamProperties.VectorV3.IsUnset)
            {
                var vector = BeamProperties.VectorV3;
                vector.Rotate(angleRadians, rotationAxis);
                BeamProperties.VectorV3 = vector;
            }

            CreateBeamData(BeamProperties);
        }

        protected override void ScaleShellBeamProperties(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (BeamProperties == null || BeamProperties.LCSs == null)
                return;

            foreach (var lcs in BeamProperties.LCSs)
            {
                // Each origin is read into a local, changed and written back, so the change
                // reaches the LCS even if Origin returns a copy. CreateBeamData then revalidates
                // VectorV3 and rebuilds the LCSs.
                var tempOrigin = lcs.Origin;
                tempOrigin.Scale(scaleCenter, scaleVector);
                lcs.Origin = tempOrigin;
            }

            CreateBeamData(BeamProperties);
        }

        protected override void TranslateShellBeamProperties(CcVector3d translationVector)
        {
            if (BeamProperties == null || BeamProperties.LCSs == null)
                return;

            foreach (var lcs in BeamProperties.LCSs)
            {
                // Moves each origin through a local in the same way as scaling, then rebuilds the
                // beam data.
                var origin = lcs.Origin;
                origin.Translate(ref translationVector);
                lcs.Origin = origin;
            }

            CreateBeamData(BeamProperties);
        }

        protected override void TransformShellBeamProperties(ref CcTMatrix tMatrix)
        {
            if (BeamProperties == null || BeamProperties.LCSs == null)
                return;

            foreach (var lcs in BeamProperties.LCSs)
            {
                // Transforms each origin through a local, then rebuilds the beam data.
                var origin = lcs.Origin;
                origin.Transform(ref tMatrix);
                lcs.Origin = origin;
            }

            CreateBeamData(BeamProperties);
        }

        /// <summary>
        /// Compares how the two curves' ends pair up. d1 matches start to start and end to end, d2
        /// crosses them, and the smaller sum wins, with a tie counting as the same orientation. For
        /// this curve from (0,0,0) to (1,0,0) and curve from (1,0,0) to (0,0,0), d1 = 2 and d2 = 0,
        /// so the result is false with minimum 0.
        /// </summary>
        public bool HasSameOrientationAs(CcCurve curve, out double minDistanceBetweenEndPoints)
        {
            double d1, d2;
            // A closed curve starts and ends at one point, so the start point and the centroid
            // serve as the two references. These sums are of squared distances, so
            // minDistanceBetweenEndPoints is a squared value in this case only.
            if (curve.IsClosed && this.IsClosed)
            {
                var edge1P0 = VertexAtStart.Location;
                var edge1Centroid = Centroid;
                var edge2P0 = curve.VertexAtStart.Location;
                var edge2Centroid = curve.Centroid;
                d1 = (edge1P0 - edge2P0).SquareLength +
                     (edge1Centroid - edge2Centroid).SquareLength;
                d2 = (edge1P0 - edge2Centroid).SquareLength +
                     (edge1Centroid - edge2P0).SquareLength;
                minDistanceBetweenEndPoints = Math.Min(d1, d2);
                return d1 <= d2;
            }
            var d11 = CcPoint3d.Distance(this.VertexAtStart.Location, curve.VertexAtStart.Location);
            var d12 = CcPoint3d.Distance(this.VertexAtEnd.Location, curve.VertexAtEnd.Location);
            var d21 = CcPoint3d.Distance(this.VertexAtStart.Location, curve.VertexAtEnd.Location);
            var d22 = CcPoint3d.Distance(this.VertexAtEnd.Location, curve.VertexAtStart.Location);
            d1 = d11 + d12;
            d2 = d21 + d22;
            minDistanceBetweenEndPoints = Math.Min(d1, d2);
            return d1 <= d2;
        }

        /// <summary>
        /// Checks whether curve lies in plane with default tolerance
        /// </summary>
        /// <param name="testPlane">plane against which a curve lies will be tested, can be <see cref="CcPlane.Unset"/></param>
        public bool IsInPlane(CcPlane testPlane)
        {
            return IsInPlane(testPlane, CcSettings.PlanarityTolerance);
        }

        /// <summary>
        /// Checks whether a curve is planar with default tolerance
        /// </summary>
        public bool IsPlanar()
        {
            return IsPlanar(CcSettings.PlanarityTolerance);
        }

        /// <summary>
        /// Checks whether length of curve is shorter than specified tolerance (<see cref="CcSettings.CoordinateTolerance"/>)
        /// </summary>
        /// <returns>Returns <c>true</c> if length of curve is shorter than specified tolerance, otherwise <c>false</c>.</returns>
        public bool IsShort()
        {
            return IsShort(CcSettings.CoordinateTolerance);
        }

        /// <summary>
        /// Checks whether length of curve is shorter than specified tolerance
        /// </summary>
        /// <param name="tolerance">Tolerance to which the length of curve will be compared</param>
        /// <returns>Returns <c>true</c> if length of curve is shorter than specified tolerance, otherwise <c>false</c>.</returns>
        public bool IsShort(double tolerance)
        {
            // Reads the Length property rather than recomputing the length.
            return Length <= tolerance;
        }
        
        /// <summary>
        /// Checks whether curve is tiny
        /// </summary>
        /// <returns>True if curve is shorter than some small number, otherwise false</returns>
        public virtual bool IsTiny()
        {
            return IsTiny(CcSettings.CoordinateTolerance);
        }

        /// <summary>
        /// Checks whether curve is tiny
        /// </summary>
        /// <param name="tolerance">Tolerance to evaluate tiny curves</param>
        /// <returns>True if curve is shorter than some small number, otherwise false</returns>
        public virtual bool IsTiny(double tolerance)
        {
            // Only the end points are compared, so a curve whose ends coincide counts as tiny
            // whatever its length.
            return PointAtStart.EpsilonEquals(PointAtEnd, tolerance);
        }

        /// <summary>
        /// Reverses curve. End and start vertices are swapped
        /// </summary>
        public override void Reverse()
        {
            // DoReverse flips the parametrization first; FinishReversing then swaps the vertices
            // and updates the geometry to match it.
            DoReverse();

            FinishReversing();
        }

        protected void FinishReversing()
        {
            SwapVertices();
            UpdateGeometry();

            // For each parent surface, the surface or hole surface whose outer boundary holds this
            // edge gets its edges re-sorted and its geometry rebuilt. If its normal then points
            // the opposite way, that face's orientation flag is toggled in every parent solid
            // listing it, so the solid keeps its sense.
            if (Parents.Count > 0)
            {
                var solidsToUpdate = new List<CcSolid>();
                foreach (CcSurface surface in Parents.OfType<CcSurface>())
                {
                    CcSurface surfaceContainingReversedEdge = null;
                    if (surface.SurfaceBrep.OuterBoundary.Edges.Contains(this))
                    {
                        surfaceContainingReversedEdge = surface;
                    }
                    else if (surface.HasHoleSurfaces)
                    {
                        foreach (var holeSurface in surface.HoleSurfaces)
                        {
                            if (holeSurface.SurfaceBrep.OuterBoundary.Edges.Contains(this))
                            {
                                surfaceContainingReversedEdge = holeSurface;
                                break;
                            }
                        }
                    }

                    if (surfaceContainingReversedEdge != null)
                    {
                        var normalVectorBeforeReversing = surfaceContainingReversedEdge.NormalAtCentroid;
                        surfaceContainingReversedEdge.SurfaceBrep.OuterBoundary.SortEdges();
                        surfaceContainingReversedEdge.UpdateGeometry();
                        var normalVectorAfterReversing = surfaceContainingReversedEdge.NormalAtCentroid;

                        // An angle above pi minus AngleTolerance means the normal flipped; a
                        // smaller change leaves solid face orientations alone.
                        if (CcVector3d.Angle(normalVectorBeforeReversing, normalVectorAfterReversing) >
                            Math.PI - CcSettings.AngleTolerance)
                        {
                            foreach (var solid in surfaceContainingReversedEdge.Parents.OfType<CcSolid>())
                            {
                                var index = solid.SolidBrep.OuterBoundary.Faces.IndexOf(surfaceContainingReversedEdge);
                                if (index >= 0)
                                {
                                    solid.SolidBrep.OuterBoundary.FacesOrientations[index] =
                                        !solid.SolidBrep.OuterBoundary.FacesOrientations[index];
                                }
                            }
                        }

                        solidsToUpdate.AddRange(surfaceContainingReversedEdge.Parents.OfType<CcSolid>());
                    }
                }

                // Distinct runs each solid's brep update once, even when several of its surfaces
                // held the edge.
                foreach (var solid in solidsToUpdate.Distinct())
                {
                    solid.UpdateBrep(solid.SolidBrep);
                }
            }
        }

        /// <summary>
        /// Try getting a plane in which geometry lies
        /// </summary>
        /// <returns>True if the geometry has its plane, otherwise false</returns>
        public bool TryGetPlane(out CcPlane plane)
        {
            return TryGetPlane(out plane, CcSettings.PlanarityTolerance);
        }

        public bool IsArc() => IsArc(CcSettings.ZeroTolerance);

        public bool IsLinear() => IsLinear(CcSettings.ZeroTolerance);

        /// <summary>
        /// Maps a normalized parameter onto Domain: with Domain [2, 6], 0.25 gives t = 3. Values
        /// outside [0, 1] give Unset instead of extrapolating.
        /// </summary>
        public CcVector3d NormalAtNormalized(double tNormalized)
        {
            if (tNormalized < 0 || tNormalized > 1)
                return CcVector3d.Unset;

            var t = Domain.T0 + Domain.Length * tNormalized;
            return NormalAt(t);
        }

        public CcPoint3d PointAtNormalized(double tNormalized)
        {
            if (tNormalized < 0 || tNormalized > 1)
                return CcPoint3d.Unset;

            var t = Domain.T0 + Domain.Length * tNormalized;
            return PointAt(t);
        }

        public CcVector3d TangentAtNormalized(double tNormalized)
        {
            if (tNormalized < 0 || tNormalized > 1)
                return CcVector3d.Unset;

            var t = Domain.T0 + Domain.Length * tNormalized;
            return TangentAt(t);
        }

        public override double GetLength()
        {
            return GetLength(CcSettings.FractionalTolerance);
        }

        public override double GetLength(double fractionalTolerance)
        {
            // Length comes from the NURBS form; a curve that is not already a CcNurbsCurve is
            // converted on each call.
            var nurbs = this as CcNurbsCurve ?? ToCcNurbsCurve(createNewEndPoints: true);
            return nurbs.Length;
        }

        /// <summary>
        /// Returns null without a valid beam or without LCSs. The X axis follows the tangent,
        /// negated when the beam orientation is reversed, and VectorV3 gives the Z direction. For
        /// straight curves the start tangent is used at every t.
        /// </summary>
        public override CcCoordinateSystem CreateBeamLCSAt(double t)
        {
            if (!IsBeam || BeamProperties.LCSs == null)
                return null;

            if (IsLine || IsLinear())
            {
                var dir = BeamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart;

                return CcCoordinateSystem.CreateFromXZ(PointAt(t), dir, BeamProperties.VectorV3);
            }

            return CcCoordinateSystem.CreateFromXZ(PointAt(t),
                BeamProperties.OrientationReversed ? -this.TangentAt(t) : this.TangentAt(t),
                BeamProperties.VectorV3);
        }

        /// <summary>
        /// Rejects normalizedT outside [0, 1] before the beam check, then maps it as t = T0 +
        /// Length * normalizedT and builds the system as CreateBeamLCSAt does.
        /// </summary>
        public override CcCoordinateSystem CreateBeamLCSAtNormalizedT(double normalizedT)
        {
            if (normalizedT < 0 || normalizedT > 1)
                return null;

            if (!IsBeam || BeamProperties.LCSs == null)
                return null;

            var t = Domain.Length * normalizedT + Domain.T0;

            if (IsLine || IsLinear())
            {
                var dir = BeamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart;

                return CcCoordinateSystem.CreateFromXZ(PointAt(t), dir, BeamProperties.VectorV3);
            }

            return CcCoordinateSystem.CreateFromXZ(PointAt(t),
                BeamProperties.OrientationReversed ? -this.TangentAt(t) : this.TangentAt(t),
                BeamProperties.VectorV3);
        }

        /// <summary>
        /// Order matters: VectorV3 is validated and IsValid set before CreateLCSs builds the local
        /// systems.
        /// </summary>
        protected void CreateBeamData(CcBeam1dProperties beamProperties)
        {
            ValidateVectorV3(beamProperties);
            CreateLCSs(beamProperties);
        }

        /// <summary>
        /// ToArray copies the current line data, so later changes to CurveBOData do not alter this
        /// highlight.
        /// </summary>
        protected HighlightBOData CreateInvalidBOData()
        {
            return new HighlightBOData
            {
                LinesVertices = CurveBOData.LinesVertices.ToArray(),
                LinesIndices = CurveBOData.LinesIndices.ToArray()
            };
        }

        /// <summary>
        /// Three cases. An invalid vector marks the beam invalid. A valid plane whose normal is not
        /// perpendicular to VectorV3 marks it valid without sampling. Otherwise the tangent is
        /// sampled along the curve, and any tangent parallel to VectorV3 within AngleTolerance
        /// makes the beam invalid.
        /// </summary>
        protected virtual void ValidateVectorV3(CcBeam1dProperties beamProperties)
        {
            if (!beamProperties.VectorV3.IsValid)
            {
                beamProperties.InvalidBOData = CreateInvalidBOData();
                beamProperties.IsValid = false;
            }
            else if (Plane.IsValid
                     && !Plane.ZAxis.IsPerpendicularTo(beamProperties.VectorV3, CcSettings.AngleTolerance))
            {
                beamProperties.InvalidBOData = null;
                beamProperties.IsValid = true;
            }
            else
            {
                // Sampling uses four times the finest approximation count. If that count is 8,
                // there are 32 samples at T0 + i * Length / 32 for i = 0 to 31, so T1 itself is
                // not sampled.
                var numSegments = ApproximationSegmentsCount(SmoothingQuality.Finest) * 4;
                var segLength = Domain.Length / numSegments;
                var isValid = true;

                for (var i = 0; i < numSegments; i++)
                {
                    // t starts at Domain.T0.
                    var t = Domain.T0 + i * segLength;
                    // Any nonzero IsParallelTo result counts as parallel and stops the sampling.
                    if (beamProperties.VectorV3.IsParallelTo(TangentAt(t), CcSettings.AngleTolerance) != 0)
                    {
                        isValid = false;
                        break;
                    }
                }

                if (!isValid)
                {
                    beamProperties.InvalidBOData = CreateInvalidBOData();
                }

                beamProperties.IsValid = isValid;
            }
        }

        public void RemoveBeam()
        {
            BeamProperties = null;
        }

        /// <summary>
        /// Builds and validates new beam properties without attaching them to this curve; the
        /// reversed flag comes from SetReversed on the given direction. SetBeam attaches them.
        /// </summary>
        public CcBeam1dProperties CreateBeam(CcVectorVxDef vectorV3Def, ref CcVector3d beamVectorV3,
            CcDirection curveOrientation)
        {
            var beamProperties = new CcBeam1dProperties
            {
                VectorV3Def = vectorV3Def,
                VectorV3 = beamVectorV3
            };
            beamProperties.SetReversed(curveOrientation);
            CreateBeamData(beamProperties);
            return beamProperties;
        }

        /// <summary>
        /// Same as the other overload, but takes the reversed flag directly.
        /// </summary>
        public CcBeam1dProperties CreateBeam(CcVectorVxDef vectorV3Def, ref CcVector3d beamVectorV3, bool curveOrientationReversed)
        {
            var beamProperties = new CcBeam1dProperties
            {
                VectorV3Def = vectorV3Def,
                VectorV3 = beamVectorV3,
                OrientationReversed = curveOrientationReversed
            };
            CreateBeamData(beamProperties);
            return beamProperties;
        }

        /// <summary>
        /// Beam data is built before the properties are stored, so the stored properties already
        /// carry their validation result and LCSs.
        /// </summary>
        public void SetBeam(CcBeam1dProperties beamProperties)
        {
            CreateBeamData(beamProperties);
            BeamProperties = beamProperties;
        }

        /// <summary>
        /// Builds the curve's line of the text format: id, fields from T3dStringCommon, end vertex
        /// ids, and degree, written as 1 for a linear curve whatever Degree is. The " virtual" and
        /// " count 1" flags follow when they apply. Knot data is appended only for curves that are
        /// not CcLineCurve, have degree above 1, have no FixedGeometry and are not linear.
        /// </summary>
        public string T3dCurve()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("curve {0}", Id);
            T3dStringCommon(sb);

            var isLinear = IsLinear();
            sb.AppendFormat(" vertex {0} {1} degree {2}", VertexAtStart.Id, VertexAtEnd.Id, isLinear ? 1 : Degree);

            if (IsT3dVirtual)
            {
                sb.Append(" virtual");
            }
            if(this.BeamShell3dShortEdge != null && this.BeamShell3dShortEdge.Count > 0)
            {
                sb.Append(" count 1");
            }
            if (!(this is CcLineCurve) && Degree > 1 && FixedGeometry == null && !isLinear)
            {
                sb.Append(T3dCurveNurbsDetails());
            }

            return sb.ToString();
        }

        /// <summary>
        /// The first and last knots are written one extra time each around the full list, so knots
        /// 0 0 1 1 become " knotvector 0 0 0 1 1 1". InvariantCulture keeps a dot as the decimal
        /// separator.
        /// </summary>
        protected string T3dCurveNurbsDetails()
        {
            var nurbs = this as CcNurbsCurve ?? ToCcNurbsCurve(true);
            var knotVectorSb = new StringBuilder(" knotvector");

            knotVectorSb.AppendFormat(CultureInfo.InvariantCulture, " {0}", nurbs.Knots.First());

            foreach (var knot in nurbs.Knots)
            {
                knotVectorSb.AppendFormat(CultureInfo.InvariantCulture, " {0}", knot);
            }

            knotVectorSb.AppendFormat(CultureInfo.InvariantCulture, " {0}", nurbs.Knots.Last());

            return knotVectorSb.ToString();
        }

        /// <summary>
        /// Returns null for curves that need no control polygon (lines, degree 1, fixed geometry,
        /// linear shape) or that have no control points.
        /// </summary>
        public string T3dCurvePolygon()
        {
            if (CurveType == CcCurveType.Line
                || Degree == 1
                || FixedGeometry != null
                || IsLinear())
            {
                return null;
            }

            var cps = ToCcNurbsCurve(true).ControlPoints;
            if (cps == null || cps.Count == 0)
            {
                return null;
            }

            var polygonSb = new StringBuilder();
            // Output starts with a line break, and each polygon line ends with one.
            polygonSb.AppendLine();

            // Only interior control points are written, numbered from 1, so four control points
            // give lines for i = 1 and 2. Coordinates are divided by the weight, the weight is
            // written after them, and each number uses CcGlobals.InpCoordinatesFormat.
            for (var i = 1; i < cps.Count - 1; i++)
            {
                var format = CcGlobals.InpCoordinatesFormat;
                polygonSb.AppendLine(string.Format(CultureInfo.InvariantCulture,
                    "\tpolygon {0} xyz {1:" + format + "} {2:" + format + "} {3:" + format + "} weight {4:" + format + "}",
                    i, cps[i].X / cps[i].Weight, cps[i].Y / cps[i].Weight, cps[i].Z / cps[i].Weight, cps[i].Weight));
            }

            return polygonSb.ToString();
        }
    }
}
