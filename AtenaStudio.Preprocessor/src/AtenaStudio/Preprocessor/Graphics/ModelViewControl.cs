/*
 * Renders the pre-processing scene into an OpenGL control and turns mouse and keyboard input into
 * camera moves (rotate, pan, zoom), focusing and selection of model entities, point placement and
 * light positioning. A button press records where it began and which scene control mode was
 * active, may switch the mode for the duration of the press (Shift or the middle button), and
 * records at most one camera undo step. Each mouse move refreshes the cursor coordinates with grid
 * and geometry snapping, drives the arcball, pan or live focus highlighting, and restarts a 600 ms
 * timer that asks for a redraw once dragging pauses. On release the action for the current mode
 * runs, and the mode saved at the press is restored. The button flags, the press and previous
 * positions, fixedMouseFocusing and previousSceneControlMode are the state these handlers share.
 */
using AtenaStudio.Graphics;
using OpenGLControl = AtenaStudio.UserInterface.OpenGLControl;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.WorkingPlane;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics.OpenGL;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Color = System.Drawing.Color;
using Color4 = OpenTK.Graphics.Color4;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Timer = System.Timers.Timer;
using Vector4 = OpenTK.Vector4;
using Vector4d = OpenTK.Vector4d;

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Class takes care of rendering of 3D scene, natural user input and camera control.
    /// </summary>
    public class ModelViewControl : OpenGLControl
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and loaded once by the static constructor, so all viewports
        /// hand out the same cursor objects.
        /// </summary>
        private static Cursor rotateCursor,
                             zoomCursor,
                             zoomInCursor,
                             zoomOutCursor,
                             locateCursor,
                             selectCursor;

        /// <summary>
        /// mouseDownPosition is where the current press began; previousMousePosition is the last
        /// location seen, set at the end of each move and on left release. Together they span the
        /// selection and zoom-window rectangles.
        /// </summary>
        private Point previousMousePosition,
                      mouseDownPosition;
        /// <summary>
        /// Offset since the previous move event, filled only while dragging and passed to the pan.
        /// </summary>
        private Point deltaPosition;

        /// <summary>
        /// Set in OnMouseDown and cleared in OnMouseUp; OnMouseMove reads them to tell a drag from
        /// a hover.
        /// </summary>
        private bool leftMouseButtonDown,
                     rightMouseButtonDown,
                     middleMouseButtonDown;
        /// <summary>
        /// isWheeling stays true from the first wheel step until the next button release, so a run
        /// of wheel steps shares one undo entry. isZoomingIn and isZoomingOut are cleared on every
        /// control mode change, so repeated clicks in a zoom mode record undo only on the first
        /// click.
        /// </summary>
        private bool isRotating,
                     isPanning,
                     isWheeling,
                     isZoomingIn,
                     isZoomingOut;
                     
        /// <summary>
        /// Set by drags in SelectPre, SelectPost and ZoomWindow modes, read by Draw to overlay the
        /// rectangle, and cleared on left release.
        /// </summary>
        private bool drawSelectionRectangleFlag;
        private PreProcessScene preScene;

        /// <summary>
        /// Mode captured at each press and restored at release, unless the release handling itself
        /// changed the mode. The entity-type handler and the LightPosition release also overwrite
        /// it.
        /// </summary>
        private SceneControlMode previousSceneControlMode;
        /// <summary>
        /// One-shot timer restarted by every drag move. It fires 600 ms after the last one and,
        /// because System.Timers.Timer raises Elapsed off the UI thread, hands the redraw to the
        /// WPF dispatcher.
        /// </summary>
        private Timer delayTimer;

        /// <summary>
        /// True while an entity was focused by the arrow keys or a right click rather than by
        /// hovering. While it holds, hover and drag focusing are suspended, and a left click
        /// selects the focused entity wherever it lands. Escape, Ctrl+D, Ctrl+A and
        /// selection-manager changes clear it.
        /// </summary>
        private bool fixedMouseFocusing;
        /// <summary>
        /// Cached from preScene in the constructor so handlers reach the camera directly.
        /// </summary>
        private PreCamera camera;
        #endregion

        #region Properties

        public static Cursor RotateCursor { get { return rotateCursor; } }
        public static Cursor ZoomCursor { get { return zoomCursor; } }
        public static Cursor ZommInCursor { get { return zoomInCursor; } }
        public static Cursor ZoomOutCursor { get { return zoomOutCursor; } }
        public static Cursor LocateCursor { get { return locateCursor; } }
        public static Cursor SelectCursor { get { return selectCursor; } }
        /// <summary>
        /// Static, so subscribers hear about selections made in any viewport; raised after a left
        /// click in SelectPre changes the selection.
        /// </summary>
        public static event Action SelectionWasDone;
        public Point PreviousMousePosition
        {
            get
            {
                return previousMousePosition;
            }
        }
        #endregion

        #region Static construct
        /// <summary>
        /// Builds each cursor from its embedded resource bytes through a MemoryStream, which is
        /// disposed as soon as the cursor is created.
        /// </summary>
        static ModelViewControl()
        {
            using (MemoryStream streamRotate = new MemoryStream(Properties.Resources.RotateCursor))
            {
                rotateCursor = new Cursor(streamRotate);
            }
            using (MemoryStream streamZoom = new MemoryStream(Properties.Resources.ZoomCursor))
            {
                zoomCursor = new Cursor(streamZoom);
            }
            using (MemoryStream streamZoomIn = new MemoryStream(Properties.Resources.ZoomIn))
            {
                zoomInCursor = new Cursor(streamZoomIn);
            }
            using (MemoryStream streamZoomOut = new MemoryStream(Properties.Resources.ZoomOut))
            {
                zoomOutCursor = new Cursor(streamZoomOut);
            }
            using (MemoryStream streamLocateCursor = new MemoryStream(Properties.Resources.VoidCross))
            {
                locateCursor = new Cursor(streamLocateCursor);
            }
            using (MemoryStream streamSelectCursor = new MemoryStream(Properties.Resources.Locate))
            {
                selectCursor = new Cursor(streamSelectCursor);
            }
        }
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public ModelViewControl()
        {
            // The post scene is built first because PreProcessScene takes it as an argument;
            // redraw requests from both scenes end in Refresh.
            PostProcessScene postScene = new PostProcessScene(this, true);
            postScene.RedrawNeeded += Scene_RedrawNeeded;

            preScene = new PreProcessScene(this, postScene);
            camera = preScene.Camera;
            preScene.RedrawNeeded += Scene_RedrawNeeded;

            // These are static events, so they keep a reference to this control until Dispose
            // removes the handlers.
            Scene.ControlModeChanged += Scene_ControlModeChanged;
            SelectionManager.SelectionEntityTypeChanged += SelectionManager_SelectionEntityChanged;
            SelectionManager.SelectionModeChanged += SelectionManager_SelectionModeChanged;

            // Gives the new control the cursor that matches the mode already active in other
            // viewports.
            setupCursor();

            // AutoReset is false, so each Start yields a single Elapsed; OnMouseMove restarts it
            // to debounce redraws.
            delayTimer = new Timer();
            delayTimer.Interval = 600;
            delayTimer.AutoReset = false;
            delayTimer.Elapsed += (s, e) => Application.Current.Dispatcher.Invoke(() => PreScene.InvokeRedraw(true));

            // Blending is enabled on whichever GL context is current when the constructor runs.
            GL.Enable(EnableCap.Blend);
        }

        public PreProcessScene PreScene
        {
            get
            {
                return preScene;
            }
        }

        /// <summary>
        /// Removes only the control-mode subscription; Dispose removes it again together with the
        /// others.
        /// </summary>
        public void OnClose()
        {
            Scene.ControlModeChanged -= Scene_ControlModeChanged;
        }
        #endregion

        #region Overridden 

        /// <summary>
        /// KeyData is compared as a whole, so Ctrl+D and Ctrl+A match only without other modifiers
        /// such as Shift.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.KeyData)
            {
                case System.Windows.Forms.Keys.Escape:
                    {
                        // Escape matters only while focus is fixed; it clears the focus and lets
                        // hover focusing resume.
                        if (fixedMouseFocusing)
                        {
                            DataCenter.Instance.UnfocusAll();
                            fixedMouseFocusing = false;
                            e.Handled = true;
                            FastRedrawAllViewports();
                        }
                        break;
                    }
                case System.Windows.Forms.Keys.Left:
                    {
                        // Left and Right cycle the focus through candidates only in SelectPre and
                        // mark it fixed, so hover does not override it before a click selects it.
                        if (Scene.ControlMode == SceneControlMode.SelectPre)
                        {
                            DataCenter.Instance.UnfocusAll();
                            SelectionManager.Instance.FocusPreviousEntity(true);
                            fixedMouseFocusing = true;
                            e.Handled = true;
                            FastRedrawAllViewports();
                        }
                        break;
                    }
                case System.Windows.Forms.Keys.Right:
                    {
                        if (Scene.ControlMode == SceneControlMode.SelectPre)
                        {
                            DataCenter.Instance.UnfocusAll();
                            SelectionManager.Instance.FocusNextEntity(true);
                            fixedMouseFocusing = true;
                            e.Handled = true;
                            FastRedrawAllViewports();
                        }
                        break;
                    }
                // Both shortcuts end any fixed focus because the focused entity no longer decides
                // the next click.
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D:
                    DataCenter.Instance.UnselectAll();
                    fixedMouseFocusing = false;
                    FastRedrawAllViewports();
                    break;
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A:
                    DataCenter.Instance.SelectAll();
                    fixedMouseFocusing = false;
                    FastRedrawAllViewports();
                    break;
            }
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            // Re-marks which viewport is active whenever mouse capture changes.
            setActiveIconToCurrentViewport();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Both positions start at the press point, so a release without movement leaves them
            // equal and counts as a point pick.
            mouseDownPosition = e.Location;
            previousMousePosition = e.Location;
            // Saved before any temporary switch below, so OnMouseUp can return to the user's mode
            // after a Shift or middle-button drag.
            previousSceneControlMode = Scene.ControlMode;

            // Ensures at most one camera undo per press: after a wheel series the undo is recorded
            // here, and the later branches see the flag already cleared.
            bool needToSendUndo = true;
            if (isWheeling)
            {
                camera.SendUndo();
                needToSendUndo = false;
            }

            if (e.Button == MouseButtons.Left)
            {
                leftMouseButtonDown = true;
                // The arcball is primed on every left press, so a Rotate drag always starts from
                // the press point.
                preScene.ArcBall.Click(mouseDownPosition);

                // Shift with the left button temporarily means rotate; the mode is put back on
                // release.
                if (MainWindow.ShiftDown) Scene.ControlMode = SceneControlMode.Rotate;

                isRotating = Scene.ControlMode == SceneControlMode.Rotate;
                isPanning = Scene.ControlMode == SceneControlMode.Pan;

                if (needToSendUndo && (isRotating || isPanning))
                {
                    camera.SendUndo();
                    needToSendUndo = false;
                }

                // Each ZoomIn click zooms 10% toward the cursor; an undo entry is recorded only
                // for the first click until the mode changes and resets isZoomingIn.
                if (Scene.ControlMode == SceneControlMode.ZoomIn)
                {
                    if (needToSendUndo && !isZoomingIn)
                    {
                        camera.SendUndo();
                        needToSendUndo = false;
                    }
                    isZoomingIn = true;
                    zoom(1, 0.1, e.Location);
                }
                else if (Scene.ControlMode == SceneControlMode.ZoomOut)
                {
                    if (needToSendUndo && !isZoomingOut)
                    {
                        camera.SendUndo();
                        needToSendUndo = false;
                    }
                    isZoomingOut = true;
                    zoom(-1, 0.1, e.Location);
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // The middle button always pans for the duration of the press.
                middleMouseButtonDown = true;
                if (needToSendUndo)
                {
                    camera.SendUndo();
                    needToSendUndo = false;
                }
                Scene.ControlMode = SceneControlMode.Pan;
                isPanning = Scene.ControlMode == SceneControlMode.Pan;
            }
            else if (e.Button == MouseButtons.Right)
            {
                rightMouseButtonDown = true;

                // Shift with the right button pans; a plain right press only sets the flag that
                // triggers focus cycling on release.
                if(MainWindow.ShiftDown)
                {
                    if (needToSendUndo)
                    {
                        camera.SendUndo();
                        needToSendUndo = false;
                    }
                    Scene.ControlMode = SceneControlMode.Pan;
                    isPanning = Scene.ControlMode == SceneControlMode.Pan;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Clearing isWheeling here means the next wheel step starts a new undo entry.
            isRotating = isPanning = isWheeling = false;

            // Snapshot compared at the end to see whether release handling changed the mode
            // itself.
            var tmpSceneControlMode = Scene.ControlMode;
            if (leftMouseButtonDown)
            {
                leftMouseButtonDown = false;
                previousMousePosition = e.Location;

                // Remembers whether a rectangle was drawn during the drag, so the SelectPost
                // branch can repaint it away when post selection is disabled.
                var tmpLastDrawingFlag = drawSelectionRectangleFlag;
                drawSelectionRectangleFlag = false;

                switch (Scene.ControlMode)
                {
                    case SceneControlMode.Drag:
                        break;
                    case SceneControlMode.Rotate:
                        // Repaints to remove the trackball sphere, which Draw shows only while
                        // isRotating, cleared above.
                        if (preScene.DrawTrackBall)
                            FastRedrawActiveViewport();
                        break;
                    case SceneControlMode.SelectPre:
                        if (SelectionManager.Instance.SelectionEntityType == SelectionEntityType.None)
                            break;

                        // With a fixed focus, the click commits that entity instead of picking
                        // under the cursor.
                        if (fixedMouseFocusing)
                        {
                            SelectionManager.Instance.SelectFocusedEntity();
                            DataCenter.Instance.UnfocusAll();
                            fixedMouseFocusing = false;
                            FastRedrawActiveViewport();
                            ActiveState.ActiveInteractiveCommand?.ReactOnSelectionChange();
                            SelectionWasDone?.Invoke();
                            break;
                        }

                        Point winCoordsP1, winCoordsP2;

                        // The press point is compared with the release point
                        // (previousMousePosition was just set to it). If they are equal, a square
                        // of side SelectionSizeUnderCursor around the cursor is picked; with size
                        // 10 at (200,150) that is (195,145) to (205,155).
                        if (mouseDownPosition.X == previousMousePosition.X && mouseDownPosition.Y == previousMousePosition.Y)
                        {
                            // select by point
                            winCoordsP1 = new Point(e.X - ProjectSettings.Instance.SelectionSizeUnderCursor / 2, e.Y - ProjectSettings.Instance.SelectionSizeUnderCursor / 2);
                            winCoordsP2 = new Point(e.X + ProjectSettings.Instance.SelectionSizeUnderCursor / 2, e.Y + ProjectSettings.Instance.SelectionSizeUnderCursor / 2);
                            camera.SelectArea(RenderingMode.Select, winCoordsP1, winCoordsP2);

                        }
                        else
                        {
                            // use rectangle selection
                            camera.SelectArea(RenderingMode.Select, mouseDownPosition, previousMousePosition);
                        }

                        // Selection changes only if the pick focused something; an empty pick
                        // leaves the selection untouched.
                        if (DataCenter.Instance.GetTotalCountOfFocusedEntities() > 0)
                        {
                            // Null toggles each focused entity (Invert mode), Add selects, and any
                            // other mode unselects.
                            bool? changeToSelected = null;
                            if (SelectionManager.Instance.SelectionMode != SelectionMode.Invert)
                            {
                                if (SelectionManager.Instance.SelectionMode == SelectionMode.Add)
                                {
                                    changeToSelected = true;
                                }
                                else
                                {
                                    changeToSelected = false;
                                }
                            }

                            DataCenter.Instance.ChangeSelectionStatusOfFocusedGeometryAndUnfocus(changeToSelected);
                            
                            // The select pass leaves the rendering object in a selection mode; it
                            // is reset so the next paint draws normally.
                            PreScene.RenderingObject.Mode = RenderingMode.Render;
                            ActiveState.ActiveInteractiveCommand?.ReactOnSelectionChange();
                            SelectionWasDone?.Invoke();
                        }
                        break;

                    case SceneControlMode.SelectPost:
                        if (PreScene.PostScene == null || PreScene.PostScene.PostProcessObject == null)
                            break;

                        // When post selection is disabled, the only work is a repaint that erases
                        // the rectangle left from the drag.
                        if (PostProcessScene.SelectionEnabled)
                        {
                            // With neither add nor remove requested, the previous selection is
                            // cleared first, so the new area replaces it.
                            if (!this.PreScene.PostScene.AddToSelectionFlag && !this.PreScene.PostScene.RemoveFromSelectionFlag)
                            {
                                PreScene.PostScene.PostProcessObject.ClearSelection(PreScene.PostScene.SelectionMode);
                            }

                            PreScene.PostScene.PostProcessObject.SelectArea(PreScene.PostScene.SelectionMode, PreScene.PostScene.RemoveFromSelectionFlag,
                                mouseDownPosition.X, mouseDownPosition.Y, previousMousePosition.X, previousMousePosition.Y);

                            camera.SelectArea(RenderingMode.SelectPost, mouseDownPosition, previousMousePosition);

                            // Repaints once, returns the rendering object to Render, then repaints
                            // again with the other flag.
                            PreScene.InvokeRedraw(false);
                            PreScene.RenderingObject.Mode = RenderingMode.Render;
                            PreScene.InvokeRedraw(true);
                        }
                        else
                        {
                            if (tmpLastDrawingFlag)
                                PreScene.InvokeRedraw(false, true);
                        }
                        break;

                    case SceneControlMode.Place:
                        // Place mode hands the current, possibly snapped, point under the cursor
                        // to the active CAD command.
                        BaseCommand command = ActiveState.ActiveCADCommand;
                        if (command == null)
                            break;
                        command.Execute(ActiveState.PointUnderCursor);
                        break;

                    case SceneControlMode.ZoomWindow:
                        // A click without dragging does nothing; a drag records an undo and maps
                        // the dragged rectangle onto the view.
                        if (mouseDownPosition != e.Location)
                        {
                            camera.SendUndo();
                            camera.SelectArea(RenderingMode.Render, mouseDownPosition, previousMousePosition);

                            if (preScene.CanDrawPostScene)
                            {
                                preScene.PostProcessObject.UpdateCutPlanesFontSizeNeeded = true;
                            }

                            FastRedrawActiveViewport();
                        }
                        break;
                    case SceneControlMode.LightPosition:
                        // Leaving light positioning: if Exit leaves the mode unchanged, the
                        // restore at the end sets it to None instead of back to LightPosition.
                        previousSceneControlMode = SceneControlMode.None;
                        LightPositionSetCommand.Instance.Exit();
                        break;
                }
            }

            if (rightMouseButtonDown)
            {
                rightMouseButtonDown = false;
                // A right click in SelectPre moves the fixed focus to the next candidate under the
                // cursor; when there is none, focus is released and hover focusing resumes.
                if (Scene.ControlMode == SceneControlMode.SelectPre)
                {
                    DataCenter.Instance.UnfocusAll();

                    if (SelectionManager.Instance.CanFocusNextEntity())
                    {
                        SelectionManager.Instance.FocusNextEntity(false);
                        fixedMouseFocusing = true;
                    }
                    else
                    {
                        fixedMouseFocusing = false;
                    }
                    FastRedrawAllViewports();
                }
            }

            if (middleMouseButtonDown)
            {
                middleMouseButtonDown = false;
            }

            // Restores the mode from the press when release handling left it alone. For example,
            // Shift+left in SelectPre switches to Rotate at press; at release Rotate still equals
            // the snapshot, so SelectPre returns.
            if (tmpSceneControlMode == Scene.ControlMode)
            {
                Scene.ControlMode = previousSceneControlMode;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // While a non-modal dialog is open, hovering over a viewport does not change which one
            // is marked active.
            if (!PreWindowManager.Instance.SomeNonModalDialogIsOpen)
            {
                setActiveIconToCurrentViewport();
            }
        }

        /// <summary>
        /// Marks the model-view view model that hosts this control as active and every other one as
        /// inactive.
        /// </summary>
        private void setActiveIconToCurrentViewport()
        {
            foreach (var anchorable in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                bool isActive = anchorable.ModelViewView != null && anchorable.ModelViewView.ModelViewControl == this;
                anchorable.IsActive = isActive;
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // A middle-button double click fits the whole model into the view.
            if (e.Button == MouseButtons.Middle)
            {
                camera.ZoomToFit();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Cleared on every move; code run later in this move may set a new message.
            ActiveState.CursorMessage = null;


            // The cursor ray is built from camera.Viewport. After a resize the coordinate update
            // waits until the camera clears NeedToUpdateViewport.
            if (!camera.NeedToUpdateViewport)
            {
                processMouseCoordinatesAndSnaps(e.X, e.Y);
            }

            // A left drag acts in every mode, while right and middle drags act only when they
            // started a pan.
            if (leftMouseButtonDown || ((rightMouseButtonDown || middleMouseButtonDown) && isPanning))
            {
                // Pixel offset since the previous move. From (100,100) to (104,97) it is (4,-3),
                // which ScrollView scales by the control size.
                deltaPosition.X = e.X - previousMousePosition.X;
                deltaPosition.Y = e.Y - previousMousePosition.Y;

                switch (Scene.ControlMode)
                {
                    case SceneControlMode.Rotate:
                        preScene.ArcBall.Drag(e.Location);
                        break;
                    case SceneControlMode.Pan:
                        camera.ScrollView(deltaPosition.X, deltaPosition.Y, this.Width, this.Height);
                        break;
                    case SceneControlMode.SelectPre:
                        // A SelectPre drag highlights what the rectangle would pick, refocusing
                        // from scratch on every move unless focus is fixed.
                        if (!fixedMouseFocusing)
                        {
                            DataCenter.Instance.UnfocusAll();
                            camera.SelectArea(RenderingMode.Focus, mouseDownPosition, new Point(e.X, e.Y));

                            FastRedrawActiveViewport();
                            FastRedrawAllViewports();

                            drawSelectionRectangleFlag = true;
                        }
                        break;
                    case SceneControlMode.SelectPost:
                    case SceneControlMode.ZoomWindow:
                        drawSelectionRectangleFlag = true;
                        break;
                }
                this.Invalidate();

                // Restarting on each drag move means the timer fires only after 600 ms without
                // movement. With moves every 50 ms it stays pending until the drag pauses.
                if (delayTimer.Enabled)
                {
                    delayTimer.Stop();
                    delayTimer.Start();
                }
                else
                {
                    delayTimer.Start();
                }
            }

            // Hover focusing applies only when no left drag is in progress and no focus is fixed.
            if (!leftMouseButtonDown && !fixedMouseFocusing)
            {
                if (Scene.ControlMode == SceneControlMode.SelectPre || (ActiveState.AutoSwitchBetweenPlaceAndSelectPoint && Scene.ControlMode == SceneControlMode.Place))
                {
                    DataCenter.Instance.UnfocusAll();
                    Point winCoordsP1 = new Point(e.X - ProjectSettings.Instance.SelectionSizeUnderCursor / 2, e.Y - ProjectSettings.Instance.SelectionSizeUnderCursor / 2);
                    Point winCoordsP2 = new Point(e.X + ProjectSettings.Instance.SelectionSizeUnderCursor / 2, e.Y + ProjectSettings.Instance.SelectionSizeUnderCursor / 2);
                    
                    // In auto-switch mode only points can be focused. The result then picks the
                    // mode: no point under the cursor gives Place with the cursor point drawn, and
                    // a point gives SelectPre.
                    if(ActiveState.AutoSwitchBetweenPlaceAndSelectPoint)
                    {
                        SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
                    }
                    camera.SelectArea(RenderingMode.Focus, winCoordsP1, winCoordsP2);
                    FastRedrawActiveViewport();

                    if (ActiveState.AutoSwitchBetweenPlaceAndSelectPoint)
                    {
                        if (DataCenter.Instance.FocusedGmPoints.Count() == 0)
                        {
                            ActiveState.DrawPointUnderCursor = true;
                            Scene.ControlMode = SceneControlMode.Place;
                        }
                        else
                        {
                            ActiveState.DrawPointUnderCursor = false;
                            Scene.ControlMode = SceneControlMode.SelectPre;
                        }
                    }

                    if (ActiveState.ActiveCADCommand == null) FastRedrawAllViewports();
                }
            }

            if (Scene.ControlMode == SceneControlMode.LightPosition)
            {
                // Width / 2 is integer division. With width 800 and x 600 the result is
                // (600-400)/400 = 0.5; with height 600 and y 0 it is -1.
                float x = (float)(e.X - this.Width / 2) / (float)(this.Width / 2);  // map x to [-1, 1]
                float y = (float)(e.Y - this.Height / 2) / (float)(this.Height / 2);  // map y to [-1, 1], directions are inverted (top left = [-1, 1])
                Vector4 v = Scene.MapPointToSphere(x, y);
                preScene.LightPosition = v;

                this.Invalidate();
            }

            // While a CAD command is active, every viewport is repainted on each move.
            if (ActiveState.ActiveCADCommand != null)
            {
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }

            // Updated last so the delta, rectangle and pick code above all used the previous
            // location.
            previousMousePosition = e.Location;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Wheel events outside the client area are ignored.
            if (ClientRectangle.Contains(e.Location))
            {
                // Only the first wheel step of a series records an undo; the series ends at the
                // next button release.
                if (!isWheeling)
                {
                    camera.SendUndo();
                }
                this.isWheeling = true;

                // By default a forward step (positive Delta, for example 120) gives -1, meaning
                // zoom out; the project setting flips the direction.
                int zoomInFlag = -Math.Sign(e.Delta);
                if (ProjectSettings.Instance.IsZoomInByForwardMouseWheeling)
                {
                    zoomInFlag = -zoomInFlag;
                }

                var tmpSceneControlMode = Scene.ControlMode;
                // The mode is set to ZoomWheel just for this step. setupCursor leaves the cursor
                // unchanged for it, and the mode-changed handler resets isZoomingIn and
                // isZoomingOut.
                Scene.ControlMode = SceneControlMode.ZoomWheel;
                zoom(zoomInFlag, 0.05, e.Location);
                Scene.ControlMode = tmpSceneControlMode;
            }

            base.OnMouseWheel(e);
        }


        /// <summary>
        /// Zooms by shifting the view toward the cursor and then feeding a centered rectangle,
        /// scaled by 1 - ratio (in) or 1 + ratio (out), to the same area mapping as zoom window.
        /// For an 800×600 control, flag +1 and ratio 0.1, the rectangle is (40,30)-(760,570). For
        /// zoom out it is (-40,-30)-(840,630), larger than the control.
        /// </summary>
        private void zoom(int zoomInFlag, double zoomRatio, Point location)
        {
            double width = this.Width * (zoomInFlag > 0 ? 1 - zoomRatio : 1 + zoomRatio);
            double height = this.Height * (zoomInFlag > 0 ? 1 - zoomRatio : 1 + zoomRatio);

            int x1, x2, y1, y2;
            Point centerPoint = new Point((int)(this.Width * 0.5), (int)(this.Height * 0.5));

            x1 = centerPoint.X - (int)(width * 0.5);
            y1 = centerPoint.Y - (int)(height * 0.5);
            x2 = centerPoint.X + (int)(width * 0.5);
            y2 = centerPoint.Y + (int)(height * 0.5);

            // Shift toward the cursor, truncated to whole pixels. With the center at (400,300),
            // the cursor at (600,300) and ratio 0.1 it is (-20,0); the sign flips for zoom out.
            var changeX = (int)((centerPoint.X - location.X) * zoomRatio) * zoomInFlag;
            var changeY = (int)((centerPoint.Y - location.Y) * zoomRatio) * zoomInFlag;
            camera.ScrollView(changeX, changeY, Width, Height);
            camera.SelectArea(RenderingMode.Render, new Point(x1, y1), new Point(x2, y2));

            // After any zoom, the post-processing object is told its cut-plane font size needs
            // updating.
            if (preScene.CanDrawPostScene)
            {
                preScene.PostProcessObject.UpdateCutPlanesFontSizeNeeded = true;
            }

            FastRedrawActiveViewport();
        }

        protected override void OnResize(EventArgs e)
        {
            // preScene is assigned in the constructor body; before that there is no arcball or
            // camera to update.
            if (preScene != null)
            {
                preScene.ArcBall.SetBounds(this.Width, this.Height);

                camera.NeedToUpdateViewport = true;
            }
            base.OnResize(e);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            bool swapBuffer = true;

            // During a Select or Focus pass with color picking the buffers are not swapped, so the
            // picking image is not shown on screen.
            var renderingMode = preScene.RenderingObject.Mode;
            if (renderingMode == RenderingMode.Select || renderingMode == RenderingMode.Focus)
            {
                SelectionMethod selectionMethod = SelectionManager.Instance.SelectionMethod;
                if (selectionMethod == SelectionMethod.ColorPicking || selectionMethod == SelectionMethod.ColorPicking || selectionMethod == SelectionMethod.ColorPicking)
                {
                    swapBuffer = false;
                }
            }
            Draw(swapBuffer);
        }

        protected override void Draw(bool swapBuffers = true)
        {
            // Several controls can each own a context, so this one is made current before drawing.
            if (!Context.IsCurrent)
                MakeCurrent();

            
            preScene.Draw();

            // The trackball sphere is drawn only during an actual rotate drag, not merely in
            // Rotate mode.
            if (preScene.DrawTrackBall && isRotating)
            {
                preScene.ArcBall.DrawSphere(false);
            }

            // SelectPost and any other mode fall back to red with alpha 50 of 255.
            if (drawSelectionRectangleFlag)
            {
                Color4 color;
                if (Scene.ControlMode == SceneControlMode.SelectPre)
                {
                    color = Scene.SelectionRectangleColor;
                }
                else if (Scene.ControlMode == SceneControlMode.ZoomWindow)
                {
                    color = Scene.ZoomRectangleColor;
                }
                else
                {
                    color = Color.FromArgb(50, Color.Red);
                }
                OpenGLControl.DrawSelectionRectangle(getSelectionRectangle(), color, Width, Height);
            }
            if (swapBuffers) SwapBuffers();
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Refresh invalidates the control and paints it at once, so scene redraw requests are not
        /// queued.
        /// </summary>
        private void Scene_RedrawNeeded(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// A mode change ends any run of zoom clicks, so the next zoom click records its own undo.
        /// </summary>
        private void Scene_ControlModeChanged(object sender, EventArgs e)
        {
            setupCursor();
            isZoomingIn = isZoomingOut = false;
        }

        private void SelectionManager_SelectionThroughAllChanged(bool selectThroughAll)
        {
            this.fixedMouseFocusing = false;
        }

        /// <summary>
        /// Choosing an entity type switches this viewport to SelectPre and saves the prior mode;
        /// choosing None leaves the mode alone.
        /// </summary>
        private void SelectionManager_SelectionEntityChanged(SelectionEntityType newType)
        {
            this.fixedMouseFocusing = false;
            if (newType != SelectionEntityType.None)
            {
                previousSceneControlMode = Scene.ControlMode;
                Scene.ControlMode = SceneControlMode.SelectPre;
            }
        }

        private void SelectionManager_SelectionModeChanged(SelectionMode newMode)
        {
            this.fixedMouseFocusing = false;
        }
        #endregion

        #region Setup graphics
        /// <summary>
        /// ZoomWheel keeps the current cursor because the wheel sets that mode only for the
        /// duration of one step; unlisted modes get the arrow.
        /// </summary>
        private void setupCursor()
        {
            switch (Scene.ControlMode)
            {
                case SceneControlMode.Rotate:
                    this.Cursor = rotateCursor;
                    break;
                case SceneControlMode.Pan:
                    this.Cursor = Cursors.SizeAll;
                    break;
                case SceneControlMode.SelectPost:
                    this.Cursor = Cursors.Hand;
                    break;
                case SceneControlMode.SelectPre:
                    this.Cursor = selectCursor;
                    break;
                case SceneControlMode.Place:
                    this.Cursor = locateCursor;
                    break;
                case SceneControlMode.LightPosition:
                    this.Cursor = Cursors.Cross;
                    break;
                case SceneControlMode.ZoomIn:
                    this.Cursor = zoomInCursor;
                    break;
                case SceneControlMode.ZoomOut:
                    this.Cursor = zoomOutCursor;
                    break;
                case SceneControlMode.ZoomWindow:
                    this.Cursor = zoomCursor;
                    break;
                case SceneControlMode.Drag:
                    this.Cursor = System.Windows.Forms.Cursors.SizeAll;
                    break;
                case SceneControlMode.ZoomWheel:
                    break;
                default:
                    this.Cursor = System.Windows.Forms.Cursors.Arrow;
                    break;
            }
        }
        #endregion

        #region Mouse methods
        /// <summary>
        /// Normalizes the two corners into a rectangle clipped to the control. A press at (300,200)
        /// and last position (100,250) give origin (100,200) and size 200×50.
        /// </summary>
        private Rectangle getSelectionRectangle()
        {
            Point startPoint = new Point(Math.Min(mouseDownPosition.X, previousMousePosition.X), Math.Min(mouseDownPosition.Y, previousMousePosition.Y));
            Size size = new Size(Math.Abs(previousMousePosition.X - mouseDownPosition.X), Math.Abs(previousMousePosition.Y - mouseDownPosition.Y));

            Rectangle selectionRectangle = new Rectangle(startPoint, size);
            return Rectangle.Intersect(new Rectangle(0, 0, this.Width - 1, this.Height - 1), selectionRectangle);
        }

        /// <summary>
        /// Casts a ray through the cursor using the inverse MVP matrix and intersects it with the
        /// working plane. 2D and axisymmetric projects flatten Z, and axisymmetric also clamps X to
        /// zero or more. The result is rounded and stored both in world and in working-plane
        /// coordinates; snapping may then replace it. Cursor coordinates are refreshed only when a
        /// ray was obtained.
        /// </summary>
        private void processMouseCoordinatesAndSnaps(int winX, int winY)
        {
            CcRay ray;
            CcPoint3d screenPoint;
            // I. update point under cursor

            // a) calculate point on working plane

            //  I. get ray under cursor
            if (CcProjectionMatrix.GetRayFromWindowCoordinates(winX, winY, camera.InverseMVPMatrix, camera.Viewport, out ray))
            {

                // find intersection with working plane                 
                CcPlane plane = preScene.Settings.WorkingPlane.Plane;

                bool isIntersection = CcIntersection.RayPlane(ray,
                                                              plane,
                                                              out screenPoint);

                // Without an intersection the points under the cursor keep their previous values.
                if (isIntersection)
                {
                    // final point without snaps
                    CcPoint3d pointUnderCursorFinal = screenPoint;
                    if (ProjectSettings.Instance.SpaceType == SpaceType.Atena2D)
                    {
                        pointUnderCursorFinal.Z = 0;
                    }
                    else if (ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric)
                    {
                        pointUnderCursorFinal.Z = 0;
                        if (pointUnderCursorFinal.X < 0)
                        {
                            pointUnderCursorFinal.X = 0;
                        }
                    }

                    CcMathHelper.RoundToSignificantDecimals(ref pointUnderCursorFinal, ProjectSettings.Instance.RoundCursorCoordinatesToDecimalsCount);
                    ActiveState.PointUnderCursor = pointUnderCursorFinal;

                    // set point in working plane
                    CcVector3d transformedPoint = pointUnderCursorFinal - plane.Origin;
                    // Working-plane coordinates come from subtracting the plane origin and
                    // applying the plane's 3x3 rotation.
                    CcTMatrix matrix = (CcTMatrix)preScene.Settings.WorkingPlane.TransformMatrixToPlane3x3;
                    transformedPoint.Transform(ref matrix);

                    CcPoint3d p = (CcPoint3d)transformedPoint;
                    CcMathHelper.RoundToSignificantDecimals(ref p, ProjectSettings.Instance.RoundCursorCoordinatesToDecimalsCount);
                    ActiveState.PointUnderCursorInWorkingPlane = p;

                }

                #region II. projection onto grid / center of geometry
                // Grid and geometry snapping are independent flags; either, both or neither may
                // apply.
                if (ProjectSettings.Instance.SnapType != SnapTypes.None)
                {


                    GridPoint gridPoint = null;

                    // snap to grid intersection
                    if (ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.Grid))
                    {
                        gridPoint = preScene.Settings.WorkingPlane.FindClosestPoint(ActiveState.PointUnderCursorInWorkingPlane);
                    }

                    CcPoint3d? centerPoint = null;

                    // find the nearest center of geometry on the points laying on the cursor ray intersected with the plane
                    if (ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.Points) ||
                        ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.CurveMidPoints) ||
                        ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SurfaceCenters) ||
                        ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SolidCenters))
                    {
                        centerPoint = findNearestCenterOfGeometry(ProjectSettings.Instance.SnapType, winX, winY);
                    }

                    // snapping to the grid point
                    if(gridPoint != null)
                    {
                        // Grid snapping runs first and overwrites PointUnderCursor, so the
                        // comparison below measures from the grid-snapped point.
                        snapToGrid(gridPoint);
                    }

                    // snapping to the center of the geometry
                    if (centerPoint.HasValue)
                    {
                        // With both candidates, the center replaces the grid point unless its
                        // squared distance to the grid-snapped point is at least the squared
                        // distance from that point to the raw plane intersection.
                        bool changeCoordsToCenter = true;
                        // check if the grid point is closer than the center of the geometry
                        if (gridPoint != null)
                        {
                            double gridDist = CcPoint3d.DistanceSquared(ActiveState.PointUnderCursor, centerPoint.Value);
                            double centerDistance = CcPoint3d.DistanceSquared(ActiveState.PointUnderCursor, screenPoint);
                            if (gridDist >= centerDistance)
                            {
                                changeCoordsToCenter = false;
                            }
                        }

                        if (changeCoordsToCenter)
                        {
                            ActiveState.PointUnderCursor = centerPoint.Value;
                        }
                    }
                }
                #endregion

                PreWindowManager.Instance.CursorCoordinatesVM.UpdateCoordinates();
            }
        }

        /// <summary>
        /// Converts a grid point from plane coordinates (X, Y, 0) to world coordinates through the
        /// plane-to-world rotation plus the plane origin, then rounds it like the unsnapped cursor
        /// point.
        /// </summary>
        private void snapToGrid(GridPoint point)
        {
            // point in working plane
            ActiveState.PointUnderCursorInWorkingPlane = new CcPoint3d(point.X, point.Y, 0);

            // change coordinates to point projected onto the plane
            GridPlane plane = preScene.Settings.WorkingPlane;
            OpenTK.Vector3d transformedPoint = OpenTK.Vector3d.Transform(new OpenTK.Vector3d(point.X, point.Y, 0), plane.TransformMatrixToWorld3x3);
            transformedPoint.X += plane.Plane.OriginX;
            transformedPoint.Y += plane.Plane.OriginY;
            transformedPoint.Z += plane.Plane.OriginZ;

            CcPoint3d p = (CcPoint3d)transformedPoint;
            CcMathHelper.RoundToSignificantDecimals(ref p, ProjectSettings.Instance.RoundCursorCoordinatesToDecimalsCount);
            ActiveState.PointUnderCursor = p;
        }

        /// <summary>
        /// Projects each visible center of the enabled kinds to window coordinates and returns the
        /// one with the smallest squared pixel distance. There is no distance limit. Cursor
        /// (100,100) with centers at (103,104), distance 25, and (90,100), distance 100, picks the
        /// first. It returns null when no center projects.
        /// </summary>
        private CcPoint3d? findNearestCenterOfGeometry(SnapTypes snapType, int winX, int winY)
        {
            CcPoint3d? centerOfEntity = null;
            double minDist = double.MaxValue;
            Vector4d tmpV4;
            // find points in the cursor 
            foreach (var point in DataCenter.Instance.GetCentersFromVisibleGeometry(snapType.HasFlag(SnapTypes.Points), snapType.HasFlag(SnapTypes.CurveMidPoints),
                                                                                    snapType.HasFlag(SnapTypes.SurfaceCenters),snapType.HasFlag(SnapTypes.SolidCenters)))
            {
                if (CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(point.X, point.Y, point.Z, 1),
                                                                     camera.MVPMatrix,
                                                                     camera.Viewport, out tmpV4))
                {
                    // projected point from 3d world onto window
                    double tmpMinDist = (tmpV4.X - winX) * (tmpV4.X - winX) + (tmpV4.Y - winY) * (tmpV4.Y - winY);
                    // find minimum distance from cursor                    
                    if (tmpMinDist < minDist)
                    {
                        centerOfEntity = point;
                        minDist = tmpMinDist;
                    }
                }
            }
            return centerOfEntity;
        }

        #endregion

        /// <summary>
        /// Both fast redraw helpers pass the same flags; the delay timer later calls
        /// InvokeRedraw(true).
        /// </summary>
        public void FastRedrawActiveViewport()
        {
            preScene.InvokeRedraw(false, true);
        }

        public void FastRedrawAllViewports()
        {
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Handlers are removed whether or not disposing is true, because the static events would
        /// otherwise keep this control reachable; the timer is disposed only on the managed path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            preScene.RedrawNeeded -= Scene_RedrawNeeded;
            Scene.ControlModeChanged -= Scene_ControlModeChanged;
            SelectionManager.SelectionEntityTypeChanged -= SelectionManager_SelectionEntityChanged;
            SelectionManager.SelectionModeChanged -= SelectionManager_SelectionModeChanged;
            if (disposing)
            {
                delayTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
