/*
 * Draws, as part of the Rendering class, the legend for the currently shown FE mesh parameter set
 * and the element-type geometry split by kind (points, curves, surfaces, 2D and 3D interfaces,
 * solids). The legend method picks one parameter collection from Settings flags, keeps the
 * drawable entries, sizes the legend from their names, then draws colour swatches and labels in
 * two passes. Both passes walk the entries in the same Point, Curve, Surface, Solid order, so each
 * label lands on its swatch's row. Each drawElementTypes_ method applies a shared guard and then
 * hands each drawable RE, BE or interface type to a per-type helper with that category's sizes.
 * The curve helper also separates curves with an invalid beam vector and draws the beam render
 * objects.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AvalonDock.Layout;
using CALMENO.GeometryLibrary;
using QuickFont;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using Microsoft.Scripting;
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        /// <summary>
        /// Only one parameter set is shown, chosen by flag priority: type, then size, then
        /// advanced, and extrusion when none of those is set. If both ShowFEMeshTypeParams and
        /// ShowFEMeshSizeParams are true, the type parameters win.
        /// </summary>
        private void drawFEMeshParamsLegend()
        {
            if (!canDrawFEMeshParams())
            {
                return;
            }

            IEnumerable<FEMeshParams> feMeshParams = null;
            string header = null;
            if (Settings.ShowFEMeshTypeParams)
            {
                header = feMeshTypeParamsHeader;
                feMeshParams = DataCenter.Instance.FEMeshTypeParams;
            }
            else if (Settings.ShowFEMeshSizeParams)
            {
                header = feMeshSizeParamsHeader;
                feMeshParams = DataCenter.Instance.FEMeshSizeParams;
            }
            else if (Settings.ShowFEMeshAdvancedParams)
            {
                header = feMeshAdvancedParamsHeader;
                feMeshParams = DataCenter.Instance.FEMeshAdvancedParams;
            }
            else
            {
                header = feMeshExtrusionParamsHeader;
                feMeshParams = DataCenter.Instance.FEMeshExtrusionParams;
            }
            // Where is deferred, so isDrawableFEMeshParams runs again every time feMeshParams is
            // enumerated below (Any, Count and each grouped loop).
            feMeshParams = feMeshParams.Where(pars => isDrawableFEMeshParams(pars));

            // With nothing drawable the method returns before beginDrawingLegend, so no legend
            // frame is started and no finishDrawingLegend call is owed.
            if (!feMeshParams.Any())
            {
                return;
            }

            // Pairs each parameter with its displayed name, so the width measurement and the label
            // pass use the same strings.
            List<Tuple<FEMeshParams, string>> feMeshDescriptions = new List<Tuple<FEMeshParams, string>>();
            foreach (var item in feMeshParams)
            {
                feMeshDescriptions.Add(new Tuple<FEMeshParams, string>(item, item.Name));
            }

            // The width comes from the entry names together with the header text.
            float legendWidth = getLegendWidth(feMeshDescriptions.Select(p => p.Item2), header);
            float legendRowHeight = getLegendRowHeight();

            //plus 1 is for the header
            var rowCount = feMeshParams.Count() + 1;
            // Example: three drawable parameters with a row height of 20 give rowCount 4 and a
            // legend height of 80.
            float legendHeight = rowCount * legendRowHeight;

            // Opens the legend that finishDrawingLegend closes at the end of this method.
            beginDrawingLegend(legendWidth, legendHeight, legendRowHeight);

            //for the header
            GL.Translate(0.0f, -(legendRowHeight), 0.0f);

            // Each swatch loop sets the entry's colour, draws the shared rectangle and moves one
            // row down. The four loops must stay in the same order as the label loops below, or
            // colours and names would no longer match row by row.
            foreach (FEMeshParams feMeshParam in feMeshParams.Where(p => p.TargetGmType == GmObjectType.Point))
            {
                GL.Color4(feMeshParam.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias(false);

                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }

            foreach (FEMeshParams feMeshParam in feMeshParams.Where(p => p.TargetGmType == GmObjectType.Curve))
            {
                GL.Color4(feMeshParam.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias(false);

                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }

            foreach (FEMeshParams feMeshParam in feMeshParams.Where(p => p.TargetGmType == GmObjectType.Surface))
            {
                GL.Color4(feMeshParam.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias(false);

                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }

            foreach (FEMeshParams feMeshParam in feMeshParams.Where(p => p.TargetGmType == GmObjectType.Solid))
            {
                GL.Color4(feMeshParam.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias(false);

                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }

            // Resets the matrix so the label pass does not inherit the downward translations from
            // the swatch pass. The next translate moves text to the right of the swatch column and
            // lowers it by a quarter of the font size.
            GL.LoadIdentity();

            GL.Color4(Settings.BlackOrWhiteColor4);
            GL.Translate(LegendColorRectangleWidth + Settings.RenderFontSize,
                         legendRowHeight - (0.25 * Settings.RenderFontSize),
                         0.0);

            // The negative x offset cancels the column shift just applied, so the header starts at
            // the swatch column's left edge while entry names sit to the right of their swatches.
            drawText(header, -LegendColorRectangleWidth - Settings.RenderFontSize, 0.0f);
            GL.Translate(0.0f, -(legendRowHeight), 0.0f);

            // Same Point, Curve, Surface, Solid order as the swatch loops, so each name is drawn
            // on the row of its colour.
            foreach (var feMeshParamDesc in feMeshDescriptions.Where(p => p.Item1.TargetGmType == GmObjectType.Point))
            {
                drawText(feMeshParamDesc.Item2, 0.0f, 0.0f);
                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }
            foreach (var feMeshParamDesc in feMeshDescriptions.Where(p => p.Item1.TargetGmType == GmObjectType.Curve))
            {
                drawText(feMeshParamDesc.Item2, 0.0f, 0.0f);
                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }
            foreach (var feMeshParamDesc in feMeshDescriptions.Where(p => p.Item1.TargetGmType == GmObjectType.Surface))
            {
                drawText(feMeshParamDesc.Item2, 0.0f, 0.0f);
                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }
            foreach (var feMeshParamDesc in feMeshDescriptions.Where(p => p.Item1.TargetGmType == GmObjectType.Solid))
            {
                drawText(feMeshParamDesc.Item2, 0.0f, 0.0f);
                GL.Translate(0.0f, -(legendRowHeight), 0.0f);
            }

            finishDrawingLegend();
        }

        /// <summary>
        /// True when element types are hidden entirely or when all four category flags are off.
        /// Spring types count in this check, although the loops in this file iterate only RE, BE
        /// and interface collections.
        /// </summary>
        private bool cannotDrawElementType()
        {
            return !Settings.ShowElementTypes
                || (!Settings.ShowBETypes && !Settings.ShowRETypes && !Settings.ShowInterfaceTypes && !Settings.ShowSpringTypes);
        }
        /// <summary>
        /// The draw methods share one guard: the ElementTypes entity must be drawable, element
        /// types must be enabled, selection mode must be off and the geometry kind must be shown.
        /// Each enabled category is then drawn with its own normal and selected point sizes.
        /// </summary>
        private void drawElementTypes_Points()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes) || cannotDrawElementType() || IsSelectionMode || !Settings.ShowPoints)
            {
                return;
            }

            if (Settings.ShowRETypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.RETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Points(et, Settings.RETypePointSize, Settings.SelectedRETypePointSize);
                }
            }

            if (Settings.ShowBETypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.BETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Points(et, Settings.BETypePointSize, Settings.SelectedBETypePointSize);
                }
            }

            if (Settings.ShowInterfaceTypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.InterfaceTypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Points(et, Settings.InterfaceTypePointSize, Settings.SelectedInterfaceTypePointSize);
                }
            }
        }
        /// <summary>
        /// Same guard and category loops as the point pass, but with line widths instead of point
        /// sizes.
        /// </summary>
        private void drawElementTypes_Curves()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes) || cannotDrawElementType() || IsSelectionMode || !Settings.ShowCurves)
            {
                return;
            }

            if (Settings.ShowRETypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.RETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Curves(et, Settings.RETypeLineWidth, Settings.SelectedRETypeLineWidth);
                }
            }

            if (Settings.ShowBETypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.BETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Curves(et, Settings.BETypeLineWidth, Settings.SelectedBETypeLineWidth);
                }
            }

            if (Settings.ShowInterfaceTypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.InterfaceTypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Curves(et, Settings.InterfaceTypeLineWidth, Settings.SelectedInterfaceTypeLineWidth);
                }
            }
        }
        /// <summary>
        /// Surfaces take the category line widths too. RE, BE and interface types are drawn in that
        /// order.
        /// </summary>
        private void drawElementTypes_Surfaces()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes) || cannotDrawElementType() || IsSelectionMode || !Settings.ShowSurfaces)
            {
                return;
            }

            if (Settings.ShowRETypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.RETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Surfaces(et, Settings.RETypeLineWidth, Settings.SelectedRETypeLineWidth);
                }
            }

            if (Settings.ShowBETypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.BETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Surfaces(et, Settings.BETypeLineWidth, Settings.SelectedBETypeLineWidth);
                }
            }

            if (Settings.ShowInterfaceTypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.InterfaceTypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Surfaces(et, Settings.InterfaceTypeLineWidth, Settings.SelectedInterfaceTypeLineWidth);
                }
            }
        }
        /// <summary>
        /// Only the interface flag matters here, and the 2D interface types use the interface line
        /// widths.
        /// </summary>
        private void drawElementTypes_Interfaces2d()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes) || cannotDrawElementType() || IsSelectionMode || !Settings.ShowInterfaces2d)
            {
                return;
            }

            if (Settings.ShowInterfaceTypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.Interface2DTypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Interface2d(et, Settings.InterfaceTypeLineWidth, Settings.SelectedInterfaceTypeLineWidth);
                }
            }
        }
        /// <summary>
        /// Mirrors the 2D interface method but draws Interface3DTypes.
        /// </summary>
        private void drawElementTypes_Interfaces3d()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes) || cannotDrawElementType() || IsSelectionMode || !Settings.ShowInterfaces3d)
            {
                return;
            }

            if (Settings.ShowInterfaceTypes)
            {
                foreach (var et in DataCenter.Instance.ElementTypes.Interface3DTypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Interface3d(et, Settings.InterfaceTypeLineWidth, Settings.SelectedInterfaceTypeLineWidth);
                }
            }
        }
        /// <summary>
        /// Solids are drawn in BE, RE, interface order, unlike the RE-first order of the other
        /// passes.
        /// </summary>
        private void drawElementTypes_Solids()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes) || cannotDrawElementType() || IsSelectionMode || !Settings.ShowSolids)
            {
                return;
            }

            if (Settings.ShowBETypes)
            {
                foreach (ElementType et in DataCenter.Instance.ElementTypes.BETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Solids(et, Settings.BETypeLineWidth, Settings.SelectedBETypeLineWidth);
                }
            }

            if (Settings.ShowRETypes)
            {
                foreach (ElementType et in DataCenter.Instance.ElementTypes.RETypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Solids(et, Settings.RETypeLineWidth, Settings.SelectedRETypeLineWidth);
                }
            }

            if (Settings.ShowInterfaceTypes)
            {
                foreach (ElementType et in DataCenter.Instance.ElementTypes.InterfaceTypes.Where(et => isDrawableElementType(et)))
                {
                    drawElementType_Solids(et, Settings.InterfaceTypeLineWidth, Settings.SelectedInterfaceTypeLineWidth);
                }
            }
        }
        /// <summary>
        /// Highlighted points are excluded here. Arguments appear to follow the order size, line
        /// width, selected size, selected line width, so the point passes put the sizes in the
        /// point slots and 1.0 in the line-width slots.
        /// </summary>
        private void drawElementType_Points(ElementType elType, float pointSize, float selectedPointSize)
        {
            IEnumerable<GmPoint> points = elType.Points.Where(p => isDrawableGeometry(p) && !p.IsHighlighted);
            if (!points.Any())
            {
                return;
            }

            // The whole filtered set goes in one batch coloured by the element type, with
            // selection entity ElementTypes.
            drawGeometryBatch(points,
                              elType,
                              SelectionEntityType.ElementTypes,
                              elType.Color.Color4FromMediaColor(),
                              pointSize,
                              1.0f,
                              selectedPointSize,
                              1.0f);
        }
        private void drawElementType_Curves(ElementType elType, float lineWidth, float selectedLineWidth)
        {
            // Like points, highlighted and non-drawable curves are left out. An empty result ends
            // the method before any batch or beam drawing.
            IEnumerable<GmCurve> curves = elType.Curves.Where(c => isDrawableGeometry(c) && !c.IsHighlighted);

            if (!curves.Any())
            {
                return;
            }

            //GmSimpleCurves with invalid beam vector are drawn with the highlighted entity color
            IEnumerable<GmCurve> invalidLCSsCurves = curves.Where(c => c.ElementType.Geometry.GeometryType == ElementGeometryType.Curve
                                                                       && (c as GmSimpleCurve).HasInvalidBeamVector);
            // The complement of the invalid set. Both queries are deferred, so Contains
            // re-evaluates the invalid filter for each curve whenever validLCSsCurves is
            // enumerated.
            IEnumerable<GmCurve> validLCSsCurves = curves.Where(c => !invalidLCSsCurves.Contains(c));

            if (invalidLCSsCurves.Any())
            {
                // Invalid-beam curves are batched separately so their colour can be the
                // highlighted entity colour instead of the element type colour, while keeping the
                // normal line widths.
                drawGeometryBatch(invalidLCSsCurves,
                                  elType,
                                  SelectionEntityType.ElementTypes,
                                  Settings.HighlightedEntityColor,
                                  1.0f,
                                  lineWidth,
                                  1.0f,
                                  selectedLineWidth);
            }

            if (validLCSsCurves.Any())
            {
                // Valid curves use the element type's colour. Here the line-width slots carry
                // lineWidth and selectedLineWidth, and the point-size slots carry 1.0.
                drawGeometryBatch(validLCSsCurves,
                                  elType,
                                  SelectionEntityType.ElementTypes,
                                  elType.Color.DrawingColorFromMediaColor(),
                                  1.0f,
                                  lineWidth,
                                  1.0f,
                                  selectedLineWidth);
            }

            // Beam render objects are drawn only outside selection mode. Selection picking
            // therefore sees only the line batches above.
            if (!IsSelectionMode)
            {

                //Draw the RBO of beams which cannot be drawn as GL lines
                foreach (var beam in validLCSsCurves.OfType<GmSimpleCurve>().Where(c => c.BeamRBOs != null))
                {
                    foreach (var beamRBO in beam.BeamRBOs)
                    {
                        Material beamMaterial = beamRBO.Key;
                        SurfaceRBO rbo = beamRBO.Value;

                        Color4 beamColor = beamMaterial.Color.Color4FromMediaColor();
                        // Every style except Wireframe fills the triangles. Transparent,
                        // SolidAndFrame or a transparent layer replaces the colour's alpha with
                        // SolidColorAlpha first.
                        if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
                        {
                            if (Settings.DisplayStyle == ViewportDisplayStyle.Transparent || Settings.DisplayStyle == ViewportDisplayStyle.SolidAndFrame || beam.Layer.IsTransparent)
                            {
                                beamColor.A = Settings.SolidColorAlpha;
                            }
                            GL.Color4(beamColor);
                            rbo.DrawTrias(true);

                            // Contour lines are added on top of the fill only for styles other
                            // than Shade, SolidAndFrame and Solid. They are drawn at half
                            // brightness so they stay visible against the fill. Example: RGB (0.8,
                            // 0.4, 0.2) becomes (0.4, 0.2, 0.1), and alpha keeps its value.
                            if (Settings.DisplayStyle != ViewportDisplayStyle.Shade && Settings.DisplayStyle != ViewportDisplayStyle.SolidAndFrame && Settings.DisplayStyle != ViewportDisplayStyle.Solid)
                            {
                                Color4 adjustedColor = beamColor;

                                adjustedColor.R = beamColor.R * 0.5f;
                                adjustedColor.G = beamColor.G * 0.5f;
                                adjustedColor.B = beamColor.B * 0.5f;

                                GL.Color4(adjustedColor);
                                rbo.DrawContourLines();
                            }
                        }
                        else
                        {
                            // In Wireframe only the contour lines are drawn, at the material
                            // colour's full brightness and with its own alpha.
                            GL.Color4(beamColor);
                            rbo.DrawContourLines();
                        }
                    }
                }
            }
        }
    }
}
