/*
 * Collects drawing helpers for the renderer, all working against the camera's matrices and
 * viewport in PreScene and the shared Settings. Symbols along a segment are placed by projecting
 * its endpoints to window space, stepping evenly between them and unprojecting each step back to a
 * world position and scale. Text is drawn by projecting a 3D point to the window and printing with
 * a QuickFont font; callers bracket those calls with Font.Begin and Font.End. A selection pass is
 * framed by initSelection before the model is drawn and processSelection after it, which share
 * selectBuffer and Mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Graphics;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Třída zajišťující vykreslování scény.
    /// Správa OpenTK a OpenGL.
    /// </summary>
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// Draws copies of a symbol evenly spaced in window space between startP and endP, so the
        /// first and last copies sit on the endpoints. For example, a 100 px projected length with
        /// SymbolsOnCurveBoundingBoxSize 20 gives 5 copies, 25 px apart. Each copy gets its own
        /// modelview push and pop, so translations and scales do not pile up from one copy to the
        /// next.
        /// </summary>
        private void drawGraphicsSymbolsAlongLine(IProjectEntity projectObject, CcPoint3d startP, CcPoint3d endP, List<float[]> rotationMatrices, Color4 triangleColor, Color4 lineColor, double symbolsScale, bool isNegativeSymbol = false)
        {
            // The count is 0 only when an endpoint cannot be projected; otherwise it is at least
            // 2, so the guard below catches only the projection failure.
            int numberOfSymbols = calculateNumberOfSymbolsOnLine(startP.ToVector3(), endP.ToVector3(), out Vector4d winStartP, out Vector4d winEndP);

            if (numberOfSymbols < 2)
                return;

            Vector4 viewport = PreScene.Camera.Viewport;
            Matrix4d mvpMatrix = PreScene.Camera.MVPMatrix;
            // The guard above keeps the divisor at 1 or more; the step covers X, Y and window
            // depth, so depth is interpolated along with screen position.
            double dirX = (winEndP.X - winStartP.X) / (numberOfSymbols - 1);
            double dirY = (winEndP.Y - winStartP.Y) / (numberOfSymbols - 1);
            double dirZ = (winEndP.Z - winStartP.Z) / (numberOfSymbols - 1);

            for (int i = 0; i < numberOfSymbols; i++)
            {
                double currentX = winStartP.X + dirX * i;
                double currentY = winStartP.Y + dirY * i;
                double currentZ = winStartP.Z + dirZ * i;

                // Steps outside the viewport rectangle (width Z, height W) are skipped, but they
                // still count toward the spacing, so the visible copies keep their positions when
                // the line is partly off-screen; depth is not tested.
                if (currentX < 0 || currentX > viewport.Z || currentY < 0 || currentY > viewport.W)
                    continue;

                GL.MatrixMode(MatrixMode.Modelview);
                GL.PushMatrix();

                // The window point is unprojected through the inverse MVP matrix: worldCurrentP
                // becomes the translation target and the returned value the uniform scale for
                // symbolsScale.
                double worldScale = GetWorldScaleForPixel(
                    new Vector4d(currentX, currentY, currentZ, 1),
                    symbolsScale,
                    PreScene.Camera.InverseMVPMatrix,
                    viewport,
                    out Vector4d worldCurrentP);


                // When this is true the copy is placed by its eye-space position and drawn once
                // with a reflection, and the rotationMatrices list is ignored.
                bool keepFrontView = keepFrontViewIfNeeded(projectObject);

                if (keepFrontView)
                {
                    // Calculate eye-space position of point and translate to this position
                    Vector4d currentPEyeSpace = Vector4d.Transform(
                        new Vector4d(worldCurrentP.X, worldCurrentP.Y, worldCurrentP.Z, 1),
                        PreScene.Camera.MVMatrix
                    );

                    GL.Translate(currentPEyeSpace.X, currentPEyeSpace.Y, currentPEyeSpace.Z);
                }
                else
                {   // Standard transform
                    GL.Translate(worldCurrentP.X, worldCurrentP.Y, worldCurrentP.Z);
                }

                // The scale is applied after the translation, so it resizes the symbol about its
                // own origin without moving the placement point.
                GL.Scale(worldScale, worldScale, worldScale);

                if (keepFrontView)
                {
                    // Need to Reflect to have the arrow visible
                    GL.Scale(-1f, -1f, 1);
                    drawGraphicsSymbol(projectObject, triangleColor, lineColor, isNegativeSymbol);
                }
                else
                {
                    // One draw per rotation matrix, each in its own push and pop so the rotations
                    // do not combine; an empty list draws nothing for this copy.
                    foreach (float[] rotationMatrix in rotationMatrices)
                    {
                        GL.PushMatrix();
                        GL.MultMatrix(rotationMatrix);
                        drawGraphicsSymbol(projectObject, triangleColor, lineColor, isNegativeSymbol);
                        GL.PopMatrix();
                    }
                }

                GL.PopMatrix(); // Restore transformation state of translation, rotation, and scaling stacks
            }
        }

        /// <summary>
        /// Projects both endpoints to window coordinates and returns 0 if either projection fails.
        /// Otherwise it returns max(2, ceil(length / SymbolsOnCurveBoundingBoxSize)). For example,
        /// 45 px with a box size of 20 gives ceil(2.25) = 3, and a zero-length line still gives 2.
        /// </summary>
        private int calculateNumberOfSymbolsOnLine(Vector3 startP, Vector3 endP, out Vector4d winStartP, out Vector4d winEndP)
        {
            winStartP = Vector4d.Zero;
            winEndP = Vector4d.Zero;

            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(
                new Vector4d(startP.X, startP.Y, startP.Z, 1),
                PreScene.Camera.MVPMatrix,
                PreScene.Camera.Viewport,
                out winStartP))
            {
                return 0;
            }
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(
                new Vector4d(endP.X, endP.Y, endP.Z, 1),
                PreScene.Camera.MVPMatrix,
                PreScene.Camera.Viewport,
                out winEndP))
            {
                return 0;
            }

            // The length covers every component of the Vector4d difference, not only window X and
            // Y.
            double maxLenght = (winEndP - winStartP).Length;
            return (int)Math.Max(2, Math.Ceiling(maxLenght / this.Settings.SymbolsOnCurveBoundingBoxSize));
        }

        /// <summary>
        /// Returns one flattened 4x4 matrix per flag set in axes, in the fixed order ZPos, ZNeg,
        /// XNeg, XPos, YPos, YNeg. A combined flag value yields several matrices, so the symbol is
        /// drawn once per direction, and no flags yields an empty list. The arrays are passed to
        /// GL.MultMatrix, which reads them in column-major order.
        /// </summary>
        private List<float[]> getRotationMatrices(AxisType axes)
        {
            List<float[]> rotationMatrices = new List<float[]>();

            if (axes.HasFlag(AxisType.ZPos))
            {
                rotationMatrices.Add(new float[]
                {
                    1, 0, 0, 0,
                    0, 0, -1, 0,
                    0, 1, 0, 0,
                    0, 0, 0, 1
                });
            }
            if (axes.HasFlag(AxisType.ZNeg))
            {
                rotationMatrices.Add(new float[]
                {
                    1, 0, 0, 0,
                    0, 0, 1, 0,
                    0, -1, 0, 0,
                    0, 0, 0, 1
                });
            }
            if (axes.HasFlag(AxisType.XNeg))
            {
                rotationMatrices.Add(new float[]
                {
                    0, -1, 0, 0,
                    1, 0, 0, 0,
                    0, 0, 1, 0,
                    0, 0, 0, 1
                });
            }
            if (axes.HasFlag(AxisType.XPos))
            {
                rotationMatrices.Add(new float[]
                {
                    0, 1, 0, 0,
                    -1, 0, 0, 0,
                    0, 0, 1, 0,
                    0, 0, 0, 1
                });
            }
            if (axes.HasFlag(AxisType.YPos))
            {
                // This diagonal (-1, -1, 1) is a half-turn about Z that maps +Y to -Y; the YNeg
                // entry below is the identity, so YNeg keeps the symbol's own orientation.
                rotationMatrices.Add(new float[]
                {
                    -1, 0, 0, 0,
                    0, -1, 0, 0,
                    0, 0, 1, 0,
                    0, 0, 0, 1
                });
            }
            if (axes.HasFlag(AxisType.YNeg))
            {
                rotationMatrices.Add(new float[]
                {
                    1, 0, 0, 0,
                    0, 1, 0, 0,
                    0, 0, 1, 0,
                    0, 0, 0, 1
                });
            }

            return rotationMatrices;
        }

        #region helper

        /// <summary>
        /// Draws nothing unless ShowGrid is set. Otherwise it wraps the grid in a push and pop: a
        /// small window-depth offset, then the working-plane transform, so grid and axes given in
        /// 2D plane coordinates land on the plane. The offset keeps the grid from z-fighting with
        /// geometry on that plane.
        /// </summary>
        private void drawGrid()
        {
            if (!this.Settings.ShowGrid)
                return;

            var workingPlane = PreScene.Settings.WorkingPlane;
            GL.PushMatrix();


            // Issued before the plane matrix, so the ZFightingOffset shift acts in the outer frame
            // along window depth, whatever the plane's orientation.
            CcProjectionMatrix.TranslateInWindowCoordinates(0, 0, ZFightingOffset, PreScene.Camera.MVPMatrix, PreScene.Camera.InverseMVPMatrix, PreScene.Camera.Viewport);

            // GL.MultMatrix reads column-major order, so the plane transform is taken in its
            // transposed form.
            var mat = workingPlane.GetTransformMatrixToPlaneTransposed();
            GL.MultMatrix(ref mat);
            drawGridLinesNew(workingPlane);

            if (this.Settings.ShowGridAxes)
            {
                drawWorkingPlaneAxes(workingPlane);
            }

            GL.PopMatrix();
        }

        /// <summary>
        /// Draws the plane's main boundary segments as solid lines, then the inner segments
        /// stippled, using only X and Y, so all lines lie at plane Z = 0. With pattern 0xAAAA
        /// (alternating bits) and factor 2, each bit covers 2 pixels, giving 2 px on and 2 px off.
        /// </summary>
        private void drawGridLinesNew(AtenaStudio.Preprocessor.WorkingPlane.GridPlane workingPlane)
        {
            const float mainLineWidth = 1;
            const float secondaryLineWidth = 1;
            const ushort pattern = 0xAAAA;  // equal number of 0 and 1
            const int factor = 2;

            GL.LineWidth(mainLineWidth);
            GL.Color4(this.Settings.GridGrayColor4);
            var mainLines = workingPlane.BoundaryMainPoints;
            GL.Begin(PrimitiveType.Lines);
            foreach (var segment in mainLines)
            {
                GL.Vertex2(segment.Item1.X, segment.Item1.Y);
                GL.Vertex2(segment.Item2.X, segment.Item2.Y);
            }
            GL.End();

            // Stippling is enabled only around the inner lines and disabled at the end, so lines
            // drawn later are solid.
            GL.Enable(EnableCap.LineStipple);
            GL.LineStipple(factor, pattern);
            GL.LineWidth(secondaryLineWidth);
            var innerLines = workingPlane.BoundaryInnerPoints;
            GL.Begin(PrimitiveType.Lines);
            foreach (var segment in innerLines)
            {
                GL.Vertex2(segment.Item1.X, segment.Item1.Y);
                GL.Vertex2(segment.Item2.X, segment.Item2.Y);
            }
            GL.End();
            GL.Disable(EnableCap.LineStipple);
        }

        /// <summary>
        /// Draws the plane's X and Y axes from the origin in the plane frame set up by drawGrid.
        /// The length is max(100, 100 × bounding-box diagonal): a diagonal of 0.5 gives 100, and a
        /// diagonal of 3 gives 300. Line width and smoothing are then set to 1 and off, not
        /// restored to their earlier values.
        /// </summary>
        private void drawWorkingPlaneAxes(AtenaStudio.Preprocessor.WorkingPlane.GridPlane workingPlane)
        {
            if (!this.Settings.ShowGridAxes) { return; }

            GL.LineWidth(3);
            GL.Enable(EnableCap.LineSmooth);
            var boundingBoxDiagonalLength = DataCenter.Instance.BoundingBox.Diagonal.Length;
            double xEnd = Math.Max(100, 100 * boundingBoxDiagonalLength);
            double yEnd = Math.Max(100, 100 * boundingBoxDiagonalLength);

            GL.Begin(PrimitiveType.Lines);
            GL.Color4(XAxisColor);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(xEnd, 0, 0);
            GL.Color4(YAxisColor);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(0, yEnd, 0);
            GL.End();

            GL.LineWidth(1);
            GL.Disable(EnableCap.LineSmooth);
        }

        #endregion

        /// <summary>
        /// Uses the camera's MVP matrix; the caller must already have called Begin on the font.
        /// </summary>
        public void drawText(string text, QuickFont.QFont font, CcPoint3d objPos, float offsetX, float offsetY)
        {
            drawText(text, font, PreScene.Camera.MVPMatrix, objPos, offsetX, offsetY);
        }

        /// <summary>
        /// Projects objPos to window coordinates and adds the pixel offsets; if the projection
        /// fails, nothing is printed. The text is printed left-aligned with a maximum width of
        /// 1000. Callers bracket this with font.Begin and font.End, as drawAmObjectLabels and the
        /// parameterless overload do.
        /// </summary>
        public void drawText(string text, QuickFont.QFont font, Matrix4d mvpMatrix, CcPoint3d objPos, float offsetX, float offsetY)
        {
            Vector4d winP = default(Vector4d);

            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(
                new Vector4d(objPos.X, objPos.Y, objPos.Z, 1),
                mvpMatrix,
                PreScene.Camera.Viewport,
                out winP))
            {
                return;
            }

            Vector2 win = new Vector2
            {
                X = (float)(winP.X + offsetX),
                Y = (float)(winP.Y + offsetY)
            };

            font.Print(
                text,
                1000,
                QuickFont.QFontAlignment.Left,
                win);
        }

        /// <summary>
        /// Builds the MVP from the GL matrices currently loaded instead of the camera, so the text
        /// starts at the current origin. drawActiveCursorMessage relies on this after translating
        /// its orthographic projection to the cursor.
        /// </summary>
        public void drawText(string text, float offsetX, float offsetY)
        {
            GL.GetDouble(GetPName.ProjectionMatrix, out Matrix4d pMatrix);
            GL.GetDouble(GetPName.ModelviewMatrix, out Matrix4d mvMatrix);

            // OpenTK matrices use the row-vector convention, so MVP is the modelview matrix
            // multiplied by the projection matrix.
            Matrix4d mvpMatrix = Matrix4d.Mult(mvMatrix, pMatrix);
            this.Settings.Font.Begin();
            drawText(text, this.Settings.Font, mvpMatrix, CcPoint3d.Zero, offsetX, offsetY);
            this.Settings.Font.End();
        }

        #region drawGraphicsObjects

        /// <summary>
        /// Looks up the rendering properties in the dictionary that matches the geometry type.
        /// Geometry with no entry counts as visible, and an unknown type throws.
        /// </summary>
        bool isVisible(Data.GeometricModel.GmObject geometry)
        {
            switch (geometry.GmObjectType)
            {
                case Data.GeometricModel.GmObjectType.Point:
                    if (Points.ContainsKey(geometry as Data.GeometricModel.GmPoint))
                        return Points[geometry as Data.GeometricModel.GmPoint].IsVisible;
                    break;
                case Data.GeometricModel.GmObjectType.Curve:
                    if (Curves.ContainsKey(geometry as Data.GeometricModel.GmCurve))
                        return Curves[geometry as Data.GeometricModel.GmCurve].IsVisible;
                    break;
                case Data.GeometricModel.GmObjectType.Surface:
                    if (Surfaces.ContainsKey(geometry as Data.GeometricModel.GmSurface))
                        return Surfaces[geometry as Data.GeometricModel.GmSurface].IsVisible;
                    break;
                case Data.GeometricModel.GmObjectType.Solid:
                    if (Solids.ContainsKey(geometry as Data.GeometricModel.GmSolid))
                        return Solids[geometry as Data.GeometricModel.GmSolid].IsVisible;
                    break;
                default:
                    throw new NotImplementedException();
            }

            return true;
        }

        /// <summary>
        /// Geometry without a layer never counts as frozen.
        /// </summary>
        bool isFrozen(Data.GeometricModel.GmObject gmObject)
        {
            return (gmObject.Layer == null) ? false : gmObject.Layer.IsFrozen;
        }

        /// <summary>
        /// Returns the row-order values, as floats, of a rotation that turns +Y (the default axis
        /// of the cone and cylinder) onto direction. CreateRotation is used only when the two are
        /// not parallel, since a rotation axis between parallel vectors is undefined. A -Y
        /// direction gets the diagonal (-1, -1, 1), a half-turn about Z, and +Y gets the identity.
        /// </summary>
        private float[] getRotationMatrixFromDirection(CcVector3d direction)
        {
            CcVector3d vectorY = new CcVector3d(0, 1, 0); // default direction of cone and cylinder
            CcVector3d unitVec = direction.ToUnitVector();
            bool isParallel = vectorY.IsParallelTo(unitVec) != 0;

            if (isParallel)
            {
                if (unitVec.Y < 0)
                {
                    CcTMatrix tMat = CcTMatrix.Identity;
                    tMat.M00 = -1;
                    tMat.M11 = -1;
                    return Array.ConvertAll(tMat.ValuesInRowOrder, x => (float)x);
                }
                return Array.ConvertAll(CcTMatrix.Identity.ValuesInRowOrder, x => (float)x);
            }


            return Array.ConvertAll(CcTMatrix.CreateRotation(vectorY, unitVec).ValuesInRowOrder, x => (float)x);
        }

        /// <summary>
        /// True only in selection mode with the LoadCases flag set.
        /// </summary>
        bool canSelectLoadCase()
        { return IsSelectionMode && SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.LoadCases); }

        /// <summary>
        /// Load cases take precedence: when both flags are set, boundary conditions cannot be
        /// selected.
        /// </summary>
        bool canSelectBoundaryCondition()
        { return IsSelectionMode && SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.BoundaryConditions) && !SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.LoadCases); }

        #endregion

        #region color

        /// <summary>
        /// Picks a colour from the eight combinations of selected, focused and highlighted.
        /// Highlight replaces the selection colour, and focus darkens the chosen base by 0.6 and
        /// adds 0.3 alpha (capped at 1). Most marked cases raise alpha to at least 0.5. For
        /// example, focused only with alpha 0.2 gives alpha 0.5 + 0.3 = 0.8. The two
        /// focused-and-highlighted cases pass the unmarked alpha unraised, so alpha 0.2 there gives
        /// 0.5.
        /// </summary>
        public Color4 createColorForEntity(bool isSelected, bool isFocused, bool isHighlighted, Color4 unmarkedColor)
        {
            if (!isSelected && !isFocused && !isHighlighted) // none of the properties is active
                return unmarkedColor;
            else if (isSelected && !isFocused && !isHighlighted)
                return new Color4(Settings.SelectedEntityColor.R, Settings.SelectedEntityColor.G, Settings.SelectedEntityColor.B, Math.Max(unmarkedColor.A, 0.5f));
            else if (!isSelected & isFocused && !isHighlighted)
                return createFocusedEntityColor(unmarkedColor, Math.Max(unmarkedColor.A, 0.5f));
            else if (isSelected & isFocused && !isHighlighted)
                return createFocusedEntityColor(Settings.SelectedEntityColor, Math.Max(unmarkedColor.A, 0.5f));
            else if (!isSelected & !isFocused & isHighlighted)
                return new Color4(Settings.HighlightedEntityColor.R, Settings.HighlightedEntityColor.G, Settings.HighlightedEntityColor.B, Math.Max(unmarkedColor.A, 0.5f));
            else if (isSelected & !isFocused & isHighlighted)
                return new Color4(Settings.HighlightedEntityColor.R, Settings.HighlightedEntityColor.G, Settings.HighlightedEntityColor.B, Math.Max(unmarkedColor.A, 0.5f));
            else if (!isSelected & isFocused & isHighlighted)
                return createFocusedEntityColor(Settings.HighlightedEntityColor, unmarkedColor.A);
            else if (isSelected & isFocused & isHighlighted)
                return createFocusedEntityColor(Settings.HighlightedEntityColor, unmarkedColor.A);

            throw new NotImplementedException();
        }

        /// <summary>
        /// For example, alpha 0.9 gives min(1.2, 1) = 1, and colour (1, 0.5, 0) becomes (0.6, 0.3,
        /// 0).
        /// </summary>
        private Color4 createFocusedEntityColor(Color4 entityColor, float alpha)
        {
            float addedAlpha = Math.Min(alpha + 0.3f, 1f);
            return new Color4(entityColor.R * 0.6f, entityColor.G * 0.6f, entityColor.B * 0.6f, addedAlpha);
        }

        /// <summary>
        /// Reads the three marking flags from the entity and delegates to the flag-based overload.
        /// </summary>
        public Color4 createColorForEntity<T>(T entity, Color4 unmarkedColor)
            where T : IDrawable, IProjectEntity
        {
            return this.createColorForEntity(entity.IsSelected, entity.IsFocused, entity.IsHighlighted, unmarkedColor);
        }

        #endregion

        #region other

        private void fillArrayWithZero(uint[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = 0;
            }
        }

        /// <summary>
        /// Labels each visible object whose label is shown. The object's name is printed at every
        /// assigned geometry item that is neither frozen nor visibly hidden, in the colour from
        /// that object's rendering properties. The anchor depends on the item type: a point uses
        /// its location, a curve its midpoint, and a surface or solid its centre point. All
        /// printing happens between one Font.Begin and Font.End, and the font colour is restored
        /// afterwards.
        /// </summary>
        private void drawAmObjectLabels<T>(Dictionary<T, RenderingProperties> amObjects) where T : Data.AnalyticModel.AmObject, IDrawable
        {
            this.Settings.Font.Begin();

            // need to set back the color in loop
            OpenTK.Graphics.Color4 currenttFontColor = this.Settings.Font.Options.Colour;

            foreach (KeyValuePair<T, RenderingProperties> entry in amObjects)
            {
                if (entry.Value.IsVisible && entry.Key.IsShownLabel)
                {
                    T obj = entry.Key;

                    IEnumerable<Data.GeometricModel.GmObject> assignedGeometry = null;
                    if (obj is Data.AnalyticModel.AmCondition)
                        assignedGeometry = (obj as Data.AnalyticModel.AmCondition).AssignedGeometry;
                    else if (obj is Data.AnalyticModel.AmMonitor)
                        assignedGeometry = (obj as Data.AnalyticModel.AmMonitor).AssignedGeometry;
                    else if (obj is Data.AnalyticModel.AmSelection)
                        assignedGeometry = (obj as Data.AnalyticModel.AmSelection).AssignedGeometry;
                    else
                        System.Diagnostics.Debugger.Break();

                    foreach (Data.GeometricModel.GmObject gmObj in assignedGeometry)
                    {
                        if (!isFrozen(gmObj) && isVisible(gmObj))
                        {
                            // The colour is set for each item because the object's colour differs
                            // from entry to entry; the saved value is put back only after the
                            // loop.
                            this.Settings.Font.Options.Colour = entry.Value.PointOrLineColor;

                            CcPoint3d fontLocation = CcPoint3d.Unset;
                            switch (gmObj.GmObjectType)
                            {
                                case Data.GeometricModel.GmObjectType.Point:
                                    fontLocation = (gmObj as Data.GeometricModel.GmPoint).Location;
                                    break;
                                case Data.GeometricModel.GmObjectType.Curve:
                                    fontLocation = (gmObj as Data.GeometricModel.GmCurve).MidPoint;
                                    break;
                                case Data.GeometricModel.GmObjectType.Surface:
                                    fontLocation = (gmObj as Data.GeometricModel.GmSurface).CenterPoint;
                                    break;
                                case Data.GeometricModel.GmObjectType.Solid:
                                    fontLocation = (gmObj as Data.GeometricModel.GmSolid).CenterPoint;
                                    break;
                                default:
                                    throw new NotImplementedException();

                            }

                            // These pixel offsets are added to the projected window position, so
                            // the label sits beside its anchor rather than on it.
                            int offsetX = 4;
                            int offsetY = 4;

                            drawText(obj.Name, this.Settings.Font, fontLocation, offsetX, offsetY);
                        }
                    }
                }
            }

            this.Settings.Font.End();

            // back to the original color value
            this.Settings.Font.Options.Colour = currenttFontColor;
        }

        /// <summary>
        /// Draws the active cursor message in a filled, outlined box near the mouse, using a
        /// temporary orthographic projection whose origin is moved to the box corner. Mouse Y is
        /// measured from the top, so it is flipped with Height - Y. For example, FontSize 10, mouse
        /// (200, 100) and a height of 600 give an origin of (215, 485) and a border of 5. The
        /// method ends with the matrix mode left at Projection and depth testing enabled.
        /// </summary>
        private void drawActiveCursorMessage()
        {
            Tuple<MessageType, string> activeCursorMessage = ActiveState.CursorMessage;
            if (activeCursorMessage == null || activeCursorMessage.Item2 == null) return;
            MessageType messageType = activeCursorMessage.Item1;
            string messageText = activeCursorMessage.Item2;

            float viewportWidth = PreScene.Camera.Viewport[2];
            float viewportHeight = PreScene.Camera.Viewport[3];
            System.Drawing.Point currentCoordinates = PreScene.ParentControl.PreviousMousePosition;
            double offsetX = currentCoordinates.X + (1.5 * this.Settings.FontSize);
            double offsetY = ((Control)PreScene.ParentControl).Height - currentCoordinates.Y - (1.5 * this.Settings.FontSize);
            double borderSize = this.Settings.FontSize / 2;

            // Depth testing is off so the overlay draws over the scene regardless of depth.
            GL.Disable(EnableCap.DepthTest);
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();

            GL.LoadIdentity();
            GL.Ortho(0, viewportWidth, 0, viewportHeight, 100, -100);
            GL.Translate(offsetX, offsetY, 0);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();

            GL.LoadIdentity();

            System.Drawing.SizeF messageSize = this.Settings.Font.Measure(messageText);


            // Information messages get a white fill and black outline; every other type gets a
            // light red fill and a dark red outline.
            if (messageType == MessageType.Information)
            {
                GL.Color4(Color4.White);
            }
            else
            {
                GL.Color4(new Color4(255, 220, 220, 255));
            }
            // Two triangles fill the rectangle from -border to width + border in X and from
            // +border down to -(height + border) in Y, so the text hangs below the origin.
            GL.Begin(PrimitiveType.Triangles);
            GL.Vertex3(-borderSize, borderSize, 0);
            GL.Vertex3(borderSize + messageSize.Width, borderSize, 0);
            GL.Vertex3(-borderSize, -messageSize.Height - borderSize, 0);

            GL.Vertex3(borderSize + messageSize.Width, borderSize, 0);
            GL.Vertex3(borderSize + messageSize.Width, -messageSize.Height - borderSize, 0);
            GL.Vertex3(-borderSize, -messageSize.Height - borderSize, 0);
            GL.End();

            if (messageType == MessageType.Information)
            {
                GL.Color4(Color4.Black);
            }
            else
            {
                GL.Color4(Color4.DarkRed);
            }
            GL.Begin(PrimitiveType.Lines);
            GL.Vertex3(-borderSize, borderSize, 0);
            GL.Vertex3(borderSize + messageSize.Width, borderSize, 0);

            GL.Vertex3(-borderSize, borderSize, 0);
            GL.Vertex3(-borderSize, -messageSize.Height - borderSize, 0);

            GL.Vertex3(-borderSize, -messageSize.Height - borderSize, 0);
            GL.Vertex3(borderSize + messageSize.Width, -messageSize.Height - borderSize, 0);

            GL.Vertex3(borderSize + messageSize.Width, borderSize, 0);
            GL.Vertex3(borderSize + messageSize.Width, -messageSize.Height - borderSize, 0);
            GL.End();

            // The parameterless overload reads the projection and modelview just set up, so the
            // text starts at the translated origin.
            drawText(messageText, 0, 0);

            // The modelview is popped first, while it is still the current mode, then the
            // projection, undoing the pushes in reverse order.
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.Enable(EnableCap.DepthTest);
        }

        #endregion

        #region lights

        /// <summary>
        /// Applies lighting changes only when a change flag is set, then clears the flag, so the GL
        /// calls run once per change rather than every frame. GL transforms the light position by
        /// the modelview matrix current at the time of the call.
        /// </summary>
        private void setupLight()
        {
            if (Settings.LightsOnChanged)
            {
                if (Settings.LightsOn)
                    enableLighting();
                else
                    disableLighting();

                Settings.LightsOnChanged = false;
            }

            if (Settings.LightsPositionChanged)
            {
                GL.Light(LightName.Light0, LightParameter.Position, Settings.LightPosition);
                Settings.LightsPositionChanged = false;
            }
        }

        /// <summary>
        /// Normalize makes GL rescale normals to unit length, which keeps lighting correct after
        /// GL.Scale calls such as the symbol scaling.
        /// </summary>
        private void enableLighting()
        {
            GL.Enable(EnableCap.Lighting);
            GL.Enable(EnableCap.Light0);
            GL.Enable(EnableCap.Normalize);
        }

        private void disableLighting()
        {
            GL.Disable(EnableCap.Lighting);
            GL.Disable(EnableCap.Light0);
            GL.Disable(EnableCap.Normalize);
        }

        #endregion

        #region selection

        /// <summary>
        /// Prepares GL state for a selection pass and must run before the model is drawn in that
        /// pass. OpenGL mode registers the select buffer, enters Select render mode and clears the
        /// name stack. Colour picking turns off blending and lighting and uses flat shading, so
        /// each pick colour reaches the framebuffer unchanged. Frustum culling needs no setup, and
        /// any other method throws.
        /// </summary>
        private void initSelection()
        {
            switch (SelectionManager.Instance.SelectionMethod)
            {
                case SelectionMethod.OpenGL:
                    fillArrayWithZero(selectBuffer); //don't know if necessary, but precautional in sense of clear state
                    // The buffer must be registered before switching to Select mode.
                    GL.SelectBuffer(selectBuffer.Length, selectBuffer);
                    GL.RenderMode(OpenTK.Graphics.OpenGL.RenderingMode.Select);
                    GL.InitNames();
                    break;
                case SelectionMethod.ColorPicking:
                    GL.ShadeModel(ShadingModel.Flat);
                    GL.Disable(EnableCap.Blend);
                    GL.Disable(EnableCap.Lighting);
                    break;
                case SelectionMethod.FrustumCulling:
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Ends a selection pass. For the two buffer-based methods it first waits for GL to finish
        /// drawing, so the results are complete. Mode is reset to Render, and hits are sent to the
        /// focus list when the pass ran in Focus mode. Colour picking restores blending and smooth
        /// shading, and re-enables lighting only when LightsOn is set.
        /// </summary>
        private void processSelection()
        {
            if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL
                || SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
            {
                GL.Flush();
                GL.Finish();
            }
            bool collectToFocusList = Mode == RenderingMode.Focus;
            var previousMode = Mode;
            Mode = RenderingMode.Render;

            switch (SelectionManager.Instance.SelectionMethod)
            {
                case SelectionMethod.OpenGL:
                    // Leaving Select mode returns the number of hit records written to the select
                    // buffer.
                    int hits = GL.RenderMode(OpenTK.Graphics.OpenGL.RenderingMode.Render);
                    // A negative count means the select buffer overflowed. The buffer is doubled
                    // and the model redrawn in the mode from before this pass, so the redraw runs
                    // the same pick again; no hits are processed this pass.
                    if (hits < 0)
                    {
                        selectBuffer = new uint[selectBuffer.Length * 2];
                        Mode = previousMode;
                        DrawModel_BeforePostModel();
                        break;
                    }
                    if (hits > 0)
                    {
                        SelectionManager.Instance.ProcessRecordsInSelectionBuffer(hits, ref selectBuffer, collectToFocusList);
                    }
                    break;
                case SelectionMethod.ColorPicking:
                    SelectionManager.Instance.ProcessColorsInRenderBuffer(Settings.BackgroundColor, collectToFocusList);
                    if (Settings.LightsOn)
                        GL.Enable(EnableCap.Lighting);
                    GL.Enable(EnableCap.Blend);
                    GL.ShadeModel(ShadingModel.Smooth);
                    break;
                case SelectionMethod.FrustumCulling:
                    SelectionManager.Instance.CullByFrustumBox(collectToFocusList, PreScene);
                    break;
            }
        }

        #endregion

        #region clean

        /// <summary>
        /// Outside selection mode this is always false; in selection mode it is true when
        /// entityType is not among the selectable flags.
        /// </summary>
        private bool cannotDrawEntityType(SelectionEntityType entityType)
        { return IsSelectionMode && !SelectionManager.Instance.SelectionEntityType.HasFlag(entityType); }
        #endregion
    }
}
