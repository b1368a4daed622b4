/*
 * Builds the per-entity drawing settings (point size, line width, point/line color, fill color and
 * visibility flags) for geometric-model objects and for analytic-model conditions, monitors,
 * selections and spring types. Each geometric getter first asks getGmObjectCommonProperties, which
 * applies the first enabled display mode that fits the object. If none fits, the getter builds
 * defaults from the object's focus, selection and highlight state and the colors in Settings,
 * passed through createColorForEntity. Every geometric result then goes through
 * includeLayerAndGmObjectProperties, so layer and lock state override whichever colors were
 * chosen. The analytic getters skip both steps and derive their line color by scaling the fill
 * color with colorCoeffOfGraphicSymbolLines.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;
using CALMENO.GeometryLibrary;
using RennoVex;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Graphics
{
    public unsafe partial class RenderingManager : IDisposable
    {
        #region NewRendering

        /// <summary>
        /// Walks a fixed priority chain and returns the first branch that matches: FE mesh size,
        /// type, advanced and extrusion parameters, then layers, materials, and RE, BE and
        /// interface element types, then a macro solid's own interface type, then spring types.
        /// Returns null when nothing matches so callers fall back to defaults. Example: with
        /// ShowFEMeshParams, ShowFEMeshSizeParams and ShowLayers all on, an object that has both
        /// visible mesh size parameters and a layer gets the mesh size color; the layer color is
        /// used only when no mesh-parameter branch applies.
        /// </summary>
        private RenderingProperties getGmObjectCommonProperties(GmObject gmObject)
        {
            // Null is the signal every per-type getter tests to decide whether to build its own
            // default properties.
            RenderingProperties properties = null;

            // Each mesh-parameter branch needs the master ShowFEMeshParams switch, its own switch,
            // a non-null parameter object and that object's IsVisible flag.
            if (Settings.ShowFEMeshParams && Settings.ShowFEMeshSizeParams && gmObject.FEMeshSizeParams != null && gmObject.FEMeshSizeParams.IsVisible)
            {
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.FEMeshSizeParams,
                    Settings.SelectedFEMeshParamsPointSize,
                    Settings.SelectedFEMeshParamsLineWidth,
                    Settings.FEMeshParamsPointSize,
                    Settings.FEMeshParamsLineWidth,
                    gmObject.FEMeshSizeParams.Color
                );
            }
            else if (Settings.ShowFEMeshParams && Settings.ShowFEMeshTypeParams && gmObject.FEMeshTypeParams != null && gmObject.FEMeshTypeParams.IsVisible)
            {
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.FEMeshTypeParams,
                    Settings.SelectedFEMeshParamsPointSize,
                    Settings.SelectedFEMeshParamsLineWidth,
                    Settings.FEMeshParamsPointSize,
                    Settings.FEMeshParamsLineWidth,
                    gmObject.FEMeshTypeParams.Color
                );
            }
            else if (Settings.ShowFEMeshParams && Settings.ShowFEMeshAdvancedParams && gmObject.FEMeshAdvancedParams != null && gmObject.FEMeshAdvancedParams.IsVisible)
            {
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.FEMeshAdvancedParams,
                    Settings.SelectedFEMeshParamsPointSize,
                    Settings.SelectedFEMeshParamsLineWidth,
                    Settings.FEMeshParamsPointSize,
                    Settings.FEMeshParamsLineWidth,
                    gmObject.FEMeshAdvancedParams.Color
                );
            }
            else if (Settings.ShowFEMeshParams && Settings.ShowFEMeshExtrusionParams && gmObject.FEMeshExtrusionParams != null && gmObject.FEMeshExtrusionParams.IsVisible)
            {
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.FEMeshExtrusionParams,
                    Settings.SelectedFEMeshParamsPointSize,
                    Settings.SelectedFEMeshParamsLineWidth,
                    Settings.FEMeshParamsPointSize,
                    Settings.FEMeshParamsLineWidth,
                    gmObject.FEMeshExtrusionParams.Color
                );
            }
            else if (Settings.ShowLayers && gmObject.Layer != null)
            {
                // The layer branch passes the object itself as the second argument and reuses the
                // FE mesh parameter sizes; layer visibility is not tested here but is copied later
                // by includeLayerAndGmObjectProperties.
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject,
                    Settings.SelectedFEMeshParamsPointSize,
                    Settings.SelectedFEMeshParamsLineWidth,
                    Settings.FEMeshParamsPointSize,
                    Settings.FEMeshParamsLineWidth,
                    gmObject.Layer.Color
                );
            }
            else if (Settings.ShowMaterials && gmObject.ElementType != null && gmObject.ElementType.IsVisible && gmObject.ElementType.Material != null && gmObject.ElementType.Material.IsVisible)
            {
                // The material color is used only when both the element type and its material are
                // visible.
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.ElementType.Material,
                    Settings.SelectedMaterialPointSize,
                    Settings.SelectedMaterialLineWidth,
                    Settings.MaterialPointSize,
                    Settings.MaterialLineWidth,
                    gmObject.ElementType.Material.Color
                );
            }
            else if (Settings.ShowElementTypes && Settings.ShowRETypes && gmObject.ElementType != null && gmObject.ElementType is Data.ElementTypes.REType && gmObject.ElementType.IsVisible)
            {
                // The element-type branches test the runtime class of ElementType, so for a given
                // element type at most one of the RE, BE, interface and spring branches can match.
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.ElementType,
                    Settings.SelectedRETypePointSize,
                    Settings.SelectedRETypeLineWidth,
                    Settings.RETypePointSize,
                    Settings.RETypeLineWidth,
                    gmObject.ElementType.Color
                );
            }
            else if (Settings.ShowElementTypes && Settings.ShowBETypes && gmObject.ElementType != null && gmObject.ElementType is Data.ElementTypes.BEType && gmObject.ElementType.IsVisible)
            {
                // Only the BE branch can swap the element type's color for another one.
                System.Windows.Media.Color color;
                // Objects with invalid shell or beam vectors are drawn in the highlighted-entity
                // color instead of their element type's color.
                if (gmObject.HasInvalidShellOrBeamVectors)
                {
                    color = Helpers.ColorsHelper.MediaColorFromColor4(Settings.HighlightedEntityColor);
                }
                else
                {
                    color = gmObject.ElementType.Color;
                }
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.ElementType,
                    Settings.SelectedBETypePointSize,
                    Settings.SelectedBETypeLineWidth,
                    Settings.BETypePointSize,
                    Settings.BETypeLineWidth,
                    color
                );
            }
            else if (Settings.ShowElementTypes && Settings.ShowInterfaceTypes && gmObject.ElementType != null && gmObject.ElementType is Data.ElementTypes.InterfaceType && gmObject.ElementType.IsVisible)
            {
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.ElementType,
                    Settings.SelectedInterfaceTypePointSize,
                    Settings.SelectedInterfaceTypeLineWidth,
                    Settings.InterfaceTypePointSize,
                    Settings.InterfaceTypeLineWidth,
                    gmObject.ElementType.Color
                );
            }
            else if (Settings.ShowElementTypes && Settings.ShowInterfaceTypes && gmObject is GmMacroElementSolid gmMacroElementSolid && gmMacroElementSolid.InterfaceType != null && gmMacroElementSolid.InterfaceType.IsVisible)
            {
                // Reached only when no earlier branch matched; it covers macro element solids that
                // carry a separate interface type of their own, and uses the pattern variable for
                // both the entity and its interface type.
                properties = setupRenderingProperties(
                    gmMacroElementSolid,
                    gmMacroElementSolid.InterfaceType,
                    Settings.SelectedInterfaceTypePointSize,
                    Settings.SelectedInterfaceTypeLineWidth,
                    Settings.InterfaceTypePointSize,
                    Settings.InterfaceTypeLineWidth,
                    gmMacroElementSolid.InterfaceType.Color
                );
            }
            else if (Settings.ShowElementTypes && Settings.ShowSpringTypes && gmObject.ElementType != null && gmObject.ElementType is Data.ElementTypes.SpringType && gmObject.ElementType.IsVisible)
            {
                properties = setupRenderingProperties(
                    gmObject,
                    gmObject.ElementType,
                    Settings.SelectedSpringTypePointSize,
                    Settings.SelectedSpringTypeLineWidth,
                    Settings.SpringTypePointSize,
                    Settings.SpringTypeLineWidth,
                    gmObject.ElementType.Color
                );
            }
            // In a transparent display style, the fill alpha from the chosen display-mode color is
            // replaced by the per-entity-type alpha from Settings; when nothing matched,
            // properties is null and this step is skipped.
            if (properties != null && IsTransparentStyle)
            {
                // Entity types not listed in the switch keep a fully opaque alpha of 1.
                float coeff = 1.0f;
                switch (gmObject.GmObjectType)
                {
                    case GmObjectType.Point:
                        coeff = Settings.PointColorAlpha;
                        break;

                    case GmObjectType.Curve:
                        coeff = Settings.CurveColorAlpha;
                        break;

                    case GmObjectType.Surface:
                        coeff = Settings.SurfaceColorAlpha;
                        break;

                    case GmObjectType.Solid:
                        coeff = Settings.SolidColorAlpha;
                        break;

                    case GmObjectType.Interface2d:
                        coeff = Settings.Interface2dColorAlpha;
                        break;

                    case GmObjectType.Interface3d:
                        coeff = Settings.Interface3dColorAlpha;
                        break;
                }
                // Only the alpha component of the fill changes; the RGB chosen above and the
                // point/line color stay as they are.
                properties.FillColor.A = coeff;
            }
            return properties;
        }

        /// <summary>
        /// Runs after the properties are chosen, so layer and object state override both
        /// display-mode colors and defaults. Freezing is applied before transparency, so a frozen
        /// transparent layer gets FrozenColor with the entity type's alpha. IsItemVisible is only
        /// ever cleared here, never set to true. When the object has no layer, IsLayerVisible is
        /// left untouched.
        /// </summary>
        private void includeLayerAndGmObjectProperties(RenderingProperties properties, GmObject gmObject)
        {
            if (gmObject.Layer != null)
            {
                if (gmObject.Layer.IsFrozen)
                {
                    properties.PointOrLineColor = Settings.FrozenColor;
                    properties.FillColor = Settings.FrozenColor;
                }
                if (gmObject.Layer.IsTransparent)
                {
                    // Both colors get the same per-type alpha; getAlphaChannel throws for types it
                    // does not list.
                    float alpha = getAlphaChannel(gmObject);
                    properties.PointOrLineColor.A = alpha;
                    properties.FillColor.A = alpha;
                }

                // The layer's visibility is stored separately from the item's own visibility flag.
                properties.IsLayerVisible = gmObject.Layer.IsVisible;
            }

            // A locked object is hidden here just like an invisible one.
            if (gmObject.IsLocked || !gmObject.IsVisible)
            {
                properties.IsItemVisible = false;
            }
        }

        /// <summary>
        /// Maps the entity type to its configured alpha, the same mapping as the switch in
        /// getGmObjectCommonProperties. Unlike that switch, which falls back to 1, any unlisted
        /// type reaches the throw, so a transparent layer holding such an object raises
        /// NotImplementedException.
        /// </summary>
        private float getAlphaChannel(GmObject gmObject)
        {
            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    {
                        return Settings.PointColorAlpha;
                    }
                case GmObjectType.Curve:
                    {
                        return Settings.CurveColorAlpha;
                    }
                case GmObjectType.Surface:
                    {
                        return Settings.SurfaceColorAlpha;
                    }
                case GmObjectType.Solid:
                    {
                        return Settings.SolidColorAlpha;
                    }
                case GmObjectType.Interface2d:
                    {
                        return Settings.Interface2dColorAlpha;
                    }
                case GmObjectType.Interface3d:
                    {
                        return Settings.Interface3dColorAlpha;
                    }
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Focused, selected and highlighted points all use the selected sizes; the default color
        /// comes from Settings.PointColor via createColorForEntity.
        /// </summary>
        private RenderingProperties getPointProperties(GmPoint point)
        {
            RenderingProperties properties = getGmObjectCommonProperties(point);

            if (properties == null)
            {
                properties = new RenderingProperties();

                if (point.IsFocused || point.IsSelected || point.IsHighlighted)
                {
                    properties.PointSize = Settings.SelectedPointSize;
                    properties.LineWidth = Settings.SelectedLineWidth;
                }
                else
                {
                    properties.PointSize = Settings.PointSize;
                    properties.LineWidth = Settings.LineWidth;
                }

                properties.PointOrLineColor = createColorForEntity(point, Settings.PointColor);
            }
            // Layer and lock handling applies whether the properties came from a display mode or
            // from the defaults above.
            includeLayerAndGmObjectProperties(properties, point);

            // Checked after the layer step, so a point hidden in its collection stays hidden
            // regardless of the earlier visibility settings.
            if (!point.IsVisibleInCollection)
            {
                properties.IsItemVisible = false;
            }

            return properties;
        }

        /// <summary>
        /// Same flow as points, with the curve color as the default.
        /// </summary>
        private RenderingProperties getCurveProperties(GmCurve curve)
        {
            RenderingProperties properties = getGmObjectCommonProperties(curve);

            if (properties == null)
            {
                properties = new RenderingProperties();

                if (curve.IsFocused || curve.IsSelected || curve.IsHighlighted)
                {
                    properties.PointSize = Settings.SelectedPointSize;
                    properties.LineWidth = Settings.SelectedLineWidth;
                }
                else
                {
                    properties.PointSize = Settings.PointSize;
                    properties.LineWidth = Settings.LineWidth;
                }

                properties.PointOrLineColor = createColorForEntity(curve, Settings.CurveColor);
            }
            includeLayerAndGmObjectProperties(properties, curve);

            // Only simple curves carry collection visibility; other curve kinds skip this check.
            if ((curve is GmSimpleCurve) && (!(curve as GmSimpleCurve).IsVisibleInCollection))
            {
                properties.IsItemVisible = false;
            }

            return properties;
        }

        /// <summary>
        /// The default fill is picked in priority order: selected beam top, selected beam front,
        /// highlighted, owned by a shown solid, otherwise the plain surface color. Line width and
        /// line color depend on the display style.
        /// </summary>
        private RenderingProperties getSurfaceProperties(GmSurface surface)
        {
            RenderingProperties properties = getGmObjectCommonProperties(surface);

            if (properties == null)
            {
                Color4 fillColor;

                if (surface.IsSelectedBeamTopSurface)
                {
                    fillColor = Settings.BeamTopSurfaceColor;
                }
                else if (surface.IsSelectedBeamFrontSurface)
                {
                    fillColor = Settings.BeamFrontSurfaceColor;
                }
                else if (surface.IsHighlighted)
                {
                    fillColor = Settings.HighlightedEntityColor;
                }
                else if (Settings.ShowSolids && surface.ParentSolids.Any(s => isVisible(s) && !isFrozen(s)))
                {
                    fillColor = Settings.SolidColor;
                }
                else
                {
                    fillColor = Settings.SurfaceColor;
                }

                properties = new RenderingProperties();

                // In Transparent and Solid styles the surface edges use the mesh line settings;
                // the other styles use the selection line settings.
                if (Settings.DisplayStyle == ViewportDisplayStyle.Transparent || Settings.DisplayStyle == ViewportDisplayStyle.Solid)
                {
                    // Selected beam top and front surfaces count as selected for line width, along
                    // with focused, selected and highlighted surfaces.
                    if (surface.IsFocused || surface.IsSelected || surface.IsHighlighted || surface.IsSelectedBeamFrontSurface || surface.IsSelectedBeamTopSurface)
                    {
                        properties.LineWidth = Settings.SelectedSurfaceMeshLineWidth;
                    }
                    else
                    {
                        properties.LineWidth = Settings.SurfaceMeshLineWidth;
                    }
                    properties.PointOrLineColor = createColorForEntity(surface, Settings.SurfaceMeshColor);
                }
                else
                {
                    if (surface.IsFocused || surface.IsSelected || surface.IsHighlighted || surface.IsSelectedBeamFrontSurface || surface.IsSelectedBeamTopSurface)
                    {
                        properties.LineWidth = Settings.SelectedSurfaceSelectionLineWidth;
                    }
                    else
                    {
                        properties.LineWidth = Settings.SurfaceSelectionLineWidth;
                    }
                    // A selected beam top or front surface draws its outline in the beam color, so
                    // the marking stays visible in styles that use selection lines.
                    if (surface.IsSelectedBeamTopSurface || surface.IsSelectedBeamFrontSurface)
                    {
                        properties.PointOrLineColor = createColorForEntity(surface, fillColor);
                    }
                    else
                    {
                        properties.PointOrLineColor = createColorForEntity(surface, Settings.SurfaceSelectionLineColor);
                    }
                }

                // The fill color is set in every display style, even where only lines may be
                // drawn.
                properties.FillColor = createColorForEntity(surface, fillColor);
            }
            includeLayerAndGmObjectProperties(properties, surface);

            return properties;
        }

        /// <summary>
        /// Solids use the selection line settings for edges and SolidColor for the fill whenever no
        /// display mode applies.
        /// </summary>
        private RenderingProperties getSolidProperties(GmSolid solid)
        {
            RenderingProperties properties = getGmObjectCommonProperties(solid);

            if (properties == null)
            {
                properties = new RenderingProperties();
                if (solid.IsFocused || solid.IsSelected || solid.IsHighlighted)
                {
                    properties.LineWidth = Settings.SelectedSolidSelectionLineWidth;
                }
                else
                {
                    properties.LineWidth = Settings.SolidSelectionLineWidth;
                }

                properties.PointOrLineColor = createColorForEntity(solid, Settings.SolidSelectionLineColor);
                properties.FillColor = createColorForEntity(solid, Settings.SolidColor);
            }
            includeLayerAndGmObjectProperties(properties, solid);

            return properties;
        }

        /// <summary>
        /// Same pattern as solids, using the 2D interface colors and line widths.
        /// </summary>
        private RenderingProperties getInterface2dProperties(GmInterface2d interface2d)
        {
            RenderingProperties properties = getGmObjectCommonProperties(interface2d);

            if (properties == null)
            {
                properties = new RenderingProperties();
                if (interface2d.IsFocused || interface2d.IsSelected || interface2d.IsHighlighted)
                {
                    properties.LineWidth = Settings.SelectedInterface2dSelectionLineWidth;
                }
                else
                {
                    properties.LineWidth = Settings.Interface2dSelectionLineWidth;
                }

                properties.PointOrLineColor = createColorForEntity(interface2d, Settings.Interface2dSelectionLineColor);
                properties.FillColor = createColorForEntity(interface2d, Settings.Interface2dColor);
            }
            includeLayerAndGmObjectProperties(properties, interface2d);

            return properties;
        }

        /// <summary>
        /// Same pattern as solids, using the 3D interface colors and line widths.
        /// </summary>
        private RenderingProperties getInterface3dProperties(GmInterface3d interface3d)
        {
            RenderingProperties properties = getGmObjectCommonProperties(interface3d);

            if (properties == null)
            {
                properties = new RenderingProperties();
                if (interface3d.IsFocused || interface3d.IsSelected || interface3d.IsHighlighted)
                {
                    properties.LineWidth = Settings.SelectedInterface3dSelectionLineWidth;
                }
                else
                {
                    properties.LineWidth = Settings.Interface3dSelectionLineWidth;
                }

                properties.PointOrLineColor = createColorForEntity(interface3d, Settings.Interface3dSelectionLineColor);
                properties.FillColor = createColorForEntity(interface3d, Settings.Interface3dColor);
            }
            includeLayerAndGmObjectProperties(properties, interface3d);

            return properties;
        }

        /// <summary>
        /// Conditions take their fill from their load case's color. They skip the display-mode and
        /// layer steps, and visibility can be limited to conditions in the tasks and intervals
        /// chosen in Settings.
        /// </summary>
        private RenderingProperties getAmConditionProperties(Data.AnalyticModel.AmCondition condition)
        {
            RenderingProperties properties = new RenderingProperties();
            if (condition.IsSelected)
            {
                properties.LineWidth = Settings.SelectedLineWidth;
            }
            else
            {
                properties.LineWidth = Settings.LineWidth;
            }
            properties.FillColor = createColorForEntity(condition, ColorsHelper.Color4FromMediaColor(condition.LoadCase.Color));
            // The line color is the fill RGB scaled by colorCoeffOfGraphicSymbolLines with the
            // fill alpha kept, so outlines follow the load case color at a different intensity.
            properties.PointOrLineColor = new Color4(
                properties.FillColor.R * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.G * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.B * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.A
            );

            // A condition counts as visible only if both it and its load case are visible.
            bool visible = (condition.IsVisible && condition.LoadCase.IsVisible);
            // When all conditions are shown, or the condition is hidden anyway, the flag is used
            // as is; otherwise the interval filter below decides.
            if (Settings.ShowAllConditions || !visible)
            {
                properties.IsItemVisible = visible;
            }
            else
            {
                // Starts hidden and becomes visible only if the condition is found in a load case
                // of a shown interval.
                properties.IsItemVisible = false;

                // Tasks and intervals that left the model are dropped from the shown set first.
                Settings.DropShownConditionsInIntervalsNotInModel();
                foreach (var shownConditionsForOneTask in Settings.ShownConditionsInIntervals)
                {
                    // Each stored key indexes AmTasks directly, and First below requires every
                    // stored interval id to exist in its task.
                    var task = DataCenter.Instance.AmTasks[shownConditionsForOneTask.Key];

                    foreach (int intervalId in shownConditionsForOneTask.Value)
                    {
                        var interval = task.Intervals.First(r => r.Id == intervalId);
                        foreach (var loadCaseAssignment in interval.IntervalLoadCases)
                        {
                            foreach (Data.AnalyticModel.AmCondition con in loadCaseAssignment.LoadCase.AllConditions)
                            {
                                // The search continues after a match and only ever sets the flag
                                // to true, so the result is the same wherever the match is found.
                                if (con == condition)
                                {
                                    properties.IsItemVisible = true;
                                }
                            }
                        }
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Monitors use their own color for the fill and the scaled fill color for lines, with no
        /// visibility handling here.
        /// </summary>
        private RenderingProperties getAmMonitorProperties(Data.AnalyticModel.AmMonitor monitor)
        {
            RenderingProperties properties = new RenderingProperties();
            if (monitor.IsSelected)
            {
                properties.LineWidth = Settings.SelectedLineWidth;
            }
            else
            {
                properties.LineWidth = Settings.LineWidth;
            }
            properties.FillColor = createColorForEntity(monitor, ColorsHelper.Color4FromMediaColor(monitor.Color));
            properties.PointOrLineColor = new Color4(
                properties.FillColor.R * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.G * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.B * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.A
            );

            return properties;
        }

        /// <summary>
        /// Same pattern as monitors, using the selection's own color.
        /// </summary>
        private RenderingProperties getAmSelectionProperties(Data.AnalyticModel.AmSelection selection)
        {
            RenderingProperties properties = new RenderingProperties();
            if (selection.IsSelected)
            {
                properties.LineWidth = Settings.SelectedLineWidth;
            }
            else
            {
                properties.LineWidth = Settings.LineWidth;
            }
            properties.FillColor = createColorForEntity(selection, ColorsHelper.Color4FromMediaColor(selection.Color));
            properties.PointOrLineColor = new Color4(
                properties.FillColor.R * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.G * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.B * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.A
            );

            return properties;
        }

        /// <summary>
        /// Spring types use the BE type line widths, not the spring type widths that
        /// getGmObjectCommonProperties uses for them.
        /// </summary>
        private RenderingProperties getSpringTypeProperties(Data.ElementTypes.SpringType springType)
        {
            RenderingProperties properties = new RenderingProperties();
            if (springType.IsSelected)
            {
                properties.LineWidth = Settings.SelectedBETypeLineWidth;
            }
            else
            {
                properties.LineWidth = Settings.BETypeLineWidth;
            }
            properties.FillColor = createColorForEntity(springType, ColorsHelper.Color4FromMediaColor(springType.Color));
            properties.PointOrLineColor = new Color4(
                properties.FillColor.R * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.G * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.B * colorCoeffOfGraphicSymbolLines,
                properties.FillColor.A
            );

            return properties;
        }

        #endregion NewRendering
    }
}
