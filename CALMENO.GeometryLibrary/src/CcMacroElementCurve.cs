/*
 * Builds a curve that stands for a group of simple curves. Create checks the two end vertices,
 * keeps the internal curves, and gives the new curve a CcCurveBrep whose end vertices are the
 * given points. It then merges the internal curves' meshes into one mesh and derives BO data from
 * it. Create is the only way to get an instance, since the constructor is private and passes a
 * fresh edge id and an empty parent array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// An instance carries two end vertices, its list of internal curves, a brep and a mesh merged
    /// from the internal curves' meshes. It holds no curve parameters or control points of its own.
    /// </summary>
    public sealed class CcMacroElementCurve : CcSimpleCurve
    {
        // ##################################################################################################
        #region Constructor(s)
        /// <inheritdoc/>
        private CcMacroElementCurve(CcPoint startVertex, CcPoint endVertex)
            : base(startVertex, endVertex, CcGlobals.NewEdgeId(), Array.Empty<CcGeometryBase>())
        { }
        #endregion

        // **************************************************************************************************
        #region Create(s)
        public static CcMacroElementCurve Create(CcPoint startVertex, CcPoint endVertex, IEnumerable<CcSimpleCurve> internalCurves)
        {
            // Verify arguments
            if (startVertex == null || endVertex == null || !startVertex.IsValid || !endVertex.IsValid)
                return null;

            // Create an instance of class CcMacroElementCurve
            CcMacroElementCurve macroCurve = new CcMacroElementCurve(startVertex, endVertex);
            // The sequence is copied into a list here, so later changes to the caller's collection
            // do not reach InternalCurves. A null internalCurves makes ToList throw
            // ArgumentNullException; only the vertices are checked before this point.
            macroCurve.InternalCurves = internalCurves.ToList();

            // Create brep of the macroCurve using 'startVertex' and 'endVertex'
            CcCurveBrep brep = new CcCurveBrep();
            // CcCurveBrep's vertex setters write through to CurveOwner, which is the brep's Owner
            // cast to CcCurve. The parameterless constructor leaves Owner unset, so the
            // assignments below work only if this Brep link has given the brep its owner curve.
            macroCurve.Brep = brep;
            brep.VertexAtStart = startVertex;
            brep.VertexAtEnd = endVertex;
            // Registers macroCurve as a parent of both end vertices through CcCurveBrep.AddParent.
            // When start and end are the same CcPoint, that point receives the call twice.
            brep.AddParent(macroCurve);

            // Create mesh for the internal curves
            macroCurve.Mesh = new CcCurveMesh(internalCurves.Select((CcSimpleCurve c) => c.CurveMesh));

            // Create BO data
            macroCurve.BOData = macroCurve.CurveMesh?.CreateBOData();

            // At this point the brep's BoundingBox and Plane still hold the Unset defaults from
            // CcBrep. Because of the null-conditional call, BOData is null whenever CurveMesh is
            // null.
            return macroCurve;
        }
        #endregion

        // **************************************************************************************************
        #region Property(ies) — public
        public List<CcSimpleCurve> InternalCurves { get; private set; }
        #endregion

        // ##################################################################################################
        #region CcCurve overridden functions
        #region Property(ies)
        public override CcCurveType CurveType => CcCurveType.MacroElement;
        public override int Degree => throw new NotImplementedException();


        /// <summary>
        /// PointAtEnd returns VertexAtEnd and PointAtStart returns VertexAtStart.
        /// </summary>
        public override CcPoint3d PointAtEnd => VertexAtEnd.Location;
        /// <summary>
        /// Both end points read Location from the vertex objects at call time. Nothing is cached,
        /// so moving a shared vertex changes what these properties return.
        /// </summary>
        public override CcPoint3d PointAtStart => VertexAtStart.Location;

        public override CcVector3d TangentAtEnd => throw new NotImplementedException();
        public override CcVector3d TangentAtStart => throw new NotImplementedException();
        public override int T3dDegree
        {
            get => throw new NotImplementedException();
            internal set => throw new NotImplementedException();
        }

        public override CcInterval Domain => throw new NotImplementedException();
        #endregion

        #region Other Method(s)
        public override List<ValueTuple<int, CcPoint3d>> ApproximateReinforcement(bool orientation, double minSegmentLength, double? maxSegmentLength, double? maxSegmentsAngle)
        {
            throw new NotImplementedException();
        }

        public override CcCurve DuplicateCurve()
        {
            throw new NotImplementedException();
        }

        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            throw new NotImplementedException();
        }

        public override double GetLength()
        {
            throw new NotImplementedException();
        }

        public override double GetLength(double fractionalTolerance)
        {
            throw new NotImplementedException();
        }

        protected override bool GetIsValid()
        {
            throw new NotImplementedException();
        }

        public override bool UpdateBrep(CcBrep brep)
        {
            throw new NotImplementedException();
        }

        protected override void ValidateObject()
        {
            throw new NotImplementedException();
        }

        internal override CcBrep CreateBrep()
        {
            throw new NotImplementedException();
        }

        public override CcCurve GetTrimmed(double t1, double t2)
        {
            throw new NotImplementedException();
        }

        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            throw new NotImplementedException();
        }

        public override CcPoint3d[] Approximate(int numSegments, bool reversed)
        {
            throw new NotImplementedException();
        }

        internal override Vector3h[] Normals3h(int numSegments)
        {
            throw new NotImplementedException();
        }

        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            throw new NotImplementedException();
        }

        public override bool IsPlanar(double tolerance)
        {
            throw new NotImplementedException();
        }

        protected override void DoReverse()
        {
            throw new NotImplementedException();
        }

        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            throw new NotImplementedException();
        }

        public override bool IsArc(double tolerance)
        {
            throw new NotImplementedException();
        }

        public override bool IsLinear(double tolerance)
        {
            throw new NotImplementedException();
        }

        public override CcVector3d NormalAt(double t)
        {
            throw new NotImplementedException();
        }

        public override CcPoint3d PointAt(double t)
        {
            throw new NotImplementedException();
        }

        public override double ParameterAtLength(double length)
        {
            throw new NotImplementedException();
        }

        public override CcVector3d TangentAt(double t)
        {
            throw new NotImplementedException();
        }
        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            throw new NotImplementedException();
        }

        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            throw new NotImplementedException();
        }

        public override CcCurve CopyParallel(CcVector3d vec)
        {
            throw new NotImplementedException();
        }

        public override CcCurve Offset(double offset)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
