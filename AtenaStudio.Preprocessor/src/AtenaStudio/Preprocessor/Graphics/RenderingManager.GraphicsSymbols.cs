using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

using Vector3 = OpenTK.Vector3;
using Vector3d = OpenTK.Vector3d;
using Vector4 = OpenTK.Vector4;
using Vector4d = OpenTK.Vector4d;
// Alias declarations to resolve ambiguities
using Size = System.Drawing.Size;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        #region private methods

        /// <summary>
        /// Draw graphics symbol.
        /// </summary>
        /// <param name="geometry">geometry</param>
        /// <param name="projectObject">project object</param>
        /// <param name="direction">direction</param>
        /// <param name="spread">graphics symbol spread</param>
        /// <param name="triangleColor">triangle color</param>
        /// <param name="lineColor">line color</param>
        /// <param name="isNegativeSymbol">flag indicating it is negative symbol</param>
        private void drawGraphicsSymbols(GmObject geometry, IProjectEntity projectObject, CcVector3d direction, GraphicsSymbolSpread spread, Color4 triangleColor, Color4 lineColor, bool isNegativeSymbol = false)
        {
            // Each returned matrix turns one symbol. Inclined coordinate systems can yield several
            // directions, so one marker is drawn per direction at the same spot.
            List<float[]> rotationMatrices = new List<float[]>();

            if (projectObject is IBcHasInclinedLCS iHasICS && iHasICS.HasInclinedCS())
            {
                foreach (CcVector3d dir in iHasICS.GetSymbolDirections())
                {
                    rotationMatrices.Add(getRotationMatrixFromDirection(dir));
                }
            }
            else
            {
                rotationMatrices.Add(getRotationMatrixFromDirection(direction));
            }

            // The original direction goes along even when it was replaced by inclined directions,
            // because drawing along a curve's local axes still needs it to pick the axis.
            drawGraphicsSymbols(geometry, projectObject, rotationMatrices, spread, triangleColor, lineColor, direction, isNegativeSymbol);
        }

        /// <summary>
        /// Draw graphics symbol.
        /// </summary>
        /// <param name="geometry">geometry</param>
        /// <param name="projectObject">project object</param>
        /// <param name="rotationMatrices">list of rotation angles of symbols</param>
        /// <param name="spread">graphics symbol spread</param>
        /// <param name="triangleColor">triangle color</param>
        /// <param name="lineColor">line color</param>
        /// <param name="isNegativeSymbol">flag indicating it is negative symbol</param>
        private void drawGraphicsSymbols(GmObject geometry, IProjectEntity projectObject, List<float[]> rotationMatrices, GraphicsSymbolSpread spread, Color4 triangleColor, Color4 lineColor, CcVector3d direction, bool isNegativeSymbol = false)
        {
            // set symbols size
            double symbolsScale = 0;
            // Geometry types other than these four keep a scale of 0. That gives a zero line width
            // and a zero pixel size for the markers.
            switch (geometry.GmObjectType)
            {
                case GmObjectType.Point:
                    symbolsScale = Settings.PointSymbolsScale;
                    break;
                case GmObjectType.Curve:
                    symbolsScale = Settings.CurveSymbolsScale;
                    break;
                case GmObjectType.Surface:
                    symbolsScale = Settings.SurfaceSymbolsScale;
                    break;
                case GmObjectType.Solid:
                    symbolsScale = Settings.SolidSymbolsScale;
                    break;
                default:
                    break;
            }

            if (Settings.IsEnabledSymbolsTransparency)
            {
                // Only alpha is reduced, and the colours are copies passed by value, so the
                // caller's colours stay unchanged. A transparency of 0.25 multiplies alpha by
                // 0.75.
                triangleColor.A *= (float)(1 - Settings.SymbolsTransparency);
                lineColor.A *= (float)(1 - Settings.SymbolsTransparency);
            }

            // Line width follows the symbol scale. A scale of 20 gives 4-pixel lines.
            GL.LineWidth((float)(symbolsScale / 5));

            if (geometry is GmPoint)
            {
                GmPoint point = geometry as GmPoint;
                drawGraphicsSymbolOnPosition(projectObject, point.Location, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);
                return;
            }

            if (geometry is GmCurve)
            {
                GmCurve curve = geometry as GmCurve;
                switch (spread)
                {
                    case GraphicsSymbolSpread.Center:
                    case GraphicsSymbolSpread.CenterWithGuidingLines:
                        drawGraphicsSymbolOnPosition(projectObject, curve.MidPoint, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);
                        break;
                    case GraphicsSymbolSpread.AlongLine:

                        // Only conditions set in local coordinates are drawn along the beam axes.
                        // Everything else falls through to the screen-spaced drawing below.
                        if (projectObject is AmCondition)
                        {
                            if (((AmCondition)projectObject).IsInLCS)
                            {
                                //create beam LCS so that it can be displayed
                                bool usedArtificialBeamProp = false;
                                GmSimpleCurve curveSimple = curve as GmSimpleCurve;
                                // Curves without beam properties get a temporary beam so that
                                // CreateBeamLCSAtNormalizedT has axes to work from. Viewport
                                // redraws are held off while the temporary beam exists, so that
                                // its creation does not trigger a redraw.
                                if (curveSimple != null && !curveSimple.HasBeamProperties)
                                {
                                    ActiveState.CanRedrawViewports = false;
                                    curveSimple.SetBeam(CcVectorVxDef.UserDefined, CcVector3d.ZAxis, true);
                                    usedArtificialBeamProp = true;
                                }

                                drawGraphicsSymbolsAlongCurveLCS(projectObject, curve, rotationMatrices, direction, triangleColor, lineColor, symbolsScale, isNegativeSymbol);

                                // This removes the temporary beam and turns redraws back on. Both
                                // steps must stay paired with the set-up above. An exception
                                // thrown in between would leave the beam on the curve and redraws
                                // disabled.
                                if (usedArtificialBeamProp)
                                {
                                    (curve as GmSimpleCurve).DeleteBeam();
                                    ActiveState.CanRedrawViewports = true;
                                }

                                // The return skips the generic along-curve drawing, so the markers
                                // are not drawn twice.
                                return;
                            }
                        }
                        drawGraphicsSymbolsAlongCurve(projectObject, curve, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);

                        break;
                    default:
                        break;
                }
                return;
            }

            if (geometry is GmSurface)
            {
                GmSurface surface = geometry as GmSurface;
                switch (spread)
                {
                    case GraphicsSymbolSpread.Center:
                        drawGraphicsSymbolOnPosition(projectObject, surface.CenterPoint, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);
                        break;
                    case GraphicsSymbolSpread.AlongLine:
                        // Every outer edge is treated as a straight line between its end points,
                        // so curved edges get markers along their chord.
                        foreach (GmSimpleCurve curve in surface.OuterBoundary.Edges)
                        {
                            drawGraphicsSymbolsAlongLine(projectObject, curve.StartPoint.Location, curve.EndPoint.Location, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);
                        }
                        break;
                    case GraphicsSymbolSpread.CenterWithGuidingLines:

                        // The incoming rotations are thrown away only when a local system exists.
                        // Otherwise the symbol keeps the direction it was given.
                        if (projectObject is IBcHasLocalLCS iBcHasSkew && iBcHasSkew.HasLocalCS())
                        {
                            rotationMatrices = new List<float[]>();

                            // test if surface vertices are ordered right handed (face orientation true)
                            bool positiveX = false;
                            // Face orientation is read only when the surface belongs to exactly
                            // one solid. Free surfaces, and surfaces shared by two solids, use
                            // false.
                            if (surface.ParentSolids.Count() == 1)
                            {
                                positiveX = surface.ParentSolids.ElementAt(0).GetFaceOrientation(surface);
                            }

                            // determine beam LCS for rotation of the surface symbol
                            var yAx = iBcHasSkew.VectorV1; // Ensures that the beam local x axis matches the graphical symbol x-axis as they are calculated back and forth between OpenGl and CcRenderer.!!!
                            CcShell2dProperties prop = surface.CcSurface.CreateShell(CcVectorVxDef.UserDefined, ref yAx, positiveX);

                            if (prop != null && prop.IsValid && prop.LCSs != null && prop.LCSs.Count > 0)
                            {
                                // The middle entry of the shell coordinate systems stands for the
                                // centre. With 5 entries it is index 2; with 4 entries it is index
                                // 1.
                                var centerLcs = prop.LCSs[(prop.LCSs.Count -1) / 2];

                                // An axis gets a symbol only when it is active and has a non-zero
                                // value. If none qualify, the list stays empty and nothing is
                                // drawn at the centre, but the guide lines are still drawn.
                                if (iBcHasSkew.ActivateXAxis && iBcHasSkew.ValueX != 0)
                                {
                                    
                                    rotationMatrices.Add(getRotationMatrixFromDirection(centerLcs.XAxis));
                                }

                                if (iBcHasSkew.ActivateYAxis && iBcHasSkew.ValueY != 0)
                                {
                                    rotationMatrices.Add(getRotationMatrixFromDirection(centerLcs.YAxis));

                                }

                                if (iBcHasSkew.ActivateZAxis && iBcHasSkew.ValueZ != 0)
                                {
                                    rotationMatrices.Add(getRotationMatrixFromDirection(centerLcs.ZAxis));
                                }
                            }
                        }
                        // determine center of surface
                        drawGraphicsSymbolOnPosition(projectObject, surface.CenterPoint, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);

                        // determine corners of surface
                        HashSet<CcPoint> surfaceCorners = new HashSet<CcPoint>();
                        CcBoundingBox boundingBox = surface.BoundingBox;
                        // For each bounding-box corner, the nearest outer-boundary vertex is
                        // picked. The HashSet removes duplicates when several corners map to the
                        // same vertex, so a triangle gives at most 3 lines, not 8.
                        foreach (CcPoint3d corner in boundingBox.GetCorners())
                        {
                            double minDistSquared = Double.MaxValue;
                            CcPoint nearestSurfaceVertex = null;
                            foreach (GmPoint p in surface.OuterBoundary.Vertices)
                            {
                                double distance = CcPoint3d.DistanceSquared(p.Location, corner);
                                if (distance < minDistSquared)
                                {
                                    minDistSquared = distance;
                                    nearestSurfaceVertex = p.CcPoint;
                                }
                            }

                            // The vertex is null only when the boundary has no vertices. In that
                            // case no guide line is drawn.
                            if (nearestSurfaceVertex != null)
                            {
                                surfaceCorners.Add(nearestSurfaceVertex);
                            }
                        }

                        // draw guiding line from surface corners to surface center
                        foreach (CcPoint p in surfaceCorners)
                        {
                            drawGuidingLine(p.Location, surface.CenterPoint, lineColor);
                        }



                        break;
                    default:
                        break;
                }
                return;
            }

            if (geometry is GmSolid)
            {
                GmSolid solid = geometry as GmSolid;
                switch (spread)
                {
                    case GraphicsSymbolSpread.Center:
                        drawGraphicsSymbolOnPosition(projectObject, solid.CenterPoint, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);
                        break;
                    case GraphicsSymbolSpread.AlongLine:
                        // Edges shared by two faces are visited once per face, so markers along
                        // them are drawn twice.
                        foreach (GmSurface face in solid.OuterBoundary.Faces)
                        {
                            foreach (GmSimpleCurve curve in face.OuterBoundary.Edges)
                            {
                                drawGraphicsSymbolsAlongLine(projectObject, curve.StartPoint.Location, curve.EndPoint.Location, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);
                            }
                        }
                        break;
                    case GraphicsSymbolSpread.CenterWithGuidingLines:
                        // determine center of solid
                        drawGraphicsSymbolOnPosition(projectObject, solid.CenterPoint, rotationMatrices, triangleColor, lineColor, symbolsScale, isNegativeSymbol);

                        // determine corners of solid
                        HashSet<CcPoint> solidCorners = new HashSet<CcPoint>();
                        CcBoundingBox boundingBox2 = solid.BoundingBox;
                        foreach (CcPoint3d corner in boundingBox2.GetCorners())
                        {
                            double minDist = Double.MaxValue;
                            CcPoint nearestSurfaceVertex = null;
                            // The nearest vertex is searched across all faces before the result is
                            // kept, so only the overall nearest vertex gets a guide line.
                            foreach (GmSurface face in solid.OuterBoundary.Faces)
                            {
                                foreach (GmPoint p in face.OuterBoundary.Vertices)
                                {
                                    double distance = CcPoint3d.DistanceSquared(p.Location, corner);
                                    if (distance < minDist)
                                    {
                                        minDist = distance;
                                        nearestSurfaceVertex = p.CcPoint;
                                    }
                                }
                            }
                            if (nearestSurfaceVertex != null)
                            {
                                solidCorners.Add(nearestSurfaceVertex);
                            }
                        }

                        // draw guiding line from solid corners to solid center
                        foreach (CcPoint p in solidCorners)
                        {
                            drawGuidingLine(p.Location, solid.CenterPoint, lineColor);
                        }

                        break;
                    default:
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// Draw guiding line.
        /// </summary>
        /// <param name="startPoint">start point of line</param>
        /// <param name="endPoint">end point of line</param>
        /// <param name="color">color of line</param>
        private void drawGuidingLine(CcPoint3d startPoint, CcPoint3d endPoint, Color4 color)
        {
            GL.Color4(color);
            // The stipple is enabled only for this line and disabled again afterwards, so other
            // lines stay solid. Pattern 0xAAAA with factor 2 gives dashes two pixels long.
            GL.Enable(EnableCap.LineStipple);
            GL.LineStipple(2, 0xAAAA);
            GL.Begin(PrimitiveType.Lines);
            GL.Vertex3(startPoint.X, startPoint.Y, startPoint.Z);
            GL.Vertex3(endPoint.X, endPoint.Y, endPoint.Z);
            GL.End();
            GL.Disable(EnableCap.LineStipple);
        }

        private bool keepFrontViewIfNeeded(IProjectEntity entity)
        {
            // This resets the current modelview matrix. The caller must already have pushed it,
            // because the camera matrix is lost until the pop.
            if (entity is AmCondition && (entity as AmCondition).KeepFrontViewOfSymbol)
            {
                // load default matrix instead current camera matrix
                // this will ensure the same scale and rotation of the arrows, no matter how the camera MVP matrix is set.
                GL.LoadIdentity();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates a scale factor for converting pixel based size to world space based size of an entity. As the object may be rotated or moved in space, the scale factor needs to be calculated per object.
        /// </summary>
        /// <param name="winVec">position of entity in the 2D window coordinate system</param>
        /// <param name="pixelSize">size in pixels, which will translated to world space coordinates</param>
        /// <param name="invMvp">Inverted model-view-projection matrix</param>
        /// <param name="viewport">Viewport size in pixels, [x, y, width, height] set to [0, 0, 0, 0] to assume NDC space</param>
        /// <param name="objA">Ouput world coordinate position of entity, calculated from the object's window coordinates</param>
        /// <returns>Scale factor for converting pixel based size to world space based size of an entity</returns>
        private double GetWorldScaleForPixel(Vector4d winVec, double pixelSize, Matrix4d invMvp, Vector4 viewport, out Vector4d objA)
        {
            Vector4d objB;
            var winZ = (float)winVec.Z;

            // Two window points one pixelSize apart on X, at the same depth, are unprojected. The
            // world distance between them is how far pixelSize pixels reach at that depth.
            bool result1 = CcProjectionMatrix.TransformWindowCoordsToObject((float)winVec.X, (float)winVec.Y, winZ, invMvp, viewport, out objA);
            bool result2 = CcProjectionMatrix.TransformWindowCoordsToObject((float)(winVec.X + pixelSize), (float)winVec.Y, winZ, invMvp, viewport, out objB);

            // If unprojection fails, the pixel size itself is used as the world size. The symbol
            // is then not depth-corrected.
            if (!result1 || !result2)
            {
                return pixelSize; // Fallback: use unscaled size
            }

            double dx = objA.X - objB.X;
            double dy = objA.Y - objB.Y;
            double dz = objA.Z - objB.Z;

            double worldLen = Math.Sqrt(dx * dx + dy * dy + dz * dz);

            // A zero distance would collapse the symbol, so the pixel size is returned instead.
            if (worldLen <= double.Epsilon)
                return pixelSize;

            return worldLen; // scaleFactor
        }

        /// <summary>
        /// Draw graphics symbols on defined position.
        /// </summary>
        /// <param name="projectObject">project object</param>
        /// <param name="position">symbol position</param>
        /// <param name="rotationMatrices">list of rotation angles of symbols</param>
        /// <param name="triangleColor">triangle color</param>
        /// <param name="lineColor">line color</param>
        /// <param name="symbolsScale">symbols scale</param>
        /// <param name="isNegativeSymbol">flag indicating it is negative symbol</param>
        private void drawGraphicsSymbolOnPosition(IProjectEntity projectObject, CcPoint3d position, List<float[]> rotationMatrices, Color4 triangleColor, Color4 lineColor, double symbolsScale, bool isNegativeSymbol = false)
        {
            var viewport = PreScene.Camera.Viewport;
            var mvpMatrix = PreScene.Camera.MVPMatrix;
            Vector4d winVec;

            // get world coordinates of the position. XY is not relevant for now, only winVec.Z is used for determining new X and Y counterparts
            bool result = CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(position.X, position.Y, position.Z, 1), mvpMatrix, viewport, out winVec);
            if (!result)
                return; // don't draw items behind the camera

            // calculate scaling factor for given object
            Vector4d objA;
            // The scale is taken from the caller's symbol size, so the symbol keeps the same pixel
            // size whatever the zoom. objA is not used here because the real position is
            // translated below.
            var scaleFactor = GetWorldScaleForPixel(winVec, symbolsScale, PreScene.Camera.InverseMVPMatrix, viewport, out objA);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();

            // If the front view is kept, the modelview becomes identity. The position must then be
            // moved into eye space by hand, and per-direction rotations are skipped.
            bool keepFrontView = keepFrontViewIfNeeded(projectObject);
            if (keepFrontView)
            {
                // the transformation (scaling) has to be applied to the position of the symbol - only translate, then scale, no rotation
                var positionToCameraPos = Vector4d.Transform(new Vector4d(position.X, position.Y, position.Z, 1), PreScene.Camera.MVMatrix);
                GL.Translate(positionToCameraPos.X, positionToCameraPos.Y, positionToCameraPos.Z);
            }
            else
            {
                GL.Translate(position.X, position.Y, position.Z);
            }
            // scale to edge screen pixel length (with a correction factor: non proportional scaling of the X and Y by camera zoom)
            GL.Scale(scaleFactor, scaleFactor, scaleFactor);
            if (keepFrontView)
            {
                // perform scaling - the order of transformations requires scaling before the model view is scaled, in reverse display order
                GL.Scale(-1f, -1f, 1f);
                drawGraphicsSymbol(projectObject, triangleColor, lineColor, isNegativeSymbol);
            }
            else
            {
                // Each rotation is pushed and popped so that the translate and scale are shared
                // and the rotations do not add up.
                foreach (var rotMat in rotationMatrices)
                {
                    GL.PushMatrix();

                    GL.MultMatrix(rotMat);

                    drawGraphicsSymbol(projectObject, triangleColor, lineColor, isNegativeSymbol);

                    GL.PopMatrix();
                }
            }
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
        }

        /// <summary>
        /// Draw graphics symbols along LCS of curve.
        /// </summary>
        /// <param name="projectOjbect">project object</param>
        /// <param name="curve">curve</param>
        /// <param name="rotationMatrices">list of rotation angles of symbols</param>
        /// <param name="direction">direction</param>
        /// <param name="triangleColor">triangle color</param>
        /// <param name="lineColor">line color</param>
        /// <param name="symbolsScale">symbols scale</param>
        /// <param name="isNegativeSymbol">flag indicating it is negative symbol</param>
        private void drawGraphicsSymbolsAlongCurveLCS(IProjectEntity projectOjbect, GmCurve curve, List<float[]> rotationMatrices, CcVector3d direction, Color4 triangleColor, Color4 lineColor, double symbolsScale, bool isNegativeSymbol = false)
        {
            if (curve.RBOData == null)
                return;

            Vector3[] vertices = curve.RBOData.LinesVertices;

            // Only the first segment is used to find the ratio from world to screen length. It is
            // assumed to be representative of the whole curve. At least two line vertices are
            // required.
            Vector3 vertexA = vertices[0];
            Vector3 vertexB = vertices[1];

            var mvpMatrix = PreScene.Camera.MVPMatrix;
            var viewport = PreScene.Camera.Viewport;
            Vector4d winA;
            CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d((double)vertexA.X, (double)vertexA.Y, (double)vertexA.Z, 1), mvpMatrix, viewport, out winA);

            Vector4d winB;
            CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d((double)vertexB.X, (double)vertexB.Y, (double)vertexB.Z, 1), mvpMatrix, viewport, out winB);

            // This converts curve length to an approximate screen length. For example, length 10
            // with a first segment of 2 world units and 40 pixels gives 200 pixels. With a
            // bounding size of 30 that rounds up to 7, and then becomes 8.
            int count = (int)Math.Ceiling((curve.Length * (winA - winB).Length / (vertexA - vertexB).Length) / Settings.SymbolsOnCurveBoundingBoxSize);

            // The count is at least 2 and always even, so both ends get a marker. Any odd result
            // is raised by one.
            if (count < 2)
            {
                count = 2;
            }
            else if (count % 2 != 0)
            {
                count++;
            }

            List<double> parametricPositions = new List<double>();
            for (int i = 0; i < count; i++)
            {
                // Positions are spread evenly from 0 to 1. A count of 4 gives 0, 1/3, 2/3 and 1.
                var t = (double)i / (double)(count - 1);
                parametricPositions.Add(t);
            }

            if (count > 2 && Settings.CurvesSymbolsSkipFromBoundary > 0)
            {
                // Each pass removes one position from each end, but never below 2 positions.
                // Skipping 1 from 4 positions leaves 1/3 and 2/3.
                for (int i = 0; i < Settings.CurvesSymbolsSkipFromBoundary; i++)
                {
                    if (parametricPositions.Count > 2)
                    {
                        parametricPositions.RemoveAt(0); // removes 1st element
                        parametricPositions.RemoveAt(parametricPositions.Count - 1); // removes the last element
                    }
                }
            }

            CcVector3d xAxis = new CcVector3d(1, 0, 0);
            CcVector3d yAxis = new CcVector3d(0, 1, 0);
            CcVector3d zAxis = new CcVector3d(0, 0, 1);

            var viewPort = PreScene.Camera.Viewport;

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            for (int i = 0; i < parametricPositions.Count; i++)
            {
                CcCoordinateSystem lcsAtPos = curve.CcCurve.CreateBeamLCSAtNormalizedT(parametricPositions[i]);
                float[] rotMat = new float[16];

                // check position of point on the line, in case if its in the front of the camera
                Vector4d posWin = new Vector4d();

                if (lcsAtPos != null)
                {
                    CcPoint3d posAtLine = lcsAtPos.Origin;
                    CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(posAtLine.X, posAtLine.Y, posAtLine.Z, 1), PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out posWin);
                    // Positions outside the viewport in window pixels are skipped. The viewport
                    // vector holds width in Z and height in W.
                    if (posWin.X < 0 || posWin.X > viewPort.Z || posWin.Y < 0 || posWin.Y > viewPort.W)
                    {
                        continue; // if its outside the viewport, dont calculate its rotation matrix and dont create a symbol
                    }

                    // A load along a global axis uses the matching beam local axis, so it follows
                    // the beam. Only an exact parallel result of ±1 counts as a match.
                    if (Math.Abs(direction.IsParallelTo(xAxis)) == 1)
                    {
                        rotMat = getRotationMatrixFromDirection(lcsAtPos.XAxis);
                    }
                    else if (Math.Abs(direction.IsParallelTo(yAxis)) == 1)
                    {
                        rotMat = getRotationMatrixFromDirection(lcsAtPos.YAxis);
                    }
                    else if (Math.Abs(direction.IsParallelTo(zAxis)) == 1)
                    {
                        rotMat = getRotationMatrixFromDirection(lcsAtPos.ZAxis);
                    }
                    else if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
                    {
                        //twisted beam
                        var vec = lcsAtPos.XAxis + lcsAtPos.YAxis;
                        rotMat = getRotationMatrixFromDirection(vec.ToUnitVector());
                    }
                    else
                    {
                        rotMat = rotationMatrices[0];
                    }
                }
                else if (curve.CcCurve is CcSimpleCurve)
                {
                    CcSimpleCurve simpleCurve = curve.CcCurve as CcSimpleCurve;

                    // Without a beam coordinate system, a simple curve uses the first given
                    // rotation. Its window position is still needed for the scale, and is not
                    // checked against the viewport.
                    rotMat = rotationMatrices[0];

                    var p = simpleCurve.PointAtNormalized(parametricPositions[i]);
                    //check if point is behind the camera
                    CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(p.X, p.Y, p.Z, 1), PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out posWin);
                }
                else
                {
                    // Curves that have neither a coordinate system nor a simple shape are skipped,
                    // because there is no position to place a symbol.
                    continue;
                }

                GL.PushMatrix();
                Vector4d objA;
                var scaleFactor = GetWorldScaleForPixel(posWin, symbolsScale, PreScene.Camera.InverseMVPMatrix, viewPort, out objA);

                // The symbol is placed at the unprojected window position, which matches the curve
                // point up to precision.
                GL.Translate(objA.X, objA.Y, objA.Z);
                GL.Scale(scaleFactor, scaleFactor, scaleFactor);
                GL.MultMatrix(rotMat);

                drawGraphicsSymbol(projectOjbect, triangleColor, lineColor, isNegativeSymbol);

                GL.PopMatrix();
            }

            GL.PopMatrix();
        }

        /// <summary>
        /// Draw graphics symbols long curve.
        /// </summary>
        /// <param name="projectObject">project object</param>
        /// <param name="curve">curve</param>
        /// <param name="rotationMatrices">list of rotation angles of symbols</param>
        /// <param name="triangleColor">triangle color</param>
        /// <param name="lineColor">line color</param>
        /// <param name="symbolsScale">symbols scale</param>
        /// <param name="isNegativeSymbol">flag indicating it is negative symbol</param>
        private void drawGraphicsSymbolsAlongCurve(IProjectEntity projectObject, GmCurve curve, List<float[]> rotationMatrices, Color4 triangleColor, Color4 lineColor, double symbolsScale, bool isNegativeSymbol = false)
        {
            if (curve.RBOData == null)
                return;

            Vector3[] vertices = curve.RBOData.LinesVertices;
            int[] indices = curve.RBOData.LinesIndices;

            List<Vector4d> winCoordsOfVertices = new List<Vector4d>();
            double curveLength = 0;
            int start = 0, end = indices.Count();

            // Indices come in pairs, one pair per line segment. Segments where either end fails to
            // project are left out of both the length and the positions.
            for (int i = start; i < end; i += 2) // 1 indice per end of every element
            {
                Vector3 vertexA = vertices[indices[i]];
                Vector3 vertexB = vertices[indices[i + 1]];

                Vector4d winA;
                Vector4d winB;
                if (CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d((double)vertexA.X, (double)vertexA.Y, (double)vertexA.Z, 1), PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out winA) &&  // precision error with check version
                    CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d((double)vertexB.X, (double)vertexB.Y, (double)vertexB.Z, 1), PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out winB))
                {
                    winCoordsOfVertices.Add(winA);
                    winCoordsOfVertices.Add(winB);
                    curveLength += (winA - winB).Length;
                }
            }

            // The segment length is in window units, so the symbol spacing is in screen space and
            // changes with the zoom.
            int count = (int)Math.Ceiling(curveLength / Settings.SymbolsOnCurveBoundingBoxSize);

            if (count < 2)
            {
                count = 2;
            }
            else if (count % 2 != 0)
            {
                count++;
            }

            // The step divides the length by count, not count−1. Together with the fixed end
            // points this gives about count+1 positions.
            double step = curveLength / count;
            List<Vector4d> winCorPositions = new List<Vector4d>();

            double tmpStep = 0;
            double tmpLength = 0;
            double CcTolerance = CALMENO.GeometryLibrary.CcSettings.CoordinateTolerance; // to compare doubles

            for (int i = 0, e = winCoordsOfVertices.Count; i < e; i += 2)
            {
                Vector4d vertA = winCoordsOfVertices[i];
                Vector4d vertB = winCoordsOfVertices[i + 1];

                // The first vertex of the first segment kept is always a position, and the first
                // step target is one step after it.
                if (i == 0)
                {
                    winCorPositions.Add(vertA);
                    tmpStep += step;
                }

                double accNodeLength = tmpLength;
                tmpLength += (vertA - vertB).Length;

                // The tolerance keeps a step that lands on a segment end from being added here and
                // again at the final vertex.
                while (tmpLength > tmpStep + CcTolerance)
                {
                    // a is the fraction along the current segment where the step target falls. If
                    // the segment starts at 100 with length 50 and the target is 120, then a is
                    // 0.4.
                    var a = (tmpStep - accNodeLength) / (vertA - vertB).Length;

                    // we interpolate only XY since the curve only goes in the camera plane
                    Vector4d ii = new Vector4d(vertA.X + (vertB.X - vertA.X) * a, vertA.Y + (vertB.Y - vertA.Y) * a, vertA.Z + (vertB.Z - vertA.Z) * a, 1.0);

                    winCorPositions.Add(ii);
                    tmpStep += step;
                }
                // The last vertex is added as the end position, so both ends of the curve always
                // carry a marker.
                if (i == (winCoordsOfVertices.Count - 2))
                {
                    winCorPositions.Add(vertB);
                }
            }

            // add boundary count to remove corner arrows of curve symbols
            if (winCorPositions.Count > 2 && Settings.CurvesSymbolsSkipFromBoundary > 0)
            {
                for (int j = 0; j < Settings.CurvesSymbolsSkipFromBoundary; j++)
                {
                    if (winCorPositions.Count > 2)
                    {
                        winCorPositions.RemoveAt(0); // removes 1st element
                        winCorPositions.RemoveAt(winCorPositions.Count - 1); // removes the last element
                    }
                }
            }

            var viewport = PreScene.Camera.Viewport;

            GL.MatrixMode(MatrixMode.Modelview);

            // Each rotation draws the whole set of positions, so several directions give
            // overlapping markers at each point.
            foreach (var rotMat in rotationMatrices)
            {
                GL.PushMatrix();

                for (int i = 0; i < winCorPositions.Count; i++) // for each winCord we use it as position and z is screen coordinates
                {
                    Vector4d winVec = winCorPositions[i];
                    if (winVec.X < 0 || winVec.X  > viewport.Z || winVec.Y < 0 || winVec.Y > viewport.W)
                    {
                        continue; // if they are outside the viewport, dont calculate its post pos and dont create a symbol
                    }

                    GL.PushMatrix();

                    Vector4d objA;
                    var scaleFactor = GetWorldScaleForPixel(winVec, symbolsScale, PreScene.Camera.InverseMVPMatrix, viewport, out objA);

                    bool keepFrontView = keepFrontViewIfNeeded(projectObject);
                    if (keepFrontView)
                    {
                        // the transformation (scaling) has to be applied to the position of the symbol - only translate, then scale, no rotation
                        var positionToCameraPos = Vector4d.Transform(new Vector4d(objA.X, objA.Y, objA.Z, 1), PreScene.Camera.MVMatrix);
                        GL.Translate(positionToCameraPos.X, positionToCameraPos.Y, positionToCameraPos.Z);
                    }
                    else
                    {
                        GL.Translate(objA.X, objA.Y, objA.Z);
                    }
                    // scale to edge screen pixel length (with a correction factor: non proportional scaling of the X and Y by camera zoom)
                    GL.Scale(scaleFactor, scaleFactor, scaleFactor);

                    // Rotation is applied only in normal mode. The front-view symbol keeps its
                    // fixed facing instead.
                    if (!keepFrontView)
                    {
                        GL.MultMatrix(rotMat);
                    }
                    else
                    {
                        // perform scaling - the order of transformations requires scaling before the model view is scaled, in reverse display order
                        GL.Scale(-1f, -1f, 1f);
                    }

                    drawGraphicsSymbol(projectObject, triangleColor, lineColor, isNegativeSymbol);

                    GL.PopMatrix();
                }

                GL.PopMatrix();
            }
        }
        #endregion private methods
    }
}
