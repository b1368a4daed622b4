/*
 * Renders the preprocessor model in one pass with a fixed order, and the same pass also serves for
 * picking when selection mode is active. DrawModel first draws lines and points with lighting off,
 * then the lit surface, solid and interface interiors, then labels and overlays outside selection
 * mode. Selection setup (initSelection) and result handling (processSelection) bracket the same
 * pass, using either OpenGL select mode with a name buffer or unique colors read back from the
 * color buffer. Helper predicates decide whether geometry is drawn directly or by a higher-level
 * object such as an element type, material or mesh parameter set. The helpers also derive the
 * marked-state colors and place the 2D text and local coordinate system symbols.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using ICSharpCode.TreeView;
using CcPoint3d = CALMENO.GeometryLibrary.CcPoint3d;
using CommonGeometry = CALMENO.GeometryLibrary.CcPoint3d;
using IDrawable = AtenaStudio.Preprocessor.Interfaces.IDrawable;
using IProjectEntity = AtenaStudio.Preprocessor.Interfaces.IProjectEntity;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using QuickFont;
using GeometryLib = CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Material = AtenaStudio.Preprocessor.Data.Materials.Material;
using System.Drawing;
using Font = System.Drawing.Font;


namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        //===========================================================================
        #region Public Methods

        public void DrawModel()
        {
            // Only changes flagged in Settings are applied here, so calling this every frame costs
            // nothing when the lighting settings are unchanged.
            setupLight();

            // We have to disable light at the first, because lighting rendering of lines and points does not
            // work well (the same problem like partially rendering 3d generic point).
            bool lighting = GL.IsEnabled(EnableCap.Lighting);
            // The initial lighting state is kept in a local so it can be turned back on before the
            // interiors and again after the unlit labels.
            if (lighting)
                disableLighting();

            // Filled polygons are pushed back by the offset and lines are pulled forward, so edges
            // drawn over faces at the same depth do not flicker.
            GL.Enable(EnableCap.PolygonOffsetFill); // For better drawing of internal model
            GL.Enable(EnableCap.PolygonOffsetLine); //
            GL.PolygonOffset(1.0f, -2.0f);          //

            // For spite rendering using immediate mode (OpenGL 2.1)
            GL.DisableClientState(ArrayCap.ColorArray);
            // Disabling these arrays makes sure that color and normal state left over from
            // array-based drawing does not leak into the immediate-mode calls below.
            GL.DisableClientState(ArrayCap.NormalArray);

            // The selection buffer or color settings must be set before any entity is drawn,
            // because every draw call below feeds the pick.
            if (IsSelectionMode)
                initSelection();

            // Contour and surface lines of solids and surfaces come first, while lighting is still
            // off.
            drawSolidsContourLines();
            drawSolidsSurfaceLines();
            drawSurfacesContourLines();
            drawSurfacesSurfaceLines();

            // Draws Curves and Surfaces Control polygons
            drawCurvesControlPolygons();
            drawSurfacesControlPolygons();

            // Points and curves, and their element type, material and mesh parameter views, do not
            // depend on the display style, so they are drawn in every mode.
            drawPoints();
            drawCurves();

            drawSpringTypes();
            drawElementTypes_Points();
            drawElementTypes_Curves();

            drawMaterials_Points();
            drawMaterials_Curves();

            drawFEMeshParams_Points();
            drawFEMeshParams_Curves();

            // In wireframe style these surface, solid and interface views are drawn here without
            // lighting. In shaded styles they are drawn after lighting is restored.
            if (Settings.DisplayStyle == ViewportDisplayStyle.WireFrame)
            {
                drawElementTypes_Interfaces3d();
                drawElementTypes_Interfaces2d();
                drawElementTypes_Surfaces();
                drawElementTypes_Solids();

                drawMaterials_Interfaces2d();
                drawMaterials_Interfaces3d();
                drawMaterials_Surfaces();
                drawMaterials_Solids();

                drawFEMeshParams_Surfaces();
                drawFEMeshParams_Solids();

                // The axisymmetric preview is drawn exactly once per pass: here in wireframe
                // style, or near the end of the method in any other style.
                drawAxisymmetricPreview();
            }

            drawLoadCases();

            drawMonitors();
            drawSelections();
            drawBoundaryConditions();
            drawSurfacesMesh();
            drawSurfacesSelectionLines();
            drawInterfaces2dSelectionLines();
            drawInterfaces3dSelectionLines();
            drawInterfaces2dMesh();
            drawSolidsSelectionLines();
            // Line width is reset because the helpers above may leave a larger selected or
            // highlighted width set.
            GL.LineWidth(1);

            if (Settings.ShowShellBeamLCSs)
            {
                // Local coordinate system symbols for curves, surfaces and solids appear only when
                // the setting asks for them.
                drawCurveLCSs();
                drawSurfaceLCSs();
                drawSolidLCSs();
            }

            // For correct rendering
            if (lighting && !IsSelectionMode)
                enableLighting();

            // Wireframe and masked-surface styles draw no interiors.
            if (Settings.DisplayStyle != ViewportDisplayStyle.WireFrame &&
                Settings.DisplayStyle != ViewportDisplayStyle.MaskedSurfaces)
            {
                // Surfaces and Solids
                if (IsSelectionMode && !SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Solids))
                {
                    // When solids are not a requested pick type, solids are drawn before surfaces.
                    // Otherwise surfaces go first. The interior views follow in the matching
                    // order.
                    drawSolidsInterior();
                    drawSurfacesInterior();

                    drawMaterials_Solids();
                    drawMaterials_Surfaces();
                    drawFEMeshParams_Solids();
                    drawFEMeshParams_Surfaces();
                    drawElementTypes_Solids();
                    drawElementTypes_Surfaces();
                }
                else
                {
                    // In normal rendering lighting has been re-enabled by this point. In selection
                    // mode it is still off, so interiors are drawn unlit.
                    drawSurfacesInterior();
                    drawSolidsInterior();

                    drawMaterials_Surfaces();
                    drawMaterials_Solids();
                    drawFEMeshParams_Surfaces();
                    drawFEMeshParams_Solids();
                    drawElementTypes_Surfaces();
                    drawElementTypes_Solids();
                }

                // Interfaces
                drawInterfaces2dInterior();
                drawInterfaces3dInterior();

                drawElementTypes_Interfaces2d();
                drawElementTypes_Interfaces3d();
                drawMaterials_Interfaces2d();
                drawMaterials_Interfaces3d();
            }

            // Dynamic content, labels, the highlighted data and the cursor message are drawn only
            // for display and never take part in picking.
            if (!IsSelectionMode)
            {
                // Lighting is turned off only after this call and before the labels, so dynamic
                // content is drawn with the lighting state restored just before the interiors.
                drawDynamic();

                // For correct rendering
                if (lighting)
                    disableLighting();

                // Labels and the cursor message are drawn unlit and are enabled again afterwards.
                if (ActiveState.DrawHighlightedRBO)
                    drawHighlightedBOData();

                drawPointLabels();
                drawCurveLabels();
                drawSurfaceLabels();
                drawSolidLabels();
                drawMonitorLabels();
                drawSelectionLabels();
                drawBoundaryConditionLabels();
                drawInterfaces2dLabels();
                drawInterfaces3dLabels();
                drawAuxiliaryElements();
                drawActiveCursorMessage();

                if (lighting)
                    enableLighting();
            }

            // In selection mode lighting was not restored before the interiors, so it is restored
            // here once all picking geometry has been drawn.
            if (lighting && IsSelectionMode)
                enableLighting();

            if (Settings.DisplayStyle != ViewportDisplayStyle.WireFrame)
            {
                drawAxisymmetricPreview();
            }

            // Polygon offset is switched off so later drawing outside this method is not affected.
            GL.Disable(EnableCap.PolygonOffsetFill);
            GL.Disable(EnableCap.PolygonOffsetLine);

            // Selection results are read only after everything has been drawn and the pipeline has
            // been flushed.
            if (IsSelectionMode)
                processSelection();
        }

        #endregion
        //===========================================================================
        #region Private Methods - Main

        private void initSelection()
        {
            // Each selection method needs its own GL state before the pick pass begins.
            switch (SelectionManager.Instance.SelectionMethod)
            {
                // The buffer is zeroed because GL writes only the hit records, and stale values
                // from an earlier pass would otherwise remain. Entering Select mode means later
                // draws produce hit records instead of pixels.
                case SelectionMethod.NameBuffer:
                    // Initialize selection buffer with zeros
                    fillArrayWithZero(selectBuffer);
                    // Initialize the selection buffer
                    GL.SelectBuffer(selectBuffer.Length, selectBuffer);
                    // Assignes the buffer itself to render context
                    GL.RenderMode(OpenTK.Graphics.OpenGL.RenderingMode.Select);
                    // Clear any name stack contents and initialize it
                    GL.InitNames();
                    break;
                // With flat shading, no blending and no lighting, each entity's color reaches the
                // color buffer unchanged, so pixels can be matched back to entities.
                case SelectionMethod.ColorBuffer:
                    // Some settings for correct values in color buffer
                    GL.ShadeModel(ShadingModel.Flat);
                    GL.Disable(EnableCap.Blend);
                    GL.Disable(EnableCap.Lighting);
                    break;
                default:
                    // Any other selection method is rejected before drawing starts.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Method handling selection of entities.
        /// </summary>
        private void processSelection()
        {
            // Finish rendering
            GL.Flush();
            // Finish blocks until all queued commands complete, so the hit records or the color
            // buffer are final before they are read.
            GL.Finish();

            // In focus mode a little modified rendering is performed
            bool focus = (Mode == RenderingMode.Focus);

            // Back to rendering
            var previousMode = Mode;
            // Mode is set to Render before the results are handled, so the pick pass does not
            // repeat on the next frame.
            Mode = RenderingMode.Render;

            switch (SelectionManager.Instance.SelectionMethod)
            {
                // Leaving Select mode returns the number of hit records, or a negative value when
                // the buffer was too small.
                case SelectionMethod.NameBuffer:
                    // Exiting select mode (= returns back to normal rendering mode)
                    int i = GL.RenderMode(OpenTK.Graphics.OpenGL.RenderingMode.Render);

                    // i < 0 = buffer overflow => reallocation
                    if (i < 0)
                    {
                        // On overflow the buffer is doubled, for example from 512 to 1024 entries,
                        // and the whole pass is drawn again. Each overflow doubles again, until
                        // the records fit.
                        selectBuffer = new uint[selectBuffer.Length * 2];
                        // The mode from before this pass is restored, so the redraw runs the same
                        // selection or focus pick again.
                        Mode = previousMode;
                        DrawModel();
                    }
                    // i > 0 record count in select buffer
                    else
                    {
                        // A count of zero means nothing was hit, and no selection processing
                        // happens.
                        if (i > 0)
                            SelectionManager.Instance.ProcessRecordsInSelectionBuffer(i, ref selectBuffer, focus);
                    }
                    break;
                // The colors are read against the background color so empty pixels are not taken
                // as entities.
                case SelectionMethod.ColorBuffer:
                    SelectionManager.Instance.ProcessColorsInRenderBuffer(Settings.BackgroundColor, focus);

                    // The state set in initSelection is undone. Lighting is enabled only if the
                    // user's setting has lights on.
                    if (Settings.LightsOn)
                        GL.Enable(EnableCap.Lighting);
                    GL.Enable(EnableCap.Blend);
                    GL.ShadeModel(ShadingModel.Smooth);
                    break;
                default:
                    // The switch in initSelection throws for any other method, so nothing is left
                    // to restore here.
                    return;
            }
        }

        /// <summary>
        /// Changed-flags are cleared after they are applied, so each change reaches GL once. OpenGL
        /// transforms the light position by the modelview matrix that is current when it is set.
        /// </summary>
        private void setupLight()
        {
            // Lights On / Off
            if (Settings.LightsOnChanged)
            {
                if (Settings.LightsOn)
                    enableLighting();
                else
                    disableLighting();

                Settings.LightsOnChanged = false;
            }

            // Lights Position
            if (Settings.LightsPositionChanged)
            {
                GL.Light(LightName.Light0, LightParameter.Position, Settings.LightPosition);
                Settings.LightsPositionChanged = false;
            }
        }

        /// <summary>
        /// ColorMaterial lets the current GL color drive the material, so entity colors stay
        /// visible under lighting.
        /// </summary>
        private void enableLighting()
        {
            // Enable Lighting
            GL.Enable(EnableCap.Lighting);
            GL.Enable(EnableCap.Light0);
            GL.Enable(EnableCap.ColorMaterial);
        }

        /// <summary>
        /// Disables the same three capabilities that enableLighting turns on.
        /// </summary>
        private void disableLighting()
        {
            GL.Disable(EnableCap.Lighting);
            GL.Disable(EnableCap.Light0);
            GL.Disable(EnableCap.ColorMaterial);
        }

        /// <summary>
        /// Returns false for hidden, layerless, locked or explicitly colored geometry. Otherwise it
        /// returns true in selection mode, when impactOfHigherObjects is false, or for highlighted
        /// geometry. In all other cases it returns false when a visible higher-level object that is
        /// shown will draw the geometry instead. Example: a curve with a visible BE element type,
        /// with ShowBETypes and ShowElementTypes on, returns false, because the element type view
        /// draws it.
        /// </summary>
        private bool isDrawableGeometry(GmObject geometry, bool impactOfHigherObjects = true)
        {
            if (!geometry.IsVisible || geometry.Layer == null || !geometry.Layer.IsVisible || geometry.IsLocked ||
                geometry.Color.HasValue)
                return false;

            // In selection mode geometry is always drawn directly, so it can be picked even when a
            // higher-level view normally covers it.
            if (IsSelectionMode || !impactOfHigherObjects || geometry.IsHighlighted)
                return true;

            // Each element main type has its own show setting, which applies only together with
            // the global ShowElementTypes.
            if (geometry.ElementType != null && geometry.ElementType.IsVisible)
            {
                switch (geometry.ElementType.ElementMainType)
                {
                    case ElementMainType.BE:
                        if (Settings.ShowBETypes && Settings.ShowElementTypes)
                            return false;
                        break;
                    case ElementMainType.RE:
                        if (Settings.ShowRETypes && Settings.ShowElementTypes)
                            return false;
                        break;
                    case ElementMainType.Spring:
                        if (Settings.ShowSpringTypes && Settings.ShowElementTypes)
                            return false;
                        break;
                    case ElementMainType.Interface:
                        if (Settings.ShowInterfaceTypes && Settings.ShowElementTypes)
                            return false;
                        break;
                }
            }

            // A visible material on the element type takes over drawing when materials are shown.
            if (geometry.ElementType != null && geometry.ElementType.Material != null &&
                geometry.ElementType.Material.IsVisible && Settings.ShowMaterials)
                return false;

            // Each of the four mesh parameter kinds takes over only when both its own show setting
            // and the global ShowFEMeshParams are on.
            if (geometry.FEMeshSizeParams != null && geometry.FEMeshSizeParams.IsVisible &&
                Settings.ShowFEMeshSizeParams && Settings.ShowFEMeshParams)
                return false;

            if (geometry.FEMeshTypeParams != null && geometry.FEMeshTypeParams.IsVisible &&
                Settings.ShowFEMeshTypeParams && Settings.ShowFEMeshParams)
                return false;

            if (geometry.FEMeshAdvancedParams != null && geometry.FEMeshAdvancedParams.IsVisible &&
                Settings.ShowFEMeshAdvancedParams && Settings.ShowFEMeshParams)
                return false;

            if (geometry.FEMeshExtrusionParams != null && geometry.FEMeshExtrusionParams.IsVisible &&
                Settings.ShowFEMeshExtrusionParams && Settings.ShowFEMeshParams)
                return false;

            return true;
        }

        private bool isDrawableElementType(ElementType type)
        {
            // Element types that are hidden or not assigned to any geometry have nothing to draw.
            return type.IsVisible && type.IsAssignedToGeometry;
        }

        private bool isDrawableMaterial(Material material)
        {
            return material.IsVisible && material.IsAssignedToGeometry;
        }

        private bool isDrawableFEMeshParams(FEMeshParams feMeshParams)
        {
            return feMeshParams.IsVisible && feMeshParams.IsAssignedToGeometry;
        }

        /// <summary>
        /// Writes zero into every element in place, keeping the existing array instance.
        /// </summary>
        private void fillArrayWithZero(uint[] array)
        {
            for (int i = 0; i < array.Length; i++)
                array[i] = 0;
        }

        /// <summary>
        /// Only name-buffer selection skips unrequested entity types. In color-buffer picking and
        /// in normal rendering this returns false, so everything is drawn.
        /// </summary>
        private bool cannotDrawEntityType(SelectionEntityType entityType)
        {
            return IsSelectionMode && !SelectionManager.Instance.SelectionEntityType.HasFlag(entityType) &&
                SelectionManager.Instance.SelectionMethod == SelectionMethod.NameBuffer;
        }

        /// <summary>
        /// Highlighted wins over selected, and focus darkens the result and raises its alpha.
        /// Marked colors get an alpha of at least 0.5. Example: an unmarked color with alpha 0.3
        /// becomes the selected color with alpha 0.5 when selected. When focused, the same unmarked
        /// color keeps 60 percent of each channel and gets alpha 0.8.
        /// </summary>
        private Color4 createColorForEntity(bool isSelected, bool isFocused, bool isHighlighted,
            Color4 unmarkedColor)
        {
            // Unmarked
            if (!isSelected && !isFocused && !isHighlighted)
                return unmarkedColor;

            // Selected
            if (isSelected && !isFocused && !isHighlighted)
                return new Color4(
                    Settings.SelectedEntityColor.R, Settings.SelectedEntityColor.G, Settings.SelectedEntityColor.B,
                    Math.Max(unmarkedColor.A, 0.5f));

            // Focused
            if (!isSelected && isFocused && !isHighlighted)
                return CreateFocusedEntityColor(unmarkedColor, unmarkedColor.A);

            // Selected & Focused
            if (isSelected && isFocused && !isHighlighted)
                return CreateFocusedEntityColor(Settings.SelectedEntityColor, unmarkedColor.A);

            // Highlighted
            if (!isSelected && !isFocused && isHighlighted)
                return new Color4(
                    Settings.HighlightedEntityColor.R, Settings.HighlightedEntityColor.G, Settings.HighlightedEntityColor.B,
                    Math.Max(unmarkedColor.A, 0.5f));

            // Selected & Highlighted
            if (isSelected && !isFocused && isHighlighted)
                return new Color4(
                    Settings.HighlightedEntityColor.R, Settings.HighlightedEntityColor.G, Settings.HighlightedEntityColor.B,
                    Math.Max(unmarkedColor.A, 0.5f));

            // Focused & Highlighted
            if (!isSelected && isFocused && isHighlighted)
                return CreateFocusedEntityColor(Settings.HighlightedEntityColor, unmarkedColor.A);

            // Selected & Focused & Highlighted
            if (isSelected && isFocused && isHighlighted)
                return CreateFocusedEntityColor(Settings.HighlightedEntityColor, unmarkedColor.A);

            // The eight branches above cover every combination of the three flags, so this throw
            // is not reached.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the entity's own selected, focused and highlighted flags.
        /// </summary>
        private Color4 createColorForEntity<T>(T entity, Color4 unmarkedColor) where T : IDrawable, IProjectEntity
        {
            return createColorForEntity(entity.IsSelected, entity.IsFocused, entity.IsHighlighted, unmarkedColor);
        }

        private void drawText(string text, QFont font, CcPoint3d objPos, float offsetX, float offsetY)
        {
            // Uses the scene camera's current MVP matrix.
            drawText(text, font, scene.Camera.MVPMatrix, objPos, offsetX, offsetY);
        }

        private void drawText(string text, QFont font, Matrix4d mvpMatrix, CcPoint3d objPos, float offsetX,
            float offsetY)
        {
            // Object space to windows space conversion
            Vector4d winPos;
            // When the point cannot be mapped into the window, nothing is printed.
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(objPos.X, objPos.Y, objPos.Z, 1),
              mvpMatrix, scene.Camera.Viewport, out winPos))
                return;

            Vector2 pos = new Vector2();
            pos.X = (float)(winPos.X + offsetX);
            pos.Y = (float)(winPos.Y + offsetY);
            // The offsets move the text in window pixels from the projected point. With
            // Int32.MaxValue as the width limit, the width never constrains the text.
            font.Print(text, Int32.MaxValue, QFontAlignment.Left, pos);
        }

        private void drawActiveCursorMessage()
        {
            Tuple<MessageType, string> cursorMessage = ActiveState.CursorMessage;
            // Nothing is drawn when no message is set or when it has no text.
            if (cursorMessage == null || cursorMessage.Item2 == null)
            {
                return;
            }

            MessageType mtype = ActiveState.CursorMessage.Item1;
            string     message = ActiveState.CursorMessage.Item2;

            float rightBound = PreScene.Camera.Viewport[2];
            float topBound = PreScene.Camera.Viewport[3];

            Point mousePosition = PreScene.ParentControl.PreviousMousePosition;
            string emptyLine = " ";
            SizeF emptyLineMeasurement = Settings.Font.Measure(emptyLine);
            // The box starts one line height to the right of the cursor and one line height below
            // it. Mouse Y grows downward, so it is subtracted from the control height to match the
            // upward Y of the orthographic projection.
            double leftPointX = mousePosition.X + (emptyLineMeasurement.Height);
            double topPointY = PreScene.ParentControl.Height - mousePosition.Y - emptyLineMeasurement.Height;
            // Depth test is off so the box is drawn over the model. Both matrices are pushed here
            // and popped in reverse order at the end.
            GL.Disable(EnableCap.DepthTest);
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, rightBound, 0, topBound, 100, -100);
            GL.Translate(leftPointX, topPointY, 0);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();

            string[] messageStringLines = message.Split(new string[] { "\n" }, StringSplitOptions.None);
            SizeF messageLengthInPixels = Settings.Font.Measure(message);

            // Width is the measured message width plus one space of padding on each side.
            float width = messageLengthInPixels.Width + (2 * emptyLineMeasurement.Width);
            float height = emptyLineMeasurement.Height;
            foreach (var line in messageStringLines)
            {
                SizeF lineMeasurement = Settings.Font.Measure(line);
                // Each line adds 0.75 of its measured height to the base of one empty-line height.
                // Example: three 20-pixel lines give 20 + 3 × 15 = 65 pixels.
                height += lineMeasurement.Height * 0.75f;
            }

            bool isFirstLineHeader = ActiveState.CursorMessage_FirstLineIsHeader;
            if (!isFirstLineHeader)
            {
                // Without a header a quarter line is added, so 65 becomes 70 in the example.
                height += 0.25f * emptyLineMeasurement.Height;
            }

            if (mtype == MessageType.Info)
            {
                GL.Color4(Color4.White);
            }
            else
            {
                //  světle červená
                GL.Color4(new Color4(byte.MaxValue, 0xDC, 0xDC, byte.MaxValue));
            }

            // The background is two triangles that span from the origin down to -height, because
            // the box grows downward from its top-left corner.
            GL.Begin(PrimitiveType.Triangles);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(width, 0, 0);
            GL.Vertex3(0, -height, 0);
            GL.Vertex3(width, 0, 0);
            GL.Vertex3(width, -height, 0);
            GL.Vertex3(0, -height, 0);
            GL.End();

            if (mtype == MessageType.Info)
            {
                GL.Color4(Color4.Black);
            }
            else
            {
                //  tmavě červená
                GL.Color4(Color4.DarkRed);
            }

            // A border in the message-type color is drawn around the same rectangle.
            GL.Begin(PrimitiveType.LineLoop);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(width, 0, 0);
            GL.Vertex3(width, -height, 0);
            GL.Vertex3(0, -height, 0);
            GL.End();



            float textLeftPointX = emptyLineMeasurement.Width;
            // Text starts half a line down and one space in from the left edge.
            float textTopPointY = emptyLineMeasurement.Height / 2f;

            foreach (var line in messageStringLines)
            {
                SizeF lineMeasurement = Settings.Font.Measure(line);
                if (!isFirstLineHeader)
                    PreScene.RenderingObject.drawText(line, textLeftPointX, textTopPointY);
                if (isFirstLineHeader)
                {
                    // The header is centered over the measured message width. A black separator
                    // line is drawn under it, and the header flag is cleared so later lines take
                    // the plain branch.
                    PreScene.RenderingObject.drawText(
                        line, (messageLengthInPixels.Width / 2) - (lineMeasurement.Width / 2) + emptyLineMeasurement.Width, textTopPointY);
                    textTopPointY += 0.75f * lineMeasurement.Height;
                    GL.Color4(Color4.Black);
                    GL.Begin(PrimitiveType.Lines);
                    GL.Vertex3(0, -(textTopPointY), 0);
                    GL.Vertex3(width, -(textTopPointY), 0);
                    GL.End();
                    // An extra 0.75 line gap follows the separator.
                    textTopPointY += 0.75f * emptyLineMeasurement.Height;
                    isFirstLineHeader = false;
                }
                else
                {
                    textTopPointY += 0.75f * lineMeasurement.Height;
                }
            }

            // The pops restore modelview and then projection, and depth testing is enabled again
            // for later drawing.
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.Enable(EnableCap.DepthTest);
        }


        /// <summary>
        /// Draws the three axis arrows of a local coordinate system at a fixed screen size, at the
        /// window position of the system's origin. Each axis uses its own color.
        /// </summary>
        private void drawLCS(CcCoordinateSystem system, IProjectEntity parentEntity,
            Color4 red, Color4 green, Color4 blue)
        {
            // Local coordinate system is not defined
            if (system == null)
                return;

            // The same symbol is reused for all three axes. Only the rotation and color change per
            // axis.
            GraphicsSymbol gs = GraphicsSymbolsManager.Instance.
                GetSymbol(GraphicsSymbolType.LocalCoordinateSystem);

            // For position coordinates of LCS origin in window
            Vector4d winPos;

            // The origin of LCS is out off the window, do not rendering at all
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(
              new Vector4d(system.Origin.X, system.Origin.Y, system.Origin.Z, 1),
              PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out winPos))
                return;

            // Switching to 2D rendering
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, PreScene.Camera.Viewport[2], 0, PreScene.Camera.Viewport[3], 100, -100);

            // Translating and scaling matrix for rendering LCS
            GL.Translate(winPos.X, PreScene.Camera.Viewport[3] - winPos.Y, winPos.Z);
            GL.Scale(1, -1, 1);

            GL.MatrixMode(MatrixMode.Modelview);
            // The current modelview is kept rather than reset. The view-centre translation and
            // LCSScale are applied on top of it.
            GL.PushMatrix();
            GL.Translate(scene.Camera.ViewCenterX, scene.Camera.ViewCenterY, scene.Camera.ViewCenterZ);
            GL.Scale(LCSScale, LCSScale, LCSScale);

            // LCS X
            GL.PushMatrix();
            // Each axis is drawn inside its own push/pop, so one axis's rotation does not affect
            // the next.
            GL.MultMatrix(getRotationMatrixFromDirection(system.XAxis));
            drawGraphicsSymbol(gs, parentEntity, red, red);
            GL.PopMatrix();

            // LCS Y
            GL.PushMatrix();
            GL.MultMatrix(getRotationMatrixFromDirection(system.YAxis));
            drawGraphicsSymbol(gs, parentEntity, green, green);
            GL.PopMatrix();

            // LCS Z
            GL.PushMatrix();
            GL.MultMatrix(getRotationMatrixFromDirection(system.ZAxis));
            drawGraphicsSymbol(gs, parentEntity, blue, blue);
            GL.PopMatrix();

            GL.PopMatrix();

            // Back to 3D rendering
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
        }

        #endregion
        //===========================================================================
        #region Private Methods - Coloring

        private Color4 CreateFocusedEntityColor(Color4 entityColor, float alpha)
        {
            // Alpha rises by 0.5 and is capped at 1, and each color channel is scaled to 60
            // percent. Example: (1, 0.5, 0) with alpha 0.7 becomes (0.6, 0.3, 0) with alpha 1.
            float newAlpha = Math.Min(alpha + 0.5f, 1);

            return new Color4(
                entityColor.R * 0.6f,
                entityColor.G * 0.6f,
                entityColor.B * 0.6f,
                newAlpha);
        }

        #endregion
        //===========================================================================
        #region Private Methods - Geometry
        private void drawGeometryBatch<T, U>(
          IEnumerable<T> geometry, U parentEntity, SelectionEntityType selectionType, Color4 parentEntityColor,
          float pointSize, float lineWidth, float selectedPointSize, float selectedLineWidth)
          where T : GmObject
          where U : IProjectEntity, IDrawable
        {
            // Id 0 is passed down when there is no parent entity.
            int parentEntityId = parentEntity != null ? parentEntity.Id : 0;

            //===========================================================================================
            // Draw the geometry which belongs to the rendered parent entity. Only if the parent entity
            // has no special state.

            IEnumerable<T> unmarkedAll = geometry.Where(p => getUnmarkedAllPredicate<T>().Invoke(p)
                && (parentEntity == null || getUnmarkedAllPredicate<U>().Invoke(parentEntity)));
            if (unmarkedAll.Any())
            {
                GL.PointSize(pointSize);
                GL.LineWidth(lineWidth);

                // Draw the geometry batch (in the layer groups) straightforwardly
                foreach (var unmarkedAllInLayer in unmarkedAll.GroupBy(g => g.Layer))
                    drawGeometryBatch(unmarkedAllInLayer, parentEntityId, selectionType, parentEntityColor);
            }

            //===========================================================================================
            // Draw the geometry which has some special state (i.e. selected, focused or highlighted) and
            // also belongs to the rendered parent entity.

            IEnumerable<T> marked = (parentEntity != null && getIsMarkedPredicate<U>().Invoke(parentEntity)
                ? geometry : geometry.Where(p => getIsMarkedPredicate<T>().Invoke(p)));
            if (marked.Any())
            {
                // Marked geometry uses the larger selected sizes.
                GL.PointSize(selectedPointSize);
                GL.LineWidth(selectedLineWidth);

                // If the rendered parent entity has some special state, we must draw it's entire geometry in
                // same color, despite the fact that the geometry can be selected, focused or highlighted
                if (parentEntity != null && getIsMarkedPredicate<U>().Invoke(parentEntity))
                {
                    foreach (var markedInLayer in marked.GroupBy(g => g.Layer))
                        drawGeometryBatch(markedInLayer, parentEntityId, selectionType,
                            createColorForEntity(parentEntity, parentEntityColor));
                }

                // If the rendered parent entity has no special states, we must draw it's sub-entities in
                // correct state colors
                else
                {
                    // Each state predicate selects one state group. Its color is taken from the
                    // first object in that group, so all objects matching a predicate are assumed
                    // to share the same flags.
                    foreach (var predicate in getAllMarkedPredicates<T>())
                    {
                        var markedAllState = marked.Where(p => predicate.Invoke(p));
                        if (markedAllState.Any())
                        {
                            foreach (var markedAllStateInLayer in markedAllState.GroupBy(g => g.Layer))
                                drawGeometryBatch(markedAllStateInLayer, parentEntityId, selectionType,
                                    createColorForEntity(markedAllState.First(), parentEntityColor));
                        }
                    }
                }
            }
        }

        #endregion
        //===========================================================================

        #region Other private methods

        private bool isTransparentMode(Layer layer)
        {
            // Transparency applies either through the global transparent display styles or through
            // the layer's own flag.
            return
                Settings.DisplayStyle == ViewportDisplayStyle.TransparentSurfaces ||
                Settings.DisplayStyle == ViewportDisplayStyle.TransparentSolids   ||
                layer.IsTransparent;
        }
        #endregion
    }
}
