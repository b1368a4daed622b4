/*
 * Renders 2D interface entities from the Interfaces2d map, whose keys are the geometry objects and
 * whose values hold visibility, colour and line width. Every public-facing draw returns early
 * unless cannotDrawEntityType is false and ShowInterfaces2d is set. Filled triangles and wireframe
 * outlines both go through drawInterfaces2dCore, which splits on selection mode and then on
 * selection method. Mesh lines and labels loop over the map on their own. The interior pass sets a
 * polygon offset of (1, -3) and leaves it at (1, -2) on exit.
 */
using System;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// 交互界面(2d) 実体描画
        /// </summary>
        private void drawInterfaces2dInterior()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) || !Settings.ShowInterfaces2d)
            {
                return;
            }

            //ポリゴンオフセット
            //頂点や面を描画する前に、指定された量だけ奥行きに沿った値を与えてから補間を実行するようにする。
            //つまり、物体の輪郭情報のゆがみが防止され、深さがより正確に計算される。
            GL.PolygonOffset(1, -3);

            //Transparent
            if (!IsSelectionMode && IsTransparentStyle)
            {
                // In transparent display the triangles go out in two passes. With back faces
                // culled, only front-facing triangles are drawn; then, with front faces culled,
                // only back-facing ones are drawn. Culling is switched off again afterward.
                GL.Enable(EnableCap.CullFace);
                GL.CullFace(CullFaceMode.Back);
                drawInterfaces2dCore(drawTrias: true);
                GL.CullFace(CullFaceMode.Front);
                drawInterfaces2dCore(drawTrias: true);
                GL.Disable(EnableCap.CullFace);
            }
            else
            {
                // Selection mode and opaque styles draw a single pass and leave the cull state
                // unchanged.
                drawInterfaces2dCore(drawTrias: true);
            }

            //ポリゴンオフセットを戻す
            GL.PolygonOffset(1, -2);
        }

        /// <summary>
        /// When drawTrias is true it draws filled triangles from the entity's RBO; when false it
        /// draws the RBO's selection lines at the entry's line width. Hidden entries are skipped in
        /// both modes, but frozen ones only in selection mode.
        /// </summary>
        private void drawInterfaces2dCore(bool drawTrias)
        {
            if (IsSelectionMode)
            {
                foreach (var pair in Interfaces2d)
                {
                    //未表示の時は何もしない
                    if (!pair.Value.IsVisible)
                        continue;

                    GmInterface2d intLn = pair.Key;

                    //要素が固定されていたら、描画処理をしない
                    if (isFrozen(intLn))
                        continue;

                    if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                    {
                        int id = intLn.Id;
                        // Two names are pushed, entity type first and then id, so a hit record
                        // carries both. The two PopName calls keep the name stack balanced for the
                        // next entity.
                        GL.PushName((int)SelectionEntityType.Interfaces2d);
                        GL.PushName(id);
                        if (drawTrias)
                            intLn.RBO.DrawTrias(false);
                        else
                        {
                            GL.LineWidth(pair.Value.LineWidth);
                            intLn.RBO.DrawSelectionLines();
                        }
                        GL.PopName();
                        GL.PopName();
                    }
                    else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                    {
                        // An entity goes into the colour-pick pass when Interfaces2d is among the
                        // types being picked, or when the display style is neither Wireframe nor
                        // WireframeSurfaceMesh; otherwise nothing is drawn for it.
                        if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces2d)
                            || (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe
                            && Settings.DisplayStyle != ViewportDisplayStyle.WireframeSurfaceMesh
                            && Settings.DisplayStyle != ViewportDisplayStyle.Wireframe))
                        {
                            // GetColorFromId turns the id and entity type into the RGBA colour
                            // that this entity is drawn with for picking.
                            SelectionManager.GetColorFromId(intLn.Id, SelectionEntityType.Interfaces2d, out float r, out float g, out float b, out float al);
                            GL.Color4(r, g, b, al);
                            if (drawTrias)
                                intLn.RBO.DrawTrias(false);
                            else
                            {
                                GL.LineWidth(pair.Value.LineWidth);
                                intLn.RBO.DrawSelectionLines();
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var pair in Interfaces2d)
                {
                    //未表示の時は何もしない
                    if (!pair.Value.IsVisible)
                        continue;

                    GmInterface2d intLn = pair.Key;

                    // The display colour is set once per entity and serves both the triangle draw
                    // and the line draw.
                    GL.Color4(pair.Value.PointOrLineColor);
                    if (drawTrias)
                        intLn.RBO.DrawTrias(true);
                    else
                    {
                        GL.LineWidth(pair.Value.LineWidth);
                        intLn.RBO.DrawSelectionLines();
                    }
                }
            }
        }

        private void drawInterfaces2dSelectionLines()
        {
            // Outlines are drawn only in the plain Wireframe style, not in WireframeSurfaceMesh.
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d)
                || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowInterfaces2d)
                return;
            drawInterfaces2dCore(drawTrias: false);
        }

        private void drawInterfaces2dLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) || !Settings.ShowInterfaces2d)
            {
                return;
            }

            // Each label overwrites the font colour, so the original is saved here and put back
            // after Font.End.
            var tmpColor = Settings.Font.Options.Colour;
            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);//2D文字をデプステストで除去しないようにする
            foreach (var pair in Interfaces2d)
            {
                if (pair.Value.IsVisible && pair.Key.IsShownLabel)
                {
                    GmInterface2d intPt = pair.Key;

                    Settings.Font.Options.Colour = pair.Value.PointOrLineColor;
                    // With Id 7 and Name "Top" the label reads "7 - Top"; a null or empty name
                    // gives just "7".
                    string text = string.IsNullOrEmpty(intPt.Name) ? intPt.Id.ToString()
                        : $"{intPt.Id} - {intPt.Name}";
                    drawText(text, Settings.Font, intPt.CenterPoint, 0f, 0f);
                }
            }
            // Depth testing is turned back on whatever its state was before the labels.
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
            Settings.Font.Options.Colour = tmpColor;
        }

        /// <summary>
        /// Mesh lines are drawn only outside selection mode and only in the SurfaceMesh or
        /// WireframeSurfaceMesh styles.
        /// </summary>
        private void drawInterfaces2dMesh()
        {
            //選択時はメッシュは表示しない
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) || IsSelectionMode || !Settings.ShowInterfaces2d)
            {
                return;
            }

            //表示モード
            if (Settings.DisplayStyle != ViewportDisplayStyle.SurfaceMesh && Settings.DisplayStyle != ViewportDisplayStyle.WireframeSurfaceMesh)
            {
                return;
            }

            foreach (var pair in Interfaces2d)
            {
                if (pair.Value.IsVisible)
                {
                    GmInterface2d intLn = pair.Key;

                    GL.Color4(pair.Value.PointOrLineColor);
                    // No line width is set here, so whatever width earlier drawing left applies.
                    intLn.RBO.DrawMeshLines();
                }
            }
        }
    }
}
