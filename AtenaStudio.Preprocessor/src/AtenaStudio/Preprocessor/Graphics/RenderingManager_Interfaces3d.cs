/*
 * Renders 3D interface entities from the Interfaces3d map, using two buffers per entity:
 * SurfaceRBO supplies the filled triangles and RBO the outline lines. drawInterfaces3dInterior and
 * drawInterfaces3dSelectionLines both route through drawInterfaces3dCore, which splits on
 * selection mode and then on selection method. drawInterfaces3dLabels writes id and name text at
 * each centre point.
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
        /// 交互界面(3d) 実体描画
        /// </summary>
        private void drawInterfaces3dInterior()
        {
            // Returns early when cannotDrawEntityType rules out 3D interfaces or ShowInterfaces3d
            // is off, so the polygon offset is changed only after this check passes.
            if (cannotDrawEntityType(SelectionEntityType.Interfaces3d) || !Settings.ShowInterfaces3d)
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
                // Transparent display draws the surface twice: front-facing triangles with back
                // faces culled, then back-facing ones with front faces culled. Culling is disabled
                // afterward.
                GL.Enable(EnableCap.CullFace);
                GL.CullFace(CullFaceMode.Back);
                drawInterfaces3dCore(drawTrias: true);
                GL.CullFace(CullFaceMode.Front);
                drawInterfaces3dCore(drawTrias: true);
                GL.Disable(EnableCap.CullFace);
            }
            else
            {
                drawInterfaces3dCore(drawTrias: true);
            }

            //ポリゴンオフセットを戻す
            GL.PolygonOffset(1, -2);
        }

        /// <summary>
        /// Triangles come from SurfaceRBO and outlines from RBO. In selection mode, hidden and
        /// frozen entities are skipped. In display mode only hidden ones are, and an entity whose
        /// needed buffer is null is passed over instead of drawn.
        /// </summary>
        private void drawInterfaces3dCore(bool drawTrias)
        {
            if (IsSelectionMode)
            {
                foreach (var pair in Interfaces3d)
                {
                    //未表示の時は何もしない
                    if (!pair.Value.IsVisible)
                        continue;

                    GmInterface3d intPt = pair.Key;

                    //要素が固定されていたら、描画処理をしない
                    if (isFrozen(intPt))
                        continue;

                    if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                    {
                        int id = intPt.Id;
                        // The type name is pushed under the id, and both are popped afterward,
                        // which leaves the name stack as it was.
                        GL.PushName((int)SelectionEntityType.Interfaces3d);
                        GL.PushName(id);
                        if (drawTrias)
                            intPt.SurfaceRBO.DrawTrias(false);
                        else
                        {
                            GL.LineWidth(pair.Value.LineWidth);
                            intPt.RBO.DrawSelectionLines();
                        }
                        GL.PopName();
                        GL.PopName();
                    }
                    else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                    {
                        // For colour picking the entity is drawn when Interfaces3d is a picked
                        // type or when the style is neither Wireframe nor WireframeSurfaceMesh.
                        if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces3d)
                            || (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe
                            && Settings.DisplayStyle != ViewportDisplayStyle.WireframeSurfaceMesh
                            && Settings.DisplayStyle != ViewportDisplayStyle.Wireframe))
                        {
                            // The id and the Interfaces3d type go to GetColorFromId, and the
                            // returned RGBA becomes the current colour.
                            SelectionManager.GetColorFromId(intPt.Id, SelectionEntityType.Interfaces3d, out float r, out float g, out float b, out float al);
                            GL.Color4(r, g, b, al);
                            if (drawTrias)
                                intPt.SurfaceRBO.DrawTrias(false);
                            else
                            {
                                GL.LineWidth(pair.Value.LineWidth);
                                intPt.RBO.DrawSelectionLines();
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var pair in Interfaces3d)
                {
                    //未表示の時は何もしない
                    if (!pair.Value.IsVisible)
                        continue;

                    GmInterface3d intPt = pair.Key;

                    // The colour is set even when the null check below skips the draw.
                    GL.Color4(pair.Value.PointOrLineColor);
                    if (drawTrias)
                    {
                        if (intPt.SurfaceRBO != null)
                            intPt.SurfaceRBO.DrawTrias(true);
                    }
                    else
                    {
                        if (intPt.RBO != null)
                        {
                            GL.LineWidth(pair.Value.LineWidth);
                            intPt.RBO.DrawSelectionLines();
                        }
                    }
                }
            }
        }

        private void drawInterfaces3dSelectionLines()
        {
            // Outlines are drawn only in the plain Wireframe style and only when 3D interfaces are
            // shown.
            if (cannotDrawEntityType(SelectionEntityType.Interfaces3d)
                || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowInterfaces3d)
                return;
            drawInterfaces3dCore(drawTrias: false);
        }

        /// <summary>
        /// 交互界面(3d) ラベル描画
        /// </summary>
        private void drawInterfaces3dLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces3d) || !Settings.ShowInterfaces3d)
            {
                return;
            }

            // The font colour changes per label, so it is saved before Begin and restored after
            // End.
            var tmpColor = Settings.Font.Options.Colour;
            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);//2D文字をデプステストで除去しないようにする
            foreach (var pair in Interfaces3d)
            {
                if (pair.Value.IsVisible && pair.Key.IsShownLabel)
                {
                    GmInterface3d intPt = pair.Key;

                    Settings.Font.Options.Colour = pair.Value.PointOrLineColor;
                    // An unnamed interface with Id 12 is labelled "12"; if it is named "Base", the
                    // label becomes "12 - Base".
                    string text = string.IsNullOrEmpty(intPt.Name) ? intPt.Id.ToString()
                        : $"{intPt.Id} - {intPt.Name}";
                    // The label is anchored at CenterPoint with zero offsets.
                    drawText(text, Settings.Font, intPt.CenterPoint, 0f, 0f);
                }
            }
            // Depth testing is re-enabled regardless of its state before the labels were drawn.
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
            Settings.Font.Options.Colour = tmpColor;
        }
    }
}
