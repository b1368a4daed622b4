/*
 * Draws the scene parts that depend on the current command or editing state, using immediate-mode
 * OpenGL calls: boundary-condition and curve labels, temporary geometry of the active CAD command,
 * load-case conditions, curves and curve control polygons. Each draw method first checks whether
 * its entity type may be drawn and whether the matching setting is on. It then filters a
 * DataCenter collection and passes the result to shared helpers such as drawAmObjectLabels,
 * drawGeometryBatch, drawText and drawLCS. In selection mode, geometry is drawn with identifiers
 * instead of display colors: either pushed onto the GL name stack (GLRendering) or encoded as a
 * color by SelectionManager.GetColorFromId (GLColorPiking). Several methods switch GL state
 * (lighting, line stipple, depth test, line width, point size) and restore only part of it, so
 * later draws inherit what is left.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Media3D;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using QuickFont;

namespace AtenaStudio.Preprocessor.Graphics {
    public partial class Rendering {
        /// <summary>
        /// Returns without drawing when the boundary-condition entity type is excluded or
        /// conditions are hidden in settings; otherwise labels only the conditions that are
        /// drawable and have IsShownLabel set.
        /// </summary>
        void drawBoundaryConditionLabels() {
            if(cannotDrawEntityType(SelectionEntityType.BoundaryConditions) || !this.Settings.ShowConditions) {
                return;
            }

            IEnumerable<AmCondition> boundaryConditions = DataCenter.Instance.AmConditions.Where(c => isDrawableCondition(c) && c.IsShownLabel);

            // The Where query is deferred, so the filter runs once for Any and again when
            // drawAmObjectLabels enumerates it.
            if(!boundaryConditions.Any()) {
                return;
            }

            this.drawAmObjectLabels(boundaryConditions);
        }

        /// <summary>
        /// Draws the active CAD command's temporary content; skipped entirely in selection mode, so
        /// none of it can be picked.
        /// </summary>
        void drawDynamic() {
            if(IsSelectionMode) {
                return;
            }

            // dočasná kóta - alespoň něco uvidí ...
            if(ActiveState.ActiveCADCommand != null) {

				// Update runs before every collection below is read, so each frame draws the
				// command's latest coordinate systems, highlights, geometry and text.
				ActiveState.ActiveCADCommand.Update();

                if(ActiveState.ActiveCADCommand.TempCoordinateSystems.Count > 0) {
                    // The matrix push and the scale of 2 enlarge the drawn coordinate systems
                    // about the current origin; PopMatrix below undoes the scale for later
                    // drawing.
                    GL.PushMatrix();
                    GL.Scale(2.0f, 2.0f, 2.0f);
                    GL.LineWidth(this.Settings.SelectedLineWidth);
                    // An alpha of 120 out of 255 makes the axis colors roughly half transparent.
                    Byte alpha = 120;

                    // The lighting state is recorded so that it is re-enabled afterwards only if
                    // it was on before.
                    Boolean isLightingEnabled = GL.IsEnabled(EnableCap.Lighting);

                    if(isLightingEnabled) {
                        GL.Disable(EnableCap.Lighting);
                    }

                    foreach(CcCoordinateSystem cs in ActiveState.ActiveCADCommand.TempCoordinateSystems) {
                        // Each temporary system is drawn with no second argument and with red,
                        // green and blue colors passed in that order, all sharing the same alpha.
                        this.drawLCS(
                            cs,
                            null,
                            new Color4(255, 0, 0, alpha),
                            new Color4(0, 255, 0, alpha),
                            new Color4(0, 0, 255, alpha)
                        );
                    }

                    if(isLightingEnabled) {
                        GL.Enable(EnableCap.Lighting);
                    }

                    // Line width is reset to 1, not to the width that was active before this
                    // block.
                    GL.LineWidth(1.0f);
                    GL.PopMatrix();
                }

                // vykreslí promítané body ...
                if(ActiveState.ActiveCADCommand.HighlightedDBOs.Count > 0) {
                    GL.Disable(EnableCap.Lighting);
                    // Line width and point size are one larger than the selected sizes, and every
                    // highlighted object uses the single highlight color, so highlights stand out
                    // from normal selection.
                    GL.LineWidth(this.Settings.SelectedLineWidth + 1);
                    GL.PointSize(this.Settings.SelectedPointSize + 1);
                    GL.Color4(this.Settings.HighlightedEntityColor);

                    // Each highlighted object draws its points, then lines, then triangles under
                    // the same state.
                    foreach(HighlightedDBO hdbo in ActiveState.ActiveCADCommand.HighlightedDBOs) {
                        hdbo.DrawPoints();
                        hdbo.DrawLines();
                        hdbo.DrawTriangles();
                    }

                    GL.Enable(EnableCap.Lighting);
                }

                // vykreslí dočasné geometrické prvky ...
                if(ActiveState.ActiveCADCommand.DBOs.Count > 0) {
                    GL.PointSize(this.Settings.DynamicPointSize);
                    // Two fixed colors for surfaces: opaque dark gray (0.25) for outlines and
                    // lighter gray with 0.4 alpha for faces.
                    float[] selectionColor = new float[] { 0.25f, 0.25f, 0.25f, 1.0f };
                    float[] selectionColorSolidFace = new float[] { 0.4f, 0.4f, 0.4f, 0.4f };
                    // Gray applies only until the first surface is drawn. After that,
                    // selectionColor stays current, so every later object in the loop draws in
                    // dark gray 0.25 instead of Gray.
                    GL.Color4(Color4.Gray);
                    GL.LineWidth(1);


                    foreach(DBO DBO in ActiveState.ActiveCADCommand.DBOs) {
                        // The objects are cast according to their Type; a type not listed in the
                        // switch is skipped.
                        switch(DBO.Type) {
                            case BOTypes.Point:
                                PointDBO pDBO = DBO as PointDBO;
                                pDBO.DrawPoints();
                                break;
                            case BOTypes.Curve:
                                CurveDBO cDBO = DBO as CurveDBO;
                                cDBO.DrawLines();
                                // The control polygon is drawn dotted when control polygons are
                                // enabled or an entity is being edited. While editing, only the
                                // control lines are drawn here, not the control points.
                                if(this.Settings.ShowControlPolygons || ActiveState.EditedEntity != null) {
                                    GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                                    GL.Enable(EnableCap.LineStipple);

                                    if(ActiveState.EditedEntity == null) {
                                        cDBO.DrawControlPoints();
                                    }

                                    cDBO.DrawControlLines();
                                    GL.Disable(EnableCap.LineStipple);
                                }

                                // Interpolation points are drawn whether or not the control
                                // polygon is shown.
                                cDBO.DrawInterpolationPoints();
                                break;
                            case BOTypes.Surface:
                                SurfaceDBO sDBO = DBO as SurfaceDBO;
                                sDBO.DrawSelectionLines();
                                sDBO.DrawContourLines();
                                if(this.Settings.ShowControlPolygons || ActiveState.EditedEntity != null) {
                                    GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                                    GL.Enable(EnableCap.LineStipple);

                                    if(ActiveState.EditedEntity == null) {
                                        sDBO.DrawControlPoints();
                                    }

                                    sDBO.DrawControlLines();
                                    GL.Disable(EnableCap.LineStipple);
                                }
                                // Faces are drawn translucent after the outlines; the color is
                                // then switched back to dark gray for the next object.
                                GL.Color4(selectionColorSolidFace);
                                sDBO.DrawTriangles();
                                GL.Color4(selectionColor);
                                break;
                            case BOTypes.Solid:
                                SolidDBO solidDBO = DBO as SolidDBO;
                                solidDBO.DrawContourLines();
                                solidDBO.DrawSelectionLines();
                                break;
                        }
                    }
                }

                // vykreslí dočasné geometrické prvky ...
                if(ActiveState.ActiveCADCommand.TempDBOs.Count > 0) {
                    // Every temporary object is drawn with the dotted stipple and the temporary
                    // point size. Stipple is enabled once for the whole loop and disabled after
                    // it.
                    CurveStyle cs = CurveStyle.Dotted;
                    GL.PointSize(this.Settings.TempPointSize);
                    GL.Color4(Color4.Gray);
                    GL.Enable(EnableCap.LineStipple);
                    GL.LineStipple(cs.Factor, cs.Pattern);

                    foreach(DBO DBO in ActiveState.ActiveCADCommand.TempDBOs) {
                        switch(DBO.Type) {
                            case BOTypes.Point:
                                PointDBO pDBO = DBO as PointDBO;
                                pDBO.DrawPoints();
                                break;
                            case BOTypes.Curve:
                                CurveDBO cDBO = DBO as CurveDBO;
                                cDBO.DrawLines();
                                break;
                            case BOTypes.Surface:
                                SurfaceDBO sDBO = DBO as SurfaceDBO;
                                sDBO.DrawSelectionLines();
                                sDBO.DrawControlLines();
                                break;
                            case BOTypes.Solid:
                                SolidDBO solidDBO = DBO as SolidDBO;
                                solidDBO.DrawSelectionLines();
                                solidDBO.DrawContourLines();
                                break;
                        }
                    }

                    GL.Disable(EnableCap.LineStipple);
                }

                // Text is drawn between Font.Begin and Font.End. Depth testing is off while it is
                // drawn, so labels stay visible in front of geometry.
                if(ActiveState.ActiveCADCommand.TempText.Count > 0) {
                    GL.Color4(Color4.Gray);
                    this.Settings.Font.Begin();
                    GL.Disable(EnableCap.DepthTest);

                    // Each entry pairs a 3D anchor point with the string drawn at it.
                    foreach((CcPoint3d, String) t in ActiveState.ActiveCADCommand.TempText) {
                        this.drawText(t.Item2, this.Settings.Font, t.Item1);
                    }

                    GL.Enable(EnableCap.DepthTest);
                    this.Settings.Font.End();
                }
            }
        }

        /// <summary>
        /// Load-case conditions are drawn only in selection mode with the LoadCases flag set. Every
        /// drawable condition of every load case is passed to drawBoundaryCondition with true as
        /// its second argument.
        /// </summary>
        void drawLoadCases() {
            if(!this.canSelectLoadCase()) {
                return;
            }

            foreach(AmLoadCase lc in DataCenter.Instance.AmLoadCases) {
                foreach(AmCondition c in lc.AllConditions.Where(c => this.isDrawableCondition(c))) {
                    this.drawBoundaryCondition(c, true);
                }
            }
        }

        Boolean canSelectLoadCase() {
            // HasFlag treats SelectionEntityType as a bit set, so other entity types may be
            // selectable at the same time.
            return this.IsSelectionMode && SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.LoadCases);
        }

        void drawCurves() {
            if(cannotDrawEntityType(SelectionEntityType.Curves) || !this.Settings.ShowCurves) {
                return;
            }

            // Outside selection mode, curves that carry their own Color are drawn first, at the
            // selected line width, in that color and with parent id 0. The batch below applies its
            // own filter independently.
            if(!IsSelectionMode) {
                //vykreslit vektory
                IEnumerable<GmCurve> vectors = DataCenter.Instance.GmCurves.Where(p => p.Color != null);
                if(vectors.Any()) {
                    GL.LineWidth(this.Settings.SelectedLineWidth);
                    foreach(GmCurve fixedPoint in vectors) {
                        GL.Color4(fixedPoint.Color.Value);
                        drawCurve(fixedPoint, 0, SelectionEntityType.Curves);
                    }
                }
            }

            // The batch gets only drawable curves that have an RBO, plus the curve color and the
            // normal and selected point and line sizes from settings.
            IEnumerable<GmCurve> curves = DataCenter.Instance.GmCurves.Where(c => this.isDrawableGeometry(c, true) && c.RBO != null);

            if(!curves.Any()) {
                return;
            }

            this.drawGeometryBatch(curves, null, SelectionEntityType.Curves, this.Settings.CurveColor, this.Settings.PointSize, this.Settings.LineWidth, this.Settings.SelectedPointSize, this.Settings.SelectedLineWidth);
        }

        void drawCurves(IEnumerable<GmCurve> curves, Int32 parentEntityId, SelectionEntityType entityType) {
            foreach(GmCurve item in curves) {
                // A positive parentEntityId makes every curve report the parent's id when picked;
                // for example, 7 makes all curves pick as 7, while 0 makes each curve use its own
                // Id.
                Int32 id = parentEntityId > 0 ? parentEntityId : item.Id;
                this.drawCurve(item, id, entityType);
            }
        }

        void drawCurvesControlPolygons() {
            // While a NURBS curve is being edited, only that curve's control polygon is drawn, and
            // the general control-polygon path below is skipped.
            if(ActiveState.EditedEntity != null && ActiveState.EditedEntity is GmNurbsCurve) {
                if(this.cannotDrawEntityType(SelectionEntityType.NurbsCurveControlPoints)) {
                    return;
                }

                this.drawEditedNurbsCurveControlPolygons(ActiveState.EditedEntity as GmNurbsCurve);

                return;
            }

            // The general path requires curves to be shown and ShowControlPolygons to be on.
            if(this.cannotDrawEntityType(SelectionEntityType.Curves) || !this.Settings.ShowCurves || !this.Settings.ShowControlPolygons) {
                return;
            }

            IEnumerable<GmCurve> curves = DataCenter.Instance.GmCurves.Where(c => this.isDrawableGeometry(c, true) && c.RBO != null);

            if(!curves.Any()) {
                return;
            }

            GL.PointSize(this.Settings.PointSize);
            GL.Color4(this.Settings.ControlPolygonColor);
            // Control lines use the dotted stipple, which is disabled again after the loop.
            GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
            GL.Enable(EnableCap.LineStipple);

            foreach(GmCurve c in curves) {
                c.RBO.DrawControlLines();
                c.RBO.DrawControlPoints();
            }

            GL.Disable(EnableCap.LineStipple);
        }

        void drawEditedNurbsCurveControlPolygons(GmNurbsCurve nurbsCurve) {
            // Outside selection mode, control points are drawn in four passes split by IsSelected
            // and IsFocused, each pass with a color from createColorForEntity. Only the first pass
            // (neither selected nor focused) uses PointSize; the other three use
            // SelectedPointSize. For example, a selected but unfocused point gets
            // createColorForEntity(true, false, false, ...) at the selected size.
            if(!this.IsSelectionMode) {
                //Vykreslí kontrolní body NurbsUbd
                GL.PointSize(this.Settings.PointSize);
                //neselektovane body
                GL.Color4(this.createColorForEntity(false, false, false, this.Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach(GmControlPoint cp in nurbsCurve.InnerControlPoints.Where(p => !p.IsSelected && !p.IsFocused)) {
                    CcControlPoint controlPoint = cp.ControlPoint;
                    CcPoint3d ctp = controlPoint.Location;
                    GL.Vertex3(ctp.ToVector3());
                }
                GL.End();
                GL.PointSize(this.Settings.SelectedPointSize);
                //zvyraznene body
                GL.Color4(this.createColorForEntity(false, true, false, this.Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach(GmControlPoint cp in nurbsCurve.InnerControlPoints.Where(p => !p.IsSelected && p.IsFocused)) {
                    CcControlPoint controlPoint = cp.ControlPoint;
                    CcPoint3d ctp = controlPoint.Location;
                    GL.Vertex3(ctp.ToVector3());
                }
                GL.End();

                //vymece nove body
                GL.Color4(this.createColorForEntity(true, false, false, this.Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach(GmControlPoint cp in nurbsCurve.InnerControlPoints.Where(p => p.IsSelected && !p.IsFocused)) {
                    CcControlPoint controlPoint = cp.ControlPoint;
                    CcPoint3d ctp = controlPoint.Location;
                    GL.Vertex3(ctp.ToVector3());
                }
                GL.End();
                //vymece focused body
                GL.Color4(this.createColorForEntity(true, true, false, this.Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach(GmControlPoint cp in nurbsCurve.InnerControlPoints.Where(p => p.IsSelected && p.IsFocused)) {
                    CcControlPoint controlPoint = cp.ControlPoint;
                    CcPoint3d ctp = controlPoint.Location;
                    GL.Vertex3(ctp.ToVector3());
                }
                GL.End();

                // The normal point size is restored before the dotted control lines are drawn.
                GL.PointSize(this.Settings.PointSize);
                GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                GL.Enable(EnableCap.LineStipple);

                nurbsCurve.RBO.DrawControlLines();

                GL.Disable(EnableCap.LineStipple);
            } else {
                //vykresli kontrolni body NURBSu s ID GmControlPointu
                //vyzkousime GLRendering 0
                if(SelectionManager.Instance.SelectionMethod == SelectionMethod.GLRendering) {
                    // For name-stack picking, each control point gets the names 128 and then its
                    // Id. Each point has its own Begin/End because OpenGL does not allow
                    // name-stack calls between Begin and End.
                    foreach(GmControlPoint cp in nurbsCurve.InnerControlPoints) {

                        GL.PushName(128);
                        GL.PushName(cp.Id);
                        GL.Begin(PrimitiveType.Points);
                        CcControlPoint controlPoint = cp.ControlPoint;
                        CcPoint3d ctp = controlPoint.Location;
                        GL.Vertex3(ctp.ToVector3());
                        GL.End();
                        GL.PopName();
                        GL.PopName();
                    }
                }

                //nebo jeste GLColorPiking 1
                if(SelectionManager.Instance.SelectionMethod == SelectionMethod.GLColorPiking) {
                    // For color picking, each control point is drawn in a color encoded from its
                    // Id and the NurbsCurveControlPoints type.
                    foreach(GmControlPoint cp in nurbsCurve.InnerControlPoints) {

                        Single r;
                        Single g;
                        Single b;
                        Single alfa;

                        SelectionManager.GetColorFromId(cp.Id, SelectionEntityType.NurbsCurveControlPoints, out r, out g, out b, out alfa);

                        GL.Color4(r, g, b, alfa);
                        GL.Begin(PrimitiveType.Points);
                        CcControlPoint controlPoint = cp.ControlPoint;
                        CcPoint3d ctp = controlPoint.Location;
                        GL.Vertex3(ctp.ToVector3());
                        GL.End();
                    }
                }

            }
        }

        /// <summary>
        /// Outside selection mode, a curve without an RBO is skipped. In selection mode, rbo is
        /// used without a check, so callers must pass curves that have an RBO.
        /// </summary>
        void drawCurve(GmCurve curve, Int32 parentEntityId, SelectionEntityType entityType) {
            CurveRBO rbo = curve.RBO;

            if(!this.IsSelectionMode) {//Nejsem v rezimu GL SelectioN
                if(rbo != null) {
                    rbo.DrawLines();
                }
            } else {//Jsem v rezimu glSelection
                if(SelectionManager.Instance.SelectionMethod == SelectionMethod.GLRendering) {
                    // The entity type is pushed before the id, so a name-stack hit records the
                    // type first and then the id.
                    GL.PushName((Int32)entityType);
                    GL.PushName(parentEntityId);
                    rbo.DrawLines();
                    GL.PopName();
                    GL.PopName();
                } else if(SelectionManager.Instance.SelectionMethod == SelectionMethod.GLColorPiking) {

                    Single r;
                    Single g;
                    Single b;
                    Single alfa;

                    // The color encodes parentEntityId together with entityType. If neither
                    // selection method matches, nothing is drawn.
                    SelectionManager.GetColorFromId(parentEntityId, entityType, out r, out g, out b, out alfa);

                    GL.Color4(r, g, b, alfa);
                    rbo.DrawLines();
                }
            }
        }

        /// <summary>
        /// Labels curves that pass isDrawableGeometry with false and have IsShownLabel set; unlike
        /// drawCurves, no RBO is required.
        /// </summary>
        void drawCurveLabels() {
            if(cannotDrawEntityType(SelectionEntityType.Curves) || !this.Settings.ShowCurves) {
                return;
            }

            IEnumerable<GmCurve> curves = DataCenter.Instance.GmCurves.Where(c => this.isDrawableGeometry(c, false) && c.IsShownLabel);

            if(!curves.Any()) {
                return;
            }

            this.Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);

            foreach(GmCurve c in curves) {
                // A named curve is labelled "Id - Name", for example Id 12 named Beam gives "12 -
                // Beam"; an unnamed curve shows only its Id.
                String text = !String.IsNullOrEmpty(c.Name) ? String.Format("{0} - {1}", c.Id, c.Name) : c.Id.ToString();
                // Each label is anchored at the curve's MidPoint, with depth testing off so it is
                // drawn over the geometry.
                this.drawText(text, this.Settings.Font, c.MidPoint);
            }

            GL.Enable(EnableCap.DepthTest);
            this.Settings.Font.End();
        }
    }
}
