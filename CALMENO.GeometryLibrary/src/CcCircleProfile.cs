/*
 * Describes a circular cross-section of a given radius, optionally placed on a position plane, and
 * builds its boundary edges and planar face. CreateEdges starts from the circle's four quarter
 * points in world XY. It moves them first by the profile's own Position and then by the caller's
 * matrix, and the out plane follows the same two moves. The points are then joined into two
 * three-point arcs. CreateSurface calls CreateEdges and wraps the arcs in a planar surface inside
 * a message-log batch, so any failure is returned as error text together with a null surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public class CcCircleProfile : CcParameterizedProfile
    {
        public CcCircleProfile(CcProfileResultingType resultingType, double radius, string name = null) : base(resultingType,name)
        {
            Radius = radius;
            // Validity depends on the radius alone here: a radius of zero or less makes the
            // profile invalid.
            IsValid = radius > 0;
        }

        public CcCircleProfile(CcProfileResultingType resultingType, CcPlane position, double radius, string name = null) : base(resultingType, position, name)
        {
            Radius = radius;
            // Keeps the validity set by the base constructor for the position plane, so an invalid
            // plane stays invalid even with a positive radius.
            IsValid = IsValid && radius > 0;
        }

        public override CcProfileType ProfileType => CcProfileType.Circle;
        public double Radius { get; protected set; }

        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            // The radius scales linearly, e.g. Radius 5 with scale 2 gives 10, while ResultingType
            // and Name carry over unchanged.
            var profilePlane = GetDerivedPlane(plane);
            var radius = Radius * scale;
            return new CcCircleProfile(ResultingType, profilePlane, radius, Name);
        }
        public override List<CcSimpleCurve> CreateEdges(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            CcCircle circle = new CcCircle(Radius);

            CcPoint3d[] vertices = circle.QuarterPoints;

            // The profile's own placement is applied before tMatrix, so the caller's matrix acts
            // on the circle already placed on Position; pure translations take the cheaper
            // translate path.
            if (Position != CcPlane.WorldXY)
            {
                var posTMatrix = CcTMatrix.CreateOrthonormalFromXY(Position.Origin, Position.XAxis, Position.YAxis);
                if (posTMatrix.IsPureTranslation)
                {
                    var vector = posTMatrix.TranslationVector;
                    vertices = vertices.TranslatePoints(ref vector).ToArray();
                    profilePlane.Translate(ref vector);
                }
                else
                {
                    vertices = vertices.TransformPoints(ref posTMatrix).ToArray();
                    profilePlane.Transform(ref posTMatrix);
                }
            }
            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    var vector = tMatrix.TranslationVector;
                    vertices = vertices.TranslatePoints(ref vector).ToArray();
                    profilePlane.Translate(ref vector);
                }
                else
                {
                    vertices = vertices.TransformPoints(ref tMatrix).ToArray();
                    profilePlane.Transform(ref tMatrix);
                }
            }
            // Quarter points 0-1-2 and 2-3-0 each span half the circle, and together the two arcs
            // cover it fully.
            var arc1 = CcCircularArcCurve.Create(vertices[0], vertices[1], vertices[2]);
            var arc2 = CcCircularArcCurve.Create(vertices[2], vertices[3], vertices[0]);
            // The second arc takes the first arc's end and start vertices at the two joins, so the
            // loop closes on shared vertices rather than on two separately built coincident
            // points.
            arc2.ReplaceStartPoint(arc1.VertexAtEnd); arc2.ReplaceEndPoint(arc1.VertexAtStart);

            return new List<CcSimpleCurve> { arc1, arc2 };
        }
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            var profilePlane = CcPlane.WorldXY;
            // The WorldXY value set just above is replaced by the plane that CreateEdges returns.
            var profileEdges = CreateEdges(ref tMatrix, out profilePlane);

            // The ErrorsOnly batch collects errors raised while the surface is built, so
            // BatchErrorDetails can return them if Create gives null.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var cylinderSurface = CcPlanarSurface.Create(new CcSimpleCurve[] { profileEdges[0], profileEdges[1] });
            CcMessageLog.EndBatch();
            if (cylinderSurface != null)
            {
                cylinderSurface.ProfilePlane = profilePlane;
                return cylinderSurface;
            }
            string batchDetails = CcMessageLog.BatchErrorDetails();
            // Because errors starts empty, the returned text always begins with a newline before
            // the batch details.
            errors += Environment.NewLine + batchDetails;
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
            return null;
        }
    }
}
