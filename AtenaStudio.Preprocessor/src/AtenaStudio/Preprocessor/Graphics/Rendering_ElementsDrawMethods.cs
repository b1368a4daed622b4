/*
 * Draws element-type geometry and two on-screen legends for the Rendering class. The surface and
 * solid methods keep only drawable, non-highlighted entities. They split those entities by whether
 * their local coordinate vectors are invalid, then send each group to drawGeometryBatch: invalid
 * ones in the highlight color, the rest in the type's own color. The interface methods send one
 * batch in the type's color. Each legend method sizes the box, calls beginDrawingLegend, and draws
 * a column of color swatches by stepping down one row height per entry. It then resets the matrix
 * with LoadIdentity, draws the matching text column section by section in the same order, and ends
 * with finishDrawingLegend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using Xceed.Wpf.AvalonDock.Controls;

using Color4 = OpenTK.Graphics.Color4;

namespace AtenaStudio.Preprocessor.Graphics
{
    partial class Rendering
    {
        private void drawElementType_Surfaces(ElementType elType, float selectedLineWidth, float lineWidth)
        {
            // The query is deferred, so each Any call and the filters below run it again over
            // elType.Surfaces.
            var surfaces = elType.Surfaces.Where(s => isDrawableGeometry(s) && !s.IsHighlighted);
            if (!surfaces.Any())
            {
                return;
            }

            // Only Plate geometry checks the shell vector, so surfaces of any other geometry type
            // always fall into the valid group. Contains on this deferred query re-runs the
            // invalid filter for each candidate.
            var invalidLCSsSurfaces = surfaces.Where(s => s.ElementType.Geometry.GeometryType == ElementGeometryType.Plate && s.HasInvalidShellVector);
            var validLCSsSurfaces = surfaces.Where(c => !invalidLCSsSurfaces.Contains(c));

            if (invalidLCSsSurfaces.Any())
            {
                // Invalid surfaces take Settings.HighlightedEntityColor, the same color the legend
                // uses for its invalid shells and beams section.
                drawGeometryBatch(invalidLCSsSurfaces, elType, SelectionEntityType.ElementTypes, Settings.HighlightedEntityColor, 1F, lineWidth, 1F, selectedLineWidth);
            }
            if (validLCSsSurfaces.Any())
            {
                drawGeometryBatch(validLCSsSurfaces, elType, SelectionEntityType.ElementTypes, elType.Color.DrawingColorFromMediaColor(), 1F, lineWidth, 1F, selectedLineWidth);
            }
        }

        /// <summary>
        /// The width parameters here come in the order lineWidth, selectedLineWidth, the reverse of
        /// drawElementType_Surfaces, so callers must match each signature.
        /// </summary>
        private void drawElementType_Interface2d(InterfaceType elType, float lineWidth, float selectedLineWidth)
        {
            var interfaces = elType.Interfaces2d.Where(i => isDrawableGeometry(i) && !i.IsHighlighted);
            if (!interfaces.Any())
            {
                return;
            }

            drawGeometryBatch(interfaces, elType, SelectionEntityType.ElementTypes, elType.Color.Color4FromMediaColor(), 1F, lineWidth, 1F, selectedLineWidth);
        }

        /// <summary>
        /// Same as the 2D variant but reads Interfaces3d, and it draws one batch with no
        /// invalid-vector split.
        /// </summary>
        private void drawElementType_Interface3d(InterfaceType elType, float lineWidth, float selectedLineWidth)
        {
            var interfaces = elType.Interfaces3d.Where(i => isDrawableGeometry(i) && !i.IsHighlighted);
            if (!interfaces.Any())
            {
                return;
            }

            drawGeometryBatch(interfaces, elType, SelectionEntityType.ElementTypes, elType.Color.Color4FromMediaColor(), 1F, lineWidth, 1F, selectedLineWidth);
        }

        private void drawElementType_Solids(ElementType elType, float lineWidth, float selectedLineWidth)
        {
            var solids = elType.Solids.Where(s => isDrawableGeometry(s) && !s.IsHighlighted);
            if (!solids.Any())
            {
                return;
            }

            // Volume geometry is judged by its shell vectors and Line geometry by its beam
            // vectors. A solid of any other geometry type is never treated as invalid.
            var invalidLCSsSolids = solids.Where(s => 
                (s.ElementType.Geometry.GeometryType == ElementGeometryType.Volume && s.HasInvalidShellVectors) ||
                (s.ElementType.Geometry.GeometryType == ElementGeometryType.Line && s.HasInvalidBeamVectors));
            var validLCSsSolids = solids.Where(c => !invalidLCSsSolids.Contains(c));

            if (invalidLCSsSolids.Any())
            {
                drawGeometryBatch(invalidLCSsSolids, elType, SelectionEntityType.ElementTypes, Settings.HighlightedEntityColor, 1F, lineWidth, 1F, selectedLineWidth);
            }
            if (validLCSsSolids.Any())
            {
                drawGeometryBatch(validLCSsSolids, elType, SelectionEntityType.ElementTypes, elType.Color.DrawingColorFromMediaColor(), 1F, lineWidth, 1F, selectedLineWidth);
            }
        }




        private void drawElementTypesLegend()
        {
            // Nothing is drawn and no legend box is opened when element types cannot be drawn.
            if (cannotDrawElementType()) return;

            // Types whose main type is not one of the four listed cases pass whenever they are
            // drawable. The listed cases are also dropped when their Settings toggle is off. The
            // query is deferred and re-evaluated by every later Any, Count and OfType call.
            var types = DataCenter.Instance.ElementTypes.Where(el =>
            {
                if (!isDrawableElementType(el))
                    return false;

                switch (el.ElementMainType)
                {
                    case ElementMainType.BoundaryElement:
                        if (!Settings.ShowBETypes) return false;
                        break;
                    case ElementMainType.ReliefElement:
                        if (!Settings.ShowRETypes) return false;
                        break;
                    case ElementMainType.CoupleElement:
                        if (!Settings.ShowSpringTypes) return false;
                        break;
                    case ElementMainType.InterfaceElement:
                        if (!Settings.ShowInterfaceTypes) return false;
                        break;
                }
                return true;
            });

            if (!types.Any()) return;

            // A HashSet keeps each material once. For example, two beam types sharing one concrete
            // material and one steel bar material give two legend rows, not four.
            var materials = new HashSet<Material>();
            foreach (var oneDBeamType in types.Where(e => e.Geometry is GeometryBeam1D))
            {
                var geom = oneDBeamType.Geometry as GeometryBeam1D;
                if (geom.IsFiberRaster)
                {
                    // Only ids greater than zero are looked up in DataCenter.Instance.Materials,
                    // so other ids never reach the indexer.
                    foreach (var id in geom.SolidMaterialIds.Where(id => id > 0))
                        materials.Add(DataCenter.Instance.Materials[id]);
                }
                else
                {
                    foreach (var cell in geom.SolidCell)
                        materials.Add(cell.Material);
                }
                foreach (var bar in geom.ReinforcementBars)
                    materials.Add(bar.Material);
            }

            // Headers only affect the box size here, through their count and their text width. The
            // materials header is added only when BE types exist.
            var headers = new List<string>();
            if (types.Any(e => e is BEType))
            {
                headers.Add(beTypesHeader);
                if (types.Any(e => e.Geometry is GeometryBeam1D))
                    headers.Add(materialsOf1DBeamsHeader);
            }

            if (types.Any(e => e is REType))
                headers.Add(reTypesHeader);

            if (types.Any(e => e is SpringType))
                headers.Add(springTypesHeader);

            if (types.Any(e => e is InterfaceType))
                headers.Add(interfaceTypesHeader);

            // Lists whole types, not entities: a type qualifies if any one of its geometry
            // entities reports an invalid beam, shell, or mixed vector.
            var invalidShellsAndBeams = types.Where(b => b.GeometryEntities.Any(g =>
                (g is GmSimpleCurve && (g as GmSimpleCurve).HasInvalidBeamVector) ||
                (g is GmSurface && (g as GmSurface).HasInvalidShellVector) ||
                (g is GmSolid && (g as GmSolid).HasInvalidShellOrBeamVectors)));

            if (invalidShellsAndBeams.Any())
            {
                headers.Add(invalidShellsAndBeamsHeader);
            }

            float height = getLegendRowHeight(); // one legend row
            // Each header takes one row and each section after the first adds a gap row, hence 2 *
            // headers - 1. Example: two BE types and one RE type with no materials give 3h +
            // (2*2-1)h = 6h. That covers the BE header, two BE rows, a gap, the RE header and one
            // RE row.
            float totalHeight = (types.Count() + materials.Count) * height + (2 * headers.Count - 1) * height;
            float width = getLegendWidth(types.Select(e => e.Name), headers.ToArray());
            beginDrawingLegend(width, totalHeight, height);

            // Marks that an earlier section was drawn, so the next section first skips an extra
            // gap row.
            bool isSomeTypeBefore = false;
            var beTypes = types.OfType<BEType>();
            if (beTypes.Count() > 0)
            {
                // Skips the row the BE header text will occupy, so the first swatch sits beside
                // the first type name.
                GL.Translate(0, -height, 0);
                isSomeTypeBefore = true;
            }
            foreach (BEType beType in beTypes)
            {
                GL.Color4(beType.Color.Color4FromMediaColor());
                // The swatch is drawn at the current translation, and the following Translate
                // moves down one row for the next entry.
                _legendColorRectangleRBO.DrawTrias();
                GL.Translate(0, -height, 0);
            }

            var reTypes = types.OfType<REType>();
            if (reTypes.Count() > 0)
            {
                GL.Translate(0, -height, 0);
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                isSomeTypeBefore = true;
            }
            foreach (REType reType in reTypes)
            {
                GL.Color4(reType.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias();
                GL.Translate(0, -height, 0);
            }

            var springTypes = types.OfType<SpringType>();
            if (springTypes.Count() > 0)
            {
                GL.Translate(0, -height, 0);
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                isSomeTypeBefore = true;
            }
            foreach (SpringType springType in springTypes)
            {
                GL.Color4(springType.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias();
                GL.Translate(0, -height, 0);
            }

            var ifaceTypes = types.OfType<InterfaceType>();
            if (ifaceTypes.Count() > 0)
            {
                GL.Translate(0, -height, 0);
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                isSomeTypeBefore = true;
            }
            foreach (InterfaceType ifaceType in ifaceTypes)
            {
                GL.Color4(ifaceType.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias();
                GL.Translate(0, -height, 0);
            }

            // Materials come after interfaces here and in the text pass below, even though their
            // header was added to the list right after the BE header.
            if (materials.Count > 0)
            {
                GL.Translate(0, -height, 0);
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                isSomeTypeBefore = true;
            }
            foreach (Material material in materials)
            {
                GL.Color4(material.Color.Color4FromMediaColor());
                _legendColorRectangleRBO.DrawTrias();
                GL.Translate(0, -height, 0);
            }

            if (invalidShellsAndBeams.Any())
            {
                GL.Translate(0, -height, 0);
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                isSomeTypeBefore = true;

                // Draws one highlight-colored swatch per listed type, matching the one name per
                // type written in the text pass.
                foreach (var _ in invalidShellsAndBeams)
                {
                    GL.Color4(Settings.HighlightedEntityColor);
                    _legendColorRectangleRBO.DrawTrias();
                    GL.Translate(0, -height, 0);
                }
            }
            // Resets the transform left by the swatch pass so the text column starts again from
            // the legend origin. The x shift moves past the swatch column plus one font size.
            GL.LoadIdentity();
            GL.Color4(Settings.BlackOrWhiteColor4);
            GL.Translate(LegendColorRectangleWidth + Settings.RenderFontSize, height - 0.25 * Settings.RenderFontSize, 0);

            isSomeTypeBefore = false;

            // The text pass repeats the swatch pass layout: gap row if needed, header row, then
            // one row per entry.
            if (beTypes.Count() > 0)
            {
                // The header gets an offset equal to the negative of the column shift, while entry
                // names use the default position beside their swatches.
                drawText(beTypesHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
                GL.Translate(0, -height, 0);
                foreach (BEType beType in beTypes)
                {
                    drawText(beType.Name);
                    GL.Translate(0, -height, 0);
                }
                isSomeTypeBefore = true;
            }

            if (reTypes.Count() > 0)
            {
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                drawText(reTypesHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
                GL.Translate(0, -height, 0);
                foreach (REType reType in reTypes)
                {
                    drawText(reType.Name);
                    GL.Translate(0, -height, 0);
                }
                isSomeTypeBefore = true;
            }

            if (springTypes.Count() > 0)
            {
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                drawText(springTypesHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
                GL.Translate(0, -height, 0);
                foreach (SpringType springType in springTypes)
                {
                    drawText(springType.Name);
                    GL.Translate(0, -height, 0);
                }
                isSomeTypeBefore = true;
            }

            if (ifaceTypes.Count() > 0)
            {
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                drawText(interfaceTypesHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
                GL.Translate(0, -height, 0);
                foreach (InterfaceType ifaceType in ifaceTypes)
                {
                    drawText(ifaceType.Name);
                    GL.Translate(0, -height, 0);
                }
            }

            // Lists the deduplicated beam materials under their own header, after the interface
            // section.
            if (materials.Count() > 0)
            {
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                drawText(materialsOf1DBeamsHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
                GL.Translate(0, -height, 0);
                foreach (Material material in materials)
                {
                    drawText(material.Name);
                    GL.Translate(0, -height, 0);
                }
                isSomeTypeBefore = true;
            }

            // Repeats the names of the types gathered in invalidShellsAndBeams, so a type can
            // appear both here and in its own section.
            if (invalidShellsAndBeams.Any())
            {
                if (isSomeTypeBefore) GL.Translate(0, -height, 0);
                drawText(invalidShellsAndBeamsHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
                GL.Translate(0, -height, 0);
                foreach (var invalidShellOrBeam in invalidShellsAndBeams)
                {
                    drawText(invalidShellOrBeam.Name);
                    GL.Translate(0, -height, 0);
                }
                isSomeTypeBefore = true;
            }

            finishDrawingLegend();
        }

        /// <summary>
        /// Only shown while the active temporary show command is the beam front/top surfaces
        /// instance.
        /// </summary>
        private void drawBeam3dsLegend()
        {
            if (AtenaStudio.Preprocessor.Settings.ActiveState.TempShowCommand != BeamFrontTopSurfacesTempShowCommand.Instance) return;

            float width = getLegendWidth(frontTopSurfacesNames, beamsHeader);
            float height = getLegendRowHeight();
            // Three rows: the header, then the front and top surface rows.
            float totalHeight = 2 * height + height; // two legend rows + plus space
            beginDrawingLegend(width, totalHeight, height);

            // Leaves the first row empty for the header, so the two swatches line up with the
            // names drawn after it.
            GL.Translate(0, -height, 0); // + plus space
            GL.Color4(Settings.BeamFrontSurfaceColor);
            _legendColorRectangleRBO.DrawTrias();
            GL.Translate(0, -height, 0);
            GL.Color4(Settings.BeamTopSurfaceColor);
            _legendColorRectangleRBO.DrawTrias();
            GL.Translate(0, -height, 0);

            // As in the element-type legend, the matrix is reset and shifted right to the text
            // column before the labels are drawn.
            GL.LoadIdentity();
            GL.Color4(Settings.BlackOrWhiteColor4);
            GL.Translate(LegendColorRectangleWidth + Settings.RenderFontSize, height - 0.25 * Settings.RenderFontSize, 0);

            drawText(beamsHeader, -LegendColorRectangleWidth - Settings.RenderFontSize);
            GL.Translate(0, -height, 0);
            // Each name takes one row, matched in order to the front and top swatches drawn above.
            foreach (string frontTopSurfacesName in frontTopSurfacesNames)
            {
                drawText(frontTopSurfacesName);
                GL.Translate(0, -height, 0);
            }

            finishDrawingLegend();
        }
    }
}
