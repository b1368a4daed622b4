/*
 * Builds planar surfaces for profiles defined by a few parameters, placing them first on the
 * profile's own Position plane and then by a caller's transform. CreateSurface checks IsValid and,
 * from IsPolygonal and the global radius setting, picks one of three builders: a polygon from
 * CreatePolygon, a polygon from CreateVertices, or trimmed edges from CreateEdges. Subclasses
 * supply the shape through CreatePolygon or CreateVertices, plus arc midpoints and curves where
 * they have radiuses. The builders return null on failure, adding any errors caught in a
 * message-log batch to the errors text.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Shared pipeline from a subclass's shape to a placed surface; subclasses override the shape
    /// hooks and, where the shape needs it, the three builders.
    /// </summary>
    public abstract class CcParameterizedProfile : CcProfile
    {
        /// <summary>
        /// Leaves Position at WorldXY and IsValid as the base constructor sets it; subclasses set
        /// IsValid again from their own dimensions.
        /// </summary>
        protected CcParameterizedProfile(CcProfileResultingType resultingType, string name)
            : base(resultingType, name) { }

        /// <summary>
        /// Validity here comes from the plane alone; a subclass constructor that runs after this
        /// one, as the hollow rectangle's does, replaces it with its own dimension check.
        /// </summary>
        protected CcParameterizedProfile(CcProfileResultingType resultingType, CcPlane position, string name)
            : base(resultingType, name)
        {
            Position = position;
            IsValid = position.IsValid;
        }

        // Polygonal profiles give the polygon, the others the vertices; each defaults to the other.
        protected virtual CcPolygon CreatePolygon() { return new CcPolygon(CreateVertices()); }
        // The polygon repeats its first point at the end; the vertices do not.
        protected virtual CcPoint3d[] CreateVertices() { var polygon = CreatePolygon(); return polygon.Take(polygon.Count - 1).ToArray(); }
        // Profiles without radiuses have no arc midpoints, and their edges are straight lines.
        protected virtual CcPoint3d[] CreateArcsMidpoints() { return new CcPoint3d[0]; }
        protected virtual List<CcSimpleCurve> CreateCurves(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            var curves = new List<CcSimpleCurve>();
            for (int i = 0; i < vertices.Length; i++)
                curves.Add(new CcLineCurve(vertices[i], vertices[(i + 1) % vertices.Length]));
            return curves;
        }

        /// <summary>
        /// Builds the surface from CreatePolygon; an invalid polygon gives null with empty errors,
        /// before any transform runs.
        /// </summary>
        protected virtual CcSurface CreatePolygonalSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            var profilePlane = CcPlane.WorldXY;
            CcPolygon polygon = CreatePolygon();
            if (!polygon.IsValid)
                return null;
            // The polygon is moved in place, and profilePlane comes back holding the placed plane.
            TransformPolygon(polygon, ref tMatrix, out profilePlane);
            // If the polygonal surface cannot be built the surface is null, and null is returned
            // with the error text.
            var surface = CreatePolygonalSurface(polygon, profilePlane, out errors);
            if (surface != null)
                surface.ProfilePlane = profilePlane;
            return surface;
        }

        /// <summary>
        /// Same path as the polygonal builder, but the polygon comes from CreateVertices, so a
        /// subclass can give a different outline here than in CreatePolygon.
        /// </summary>
        protected virtual CcSurface CreateSimplifiedSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            var profilePlane = CcPlane.WorldXY;
            CcPolygon polygon = new CcPolygon(CreateVertices());
            if (!polygon.IsValid)
                return null;
            TransformPolygon(polygon, ref tMatrix, out profilePlane);
            var surface = CreatePolygonalSurface(polygon, profilePlane, out errors);
            if (surface != null)
                surface.ProfilePlane = profilePlane;
            return surface;
        }

        /// <summary>
        /// Builds from CreateEdges, whose curves may include arcs. The creator runs inside an
        /// errors-only log batch; when it gives null, the batch's error details are appended to
        /// errors after a newline, and with a debugger attached execution stops there.
        /// </summary>
        protected virtual CcSurface CreatePlanarSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            var edges = CreateEdges(ref tMatrix, out CcPlane profilePlane);
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var surface = CcSurfaceCreator.Create(edges);
            CcMessageLog.EndBatch();
            if (surface == null)
            {
                string detailedLog = CcMessageLog.BatchErrorDetails();
                errors += System.Environment.NewLine + detailedLog;
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }

            surface.ProfilePlane = profilePlane;
            return surface;
        }

        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            // The placement is reduced to a matrix so both overloads share one path.
            CcTMatrix tMatrix = placement.ToTMatrix();
            return CreateSurface(ref tMatrix, out errors);
        }

        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            if (!IsValid)
                return null;
            CcSurface surface;
            // Polygonal profiles, or the Ignore setting, take the polygon path; Simplify takes the
            // vertex polygon; any other setting builds true arcs.
            if (IsPolygonal || CcSettings.ProfilesRadiuses == CcProfilesRadiuses.Ignore)
                surface = CreatePolygonalSurface(ref tMatrix, out errors);
            else if (CcSettings.ProfilesRadiuses == CcProfilesRadiuses.Simplify)
                surface = CreateSimplifiedSurface(ref tMatrix, out errors);
            else surface = CreatePlanarSurface(ref tMatrix, out errors);
            return surface;
        }

        /// <summary>
        /// Vertices and arc midpoints are placed together through TransformVertices so each arc
        /// keeps its ends and midpoint in the same frame; CreateCurves then joins them.
        /// </summary>
        public virtual List<CcSimpleCurve> CreateEdges(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            var vertices = CreateVertices();
            var mPoints = CreateArcsMidpoints();
            vertices = TransformVertices(vertices, mPoints, ref tMatrix, out mPoints, out profilePlane);

            return CreateCurves(vertices.ToCcPoints().ToArray(), mPoints);
        }

        /// <summary>
        /// Applies two placements in order: first the Position plane, as a matrix built from its
        /// origin and X and Y axes, then tMatrix. A pure translation is applied as a vector shift,
        /// other matrices as full transforms. Example: Position at origin (10,0,0) with world axes
        /// and an identity tMatrix shifts every vertex and midpoint by 10 in X, and the plane
        /// follows.
        /// </summary>
        protected CcPoint3d[] TransformVertices(CcPoint3d[] vertices, CcPoint3d[] mPoints, ref CcTMatrix tMatrix,
                                          out CcPoint3d[] transMidPoints,
                                          out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            CcPoint3d[] transVertices = null;
            transMidPoints = null;
            if (Position != CcPlane.WorldXY)
            {
                var pageTmatrix = CcTMatrix.CreateOrthonormalFromXY(Position.Origin, Position.XAxis, Position.YAxis);
                if (pageTmatrix.IsPureTranslation)
                {
                    var translationVector = pageTmatrix.TranslationVector;
                    transVertices = vertices.TranslatePoints(ref translationVector).ToArray();
                    transMidPoints = mPoints.TranslatePoints(ref translationVector).ToArray();
                    profilePlane.Translate(ref translationVector);
                }
                else
                {
                    transVertices = vertices.TransformPoints(ref pageTmatrix).ToArray();
                    transMidPoints = mPoints.TransformPoints(ref pageTmatrix).ToArray();
                    profilePlane.Transform(ref pageTmatrix);
                }
            }
            // The second stage starts from the first stage's output when there is one, otherwise
            // from the inputs.
            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    var translationVector = tMatrix.TranslationVector;
                    if (transVertices != null)
                        transVertices = transVertices.TranslatePoints(ref translationVector).ToArray();
                    else transVertices = vertices.TranslatePoints(ref translationVector).ToArray();
                    if (transMidPoints != null)
                        transMidPoints = transMidPoints.TranslatePoints(ref translationVector).ToArray();
                    else transMidPoints = mPoints.TranslatePoints(ref translationVector).ToArray();
                    profilePlane.Translate(ref translationVector);
                }
                else
                {
                    if (transVertices != null)
                        transVertices = transVertices.TransformPoints(ref tMatrix).ToArray();
                    else transVertices = vertices.TransformPoints(ref tMatrix).ToArray();
                    if (transMidPoints != null)
                        transMidPoints = transMidPoints.TransformPoints(ref tMatrix).ToArray();
                    else transMidPoints = mPoints.TransformPoints(ref tMatrix).ToArray();
                    profilePlane.Transform(ref tMatrix);
                }
            }
            // When neither stage applies, the inputs come back as given, so neither returned array
            // is null when the inputs aren't.
            if (transMidPoints == null)
                transMidPoints = mPoints;
            return transVertices ?? vertices;
        }

        /// <summary>
        /// Moves the polygon in place through the same two stages. Here profilePlane follows only
        /// tMatrix; the Position stage moves the polygon alone.
        /// </summary>
        protected void TransformPolygon(CcPolygon polygon, ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            if (Position != CcPlane.WorldXY)
            {
                var pageTmatrix = CcTMatrix.CreateOrthonormalFromXY(Position.Origin, Position.XAxis, Position.YAxis);
                if (pageTmatrix.IsPureTranslation)
                {
                    var translationVector = pageTmatrix.TranslationVector;
                    polygon.Translate(ref translationVector);
                }
                else
                    polygon.Transform(ref pageTmatrix);
            }
            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    var translationVector = tMatrix.TranslationVector;
                    polygon.Translate(ref translationVector);
                    profilePlane.Translate(ref translationVector);
                }
                else
                {
                    polygon.Transform(ref tMatrix);
                    profilePlane.Transform(ref tMatrix);
                }
            }
        }
    }
}
