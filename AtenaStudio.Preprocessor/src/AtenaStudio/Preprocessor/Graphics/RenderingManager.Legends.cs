/*
 * Draws the renderer's colour legends: one for element types, one for the front and top beam
 * surfaces, and one for materials. It also holds visibility tests for materials and FE mesh
 * parameters. Each legend filters its items and sizes a box from the row height and label widths.
 * It then calls beginDrawingLegend and draws in two passes: coloured swatch rectangles stepping
 * down one row at a time, then GL.LoadIdentity and a text column offset to the right of the
 * swatches, then finishDrawingLegend. Both passes must advance rows the same way, or names drift
 * away from their swatches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// Builds the element type legend in groups (BE, RE, spring, interface, then types with
        /// invalid geometry), each with a header row and a gap row before every group after the
        /// first, stopping everything once the shared row limit is passed.
        /// </summary>
        private void drawElementTypesLegend()
        {
            // Returns before any GL state is touched, so beginDrawingLegend and
            // finishDrawingLegend are only ever called as a pair.
            if (cannotDrawElementType() || !Settings.ShowLegend)
            {
                return;
            }

            // Deferred LINQ query: each Any, Count, OfType and foreach below re-runs
            // isDrawableElementType and the settings checks over the data centre's element types.
            IEnumerable<AtenaStudio.Preprocessor.Data.ElementTypes.ElementType> drawableElementTypes =
                Data.Storage.DataCenter.Instance.ElementTypes.Where(el =>
            {
                if (!isDrawableElementType(el))
                {
                    return false;
                }
                // A main type is dropped when its own Show setting is off; a main type not listed
                // here falls to default and is kept.
                switch (el.ElementMainType)
                {
                    case ElementMainType.BEType:
                        if (!Settings.ShowBETypes)
                        {
                            return false;
                        }
                        break;
                    case ElementMainType.REType:
                        if (!Settings.ShowRETypes)
                        {
                            return false;
                        }
                        break;
                    case ElementMainType.SpringType:
                        if (!Settings.ShowSpringTypes)
                        {
                            return false;
                        }
                        break;
                    case ElementMainType.InterfaceType:
                        if (!Settings.ShowInterfaceTypes)
                        {
                            return false;
                        }
                        break;
                    default:
                        break;
                }
                return true;
            });

            if (!drawableElementTypes.Any())
            {
                return;
            }

            // These headers feed only the legend's width and height; the drawing passes below
            // choose which header to draw from the per-group lists.
            List<string> headers = new List<string>();
            if (drawableElementTypes.Any(e => e is BEType))
            {
                headers.Add(beTypesHeader);


                // Adds to the box width and height only when BE types exist and some drawable type
                // has 1D beam geometry.
                if (drawableElementTypes.Any(e => e.Geometry is Data.ElementTypes.GeometryBeam1D))
                {
                    headers.Add(materialsOf1DBeamsHeader);
                }

            }
            if (drawableElementTypes.Any(e => e is REType))
            {
                headers.Add(reTypesHeader);
            }
            if (drawableElementTypes.Any(e => e is SpringType))
            {
                headers.Add(springTypesHeader);
            }
            if (drawableElementTypes.Any(e => e is InterfaceType))
            {
                headers.Add(interfaceTypesHeader);
            }
            if (drawableElementTypes.Any(e => e is InterfaceType))
            {
                headers.Add(interfaceTypesHeader);
            }
            // A type is selected when any of its geometry entities is a curve with an invalid beam
            // vector, a surface with an invalid shell vector, or a solid with invalid shell or
            // beam vectors; such a type still shows in its own group too, so it takes two rows.
            IEnumerable<AtenaStudio.Preprocessor.Data.ElementTypes.ElementType> elementsWithInvalidGeometry = drawableElementTypes

                .Where(b => b.GeometryEntities.Any(g => (g is GmSimpleCurve && ((g as GmSimpleCurve).HasInvalidBeamVector)) ||
                                                    (g is GmSurface && (g as GmSurface).HasInvalidShellVector) ||
                                                    (g is GmSolid && (g as GmSolid).HasInvalidShellOrBeamVectors)));
            if (elementsWithInvalidGeometry.Any())
            {
                headers.Add(invalidShellsAndBeamsHeader);
            }


            var rowHeight = getLegendRowHeight();
            // Height counts every drawable type once, each type in the invalid group once more, plus
            // two rows per header less one, since each
            // group after the first adds a blank gap row above its header. Example: 3 BE and 2 RE
            // types with two headers give 5 + 3 = 8 rows.
            var legendHeight = (drawableElementTypes.Count() + elementsWithInvalidGeometry.Count()) * rowHeight + (2 * headers.Count - 1) * rowHeight;

            // Widths are measured over at most maxNumberOfRows names, matching how many rows can
            // be drawn before the cutoff.
            var legendWidth = getLegendWidth(drawableElementTypes.Count() <= maxNumberOfRows ?
                drawableElementTypes.Select(e => e.Name) :
                drawableElementTypes.Take(maxNumberOfRows).Select(e => e.Name), headers.ToArray());

            // rowIndex counts only element rows across all groups, not headers or gaps. With
            // maxNumberOfRows = 2, the third row makes rowIndex 3 > 2, so the loop breaks after
            // three rows and every later group is skipped.
            int rowIndex = 0;
            bool exceededMaxRows = false;
            beginDrawingLegend(legendWidth, legendHeight, rowHeight);



            // drawnAny records whether an earlier group was drawn, which decides whether a blank
            // gap row goes above the next header.
            bool drawnAny = false;
            // BE TYPES
            var beTypes = drawableElementTypes.OfType<AtenaStudio.Preprocessor.Data.ElementTypes.BEType>();
            // The first group needs one step down for its header row but no gap row above it.
            if (beTypes.Count() > 0)
            {
                GL.Translate(0, -rowHeight, 0);
                drawnAny = true;
            }
            foreach (AtenaStudio.Preprocessor.Data.ElementTypes.BEType elem in beTypes)
            {
                GL.Color4(ColorsHelper.Color4FromMediaColor(elem.Color));
                // The swatch is drawn at the current translation, so each GL.Translate after it
                // moves the pen to the next row.
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0, -rowHeight, 0);

                rowIndex++;
                if (rowIndex > maxNumberOfRows)
                {
                    exceededMaxRows = true;
                    break;
                }
            }

            // RE TYPES
            var reTypes = drawableElementTypes.OfType<REType>();
            // Once the limit is passed in one group, all later groups are skipped, keeping the
            // swatch pass and the text pass cut off at the same row.
            if (!exceededMaxRows)
            {
                // One step for this group's header row, plus a second for the gap row when a group
                // is already above it.
                if (reTypes.Count() > 0)
                {
                    GL.Translate(0, -rowHeight, 0);
                    if (drawnAny)
                    {
                        GL.Translate(0, -rowHeight, 0);
                    }
                    drawnAny = true;
                }
                foreach (REType elem in reTypes)
                {
                    GL.Color4(ColorsHelper.Color4FromMediaColor(elem.Color));
                    _legendColorRectangleRBO.DrawTrias(false);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
            }

            // SPRING TYPES
            var springTypes = drawableElementTypes.OfType<SpringType>();
            if (!exceededMaxRows)
            {
                if (springTypes.Count() > 0)
                {
                    GL.Translate(0, -rowHeight, 0);
                    if (drawnAny)
                    {
                        GL.Translate(0, -rowHeight, 0);
                    }
                    drawnAny = true;
                }
                foreach (SpringType elem in springTypes)
                {
                    GL.Color4(ColorsHelper.Color4FromMediaColor(elem.Color));
                    _legendColorRectangleRBO.DrawTrias(false);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
            }

            // INTERFACE TYPES
            var interfaceTypes = drawableElementTypes.OfType<InterfaceType>();
            if (!exceededMaxRows)
            {
                if (interfaceTypes.Count() > 0)
                {
                    GL.Translate(0, -rowHeight, 0);
                    if (drawnAny)
                    {
                        GL.Translate(0, -rowHeight, 0);
                    }
                    drawnAny = true;
                }
                foreach (InterfaceType elem in interfaceTypes)
                {
                    GL.Color4(ColorsHelper.Color4FromMediaColor(elem.Color));
                    _legendColorRectangleRBO.DrawTrias(false);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
            }

            // Every entry in the invalid group uses the highlight colour instead of its type
            // colour, marking it as a problem rather than a type.
            if (!exceededMaxRows && elementsWithInvalidGeometry.Any())
            {
                GL.Translate(0, -rowHeight, 0);
                if (drawnAny)
                {
                    GL.Translate(0, -rowHeight, 0);
                }
                drawnAny = true;

                foreach (var elem in elementsWithInvalidGeometry)
                {
                    GL.Color4(this.Settings.HighlightedEntityColor);
                    _legendColorRectangleRBO.DrawTrias(false);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
            }

            // Discards all translations from the swatch pass so the text pass starts again from
            // the untranslated origin.
            GL.LoadIdentity();
            // Reset so the text pass counts rows from zero and truncates at exactly the row where
            // the swatch pass stopped.
            rowIndex = 0;
            exceededMaxRows = false;
            GL.Color4(Settings.BlackOrWhiteColor4);
            // Moves the text column right past the swatch width plus one font size, and lifts it
            // by a row less a quarter font size to align text with the swatches.
            GL.Translate(this.LegendColorRectangleWidth + this.Settings.RenderFontSize,
                         rowHeight - 0.25 * this.Settings.RenderFontSize, 0);


            drawnAny = false;
            if (beTypes.Count() > 0)
            {
                // The header is drawn at the negative of the column offset, so it starts at the
                // swatch column's left edge instead of indented with the names.
                drawText(beTypesHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
                GL.Translate(0, -rowHeight, 0);

                foreach (var elem in beTypes)
                {
                    drawText(elem.Name, 0, 0);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
                drawnAny = true;
            }
            if (!exceededMaxRows && reTypes.Count() > 0)
            {
                // The gap row here mirrors the extra step the swatch pass made before this group's
                // header.
                if (drawnAny)
                {
                    GL.Translate(0, -rowHeight, 0);
                }
                drawText(reTypesHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
                GL.Translate(0, -rowHeight, 0);

                foreach (var elem in reTypes)
                {
                    drawText(elem.Name, 0, 0);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
                drawnAny = true;
            }
            if (!exceededMaxRows && springTypes.Count() > 0)
            {
                if (drawnAny)
                {
                    GL.Translate(0, -rowHeight, 0);
                }
                drawText(springTypesHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
                GL.Translate(0, -rowHeight, 0);

                foreach (var elem in springTypes)
                {
                    drawText(elem.Name, 0, 0);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
                drawnAny = true;
            }
            if (!exceededMaxRows && interfaceTypes.Count() > 0)
            {
                if (drawnAny)
                {
                    GL.Translate(0, -rowHeight, 0);
                }
                drawText(interfaceTypesHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
                GL.Translate(0, -rowHeight, 0);

                foreach (var elem in interfaceTypes)
                {
                    drawText(elem.Name, 0, 0);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
            }

            // Names of types with invalid geometry are listed under their own header, in the same
            // order as the highlighted swatches drawn above.
            if (!exceededMaxRows && elementsWithInvalidGeometry.Any())
            {
                if (drawnAny)
                {
                    GL.Translate(0, -rowHeight, 0);
                }
                drawText(invalidShellsAndBeamsHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
                GL.Translate(0, -rowHeight, 0);

                foreach (var elem in elementsWithInvalidGeometry)
                {
                    drawText(elem.Name, 0, 0);
                    GL.Translate(0, -rowHeight, 0);

                    rowIndex++;
                    if (rowIndex > maxNumberOfRows)
                    {
                        exceededMaxRows = true;
                        break;
                    }
                }
                drawnAny = true;
            }
            finishDrawingLegend();
        }
        /// <summary>
        /// Shows which colour marks the beam front surface and which marks the top surface, while
        /// that temporary show command is active.
        /// </summary>
        private void drawBeam3dsLegend()
        {
            // Compares against the command's single shared instance, so the legend appears only
            // while that exact command is the active one.
            if (AtenaStudio.Preprocessor.Settings.ActiveState.TempShowCommand != BeamFrontTopSurfacesTempShowCommand.Instance)
            {
                return;
            }

            // Width covers the surface names and the header so the box fits the longest label.
            var frontAndTopWidth = getLegendWidth(frontTopSurfacesNames, new string[] { beamsHeader });

            var rowHeight = getLegendRowHeight();
            // Three rows: the header plus the front and top swatches.
            float height = 2 * rowHeight + rowHeight;
            beginDrawingLegend(frontAndTopWidth, height, rowHeight);

            // Skips the header row so the first swatch sits beside the first name.
            GL.Translate(0, -rowHeight, 0);

            GL.Color4(Settings.BeamFrontSurfaceColor);
            _legendColorRectangleRBO.DrawTrias(false);
            GL.Translate(0, -rowHeight, 0);

            GL.Color4(Settings.BeamTopSurfaceColor);
            _legendColorRectangleRBO.DrawTrias(false);
            GL.Translate(0, -rowHeight, 0);

            GL.LoadIdentity();

            GL.Color4(Settings.BlackOrWhiteColor4);
            GL.Translate(this.LegendColorRectangleWidth + this.Settings.RenderFontSize,
                        rowHeight - 0.25 * this.Settings.RenderFontSize, 0);

            drawText(beamsHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
            GL.Translate(0, -rowHeight, 0);

            // Names pair with the swatches by position: the first name sits beside the front
            // colour, the second beside the top colour.
            foreach (string name in frontTopSurfacesNames)
            {
                drawText(name, 0, 0);
                GL.Translate(0, -rowHeight, 0);
            }

            finishDrawingLegend();

        }

        /// <summary>
        /// A material counts as drawable only if it is visible and at least one of its element
        /// types is assigned to geometry with a visible entity.
        /// </summary>
        private bool isDrawableMaterial(Material material)
        {

            // A material with no element types is treated as not drawable and stops here before
            // the loop.
            if (!material.IsVisible ||
                material.ElementTypes.Count() == 0)
            {
                return false;
            }
            foreach (var elem in material.ElementTypes)
            {
                // Returns on the first element type that has a visible assigned entity; the
                // remaining types are not checked.
                if (elem.IsAssignedToGeometry && elem.GeometryEntities.Any(g => isVisibleEntity(g)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws one swatch and one name per drawable material under a single header, with no row
        /// limit, unlike the element type legend.
        /// </summary>
        private void drawMaterialsLegend()
        {
            if (!Settings.ShowMaterials || !Settings.ShowLegend)
            {
                return;
            }

            // Deferred query: the Any, Count and both foreach loops each re-run isDrawableMaterial
            // over every material.
            IEnumerable<Material> drawableMaterials = Data.Storage.DataCenter.Instance.Materials
                .Where(m => isDrawableMaterial(m));

            if (!drawableMaterials.Any())
            {
                return;
            }

            float width = getLegendWidth(drawableMaterials.Select(m => m.Name), new string[] { materialHeader });

            float rowHeight = getLegendRowHeight();
            // One row per material plus one header row; three drawable materials give four rows.
            float height = drawableMaterials.Count() * rowHeight + rowHeight;
            beginDrawingLegend(width, height, rowHeight);
            // Skips the header row so the first material's swatch lines up with its name in the
            // text pass.
            GL.Translate(0, -rowHeight, 0);
            foreach (var material in drawableMaterials)
            {
                GL.Color4(ColorsHelper.Color4FromMediaColor(material.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0, -rowHeight, 0);
            }
            // Resets the translations from the swatch loop so the names start again from the
            // untranslated origin.
            GL.LoadIdentity();
            GL.Color4(Settings.BlackOrWhiteColor4);
            GL.Translate(this.LegendColorRectangleWidth + this.Settings.RenderFontSize,
                        rowHeight - 0.25 * this.Settings.RenderFontSize, 0);

            drawText(materialHeader, -this.LegendColorRectangleWidth - this.Settings.RenderFontSize, 0);
            GL.Translate(0, -rowHeight, 0);
            foreach (var material in drawableMaterials)
            {
                drawText(material.Name, 0, 0);
                GL.Translate(0, -rowHeight, 0);
            }

            finishDrawingLegend();
        }

        /// <summary>
        /// True only when the mesh parameters are visible, assigned to geometry, and at least one
        /// of their geometry entities passes isVisibleEntity.
        /// </summary>
        private bool isDrawableFEMeshParams(FEMeshParams feMeshParams)
        {
            return feMeshParams.IsVisible && feMeshParams.IsAssignedToGeometry && feMeshParams.GeometryEntities.Any(g => isVisibleEntity(g));
        }


    }


}
