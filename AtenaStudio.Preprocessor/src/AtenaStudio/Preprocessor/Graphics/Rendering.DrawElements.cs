/*
 * Draws overlay graphics for the OpenGL view: dashed guide lines, screen-size symbols at a point,
 * along a straight segment or along a curve's segments, material-coloured geometry, a material
 * legend and monitor symbols. Symbol placement first projects 3D points to window coordinates with
 * the camera's MVP matrix and viewport. It then swaps the projection for an orthographic
 * pixel-space one, so symbols keep a fixed on-screen size however far the camera is. Each symbol
 * is drawn once per rotation matrix from getRotationMatrices or getRotationMatrixFromDirection.
 * The symbol routines pop every matrix they push and leave Modelview as the current matrix mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using static AtenaStudio.Preprocessor.Graphics.Rendering3D;
using MatrixMode = OpenTK.Graphics.OpenGL.MatrixMode;
using Material = AtenaStudio.Preprocessor.Data.Materials.Material;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        /// <summary>
        /// Draws a dashed segment between two points in the current coordinates; stipple is turned
        /// off again afterwards so later lines are drawn solid.
        /// </summary>
        private void drawGuidingLine(CcPoint3d startPoint, CcPoint3d endPoint, OpenTK.Graphics.Color4 color)
        {
            GL.Color4(color);
            GL.Enable(EnableCap.LineStipple);
            GL.LineStipple(2, 0xAAAA);
            GL.Begin(PrimitiveType.Lines);
            GL.Vertex3(startPoint.X, startPoint.Y, startPoint.Z);
            GL.Vertex3(endPoint.X, endPoint.Y, endPoint.Z);
            GL.End();
            GL.Disable(EnableCap.LineStipple);
        }

        /// <summary>
        /// Draws the symbol set once at a single 3D position, at a size that does not depend on
        /// camera distance; nothing is drawn if the position cannot be projected to the window.
        /// </summary>
        private void drawGraphicsSymbolOnPosition(IProjectEntity projectObject, CcPoint3d position, List<float[]> rotationMatrices,
            OpenTK.Graphics.Color4 triangleColor, OpenTK.Graphics.Color4 lineColor, double symbolsScale)
        {
            Vector4 viewport = PreScene.Camera.Viewport;
            Matrix4d mvpMatrix = PreScene.Camera.MVPMatrix;
            Vector4d position3DToWindow = new Vector4d();

            bool result = CcProjectionMatrix.TransformObjectCoordsToWindow(
                new Vector4d(position.X, position.Y, position.Z, 1),
                mvpMatrix,
                viewport,
                ref position3DToWindow);

            if (!result)
                return;

            #region otherChangesToViewMatrix

            // The projection is replaced by a pixel-unit orthographic box and moved to the
            // symbol's window position. Y is mirrored against the viewport height, e.g. height 600
            // and projected Y 100 give 500, and the following Scale flips the Y axis.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, viewport[2], 0, viewport[3], 100, -100);
            GL.Translate(position3DToWindow.X, viewport[3] - position3DToWindow.Y, position3DToWindow.Z);
            GL.Scale(1, -1, 1);

            GL.MatrixMode(MatrixMode.Modelview);
            // Modelview is pushed but not reset, so the translate and scale below are added on top
            // of the current modelview.
            GL.PushMatrix();

            GL.Translate(scene.Camera.ViewCenterX,
                scene.Camera.ViewCenterY,
                scene.Camera.ViewCenterZ);
            GL.Scale(symbolsScale, symbolsScale, symbolsScale);

            #endregion otherChangesToViewMatrix

            // Each rotation gets its own push/pop so rotations do not accumulate; an empty list
            // draws nothing.
            foreach (var rotMatrix in rotationMatrices)
            {
                GL.PushMatrix();
                GL.MultMatrix(rotMatrix);
                drawGraphicsSymbol(projectObject, triangleColor, lineColor);
                GL.PopMatrix();
            }

            // Pops happen in reverse order of the pushes: modelview first, then projection, and
            // the mode is then set back to Modelview.
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
        }

        /// <summary>
        /// Spreads symbols at equal screen-space distances along the curve's rendered line
        /// segments; returns early when the curve has no render data.
        /// </summary>
        private void drawGraphicsSymbolsAlongCurve(IProjectEntity projectOjbect, GmCurve curve, List<float[]> rotationMatrices,
            OpenTK.Graphics.Color4 triangleColor, OpenTK.Graphics.Color4 lineColor, double symbolsScale)
        {
            if (curve.RBOData == null)
                return;

            Vector3[] lineVertices = curve.RBOData.LinesVertices;
            int[] lineIndices = curve.RBOData.LinesIndices;

            List<Vector4d> lineVertices4d = new List<Vector4d>();

            double cumulativeSum = 0;

            // Indices are read in pairs, one pair per segment. A segment is dropped if either end
            // fails to project, so lineVertices4d always holds whole pairs and cumulativeSum is
            // the window-space length of the kept segments only.
            for (int i = 0; i < lineIndices.Length; i += 2)
            {
                Vector3 v0 = lineVertices[lineIndices[i]];
                Vector3 v1 = lineVertices[lineIndices[i + 1]];

                Vector4d vw0 = new Vector4d();
                Vector4d vw1 = new Vector4d();

                bool result = CcProjectionMatrix.TransformObjectCoordsToWindow(
                    new Vector4d(v0.X, v0.Y, v0.Z, 1),
                    scene.Camera.MVPMatrix,
                    scene.Camera.Viewport,
                    ref vw0);

                if (!result)
                    continue;

                result = CcProjectionMatrix.TransformObjectCoordsToWindow(
                    new Vector4d(v1.X, v1.Y, v1.Z, 1),
                    scene.Camera.MVPMatrix,
                    scene.Camera.Viewport,
                    ref vw1);

                if (!result)
                    continue;

                lineVertices4d.Add(vw0);
                lineVertices4d.Add(vw1);
                cumulativeSum += (vw0 - vw1).Length;
            }

            // Symbol count is the screen length divided by SymbolsOnCurveBoundingBoxSize, rounded
            // up, with a minimum of 2 and forced to be even. For example, length 500 and size 60
            // give 8.33, which becomes 9 and then 10; the step is 50. Zero length gives 2.
            int numberOfSymbols = (int)Math.Ceiling(cumulativeSum / Settings.SymbolsOnCurveBoundingBoxSize);
            if (numberOfSymbols < 2)
                numberOfSymbols = 2;
            else if (numberOfSymbols % 2 != 0)
                numberOfSymbols++;

            double symbolsStep = cumulativeSum / numberOfSymbols;

            List<Vector4d> pointsForSymbols = new List<Vector4d>();

            // The second pass walks the kept segments again and tracks the running length in
            // cumulativeSum2. The first kept vertex always gets a symbol, and each later target
            // lies one symbolsStep further along.
            double nextSymbolCummulativeSum = 0;
            double cumulativeSum2 = 0;
            for (int i = 0; i < lineVertices4d.Count; i += 2)
            {
                Vector4d vw0 = lineVertices4d[i];
                Vector4d vw1 = lineVertices4d[i + 1];
                if (i == 0)
                {
                    pointsForSymbols.Add(vw0);
                    nextSymbolCummulativeSum += symbolsStep;
                }

                double previousStepSum = cumulativeSum2;
                cumulativeSum2 += (vw0 - vw1).Length;

                // Targets inside the current segment are placed by linear interpolation at
                // fraction (target - length before segment) / segment length. For example, with
                // step 50 and a first segment of length 120, points go at fractions 50/120 and
                // 100/120.
                while (cumulativeSum2 > nextSymbolCummulativeSum)
                {
                    double stepOnLineSegment = (nextSymbolCummulativeSum - previousStepSum) / (vw0 - vw1).Length;
                    Vector4d xx = new Vector4d(
                        vw0.X + (vw1.X - vw0.X) * stepOnLineSegment,
                        vw0.Y + (vw1.Y - vw0.Y) * stepOnLineSegment,
                        vw0.Z + (vw1.Z - vw0.Z) * stepOnLineSegment,
                        1);

                    pointsForSymbols.Add(xx);
                    nextSymbolCummulativeSum += symbolsStep;
                }

                // The end of the last kept segment is always added, so the curve's visible end
                // gets a symbol. The strict > above keeps the loop from placing a point exactly at
                // the total length.
                if (i == lineVertices4d.Count - 2)
                    pointsForSymbols.Add(vw1);
            }

            #region otherChangesToViewMatrix

            Vector4 viewport = PreScene.Camera.Viewport;
            Matrix4d mvpMatrix = PreScene.Camera.MVPMatrix;

            // Only the projection is replaced here. Each symbol's window position is applied on
            // the projection stack inside the loop below, while rotation and scale sit on the
            // modelview stack.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, viewport[2], 0, viewport[3], 100, -100);


            // Modelview is set up once per rotation: view centre, scale, then the rotation. That
            // way the per-point loop only has to push and pop the projection matrix.
            foreach (var rotationMatrix in rotationMatrices)
            {
                GL.MatrixMode(MatrixMode.Modelview);
                GL.PushMatrix();

                GL.Translate(scene.Camera.ViewCenterX,
                    scene.Camera.ViewCenterY,
                    scene.Camera.ViewCenterZ);
                GL.Scale(symbolsScale, symbolsScale, symbolsScale);
                GL.MultMatrix(rotationMatrix);

                for (int i = 0; i < pointsForSymbols.Count; i++)
                {
                    Vector4d pointOnScreen = pointsForSymbols[i];

                    // Points outside the viewport rectangle, from 0 to width and 0 to height in
                    // unmirrored window coordinates, are skipped.
                    if (pointOnScreen.X < 0 || pointOnScreen.X > viewport.Z ||
                        pointOnScreen.Y < 0 || pointOnScreen.Y > viewport.W)
                        continue;

                    // The mode stays Projection for the rest of this inner loop. It is switched
                    // back to Modelview only after the loop, to pop the matrix pushed for this
                    // rotation.
                    GL.MatrixMode(MatrixMode.Projection);
                    GL.PushMatrix();
                    GL.Translate(pointOnScreen.X, viewport[3] - pointOnScreen.Y, pointOnScreen.Z);
                    GL.Scale(1, -1, 1);

                    drawGraphicsSymbol(projectOjbect, triangleColor, lineColor);
                    GL.PopMatrix();
                }

                GL.MatrixMode(MatrixMode.Modelview);
                GL.PopMatrix();
            }

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);

            #endregion otherChangesToViewMatrix
        }

        /// <summary>
        /// Places symbols evenly on a straight segment in window space. A count below 2 covers a
        /// failed projection of either endpoint, for which calculateNumberOfSymbolsOnLine returns
        /// 0.
        /// </summary>
        private void drawGraphicsSymbolsAlongLine(IProjectEntity projectObject, CcPoint3d startP, CcPoint3d endP, List<float[]> rotationMatrices,
            OpenTK.Graphics.Color4 triangleColor, OpenTK.Graphics.Color4 lineColor, double symbolsScale)
        {
            int numberOfSymbols = calculateNumberOfSymbolsOnLine(startP.ToVector3(), endP.ToVector3(), out Vector4d winStartP, out Vector4d winEndP);

            if (numberOfSymbols < 2)
                return;

            Vector4 viewport = PreScene.Camera.Viewport;
            Matrix4d mvpMatrix = PreScene.Camera.MVPMatrix;

            // The step divides by count minus 1 so that the first and last symbols land exactly on
            // the two endpoints. For example, window X from 100 to 400 with 4 symbols gives step
            // 100 and positions 100, 200, 300 and 400.
            double symbolStep_X = (winEndP.X - winStartP.X) / (numberOfSymbols - 1);
            double symbolStep_Y = (winEndP.Y - winStartP.Y) / (numberOfSymbols - 1);
            double symbolStep_Z = (winEndP.Z - winStartP.Z) / (numberOfSymbols - 1);

            #region otherChangesToViewMatrix

            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, viewport[2], 0, viewport[3], 100, -100);

            for (int i = 0; i < numberOfSymbols; i++)
            {
                double symbolPosition_X = winStartP.X + symbolStep_X * i;
                double symbolPosition_Y = winStartP.Y + symbolStep_Y * i;
                double symbolPosition_Z = winStartP.Z + symbolStep_Z * i;

                // Off-screen positions are skipped before any push, so the push/pop pairs stay
                // balanced.
                if (symbolPosition_X < 0 || symbolPosition_X > viewport.Z ||
                    symbolPosition_Y < 0 || symbolPosition_Y > viewport.W)
                    continue;

                // This pushes the projection matrix, because the mode is still Projection from the
                // Ortho setup or from the end of the previous iteration.
                GL.PushMatrix();
                GL.Translate(symbolPosition_X, viewport[3] - symbolPosition_Y, symbolPosition_Z);
                GL.Scale(1, -1, 1);

                GL.MatrixMode(MatrixMode.Modelview);
                GL.PushMatrix();

                GL.Translate(scene.Camera.ViewCenterX,
                    scene.Camera.ViewCenterY,
                    scene.Camera.ViewCenterZ);
                GL.Scale(symbolsScale, symbolsScale, symbolsScale);

                foreach (var rotMatrix in rotationMatrices)
                {
                    GL.PushMatrix();
                    GL.MultMatrix(rotMatrix);
                    drawGraphicsSymbol(projectObject, triangleColor, lineColor);
                    GL.PopMatrix();
                }

                GL.PopMatrix();

                // Switching back to Projection before popping restores the ortho matrix for the
                // next symbol. The next iteration then pushes onto the projection stack again.
                GL.MatrixMode(MatrixMode.Projection);
                GL.PopMatrix();
            }
            // Pops the ortho projection pushed before the loop, then restores Modelview as the
            // current mode.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();

            #endregion otherChangesToViewMatrix

            GL.MatrixMode(MatrixMode.Modelview);
        }

        /// <summary>
        /// Projects both endpoints and returns the window coordinates together with the symbol
        /// count. The count is 0 if either projection fails; in that case the outputs may be zero
        /// or only partly written. Otherwise the count is the ceiling of window distance /
        /// SymbolsOnCurveBoundingBoxSize with a minimum of 2, e.g. distance 250 and size 100 give
        /// 3. Unlike the curve case, the count is not rounded to an even number.
        /// </summary>
        private int calculateNumberOfSymbolsOnLine(Vector3 startP3d, Vector3 endP3d, out Vector4d winStartP, out Vector4d winEndP)
        {
            winStartP = Vector4d.Zero;
            winEndP = Vector4d.Zero;

            bool result = CcProjectionMatrix.TransformObjectCoordsToWindow(new
                Vector4d(startP3d.X, startP3d.Y, startP3d.Z, 1),
                scene.Camera.MVPMatrix,
                scene.Camera.Viewport,
                ref winStartP);

            if (!result)
                return 0;

            result = CcProjectionMatrix.TransformObjectCoordsToWindow(new
                Vector4d(endP3d.X, endP3d.Y, endP3d.Z, 1),
                scene.Camera.MVPMatrix,
                scene.Camera.Viewport,
                ref winEndP);

            if (!result)
                return 0;

            double distance = (winEndP - winStartP).Length;
            double returnValue = System.Math.Ceiling(distance / Settings.SymbolsOnCurveBoundingBoxSize);
            return (int)System.Math.Max(2, returnValue);
        }

        /// <summary>
        /// Adds one 4x4 matrix per flag set, in the order ZPos, ZNeg, XNeg, XPos, YPos, YNeg, so
        /// several flags draw the symbol several times. GL.MultMatrix reads the arrays column by
        /// column. Read that way, each matrix sends the symbol's local +Y to the opposite of the
        /// flagged axis; for example, ZPos sends +Y to -Z and YPos sends +Y to -Y. YNeg is the
        /// identity.
        /// </summary>
        private List<float[]> getRotationMatrices(AxisType axes)
        {
            List<float[]> symbolRotationMatrices = new List<float[]>();
            if (axes.HasFlag(AxisType.ZPos))
            {
                float[] rotMatrix = new[] {
                    1f, 0f, 0f, 0f,
                    0f, 0f, -1f, 0f,
                    0f, 1f, 0f, 0f,
                    0f, 0f, 0f, 1f
                };

                symbolRotationMatrices.Add(rotMatrix);
            }

            if (axes.HasFlag(AxisType.ZNeg))
            {
                float[] rotMatrix = new[] {
                    1f, 0f, 0f, 0f,
                    0f, 0f, 1f, 0f,
                    0f, -1f, 0f, 0f,
                    0f, 0f, 0f, 1f
                };

                symbolRotationMatrices.Add(rotMatrix);
            }

            if (axes.HasFlag(AxisType.XNeg))
            {
                float[] rotMatrix = new[] {
                    0f, -1f, 0f, 0f,
                    1f, 0f, 0f, 0f,
                    0f, 0f, 1f, 0f,
                    0f, 0f, 0f, 1f
                };

                symbolRotationMatrices.Add(rotMatrix);
            }


            if (axes.HasFlag(AxisType.XPos))
            {
                float[] rotMatrix = new[] {
                    0f, 1f, 0f, 0f,
                    -1f, 0f, 0f, 0f,
                    0f, 0f, 1f, 0f,
                    0f, 0f, 0f, 1f
                };

                symbolRotationMatrices.Add(rotMatrix);
            }


            if (axes.HasFlag(AxisType.YPos))
            {
                float[] rotMatrix = new[] {
                    -1f, 0f, 0f, 0f,
                    0f, -1f, 0f, 0f,
                    0f, 0f, 1f, 0f,
                    0f, 0f, 0f, 1f
                };

                symbolRotationMatrices.Add(rotMatrix);
            }

            if (axes.HasFlag(AxisType.YNeg))
            {
                float[] rotMatrix = new[] {
                    1f, 0f, 0f, 0f,
                    0f, 1f, 0f, 0f,
                    0f, 0f, 1f, 0f,
                    0f, 0f, 0f, 1f
                };

                symbolRotationMatrices.Add(rotMatrix);
            }

            return symbolRotationMatrices;
        }

        /// <summary>
        /// Builds a matrix that turns the symbol's local +Y toward the given direction. Directions
        /// parallel to +Y skip CreateRotation. A negative Y component gives a matrix that negates X
        /// and Y, and a positive one gives the identity. The values are taken in row order and
        /// narrowed to float for GL.MultMatrix.
        /// </summary>
        private float[] getRotationMatrixFromDirection(CcVector3d direction)
        {
            CcVector3d v0 = new CcVector3d(0, 1, 0);
            CcVector3d v1 = direction.ToUnitVector();

            if (v0.IsParallelTo(v1) != 0)
            {

                if (v1.Y < 0)
                {
                    CcTMatrix matrix = CcTMatrix.Identity;
                    matrix.M00 = -1;
                    matrix.M11 = -1;
                    return Array.ConvertAll(matrix.ValuesInRowOrder, x => (float)x);
                }

                return Array.ConvertAll(CcTMatrix.Identity.ValuesInRowOrder, x => (float)x);
            }

            CcTMatrix tMatrix = CcTMatrix.CreateRotation(v0, v1);
            return Array.ConvertAll(tMatrix.ValuesInRowOrder, x => (float)x);
        }

        #region Materials

        /// <summary>
        /// Each of these six passes has the same gate: nothing is drawn in selection mode, when
        /// materials are hidden or when the materials entity type cannot be drawn. Each pass draws
        /// only one geometry type, so every type can be drawn in its own pass.
        /// </summary>
        private void drawMaterials_Points()
        {
            if (cannotDrawEntityType(SelectionEntityType.Materials) ||
                !Settings.ShowMaterials ||
                IsSelectionMode)
                return;

            // The query is deferred, so isDrawableMaterial runs again in the foreach after Any.
            IEnumerable<Material> drawableMaterials = DataCenter.Instance.Materials.Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
                return;

            foreach (Material material in drawableMaterials)
                drawMaterial_Geometry<GmPoint>(material);
        }

        private void drawMaterials_Curves()
        {
            if (cannotDrawEntityType(SelectionEntityType.Materials) ||
                !Settings.ShowMaterials ||
                IsSelectionMode)
                return;

            IEnumerable<Material> drawableMaterials = DataCenter.Instance.Materials.Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
                return;

            foreach (Material material in drawableMaterials)
                drawMaterial_Geometry<GmCurve>(material);
        }

        private void drawMaterials_Surfaces()
        {
            if (cannotDrawEntityType(SelectionEntityType.Materials) ||
                !Settings.ShowMaterials ||
                IsSelectionMode)
                return;

            IEnumerable<Material> drawableMaterials = DataCenter.Instance.Materials.Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
                return;

            foreach (Material material in drawableMaterials)
            {
                drawMaterial_Geometry<GmSurface>(material);
            }
        }

        private void drawMaterials_Solids()
        {
            if (cannotDrawEntityType(SelectionEntityType.Materials) ||
                !Settings.ShowMaterials ||
                IsSelectionMode)
                return;

            IEnumerable<Material> drawableMaterials = DataCenter.Instance.Materials.Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
                return;

            foreach (Material material in drawableMaterials)
                drawMaterial_Geometry<GmSolid>(material);
        }

        private void drawMaterials_Interfaces2d()
        {
            if (cannotDrawEntityType(SelectionEntityType.Materials) ||
                !Settings.ShowMaterials ||
                IsSelectionMode)
                return;

            IEnumerable<Material> drawableMaterials = DataCenter.Instance.Materials.Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
                return;

            foreach (Material material in drawableMaterials)
                drawMaterial_Geometry<GmInterface2d>(material);
        }

        private void drawMaterials_Interfaces3d()
        {
            if (cannotDrawEntityType(SelectionEntityType.Materials) ||
                !Settings.ShowMaterials ||
                IsSelectionMode)
                return;

            IEnumerable<Material> drawableMaterials = DataCenter.Instance.Materials.Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
                return;

            foreach (Material material in drawableMaterials)
                drawMaterial_Geometry<GmInterface3d>(material);
        }

        /// <summary>
        /// For each distinct element type of the material, this collects the drawable geometry of
        /// type T that is not highlighted. The geometry is batched with the material's colour and
        /// the material point and line size settings. Element types with no such geometry are
        /// skipped.
        /// </summary>
        private void drawMaterial_Geometry<T>(Material material) where T : GmObject
        {
            foreach (ElementType elementType in material.DistinctElementTypes)
            {
                var materialEntities = elementType.GeometryEntities.OfType<T>().
                    Where(p => isDrawableGeometry(p, false) && !p.IsHighlighted);

                if (materialEntities.Any())
                {
                    drawGeometryBatch<T, Material>(materialEntities,
                        material,
                        SelectionEntityType.Materials,
                        ColorsHelper.Color4FromMediaColor(material.Color),
                        Settings.MaterialPointSize,
                        Settings.MaterialLineWidth,
                        Settings.SelectedMaterialPointSize,
                        Settings.SelectedMaterialLineWidth);
                }
            }
        }

        /// <summary>
        /// Draws the material legend: a colour box per material, then names, under a header row.
        /// Width comes from the names and the header; height is one row per material plus one for
        /// the header, e.g. 3 materials with row height 20 give 80.
        /// </summary>
        private void drawMaterialsLegend()
        {
            if (!Settings.ShowMaterials)
                return;

            IEnumerable<Material> materials = DataCenter.Instance.Materials.Where(p => isDrawableMaterial(p));

            if (!materials.Any())
                return;

            float legendWidth = getLegendWidth(materials.Select(p => p.Name), new string[] { materialHeader });
            float rowHeight = getLegendRowHeight();
            float legendHeight = materials.Count() * rowHeight + rowHeight;

            beginDrawingLegend(legendWidth, legendHeight, rowHeight);

            // The first step down skips the header row, so colour box n lines up with the name row
            // n drawn below. Both loops enumerate the same query, so they visit the materials in
            // the same order.
            GL.Translate(0, -rowHeight, 0);

            foreach (Material material in materials)
            {
                GL.Color4(ColorsHelper.Color4FromMediaColor(material.Color));
                _legendColorRectangleRBO.DrawTrias();

                GL.Translate(0, -rowHeight, 0);
            }

            #region Draw text

            // Resets the modelview before drawing text. Text starts one box width plus one font
            // size to the right, and 0.25 font size below the top of the row.
            GL.LoadIdentity();
            GL.Color4(Settings.BlackOrWhiteColor4);

            GL.Translate(LegendColorRectangleWidth + Settings.RenderFontSize, rowHeight - 0.25 * Settings.RenderFontSize, 0);

            // The header gets an offset equal to minus that horizontal shift, while names use 0
            // and stay to the right of the colour boxes.
            drawText(materialHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
            GL.Translate(0, -rowHeight, 0);

            foreach (var material in materials)
            {
                drawText(material.Name, 0);
                GL.Translate(0, -rowHeight, 0);
            }

            #endregion Draw text

            // Closes the state opened by beginDrawingLegend; the two calls must stay paired.
            finishDrawingLegend();
        }

        #endregion Materials

        #region Monitors

        /// <summary>
        /// Draws a symbol for each piece of geometry assigned to a drawable monitor. It uses a
        /// fixed (0,-1,0) direction, centre spread, and the same colour for triangles and lines.
        /// Line width is 2 while drawing and is set back to 1 at the end.
        /// </summary>
        private void drawMonitors()
        {
            if (cannotDrawEntityType(SelectionEntityType.Monitors) ||
                !Settings.ShowMonitors)
                return;

            IEnumerable<AmMonitor> monitors = DataCenter.Instance.AmMonitors.Where(m => isDrawableMonitor(m));

            if (!monitors.Any())
                return;

            GL.LineWidth(2);

            CcVector3d direction = new CcVector3d(0, -1, 0);
            // Unmarked monitors are drawn first and marked ones second, so marked symbols are
            // painted after, and over, unmarked ones.
            foreach (AmMonitor monitor in monitors.Where(m => getUnmarkedAllPredicate<AmMonitor>().Invoke(m)))
            {
                OpenTK.Graphics.Color4 color = createColorForEntity(monitor, ColorsHelper.Color4FromMediaColor(monitor.Color));

                foreach (var geometry in monitor.AssignedGeometry)
                    drawGraphicsSymbols(geometry, monitor, direction, GraphicsSymbolSpread.Center, color, color);
            }

            foreach (AmMonitor monitor in monitors.Where(m => getIsMarkedPredicate<AmMonitor>().Invoke(m)))
            {
                OpenTK.Graphics.Color4 color = createColorForEntity(monitor, ColorsHelper.Color4FromMediaColor(monitor.Color));

                foreach (var geometry in monitor.AssignedGeometry)
                    drawGraphicsSymbols(geometry, monitor, direction, GraphicsSymbolSpread.Center, color, color);
            }

            GL.LineWidth(1);
        }

        #endregion Monitors
    }
}
