/*
 * Turns mouse, wheel and key input into camera, selection, legend-drag and light moves on the
 * PostProcessScene this control owns, and paints that scene with OpenGL. The active mode lives in
 * the static Scene.ControlMode, which other code also reads. Mouse down can switch that mode for
 * one drag (Shift+left to Rotate, middle or Shift+right to Pan) and saves the earlier mode, which
 * mouse up restores. Mouse moves compute per-event deltas and set flags that Draw reads to overlay
 * a rectangle; mouse up consumes them to select an area or zoom a window. Zooms redraw fast first,
 * and a one-shot timer can follow with a redraw on the WPF dispatcher.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using AtenaStudio.Properties;
using AtenaStudio.UserInterface;
using OpenTK.Graphics;
using System.Timers;

namespace AtenaStudio.Graphics
{
    public class SceneControl : OpenGLControl
    {
        /// <summary>
        /// Last pointer location. OnMouseMove overwrites it at the end of every event, so
        /// deltaPosition is per move and not counted from the press. Together with
        /// mouseDownPosition it gives the two corners of the selection or zoom rectangle.
        /// </summary>
        private Point previousMousePosition;
        
        /// <summary>
        /// Press point: the fixed corner of the rectangle passed to SelectArea and drawn by
        /// getSelectionRectangle.
        /// </summary>
        private Point mouseDownPosition;

        /// <summary>
        /// Pointer movement since the previous mouse event in client pixels, with Y growing
        /// downward.
        /// </summary>
        private Point deltaPosition;

        /// <summary>
        /// Raised after a left-button area selection in SelectPost mode, and only when
        /// PostProcessScene.SelectionEnabled is true.
        /// </summary>
        public event Action SelectAreaFinished;

        /// <summary>
        /// The button flags are set in OnMouseDown and cleared in OnMouseUp. OnMouseMove acts while
        /// left is held, or while right or middle is held and panning is on.
        /// </summary>
        private bool leftMouseButtonDown;

        private bool rightMouseButtonDown;

        private bool middleMouseButtonDown;

        /// <summary>
        /// True only during a left drag in Rotate mode. Draw shows the trackball sphere only while
        /// this is set.
        /// </summary>
        private bool isRotating;

        private bool isPanning;

        /// <summary>
        /// Set on the first move of a SelectPost or ZoomWindow drag, so a click that does not move
        /// draws no rectangle.
        /// </summary>
        private bool drawSelectionRectangleFlag;

        /// <summary>
        /// Armed by a left press in Drag mode. Legend moves happen only while it is set.
        /// </summary>
        private bool drawDragRectangleFlag;

        private PostProcessScene scene;

        public PostProcessScene Scene
        {
            get { return scene; }
        }

        /// <summary>
        /// Mode at the moment of the press. Every mouse up writes it back, which undoes any mode
        /// forced for that drag.
        /// </summary>
        private SceneControlMode previousSceneControlMode;

        /// <summary>
        /// Runs once per start (AutoReset false), 600 ms after the last restart. Its Elapsed
        /// handler runs off the UI thread, so the redraw is sent to the dispatcher.
        /// </summary>
        private System.Timers.Timer delayTimer;

        #region Cursors
        private static Cursor rotateCursor;
        public static Cursor RotateCursor
        {
            get { return rotateCursor; }
        }
        private static Cursor zoomCursor;
        public static Cursor ZoomCursor
        {
            get { return zoomCursor; }
        }
        #endregion

        /// <summary>
        /// Builds each custom cursor once for all instances, from resource bytes wrapped in a
        /// memory stream.
        /// </summary>
        static SceneControl()
        {
            var compressedStream = new System.IO.MemoryStream(Resources.RotateCursor);
            rotateCursor = new Cursor(compressedStream);
            compressedStream.Dispose();

            var decompressedStream = new System.IO.MemoryStream(Resources.ZoomCursor);
            zoomCursor = new Cursor(decompressedStream);
            decompressedStream.Dispose();
        }

        /// <summary>
        /// The scene is created with this control as its host. RedrawNeeded is wired to Refresh, so
        /// scene code can trigger a repaint. The static ControlModeChanged subscription keeps this
        /// instance reachable until OnClose or Dispose removes it.
        /// </summary>
        public SceneControl()
            : base()
        {
            scene = new PostProcessScene(this, false);
            scene.RedrawNeeded += Scene_RedrawNeeded;
            AtenaStudio.Graphics.Scene.ControlModeChanged += Scene_ControlModeChanged;
            // Makes the cursor match whatever mode is already active when the control is created.
            setupCursor();
            delayTimer = new System.Timers.Timer
            {
                Interval = 600,
                AutoReset = false
            };
            // Builds the redraw as an Action and runs it through the WPF Dispatcher.Invoke, so
            // InvokeRedraw runs on the dispatcher thread.
            delayTimer.Elapsed += (s, e) =>
            {
                Action redraw = () => scene.InvokeRedraw();
                System.Windows.Application.Current.Dispatcher.Invoke(redraw);
            };
        }

        /// <summary>
        /// Detaches from the static event. Dispose does the same, and removing a handler that is
        /// already gone is a no-op, so calling both is harmless.
        /// </summary>
        public void OnClose()
        {
            AtenaStudio.Graphics.Scene.ControlModeChanged -= Scene_ControlModeChanged;
        }

        /// <summary>
        /// Refresh invalidates the control and paints at once, which runs OnPaint and then Draw.
        /// </summary>
        private void Scene_RedrawNeeded(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Scene_ControlModeChanged(object sender, EventArgs e)
        {
            setupCursor();
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        private void onSelectAreaFinished()
        {
            var handler = SelectAreaFinished;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Normalises the two corners into a rectangle with positive size, then clips it to the
        /// client area. Example: press (50,80), pointer (20,100) gives left 20, top 80 and size
        /// 30×20. With no overlap, Intersect returns an empty rectangle.
        /// </summary>
        private Rectangle getSelectionRectangle()
        {
            var left = Math.Min(mouseDownPosition.X, previousMousePosition.X);
            var top = Math.Min(mouseDownPosition.Y, previousMousePosition.Y);
            var size = new Size(
                Math.Abs(previousMousePosition.X - mouseDownPosition.X), 
                Math.Abs(previousMousePosition.Y - mouseDownPosition.Y));
            var rectangle = new Rectangle(new Point(left, top), size);
            return Rectangle.Intersect(
                new Rectangle(0, 0, Width - 1, Height - 1), rectangle);
        }
        
        /// <summary>
        /// Moves the selected plane's legend by this move's delta. X is added, and Y is subtracted
        /// because mouse Y grows downward. Moving 5 right and 3 down gives LegendX +5 and LegendY
        /// −3. Nothing happens when no plane annotation is selected.
        /// </summary>
        private void translateDragRectangle()
        {
            var plane = scene.PostProcessObject.SelectedPlaneAnnotation;
            if (plane != null)
            {
                plane.LegendX += deltaPosition.X;
                plane.LegendY -= deltaPosition.Y;
            }
        }

        private bool IsMouseInDragRectangle()
        {
            var plane = scene.PostProcessObject.SelectedPlaneAnnotation;
            var planeAnnotation = plane.Plane;
            
            var legendWidth = (int)scene.PostProcessObject.LegendWidth;
            var legendHeight = (int)scene.PostProcessObject.LegendHeight;
            double cx, cy, cz;
            scene.PostProcessObject.GetPlaneCenterInWindowCoordinates(planeAnnotation, out cx, out cy, out cz);
            
            var topLeft = new Point((int)( cx + plane.LegendX), (int)(Height - (cy + plane.LegendY)));
            var bottomRight = new Point(topLeft.X + legendWidth, topLeft.Y + legendHeight);

            return (mouseDownPosition.X > topLeft.X && mouseDownPosition.X < bottomRight.X && 
                mouseDownPosition.Y > topLeft.Y && mouseDownPosition.Y < bottomRight.Y);
        }

        /// <summary>
        /// Maps the shared mode to a cursor. ZoomWheel keeps the current cursor, and any mode not
        /// listed falls back to the arrow.
        /// </summary>
        private void setupCursor()
        {
            switch (AtenaStudio.Graphics.Scene.ControlMode)
            {
                case SceneControlMode.Rotate:
                    Cursor = rotateCursor;
                    break;
                case SceneControlMode.Pan:
                    Cursor = Cursors.SizeAll;
                    break;
                case SceneControlMode.SelectPost:
                    Cursor = Cursors.Hand;
                    break;
                case SceneControlMode.LightPosition:
                    Cursor = Cursors.Cross;
                    break;
                case SceneControlMode.ZoomWindow:
                    Cursor = zoomCursor;
                    break;
                case SceneControlMode.Drag:
                    Cursor = Cursors.SizeAll;
                    break;

                case SceneControlMode.ZoomWheel:
                    break;
                default: //SceneControlMode.None:
                    Cursor = Cursors.Arrow;
                    break;
            }
        }

        /// <summary>
        /// Takes focus whenever mouse capture changes, so Esc presses still reach OnKeyDown.
        /// </summary>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Esc in SelectPost clears the selection and redraws. Esc in Rotate, ZoomWindow or Pan
            // drops the shared mode back to None.
            if (e.KeyData == Keys.Escape)
            {
                // Reset post selection when pressing Esc
                if ((AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.SelectPost) && (scene.PostProcessObject != null))
                {
                    scene.PostProcessObject.ClearSelection(scene.SelectionMode);
                    scene.InvokeRedraw();
                }

                // Cancel selection mode
                if (AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Rotate ||
                    AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.ZoomWindow ||
                    AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Pan)
                {
                    AtenaStudio.Graphics.Scene.ControlMode = SceneControlMode.None;
                }
            }
        }

        /// <summary>
        /// A middle double-click fits the whole model to the view.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Middle)
            {
                scene.ZoomToFit();
            }
        }

        /// <summary>
        /// Focus is taken first so keys work after any click. Both positions are set to the press
        /// point so the first move's delta is measured from there. The mode is saved before any
        /// temporary switch below.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            mouseDownPosition = e.Location;
            previousMousePosition = e.Location;
            previousSceneControlMode = AtenaStudio.Graphics.Scene.ControlMode;

            if (e.Button == MouseButtons.Left)
            {
                leftMouseButtonDown = true;
                // The arcball start point is recorded on every left press, so a rotation started
                // with Shift has its anchor ready.
                scene.ArcBall.Click(mouseDownPosition);


                // Shift+left rotates for this drag only; OnMouseUp restores the saved mode.
                if(MainWindow.ShiftDown)
                {
                    AtenaStudio.Graphics.Scene.ControlMode = SceneControlMode.Rotate;
                }

                if (AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Drag)
                {
                    drawDragRectangleFlag = true;
                }

                // These are computed after the Shift override, so a Shift-forced rotation also
                // shows the trackball.
                isRotating = AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Rotate;
                isPanning = AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Pan;
            }
            else if (e.Button == MouseButtons.Middle)
            {
                middleMouseButtonDown = true;
                // Middle always pans, whatever the current mode, and reverts on release.
                AtenaStudio.Graphics.Scene.ControlMode = SceneControlMode.Pan;
                isPanning = AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Pan;
            }
            else if (e.Button == MouseButtons.Right)
            {

                rightMouseButtonDown = true;

                // Without Shift a right press only sets the flag. isPanning stays false, so
                // OnMouseMove ignores the drag.
                if (MainWindow.ShiftDown)
                {
                    AtenaStudio.Graphics.Scene.ControlMode = SceneControlMode.Pan;
                    isPanning = AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.Pan;
                }

            }


        }

        /// <summary>
        /// Clears every button and drag flag. Left-button work dispatches on the mode that is still
        /// active, which may be a temporary one.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (rightMouseButtonDown) { rightMouseButtonDown = false; };
            if (middleMouseButtonDown) { middleMouseButtonDown = false; };
            isRotating = isPanning = false;
            if (leftMouseButtonDown)
            {
                leftMouseButtonDown = false;
                // Uses the exact release point as the second corner for SelectArea.
                previousMousePosition = e.Location;
                // Keeps whether a rectangle was shown before the flag is cleared. This lets a drag
                // with selection disabled still repaint once to erase the overlay.
                bool needFastDraw = drawSelectionRectangleFlag;
                drawSelectionRectangleFlag = false;
                drawDragRectangleFlag = false;
                switch (AtenaStudio.Graphics.Scene.ControlMode)
                {
                    case SceneControlMode.Rotate:
                        // Redraws after a rotation only when the trackball was shown, so the
                        // sphere is removed.
                        if (scene.DrawTrackBall)
                        {
                            scene.InvokeRedraw(false, true);
                        }
                        break;

                    case SceneControlMode.SelectPost:
                        if (scene.PostProcessObject != null)
                        {
                            if (PostProcessScene.SelectionEnabled)
                            {
                                // If neither SHIFT nor CTRL keys were pressed, reset-clear current selection
                                if (!scene.AddToSelectionFlag && !scene.RemoveFromSelectionFlag)
                                {
                                    scene.PostProcessObject.ClearSelection(scene.SelectionMode);
                                }
                                
                                // The remove flag chooses between deselecting and adding within
                                // the dragged area between the press and release corners.
                                scene.PostProcessObject.SelectArea(
                                    scene.SelectionMode, scene.RemoveFromSelectionFlag,
                                    mouseDownPosition.X, mouseDownPosition.Y, previousMousePosition.X, previousMousePosition.Y);

                                scene.InvokeRedraw(false);
                                scene.InvokeRedraw(true);
                                onSelectAreaFinished();
                            }
                            else if(needFastDraw)
                            {

                                scene.InvokeRedraw(false, true);
                            }
                        }
                        break;
                    case SceneControlMode.ZoomWindow:
                        // A click that does not move is ignored. Otherwise the dragged rectangle
                        // goes to SelectArea in element mode, the same call the wheel handler
                        // makes with its zoom rectangle.
                        if (scene.PostProcessObject != null &&
                            mouseDownPosition != e.Location)
                        {
                            scene.PostProcessObject.SelectArea(RennoVex.SelectionMode.SelectElement, false,
                                mouseDownPosition.X, mouseDownPosition.Y, previousMousePosition.X, previousMousePosition.Y);
                            scene.InvokeRedraw();
                            scene.PostProcessObject.UpdateCutPlanesFontSizeNeeded = true;
                            fastRedrawAndWaitForForcedRedraw();
                        }
                        break;
                    case SceneControlMode.LightPosition:
                        // Overrides the saved mode so that placing the light ends after a single
                        // click, with the mode becoming None.
                        previousSceneControlMode = SceneControlMode.None;
                        break;
                }
            }
            // Runs for every button, so a middle or Shift pan also returns to the mode in use
            // before the press.
            AtenaStudio.Graphics.Scene.ControlMode = previousSceneControlMode;
        }

        /// <summary>
        /// Draws a fast frame now. If the scene asks for a forced redraw, Stop then Start resets
        /// the 600 ms countdown, so a burst of wheel steps ends in one delayed redraw after the
        /// last step.
        /// </summary>
        private void fastRedrawAndWaitForForcedRedraw()
        {
            scene.InvokeRedraw(false, true);
            if (PostProcessScene.ZoomNeedsForceToRedraw())
            {
                delayTimer.Stop();
                delayTimer.Start();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Right and middle drags count only while panning. A plain right drag does nothing
            // here.
            if (leftMouseButtonDown || ((rightMouseButtonDown || middleMouseButtonDown) && isPanning))
            {
                deltaPosition.X = e.X - previousMousePosition.X;
                deltaPosition.Y = e.Y - previousMousePosition.Y;


                switch (AtenaStudio.Graphics.Scene.ControlMode)
                {
                    case SceneControlMode.Rotate:
                        scene.ArcBall.Drag(e.Location);
                        break;

                    case SceneControlMode.Pan:
                        if (scene.PostProcessObject != null)
                        {
                            // Shifts the view by this move's pixel delta; the control size is
                            // passed along.
                            scene.PostProcessObject.ScrollView(deltaPosition.X, deltaPosition.Y, Width, Height);
                        }
                        break;

                    case SceneControlMode.SelectPost:
                    case SceneControlMode.ZoomWindow:
                        // Draw overlays the rectangle from now until release.
                        drawSelectionRectangleFlag = true;
                        break;

                    case SceneControlMode.Drag:
                        if (drawDragRectangleFlag)
                        {
                            // The legend moves once per mouse move by that move's delta.
                            translateDragRectangle();
                        }
                        break;
                }

                // Redraw post's selection
                Invalidate();

                
                // While a delayed redraw is pending, each move pushes it back, so it fires only
                // after the pointer has rested for 600 ms.
                if (delayTimer.Enabled)
                {
                    delayTimer.Stop();
                    delayTimer.Start();
                }
            }

            // Runs with or without a button held. The pointer is scaled to about −1..1 from the
            // centre, and the halves are integer-divided before the cast. Example: Width 800 and X
            // 600 give (600−400)/400 = 0.5.
            if (AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.LightPosition)
            {
                var x = (float)(e.X - this.Width / 2) / (float)(this.Width / 2);
                var y = (float)(e.Y - this.Height / 2) / (float)(this.Height / 2);
                scene.LightPosition = AtenaStudio.Graphics.Scene.MapPointToSphere(x, y);
                Invalidate();
            }

            // Updated on every move, including moves with no button held, so the next drag's delta
            // starts from a fresh point.
            previousMousePosition = e.Location;
        }

        /// <summary>
        /// Only wheel events over the client area act, and only when a post-process object exists.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (ClientRectangle.Contains(e.Location) &&
                scene.PostProcessObject != null)
            {
                // A positive wheel delta gives dy −1 and a rectangle 1.05 times the control size;
                // a negative delta gives 0.95 times.
                var dy = -Math.Sign(e.Delta);

                double zoomFactor =  0.05;
                var stepX = Width * (dy > 0 ? 1.0 - zoomFactor : 1.0 + zoomFactor);
                var stepY = Height * (dy > 0 ? 1.0 - zoomFactor : 1.0 + zoomFactor);

                var center = new Point((int)(Width * 0.5), (int)(Height * 0.5));

                // Example 800×600 with a positive delta: stepX 840 and stepY 630 around the centre
                // (400,300) give left −20, right 820, bottom −15 and top 615.
                int left = center.X - (int)(stepX * 0.5);
                int bottom = center.Y - (int)(stepY * 0.5);
                int right = center.X + (int)(stepX * 0.5);
                int top = center.Y + (int)(stepY * 0.5);

                // Calculate delta to get there

                int deltaX = (int)((center.X - e.Location.X) * zoomFactor) * dy;
                // The pointer offset from the centre is scaled by 0.05 and cast to int before the
                // sign is applied. A pointer at X 600 with dy −1 gives (int)(−200×0.05)×−1 = 10.
                int deltaY = (int)((center.Y - e.Location.Y) * zoomFactor) * dy;

                scene.PostProcessObject.ScrollView(deltaX, deltaY, Width, Height);
                scene.PostProcessObject.SelectArea(RennoVex.SelectionMode.SelectElement, false, left, bottom, right, top);
                scene.PostProcessObject.UpdateCutPlanesFontSizeNeeded = true;
                fastRedrawAndWaitForForcedRedraw();
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// scene is assigned only after the base constructor runs, so the guard covers a resize
        /// that arrives before that.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (scene != null)
            {
                scene.ArcBall.SetBounds(Width, Height);
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Presents the frame unless the post-process object reports IsSetSelectionMode, in which
        /// case the buffers are not swapped.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            bool swapBuffers = true;

            if(scene.PostProcessObject != null)
            {
                swapBuffers = !scene.PostProcessObject.IsSetSelectionMode;
            }
            

            Draw(swapBuffers);
            
        }

        /// <summary>
        /// The context is made current if needed before drawing. Overlays are drawn after the scene
        /// so they land on top, and the swap comes last to show the finished frame.
        /// </summary>
        protected override void Draw(bool swapBuffers = true)
        {

            if (!Context.IsCurrent)
            {
                MakeCurrent();
            }
            scene.Draw();
            if (scene.DrawTrackBall && isRotating)
            {
                // draw trackball
                scene.ArcBall.DrawSphere(false);
            }

            if (drawSelectionRectangleFlag)
            {
                Color4 color;
                if (AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.SelectPost)
                {
                    color = AtenaStudio.Graphics.Scene.SelectionRectangleColor;
                } 
                else if (AtenaStudio.Graphics.Scene.ControlMode == SceneControlMode.ZoomWindow)
                {
                    color = AtenaStudio.Graphics.Scene.ZoomRectangleColor;
                }
                else
                {
                    // Any other mode uses a translucent red with alpha 50.
                    color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Red);
                }
                DrawSelectionRectangle(getSelectionRectangle(), color, Width, Height);
            }

            if (swapBuffers)
            {
                SwapBuffers();

            }
        }

        /// <summary>
        /// The handlers are detached on every call; the timer is stopped and disposed only when
        /// disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            scene.RedrawNeeded -= Scene_RedrawNeeded;
            AtenaStudio.Graphics.Scene.ControlModeChanged -= Scene_ControlModeChanged;
            if (disposing)
            {
                delayTimer.Stop();
                delayTimer.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
